/*
 * Contract for an edit control that exposes its text value, its EditText, and a settable callback
 * for when editing ends.
 */
using Android.Widget;
using System;

namespace ProjectViewer_android.Interfaces
{
    public interface IEditControl
    {
        string TextValue { get; }
        Action EditingEnded { get; set; }
        EditText GetEditText();
    }
}

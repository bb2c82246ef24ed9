/*
 * Shows a dialog with two image buttons that let the user choose between the personal and the
 * business OneDrive storage. The choice is delivered through the callback given to the
 * constructor, which receives the matching CloudStorageConsumer from AppActivity.clouds.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Graphics;
using Android.Widget;
using Android.App;
using Android.Net;
using AndroidX.Core.Content;
using ValdeTra.Mpp;
using ProjectViewer_android.Classes;
using Newtonsoft.Json.Linq;
using Java.IO;
using ProjectViewer_android.Classes.Adapters;
using ProjectViewer_android.Classes.Fragments;
using PrinoZa;
using Android.Content;
using DialogFragment = Android.App.DialogFragment;

namespace ProjectViewer_android.Classes.Dialogs
{
    public class OneDriveTypeSelect : DialogFragment
    {
        public OneDriveTypeSelect(Action<CloudStorageConsumer> onSelected)
        {
            this.onSelected = onSelected;
        }

        private ImageView personalBtn;
        private ImageView businessBtn;
        private Action<CloudStorageConsumer> onSelected;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
          

            // Requests the no-title feature on the dialog window before the content view is
            // inflated and attached.
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);

            View rootView = inflater.Inflate(Resource.Layout.OneDriveTypeChooser, container, false);
            
            personalBtn = rootView.FindViewById<ImageView>(Resource.Id.OneDriveTypeChooser_PersonalBtn);
            businessBtn = rootView.FindViewById<ImageView>(Resource.Id.OneDriveTypeChooser_BusinessBtn);
            
            SetCallbacks();
            
            return rootView;
        }

        void SetCallbacks()
        {
            // Each handler is removed before it is added, so a repeated call to SetCallbacks
            // leaves exactly one subscription per button.
            personalBtn.Click -= PersonalBtn_Click;
            personalBtn.Click += PersonalBtn_Click;

            businessBtn.Click -= BusinessBtn_Click;
            businessBtn.Click += BusinessBtn_Click;
        }

        void PersonalBtn_Click(object sender, EventArgs e)
        {
            // The dialog is dismissed before the callback runs; with a null callback the tap only
            // closes the dialog.
            Dismiss();
            onSelected?.Invoke(AppActivity.clouds["onedrive"]);
        }

        void BusinessBtn_Click(object sender, EventArgs e)
        {
            Dismiss();
            onSelected?.Invoke(AppActivity.clouds["onedrive(business)"]);
        }
    }
}

/*
 * Carries an Android Drawable, with integer width and height, as an AlveTra.PseudoDrawing Image.
 * Dispose releases the drawable and clears the reference, so a second call does nothing.
 */
using AlveTra.PseudoDrawing;
using Android.Graphics.Drawables;

namespace ProjectViewer_android.Classes.Drawing
{
    public class AndroidImage : AlveTra.PseudoDrawing.Image
    {
        public int Height { get; set; }
        public int Width { get; set; }

        public Drawable Image { get; set; }

        public void Dispose()
        {
            if (Image != null)
            {
                Image.Dispose();
                Image = null;
            }
        }
    }
}

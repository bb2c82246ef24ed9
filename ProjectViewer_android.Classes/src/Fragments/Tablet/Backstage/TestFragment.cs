/*
 * Test screen that loads test.pdf from the folder .NET reports as MyDocuments and shows it in the
 * layout's PdfView, which carries the WebView id. A nested Java-backed object holds a base64
 * string that page script can read through a JavascriptInterface getter.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Webkit;
using ProjectViewer_android.Classes.Printing;
using System.IO;

namespace ProjectViewer_android.Classes.Fragments.Tablet.Backstage
{
    public class TestFragment : Fragment
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View root = inflater.Inflate(Resource.Layout.TestLayout, container, false);

            PdfView pdfView = root.FindViewById<PdfView>(Resource.Id.WebView);

            // The file's existence is not checked; the PdfView receives the path as is.
            var storagePath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "test.pdf");

            pdfView.ShowPdf(storagePath);

            return root;
        }

        /// <summary>
        /// Deriving from Java.Lang.Object lets an instance be passed to Java APIs such as WebView's
        /// AddJavascriptInterface. Only the method marked JavascriptInterface is exposed to script.
        /// </summary>
        private class TestI : Java.Lang.Object
        {
            private string pdfBase64Data;

            public void SetPdfDataBase64(string data)
            {
                pdfBase64Data = data;
            }

            /// <summary>
            /// Returns null until SetPdfDataBase64 has been called.
            /// </summary>
            [JavascriptInterface]
            public string GetPdfDataBase64()
            {
                return pdfBase64Data;
            }
        }

    }
}

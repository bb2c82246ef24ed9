/*
 * Backstage print tab: it inflates a tablet or phone layout, labels two buttons and wires them.
 * Page setup opens a dialog. Print refuses in trial mode, takes the current view fragment if it
 * implements IPrintableView, gets its PrintView and passes a TestPrintAdapter to Android's
 * PrintManager. The adapter builds a PrintedPdfDocument on each layout pass and reports layout
 * finished, either at once or through a PrintReportView's WriteAction. In OnWrite it draws each
 * requested page with PrintToPdfPage, writes the PDF to the framework's file descriptor and then
 * disposes the document.
 */
using Android.OS;
using System.IO;
using Android.Views;
using Android.App;
using Android.Widget;
using ProjectViewer_android.Interfaces;
using ProjectViewer_android.Classes.Printing.PageSetupDialog;
using ProjectViewer_android.Classes.Printing;
using Android.Print;
using Android.Print.Pdf;
using Android.Graphics.Pdf;
using Java.IO;
using ValdeTra;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.License;
using ProjectViewer_android.Classes.Subscriptions;
using ProjectViewer_android.Classes.Views.GanttChartView;
using AlveTra;

namespace ProjectViewer_android.Classes.Fragments.Phone.Content.Backstage
{
    public class PrintTabFragment : Fragment
    {
        /// <summary>
        /// These are set in OnCreateView, which the framework calls before OnViewCreated, so
        /// SetLanguage and SetCallbacks find them assigned.
        /// </summary>
        private TextView title;
        private LockableButton printBtn;
        private LockableButton pageSetupBtn;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            //Open print menu
            View printTabView;
            // Both layouts must contain print_title, print_btn and page_setup_btn. Otherwise
            // FindViewById returns null and SetLanguage throws.
            if (AndroidHelper.Application.IsTablet)
            {
                printTabView = inflater.Inflate(Resource.Layout.tablet_backstage_print, container, false);
            }
            else
            {
                printTabView = inflater.Inflate(Resource.Layout.phone_backstage_print, container, false);
            }

            title = printTabView.FindViewById<TextView>(Resource.Id.print_title);
            printBtn = printTabView.FindViewById<LockableButton>(Resource.Id.print_btn);
            pageSetupBtn = printTabView.FindViewById<LockableButton>(Resource.Id.page_setup_btn);

            return printTabView;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            SetLanguage();

            SetCallbacks();
        }

        public override void OnResume()
        {
            base.OnResume();

            // The sign-in bar is recolored only on tablet universal builds, and the
            // null-conditional skips this when SignInTopView is not set.
            if (AndroidHelper.Application.IsTablet && AppActivity.IsUniversal)
            {
                TabletMainActivity.SignInTopView?.UpdateColor(this.View);
            }
        }

        private void SetLanguage()
        {
            // Replace strips every period from the translation, so a string such as "Print..."
            // becomes "Print".
            title.Text = AppActivity.Internationalize("kFile_Print").Replace(".", "");
            printBtn.Text = AppActivity.Internationalize("kFile_Print").Replace(".", "");
            pageSetupBtn.Text = AppActivity.Internationalize("kFRMPageSetup_PageSetup");
        }

        private void SetCallbacks()
        {
            // The remove-then-add order keeps each button at one subscription even if SetCallbacks
            // runs again for the same view.
            printBtn.Click -= PrintBtnClick;
            printBtn.Click += PrintBtnClick;
            pageSetupBtn.Click -= PageSetupBtn_Click;
            pageSetupBtn.Click += PageSetupBtn_Click;
        }

        private void PageSetupBtn_Click(object sender, System.EventArgs e)
        {
            PageSetupDialog pageSetupDialog = new PageSetupDialog();
            pageSetupDialog.Show(Activity.FragmentManager, "Page Setup Dialog");
        }

        private void PrintBtnClick(object sender, System.EventArgs e)
        {
            // The trial check comes before any view lookup, so trial users get only the toast.
            if (LicenseManager.IsTrial)
            {
                Toast.MakeText(Activity, "This feature is not available in the active subscription plan.", ToastLength.Long).Show();
                return;
            }

            try
            {
                // This is null when the current view fragment is missing or does not implement
                // IPrintableView, because the as-cast yields null.
                IPrintableView printableView = GetCurrentPrintableView();
                if (printableView == null)
                {
                    Toast.MakeText(Activity, "Current view does not support printing at this moment!", ToastLength.Long).Show();
                    return;
                }

                PrintView pv = printableView.GetPrintView();

                // The action is built and then invoked straight away. Passing null attributes to
                // Print lets the framework start from its default print settings.
                System.Action printPrintablePageSizedItem = () =>
                {
                    PrintManager printManager = (PrintManager)Context.GetSystemService(Android.Content.Context.PrintService);
                    string jobName = "Test job";
                    printManager.Print(jobName, new TestPrintAdapter(pv), null);
                };

                printPrintablePageSizedItem?.Invoke();
            }
            catch (Java.Lang.RuntimeException ex)
            {
                Toast.MakeText(Activity, ex.Message, ToastLength.Long).Show();
            }
        }

        private IPrintableView GetCurrentPrintableView()
        {
            IPrintableView printableView = AppActivity.CurrentViewFragment as IPrintableView;
            return printableView;
        }

        /// <summary>
        /// Adapter handed to PrintManager. It holds the PrintView that draws the pages, the PDF
        /// being built, and the attributes from the last layout so that OnWrite can rebuild the PDF
        /// if it is missing.
        /// </summary>
        public class TestPrintAdapter : PrintDocumentAdapter
        {
            PrintView printView;
            private PrintedPdfDocument doc;
            private PrintAttributes docAttributes;

            public TestPrintAdapter(PrintView pv)
            {
                printView = pv;
            }

            public override void OnLayout(PrintAttributes oldAttributes, PrintAttributes newAttributes,
                                          CancellationSignal cancellationSignal,
                                          PrintDocumentAdapter.LayoutResultCallback callback,
                                          Bundle extras)
            {
                // The framework can call OnLayout again when the user changes print settings, so
                // any previous document is closed before a new one is made with the new
                // attributes.
                if (doc != null)
                {
                    doc.Close();
                    doc.Dispose();
                    doc = null;
                }
                docAttributes = newAttributes;
                doc = new PrintedPdfDocument(AppActivity.appActivity, newAttributes);
                System.Action onLayoutFinished = null;
                onLayoutFinished = () =>
                {          
                    // Reporting true as the second argument tells the framework the layout
                    // changed, so it goes on to request a write.
                    PrintDocumentInfo info = new PrintDocumentInfo
                                             .Builder("MyPrint.pdf")
                                                 .SetContentType(PrintContentType.Document)
                                                 .SetPageCount(0)
                                                 .Build();
                    callback.OnLayoutFinished(info, true);
                };

                // For a report view, layout is not reported finished here; the callback runs only
                // when the report view invokes WriteAction. Every other view gets the new
                // attributes and finishes at once.
                if (printView is Printing.PrintReportView)
                {
                    (printView as Printing.PrintReportView).WriteAction = onLayoutFinished;
                    printView.PrintAttributes = newAttributes;
                }
                else
                {
                    printView.PrintAttributes = newAttributes;
                    onLayoutFinished?.Invoke();
                }
            }

            /// <summary>
            /// The descriptor's FileDescriptor is wrapped in a Java FileOutputStream and then a
            /// .NET stream adapter so WriteTo can write into it. The using block disposes the
            /// adapter when done.
            /// </summary>
            private void WritePrintedPdfDoc(ParcelFileDescriptor destination)
            {
                using (var i = new Android.Runtime.OutputStreamInvoker(new FileOutputStream(destination.FileDescriptor)))
                {
                    doc.WriteTo(i);
                }
            }

            public override void OnWrite(PageRange[] pages, ParcelFileDescriptor destination,
                                       CancellationSignal cancellationSignal,
                                       PrintDocumentAdapter.WriteResultCallback callback)
            {
                // This holds the last page started, so the ColumnTooWideException handler can
                // finish it.
                PdfDocument.Page pdfPage = null;
                // The document is null after an earlier OnWrite disposed it, so it is rebuilt from
                // the attributes saved by the last OnLayout.
                if (doc == null)
                {
                    doc = new PrintedPdfDocument(AppActivity.appActivity, docAttributes);
                }
                try
                {
                    if (printView.PagesCount > 0)
                    {
                        foreach (var page in pages)
                        {
                            // The AllPages sentinel prints pages 0 to PagesCount-1. Any other
                            // range is inclusive at both ends, so a range of 2 to 4 starts pages
                            // 2, 3 and 4, and each loop index is also the PDF page number.
                            if (page.Equals(PageRange.AllPages))
                            {
                                for (int i = 0; i < printView.PagesCount; i++)
                                {
                                    pdfPage = doc.StartPage(i);
                                    printView.PrintToPdfPage(pdfPage);
                                    doc.FinishPage(pdfPage);
                                }
                            }
                            else
                            {
                                for (int i = page.Start; i < page.End + 1; i++)
                                {
                                    pdfPage = doc.StartPage(i);
                                    printView.PrintToPdfPage(pdfPage);
                                    doc.FinishPage(pdfPage);
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no pages, the failure is reported and the document is disposed
                        // before returning, so nothing is written to the destination.
                        callback.OnWriteFailed("No pages to print");
                        doc.Close();
                        doc.Dispose();
                        doc = null;
                        return;
                    }
                }

                catch (ColumnTooWideException ex)
                {
                    Toast.MakeText(AppActivity.appActivity, ex.Message, ToastLength.Long).Show();

                    // Assume that if the printView throws this exception, it is the last attempted print, and finish off the page
                    if (pdfPage == null)
                    {
                        pdfPage = doc.StartPage(0);
                    }
                    doc.FinishPage(pdfPage);
                }

                // The finally block always closes and clears the document, whether writing
                // succeeded or failed, so the next layout or write starts from scratch.
                try
                {
                    WritePrintedPdfDoc(destination);
                }
                catch (System.IO.IOException e)
                {
                    callback.OnWriteFailed(e.Message);
                    return;
                }
                finally
                {
                    doc.Close();
                    doc.Dispose();
                    doc = null;
                }

                // The requested ranges are reported back as the pages written.
                callback.OnWriteFinished(pages);
            }
        }
    }
}

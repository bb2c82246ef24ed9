/*
 * Builds the backstage Share tab and runs its sharing actions. The tab is a license-gated root
 * layout around a titled tab view that holds two buttons, one for emailing a link and one for
 * sharing a link. Every static action first compares LicenseMode with AdvancedViewer and shows the
 * subscription banner when the mode is below it. ShareEmailAttachment renders the current
 * printable view to an A3 PDF in the public Downloads folder, writes the file on a thread-pool
 * thread, then returns to the UI thread to send it by email. The link actions need the current
 * location to be a CloudFileLocation, and treat a link equal to the localized "not supported" text
 * as failure.
 */
using System;
using System.IO;
using System.Text;

using Android.OS;
using Android.App;
using Android.Net;
using Android.Views;
using Android.Widget;

using Java.IO;

using ProjectViewer_android.Interfaces;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Dialogs;
using ProjectViewer_android.Classes.Velvario;
using ProjectViewer_android.Classes.License;
using ProjectViewer_android.Classes.Subscriptions;
using ProjectViewer_android.Classes.Utils;
using ProjectViewer_android.Classes.Adapters;

namespace ProjectViewer_android.Classes.Fragments.Backstage
{
	public class ShareTabFragment : Fragment
	{
		/// <summary>
		/// Gated at AdvancedViewer. Its RequiredLicense is passed to each button, and its Locked
		/// state sets the sign-in bar colour in OnResume.
		/// </summary>
		private LockableLayout _rootLayout;
		/// <summary>
		/// Receives every button that AddButton creates.
		/// </summary>
		private BackstageTabView _contentLayout;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// The root layout must exist before AddButton is called, or AddButton throws.
			_rootLayout = new LockableLayout(Activity, LicenseManager.LicenseModes.AdvancedViewer);

			_contentLayout = new BackstageTabView(Activity, AppActivity.Internationalize("kFile_Share"));
			_rootLayout.AddView(_contentLayout);

			AddButton(AppActivity.Internationalize("kFile_EmailLink"), Resource.Drawable.bc_sub_portrait, EmailLink);
			AddButton(AppActivity.Internationalize("kFile_ShareLink"), Resource.Drawable.bc_calendar2, ShareLink);

			return _rootLayout;
		}

		public static void ShareEmailAttachment()
		{
			// The callback is assigned before SaveOnExternalStorage is called, so it is in place
			// by that call. The license check runs inside the callback, when it is invoked.
			AppActivity.OnPermissionCallback = () =>
			{
				if (LicenseManager.LicenseMode < LicenseManager.LicenseModes.AdvancedViewer)
				{
					SubscriptionsBannerDialog.Show();
					return;
				}

				IPrintableView pv = AppActivity.CurrentViewFragment as IPrintableView;

				if (pv == null)
				{
					InformationDialog.Show("Error", "Current view doesn't support this operation!");
					return;
				}

				var activity = ProjectViewer_android.Classes.AndroidHelper.Application.Activity;
				StreamWriter streamWriter = null;
				Java.IO.File outputFile = null;

				try
				{
					// The file name is fixed, so each export overwrites the previous file. If the
					// writer cannot be opened, only the error dialog is shown and no loading UI
					// appears.
					string path = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads) + "/tmp_velvario_share.pdf";
					streamWriter = new StreamWriter(path);
					outputFile = new Java.IO.File(path);
				}
				catch
				{
					InformationDialog.Show("Error", "Unable to export to PDF file.");
					return;
				}

				LoadingDialog loadingDlg = new LoadingDialog();
				loadingDlg.Show(activity.FragmentManager, "loading dialog");
				Toast savingToast = Toast.MakeText(activity, AppActivity.Internationalize("kFile_SavingMsg"), ToastLength.Long);
				savingToast.Show();

				// The 100 ms delay on the main looper lets the loading dialog and toast appear
				// before rendering blocks the UI thread.
				new Handler(activity.MainLooper).PostDelayed(() =>
				{
					ProjectViewer_android.Classes.Views.GanttChartView.PrintView printView = pv.GetPrintView();
					// Colour output on ISO A3 with zero minimum margins.
					printView.PrintAttributes = new Android.Print.PrintAttributes.Builder()
						.SetColorMode(Android.Print.PrintColorMode.Color)
						.SetMediaSize(Android.Print.PrintAttributes.MediaSize.IsoA3)
						.SetMinMargins(new Android.Print.PrintAttributes.Margins(0, 0, 0, 0))
						.Build();

					Android.Graphics.Pdf.PdfDocument pdf = new Android.Graphics.Pdf.PdfDocument();
					printView.PrintToPdf(pdf);

					// The PDF is written off the UI thread, and the using block disposes the
					// writer after the flush.
					System.Threading.ThreadPool.QueueUserWorkItem((object s) =>
					{
						using (streamWriter)
						{
							pdf.WriteTo(streamWriter.BaseStream);
							streamWriter.Flush();
						}

						// Dismissing dialogs and starting the email must happen on the UI thread.
						AppActivity.RunOnUiThreadHelper.Execute(() =>
						{
							loadingDlg.Dismiss();
							savingToast.Cancel();
							Toast.MakeText(activity, AppActivity.Internationalize("kFile_SavedMsg"), ToastLength.Long).Show();

							// create email
							Android.Net.Uri mUri = Android.Net.Uri.FromFile(outputFile);
							// The subject is the project tab text, which may be empty, and the
							// body is empty.
							new EmailBuilder()
								.SetSubject(AppActivity.MPPFile.ProjectHeader.ProjectTab)
								.SetBody("")
								.SetAttachment(mUri)
								.Send();
						});
					});
				}, 100);
			};

			AppActivity.SaveOnExternalStorage();
		}
		
		public static void EmailLink()
		{
			if (LicenseManager.LicenseMode < LicenseManager.LicenseModes.AdvancedViewer)
			{
				SubscriptionsBannerDialog.Show();
			}
			else
			{
				CloudFileLocation loc = AppActivity.CurrentFileLocation as CloudFileLocation;

				if (loc == null)
				{
					InformationDialog.Show(AppActivity.ApplicationName, AppActivity.Internationalize("kShareLink_LocationNotSupported"));
				}
				else
				{
					var link = loc.GetShareLink();
					// GetShareLink signals an unsupported location by returning the same localized
					// message, so the two strings are compared.
					if (link.Equals(AppActivity.Internationalize("kShareLink_LocationNotSupported")))
					{
						InformationDialog.Show(AppActivity.ApplicationName, AppActivity.Internationalize("kShareLink_LocationNotSupported"));
					}
					else
					{
						// If ProjectTab is "Plan A", the name is "Plan A". If it is null or empty,
						// mFileName is used.
						var fileName = !string.IsNullOrEmpty(AppActivity.MPPFile.ProjectHeader.ProjectTab) ? AppActivity.MPPFile.ProjectHeader.ProjectTab : AppActivity.MPPFile.mFileName;
						var body = new StringBuilder();
						// The result is the invitation text, a line break, then "name: link".
						body.Append(AppActivity.Internationalize("kEmailLink_Invitation"));
						body.AppendLine();
						body.Append(fileName + ": " + link);
						new EmailBuilder().SetSubject(fileName).SetBody(body.ToString()).Send();
					}
				}
			}
		}

		public static void ShareLink()
		{
			if (LicenseManager.LicenseMode < LicenseManager.LicenseModes.AdvancedViewer)
			{
				SubscriptionsBannerDialog.Show();
			}
			else
			{
				CloudFileLocation loc = AppActivity.CurrentFileLocation as CloudFileLocation;
				
				if (loc == null)
				{
					InformationDialog.Show(AppActivity.ApplicationName, AppActivity.Internationalize("kShareLink_LocationNotSupported"));
				}
				else
				{
					string link = loc.GetShareLink();

					if (link.Equals(AppActivity.Internationalize("kShareLink_LocationNotSupported")))
					{
						InformationDialog.Show(AppActivity.ApplicationName, AppActivity.Internationalize("kShareLink_LocationNotSupported"));
					}
					else
					{
						ShareLinkDialog.Show(link);
					}
				}
			}
		}

		/// <summary>
		/// The button takes its license requirement from the root layout. A null onClick makes a
		/// click do nothing.
		/// </summary>
		private LockableButton AddButton(string title, int icon, Action onClick, bool addToLayout = true)
		{
			if(_rootLayout == null)
			{
				throw new InvalidOperationException("_rootLayout must be initialized before calling this method");
			}

			LockableButton btn = new LockableButton(Activity, title, Compatibility.Context.GetDrawable(Activity, icon), _rootLayout.RequiredLicense, Resource.Layout.BackstageTabButton_local);
			btn.Click += (o, a) =>
			{
				onClick?.Invoke();
			};

			_contentLayout.AddView(btn);

			return btn;
		}

		public override void OnResume()
		{
			// Forces a full garbage collection each time the tab resumes.
			GC.Collect();
						
			base.OnResume();

			// Only on tablets in universal mode: the sign-in bar turns white while the tab is
			// locked and black otherwise.
			if (ProjectViewer_android.Classes.AndroidHelper.Application.IsTablet && AppActivity.IsUniversal)
			{
				if (_rootLayout.Locked)
				{
					TabletMainActivity.SignInTopView?.SetColor(Android.Graphics.Color.White);
				}
				else
				{
					TabletMainActivity.SignInTopView?.SetColor(Android.Graphics.Color.Black);
				}
			}
		}
	}
}

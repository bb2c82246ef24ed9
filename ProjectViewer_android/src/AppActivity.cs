/*
 * Bootstraps the app process and then acts as a static hub for the rest of it. OnCreate loads
 * settings, both language tables, the recent-projects list and the autosave timer, then starts the
 * tablet or phone main activity and passes on any file another app asked to open. Project files
 * come in through OpenProjectFromDevice, OpenTemplate, OpenFromUrl, LoadUnsavedProject or the
 * cloud chain OpenFromCloud, OpenFileFromCloud and LoadFile. Each of these ends in LoadFile, which
 * replaces the shared MPPFile on a pool thread and posts its UI work back through
 * RunOnUiThreadHelper. Cloud consumers live in the clouds dictionary filled by InitClouds and are
 * looked up by lowercase name. Exports store their work in OnPermissionCallback and run it through
 * SaveOnExternalStorage once write permission is granted.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Timers;
using System.Net;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Android.Print;
using Android.Webkit;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using ValdeTra.Mpp;
using AlveTra;
using AlveTra.GridControl;
using AlveTra.PseudoDrawing;
using CylaNex;
using Global = AlveTra.Global;
using PrinoZa;
using ProjectViewer_android.Classes;
using ProjectViewer_android.Classes.Dialogs;
using ProjectViewer_android.Classes.Drawing;
using ProjectViewer_android.Classes.Utils;
using ProjectViewer_android.Classes.Fragments.Phone.Dialogs;
using ProjectViewer_android.Classes.Subscriptions;
using ProjectViewer_android.Classes.Subscriptions.Provider;
using ProjectViewer_android.Classes.Utils.GoogleSignIn;
using ProjectViewer_android.Classes.Views;
using ProjectViewer_android.Interfaces;
using static ProjectViewer_android.Classes.Utils.PMOHelper;
using static ProjectViewer_android.Classes.Utils.ProjectFile;
using Task = ValdeTra.Mpp.Task;
using Java.Util.Concurrent.Atomic;
using AndroidHelper = ProjectViewer_android.Classes.AndroidHelper;
using Velvario.Print;

namespace ProjectViewer_android
{
    /// <summary>
    /// MainLauncher is false, so the manifest entry made from this attribute is not the launcher.
    /// OnCreate here only prepares shared state and then starts the device-specific main activity.
    /// </summary>
    [Activity(Label = "AppActivity", MainLauncher = false, Icon = "@mipmap/pp365icons72x72", Theme = "@android:style/Theme.Holo.Light.NoActionBar")]
    public class AppActivity : Activity
    {
        public bool IsPaused = true;

        public const bool Debug = false;
        /// <summary>
        /// One shared instance. Every pool-thread block in this class posts its UI changes through
        /// Execute on it instead of touching views directly.
        /// </summary>
        public readonly static Classes.Velvario.SafeRunOnUiThread RunOnUiThreadHelper = new Classes.Velvario.SafeRunOnUiThread();
        
        public static int UniversalRowHeight { get; } = 30;

        /// <summary>
        /// The open project, shared by the whole app. LoadFile sets it to null while a load runs,
        /// assigns the new file on success, restores the previous one on failure and falls back to
        /// an empty project when nothing is left. Readers on other threads can therefore briefly
        /// see null, and the autosave paths guard it with ?..
        /// </summary>
        public static MPPFile MPPFile;
        /// <summary>
        /// Where a save writes back to. It is a LocalFileLocation for device files and Save As
        /// targets, a CloudFileLocation for cloud opens, and null for assets, recovered files and
        /// streams from other apps. Autosave does nothing while it is null.
        /// </summary>
        public static FileLocation CurrentFileLocation;
        /// <summary>
        /// Stream handed to LoadFile's worker. It selects the local-stream branch only while
        /// cloudFileToLoad is null, and it is cleared once that load succeeds or the empty fallback
        /// file is built.
        /// </summary>
        public static Stream fileStreamToLoad;
        /// <summary>
        /// Display name of the stream being loaded: the file name from the URI with .mpp removed,
        /// or else the name passed to LoadFile.
        /// </summary>
        public static string fileFromStreamName;
        /// <summary>
        /// Pending cloud download. OpenFileFromCloud sets it just before calling LoadFile, which
        /// then reads its fileStream instead of the plain stream and clears it after loading or on
        /// failure.
        /// </summary>
        public static CloudFileData cloudFileToLoad;

        /// <summary>
        /// One timer for the whole process, created lazily by SetAutoSave. Later calls only change
        /// its interval or stop it.
        /// </summary>
        private static System.Timers.Timer autosaveTimer;
        /// <summary>
        /// Current UI language, loaded in OnCreate from LanguagePath and copied to Global.lang by
        /// SetupFieldsInPCL.
        /// </summary>
        public static Lang lang;
        /// <summary>
        /// English table loaded in OnCreate. Internationalize falls back to it when a key is
        /// missing from lang.
        /// </summary>
        private static Lang enLang;
        /// <summary>
        /// Persisted preferences plus the recent-file strings in items. items is kept in the same
        /// order as backstageOpenRecentProjectsList, and AddProject edits both lists by index.
        /// </summary>
        public static Recent Settings;
        public static string Language = "En";
        /// <summary>
        /// Asset path of the current language file. OnCreate opens it with Assets.Open to fill
        /// lang.
        /// </summary>
        public static string LanguagePath = "";
        public static string LanguageID = "1033";
        public const bool UseOnlineUsersClient = true;
        public static bool RefreshSubscription { get; set; } = true;
        /// <summary>
        /// Cloud item of the open file, or null when the file did not come from a cloud consumer. A
        /// failed load puts the previous value back.
        /// </summary>
        public static PrinoZa.CloudItem fileLocation;
        /// <summary>
        /// Percent complete of the first entry in AllTasks, read at load time. -1 stands for a null
        /// value.
        /// </summary>
        public static int oldPercentComplete;
        public static bool ExclusiveModeConnectionWasSent = false;
        public static bool ShouldEnterInTaskUpdateMode = false;
        public static Drive365OnlineUsersClient Drive365OnlineUsersClientInstance = new Drive365OnlineUsersClient(UseOnlineUsersClient);
        public static OptionsViewDate OptionsViewDate = null;
        /// <summary>
        /// Cloud consumers keyed by lowercase name, filled by InitClouds. OpenUrl and
        /// OpenFileFromCloud look entries up with ToLower() of a stored name, so keys must stay
        /// lowercase. A name that has no entry throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<string, CloudStorageConsumer> clouds = new Dictionary<string, CloudStorageConsumer>();
        public static float zoomScale = 1f;
        /// <summary>
        /// Starts at 1.25. OnCreate replaces it with 2 / density on screens whose density is below
        /// 2.
        /// </summary>
        public static float normalizedScale { get; set; } = 1.25f;
        /// <summary>
        /// Page margins in inches, 0.5 on every side by default. ExportToPdf swaps in narrower
        /// margins for the length of one export.
        /// </summary>
        public static Margins PrintMargins = new Margins(0.5, 0.5, 0.5, 0.5);
        /// <summary>
        /// Set to true as soon as LoadFile starts, before anything is read. It therefore reports
        /// that a load was begun, not that one succeeded.
        /// </summary>
        public static bool mppIsOpen;

        private static TabletMainActivity tabletActivity;
        private static PhoneMainActivity phoneActivity;
        private static Android.Content.ClipData clipData;

        /// <summary>
        /// Assigning either main activity also runs SetupFieldsInPCL, so the shared drawing
        /// resources are ready before the first view draws. Only the first such call does any work
        /// there.
        /// </summary>
        public static TabletMainActivity TabletActivity
        {
            get { return tabletActivity; }
            set
            {
                tabletActivity = value;
                SetupFieldsInPCL();
            }
        }

        /// <summary>
        /// Phone counterpart of TabletActivity. GetActivity and most static helpers choose between
        /// the two by IsTablet, while GlobalContext and LoadFile choose by which one is non-null.
        /// </summary>
        public static PhoneMainActivity PhoneActivity
        {
            get { return phoneActivity; }
            set
            {
                phoneActivity = value;
                SetupFieldsInPCL();
            }
        }

        /// <summary>
        /// Setting it refreshes the tablet's button enabled state. On a phone the value is only
        /// stored.
        /// </summary>
        public static Android.Content.ClipData ClipData
        {
            get { return clipData; }
            set
            {
                clipData = value;
                if (TabletActivity != null)
                {
                    TabletActivity.RefreshButtonsEnabledState();
                }
            }
        }

        /// <summary>
        /// Fixed product flags. With these values CanEdit reduces to the license check, OnCreate
        /// always turns edit mode on, and every IsProjectPlan365 branch below is the one taken.
        /// </summary>
        public static bool IsProjectViewer => false;
        public static bool IsProjectPlan365 => true;
        public static bool IsUniversal => true;

        /// <summary>
        /// True only when the backstage of the current device's main activity is visible and
        /// showing the given tab. The matching main activity must already be assigned, because it
        /// is dereferenced without a null check.
        /// </summary>
        public static bool IsBackstage(Classes.Fragments.Phone.Content.Backstage.BackstageFragment.BackstageTabs tab)
        {
            if (ProjectViewer_android.Classes.AndroidHelper.Application.IsTablet) return TabletActivity.BackstageScreen.IsVisible && TabletActivity.BackstageScreen.CurrentTab == tab;
            return PhoneActivity.BackstageScreen.IsVisible && PhoneActivity.BackstageScreen.CurrentTab == tab;
        }

        /// <summary>
        /// The fragment shown in the views screen, or null before the main activity is assigned.
        /// The export methods read it to decide what to print, capture or export.
        /// </summary>
        public static Android.App.Fragment CurrentViewFragment
        {
            get
            {
                if (ProjectViewer_android.Classes.AndroidHelper.Application.IsTablet) return TabletActivity?.ViewsScreen.CurrentFragment;
                return PhoneActivity?.ViewsScreen.CurrentFragment;
            }
        }

        /// <summary>
        /// Set at the very start of OnCreate. Static helpers use it to reach assets and private
        /// preferences, and GetActivity falls back to it before a main activity exists.
        /// </summary>
        public static AppActivity appActivity;
        /// <summary>
        /// Entry for the project last opened. OnCreate starts it as an empty placeholder; LoadFile,
        /// OpenTemplate and the cloud callbacks replace it.
        /// </summary>
        public static OpenedProject OpenedProject;
        /// <summary>
        /// Recent projects, newest first, with capacity RecentlyFileNumber. It mirrors
        /// Settings.items entry for entry, so any change must go through AddProject or change both
        /// lists at the same index.
        /// </summary>
        public List<OpenedProject> backstageOpenRecentProjectsList = new List<OpenedProject>();
        /// <summary>
        /// Rebuilt for every loaded file, as a separate instance from Global.app.UnassignedRes.
        /// </summary>
        public ValdeTra.Mpp.Resource UnassignedResource;
        /// <summary>
        /// Report generator for the current file. It is rebuilt at the end of each LoadFile with
        /// print settings that turn on borders, page numbers, the print and preview buttons and
        /// plain scaling.
        /// </summary>
        public static HReports m_Reports;
        /// <summary>
        /// Keyed by localized view names. Writes to it are made while holding
        /// firstResourceInitLock.
        /// </summary>
        public IDictionary<string, bool> FirstResourceInit { get; set; }
        public static object firstResourceInitLock = new object();

        /// <summary>
        /// Request codes passed to ActivityCompat.RequestPermissions, so each permission result can
        /// be matched to its request: read only, write only, or both.
        /// </summary>
        public static readonly int REQUEST_READ_EXTERNAL_STORAGE = 0;
        public static readonly int REQUEST_WRITE_EXTERNAL_STORAGE = 1;
        public static readonly int REQUEST_READ_AND_WRITE_EXTERNAL_STORAGE = 2;
        /// <summary>
        /// Both storage permissions, requested together by
        /// RequestReadAndWriteExternalStoragePermission.
        /// </summary>
        private static string[] PERMISSIONS = { Manifest.Permission.ReadExternalStorage, Manifest.Permission.WriteExternalStorage };
        private static bool changesWereMade = false;

        /// <summary>
        /// Holds one pending action for a task that needs storage access. Each export assigns it
        /// before calling SaveOnExternalStorage, so a later export replaces one still waiting for
        /// permission.
        /// </summary>
        public static Action OnPermissionCallback { get; set; }

        /// <summary>
        /// The setter stores the flag for everyone, but the getter masks it for non-editors. As a
        /// result AutosaveTimer_Elapsed and SaveRecoveryFile see no changes without edit rights.
        /// </summary>
        public static bool ChangesWereMade
        {
            get
            {
                // Without edit rights, pending changes are never reported.
                if (!CanEdit) return false;

                return changesWereMade;

            }
            set
            {

                changesWereMade = value;
            }
        }

        /// <summary>
        /// Edit rights come from the license. With IsUniversal and IsProjectPlan365 both true, the
        /// result equals LicenseManager.IsCompleteEditor.
        /// </summary>
        public static bool CanEdit
        {
            get
            {
                bool result = Classes.License.LicenseManager.IsCompleteEditor;

                if (IsUniversal)
                {
                    return result && IsProjectPlan365;
                }

                return result;
            }
        }

        /// <summary>
        /// FinishAffinity closes the current main activity together with the activities beneath it
        /// in the same task.
        /// </summary>
        public static void Exit()
        {

            AppActivity.GetActivity().FinishAffinity();
        }

        /// <summary>
        /// recover receives a FileStream that is opened here and not closed here, so recover owns
        /// that stream. With no prompt, discard runs synchronously; with a prompt, one of the two
        /// callbacks runs later from the dialog.
        /// </summary>
        public static void RecoverUnsavedFile(Action<FileStream> recover, Action discard)
        {
            var crashPath = GetCrashFilePath();
            var recoveryPath = GetRecoveryFilePath();
            var crashExists = File.Exists(crashPath);
            var recoveryExists = File.Exists(recoveryPath);

            // Without edit rights, or with nothing to recover, the discard path runs straight
            // away.
            if (CanEdit && (crashExists || recoveryExists))
            {
                string path;
                var dialog = new ConfirmationDialog()
                {
                    Title = "Recovery",
                    Message = "Load last unsaved project?"
                };
                // Chosen once, so both dialog handlers act on the same file.
                path = crashExists ? crashPath : recoveryPath;
                dialog.OnPositive = () =>
                {
                    // The crash file takes priority over the recovery file when both exist. It is
                    // deleted after recovery, while the recovery file stays in place until it is
                    // discarded.
                    var stream = new FileStream(path, FileMode.Open);
                    recover(stream);
                    if (crashExists) File.Delete(path);
                };
                // Declining runs discard and deletes the offered file. When both files existed,
                // only the crash file is removed, so the recovery file is offered again next time.
                dialog.OnNegative = () =>
                {
                    discard();
                    File.Delete(path);
                };
                dialog.Show(GetActivity().FragmentManager, "Recovery confirmation dialog");
            }
            else discard();
        }

        /// <summary>
        /// Starts at -2. Like ClipData and SelectedTaskOrResource, setting it refreshes the tablet
        /// button state.
        /// </summary>
        private int columnSelected = -2;
        public int ColumnSelected
        {
            get { return columnSelected; }
            set
            {

                columnSelected = value;
                if (TabletActivity != null)
                {
                    TabletActivity.RefreshButtonsEnabledState();
                }
            }
        }

        /// <summary>
        /// The tablet call passes false as its first argument. Both paths pass changed on.
        /// </summary>
        public static void RefreshCurrentScreen(bool changed = false)
        {
            if (ProjectViewer_android.Classes.AndroidHelper.Application.IsTablet) TabletActivity.RefreshScreen(false, changed);
            else PhoneActivity.RefreshScreen(changed);
        }

        /// <summary>
        /// Typed object, so any value can be stored. It starts as a boxed -1 rather than null, and
        /// setting it refreshes the tablet buttons.
        /// </summary>
        private object selectedTaskOrResource = (object)-1;
        public object SelectedTaskOrResource
        {
            get { return selectedTaskOrResource; }
            set
            {

                selectedTaskOrResource = value;
                if (TabletActivity != null)
                {
                    TabletActivity.RefreshButtonsEnabledState();
                }
            }
        }


        /// <summary>
        /// With IsProjectPlan365 fixed to true, the first name is returned. It also becomes
        /// Global.ProductName and the title of the information dialogs opened below.
        /// </summary>
        public static string ApplicationName
        {
            get
            {
                if (IsProjectPlan365) return "Project Plan 365";
                return "gProjectViewer";
            }
        }

        public static string HelpUrl
        {
            get
            {
                if (IsProjectPlan365)
                {
                    return AndroidHelper.Application.IsTablet ? "https://www.vendor-portal.example/onlinehelp/" : "https://www.vendor-portal.example/onlinehelp/";
                }
                return AndroidHelper.Application.IsTablet ? "http://docs-site.example/onlinehelp/projectviewerandroid/" : "http://docs-site.example/onlinehelp/projectviewerandroid/";
            }
        }

        public static string MoreInformationUrl
        {
            get
            {
                if (IsProjectPlan365)
                {
                    return AndroidHelper.Application.IsTablet ? "https://www.vendor-portal.example/onlinehelp/" : "https://www.vendor-portal.example/onlinehelp/";
                }
                return AndroidHelper.Application.IsTablet ? "https://www.vendor-portal.example/articles/subscription-android-options/" : "https://www.vendor-portal.example/articles/subscription-android-options/";
            }
        }


        #region onCreate

        protected override void OnCreate(Bundle bundle)
        {
            // Assigned before anything else because the later steps read assets and preferences
            // through appActivity, and GetActivity falls back to it.
            appActivity = this;

            base.OnCreate(bundle);
            // Must run before the IsTablet checks below, which choose the main activity to start.
            ProjectViewer_android.Classes.AndroidHelper.Application.UpdateIsTablet(this);
            // With both flags true, this always takes the edit-mode branch and sets
            // Global.HPPMode.
            if (IsUniversal || IsProjectPlan365)
            {
                if (IsProjectPlan365)
                {
                    MPPFile.SetEditMode(true);
                    Global.HPPMode = true;
                }
                else
                {
                    MPPFile.SetEditMode(false);
                    Global.HPPMode = false;
                }
            }

            // Removing before adding keeps the handler attached only once when OnCreate runs
            // again.
            AndroidEnvironment.UnhandledExceptionRaiser -= AndroidEnvironment_UnhandledExceptionRaiser;
            AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironment_UnhandledExceptionRaiser;

            bool isLoadingIntent = false;

            // An ActionView intent means another app asked to open a file; its data string is
            // passed on to the main activity under "open-file".
            if (Intent != null && Intent.Action != null && Intent.Action.Equals(Intent.ActionView))
            {

                isLoadingIntent = true;
            }
            Drive365OnlineUsersClient.UseBetaService = false;
            // Settings must exist before the date format, recent list and autosave interval are
            // read from it below.
            Settings = new Recent(this);

            // Empty placeholder, so code that reads OpenedProject before the first load does not
            // see null.
            OpenedProject = new OpenedProject("", "", "", 0, "", null);

            lang = new Lang();
            // Each using block closes its asset stream as soon as the table is loaded.
            using (var data = appActivity.Assets.Open(LanguagePath))
            {
                lang.LoadLangFile(data);
            }

            enLang = new Lang();
            using (var data = appActivity.Assets.Open("Languages/English.xml"))
            {
                enLang.LoadLangFile(data);
            }

            // Passes a path pattern with a {0} placeholder, together with a callback that opens a
            // named file from assets.
            Lang.PrefetchDisplayNames("Languages/{0}.xml", file => appActivity.Assets.Open(file));

            // Date display options taken from saved settings. LoadFile assigns this same object to
            // every file it loads.
            OptionsViewDate = new OptionsViewDate(lang);
            OptionsViewDate.Default = Settings.DateFormat;
            // Both values are overwritten on every start, so the recent list is always enabled and
            // holds at most 9 entries, whatever was stored.
            Settings.RecentlyFileNumber = 9;
            Settings.UseRecentlyUsedFileList = true;

            // This only pre-sizes the list. The limit itself is enforced in AddProject.
            backstageOpenRecentProjectsList.Capacity = Settings.RecentlyFileNumber;
            // Entries that cannot be parsed into an OpenedProject are dropped from the stored
            // settings, so the list and settings stay aligned.
            if (Settings.items.Count > 0)
            {
                var itemsToRemove = new List<string>();
                foreach (var item in Settings.items)
                {
                    try
                    {
                        // The OpenedProject constructor parses the stored string and throws on a
                        // malformed one, which sends it to itemsToRemove.
                        var unit = new OpenedProject(item);
                        appActivity.backstageOpenRecentProjectsList.Add(unit);
                    }
                    catch (Exception e)
                    {
                        itemsToRemove.Add(item);
                    }
                }

                // RemoveAll drops every copy of a bad string, duplicates included. items then
                // holds exactly the entries that parsed, in the same order as the list.
                Settings.items.RemoveAll(item => itemsToRemove.Contains(item));
            }

            // On screens below density 2 the scale is 2 / density, for example 2 / 1.5 = 1.33 for
            // hdpi. Otherwise the default of 1.25 is kept.
            if (appActivity.Resources.DisplayMetrics.Density < 2.0f)//mdpi or ldpi
            {
                normalizedScale = 1.0f / 0.5f / appActivity.Resources.DisplayMetrics.Density;
            }
            // SetAutoSave writes the interval back to Settings and starts the timer only for a
            // positive value.
            SetAutoSave(Settings.AutosaveInterval);

            Intent intent;
            // This activity only bootstraps shared state and then hands off to the tablet or phone
            // main activity.
            if (AndroidHelper.Application.IsTablet) intent = new Intent(this, typeof(TabletMainActivity));
            else intent = new Intent(this, typeof(PhoneMainActivity));

            // Only an ActionView launch gets the open-file extra. The bundle carries the intent's
            // data string under the key file.
            if (isLoadingIntent)
            {
                var openFileBundle = new Bundle();
                openFileBundle.PutString("file", Intent.DataString);
                intent.PutExtra("open-file", openFileBundle);
            }
            // The data URI is copied in every case, so the main activity also receives it
            // directly. For a normal launch it is whatever this intent carried, which may be null.
            intent.SetData(Intent.Data);
            StartActivity(intent);
        }

        #endregion

        /// <summary>
        /// Fixed path in the personal folder, shared by SaveRecoveryFile, AutosaveTimer_Elapsed,
        /// RecoverUnsavedFile and LoadUnsavedProject.
        /// </summary>
        public static string GetRecoveryFilePath()
        {
            return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\recovery.mpp";
        }

        /// <summary>
        /// Written only by the unhandled-exception handler. RecoverUnsavedFile prefers it over the
        /// recovery file.
        /// </summary>
        public static string GetCrashFilePath()
        {
            return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\crash.mpp";
        }

        /// <summary>
        /// Walks the InnerException chain from the outermost exception inward. Each level adds its
        /// message and stack trace followed by a short dashed line, and a long dashed line closes
        /// the text. An exception with one inner exception yields two blocks; null yields only the
        /// closing line.
        /// </summary>
        public static string StringifyException(System.Exception exception)
        {
            var builder = new StringBuilder();
            while (exception != null)
            {
                builder.AppendLine("Message: " + exception.Message);
                builder.AppendLine("Stack trace: " + exception.StackTrace);
                exception = exception.InnerException;
                builder.AppendLine("-------------");
            }
            builder.AppendLine("-----------------------");

            return builder.ToString();
        }

        private void AndroidEnvironment_UnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs e)
        {
            // Only editors get a crash snapshot. The file is written as crash.mpp so
            // RecoverUnsavedFile can offer it on the next start.
            if (!CanEdit) return;

            try
            {
                var crashFilePath = GetCrashFilePath();

                var fileExtension = "";
                // Save returns the serialized project in memory, and the extension it reports is
                // not used. The position is reset before copying so that the whole stream is
                // written.
                var stream = MPPFile.Save("mpp", out fileExtension);
                stream.Position = 0;
                // FileMode.Create overwrites a crash file left by an earlier crash. Any failure in
                // this block is swallowed, so the handler itself never throws.
                using (var streamToWrite = new FileStream(crashFilePath, FileMode.Create))
                {
                    stream.CopyTo(streamToWrite);
                    streamToWrite.Flush();
                }
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Loads a drawable by resource path and copies its intrinsic size into Width and Height.
        /// Callers can change those copies afterwards, as the PlusMinus and ModeIndicators setup
        /// below does.
        /// </summary>
        public static AndroidImage CreateImagePCL(string path)
        {
            AndroidImage result = new AndroidImage
            {
                Image = Velvario.Web.Utils.LoadImageFromBundle(path)
            };

            result.Height = result.Image.IntrinsicHeight;
            result.Width = result.Image.IntrinsicWidth;
            return result;
        }

        #region setUpAndroid

        public static void SetupFieldsInPCL()
        {
            // Runs its body only once, on the first call after lang and the column images are
            // unset. It is reached again from both the TabletActivity and PhoneActivity setters.
            if (Global.lang == null || TColumn.ColumnImages == null)
            {
                // Global settings that the shared drawing code reads. lang must already be loaded,
                // which OnCreate does before it starts the main activity whose assignment leads
                // here.
                Global.Platform = Platform.Android;
                Global.lang = lang;
                Global.app.Lang = lang;
                Global.ProductName = ApplicationName;
                Global.IsTablet = true;

                #region GridView
                // android uses this
                Global.PlusMinusIconExtraTouchArea = 10;

                // Each ImageList is filled by position, so the order below decides the index at
                // which each image is found.
                TColumn.ColumnImages = new ImageList();
                TColumn.ColumnImages.Images = new Image[1];
                TColumn.ColumnImages.Images[0] = CreateImagePCL("@drawable/indicators");

                #endregion

                #region Task Indicators

                // Three status images at indexes 0 to 2: complete, on schedule and late.
                StatusIndicators.taskstatus = new ImageList();
                StatusIndicators.taskstatus.Images = new Image[3];
                StatusIndicators.taskstatus.Images[0] = CreateImagePCL("@drawable/complete");
                StatusIndicators.taskstatus.Images[1] = CreateImagePCL("@drawable/onschedule");
                StatusIndicators.taskstatus.Images[2] = CreateImagePCL("@drawable/late");

                Indicators.miscellaneous = new ImageList();
                Indicators.miscellaneous.Images = new Image[4];
                Indicators.miscellaneous.Images[0] = CreateImagePCL("@drawable/deadline");
                Indicators.miscellaneous.Images[1] = CreateImagePCL("@drawable/hyperlink");
                Indicators.miscellaneous.Images[2] = CreateImagePCL("@drawable/leveling");
                Indicators.miscellaneous.Images[3] = CreateImagePCL("@drawable/note");


                Indicators.constraint = new ImageList();
                Indicators.constraint.Images = new Image[3];
                Indicators.constraint.Images[0] = CreateImagePCL("@drawable/taskiconstartnoearlier");
                Indicators.constraint.Images[1] = CreateImagePCL("@drawable/taskiconmustfinishon");
                Indicators.constraint.Images[2] = CreateImagePCL("@drawable/not_scheduled");

                Indicators.tasktype = new ImageList();
                Indicators.tasktype.Images = new Image[6];
                Indicators.tasktype.Images[0] = CreateImagePCL("@drawable/calendar");
                Indicators.tasktype.Images[1] = CreateImagePCL("@drawable/completed");
                Indicators.tasktype.Images[2] = CreateImagePCL("@drawable/inserted_project");
                Indicators.tasktype.Images[3] = CreateImagePCL("@drawable/master_project");
                Indicators.tasktype.Images[4] = CreateImagePCL("@drawable/non_intersecting");
                Indicators.tasktype.Images[5] = CreateImagePCL("@drawable/recurring");
                #endregion

                #region GraphicalIndicatorsImages
                GraphicalIndicatorsImages.Images = new ImageList();
                // Graphical indicator drawables are expected to be named i0 to i65.
                GraphicalIndicatorsImages.Images.Images = new Image[66];
                for (int i = 0; i < 66; i ++)
                { 
                    GraphicalIndicatorsImages.Images.Images[i] = CreateImagePCL("@drawable/i" + i);
                }
                #endregion

                #region PlusMinus

                PlusMinus.TriangleImages = new ImageList();
                PlusMinus.TriangleImages.Images = new Image[2];
                PlusMinus.TriangleImages.Images[0] = CreateImagePCL("@drawable/right_triangle");

                // these are needed to be narrowed because they extend outside the cell see
                // in notes column when grouping by percent complete
                PlusMinus.TriangleImages.Images[0].Width = PlusMinus.TriangleImages.Images[0].Width - 3;
                PlusMinus.TriangleImages.Images[0].Height = PlusMinus.TriangleImages.Images[0].Height - 3;

                PlusMinus.TriangleImages.Images[1] = CreateImagePCL("@drawable/down_triangle");
                PlusMinus.TriangleImages.Images[1].Width = PlusMinus.TriangleImages.Images[1].Width - 3;
                PlusMinus.TriangleImages.Images[1].Height = PlusMinus.TriangleImages.Images[1].Height - 3;
                #endregion

                #region ModeIndicators
                ModeIndicators.taskMode = new ImageList();
                ModeIndicators.taskMode.Images = new Image[2];
                ModeIndicators.taskMode.Images[0] = CreateImagePCL("@drawable/autoscheduled");
                // 20 dp converted to pixels, so the drawn size of the mode icons follows the
                // screen density rather than the drawable's own size.
                ModeIndicators.taskMode.Images[0].Height = Classes.AndroidHelper.Convertor.DpToPx(20);
                ModeIndicators.taskMode.Images[0].Width = Classes.AndroidHelper.Convertor.DpToPx(20);

                ModeIndicators.taskMode.Images[1] = CreateImagePCL("@drawable/manuallyscheduled");
                ModeIndicators.taskMode.Images[1].Height = Classes.AndroidHelper.Convertor.DpToPx(20);
                ModeIndicators.taskMode.Images[1].Width = Classes.AndroidHelper.Convertor.DpToPx(20);
                #endregion
                // set the graphics for drawing
                Measurement.Graphics = new AndroidGraphics();
            }
        }

        #endregion
        /// <summary>
        /// Registers each cloud consumer under a lowercase key, replacing any consumer already
        /// stored there. Saved access tokens are read back from this activity's private preferences
        /// under keys such as dropboxToken. Only the access token is restored, and the OneDrive
        /// business, SharePoint and projectonline consumers get no stored token. appActivity must
        /// be set first, since its preferences are read.
        /// </summary>
        public static void InitClouds()
        {
            var prefsReader = appActivity.GetPreferences(FileCreationMode.Private);

            var drive365 = new Drive365Consumer(false, false);
            drive365.config.authorizeUri = CloudServiceUrls.Map("https://www.vendor-portal.example/ups/Account/SignIn");
            clouds["drive365"] = drive365;
            // When subscriptions come from the UniversalPlatform provider, the drive365 consumer
            // takes that provider's credentials.
            if (IsUniversal)
            {
                var sub = SubscriptionsManager.Instance;
                var isUpsSub = sub.SubscriptionsProvider is UniversalPlatform;
                if (isUpsSub)
                {
                    var ups = (UniversalPlatform)sub.SubscriptionsProvider;
                    drive365.Credentials = ups.GetDrive365Credentials();
                }

            }

            var dropbox = new DropboxConsumer();
            dropbox.config.appKey = "YOUR_DROPBOX_APP_KEY";
            dropbox.config.redirectUri = "https://www.vendor-portal.example/projectviewerfree/Dialogs/AuthenticateCloudService.aspx";
            dropbox.config.appSecret = "YOUR_DROPBOX_APP_SECRET";
            dropbox.config.authorizeUri = CloudServiceUrls.Map("https://www.dropbox.com/oauth2/authorize");
            dropbox.config.tokenUri = CloudServiceUrls.Map("https://api.dropbox.com/oauth2/token");
            clouds["dropbox"] = dropbox;
            if (prefsReader.Contains("dropboxToken"))
            {
                dropbox.token.access_token = prefsReader.All["dropboxToken"].ToString();
            }

            var box = new BoxConsumer();
            box.config.appKey = "YOUR_BOX_CLIENT_ID";
            box.config.appSecret = "YOUR_BOX_CLIENT_SECRET";
            box.config.redirectUri = "https://www.vendor-portal.example/";
            box.config.authorizeUri = CloudServiceUrls.Map("https://www.box.com/api/oauth2/authorize");
            box.config.tokenUri = CloudServiceUrls.Map("https://www.box.com/api/oauth2/token");
            clouds["box"] = box;
            if (prefsReader.Contains("boxToken"))
            {
                box.token.access_token = prefsReader.All["boxToken"].ToString();
            }

            var gdrive = new GoogleDriveConsumer();
            gdrive.config.appKey = SignInWithGoogleUtils.CLIENT_ID;
            gdrive.config.appSecret = IsProjectPlan365 ? "YOUR_GOOGLE_DRIVE_CLIENT_SECRET" : "YOUR_GOOGLE_DRIVE_VIEWER_CLIENT_SECRET";
            gdrive.config.redirectUri = "https://www.vendor-portal.example/oauth2callback";
            gdrive.config.authorizeUri = CloudServiceUrls.Map("https://accounts.google.com/o/oauth2/auth");
            gdrive.config.tokenUri = CloudServiceUrls.Map("https://accounts.google.com/o/oauth2/token");
            gdrive.config.scope = "https://www.googleapis.com/auth/drive";
            clouds["googledrive"] = gdrive;
            if (prefsReader.Contains("googledriveToken"))
            {
                gdrive.token.access_token = prefsReader.All["googledriveToken"].ToString(); ;
            }
          
     

            var onedrive = new OneDriveConsumer();
            onedrive.config.appKey = "YOUR_ONEDRIVE_CLIENT_ID";
            onedrive.config.redirectUri = "https://www.fakeuri.com";
            onedrive.config.appSecret = "YOUR_ONEDRIVE_CLIENT_SECRET";
            onedrive.config.authorizeUri = CloudServiceUrls.Map("https://login.live.com/oauth20_authorize.srf");
            onedrive.config.tokenUri = CloudServiceUrls.Map("https://login.live.com/oauth20_token.srf");
            onedrive.config.scope = "files.readwrite.all User.Read";
            clouds["onedrive"] = onedrive;
            if (prefsReader.Contains("onedriveToken"))
            {
                onedrive.token.access_token = prefsReader.All["onedriveToken"].ToString();
            }
            // Same consumer type, flagged as business. SetOneDriveBusinessConsumerServer does
            // nothing for a consumer without this flag.
            var onedriveBusiness = new OneDriveConsumer() { IsOneDriveBusiness = true };
            onedriveBusiness.config.appKey = "YOUR_ONEDRIVE_BUSINESS_CLIENT_ID";
            onedriveBusiness.config.redirectUri = "https://login.microsoftonline.com/common/oauth2/nativeclient";
            onedriveBusiness.config.appSecret = "YOUR_ONEDRIVE_BUSINESS_CLIENT_SECRET";
            onedriveBusiness.config.authorizeUri = CloudServiceUrls.Map("https://login.microsoftonline.com/common/oauth2/authorize");
            onedriveBusiness.config.tokenUri = CloudServiceUrls.Map("https://login.microsoftonline.com/common/oauth2/token");
            onedriveBusiness.config.scope = "files.readwrite.all User.Read";
            clouds["onedrive(business)"] = onedriveBusiness;

            // Created here with no server set. OpenFromCloud and OpenUrl ask for a server address
            // while its authorizeUri is null.
            clouds["sharepoint"] = new SharepointConsumer();

            // OpenFromCloud asks for a server address through ShowProjectOnlineDialog while this
            // consumer's authorizeUri is blank.
            var project = new ProjectConsumer(lang);

            clouds["projectonline"] = project;

          
        }
        /// <summary>
        /// Builds a new global template on every call from the asset for the current language,
        /// using the lowercase ShortLanguage. For example, a ShortLanguage of EN opens
        /// InitResources/starten.dat. LoadFile calls this for each load, and the projectonline
        /// consumer gets its own copy before browsing.
        /// </summary>
        public static MPPFile GetGlobalMPP()
        {
            var globalMpp = new MPPFile("Global.xml", 0, lang, null);
            var pathGlobalMpp = $"InitResources/start{lang.ShortLanguage.ToLower()}.dat";
            using (var readerPath = appActivity.Assets.Open(pathGlobalMpp))
            {

                var options = new ValdeTra.Mpp.OptionsViewDate(lang);
                options.Default = Settings.DateFormat;

                globalMpp.SetGlobal(readerPath, lang, options);
            }
            return globalMpp;
        }

        /// <summary>
        /// For content URIs, the provider's _display_name column is used. Otherwise, or when the
        /// query finds no row, the text after the last slash of the path is returned, so
        /// /docs/plan.mpp gives plan.mpp.
        /// </summary>
        public string GetFileName(Android.Net.Uri uri)
        {
            string result = null;
            if (uri.Scheme.Equals("content"))
            {
                var cursor = ContentResolver.Query(uri, null, null, null, null);
                try
                {
                    if (cursor != null && cursor.MoveToFirst())
                    {
                        result = cursor.GetString(cursor.GetColumnIndex("_display_name"));
                    }
                }
                finally
                {
                    cursor.Close();
                }
            }
            if (result == null)
            {
                result = uri.Path;
                var cut = result.LastIndexOf('/');
                if (cut != -1)
                {
                    result = result.Substring(cut + 1);
                }
            }
            return result;
        }

        public static void LoadUnsavedProject()
        {
            // With autosave off there is no recovery file to load, so the options dialog opens
            // instead, where it can be enabled.
            if (Settings.AutosaveInterval == 0)
            {
                if (MPPFile != null)
                {
                    DialogFragment openDialog;

                    if (AndroidHelper.Application.IsTablet)
                    {
                        TabletActivity.ShowScreen(PhoneMainActivity.PhoneScreens.Views);
                        openDialog = new OptionsDialog(MPPFile, GetActivity(), Settings);
                    }
                    else // phone
                    {
                        PhoneActivity.ShowScreen(PhoneMainActivity.PhoneScreens.Views);
                        openDialog = new Classes.Fragments.Phone.Dialogs.OptionsDialog(MPPFile, GetActivity(), Settings);
                    }

                    openDialog.Show(GetActivity().FragmentManager, "Options Dialog");
                }

                Toast.MakeText(GlobalContext, Internationalize("kAutosave_Open_Message"), ToastLength.Long).Show();
                return;
            }

            try
            {
                // isAsset is true here, so LoadFile clears CurrentFileLocation and the recovered
                // project has no save target until Save As. A missing recovery file throws from
                // the FileStream constructor and lands in the catch.
                LoadFile(new FileStream(GetRecoveryFilePath(), FileMode.Open), "", null, true);
            }
            catch (System.Exception)
            {
                Toast.MakeText(GlobalContext, Internationalize("kAutosave_Open_Message"), ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Replaces MPPFile with a project read on a pool thread. A pending cloudFileToLoad takes
        /// priority over mppStream, and isXml chooses XML import over binary reading. mppStream is
        /// closed at the end in every case. On success the views are rebuilt, a fileUri adds a
        /// recent entry and a local save location, isAsset clears the location, and onSuccess runs
        /// on the UI thread. After a failure the previous file stays and onSuccess is skipped.
        /// </summary>
        public static void LoadFile(Stream mppStream, string name, Android.Net.Uri fileUri = null, bool isAsset = false, bool isAppOpening = false, Action onSuccess = null, bool isXml = false)
        {
            mppIsOpen = true;

            // Whichever main activity is assigned shows the loading screen and hosts the dialogs
            // below. The tablet wins when both are set.
            Activity guestActivity = null;
            if (TabletActivity != null)
            {
                TabletActivity.ShowScreen(PhoneMainActivity.PhoneScreens.Loading);
                guestActivity = TabletActivity;
            }
            else
            {
                PhoneActivity.ShowScreen(PhoneMainActivity.PhoneScreens.Loading);
                guestActivity = PhoneActivity;
            }

            fileStreamToLoad = mppStream;
            // Replace removes every .mpp in the name, not only the extension: plan.mpp becomes
            // plan.
            fileFromStreamName = fileUri != null ? appActivity.GetFileName(fileUri).Replace(".mpp", "") : name;
            // Loading runs on a pool thread; every UI touch inside it goes through
            // RunOnUiThreadHelper.
            ThreadPool.QueueUserWorkItem(state =>
            {
                // On phones the loading screen is shown again, this time posted from the worker
                // through the UI helper.
                if (!ProjectViewer_android.Classes.AndroidHelper.Application.IsTablet)
                {

                    RunOnUiThreadHelper.Execute(() => PhoneActivity.ShowScreen(PhoneMainActivity.PhoneScreens.Loading));
                }

                var startTime = DateTime.Now;
                // The previous file and location are kept so a failed load can restore them in the
                // catch block.
                var oldMpp = MPPFile;
                var oldLocation = fileLocation;
                var failed = false;

                // clear old file to prevent memory leaks
                MPPFile = null;

                try
                {
                    // A plain stream is loaded only when no cloud file is pending; LoadFile gets
                    // called with cloudFileToLoad already set for cloud opens, and that branch
                    // reads the cloud stream instead of mppStream.
                    if (cloudFileToLoad == null && fileStreamToLoad != null)
                    {
                        Disconnect();
                        RunOnUiThreadHelper.Execute(() =>
                        {
                            if (ProjectViewer_android.Classes.AndroidHelper.Application.IsTablet) TabletActivity.LoadingScreen.SetMessage($"Loading {fileFromStreamName}...");
                            else PhoneActivity.LoadingScreen.SetMessage($"Loading {fileFromStreamName}...");
                        });
                        System.Console.WriteLine("loading file from other app ");
                        if (isXml)
                        {
                            MPPFile = new MPPFile(lang, true, GetGlobalMPP(), false, false);
                            MPPFile.IsXML = true;
                            MPPFile.ImportFromXML(mppStream);
                            MPPFile.PostProcessing();
                        }
                        else
                        {
                            MPPFile = new MPPFile(fileFromStreamName, 0, lang, GetGlobalMPP());
                            MPPFile.IsXML = false;

                            MPPFile.Reprocess(mppStream);
                        }

                        Velvario.Web.Utils.SetFile(MPPFile, lang);
                        MPPFile.reprocessResourceData();

                        // A stream from another app has nowhere to save back to. Both locations
                        // are cleared, and the new file starts with no unsaved changes.
                        fileStreamToLoad = null;
                        fileLocation = null;
                        CurrentFileLocation = null;

                        AppActivity.ChangesWereMade = false;

                    }
                    else if (cloudFileToLoad != null)
                    {
                        // Drive365 files keep their online connection; opening from any other
                        // source disconnects first.
                        if (cloudFileToLoad.cloudItem.cloudConsumer.ToLower() != "drive365") Disconnect();
                        RunOnUiThreadHelper.Execute(() =>
                        {
                            // Checked again inside the posted action because the worker clears
                            // cloudFileToLoad at the end of this branch, possibly before the UI
                            // thread runs this.
                            if (cloudFileToLoad != null)
                            {
                                if (ProjectViewer_android.Classes.AndroidHelper.Application.IsTablet) TabletActivity.LoadingScreen.SetMessage($"Loading {cloudFileToLoad.cloudItem.Name}...");
                                else PhoneActivity.LoadingScreen.SetMessage($"Loading {cloudFileToLoad.cloudItem.Name}...");
                            }
                        });
                        System.Console.WriteLine("loading file from cloud ");
                        if (isXml)
                        {
                            MPPFile = new MPPFile(lang, true, GetGlobalMPP(), false, false);
                            MPPFile.IsXML = true;
                            MPPFile.ImportFromXML(cloudFileToLoad.fileStream);
                            MPPFile.PostProcessing();
                        }
                        else
                        {
                            MPPFile = new MPPFile(cloudFileToLoad.cloudItem.Name, 0, lang, GetGlobalMPP());
                            MPPFile.IsXML = false;

                            MPPFile.Reprocess(cloudFileToLoad.fileStream);
                        }

                        Velvario.Web.Utils.SetFile(MPPFile, lang);
                        MPPFile.reprocessResourceData();

                        fileLocation = null;
                        // fileLocation keeps the cloud item only when the item names its consumer.
                        // CurrentFileLocation wraps the item in either case.
                        if (!(cloudFileToLoad.cloudItem.cloudConsumer == null))
                        {
                            fileLocation = cloudFileToLoad.cloudItem;
                        }
                        CurrentFileLocation = new CloudFileLocation(cloudFileToLoad.cloudItem);
                        fileStreamToLoad = null;
                        cloudFileToLoad = null;
                    }
                }
                catch (System.Exception e)
                {
                    // The previous file and location come back, and the pending cloud download is
                    // dropped so the next LoadFile does not take the cloud branch again. The error
                    // text goes through Internationalize, so a message that is a language key is
                    // translated and any other text is shown as it is.
                    MPPFile = oldMpp;
                    fileLocation = oldLocation;
                    cloudFileToLoad = null;
                    failed = true;
                    RunOnUiThreadHelper.Execute(() =>
                    {
                        System.Console.WriteLine(e.StackTrace);
                        new AlertDialog.Builder(guestActivity).SetTitle("Error").SetMessage(Internationalize(e.Message)).Show();
                    });
                }

                // if the load was unsuccessful then load a default empty file
                if (MPPFile == null)
                {
                    // MPPFile is still null when neither branch ran, or when a load failed with no
                    // earlier file. The empty project is read from the same start asset that
                    // GetGlobalMPP uses, and the locations and pending loads are cleared.
                    Disconnect();
                    MPPFile = new MPPFile("empty", 0, lang, GetGlobalMPP());
                    var streamgl = guestActivity.Assets.Open(string.Format("InitResources/start{0}.dat", lang.ShortLanguage.ToLower()));
                    MPPFile.Reprocess(streamgl);
                    streamgl.Close();
                    fileLocation = null;
                    fileStreamToLoad = null;
                    cloudFileToLoad = null;
                }

                // Closed whichever branch ran. For a cloud open this is the same stream as
                // cloudFileData.fileStream.
                if (mppStream != null)
                {
                    mppStream.Close();
                }

                // On phones, both default view names are set to the localized Gantt chart name.
                if (!AndroidHelper.Application.IsTablet)
                {
                    MPPFile.DefaultViewName = Internationalize("kView_Gantt_Chart");
                    MPPFile.DefaultViewBottomName = Internationalize("kView_Gantt_Chart");
                }

                // With the fixed flags this always calls Import(true). The else branch is reached
                // only when IsUniversal is false.
                if (IsUniversal)
                {
                    if (IsProjectPlan365) MPPFile.Import(IsProjectPlan365);
                }
                else if (CanEdit) MPPFile.Import(false);
                Global.app.UnassignedRes = new ValdeTra.Mpp.Resource(MPPFile, true);

                // Views is keyed by localized name, so the Gantt chart view must exist in every
                // loaded file.
                MPPFile.ActiveViewData = MPPFile.Views[Internationalize("kView_Gantt_Chart")];
                // Assumes AllTasks always holds at least one item. A null PercentComplete is
                // stored as -1.
                var populatePercent = ((Task)MPPFile.AllTasks[0]).PercentComplete;
                oldPercentComplete = populatePercent == null ? -1 : (int)populatePercent;

                Velvario.Web.Utils.SetFile(MPPFile, lang);
                MPPFile.OptionsViewDate = OptionsViewDate;

                var timeSpan = DateTime.Now - startTime;
                var duration = timeSpan.TotalMilliseconds.ToString();
                System.Console.WriteLine($"File loading: {duration}");
                appActivity.UnassignedResource = new ValdeTra.Mpp.Resource(MPPFile, true);

                // A bare ViewData holding only the file is enough to build the print settings
                // handed to the report generator.
                ViewData view = new ViewData { mFile = MPPFile };
                var printSettings = new Velvario.Print.AdvancedPrintSettings(Velvario.Print.SettingType.AllSetting, (ScreenTypes)(-1), view);
                printSettings.HasBorder = true;
                printSettings.HasPageNumber = true;
                printSettings.HasPrintButton = true;
                printSettings.HasPrintPreviewButton = true;
                printSettings.HasScalingFitInto = false;
                printSettings.HasScaling = true;
                m_Reports = new CylaNex.HReports(MPPFile, printSettings, lang);


                // Final UI step, run after the file and reports are ready. The tablet switches to
                // the Gantt chart view. The phone rebuilds its table and filter, shows all tasks
                // and puts the project title in the subtitle.
                RunOnUiThreadHelper.Execute(() =>
                {
                    if (TabletActivity != null)
                    {
                        TabletActivity.ViewsScreen.CurrentView = Classes.Fragments.Tablet.ViewsFragment.Views.GanttChart;
                        TabletActivity.ShowScreen(PhoneMainActivity.PhoneScreens.Views);
                    }
                    else
                    {
                        PhoneActivity.InitTable();
                        PhoneActivity.GetShownFilter();
                        PhoneActivity.ShowView(Classes.Fragments.Phone.Content.ViewsFragment.Views.AllTasks);
                        PhoneActivity.SetViewSubtitle(MPPFile.ProjectHeader.ProjectTab);
                    }

                    // After a failure the restored file is still shown, but no recent entry is
                    // recorded and onSuccess is not called.
                    if (failed) return;
                    // Only OpenProjectFromDevice passes a fileUri, so only device files get a
                    // recent entry marked device and a LocalFileLocation.
                    if (fileUri != null)
                    {
                        OpenedProject = new OpenedProject(MPPFile.ProjectHeader.ProjectTab,
                                                          name,
                                                          "device",
                                                          Resource.Drawable.document_icon_mpp,
                                                          "",
                                                          fileUri);
                        AddProject(appActivity.backstageOpenRecentProjectsList, OpenedProject);

                        if (AndroidHelper.Application.IsTablet) TabletActivity.openedProjectsListAdapter.NotifyDataSetChanged();
                        else PhoneActivity.openedProjectsListAdapter.NotifyDataSetChanged();

                        CurrentFileLocation = new LocalFileLocation(fileUri);
                    }

                    // Assets have no place to save to, so the location is cleared even if a
                    // fileUri was set just above.
                    if (isAsset)
                    {
                        CurrentFileLocation = null;
                    }

                    onSuccess?.Invoke();
                });
            });
        }

        private void PopulateResourceViewData(ViewData view)
        {
            var bw = new BackgroundWorker();

            // this allows our worker to send progress updates.
            bw.WorkerReportsProgress = true;

            // what to do in the background thread
            bw.DoWork += new DoWorkEventHandler((o, args) =>
            {
                ResortRefilterResourceViewData(view);
            });

            bw.RunWorkerCompleted += delegate (object o, RunWorkerCompletedEventArgs args)
            {
                // The lock serialises updates to FirstResourceInit from the background workers.
                lock (firstResourceInitLock)
                {
                    try
                    {
                        if (view == MPPFile.Views[Internationalize("kView_Resource_Sheet")])
                        {
                            appActivity.FirstResourceInit[Internationalize("kView_Resource_Sheet")] = false;

                        }
                        else if (view == MPPFile.Views[Internationalize("kView_Resource_Usage")])
                        {
                            appActivity.FirstResourceInit[Internationalize("kView_Resource_Usage")] = false;

                        }
                    }
                    catch (System.Exception)
                    {
                        appActivity.PopulateResourceViewData(MPPFile.Views[Internationalize("kView_Resource_Sheet")]);
                        appActivity.PopulateResourceViewData(MPPFile.Views[Internationalize("kView_Resource_Usage")]);
                    }


                }
            };

            bw.RunWorkerAsync();
        }

        /// <summary>
        /// Rebuilds the active view's visible rows from the current file. Tasks are copied, cleared
        /// of hidden external tasks, sorted and filtered; resources are sorted and filtered. With
        /// Highlight on, every row stays and matches are marked in Highlighted under the view name.
        /// With it off, only matches remain and their marks for this view are removed.
        /// </summary>
        public static void ResortRefilterAllItems()
        {
            var mpp = MPPFile;
            var currentView = mpp.ActiveViewData;

            // resort and filter records

            if (currentView.ItemsType == ClassType.Task)
            {
                // Works on a clone, so removing tasks never changes the file's own AllTasks list.
                var all_tasks = (ValdeTra.Support.Collections.ArrayList)mpp.AllTasks.Clone();
                var tasksToRemove = new ValdeTra.Support.Collections.ArrayList();

                // if show external predecessors/successors are unchecked in options, remove the external tasks
                if (!mpp.ProjectHeader.ShowExternalPredecessors || !mpp.ProjectHeader.ShowExternalSuccessors)
                {
                    foreach (ValdeTra.Mpp.Task task in all_tasks)
                    {
                        if (task.ExternalTask.Bool)
                        {
                            // An external predecessor is dropped only while
                            // ShowExternalPredecessors is off, and an external successor only
                            // while ShowExternalSuccessors is off. For example, an external task
                            // that is only a predecessor stays when only successors are hidden.
                            if ((task.ExternalPredecessor && !mpp.ProjectHeader.ShowExternalPredecessors) || (task.ExternalSuccessor && !mpp.ProjectHeader.ShowExternalSuccessors))
                            {
                                tasksToRemove.Add(task);
                            }
                        }
                    }
                }

                // remove project summary tasks
                foreach (ValdeTra.Mpp.Task task in all_tasks)
                {
                    // External tasks with a negative VisibleID are removed whatever the options
                    // say.
                    if (task.ExternalTask.Bool && task.VisibleID < 0)
                    {
                        tasksToRemove.Add(task);
                    }
                }

                if (tasksToRemove.Count > 0)
                {
                    foreach (ValdeTra.Mpp.Task task in tasksToRemove)
                    {
                        all_tasks.Remove(task);
                    }
                }


                // AllTasks and m_allTasksViewsSortFilter get separate clones, so later changes to
                // one list do not show up in the other.
                var all_tasks_clone = (ValdeTra.Support.Collections.ArrayList)all_tasks.Clone();
                currentView.AllTasks = (ValdeTra.Support.Collections.ArrayList)all_tasks_clone.Clone();
                currentView.m_allTasksViewsSortFilter = (ValdeTra.Support.Collections.ArrayList)all_tasks_clone.Clone();

                // Sort works on the view itself. The next step reads the sorted rows back from
                // AllItemsSorted.
                new SortFunctions(currentView.ItemsType, mpp).Sort(currentView);


                all_tasks_clone = (ValdeTra.Support.Collections.ArrayList)currentView.AllItemsSorted.Clone();

                // When Highlight is on, every item stays listed and the filter only marks matches.
                // When it is off, the filter removes the rows that do not match.
                if (currentView.Highlight)
                {
                    // FilterList returns the matching tasks while the view keeps the full sorted
                    // list. Matches are marked under this view's name, so a task can be
                    // highlighted in one view and not in another.
                    var yellowAll = currentView.Filter.FilterList(all_tasks_clone, currentView.Highlight, currentView.Name);

                    currentView.m_allTasksViewsFilter = all_tasks_clone;

                    currentView.AllItems = all_tasks_clone;
                    // set the yellow ones
                    foreach (ValdeTra.Mpp.Task yellow in yellowAll)
                    {
                        yellow.Highlighted.Add(currentView.Name);

                    }
                }
                else
                {
                    currentView.m_allTasksViewsFilter = currentView.Filter.FilterList(all_tasks_clone, currentView.Highlight, currentView.Name);

                    currentView.AllItems = currentView.m_allTasksViewsFilter;
                    // unset the yellow ones
                    foreach (ValdeTra.Mpp.Task yellow in currentView.m_allTasksViewsFilter)
                    {
                        yellow.Highlighted.Remove(currentView.Name);
                    }

                }

                // The autofilter list starts as a copy of the filtered result in either mode.
                // ProjectTask then defaults to the first entry of AllTasks when the file has none
                // set.
                currentView.m_allTasksViewsSortFilterAutoFilter = (ValdeTra.Support.Collections.ArrayList)currentView.m_allTasksViewsFilter.Clone();
                // add the first one if this results in a empty list
                if (mpp.ProjectTask == null)
                    mpp.ProjectTask = mpp.AllTasks[0] as ValdeTra.Mpp.Task;
                // Makes sure the first entry of AllTasks is always the first visible row, even
                // after filtering leaves nothing.
                if (currentView.AllItems.Count == 0 || currentView.AllItems[0] != mpp.AllTasks[0])
                {
                    // For example, a filter that leaves tasks 5 and 7 gives rows 0, 5, 7, where 0
                    // is the first entry of AllTasks.
                    currentView.AllItems.Insert(0, MPPFile.AllTasks[0]);
                }
            }
            else  // for resources
            {
                new SortFunctions(currentView.ItemsType, mpp).Sort(currentView);

                var all_resources_clone = (ValdeTra.Support.Collections.ArrayList)currentView.AllItemsSorted.Clone();

                if (currentView.Highlight)
                {
                    // In highlight mode m_allResourcesViewsSortFilter holds only the matches,
                    // while AllResources and AllItems hold every sorted resource. In the other
                    // mode all three hold only the matches.
                    currentView.m_allResourcesViewsSortFilter = currentView.Filter.FilterList(all_resources_clone, currentView.Highlight, currentView.Name);
                    var yellowAll = currentView.m_allResourcesViewsSortFilter;
                    currentView.AllResources = all_resources_clone;
                    currentView.AllItems = all_resources_clone;
                    // set the yellow ones
                    foreach (ValdeTra.Mpp.Resource yellow in yellowAll)
                    {
                        yellow.Highlighted.Add(currentView.Name);
                    }
                }
                else
                {
                    currentView.m_allResourcesViewsSortFilter = currentView.Filter.FilterList(all_resources_clone, currentView.Highlight, currentView.Name);
                    currentView.AllResources = currentView.m_allResourcesViewsSortFilter;
                    currentView.AllItems = currentView.m_allResourcesViewsSortFilter;
                    // unset the yellow ones
                    foreach (ValdeTra.Mpp.Resource yellow in currentView.AllResources)
                    {
                        yellow.Highlighted.Remove(currentView.Name);
                    }
                }
            }
        }

        void ResortRefilterResourceViewData(ViewData currentView)
        {
            var mpp = MPPFile;

            // resort and filter records
            new SortFunctions(currentView.ItemsType, mpp).Sort(currentView);


            var all_resources_clone = (ValdeTra.Support.Collections.ArrayList)currentView.AllItemsSorted.Clone();

            if (currentView.Highlight)
            {
                currentView.m_allResourcesViewsSortFilter = currentView.Filter.FilterList(all_resources_clone, currentView.Highlight, currentView.Name);
                var yellowAll = currentView.m_allResourcesViewsSortFilter;
                currentView.AllResources = all_resources_clone;
                currentView.AllItems = all_resources_clone;
                // set the yellow ones
                foreach (ValdeTra.Mpp.Resource yellow in yellowAll)
                {
                    yellow.Highlighted.Add(currentView.Name);
                }
            }
            else
            {
                currentView.m_allResourcesViewsSortFilter = currentView.Filter.FilterList(all_resources_clone, currentView.Highlight, currentView.Name);
                currentView.AllResources = currentView.m_allResourcesViewsSortFilter;
                currentView.AllItems = currentView.m_allResourcesViewsSortFilter;
                // unset the yellow ones
                foreach (ValdeTra.Mpp.Resource yellow in currentView.AllResources)
                {
                    yellow.Highlighted.Remove(currentView.Name);
                }
            }
        }

        /// <summary>
        /// Handles a document-picker result. The URI is opened as a stream and passed to LoadFile
        /// together with the URI, so the file gets a recent entry and a local save location. A null
        /// intent does nothing. A URI with no dot makes LastIndexOf return -1, Substring then
        /// throws, and the catch shows the read-error toast.
        /// </summary>
        public static void OpenProjectFromDevice(Intent data, System.Action onSuccess)
        {
            if (data == null)
                return;

            // Keeps only the read grant from the intent flags. That flag set is later passed to
            // TakePersistableUriPermission.
            var takeFlags = data.Flags & ActivityFlags.GrantReadUriPermission;
            var uri = data.Data;
            try
            {
                // The XML check uses the text after the last dot of the whole URI.
                var isXml = uri.ToString().Substring(uri.ToString().LastIndexOf('.')).ToLower().EndsWith(".xml");
                GlobalContext.GrantUriPermission(GlobalContext.PackageName, uri, ActivityFlags.GrantReadUriPermission);
                // Takes a persistable read grant so the URI can be reopened later from the recent
                // list.
                GlobalContext.ContentResolver.TakePersistableUriPermission(uri, takeFlags);
                // LoadFile gets the URI's last path segment as name, and that name ends up in the
                // recent entry. The loading message uses GetFileName instead.
                LoadFile(new StreamReader(GlobalContext.ContentResolver.OpenInputStream(uri)).BaseStream, data.Data.LastPathSegment, uri, false, false, onSuccess, isXml);
            }
            catch (System.Exception ex)
            {
                Toast.MakeText(GlobalContext, Internationalize("kException_ErrReading"), ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Opens a bundled template from the Templates asset folder with isAsset set, so it has no
        /// save location. The recent entry is added right after LoadFile queues the load, so it is
        /// recorded before the file finishes loading, and also when loading later fails.
        /// </summary>
        public static void OpenTemplate(string filename, string projectName)
        {
            try
            {
                LoadFile(GlobalContext.Assets.Open("Templates/" + filename), filename, isAsset: true);

                // The title is the file name, the stored path is ProjectViewer/ followed by it,
                // and the location is assets.
                OpenedProject = new OpenedProject(
                                                        filename,
                                                        "ProjectViewer/" + filename,
                                                        "assets",
                                                        Resource.Drawable.document_icon_mpp
                                                        );
                AddProject(appActivity.backstageOpenRecentProjectsList, OpenedProject);
                if (AndroidHelper.Application.IsTablet) TabletActivity.openedProjectsListAdapter.NotifyDataSetChanged();
                else PhoneActivity.openedProjectsListAdapter.NotifyDataSetChanged();
            }
            catch (System.Exception)
            {
                Toast.MakeText(GlobalContext, Internationalize("kException_ErrReading"), ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Prompts for a URL, then either opens a cloud reference or downloads the file directly.
        /// </summary>
        public static OpenedProject OpenFromUrl()
        {
            var result = new OpenedProject("", "", "", 0, "", null);
            Activity guestActivity = null;

            if (TabletActivity != null)
            {
                guestActivity = TabletActivity;
            }
            else
            {
                guestActivity = PhoneActivity;
            }

            var urlDialogBuilder = new AlertDialog.Builder(guestActivity);
            urlDialogBuilder.SetTitle(Internationalize("kFile_OpenUrl"));
            urlDialogBuilder.SetMessage("Type in the URL to the mpp file");

            var input = new EditText(guestActivity);
            input.SetMaxLines(2);
            // The field starts with the last URL entered, read from private preferences under
            // urlField.
            input.Text = appActivity.GetPreferences(FileCreationMode.Private).GetString("urlField", "");
            AlertDialog urlDialog = null;

            urlDialogBuilder.SetView(input);
            urlDialogBuilder.SetPositiveButton("Ok", (sender, e) =>
            {
                input.Text = input.Text.Trim();
                if (!input.Text.StartsWith("http"))
                    input.Text = "http://" + input.Text;

                appActivity.GetPreferences(FileCreationMode.Private).Edit().PutString("urlField", input.Text).Commit();
                string url = input.Text;

                urlDialog.Dismiss();

                // A URL that contains mppFile= is a cloud reference. The value after the last
                // mppFile= is unescaped and compared, ignoring case, with each consumer name plus
                // ://. A match is opened through OpenFileFromCloud with no download here; without
                // a match the code falls through to the plain download.
                if (Uri.UnescapeDataString(url).Contains("mppFile=")) //mppFile=dropbox://name%20hahaha.pdf
                {
                    // 8 is the length of "mppFile=".
                    url = url.Substring(url.LastIndexOf("mppFile=") + 8); //name hahaha.pdf
                    url = Uri.UnescapeDataString(url);
                    var consumers = clouds.Values;
                    foreach (var consumer in consumers)
                    {
                        if (url.ToLower().StartsWith(consumer.name.ToLower() + "://"))
                        {
                            result = OpenFileFromCloud(consumer.GetCloudItemFromParam(url));
                            return;
                        }
                    }
                }

                // The plain download runs on a pool thread. The progress dialog is created through
                // the UI helper, so d is assigned only once that posted action has run.
                ThreadPool.QueueUserWorkItem(state =>
                {
                    ProgressDialog d = null;
                    RunOnUiThreadHelper.Execute(() =>
                    {
                        d = ProgressDialog.Show(guestActivity, "Downloading...", "Downloading file from URL:\n" + input.Text);
                    });
                    try
                    {
                        HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
                        HttpWebResponse resp = req.GetResponse() as HttpWebResponse;
                        // Only 200 OK and 202 Accepted count as success. Any other status is
                        // thrown with its description and shown in the error dialog.
                        if (resp.StatusCode != HttpStatusCode.OK && resp.StatusCode != HttpStatusCode.Accepted)
                        {
                            throw new System.Exception(resp.StatusDescription);
                        }
                        RunOnUiThreadHelper.Execute(() =>
                        {


                            d.Dismiss();
                            // LoadFile is started from the UI thread with the response stream,
                            // which it closes when done. The name is the text after the last slash
                            // and the XML choice follows the extension, so host/a/plan.xml gives
                            // plan.xml and XML import.
                            LoadFile(resp.GetResponseStream(), url.Substring(url.LastIndexOf("/") + 1), isXml: url.ToLower().EndsWith(".xml"));
                        });
                    }
                    catch (System.Exception ex)
                    {
                        RunOnUiThreadHelper.Execute(() =>
                        {
                            d.Dismiss();
                            System.Console.WriteLine(ex.StackTrace);
                            new AlertDialog.Builder(guestActivity).SetTitle("Error").SetMessage(ex.Message).Show();
                        });
                        result = new OpenedProject("", "", "", 0, "", null);
                    }
                });

            });
            urlDialogBuilder.SetNegativeButton("Cancel", (sender, e) => { });
            urlDialog = urlDialogBuilder.Show();

            // The dialog works asynchronously, so this return happens before the user chooses
            // anything.
            return result;
        }

        /// <summary>
        /// Reopens a recent cloud entry. The consumer is looked up by the entry's location in
        /// lowercase. With a valid token the file is downloaded; otherwise the matching sign-in
        /// runs and calls OpenUrl again. The return value is OpenedProject as it stands now, before
        /// any download finishes.
        /// </summary>
        public static OpenedProject OpenUrl(OpenedProject openedRecentProject, Activity guestActivity)
        {

            var fileName = openedRecentProject.title;
            var filePath = openedRecentProject.filePath;

            var provider = openedRecentProject.location;
            var id = openedRecentProject.cloudId;
            var consumer = clouds[provider.ToLower()];
            // Box requests are made over TLS 1.2.
            if ((consumer is BoxConsumer))
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            // With a valid token the file is downloaded. Otherwise the matching sign-in flow runs
            // and then calls OpenUrl again.
            if (consumer.TokenIsOk())
            {
                ProgressDialog d = null;
                ThreadPool.QueueUserWorkItem(state =>
                {
                    RunOnUiThreadHelper.Execute(() =>
                    {
                        d = ProgressDialog.Show(guestActivity, "Downloading...", $"Downloading file {fileName} from {consumer.name}");
                    });
                    // The cloud item is rebuilt from the entry's title, path and id.
                    var project = new PrinoZa.CloudItem();
                    project.cloudConsumer = consumer.name;
                    project.Name = fileName;
                    project.FullPath = filePath;
                    project.Id = id;
                    project.isFolder = false;

                    RunOnUiThreadHelper.Execute(() =>
                    {
                        // OpenFileFromCloud shows its own progress and failures from here on.
                        d.Dismiss();
                        // On success, OpenedProject is set back to the stored recent entry object
                        // rather than the new entry that OpenFileFromCloud built.
                        AppActivity.OpenFileFromCloud(project, openedProject =>
                                        {
                                            AppActivity.OpenedProject = openedRecentProject;
                                        });
                    });



                });
            }
            else if (consumer is Drive365Consumer)
            {
                AuthenticateDrive365((Drive365Consumer)consumer, (userInfo) =>
                {
                    AppActivity.OpenUrl(openedRecentProject, guestActivity);
                });
            }
            else if (consumer is ProjectConsumer)
            {
                AppActivity.ShowProjectOnlineDialog(() =>
                {
                    AppActivity.OpenUrl(openedRecentProject, guestActivity);
                });
            }
            else if (consumer is SharepointConsumer && consumer.config.authorizeUri == null)
            {
                var urlDialogBuilder = new AlertDialog.Builder(guestActivity);
                urlDialogBuilder.SetTitle("Sharepoint Online server");
                urlDialogBuilder.SetMessage("Type in the Sharepoint Online server URL");

                var input = new EditText(guestActivity);
                input.SetMaxLines(2);
                input.Text = appActivity.GetPreferences(FileCreationMode.Private).GetString("serverField", "");

                urlDialogBuilder.SetView(input);
                urlDialogBuilder.SetPositiveButton("Ok", (sender, e) =>
                {
                    input.Text = input.Text.ToLower();
                    if (!input.Text.StartsWith("http"))
                        input.Text = "https://" + input.Text;
                    appActivity.GetPreferences(FileCreationMode.Private).Edit().PutString("serverField", input.Text).Commit();
                    AppActivity.SetSharepointConsumerServer(input.Text, consumer as SharepointConsumer);
                    AppActivity.OpenUrl(openedRecentProject, guestActivity);

                });
                urlDialogBuilder.SetNegativeButton("Cancel", (sender, e) => { });

                urlDialogBuilder.Show();
            }
            else
            {
                // Any other consumer signs in through the OAuth dialog and retries the same entry
                // once access is granted.
                var oAuthDialog = new Classes.Fragments.Phone.Dialogs.OAuthDialog(consumer);
                oAuthDialog.onAuthGranted = () =>
                {
                    AppActivity.OpenUrl(openedRecentProject, guestActivity);
                };
                oAuthDialog.Show(guestActivity.FragmentManager, "OAuth Dialog");
            }

            return OpenedProject;
        }

        /// <summary>
        /// Shows the sign-in dialog only when the consumer is not logged in. If it already reports
        /// being logged in, nothing happens and onSuccess is not invoked.
        /// </summary>
        internal static void AuthenticateDrive365(Drive365Consumer consumer, System.Action<UniversalPlatform.SignInInformation> onSuccess = null)
        {
            if (!consumer.IsLoggedIn())
            {
                Classes.Subscriptions.Universal_Platform_Subscriptions.UPSHelper.ShowSignInDialog(onSuccess);
            }
        }

        /// <summary>
        /// Lets the user browse a cloud consumer and open a file from it. Every sign-in path calls
        /// back into this method with requiredConfirmation false, so the save prompt appears only
        /// on the first pass.
        /// </summary>
        public static void OpenFromCloud(CloudStorageConsumer consumer, bool requiredConfirmation = true)
        {
            var openedProjectFromCloud = new OpenedProject("", "", "", 0, "", null);

            var consumerLogoId = GetClouConsumerLogo(consumer);

            var guestActivity = AppActivity.GetActivity();

            // The picker opens the chosen item through OpenFileFromCloud. Only after that load
            // succeeds is the picker dismissed and the entry made current and added to the recent
            // list.
            Action openFilePicker = () =>
            {
                var picker = new FilePickerDialog(consumer);
                picker.onPickedFile = () =>
                {
                    AppActivity.OpenFileFromCloud(picker.chosenItem, openedProject =>
                    {
                        picker.Dismiss();
                        AppActivity.OpenedProject = openedProject;
                        AppActivity.AddProject(appActivity.backstageOpenRecentProjectsList, openedProject);
                    });

                };
                picker.Show(guestActivity.FragmentManager, null);
            };

            Action CloudOpenAction = () =>
            {
                if ((consumer is BoxConsumer))
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                // With a valid token the picker opens at once. A projectonline consumer first gets
                // a fresh global template from GetGlobalMPP.
                if (consumer.TokenIsOk())
                {
                    if (consumer is ProjectConsumer)
                    {
                        var pro = (ProjectConsumer)consumer;
                        pro.global = GetGlobalMPP();
                    }
                    openFilePicker();
                }
                else if (consumer is Drive365Consumer)
                {
                    AuthenticateDrive365((Drive365Consumer)consumer, delegate (UniversalPlatform.SignInInformation userInfo)
                    {
                        AppActivity.OpenFromCloud(consumer, false);
                    });
                }
                else if (consumer is ProjectConsumer && string.IsNullOrWhiteSpace(consumer.config.authorizeUri))
                {
                    AppActivity.ShowProjectOnlineDialog(() =>
                    {
                        AppActivity.OpenFromCloud(consumer, false);
                    });
                }
                else if (consumer is SharepointConsumer && consumer.config.authorizeUri == null)
                {
                    var urlDialogBuilder = new AlertDialog.Builder(guestActivity);
                    urlDialogBuilder.SetTitle("Sharepoint Online server");
                    urlDialogBuilder.SetMessage("Type in the Sharepoint Online server URL");

                    var input = new EditText(guestActivity);
                    input.SetMaxLines(2);
                    input.Text = appActivity.GetPreferences(FileCreationMode.Private).GetString("serverField", "");

                    urlDialogBuilder.SetView(input);
                    urlDialogBuilder.SetPositiveButton("Ok", (sender, e) =>
                    {
                        try
                        {
                            input.Text = input.Text.ToLower();
                            if (!input.Text.StartsWith("http"))
                                input.Text = "https://" + input.Text;
                            appActivity.GetPreferences(FileCreationMode.Private).Edit().PutString("serverField", input.Text).Commit();
                            AppActivity.SetSharepointConsumerServer(input.Text, consumer as SharepointConsumer);
                            AppActivity.OpenFromCloud(consumer, false);
                        }
                        catch (System.Exception error)
                        {
                            // A bad server URL resets the SharePoint consumer so the next attempt
                            // asks for the address again.
                            clouds["sharepoint"] = new SharepointConsumer();
                            // Clearing consumer affects only the variable captured by this lambda.
                            // The dictionary entry has already been replaced above.
                            consumer = null;
                            Toast.MakeText(guestActivity, "Invalid URL", ToastLength.Long).Show();
                        }

                    });
                    urlDialogBuilder.SetNegativeButton("Cancel", (sender, e) => { });

                    urlDialogBuilder.Show();
                }
                else
                {
                    var oAuthDialog = new Classes.Fragments.Phone.Dialogs.OAuthDialog(consumer);
                    oAuthDialog.onAuthGranted = () =>
                    {
                        try
                        {
                            AppActivity.OpenFromCloud(consumer, false);
                        }
                        catch (System.Exception error)
                        {
                            clouds["sharepoint"] = new SharepointConsumer();
                            consumer = null;
                            Toast.MakeText(guestActivity, "Invalid URL", ToastLength.Long).Show();
                        }

                    };
                    oAuthDialog.Show(guestActivity.FragmentManager, "OAuth Dialog");
                }
            };
            // Asks whether to save the current project before leaving it for a cloud file.
            if (requiredConfirmation)
            {
                // CloudOpenAction is handed to the save prompt as the action to run afterwards.
                ProjectFile.SaveConfirmationDialog(CloudOpenAction);
            }
            else
            {
                CloudOpenAction();
            }
        }

        public static OpenedProject OpenFileFromCloud(PrinoZa.CloudItem cloudItem, System.Action<OpenedProject> onSuccess = null)
        {
            var openedProjectFromCloud = new OpenedProject("", "", "", 0, "", null);
            var guestActivity = AppActivity.GetActivity();
            var consumer = clouds[cloudItem.cloudConsumer.ToLower()];
            var consumerLogoId = GetClouConsumerLogo(consumer);

            if (consumer is BoxConsumer)
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            if (consumer.TokenIsOk())
            {
                // docBlock wraps the download. fileOpened runs on the UI thread after the download
                // and before LoadFile; the drive365 case uses it to show its exclusive-mode note
                // and send the exclusive-open notice.
                Action<Action> docBlock = delegate (Action fileOpened)
                {
                    var d = ProgressDialog.Show(guestActivity, "Downloading...", $"Downloading file {cloudItem.Name} from {consumer.name}");
                    ThreadPool.QueueUserWorkItem(state =>
                    {
                        try
                        {
                            var cloudFileData = consumer.GetDocument(cloudItem);
                            // A null document means the item could not be fetched, and it is
                            // reported as moved or deleted.
                            if (cloudFileData == null)
                            {
                                InformationDialog.Show(AppActivity.ApplicationName, AppActivity.Internationalize("kFileWasMovedOrDeleted"));
                                d.Dismiss();
                                return;
                            }
                            else
                            {
                                openedProjectFromCloud = new OpenedProject(cloudItem.Name,
                                                                    $"{consumer.name}://{cloudItem.Id}",
                                                                    consumer.name,
                                                                    consumerLogoId,
                                                                    cloudItem.Id);
                            }

                            RunOnUiThreadHelper.Execute(() =>
                            {
                                d.Dismiss();
                                fileOpened?.Invoke();
                                // cloudFileToLoad must be set before LoadFile so that LoadFile
                                // takes the cloud branch; LoadFile sets CurrentFileLocation, and
                                // onSuccess runs only once the file has loaded.
                                cloudFileToLoad = cloudFileData;
                                AppActivity.LoadFile(cloudFileData.fileStream, cloudFileData.cloudItem.Name, null, false, false, () => onSuccess?.Invoke(openedProjectFromCloud), cloudFileData.cloudItem.Name.ToLower().EndsWith(".xml"));

                            });

                        }
                        catch (System.Exception e)
                        {
                            RunOnUiThreadHelper.Execute(() =>
                            {
                                d.Dismiss();
                                InformationDialog.Show(AppActivity.ApplicationName, AppActivity.Internationalize("kFileWasMovedOrDeleted"));
                                System.Console.WriteLine(e.StackTrace);
                            });
                        }

                    });

                };
                if (consumer is ProjectConsumer)
                {
                    var pro = (ProjectConsumer)consumer;
                    pro.global = GetGlobalMPP();
                }

                // The lock status is checked on the calling thread, before any download starts.
                if (consumer is Drive365Consumer)
                {
                    string lockedByUser = null;
                    // A Drive365 project that is locked by others is not opened. Otherwise it
                    // opens and an exclusive-open notice is sent.
                    var lockedBy = GetProjectStatus((Drive365Consumer)consumer, cloudItem, out lockedByUser);
                    if (lockedBy == ProjectStatus.BeingModifiedByOthers)
                    {
                        InformationDialog.Show(AppActivity.ApplicationName, String.Format(AppActivity.Internationalize("kCollaborate_ProjectIsOpenExclusiveBy"), "other user(s)"));
                    }
                    else if (lockedBy == ProjectStatus.OpenedExclusively)
                    {
                        InformationDialog.Show(AppActivity.ApplicationName, String.Format(AppActivity.Internationalize("kCollaborate_ProjectIsOpenExclusiveBy"), lockedByUser));
                    }
                    else
                    {
                        docBlock(delegate ()
                        {
                            InformationDialog.Show(AppActivity.ApplicationName, AppActivity.Internationalize("kCollaborate_NoteWhenYouAreInExclusiveMode"));
                            SendOpenedExclusively((Drive365Consumer)consumer, cloudItem.Id);
                        }); //open the document
                    }
                }
                else
                {
                    docBlock(null); //open the document
                }
            }
            else if (consumer is Drive365Consumer)
            {

                AppActivity.AuthenticateDrive365((Drive365Consumer)consumer, delegate (UniversalPlatform.SignInInformation userInfo)
                {
                    AppActivity.OpenFileFromCloud(cloudItem);
                });

            }
            else
            {
                var oAuthDialog = new Classes.Fragments.Phone.Dialogs.OAuthDialog(consumer);
                oAuthDialog.onAuthGranted = () =>
                {
                    AppActivity.OpenFileFromCloud(cloudItem);
                };
                oAuthDialog.Show(guestActivity.FragmentManager, "OAuth Dialog");
            }
            // The download runs asynchronously, so this usually returns the empty placeholder.
            return openedProjectFromCloud;
        }

        /// <summary>
        /// Read-permission gate. Callers store their action in OnPermissionCallback before calling
        /// this.
        /// </summary>
        public static void OpenFromExternalStorage()
        {
            var result = ContextCompat.CheckSelfPermission(GetActivity(), Manifest.Permission.ReadExternalStorage);
            if (result != Permission.Granted)
            {
                RequestReadExternalStoragePermission();
            }
            else
            {
                // The pending callback runs only once. Without permission it stays stored until
                // the request result comes back.
                if (OnPermissionCallback != null)
                {
                    OnPermissionCallback();
                    OnPermissionCallback = null;
                }
            }
        }

        /// <summary>
        /// When the system says a rationale should be shown, an explanation dialog comes first and
        /// the request is made when it is dismissed. Otherwise the request is made at once.
        /// </summary>
        public static void RequestReadExternalStoragePermission()
        {
            if (ActivityCompat.ShouldShowRequestPermissionRationale(GetActivity(), Manifest.Permission.ReadExternalStorage))
            {
                InformationDialog.Show("Read Permission", GetActivity().GetString(Resource.String.read_permission_information))
                    .SetOnDismiss(() => ActivityCompat.RequestPermissions(GetActivity(),
                        new string[] { Manifest.Permission.ReadExternalStorage },
                        REQUEST_READ_EXTERNAL_STORAGE));
            }
            else
            {
                ActivityCompat.RequestPermissions(GetActivity(),
                  new string[] { Manifest.Permission.ReadExternalStorage },
                  REQUEST_READ_EXTERNAL_STORAGE);
            }
        }

        /// <summary>
        /// The rationale dialog appears if either permission needs it. Both permissions are then
        /// requested together with the combined request code.
        /// </summary>
        public static void RequestReadAndWriteExternalStoragePermission()
        {
            if (ActivityCompat.ShouldShowRequestPermissionRationale(GetActivity(), Manifest.Permission.ReadExternalStorage) ||
                    ActivityCompat.ShouldShowRequestPermissionRationale(GetActivity(), Manifest.Permission.WriteExternalStorage))
            {
                InformationDialog.Show("Read and Write Permissions", GetActivity().GetString(Resource.String.read_and_write_permission_information))
                    .SetOnDismiss(() => ActivityCompat.RequestPermissions(GetActivity(),
                        PERMISSIONS,
                        REQUEST_READ_AND_WRITE_EXTERNAL_STORAGE));
            }
            else
            {
                ActivityCompat.RequestPermissions(GetActivity(),
                                                PERMISSIONS,
                                                REQUEST_READ_AND_WRITE_EXTERNAL_STORAGE);
            }
        }

        /// <summary>
        /// Asks for the projectonline server address, prefilled from preferences under
        /// projectOnlineUrl. onOkPressed runs only after the address has been stored and applied.
        /// </summary>
        public static void ShowProjectOnlineDialog(Action onOkPressed)
        {

            var guestActivity = GetActivity();
            var urlPreferenceId = "projectOnlineUrl";
            var urlDialogBuilder = new AlertDialog.Builder(guestActivity);
            urlDialogBuilder.SetTitle(Internationalize("kFRMOProjectOnline"));
            urlDialogBuilder.SetMessage(Internationalize("kProjectOnline_Url"));

            var input = new EditText(guestActivity);
            input.SetMaxLines(2);
            input.Text = appActivity.GetPreferences(FileCreationMode.Private).GetString(urlPreferenceId, "");

            urlDialogBuilder.SetView(input);
            urlDialogBuilder.SetPositiveButton(Internationalize("kOK"), (sender, e) =>
            {
                try
                {
                    var projectConsumer = clouds["projectonline"] as ProjectConsumer;
                    // The URL is lowercased and trailing slashes and spaces are removed. A URL
                    // without a scheme gets https, while the SharePoint dialogs add http.
                    input.Text = input.Text.ToLower().TrimEnd(new[] { '/', ' ' });
                    if (!input.Text.StartsWith("http"))
                        input.Text = "https://" + input.Text;
                    appActivity.GetPreferences(FileCreationMode.Private).Edit()
                               .PutString(urlPreferenceId, input.Text).Commit();

                    AppActivity.SetProjectOnlineConsumerServer(input.Text, projectConsumer);
                    onOkPressed?.Invoke();
                }
                catch (System.Exception error)
                {
                    // On failure the consumer's authorizeUri is cleared, so OpenFromCloud asks for
                    // the address again on the next attempt.
                    clouds["projectonline"].config.authorizeUri = null;
                    Toast.MakeText(guestActivity, "Invalid URL", ToastLength.Long).Show();
                }
            });
            urlDialogBuilder.SetNegativeButton(Internationalize("kCancel"), (sender, e) => { });

            urlDialogBuilder.Show();
        }

        /// <summary>
        /// Maps a consumer name, ignoring case, to its logo drawable. Both OneDrive variants share
        /// one logo, and unknown names give -1.
        /// </summary>
        public static int GetClouConsumerLogo(CloudStorageConsumer consumer)
        {
            var consumerLogoId = -1;
            switch (consumer.name.ToLower())
            {
                case "drive365":
                    consumerLogoId = Resource.Drawable.drive365;
                    break;
                case "googledrive":
                    consumerLogoId = Resource.Drawable.gdrive;
                    break;
                case "dropbox":
                    consumerLogoId = Resource.Drawable.dropbox;
                    break;
                case "sharepoint":
                    consumerLogoId = Resource.Drawable.sharepoint32;
                    break;
                case "onedrive":
                case "onedrive(business)":
                    consumerLogoId = Resource.Drawable.onedrive_32;
                    break;
                case "box":
                    consumerLogoId = Resource.Drawable.box;
                    break;
                case "projectonline":
                    consumerLogoId = Resource.Drawable.projectonline32;
                    break;
            }
            return consumerLogoId;
        }

        /// <summary>
        /// Returns at once for a OneDrive consumer not flagged as business. Otherwise the URL is
        /// stored as its authorizeUri.
        /// </summary>
        public static void SetOneDriveBusinessConsumerServer(string url, OneDriveConsumer oneDriveBusinessConsumer)
        {
            if (!oneDriveBusinessConsumer.IsOneDriveBusiness) return;

            oneDriveBusinessConsumer.config.authorizeUri = url;
            if (!string.IsNullOrWhiteSpace(oneDriveBusinessConsumer.config.authorizeUri))
            {
                CookieSyncManager.CreateInstance(appActivity).Sync();
                var cookies = CookieManager.Instance.GetCookie(oneDriveBusinessConsumer.config.authorizeUri);
                if (cookies != null)
                {
                    var temp = cookies.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var ar1 in temp)
                    {
                        var ar2 = ar1.Trim().Split(new char[] { '=' }, 2, StringSplitOptions.RemoveEmptyEntries);
                        var cookieName = ar2[0];
                        var uri = new System.Uri(oneDriveBusinessConsumer.config.authorizeUri);
                    }
                }
            }
        }

        /// <summary>
        /// Stores the server address, then copies the FedAuth and rtFa cookies held by the WebView
        /// cookie store for that address into the consumer.
        /// </summary>
        public static void SetProjectOnlineConsumerServer(string url, ProjectConsumer projectConsumer)
        {
            projectConsumer.config.authorizeUri = url;
            if (!string.IsNullOrWhiteSpace(projectConsumer.config.authorizeUri))
            {

                var connectUri = new System.Uri(url);
                var cookieManager = CookieManager.Instance;
                var cookie = new CookieContainer();

                String cookies = cookieManager.GetCookie(url);
                if (!String.IsNullOrEmpty(cookies))
                {
                    // CookieManager returns cookies separated by ';', but
                    // CookieContainer.SetCookies expects ','.
                    cookie.SetCookies(connectUri, cookies.Replace(';', ','));
                    var collection = cookie.GetCookies(connectUri);
                    // CookieCollection returns null for a missing name, so either value can end up
                    // null when the cookie store lacks that cookie.
                    projectConsumer.FedAuth = collection["FedAuth"];
                    projectConsumer.rtFa = collection["rtFa"];
                }
            }
        }

        /// <summary>
        /// Stores the server address, then takes FedAuth and rtFa from the WebView cookies for it.
        /// Each cookie gets the address's path and host; for FedAuth=abc; rtFa=xyz, both are set
        /// from the two pieces.
        /// </summary>
        public static void SetSharepointConsumerServer(string url, SharepointConsumer sharepoint)
        {
            sharepoint.config.authorizeUri = url;
            if (!string.IsNullOrWhiteSpace(sharepoint.config.authorizeUri))
            {
                CookieSyncManager.CreateInstance(appActivity).Sync();
                var cookies = CookieManager.Instance.GetCookie(sharepoint.config.authorizeUri);
                if (cookies != null)
                {
                    var temp = cookies.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var ar1 in temp)
                    {
                        // Splits into at most two parts at the first '=', so a value that contains
                        // '=' stays whole.
                        var ar2 = ar1.Trim().Split(new[] { '=' }, 2, StringSplitOptions.RemoveEmptyEntries);
                        var cookieName = ar2[0];
                        var uri = new System.Uri(sharepoint.config.authorizeUri);
                        // Only FedAuth and rtFa are taken from the stored cookies. The loop stops
                        // early once both are set.
                        if (cookieName == "FedAuth")
                            sharepoint.FedAuth = new System.Net.Cookie(cookieName, ar2[1], uri.AbsolutePath, uri.Host);
                        else if (cookieName == "rtFa")
                            sharepoint.rtFa = new System.Net.Cookie(cookieName, ar2[1], uri.AbsolutePath, uri.Host);
                        else if (sharepoint.FedAuth != null && sharepoint.rtFa != null) break;
                    }
                }
            }
        }

        /// <summary>
        /// Zero or a negative value turns autosave off. The value is stored in settings either way.
        /// An existing timer is reused and only its interval changes.
        /// </summary>
        public static void SetAutoSave(int minutes)
        {
            Settings.AutosaveInterval = minutes;

            if (minutes <= 0)
            {
                autosaveTimer?.Stop();
                return;
            }

            if (autosaveTimer == null)
            {
                // For example 5 minutes gives an interval of 300000 ms. AutoReset makes the timer
                // fire again after each interval.
                autosaveTimer = new System.Timers.Timer(TimeSpan.FromMinutes(minutes).TotalMilliseconds) { AutoReset = true };
                autosaveTimer.Elapsed += AutosaveTimer_Elapsed;
                autosaveTimer.Start();
            }
            else
            {
                autosaveTimer.Interval = TimeSpan.FromMinutes(minutes).TotalMilliseconds;
                if (!autosaveTimer.Enabled) autosaveTimer.Start();
            }
        }

        /// <summary>
        /// Returns the bootstrap activity until a main activity is assigned, then the tablet or
        /// phone activity chosen by IsTablet. GlobalContext works differently: it takes whichever
        /// main activity is non-null, preferring the tablet.
        /// </summary>
        public static Activity GetActivity()
        {
            if (TabletActivity == null && PhoneActivity == null)
            {
                return AppActivity.appActivity;
            }

            if (ProjectViewer_android.Classes.AndroidHelper.Application.IsTablet)
            {
                return TabletActivity;
            }
            else
            {
                return PhoneActivity;
            }
        }

        /// <summary>
        /// Writes to a temp file first and then swaps it in, so a failed write never replaces the
        /// last good recovery file.
        /// </summary>
        public static void SaveRecoveryFile()
        {
            if (!CanEdit) return;
            if (!ChangesWereMade) return;

            var recoveryFilePath = GetRecoveryFilePath();
            // The temporary file is recovery.mpp with an underscore appended. Any failure, in
            // writing or in the swap, is swallowed.
            var tempPath = recoveryFilePath + "_";
            try
            {
                using (var fileStream = new FileStream(tempPath, FileMode.Create))
                {
                    MPPFile?.SaveMPP(fileStream);
                }

                if (File.Exists(recoveryFilePath)) File.Delete(recoveryFilePath);
                File.Move(tempPath, recoveryFilePath);
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// The checks read shared UI state on the UI thread. The slow save is then moved off it.
        /// </summary>
        private static void AutosaveTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed is raised on a thread-pool thread, so the checks are posted to the UI thread
            // first.
            RunOnUiThreadHelper.Execute(() =>
            {
                if (!CanEdit) return;
                // Files that have never been saved (no location) are not autosaved.
                if (CurrentFileLocation == null) return;
                if (!ChangesWereMade) return;

                var recoveryFilePath = GetRecoveryFilePath();
                ThreadPool.QueueUserWorkItem(state =>
                {
                    try
                    {
                        using (var fileStream = new FileStream(recoveryFilePath, FileMode.Create))
                        {
                            MPPFile?.SaveMPP(fileStream);
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                });
            });
        }

        /// <summary>
        /// Asks for a local path, starting in the public Downloads folder, and saves on a pool
        /// thread. Only a successful save sets CurrentFileLocation, so autosave and later saves
        /// then target the new file. The loading dialog is dismissed after either outcome.
        /// </summary>
        public static void ShowSaveAsDialog(Activity activity, Action onSuccess = null, Action<System.Exception> onFailure = null)
        {
            var saveFileDialog = new SaveFileDialog(
                                Internationalize("kFile_Save"),
                                Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).ToString(),
                                "",
                                ".mpp",
                                Classes.License.LicenseManager.LicenseModes.Free
                            );
            saveFileDialog.SaveClicked += delegate (object s, string path)
            {
                var location = new LocalFileLocation(path);
                var loadingDialog = new LoadingDialog();
                loadingDialog.Show(activity.FragmentManager, "Loading dialog");
                ThreadPool.QueueUserWorkItem(state =>
                {
                    try
                    {
                        Save(MPPFile, location, "MPP", true);

                        RunOnUiThreadHelper.Execute(() =>
                        {
                            CurrentFileLocation = location;
                            Toast.MakeText(GlobalContext, Internationalize("kFile_SavedMsg"), ToastLength.Long).Show();
                            onSuccess?.Invoke();
                        });
                    }
                    catch (System.Exception ex)
                    {
                        RunOnUiThreadHelper.Execute(() =>
                        {
                            Toast.MakeText(GlobalContext, Internationalize("kFile_SaveError"), ToastLength.Long).Show();
                            onFailure?.Invoke(ex);
                        });
                    }

                    RunOnUiThreadHelper.Execute(() => loadingDialog.Dismiss());
                });
            };
            saveFileDialog.Show(activity.FragmentManager, "Save file dialog");

        }

        /// <summary>
        /// Write-permission counterpart of OpenFromExternalStorage. With permission granted, the
        /// pending OnPermissionCallback runs once and is cleared; otherwise it waits for the
        /// request result.
        /// </summary>
        public static void SaveOnExternalStorage()
        {
            var result = ContextCompat.CheckSelfPermission(GetActivity(), Manifest.Permission.WriteExternalStorage);
            if (result != Permission.Granted)
            {
                RequestWriteExternalStoragePermission();
            }
            else
            {
                if (OnPermissionCallback != null)
                {
                    OnPermissionCallback();
                    OnPermissionCallback = null;
                }
            }
        }

        public static void RequestWriteExternalStoragePermission()
        {
            if (ActivityCompat.ShouldShowRequestPermissionRationale(GetActivity(), Manifest.Permission.WriteExternalStorage))
            {
                InformationDialog.Show("Write Permission", GetActivity().GetString(Resource.String.write_permission_information))
                    .SetOnDismiss(() => ActivityCompat.RequestPermissions(GetActivity(),
                        new string[] { Manifest.Permission.WriteExternalStorage },
                        REQUEST_WRITE_EXTERNAL_STORAGE));
            }
            else
            {
                ActivityCompat.RequestPermissions(GetActivity(),
                  new string[] { Manifest.Permission.WriteExternalStorage },
                  REQUEST_WRITE_EXTERNAL_STORAGE);
            }
        }

        /// <summary>
        /// Serializes mpp in the upper-cased format and copies the result into filepath, creating
        /// or overwriting that file. An MPXException while serializing shows a translated toast and
        /// returns false before the file is touched.
        /// </summary>
        public bool SaveFile(string filepath, MPPFile mpp, string format, bool isOVerwrite = true, string name = "")
        {
            var steam = new MemoryStream();
            format = format.ToUpper();

            var success = true;
            var fileExtension = "";
            try
            {
                // A save that fails with MPXException shows a toast and returns false without
                // creating the target file.
                steam = mpp.Save(format, out fileExtension);
            }
            catch (MPXException e)
            {
                success = false;
                var message = e.Message;
                Toast.MakeText(GlobalContext, Internationalize(e.Message), ToastLength.Long).Show();
                return success;
            }

            using (var writePathStream = new StreamWriter(filepath))
            {
                try
                {
                    steam.CopyTo(writePathStream.BaseStream);
                    writePathStream.Flush();
                }
                catch (MPXException e)
                {
                    Toast.MakeText(GlobalContext, e.Message, ToastLength.Long).Show();
                }
            }
            return success;
        }

        /// <summary>
        /// MinValue lets the first call always pass.
        /// </summary>
        private static DateTime dialogOpenTime = DateTime.MinValue;
        /// <summary>
        /// Refuses a second info dialog within one second of the last one, so quick repeated taps
        /// open only one.
        /// </summary>
        public static bool CanOpenInfoDialog()
        {
            // The timestamp moves only when a dialog is allowed. Calls at 0.0 s and 0.4 s give
            // true then false, and a call at 1.1 s gives true again.
            if ((DateTime.Now - dialogOpenTime).TotalSeconds < 1)
            {
                return false;
            }
            dialogOpenTime = DateTime.Now;
            return true;
        }

        /// <summary>
        /// Puts a project at the top of the recent list. Any earlier entry with the same filePath
        /// is removed and the list is trimmed to RecentlyFileNumber; then settings are saved and
        /// the list adapter is refreshed. The current language's start file is never recorded.
        /// </summary>
        public static void AddProject(List<OpenedProject> projectList, OpenedProject projectOpened)
        {
            // Recent list is stored newest-first; reversing both lists lets the new entry be
            // appended at the end and then flipped to the front. projectList and Settings.items
            // must stay index-aligned, since a match found in one is removed by the same index
            // from the other.
            if (projectOpened.title.Equals("start" + lang.ShortLanguage.ToLower()))
                return;

            // If several entries share the path, the last one found in the reversed list is the
            // one removed.
            int matchIndex = -1;
            projectList.Reverse();
            Settings.items.Reverse();
            if (projectList.Count > 0)
                foreach (var project in projectList)
                {
                    if (project.filePath.Equals(projectOpened.filePath))
                    {
                        matchIndex = projectList.IndexOf(project);
                    }
                }

            // A re-opened project is removed from its old position so it appears only once, at the
            // top.
            if (matchIndex >= 0)
            {
                projectList.RemoveAt(matchIndex);
                Settings.items.RemoveAt(matchIndex);
            }
            // For example, take [B, A] newest first and open A. Reversed it is [A, B]; A is found
            // at 0 and removed, leaving [B]. Adding A gives [B, A], and the final reverse gives
            // [A, B].
            projectList.Add(projectOpened);
            Settings.items.Add(projectOpened.ToString());
            projectList.Reverse();
            Settings.items.Reverse();

            // Only one entry is trimmed per call, which keeps the list at RecentlyFileNumber as
            // long as it never grows by more than one at a time. With 9 allowed and 10 present,
            // index 9 (the oldest) is dropped.
            if (projectList.Count > Settings.RecentlyFileNumber)
            {
                projectList.RemoveAt(Settings.RecentlyFileNumber);
                Settings.items.RemoveAt(Settings.RecentlyFileNumber);
            }

            // Settings are persisted through SaveLanguage with the current LanguageID.
            Settings.SaveLanguage(LanguageID);
            if (ProjectViewer_android.Classes.AndroidHelper.Application.IsTablet) TabletActivity.openedProjectsListAdapter.NotifyDataSetChanged();
            else PhoneActivity.openedProjectsListAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Both tables must be loaded by OnCreate before the first call. A stored value of
        /// &amp;Save comes back as Save, and an unknown key such as kMissing is returned as
        /// kMissing.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string Internationalize(string key)
        {
            object result;
            // Looks up the current language first and then English. A key missing from both is
            // returned unchanged.
            if (!lang.HPVDictionary.TryGetValue(key, out result) && !enLang.HPVDictionary.TryGetValue(key, out result))
            {
                return key;
            }

            // Ampersands are stripped from the text.
            return (result as string).Replace("&", "");// a & should not show up in the modern app UI
        }

        /// <summary>
        /// Whether error reports may be sent; the user's choice is kept in the app's preferences
        /// and is on until the user turns it off.
        /// </summary>
        public static bool GetTrackCrashes(Context context)
        {
            return context.GetSharedPreferences(TrackCrashesPreferences, FileCreationMode.Private).GetBoolean(TrackCrashesKey, true);
        }

        public static void SetTrackCrashes(Context context, bool value)
        {
            context.GetSharedPreferences(TrackCrashesPreferences, FileCreationMode.Private).Edit().PutBoolean(TrackCrashesKey, value).Commit();
        }

        /// <summary>
        /// Preference file and key that hold the error-report choice.
        /// </summary>
        private const string TrackCrashesPreferences = "ErrorReports";
        private const string TrackCrashesKey = "TrackCrashes";

        /// <summary>
        /// For example, 0x80FF0000, a half-transparent red, gives opaque red.
        /// </summary>
        public static Android.Graphics.Color GetColorFromInteger(int color)
        {
            // Alpha is dropped, so the result is always opaque.
            return Android.Graphics.Color.Rgb(Android.Graphics.Color.GetRedComponent(color), Android.Graphics.Color.GetGreenComponent(color), Android.Graphics.Color.GetBlueComponent(color));
        }

        /// <summary>
        /// On API 22 and later, all cookies are cleared directly and Flush persists the removal.
        /// Older versions go through CookieSyncManager, removing all cookies and session cookies
        /// between StartSync and StopSync and then syncing.
        /// </summary>
        public static void clearCookies(Android.Content.Context context)
        {
            // Edge case: an illegal state exception is thrown if an instance of
            // CookieSyncManager has not be created.  CookieSyncManager is normally
            // created by a WebKit view, but this might happen if you start the
            // app, restore saved state, and click logout before running a UI
            // dialog in a WebView -- in which case the app crashes
            if ((int)Android.OS.Build.VERSION.SdkInt >= 22)
            {
                CookieManager.Instance.RemoveAllCookies(null);
                CookieManager.Instance.Flush();
            }
            else
            {
                CookieSyncManager cookieSyncManager = CookieSyncManager.CreateInstance(context);
                cookieSyncManager.StartSync();
                CookieManager cookieManager = CookieManager.Instance;
                cookieManager.RemoveAllCookie();
                cookieManager.RemoveSessionCookie();
                cookieSyncManager.StopSync();
                cookieSyncManager.Sync();
            }

        }

        /// <summary>
        /// Maps a fixed English filter name to the matching filter of the open file. The localized
        /// name of each filter for the current language is compared with the file's filters of the
        /// right item type, and the last match wins if names repeat. Returns null with no file
        /// open, or when the file has no such filter.
        /// </summary>
        public static ValdeTra.Mpp.Filter GetFilterByEnglishName(string sFilterName)
        {
            var mpp = MPPFile;
            if (mpp == null) return null;
            var all_tasks = Velvario.Web.Utils.LangValue(lang, "kFRMFilter_Filters_AllTasks");
            var critical = Velvario.Web.Utils.LangValue(lang, "kFRMFilter_Filters_Critical");
            var milestones = Velvario.Web.Utils.LangValue(lang, "kFRMFilter_Filters_Milestones");
            var summary_tasks = Velvario.Web.Utils.LangValue(lang, "kFRMFilter_Filters_SummaryTasks");
            var resource_range = Velvario.Web.Utils.LangValue(lang, "kFRMFilter_Filters_ResourceRange");
            var date_range = Velvario.Web.Utils.LangValue(lang, "kFRMFilter_Filters_DateRange");
            var overallocated_resources = Velvario.Web.Utils.LangValue(lang, "kFRMFilter_Filters_OverallocatedResources");
            var all_resources = Velvario.Web.Utils.LangValue(lang, "kFRMFilter_Filters_AllResources");

            ValdeTra.Mpp.Filter pAll_Tasks = null;
            ValdeTra.Mpp.Filter pCritical = null;
            ValdeTra.Mpp.Filter pMilestones = null;
            ValdeTra.Mpp.Filter pSummary_Tasks = null;
            ValdeTra.Mpp.Filter pDate_Range = null;
            ValdeTra.Mpp.Filter pResource_Range = null;
            ValdeTra.Mpp.Filter pOver_Allocated = null;
            ValdeTra.Mpp.Filter pAll_Resources = null;
            foreach (ValdeTra.Mpp.Filter filter in mpp.Filters)
            {
                if (filter.Name == all_tasks && filter.Type == ClassType.Task)
                {
                    pAll_Tasks = filter;
                }
                else if (filter.Name == critical && filter.Type == ClassType.Task)
                {
                    pCritical = filter;
                }
                else if (filter.Name == milestones && filter.Type == ClassType.Task)
                {
                    pMilestones = filter;
                }
                else if (filter.Name == summary_tasks && filter.Type == ClassType.Task)
                {
                    pSummary_Tasks = filter;
                }
                else if (filter.Name == resource_range && filter.Type == ClassType.Resource)
                {
                    pResource_Range = filter;
                }
                else if (filter.Name == overallocated_resources && filter.Type == ClassType.Resource)
                {
                    pOver_Allocated = filter;
                }
                else if (filter.Name == all_resources && filter.Type == ClassType.Resource)
                {
                    pAll_Resources = filter;
                }
                else if (filter.Name == date_range && filter.Type == ClassType.Task)
                {
                    pDate_Range = filter;
                }

            }
            if (string.IsNullOrEmpty(mpp.DefaultFilterName))
            {
                // An empty default filter name is filled in on the file itself as a side effect.
                mpp.DefaultFilterName = "All Tasks";
            }
            ValdeTra.Mpp.Filter rtn = null;
            switch (sFilterName)
            {
                case "Milestones":
                    rtn = pMilestones;
                    break;
                case "Summary Tasks":
                    rtn = pSummary_Tasks;
                    break;
                case "Critical":
                    rtn = pCritical;
                    break;
                case "Date Range...":
                    rtn = pDate_Range;
                    break;
                case "Resource Range...":
                    rtn = pResource_Range;
                    break;
                case "Overallocated Resources":
                    rtn = pOver_Allocated;
                    break;
                case "All Resources":
                    rtn = pAll_Resources;
                    break;
                // Unknown names, "All Tasks" among them, map to the All Tasks filter.
                default:
                    rtn = pAll_Tasks;
                    break;
            }
            return rtn;
        }

        /// <summary>
        /// Stores the export in OnPermissionCallback and calls SaveOnExternalStorage, so it runs at
        /// once when write permission is granted and otherwise after the request. The current view
        /// renders itself to an A4 colour PDF with no minimum margins.
        /// </summary>
        public static void ExportToPdf(Android.App.FragmentManager fragmentManager)
        {
            OnPermissionCallback = () =>
            {
                var saveFileDialog = new SaveFileDialog(
                                                              Internationalize("kFile_ExportToPDF"),
                                                              Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).ToString(),
                                                              "",
                                                              ".pdf",
                                                              Classes.License.LicenseManager.LicenseModes.AdvancedViewer);
                saveFileDialog.SaveClicked += delegate (object sender, string path)
                {
                    try
                    {
                        using (var writePathStream = new StreamWriter(path))
                        {
                            var pView = CurrentViewFragment as IPrintableView;
                            // Returning here leaves an empty file created at the chosen path.
                            if (pView == null)
                            {
                                Toast.MakeText(ProjectViewer_android.Classes.AndroidHelper.Application.IsTablet ? (Context)TabletActivity : PhoneActivity, "Current view does not support export to pdf at this moment!", ToastLength.Long).Show();
                                return;
                            }
                            // PDF export uses narrower margins and puts the old ones back
                            // afterwards.
                            var oldMargins = PrintMargins;
                            // Left and right stay at 0.5 in (36 pt), while top and bottom drop to
                            // 0.25 in (18 pt).
                            PrintMargins = new Margins(0.5, 0.25, 0.5, 0.25);
                            var printView = pView.GetPrintView();
                            PrintAttributes attributes = new PrintAttributes.Builder()
                                                        .SetMediaSize(PrintAttributes.MediaSize.IsoA4)
                                                        .SetColorMode(PrintColorMode.Color)
                                                        .SetMinMargins(PrintAttributes.Margins.NoMargins)
                                                        .Build();
                            printView.PrintAttributes = attributes;
                            Toast.MakeText(AppActivity.appActivity, "Exporting to PDF...", ToastLength.Long).Show();
                            var pdfDocument = printView.PrintToPdf();
                            pdfDocument.WriteTo(writePathStream.BaseStream);

                            pdfDocument.Close();
                            pdfDocument.Dispose();
                            PrintMargins = oldMargins;
                            Toast.MakeText(appActivity, Internationalize("kReportMessageSucces"), ToastLength.Long).Show();

                        }
                    }
                    catch (DirectoryNotFoundException e)
                    {
                        Toast.MakeText(AppActivity.GlobalContext, "Invalid path!", ToastLength.Long).Show();
                    }
                };
                saveFileDialog.Show(fragmentManager, "Export PDF Dialog");
            };
            SaveOnExternalStorage();
        }

        /// <summary>
        /// Prefers the tablet activity whenever it is set, otherwise the phone one. It can still be
        /// null before either main activity exists.
        /// </summary>
        public static Context GlobalContext => TabletActivity != null ? (Context)TabletActivity : PhoneActivity;

        public static int ApplicationLogo
        {
            get
            {
                if (!IsUniversal && IsProjectViewer) return 2131099689;
                if (IsProjectPlan365) return 2131099690;
                return 2131099688;
            }
        }

        /// <summary>
        /// Same permission flow as ExportToPdf. The current view is drawn at its on-screen size
        /// into an ARGB bitmap, which is written as PNG to the chosen path.
        /// </summary>
        public static void ExportToPng(Android.App.FragmentManager fragmentManager)
        {
            OnPermissionCallback = () =>
            {
                var saveFileDialog = new SaveFileDialog(
                                                              Internationalize("kFile_ExportToImage"),
                                                              Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).ToString(),
                                                              "",
                                                              ".png",
                                                            Classes.License.LicenseManager.LicenseModes.AdvancedViewer);
                saveFileDialog.SaveClicked += delegate (object sender, string path)
                {
                    try
                    {
                        using (var writePathStream = new StreamWriter(path))
                        {
                            Android.App.Fragment fragment = AppActivity.CurrentViewFragment;
                            // Captures the view at its on-screen size. PNG ignores the quality
                            // value of 100.
                            var bitmap = Android.Graphics.Bitmap.CreateBitmap(fragment.View.Width,
                                                             fragment.View.Height,
                                                             Android.Graphics.Bitmap.Config.Argb8888);
                            Android.Graphics.Canvas canvas = new Android.Graphics.Canvas(bitmap);
                            fragment.View.Draw(canvas);
                            bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 100, writePathStream.BaseStream);
                            writePathStream.Flush();
                            canvas.Dispose();
                            bitmap.Dispose();
                            Toast.MakeText(appActivity, Internationalize("kReportMessageSucces"), ToastLength.Long).Show();
                        }
                    }
                    catch (DirectoryNotFoundException e)
                    {
                        Toast.MakeText(AppActivity.GlobalContext, "Invalid path!", ToastLength.Long).Show();
                    }
                };
                saveFileDialog.Show(fragmentManager, "Export Png Dialog");
            };

            SaveOnExternalStorage();
        }

        /// <summary>
        /// Only views that implement IPclView can export; for any other view the callback returns
        /// before a dialog is shown. The view writes CSV through the StreamWriter, and
        /// NotSupportedException gets its own message.
        /// </summary>
        public static void ExportToExcel(Android.App.FragmentManager fragmentManager)
        {
            OnPermissionCallback = () =>
            {
                if (!(CurrentViewFragment is IPclView pclView))
                {
                    return;
                }

                var saveFileDialog = new SaveFileDialog(
                                                              Internationalize("kFile_ExportToExcel"),
                                                              Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).ToString(),
                                                              "",
                                                              ".csv",
                                                              Classes.License.LicenseManager.LicenseModes.AdvancedViewer);
                saveFileDialog.SaveClicked += delegate (object sender, string path)
                {
                    try
                    {
                        using (var writePathStream = new StreamWriter(path))
                        {
                            try
                            {
                                Toast.MakeText(AppActivity.appActivity, "Exporting to CSV...", ToastLength.Long).Show();
                                pclView.ExportToCsv(writePathStream);
                                Toast.MakeText(AppActivity.appActivity, Internationalize("kCSVExportComplete"), ToastLength.Long).Show();
                            }
                            catch (System.NotSupportedException e)
                            {
                                Toast.MakeText(AppActivity.GlobalContext, "Current view does not support CSV export!", ToastLength.Long).Show();
                            }
                            catch (System.Exception e)
                            {
                                Toast.MakeText(AppActivity.GlobalContext, e.Message, ToastLength.Long).Show();
                            }

                        }
                    }
                    catch (DirectoryNotFoundException e)
                    {
                        Toast.MakeText(AppActivity.GlobalContext, "Invalid path!", ToastLength.Long).Show();
                    }
                };
                saveFileDialog.Show(fragmentManager, "Export CSV Dialog");
            };
            SaveOnExternalStorage();
        }

        /// <summary>
        /// Serializes the whole project to XML. MemoryStream.WriteTo copies the entire buffer
        /// whatever the stream's position, so no rewind is needed.
        /// </summary>
        public static void ExportToXml(Android.App.FragmentManager fragmentManager)
        {
            OnPermissionCallback = () =>
            {
                var saveFileDialog = new SaveFileDialog(
                                                                Internationalize("kFile_ExportToXML"),
                                                                Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).ToString(),
                                                                "",
                                                                ".xml",
                                                                Classes.License.LicenseManager.LicenseModes.AdvancedViewer);
                saveFileDialog.SaveClicked += delegate (object sender, string path)
                {

                    try
                    {
                        using (var writePathStream = new StreamWriter(path))
                        {
                            MemoryStream stream = null;
                            try
                            {
                                var extension = ""; // we don't need it with this usage
                                stream = MPPFile.Save("xml", out extension);
                                stream.WriteTo(writePathStream.BaseStream);
                                Toast.MakeText(AppActivity.appActivity, Internationalize("kReportMessageSucces"), ToastLength.Long).Show();
                            }
                            catch (MPXException exception)
                            {
                                Toast.MakeText(AppActivity.appActivity, exception.Message, ToastLength.Long).Show();
                            }

                            finally
                            {
                                if (stream != null)
                                {
                                    stream.Flush();
                                    stream.Close();
                                    stream.Dispose();
                                }
                            }
                        }
                    }
                    catch (DirectoryNotFoundException e)
                    {
                        Toast.MakeText(AppActivity.GlobalContext, "Invalid path!", ToastLength.Long).Show();
                    }
                };
                saveFileDialog.Show(fragmentManager, "Export XML Dialog");
            };
            SaveOnExternalStorage();
        }

        /// <summary>
        /// The project name is set from the chosen path before saving. SaveFile has already shown
        /// its own toast when it returns false, so only success is reported here.
        /// </summary>
        public static void ExportToMpp(Android.App.FragmentManager fragmentManager)
        {
            OnPermissionCallback = () =>
            {
                var saveFileDialog = new SaveFileDialog(
                                                                Internationalize("kFile_ExportToMPP"),
                                                                Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).ToString(),
                                                                "",
                                                                ".mpp",
                                                                Classes.License.LicenseManager.LicenseModes.AdvancedViewer);
                saveFileDialog.SaveClicked += delegate (object sender, string path)
                {
                    try
                    {
                        MPPFile.SetProjectName(path, false);
                        Toast.MakeText(AppActivity.GlobalContext, "Exporting to MPP...", ToastLength.Long).Show();
                        if (AppActivity.appActivity.SaveFile(path, MPPFile, "MPP"))
                        {
                            Toast.MakeText(AppActivity.GlobalContext, Internationalize("kReportMessageSucces"), ToastLength.Long).Show();
                        }
                    }
                    catch (DirectoryNotFoundException e)
                    {
                        Toast.MakeText(AppActivity.GlobalContext, "Invalid path!", ToastLength.Long).Show();
                    }
                    catch (System.Exception e)
                    {
                        Toast.MakeText(AppActivity.GlobalContext, "Failed to save file: " + e.Message, ToastLength.Long).Show();
                    }
                };
                saveFileDialog.Show(fragmentManager, "Export MPP Dialog");
            };
            SaveOnExternalStorage();
        }

        /// <summary>
        /// Counter for the pre-API-17 branch of GenerateViewId. It starts at 1, and since it rolls
        /// over to 1, 0 is never handed out.
        /// </summary>
        static AtomicInteger sNextGeneratedId = new AtomicInteger(1);

        /// <summary>
        /// From API 17 the platform generates the id. On older versions, with the counter at
        /// 0x00FFFFFF the call returns 0x00FFFFFF and stores 1 as the next value.
        /// </summary>
        public static int GenerateViewId()
        {
            if ((int)Android.OS.Build.VERSION.SdkInt >= 17)
            {
                return Android.Views.View.GenerateViewId();
            }
            else
            {   //From API 17 the same piece of code from here: https://android.googlesource.com/platform/frameworks/base.git/+/c7a2aa5fdc51c8c44e51af2e7e9196f4635db942/core/java/android/view/View.java#
                int result, newValue;
                do
                {
                    result = sNextGeneratedId.Get();
                    newValue = result + 1;
                    // IDs stay within 1..0x00FFFFFF and wrap to 1. The compare-and-set loop
                    // retries when another thread changes the counter first.
                    if (newValue > 0x00FFFFFF) newValue = 1; // Roll over to 1, not 0.
                } while (!sNextGeneratedId.CompareAndSet(result, newValue));
                return result;
            }
        }

        /// <summary>
        /// Defaults to the Account tab. The tablet sets the tab and then shows the backstage
        /// screen; the phone activity handles both steps itself.
        /// </summary>
        public static void ShowBackstage(Classes.Fragments.Phone.Content.Backstage.BackstageFragment.BackstageTabs tab = Classes.Fragments.Phone.Content.Backstage.BackstageFragment.BackstageTabs.Account)
        {
            if (ProjectViewer_android.Classes.AndroidHelper.Application.IsTablet)
            {
                TabletActivity.BackstageScreen.CurrentTab = tab;
                TabletActivity.ShowScreen(PhoneMainActivity.PhoneScreens.Backstage);
            }
            else
            {
                PhoneActivity.ShowBackstage(tab);
            }
        }

        /// <summary>
        /// Margins are stored in inches and converted on each read of a Pts property, so changing a
        /// field also changes its point value.
        /// </summary>
        public class Margins
        {
            public double Left;
            public double Top;
            public double Right;
            public double Bottom;

            public double LeftPts => InchToPt(Left);
            public double TopPts => InchToPt(Top);
            public double RightPts => InchToPt(Right);
            public double BottomPts => InchToPt(Bottom);

            public Margins(double left, double top, double right, double bottom)
            {
                Left = left;
                Top = top;
                Right = right;
                Bottom = bottom;
            }

            /// <summary>
            /// 72 points per inch, so a 0.5 inch margin is 36 pt.
            /// </summary>
            private static double InchToPt(double inches)
            {
                return inches * 72;
            }
        }

        /// <summary>
        /// Request codes for activities started for a result, used to tell the results apart when
        /// they come back.
        /// </summary>
        public static class RequestCodes
        {
            public const int OpenFileFromDevice = 1;
            public const int NewFromExistingFile = 230294;
        }
    }
}

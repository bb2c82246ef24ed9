/*
 * Builds the Task row of the tablet Home ribbon: OnCreateView inflates the layout and finds
 * thirteen LockableButton fields, then OnViewCreated sets their enabled state, localized text and
 * click handlers, in that order. Most click handlers first compare LicenseManager.LicenseMode with
 * the button's RequiredLicense and show the subscription banner when it is too low. They then pass
 * the action to the current view's controller when it implements INewScreen, or to the shared undo
 * manager, and the clipboard handlers move a BitMatrix cell selection between the grid's
 * ActiveViewData and the pasteboard. Refresh reruns the enabled-state pass, which reads the
 * current view, the selection type, clipboard state, license flags and the static undo/redo flags,
 * and re-hooks the undo manager's notification delegate.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ProjectViewer_android.Classes.Subscriptions;
using ValdeTra.Mpp.UndoRedo;
using ProjectViewer_android.Classes.License;
using ProjectViewer_android.Classes.Dialogs;
using ProjectViewer_android.Classes.Views.GanttChartView;
using ValdeTra;
using ProjectViewer_android.Classes.Views;
using ValdeTra.support.CopyPasteCutDelete;
using ValdeTra.Mpp;
using Newtonsoft.Json;

namespace ProjectViewer_android.Classes.Fragments.Tablet.SubMenus
{
    /// <summary>
    /// Task submenu for Home Ribbon
    /// </summary>
    public class TaskSubMenuFragment : Fragment, IRefreshable
    {
        /// <summary>
        /// The thirteen ribbon buttons. They are assigned only in OnCreateView, and every other
        /// method dereferences them without a null check, so OnCreateView must have run and the
        /// inflated layout must contain every matching id.
        /// </summary>
        LockableButton ribbonTaskSelectAll, ribbonTaskInformation, ribbonTaskNotes, ribbonTaskUndo, ribbonTaskRedo,
            ribbonTaskPaste, ribbonTaskCut, ribbonTaskCopy, ribbonTaskOutdent, ribbonTaskIndent,
              ribbonTaskInsert, ribbonTaskDelete, ribbonTaskScrollTo;

        /// <summary>
        /// Holds the most recent Insert popover. Each visible Insert click builds a new PopupWindow
        /// and overwrites this reference.
        /// </summary>
        private PopupWindow popupWindow;

        /// <summary>
        /// Only forwards to the base Fragment; the fragment keeps no state of its own across
        /// recreation.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Inflates without attaching to the container (third argument false), because the fragment
        /// manager attaches the returned view itself. Each FindViewById returns null if the id is
        /// absent from TwoRowsFullScreenLayout.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.TwoRowsFullScreenLayout, container, false);
            ribbonTaskUndo = view.FindViewById<LockableButton>(Resource.Id.ribbonTaskUndo);
            ribbonTaskRedo = view.FindViewById<LockableButton>(Resource.Id.ribbonTaskRedo);
            ribbonTaskPaste = view.FindViewById<LockableButton>(Resource.Id.ribbonTaskPaste);
            ribbonTaskCut = view.FindViewById<LockableButton>(Resource.Id.ribbonTaskCut);
            ribbonTaskCopy = view.FindViewById<LockableButton>(Resource.Id.ribbonTaskCopy);
            ribbonTaskOutdent = view.FindViewById<LockableButton>(Resource.Id.ribbonTaskOutdent);
            ribbonTaskIndent = view.FindViewById<LockableButton>(Resource.Id.ribbonTaskIndent);
            ribbonTaskInsert = view.FindViewById<LockableButton>(Resource.Id.ribbonTaskInsert);
            ribbonTaskDelete = view.FindViewById<LockableButton>(Resource.Id.ribbonTaskDelete);
            ribbonTaskSelectAll = view.FindViewById<LockableButton>(Resource.Id.ribbonTaskSelectAll);
            ribbonTaskInformation = view.FindViewById<LockableButton>(Resource.Id.ribbonTaskInformation);
            ribbonTaskNotes = view.FindViewById<LockableButton>(Resource.Id.ribbonTaskNotes);
            ribbonTaskScrollTo = view.FindViewById<LockableButton>(Resource.Id.ribbonTaskScrollTo);
 
            return view;
        }

        /// <summary>
        /// Setup language, button enabled state and buttons callbacks
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            // The enabled state is applied before texts and handlers. The three calls touch
            // separate button properties, so swapping them changes nothing, but all three need the
            // fields found in OnCreateView.
            base.OnViewCreated(view, savedInstanceState);
            
            SetButtonsEnabledState();
            SetLanguage();
            SetupCallbacks();
        }

        /// <summary>
        /// Each label comes from AppActivity.Internationalize with a fixed key, so changing a
        /// button's caption means changing its key here.
        /// </summary>
        private void SetLanguage()
        {
            //Buttons texts
            ribbonTaskUndo.Text = AppActivity.Internationalize("kEdit_Undo");
            ribbonTaskRedo.Text = AppActivity.Internationalize("kEdit_Redo");
            ribbonTaskPaste.Text = AppActivity.Internationalize("kEdit_Paste");
            ribbonTaskCut.Text = AppActivity.Internationalize("kEdit_Cut");
            ribbonTaskCopy.Text = AppActivity.Internationalize("kEdit_Copy");
            ribbonTaskOutdent.Text = AppActivity.Internationalize("kProject_Outline_Outdent");
            ribbonTaskIndent.Text = AppActivity.Internationalize("kProject_Outline_Indent");
            ribbonTaskInsert.Text = AppActivity.Internationalize("kInsert");
            ribbonTaskDelete.Text = AppActivity.Internationalize("kDelete");
            ribbonTaskSelectAll.Text = AppActivity.Internationalize("kEdit_SelectAll");
            ribbonTaskInformation.Text = AppActivity.Internationalize("kFRMTaskInfo");
            ribbonTaskNotes.Text = AppActivity.Internationalize("kTask_TaskNotes");
            ribbonTaskScrollTo.Text = AppActivity.Internationalize("kEdit_ScrollTo");
        }

        /// <summary>
        /// Sets up buttons callbacks
        /// </summary>
        private void SetupCallbacks()
        {
            // Each handler is removed before it is added, so running SetupCallbacks again on the
            // same button instances leaves exactly one subscription. In C#, removing a handler
            // that was never attached does nothing.
            ribbonTaskSelectAll.Click -= RibbonTaskSelectAll_Click;
            ribbonTaskSelectAll.Click += RibbonTaskSelectAll_Click;

            ribbonTaskInformation.Click -= RibbonTaskInfo_Click;
            ribbonTaskInformation.Click += RibbonTaskInfo_Click;

            ribbonTaskNotes.Click -= RibbonTaskNotes_Click;
            ribbonTaskNotes.Click += RibbonTaskNotes_Click;

            ribbonTaskInsert.Click -= RibbonTaskInsert_Click;
            ribbonTaskInsert.Click += RibbonTaskInsert_Click;
            
            ribbonTaskUndo.Click -= RibbonTaskUndo_Click;
            ribbonTaskUndo.Click += RibbonTaskUndo_Click;

            ribbonTaskRedo.Click -= RibbonTaskRedo_Click;
            ribbonTaskRedo.Click += RibbonTaskRedo_Click;

            ribbonTaskPaste.Click -= RibbonTaskPaste_Click;
            ribbonTaskPaste.Click += RibbonTaskPaste_Click;

            ribbonTaskCut.Click -= RibbonTaskCut_Click;
            ribbonTaskCut.Click += RibbonTaskCut_Click;

            ribbonTaskCopy.Click -= RibbonTaskCopy_Click;
            ribbonTaskCopy.Click += RibbonTaskCopy_Click;

            ribbonTaskOutdent.Click -= RibbonTaskOutdent_Click;
            ribbonTaskOutdent.Click += RibbonTaskOutdent_Click;

            ribbonTaskIndent.Click -= RibbonTaskIndent_Click;
            ribbonTaskIndent.Click += RibbonTaskIndent_Click;

            ribbonTaskDelete.Click -= RibbonTaskDelete_Click;
            ribbonTaskDelete.Click += RibbonTaskDelete_Click;

            ribbonTaskScrollTo.Click-= RibbonTaskScrollTo_Click;
            ribbonTaskScrollTo.Click += RibbonTaskScrollTo_Click;

        }

        /// <summary>
        /// Select All is license-gated like most handlers and then delegates entirely to the tablet
        /// activity's OnSelectAllClick.
        /// </summary>
        private void RibbonTaskSelectAll_Click(object sender, EventArgs e)
        {
            var button = sender as LockableButton;
            // The sender is cast with "as", so this relies on the event coming from a
            // LockableButton. When the current license mode ranks below the button's requirement,
            // the banner is shown and the action is skipped.
            if (LicenseManager.LicenseMode < button.RequiredLicense)
            {
                SubscriptionsBannerDialog.Show();
                return;
            }

            AppActivity.TabletActivity.OnSelectAllClick();
        }

        /// <summary>
        /// Has no license check, only the CanOpenInfoDialog gate. A selection holding a boxed int
        /// opens nothing. A Task opens TaskInfoDialog with a third argument of 1, where the Notes
        /// handler passes 5. Any other selected object goes to AssignmentInfoDialog together with
        /// the loaded MPPFile.
        /// </summary>
        private void RibbonTaskInfo_Click(object sender, EventArgs e)
        {
            if (!AppActivity.CanOpenInfoDialog())
                return;
            if (!(AppActivity.appActivity.SelectedTaskOrResource is int))
            {
                if (AppActivity.appActivity.SelectedTaskOrResource is Task)
                {
                    var infoDialog = new TaskInfoDialog(Activity, (Task)AppActivity.appActivity.SelectedTaskOrResource, 1, false);
                    infoDialog.Show(FragmentManager, "TaskInfo Dialog");
                }
                else
                {
                    var infoDialog = new AssignmentInfoDialog(AppActivity.appActivity.SelectedTaskOrResource,
                            AppActivity.MPPFile, Activity);
                    infoDialog.Show(FragmentManager, "ResourceInfo Dialog");
                }
            }
        }

        /// <summary>
        /// Same path as the Information handler, except that a Task opens TaskInfoDialog with 5
        /// instead of 1. A non-Task selection gets the same AssignmentInfoDialog as Information.
        /// </summary>
        private void RibbonTaskNotes_Click(object sender, EventArgs e)
        {
            if (!AppActivity.CanOpenInfoDialog())
                return;
            if (!(AppActivity.appActivity.SelectedTaskOrResource is int))
            {
                if (AppActivity.appActivity.SelectedTaskOrResource is Task)
                {
                    var infoDialog = new TaskInfoDialog(Activity, (Task)AppActivity.appActivity.SelectedTaskOrResource, 5, false);
                    infoDialog.Show(FragmentManager, "TaskInfo Dialog");
                }
                else
                {
                    var infoDialog = new AssignmentInfoDialog(AppActivity.appActivity.SelectedTaskOrResource,
                            AppActivity.MPPFile, Activity);
                    infoDialog.Show(FragmentManager, "ResourceInfo Dialog");
                }
            }
        }

        /// <summary>
        /// Casts the host activity to TabletMainActivity, so this throws if the fragment is hosted
        /// elsewhere. The popover is built only while ViewsScreen is visible; otherwise the click
        /// does nothing and there is no license check at this level.
        /// </summary>
        private void RibbonTaskInsert_Click(object sender, EventArgs e)
        {
            var tabletActivity = (TabletMainActivity)Activity;
            if (tabletActivity.ViewsScreen.IsVisible)
            {
                var popupView = ((LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService)).
                   Inflate(Resource.Layout.RibbonTasksInsertPopover, null, false);
                // The constructor's last argument makes the window focusable, and its size wraps
                // the popover content.
                popupWindow = new PopupWindow(popupView, LinearLayout.LayoutParams.WrapContent,
                                            LinearLayout.LayoutParams.WrapContent, true);
                popupWindow.Focusable = true;
                popupWindow.OutsideTouchable = true;
                // On older Android versions a PopupWindow needs a background drawable for
                // OutsideTouchable to dismiss it on an outside tap; a transparent one keeps the
                // popover's own look.
                popupWindow.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

                // These three buttons come from RibbonTasksInsertPopover, not from the fragment
                // layout, and are re-found on every Insert click because the popover view is newly
                // inflated each time.
                var ribbonTaskInsertNormal = popupView.FindViewById<LockableButton>(Resource.Id.ribbonTaskInsertNormalBtn);
                var ribbonTaskInsertRecurring = popupView.FindViewById<LockableButton>(Resource.Id.ribbonTaskInsertRecurringBtn);
                var ribbonTaskInsertNull = popupView.FindViewById<LockableButton>(Resource.Id.ribbonTaskInsertNullBtn);

                ribbonTaskInsertNormal.Text = AppActivity.Internationalize("kInsert");
                ribbonTaskInsertRecurring.Text = AppActivity.Internationalize("kRecurring_Recurring_Task");
                ribbonTaskInsertNull.Text = AppActivity.Internationalize("kBlankRow");

                // Each of the three popover buttons has its own license-gated handler.
                ribbonTaskInsertNormal.Click -= RibbonTaskInsertNormal_Click;
                ribbonTaskInsertNormal.Click += RibbonTaskInsertNormal_Click;

                ribbonTaskInsertRecurring.Click -= RibbonTaskInsertRecurring_Click;
                ribbonTaskInsertRecurring.Click += RibbonTaskInsertRecurring_Click;

                ribbonTaskInsertNull.Click -= RibbonTaskInsertNull_Click;
                ribbonTaskInsertNull.Click += RibbonTaskInsertNull_Click;

                // Takes the tapped Insert button's visible rectangle in screen coordinates, so
                // ShowPopover can place the popover next to it.
                Rect location = new Rect();
                (sender as View).GetGlobalVisibleRect(location);

                int x, y;
                // Calculate x and y
                TabletMainActivity.ShowPopover(popupView, location, out x, out y);

                // Show the popup window
                popupWindow.ShowAtLocation(tabletActivity.ViewsScreen.rootView, GravityFlags.NoGravity, x, y);
            }

        }

        /// <summary>
        /// After the license check, it looks for the current view fragment as an IPclView whose
        /// Controller is an INewScreen. If either type test fails, the click silently does nothing;
        /// otherwise the screen control inserts a new item.
        /// </summary>
        private void RibbonTaskInsertNormal_Click(object sender, EventArgs e)
        {
            var button = sender as LockableButton;
            if (LicenseManager.LicenseMode < button.RequiredLicense)
            {
                SubscriptionsBannerDialog.Show();
                return;
            }

            var viewsFragment = AppActivity.CurrentViewFragment;
            if (viewsFragment is IPclView iPclView)
            {
                if (iPclView.Controller is INewScreen viewControllerDelegate)
                    viewControllerDelegate.GetScreenControl().InsertNewItem();
            }
        }

        /// <summary>
        /// Unlike the other insert options, this ignores the current view and opens the new
        /// recurring task screen through a static TabletMainActivity call.
        /// </summary>
        private void RibbonTaskInsertRecurring_Click(object sender, EventArgs e)
        {
            var button = sender as LockableButton;
            if (LicenseManager.LicenseMode < button.RequiredLicense)
            {
                SubscriptionsBannerDialog.Show();
                return;
            }
            TabletMainActivity.ShowNewRecurringTaskInfo();
        }

        /// <summary>
        /// Follows the same IPclView and INewScreen chain as a normal insert, but asks the screen
        /// control for a blank row via InsertBlankItem.
        /// </summary>
        private void RibbonTaskInsertNull_Click(object sender, EventArgs e)
        {
            var button = sender as LockableButton;
            if (LicenseManager.LicenseMode < button.RequiredLicense)
            {
                SubscriptionsBannerDialog.Show();
                return;
            }

            var viewsFragment = AppActivity.CurrentViewFragment;
            if (viewsFragment is IPclView iPclView)
            {
                if (iPclView.Controller is INewScreen viewControllerDelegate)
                    viewControllerDelegate.GetScreenControl().InsertBlankItem();
            }
        }

        /// <summary>
        /// Deletes the cells selected in the current grid. A null selection from
        /// GetSelectedCellsFromGrid means nothing is deleted and nothing is refreshed.
        /// </summary>
        private void RibbonTaskDelete_Click(object sender, EventArgs e)
        {
            var button = sender as LockableButton;
            if (LicenseManager.LicenseMode < button.RequiredLicense)
            {
                SubscriptionsBannerDialog.Show();
                return;
            }

            BitMatrix clipboardSelectedCells = null;
            var viewsFragment = AppActivity.CurrentViewFragment;
            if (viewsFragment is IPclView iPclView)
            {
                if (iPclView.Controller is INewScreen viewControllerDelegate)
                {
                    clipboardSelectedCells =
                            viewControllerDelegate.GetGridControl().GetSelectedCellsFromGrid();
                    if (clipboardSelectedCells != null)
                    {
                        try
                        {
                            // Runs against the grid file's ActiveViewData. A SelectionException
                            // from the delete is caught and ignored.
                            DeleteManager.DeteleForSelection(
                                 viewControllerDelegate.GetGridControl().mFile.ActiveViewData, clipboardSelectedCells);
                            AppActivity.ChangesWereMade = true;
                        }
                        catch (SelectionException)
                        {
                        }
                        // These run whether or not the delete threw, so the flag is set and the
                        // screen is redrawn even when the selection was rejected.
                        AppActivity.ChangesWereMade = true;
                        AppActivity.RefreshCurrentScreen(false);
                    }
                }
            }
        }

        /// <summary>
        /// Licensed indent of the current selection, routed to the screen control of an INewScreen
        /// controller; other view types ignore the click.
        /// </summary>
        private void RibbonTaskIndent_Click(object sender, EventArgs e)
        {
            var button = sender as LockableButton;
            if (LicenseManager.LicenseMode < button.RequiredLicense)
            {
                SubscriptionsBannerDialog.Show();
                return;
            }

            var viewsFragment = AppActivity.CurrentViewFragment;
            if (viewsFragment is IPclView iPclView)
            {
                if (iPclView.Controller is INewScreen viewControllerDelegate)
                    viewControllerDelegate.GetScreenControl().Indent();
            }
        }

        /// <summary>
        /// Mirror of Indent, calling Outdent on the same screen control path.
        /// </summary>
        private void RibbonTaskOutdent_Click(object sender, EventArgs e)
        {
            var button = sender as LockableButton;
            if (LicenseManager.LicenseMode < button.RequiredLicense)
            {
                SubscriptionsBannerDialog.Show();
                return;
            }

            var viewsFragment = AppActivity.CurrentViewFragment;
            if (viewsFragment is IPclView iPclView)
            {
                if (iPclView.Controller is INewScreen viewControllerDelegate)
                    viewControllerDelegate.GetScreenControl().Outdent();
            }
        }

        /// <summary>
        /// Cut needs a non-null grid selection. CutManager.CutSelection changes ActiveViewData and
        /// returns data that becomes the pasteboard content.
        /// </summary>
        private void RibbonTaskCut_Click(object sender, EventArgs e)
        {
            var button = sender as LockableButton;
            if (LicenseManager.LicenseMode < button.RequiredLicense)
            {
                SubscriptionsBannerDialog.Show();
                return;
            }

            BitMatrix clipboardSelectedCells = null;
            var viewsFragment = AppActivity.CurrentViewFragment;
            if (viewsFragment is IPclView iPclView)
            {
                if (iPclView.Controller is INewScreen viewControllerDelegate)
                {
                    clipboardSelectedCells =
                            viewControllerDelegate.GetGridControl().GetSelectedCellsFromGrid();
                    if (clipboardSelectedCells != null)
                    {
                        var clipboardManager = (ClipboardManager)AppActivity.GetActivity().GetSystemService(Context.ClipboardService);
                        try
                        {
                            // All four steps sit inside the try, so a SelectionException from
                            // CutSelection skips the refreshes and the ChangesWereMade flag.
                            TabletMainActivity.SetPasteBoard(CutManager.CutSelection(viewControllerDelegate.GetGridControl().mFile.ActiveViewData, clipboardSelectedCells));
                            TabletMainActivity.RefreshAllItems();
                            AppActivity.RefreshCurrentScreen(false);
                            AppActivity.ChangesWereMade = true;
                        }
                        catch (SelectionException)
                        {
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Copy only fills the pasteboard through ClipboardDataForSelection, called with false as
        /// its third argument. It neither refreshes the screen nor sets ChangesWereMade. A null
        /// selection or a SelectionException leaves the pasteboard as it was.
        /// </summary>
        private void RibbonTaskCopy_Click(object sender, EventArgs e)
        {
            var button = sender as LockableButton;
            if (LicenseManager.LicenseMode < button.RequiredLicense)
            {
                SubscriptionsBannerDialog.Show();
                return;
            }

            BitMatrix clipboardSelectedCells = null;
            var viewsFragment = AppActivity.CurrentViewFragment;
            if (viewsFragment is IPclView iPclView)
            {
                if (iPclView.Controller is INewScreen viewControllerDelegate)
                {
                    clipboardSelectedCells =
                            viewControllerDelegate.GetGridControl().GetSelectedCellsFromGrid();
                    if (clipboardSelectedCells != null)
                    {
                        try
                        {
                            TabletMainActivity.SetPasteBoard(CopyPasteManager.ClipboardDataForSelection
                                (viewControllerDelegate.GetGridControl().mFile.ActiveViewData,
                                                                clipboardSelectedCells, false));

                        }
                        catch (SelectionException)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pastes into the current grid selection, which must be non-null to act as the target. The
        /// data is rebuilt from AppActivity.ClipData, not read from the system clip.
        /// </summary>
        private void RibbonTaskPaste_Click(object sender, EventArgs e)
        {
            var button = sender as LockableButton;
            if (LicenseManager.LicenseMode < button.RequiredLicense)
            {
                SubscriptionsBannerDialog.Show();
                return;
            }

            BitMatrix clipboardSelectedCells = null;
            var viewsFragment = AppActivity.CurrentViewFragment;
            if (viewsFragment is IPclView iPclView)
            {
                if (iPclView.Controller is INewScreen viewControllerDelegate)
                {
                    clipboardSelectedCells =
                            viewControllerDelegate.GetGridControl().GetSelectedCellsFromGrid();
                    if (clipboardSelectedCells != null)
                    {
                        var clipdboardManager = (ClipboardManager)AppActivity.GetActivity().GetSystemService(Context.ClipboardService);                          
                        try
                        {
                            // Both gates must pass: the system clipboard must report a primary
                            // clip, and the app-side ClipData must be set. If either fails, the
                            // click does nothing.
                            if (clipdboardManager.HasPrimaryClip && AppActivity.ClipData != null)
                            {
                                // Item 0 always supplies UnicodeText. With 3 items, item 1 gives
                                // the HTML form and item 2 the JSON form. With 2 items, item 1 is
                                // read as HTML when its HtmlText is non-null, else its Text is
                                // taken as JSON. With 1 item, only plain text is pasted. For
                                // example, a two-item clip whose second item has no HtmlText
                                // yields UnicodeText plus ClipboardFormatJson, with HTMLFormat
                                // left unset.
                                var tempClipdboard = new ClipboardData();
                                tempClipdboard.UnicodeText = AppActivity.ClipData.GetItemAt(0).Text;
                                if (AppActivity.ClipData.ItemCount == 3)
                                {
                                    tempClipdboard.HTMLFormat = AppActivity.ClipData.GetItemAt(1).HtmlText;
                                    tempClipdboard.ClipboardFormatJson = AppActivity.ClipData.GetItemAt(2).Text;
                                }
                                else if (AppActivity.ClipData.ItemCount == 2)
                                {
                                    if (AppActivity.ClipData.GetItemAt(1).HtmlText != null)
                                        tempClipdboard.HTMLFormat = AppActivity.ClipData.GetItemAt(1).HtmlText;
                                    else
                                        tempClipdboard.ClipboardFormatJson = AppActivity.ClipData.GetItemAt(1).Text;
                                }

                                // The fourth argument is passed as null. After a successful paste,
                                // both item lists and the current screen are refreshed and the
                                // file is marked changed; a SelectionException skips all three.
                                CopyPasteManager.Paste(tempClipdboard,
                                        viewControllerDelegate.GetGridControl().mFile.ActiveViewData,
                                    clipboardSelectedCells, null);
                                TabletMainActivity.RefreshAllItems();
                                AppActivity.RefreshCurrentScreen(false);
                                AppActivity.ChangesWereMade = true;
                            }
                        }
                        catch (SelectionException)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// After the undo manager steps back, the static flags are set without asking the manager
        /// how many steps remain. The next SetButtonsEnabledState reads them, so the Undo button
        /// turns off and Redo turns on until UndoRedoButtonState or Redo changes the flags again.
        /// </summary>
        private void RibbonTaskUndo_Click(object sender, EventArgs e)
        {
            var button = sender as LockableButton;
            if (LicenseManager.LicenseMode < button.RequiredLicense)
            {
                SubscriptionsBannerDialog.Show();
                return;
            }

            AppActivity.MPPFile.undoManager.Undo();
            TabletMainActivity.IsRedo = true;
            TabletMainActivity.IsUndo = false;
            AppActivity.ChangesWereMade = true;
            AppActivity.RefreshCurrentScreen(false);
        }

        /// <summary>
        /// Mirror of Undo: after Redo, the flags enable Undo and disable Redo on the next
        /// enabled-state pass.
        /// </summary>
        private void RibbonTaskRedo_Click(object sender, EventArgs e)
        {
            var button = sender as LockableButton;
            if (LicenseManager.LicenseMode < button.RequiredLicense)
            {
                SubscriptionsBannerDialog.Show();
                return;
            }

            AppActivity.MPPFile.undoManager.Redo();
            TabletMainActivity.IsRedo = false;
            TabletMainActivity.IsUndo = true;
            AppActivity.ChangesWereMade = true;
            AppActivity.RefreshCurrentScreen(false);
        }

        /// <summary>
        /// Licensed; asks the INewScreen screen control to scroll to the task. It is enabled only
        /// in TaskUsage and in the default case.
        /// </summary>
        private void RibbonTaskScrollTo_Click(object sender, EventArgs e)
        {
            var button = sender as LockableButton;
            if (LicenseManager.LicenseMode < button.RequiredLicense)
            {
                SubscriptionsBannerDialog.Show();
                return;
            }

            var viewsFragment = AppActivity.CurrentViewFragment;
            if (viewsFragment is IPclView iPclView)
            {
                if (iPclView.Controller is INewScreen viewControllerDelegate)
                    viewControllerDelegate.GetScreenControl().ScrollToTask();
            }
        }

        /// <summary>
        /// Buttons enabled state
        /// </summary>
        private void SetButtonsEnabledState()
        {
            // Per-view table. Calendar and NetworkDiagram enable only Information and Notes.
            // ResourceSheet enables Select All, Paste, Cut and Copy. ResourceUsage enables Select
            // All and Copy. TaskUsage enables Information, Notes, Copy and Scroll To. TaskSheet
            // enables everything except Undo, Redo and Scroll To. Reports enables nothing. The
            // default case enables everything except Undo and Redo. Every case turns Undo and Redo
            // off; the license branch below either hides them or sets them from the static flags.
            switch (AppActivity.TabletActivity.ViewsScreen.CurrentView)
            {   
                case ViewsFragment.Views.Calendar:
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskSelectAll, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskInformation, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskNotes, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskUndo, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskRedo, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskPaste, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskCut, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskCopy, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskOutdent, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskIndent, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskInsert, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskDelete, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskScrollTo, false);
                    break;
                case ViewsFragment.Views.ResourceSheet:
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskSelectAll, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskInformation, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskNotes, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskUndo, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskRedo, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskPaste, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskCut, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskCopy, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskOutdent, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskIndent, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskInsert, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskDelete, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskScrollTo, false);
                    break;
                case ViewsFragment.Views.ResourceUsage:
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskSelectAll, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskInformation, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskNotes, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskUndo, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskRedo, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskPaste, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskCut, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskCopy, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskOutdent, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskIndent, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskInsert, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskDelete, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskScrollTo, false);
                    break;
                case ViewsFragment.Views.NetworkDiagram:
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskSelectAll, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskInformation, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskNotes, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskUndo, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskRedo, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskPaste, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskCut, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskCopy, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskOutdent, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskIndent, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskInsert, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskDelete, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskScrollTo, false);
                    break;
                case ViewsFragment.Views.TaskUsage:
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskSelectAll, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskInformation, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskNotes, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskUndo, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskRedo, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskPaste, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskCut, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskCopy, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskOutdent, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskIndent, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskInsert, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskDelete, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskScrollTo, true);
                    break;
                case ViewsFragment.Views.TaskSheet:
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskSelectAll, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskInformation, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskNotes, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskUndo, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskRedo, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskPaste, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskCut, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskCopy, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskOutdent, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskIndent, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskInsert, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskDelete, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskScrollTo, false);
                    break;
                case ViewsFragment.Views.Reports:
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskSelectAll, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskInformation, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskNotes, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskUndo, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskRedo, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskPaste, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskCut, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskCopy, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskOutdent, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskIndent, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskInsert, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskDelete, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskScrollTo, false);
                    break;
                default:
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskSelectAll, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskInformation, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskNotes, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskUndo, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskRedo, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskPaste, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskCut, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskCopy, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskOutdent, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskIndent, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskInsert, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskDelete, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskScrollTo, true);
                    break;

            }
            // A boxed int selection overrides the table for the eight buttons that need a selected
            // object. Select All, Undo, Redo, Paste and Insert keep their table state.
            if (AppActivity.appActivity.SelectedTaskOrResource is int)
            {
                TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskInformation, false);
                TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskNotes, false);
                TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskCut, false);
                TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskCopy, false);
                TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskOutdent, false);
                TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskIndent, false);
                TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskDelete, false);
                TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskScrollTo, false);
            }
            // Paste is turned off when the system clipboard has a clip but the app has no
            // ClipData, or when fetching the clipboard service throws. When neither clip exists,
            // Paste keeps its table value.
            try
            {
                var clipboardManager = (ClipboardManager)AppActivity.GetActivity().GetSystemService(Context.ClipboardService);
                if (AppActivity.ClipData == null && clipboardManager.HasPrimaryClip)
                {
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskPaste, false);
                }
            }
            catch
            {
                TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskPaste, false);
            }

            // Because && binds tighter than ||, this reads as (IsUniversal && IsProjectViewer) ||
            // IsAdvancedViewer. In that case the eight editing buttons are hidden, while Copy,
            // Select All, Information, Notes and Scroll To stay visible.
            if (AppActivity.IsUniversal && AppActivity.IsProjectViewer || LicenseManager.IsAdvancedViewer)
            {
                ribbonTaskUndo.Visibility = ViewStates.Gone;
                ribbonTaskRedo.Visibility = ViewStates.Gone;
                ribbonTaskPaste.Visibility = ViewStates.Gone;
                ribbonTaskCut.Visibility = ViewStates.Gone;
                ribbonTaskOutdent.Visibility = ViewStates.Gone;
                ribbonTaskIndent.Visibility = ViewStates.Gone;
                ribbonTaskInsert.Visibility = ViewStates.Gone;
                ribbonTaskDelete.Visibility = ViewStates.Gone;
            }
            else
            {
                // Outside the viewer modes, Undo and Redo take the static flags set by the Undo
                // and Redo handlers and by UndoRedoButtonState, overriding the table's false.
                TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskUndo, TabletMainActivity.IsUndo);
                TabletMainActivity.SetSubmenuButtonEnabledState(ribbonTaskRedo, TabletMainActivity.IsRedo);
            }

            // Plain assignment, not +=, so each pass replaces the undo manager's callback with
            // this fragment's method, and the fragment that ran last owns it.
            AppActivity.MPPFile.undoManager.notifyActionRegistered = new NotifyOnRegister(UndoRedoButtonState);
        }
        /// <summary>
        /// Called through the undo manager's notifyActionRegistered delegate; it enables Undo and
        /// disables Redo. It only sets the static flags, so the buttons change on the next
        /// SetButtonsEnabledState or Refresh.
        /// </summary>
        private void UndoRedoButtonState(Object sender, EventArgs e)
        {
            TabletMainActivity.IsRedo = false;
            TabletMainActivity.IsUndo = true;
        }

        /// <summary>
        /// IRefreshable entry point. It reruns only the enabled-state pass; texts and click
        /// handlers set in OnViewCreated are left as they are.
        /// </summary>
        public void Refresh()
        {
            SetButtonsEnabledState();
        }
    }
}

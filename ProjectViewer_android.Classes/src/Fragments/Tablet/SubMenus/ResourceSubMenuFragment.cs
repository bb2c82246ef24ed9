/*
 * Drives the resource ribbon submenu, with buttons for resource information, notes, insert and
 * delete. Their enabled and visible state is computed from shared AppActivity state: the active
 * view's item type, the current view, the current selection, and license and edition flags. That
 * state is set when the view is created and again whenever Refresh is called. Information and
 * Notes choose a dialog by the runtime type of the current selection. Insert and Delete first
 * check the button's required license and then work through the current view fragment's IPclView
 * controller. Delete takes the selected grid cells, deletes them from the active view data, marks
 * the document changed and refreshes the screen.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

using ValdeTra;
using ValdeTra.Mpp;
using ValdeTra.support.CopyPasteCutDelete;
using ProjectViewer_android.Classes.Dialogs;
using ProjectViewer_android.Classes.License;
using ProjectViewer_android.Classes.Subscriptions;
using ProjectViewer_android.Classes.Views;
using ValdeTra.support;

namespace ProjectViewer_android.Classes.Fragments.Tablet.SubMenus
{
    /// <summary>
    /// Implementing IRefreshable lets outside code call Refresh to recompute button states; text
    /// and click handlers are set only once, in OnViewCreated.
    /// </summary>
    public class ResourceSubMenuFragment : Fragment, IRefreshable
    {
        private LockableButton ribbonResourceInformation;
        private LockableButton ribbonResourceNotes;
        private LockableButton ribbonResourceInsert;
        private LockableButton ribbonResourceDelete;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.layout_submenu_resource, container, false);


            // Get UI widgets
            ribbonResourceInsert = view.FindViewById<LockableButton>(Resource.Id.ribbonResourceInsert);
            ribbonResourceDelete = view.FindViewById<LockableButton>(Resource.Id.ribbonResourceDelete);
            ribbonResourceInformation = view.FindViewById<LockableButton>(Resource.Id.ribbonResourceInformation);
            ribbonResourceNotes = view.FindViewById<LockableButton>(Resource.Id.ribbonResourceNotes);

            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Enabled state is set before captions and handlers; all three steps need the button
            // fields that OnCreateView assigned.
            SetButtonsEnabledState();

            SetLanguage();
            SetupCallbacks();
        }

        private void SetLanguage()
        {
            ribbonResourceInsert.Text = AppActivity.Internationalize("kInsert");
            ribbonResourceDelete.Text = AppActivity.Internationalize("kDelete");

            ribbonResourceInformation.Text = AppActivity.Internationalize("kFRMResourceInfo");
            ribbonResourceNotes.Text = AppActivity.Internationalize("kResource_ResNotes");
        }

        private void SetupCallbacks()
        {
            ribbonResourceInformation.Click -= new EventHandler(RibbonResourceInfo_Click);
            // Each handler is detached before it is attached, so repeated setup leaves a single
            // subscription per button.
            ribbonResourceInformation.Click += new EventHandler(RibbonResourceInfo_Click);

            ribbonResourceNotes.Click -= new EventHandler(RibbonResourceNotes_Click);
            ribbonResourceNotes.Click += new EventHandler(RibbonResourceNotes_Click);

            ribbonResourceInsert.Click -= new EventHandler(RibbonResourceInsert_Click);
            ribbonResourceInsert.Click += new EventHandler(RibbonResourceInsert_Click);

            ribbonResourceDelete.Click -= new EventHandler(RibbonResourceDelete_Click);
            ribbonResourceDelete.Click += new EventHandler(RibbonResourceDelete_Click);
        }
        private void RibbonResourceInfo_Click(object sender, EventArgs e)
        {
            // An int in SelectedTaskOrResource makes the click do nothing; SetButtonsEnabledState
            // disables this button in the same case.
            if (AppActivity.appActivity.SelectedTaskOrResource is int)
                return;

            if (AppActivity.appActivity.SelectedTaskOrResource is ValdeTra.Mpp.Resource)
            {
                // A Resource selection opens ResourceInfoDialog in NormalResource mode; the Notes
                // handler is identical except that it passes InfoType.Notes.
                new ResourceInfoDialog(Activity, (ValdeTra.Mpp.Resource)AppActivity.appActivity.SelectedTaskOrResource, ResourceInfoDialog.InfoType.NormalResource).Show(FragmentManager, "ResourceInfo Dialog");
            }
            else
            {
                // Any other non-int selection object is passed unchanged, together with
                // AppActivity.MPPFile, to AssignmentInfoDialog under the same tag as the resource
                // dialog.
                new AssignmentInfoDialog(AppActivity.appActivity.SelectedTaskOrResource, AppActivity.MPPFile, Activity).Show(FragmentManager, "ResourceInfo Dialog");
            }
        }
        private void RibbonResourceNotes_Click(object sender, EventArgs e)
        {
            if (AppActivity.appActivity.SelectedTaskOrResource is int)
                return;

            if (AppActivity.appActivity.SelectedTaskOrResource is ValdeTra.Mpp.Resource)
            {
                new ResourceInfoDialog(Activity, (ValdeTra.Mpp.Resource)AppActivity.appActivity.SelectedTaskOrResource, ResourceInfoDialog.InfoType.Notes).Show(FragmentManager, "ResourceInfo Dialog");
            }
            else
            {
                // For a non-resource selection the Notes button opens the same
                // AssignmentInfoDialog as the Information button, with no notes-specific mode.
                new AssignmentInfoDialog(AppActivity.appActivity.SelectedTaskOrResource, AppActivity.MPPFile, Activity).Show(FragmentManager, "ResourceInfo Dialog");
            }
        }

        private void RibbonResourceInsert_Click(object sender, EventArgs e)
        {
            // Check licensing
            if (LicenseManager.LicenseMode < ((LockableButton)sender).RequiredLicense)
            {
                SubscriptionsBannerDialog.Show();
                return;
            }

            Fragment currentViewFragment = AppActivity.CurrentViewFragment;
            // Insert acts only when the current view fragment implements IPclView and has a
            // controller; otherwise the click does nothing and shows no message.
            if (currentViewFragment is IPclView)
            {
                IPclView pclFragment = currentViewFragment as IPclView;
                if (pclFragment != null)
                {
                    if (pclFragment.Controller != null)
                    {
                        // The insertion itself is delegated to the controller's screen control;
                        // this fragment does not refresh or set ChangesWereMade afterward.
                        pclFragment.Controller.GetScreenControl().InsertNewItem();
                    }
                }
            }
        }

        private void RibbonResourceDelete_Click(object sender, EventArgs e)
        {
            // Check licensing
            if (LicenseManager.LicenseMode < ((LockableButton)sender).RequiredLicense)
            {
                SubscriptionsBannerDialog.Show();
                return;
            }

            BitMatrix selection = null;

            Fragment currentViewFragment = AppActivity.CurrentViewFragment;
            if (currentViewFragment is IPclView)
            {
                IPclView pclFragment = currentViewFragment as IPclView;
                if (pclFragment != null)
                {
                    if (pclFragment.Controller != null)
                    {
                        var screenControl = pclFragment.Controller;
                        // A null selection means nothing is deleted, and no change flag is set and
                        // no refresh happens.
                        selection = screenControl.GetGridControl().GetSelectedCellsFromGrid();
                        if (selection != null)
                        {
                            try
                            {
                                // The deletion is applied to the active view data of the grid's
                                // file, using the selected-cell matrix to decide what goes.
                                DeleteManager.DeteleForSelection(screenControl.GetGridControl().mFile.ActiveViewData, selection);
                                AppActivity.ChangesWereMade = true;
                            }
                            catch (SelectionException)
                            {
                            }

                            AppActivity.ChangesWereMade = true;
                            AppActivity.RefreshCurrentScreen();
                        }
                    }
                }
            }
        }

        private void SetButtonsEnabledState()
        {
            // Information and Notes are enabled only when the active view lists resources;
            // ChangeAlphaByEnableState follows each Enabled change so the button's transparency
            // matches its state.
            if (AppActivity.MPPFile.ActiveViewData.ItemsType == ValdeTra.Mpp.ClassType.TYPE_RESOURCE)
            {
                ribbonResourceInformation.Enabled = true;
                TabletMainActivity.ChangeAlphaByEnableState(ribbonResourceInformation);

                ribbonResourceNotes.Enabled = true;
                TabletMainActivity.ChangeAlphaByEnableState(ribbonResourceNotes);
            }
            else
            {
                ribbonResourceInformation.Enabled = false;
                TabletMainActivity.ChangeAlphaByEnableState(ribbonResourceInformation);

                ribbonResourceNotes.Enabled = false;
                TabletMainActivity.ChangeAlphaByEnableState(ribbonResourceNotes);
            }

            // Insert and Delete are enabled only in the ResourceSheet view.
            if (AppActivity.TabletActivity.ViewsScreen.CurrentView != ViewsFragment.Views.ResourceSheet)
            {
                TabletMainActivity.SetSubmenuButtonEnabledState(ribbonResourceInsert, false);
                TabletMainActivity.SetSubmenuButtonEnabledState(ribbonResourceDelete, false);
            }
            else
            {
                TabletMainActivity.SetSubmenuButtonEnabledState(ribbonResourceInsert, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(ribbonResourceDelete, true);
            }

            // These later checks only disable buttons and run after the enables above, so they
            // override them. For example, in ResourceSheet with an int selection, Insert stays
            // enabled while Delete is disabled.
            if (AppActivity.appActivity.SelectedTaskOrResource is int)
            {
                TabletMainActivity.SetSubmenuButtonEnabledState(ribbonResourceInformation, false);
                TabletMainActivity.SetSubmenuButtonEnabledState(ribbonResourceNotes, false);
                TabletMainActivity.SetSubmenuButtonEnabledState(ribbonResourceDelete, false);
            }
            // In the Reports view, Information and Notes are disabled regardless of the active
            // view's item type.
            if (AppActivity.TabletActivity.ViewsScreen.CurrentView == ViewsFragment.Views.Reports)
            {
                TabletMainActivity.SetSubmenuButtonEnabledState(ribbonResourceInformation, false);
                TabletMainActivity.SetSubmenuButtonEnabledState(ribbonResourceNotes, false);
            }

            if ((AppActivity.IsUniversal && AppActivity.IsProjectViewer) || LicenseManager.IsAdvancedViewer)
            {
                // Nothing in this class sets Visibility back to Visible, so once hidden here,
                // Insert and Delete stay hidden for this view instance across Refresh calls.
                this.ribbonResourceDelete.Visibility = ViewStates.Gone;
                this.ribbonResourceInsert.Visibility = ViewStates.Gone;
            }
        }

        

        #region Implementation of IRefreshable

        /// <summary>
        /// Refresh re-evaluates the same rules against the current AppActivity state, so it must be
        /// called after the view, the selection or the license changes for the buttons to follow.
        /// </summary>
        public void Refresh()
        {
            SetButtonsEnabledState();
        }

        #endregion
    }
}

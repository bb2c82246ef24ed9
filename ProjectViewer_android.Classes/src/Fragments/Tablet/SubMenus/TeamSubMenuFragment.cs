/*
 * Tablet share submenu whose eight lockable export and share buttons are enabled or disabled to
 * match the view currently shown in the tablet activity. OnViewCreated finds the buttons, hides
 * some, decides the enabled state, sets the localized text and then attaches click handlers, in
 * that order. Refresh, from IRefreshable, reruns only the enabled-state step, so callers can
 * update the menu after the main view changes. Export clicks pass the host activity's
 * FragmentManager to the matching AppActivity export method, and link clicks go to static
 * ShareTabFragment methods. All enabling and disabling goes through
 * TabletMainActivity.SetSubmenuButtonEnabledState rather than setting the buttons directly.
 */
using Android.App;
using Android.OS;
using Android.Views;

using ProjectViewer_android.Classes.Fragments.Backstage;
using ProjectViewer_android.Classes.Subscriptions;

namespace ProjectViewer_android.Classes.Fragments.Tablet.SubMenus;

public class TeamSubMenuFragment : Fragment, IRefreshable
{
    /// <summary>
    /// Assigned in OnViewCreated; Refresh and the click handlers rely on these fields being set
    /// there first.
    /// </summary>
    private LockableButton _exportToPdf;
    private LockableButton _exportToExcel;
    private LockableButton _exportToImage;
    private LockableButton _exportToXml;
    private LockableButton _exportToMpp;
    private LockableButton _shareEmailAttachment;
    private LockableButton _emailLink;
    private LockableButton _shareLink;

    public override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
    }

    /// <summary>
    /// Only inflates the layout, without attaching it; finding the buttons waits for OnViewCreated,
    /// which receives this view.
    /// </summary>
    public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
        => inflater.Inflate(UI.Backstage.Tablet.Side_View.Share_Submenu.Resource.Layout.fragment_sharesubmenu, container, false);

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
        // The ! suppresses nullability warnings only, so a missing id leaves a null field that
        // fails at its first dereference below.
        _exportToPdf = view.FindViewById<LockableButton>(UI.Backstage.Tablet.Side_View.Share_Submenu.Resource.Id.ExportToPdf)!;
        _exportToExcel = view.FindViewById<LockableButton>(UI.Backstage.Tablet.Side_View.Share_Submenu.Resource.Id.ExportToExcel)!;
        // The image button is looked up by the ExportToPng id, and its click calls
        // AppActivity.ExportToPng.
        _exportToImage = view.FindViewById<LockableButton>(UI.Backstage.Tablet.Side_View.Share_Submenu.Resource.Id.ExportToPng)!;
        _exportToXml = view.FindViewById<LockableButton>(UI.Backstage.Tablet.Side_View.Share_Submenu.Resource.Id.ExportToXml)!;
        _exportToMpp = view.FindViewById<LockableButton>(UI.Backstage.Tablet.Side_View.Share_Submenu.Resource.Id.ExportToMpp)!;
        _shareEmailAttachment = view.FindViewById<LockableButton>(UI.Backstage.Tablet.Side_View.Share_Submenu.Resource.Id.ShareAsAttachmentViaEmail)!;
        _emailLink = view.FindViewById<LockableButton>(UI.Backstage.Tablet.Side_View.Share_Submenu.Resource.Id.EmailLink)!;
        _shareLink = view.FindViewById<LockableButton>(UI.Backstage.Tablet.Side_View.Share_Submenu.Resource.Id.ShareLink)!;
        // On API levels below 19, both the PDF button and the email-attachment button are hidden.
        if ((int)Build.VERSION.SdkInt < 19)
        {
            _exportToPdf!.Visibility = ViewStates.Gone;
            _shareEmailAttachment!.Visibility = ViewStates.Gone;
        }
        // The attachment button is then hidden on every API level, so the version check above
        // changes only the PDF button.
        _shareEmailAttachment!.Visibility = ViewStates.Gone;
        // While a report fragment is the current view, all eight buttons are disabled outright and
        // ViewsScreen.CurrentView is never read. Otherwise the per-view table in
        // SetButtonsEnabledState decides.
        if (AppActivity.CurrentViewFragment is Views.ReportFragment)
        {
            TabletMainActivity.SetSubmenuButtonEnabledState(_exportToPdf!, false);
            TabletMainActivity.SetSubmenuButtonEnabledState(_exportToExcel!, false);
            TabletMainActivity.SetSubmenuButtonEnabledState(_exportToImage!, false);
            TabletMainActivity.SetSubmenuButtonEnabledState(_exportToXml!, false);
            TabletMainActivity.SetSubmenuButtonEnabledState(_exportToMpp!, false);
            TabletMainActivity.SetSubmenuButtonEnabledState(_shareEmailAttachment!, false);
            TabletMainActivity.SetSubmenuButtonEnabledState(_emailLink!, false);
            TabletMainActivity.SetSubmenuButtonEnabledState(_shareLink!, false);
        }
        else
            SetButtonsEnabledState();
        // Labels and handlers are set after the enabled state, and neither step changes which
        // buttons are enabled.
        SetLanguage();
        SetCallbacks();
    }

    /// <summary>
    /// Each label is looked up through AppActivity.Internationalize by a resource key and replaces
    /// any text the layout supplied.
    /// </summary>
    private void SetLanguage()
    {
        _exportToPdf!.Text = AppActivity.Internationalize("kFile_ExportToPDF");
        _exportToExcel!.Text = AppActivity.Internationalize("kFile_ExportToExcel");
        _exportToImage!.Text = AppActivity.Internationalize("kFile_ExportToImage");
        _exportToXml!.Text = AppActivity.Internationalize("kFile_ExportToXML");
        _exportToMpp!.Text = AppActivity.Internationalize("kFile_ExportToMPP");
        _shareEmailAttachment!.Text = AppActivity.Internationalize("kFile_Share_Email_Attachment");
        _emailLink!.Text = AppActivity.Internationalize("kFile_EmailLink");
        _shareLink!.Text = AppActivity.Internationalize("kFile_ShareLink");
    }

    private void SetCallbacks()
    {
        // Each handler is removed before it is added, so a button instance never holds two copies
        // of the same handler. A repeated call leaves one handler per button.
        _exportToPdf!.Click -= _exportToPdf_Click;
        _exportToPdf!.Click += _exportToPdf_Click;
        _exportToExcel!.Click -= _exportToExcel_Click;
        _exportToExcel!.Click += _exportToExcel_Click;
        _exportToImage!.Click -= _exportToImage_Click;
        _exportToImage!.Click += _exportToImage_Click;
        _exportToXml!.Click -= _exportToXml_Click;
        _exportToXml!.Click += _exportToXml_Click;
        _exportToMpp!.Click -= _exportToMpp_Click;
        _exportToMpp!.Click += _exportToMpp_Click;
        _shareEmailAttachment!.Click -= _shareEmailAttachment_Click;
        _shareEmailAttachment!.Click += _shareEmailAttachment_Click;
        _emailLink!.Click -= _emailLink_Click;
        _emailLink!.Click += _emailLink_Click;
        _shareLink!.Click -= _shareLink_Click;
        _shareLink!.Click += _shareLink_Click;
    }

    /// <summary>
    /// Delegates to the static ShareTabFragment.ShareLink; no state of this fragment is passed.
    /// </summary>
    private void _shareLink_Click(object sender, System.EventArgs e)
    {
        ShareTabFragment.ShareLink();
    }

    private void _emailLink_Click(object sender, System.EventArgs e)
    {
        // Delegates to the static ShareTabFragment.EmailLink, as the share-link button does.
        ShareTabFragment.EmailLink();
    }

    private void _shareEmailAttachment_Click(object sender, System.EventArgs e)
    {

    }

    private void _exportToPdf_Click(object sender, System.EventArgs e)
    {
        // Activity! assumes the fragment is still attached when the click arrives; a detached
        // fragment throws here.
        AppActivity.ExportToPdf(Activity!.FragmentManager!);
    }

    private void _exportToExcel_Click(object sender, System.EventArgs e)
    {
        // Same pattern as the PDF export: the host activity's FragmentManager goes to the export
        // method.
        AppActivity.ExportToExcel(Activity!.FragmentManager!);
    }

    private void _exportToImage_Click(object sender, System.EventArgs e)
    {
        AppActivity.ExportToPng(Activity!.FragmentManager!);
    }

    private void _exportToXml_Click(object sender, System.EventArgs e)
    {
        AppActivity.ExportToXml(Activity!.FragmentManager!);
    }

    private void _exportToMpp_Click(object sender, System.EventArgs e)
    {
        AppActivity.ExportToMpp(Activity!.FragmentManager!);
    }

    /// <summary>
    /// Reapplies only the per-view table. Unlike OnViewCreated it does not check for a report
    /// fragment, so after a refresh the buttons follow ViewsScreen.CurrentView alone.
    /// </summary>
    public void Refresh()
    {
        SetButtonsEnabledState();
    }

    /// <summary>
    /// Reads the tablet activity's current view and sets all eight buttons in one switch. Traced
    /// through the cases: TaskSheet, GanttChart and TrackingGantt enable all eight. Calendar,
    /// ResourceSheet, ResourceUsage, TaskUsage and NetworkDiagram disable Excel and XML and enable
    /// the other six. Any other value disables all eight.
    /// </summary>
    private void SetButtonsEnabledState()
    {
        // TabletActivity and ViewsScreen are both asserted non-null; if either is null, this
        // throws before any button changes.
        switch (AppActivity.TabletActivity!.ViewsScreen!.CurrentView)
        {
            // For these five views, Excel and XML are disabled and the other six buttons are
            // enabled.
            case ViewsFragment.Views.Calendar:
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToPdf!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToExcel!, false);
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToImage!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToXml!, false);
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToMpp!, true);
                // Enabling the attachment button does not show it; its visibility was set to Gone
                // in OnViewCreated.
                TabletMainActivity.SetSubmenuButtonEnabledState(_shareEmailAttachment!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_emailLink!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_shareLink!, true);
                break;
            case ViewsFragment.Views.ResourceSheet:
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToPdf!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToExcel!, false);
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToImage!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToXml!, false);
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToMpp!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_shareEmailAttachment!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_emailLink!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_shareLink!, true);
                break;
            case ViewsFragment.Views.ResourceUsage:
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToPdf!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToExcel!, false);
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToImage!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToXml!, false);
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToMpp!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_shareEmailAttachment!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_emailLink!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_shareLink!, true);
                break;
            // Task sheet and both Gantt views enable all eight buttons, including Excel and XML.
            case ViewsFragment.Views.TaskSheet:
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToPdf!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToExcel!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToImage!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToXml!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToMpp!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_shareEmailAttachment!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_emailLink!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_shareLink!, true);
                break;
            case ViewsFragment.Views.TaskUsage:
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToPdf!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToExcel!, false);
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToImage!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToXml!, false);
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToMpp!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_shareEmailAttachment!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_emailLink!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_shareLink!, true);
                break;
            case ViewsFragment.Views.NetworkDiagram:
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToPdf!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToExcel!, false);
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToImage!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToXml!, false);
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToMpp!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_shareEmailAttachment!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_emailLink!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_shareLink!, true);
                break;
            // Same all-enabled set as TaskSheet.
            case ViewsFragment.Views.GanttChart:
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToPdf!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToExcel!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToImage!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToXml!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToMpp!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_shareEmailAttachment!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_emailLink!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_shareLink!, true);
                break;
            case ViewsFragment.Views.TrackingGantt:
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToPdf!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToExcel!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToImage!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToXml!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToMpp!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_shareEmailAttachment!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_emailLink!, true);
                TabletMainActivity.SetSubmenuButtonEnabledState(_shareLink!, true);
                break;
            // An unlisted view disables every button, so adding a new Views value leaves the whole
            // menu disabled until it gets its own case.
            default:
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToPdf!, false);
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToExcel!, false);
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToImage!, false);
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToXml!, false);
                TabletMainActivity.SetSubmenuButtonEnabledState(_exportToMpp!, false);
                TabletMainActivity.SetSubmenuButtonEnabledState(_shareEmailAttachment!, false);
                TabletMainActivity.SetSubmenuButtonEnabledState(_emailLink!, false);
                TabletMainActivity.SetSubmenuButtonEnabledState(_shareLink!, false);
                break;

        }
    }
}

/*
 * Shows a dialog that either adds a new column to a table or edits an existing one, with the
 * field, title, alignments, width and header wrapping of that column. The constructor picks a task
 * or resource column set from the table's ResourceFlag. OnCreateView fills the field list from
 * that set and loads the column's current values into the controls. OkButtonClick writes the
 * control values back onto the column, inserts the column when in insert mode, and refreshes the
 * visible screen. Tablets and phones use different layouts, dialog types and button ids.
 */
#nullable disable
namespace ProjectViewer_android.Classes.Dialogs
{
  using System;
  using Android.App;
  using Android.Content;
  using Android.OS;
  using Android.Views;
  using Android.Views.InputMethods;
  using Android.Widget;

  using ValdeTra.Mpp;
  using Resource = ProjectViewer_android.Resource;

  using ProjectViewer_android.Classes.AndroidHelper;
  using ProjectViewer_android.Classes.License;
  using ProjectViewer_android.Classes.Layouts.UpAndDown;
  using ProjectViewer_android.Classes.Subscriptions;

  internal class InsertColumnDialog : DialogFragment
  {
    /// <summary>
    /// Kept from the constructor but not read again here; the field lists and undo manager are read
    /// through AppActivity.MPPFile.
    /// </summary>
    private MPPFile mFile;
    private Activity parentActivity;
    private View rootView;
    
    private string[] alignTitleValues;
    private string[] alignDataValues;
    private string[] fieldNameValues;

    private Table mTable;
    /// <summary>
    /// The column being edited, or the fresh column that OkButtonClick inserts; the controls read
    /// from and write to this one object.
    /// </summary>
    private Column mColumn;
    private ClassType mColumnType;
    private bool mInsert;
    /// <summary>
    /// Position in mTable.Columns where a new column goes, taken from the column passed in; only
    /// used in insert mode.
    /// </summary>
    private int mIndex;

    private Spinner fieldName;
    private EditText title;
    private Spinner alignTitle;
    private Spinner alignData;
    private SimpleUpAndDown width;
    private Switch headerTextWrapping;
    private Button okButton;
    private Button cancelButton;

    /// <summary>
    /// In insert mode _Column only marks the position and mColumn is left null, so the block below
    /// builds a new column. In edit mode _Column itself is changed in place.
    /// </summary>
    public InsertColumnDialog(Table _Table, Column _Column, bool _Insert, MPPFile file, Activity activity)
    {
      this.mFile = file;
      this.parentActivity = activity;
      this.mTable = _Table;
      this.mInsert = _Insert;
      if (!this.mInsert)
      {
        this.mColumn = _Column;
      }
      else
      {
        this.mIndex = this.mTable.Columns.IndexOf(_Column);
      }

      // A table with ResourceFlag set gets resource columns; every other table gets task columns.
      // This choice decides which field list the dialog shows and searches.
      this.mColumnType = this.mTable.ResourceFlag ? ClassType.MPPResource : ClassType.MPPTask;
      if (this.mColumn is null)
      {
        if (this.mColumnType == ClassType.MPPTask)
        {
          // The new column starts with width 10 and an empty title. Task and resource columns get
          // different starting field types.
          this.mColumn = new Column(this.mTable, 23, 10, 1, 1, "", true);
        }
        else
        {
          this.mColumn = new Column(this.mTable, 0, 10, 1, 1, "", true);
        }
      }
    }

    public override void OnCreate(Bundle savedInstanceState)
    {
      base.OnCreate(savedInstanceState);
      // Phones show the dialog full-screen with no title bar; tablets keep the default style and
      // size it in OnStart.
      if (!Classes.AndroidHelper.Application.IsTablet)
      {
        this.SetStyle(DialogFragmentStyle.Normal, Android.Resource.Style.ThemeBlackNoTitleBar);
      }
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      if (Classes.AndroidHelper.Application.IsTablet)
      {
        this.rootView = inflater.Inflate(Resource.Layout.fragment_insertcolumndialog, container, attachToRoot: false);
      }
      else
      {
        this.rootView = inflater.Inflate(Resource.Layout.fragment_simple_insertcolumndialog, container, attachToRoot: false);
        // On phones the dialog draws its own status bar in the header color (API 21 and up), uses
        // a white background and keeps the keyboard hidden at first.
        this.Dialog.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
        this.Dialog.Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
        if ((int)Build.VERSION.SdkInt >= 21)
        {
          this.Dialog.Window.SetStatusBarColor(Compatibility.Context.GetColor(this.Activity, Resource.Color.DialogHeaderColor));
        }

        this.Dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.White));
        this.Dialog.Window.SetSoftInputMode(SoftInput.StateHidden);

        // A fixed English title, replaced by SetLanguage when the app language is not "En".
        this.rootView.FindViewById<TextView>(Resource.Id.titlebar_text).Text = "Insert Column";
      }

      // Must run before the lines below, because it looks up the spinners and other controls they
      // use.
      this.InitializeComponent();
      if (this.mColumnType == ClassType.MPPTask)
      {
        // Spinner entries are the field names in the order of ColumnsTaskTitle. OkButtonClick maps
        // the chosen name back to an ID by searching the same array.
        this.fieldNameValues = new string[AppActivity.MPPFile.ColumnsTaskTitle.Length];
        int CountField = 0;
        foreach (ColumnTitle item in AppActivity.MPPFile.ColumnsTaskTitle)
        {
          this.fieldNameValues[CountField++] = item.Name;
        }

        this.fieldName.Adapter = new CustomAdapter(this.parentActivity, Resource.Layout.simple_spinner_item, this.fieldNameValues);
        ColumnTitle dict;
        // The name to preselect comes from the column's field type. When that entry has HasCustom
        // set, the entry at FieldType + 4096 gives the name instead. If no entry matches, the
        // spinner keeps its first item.
        if (AppActivity.MPPFile.ColumnsTask.ContainsKey(this.mColumn.FieldType))
        {
          dict = AppActivity.MPPFile.ColumnsTask[this.mColumn.FieldType];
          if (dict.HasCustom)
          {
            dict = AppActivity.MPPFile.ColumnsTask[this.mColumn.FieldType + 4096];
          }

          this.fieldName.SetSelection((this.fieldName.Adapter as CustomAdapter).GetPosition(dict.Name));
        }
      }
      else
      {
        this.fieldNameValues = new string[AppActivity.MPPFile.ColumnsResourceTitle.Length];
        int CountField = 0;
        foreach (ColumnTitle item in AppActivity.MPPFile.ColumnsResourceTitle)
        {
          this.fieldNameValues[CountField++] = item.Name;
        }

        this.fieldName.Adapter = new CustomAdapter(this.parentActivity, Resource.Layout.simple_spinner_item, this.fieldNameValues);

        ColumnTitle dict;
        if (AppActivity.MPPFile.ColumnsResource.ContainsKey(this.mColumn.FieldType))
        {
          dict = AppActivity.MPPFile.ColumnsResource[this.mColumn.FieldType];
          if (dict.HasCustom)
          {
            dict = AppActivity.MPPFile.ColumnsResource[this.mColumn.FieldType + 4096];
          }

          this.fieldName.SetSelection((this.fieldName.Adapter as CustomAdapter).GetPosition(dict.Name));
        }
      }

      this.title.Text = this.mColumn.Title;
      // Stored alignments are 1-based and spinner positions are 0-based, so 1 selects "Left" at
      // position 0; OkButtonClick adds the 1 back.
      this.alignTitle.SetSelection(this.mColumn.AlignTitle - 1);
      this.alignData.SetSelection(this.mColumn.AlignData - 1);
      this.width.Text = this.mColumn.Width.ToString();
      this.headerTextWrapping.Checked = this.mColumn.TextWrapping;
      // SetLanguage runs after the initial values are set. It replaces the alignment adapters and
      // restores the selected positions afterwards, so the selection survives.
      this.SetLanguage(ByPass: false);
      return this.rootView;
    }

    /// <summary>
    /// Tablets use a TouchEventDialog with no title and a transparent background, so the layout
    /// draws its own frame. Phones use the default dialog, styled in OnCreate.
    /// </summary>
    public override Dialog OnCreateDialog(Bundle savedInstanceState)
    {
      if (!Classes.AndroidHelper.Application.IsTablet)
      {
        return base.OnCreateDialog(savedInstanceState);
      }

      TouchEventDialog dialog = new TouchEventDialog(this.parentActivity);
      dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
      dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));

      return dialog;
    }

    public override void OnStart()
    {
      base.OnStart();
      if (this.Dialog is null)
      {
        return;
      }

      if (Classes.AndroidHelper.Application.IsTablet)
      {
        // The width is the smaller of the screen width and the dialog_width_big dimension. For
        // example, an 800-pixel screen and a 1000-pixel dimension give 800. The height wraps the
        // content.
        int g_width = System.Math.Min(AppActivity.GetActivity().Resources.DisplayMetrics.WidthPixels, this.View.Resources.GetDimensionPixelSize(Resource.Dimension.dialog_width_big));
        this.Dialog.Window.SetLayout(g_width, ViewGroup.LayoutParams.WrapContent);
      }
    }

    /// <summary>
    /// The width field starts at 10 and is kept between 0 and 128. Below the AdvancedViewer license
    /// mode the OK button is disabled, so the dialog can be opened but nothing can be applied.
    /// Cancel only dismisses the dialog and changes nothing.
    /// </summary>
    private void InitializeComponent()
    {
      this.fieldName = this.rootView.FindViewById<Spinner>(Resource.Id.fieldName);
      this.fieldName.ItemSelected += this.FieldNameSelectedIndexChanged;
      this.title = this.rootView.FindViewById<EditText>(Resource.Id.title);
      this.title.FocusChange += this.EditTextFocusChange;
      this.alignTitle = this.rootView.FindViewById<Spinner>(Resource.Id.alignTitle);
      this.alignTitleValues = new string[] { "Left", "Center", "Right" };
      this.alignTitle.Adapter = new CustomAdapter(this.parentActivity, Resource.Layout.simple_spinner_item, this.alignTitleValues);
      this.alignData = this.rootView.FindViewById<Spinner>(Resource.Id.alignData);
      this.alignDataValues = new string[] { "Left", "Center", "Right" };
      this.alignData.Adapter = new CustomAdapter(this.parentActivity, Resource.Layout.simple_spinner_item, this.alignDataValues);
      this.width = this.rootView.FindViewById<SimpleUpAndDown>(Resource.Id.width);
      this.width.Text = 10.ToString();
      this.width.MaximumAmount = 128F;
      this.width.MinimumAmount = 0F;
      this.headerTextWrapping = this.rootView.FindViewById<Switch>(Resource.Id.headerTextWrapping);
      if (Classes.AndroidHelper.Application.IsTablet)
      {
        this.okButton = this.rootView.FindViewById<Button>(Resource.Id.okButtonTextView);
        this.cancelButton = this.rootView.FindViewById<Button>(Resource.Id.cancelButtonTextView);
      }
      else
      {
        this.okButton = this.rootView.FindViewById<Button>(Resource.Id.okButton);
        this.cancelButton = this.rootView.FindViewById<Button>(Resource.Id.cancelButton);
      }

      if (LicenseManager.LicenseMode < LicenseManager.LicenseModes.AdvancedViewer)
      {
        this.okButton.Enabled = false;
      }

      this.okButton.Click += this.OkButtonClick;
      this.cancelButton.Click += (object o, EventArgs e) =>
      {
        this.Dismiss();
      };
    }

    private void EditTextFocusChange(object sender, View.FocusChangeEventArgs args)
    {
      // Hides the keyboard when the title field loses focus.
      if (!args.HasFocus)
      {
        (this.parentActivity.GetSystemService(Context.InputMethodService) as InputMethodManager).HideSoftInputFromWindow(((EditText)sender).WindowToken, HideSoftInputFlags.None);
      }
    }

    /// <summary>
    /// If the width text is not a whole number, the dialog stays open with nothing inserted or
    /// changed.
    /// </summary>
    private void OkButtonClick(object sender, EventArgs args)
    {
      if (!int.TryParse(this.width.Text, out int newWidth)) return;
      // The column's properties are written before the field type is resolved, so the field type
      // lookup works on a column that already holds its new values.
      this.mColumn.AlignTitle = this.alignTitle.SelectedItemPosition + 1;
      this.mColumn.AlignData = this.alignData.SelectedItemPosition + 1;
      this.mColumn.Title = this.title.Text;
      this.mColumn.Width = newWidth;
      this.mColumn.TextWrapping = this.headerTextWrapping.Checked;
      // The first title entry whose Name equals the selected text gives the new FieldType. If
      // there is no selection or no match, the column keeps its old field type.
      if (!(this.fieldName.SelectedItem is null))
      {
        if (this.mColumnType == ClassType.MPPTask)
        {
          foreach (ColumnTitle obj in AppActivity.MPPFile.ColumnsTaskTitle)
          {
            if (obj.Name == this.fieldName.SelectedItem.ToString())
            {
              this.mColumn.FieldType = obj.ID;
              break;
            }
          }
        }
        else
        {
          foreach (ColumnTitle obj in AppActivity.MPPFile.ColumnsResourceTitle)
          {
            if (obj.Name == this.fieldName.SelectedItem.ToString())
            {
              this.mColumn.FieldType = obj.ID;
              break;
            }
          }
        }
      }

      // The undo action is registered before the insert. In edit mode no undo action is registered
      // here, and the changes already stay on the existing column.
      if (this.mInsert)
      {
        AppActivity.MPPFile.undoManager.RegisterAction(ValdeTra.Mpp.UndoRedo.ActionType.InsertColumn, null);
        this.mTable.Columns.Insert(this.mIndex, this.mColumn);
      }

      // On tablets an open Views submenu that implements IRefreshable is refreshed before the main
      // screen. Without a tablet activity, the phone activity is refreshed instead.
      if (AppActivity.TabletActivity is not null)
      {
        if (AppActivity.TabletActivity.ViewsScreen is not null && AppActivity.TabletActivity.ViewsScreen.IsVisible)
        {
          if (AppActivity.TabletActivity.ViewsScreen.CurrentSubmenuFragment is not null)
          {
            if (AppActivity.TabletActivity.ViewsScreen.CurrentSubmenuFragment is IRefreshable)
            {
              (AppActivity.TabletActivity.ViewsScreen.CurrentSubmenuFragment as IRefreshable).Refresh();
            }
          }
        }

        AppActivity.TabletActivity.RefreshScreen(false);
      }
      else
      {
        AppActivity.PhoneActivity.RefreshScreen(false);
      }

      this.Dismiss();
    }

    /// <summary>
    /// Picking a field clears the title text.
    /// </summary>
    private void FieldNameSelectedIndexChanged(object sender, EventArgs e)
    {
      this.title.Text = "";
    }

    public void SetLanguage(bool ByPass)
    {
      // Runs when ByPass is true or the language is anything other than "En". In English the fixed
      // English texts from the layout and code stay as they are.
      if (ByPass || (!ByPass && AppActivity.Language != "En"))
      {
        if (Classes.AndroidHelper.Application.IsTablet)
        {
          this.rootView.FindViewById<TextView>(Resource.Id.insertColumnTitlebarText).Text = AppActivity.Internationalize("kFRMInsertColumn");
        }
        else
        {
          this.rootView.FindViewById<TextView>(Resource.Id.titlebar_text).Text = AppActivity.Internationalize("kFRMInsertColumn");
        }

        this.rootView.FindViewById<TextView>(Resource.Id.fieldNameTextView).Text = AppActivity.Internationalize("kFRMInsertColumn_FieldName");
        this.rootView.FindViewById<TextView>(Resource.Id.titleTextView).Text = AppActivity.Internationalize("kFRMInsertColumn_Title");
        this.rootView.FindViewById<TextView>(Resource.Id.alignTitleTextView).Text = AppActivity.Internationalize("kFRMInsertColumn_AlignTitle");
        this.rootView.FindViewById<TextView>(Resource.Id.alignDataTextView).Text = AppActivity.Internationalize("kFRMInsertColumn_AlignData");
        this.rootView.FindViewById<TextView>(Resource.Id.widthTextView).Text = AppActivity.Internationalize("kFRMInsertColumn_Width");
        this.rootView.FindViewById<TextView>(Resource.Id.headerTextWrappingTextView).Text = AppActivity.Internationalize("kFRMInsertColumn_Wrapping");
        this.okButton.Text = AppActivity.Internationalize("kOK");
        this.cancelButton.Text = AppActivity.Internationalize("kCancel");
        // New adapters reset the spinner selections, so the positions are saved first and restored
        // afterwards. The arrays are changed in place, so they stay the same objects that
        // InitializeComponent created.
        int alignDataPosition = this.alignData.SelectedItemPosition;
        int alignTitlePosition = this.alignTitle.SelectedItemPosition;
        this.alignDataValues[0] = AppActivity.Internationalize("kFRMInsertColumn_Align_Left");
        this.alignDataValues[1] = AppActivity.Internationalize("kFRMInsertColumn_Align_Center");
        this.alignDataValues[2] = AppActivity.Internationalize("kFRMInsertColumn_Align_Right");
        this.alignData.Adapter = new CustomAdapter(this.parentActivity, Resource.Layout.simple_spinner_item, this.alignDataValues);
        this.alignData.SetSelection(alignDataPosition);
        this.alignTitleValues[0] = AppActivity.Internationalize("kFRMInsertColumn_Align_Left");
        this.alignTitleValues[1] = AppActivity.Internationalize("kFRMInsertColumn_Align_Center");
        this.alignTitleValues[2] = AppActivity.Internationalize("kFRMInsertColumn_Align_Right");
        this.alignTitle.Adapter = new CustomAdapter(this.parentActivity, Resource.Layout.simple_spinner_item, this.alignTitleValues);
        this.alignTitle.SetSelection(alignTitlePosition);
        this.title.Hint = AppActivity.Internationalize("kTextFieldPlaceholder_TypeHere");
      }
    }
  }
}

/*
 * Lets the user pick an interface language from the XML files in the app's Languages asset folder.
 * The spinner lists file names without extensions. OK saves the chosen culture's LCID and shows a
 * toast asking for a restart when the language changes. Labels start in English and are translated
 * when the current language is not "En".
 */
#nullable disable
namespace ProjectViewer_android.Classes.Dialogs
{
  using System;
  using System.IO;
  using System.Xml;
  using Android.App;
  using Android.Content;
  using Android.OS;
  using Android.Views;
  using Android.Widget;
  using ValdeTra.Mpp;
  using Resource = ProjectViewer_android.Resource;

  internal class LanguageDialog : DialogFragment
  {
    private MPPFile mFile;
    private Activity parentActivity;
    private View rootView;

    private Spinner languageSpinner;
    private Button okButton;
    private Button cancelButton;

    public LanguageDialog(MPPFile file, Activity activity)
    {
      this.mFile = file;
      this.parentActivity = activity;
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      this.rootView = inflater.Inflate(Resource.Layout.fragment_selectlanguagedialog, container, attachToRoot: false);
      this.Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
      this.Dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
      this.InitializeComponent();
      this.SelectLang_Load();
      this.SetLanguage(ByPass: false);
      return this.rootView;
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
        int g_width = System.Math.Min(AppActivity.GetActivity().Resources.DisplayMetrics.WidthPixels, this.View.Resources.GetDimensionPixelSize(Resource.Dimension.dialog_width_big));
        this.Dialog.Window.SetLayout(g_width, ViewGroup.LayoutParams.WrapContent);
      }
    }

    private void SelectLang_Load()
    {
      // Each asset file name becomes one entry. For example, "Deutsch.xml" is shown as "Deutsch".
      // The entry that equals AppActivity.lang.Language is preselected; if none does, the first
      // entry is.
      string[] files = this.parentActivity.Assets.List("Languages");
      _ = AppActivity.Language;
      int selectedIndex = 0;
      string[] Languages = new string[files.Length];

      for (int i = 0; i < Languages.Length; i++)
      {
        Languages[i] = Path.GetFileNameWithoutExtension(files[i]);
        if (Languages[i] == AppActivity.lang.Language)
        {
          selectedIndex = i;
        }
      }

      this.languageSpinner.Adapter = new CustomAdapter(this.Dialog.Context, Resource.Layout.simple_spinner_item, Languages);
      this.languageSpinner.SetSelection(selectedIndex);
    }

    /// <summary>
    /// True only when the Languages folder holds more than one file.
    /// </summary>
    public static bool MutipleLanguages(Android.Content.Res.AssetManager assets)
    {
      string[] files = assets.List("Languages");
      return files.Length > 1;
    }

    private void InitializeComponent()
    {
      this.rootView.FindViewById<TextView>(Resource.Id.languageTitlebarText).Text = "Select Language";
      this.rootView.FindViewById<TextView>(Resource.Id.languageTextView).Text = "Language";
      this.languageSpinner = this.rootView.FindViewById<Spinner>(Resource.Id.languageSpinner);
      this.okButton = this.rootView.FindViewById<Button>(Resource.Id.languageOkButtonTextView);
      this.okButton.Text = "Ok";
      this.okButton.Click += this.OkButtonClick;
      this.cancelButton =this.rootView.FindViewById<Button>(Resource.Id.languageCancelButtonTextView);
      this.cancelButton.Text = "Cancel";
      this.cancelButton.Click += this.CancelButtonClick;
    }

    /// <summary>
    /// Each file is parsed in turn until one whose LangName equals the selected spinner text is
    /// found. Because the spinner shows file names, a language is only matched when its LangName
    /// equals its file name.
    /// </summary>
    private void OkButtonClick(object sender, EventArgs args)
    {
      string[] files = this.parentActivity.Assets.List("Languages");
      _ = AppActivity.lang.Language;

      foreach (string s in files)
      {
        XmlDocument doc = new XmlDocument();
        Stream inputStream = this.parentActivity.Assets.Open("Languages/" + s);
        doc.Load(inputStream);
        string name = doc.SelectSingleNode("//Root/Info/LangName").InnerText;
        if (this.languageSpinner.SelectedItem.ToString() == name)
        {
          string temp = doc.SelectSingleNode("//Root/Info/SLangName").InnerText;
          // Nothing is saved when the chosen SLangName equals the current language. Otherwise
          // CultureName becomes an LCID string, which is stored, and a toast asks for a restart.
          if (temp != AppActivity.Language)
          {
            string code = doc.SelectSingleNode("//Root/Info/CultureName").InnerText;
            AppActivity.LanguageID = new System.Globalization.CultureInfo(code).LCID.ToString();
            AppActivity.Settings.SaveLanguage(AppActivity.LanguageID);
            Toast.MakeText(this.parentActivity, AppActivity.Internationalize("kLanguage_Restart"), ToastLength.Long).Show();
          }

          doc.RemoveAll();
          doc = null;
          inputStream.Close();
          break;
        }
        else
        {
          // Files that don't match are closed before the next one is opened.
          doc.RemoveAll();
          doc = null;
          inputStream.Close();
        }
      }

      this.Dismiss();
    }

    private void CancelButtonClick(object sender, EventArgs args)
    {
      this.Dismiss();
    }

    private void SetLanguage(bool ByPass)
    {
      // Replaces the English texts set in InitializeComponent when ByPass is true or the language
      // is not "En".
      if (ByPass || (!ByPass && AppActivity.Language != "En"))
      {
        this.rootView.FindViewById<TextView>(Resource.Id.languageTitlebarText).Text = AppActivity.Internationalize("kFRMSelectLanguage");
        this.rootView.FindViewById<TextView>(Resource.Id.languageTextView).Text = AppActivity.Internationalize("kFRMSelectLanguage_Language");
        this.okButton.Text = AppActivity.Internationalize("kOK");
        this.cancelButton.Text = AppActivity.Internationalize("kCancel");
      }
    }
  }
}

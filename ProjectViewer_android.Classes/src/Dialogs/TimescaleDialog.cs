/*
 * Lets the user edit a Gantt timescale's top, middle and bottom tiers (units and count per tier),
 * its size and how many tiers show, and previews each change live. The dialog works on a cloned
 * Timescale: every accepted edit writes to that clone and to a cloned ViewData, then
 * InvalidateTimescale copies the clone into the caller's Timescale and redraws the preview view.
 * Close and cancel restore the caller's Timescale from a backup clone taken in Init, while Ok
 * copies the clone in, adjusts HeightRows and refreshes the app screen. Units edits are checked
 * with Utils.GanttUnit.Compare so that no tier has less time per tick than a tier below it. The
 * constructor only stores its arguments, OnCreateView inflates the layout and then runs Init, and
 * ShowDialog refuses to open a second dialog within three seconds of the last one.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using AndroidX.Core.Content;
using ValdeTra.Mpp;
using ValdeTra.Support.Collections;
using ProjectViewer_android.Classes;
using ProjectViewer_android.Classes.Layouts;
using ProjectViewer_android.Classes.Layouts.UpAndDown;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Views.ImageViews;


namespace ProjectViewer_android.Classes.Dialogs
{
	class TimescaleDialog : DialogFragment
	{
		MPPFile mFile;
		Context context;
		DateTime mEarliestStartDate = new DateTime();
		DateTime mProjectFinish = new DateTime();
		MPPDatePattern mDatePattern;
		DateTime Date;
		/// <summary>
		/// The caller's Timescale itself, not a copy; InvalidateTimescale overwrites it on every
		/// accepted edit so the preview can draw it.
		/// </summary>
		Timescale mTimescale;
		/// <summary>
		/// Working copy that every handler edits first; it is copied into mTimescale for previews
		/// and on Ok.
		/// </summary>
		Timescale mTimescaleClone;
		/// <summary>
		/// Snapshot taken in Init before any edit, used by Close and OnCancel to put mTimescale
		/// back.
		/// </summary>
		Timescale mBackupTimescaleClone;
		/// <summary>
		/// Copy of the view data whose Timescale receives the same edits as mTimescaleClone.
		/// </summary>
		ViewData mViewClone;
		ArrayList mCalendars;
		private Button btnClose;
		private Button btnOk;
		private TextView title;
		TextView tabTopTier;
		TextView tabMiddleTier;
		TextView tabBottomTier;
		private LinearLayout commonLayout = null;
		LinearLayout topTierLayout;
		LinearLayout middleTierLayout;
		LinearLayout bottomTierLayout;
		Spinner spinnerUnitsTopTier;
		String[] spinnerUnitsTopTierValues;
		Spinner spinnerShow;
		String[] spinnerShowValues;
		SimpleUpAndDown stepperCountTopTier;
		SimpleUpAndDown stepperSize;
		Spinner spinnerUnitsMiddleTier;
		String[] spinnerUnitsMiddleTierValues;
		SimpleUpAndDown stepperCountMiddleTier;
		Spinner spinnerUnitsBottomTier;
		String[] spinnerUnitsBottomTierValues;
		SimpleUpAndDown stepperCountBottomTier;

		View rootView;

		/// <summary>
		/// Constructor arguments held here until OnCreateView hands them to Init, because the views
		/// they fill do not exist before inflation.
		/// </summary>
		ViewData mView;
		Timescale timescale;
		ArrayList calendars;
		int mProjectCalendar;
		DateTime mDate;
		DateTime earliestStartDate;
		DateTime mProjectFinishDate;
		MPPDatePattern mMPPDatePattern;
		/// <summary>
		/// Tab shown first: 1 is Top, 2 is Middle, any other value is Bottom (see Init).
		/// </summary>
		byte mTabToStart;

		/// <summary>
		/// English default, replaced by the translated text in SetLanguage when the language is not
		/// "En".
		/// </summary>
		String ErrMsg = "Tier size mismatch: An upper tier has less time per tick than one of the tiers below it.\n\nTry the following:\n\n• Change the value in the tier's Units box.\n\n• Change the number of units you want displayed in the tier's Count box.";

		/// <summary>
		/// Static, so the three-second gate in ShowDialog applies across all instances.
		/// </summary>
		private static DateTime LastShowTime = DateTime.MinValue;

		/// <summary>
		/// Used by ShowDialog; unlike the public constructor, it lets the caller choose the
		/// starting tab.
		/// </summary>
		TimescaleDialog(ViewData View, Timescale Timescale, ArrayList Calendars, int ProjectCalendar, DateTime mDate, DateTime earliestStartDate, DateTime mProjectFinishDate, MPPDatePattern mMPPDatePattern, byte mTabToStart, MPPFile file, Context context)
		{
			this.mFile = file;
			this.context = context;
			mView = View;
			timescale = Timescale;
			calendars = Calendars;
			mProjectCalendar = ProjectCalendar;
			this.mDate = mDate;
			this.earliestStartDate = earliestStartDate;
			this.mProjectFinishDate = mProjectFinishDate;
			this.mMPPDatePattern = mMPPDatePattern;
			this.mTabToStart = mTabToStart;
		}

		/// <summary>
		/// Same as the private constructor but always starts on the middle-tier tab (mTabToStart =
		/// 2).
		/// </summary>
		public TimescaleDialog(ViewData View, Timescale Timescale, ArrayList Calendars, int ProjectCalendar, DateTime mDate, DateTime earliestStartDate, DateTime mProjectFinishDate, MPPDatePattern mMPPDatePattern, MPPFile file, Context context)
		{
			this.mFile = file;
			this.context = context;
			mView = View;
			timescale = Timescale;
			calendars = Calendars;
			mProjectCalendar = ProjectCalendar;
			this.mDate = mDate;
			this.earliestStartDate = earliestStartDate;
			this.mProjectFinishDate = mProjectFinishDate;
			this.mMPPDatePattern = mMPPDatePattern;
			mTabToStart = 2;
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// Phones get a full-screen theme with no title bar; tablets keep the default style and
			// get their dialog from OnCreateDialog.
			if (!AndroidHelper.Application.IsTablet)
				SetStyle(DialogFragmentStyle.Normal, Android.Resource.Style.ThemeBlackNoTitleBar);
		}

		/// <summary>
		/// Tablets and phones inflate different layouts, so the view IDs looked up later in
		/// InitializeComponent differ by device type.
		/// </summary>
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
			Bundle savedInstanceState)
		{
			if (AndroidHelper.Application.IsTablet)
			{
				rootView = inflater.Inflate(Resource.Layout.TimescaleForm, container, false);

				// On tablets the title is removed and the window made transparent so only the
				// layout's own background shows.
				Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
				Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.Transparent));
			}

			else
			{
				rootView = inflater.Inflate(Resource.Layout.TimescaleForm_mobile, container, false);

				Dialog.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
				Dialog.Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
				// SetStatusBarColor is only called on Lollipop or newer, as the check requires.
				if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
					Dialog.Window.SetStatusBarColor(Compatibility.Context.GetColor(Activity, Resource.Color.DefaultText));
				Dialog.Window.SetBackgroundDrawableResource(Resource.Color.dialog_background);

				//Prevents keyboard from showing automatically
				Dialog.Window.SetSoftInputMode(SoftInput.StateHidden);
			}

			// Init must run after inflation because InitializeComponent looks every control up in
			// rootView.
			Init(mView, timescale, calendars, mProjectCalendar, mDate, earliestStartDate, mProjectFinishDate, mMPPDatePattern, mTabToStart);

			return rootView;
		}

		/// <summary>
		/// Tablets use a TouchEventDialog with no title and a transparent background; phones use
		/// the base dialog.
		/// </summary>
		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			if (AndroidHelper.Application.IsTablet)
			{
				TouchEventDialog dialog = new TouchEventDialog(AppActivity.GetActivity());

				dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
				dialog.Window.SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.Transparent));
				return dialog;
			}

			return base.OnCreateDialog(savedInstanceState);
		}

		public override void OnStart()
		{
			base.OnStart();

			// Returns early when no dialog exists, since the window sizing below needs
			// Dialog.Window.
			if (Dialog == null)
				return;

			if (AndroidHelper.Application.IsTablet)
			{
				// Width is the smaller of the screen width and the TimescaleFormMaximumWidth
				// dimension, e.g. a 2000-pixel screen with a 900-pixel maximum gives 900; height
				// wraps content.
				int dialogWidth = Math.Min(AppActivity.GetActivity().Resources.DisplayMetrics.WidthPixels, View.Resources.GetDimensionPixelSize(Resource.Dimension.TimescaleFormMaximumWidth));

				Dialog.Window.SetLayout(dialogWidth, LinearLayout.LayoutParams.WrapContent);
			}
		}

		/// <summary>
		/// Back-button or outside-touch cancel discards the edits that InvalidateTimescale already
		/// copied into mTimescale.
		/// </summary>
		public override void OnCancel(IDialogInterface dialog)
		{
			base.OnCancel(dialog);
			mTimescale.Copy(mBackupTimescaleClone);
		}

		/// <summary>
		/// Hides the soft keyboard when an EditText loses focus.
		/// </summary>
		void EditTextFocusChange(Object sender, View.FocusChangeEventArgs args)
		{
			if (!args.HasFocus)
			{
				//Hide virtual keyboard
				InputMethodManager manager = (InputMethodManager)AppActivity.GlobalContext.GetSystemService(Context.InputMethodService);
				manager.HideSoftInputFromWindow((sender as EditText).WindowToken, HideSoftInputFlags.None);
			}
		}

		/// <summary>
		/// Sets up controls from the timescale being edited; the order matters because the backup
		/// clone must be taken before any handler can write to mTimescale.
		/// </summary>
		private void Init(ViewData View, Timescale Timescale, ArrayList Calendars, int ProjectCalendar, DateTime mDate, DateTime earliestStartDate, DateTime mProjectFinishDate, MPPDatePattern mMPPDatePattern, byte mTabToStart)
		{
			// Finds the views and attaches handlers; SetLanguage relies on the controls and value
			// arrays created here.
			InitializeComponent();

			SetLanguage(false);

			mEarliestStartDate = earliestStartDate;
			mProjectFinish = mProjectFinishDate;
			mDatePattern = mMPPDatePattern;
			mCalendars = Calendars;

			mTimescale = Timescale;
			// Backup used to undo the live preview writes on Close or cancel.
			mBackupTimescaleClone = (Timescale)mTimescale.Clone();

			mTimescaleClone = (Timescale)mTimescale.Clone();
			// The preview's row count starts equal to the number of shown tiers.
			mTimescaleClone.HeightRows = mTimescale.Show;

			// Handlers mirror each edit into this clone's Timescale.
			mViewClone = (ViewData)View.Clone();

			// Spinner positions run opposite to unit values: position = 8 - Units, so Units 8 is
			// position 0 (Years) and Units 0 is position 8 (Minutes); a Units value of 2 selects
			// position 6.
			spinnerUnitsTopTier.SetSelection(8 - (Int32)mTimescaleClone.TopTier.Units);
			stepperCountTopTier.Text = mTimescaleClone.TopTier.Count.ToString();

			spinnerUnitsBottomTier.SetSelection(8 - (Int32)mTimescaleClone.BottomTier.Units);
			stepperCountBottomTier.Text = mTimescaleClone.BottomTier.Count.ToString();

			spinnerUnitsMiddleTier.SetSelection(8 - (Int32)mTimescaleClone.MiddleTier.Units);
			stepperCountMiddleTier.Text = mTimescaleClone.MiddleTier.Count.ToString();

			stepperSize.Text = mTimescaleClone.Size.ToString();
			// Show runs 1 to 3 while spinner positions run 0 to 2, so Show 3 selects position 2.
			spinnerShow.SetSelection(Timescale.Show - 1);

			// Calling TabSwitchClick directly with a tab as sender shows that tab's layout as if
			// it had been tapped.
			if (mTabToStart == 1)
				TabSwitchClick(tabTopTier, EventArgs.Empty);
			else if (mTabToStart == 2)
				TabSwitchClick(tabMiddleTier, EventArgs.Empty);
			else
				TabSwitchClick(tabBottomTier, EventArgs.Empty);

			Date = mDate;

			// The units handlers skip their work while this flag is true.
			iLoading = false;
		}

		/// <summary>
		/// Looks up the tabs, title and buttons (with different IDs on tablet and phone), sets
		/// English texts that SetLanguage may replace, and attaches every handler. The Close button
		/// restores mTimescale from the backup before dismissing. The preview container is the
		/// first child of relativeLayout1, and its last child is the TimescaleView used by
		/// InvalidateTimescale. Count steppers allow 1 to 50 and the size stepper 25 to 1000,
		/// starting at 100. Each stepper's second child is a LinearLayout whose children 0 and 2
		/// get click handlers; those handlers read the stepper's Text for the new value.
		/// </summary>
		void InitializeComponent()
		{
			tabTopTier = rootView.FindViewById<TextView>(Resource.Id.TabTopTier);
			tabTopTier.Click += TabSwitchClick;

			tabMiddleTier = rootView.FindViewById<TextView>(Resource.Id.TabMiddleTier);
			tabMiddleTier.Click += TabSwitchClick;

			tabBottomTier = rootView.FindViewById<TextView>(Resource.Id.TabBottomTier);
			tabBottomTier.Click += TabSwitchClick;

			if (AndroidHelper.Application.IsTablet)
			{
				title = rootView.FindViewById<TextView>(Resource.Id.Title);

				//cancel
				btnClose = rootView.FindViewById<Button>(Resource.Id.ButtonClose);
				//ok
				btnOk = rootView.FindViewById<Button>(Resource.Id.ButtonOk);
			}
			else
			{
				title = rootView.FindViewById<TextView>(Resource.Id.Title_Mobile);

				//cancel
				btnClose = rootView.FindViewById<Button>(Resource.Id.ButtonBack);
				//ok
				btnOk = rootView.FindViewById<Button>(Resource.Id.SendButton);
			}

			title.Text = "Timescale";

			btnClose.Text = "Close";
			btnClose.Click += (object sender, EventArgs args) =>
			{
				mTimescale.Copy(mBackupTimescaleClone);
				this.Dismiss();
			};

			btnOk.Text = "Ok";
			btnOk.Click += OkButtonClick;


			//TimescaleView
			commonLayout = (LinearLayout)(((RelativeLayout)rootView.FindViewById<RelativeLayout>(Resource.Id.relativeLayout1)).GetChildAt(0));

			commonLayout.ViewTreeObserver.AddOnGlobalLayoutListener(new TimescaleGlobalLayoutListener(commonLayout, this.context));


			topTierLayout = rootView.FindViewById<LinearLayout>(Resource.Id.TopTierLayout);
			middleTierLayout = rootView.FindViewById<LinearLayout>(Resource.Id.MiddleTierLayout);
			bottomTierLayout = rootView.FindViewById<LinearLayout>(Resource.Id.BottomTierLayout);

			spinnerUnitsTopTier = rootView.FindViewById<Spinner>(Resource.Id.spinnerUnitsTopTier);
			spinnerUnitsTopTierValues = new String[] {"Years","Half Years","Quarters","Months","Thirds of Months","Weeks","Days","Hours","Minutes" };
			spinnerUnitsTopTier.Adapter = new CustomAdapter(context, Resource.Layout.SimpleSpinnerItem, spinnerUnitsTopTierValues);
			spinnerUnitsTopTier.ItemSelected += TopUnitsItemSelected;

			spinnerShow = rootView.FindViewById<Spinner>(Resource.Id.spinnerShow);
			spinnerShowValues = new String[] { "One tier (Middle)", "Two tiers (Middle, Bottom)", "Three tiers (Top, Middle, Bottom)" };
			spinnerShow.Adapter = new CustomAdapter(context, Resource.Layout.SimpleSpinnerItem, spinnerShowValues);
			((CustomAdapter)spinnerShow.Adapter).MAXWidth = 120;
			spinnerShow.ItemSelected += ShowClick;

			stepperCountTopTier = rootView.FindViewById<SimpleUpAndDown>(Resource.Id.upAndDownCountTopTier);
			stepperCountTopTier.MinimumAmount = 1f;
			stepperCountTopTier.MaximumAmount = 50f;
			stepperCountTopTier.Text = 1.ToString();
			((TextView)((LinearLayout)stepperCountTopTier.GetChildAt(1)).GetChildAt(0)).Click += TopCountClick;
			((TextView)((LinearLayout)stepperCountTopTier.GetChildAt(1)).GetChildAt(2)).Click += TopCountClick;

			stepperSize = rootView.FindViewById<SimpleUpAndDown>(Resource.Id.upAndDownSize);
			stepperSize.MinimumAmount = 25f;
			stepperSize.MaximumAmount = 1000f;
			stepperSize.Text = 100.ToString();
			stepperSize.Amount = 5f;

			spinnerUnitsMiddleTier = rootView.FindViewById<Spinner>(Resource.Id.spinnerUnitsMiddleTier);
			spinnerUnitsMiddleTierValues = new String[] { "Years", "Half Years", "Quarters", "Months", "Thirds of Months", "Weeks", "Days", "Hours", "Minutes" };
			spinnerUnitsMiddleTier.Adapter = new CustomAdapter(context, Resource.Layout.SimpleSpinnerItem, spinnerUnitsMiddleTierValues);
			spinnerUnitsMiddleTier.ItemSelected += MiddleUnitsItemSelected;

			stepperCountMiddleTier = rootView.FindViewById<SimpleUpAndDown>(Resource.Id.upAndDownCountMiddleTier);
			stepperCountMiddleTier.MinimumAmount = 1f;
			stepperCountMiddleTier.MaximumAmount = 50f;
			stepperCountMiddleTier.Text = 1.ToString();

			((TextView)((LinearLayout)stepperCountMiddleTier.GetChildAt(1)).GetChildAt(0)).Click += MiddleCountClick;
			((TextView)((LinearLayout)stepperCountMiddleTier.GetChildAt(1)).GetChildAt(2)).Click += MiddleCountClick;

			spinnerUnitsBottomTier = rootView.FindViewById<Spinner>(Resource.Id.spinnerUnitsBottomTier);
			spinnerUnitsBottomTierValues = new String[] { "Years", "Half Years", "Quarters", "Months", "Thirds of Months", "Weeks", "Days", "Hours", "Minutes" };
			spinnerUnitsBottomTier.Adapter = new CustomAdapter(context, Resource.Layout.SimpleSpinnerItem, spinnerUnitsBottomTierValues);
			spinnerUnitsBottomTier.ItemSelected += BottomUnitsItemSelected;

			stepperCountBottomTier = rootView.FindViewById<SimpleUpAndDown>(Resource.Id.upAndDownCountBottomTier);
			stepperCountBottomTier.MinimumAmount = 1f;
			stepperCountBottomTier.MaximumAmount = 50f;
			stepperCountBottomTier.Text = 1.ToString();

			((TextView)((LinearLayout)stepperCountBottomTier.GetChildAt(1)).GetChildAt(0)).Click += BottomCountClick;
			((TextView)((LinearLayout)stepperCountBottomTier.GetChildAt(1)).GetChildAt(2)).Click += BottomCountClick;

			((TextView)((LinearLayout)stepperSize.GetChildAt(1)).GetChildAt(0)).Click += (object sender, EventArgs args) => SizeClick(sender, args, stepperSize);
			((TextView)((LinearLayout)stepperSize.GetChildAt(1)).GetChildAt(2)).Click += (object sender, EventArgs args) => SizeClick(sender, args, stepperSize);
		}


		/// <summary>
		/// ByPass forces translation; otherwise texts are translated only when the app language is
		/// not "En".
		/// </summary>
		public void SetLanguage(bool ByPass)
		{
			// The !ByPass part adds nothing: the test equals ByPass || Language != "En".
			if (ByPass || (!ByPass && AppActivity.Language != "En"))
			{
				title.Text = AppActivity.Internationalize("kFRMTimescale");

				btnClose.Text = AppActivity.Internationalize("kCancel");
				btnOk.Text = AppActivity.Internationalize("kOK");

				((TextView)rootView.FindViewById<TextView>(Resource.Id.TopTierTitle)).Text = AppActivity.Internationalize("kFRMTimescale_TopTierForm");
				((TextView)rootView.FindViewById<TextView>(Resource.Id.MiddleTierTitle)).Text = AppActivity.Internationalize("kFRMTimescale_MiddleTierForm");
				((TextView)rootView.FindViewById<TextView>(Resource.Id.BottomTierTitle)).Text = AppActivity.Internationalize("kFRMTimescale_BottomTierForm");

				((TextView)rootView.FindViewById<TextView>(Resource.Id.Options)).Text = AppActivity.Internationalize("kFRMTimescale_OptionsForm");

				((TextView)rootView.FindViewById<TextView>(Resource.Id.UnitsText)).Text = AppActivity.Internationalize("kFRMTimescale_Units");
				((TextView)rootView.FindViewById<TextView>(Resource.Id.CountText)).Text = AppActivity.Internationalize("kFRMTimescale_Count");

				// The value arrays are changed in place, and a new adapter is then built so each
				// spinner shows the translated entries.
				spinnerUnitsTopTierValues[0] = AppActivity.Internationalize("kFRMTimescale_Years");
				spinnerUnitsTopTierValues[1] = AppActivity.Internationalize("kFRMTimescale_Half_Years");
				spinnerUnitsTopTierValues[2] = AppActivity.Internationalize("kFRMTimescale_Quarters");
				spinnerUnitsTopTierValues[3] = AppActivity.Internationalize("kFRMTimescale_Months");
				spinnerUnitsTopTierValues[4] = AppActivity.Internationalize("kFRMTimescale_Thirds_of_Months");
				spinnerUnitsTopTierValues[5] = AppActivity.Internationalize("kFRMTimescale_Weeks");
				spinnerUnitsTopTierValues[6] = AppActivity.Internationalize("kFRMTimescale_Days");
				spinnerUnitsTopTierValues[7] = AppActivity.Internationalize("kFRMTimescale_Hours");
				spinnerUnitsTopTierValues[8] = AppActivity.Internationalize("kFRMTimescale_Minutes");
				spinnerUnitsTopTier.Adapter = new CustomAdapter(context, Resource.Layout.SimpleSpinnerItem, spinnerUnitsTopTierValues);

				((TextView)rootView.FindViewById<TextView>(Resource.Id.Size)).Text = AppActivity.Internationalize("kFRMTimescale_Size");
				((TextView)rootView.FindViewById<TextView>(Resource.Id.txtShow)).Text = AppActivity.Internationalize("kFRMTimescale_Show");

				((TextView)rootView.FindViewById<TextView>(Resource.Id.MiddleUnitsText)).Text = AppActivity.Internationalize("kFRMTimescale_Units");
				((TextView)rootView.FindViewById<TextView>(Resource.Id.MiddleCountText)).Text = AppActivity.Internationalize("kFRMTimescale_Count");

				spinnerUnitsMiddleTierValues[0] = AppActivity.Internationalize("kFRMTimescale_Years");
				spinnerUnitsMiddleTierValues[1] = AppActivity.Internationalize("kFRMTimescale_Half_Years");
				spinnerUnitsMiddleTierValues[2] = AppActivity.Internationalize("kFRMTimescale_Quarters");
				spinnerUnitsMiddleTierValues[3] = AppActivity.Internationalize("kFRMTimescale_Months");
				spinnerUnitsMiddleTierValues[4] = AppActivity.Internationalize("kFRMTimescale_Thirds_of_Months");
				spinnerUnitsMiddleTierValues[5] = AppActivity.Internationalize("kFRMTimescale_Weeks");
				spinnerUnitsMiddleTierValues[6] = AppActivity.Internationalize("kFRMTimescale_Days");
				spinnerUnitsMiddleTierValues[7] = AppActivity.Internationalize("kFRMTimescale_Hours");
				spinnerUnitsMiddleTierValues[8] = AppActivity.Internationalize("kFRMTimescale_Minutes");
				spinnerUnitsMiddleTier.Adapter = new CustomAdapter(context, Resource.Layout.SimpleSpinnerItem, spinnerUnitsMiddleTierValues);

				((TextView)rootView.FindViewById<TextView>(Resource.Id.BottomUnitsText)).Text = AppActivity.Internationalize("kFRMTimescale_Units");
				((TextView)rootView.FindViewById<TextView>(Resource.Id.BottomCountText)).Text = AppActivity.Internationalize("kFRMTimescale_Count");

				spinnerUnitsBottomTierValues[0] = AppActivity.Internationalize("kFRMTimescale_Years");
				spinnerUnitsBottomTierValues[1] = AppActivity.Internationalize("kFRMTimescale_Half_Years");
				spinnerUnitsBottomTierValues[2] = AppActivity.Internationalize("kFRMTimescale_Quarters");
				spinnerUnitsBottomTierValues[3] = AppActivity.Internationalize("kFRMTimescale_Months");
				spinnerUnitsBottomTierValues[4] = AppActivity.Internationalize("kFRMTimescale_Thirds_of_Months");
				spinnerUnitsBottomTierValues[5] = AppActivity.Internationalize("kFRMTimescale_Weeks");
				spinnerUnitsBottomTierValues[6] = AppActivity.Internationalize("kFRMTimescale_Days");
				spinnerUnitsBottomTierValues[7] = AppActivity.Internationalize("kFRMTimescale_Hours");
				spinnerUnitsBottomTierValues[8] = AppActivity.Internationalize("kFRMTimescale_Minutes");
				spinnerUnitsBottomTier.Adapter = new CustomAdapter(context, Resource.Layout.SimpleSpinnerItem, spinnerUnitsBottomTierValues);

				tabTopTier.Text = AppActivity.Internationalize("kFRMTimescale_Top_Tier");
				tabMiddleTier.Text = AppActivity.Internationalize("kFRMTimescale_Middle_Tier");
				tabBottomTier.Text = AppActivity.Internationalize("kFRMTimescale_Bottom_Tier");

				((TextView)rootView.FindViewById<TextView>(Resource.Id.Preview)).Text = AppActivity.Internationalize("kFRMTimescale_Preview");

				spinnerShowValues[0] = AppActivity.Internationalize("kFRMTimescale_One_Tier");
				spinnerShowValues[1] = AppActivity.Internationalize("kFRMTimescale_Two_Tiers");
				spinnerShowValues[2] = AppActivity.Internationalize("kFRMTimescale_Three_Tiers");
				spinnerShow.Adapter = new CustomAdapter(context, Resource.Layout.SimpleSpinnerItem, spinnerShowValues);

				// Translated error text used by ShowError from now on.
				ErrMsg = AppActivity.Internationalize("kFRMTimescale_ErrMsg");
			}
		}

		/// <summary>
		/// Publishes the working copy to the caller's Timescale and redraws the preview, which
		/// draws from it.
		/// </summary>
		private void InvalidateTimescale()
		{
			// The preview TimescaleView is assumed to be the last child of commonLayout.
			TimescaleView timescaleView = (TimescaleView)commonLayout.GetChildAt(commonLayout.ChildCount - 1);

			mTimescale.Copy(this.mTimescaleClone);

			timescaleView.Invalidate();
		}

		/// <summary>
		/// Parses the size stepper's text and writes it to both clones before redrawing.
		/// </summary>
		private void SizeClick(Object sender, EventArgs args, SimpleUpAndDown stepperTextChangedFrom)
		{
			mTimescaleClone.Size = Int32.Parse(stepperTextChangedFrom.Text);
			mViewClone.Timescale.Size = Int32.Parse(stepperTextChangedFrom.Text);

			InvalidateTimescale();
		}

		/// <summary>
		/// Guard for the units handlers; only Init assigns it (false) in the code shown.
		/// </summary>
		bool iLoading;

		/// <summary>
		/// Validates a new middle-tier unit against the bottom tier below and the top tier above,
		/// reverting the spinner and showing the error on a mismatch.
		/// </summary>
		private void MiddleUnitsItemSelected(Object sender, EventArgs args)
		{
			if (iLoading)
				return;

			Spinner spinner = sender as Spinner;
			if (!mTimescaleClone.ShowMiddleTier)
				return;

			// Turns the spinner position back into a unit value with the same 8 - position mapping
			// used in Init.
			UnitsTypes middleTierUnits = (UnitsTypes)(8 - spinner.SelectedItemPosition);
			// Compare takes the lower tier first and the upper tier second; here bottom is lower
			// and the new middle unit upper, and a false result counts as a mismatch.
			if (mTimescaleClone.ShowBottomTier && !Utils.GanttUnit.Compare(mTimescaleClone.BottomTier.Units, mTimescaleClone.BottomTier.Count, middleTierUnits, mTimescaleClone.MiddleTier.Count))
			{
				spinner.SetSelection(8 - (Int32)mTimescaleClone.MiddleTier.Units);
				this.ShowError();
				return;
			}
			// Second check puts the new middle unit in the lower slot and the top tier in the
			// upper slot.
			if (mTimescaleClone.ShowTopTier && !Utils.GanttUnit.Compare(middleTierUnits, mTimescaleClone.MiddleTier.Count, mTimescaleClone.TopTier.Units, mTimescaleClone.TopTier.Count))
			{
				spinner.SetSelection(8 - (Int32)mTimescaleClone.MiddleTier.Units);
				this.ShowError();
				return;
			}

			mTimescaleClone.MiddleTier.Units = middleTierUnits;
			mViewClone.Timescale.MiddleTier.Units = middleTierUnits;

			// With one tier shown, the middle tier is also assigned to the bottom tier in both
			// clones.
			if (mTimescaleClone.Show == 1)
			{
				mTimescaleClone.BottomTier = mTimescaleClone.MiddleTier;
				mViewClone.Timescale.BottomTier = mTimescaleClone.MiddleTier;
			}

			InvalidateTimescale();
		}

		/// <summary>
		/// Compares the middle count from the stepper against the bottom tier; on a mismatch the
		/// stepper text is put back to the stored count.
		/// </summary>
		private void MiddleCountClick(Object sender, EventArgs e)
		{
			int count = Int32.Parse(stepperCountMiddleTier.Text);
			// Bottom tier is the lower argument pair, the middle tier with the new count the upper
			// pair.
			if (!Utils.GanttUnit.Compare(mTimescaleClone.BottomTier.Units, mTimescaleClone.BottomTier.Count, mTimescaleClone.MiddleTier.Units, count))
			{
				this.ShowError();
				stepperCountMiddleTier.Text = mTimescaleClone.MiddleTier.Count.ToString();
				return;
			}

			mTimescaleClone.MiddleTier.Count = count;
			mViewClone.Timescale.MiddleTier.Count = count;

			InvalidateTimescale();
		}

		/// <summary>
		/// Validates a new bottom-tier unit against the middle tier only, reverting the spinner on
		/// a mismatch.
		/// </summary>
		private void BottomUnitsItemSelected(Object sender, EventArgs args)
		{
			if (iLoading)
				return;

			Spinner spinner = sender as Spinner;
			if (!mTimescaleClone.ShowBottomTier)
				return;

			UnitsTypes bottomTierUnits = (UnitsTypes)(8 - spinner.SelectedItemPosition);
			// The new bottom unit is the lower pair, with its current count, and the middle tier
			// the upper pair.
			if (mTimescaleClone.ShowMiddleTier && !Utils.GanttUnit.Compare(bottomTierUnits, mTimescaleClone.BottomTier.Count, mTimescaleClone.MiddleTier.Units, mTimescaleClone.MiddleTier.Count))
			{
				spinner.SetSelection(8 - (Int32)mTimescaleClone.BottomTier.Units);
				this.ShowError();
				return;
			}

			mTimescaleClone.BottomTier.Units = bottomTierUnits;
			mViewClone.Timescale.BottomTier.Units = bottomTierUnits;

			InvalidateTimescale();
		
		}

		/// <summary>
		/// Compares the bottom count from the stepper against the middle tier and restores the
		/// stepper text on a mismatch.
		/// </summary>
		private void BottomCountClick(Object sender, EventArgs e)
		{
			int count = Int32.Parse(stepperCountBottomTier.Text);
			if (!Utils.GanttUnit.Compare(mTimescaleClone.BottomTier.Units, count, mTimescaleClone.MiddleTier.Units, mTimescaleClone.MiddleTier.Count))
			{
				this.ShowError();
				stepperCountBottomTier.Text = mTimescaleClone.BottomTier.Count.ToString();
				return;
			}

			mTimescaleClone.BottomTier.Count = count;
			mViewClone.Timescale.BottomTier.Count = count;

			InvalidateTimescale();

		}

		/// <summary>
		/// Validates a new top-tier unit against the middle tier, reverting the spinner on a
		/// mismatch.
		/// </summary>
		private void TopUnitsItemSelected(Object sender, EventArgs args)
		{
			if (iLoading)
				return;

			Spinner spinner = sender as Spinner;
			if (!mTimescaleClone.ShowTopTier)
				return;

			UnitsTypes topTierUnits = (UnitsTypes)(8 - spinner.SelectedItemPosition);
			// Middle tier is the lower pair and the new top unit the upper pair.
			if (mTimescaleClone.ShowMiddleTier &&!Utils.GanttUnit.Compare(mTimescaleClone.MiddleTier.Units, mTimescaleClone.MiddleTier.Count, topTierUnits, mTimescaleClone.TopTier.Count))
			{
				spinner.SetSelection(8 - (Int32)mTimescaleClone.TopTier.Units);
				this.ShowError();
				return;
			}

			mTimescaleClone.TopTier.Units = topTierUnits;
			mViewClone.Timescale.TopTier.Units = topTierUnits;

			this.InvalidateTimescale();
		}

		/// <summary>
		/// Takes the top count from the stepper and writes it to both clones, with no Compare
		/// check.
		/// </summary>
		private void TopCountClick(Object sender, EventArgs e)
		{
			mTimescaleClone.TopTier.Count = Int32.Parse(stepperCountTopTier.Text);
			mViewClone.Timescale.TopTier.Count = Int32.Parse(stepperCountTopTier.Text);

			this.InvalidateTimescale();
		}

		/// <summary>
		/// Shows ErrMsg as a long toast.
		/// </summary>
		void ShowError()
		{
			Toast.MakeText(this.context, ErrMsg, ToastLength.Long).Show();
		}

		/// <summary>
		/// Maps spinner position 0, 1, 2 to Show 1, 2, 3, sets HeightRows to match, then enables
		/// controls per tier and rebuilds the units spinners.
		/// </summary>
		void ShowClick(Object sender, EventArgs e)
		{
			Spinner spinner = sender as Spinner;
			if (spinner != null)
			{
				mTimescaleClone.Show = spinner.SelectedItemPosition + 1;
				mTimescaleClone.HeightRows = mTimescaleClone.Show;
				mViewClone.Timescale.Show = spinner.SelectedItemPosition + 1;
				mViewClone.Timescale.HeightRows = mTimescaleClone.Show;
				spinnerShow.SetSelection(spinner.SelectedItemPosition);

				// Bottom controls are enabled for two or three tiers (positions 1 or 2); the
				// EnabledChanged call must follow the Enabled change because it reads
				// spinner.Enabled.
				rootView.FindViewById<TextView>(Resource.Id.BottomUnitsText).Enabled = (spinner.SelectedItemPosition == 1 || spinner.SelectedItemPosition == 2);
				spinnerUnitsBottomTier.Enabled = (spinner.SelectedItemPosition == 1 || spinner.SelectedItemPosition == 2);
				BottomUnitsEnabledChanged();

				rootView.FindViewById<TextView>(Resource.Id.BottomCountText).Enabled = (spinner.SelectedItemPosition == 1 || spinner.SelectedItemPosition == 2);
				stepperCountBottomTier.Enabled = (spinner.SelectedItemPosition == 1 || spinner.SelectedItemPosition == 2);
				((TextView)stepperCountBottomTier.GetChildAt(0)).Enabled= (spinner.SelectedItemPosition == 1 || spinner.SelectedItemPosition == 2);
				((LinearLayout)stepperCountBottomTier.GetChildAt(1)).Enabled = (spinner.SelectedItemPosition == 1 || spinner.SelectedItemPosition == 2);
				((TextView)((LinearLayout)stepperCountBottomTier.GetChildAt(1)).GetChildAt(0)).Enabled = (spinner.SelectedItemPosition == 1 || spinner.SelectedItemPosition == 2);
				((ImageView)((LinearLayout)stepperCountBottomTier.GetChildAt(1)).GetChildAt(1)).Enabled = (spinner.SelectedItemPosition == 1 || spinner.SelectedItemPosition == 2);
				((TextView)((LinearLayout)stepperCountBottomTier.GetChildAt(1)).GetChildAt(2)).Enabled = (spinner.SelectedItemPosition == 1 || spinner.SelectedItemPosition == 2);


				// The middle tier is shown in every mode, so its controls are always enabled.
				rootView.FindViewById<TextView>(Resource.Id.MiddleUnitsText).Enabled = true;
				spinnerUnitsMiddleTier.Enabled = true;
				MiddleUnitsEnabledChanged();

				rootView.FindViewById<TextView>(Resource.Id.MiddleCountText).Enabled = true;
				stepperCountMiddleTier.Enabled = true;

				// Top controls are enabled only for three tiers (position 2).
				rootView.FindViewById<TextView>(Resource.Id.TopUnitsText).Enabled = (spinner.SelectedItemPosition == 2);
				spinnerUnitsTopTier.Enabled = (spinner.SelectedItemPosition == 2);
				TopUnitsEnabledChanged();

				rootView.FindViewById<TextView>(Resource.Id.TopCountText).Enabled = (spinner.SelectedItemPosition == 2);
				stepperCountTopTier.Enabled = (spinner.SelectedItemPosition == 2);
				((TextView)stepperCountTopTier.GetChildAt(0)).Enabled = (spinner.SelectedItemPosition == 2);
				((LinearLayout)stepperCountTopTier.GetChildAt(1)).Enabled = (spinner.SelectedItemPosition == 2);
				((TextView)((LinearLayout)stepperCountTopTier.GetChildAt(1)).GetChildAt(0)).Enabled = (spinner.SelectedItemPosition == 2);
				((ImageView)((LinearLayout)stepperCountTopTier.GetChildAt(1)).GetChildAt(1)).Enabled = (spinner.SelectedItemPosition == 2);
				((TextView)((LinearLayout)stepperCountTopTier.GetChildAt(1)).GetChildAt(2)).Enabled = (spinner.SelectedItemPosition == 2);

				// Redraws the preview with the new tier count.
				InvalidateTimescale();
			}
		}

		/// <summary>
		/// Rebuilds the top units spinner to match its enabled state; an enabled spinner gets the
		/// nine units, a disabled one gets "None" first so it can show that.
		/// </summary>
		private void TopUnitsEnabledChanged()
		{
			
			Spinner spinner = spinnerUnitsTopTier;
			if (spinner.Enabled)
			{
				spinnerUnitsTopTierValues = new String[] {
					AppActivity.Internationalize("kFRMTimescale_Years"),AppActivity.Internationalize("kFRMTimescale_Half_Years"),
					AppActivity.Internationalize("kFRMTimescale_Quarters"),AppActivity.Internationalize("kFRMTimescale_Months"),
					AppActivity.Internationalize("kFRMTimescale_Thirds_of_Months"),AppActivity.Internationalize("kFRMTimescale_Weeks"),
					AppActivity.Internationalize("kFRMTimescale_Days"),AppActivity.Internationalize("kFRMTimescale_Hours"),
					AppActivity.Internationalize("kFRMTimescale_Minutes")
				};

				spinner.Adapter = new CustomAdapter(context, Resource.Layout.SimpleSpinnerItem, spinnerUnitsTopTierValues);

				// Keeps the top selection no finer than the middle tier: with Top 5 and Middle 6,
				// 5 <= 6, so position 8 - 6 = 2 is selected.
				if (this.mTimescaleClone.TopTier.Units <= this.mTimescaleClone.MiddleTier.Units)
					spinner.SetSelection(8 - (Int32)this.mTimescaleClone.MiddleTier.Units);
				else
					spinner.SetSelection(8 - (Int32)this.mTimescaleClone.TopTier.Units);
			}
			else
			{
				// Disabled list: "None" at index 0 shifts every unit down one place, so the 8 -
				// position mapping no longer applies to it.
				spinnerUnitsTopTierValues = new String[] {
					AppActivity.Internationalize("kTimescaleLabel_None"),AppActivity.Internationalize("kFRMTimescale_Years"),
					AppActivity.Internationalize("kFRMTimescale_Half_Years"),AppActivity.Internationalize("kFRMTimescale_Quarters"),
					AppActivity.Internationalize("kFRMTimescale_Months"),AppActivity.Internationalize("kFRMTimescale_Thirds_of_Months"),
					AppActivity.Internationalize("kFRMTimescale_Weeks"),AppActivity.Internationalize("kFRMTimescale_Days"),
					AppActivity.Internationalize("kFRMTimescale_Hours"),AppActivity.Internationalize("kFRMTimescale_Minutes")
				};

				spinner.Adapter = new CustomAdapter(context, Resource.Layout.SimpleSpinnerItem, spinnerUnitsTopTierValues);
				((CustomAdapter)spinner.Adapter).IsDefaultText = true;

				// Selects "None" while the tier is hidden.
				spinner.SetSelection(0);
			}
		}

		/// <summary>
		/// Same as TopUnitsEnabledChanged for the bottom spinner, with the selection kept no
		/// coarser than the middle tier.
		/// </summary>
		private void BottomUnitsEnabledChanged()
		{
			Spinner spinner = spinnerUnitsBottomTier;
			if (spinner.Enabled)
			{
				spinnerUnitsBottomTierValues = new String[] {
					AppActivity.Internationalize("kFRMTimescale_Years"),AppActivity.Internationalize("kFRMTimescale_Half_Years"),
					AppActivity.Internationalize("kFRMTimescale_Quarters"),AppActivity.Internationalize("kFRMTimescale_Months"),
					AppActivity.Internationalize("kFRMTimescale_Thirds_of_Months"),AppActivity.Internationalize("kFRMTimescale_Weeks"),
					AppActivity.Internationalize("kFRMTimescale_Days"),AppActivity.Internationalize("kFRMTimescale_Hours"),
					AppActivity.Internationalize("kFRMTimescale_Minutes")
				};

				spinner.Adapter = new CustomAdapter(context, Resource.Layout.SimpleSpinnerItem, spinnerUnitsBottomTierValues);

				// A bottom unit below the middle unit keeps its own position; otherwise the middle
				// tier's position is used, e.g. Bottom 4 and Middle 4 select 8 - 4 = 4.
				if (this.mTimescaleClone.BottomTier.Units < this.mTimescaleClone.MiddleTier.Units)
					spinner.SetSelection(8 - (Int32)this.mTimescaleClone.BottomTier.Units);
				else
					spinner.SetSelection(8 - (Int32)this.mTimescaleClone.MiddleTier.Units);
			}
			else
			{
				spinnerUnitsBottomTierValues = new String[] {
					AppActivity.Internationalize("kTimescaleLabel_None"),AppActivity.Internationalize("kFRMTimescale_Years"),
					AppActivity.Internationalize("kFRMTimescale_Half_Years"),AppActivity.Internationalize("kFRMTimescale_Quarters"),
					AppActivity.Internationalize("kFRMTimescale_Months"),AppActivity.Internationalize("kFRMTimescale_Thirds_of_Months"),
					AppActivity.Internationalize("kFRMTimescale_Weeks"),AppActivity.Internationalize("kFRMTimescale_Days"),
					AppActivity.Internationalize("kFRMTimescale_Hours"),AppActivity.Internationalize("kFRMTimescale_Minutes")
				};

				spinner.Adapter = new CustomAdapter(context, Resource.Layout.SimpleSpinnerItem, spinnerUnitsBottomTierValues);
				((CustomAdapter)spinner.Adapter).IsDefaultText = true;

				spinner.SetSelection(0);
			}
		}

		/// <summary>
		/// Same rebuild for the middle spinner; when enabled it reselects the middle tier's own
		/// units.
		/// </summary>
		private void MiddleUnitsEnabledChanged()
		{
			Spinner spinner = spinnerUnitsMiddleTier;
			if (spinner.Enabled)
			{
				spinnerUnitsMiddleTierValues = new String[] {
					AppActivity.Internationalize("kFRMTimescale_Years"),AppActivity.Internationalize("kFRMTimescale_Half_Years"),
					AppActivity.Internationalize("kFRMTimescale_Quarters"),AppActivity.Internationalize("kFRMTimescale_Months"),
					AppActivity.Internationalize("kFRMTimescale_Thirds_of_Months"),AppActivity.Internationalize("kFRMTimescale_Weeks"),
					AppActivity.Internationalize("kFRMTimescale_Days"),AppActivity.Internationalize("kFRMTimescale_Hours"),
					AppActivity.Internationalize("kFRMTimescale_Minutes")
				};

				spinner.Adapter = new CustomAdapter(context, Resource.Layout.SimpleSpinnerItem, spinnerUnitsMiddleTierValues);

				spinner.SetSelection(8 - (Int32)this.mTimescaleClone.MiddleTier.Units);
			}
			else
			{
				spinnerUnitsMiddleTierValues = new String[] {
					AppActivity.Internationalize("kTimescaleLabel_None"),AppActivity.Internationalize("kFRMTimescale_Years"),
					AppActivity.Internationalize("kFRMTimescale_Half_Years"),AppActivity.Internationalize("kFRMTimescale_Quarters"),
					AppActivity.Internationalize("kFRMTimescale_Months"),AppActivity.Internationalize("kFRMTimescale_Thirds_of_Months"),
					AppActivity.Internationalize("kFRMTimescale_Weeks"),AppActivity.Internationalize("kFRMTimescale_Days"),
					AppActivity.Internationalize("kFRMTimescale_Hours"),AppActivity.Internationalize("kFRMTimescale_Minutes")
				};

				spinner.Adapter = new CustomAdapter(context, Resource.Layout.SimpleSpinnerItem, spinnerUnitsMiddleTierValues);
				((CustomAdapter)spinner.Adapter).IsDefaultText = true;

				spinner.SetSelection(0);
			}
		}

		/// <summary>
		/// Commits the edits: works out the final HeightRows, may set the top tier's label, copies
		/// the clone into mTimescale, refreshes the screen and closes.
		/// </summary>
		private void OkButtonClick(Object sender, EventArgs ev)
		{
			// Rows can grow to the shown tier count, but shrink only when the backup's height is
			// not fixed: backup 2 rows with Show 3 gives 3; backup 3 with Show 1 gives 1 if not
			// fixed, 3 if fixed.
			Int32 NewHeightRows = mBackupTimescaleClone.HeightRows;
			Int32 BigHeightRows = mTimescaleClone.Show;
			if (BigHeightRows > mBackupTimescaleClone.HeightRows)
				NewHeightRows = BigHeightRows;
			if (!mBackupTimescaleClone.HeightFixed)
				if (BigHeightRows < mBackupTimescaleClone.HeightRows)
					NewHeightRows = BigHeightRows;
			// Only when the top tier is in use is its label looked up.
			if (spinnerUnitsTopTier.Enabled)
			{
				UnitsTypes unitTopTier = (UnitsTypes)(8 - spinnerUnitsTopTier.SelectedItemPosition);
				// Asks the date pattern for the default ID of tier 3 with the unit chosen in the
				// spinner.
				Int32 lTimescaleDefaultIDTopTier = mDatePattern.GetTimescaleDefaultID(3, unitTopTier);
				ArrayList top = mDatePattern.GetTimescaleSamples(mTimescaleClone.TopTier.Units);
				// Searches the samples for the top tier's current units for that ID; if the list
				// is null or no sample matches, the label stays as it was.
				if (top != null)
					foreach (TimescaleSample ts in top)
						if (ts.ID == lTimescaleDefaultIDTopTier)
						{
							mTimescaleClone.TopTier.Label = ts.ID;
							break;
						}
			}
			// Copies the working copy over the caller's Timescale.
			mTimescale.Copy(mTimescaleClone);

			// Set after Copy so this computed row count is the value kept.
			mTimescale.HeightRows = NewHeightRows;

			AppActivity.RefreshCurrentScreen(false);

			this.Dismiss();
		}

		/// <summary>
		/// Shows only the layout of the tapped tab and styles the selected tab with white text on a
		/// highlighted background.
		/// </summary>
		void TabSwitchClick(Object sender, EventArgs e)
		{
			topTierLayout.Visibility = sender == tabTopTier ? ViewStates.Visible : ViewStates.Gone;
			middleTierLayout.Visibility = sender == tabMiddleTier ? ViewStates.Visible : ViewStates.Gone;
			bottomTierLayout.Visibility = sender == tabBottomTier ? ViewStates.Visible : ViewStates.Gone;

			if (sender == tabTopTier)
			{
				// Top and bottom tabs use end-shaped red drawables when selected; the middle tab
				// uses a solid DefaultText colour.
				tabTopTier.Background = ContextCompat.GetDrawable(context, Resource.Drawable.bg_red_tab_top3);
				tabTopTier.SetTextColor(Color.White);
			}
			else
			{
				tabTopTier.Background = null;
				tabTopTier.SetTextColor(ContextCompat.GetColorStateList(context, Resource.Color.DefaultText));
			}

			if (sender == tabMiddleTier)
			{
				tabMiddleTier.SetBackgroundColor(AppActivity.GetColorFromInteger(ContextCompat.GetColor(context, Resource.Color.DefaultText)));
				tabMiddleTier.SetTextColor(Color.White);
			}
			else
			{
				tabMiddleTier.Background = ContextCompat.GetDrawable(context, Resource.Drawable.bg_gray_tab);
				tabMiddleTier.SetTextColor(ContextCompat.GetColorStateList(context, Resource.Color.DefaultText));
			}

			if (sender == tabBottomTier)
			{
				tabBottomTier.Background = ContextCompat.GetDrawable(context, Resource.Drawable.bg_red_tab_bottom3);
				tabBottomTier.SetTextColor(Color.White);
			}
			else
			{
				tabBottomTier.Background = ContextCompat.GetDrawable(context, Resource.Drawable.bg_gray_tab);
				tabBottomTier.SetTextColor(ContextCompat.GetColorStateList(context, Resource.Color.DefaultText));
			}
		}

		/// <summary>
		/// Opens the dialog through the current activity's FragmentManager, or returns null if one
		/// was opened less than three seconds ago.
		/// </summary>
		public static TimescaleDialog ShowDialog(ViewData View, Timescale Timescale, ArrayList Calendars, int ProjectCalendar, DateTime mDate, DateTime earliestStartDate, DateTime mProjectFinishDate, MPPDatePattern mMPPDatePattern, byte mTabToStart, MPPFile file, Context context)
		{
			// E.g. a call 1.5 seconds after the last one returns null and does not reset
			// LastShowTime.
			if ((DateTime.Now - LastShowTime).TotalSeconds < 3)
				return null;
			LastShowTime = DateTime.Now;

			TimescaleDialog d = new TimescaleDialog(View, Timescale, Calendars, ProjectCalendar, mDate, earliestStartDate, mProjectFinishDate, mMPPDatePattern, mTabToStart, file, context);

			Activity activity = AppActivity.GetActivity();

			// The dialog is shown under the "TimescaleDialog" fragment tag.
			d.Show(activity.FragmentManager, "TimescaleDialog");
			return d;
		}
	}
}

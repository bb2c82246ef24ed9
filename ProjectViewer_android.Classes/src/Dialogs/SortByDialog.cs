/*
 * Builds a sort dialog that lets the user choose up to three sort columns, each with its own
 * ascending or descending order, for the file's active task or resource view. OnCreateView
 * inflates a tablet or phone layout, calls InitializeComponent to bind the widgets, then fills the
 * column spinners from the file's field list and preselects the view's current criteria. Custom
 * fields are shown as "title (custom name)", and _TempCustom maps each column title to that label.
 * The sort click maps each selection back to a column index, writes it into the view, dismisses
 * the dialog and refreshes the screen. The reset click only changes the widgets and raises a flag
 * that the next sort click consumes.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;

using ValdeTra.Mpp;
using ValdeTra.Support.Collections;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.License;

using Application = ProjectViewer_android.Classes.AndroidHelper.Application;

namespace ProjectViewer_android.Classes.Dialogs
{
	internal class SortByDialog : DialogFragment
	{
		/// <summary>
		/// The file whose active view is read when the dialog opens and written when the user
		/// sorts.
		/// </summary>
		MPPFile mFile = null;
		Activity parentActivity;

		Spinner spinnerFirstOrder;
		Spinner spinnerSecondOrder;
		Spinner spinnerThirdOrder;
		Spinner spinnerFirstColumn;
		Spinner spinnerSecondColumn;
		Spinner spinnerThirdColumn;
		Switch outlineStructure;

		/// <summary>
		/// Order spinner labels; position 0 is ascending and position 1 is descending, which every
		/// order read and write in this class relies on.
		/// </summary>
		String[] order;
		/// <summary>
		/// Column titles of the view's current criteria, found in OnCreateView; they stay empty
		/// when a criterion is unset, so they match no field and the spinner keeps its default.
		/// </summary>
		string sortField1 = "";
		string sortField2 = "";
		string sortField3 = "";
		ViewData cView;

		public ArrayList fields;
		/// <summary>
		/// Maps a custom field's column title to its "title (custom name)" label, so a label chosen
		/// in a spinner can be traced back to its column title.
		/// </summary>
		SortedList _TempCustom;
		public ClassType classType;
		public bool reset = false;

		/// <summary>
		/// Title of the column the Reset button selects in the first spinner; iDIndex stays -1 if
		/// that title is not in the field list.
		/// </summary>
		string iDField = "ID";
		int iDIndex = -1;

		View rootView;
		
		// Methods
		public SortByDialog(MPPFile file, Activity activity)
		{
			this.mFile = file;
			this.parentActivity = activity;
			this.reset = false;
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			
			// Phones get a full-screen theme without a title bar; tablets keep the default dialog
			// style.
			if (!Application.IsTablet) SetStyle(DialogFragmentStyle.Normal, global::Android.Resource.Style.ThemeBlackNoTitleBar);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			if (Application.IsTablet)
			{
				rootView = inflater.Inflate(Resource.Layout.StrandSlide_Sort, container, false);

				// The tablet dialog gets a transparent window background so the inflated layout's
				// own background shows.
				Dialog.RequestWindowFeature(1);
				Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
			}
			else
			{
				rootView = inflater.Inflate(Resource.Layout.PsrSlide_Sort, container, false);

				Dialog.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
				Dialog.Window.ClearFlags(WindowManagerFlags.TranslucentStatus);

				// SetStatusBarColor needs API level 21 or later, so older devices keep their
				// default status bar.
				if ((int)global::Android.OS.Build.VERSION.SdkInt >= 21)
					Dialog.Window.SetStatusBarColor(Compatibility.Context.GetColor(Activity, Resource.Color.navy_status_bar));

				Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.White));
			}

			// Must run after rootView is inflated, because it looks up every widget there, and
			// before outlineStructure is used below.
			this.InitializeComponent();

			cView = mFile.ActiveViewData;
			if (cView == null) throw new Exception("Active view cannot be null.");

			classType = mFile.ActiveViewData.ItemsType;
			// The outline switch only applies to task views, so it is disabled for any other item
			// type.
			if (classType != ClassType.Task) outlineStructure.Enabled = false;

			fields = new ArrayList();
			_TempCustom = new SortedList();

			switch (classType)
			{
				case ClassType.Task:
					// Cloning keeps the file's own TaskFields list unchanged when "Status
					// Indicator" is removed from the spinner choices.
					fields = (ArrayList)(mFile.TaskFields.Clone());
					fields.Remove("Status Indicator");

					if (ColumnTitles.TASK_COLUMNS_KEYS[23] != null)
						iDField = mFile.Column_Titles.TASK_COLUMNS[23];

					// The code treats 65535 as "no criterion"; a criterion whose column has no key
					// entry also leaves its sort field empty.
					if ((cView.Sort_Criteria_1 != 65535) && (ColumnTitles.TASK_COLUMNS_KEYS[cView.Sort_Criteria_1] != null))
						sortField1 = mFile.Column_Titles.TASK_COLUMNS[cView.Sort_Criteria_1];
					if ((cView.Sort_Criteria_2 != 65535) && (ColumnTitles.TASK_COLUMNS_KEYS[cView.Sort_Criteria_2] != null))
						sortField2 = mFile.Column_Titles.TASK_COLUMNS[cView.Sort_Criteria_2];
					if ((cView.Sort_Criteria_3 != 65535) && (ColumnTitles.TASK_COLUMNS_KEYS[cView.Sort_Criteria_3] != null))
						sortField3 = mFile.Column_Titles.TASK_COLUMNS[cView.Sort_Criteria_3];

					if (mFile != null)
					{
						foreach (int key in mFile.Task_Custom_Fields.Keys)
						{
							string customFieldName = ((CustomField)mFile.Task_Custom_Fields[key]).Name;

							// Custom fields with an empty name, or whose column has no key entry,
							// keep their plain column title. SortedList.Add throws if a title is
							// added twice.
							if (customFieldName != "" && (ColumnTitles.TASK_COLUMNS_KEYS[key] != null))
							{
								string title = mFile.Column_Titles.TASK_COLUMNS[key];
								string item = title + " " + "(" + customFieldName + ")";

								_TempCustom.Add(title, item);
							}
						}
					}

					// Keeping outline structure is only offered when the view has no grouping;
					// with grouping the switch is shown off and disabled.
					outlineStructure.Checked = cView.HasNoGroup ? cView.Sort.KeepOutlineStructure : false;
					outlineStructure.Enabled = cView.HasNoGroup;

					break;
				case ClassType.Resource:
					// Resources have no field removed, and no outline switch is set here, so it
					// keeps the state set by OnCreateView above.
					fields = (ArrayList)(mFile.ResourceFields.Clone());

					if (ColumnTitles.RESOURCE_COLUMNS_KEYS[0] != null)
						iDField = mFile.Column_Titles.RESOURCE_COLUMNS[0];

					if ((cView.Sort_Criteria_1 != 65535) && (ColumnTitles.RESOURCE_COLUMNS_KEYS[cView.Sort_Criteria_1] != null))
						sortField1 = mFile.Column_Titles.RESOURCE_COLUMNS[cView.Sort_Criteria_1];
					if ((cView.Sort_Criteria_2 != 65535) && (ColumnTitles.RESOURCE_COLUMNS_KEYS[cView.Sort_Criteria_2] != null))
						sortField2 = mFile.Column_Titles.RESOURCE_COLUMNS[cView.Sort_Criteria_2];
					if ((cView.Sort_Criteria_3 != 65535) && (ColumnTitles.RESOURCE_COLUMNS_KEYS[cView.Sort_Criteria_3] != null))
						sortField3 = mFile.Column_Titles.RESOURCE_COLUMNS[cView.Sort_Criteria_3];

					if (mFile != null)
					{
						foreach (int key in mFile.Resource_Custom_Fields.Keys)
						{
							string customFieldName = ((CustomField)mFile.Resource_Custom_Fields[key]).Name;
							if (customFieldName != "" && (ColumnTitles.RESOURCE_COLUMNS_KEYS[key] != null))
							{
								string title = mFile.Column_Titles.RESOURCE_COLUMNS[key];
								string item = title + " " + "(" + customFieldName + ")";

								_TempCustom.Add(title, item);
							}
						}
					}

					break;
				default:
					break;
			}

			// Incremented before each use, so the first field lands at index 0.
			int index = -1;

			// If no field matches the current criterion these stay 0: the first spinner then shows
			// the first field, and the other two show "no field".
			int firstColumnIndex = 0;
			int secondColumnIndex = 0;
			int thirdColumnIndex = 0;

			string[] firstColumnShow = new string[fields.Count];
			// The second and third lists have one extra slot at position 0 for the "no field"
			// entry, so field n sits at n + 1. With fields ID and Name and sortField2 Name, Name
			// is at 1 in the first list and at 2 in the second, so secondColumnIndex becomes 2.
			string[] secondColumnShow = new string[fields.Count + 1];
			secondColumnShow[0] = AppActivity.Internationalize("kSortBy_iOS_NoField");
			string[] thirdColumnShow = new string[fields.Count + 1];
			thirdColumnShow[0] = AppActivity.Internationalize("kSortBy_iOS_NoField");

			char[] charsToTrim = { ' ', '(', ')' };

			// With custom fields present, custom columns show their label and all others show the
			// raw title. Without them, trailing spaces and parentheses are trimmed from every
			// title. The match against sortField and iDField always uses the untrimmed title.
			if (_TempCustom.Count > 0)
			{
				foreach (string eachField in this.fields)
				{
					if (_TempCustom.ContainsKey(eachField))
					{
						index++;

						firstColumnShow[index] = _TempCustom[eachField].ToString();
						secondColumnShow[index + 1] = _TempCustom[eachField].ToString();
						thirdColumnShow[index + 1] = _TempCustom[eachField].ToString();
					}
					else
					{
						index++;

						firstColumnShow[index] = eachField;
						secondColumnShow[index + 1] = eachField;
						thirdColumnShow[index + 1] = eachField;
					}

					if (eachField == sortField1) firstColumnIndex = index;
					if (eachField == sortField2) secondColumnIndex = index + 1;
					if (eachField == sortField3) thirdColumnIndex = index + 1;

					if (eachField == iDField) iDIndex = index;
				}
			}
			else
			{
				foreach (string eachField in this.fields)
				{
					index++;

					firstColumnShow[index] = eachField.TrimEnd(charsToTrim); ;
					if (eachField == sortField1) firstColumnIndex = index;

					secondColumnShow[index + 1] = eachField.TrimEnd(charsToTrim);
					if (eachField == sortField2) secondColumnIndex = index + 1;

					thirdColumnShow[index + 1] = eachField.TrimEnd(charsToTrim);
					if (eachField == sortField3) thirdColumnIndex = index + 1;

					if (eachField == iDField) iDIndex = index;
				}
			}

			// Set Sort by Spinner
			spinnerFirstColumn.Adapter = new CustomAdapter(parentActivity, Resource.Layout.CustomSimpleListItem1, firstColumnShow);
			((CustomAdapter)spinnerFirstColumn.Adapter).ViewGravity = GravityFlags.Left;
			((CustomAdapter)spinnerFirstColumn.Adapter).MINWidth = 230;
			// SetSelection must come after the adapter is set, because the position refers to the
			// adapter's list.
			spinnerFirstColumn.SetSelection(firstColumnIndex);

			spinnerSecondColumn.Adapter = new CustomAdapter(parentActivity, Resource.Layout.CustomSimpleListItem1, secondColumnShow);
			((CustomAdapter)spinnerSecondColumn.Adapter).ViewGravity = GravityFlags.Left;
			((CustomAdapter)spinnerSecondColumn.Adapter).MINWidth = 230;
			((CustomAdapter)spinnerSecondColumn.Adapter).IsDefaultText = true;
			spinnerSecondColumn.SetSelection(secondColumnIndex);

			spinnerThirdColumn.Adapter = new CustomAdapter(parentActivity, Resource.Layout.CustomSimpleListItem1, thirdColumnShow);
			((CustomAdapter)spinnerThirdColumn.Adapter).ViewGravity = GravityFlags.Left;
			((CustomAdapter)spinnerThirdColumn.Adapter).MINWidth = 230;
			((CustomAdapter)spinnerThirdColumn.Adapter).IsDefaultText = true;
			spinnerThirdColumn.SetSelection(thirdColumnIndex);




			// Set order by Spinner
			if (cView.Sort_Criteria_1_Ascending)
				spinnerFirstOrder.SetSelection(0);
			else
				spinnerFirstOrder.SetSelection(1);

			if (cView.Sort_Criteria_2_Ascending)
				spinnerSecondOrder.SetSelection(0);
			else
				spinnerSecondOrder.SetSelection(1);

			if (cView.Sort_Criteria_3_Ascending)
				spinnerThirdOrder.SetSelection(0);
			else
				spinnerThirdOrder.SetSelection(1);

			// Runs after InitializeComponent has written the English labels, so for any language
			// but "En" the localized text replaces them.
			this.SetLanguage(false);


			return rootView;
		}

		public override void OnStart()
		{
			base.OnStart();

			// There is no Dialog when the fragment is used as an embedded view, and then there is
			// no window to size.
			if (Dialog == null) return;

			if (Application.IsTablet)
			{
				// The tablet dialog is as wide as the popup dimension, but never wider than the
				// screen.
				int width = Math.Min(AppActivity.GetActivity().Resources.DisplayMetrics.WidthPixels, View.Resources.GetDimensionPixelSize(Resource.Dimension.ViewPopupWidth));
				Dialog.Window.SetLayout(width, WindowManagerLayoutParams.WrapContent);
			}
		}


		/// <summary>
		/// Binds every widget from rootView, fills the three order spinners and attaches the button
		/// handlers. The hard-coded English labels set here are replaced by SetLanguage when
		/// needed.
		/// </summary>
		void InitializeComponent()
		{
			order = new String[] { AppActivity.Internationalize("kFRMSort_Asc"), AppActivity.Internationalize("kFRMSort_Desc") };

			#region UI Initialize
			spinnerFirstOrder = rootView.FindViewById<Spinner>(Resource.Id.FirstOrderSpinner);
			spinnerFirstOrder.Adapter = new CustomAdapter(parentActivity, Resource.Layout.CustomSimpleListItem1, order);

			spinnerSecondOrder = rootView.FindViewById<Spinner>(Resource.Id.SecondOrderSpinner);
			spinnerSecondOrder.Adapter = new CustomAdapter(parentActivity, Resource.Layout.CustomSimpleListItem1, order);

			spinnerThirdOrder = rootView.FindViewById<Spinner>(Resource.Id.ThirdOrderSpinner);
			spinnerThirdOrder.Adapter = new CustomAdapter(parentActivity, Resource.Layout.CustomSimpleListItem1, order);

			spinnerFirstColumn = rootView.FindViewById<Spinner>(Resource.Id.FirstColumnSpinner);
			spinnerSecondColumn = rootView.FindViewById<Spinner>(Resource.Id.SecondColumnSpinner);
			spinnerThirdColumn = rootView.FindViewById<Spinner>(Resource.Id.ThirdColumnSpinner);

			if (Application.IsTablet)
				rootView.FindViewById<TextView>(Resource.Id.sortByTitleLabel).Text = "Sort";
			else
				rootView.FindViewById<TextView>(Resource.Id.psrSortTitle).Text = "Sort";
				
			rootView.FindViewById<TextView>(Resource.Id.sortByLabel).Text = "Sort By";
			rootView.FindViewById<TextView>(Resource.Id.sortByThenByLabel1).Text = "Then By";
			rootView.FindViewById<TextView>(Resource.Id.sortByThenByLabel2).Text = "Then By";

			rootView.FindViewById<TextView>(Resource.Id.sortCheckBoxLabel).Text = "Keep outline structure";

			if (Application.IsTablet)
			{
				rootView.FindViewById<Button>(Resource.Id.sortByOKButton).Text = "Sort";
				rootView.FindViewById<Button>(Resource.Id.sortByOKButton).Click += button_Sort_Click;

				rootView.FindViewById<Button>(Resource.Id.sortByCancelButton).Text = "Cancel";
				rootView.FindViewById<Button>(Resource.Id.sortByCancelButton).Click += (a, b) => Dismiss();
			}
			else
			{
				Button psrSortButton = rootView.FindViewById<Button>(Resource.Id.psrSortButton);
				psrSortButton.Text = "Sort";

				psrSortButton.Click -= button_Sort_Click;
				psrSortButton.Click += button_Sort_Click;

				if (LicenseManager.LicenseMode < LicenseManager.LicenseModes.AdvancedViewer) psrSortButton.Enabled = false;

				rootView.FindViewById<Button>(Resource.Id.psrButtonCancell).Text = "Cancel";
				rootView.FindViewById<Button>(Resource.Id.psrButtonCancell).Click += (a, b) => Dismiss();
			}

			rootView.FindViewById<Button>(Resource.Id.sortResetButton).Text = "Reset";
			rootView.FindViewById<Button>(Resource.Id.sortResetButton).Click += button_Reset_Click;

			#endregion

			outlineStructure = rootView.FindViewById<Switch>(Resource.Id.sortCheckBox);
		}

		/// <summary>
		/// Loops over every column index. For each index with a key entry, it compares the column
		/// title with each spinner's choice and stores that index as the matching criterion. A
		/// custom label is first turned back into its column title through _TempCustom; any other
		/// choice is compared as shown. The order spinner position decides ascending or descending.
		/// </summary>
		void button_Sort_Click(object sender, EventArgs e)
		{
			string systemTitle = "";

			// Reset clears the second and third criteria before the loop. A "no field" selection
			// also clears them inside the loop.
			if (reset)
			{
				cView.Sort_Criteria_2 = 65535;
				cView.Sort_Criteria_2_Ascending = true;
				cView.Sort_Criteria_3 = 65535;
				cView.Sort_Criteria_3_Ascending = true;
				reset = false;
			}

			if (classType == ClassType.Task)
			{
				if (cView.HasNoGroup) cView.Sort.KeepOutlineStructure = outlineStructure.Checked;

				for (int i = 0; i < mFile.Column_Titles.TASK_COLUMNS.Count; i++)
				{
					// If no column has a key entry or nothing is chosen in the first spinner, the
					// loop body never runs, so no criterion, including the "no field" clearing, is
					// written.
					if ((ColumnTitles.TASK_COLUMNS_KEYS[i] != null) && (spinnerFirstColumn.SelectedItem != null))
					{
						systemTitle = spinnerFirstColumn.SelectedItem.ToString();

						if ( (_TempCustom.ContainsValue(systemTitle) && (mFile.Column_Titles.TASK_COLUMNS[i] == _TempCustom.GetKey(_TempCustom.IndexOfValue(systemTitle)).ToString() )) || (!_TempCustom.ContainsValue(systemTitle) && (mFile.Column_Titles.TASK_COLUMNS[i] == systemTitle)) )
						{
							cView.Sort_Criteria_1 = i;
							if (spinnerFirstOrder.SelectedItemPosition == 0)
								cView.Sort_Criteria_1_Ascending = true;
							else
								cView.Sort_Criteria_1_Ascending = false;
						}

						// Position 0 is the "no field" entry, so the second and third criteria are
						// only matched when a real field is chosen.
						if (spinnerSecondColumn.SelectedItemPosition > 0)
						{
							systemTitle = spinnerSecondColumn.SelectedItem.ToString();
							if ( (_TempCustom.ContainsValue(systemTitle) && (mFile.Column_Titles.TASK_COLUMNS[i] == _TempCustom.GetKey(_TempCustom.IndexOfValue(systemTitle)).ToString() )) || (!_TempCustom.ContainsValue(systemTitle) && (mFile.Column_Titles.TASK_COLUMNS[i] == systemTitle)) )
							{
								cView.Sort_Criteria_2 = i;
								if (spinnerSecondOrder.SelectedItemPosition == 0)
									cView.Sort_Criteria_2_Ascending = true;
								else
									cView.Sort_Criteria_2_Ascending = false;
							}

							// A "no field" third selection clears only the third criterion. A "no
							// field" second selection clears both the second and third.
							if (spinnerThirdColumn.SelectedItemPosition > 0)
							{
								systemTitle = spinnerThirdColumn.SelectedItem.ToString();
								if ( (_TempCustom.ContainsValue(systemTitle) && (mFile.Column_Titles.TASK_COLUMNS[i] == _TempCustom.GetKey(_TempCustom.IndexOfValue(systemTitle)).ToString() )) || (!_TempCustom.ContainsValue(systemTitle) && (mFile.Column_Titles.TASK_COLUMNS[i] == systemTitle)) )
								{
									cView.Sort_Criteria_3 = i;
									if (spinnerThirdOrder.SelectedItemPosition == 0)
										cView.Sort_Criteria_3_Ascending = true;
									else
										cView.Sort_Criteria_3_Ascending = false;
								}
							}
							else
							{
								cView.Sort_Criteria_3 = 65535;
								cView.Sort_Criteria_3_Ascending = true;
							}
						}
						else
						{
							cView.Sort_Criteria_2 = 65535;
							cView.Sort_Criteria_2_Ascending = true;
							cView.Sort_Criteria_3 = 65535;
							cView.Sort_Criteria_3_Ascending = true;
						}
					}
				}
			}
			else
			{
				// Resource views use the same matching as task views, against the resource column
				// titles and keys, with no outline structure setting.
				for (int i = 0; i < mFile.Column_Titles.RESOURCE_COLUMNS.Count; i++)
				{
                    if ((ColumnTitles.RESOURCE_COLUMNS_KEYS[i] != null) && (spinnerFirstColumn.SelectedItem != null))
					{
						systemTitle = spinnerFirstColumn.SelectedItem.ToString();
						if ( (_TempCustom.ContainsValue(systemTitle) && (mFile.Column_Titles.RESOURCE_COLUMNS[i] == _TempCustom.GetKey(_TempCustom.IndexOfValue(systemTitle)).ToString() )) || (!_TempCustom.ContainsValue(systemTitle) && (mFile.Column_Titles.RESOURCE_COLUMNS[i] == systemTitle)) )
						{
							cView.Sort_Criteria_1 = i;

							if (spinnerFirstOrder.SelectedItemPosition == 0)
								cView.Sort_Criteria_1_Ascending = true;
							else
								cView.Sort_Criteria_1_Ascending = false;
						}


						if (spinnerSecondColumn.SelectedItemPosition > 0)
						{
							systemTitle = spinnerSecondColumn.SelectedItem.ToString();
							if ( (_TempCustom.ContainsValue(systemTitle) && (mFile.Column_Titles.RESOURCE_COLUMNS[i] == _TempCustom.GetKey(_TempCustom.IndexOfValue(systemTitle)).ToString() )) || (!_TempCustom.ContainsValue(systemTitle) && (mFile.Column_Titles.RESOURCE_COLUMNS[i] == systemTitle)) )
							{
								cView.Sort_Criteria_2 = i;

								if (spinnerSecondOrder.SelectedItemPosition == 0)
									cView.Sort_Criteria_2_Ascending = true;
								else
									cView.Sort_Criteria_2_Ascending = false;
							}

							if (spinnerThirdColumn.SelectedItemPosition > 0)
							{
								systemTitle = spinnerThirdColumn.SelectedItem.ToString();
								if ( (_TempCustom.ContainsValue(systemTitle) && (mFile.Column_Titles.RESOURCE_COLUMNS[i] == _TempCustom.GetKey(_TempCustom.IndexOfValue(systemTitle)).ToString() )) || (!_TempCustom.ContainsValue(systemTitle) && (mFile.Column_Titles.RESOURCE_COLUMNS[i] == systemTitle)) )
								{
									cView.Sort_Criteria_3 = i;

									if (spinnerThirdOrder.SelectedItemPosition == 0)
										cView.Sort_Criteria_3_Ascending = true;
									else
										cView.Sort_Criteria_3_Ascending = false;
								}
							}
							else
							{
								cView.Sort_Criteria_3 = 65535;
								cView.Sort_Criteria_3_Ascending = true;
							}
						}
						else
						{
							cView.Sort_Criteria_2 = 65535;
							cView.Sort_Criteria_2_Ascending = true;
							cView.Sort_Criteria_3 = 65535;
							cView.Sort_Criteria_3_Ascending = true;
						}
					}
				}
			}

			// Dismisses before refreshing. Tablets refresh their screen directly, while phones
			// first re-sort and re-filter all items so the new criteria take effect.
			Dismiss();

			if (AppActivity.TabletActivity != null)
			{
				AppActivity.TabletActivity.RefreshScreen(true, false);
			}
			else
			{
				AppActivity.ResortRefilterAllItems();
				AppActivity.PhoneActivity.RefreshScreen(false);
			}
		}

		/// <summary>
		/// Only changes the widgets and sets the reset flag; the view keeps its criteria until Sort
		/// is pressed, so Cancel after Reset leaves it unchanged.
		/// </summary>
		void button_Reset_Click(object sender, EventArgs e)
		{
			reset = true;

			// Picks the column found in OnCreateView as iDIndex for the first spinner and "no
			// field" for the other two.
			spinnerFirstColumn.SetSelection(iDIndex);
			spinnerSecondColumn.SetSelection(0);
			spinnerThirdColumn.SetSelection(0);

			spinnerFirstOrder.SetSelection(0);
			spinnerSecondOrder.SetSelection(0);
			spinnerThirdOrder.SetSelection(0);

			// The switch is checked even when it is disabled; button_Sort_Click only reads it for
			// a task view without grouping.
			outlineStructure.Checked = true;
		}

		/// <summary>
		/// Passing true forces the localized text; passing false skips it when the language is
		/// "En", leaving the English labels from InitializeComponent.
		/// </summary>
		public void SetLanguage(bool ByPass)
		{
			if (ByPass || ((!ByPass) && (AppActivity.Language != "En")))
			{
				// The title and main buttons have different ids in the tablet and phone layouts,
				// so the same ids as in InitializeComponent must be used here.
				if (Application.IsTablet)
				{
					rootView.FindViewById<TextView>(Resource.Id.sortByTitleLabel).Text = AppActivity.Internationalize("kFRMSort");
					rootView.FindViewById<Button>(Resource.Id.sortByOKButton).Text = AppActivity.Internationalize("kFRMSort_Sort");
					rootView.FindViewById<Button>(Resource.Id.sortByCancelButton).Text = AppActivity.Internationalize("kCancel");
				}
				else
				{
					rootView.FindViewById<TextView>(Resource.Id.psrSortTitle).Text = AppActivity.Internationalize("kFRMSort");
					rootView.FindViewById<Button>(Resource.Id.psrSortButton).Text = AppActivity.Internationalize("kFRMSort_Sort");
					rootView.FindViewById<Button>(Resource.Id.psrButtonCancell).Text = AppActivity.Internationalize("kCancel");
				}

				rootView.FindViewById<TextView>(Resource.Id.sortByLabel).Text = AppActivity.Internationalize("kFRMSort_SortBy");
				rootView.FindViewById<TextView>(Resource.Id.sortByThenByLabel1).Text = AppActivity.Internationalize("kFRMSort_ThenBy");
				rootView.FindViewById<TextView>(Resource.Id.sortByThenByLabel2).Text = AppActivity.Internationalize("kFRMSort_ThenBy_Again");

				rootView.FindViewById<TextView>(Resource.Id.sortCheckBoxLabel).Text = AppActivity.Internationalize("kFRMSort_KeepOutlineStructure");

				rootView.FindViewById<Button>(Resource.Id.sortResetButton).Text = AppActivity.Internationalize("kFRMSort_Reset");
			}
		}
	}
}

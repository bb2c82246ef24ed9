/*
 * Hosts a resource sheet grid inside this view and connects it to the active project file.
 * Populate builds the view tree through Init and registers the one-shot layout listener, which
 * later calls Fill when sizes are known. Fill binds the sheet model to the active file and view,
 * sizes the grid, applies MaxScale and sets print settings. Pinch zoom reaches SetScale and
 * ResizeAndInvalidate through ScreenScaleListener. Depopulate disposes the grid control and
 * banner, and only a new Populate recreates them.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Velvario.HPV_Solo;
using Velvario.HPV_Solo.Screens.Resource_Sheet;
using ValdeTra.Mpp;
using AlveTra;
using AlveTra.GridControl;
using AlveTra.PseudoDrawing;
using AlveTra.Screens;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Dialogs;
using ProjectViewer_android.Classes.License;
using ProjectViewer_android.Classes.Views.GanttChartView;
using View = Android.Views.View;
using Size = AlveTra.PseudoDrawing.Size;
using Velvario.Print;

namespace ProjectViewer_android.Classes.Views.ResourceSheetView
{
	internal class NewResourceSheetViewController : AbstractPVScreenViewController, INewScreen
	{
		/// <summary>
		/// The screen model: Fill sizes its grid, it is handed to gridControl.Initialize, and
		/// wrappers print from it.
		/// </summary>
		public SResourceSheet SResourceSheet { get; set; }

		/// <summary>
		/// Resize and ResizeAndInvalidate guard against its inner gridControl being null before
		/// use.
		/// </summary>
		public NewGridControl gridControl { get; set; }
		private bool populated;

		public NewResourceSheetViewController(Context context) : this(context, null) { }
		public NewResourceSheetViewController(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
		public NewResourceSheetViewController(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
		protected NewResourceSheetViewController(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

		/// <summary>
		/// Init must come first so the controls exist when the layout listener calls Fill.
		/// </summary>
		public virtual void Populate()
		{ 
			Init();
			ViewTreeObserver.AddOnGlobalLayoutListener(new ScreenGlobalLayoutListener(this, Context));
		}

		protected virtual void Init()
		{

			// Uses the same formula as ScreenScaleListener, so a zoom level set by pinching
			// carries over to a rebuilt screen.
			MaxScale = AppActivity.appActivity.Resources.DisplayMetrics.Density * AppActivity.zoomScale * AppActivity.normalizedScale;
			ScaleGestureDetector = new ScaleGestureDetector(Context,
				new ScreenScaleListener(this));

			ScaleFactor = 1.0f;

			// Clearing the children keeps a repeated Init from stacking another grid on top.
			RemoveAllViews();

			viewName = AppActivity.Internationalize("kView_Resource_Sheet");
			prefersLandscapePrinting = true;

			Background = AndroidX.Core.Content.ContextCompat.GetDrawable(Context, Resource.Drawable.p_view_background);
			SetPadding(Convertor.DpToPx(1), Convertor.DpToPx(1), 0, 0);

			SResourceSheet = new SResourceSheet();

			gridControl = new NewGridControl(Context);
			
			RelativeLayout gridLayout = new RelativeLayout(Context);

            // This is the same test ScreenGlobalLayoutListener uses before adding its 80 dp
            // banner, so the grid stops above the banner.
            if (LicenseManager.LicenseMode < LicenseManager.LicenseModes.AdvancedViewer && !AppActivity.IsUniversal && Application.IsTablet)
            {
	            gridLayout.LayoutParameters = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
	            ((RelativeLayout.LayoutParams) gridLayout.LayoutParameters).BottomMargin = Convertor.DpToPx(80);
            }

            gridLayout.AddView(gridControl);
            
            AddView(gridLayout);

			Invalidated = 0;

			// The info dialog is shown on the tablet activity when one exists, otherwise on the
			// phone activity.
			SResourceSheet.ShowResourceInfo = PVResource =>
			{
				if (AppActivity.TabletActivity != null)
				{
					var dlg = new ResourceInfoDialog(AppActivity.TabletActivity, PVResource, 1, false);
					dlg.Show(AppActivity.TabletActivity.FragmentManager, "ResourceInfo Dialog");
				}
				else
				{
					var dlg = new ResourceInfoDialog(AppActivity.PhoneActivity, PVResource, 1, false);
					dlg.Show(AppActivity.PhoneActivity.FragmentManager, "ResourceInfo Dialog");
				}

			};
			// This is the notes request; on the tablet path the dialog's numeric argument is 3
			// rather than 1.
			SResourceSheet.ShowResourceInfoNotes = PVResource =>
			{
				if (AppActivity.TabletActivity != null)
				{
					var dlg = new ResourceInfoDialog(AppActivity.TabletActivity, PVResource, 3, false);
					dlg.Show(AppActivity.TabletActivity.FragmentManager, "ResourceInfo Dialog");
				}
				else
				{
					var dlg = new ResourceInfoDialog(AppActivity.PhoneActivity, PVResource, 1, false);
					dlg.Show(AppActivity.PhoneActivity.FragmentManager, "ResourceInfo Dialog");
				}

			};
		}

		public void Resize()
		{
			if (gridControl.gridControl != null)
			{
				gridControl.Resize();
			}
		}

		/// <summary>
		/// After resizing, a focused cell is scrolled into view. If that moved it, the in-cell
		/// editor is repositioned to follow.
		/// </summary>
		public void ResizeAndInvalidate()
		{
			Resize();
			if (gridControl.gridControl == null)
				return;

			if (gridControl.gridControl.FocusedCell != null)
			{
				Point oldLocation = gridControl.gridControl.GetCellLocation(gridControl.gridControl.FocusedCell);
				gridControl.gridControl.EnsureVisible(gridControl.gridControl.FocusedCell);
				Point newLocation = gridControl.gridControl.GetCellLocation(gridControl.gridControl.FocusedCell);

				if (oldLocation != newLocation)
				{
					gridControl.RefreshEditControlLocation(gridControl.gridControl.FocusedCell);
				}
			}

			gridControl.Invalidate();
		}

		public override void PopulateView()
		{
			SResourceSheet.RefreshScreen(true);
		}

		public ScreenControl GetScreenControl() 
		{
			return SResourceSheet;
		}

		/// <summary>
		/// Called from the layout listener once Width and Height are real. It also sets app-wide
		/// Global.app fields to this file and sheet.
		/// </summary>
		public void Fill()
		{
			// Any open cell editor is removed before the sheet is rebuilt.
			if (gridControl.EditControl != null)
			{
				gridControl.RemoveEditControl();
			}
			int width = Width;
			int height = Height; 
			 
			Global.app.mFile = AppActivity.MPPFile;

			Global.app.activeView = SResourceSheet;
			Global.app.upperView = SResourceSheet;
		   
			gridControl.LayoutParameters.Width = width;
			gridControl.LayoutParameters.Height = ViewGroup.LayoutParams.MatchParent;

			SResourceSheet.gridControl.Size = new Size(width, height);
			SResourceSheet.View = AppActivity.MPPFile.ActiveViewData; 
			SResourceSheet.View.MinRowHeight = AppActivity.UniversalRowHeight;
			SResourceSheet.Fill(AppActivity.MPPFile, viewName);
			  
			gridControl.Initialize(SResourceSheet);
			SResourceSheet.ActionsAfterActivated();  
			// The first Fill hooks sheet invalidation to grid redraws and resizes once before
			// scaling. Later Fills keep the existing hook.
			if (SResourceSheet.OnInvalidate == null)
			{
				SResourceSheet.OnInvalidate = () => { gridControl.Invalidate(); };
				ResizeAndInvalidate();
			}
			// Applies the zoom computed in Init or by pinching, then resizes again at that scale.
			SetScale(MaxScale);
			ResizeAndInvalidate();
			 
			SResourceSheet.PageSettings = new AdvancedPrintSettings(SettingType.View,
					SResourceSheet.View.ScreenType, SResourceSheet.View);
		}

		public void SetScale(float scale)
		{
			gridControl.Scale = scale; 
		}
		  
		public override void ResizeAndInvalidateScreen() 
		{
			ResizeAndInvalidate();
		}

		public override void SetScaleScreen(float scale)
		{
			SetScale(scale);
		}	  

		/// <summary>
		/// Returns the sheet model's grid, not the Android gridControl wrapper.
		/// </summary>
		public GridControl GetGridControl()
		{
			return SResourceSheet.gridControl;
		}

		private View GetPrintView()
		{
			return null;
		}

		public void WillBeHide()
		{
		}

		public void WillBeVisible()
		{
		}	
		public void BeforePrint()
		{
		} 

		public void AfterPrint()
		{
		}

		/// <summary>
		/// Afterwards gridControl is null, so Resize or Fill would fail until Populate runs Init
		/// again.
		/// </summary>
		public void Depopulate()
		{ 
			if (gridControl != null)
			{
				gridControl.Dispose();
				gridControl = null;
			}
			if (Banner != null)
			{
				Banner.Dispose();
				Banner = null;
			}
		} 
	}
}

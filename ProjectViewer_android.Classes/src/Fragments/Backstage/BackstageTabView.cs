/*
 * Provides a reusable vertical container for backstage tabs that fills its parent, pads its
 * content and starts with a large black title whose text is exposed through Title.
 */
namespace ProjectViewer_android.Classes.Fragments.Backstage
{
	using Android.Content;
	using Android.Graphics;
	using Android.Views;
	using Android.Widget;

	using ProjectViewer_android.Classes.AndroidHelper;

	public class BackstageTabView : LinearLayout
	{
		#region Private Fields
		private TextView title;

		#endregion // Private Fields


		#region Public Properties
		public string Title
		{
			get
			{
				return title.Text;
			}

			set
			{
				title.Text = value;
			}
		}
		#endregion // Public Properties

		public BackstageTabView(Context context, string title = "Title") : base(context)
		{
			Orientation = Android.Widget.Orientation.Vertical;
			LayoutParams linearLayoutParams = new LayoutParams(ViewGroup.LayoutParams.MatchParent,
				ViewGroup.LayoutParams.MatchParent);
			LayoutParameters = linearLayoutParams;
			SetPadding(Convertor.DpToPx(15), Convertor.DpToPx(10), Convertor.DpToPx(15),
				Convertor.DpToPx(15));

			LayoutParams titleTextViewParams = new LayoutParams(ViewGroup.LayoutParams.WrapContent,
				ViewGroup.LayoutParams.WrapContent);
			titleTextViewParams.SetMargins(0, 0, 0, Convertor.DpToPx(24));

			this.title = new TextView(context);
			this.title.LayoutParameters = titleTextViewParams;
			this.title.SetTextSize(Android.Util.ComplexUnitType.Sp, 24);
			this.title.SetTextColor(Color.Black);
			this.AddView(this.title);

			// The parameter shadows the field, which is why the TextView is reached through
			// this.title. Setting Title last writes the parameter into the TextView that now
			// exists.
			Title = title;
		}
	}
}

/*
 * Shows the loading layout in a dialog with no title and a transparent background. CanBeCanceled,
 * read when the view is created, decides whether the back button or a touch outside closes it.
 */
#nullable disable
namespace ProjectViewer_android.Classes.Dialogs
{
  using Android.App;
  using Android.OS;
  using Android.Views;

  public sealed class LoadingDialog : DialogFragment
  {
    /// <summary>
    /// Must be set before the view is created; the default keeps the dialog open until code
    /// dismisses it.
    /// </summary>
    public bool CanBeCanceled = false;
    
    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      this.Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
      this.Dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
      this.Dialog.SetCanceledOnTouchOutside(this.CanBeCanceled);
      this.Cancelable = this.CanBeCanceled;

      return inflater.Inflate(Resource.Layout.fragment_loading, container, attachToRoot: false);
    }
  }
}

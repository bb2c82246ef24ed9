/*
 * A single Refresh method through which callers ask the implementer to update itself.
 */
namespace ProjectViewer_android.Classes.Subscriptions
{
    public interface IRefreshable
    {
        void Refresh();
    }
}

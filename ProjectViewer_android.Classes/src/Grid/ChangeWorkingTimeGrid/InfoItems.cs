/*
 * Subclass of GridItems that adds nothing but an empty constructor.
 */
namespace ProjectViewer_android.Classes.Grid.ChangeWorkingTimeGrid
{
    public class InfoItems : GridItems
    {
        public InfoItems()
        {
        }
    }
}

using AndroidX.RecyclerView.Widget;
using ProjectViewer_android.Classes.Grid.BaseGrid;

namespace ProjectViewer_android.Classes.Grid.ResourcesGrid
{
}

using System.IO;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using Xunit;

namespace CommonLib.Tests
{
    public class DevExpressTests
    {
        private static GridControl newGrid()
        {
            GridControl grid = new GridControl { Name = "gridRezepte" };
            GridView view = (GridView)grid.MainView;
            view.Columns.AddVisible("Pic");
            view.Columns.AddVisible("Kasse");
            view.Columns.AddVisible("Betrag");
            return grid;
        }

        /// <summary>GridLayout stores what the focused view writes and gives it back to the focused view.</summary>
        [Fact]
        public void GridLayout_restores_the_saved_columns_on_another_grid()
        {
            GridControl saved = newGrid();
            GridView savedView = (GridView)saved.MainView;
            savedView.Columns["Betrag"].VisibleIndex = 0;
            savedView.Columns["Pic"].VisibleIndex = 1;
            savedView.Columns["Pic"].Width = 140;
            savedView.Columns["Kasse"].Visible = false;

            MemoryStream stream = new MemoryStream();
            saved.FocusedView.SaveLayoutToStream(stream);
            byte[] byteData = stream.ToArray();

            GridControl restored = newGrid();
            restored.FocusedView.RestoreLayoutFromStream(new MemoryStream(byteData));

            GridView view = (GridView)restored.MainView;
            Assert.Equal(0, view.Columns["Betrag"].VisibleIndex);
            Assert.Equal(1, view.Columns["Pic"].VisibleIndex);
            Assert.Equal(140, view.Columns["Pic"].Width);
            Assert.False(view.Columns["Kasse"].Visible);
            Assert.True(view.Columns["Betrag"].Visible);
        }
    }
}

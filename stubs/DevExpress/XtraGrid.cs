// Stands in for DevExpress XtraGrid, which the package registry does not serve: only what
// CommonLib's GridLayout calls, a grid control whose view writes its columns' layout (order,
// width, visibility) to a stream and reads it back.
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    public class GridControl : Control
    {
        public BaseView MainView { get; set; } = new GridView();

        public BaseView FocusedView => MainView;
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn
    {
        public string FieldName { get; set; }
        public int Width { get; set; } = 75;
        public bool Visible { get; set; } = true;
        public int VisibleIndex { get; set; }
    }

    public class GridColumnCollection : Collection<GridColumn>
    {
        public GridColumn this[string fieldName] => this.FirstOrDefault(c => c.FieldName == fieldName);
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public abstract class BaseView
    {
        public abstract void SaveLayoutToStream(Stream stream);
        public abstract void RestoreLayoutFromStream(Stream stream);
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public class GridView : BaseView
    {
        public GridColumnCollection Columns { get; } = new GridColumnCollection();

        public override void SaveLayoutToStream(Stream stream)
        {
            new XElement("Layout", Columns.Select(c => new XElement("Column",
                new XAttribute("FieldName", c.FieldName), new XAttribute("VisibleIndex", c.VisibleIndex),
                new XAttribute("Width", c.Width), new XAttribute("Visible", c.Visible)))).Save(stream);
        }

        /// <summary>Columns of the view that the layout doesn't name stay as they are.</summary>
        public override void RestoreLayoutFromStream(Stream stream)
        {
            foreach (XElement saved in XElement.Load(stream).Elements("Column"))
            {
                GridColumn column = Columns[(string)saved.Attribute("FieldName")];
                if (column == null) continue;
                column.VisibleIndex = (int)saved.Attribute("VisibleIndex");
                column.Width = (int)saved.Attribute("Width");
                column.Visible = (bool)saved.Attribute("Visible");
            }
        }
    }
}

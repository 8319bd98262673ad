// Stands in for DevExpress XtraBars, which the package registry does not serve: only what CommonLib
// calls, a static item with its caption and the status bar that Refresh() redraws.
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
    public class BarStaticItem
    {
        public string Caption { get; set; }
    }
}

namespace DevExpress.XtraBars.Ribbon
{
    public class RibbonStatusBar : Control
    {
    }
}

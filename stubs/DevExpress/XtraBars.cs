// Stands in for DevExpress XtraBars, which the package registry does not serve: only what CommonLib
// calls, a status bar that shows the captions of its static items.
using System.Collections.Generic;
using System.Drawing;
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
        public List<BarStaticItem> ItemLinks { get; } = new List<BarStaticItem>();

        public RibbonStatusBar()
        {
            Dock = DockStyle.Bottom;
            Height = 24;
        }

        /// <summary>Draws the items' captions side by side; Refresh() shows a changed caption.</summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            float x = 4;
            foreach (BarStaticItem item in ItemLinks)
            {
                e.Graphics.DrawString(item.Caption, Font, SystemBrushes.ControlText, x, 4);
                x += e.Graphics.MeasureString(item.Caption ?? "", Font).Width + 12;
            }
        }
    }
}

/*
 * Hosts a grid view's quick column customization in a blob-style popup editor: the editor keeps
 * the view, hands it to the popup form it creates, and on an accepted close tells that popup to
 * apply its settings before the base closing logic runs.
 */
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Paint;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ButtonPanel;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.WinExplorer;
using System.Windows.Forms;

namespace DevExpress.XtraGrid.Helpers {
	public class GridViewQuickColumnCustomizationContainerEdit : BlobBaseEdit {
		GridView view;
		public GridViewQuickColumnCustomizationContainerEdit(GridView view) {
			this.view = view;
		}
		protected override PopupBaseForm CreatePopupForm() {
			return new GridViewQuickColumnCustomizationPopup(this, view);
		}
		protected override void OnPopupClosing(CloseUpEventArgs e) {
			// The cast expects PopupForm to be the form CreatePopupForm made; a close without
			// AcceptValue skips Apply.
			if(e.AcceptValue) ((GridViewQuickColumnCustomizationPopup)PopupForm).Apply();
			base.OnPopupClosing(e);
		}
	}
}

/*
 * Shows a borderless modal dialog with a title strip, a scrollable message area and one cancel
 * button, built fresh by each static ShowBox call and shown with or without an owner window. The
 * cancel button carries DialogResult.Cancel and is the form's CancelButton, so clicking it or
 * pressing Escape closes the dialog and ShowBox returns. With no border, moving is done by hand:
 * MouseDown on the top panel or title label records the press point, and MouseMove with the left
 * button held repositions the form from that record.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace De.BradeFen.CommonLib.Forms {
  /// <summary>
  /// A simple borderless modal message dialog with a cancel button, with support for TopMost.
  /// The dialog can be dragged by its title bar; the message text cannot be highlighted using the mouse.
  /// </summary>
  public class CancelMessageBox : Form {


	/// <summary>
	/// Holds the box built by the latest ShowBox call; being static, it is shared by all callers
	/// and overwritten on each call.
	/// </summary>
	static CancelMessageBox newMessageBox;
	/// <summary>
	/// Negated press point, relative to whichever control received MouseDown, added to the screen
	/// cursor position while dragging.
	/// </summary>
	Point mouseposition;


	public CancelMessageBox(bool isTopMost)
	{
	  InitializeComponent();
	  this.TopMost = isTopMost;
	}


	/// <summary>
	/// Show the specified MessageBox with an owner.
	/// </summary>
	/// <param name="txtMessage">The message to display.</param>
	/// <param name="isTopMost">Show this box as TopMost or not.</param>
	public static void ShowBox(IWin32Window owner, string txtMessage, bool isTopMost)
	{
	  // ShowDialog blocks until the box closes; with a null owner the parameterless overload is
	  // used instead.
	  newMessageBox = new CancelMessageBox(isTopMost);
	  newMessageBox.labMessage.Text = txtMessage;

	  if (owner != null)
		newMessageBox.ShowDialog(owner);
	  else
		newMessageBox.ShowDialog();
	}

	/// <summary>
	/// Show the specified MessageBox with an owner and custom title.
	/// </summary>
	/// <param name="txtMessage">The message to display.</param>
	/// <param name="txtTitle">The title of the MessageBox, appears top left.</param>
	/// <param name="isTopMost">Show this box as TopMost or not.</param>
	public static void ShowBox(IWin32Window owner, string txtMessage, string txtTitle, bool isTopMost)
	{
	  newMessageBox = new CancelMessageBox(isTopMost);
	  newMessageBox.labTitle.Text = txtTitle;
	  newMessageBox.labMessage.Text = txtMessage;

	  if (owner != null)
		newMessageBox.ShowDialog(owner);
	  else
		newMessageBox.ShowDialog();
	}




	private void panelTop_MouseMove(object sender, MouseEventArgs e)
	{
	  if (e.Button == MouseButtons.Left) {
		Point mousepos = Control.MousePosition;
		// Example: pressed at (30, 5) inside the panel, the record is (-30, -5); with the cursor
		// at screen (500, 300) the form's corner moves to (470, 295).
		mousepos.Offset(mouseposition.X, mouseposition.Y);
		Location = mousepos;
	  }
	}

	private void labTitle_MouseMove(object sender, MouseEventArgs e)
	{
	  if (e.Button == MouseButtons.Left) {
		Point mousepos = Control.MousePosition;
		mousepos.Offset(mouseposition.X, mouseposition.Y);
		Location = mousepos;
	  }
	}

	private void labTitle_MouseDown(object sender, MouseEventArgs e)
	{
	  mouseposition = new Point(-e.X, -e.Y);
	}

	private void panelTop_MouseDown(object sender, MouseEventArgs e)
	{
	  mouseposition = new Point(-e.X, -e.Y);
	}


	#region Vom Designer generierter Code

	/// <summary>
	/// Verwendete Ressourcen bereinigen.
	/// </summary>
	/// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
	protected override void Dispose( bool disposing )
	{
		if( disposing && (components != null) )
		{
			components.Dispose();
		}
		base.Dispose( disposing );
	}

	#region Vom Windows Form-Designer generierter Code

	/// <summary>
	/// Erforderliche Methode für die Designerunterstützung.
	/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
	/// </summary>
	private void InitializeComponent()
	{
		this.btnAbbruch = new System.Windows.Forms.Button();
		this.panelCenter = new De.BradeFen.CommonLib.Forms.GradientPanel();
		this.panel1 = new System.Windows.Forms.Panel();
		this.labMessage = new System.Windows.Forms.Label();
		this.panelTop = new De.BradeFen.CommonLib.Forms.GradientPanel();
		this.labTitle = new System.Windows.Forms.Label();
		this.panelCenter.SuspendLayout();
		this.panel1.SuspendLayout();
		this.panelTop.SuspendLayout();
		this.SuspendLayout();
		// 
		// btnAbbruch
		// 
		this.btnAbbruch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.btnAbbruch.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this.btnAbbruch.FlatStyle = System.Windows.Forms.FlatStyle.System;
		this.btnAbbruch.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		this.btnAbbruch.Location = new System.Drawing.Point(645, 217);
		this.btnAbbruch.Name = "btnAbbruch";
		this.btnAbbruch.Size = new System.Drawing.Size(90, 29);
		this.btnAbbruch.TabIndex = 12;
		this.btnAbbruch.Text = "Abbruch";
		this.btnAbbruch.UseVisualStyleBackColor = true;
		// 
		// panelCenter
		// 
		this.panelCenter.ColorGradientBegin = System.Drawing.Color.White;
		this.panelCenter.ColorGradientEnde = System.Drawing.Color.LightGray;
		this.panelCenter.Controls.Add(this.btnAbbruch);
		this.panelCenter.Controls.Add(this.panel1);
		this.panelCenter.Dock = System.Windows.Forms.DockStyle.Fill;
		this.panelCenter.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal;
		this.panelCenter.Location = new System.Drawing.Point(1, 24);
		this.panelCenter.Name = "panelCenter";
		this.panelCenter.Size = new System.Drawing.Size(746, 253);
		this.panelCenter.TabIndex = 14;
		// 
		// panel1
		// 
		this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
		this.panel1.AutoScroll = true;
		this.panel1.BackColor = System.Drawing.Color.Transparent;
		this.panel1.Controls.Add(this.labMessage);
		this.panel1.Location = new System.Drawing.Point(11, 10);
		this.panel1.Name = "panel1";
		this.panel1.Size = new System.Drawing.Size(724, 197);
		this.panel1.TabIndex = 11;
		// 
		// labMessage
		// 
		this.labMessage.Dock = System.Windows.Forms.DockStyle.Fill;
		this.labMessage.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		this.labMessage.Location = new System.Drawing.Point(0, 0);
		this.labMessage.Name = "labMessage";
		this.labMessage.Size = new System.Drawing.Size(724, 197);
		this.labMessage.TabIndex = 0;
		// 
		// panelTop
		// 
		this.panelTop.ColorGradientBegin = System.Drawing.Color.DarkRed;
		this.panelTop.ColorGradientEnde = System.Drawing.Color.White;
		this.panelTop.Controls.Add(this.labTitle);
		this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
		this.panelTop.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal;
		this.panelTop.Location = new System.Drawing.Point(1, 1);
		this.panelTop.Name = "panelTop";
		this.panelTop.Size = new System.Drawing.Size(746, 23);
		this.panelTop.TabIndex = 13;
		this.panelTop.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelTop_MouseMove);
		this.panelTop.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelTop_MouseDown);
		// 
		// labTitle
		// 
		this.labTitle.AutoSize = true;
		this.labTitle.BackColor = System.Drawing.Color.Transparent;
		this.labTitle.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		this.labTitle.ForeColor = System.Drawing.Color.White;
		this.labTitle.Location = new System.Drawing.Point(10, 6);
		this.labTitle.Name = "labTitle";
		this.labTitle.Size = new System.Drawing.Size(0, 13);
		this.labTitle.TabIndex = 13;
		this.labTitle.MouseMove += new System.Windows.Forms.MouseEventHandler(this.labTitle_MouseMove);
		this.labTitle.MouseDown += new System.Windows.Forms.MouseEventHandler(this.labTitle_MouseDown);
		// 
		// CancelMessageBox
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.BackColor = System.Drawing.Color.Firebrick;
		this.CancelButton = this.btnAbbruch;
		this.ClientSize = new System.Drawing.Size(748, 278);
		this.Controls.Add(this.panelCenter);
		this.Controls.Add(this.panelTop);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
		this.Name = "CancelMessageBox";
		this.Padding = new System.Windows.Forms.Padding(1);
		this.ShowInTaskbar = false;
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		this.Text = "CancelMessageBox";
		this.panelCenter.ResumeLayout(false);
		this.panel1.ResumeLayout(false);
		this.panelTop.ResumeLayout(false);
		this.panelTop.PerformLayout();
		this.ResumeLayout(false);

	}

	#endregion

	#endregion

		private IContainer components;
		private GradientPanel panelTop;
		private GradientPanel panelCenter;
		private System.Windows.Forms.Button btnAbbruch;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label labMessage;
		private System.Windows.Forms.Label labTitle;

  }//end class

}

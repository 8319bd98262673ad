/*
 * Shows a message in a modal dialog whose top bar also serves as the drag handle. ShowBox builds a
 * fresh box, fills the title, message and button text, and blocks until it is closed. The two
 * mouse handlers on the top panel and the title label move the form together with the cursor.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace De.BradeFen.CommonLib.Forms {
  /// <summary>
  /// A borderless modal message dialog with a single button of the caller's text, built like
  /// CancelMessageBox. The button as well as Enter and Esc close it.
  /// </summary>
  public class InfoMessageBox : Form {


	/// <summary>
	/// Holds the box of the latest ShowBox call; each call overwrites it.
	/// </summary>
	static InfoMessageBox newMessageBox;
	/// <summary>
	/// Negated grab point inside the clicked control, written on MouseDown and read on MouseMove.
	/// </summary>
	Point mouseposition;


	public InfoMessageBox()
	{
	  InitializeComponent();
	}


	/// <summary>
	/// Show the message with an owner, custom title and button text.
	/// </summary>
	/// <param name="txtMessage">The message to display.</param>
	/// <param name="txtTitle">The title of the MessageBox, appears top left.</param>
	/// <param name="txtButton">The text of the button that closes the box.</param>
	public static void ShowBox(IWin32Window owner, string txtMessage, string txtTitle, string txtButton)
	{
	  newMessageBox = new InfoMessageBox();
	  newMessageBox.labTitle.Text = txtTitle;
	  newMessageBox.labMessage.Text = txtMessage;
	  newMessageBox.btnOk.Text = txtButton;

	  // With an owner, CenterParent places the box over that window.
	  if (owner != null)
		newMessageBox.ShowDialog(owner);
	  else
		newMessageBox.ShowDialog();
	}


	private void panelTop_MouseMove(object sender, MouseEventArgs e)
	{
	  if (e.Button == MouseButtons.Left) {
		Point mousepos = Control.MousePosition;
		// Example: a grab at (30, 10) stores (-30, -10), so a cursor at (500, 300) moves the form
		// to (470, 290).
		mousepos.Offset(mouseposition.X, mouseposition.Y);
		Location = mousepos;
	  }
	}

	private void panelTop_MouseDown(object sender, MouseEventArgs e)
	{
	  mouseposition = new Point(-e.X, -e.Y);
	}


	#region Vom Designer generierter Code

	protected override void Dispose( bool disposing )
	{
		if( disposing && (components != null) )
		{
			components.Dispose();
		}
		base.Dispose( disposing );
	}

	private void InitializeComponent()
	{
		this.btnOk = new System.Windows.Forms.Button();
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
		// btnOk
		// 
		this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
		this.btnOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
		this.btnOk.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		this.btnOk.Location = new System.Drawing.Point(595, 217);
		this.btnOk.Name = "btnOk";
		this.btnOk.Size = new System.Drawing.Size(140, 29);
		this.btnOk.TabIndex = 12;
		this.btnOk.UseVisualStyleBackColor = true;
		// 
		// panelCenter
		// 
		this.panelCenter.ColorGradientBegin = System.Drawing.Color.White;
		this.panelCenter.ColorGradientEnde = System.Drawing.Color.LightGray;
		this.panelCenter.Controls.Add(this.btnOk);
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
		this.panel1.TabIndex = 10;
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
		this.labTitle.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelTop_MouseMove);
		this.labTitle.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelTop_MouseDown);
		// 
		// InfoMessageBox
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.BackColor = System.Drawing.Color.Firebrick;
		this.AcceptButton = this.btnOk;
		this.CancelButton = this.btnOk;
		this.ClientSize = new System.Drawing.Size(748, 278);
		this.Controls.Add(this.panelCenter);
		this.Controls.Add(this.panelTop);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
		this.Name = "InfoMessageBox";
		this.Padding = new System.Windows.Forms.Padding(1);
		this.ShowInTaskbar = false;
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		this.Text = "InfoMessageBox";
		this.panelCenter.ResumeLayout(false);
		this.panel1.ResumeLayout(false);
		this.panelTop.ResumeLayout(false);
		this.panelTop.PerformLayout();
		this.ResumeLayout(false);

	}

	#endregion

		private IContainer components;
		private GradientPanel panelTop;
		private GradientPanel panelCenter;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label labMessage;
		private System.Windows.Forms.Label labTitle;

  }//end class

}

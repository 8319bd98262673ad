using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace De.BradeFen.CommonLib.Forms {
  public class GradientPanel : Panel {
	private IContainer components;

	private Color colorGradientStart = Color.White;
	private Color colorGradientEnde = Color.LightGray;
	private LinearGradientMode linearGradientMode = LinearGradientMode.ForwardDiagonal;


	#region C'tors

	/// <summary>
	/// Default Konstruktor
	/// </summary>
	public GradientPanel() {
	  InitializeComponent();
	  this.ResizeRedraw = true;
	}
	#endregion


	#region Paint
	////<Summary>
	////Hauptaufgabe des User Controls
	////</Summary>
	protected override void OnPaint(PaintEventArgs e) {
	  Rectangle rec = new Rectangle(0, 0, this.Width, this.Height);
	  LinearGradientBrush lgb = new LinearGradientBrush(rec, colorGradientStart, colorGradientEnde, linearGradientMode);

	  e.Graphics.FillRectangle(lgb, rec);
	}
	#endregion

	#region Properties
	/// <summary>
	/// Die Startfarbe des Gradienten
	/// </summary>
	[Description("Legt die Startfarbe des Gradienten fest.")]
	[Browsable(true), Category("Gradient")]
	public Color ColorGradientBegin {
	  get {
		return colorGradientStart;
	  }
	  set {
		colorGradientStart = value;
		this.Invalidate();
	  }
	}
	/// <summary>
	/// Die Endfarbe des Gradienten
	/// </summary>
	[Description("Legt die Endfarbe des Gradienten fest.")]
	[Browsable(true), Category("Gradient")]
	public Color ColorGradientEnde {
	  get {
		return colorGradientEnde;
	  }
	  set {
		colorGradientEnde = value;
		this.Invalidate();
	  }
	}
	/// <summary>
	/// Die Ausrichtung des Gradienten
	/// </summary>
	[Description("Legt die Gradientenausrichtung fest.")]
	[Browsable(true), Category("Gradient")]
	public LinearGradientMode LinearGradientMode {
	  get {
		return linearGradientMode;
	  }
	  set {
		linearGradientMode = value;
		this.Invalidate();
	  }
	}

	#endregion

	protected override void Dispose(bool disposing) {
	  if (disposing && (components != null)) {
		components.Dispose();
	  }
	  base.Dispose(disposing);
	}

	private void InitializeComponent() {
	  this.components = new System.ComponentModel.Container();
	}
  }
}

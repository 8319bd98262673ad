using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace De.BradeFen.CommonLib.Forms {
  /// <summary>
  /// A RichTextBox that prints itself page by page (see DruckUtils): FormatRange lays a range of
  /// its text into the margins of the print page and says where the page ended. The text is drawn
  /// with the page's Graphics in the box's font and colour, so it needs no EM_FORMATRANGE and runs
  /// under Mono as well.
  /// </summary>
  public class RichTextBoxEx : RichTextBox {

	private Brush printBrush;


	/// <summary>
	/// Lays the characters charFrom..charTo into e.MarginBounds, word-wrapped, and draws them
	/// unless measureOnly is set.
	/// </summary>
	/// <returns>Index of the first character that did not fit on the page (charTo when all did).</returns>
	public int FormatRange(bool measureOnly, PrintPageEventArgs e, int charFrom, int charTo)
	{
	  string range = Text.Substring(charFrom, charTo - charFrom);
	  int charactersOnPage;
	  int linesPerPage;

	  e.Graphics.MeasureString(range, Font, e.MarginBounds.Size, StringFormat.GenericTypographic,
		out charactersOnPage, out linesPerPage);

	  if (!measureOnly) {
		if (printBrush == null)
		  printBrush = new SolidBrush(ForeColor);
		e.Graphics.DrawString(range.Substring(0, charactersOnPage), Font, printBrush, e.MarginBounds, StringFormat.GenericTypographic);
	  }

	  return charFrom + charactersOnPage;
	}

	/// <summary>
	/// Releases what FormatRange kept for the print job.
	/// </summary>
	public void FormatRangeDone()
	{
	  if (printBrush != null) {
		printBrush.Dispose();
		printBrush = null;
	  }
	}
  }
}

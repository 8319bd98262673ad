/*
 * Tests the message boxes and the page-by-page printing of RichTextBoxEx. Before each modal
 * ShowBox call, a polling timer is started that answers the dialog and hands it back, so the test
 * can check what the dialog returned or recorded. The printing test draws into a bitmap in two
 * passes: the first must stop partway through the text, and the second must reach its end.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using De.BradeFen.CommonLib.Forms;
using Xunit;

namespace CommonLib.Tests
{
    public class FormsTests
    {
        /// <summary>
        /// Clicks the button with this text on the dialog as soon as it is shown and hands the dialog
        /// back; a dialog without such a button is closed and none is handed back, so that the test
        /// fails instead of waiting.
        /// </summary>
        private static Form[] clickWhenShown(string buttonText)
        {
            // An array, so that the Tick lambda can hand the dialog back after this method has
            // returned; shown[0] stays null until a button is clicked.
            Form[] shown = new Form[1];
            // A Windows Forms timer ticks through the message loop, which the modal ShowBox call
            // keeps pumping, so it fires while the dialog blocks the test.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Takes the most recently opened modal form; while none is shown yet, the tick
                // returns and polls again 50 ms later.
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                if (dialog == null) return;
                // Stopped before clicking so that one timer answers exactly one dialog.
                timer.Stop();
                Button button = findButton(dialog, buttonText);
                if (button == null) { dialog.Close(); return; }
                shown[0] = dialog;
                button.PerformClick();
            };
            timer.Start();
            return shown;
        }

        private static Button findButton(Control parent, string text)
        {
            foreach (Control c in parent.Controls)
            {
                if (c is Button b && b.Text == text) return b;
                // Searches depth-first into nested containers such as panels.
                Button inner = findButton(c, text);
                if (inner != null) return inner;
            }
            return null;
        }

        [Fact]
        public void MessageBoxes_return_the_button_pressed()
        {
            clickWhenShown("Ja");
            Assert.Equal(DialogResult.Yes, YesNoMessageBox.ShowBox(null, "Eintrag überschreiben?", "Frage", true));

            clickWhenShown("Abbrechen");
            Assert.Equal(DialogResult.No, YesNoMessageBox.ShowBox(null, "Download beendet", "Frage", "Installation starten?", false, "Installation starten", "Abbrechen"));

            // Nothing returned by this ShowBox is checked, so the result is read from the
            // handed-back form's DialogResult instead.
            Form[] info = clickWhenShown("Installation beginnen");
            InfoMessageBox.ShowBox(null, "Bitte apokompass beenden.", "Hinweis", "Installation beginnen");
            Assert.NotNull(info[0]);
            Assert.Equal(DialogResult.OK, info[0].DialogResult);

            Form[] abbruch = clickWhenShown("Abbruch");
            CancelMessageBox.ShowBox(null, "Daten werden geladen ...", "Bitte warten", false);
            Assert.NotNull(abbruch[0]);
            Assert.Equal(DialogResult.Cancel, abbruch[0].DialogResult);
        }

        [Fact]
        public void RichTextBoxEx_prints_page_by_page()
        {
            StringBuilder text = new StringBuilder();
            for (int i = 1; i <= 60; i++) text.Append("Zeile ").Append(i).Append('\n');

            using (RichTextBoxEx box = new RichTextBoxEx { Text = text.ToString() })
            using (Bitmap page = new Bitmap(400, 600))
            using (Graphics g = Graphics.FromImage(page))
            {
                g.Clear(Color.White);
                // room for about 40 of the 60 lines: the rest goes on the next page
                int height = (int)(box.Font.GetHeight(g) * 40);
                PrintPageEventArgs e = new PrintPageEventArgs(g, new Rectangle(10, 10, 380, height), new Rectangle(0, 0, 400, 600), null);

                // Returns the index of the first character that did not fit; with room for about
                // 40 of 60 lines, it lies strictly inside the text.
                int next = box.FormatRange(false, e, 0, box.TextLength);
                Assert.InRange(next, 1, box.TextLength - 1);
                // the first page is drawn: "Zeile 1" leaves dark pixels in the top margin line
                Assert.Contains(Enumerable.Range(10, 100).SelectMany(x => Enumerable.Range(10, 10).Select(y => page.GetPixel(x, y).ToArgb())),
                    argb => argb != Color.White.ToArgb());
                // Printing from next puts the remaining lines on the second page, so the call
                // returns the full text length.
                Assert.Equal(box.TextLength, box.FormatRange(false, e, next, box.TextLength));
                box.FormatRangeDone();
            }
        }
    }
}

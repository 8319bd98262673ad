using System.Linq;
using System.Windows.Forms;
using De.BradeFen.CommonLib.Forms;
using Xunit;

namespace CommonLib.Tests
{
    /// <summary>The dialogs run alone: no other test may show a form while they look for theirs.</summary>
    [CollectionDefinition("Forms", DisableParallelization = true)]
    public class FormsCollection { }

    [Collection("Forms")]
    public class FormsTests
    {
        /// <summary>
        /// Clicks the button with this text on the dialog as soon as it is shown and hands the dialog
        /// back; a dialog without such a button is closed and none is handed back, so that the test
        /// fails instead of waiting.
        /// </summary>
        private static Form[] clickWhenShown(string buttonText)
        {
            Form[] shown = new Form[1];
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                if (dialog == null) return;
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
                Button inner = findButton(c, text);
                if (inner != null) return inner;
            }
            return null;
        }

        [Fact]
        public void CancelMessageBox_closes_on_Abbruch()
        {
            Form[] abbruch = clickWhenShown("Abbruch");
            CancelMessageBox.ShowBox(null, "Daten werden geladen ...", "Bitte warten", false);
            Assert.NotNull(abbruch[0]);
            Assert.Equal(DialogResult.Cancel, abbruch[0].DialogResult);
        }
    }
}

/*
 * Checks that Rezeptdaten rejects a month file whose line has one field too few (43) or one too
 * many (46). Each case throws UngueltigeRezeptdatenDateiException.
 */
using System.Text;
using De.BradeFen.CommonLib.Exceptions;
using De.BradeFen.CommonLib.Objects;
using Xunit;

namespace CommonLib.Tests
{
    public class RezeptdatenTests
    {
        // A month line of the ZDL prescription file: the portal layout without its month field,
        // 44 fields, 45 with the e-prescription id.
        private static string Zeile(long pic, int abgabedatum, string sprStB, int zuzahlung, int brutto, bool mitERezeptId)
        {
            // All fields default to "0", so only the fields set below carry real values.
            string[] f = new string[mitERezeptId ? 45 : 44];
            for (int i = 0; i < f.Length; i++) f[i] = "0";
            f[0] = pic.ToString();
            f[1] = "301234561";
            f[13] = "A123456789";
            f[25] = abgabedatum.ToString();
            f[29] = sprStB;
            f[34] = zuzahlung.ToString();
            f[35] = brutto.ToString();
            if (mitERezeptId) f[44] = "160.000.000.000.001.23";
            return string.Join(";", f);
        }

        [Fact]
        public void Rezeptdaten_rejects_line_with_wrong_field_count()
        {
            string zuKurz = Zeile(15, 20240311, "0", 0, 100, false);
            // Cutting off at the last ';' removes the final field, which leaves 43 fields.
            zuKurz = zuKurz.Substring(0, zuKurz.LastIndexOf(';'));
            // Appending ";x" to the 45-field layout gives 46 fields.
            string zuLang = Zeile(15, 20240311, "0", 0, 100, true) + ";x";

            Assert.Throws<UngueltigeRezeptdatenDateiException>(() => new Rezeptdaten(301234561, 202403, Encoding.UTF8.GetBytes(zuKurz)));
            Assert.Throws<UngueltigeRezeptdatenDateiException>(() => new Rezeptdaten(301234561, 202403, Encoding.UTF8.GetBytes(zuLang)));
        }
    }
}

using System;

namespace De.BradeFen.CommonLib.Objects.P105.Anlage3
{

    /// <summary>
    /// Hilfsklasse für das notwendige Wiederholen der Belieferungen im Okt./Nov. 2025
    /// </summary>
    internal class ResendUtils
    {

        /// <summary>
        /// Müss 2510 für Okt. oder 2511 für Nov. sein
        /// </summary>
        public ResendUtils(int versorgungsmonatYYMM) 
        {
            // Only the months 2510 and 2511 are accepted. The value is not stored, so it serves
            // only as a guard when the object is built.
            if (versorgungsmonatYYMM != 2510 && versorgungsmonatYYMM != 2511)
            {
                throw new ArgumentException("Der Versorgungsmonat MUSS entweder Okt. oder Nov. 2025 sein - er ist aber: " + versorgungsmonatYYMM);
            }
        }

        /// <summary>
        /// Liefert den Namen des Artikels auf Basis der Artikelnummer
        /// </summary>
        /// <param name="artikelNr">Die Artikelnummer</param>
        /// <returns>Der Name des Artikels</returns>
        public string GetNameForArtikelNummer(string artikelNr) 
        {
            // irgendein Eintrag von 1 bis 7 ist der Rest
            if (artikelNr.StartsWith("51.40.01.4"))
            {
                return "Bettschutzeinlagen - wiederverwendbar";
            }
            switch (artikelNr)
            {
                case "54.45.01.0001":
                    return "Bettschutzeinlagen - Einmalgebrauch";
                case "54.99.01.1001":
                    return "Einmalhandschuhe";
                case "54.99.02.0015":
                    return "Flächendesinfektionstücher";
                case "54.99.01.3001":
                    return "Schutzschürzen Einmalgebrauch";
                case "54.99.02.0001":
                    return "Händedesinfektionsmittel";
                case "54.99.01.5001":
                    return "Partikelfiltrierende Halbmasken";
                case "54.99.01.3002":
                    return "Schutzschürzen wiederverwendbar";
                case "54.99.01.0001":
                    return "Fingerlinge";
                case "54.99.01.4001":
                    return "Schutzservietten - Einmalgebrauch";
                case "54.99.02.0002":
                    return "Flächendesinfektionsmittel";
                case "54.99.01.2001":
                    return "Medizinische Gesichtsmasken";
                case "54.99.02.0014":
                    return "Händedesinfektionstücher";
                default:
                    // An unknown number gives "Ubk. " plus the number instead of throwing.
                    return "Ubk. " + artikelNr;
            }
        }

        /// <summary>
        /// Liefert den posIndex eines Artikels auf Basis der Artikelnummer
        /// </summary>
        /// <param name="artikelNr">Die Artikelnummer</param>
        /// <returns>Der posIndex des Artikels</returns>
        public int GetPosIndexForArtikelNummer(string artikelNr)
        {
            // Reusable bed protection pads always map to position 13, whatever their last digit.
            if (artikelNr.StartsWith("51.40.01.4")){
                // irgendein Eintrag fuer Bettschutzeinlagen wiederverwendbar wird immer Pos.13 sein
                return 13;
            }
            switch (artikelNr)
            {
                case "54.45.01.0001":
                    return 1;
                case "54.99.01.1001":
                    return 3;
                case "54.99.02.0015":
                    return 12;
                case "54.99.01.3001":
                    return 6;
                case "54.99.02.0001":
                    return 9;
                case "54.99.01.5001":
                    return 5;
                case "54.99.01.3002":
                    return 7;
                case "54.99.01.0001":
                    return 2;
                case "54.99.01.4001":
                    return 8;
                case "54.99.02.0002":
                    return 10;
                case "54.99.01.2001":
                    return 4;
                case "54.99.02.0014":
                    return 11;
                default:
                    // -1 marks an unknown article, and callers must check for it.
                    return -1;
            }
        }

        /// <summary>
        /// Liefert die Menge der belieferten Artikel auf Basis der Artikelnummer und der original belieferten Menge.
        /// Es gibt 2 Sonderfaelle: Desinfektionsmittel (42507 ==> 425.07)
        /// </summary>
        /// <param name="artikelNr">Die Artikelnummer</param>
        /// <param name="belieferteMenge">Die original belieferten Menge</param>
        /// <returns>Die korrigierte Menge des Artikels</returns>
        public int GetBelieferteMenge(string artikelNr, int belieferteMenge)
        {
            // Only the two disinfectant numbers are divided by 100, with integer division that
            // drops the rest; 42507 gives 425.
            if (artikelNr.Equals("54.99.02.0002") || artikelNr.Equals("54.99.02.0001"))
            {
                return belieferteMenge / 100;
            }
            return belieferteMenge;
        }

        /// <summary>
        /// Liefert die Mengeneinheit auf Basis der Artikelnummer.
        /// Es gibt einen Sonderfall: Desinfektionsmittel (ml)
        /// </summary>
        /// <param name="artikelNr">Die Artikelnummer</param>
        /// <returns>Die Mengeneinheit ml, sonst Stück</returns>
        public string GetMengenEinheit(string artikelNr)
        {
            // These must be the same two numbers as in GetBelieferteMenge and GetRechengroesse, or
            // the quantity, unit and divisor will disagree.
            if (artikelNr.Equals("54.99.02.0002") || artikelNr.Equals("54.99.02.0001"))
            {
                return "ml";
            }
            return "Stück";
        }

        /// <summary>
        /// Liefert die Rechengröße auf Basis der Artikelnummer.
        /// Es gibt einen Sonderfall: Desinfektionsmittel (100)
        /// </summary>
        /// <param name="artikelNr">Die Artikelnummer</param>
        /// <returns>100, sonst 1</returns>
        public int GetRechengroesse(string artikelNr)
        {
            if (artikelNr.Equals("54.99.02.0002") || artikelNr.Equals("54.99.02.0001"))
            {
                return 100;
            }
            return 1;
        }

        /// <summary>
        /// Liefert den einzelPreisNettoInCent auf Basis der Artikelnummer.
        /// </summary>
        /// <param name="artikelNr">Die Artikelnummer</param>
        public int GetEinzelPreisNettoInCentForArtikelNummer(string artikelNr)
        {
            // irgendein Eintrag von 1 bis 7 ist der Rest
            if (artikelNr.StartsWith("51.40.01.4")){
                return 2200;
            }
            switch (artikelNr)
            {
                case "54.45.01.0001":
                    return 44;
                case "54.99.01.1001":
                    return 9;
                case "54.99.02.0015":
                    return 17;
                case "54.99.01.3001":
                    return 13;
                case "54.99.02.0001":
                    return 140;
                case "54.99.01.5001":
                    return 80;
                case "54.99.01.3002":
                    return 2100;
                case "54.99.01.0001":
                    return 6;
                case "54.99.01.4001":
                    return 13;
                case "54.99.02.0002":
                    return 130;
                case "54.99.01.2001":
                    return 14;
                case "54.99.02.0014":
                    return 18;
                default:
                    // -1 for an unknown article would give a negative price if used without a
                    // check.
                    return -1;
            }
        }

        /// <summary>
        /// Liefert den Gesamtpreis in Cent für einen Artikel
        /// </summary>
        /// <param name="belieferteMenge">Die Belieferte Menge</param>
        /// <param name="einzelpreisIntCent">Der Einzelpreis (Netto in Cent)</param>
        /// <param name="anzahlGrundMenge">Das anzuwendende Grundmengen-Modell</param>
        /// <param name="isBeihilfeBerechtigt">Die Selbstbeteiligung</param>
        /// <param name="abgabedatum">Das Abgabedatum</param>
        /// <returns>Gesamtpreis in Cent</returns>
        public int GetGesamtpreisIntCent(int belieferteMenge, int einzelpreisIntCent, int anzahlGrundMenge, bool isBeihilfeBerechtigt, DateTime abgabedatum)
        {
            PflegeUtils p = new PflegeUtils();
            // The cents are turned into Euros for PflegeUtils and back; 44 cents gives 0.44. The
            // four fixed bool flags are passed by position, so their order matters.
            double gesamtPreisInEuro = p.GetGesamtPreisForPosition(belieferteMenge, einzelpreisIntCent / 100.0, anzahlGrundMenge, false, isBeihilfeBerechtigt, false, true, abgabedatum);
            // Math.Round rounds to even by default, so an exact half cent goes to the even value.
            return (int)Math.Round(gesamtPreisInEuro * 100.0);
        }
    }
}

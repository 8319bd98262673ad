using De.BradeFen.CommonLib.Objects;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace De.BradeFen.CommonLib
{
    /// <summary>
    /// Allgemeine Hilfsmethoden: Lesen von Spalten aus SqlDataReader/DataRow, Umrechnung Cent/Euro,
    /// die Datumsformen JJJJMM, JJMM, JJJJMMTT, TT.MM.JJJJ, Unix-Zeit und die deutschen Monatstexte.
    /// Die Namen beschreiben die Form: p = Punkt, s = Doppelpunkt, leer = Leerzeichen, _ = Bindestrich.
    /// getStringSqlInClauseFromApothekenArray steht in Tools.Apotheke.cs, weil es Apotheke braucht
    /// (Apotheke braucht Log und Log braucht Tools).
    /// </summary>
    public static partial class Tools
    {
        private static readonly string[] MONATSNAMEN = { "Januar", "Februar", "März", "April", "Mai", "Juni",
                                                         "Juli", "August", "September", "Oktober", "November", "Dezember" };

        private static readonly string[] MONATSKURZNAMEN = { "Jan", "Feb", "Mrz", "Apr", "Mai", "Jun",
                                                             "Jul", "Aug", "Sep", "Okt", "Nov", "Dez" };

        /// <summary>
        /// Format der Datumsstrings in apoarchiv (Akte, AkteDoc, AkteFile, ...) und in den App-Token.
        /// </summary>
        private const string APOARCHIV_DATETIME_FORMAT = "dd.MM.yyyy HH:mm:ss";

        private const string DDpMMpYYYY = "dd.MM.yyyy";

        private static readonly DateTime UNIX_NULLPUNKT = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        #region Lesen von Spalten
        // NULL liefert den Default des Typs: 0, false, "" bzw. DateTime.MinValue.

        public static string getStringField(SqlDataReader reader, string column)
        {
            object value = reader[column];
            return value == DBNull.Value ? "" : Convert.ToString(value);
        }

        public static int getIntField(SqlDataReader reader, string column)
        {
            object value = reader[column];
            return value == DBNull.Value ? 0 : Convert.ToInt32(value);
        }

        public static short getInt16Field(SqlDataReader reader, string column)
        {
            object value = reader[column];
            return value == DBNull.Value ? (short)0 : Convert.ToInt16(value);
        }

        public static long getInt64Field(SqlDataReader reader, string column)
        {
            object value = reader[column];
            return value == DBNull.Value ? 0L : Convert.ToInt64(value);
        }

        public static byte getByteField(SqlDataReader reader, string column)
        {
            object value = reader[column];
            return value == DBNull.Value ? (byte)0 : Convert.ToByte(value);
        }

        public static decimal getDecimalField(SqlDataReader reader, string column)
        {
            object value = reader[column];
            return value == DBNull.Value ? 0m : Convert.ToDecimal(value);
        }

        public static double getDoubleField(SqlDataReader reader, string column)
        {
            object value = reader[column];
            return value == DBNull.Value ? 0.0 : Convert.ToDouble(value);
        }

        public static bool getBooleanField(SqlDataReader reader, string column)
        {
            object value = reader[column];
            return value != DBNull.Value && Convert.ToBoolean(value);
        }

        /// <summary>
        /// NULL liefert DateTime.MinValue; die Aufrufer schreiben Werte bis SqlDateTime.MinValue wieder als NULL.
        /// </summary>
        public static DateTime getDateTimeField(SqlDataReader reader, string column)
        {
            object value = reader[column];
            return value == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(value);
        }

        public static double getInt32FromColumn(DataRow row, string column)
        {
            object value = row[column];
            return value == DBNull.Value ? 0 : Convert.ToInt32(value);
        }

        public static double getDoubleFromColumn(DataRow row, string column)
        {
            object value = row[column];
            return value == DBNull.Value ? 0.0 : Convert.ToDouble(value);
        }

        /// <summary>
        /// 0 (nicht berechnet) wird als leere Zelle (DBNull) in die DataRow geschrieben.
        /// </summary>
        public static object setNullOrValue(double value)
        {
            if (value == 0.0)
                return DBNull.Value;
            return value;
        }
        #endregion

        #region Geld und Runden

        public static double getEuroFromCent(long cent)
        {
            return cent / 100.0;
        }

        public static decimal GetEuroFromCent(long cent)
        {
            return cent / 100m;
        }

        /// <summary>
        /// Euro in ganze Cent, kaufmännisch gerundet, z.B. 12.345 --> 1235.
        /// </summary>
        public static int CentFromEuro(double euro)
        {
            return (int)Math.Round(Convert.ToDecimal(euro) * 100m, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Kaufmännisches Runden auf nachkommastellen Stellen (x,5 weg von 0), über decimal,
        /// damit z.B. 1.275 als 1.28 und nicht als die etwas kleinere double-Zahl gerundet wird.
        /// </summary>
        public static double round(double value, int nachkommastellen)
        {
            return (double)Math.Round(Convert.ToDecimal(value), nachkommastellen, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Abrunden (Richtung 0) auf nachkommastellen Stellen, z.B. 12.775 --> 12.77.
        /// </summary>
        public static double roundDown(double value, int nachkommastellen)
        {
            decimal faktor = (decimal)Math.Pow(10, nachkommastellen);
            return (double)(Math.Truncate(Convert.ToDecimal(value) * faktor) / faktor);
        }
        #endregion

        #region Strings

        public static string StrTran(string text, string suchText, string ersatzText)
        {
            return text.Replace(suchText, ersatzText);
        }

        /// <summary>
        /// Ersetzt die Umlaute und das ß, z.B. "Größe" --> "Groesse" (die Logdatei wird ASCII geschrieben).
        /// </summary>
        public static string doReplaceUmlaute(string text)
        {
            return text.Replace("ä", "ae").Replace("ö", "oe").Replace("ü", "ue")
                       .Replace("Ä", "Ae").Replace("Ö", "Oe").Replace("Ü", "Ue").Replace("ß", "ss");
        }

        public static string IIFString(bool bedingung, string wennWahr, string wennFalsch)
        {
            return bedingung ? wennWahr : wennFalsch;
        }

        public static bool IsNumeric(string text)
        {
            double zahl;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out zahl);
        }

        /// <summary>
        /// Führende Nullen entfernen, z.B. "0012345678" --> "12345678".
        /// </summary>
        public static string stripZerosFromVersNr(string versNr)
        {
            return versNr == null ? null : versNr.TrimStart('0');
        }

        public static byte[] GetBytes(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        /// <summary>
        /// z.B. [1, 2, 3] --> "1,2,3" (für SQL IN (...)).
        /// </summary>
        public static string GetKommaSepararitenStringForListOfInts(List<int> listOfInts)
        {
            return string.Join(",", listOfInts);
        }

        /// <summary>
        /// AND-Bedingung auf die ApoIKs der registrierten Apotheken, z.B. " AND ApoIK IN (301234561,301234562)".
        /// Ohne registrierte Apotheke trifft die Bedingung keine Zeile.
        /// </summary>
        public static string GetSQLforRegistrierteApoIKs(List<ApothekenId> listOfApothekenIds)
        {
            if (listOfApothekenIds.Count == 0)
                return " AND 1 = 0";
            return " AND ApoIK IN (" + string.Join(",", listOfApothekenIds.Select(id => id.apoIK)) + ")";
        }
        #endregion

        #region Monatstexte
        // Ein Monat ausserhalb 1..12 (z.B. JJJJMM 200000 = kein Monat gesetzt) liefert "".

        /// <summary>
        /// 3 --> "Mrz"
        /// </summary>
        public static string GetMonatsKurzname(int monat)
        {
            return monat >= 1 && monat <= 12 ? MONATSKURZNAMEN[monat - 1] : "";
        }

        /// <summary>
        /// 202403 --> "März 2024"
        /// </summary>
        public static string getMonatJahrTextForJJJJMM(int jjjjmm)
        {
            if (!isMonatGueltig(jjjjmm))
                return "";
            return MONATSNAMEN[jjjjmm % 100 - 1] + " " + jjjjmm / 100;
        }

        public static string getMonatJahrTextForJJJJMM(string jjjjmm)
        {
            return getMonatJahrTextForJJJJMM(Convert.ToInt32(jjjjmm));
        }

        /// <summary>
        /// 2403 --> "März 2024"
        /// </summary>
        public static string GetMonatJahrAsTextFromJJMM(int jjmm)
        {
            return getMonatJahrTextForJJJJMM(jjmm + 200000);
        }

        /// <summary>
        /// 202403 --> "Mrz 2024"
        /// </summary>
        public static string getMonatShortJahrTextForJJJJMM(int jjjjmm)
        {
            if (!isMonatGueltig(jjjjmm))
                return "";
            return GetMonatsKurzname(jjjjmm % 100) + " " + jjjjmm / 100;
        }

        public static string getMonatShortJahrTextForJJJJMM(string jjjjmm)
        {
            return getMonatShortJahrTextForJJJJMM(Convert.ToInt32(jjjjmm));
        }

        /// <summary>
        /// 202403 --> "2024 März" (sortiert nach Jahr)
        /// </summary>
        public static string getJahrPlusMonatAsTextForJJJJMM(int jjjjmm)
        {
            if (!isMonatGueltig(jjjjmm))
                return "";
            return jjjjmm / 100 + " " + MONATSNAMEN[jjjjmm % 100 - 1];
        }

        public static string getJahrPlusMonatAsTextForJJJJMM(string jjjjmm)
        {
            return getJahrPlusMonatAsTextForJJJJMM(Convert.ToInt32(jjjjmm));
        }

        /// <summary>
        /// 20240315 --> "15. März 2024"
        /// </summary>
        public static string getTagMonatJahrTextForJJJJMMTT(int jjjjmmtt)
        {
            if (!isMonatGueltig(jjjjmmtt / 100))
                return "";
            return jjjjmmtt % 100 + ". " + getMonatJahrTextForJJJJMM(jjjjmmtt / 100);
        }

        private static bool isMonatGueltig(int jjjjmm)
        {
            return jjjjmm % 100 >= 1 && jjjjmm % 100 <= 12;
        }
        #endregion

        #region JJJJMM, JJMM, JJJJ-MM, JJJJ.MM

        /// <summary>
        /// "202403" --> "2024-03"
        /// </summary>
        public static string getJJJJ_MMForJJJJMM(string jjjjmm)
        {
            return GetJJJJ_MM(Convert.ToInt32(jjjjmm));
        }

        /// <summary>
        /// 202403 oder 2403 (JJMM) --> "2024-03"; ohne Monat (z.B. 200000) --> "".
        /// </summary>
        public static string GetJJJJ_MM(int jjjjmm)
        {
            if (jjjjmm < 10000)
                jjjjmm += 200000;
            if (!isMonatGueltig(jjjjmm))
                return "";
            return string.Format("{0}-{1:D2}", jjjjmm / 100, jjjjmm % 100);
        }

        /// <summary>
        /// "2024-03" --> 202403
        /// </summary>
        public static int GetJJJJMMFromJJJJ_MM(string jjjj_mm)
        {
            return Convert.ToInt32(jjjj_mm.Substring(0, 4)) * 100 + Convert.ToInt32(jjjj_mm.Substring(5, 2));
        }

        /// <summary>
        /// "2024.03" --> 2403
        /// </summary>
        public static int getJJMMFromJJJJpMM(string jjjjpmm)
        {
            return Convert.ToInt32(jjjjpmm.Replace(".", "")) - 200000;
        }

        /// <summary>
        /// 2403 --> 2024
        /// </summary>
        public static int getJJJJFromJJMM(int jjmm)
        {
            return jjmm / 100 + 2000;
        }

        /// <summary>
        /// Die letzten 6 Monate als JJMM, beginnend mit dem aktuellen Monat, z.B. im März 2024: 2403, 2402, ..., 2310.
        /// </summary>
        public static List<int> GetListOfLast6MonthOfJJMM()
        {
            List<int> result = new List<int>();
            DateTime monat = DateTime.Today;
            for (int i = 0; i < 6; i++)
            {
                result.Add(getYYMMFromDateTime(monat.AddMonths(-i)));
            }
            return result;
        }

        /// <summary>
        /// 15.03.2024 --> 2403
        /// </summary>
        public static short getYYMMFromDateTime(DateTime datum)
        {
            return (short)(datum.Year % 100 * 100 + datum.Month);
        }
        #endregion

        #region Datum jetzt

        /// <summary>
        /// z.B. "20240315"
        /// </summary>
        public static string getDateNowYYYYMMTT()
        {
            return DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
        }

        public static int getDateNowYYYYMMTTAsInt()
        {
            return getDateYYYYMMTT(DateTime.Now);
        }

        /// <summary>
        /// z.B. "202403"
        /// </summary>
        public static string getDateNowYYYYMM()
        {
            return DateTime.Now.ToString("yyyyMM", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// z.B. "2024.03" (Versorgungsmonat)
        /// </summary>
        public static string GetDateNowYYYYpMM()
        {
            return DateTime.Now.ToString("yyyy.MM", CultureInfo.InvariantCulture);
        }

        public static string getTimeInMilliSecSince1970()
        {
            return ((long)(DateTime.UtcNow - UNIX_NULLPUNKT).TotalMilliseconds).ToString();
        }

        public static long getUnixTimeInSekundenForNow()
        {
            return getUnixTimestampFromDateTimeInSekunden(DateTime.Now);
        }

        /// <summary>
        /// Kleinster Wert einer SQL smalldatetime-Spalte (01.01.1900).
        /// </summary>
        public static DateTime SqlSmallDateTimeZero
        {
            get { return new DateTime(1900, 1, 1); }
        }
        #endregion

        #region Datumsformen

        /// <summary>
        /// 20240315 --> 15.03.2024; ein ungültiges Datum wirft ArgumentOutOfRangeException.
        /// </summary>
        public static DateTime getDateTimeFromYYYYMMDD(int yyyymmdd)
        {
            return new DateTime(yyyymmdd / 10000, yyyymmdd / 100 % 100, yyyymmdd % 100);
        }

        public static int getDateYYYYMMTT(DateTime datum)
        {
            return datum.Year * 10000 + datum.Month * 100 + datum.Day;
        }

        public static int getYYYYMMDDFromDateTime(DateTime datum)
        {
            return getDateYYYYMMTT(datum);
        }

        /// <summary>
        /// 15.03.2024 --> "15.03.2024"
        /// </summary>
        public static string getDDpMMpYYYY(DateTime datum)
        {
            return datum.ToString(DDpMMpYYYY, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// "15.03.2024" (auch mit Uhrzeit "15.03.2024 11:00:00") --> DateTime. Null oder leer liefert den 01.01.1753
        /// (SqlDateTime.MinValue, "kein Datum" wie beim Server); ein anderes Format wirft FormatException.
        /// </summary>
        public static DateTime getDateTimeFromDDpMMpYYYY(string ddpmmpyyyy)
        {
            if (string.IsNullOrEmpty(ddpmmpyyyy))
                return SqlDateTime.MinValue.Value;
            return DateTime.ParseExact(ddpmmpyyyy.Trim(), new[] { DDpMMpYYYY, APOARCHIV_DATETIME_FORMAT },
                                       CultureInfo.InvariantCulture, DateTimeStyles.None);
        }

        public static DateTime getDateTimeForDDpMMpJJJJ(string ddpmmpjjjj)
        {
            return getDateTimeFromDDpMMpYYYY(ddpmmpjjjj);
        }

        /// <summary>
        /// "15.03.2024 11:01:00" --> DateTime; null oder leer wie bei getDateTimeFromDDpMMpYYYY.
        /// </summary>
        public static DateTime getDateTimeFromDDpMMpYYYYleerHHsMMsSS(string ddpmmpyyyyleerhhsmmsss)
        {
            if (string.IsNullOrEmpty(ddpmmpyyyyleerhhsmmsss))
                return SqlDateTime.MinValue.Value;
            return DateTime.ParseExact(ddpmmpyyyyleerhhsmmsss.Trim(), APOARCHIV_DATETIME_FORMAT, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// DateTime --> "15.03.2024 11:01:00"; zurück mit getApoarchivDateTimeFromString.
        /// </summary>
        public static string getApoarchivDateTimeAsString(DateTime datum)
        {
            return datum.ToString(APOARCHIV_DATETIME_FORMAT, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// "15.03.2024 11:01:00" --> DateTime. Null oder leer (z.B. das noch nicht gesetzte storingDate eines neuen
        /// Dokumentes) liefert den 01.01.1753, der sich in eine SQL-datetime-Spalte schreiben lässt.
        /// </summary>
        public static DateTime getApoarchivDateTimeFromString(string datum)
        {
            return getDateTimeFromDDpMMpYYYYleerHHsMMsSS(datum);
        }

        /// <summary>
        /// Geburtsdatum --> "15.03.1985" (AkteAdresse.geburtstag, zurück mit getDateTimeForDDpMMpJJJJ).
        /// </summary>
        public static string getApoarchivBirthDateTimeAsString(DateTime datum)
        {
            return getDDpMMpYYYY(datum);
        }

        /// <summary>
        /// Lokale Zeit --> Sekunden seit 01.01.1970 UTC; zurück mit getDateTimeFromUnixFromSekunden.
        /// </summary>
        public static long getUnixTimestampFromDateTimeInSekunden(DateTime datum)
        {
            return (long)(datum.ToUniversalTime() - UNIX_NULLPUNKT).TotalSeconds;
        }

        /// <summary>
        /// Sekunden seit 01.01.1970 UTC --> lokale Zeit.
        /// </summary>
        public static DateTime getDateTimeFromUnixFromSekunden(long sekunden)
        {
            return UNIX_NULLPUNKT.AddSeconds(sekunden).ToLocalTime();
        }
        #endregion

        #region Bilder

        /// <summary>
        /// Der Stream bleibt offen, solange die Bitmap lebt (GDI+ liest daraus nach).
        /// </summary>
        public static Bitmap getBitmapFromBytes(byte[] bytes)
        {
            return new Bitmap(new MemoryStream(bytes));
        }

        /// <summary>
        /// Bitmap als PNG (verlustfrei).
        /// </summary>
        public static byte[] BitmapToByteArray(Bitmap bitmap)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                bitmap.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Bitmap als JPG mit der Qualität 0..100.
        /// </summary>
        public static byte[] GetJPGImageAsByteArray(Bitmap bitmap, int qualitaet)
        {
            ImageCodecInfo jpgEncoder = ImageCodecInfo.GetImageEncoders().First(codec => codec.FormatID == ImageFormat.Jpeg.Guid);
            using (EncoderParameters parameter = new EncoderParameters(1))
            using (MemoryStream ms = new MemoryStream())
            {
                parameter.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)qualitaet);
                bitmap.Save(ms, jpgEncoder, parameter);
                return ms.ToArray();
            }
        }
        #endregion

        #region Sonstiges

        /// <summary>
        /// Schlüsselinfo (2 = 2K-, 4 = 4K-RSA-Schlüssel) der Images eines Abrechnungsmonats: der mit RSA verschlüsselte
        /// AES-Schlüssel (ApoIK.dat im Verzeichnis) ist so lang wie der RSA-Modulus, 256 Byte bei 2048 Bit, 512 Byte bei 4096 Bit.
        /// </summary>
        public static int GetKeyInfoFromFileSystem(string verzeichnis)
        {
            string keyDatei = Directory.GetFiles(verzeichnis, "*.dat")[0];
            return (int)(new FileInfo(keyDatei).Length * 8 / 1024);
        }

        /// <summary>
        /// Schreibt eine Exception ins Log; sie wird nicht weitergeworfen.
        /// </summary>
        public static void doFehlerLog(string klassenName, string methodenName, Exception exception)
        {
            Log.getInstance().error(klassenName, "Exception bei Methode: " + methodenName + "()", exception);
        }

        /// <summary>
        /// Schreibt den Text in das Statusfeld und zeichnet die Statusleiste sofort neu.
        /// </summary>
        public static void setStatusBar(DevExpress.XtraBars.Ribbon.RibbonStatusBar statusBar, DevExpress.XtraBars.BarStaticItem barStaticItem, string text)
        {
            barStaticItem.Caption = text;
            statusBar.Refresh();
        }

        public static byte[] UnZIP(byte[] zipedData)
        {
            return CryptoLib.Tools.UnZIP(zipedData);
        }

        public static string UnZipAsStringDataDefault(string pathFilename)
        {
            return CryptoLib.Tools.UnZipAsStringDataDefault(pathFilename);
        }
        #endregion
    }
}

/*
 * Holds one position of a prescription and keeps it in the PerseusPositionsdaten table of the
 * single catalog returned by getConnectionForCatalogEREZEPT, with no split by year. Save replaces
 * one position by running DeleteStelle and then Insert, while Delete removes every position of the
 * prescription. Each method opens and closes its own connection, and every failure is logged and
 * rethrown. The sixteen properties are exactly the columns Insert writes, and abgabedatum also has
 * a date-only XML form.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Xml.Serialization;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects.ERezept.DTOs {
    // PerseusPositionsdaten relevant für SRV-Export

    public class PerseusPositionsdaten {

        /// <summary>
        /// The SQL here names the table directly, so renaming this constant alone changes neither
        /// statement.
        /// </summary>
        public const string TABLENAME = "PerseusPositionsdaten";

        //Key ERezeptId|STELLE
        //ERezeptId aus ERezepte

        public string eRezeptId { get; set; }                // Table ERezepte..ERezept

        /// <summary>
        /// Together with eRezeptId it selects the row in DeleteStelle; sent as TinyInt, so only
        /// values 0 to 255 fit.
        /// </summary>
        public int stelle { get; set; }                      // EZP/WAH/T4/T5/OMT/NNN - TMP/POS/NE2/WPS/ART
        /// <summary>
        /// Kept out of XML; AbgabedatumAsString carries the value instead.
        /// </summary>
        [XmlIgnore]
        public DateTime abgabedatum { get; set; }            // EZP/WAH/ART

        public int kostentragerIK { get; set; }              // TMP/NNN
        public int abrechnungsKennzeichen { get; set; }      // EZP/WAH

        public long aporabatt { get; set; }                  // TMP
        public int artikelkennzeichen { get; set; }          // ART
        public long aufzahlung { get; set; }                 // ART
        public int chargenNr { get; set; }                   // ART
        public int chargenPos { get; set; }                  // ART
        public long eigenbeteiligung { get; set; }           // EZP

        public bool isPackungsstatistikRelevant { get; set; }     // ART
        public bool isProduktabgabe { get; set; }                 // ART
        public bool isSonderkennzeichen { get; set; }             // ART
        public bool isSprStBedarf { get; set; }                   // ART
        public bool isZusatzdatenVorhanden { get; set; }          // ART


        /// <summary>
        /// Writes yyyy-MM-dd only, so the time of day is dropped; reading uses DateTime.Parse in
        /// the current culture and throws on null or unparsable text.
        /// </summary>
        [XmlElement("abgabedatum")]
        public string AbgabedatumAsString {
            get { return this.abgabedatum.ToString("yyyy-MM-dd"); }
            set { this.abgabedatum = DateTime.Parse(value); }
        }

        /// <summary>
        /// Properties keep their defaults: null id, zeros, false flags and DateTime.MinValue for
        /// abgabedatum.
        /// </summary>
        public PerseusPositionsdaten() {
            // Empty Constructor required for the Serialization in PerseusPositionsdatenSerializer 
        }

        /// <summary>
        /// Sets all sixteen properties, in the same order as the INSERT columns; no value is
        /// checked here.
        /// </summary>
        public PerseusPositionsdaten(string eRezeptId,
                               int stelle,
                               DateTime abgabedatum,
                               int kostentragerIK,
                               int abrechnungsKennzeichen,
                               long aporabatt,
                               int artikelkennzeichen,
                               long aufzahlung,
                               int chargenNr,
                               int chargenPos,
                               long eigenbeteiligung,
                               bool isPackungsstatistikRelevant,
                               bool isProduktabgabe,
                               bool isSonderkennzeichen,
                               bool isSprStBedarf,
                               bool isZusatzdatenVorhanden
                               ) {
            this.eRezeptId = eRezeptId;
            this.stelle = stelle;
            this.abgabedatum = abgabedatum;
            this.kostentragerIK = kostentragerIK;
            this.abrechnungsKennzeichen = abrechnungsKennzeichen;
            this.aporabatt = aporabatt;
            this.artikelkennzeichen = artikelkennzeichen;
            this.aufzahlung = aufzahlung;
            this.chargenNr = chargenNr;
            this.chargenPos = chargenPos;
            this.eigenbeteiligung = eigenbeteiligung;
            this.isPackungsstatistikRelevant = isPackungsstatistikRelevant;
            this.isProduktabgabe = isProduktabgabe;
            this.isSonderkennzeichen = isSonderkennzeichen;
            this.isSprStBedarf = isSprStBedarf;
            this.isZusatzdatenVorhanden = isZusatzdatenVorhanden;
        }

        /// <summary>
        /// Lists the same sixteen fields for logging; abgabedatum uses the culture-dependent
        /// default format.
        /// </summary>
        public override string ToString() {
            return "PerseusPositionsdaten [" +
                   "eRezeptId=" + this.eRezeptId +
                   ", stelle=" + this.stelle +
                   ", abgabedatum=" + this.abgabedatum.ToString() +

                   ", kostentragerIK=" + this.kostentragerIK +
                   ", abrechnungsKennzeichen=" + this.abrechnungsKennzeichen +

                   ", aporabatt=" + this.aporabatt +
                   ", artikelkennzeichen=" + this.artikelkennzeichen +
                   ", aufzahlung=" + this.aufzahlung +
                   ", chargenNr=" + this.chargenNr +
                   ", chargenPos=" + this.chargenPos +
                   ", eigenbeteiligung=" + this.eigenbeteiligung +

                   ", isPackungsstatistikRelevant=" + this.isPackungsstatistikRelevant +
                   ", isProduktabgabe=" + this.isProduktabgabe +
                   ", isSonderkennzeichen=" + this.isSonderkennzeichen +
                   ", isSprStBedarf=" + this.isSprStBedarf +
                   ", isZusatzdatenVorhanden=" + this.isZusatzdatenVorhanden +

                   "]";
        }


        /// <summary>
        /// Deletes by ERezeptId and stelle first, so only this position is replaced and the other
        /// positions of the prescription are kept. The delete and the insert use separate
        /// connections and no transaction, so a failed insert leaves this position with no row.
        /// </summary>
        public void Save() {
            DeleteStelle();
            Insert();
        }

        /// <summary>
        /// Deletes only the row matching eRezeptId and stelle, leaving the prescription's other
        /// positions; a missing row deletes nothing, so a first Save behaves like any later one.
        /// </summary>
        private void DeleteStelle() {
            SqlConnection con = null;
            try {
                con = DBWork.getConnectionForCatalogEREZEPT();
                SqlCommand sqlCommand = con.CreateCommand();
                con.Open();
                sqlCommand.CommandText = "DELETE FROM PerseusPositionsdaten WHERE ERezeptId = @eRezeptId AND Stelle = @stelle";
                sqlCommand.Parameters.Add("@eRezeptId", SqlDbType.VarChar, 22);
                sqlCommand.Parameters.Add("@stelle", SqlDbType.TinyInt);
                sqlCommand.Parameters["@eRezeptId"].Value = this.eRezeptId;
                sqlCommand.Parameters["@stelle"].Value = this.stelle;
                // Prepare works because the VarChar parameter was given its size of 22 above.
                sqlCommand.Prepare();
                sqlCommand.ExecuteNonQuery();
            } catch (Exception e) {
                Log.getInstance().error(this, "Exception bei Methode: DeleteStelle()", e);
                throw;
            } finally {
                if (con != null) {
                    con.Close();
                    con.Dispose();
                }
            }
        }

        /// <summary>
        /// Removes every position of this prescription in one statement, using eRezeptId alone; all
        /// other properties are ignored.
        /// </summary>
        public void Delete() {
            SqlConnection con = null;
            SqlCommand sqlCommand = null;
            try {
                con = DBWork.getConnectionForCatalogEREZEPT();
                sqlCommand = con.CreateCommand();

                con.Open();

                sqlCommand.CommandText = "DELETE FROM PerseusPositionsdaten WHERE ERezeptId = @eRezeptId";

                sqlCommand.Parameters.Add("@eRezeptId", SqlDbType.VarChar, 22);
                sqlCommand.Parameters["@eRezeptId"].Value = this.eRezeptId;

                sqlCommand.Prepare();

                sqlCommand.ExecuteNonQuery();

            } catch (Exception e) {
                Log.getInstance().error(this, "Exception bei Methode: Delete()", e);
                throw;
            } finally {
                if (con != null) {
                    con.Close();
                    con.Dispose();
                }
            }
        }

        /// <summary>
        /// Adds one row without deleting first; called on its own it can add a second row for the
        /// same position unless the table's keys reject it.
        /// </summary>
        public void Insert() {
            SqlConnection con = null;
            try {

                con = DBWork.getConnectionForCatalogEREZEPT();
                con.Open();

                SqlCommand sqlCommand = con.CreateCommand();
                // Allows up to 240 seconds instead of the 30-second default.
                sqlCommand.CommandTimeout = 240;

                // No column list is given, so values fill columns by position; this order must
                // match the table definition.
                sqlCommand.CommandText = "INSERT INTO PerseusPositionsdaten VALUES (" +
                    "@ERezeptId, @Stelle, @Abgabedatum, @KostentraegerIK, @AbrechnungsKennzeichen, @ApoRabatt, @ArtikelKennzeichen, @Aufzahlung, @ChargenNr, @ChargenPos, @Eigenbeteiligung, @PackungsstatistikRelevant, @Produktabgabe, @Sonderkennzeichen, @SprStBedarf, @ZusatzdatenVorhanden)";

                sqlCommand.Parameters.Add("@ERezeptId", SqlDbType.VarChar, 22);
                sqlCommand.Parameters.Add("@Stelle", SqlDbType.TinyInt);
                sqlCommand.Parameters.Add("@Abgabedatum", SqlDbType.DateTime);
                sqlCommand.Parameters.Add("@KostentraegerIK", SqlDbType.Int);
                sqlCommand.Parameters.Add("@AbrechnungsKennzeichen", SqlDbType.Int);
                sqlCommand.Parameters.Add("@ApoRabatt", SqlDbType.BigInt);
                sqlCommand.Parameters.Add("@ArtikelKennzeichen", SqlDbType.Int);
                sqlCommand.Parameters.Add("@Aufzahlung", SqlDbType.BigInt);
                sqlCommand.Parameters.Add("@ChargenNr", SqlDbType.Int);
                sqlCommand.Parameters.Add("@ChargenPos", SqlDbType.Int);
                sqlCommand.Parameters.Add("@Eigenbeteiligung", SqlDbType.BigInt);
                sqlCommand.Parameters.Add("@PackungsstatistikRelevant", SqlDbType.Bit);
                sqlCommand.Parameters.Add("@Produktabgabe", SqlDbType.Bit);
                sqlCommand.Parameters.Add("@Sonderkennzeichen", SqlDbType.Bit);
                sqlCommand.Parameters.Add("@SprStBedarf", SqlDbType.Bit);
                sqlCommand.Parameters.Add("@ZusatzdatenVorhanden", SqlDbType.Bit);

                // Values are bound by parameter name, so these lines can be reordered freely; only
                // the VALUES order above is tied to the table.
                sqlCommand.Parameters["@ERezeptId"].Value = this.eRezeptId;
                sqlCommand.Parameters["@Stelle"].Value = this.stelle;
                // SqlDbType.DateTime accepts nothing before the year 1753, so an unset abgabedatum
                // (DateTime.MinValue) makes the insert fail.
                sqlCommand.Parameters["@Abgabedatum"].Value = this.abgabedatum;
                sqlCommand.Parameters["@KostentraegerIK"].Value = this.kostentragerIK;
                sqlCommand.Parameters["@AbrechnungsKennzeichen"].Value = this.abrechnungsKennzeichen;
                sqlCommand.Parameters["@ApoRabatt"].Value = this.aporabatt;
                sqlCommand.Parameters["@ArtikelKennzeichen"].Value = this.artikelkennzeichen;
                sqlCommand.Parameters["@Aufzahlung"].Value = this.aufzahlung;
                sqlCommand.Parameters["@ChargenNr"].Value = this.chargenNr;
                sqlCommand.Parameters["@ChargenPos"].Value = this.chargenPos;
                sqlCommand.Parameters["@Eigenbeteiligung"].Value = this.eigenbeteiligung;
                sqlCommand.Parameters["@PackungsstatistikRelevant"].Value = this.isPackungsstatistikRelevant;
                sqlCommand.Parameters["@Produktabgabe"].Value = this.isProduktabgabe;
                sqlCommand.Parameters["@Sonderkennzeichen"].Value = this.isSonderkennzeichen;
                sqlCommand.Parameters["@SprStBedarf"].Value = this.isSprStBedarf;
                sqlCommand.Parameters["@ZusatzdatenVorhanden"].Value = this.isZusatzdatenVorhanden;

                sqlCommand.Prepare();

                sqlCommand.ExecuteNonQuery();

            } catch (Exception e) {
                // Logged with this instance and rethrown; finally closes the connection whether or
                // not the insert succeeded.
                Log.getInstance().error(this, "Fehler beim INSERT EREZEPT..PerseusPositionsdaten.", e);
                throw;
            } finally {
                if (con != null) {
                    con.Close();
                    con.Dispose();
                }
            }
        }
    }
}

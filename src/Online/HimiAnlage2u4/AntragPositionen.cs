/*
 * Carries one HIMIAntragPos line for Anlage 2 or Anlage 4 as an XML-serialisable record and stores
 * it in the AntragPositionen table of the STAMM catalog. One constructor builds it from a
 * HIMIAntragKopf and a HIMIAntragPos, turning the date into a string and euro amounts into cents.
 * The other takes raw column values and is used when rows are read back. insert, delete,
 * TruncateTable and GetAlleDerLetzten30TageForId each open their own DBWork connection and close
 * it in finally. Each logs and rethrows any exception, so callers must handle database errors
 * themselves.
 */
using De.BradeFen.DBCoreLib;
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.Online.HimiAnlage2u4
{
    /// <summary>
    /// XmlSerializer writes the public fields under element names that match the field names. It
    /// needs the parameterless constructor below to create instances when reading XML.
    /// </summary>
    [XmlRoot("AntragPositionen")]
    public class AntragPositionen
    {
        /// <summary>
        /// These are the values for typeOfAnlage. delete matches a row only when both Id and this
        /// type agree, while the 30-day query selects by Id alone and can return rows of both
        /// types.
        /// </summary>
        public const Byte TYPE_OF_ANLAGE_2 = 2;
        public const Byte TYPE_OF_ANLAGE_4 = 4;
        /// <summary>
        /// The id is not unique per row: several positions can share one id, which is why the query
        /// returns a list and why delete removes every row with this id and type at once.
        /// </summary>
        [XmlElement("id")]
        public Int64 id;
        [XmlElement("typeOfAnlage")]
        public Byte typeOfAnlage;   /// Typ der Anlage
        [XmlElement("apoIK")]
        public Int32 apoIK;
        [XmlElement("antragNr")]
        public Int32 antragNr;      // AntragNr
        [XmlElement("lfdNr")]
        public Int32 lfdNr;         // lfdNr
        [XmlElement("antragDatumAsString")]
        public String antragDatumAsString;       // AntragDatum
        [XmlElement("artikelNr")]
        public String artikelNr;
        [XmlElement("artikelNrExt")]
        public String artikelNrExt; // besondere Artikelnummer
        [XmlElement("anzahlAntrag")]
        public Int32 anzahlAntrag;  //AnzahlAntrag
        [XmlElement("einheitAntrag")]
        public Int32 einheitAntrag; //EinheitAntrag
        [XmlElement("anzahlErteilt")]
        public Int32 anzahlErteilt; //AnzahlErteilt
        [XmlElement("einheitErteilt")]
        public Int32 einheitErteilt; //EinheitErteilt
        [XmlElement("anzahl")]
        public Int32 anzahl;        //Anzahl
        [XmlElement("einheit")]
        public Int32 einheit;       //Einheit
        [XmlElement("preisNetto")]
        public Int32 preisNetto;        //PreisNetto in Cent
        /// <summary>
        /// The conversion constructor fills this from the total gross price passed in, not from a
        /// price on the HIMIAntragPos.
        /// </summary>
        [XmlElement("preisBrutto")]
        public Int32 preisBrutto;       //PreisBrutto in Cent :)
        [XmlElement("mengenEinheit")]
        public String mengenEinheit;     //Mengeneinheit wenn vorhanden
        [XmlElement("isPG51")]
        public Boolean isPG51 = false;
        /// <summary>
        /// This holds Unix time in seconds and is filled only when a row is read back. insert does
        /// not write it and lets SQL Server stamp getDate() instead. The conversion constructor
        /// leaves it at 0.
        /// </summary>
        [XmlElement("lastChangeDate")]
        public Int64 lastChangeDate;

        /// <summary>
        /// Zum erzeugen eines validen Objektes mit Default-Werten
        /// </summary>
        public AntragPositionen()
        {
        }

        /// <summary>
        /// Copies ApoIK from the header and the remaining values from the position. AntragDatum is
        /// formatted through Tools.getDDpMMpYYYY, and euro amounts go through Tools.CentFromEuro
        /// into the int cent fields. Both himiAntragKopf and pos are dereferenced directly, so
        /// neither may be null.
        /// </summary>
        public AntragPositionen(Int64 id, Byte typeOfAnlage, HIMIAntragKopf himiAntragKopf, HIMIAntragPos pos, Double gesamtPreisBruttoOhneBeruecksichtigungDerBeihilfe)
        {
            this.id = id;
            this.typeOfAnlage = typeOfAnlage;
            this.apoIK = himiAntragKopf.ApoIK;
            this.antragNr = pos.AntragNr;
            this.lfdNr = pos.LfdNr;
            this.antragDatumAsString = Tools.getDDpMMpYYYY(pos.AntragDatum);
            this.artikelNr = pos.ArtikelNr;
            this.artikelNrExt = pos.ArtikelNrExt;
            this.anzahlAntrag = pos.AnzahlAntrag;
            this.einheitAntrag = pos.EinheitAntrag;
            this.anzahlErteilt = pos.AnzahlErteilt;
            this.einheitErteilt = pos.EinheitErteilt;
            this.anzahl = pos.Anzahl;
            this.einheit = pos.Einheit;
            this.preisNetto = Tools.CentFromEuro(pos.PreisNetto);
            this.preisBrutto = Tools.CentFromEuro(gesamtPreisBruttoOhneBeruecksichtigungDerBeihilfe);
            this.mengenEinheit = pos.MengenEinheit;
            this.isPG51 = pos.IsPG51;

            // Null strings become empty so that insert never sets a null parameter Value, which
            // SqlClient treats as a parameter that was not supplied.
            if (this.artikelNr == null) this.artikelNr = "";
            if (this.artikelNrExt == null) this.artikelNrExt = "";
            if (this.mengenEinheit == null) this.mengenEinheit = "";
            if (this.antragDatumAsString == null) this.antragDatumAsString = "";
        }

        /// <summary>
        /// Takes every column value as it is, including lastChangeDate in Unix seconds. Unlike the
        /// other constructor, it does not replace null strings. GetAlleDerLetzten30TageForId calls
        /// it once per row read.
        /// </summary>
        public AntragPositionen(Int64 id, Byte typeOfAnlage, Int32 apoIK, Int32 antragNr, Int32 lfdNr, String antragDatumAsString, String artikelNr, String artikelNrExt, Int32 anzahlAntrag, Int32 einheitAntrag, Int32 anzahlErteilt, Int32 einheitErteilt, Int32 anzahl, Int32 einheit, Int32 preisNetto, Int32 preisBrutto, String mengenEinheit, Boolean isPG51, Int64 lastChangeDate)
        {
            this.id = id;
            this.typeOfAnlage = typeOfAnlage;
            this.apoIK = apoIK;
            this.antragNr = antragNr;
            this.lfdNr = lfdNr;
            this.antragDatumAsString = antragDatumAsString;
            this.artikelNr = artikelNr;
            this.artikelNrExt = artikelNrExt;
            this.anzahlAntrag = anzahlAntrag;
            this.einheitAntrag = einheitAntrag;
            this.anzahlErteilt = anzahlErteilt;
            this.einheitErteilt = einheitErteilt;
            this.anzahl = anzahl;
            this.einheit = einheit;
            this.preisNetto = preisNetto;
            this.preisBrutto = preisBrutto;
            this.mengenEinheit = mengenEinheit;
            this.isPG51 = isPG51;
            this.lastChangeDate = lastChangeDate;
        }

        /// <summary>
        /// Writes this position as one new row. The VALUES list names no columns, so the table's
        /// column order must match this parameter order. The last column receives getDate() as
        /// LastChangeDate.
        /// </summary>
        public void insert()
        {
            Log.getInstance().info(this, "stamm..AntragPositionen - Insert Into DB ...");

            System.Data.SqlClient.SqlConnection sqlConnection = null;
            try
            {
                sqlConnection = DBWork.getConnectionForCatalogSTAMM();
                sqlConnection.Open();
                System.Data.SqlClient.SqlCommand sqlCommand = sqlConnection.CreateCommand();
                // The command may run for up to 240 seconds before it times out, instead of the
                // SqlClient default of 30.
                sqlCommand.CommandTimeout = 240;
                sqlCommand.CommandText = "INSERT INTO stamm..AntragPositionen VALUES (@id, @typeOfAnlage, @apoIK, @antragNr, @lfdNr, "
                + " @antragDatumAsString, @artikelNr, @artikelNrExt, @anzahlAntrag, @einheitAntrag, @anzahlErteilt, @einheitErteilt, "
                + " @anzahl, @einheit, @preisNetto, @preisBrutto, @mengenEinheit, @isPG51, getDate())";

                // Prepare requires an explicit size on every VarChar parameter, so types and sizes
                // are declared before any value is assigned.
                sqlCommand.Parameters.Add("@id", System.Data.SqlDbType.BigInt);
                sqlCommand.Parameters.Add("@typeOfAnlage", System.Data.SqlDbType.TinyInt);
                sqlCommand.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                sqlCommand.Parameters.Add("@antragNr", System.Data.SqlDbType.Int);
                sqlCommand.Parameters.Add("@lfdNr", System.Data.SqlDbType.Int);
                sqlCommand.Parameters.Add("@antragDatumAsString", System.Data.SqlDbType.VarChar, 10);
                sqlCommand.Parameters.Add("@artikelNr", System.Data.SqlDbType.VarChar, 18);
                sqlCommand.Parameters.Add("@artikelNrExt", System.Data.SqlDbType.VarChar, 18);
                sqlCommand.Parameters.Add("@anzahlAntrag", System.Data.SqlDbType.Int);
                sqlCommand.Parameters.Add("@einheitAntrag", System.Data.SqlDbType.Int);
                sqlCommand.Parameters.Add("@anzahlErteilt", System.Data.SqlDbType.Int);
                sqlCommand.Parameters.Add("@einheitErteilt", System.Data.SqlDbType.Int);
                sqlCommand.Parameters.Add("@anzahl", System.Data.SqlDbType.Int);
                sqlCommand.Parameters.Add("@einheit", System.Data.SqlDbType.Int);
                sqlCommand.Parameters.Add("@preisNetto", System.Data.SqlDbType.Int);
                sqlCommand.Parameters.Add("@preisBrutto", System.Data.SqlDbType.Int);
                sqlCommand.Parameters.Add("@mengenEinheit", System.Data.SqlDbType.VarChar, 50);
                sqlCommand.Parameters.Add("@isPG51", System.Data.SqlDbType.Bit);

                sqlCommand.Parameters["@id"].Value = this.id;
                sqlCommand.Parameters["@typeOfAnlage"].Value = this.typeOfAnlage;
                sqlCommand.Parameters["@apoIK"].Value = this.apoIK;
                sqlCommand.Parameters["@antragNr"].Value = this.antragNr;
                sqlCommand.Parameters["@lfdNr"].Value = this.lfdNr;
                sqlCommand.Parameters["@antragDatumAsString"].Value = this.antragDatumAsString;
                sqlCommand.Parameters["@artikelNr"].Value = this.artikelNr;
                sqlCommand.Parameters["@artikelNrExt"].Value = this.artikelNrExt;
                sqlCommand.Parameters["@anzahlAntrag"].Value = this.anzahlAntrag;
                sqlCommand.Parameters["@einheitAntrag"].Value = this.einheitAntrag;
                sqlCommand.Parameters["@anzahlErteilt"].Value = this.anzahlErteilt;
                sqlCommand.Parameters["@einheitErteilt"].Value = this.einheitErteilt;
                sqlCommand.Parameters["@anzahl"].Value = this.anzahl;
                sqlCommand.Parameters["@einheit"].Value = this.einheit;
                sqlCommand.Parameters["@preisNetto"].Value = this.preisNetto;
                sqlCommand.Parameters["@preisBrutto"].Value = this.preisBrutto;
                sqlCommand.Parameters["@mengenEinheit"].Value = this.mengenEinheit;
                sqlCommand.Parameters["@isPG51"].Value = this.isPG51;

                sqlCommand.Prepare();
                sqlCommand.ExecuteNonQuery();

                Log.getInstance().info(this, "Insert erfolgreich!");
            }
            catch (Exception ex)
            {
                Log.getInstance().error(this, "Fehler beim INSERT stamm..AntragPositionen.", ex);
                // A bare throw rethrows with the original stack trace after logging, so the caller
                // still sees the failure.
                throw;
            }
            finally
            {
                // The connection is still null if DBWork or the connection itself failed. Closing
                // it in finally releases it even when ExecuteNonQuery throws.
                if (sqlConnection != null)
                {
                    sqlConnection.Close();
                    sqlConnection.Dispose();
                }
            }
        }

        /// <summary>
        /// Removes every row whose Id and TypeOfAnlage equal this object's, regardless of antragNr
        /// or lfdNr, so all positions stored under that id and type go at once. If no row matches,
        /// nothing changes and no error is raised.
        /// </summary>
        public void delete()
        {
            System.Data.SqlClient.SqlConnection sqlConnection = null;
            System.Data.SqlClient.SqlCommand sqlCommand = null;
            try
            {
                sqlConnection = DBWork.getConnectionForCatalogSTAMM();
                sqlCommand = sqlConnection.CreateCommand();
                sqlConnection.Open();
                sqlCommand.CommandText = "DELETE FROM stamm..AntragPositionen WHERE Id = @id AND TypeOfAnlage = @typeOfAnlage";
                sqlCommand.Parameters.Add("@id", System.Data.SqlDbType.BigInt);
                // The Byte value is sent as Int here, while insert declares TinyInt; the number
                // itself is unchanged.
                sqlCommand.Parameters.Add("@typeOfAnlage", System.Data.SqlDbType.Int);
                sqlCommand.Parameters["@id"].Value = this.id;
                sqlCommand.Parameters["@typeOfAnlage"].Value = this.typeOfAnlage;
                sqlCommand.Prepare();
                sqlCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Log.getInstance().error(this, "Exception bei Methode: delete():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (sqlConnection != null)
                {
                    sqlConnection.Close();
                    sqlConnection.Dispose();
                }
            }
        }

        /// <summary>
        /// Empties the whole table for every id and type. The table name has no stamm.. prefix, so
        /// it is resolved in whatever database the DBWork connection opens in.
        /// </summary>
        public static void TruncateTable()
        {
            System.Data.SqlClient.SqlConnection sqlConnection = null;
            System.Data.SqlClient.SqlCommand sqlCommand = null;
            try
            {
                sqlConnection = DBWork.getConnectionForCatalogSTAMM();
                sqlCommand = sqlConnection.CreateCommand();
                sqlConnection.Open();
                sqlCommand.CommandText = "TRUNCATE TABLE AntragPositionen";
                sqlCommand.Prepare();
                sqlCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // The method is static and has no this, so the class name is passed to the logger
                // as a string.
                Log.getInstance().error("AntragPositionen", "Exception bei Methode: TRUNCATE():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (sqlConnection != null)
                {
                    sqlConnection.Close();
                    sqlConnection.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns the positions for id whose LastChangeDate lies within 30 days before the call,
        /// newest first. An id without such rows yields an empty list. In T-SQL, getDate() - 30
        /// subtracts 30 days and keeps the time of day. A row changed 30 days and one hour before
        /// the call is therefore excluded, while one changed 29 days before is included.
        /// </summary>
        public static List<AntragPositionen> GetAlleDerLetzten30TageForId(Int64 id)
        {
            System.Data.SqlClient.SqlConnection sqlConnection = null;
            System.Data.SqlClient.SqlCommand sqlCommand = null;
            List<AntragPositionen> retVal = new List<AntragPositionen>();
            System.Data.SqlClient.SqlDataReader sqlDataReader = null;
            try
            {
                sqlConnection = DBWork.getConnectionForCatalogSTAMM();
                sqlCommand = sqlConnection.CreateCommand();
                sqlConnection.Open();

                sqlCommand.CommandText = "SELECT * FROM stamm..AntragPositionen WHERE Id = @id AND LastChangeDate >= (getDate() -30) Order By LastChangeDate DESC";
                sqlCommand.Parameters.Add("@id", System.Data.SqlDbType.BigInt);
                sqlCommand.Parameters["@id"].Value = id;
                sqlCommand.Prepare();
                sqlDataReader = sqlCommand.ExecuteReader();

                // Column positions are looked up by name once, before the loop. A missing or
                // renamed column throws IndexOutOfRangeException here, before any row is read.
                int ordinalId = sqlDataReader.GetOrdinal("Id");
                int ordinalTypeOfAnlage = sqlDataReader.GetOrdinal("TypeOfAnlage");
                int ordinalApoIK = sqlDataReader.GetOrdinal("ApoIK");
                int ordinalAntragNr = sqlDataReader.GetOrdinal("AntragNr");
                int ordinalLfdNr = sqlDataReader.GetOrdinal("LfdNr");
                int ordinalAntragDatumAsString = sqlDataReader.GetOrdinal("AntragDatumAsString");
                int ordinalArtikelNr = sqlDataReader.GetOrdinal("ArtikelNr");
                int ordinalArtikelNrExt = sqlDataReader.GetOrdinal("ArtikelNrExt");
                int ordinalAnzahlAntrag = sqlDataReader.GetOrdinal("AnzahlAntrag");
                int ordinalEinheitAntrag = sqlDataReader.GetOrdinal("EinheitAntrag");
                int ordinalAnzahlErteilt = sqlDataReader.GetOrdinal("AnzahlErteilt");
                int ordinalEinheitErteilt = sqlDataReader.GetOrdinal("EinheitErteilt");
                int ordinalAnzahl = sqlDataReader.GetOrdinal("Anzahl");
                int ordinalEinheit = sqlDataReader.GetOrdinal("Einheit");
                int ordinalPreisNetto = sqlDataReader.GetOrdinal("PreisNetto");
                int ordinalPreisBrutto = sqlDataReader.GetOrdinal("PreisBrutto");
                int ordinalMengenEinheit = sqlDataReader.GetOrdinal("MengenEinheit");
                int ordinalIsPG51 = sqlDataReader.GetOrdinal("isPG51");
                int ordinalLastChangeDate = sqlDataReader.GetOrdinal("LastChangeDate");

                while (sqlDataReader.Read())
                {
                    // The typed getters need non-NULL values of matching SQL types, for example
                    // TinyInt for TypeOfAnlage and Bit for isPG51. A NULL in any column throws
                    // SqlNullValueException and ends the whole read. LastChangeDate is converted
                    // to Unix seconds to fit the Int64 field.
                    AntragPositionen antragPositionen = new AntragPositionen(
                        sqlDataReader.GetInt64(ordinalId),
                        sqlDataReader.GetByte(ordinalTypeOfAnlage),
                        sqlDataReader.GetInt32(ordinalApoIK),
                        sqlDataReader.GetInt32(ordinalAntragNr),
                        sqlDataReader.GetInt32(ordinalLfdNr),
                        sqlDataReader.GetString(ordinalAntragDatumAsString),
                        sqlDataReader.GetString(ordinalArtikelNr),
                        sqlDataReader.GetString(ordinalArtikelNrExt),
                        sqlDataReader.GetInt32(ordinalAnzahlAntrag),
                        sqlDataReader.GetInt32(ordinalEinheitAntrag),
                        sqlDataReader.GetInt32(ordinalAnzahlErteilt),
                        sqlDataReader.GetInt32(ordinalEinheitErteilt),
                        sqlDataReader.GetInt32(ordinalAnzahl),
                        sqlDataReader.GetInt32(ordinalEinheit),
                        sqlDataReader.GetInt32(ordinalPreisNetto),
                        sqlDataReader.GetInt32(ordinalPreisBrutto),
                        sqlDataReader.GetString(ordinalMengenEinheit),
                        sqlDataReader.GetBoolean(ordinalIsPG51),
                        Tools.getUnixTimestampFromDateTimeInSekunden(sqlDataReader.GetDateTime(ordinalLastChangeDate))
                        );
                    retVal.Add(antragPositionen);
                }
                // Returning inside try still runs finally, which closes the reader and the
                // connection before the caller receives the list.
                return retVal;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("AntragPositionen", "Exception bei Methode: GetAlle():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                // The reader is closed before its connection, and each is checked for null in case
                // opening or executing failed earlier.
                if (sqlDataReader != null)
                {
                    sqlDataReader.Close();
                    sqlDataReader.Dispose();
                }
                if (sqlConnection != null)
                {
                    sqlConnection.Close();
                    sqlConnection.Dispose();
                }
            }
        }
    }
}

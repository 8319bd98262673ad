/*
 * Reads and writes rows of the PFLHIMI..HIMIAntragPos table as immutable position objects. Each
 * static reader or delete method gets a connection from DBWork, runs one parameterized statement
 * and turns each result row into a HIMIAntragPos through the Tools field readers.
 * getHIMIAntragPosAsObject is the exception: it hands its open connection back through the ref
 * argument instead of closing it. Inserts and updates go through a single private method that
 * takes its parameter definitions from getSqlCommandParameter and fills them from the instance
 * fields. Every method logs a failure through Log and rethrows it, so callers still see the
 * exception.
 */
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Windows.Forms;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects
{
   /// <summary>
   /// POJO Klasse für Anlage-3 Massenbestellung (HIMIAntragPos).
   /// </summary>
   public class HIMIAntragPos
   {
      /// <summary>
      /// Mode codes for doInsertUpdateAntragPos, which picks the INSERT or UPDATE text from them;
      /// both values fit into the byte parameter that method takes.
      /// </summary>
      private const int MODE_INSERT = 1;
      private const int MODE_UPDATE = 2;
      /// <summary>
      /// One field per table column; only the constructor assigns them and the properties below
      /// only read them, so an instance keeps its values once created.
      /// </summary>
      private int antragNr = 0;
      private int lfdNr = 0;
      /// <summary>
      /// If DateTime.MinValue is passed through the constructor, doInsertUpdateAntragPos writes
      /// NULL, because the value lies below the SQL Server datetime range.
      /// </summary>
      private DateTime antragDatum = DateTime.MinValue;
      private string artikelNr = "";
      private string artikelNrExt = "";
      private int anzahlAntrag = 0;
      private int einheitAntrag = 0;
      private int anzahlErteilt = 0;
      private int einheitErteilt = 0;
      private int anzahl = 0;
      private int einheit = 0;
      private double preisNetto = 0;
      private double preisBrutto = 0;
      private string mengenEinheit = "";
      private bool isPG51 = false;

      /// <summary>
      /// Copies every argument unchanged with no checks; the row readers below pass the column
      /// values in exactly this parameter order.
      /// </summary>
      public HIMIAntragPos(int antragNr, int lfdNr, DateTime antragDatum, string artikelNr, string artikelNrExt,
                                int anzahlAntrag, int einheitAntrag, int anzahlErteilt, int einheitErteilt, int anzahl, int einheit,
                                double preisNetto, double preisBrutto, string mengenEinheit, bool isPG51)
      {
         this.antragNr = antragNr;
         this.lfdNr = lfdNr;
         this.antragDatum = antragDatum;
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
      }

      #region Eigenschaften für Anlage-3
      /// <summary>
      /// Read-only accessors: to change a stored position, build a new instance with the new values
      /// and call DoUpdateAntragPos on it.
      /// </summary>
      public int AntragNr { get { return this.antragNr; } }
      public int LfdNr { get { return this.lfdNr; } }
      public DateTime AntragDatum { get { return this.antragDatum; } }
      public string ArtikelNr { get { return this.artikelNr; } }
      public string ArtikelNrExt { get { return this.artikelNrExt; } }
      public int AnzahlAntrag { get { return this.anzahlAntrag; } }
      public int EinheitAntrag { get { return this.einheitAntrag; } }
      public int AnzahlErteilt { get { return this.anzahlErteilt; } }
      public int EinheitErteilt { get { return this.einheitErteilt; } }
      public int Anzahl { get { return this.anzahl; } }
      public int Einheit { get { return this.einheit; } }
      public double PreisNetto { get { return this.preisNetto; } }
      public double PreisBrutto { get { return this.preisBrutto; } }
      public string MengenEinheit { get { return this.mengenEinheit; } }
      public bool IsPG51 { get { return this.isPG51; } }
      #endregion

      /// <summary>
      /// Liefert hier alle HIMIAntragPos der HIMIAntrag.
      /// </summary> 
      public static HIMIAntragPos[] getHIMIAntragPosAsObject(int antragNr, int lfdNr, ref SqlConnection con)
      {
         // Declared outside the try so the finally block can close the reader even when the query
         // throws.
         SqlDataReader dataReader = null;

         try
         {
            // The connection is stored in the caller's ref variable and left open after return;
            // this method closes only the reader, so the caller must close and dispose the
            // connection.
            con = DBWork.getConnectionForCatalogSTAMM();
            SqlCommand cmd = con.CreateCommand();
            con.Open();
            cmd.CommandText = "SELECT * FROM PFLHIMI..HIMIAntragPos WHERE AntragNr = @AntragNr AND LfdNr = @LfdNr";
            cmd.Prepare();
            cmd.Parameters.Add("@AntragNr", SqlDbType.Int);
            cmd.Parameters.Add("@LfdNr", SqlDbType.Int);
            cmd.Parameters["@AntragNr"].Value = antragNr;
            cmd.Parameters["@lfdNr"].Value = lfdNr;

            dataReader = cmd.ExecuteReader();

            // Rows are collected untyped here and converted to a typed array only once reading is
            // done.
            ArrayList returnListHIMIAntragPos = new ArrayList();

            while (dataReader.Read())
            {
               // Arguments must follow the constructor order; the price columns come back as
               // decimal and are cast to double, so a stored 12.345 becomes the nearest double
               // value.
               HIMIAntragPos curHIMIAntragPos = new HIMIAntragPos(
                                                                  Tools.getIntField(dataReader, "AntragNr"),
                                                                  Tools.getIntField(dataReader, "LfdNr"),
                                                                  Tools.getDateTimeField(dataReader, "AntragDatum"),
                                                                  Tools.getStringField(dataReader, "ArtikelNr"),
                                                                  Tools.getStringField(dataReader, "ArtikelNrExt"),
                                                                  Tools.getIntField(dataReader, "AnzahlAntrag"),
                                                                  Tools.getIntField(dataReader, "EinheitAntrag"),
                                                                  Tools.getIntField(dataReader, "AnzahlErteilt"),
                                                                  Tools.getIntField(dataReader, "EinheitErteilt"),
                                                                  Tools.getIntField(dataReader, "Anzahl"),
                                                                  Tools.getIntField(dataReader, "Einheit"),
                                                                  (double)Tools.getDecimalField(dataReader, "PreisNetto"),
                                                                  (double)Tools.getDecimalField(dataReader, "PreisBrutto"),
                                                                  Tools.getStringField(dataReader, "MengenEinheit"),
                                                                  Tools.getBooleanField(dataReader, "IsPG51")
                                                                 );
               returnListHIMIAntragPos.Add(curHIMIAntragPos);
            }

            // ToArray with the element type builds a HIMIAntragPos[]; when no row matches, the
            // result is an empty array, not null.
            return (HIMIAntragPos[])returnListHIMIAntragPos.ToArray(typeof(HIMIAntragPos));
         }
         catch (Exception e)
         {
            // The exception object goes to the log, and the bare throw rethrows it with its
            // original stack trace.
            Log.getInstance().error("HIMIAntragPos", "Fehler beim Ermitteln der Antragspositionen", e);
            throw;
         }
         finally
         {
            // Only the reader is closed here; the connection stays open for the caller, as
            // described above.
            if (dataReader != null) dataReader.Close();
         }
      }

      /// <summary>
      /// Methode überprüft ob der jeweilige Artikel bereits in dem Antrag enthalten ist.
      /// Falls ja, kann der Artikel in der Datenbank nicht hinzugefügt werden.
      /// </summary>
      /// <param name="antragNr">HIMIAntrag Nr</param>
      /// <param name="artikelNr">Artikelnr</param>
      public static bool isArtikelExists(int antragNr, int lfdNr, string artikelNr)
      {
         // Both start as null so the finally block can skip anything that was never created.
         SqlConnection conn = null;
         SqlDataReader dataReader = null;

         try
         {
            conn = DBWork.getConnectionForCatalogPFLHIMI();
            SqlCommand cmd = conn.CreateCommand();
            conn.Open();
            // Only whether any row comes back is used; none of the selected column values are
            // read.
            cmd.CommandText = "SELECT * FROM PFLHIMI..HIMIAntragPos WHERE AntragNr = @AntragNr AND LfdNr = @LfdNr AND ArtikelNr = @ArtikelNr";
            cmd.Parameters.Add("@AntragNr", SqlDbType.Int);
            cmd.Parameters.Add("@LfdNr", SqlDbType.Int);
            // Same type and length (NVarChar, 18) that getSqlCommandParameter uses for ArtikelNr
            // on insert and update.
            cmd.Parameters.Add("@ArtikelNr", SqlDbType.NVarChar, 18);
            cmd.Parameters["@AntragNr"].Value = antragNr;
            cmd.Parameters["@LfdNr"].Value = lfdNr;
            cmd.Parameters["@ArtikelNr"].Value = artikelNr;
            cmd.Prepare();
            dataReader = cmd.ExecuteReader();

            // HasRows is true for one or more matching rows; the return value is computed before
            // the finally block closes the reader and then the connection.
            return dataReader.HasRows;
         }
         catch (Exception e)
         {
            Log.getInstance().error("HIMIAntragPos", "Exception bei Methode: isArtikelExists():\n\n" + e.ToString());
            throw;
         }
         finally
         {
            if (dataReader != null) dataReader.Close();
            // Close and Dispose both run so the pooled connection is given back even if the caller
            // repeats this check often.
            if (conn != null) { conn.Close(); conn.Dispose(); }
         }
      }

      /// <summary>
      /// ALLE Daten der Antragspositionen anhand von AntragNr UND lfdNr.
      /// Auch hier ist der Parameter IsPG51 notwendig um - PG51 z.T. verschiedene Antragsnummern verwenden muss.
      /// </summary>
      public static List<HIMIAntragPos> getHIMIAntragPosForAntragNrAndPG(int antragNr, int lfdNr, bool isPG51)
      {
         SqlConnection conn = null;
         SqlCommand cmd = null;
         // Created before the query, so a query that matches nothing returns this empty list
         // rather than null.
         List<HIMIAntragPos> retListHIMIAntragPos = new List<HIMIAntragPos>();
         SqlDataReader dataReader = null;

         try
         {
            conn = DBWork.getConnectionForCatalogPFLHIMI();
            cmd = conn.CreateCommand();
            conn.Open();
            // The IsPG51 condition splits the positions of one AntragNr and LfdNr: with two rows
            // flagged true and one false, isPG51 = true returns the two and false returns the one.
            cmd.CommandText = "SELECT * FROM PFLHIMI..HIMIAntragPos WHERE AntragNr = @AntragNr AND LfdNr = @LfdNr AND IsPG51 = @IsPG51";
            cmd.Parameters.Add("@AntragNr", SqlDbType.Int);
            cmd.Parameters.Add("@LfdNr", SqlDbType.Int);
            cmd.Parameters.Add("@IsPG51", SqlDbType.Bit);
            cmd.Parameters["@AntragNr"].Value = antragNr;
            cmd.Parameters["@LfdNr"].Value = lfdNr;
            cmd.Parameters["@IsPG51"].Value = isPG51;
            cmd.Prepare();
            dataReader = cmd.ExecuteReader();

            while (dataReader.Read())
            {
               HIMIAntragPos curHIMIAntragPos = new HIMIAntragPos(
                                                                  Tools.getIntField(dataReader, "AntragNr"),
                                                                  Tools.getIntField(dataReader, "LfdNr"),
                                                                  Tools.getDateTimeField(dataReader, "AntragDatum"),
                                                                  Tools.getStringField(dataReader, "ArtikelNr"),
                                                                  Tools.getStringField(dataReader, "ArtikelNrExt"),
                                                                  Tools.getIntField(dataReader, "AnzahlAntrag"),
                                                                  Tools.getIntField(dataReader, "EinheitAntrag"),
                                                                  Tools.getIntField(dataReader, "AnzahlErteilt"),
                                                                  Tools.getIntField(dataReader, "EinheitErteilt"),
                                                                  Tools.getIntField(dataReader, "Anzahl"),
                                                                  Tools.getIntField(dataReader, "Einheit"),
                                                                  (double)Tools.getDecimalField(dataReader, "PreisNetto"),
                                                                  (double)Tools.getDecimalField(dataReader, "PreisBrutto"),
                                                                  Tools.getStringField(dataReader, "MengenEinheit"),
                                                                  Tools.getBooleanField(dataReader, "IsPG51")
                                                                 );

               retListHIMIAntragPos.Add(curHIMIAntragPos);
            }

            return retListHIMIAntragPos;
         }
         catch (Exception e)
         {
            // Same log text as in getHIMIAntragPosForAntragNr; the stack trace in e.ToString()
            // tells the two callers apart.
            Log.getInstance().error("HIMIAntragPos", "Exception bei Methode: getKundenGrpForGrNr():\n\n" + e.ToString());
            throw;
         }
         finally
         {
            if (dataReader != null) dataReader.Close();
            if (conn != null) { conn.Close(); conn.Dispose(); }
         }
      }

		/// <summary>
		/// ALLE Daten der Antragspositionen anhand von AntragNr UND lfdNr.
		/// </summary>
		public static List<HIMIAntragPos> getHIMIAntragPosForAntragNr(int antragNr, int lfdNr)
		{
			SqlConnection conn = null;
			SqlCommand cmd = null;
			List<HIMIAntragPos> retListHIMIAntragPos = new List<HIMIAntragPos>();
			SqlDataReader dataReader = null;

			try
			{
				conn = DBWork.getConnectionForCatalogPFLHIMI();
				cmd = conn.CreateCommand();
				conn.Open();
				// No IsPG51 condition here, so positions with either flag value are returned
				// together.
				cmd.CommandText = "SELECT * FROM PFLHIMI..HIMIAntragPos WHERE AntragNr = @AntragNr AND LfdNr = @LfdNr";
				cmd.Parameters.Add("@AntragNr", SqlDbType.Int);
            cmd.Parameters.Add("@LfdNr", SqlDbType.Int);
            cmd.Parameters["@AntragNr"].Value = antragNr;
				cmd.Parameters["@LfdNr"].Value = lfdNr;
				cmd.Prepare();
				dataReader = cmd.ExecuteReader();

				while (dataReader.Read())
				{
					// Same column-to-argument mapping as the other readers; a column change must
					// be made in all three places.
					HIMIAntragPos curHIMIAntragPos = new HIMIAntragPos(
																		 Tools.getIntField(dataReader, "AntragNr"),
																		 Tools.getIntField(dataReader, "LfdNr"),
																		 Tools.getDateTimeField(dataReader, "AntragDatum"),
																		 Tools.getStringField(dataReader, "ArtikelNr"),
                                                   Tools.getStringField(dataReader, "ArtikelNrExt"),
                                                   Tools.getIntField(dataReader, "AnzahlAntrag"),
																		 Tools.getIntField(dataReader, "EinheitAntrag"),
																		 Tools.getIntField(dataReader, "AnzahlErteilt"),
																		 Tools.getIntField(dataReader, "EinheitErteilt"),
																		 Tools.getIntField(dataReader, "Anzahl"),
                                                   Tools.getIntField(dataReader, "Einheit"),
																		 (double)Tools.getDecimalField(dataReader, "PreisNetto"),
																		 (double)Tools.getDecimalField(dataReader, "PreisBrutto"),
                                                   Tools.getStringField(dataReader, "MengenEinheit"),
                                                   Tools.getBooleanField(dataReader, "IsPG51")
                   );

               retListHIMIAntragPos.Add(curHIMIAntragPos);
					}

				return retListHIMIAntragPos;
			}
			catch (Exception e)
			{
				Log.getInstance().error("HIMIAntragPos", "Exception bei Methode: getKundenGrpForGrNr():\n\n" + e.ToString());
				throw;
			}
			finally
			{
				if (dataReader != null) dataReader.Close();
				if (conn != null) { conn.Close(); conn.Dispose(); }
			}
		}

      /// <summary>
		/// Löschen einer Antragsposition anhand von AntragNr UND lfdNr
		/// </summary>
		public static bool doDeleteAntragPos(int antragNr, int lfdNr, string artikelNr)
		{
			SqlConnection conn = null;
			bool returnVal = false;
            
            try
			{
				// Logged before the connection is opened, so this entry also appears when the
				// delete later fails.
				Log.getInstance().info("HIMIAntragPos", "Löschen der Anlage-3 Positionen ...");
				
              conn = DBWork.getConnectionForCatalogPFLHIMI();
				SqlCommand cmd = conn.CreateCommand();
                conn.Open();
                // Base condition removes every position of this AntragNr and LfdNr; the ArtikelNr
                // filter below narrows it to one article.
                cmd.CommandText = "DELETE PFLHIMI..HIMIAntragPos WHERE AntragNr = @AntragNr " +
                                  " AND LfdNr = @LfdNr";
                // For null or empty artikelNr the filter is not appended: with AntragNr 100, LfdNr
                // 1 and artikelNr "", every article under 100/1 is deleted.
                if (!String.IsNullOrEmpty(artikelNr))
                {
                    cmd.CommandText += " AND ArtikelNr = @ArtikelNr";
                }
                cmd.Parameters.Add("@AntragNr", SqlDbType.Int);
				cmd.Parameters.Add("@LfdNr", SqlDbType.Int);
				// The parameter is always added, even when the SQL text does not use it; null is
				// sent as DBNull because a parameter value of null is not accepted.
				cmd.Parameters.Add("@ArtikelNr", SqlDbType.NVarChar, 18);
                cmd.Parameters["@AntragNr"].Value = antragNr;
				cmd.Parameters["@LfdNr"].Value = lfdNr;
				cmd.Parameters["@ArtikelNr"].Value = (object)artikelNr ?? DBNull.Value;
				cmd.Prepare();
                // True when at least one row was removed; a delete that matches nothing returns
                // false without raising an error.
                returnVal = cmd.ExecuteNonQuery() > 0;
                Log.getInstance().info("HIMIAntragPos", "Löschen der Anlage-3 Positionen erfolgreich!");
                
            }
			catch (Exception e)
			{
				Log.getInstance().error("HIMIAntragPos", "Exception bei Methode: doDeleteAntragPos():\n\n" + e.ToString());
				throw;
			}
			finally
			{
                if (conn != null) { conn.Close(); conn.Dispose(); }
            }

			// Reached only on success, since the catch block rethrows; the connection has already
			// been closed by then.
			return returnVal;
		}

      /// <summary>Löschen aller angehängten Anlage-3 Positionen</summary>
		public static bool doDeleteAllAntragPosForAntragNr(int antragNr)
		{
			SqlConnection conn = null;
			bool returnVal = false;

			try
			{
				conn = DBWork.getConnectionForCatalogPFLHIMI();
				SqlCommand cmd = conn.CreateCommand();
              conn.Open();
              // Removes the positions of this AntragNr under every LfdNr and both IsPG51 values in
              // one statement.
              cmd.CommandText = "DELETE PFLHIMI..HIMIAntragPos WHERE AntragNr = @AntragNr";
              cmd.Parameters.Add("@AntragNr", SqlDbType.Int);
              cmd.Parameters["@AntragNr"].Value = antragNr;
              cmd.Prepare();
              returnVal = cmd.ExecuteNonQuery() > 0;
         }
			catch (Exception e)
			{
				Log.getInstance().error("HIMIAntragPos", "Exception bei Methode: doDeleteAntragPos():\n\n" + e.ToString());
				throw;
			}
			finally
			{
              if (conn != null) { conn.Close(); conn.Dispose(); }
		}

			return returnVal;
		}


		/// <summary>Insert einer HIMIAntragPos</summary>
		public bool DoInsertAntragPos()
		{
			// Writes all fields of this instance as a new row; returns false only when no row was
			// affected.
			return doInsertUpdateAntragPos(MODE_INSERT);
		}

		/// <summary>Update einer HIMIAntragPos</summary>
		public bool DoUpdateAntragPos()
		{
			// Rewrites the stored row whose AntragNr, LfdNr and ArtikelNr equal this instance's
			// values.
			return doInsertUpdateAntragPos(MODE_UPDATE);
		}

		/// <summary>
		/// Update oder Insert anhand von MODE_INSERT und MODE_UPDATE.
		/// </summary>
		private bool doInsertUpdateAntragPos(byte insertUpdate)
		{
			// Only the two public wrappers call this method, and each passes one of the two mode
			// constants, so the switch always fills sqlCmd.
			string sqlCmd = "";
			SqlConnection conn = null;
			bool returnValue = false;

			switch (insertUpdate)
			{   
				case MODE_INSERT:
					Log.getInstance().info(this, "MODE_INSERT Anlage-3 Positionen...");
               // Lists all fifteen columns; the column and parameter lists must stay in the same
               // order.
               sqlCmd = "INSERT INTO PFLHIMI..HIMIAntragPos " +
                        "(AntragNr,LfdNr,ArtikelNr,ArtikelNrExt,AnzahlAntrag,AntragDatum,EinheitAntrag," +
                        "AnzahlErteilt,EinheitErteilt,Anzahl,Einheit,PreisNetto,PreisBrutto,MengenEinheit,IsPG51) " +
                        "Values " +
                        "(@AntragNr,@LfdNr,@ArtikelNr,@ArtikelNrExt,@AnzahlAntrag,@AntragDatum,@EinheitAntrag," +
                        "@AnzahlErteilt,@EinheitErteilt,@Anzahl,@Einheit,@PreisNetto,@PreisBrutto,@MengenEinheit,@IsPG51)";
               break;
				case MODE_UPDATE:
					Log.getInstance().info(this, "MODE_UPDATE Anlage-3 Positionen...");
               // The WHERE clause reuses the parameters from SET, so the three key columns are
               // written back with the values they already hold; only the other columns change,
               // and IsPG51 is not part of the match, so the update can change that flag too.
               sqlCmd = "UPDATE PFLHIMI..HIMIAntragPos " +
               		  "SET AntragNr = @AntragNr," +
            	        "LfdNr = @LfdNr," +
            	        "ArtikelNr = @ArtikelNr," +
            	        "ArtikelNrExt = @ArtikelNrExt," +
            	        "AnzahlAntrag = @AnzahlAntrag," +
				           "AntragDatum = @AntragDatum," +
				           "EinheitAntrag = @EinheitAntrag," +
				           "AnzahlErteilt = @AnzahlErteilt," +
				           "EinheitErteilt = @EinheitErteilt," +
				           "Anzahl = @Anzahl," +
				           "Einheit = @Einheit," +
				           "PreisNetto = @PreisNetto," +
				           "PreisBrutto = @PreisBrutto," +
				           "MengenEinheit = @MengenEinheit," +
                       "IsPG51 = @IsPG51 " +
               		  "WHERE AntragNr = @AntragNr AND LfdNr = @LfdNr AND ArtikelNr = @ArtikelNr";
					break;
			}

			try
			{
				conn = DBWork.getConnectionForCatalogPFLHIMI();
				conn.Open();
				// The command gets its parameter definitions from getSqlCommandParameter; every
				// name assigned below must have been added there, or the name lookup throws
				// IndexOutOfRangeException.
				SqlCommand cmd = new SqlCommand(sqlCmd, conn);
				getSqlCommandParameter(ref cmd);

				SqlDateTime DTmyNull = SqlDateTime.Null;

				cmd.Parameters["@AntragNr"].Value = antragNr;
				cmd.Parameters["@LfdNr"].Value = lfdNr;
				// SqlDateTime.MinValue is 1 January 1753, so the default DateTime.MinValue (year
				// 1) cannot be sent as a date and is stored as NULL instead.
				if (antragDatum <= SqlDateTime.MinValue.Value)
				{
					cmd.Parameters["@AntragDatum"].Value = DTmyNull;
				}
				else
				{
					cmd.Parameters["@AntragDatum"].Value = antragDatum;
				}
				// A null string is stored as NULL, while an empty string is stored as an empty
				// string; the same holds for ArtikelNrExt and MengenEinheit.
				cmd.Parameters["@ArtikelNr"].Value = (object)artikelNr ?? DBNull.Value;
				cmd.Parameters["@ArtikelNrExt"].Value = (object)artikelNrExt ?? DBNull.Value;
				cmd.Parameters["@AnzahlAntrag"].Value = anzahlAntrag;
				cmd.Parameters["@EinheitAntrag"].Value = einheitAntrag;
				cmd.Parameters["@AnzahlErteilt"].Value = anzahlErteilt;
				cmd.Parameters["@EinheitErteilt"].Value = einheitErteilt;
				cmd.Parameters["@Anzahl"].Value = anzahl;
				cmd.Parameters["@Einheit"].Value = einheit;
				// The doubles go out as Float, the type getSqlCommandParameter gives the price
				// parameters.
				cmd.Parameters["@PreisNetto"].Value = preisNetto;
				cmd.Parameters["@PreisBrutto"].Value = preisBrutto;
				cmd.Parameters["@MengenEinheit"].Value = (object)mengenEinheit ?? DBNull.Value;
				cmd.Parameters["@IsPG51"].Value = isPG51;

				// Zero affected rows mostly means an UPDATE found no row with this AntragNr, LfdNr
				// and ArtikelNr; the user then gets a modal warning, the case is logged and false
				// is returned.
				if (cmd.ExecuteNonQuery() > 0)
				{
					returnValue = true;
					Log.getInstance().info(this, "MODE_INSERT/UPDATE Anlage-3 Positionen erfolgreich!"); 
				}
				else
				{
					// MessageBox.Show blocks the calling thread until the user closes the dialog,
					// so this path needs a thread that can show UI.
					MessageBox.Show("Datensatz wurde nicht gespeichert.", "HIMIAntragPos", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					Log.getInstance().info(this, string.Format("Datensatz: AntragNr.: {0} - LfdNr.: {1} wurde nicht gespeichert.", antragNr, lfdNr));
				}
			}
			catch (Exception e)
			{
				Log.getInstance().error(this, "Exception bei Methode: doInsertUpdateAntragPos():\n\n" + e.ToString());
				throw;
			}
			finally
			{
				// Runs on success and failure alike, so no connection is left open by this method.
				if (conn != null) { conn.Close(); conn.Dispose(); }
            
            }

			return returnValue;
		}

		/// <summary>
		/// Oberfläche wird erstmalig durch Eingabe einer AntragNr. aufgerufen, dann wird hier ein neuer Datensatz mit der AntragNr angelegt.
		/// </summary>
		public static bool doInsertAntragPosAntragNrx(int antragNr)
		{
			string sqlCmd = "";
			SqlConnection conn = null;
			bool returnValue = false;

         // Only AntragNr is given; LfdNr, ArtikelNr and the other columns take whatever defaults
         // the table defines, or NULL.
         sqlCmd = "INSERT INTO PFLHIMI..HIMIAntragPos (AntragNr) Values (@AntragNr)";

			try
			{
				conn = DBWork.getConnectionForCatalogPFLHIMI();
				conn.Open();
				SqlCommand cmd = new SqlCommand(sqlCmd, conn);
				// The parameter is defined inline because getSqlCommandParameter would add
				// fourteen parameters that this statement does not use.
				cmd.Parameters.Add(new SqlParameter("@AntragNr", SqlDbType.Int));

				cmd.Parameters["@AntragNr"].Value = antragNr;

				// A successful single-row INSERT reports one affected row, which makes the method
				// return true.
				if (cmd.ExecuteNonQuery() > 0)
				{
					returnValue = true;
				}
				else
				{
					MessageBox.Show("Datensatz wurde nicht gespeichert.", "HIMIAntragPos", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
			catch (Exception e)
			{
				// Static method with no instance, so null is passed where the instance methods
				// pass this as the log source.
				Log.getInstance().error(null, "Exception bei Methode: doInsertUpdateAntragPos():\n\n" + e.ToString());
				throw;
			}
			finally
			{
				if (conn != null) { conn.Close(); conn.Dispose(); }
			}

			return returnValue;
		}

      /// <summary>
      /// Adds fifteen typed parameters without values to the given command; the caller must assign
      /// a value to each one before executing it.
      /// </summary>
      public static void getSqlCommandParameter (ref SqlCommand sqlCmd)
		{
         sqlCmd.Parameters.Add(new SqlParameter("@AntragNr",SqlDbType.Int));
         sqlCmd.Parameters.Add(new SqlParameter("@LfdNr",SqlDbType.Int));
         // SmallDateTime keeps only minutes, so any seconds in antragDatum are rounded away when
         // stored.
         sqlCmd.Parameters.Add(new SqlParameter("@AntragDatum",SqlDbType.SmallDateTime));
			sqlCmd.Parameters.Add(new SqlParameter("@ArtikelNr",SqlDbType.NVarChar,18));
			sqlCmd.Parameters.Add(new SqlParameter("@ArtikelNrExt",SqlDbType.NVarChar,18));
         sqlCmd.Parameters.Add(new SqlParameter("@AnzahlAntrag",SqlDbType.Int));
			sqlCmd.Parameters.Add(new SqlParameter("@EinheitAntrag",SqlDbType.Int));
			sqlCmd.Parameters.Add(new SqlParameter("@AnzahlErteilt",SqlDbType.Int));
			sqlCmd.Parameters.Add(new SqlParameter("@EinheitErteilt",SqlDbType.Int));
			sqlCmd.Parameters.Add(new SqlParameter("@Anzahl",SqlDbType.Int));
			sqlCmd.Parameters.Add(new SqlParameter("@Einheit",SqlDbType.Int));
			sqlCmd.Parameters.Add(new SqlParameter("@PreisNetto",SqlDbType.Float));
			sqlCmd.Parameters.Add(new SqlParameter("@PreisBrutto",SqlDbType.Float));
			// MengenEinheit is allowed 50 characters, while both article-number parameters are
			// limited to 18.
			sqlCmd.Parameters.Add(new SqlParameter("@MengenEinheit",SqlDbType.NVarChar,50));
			sqlCmd.Parameters.Add(new SqlParameter("@IsPG51",SqlDbType.Bit));
      }
   }
}

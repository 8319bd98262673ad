/*
 * Holds one FiveRxData record in public fields that XmlSerializer maps to elements, with seven
 * numbered pzn/packungen/taxe slots, and moves such records to and from the
 * apoabgleich..FiveRxData table. abgabedatum is kept as milliseconds since the Unix epoch.
 * getAbgabedatumAsDateTime turns it into local time, and the two formatted date getters, ToString
 * and insert all build on it. insert writes the current object, GetAllFiveRxDataByAufragsId reads
 * every row of one order back into objects, and DeleteAllByAuftragsId removes those rows. Each
 * database method opens its own connection, logs and rethrows any exception, and closes the
 * connection in finally.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Xml.Serialization;
using System.Data;
using De.BradeFen.DBCoreLib;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.ApoAbgleich
{
	/// <summary>
	/// Input-Objekt für 5Rx
	/// </summary>
	[XmlRoot("FiveRxData")]
	public class FiveRxData 
	{
		/// <summary>
		/// Order key: DeleteAllByAuftragsId and GetAllFiveRxDataByAufragsId select rows by this
		/// value.
		/// </summary>
		[XmlElement("auftragsId")]
		public int	 auftragsId      ;
		[XmlElement("muster16Id")]
		public int    muster16Id     ;
		[XmlElement("jjjj")]
		public short  jjjj           ;
		[XmlElement("apoIK")]
		public int	 apoIK           ;
		[XmlElement("brutto")]
		public int    brutto         ;
		[XmlElement("zuzahlung")]
		public int    zuzahlung      ;
		/// <summary>
		/// pzn1 to pzn7, packungen1 to packungen7 and taxe1 to taxe7 form seven parallel slots;
		/// slot n of each group belongs together, and getPackungenAt reads the packungen group by
		/// slot number.
		/// </summary>
		[XmlElement("pzn1")]
		public long   pzn1           ;
		[XmlElement("pzn2")]
		public long   pzn2           ;
		[XmlElement("pzn3")]
		public long   pzn3           ;
		[XmlElement("pzn4")]
		public long   pzn4           ;
		[XmlElement("pzn5")]
		public long   pzn5           ;
		[XmlElement("pzn6")]
		public long   pzn6           ;
		[XmlElement("pzn7")]
		public long   pzn7           ;
		[XmlElement("packungen1")]
		public int    packungen1     ;
		[XmlElement("packungen2")]
		public int    packungen2     ;
		[XmlElement("packungen3")]
		public int    packungen3     ;
		[XmlElement("packungen4")]
		public int    packungen4     ;
		[XmlElement("packungen5")]
		public int    packungen5     ;
		[XmlElement("packungen6")]
		public int    packungen6     ;
		[XmlElement("packungen7")]
		public int    packungen7     ;
		[XmlElement("taxe1")]
		public int    taxe1          ;
		[XmlElement("taxe2")]
		public int    taxe2          ;
		[XmlElement("taxe3")]
		public int    taxe3          ;
		[XmlElement("taxe4")]
		public int    taxe4          ;
		[XmlElement("taxe5")]
		public int    taxe5          ;
		[XmlElement("taxe6")]
		public int    taxe6          ;
		[XmlElement("taxe7")]
		public int    taxe7          ;
		/// <summary>
		/// Milliseconds since 1970-01-01 UTC, not a calendar value; every date getter converts it
		/// through getAbgabedatumAsDateTime.
		/// </summary>
		[XmlElement("abgabedatum")]
		public long   abgabedatum    ;

		/// <summary>
		/// kassenIK is serialized and printed by ToString, but insert does not write it and
		/// GetAllFiveRxDataByAufragsId builds every object with 0 here.
		/// </summary>
		[XmlElement("kassenIK")]
		public int	 kassenIK  ;

		/// <summary>
		/// XmlSerializer needs a public parameterless constructor; all fields keep their default 0
		/// until deserialization fills them.
		/// </summary>
		public FiveRxData()
		{
		}

		/// <summary>
		/// Parameters follow the field order exactly, and GetAllFiveRxDataByAufragsId passes reader
		/// values positionally in this order, so reordering parameters silently swaps slots.
		/// </summary>
		public FiveRxData(int auftragsId, int muster16Id, short jjjj, int apoIK, int brutto, int zuzahlung, long pzn1,
			long pzn2, long pzn3, long pzn4, long pzn5, long pzn6, long pzn7, int packungen1, int packungen2, int packungen3,
			int packungen4, int packungen5, int packungen6, int packungen7, int taxe1, int taxe2, int taxe3, int taxe4, int taxe5,
			int taxe6, int taxe7, long abgabedatum, int kassenIK)
		{
			this.auftragsId = auftragsId   ;
			this.muster16Id = muster16Id   ;
			this.jjjj       = jjjj         ;
			this.apoIK      = apoIK        ;
			this.brutto     = brutto       ;
			this.zuzahlung  = zuzahlung    ;
			this.pzn1       = pzn1         ;
			this.pzn2       = pzn2         ;
			this.pzn3       = pzn3         ;
			this.pzn4       = pzn4         ;
			this.pzn5       = pzn5         ;
			this.pzn6       = pzn6         ;
			this.pzn7       = pzn7         ;
			this.packungen1 = packungen1   ;
			this.packungen2 = packungen2   ;
			this.packungen3 = packungen3   ;
			this.packungen4 = packungen4   ;
			this.packungen5 = packungen5   ;
			this.packungen6 = packungen6   ;
			this.packungen7 = packungen7   ;
			this.taxe1      = taxe1        ;
			this.taxe2      = taxe2        ;
			this.taxe3      = taxe3        ;
			this.taxe4      = taxe4        ;
			this.taxe5      = taxe5        ;
			this.taxe6      = taxe6        ;
			this.taxe7      = taxe7        ;
			this.abgabedatum= abgabedatum  ;

			this.kassenIK = kassenIK       ;			
		}

		/// <summary>
		/// abgabedatum is shown as a converted local DateTime rather than the raw millisecond
		/// count, so the output depends on the machine's time zone.
		/// </summary>
		public override string ToString()
		{
			return "FiveRxData [auftragsId=" + auftragsId.ToString() + 
				", muster16Id=" + muster16Id.ToString() +
				", jjjj=" + jjjj.ToString() + 
				", apoIK=" + apoIK.ToString() + 
				", brutto=" + brutto.ToString() + 
				", zuzahlung=" + zuzahlung.ToString() + 
				", pzn1=" + pzn1.ToString() + 
				", pzn2=" + pzn2.ToString() + 
				", pzn3=" + pzn3.ToString() + 
				", pzn4=" + pzn4.ToString() + 
				", pzn5=" + pzn5.ToString() + 
				", pzn6=" + pzn6.ToString() + 
				", pzn7=" + pzn7.ToString() + 
				", packungen1=" + packungen1.ToString() + 
				", packungen2=" + packungen2.ToString() + 
				", packungen3=" + packungen3.ToString() + 
				", packungen4=" + packungen4.ToString() + 
				", packungen5=" + packungen5.ToString() + 
				", packungen6=" + packungen6.ToString() + 
				", packungen7=" + packungen7.ToString() + 
				", taxe1=" + taxe1.ToString() + 
				", taxe2=" + taxe2.ToString() + 
				", taxe3=" + taxe3.ToString() + 
				", taxe4=" + taxe4.ToString() + 
				", taxe5=" + taxe5.ToString() + 
				", taxe6=" + taxe6.ToString() + 
				", taxe7=" + taxe7.ToString() +
				", abgabedatum=" + getAbgabedatumAsDateTime().ToString() +
				", kassenIK=" + kassenIK.ToString() + 
				"]";
		}

		/// <summary>
		/// Adds abgabedatum as milliseconds to the UTC epoch and converts to local time; for
		/// example abgabedatum = 86,400,000 lands exactly one day after the origin before the local
		/// offset is applied.
		/// </summary>
		public DateTime getAbgabedatumAsDateTime()
		{
			DateTime origin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			// Because of ToLocalTime, a value close to midnight UTC can fall on a different
			// calendar day depending on the machine's time zone, and both formatted getters
			// inherit that day.
			return origin.AddMilliseconds(abgabedatum).ToLocalTime();
		}

		/// <summary>
		/// Builds an eight-digit int year-month-day from the local date, the same shape as the
		/// yyyymmdd ints used elsewhere in this namespace.
		/// </summary>
		public int getAbgabedatumAsYYYYMMDD()
		{
			DateTime abgabeDatum = getAbgabedatumAsDateTime();

			int yyyy   = abgabeDatum.Year   ;
			int mm     = abgabeDatum.Month  ;
			int dd     = abgabeDatum.Day    ;

			// Zero padding keeps the digit positions fixed: month 3 and day 5 become "03" and
			// "05", so the concatenation reads yyyy0305 and not yyyy35.
			String syyyy = String.Format("{0:D4}", yyyy);
			String smm   = String.Format("{0:D2}", mm  );
			String sdd   = String.Format("{0:D2}", dd  );

			// An eight-digit value always fits in an int, since the largest, 99991231, is far
			// below Int32.MaxValue.
			return Convert.ToInt32(syyyy + smm + sdd);
		}
		/// <summary>
		/// Same local date as getAbgabedatumAsYYYYMMDD but returned as text "dd.mm.yyyy", e.g. day
		/// 5, month 3 gives "05.03." followed by the four-digit year.
		/// </summary>
		public string getAbgabedatumAsDDpMMpYYYY()
		{
			DateTime abgabeDatum = getAbgabedatumAsDateTime();

			int yyyy = abgabeDatum.Year;
			int mm = abgabeDatum.Month;
			int dd = abgabeDatum.Day;

			String syyyy = String.Format("{0:D4}", yyyy);
			String smm = String.Format("{0:D2}", mm);
			String sdd = String.Format("{0:D2}", dd);

			return sdd  + "." + smm + "." + syyyy;
		}

		/// <summary>
		/// Removes every FiveRxData row for the given order in one statement; no rows matching is
		/// not an error.
		/// </summary>
		public static void DeleteAllByAuftragsId(int auftragsId)
		{
			SqlConnection conn = null;
			SqlCommand    cmd = null;

			try
			{
				conn = DBWork.getConnectionForCatalogAPOABGLEICH();
				cmd = conn.CreateCommand();
				conn.Open();

				cmd.CommandText="DELETE FROM apoabgleich..FiveRxData WHERE AuftragsId = @auftragsId\n";

				cmd.Parameters.Add("@auftragsId", SqlDbType.Int);
				cmd.Parameters["@auftragsId"].Value = auftragsId;

				cmd.Prepare();
				cmd.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				// The exception text is logged under the literal source "FiveRxData", then
				// rethrown with its original stack by the bare throw.
				Log.getInstance().error("FiveRxData", "Exception bei Methode: Delete():\n\n" + ex.ToString());
				throw;
			}
			finally
			{
				// conn is null only if the connection factory itself threw, so the check keeps the
				// finally block from masking that exception.
				if (conn !=null)
				{
					conn.Close ();
					conn.Dispose();
				}
			}
		}

		/// <summary>
		/// Writes the current object as one new row; each call adds a row, so calling it twice
		/// stores the record twice.
		/// </summary>
		public void insert()
		{
			SqlConnection conn = null;

			try
			{
				conn = DBWork.getConnectionForCatalogAPOABGLEICH();
				conn.Open();

				SqlCommand cmd = conn.CreateCommand();
				// 120 seconds instead of the SqlCommand default of 30.
				cmd.CommandTimeout=120;

				// VALUES has no column list, so the 28 parameters are matched to the table by
				// position and must stay in the table's column order.
				cmd.CommandText = "INSERT INTO apoabgleich..FiveRxData VALUES (@auftragsId, @muster16Id, @jjjj, @apoIK, @brutto, @zuzahlung, @pzn1, @pzn2, @pzn3, @pzn4, @pzn5, @pzn6, @pzn7, @packungen1, @packungen2, @packungen3, @packungen4, @packungen5, @packungen6, @packungen7, @taxe1, @taxe2, @taxe3, @taxe4, @taxe5, @taxe6, @taxe7, @abgabedatum)";
				cmd.Parameters.Add("@auftragsId", SqlDbType.Int);
				cmd.Parameters.Add("@muster16Id", SqlDbType.Int);
				cmd.Parameters.Add("@jjjj", SqlDbType.SmallInt);
				cmd.Parameters.Add("@apoIK", SqlDbType.Int);
				cmd.Parameters.Add("@brutto", SqlDbType.Int);
				cmd.Parameters.Add("@zuzahlung", SqlDbType.Int);
				cmd.Parameters.Add("@pzn1", SqlDbType.BigInt);
				cmd.Parameters.Add("@pzn2", SqlDbType.BigInt);
				cmd.Parameters.Add("@pzn3", SqlDbType.BigInt);
				cmd.Parameters.Add("@pzn4", SqlDbType.BigInt);
				cmd.Parameters.Add("@pzn5", SqlDbType.BigInt);
				cmd.Parameters.Add("@pzn6", SqlDbType.BigInt);
				cmd.Parameters.Add("@pzn7", SqlDbType.BigInt);
				cmd.Parameters.Add("@packungen1", SqlDbType.Int);
				cmd.Parameters.Add("@packungen2", SqlDbType.Int);
				cmd.Parameters.Add("@packungen3", SqlDbType.Int);
				cmd.Parameters.Add("@packungen4", SqlDbType.Int);
				cmd.Parameters.Add("@packungen5", SqlDbType.Int);
				cmd.Parameters.Add("@packungen6", SqlDbType.Int);
				cmd.Parameters.Add("@packungen7", SqlDbType.Int);
				cmd.Parameters.Add("@taxe1", SqlDbType.Int);
				cmd.Parameters.Add("@taxe2", SqlDbType.Int);
				cmd.Parameters.Add("@taxe3", SqlDbType.Int);
				cmd.Parameters.Add("@taxe4", SqlDbType.Int);
				cmd.Parameters.Add("@taxe5", SqlDbType.Int);
				cmd.Parameters.Add("@taxe6", SqlDbType.Int);
				cmd.Parameters.Add("@taxe7", SqlDbType.Int);
				// SQL Server smalldatetime keeps only minute precision, so the seconds and
				// milliseconds in abgabedatum are rounded when stored.
				cmd.Parameters.Add("@abgabedatum", SqlDbType.SmallDateTime);

				cmd.Parameters["@auftragsId"].Value = auftragsId  ;
				cmd.Parameters["@muster16Id"].Value = muster16Id  ;
				cmd.Parameters["@jjjj"].Value       = jjjj        ;
				cmd.Parameters["@apoIK"].Value      = apoIK       ;
				cmd.Parameters["@brutto"].Value     = brutto      ;
				cmd.Parameters["@zuzahlung"].Value  = zuzahlung   ;
				cmd.Parameters["@pzn1"].Value       = pzn1        ;
				cmd.Parameters["@pzn2"].Value       = pzn2        ;
				cmd.Parameters["@pzn3"].Value       = pzn3        ;
				cmd.Parameters["@pzn4"].Value       = pzn4        ;
				cmd.Parameters["@pzn5"].Value       = pzn5        ;
				cmd.Parameters["@pzn6"].Value       = pzn6        ;
				cmd.Parameters["@pzn7"].Value       = pzn7        ;
				cmd.Parameters["@packungen1"].Value = packungen1  ;
				cmd.Parameters["@packungen2"].Value = packungen2  ;
				cmd.Parameters["@packungen3"].Value = packungen3  ;
				cmd.Parameters["@packungen4"].Value = packungen4  ;
				cmd.Parameters["@packungen5"].Value = packungen5  ;
				cmd.Parameters["@packungen6"].Value = packungen6  ;
				cmd.Parameters["@packungen7"].Value = packungen7  ;
				cmd.Parameters["@taxe1"].Value      = taxe1       ;
				cmd.Parameters["@taxe2"].Value      = taxe2       ;
				cmd.Parameters["@taxe3"].Value      = taxe3       ;
				cmd.Parameters["@taxe4"].Value      = taxe4       ;
				cmd.Parameters["@taxe5"].Value      = taxe5       ;
				cmd.Parameters["@taxe6"].Value      = taxe6       ;
				cmd.Parameters["@taxe7"].Value      = taxe7       ;
				// The converted local DateTime is sent, not the raw millisecond count, so the
				// stored value depends on the writing machine's time zone.
				cmd.Parameters["@abgabedatum"].Value= getAbgabedatumAsDateTime()  ;

				cmd.Prepare();
				cmd.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				Log.getInstance().error(this, "Fehler beim INSERT apoabgleich..FiveRxData.", ex);
				throw;
			}
			finally
			{
				if (conn !=null)
				{
					conn.Close ();
					conn.Dispose();
				}
			}
		}
		/// <returns>Liste aller FiveRxData für den aktuellen Auftragsid</returns>
		public static List<FiveRxData> GetAllFiveRxDataByAufragsId(Auftrag auftrag)
		{
			// Returns one object per row of the order; an order with no rows yields an empty list,
			// not null.
			SqlConnection conn = null;
			SqlCommand    cmd = null;
			List<FiveRxData> list = new List<FiveRxData>();

			SqlDataReader sqlReader = null;

			try
			{
				conn = DBWork.getConnectionForCatalogAPOABGLEICH();
				cmd = conn.CreateCommand();
				conn.Open();

				cmd.CommandText="SELECT * FROM apoabgleich..FiveRxData WHERE AuftragsId = @auftragsId";
				cmd.Prepare();
				cmd.Parameters.Add("@auftragsId", SqlDbType.Int);
				cmd.Parameters["@auftragsId"].Value = auftrag.Id;

				sqlReader = cmd.ExecuteReader();

				// Ordinals are resolved once by column name before the loop, so SELECT * column
				// order does not matter; AuftragsId is not read because it equals the filter
				// value.
				int iMuster16Id    = sqlReader.GetOrdinal("Muster16Id");    
				int iJJJJ          = sqlReader.GetOrdinal("JJJJ");          
				int iApoIK         = sqlReader.GetOrdinal("ApoIK");         
				int iBrutto        = sqlReader.GetOrdinal("Brutto");        
				int iZuzahlung     = sqlReader.GetOrdinal("Zuzahlung");     
				int iPZN1          = sqlReader.GetOrdinal("PZN1");          
				int iPZN2          = sqlReader.GetOrdinal("PZN2");          
				int iPZN3          = sqlReader.GetOrdinal("PZN3");          
				int iPZN4          = sqlReader.GetOrdinal("PZN4");          
				int iPZN5          = sqlReader.GetOrdinal("PZN5");          
				int iPZN6          = sqlReader.GetOrdinal("PZN6");          
				int iPZN7          = sqlReader.GetOrdinal("PZN7");          
				int iPackungen1    = sqlReader.GetOrdinal("Packungen1");    
				int iPackungen2    = sqlReader.GetOrdinal("Packungen2");    
				int iPackungen3    = sqlReader.GetOrdinal("Packungen3");    
				int iPackungen4    = sqlReader.GetOrdinal("Packungen4");    
				int iPackungen5    = sqlReader.GetOrdinal("Packungen5");    
				int iPackungen6    = sqlReader.GetOrdinal("Packungen6");    
				int iPackungen7    = sqlReader.GetOrdinal("Packungen7");    
				int iTaxe1         = sqlReader.GetOrdinal("Taxe1");         
				int iTaxe2         = sqlReader.GetOrdinal("Taxe2");         
				int iTaxe3         = sqlReader.GetOrdinal("Taxe3");         
				int iTaxe4         = sqlReader.GetOrdinal("Taxe4");         
				int iTaxe5         = sqlReader.GetOrdinal("Taxe5");         
				int iTaxe6         = sqlReader.GetOrdinal("Taxe6");         
				int iTaxe7         = sqlReader.GetOrdinal("Taxe7");         
				int iAbgabedatum   = sqlReader.GetOrdinal("Abgabedatum");         
				
				// A NULL in any column read below makes the typed reader getter throw, which
				// aborts the whole list and is logged and rethrown.
				while (sqlReader.Read())
				{
					// The stored date goes through Tools.getUnixTimestampFromDateTimeInSekunden
					// and is multiplied by 1000L to return to the millisecond unit
					// getAbgabedatumAsDateTime expects; the final 0 fills kassenIK.
					FiveRxData fiveRxData = new FiveRxData(auftrag.Id, 
						sqlReader.GetInt32(iMuster16Id), 
						sqlReader.GetInt16(iJJJJ), 
						sqlReader.GetInt32(iApoIK), 
						sqlReader.GetInt32(iBrutto), 
						sqlReader.GetInt32(iZuzahlung), 
						sqlReader.GetInt64(iPZN1), 
						sqlReader.GetInt64(iPZN2), 
						sqlReader.GetInt64(iPZN3), 
						sqlReader.GetInt64(iPZN4), 
						sqlReader.GetInt64(iPZN5), 
						sqlReader.GetInt64(iPZN6), 
						sqlReader.GetInt64(iPZN7), 
						sqlReader.GetInt32(iPackungen1), 
						sqlReader.GetInt32(iPackungen2), 
						sqlReader.GetInt32(iPackungen3), 
						sqlReader.GetInt32(iPackungen4), 
						sqlReader.GetInt32(iPackungen5), 
						sqlReader.GetInt32(iPackungen6), 
						sqlReader.GetInt32(iPackungen7), 
						sqlReader.GetInt32(iTaxe1), 
						sqlReader.GetInt32(iTaxe2), 
						sqlReader.GetInt32(iTaxe3), 
						sqlReader.GetInt32(iTaxe4), 
						sqlReader.GetInt32(iTaxe5), 
						sqlReader.GetInt32(iTaxe6), 
						sqlReader.GetInt32(iTaxe7), 
						Tools.getUnixTimestampFromDateTimeInSekunden(sqlReader.GetDateTime(iAbgabedatum)) * 1000L, 0
						);

					list.Add(fiveRxData);
				}                

				return list;
			}
			catch (Exception ex)
			{
				Log.getInstance().error("FiveRxData", "Exception bei Methode: GetAllFiveRxDataByAufragsId():\n\n" + ex.ToString());
				throw;
			}
			finally
			{
				// The reader is closed before its connection because an open reader holds the
				// connection busy.
				if (sqlReader !=null)
				{
					sqlReader.Close();
					sqlReader.Dispose();
				}

				if (conn !=null)
				{
					conn.Close();
					conn.Dispose();
				}
			}
		}

		/// <summary>
		/// Returns the packungen at the given position.
		/// </summary>
		/// <param name="position">the position of the packungen</param>
		/// <returns>Packungen at given position</returns>
		public int getPackungenAt(int position)
		{
			// Maps slot numbers 1 to 7 onto packungen1 to packungen7.
			if (position == 1)
			{
				return packungen1;
			}
			else if (position == 2)
			{
				return packungen2;
			}
			else if (position == 3)
			{
				return packungen3;
			}
			else if (position == 4)
			{
				return packungen4;
			}
			else if (position == 5)
			{
				return packungen5;
			}
			else if (position == 6)
			{
				return packungen6;
			}
			else if (position == 7)
			{
				return packungen7;
			}

			// Any position outside 1 to 7, including 0 or negatives, returns -1, so callers must
			// test for it before treating the result as a count.
			return -1; // error            
		}

		/// <summary>
		/// Equality uses only muster16Id and apoIK, so two records from different orders with
		/// different amounts still compare equal when that pair matches.
		/// </summary>
		public override bool Equals(object obj)
		{
			// Exact runtime type comparison means an instance of a subclass never equals a plain
			// FiveRxData.
			if (obj == null || GetType() != obj.GetType())
			{
				return false;
			}
			else
			{
				FiveRxData fiveRxData = obj as FiveRxData;
				if (fiveRxData == null)
				{
					return false;
				}

				return this.muster16Id == fiveRxData.muster16Id && this.apoIK == fiveRxData.apoIK;
			}            
		}

		public override int GetHashCode()
		{
			// Hashes the concatenated decimal text of the same two fields Equals compares, so
			// equal objects always share a hash code.
			return (muster16Id.ToString() + apoIK.ToString()).GetHashCode();
		}
	}
}

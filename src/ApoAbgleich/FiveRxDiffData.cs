/*
 * Holds one FiveRxDiffData row in XML-serializable public fields with seven pzn/faktor/taxe slots,
 * amount fields gesamtBrutto and zuzahlung passed to Tools.getEuroFromCent, and dates as a string
 * and a yyyymmdd int. CompareTo sorts by gesamtBrutto from largest to smallest. The checked state
 * lives in two places: the isChecked flag in memory and a row in apoabgleich..WaWiChecked keyed by
 * apoIK, abgabedatumYYYYMMDD and muster16Id. setChecked and setUnchecked update both, while
 * IsCheckedSQL reads only the table.
 */
using System;
using System.Data.SqlClient;
using System.Xml.Serialization;
using System.Data;
using De.BradeFen.DBCoreLib;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.ApoAbgleich
{
	[XmlRoot("FiveRxDiffData")]
	public class FiveRxDiffData : IComparable<FiveRxDiffData>
	{
        /// <summary>
        /// long here, unlike the int field of the same name in FiveRxData; it is bound as BigInt in
        /// every WaWiChecked query.
        /// </summary>
        [XmlElement("muster16Id")]
        public long     muster16Id;
        [XmlElement("apoIK")]
        public int      apoIK;
        [XmlElement("einlieferndesApoIK")]
        public int      einlieferndesApoIK;
        [XmlElement("requestId")]
        public int      requestId;
        [XmlElement("lieferId")]
        public int      lieferId;
        /// <summary>
        /// Kept as raw text and parsed by Tools.getApoarchivDateTimeFromString each time
        /// getEingangsdatum is called.
        /// </summary>
        [XmlElement("eingangsdatum")]
        public string   eingangsdatum;
        [XmlElement("gesamtBrutto")]
        public int      gesamtBrutto;
        [XmlElement("zuzahlung")]
        public int      zuzahlung;
        /// <summary>
        /// Eight-digit year-month-day int; the WaWiChecked queries bind it unchanged as an Int, so
        /// it must stay in that exact form to match stored rows.
        /// </summary>
        [XmlElement("abgabedatumYYYYMMDD")]
        public int      abgabedatumYYYYMMDD;
        [XmlElement("kassenIK")]
        public int      kassenIK;
        [XmlElement("versNr")]
        public String   versNr;
        [XmlElement("pzn1")]
        public long   pzn1;
        [XmlElement("pzn2")]
        public long   pzn2;
        [XmlElement("pzn3")]
        public long   pzn3;
        [XmlElement("pzn4")]
        public long   pzn4;
        [XmlElement("pzn5")]
        public long   pzn5;
        [XmlElement("pzn6")]
        public long   pzn6;
        [XmlElement("pzn7")]
        public long   pzn7;
        [XmlElement("faktor1")]
        public int    faktor1;
        [XmlElement("faktor2")]
        public int    faktor2;
        [XmlElement("faktor3")]
        public int    faktor3;
        [XmlElement("faktor4")]
        public int    faktor4;
        [XmlElement("faktor5")]
        public int    faktor5;
        [XmlElement("faktor6")]
        public int    faktor6;
        [XmlElement("faktor7")]
        public int    faktor7;
        [XmlElement("taxe1")]
        public int    taxe1;
        [XmlElement("taxe2")]
        public int    taxe2;
        [XmlElement("taxe3")]
        public int    taxe3;
        [XmlElement("taxe4")]
        public int    taxe4;
        [XmlElement("taxe5")]
        public int    taxe5;
        [XmlElement("taxe6")]
        public int    taxe6;
        [XmlElement("taxe7")]
        public int    taxe7;

    	/// <summary>
    	/// Ignored by XmlSerializer, so a deserialized object always starts unchecked regardless of
    	/// the database.
    	/// </summary>
    	[XmlIgnore]
		public bool isChecked = false;

      /// <summary>
      /// The private field is never serialized, but the public ImageStatusAsText property is
      /// read/write without XmlIgnore and so is written as its own element.
      /// </summary>
      [XmlIgnore]
        private string imageStatusAsText;

      /// <summary>
      /// Wraps isChecked without touching the database; only setChecked and setUnchecked also
      /// change the WaWiChecked table.
      /// </summary>
      [XmlIgnore]
        public bool IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                isChecked = value;
            }
        }

        public string ImageStatusAsText
        {
            get
            {
                return imageStatusAsText;
            }
            set
            {
                imageStatusAsText = value;
            }
        }

		public FiveRxDiffData()
		{

		}

		/// <summary>
		/// Returns -1 when this amount is larger, so List.Sort places the highest gesamtBrutto
		/// first; e.g. 500 against 300 gives -1, and equal amounts give 0 with no tie-breaker.
		/// </summary>
		public int CompareTo(FiveRxDiffData other)
		{
			if (gesamtBrutto > other.gesamtBrutto)
				return -1;

			if (gesamtBrutto < other.gesamtBrutto)
				return 1;

			return 0;
		}

        public DateTime getEingangsdatum()
        {
            return Tools.getApoarchivDateTimeFromString(eingangsdatum);
        }

        public DateTime getAbgabedatum()
        {
            return Tools.getDateTimeFromYYYYMMDD(abgabedatumYYYYMMDD);
        }

        public double getBruttoAsEuro()
        {
            return Tools.getEuroFromCent(gesamtBrutto);
        }

        public double getZuzahlungAsEuro()
        {
            return Tools.getEuroFromCent(zuzahlung);
        }

        public string getBruttoAsEuroString()
        {
            // The helper's double result is formatted with N2, which gives two decimals and
            // culture-dependent group and decimal separators.
            return String.Format("{0:N2}", Tools.getEuroFromCent(gesamtBrutto));
        }

        public string getZuzahlungAsEuroString()
        {
            return String.Format("{0:N2}", Tools.getEuroFromCent(zuzahlung));
        }
		/// <summary>
		/// prüft  ob die Rezeptdaten für den Abgleich als Checked markiert sind
		/// </summary>
		/// <returns>true falls gecheckt</returns>
		public bool IsCheckedSQL()
		{
			// Returns true when at least one WaWiChecked row matches all three keys; the in-memory
			// isChecked flag is neither read nor updated here.
			SqlConnection conn = null;

			try
			{
				conn = DBWork.getConnectionForCatalogAPOABGLEICH();
				conn.Open();

				SqlCommand cmd = conn.CreateCommand();
				cmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM apoabgleich..WaWiChecked WHERE ApoIK = @ApoIK AND Abgabedatum = @Abgabedatum AND Muster16Id = @Muster16Id";
				cmd.Parameters.Add("@ApoIK", SqlDbType.Int);
				cmd.Parameters.Add("@Abgabedatum", SqlDbType.Int);
				cmd.Parameters.Add("@Muster16Id", SqlDbType.BigInt);
				cmd.Parameters["@ApoIK"].Value = apoIK;
				cmd.Parameters["@Abgabedatum"].Value = abgabedatumYYYYMMDD;
				cmd.Parameters["@Muster16Id"].Value = muster16Id;
				cmd.Prepare();

				// ExecuteScalar returns the COUNT(*) value, so duplicate rows for the same key
				// still count as checked.
				return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
			}
			catch (Exception ex)
			{
				Log.getInstance().error(this, "Fehler bei Methode IsCheckedSQL()", ex);
				throw;
			}
			finally
			{
				if (conn != null)
				{
					conn.Close();
					conn.Dispose();
				}
			}
		}

		public void setUnchecked()
		{
            // The flag is cleared before the database call, so if the DELETE throws the object
            // already reports unchecked.
            isChecked = false;
            SqlConnection conn = null;
            SqlCommand cmd = null;
			try
			{
                conn = DBWork.getConnectionForCatalogAPOABGLEICH();
                cmd = conn.CreateCommand();
				conn.Open();

                // Deletes every matching row, so duplicate entries for the same key are removed
                // together.
                cmd.CommandText = "DELETE FROM apoabgleich..WaWiChecked WHERE ApoIK = @ApoIK AND Abgabedatum = @Abgabedatum AND Muster16Id = @Muster16Id";
                cmd.Parameters.Add("@ApoIK", SqlDbType.Int);
                cmd.Parameters.Add("@Abgabedatum", SqlDbType.Int);
                cmd.Parameters.Add("@Muster16Id", SqlDbType.BigInt);
                cmd.Parameters["@ApoIK"].Value = apoIK;
                cmd.Parameters["@Abgabedatum"].Value = abgabedatumYYYYMMDD;
                cmd.Parameters["@Muster16Id"].Value = muster16Id;
                cmd.Prepare();


                cmd.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				 Log.getInstance().error(this, "Exception bei Methode: setUnchecked():\n\n" + ex.ToString());
				throw;
			}
			finally
			{
				if (conn != null)
				{
					conn.Close();
					conn.Dispose();
				}
			}
		}

		

		public void setChecked()
		{
            // The flag is set first; if the existence check or the INSERT throws, the object
            // already reports checked although no row may exist.
            isChecked = true;

            // Skips the INSERT when a row already exists, so repeated calls do not add duplicate
            // rows; the check and the INSERT use separate connections.
            if (IsCheckedSQL()) {
                return;
            }

            SqlConnection conn = null;

            try {
                    conn = DBWork.getConnectionForCatalogAPOABGLEICH();
                    conn.Open();

                    SqlCommand cmd = conn.CreateCommand();
                    cmd.CommandTimeout = 240;
                    // Positional VALUES: the three keys in table column order, then getDate(),
                    // which stamps the database server's current time.
                    cmd.CommandText = "INSERT INTO apoabgleich..WaWiChecked VALUES (@ApoIK, @Abgabedatum, @Muster16Id, getDate())";
                    cmd.Parameters.Add("@ApoIK", SqlDbType.Int);
                    cmd.Parameters.Add("@Abgabedatum", SqlDbType.Int);
                    cmd.Parameters.Add("@Muster16Id", SqlDbType.BigInt);
                    cmd.Parameters["@ApoIK"].Value = apoIK;
                    cmd.Parameters["@Abgabedatum"].Value = abgabedatumYYYYMMDD;
                    cmd.Parameters["@Muster16Id"].Value = muster16Id;
                    cmd.Prepare();

                    cmd.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				Log.getInstance().error(this, "Fehler beim setChecked() apoabgleich..WaWiChecked", ex);
				throw;
			}
			finally
			{
				if (conn != null)
				{
					conn.Close();
					conn.Dispose();
				}
			}
		}
	}
}

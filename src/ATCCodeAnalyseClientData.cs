/*
 * Aggregates prescription position rows from a per-year pharmacy database into one KumuAuswertSatz
 * per ATC code. Each entry holds current-year values, previous-year values (_V) and the percentage
 * change between them (_P), while grand totals are summed into the caller's ref variables.
 * getAktJahrKumuAuswertSatzDictionary and getVorjahrKumuAuswertSatzDictionary run the same query
 * from getSQLStatement for a year and month range; the first fills the unsuffixed fields and the
 * second the _V fields. Passing the dictionary returned by one into the other merges both years,
 * and setAbweichungen recomputes the percentages whenever an existing entry grows. Only a
 * current-year call with a null dictionary resets the ten totals to zero.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects
{
	
    public class ATCCodeAnalyseClientData
    {
		/// <summary>
		/// Line separator placed between the fragments in getSQLStatement, so the statement text is
		/// spread over several lines.
		/// </summary>
		private const string NL = "\n";  // Neue Zeile
        private Log log = Log.getInstance();

		
		
        /// <summary>
        /// Ermittelt zu einem Bezugszeitraum (und dessen Parametern) eine Liste
        /// von nach ATC-Codes gruppierten Rezeptdaten (Positionsdaten), 
        /// wie sie für die Grunddarstellung benötigt werden. Dieses Menge
        /// sind die Umsätze, Packunsanzahlen und Rohgewinn-Netto des aktuellen Jahres.
        /// Weiterhin erzeugt diese Methode einen KumuationsObjekt, mit dem
        /// auch gleich die Kumulierungswerte für die "Grunddarstellung"
        /// ermittelt werden können (Umsatz, Packungsanzahl, Rohgewinn netto).
        /// Hinweis: Diese werden nicht bereinigt.
        /// </summary>
        public Dictionary<string, KumuAuswertSatz> getAktJahrKumuAuswertSatzDictionary(SqlConnection con, int jahrJJJJ, int monatVon, int monatBis,
                                                                      string apoIKs, string arztNr, string betriebsNr, string kostentraegerIK,
                                                                      Dictionary<string, KumuAuswertSatz> kumuAuswertDatenDIC, ref double kumuUmsatzGesamt, ref int kumuPackungsanzahlGesamt,
                                                            ref int kumuVerordnungenGesamt, ref double kumuRohgewinnNettoGesamt, ref double kumuUmsatzSprGesamt,
                                                            ref double kumuUmsatz_VGesamt, ref int kumuPackungsanzahl_VGesamt, ref int kumuVerordnungen_VGesamt,
                                                            ref double kumuRohgewinnNetto_VGesamt, ref double kumuUmsatzSpr_VGesamt)
        {
			// Declared outside the try so the finally block can close it; it stays null if
			// building or executing the command throws.
			SqlDataReader auswertDaten = null;
            
            try {
                SqlCommand cr = con.CreateCommand();
                // SqlCommand counts this timeout in seconds, so the query may run up to five
                // minutes before it fails.
                cr.CommandTimeout = 300;

                // The year selects the APO<year> database the statement reads from; apoIKs and the
                // three filter strings become part of the SQL text, see getSQLStatement.
                cr.CommandText = getSQLStatement(jahrJJJJ, apoIKs, arztNr, betriebsNr, kostentraegerIK);

                cr.Parameters.Add("@VonJJMM", SqlDbType.SmallInt);
                cr.Parameters.Add("@BisJJMM", SqlDbType.SmallInt);
                // Builds the two-digit-year month key compared with RZPT.JJMM: for jahrJJJJ 2024
                // and monatVon 3 the string "202403" becomes 202403 - 200000 = 2403. Padding keeps
                // month 3 from being read as "20243".
                cr.Parameters["@VonJJMM"].Value = Convert.ToInt32(jahrJJJJ.ToString() + monatVon.ToString().PadLeft(2, '0')) - 200000;
                // Same conversion for the end month; both bounds are inclusive because the SQL
                // uses BETWEEN.
                cr.Parameters["@BisJJMM"].Value = Convert.ToInt32(jahrJJJJ.ToString() + monatBis.ToString().PadLeft(2, '0')) - 200000;
                auswertDaten = cr.ExecuteReader();

				// A null dictionary starts a fresh evaluation: it is created and all ten totals
				// are set to zero, the previous-year ones included. With a non-null dictionary the
				// totals keep the caller's values and only grow.
				if (kumuAuswertDatenDIC == null) {
					kumuAuswertDatenDIC = new Dictionary<string, KumuAuswertSatz>();
					kumuUmsatzGesamt = 0;
                    kumuPackungsanzahlGesamt = 0;
                    kumuVerordnungenGesamt = 0;
					kumuRohgewinnNettoGesamt = 0;
					kumuUmsatzSprGesamt = 0;

                    kumuUmsatz_VGesamt = 0;
                    kumuPackungsanzahl_VGesamt = 0;
                    kumuVerordnungen_VGesamt = 0;
					kumuRohgewinnNetto_VGesamt = 0;
					kumuUmsatzSpr_VGesamt = 0;
				}
				
                // Each row is one prescription position; it is added to the grand totals and to
                // the entry for its ATC code.
                while (auswertDaten.Read()) {
                    KumuAuswertSatz kumuAuswertSatz;
					string ATCCode = Tools.getStringField(auswertDaten, "ATCCode");
					
					// The descriptions are used only when a new entry is created; later rows for
					// the same ATC code do not overwrite them.
					string Bez1 = Tools.getStringField(auswertDaten, "Bez1");
					string Bez2 = Tools.getStringField(auswertDaten, "Bez2");
					string Bez3 = Tools.getStringField(auswertDaten, "Bez3");
					string Bez4 = Tools.getStringField(auswertDaten, "Bez4");
					string Bez5 = Tools.getStringField(auswertDaten, "Bez5");
                    

					bool isSprechstundenbedarf = Tools.getBooleanField(auswertDaten, "IsSprStB");
					double Taxe = (double)Tools.getDecimalField(auswertDaten, "Taxe");
					Int16 Packungsanzahl = Tools.getInt16Field(auswertDaten, "Packungen");
					double Rohgewinn = (double)Tools.getDecimalField(auswertDaten, "Rohgewinn");
                    // The query always delivers 1 here, so Verordnungen counts the matching
                    // position rows.
                    int Verordnungen = Tools.getIntField(auswertDaten, "Verordnungen");

                    // A miss leaves the entry null, which selects creation below instead of
                    // accumulation.
                    if(!kumuAuswertDatenDIC.TryGetValue(ATCCode, out kumuAuswertSatz))
						kumuAuswertSatz = null;
						
					// Sprechstundenbedarf rows count their Taxe twice, in Umsatz and in UmsatzSpr;
					// other rows add zero to UmsatzSpr.
					double UmsatzSpr = (isSprechstundenbedarf ? Taxe : 0);
					
					// Grundausgangsdaten aufkumulieren zur Bildung von Gesamtgrößen (für Gesamtanteilberechnung)
					kumuUmsatzGesamt += Taxe;
					kumuPackungsanzahlGesamt += Packungsanzahl;
					kumuVerordnungenGesamt += Verordnungen;
					kumuRohgewinnNettoGesamt += Rohgewinn;
					kumuUmsatzSprGesamt += UmsatzSpr;
					// Bilde Extra Kumulierung Aufkumulierung nach ATC-Code zur Darstellungsbildung
					if(kumuAuswertSatz != null) {
						// Only the current-year fields grow here. Any _V values filled earlier by
						// getVorjahrKumuAuswertSatzDictionary are left as they are.
						kumuAuswertSatz.Umsatz += Taxe;
						kumuAuswertSatz.Packungsanzahl += Packungsanzahl;
						kumuAuswertSatz.RohgewinnNetto += Rohgewinn;
						kumuAuswertSatz.Verordnungen += Verordnungen;
						kumuAuswertSatz.UmsatzSpr += UmsatzSpr;

						// Recomputes all five percentages from the new sums, so an entry that
						// already had previous-year values now shows the real change instead of
						// its initial value.
						setAbweichungen(kumuAuswertSatz);
					} else {
						// A code seen for the first time gets the row's current values and zero
						// for all previous-year values. Each change is set to +100 %, except
						// UmsatzSpr_P, which is 0 when the row has no Sprechstundenbedarf
						// turnover. If the previous-year pass later finds the same code,
						// setAbweichungen replaces these percentages.
						kumuAuswertSatz = new KumuAuswertSatz(ATCCode, Bez1, Bez2, Bez3, Bez4, Bez5, 
						                                      Taxe, Packungsanzahl, Rohgewinn, Verordnungen, UmsatzSpr,
						                                      0,0,0,0,0, 
						                                      100,100,100,100,(UmsatzSpr == 0 ? 0 : 100));
						// Add is reached only after a failed TryGetValue, so the key cannot
						// already exist here.
						kumuAuswertDatenDIC.Add(ATCCode, kumuAuswertSatz);
					}
				}
				// Returns the dictionary that was passed in, or the new one, so the caller can
				// hand it to the previous-year method.
				return kumuAuswertDatenDIC;
			} finally {
				// Closes the reader even when reading or accumulating throws, so the connection
				// can run its next command.
				if (auswertDaten != null) 
					auswertDaten.Close();
            }
        }

        /// <summary>
        /// Counterpart of getAktJahrKumuAuswertSatzDictionary for the comparison year: the same
        /// query for jahrJJJJ and the month range, summed into the _V fields and the five _V
        /// totals. Unlike the current-year method it creates a missing dictionary without resetting
        /// any total. The caller therefore has to start these totals at zero, or have them reset by
        /// a preceding current-year call with a null dictionary.
        /// </summary>
        public Dictionary<string, KumuAuswertSatz> getVorjahrKumuAuswertSatzDictionary(SqlConnection con, int jahrJJJJ, int monatVon, int monatBis,
                                                              string apoIKs, string arztNr, string betriebsNr, string kostentraegerIK,
                                                              Dictionary<string, KumuAuswertSatz> kumuAuswertDatenDIC,
                                                              ref double kumuUmsatz_VGesamt, ref int kumuPackungsanzahl_VGesamt, ref int kumuVerordnungen_VGesamt,
                                                              ref double kumuRohgewinnNetto_VGesamt, ref double kumuUmsatzSpr_VGesamt)
        {
            SqlDataReader auswertDaten = null;
            try
            {
                SqlCommand cr = con.CreateCommand();
                cr.CommandTimeout = 300;

                cr.CommandText = getSQLStatement(jahrJJJJ, apoIKs, arztNr, betriebsNr, kostentraegerIK);

                cr.Parameters.Add("@VonJJMM", SqlDbType.SmallInt);
                cr.Parameters.Add("@BisJJMM", SqlDbType.SmallInt);
                // Same JJMM conversion as in the current-year method, e.g. 2023 and month 12 give
                // 2312.
                cr.Parameters["@VonJJMM"].Value = Convert.ToInt32(jahrJJJJ.ToString() + monatVon.ToString().PadLeft(2, '0')) - 200000;
                cr.Parameters["@BisJJMM"].Value = Convert.ToInt32(jahrJJJJ.ToString() + monatBis.ToString().PadLeft(2, '0')) - 200000;
                auswertDaten = cr.ExecuteReader();

                if (kumuAuswertDatenDIC == null)
                    kumuAuswertDatenDIC = new Dictionary<string, KumuAuswertSatz>();

                while (auswertDaten.Read())
                {
                    KumuAuswertSatz kumuAuswertSatz;
                    string ATCCode = Tools.getStringField(auswertDaten, "ATCCode");

                    string Bez1 = Tools.getStringField(auswertDaten, "Bez1");
                    string Bez2 = Tools.getStringField(auswertDaten, "Bez2");
                    string Bez3 = Tools.getStringField(auswertDaten, "Bez3");
                    string Bez4 = Tools.getStringField(auswertDaten, "Bez4");
                    string Bez5 = Tools.getStringField(auswertDaten, "Bez5");

                    bool isSprechstundenbedarf = Tools.getBooleanField(auswertDaten, "IsSprStB");
                    double Taxe = (double)Tools.getDecimalField(auswertDaten, "Taxe");
                    Int16 Packungsanzahl = Tools.getInt16Field(auswertDaten, "Packungen");
                    double Rohgewinn = (double)Tools.getDecimalField(auswertDaten, "Rohgewinn");
                    int Verordnungen = Tools.getIntField(auswertDaten, "Verordnungen");

                    if (!kumuAuswertDatenDIC.TryGetValue(ATCCode, out kumuAuswertSatz))
                        kumuAuswertSatz = null;
                    
                    double UmsatzSpr = (isSprechstundenbedarf ? Taxe : 0);

                    // Grundausgangsdaten aufkumulieren zur Bildung von Gesamtgrößen (für Gesamtanteilberechnung)
                    kumuUmsatz_VGesamt += Taxe;
                    kumuPackungsanzahl_VGesamt += Packungsanzahl;
                    kumuVerordnungen_VGesamt += Verordnungen;
                    kumuRohgewinnNetto_VGesamt += Rohgewinn;
                    kumuUmsatzSpr_VGesamt += UmsatzSpr;
                    
                    // Bilde Extra Kumulierung Aufkumulierung nach ATC-Code zur Darstellungsbildung
                    if (kumuAuswertSatz != null)
                    {
                        // Only the previous-year fields grow, then the change is recomputed
                        // against whatever current values the entry already holds.
                        kumuAuswertSatz.Umsatz_V += Taxe;
                        kumuAuswertSatz.Packungsanzahl_V += Packungsanzahl;
                        kumuAuswertSatz.RohgewinnNetto_V += Rohgewinn;
                        kumuAuswertSatz.Verordnungen_V += Verordnungen;
                        kumuAuswertSatz.UmsatzSpr_V += UmsatzSpr;

                        setAbweichungen(kumuAuswertSatz);
                    }
                    else
                    {
                        // A code not yet known from the current year gets zero current values and
                        // -100 % for each change, meaning all of it was lost. UmsatzSpr_P stays 0
                        // when the row has no Sprechstundenbedarf turnover.
                        kumuAuswertSatz = new KumuAuswertSatz(ATCCode, Bez1, Bez2, Bez3, Bez4, Bez5,
                                                              0, 0, 0, 0, 0,
                                                              Taxe, Packungsanzahl, Rohgewinn, Verordnungen, UmsatzSpr,
                                                              -100, -100, -100, -100, (UmsatzSpr == 0 ? 0 : -100));
                        kumuAuswertDatenDIC.Add(ATCCode, kumuAuswertSatz);
                    }
                }
                // Returns the same dictionary instance that was passed in, or the newly created
                // one.
                return kumuAuswertDatenDIC;
            }
            finally
            {
                if (auswertDaten != null)
                    auswertDaten.Close();
            }
        }

        

        /// <summary>
        /// Sets each _P value to the percentage change of the current sum against the previous-year
        /// sum: current * 100 / previous - 100. With a previous value of zero and a non-zero
        /// current value the change becomes 100. When both are zero the existing _P value is left
        /// as it is, so it keeps what the constructor set.
        /// </summary>
        private void setAbweichungen(KumuAuswertSatz kumuAuswertSatz)
        {
            if (kumuAuswertSatz.Umsatz_V != 0)
                kumuAuswertSatz.Umsatz_P = (kumuAuswertSatz.Umsatz * 100 / kumuAuswertSatz.Umsatz_V) - 100;
            else
            {
                if (kumuAuswertSatz.Umsatz != 0)
                    kumuAuswertSatz.Umsatz_P = 100;
            }

            if (kumuAuswertSatz.Packungsanzahl_V != 0)
                kumuAuswertSatz.Packungsanzahl_P = (kumuAuswertSatz.Packungsanzahl * 100d / kumuAuswertSatz.Packungsanzahl_V) - 100;
            else
            {
                if (kumuAuswertSatz.Packungsanzahl != 0)
                    kumuAuswertSatz.Packungsanzahl_P = 100;
            }

            if (kumuAuswertSatz.RohgewinnNetto_V != 0)
                kumuAuswertSatz.RohgewinnNetto_P = (kumuAuswertSatz.RohgewinnNetto * 100 / kumuAuswertSatz.RohgewinnNetto_V) - 100;
            else
            {
                if (kumuAuswertSatz.RohgewinnNetto != 0)
                    kumuAuswertSatz.RohgewinnNetto_P = 100;
            }

            if (kumuAuswertSatz.Verordnungen_V != 0)
                kumuAuswertSatz.Verordnungen_P = (kumuAuswertSatz.Verordnungen * 100d / kumuAuswertSatz.Verordnungen_V) - 100;
            else
            {
                if (kumuAuswertSatz.Verordnungen != 0)
                    kumuAuswertSatz.Verordnungen_P = 100;
            }

            if (kumuAuswertSatz.UmsatzSpr_V != 0)
                kumuAuswertSatz.UmsatzSpr_P = (kumuAuswertSatz.UmsatzSpr * 100 / kumuAuswertSatz.UmsatzSpr_V) - 100;
            else
            {
                if (kumuAuswertSatz.UmsatzSpr != 0)
                    kumuAuswertSatz.UmsatzSpr_P = 100;
            }
        }
        
        
		private String getSQLStatement(int jahrJJJJ, String apoIKs, String arztNr, String betriebsNr, String kostentraegerIK) {
            // apoIKs is placed verbatim inside IN (...), so it must be a comma-separated list.
            // arztNr, betriebsNr and kostentraegerIK are appended verbatim as further WHERE
            // conditions, so each must be empty or a complete condition that starts with AND.
            return "SELECT "+NL+
                   "   POS.PZN"+NL+
                   " , RZPT.JJMM"+NL+
                   " , RZPT.PIC"+NL+
                   " , POS.Stelle"+NL+
                   " , RZPT.IsSprStB"+NL+
                   " , ARZ.ATCCode"+NL+
                   " , ATC.BEZ1"+NL+
                   " , ATC.BEZ2"+NL+
                   " , ATC.BEZ3"+NL+
                   " , ATC.BEZ4"+NL+
                   " , ATC.BEZ5"+NL+
                   " , POS.Packungen"+NL+
                   " , 1 AS Verordnungen"+NL+
                   " , Convert(Money,POS.Rohgewinn)/100 AS Rohgewinn"+NL+
                   " , CASE WHEN POS.TaxeAusgewiesen <> 0 THEN"+NL+
                   "   Convert(Money,POS.TaxeAusgewiesen)/100"+NL+
                   "ELSE"+NL+
                   "   Convert(Money,POS.TaxeBerechnet)/100" + NL +
                   "END AS Taxe" + NL +
                   "FROM " + NL +
                   "   APO" + jahrJJJJ.ToString() + "..Rezeptdaten RZPT " + NL +
                   "LEFT OUTER JOIN" + NL +
                   "   APO" + jahrJJJJ.ToString() + "..Positionsdaten POS ON" + NL +
                   "       RZPT.JJMM = POS.JJMM " + NL +
                   "   AND RZPT.PIC = POS.PIC " + NL +
                   "LEFT OUTER JOIN" + NL +
                   "   ARZNEI..Arzneidaten ARZ ON" + NL +
                   "   POS.PZN = ARZ.PZN" + NL +
                   "   AND RZPT.Abgabedatum BETWEEN ARZ.Gueltig AND ARZ.UnGueltig" + NL +
                   "LEFT OUTER JOIN" + NL +
                   "   ARZNEI..ATC ATC ON" + NL +
                   "   ARZ.ATCCode = ATC.ATCCode " + NL +
                   "WHERE" + NL +
                   "   RZPT.JJMM BETWEEN @VonJJMM AND @BisJJMM" + NL +
                   "   AND RZPT.ApoIK in ("+apoIKs+")" + NL +
                   arztNr + betriebsNr + kostentraegerIK + 
                   "   AND POS.IsAuswertungsRelevant = 1" + NL +
                   "   AND POS.IsPackungsStatistikRelevant = 1";
        }
 
 
		
		/******************************************************************************************************
		 * Die innere Klasse mit den "Roh"-Kumulierungswerten für Anwendung bei Grunddarstellung
		 *******************************************************************************************************/
        public class KumuAuswertSatz
        {
            /// <summary>
            /// Takes three groups of five values, each group in the order Umsatz, Packungsanzahl,
            /// RohgewinnNetto, Verordnungen, UmsatzSpr: current year, previous year (_V) and
            /// percentage change (_P).
            /// </summary>
            public KumuAuswertSatz(string aTCCode, string bez1, string bez2, string bez3, string bez4, string bez5,
                                   double umsatz, int packungsanzahl, double rohgewinnNetto, int verordnungen, double umsatzSpr,
                                   double umsatz_V, int packungsanzahl_V, double rohgewinnNetto_V, int verordnungen_V, double umsatzSpr_V,  
                                   double umsatz_P, double packungsanzahl_P, double rohgewinnNetto_P, double verordnungen_P, double umsatzSpr_P)
            {
                this.ATCCode = aTCCode;
                Bez1 = bez1;
                Bez2 = bez2;
                Bez3 = bez3;
                Bez4 = bez4;
                Bez5 = bez5;
                this.Umsatz = umsatz;
                this.Packungsanzahl = packungsanzahl;
                this.RohgewinnNetto = rohgewinnNetto;
                this.Verordnungen = verordnungen;
                this.UmsatzSpr = umsatzSpr;
                this.Umsatz_V = umsatz_V;
                this.Packungsanzahl_V = packungsanzahl_V;
                this.RohgewinnNetto_V = rohgewinnNetto_V;
                this.Verordnungen_V = verordnungen_V;
                this.UmsatzSpr_V = umsatzSpr_V;
                this.Umsatz_P = umsatz_P;
                this.Packungsanzahl_P = packungsanzahl_P;
                this.RohgewinnNetto_P = rohgewinnNetto_P;
                this.Verordnungen_P = verordnungen_P;
                this.UmsatzSpr_P = umsatzSpr_P;
            }
            
            /// <summary>
            /// Key under which the entry is stored in the dictionaries built above.
            /// </summary>
            public string ATCCode { get; set; }
            
            public string Bez1 { get; set; }
            public string Bez2 { get; set; }
            public string Bez3 { get; set; }
            public string Bez4 { get; set; }
            public string Bez5 { get; set; }
            
            /// <summary>
            /// Current-year sums, filled by getAktJahrKumuAuswertSatzDictionary.
            /// </summary>
            public double Umsatz { get; set; }
            public int Packungsanzahl { get; set; }
            public double RohgewinnNetto { get; set; }
            public int Verordnungen { get; set; }
            public double UmsatzSpr { get; set; }

            /// <summary>
            /// Previous-year sums, filled by getVorjahrKumuAuswertSatzDictionary.
            /// </summary>
            public double Umsatz_V { get; set; }
            public int Packungsanzahl_V { get; set; }
            public double RohgewinnNetto_V { get; set; }
            public int Verordnungen_V { get; set; }
            public double UmsatzSpr_V { get; set; }

            /// <summary>
            /// Percentage change of current against previous year, set by the constructor and
            /// updated by setAbweichungen. A value of 100 means new or doubled, and -100 means
            /// nothing left.
            /// </summary>
            public double Umsatz_P { get; set; }
            public double Packungsanzahl_P { get; set; }
            public double RohgewinnNetto_P { get; set; }
            public double Verordnungen_P { get; set; }
            public double UmsatzSpr_P { get; set; }
       }
    }
}

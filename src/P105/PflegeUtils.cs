using System;
using System.Collections.Generic;
using De.BradeFen.CommonLib.Objects.Online;
using De.BradeFen.CommonLib.Objects.Online.HimiAnlage2u4;

namespace De.BradeFen.CommonLib.Objects.P105
{
    /// <summary>
    /// Splits nursing-care aid costs between care insurer (Kasse), allowance office (Beihilfe) and
    /// insured person. All PG54 caps depend on VersorgungsMonat, so set it to the month being
    /// billed before calling any PG54 method.
    /// </summary>
    public class PflegeUtils
    {
        public const String ARTIKEL_NR_MUNDSCHUTZ = "54.99.01.2001";
        public const String ARTIKEL_NR_PARTIKEL_FILTER_HALBMASKEN = "54.99.01.5001";
        public const String ARTIKEL_NR_SCHUTZSCHUERZEN_EINMALGEBRAUCH = "54.99.01.3001";
        public const String ARTIKEL_NR_EINMALLAETZCHEN = "54.99.01.4001";

        private DateTime versorgungsMonat;
        public DateTime VersorgungsMonat
        {
            get { return versorgungsMonat; }
            set { versorgungsMonat = value; }
        }

        public PflegeUtils()
        {
            // The default is the first day of the current month at midnight, local time. Fixed
            // sums are looked up by this date, so a caller billing a past month must use the other
            // constructor or the setter.
            versorgungsMonat = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1, 0, 0, 0);
        }

        public PflegeUtils(DateTime versorgungsMonat)
        {
            this.versorgungsMonat = versorgungsMonat;
        }

        /// <summary>
        /// Für PG54
        /// Gibt die Summe der Forderung des Lieferanten an die Beihilfestelle wieder für die 
        /// Versorgung im laufenden Leistungsmonat.
        /// ACHTUNG : Davon aus wenn der Patient nicht beihilfeberechtigt ist
        /// </summary>
        /// <returns>
        /// Zahlbetrag Beihilfe zur Findung der Zuzahlung in der PG54
        /// </returns>
        public double GetZahlbetragBeihilfePG54(double warenwertPG54, bool isBeihilfeberechtigt, List<Zahlbetraege> listOfZahlbetraegeHistory)
        {
            double zahlbetrag = 0.0;
            if (isBeihilfeberechtigt)
            {
                double restBedarf = GetPG54VerfuegbarerBeihilfeRestZahlbetrag(listOfZahlbetraegeHistory, isBeihilfeberechtigt);
                zahlbetrag = Tools.round(warenwertPG54 / 2, 2);

                // The fixed-sum cap is applied before the remaining-budget cap. The result is the
                // smaller of half the value, the monthly fixed sum, and what the history has left.
                if (zahlbetrag > GetPG54FestbetragMitBeihilfeInAbhaengigkeitVomVersorgungsMonat())
                    zahlbetrag = GetPG54FestbetragMitBeihilfeInAbhaengigkeitVomVersorgungsMonat();

                // When the history has already used the whole Beihilfe fixed sum, restBedarf is 0,
                // so this returns 0.
                if (zahlbetrag > restBedarf)
                    zahlbetrag = restBedarf;
            }
            else
                zahlbetrag = 0.0;

            return zahlbetrag;
        }

        /// <summary>
        /// Für PG54
        /// Gibt die Summe der Forderung des Lieferanten an die Pflegekasse wieder für die 
        /// Versorgung im laufenden Leistungsmonat.
        /// ACHTUNG : Die Methode geht davon aus wenn der Patient nicht beihilfeberechtigt ist dass warenwertPG54 lauter 42,25 ergibt 
        /// und die Eigenbeteiligung nicht in die Rechnung eingeht!
        /// </summary>
        /// <returns>
        /// Zahlbetrag Kasse
        /// </returns>
        public double GetZahlbetragKassePG54(double warenwertPG54, bool isBeihilfeberechtigt , List<Zahlbetraege> listOfZahlbetraegeHistory)
        {
            // The remaining Kasse budget is read before the branch so that one cap applies to both
            // cases. The result can never exceed what is left of the monthly fixed sum after
            // earlier payments.
            double restBedarf = GetPG54VerfuegbarerKassenRestZahlbetrag(listOfZahlbetraegeHistory , isBeihilfeberechtigt );

            double zahlbetrag = 0.0;
            if (isBeihilfeberechtigt)
            {
                // The Kasse half is rounded down while the Beihilfe half is rounded normally. Odd
                // cent amounts can therefore leave a cent that neither payer covers, and that cent
                // ends up in the patient share.
                zahlbetrag = Tools.roundDown((warenwertPG54 / 2),2);

                if (zahlbetrag > GetPG54FestbetragMitBeihilfeInAbhaengigkeitVomVersorgungsMonat())
                    zahlbetrag = GetPG54FestbetragMitBeihilfeInAbhaengigkeitVomVersorgungsMonat();
            }
            else
            {
                // Without Beihilfe the Kasse carries the full value, limited by the larger fixed
                // sum for the month.
                zahlbetrag = warenwertPG54;

                if (zahlbetrag > GetPG54FestbetragOhneBeihilfeInAbhaengigkeitVomVersorgungsMonat())
                    zahlbetrag = GetPG54FestbetragOhneBeihilfeInAbhaengigkeitVomVersorgungsMonat();
            }

            if (zahlbetrag > restBedarf)
                zahlbetrag = restBedarf;

            return zahlbetrag;
        }

        /// <summary>
        /// Gibt die Summe der Zahlungsforderung des Versicherten beim Lieferanten wieder.
        /// In den Betrag geht die Obergrenze durch den Versorgungsmonat ein.
        /// </summary>
        public double GetZuLeistendeZahlungVersicherterPG54(double warenwertPG54, bool isBeihilfeberechtigt, List<Zahlbetraege> listOfZahlbetraegeHistory)
        {
            // The insured person pays the supplier their own share plus the Beihilfe share. The
            // Beihilfe part is settled by the insured person and not billed to the allowance
            // office by the supplier.
            return GetEigenanteilPatientPG54(warenwertPG54, isBeihilfeberechtigt , listOfZahlbetraegeHistory )
                + GetZahlbetragBeihilfePG54(warenwertPG54, isBeihilfeberechtigt , listOfZahlbetraegeHistory);
        }
        
        /// <summary>
        /// Summe Barkauf Rechnung an Versicherten
        /// </summary>
        /// <returns>Eigenanteil Patient in Euro PG 54 nach Kassenabzug und Beihilfeabzug</returns>
        public double GetEigenanteilPatientPG54(double warenwertPG54, bool isBeihilfeberechtigt, List<Zahlbetraege> listOfZahlbetraegeHistory)
        {
            // The patient pays what is left after both payers. Each payer share is capped by its
            // monthly fixed sum and by what the history already used, so once the caps are
            // exhausted the patient carries the full value. With no cap reached and even halves,
            // 40.00 gives Beihilfe 20.00, Kasse 20.00 and patient 0.00.
            return warenwertPG54 - GetZahlbetragBeihilfePG54(warenwertPG54, isBeihilfeberechtigt, listOfZahlbetraegeHistory ) - GetZahlbetragKassePG54(warenwertPG54, isBeihilfeberechtigt, listOfZahlbetraegeHistory );
        }

        /// <summary>
        /// Eigenanteil für den Patienten
        /// Sonderregelung
        /// Systemimmanente Rundungsfehler werden vermieden, indem die Eigenanteile innerhalb vom aktuellen Leistungsmonat 
        /// aufaddiert werden und erst am Endzeitpunkt die Ermittlung des Eigenanteils für den Patienten stattfindet. 
        /// Über diese Logik wird der durchschnittliche Eigenanteil vom Patienten berechnet und
        /// damit wird der durchschnittliche Zahlbetrag Kasse genau getroffen.
        /// (Durchschnittlicher Zahlbetrag Kasse verlangt
        /// durchschnittlichen Eigenanteil Patient)
        /// Die Methode GetGesamtSummeEigenanteilPatientPG54(List'Zahlbetraege' listOfZahlbetraegeHistory) 
        /// gibt jeweils die akkumulierte Summe wieder.
        /// </summary>
        /// <returns>Eigenanteil Patient in Euro</returns>
        public double GetEigenanteilPatientPG54ImLaufendenVersorgungsMonat(double warenwertPG54, bool isBeihilfeberechtigt, List<Zahlbetraege> listOfZahlbetraegeHistory)
        {
            double eigenanteilPatientAbschluss = 0.0;
            if ((listOfZahlbetraegeHistory == null) || (listOfZahlbetraegeHistory.Count == 0))
            {
                eigenanteilPatientAbschluss  = GetEigenanteilPatientPG54(warenwertPG54, isBeihilfeberechtigt , listOfZahlbetraegeHistory);
            }
            else
            {
                // Both branches compute the current share the same way. Only a non-empty history
                // adds the accumulated shares already recorded this month, so the result is a
                // running monthly total, not this delivery alone.
                eigenanteilPatientAbschluss  = GetEigenanteilPatientPG54(warenwertPG54, isBeihilfeberechtigt , listOfZahlbetraegeHistory );

                // The history must hold this month's entries only. Entries from other months would
                // be added into the running total unchanged.
                eigenanteilPatientAbschluss  += GetGesamtSummeEigenanteilPatientPG54(listOfZahlbetraegeHistory);
            }

            return eigenanteilPatientAbschluss;
        }

        /// <summary>
        /// Gibt die Summe der Zahlungsforderung des Versicherten beim Lieferanten wieder.
        /// In den 25,55 Euro die 10% Eigenbeteiligung die wiederum auch nochmals von den reduzierten Betrag berechnet wird.
        /// </summary>
        public double GetZuLeistendeZahlungVersicherterPG51(double warenwertPG51, bool isBeihilfeberechtigt, bool isBefreitPG51)
        {
            return GetEigenanteilPatientPG51(warenwertPG51, isBeihilfeberechtigt, isBefreitPG51 ) + GetZahlbetragBeihilfePG51(warenwertPG51, isBeihilfeberechtigt);
        }

        /// <summary>
        /// Eigenanteil für den Patienten
        /// Die 10% Eigenbeteiligung die wiederum auch nochmals von den reduzierten Betrag berechnet wird.
        /// </summary>
        /// <returns>Eigenanteil Patient in Euro</returns>
        public double GetEigenanteilPatientPG51(double warenwertPG51, bool isBeihilfeberechtigt, bool isBefreitPG51)
        {
            if (isBefreitPG51 == true)
            {
                // Exempt persons pay no co-payment, and GetZahlbetragKassePG51 then deducts
                // nothing.
                return 0.0;
            }
            else
            {
                double tmpEigenbeteiligungVersicherter = 0.0;
                if (isBeihilfeberechtigt)
                {
                    // With Beihilfe the 10 percent co-payment is taken from the Kasse half only.
                    // For example, 25.50 gives a half of 12.75 and a co-payment of 1.275 before
                    // rounding to two places.
                    tmpEigenbeteiligungVersicherter = Tools.round(Tools.round(warenwertPG51 / 2 , 2) * 10 / 100,2);
                }
                else
                {
                    // Without Beihilfe the co-payment is 10 percent of the full value. For
                    // example, 25.50 gives 2.55.
                    tmpEigenbeteiligungVersicherter = Tools.round(warenwertPG51 * 10 / 100 , 2);
                }

                return tmpEigenbeteiligungVersicherter;
            }
        }

        /// <summary>
        /// Gibt die Summe der Forderung des Lieferanten an die Beihilfestelle wieder für die 
        /// Versorgung im laufenden Leistungsmonat.
        /// ACHTUNG : Davon aus wenn der Patient nicht beihilfeberechtigt ist
        /// </summary>
        /// <returns>
        /// Zahlbetrag Beihilfe
        /// </returns>
        public double GetZahlbetragBeihilfePG51(double warenwertPG51, bool isBeihilfeberechtigt)
        {
            double tmpZahlbetragBeihilfe = 0.0;
            if (isBeihilfeberechtigt)
            {
                // PG51 Beihilfe is half the value, with no monthly cap and no history.
                tmpZahlbetragBeihilfe = Tools.round((warenwertPG51 / 2) , 2);
            }
            else
                tmpZahlbetragBeihilfe = 0.0;

            return tmpZahlbetragBeihilfe;
        }

        /// <summary>
        /// Gibt die Summe der Forderung des Lieferanten an die Pflegekasse wieder für die 
        /// Versorgung im laufenden Leistungsmonat.
        /// ACHTUNG : Die Methode geht davon aus wenn der Patient nicht beihilfeberechtigt ist dass warenwertPG51 lauter 25,55 ergibt 
        /// und die Eigenbeteiligung nicht in die Rechnung eingeht!
        /// </summary>
        /// <returns>
        /// Zahlbetrag Kasse in Euro
        /// </returns>
        public double GetZahlbetragKassePG51(double warenwertPG51, bool isBeihilfeberechtigt, bool isBefreitPG51)
        {
            double tmpZahlbetragKasse = 0.0;
            if (isBeihilfeberechtigt)
            {
                tmpZahlbetragKasse = Tools.roundDown((warenwertPG51 / 2),2);
            }
            else
            {
                tmpZahlbetragKasse = warenwertPG51;
            }

            // The Kasse amount is the Kasse part minus the patient co-payment. PG51 amounts are
            // not capped by fixed sums or by history here, so callers must pass an already limited
            // value.
            return tmpZahlbetragKasse - GetEigenanteilPatientPG51(warenwertPG51, isBeihilfeberechtigt, isBefreitPG51);
        }

        /// <summary>
        /// Repressentiert einen Restbedarf vv. Kassen Zahlbetrag
        /// </summary>
        /// <returns>isErschöpft</returns>
        public bool IsPG54KassenZahlbetragErschoepft(List<Zahlbetraege> listOfZahlbetraege, bool isBeifilfeberechtigt)
        {
            // Exhausted means the remaining budget is 0 or less. The remaining value is clamped at
            // 0, so in practice this is exactly 0.
            return GetPG54VerfuegbarenKassenRestZahlbetrag(listOfZahlbetraege, isBeifilfeberechtigt) <= 0.0;
        }

        /// <summary>
        /// Repressentiert einen Restbedarf vv. Kassen Zahlbetrag
        /// </summary>
        /// <returns>VerfuegbarenKassenRestZahlbetrag</returns>
        public double GetPG54VerfuegbarenKassenRestZahlbetrag(List<Zahlbetraege> listOfZahlbetraege, bool isBeihilfeberechtigt)
        {
            if (listOfZahlbetraege == null)
            {
                // A null history is treated as empty, so the full monthly fixed sum is available.
                listOfZahlbetraege = new List<Zahlbetraege>();
            }
            double summeZahlbetraegeKasse = 0.0;
            foreach (Zahlbetraege zahlbetragTmp in listOfZahlbetraege)
            {
                summeZahlbetraegeKasse += zahlbetragTmp.ZahlbetragKassePG54;
            }

            double restZahlbetragKasse = 0.0;
            if (isBeihilfeberechtigt)
            {
                restZahlbetragKasse = GetPG54FestbetragMitBeihilfeInAbhaengigkeitVomVersorgungsMonat() - summeZahlbetraegeKasse;
            }
            else
            {
                restZahlbetragKasse = GetPG54FestbetragOhneBeihilfeInAbhaengigkeitVomVersorgungsMonat() - summeZahlbetraegeKasse;
            }

            // Overpayment in the history never yields a negative budget. It is clamped to 0.
            if (restZahlbetragKasse < 0.0)
                restZahlbetragKasse = 0.0;

            return restZahlbetragKasse;
        }

        /// <summary>
        /// Repressentiert einen Restbedarf vv. Beihilfe Zahlbetrag
        /// </summary>
        /// <returns>isErschöpft</returns>
        public bool IsPG54BeihilfeZahlbetragErschoepft(List<Zahlbetraege> listOfZahlbetraege, bool isBeifilfeberechtigt )
        {
            return GetPG54VerfuegbarerBeihilfeRestZahlbetrag(listOfZahlbetraege,isBeifilfeberechtigt) <= 0.0;
        }

        /// <summary>
        /// Repressentiert einen Restbedarf vv. Beihilfe Zahlbetrag
        /// </summary>
        /// <returns>VerfuegbarerBeihilfeRestZahlbetrag</returns>
        public double GetPG54VerfuegbarerBeihilfeRestZahlbetrag(List<Zahlbetraege> listOfZahlbetraege , bool isBeihilfeberechtigt)
        {
            if (listOfZahlbetraege == null)
            {
                listOfZahlbetraege = new List<Zahlbetraege>();
            }

            double summeZahlbetraegeBeihilfe = 0.0;
            foreach (Zahlbetraege zahlbetragTmp in listOfZahlbetraege)
            {
                summeZahlbetraegeBeihilfe += zahlbetragTmp.ZahlbetragBeihilfePG54;
            }

            double restZahlbetragBeihilfe = 0.0;
            if (isBeihilfeberechtigt)
            {
                restZahlbetragBeihilfe = GetPG54FestbetragMitBeihilfeInAbhaengigkeitVomVersorgungsMonat () - summeZahlbetraegeBeihilfe;
            }
            else
            {
                // Without Beihilfe entitlement there is no Beihilfe budget at all, so every caller
                // receives 0.
                restZahlbetragBeihilfe = 0;
            }

            if (restZahlbetragBeihilfe < 0.0)
                restZahlbetragBeihilfe = 0.0;

            return restZahlbetragBeihilfe;
        }

        /// <summary>
        /// Repressentiert einen Restbedarf vv. Kassen Zahlbetrag
        /// </summary>
        /// <returns>VerfuegbarenKassenRestZahlbetrag</returns>
        public double GetPG54VerfuegbarerKassenRestZahlbetrag(List<Zahlbetraege> listOfZahlbetraege, bool isBeihilfeberechtigt)
        {
            if (listOfZahlbetraege == null)
            {
                listOfZahlbetraege = new List<Zahlbetraege>();
            }
            double summeZahlbetraegeKasse = 0.0;
            foreach (Zahlbetraege zahlbetragTmp in listOfZahlbetraege)
            {
                summeZahlbetraegeKasse += zahlbetragTmp.ZahlbetragKassePG54;
            }

            double restZahlbetragKasse = 0.0;
            if (isBeihilfeberechtigt)
            {
                restZahlbetragKasse = GetPG54FestbetragMitBeihilfeInAbhaengigkeitVomVersorgungsMonat()  - summeZahlbetraegeKasse;
            }
            else
            {
                restZahlbetragKasse = GetPG54FestbetragOhneBeihilfeInAbhaengigkeitVomVersorgungsMonat()  - summeZahlbetraegeKasse;
            }

            if (restZahlbetragKasse < 0.0)
                restZahlbetragKasse = 0.0;

            return restZahlbetragKasse;
        }

        /// <summary>
        /// Gibt die aufsummierte Gesamtsumme der vorher schon in einem Leistungsmonat erfassten
        /// Beihilfezahlbeträge wieder
        /// </summary>
        public double GetGesamtSummeZahlbetragBeihilfePG54(List<Zahlbetraege> listOfZahlbetraegeHistory)
        {
            // Null counts as no earlier entries, giving a total of 0.
            if (listOfZahlbetraegeHistory == null)
                return 0.0;

            double tmpTotal = 0.0;
            foreach (Zahlbetraege zb in listOfZahlbetraegeHistory)
            {
                tmpTotal += zb.ZahlbetragBeihilfePG54 ;
            }

            return tmpTotal;
        }

        /// <summary>
        /// Gibt die aufsummierte Gesamtsumme der vorher schon in einem Leistungsmonat erfassten
        /// Kassenzahlbeträge wieder
        /// </summary>
        public double GetGesamtZahlbetragKassePG54(List<Zahlbetraege> listOfZahlbetraegeHistory)
        {
            if (listOfZahlbetraegeHistory == null)
                return 0.0;
        
            double tmpTotal = 0.0;
            foreach (Zahlbetraege zb in listOfZahlbetraegeHistory)
            {
                tmpTotal += zb.ZahlbetragKassePG54;
            }

            return tmpTotal;
        }

        /// <summary>
        /// Gibt die aufsummierte Gesamtsumme der vorher schon in einem Leistungsmonat erfassten
        /// Warenwerte wieder.
        /// </summary>
        public double GetGesamtWarenwertPG54(List<Zahlbetraege> listOfZahlbetraegeHistory)
        {
            if (listOfZahlbetraegeHistory == null)
                return 0.0;

            double tmpTotal = 0.0;
            foreach (Zahlbetraege zb in listOfZahlbetraegeHistory)
            {
                tmpTotal += zb.WarenwertPG54;
            }

            return tmpTotal;
        }

        /// <summary>
        /// Gibt die aufsummierte Gesamtsumme der vorher schon in einem Leistungsmonat erfassten
        /// Eigenanteile vom Patienten wieder.
        /// Wird von der Methode GetEigenanteilPatientPG54ImLaufendenVersorgungsMonat verwendet
        /// </summary>
        public double GetGesamtSummeEigenanteilPatientPG54(List<Zahlbetraege> listOfZahlbetraegeHistory)
        {
            // This is the sum that GetEigenanteilPatientPG54ImLaufendenVersorgungsMonat adds to
            // the current share. It reads only EigenanteilPatientPG54 from each entry.
            if (listOfZahlbetraegeHistory == null)
                return 0.0;

            double tmpTotal = 0.0;
            foreach (Zahlbetraege zb in listOfZahlbetraegeHistory)
            {
                tmpTotal += zb.EigenanteilPatientPG54;
            }

            return tmpTotal;
        }

        public double GetPG54FestbetragOhneBeihilfeInAbhaengigkeitVomVersorgungsMonat()
        {
            return De.BradeFen.CommonLib.Objects.Online.DordadexKonstante.GetPG54FestbetragOhneBeihilfeInEuroFor(versorgungsMonat);
        }

        public double GetPG54FestbetragMitBeihilfeInAbhaengigkeitVomVersorgungsMonat()
        {
            return De.BradeFen.CommonLib.Objects.Online.DordadexKonstante.GetPG54FestbetragMitBeihilfeInEuroFor(versorgungsMonat);
        }

      
        /// <summary>
        /// Verkaufspreis eigentlich in der DB- als Dezimalwert mit zwei Nachkommastellen gespeichert
        /// </summary>
        /// <param name="isAnlage3OrGenehmigungsantragAnlage2">True wenn es sich um die Anlage3/Unterschriftsblatt oder um den Genehmigungsantrag handelt 
        /// </param>
        public double GetGesamtPreisForPosition(int menge, double verkaufspreisInEuro , int preisEinheit, bool isSonderRegelungVon20200401Bis20211231 , bool isBeihilfeberechtigt, bool isForDruckausgabe ,  bool isAnlage3OrGenehmigungsantragAnlage2 , DateTime abgabedatum )
        {
            // In the special-rule case the sale price is taken as the amount of the whole
            // position. Quantity and price unit only matter through the zero check.
            if (isSonderRegelungVon20200401Bis20211231 == true)
            {
                if (menge == 0)
                {
                    return 0.0;
                }

                // Halving applies only to printed output for persons with Beihilfe, and never to
                // Anlage3 or the approval application. Rounding is down, so 10.05 gives 5.02.
                if ((isBeihilfeberechtigt == true) & isForDruckausgabe == true && isAnlage3OrGenehmigungsantragAnlage2 == false )
                {
                    return Tools.roundDown(verkaufspreisInEuro / 2, 2);
                }
                else
                {
                    return verkaufspreisInEuro;
                }
            }
            else
            {
                if (menge == 0)
                {
                    return 0.0;
                }

                if (verkaufspreisInEuro == 0.0)
                {
                    return 0.0;
                }

                // A zero price unit returns 0 before the division below, so no division by zero
                // occurs.
                if (preisEinheit == 0)
                {
                    return 0.0;
                }

                if (isAnlage3OrGenehmigungsantragAnlage2 == true)
                {
                    // The Anlage3 path adds full VAT for the delivery date. For example, quantity
                    // 100, price unit 50 and price 10.00 give 20.00, and at a rate of 19 percent
                    // 23.80.
                    double packungswertBrutto =  (((double)menge / (double)preisEinheit) * verkaufspreisInEuro) * ((DordadexKonstante.GetVolleMwStInProzent(abgabedatum) / 100.0) + 1.0);
                                        
                    return KaufmaenischRunden(packungswertBrutto);
                }
                else
                {
                    // Quantity is multiplied before dividing by the price unit. This result is not
                    // rounded unless it is halved below.
                    double packungswert =((double)menge * verkaufspreisInEuro) / (double)preisEinheit;

                    if (isBeihilfeberechtigt == true &  isForDruckausgabe == true && isAnlage3OrGenehmigungsantragAnlage2 == false )
                    {
                        return   Tools.roundDown(packungswert / 2, 2);
                    }
                    else
                    {
                        return packungswert; 
                    }
                }
            }
        }

        public double KaufmaenischRunden(double wert) 
        {
            // Rounding goes through decimal so that a value like 2.345 is rounded as the decimal
            // it prints as, giving 2.35 away from zero. It is not rounded as its slightly lower
            // binary double. Values outside the decimal range make Convert.ToDecimal throw.
            return (double)Math.Round ( Convert.ToDecimal(wert),2,MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Diese Methode berechnet den Abverkauf pro Antrag auf die vorhandenen Anträge
        /// Im Endeffekt werden die Artikel Mundschutz aufsummiert und die Einmalläztchen aufsummiert.
        /// Partikel/Filter/Halbmasken werden negiert aber über PG54 durch die Artikel Mundschutz von der
        /// HIMI-Seite befriedigt.
        /// Desweiteren werden 'sonstigen Positionen' verwerfen.
        /// </summary>
        /// <returns>die Methode soll empty-list wiedergeben wenn keine Artikel gefunden worden da es sei Anträge die Partikel/Filter/Halbmasken 
        /// mit einer negativen Menge erfasst wurden und durch die Abrechnung in der PG54 gedeckt sind..</returns>
        public List<AntragPositionen> BereinigeListeDerAntragPositionen(int summeAnzahlMundschutz,  int summeAnzahlAntragMundschutz , int summeAnzahlEinmallaetzchen, int summeAnzahlAntragEinmallaetzchen,double summeGesamtpreisMundschutz, double summeGesamtpreisEinmallaetzchen, List<AntragPositionen> listOfAntragPositionen)
        {
            // The positions in the input list are changed in place, with their counts and prices
            // overwritten. The returned list reuses those same objects.
            List<AntragPositionen> newListOfAntragPositionen = new List<AntragPositionen>();

            /// alle Antragspositionen durchlaufen
            /// alle nötige Artikel finden um die Anzahl/Packungswert vom Mundschutz/ Einmallaetzchen zu erhalten
            /// Im Fall wenn keine Artikel gefunden werden neue Artikel angelegt.
            bool isArtikelMundschutzVorhanden = false;
            bool isArtikelEinmallaetzchenVorhanden = false;
            foreach (AntragPositionen antragPosItem in listOfAntragPositionen)
            {
                // A Mundschutz position takes the summed Mundschutz figures. The price is stored
                // in cents.
                if (antragPosItem.artikelNr.Equals(ARTIKEL_NR_MUNDSCHUTZ))
                {
                    isArtikelMundschutzVorhanden = true;

                    //Setze die Mundschutz und Einmallaetzchen hinzu in die unbearbeitete Liste
                    antragPosItem.anzahl  = summeAnzahlMundschutz;
                    antragPosItem.anzahlAntrag = summeAnzahlAntragMundschutz;
                    antragPosItem.preisBrutto = Tools.CentFromEuro(summeGesamtpreisMundschutz);
                }

                // The Einmallaetzchen sums are written into the Schutzschuerzen position, and that
                // position is kept in the result.
                if (antragPosItem.artikelNr.Equals(ARTIKEL_NR_SCHUTZSCHUERZEN_EINMALGEBRAUCH))
                {
                    isArtikelEinmallaetzchenVorhanden = true;

                    //Setze die Mundschutz und Einmallaetzchen hinzu in die unbearbeitete Liste
                    antragPosItem.anzahl = summeAnzahlEinmallaetzchen;
                    antragPosItem.anzahlAntrag = summeAnzahlAntragEinmallaetzchen;
                    antragPosItem.preisBrutto = Tools.CentFromEuro(summeGesamtpreisEinmallaetzchen);
                }

                /// Überschreibe alle nicht mehr gebrauchten Partikel/Filter/Halbmasken und 'Sonstige Position'
                if (antragPosItem.artikelNr.Equals(ARTIKEL_NR_PARTIKEL_FILTER_HALBMASKEN)
                || antragPosItem.artikelNr.Equals(ARTIKEL_NR_EINMALLAETZCHEN)
                )
                {
                    //es wird nichts hinzugefügt
                    continue;
                }
                else
                {
                    //Hinzu in die unbearbeitete Liste
                    newListOfAntragPositionen.Add(antragPosItem);
                    continue;
                }
            }

            /// Im Fall wenn keine Artikel gefunden worden wird ein neuer erzeugt 
            if (isArtikelMundschutzVorhanden == false)
            {            
                // A new position is created only when both the count and the price sum are
                // positive. Otherwise no Mundschutz line appears in the result.
                if (summeAnzahlMundschutz > 0 && summeGesamtpreisMundschutz > 0)
                {

                    // The header data is copied from the first input position. The list must
                    // therefore be non-empty whenever a positive sum has no matching position, or
                    // indexing throws.
                    AntragPositionen antragPosArtikelMundschutz = new AntragPositionen(listOfAntragPositionen[0].id,
                                                                                       listOfAntragPositionen[0].typeOfAnlage,
                                                                                       listOfAntragPositionen[0].apoIK,
                                                                                       listOfAntragPositionen[0].antragNr,
                                                                                       listOfAntragPositionen[0].lfdNr,
                                                                                       listOfAntragPositionen[0].antragDatumAsString,
                                                                                       ARTIKEL_NR_MUNDSCHUTZ,
                                                                                       ARTIKEL_NR_MUNDSCHUTZ,
                                                                                       summeAnzahlAntragMundschutz,
                                                                                       50, //Taktung
                                                                                       listOfAntragPositionen[0].anzahlErteilt, //Stimmt immer von der ersten Position vom 2100er
                                                                                       50, //AnzahlErteilt
                                                                                       summeAnzahlMundschutz,
                                                                                       50, //Menge
                                                                                       0,
                                                                                       Tools.CentFromEuro(summeGesamtpreisMundschutz),
                                                                                       "Stck.", //Rechengroesse Stueck
                                                                                       false,  //Sonderregelung muß immer false sein
                                                                                       Tools.getUnixTimeInSekundenForNow()
                    );
                    newListOfAntragPositionen.Add(antragPosArtikelMundschutz);
                }
            }

            if (isArtikelEinmallaetzchenVorhanden == false)
            {
                // The same rule applies here: no line is added unless both the count and the price
                // sum are positive.
                if (summeAnzahlEinmallaetzchen > 0 && summeGesamtpreisEinmallaetzchen > 0)
                {

                    AntragPositionen antragPosArtikelSchutzschuerzenEinmalgebrauch = new AntragPositionen(listOfAntragPositionen[0].id,
                                                                                           listOfAntragPositionen[0].typeOfAnlage,
                                                                                           listOfAntragPositionen[0].apoIK,
                                                                                           listOfAntragPositionen[0].antragNr,
                                                                                           listOfAntragPositionen[0].lfdNr,
                                                                                           listOfAntragPositionen[0].antragDatumAsString,
                                                                                            ARTIKEL_NR_SCHUTZSCHUERZEN_EINMALGEBRAUCH,
                                                                                            ARTIKEL_NR_SCHUTZSCHUERZEN_EINMALGEBRAUCH,
                                                                                           summeAnzahlAntragEinmallaetzchen,
                                                                                           100, //Taktung
                                                                                           listOfAntragPositionen[0].anzahlErteilt, //Stimmt immer von der ersten Position vom 2100er
                                                                                           100, //AnzahlErteilt
                                                                                           summeAnzahlEinmallaetzchen,
                                                                                           100, //Menge
                                                                                           0,
                                                                                           Tools.CentFromEuro(summeGesamtpreisEinmallaetzchen),
                                                                                           "Stck.",//Rechengroesse Stueck
                                                                                           false, //Sonderregelung muß immer false sein
	                                                                                       Tools.getUnixTimeInSekundenForNow()
                        );

                    newListOfAntragPositionen.Add(antragPosArtikelSchutzschuerzenEinmalgebrauch);
                }
            }

            return newListOfAntragPositionen;
        }

        public bool isPG51AllowedForPflegekassenIK(int pflegekassenIK)
        {
            // Every insurer identifier is accepted and the argument is ignored.
            return true;
        }

        /// <summary>
        /// Die Methode rechnet die Gesamtmehrwertsteuer in Cents 
        /// </summary>
        public int GetGesamtMwStInCentForAnlage3(int belieferteMenge, int einzelPreisNettoInCent, DateTime abgabedatum , int rechengroesse)
        {
            // Zero price or zero quantity returns 0 before any division. rechengroesse has no such
            // guard and must be nonzero.
            if(einzelPreisNettoInCent == 0)
            {
                return 0;
            }

            if (belieferteMenge == 0)
            {
                return 0;
            }


            double einzelPreisNettoInEuro = (double)einzelPreisNettoInCent / 100.0;

            // Only the VAT share is computed, not the gross price. For example, quantity 2,
            // rechengroesse 1, 1000 cents net and 19 percent give 20.00 × 0.19 = 3.80 euros.
            double gesamtMwStInEuro = ((double)belieferteMenge / (double)rechengroesse * einzelPreisNettoInEuro) * ((DordadexKonstante.GetVolleMwStInProzent(abgabedatum) / 100.0) );

            // The value is rounded commercially to cents in euros first, then scaled by 100.
            // Math.Round removes floating residue before the int cast, so 3.80 becomes 380, not
            // 379.
            return (int)Math.Round(this.KaufmaenischRunden(gesamtMwStInEuro) * 100.0);
        }
    }
}

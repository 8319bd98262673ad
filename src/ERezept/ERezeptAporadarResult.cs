/*
 * Turns E-Rezept counts into an AporadarData record. GetAporadarDataFor reads four counts from an
 * EManagerResource and takes the resend count from its caller. It pairs each count with a German
 * text whose wording depends on zero, one or many. A private helper can instead count distinct
 * E-Rezept ids per message kind directly in a yearly EREZEPT catalog, and further helpers phrase
 * message and prescription counts. Errors are logged under a fixed tag and rethrown.
 */
using De.BradeFen.CommonLib.Objects.ApoRadar;
using De.BradeFen.CommonLib.Objects.ApoRadar.DTOs;
using De.BradeFen.CommonLib.Objects.ERezept.DTOs;
using De.BradeFen.DBCoreLib;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace De.BradeFen.CommonLib.Objects.ERezept
{
    public class ERezeptAporadarResult
    {
        /// <summary>
        /// Stored by the constructor; the static methods take their own apoIK argument instead.
        /// </summary>
        private int apoIK;

        public ERezeptAporadarResult(int apoIK)
        {
            this.apoIK = apoIK;
        }


        /// <summary>
        /// The empty list passed to EManagerResource means no missing E-Rezepte are supplied, and
        /// isRestrictedView is forwarded unchanged.
        /// </summary>
        public static AporadarData GetAporadarDataFor(int apoIK, bool isRestrictedView, int jjmmOfAbrechnungsmonat, int anzahlERezepteErneutSenden)
        {
            try
            {
                var eManagerResource = new EManagerResource(apoIK, jjmmOfAbrechnungsmonat, new List<NichtVorhandenesERezeptDTO>(), isRestrictedView);

                int anzahlHinweisERezepte = eManagerResource.GetAnzahlRezeptFromDataTableHandlungOptionalHinweisERezepte();
                int anzahlVerbesserbarERezepte = eManagerResource.GetAnzahlRezeptFromDataTableHandlungOptionalVerbesserbarERezepte();
                int anzahlNichtAbrechenbarERezepte = eManagerResource.GetAnzahlRezeptFromDataTableNichtAbrechenbarERezepte();
                int anzahlZurueckgewiesenERezepte = eManagerResource.GetAnzahlRezeptFromDataTableZurueckgewiesenERezepte();
                // Defaults for a count of zero or less; each is replaced below only when its count
                // is above zero.
                string textForHinweis = "Keine Hinweise";
                string textVerbesserbar = "Keine verbesserbar";
                string textNichtAbrechenbar = "Keine nicht abrechenbaren";
                string textZurueckgewiesen = "Keine zurückgewiesenen";
                string textErneutSenden = "Keine erneut zu senden";

                // Example: 3 gives "Hinweis 3 E-Rezepte" and 1 gives "Hinweis 1 E-Rezept". The "e"
                // suffix forms the plural for any count above one, and the other four blocks
                // follow the same pattern.
                if (anzahlHinweisERezepte > 0)
                {
                    textForHinweis = "Hinweis " + anzahlHinweisERezepte.ToString() + " E-Rezept";
                    if (anzahlHinweisERezepte > 1)
                    {
                        textForHinweis += "e";
                    }
                }
                if (anzahlVerbesserbarERezepte > 0)
                {
                    textVerbesserbar = "Verbesserbar " + anzahlVerbesserbarERezepte.ToString() + " E-Rezept";
                    if (anzahlVerbesserbarERezepte > 1)
                    {
                        textVerbesserbar += "e";
                    }
                }
                if (anzahlNichtAbrechenbarERezepte > 0)
                {
                    textNichtAbrechenbar = "Nicht abrechenbar " + anzahlNichtAbrechenbarERezepte.ToString() + " E-Rezept";
                    if (anzahlNichtAbrechenbarERezepte > 1)
                    {
                        textNichtAbrechenbar += "e";
                    }
                }
                if (anzahlZurueckgewiesenERezepte > 0)
                {
                    textZurueckgewiesen = "Zurückgewiesen " + anzahlZurueckgewiesenERezepte.ToString() + " E-Rezept";
                    if (anzahlZurueckgewiesenERezepte > 1)
                    {
                        textZurueckgewiesen += "e";
                    }
                }
                // Unlike the four counts above, this one comes from the caller rather than from
                // EManagerResource.
                if (anzahlERezepteErneutSenden > 0)
                {
                    textErneutSenden = String.Format("Bitte erneut senden {0} E-Rezept", anzahlERezepteErneutSenden);
                    if (anzahlERezepteErneutSenden > 1)
                    {
                        textErneutSenden += "e";
                    }
                }

                AporadarHelper.Funktion ourFunktion = AporadarHelper.Funktion.erezeptuebersicht;
                // The zurückgewiesen count and text are passed before the nicht abrechenbar ones,
                // the reverse of the order in which they were computed above, so keep this
                // argument order when editing.
                return new AporadarData(ourFunktion.ToString(), apoIK, jjmmOfAbrechnungsmonat, anzahlHinweisERezepte, anzahlVerbesserbarERezepte, anzahlZurueckgewiesenERezepte, anzahlNichtAbrechenbarERezepte, anzahlERezepteErneutSenden, textForHinweis, textVerbesserbar, textZurueckgewiesen, textNichtAbrechenbar, textErneutSenden, 0L, false);
            }
            catch (Exception ex)
            {
                // throw; rethrows the original exception with its stack trace after logging.
                Log.getInstance().error("ERezeptAporadarResult", "Exception bei Methode: GetAporadarDataFor():\n\n" + ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Counts distinct E-Rezept ids for one apoIK and jjmm that have at least one
        /// PerseusMeldungen row whose Art equals meldungsart.Name. The catalog name is EREZEPT
        /// followed by what Tools.getJJJJFromJJMM returns for jjmm. sqlForRestrictedView is
        /// appended verbatim after the last condition, so it must be empty or begin with a space
        /// and a connective such as AND.
        /// </summary>
        private static int GetAnzahlRezepteFor(int jjmm, int apoIK, EMeldungsart meldungsart, string sqlForRestrictedView)
        {
            int anzahl = 0;
            SqlConnection conn = null;
            SqlCommand cmd = null;
            SqlDataReader reader = null;

            try
            {
                int jjjj = Tools.getJJJJFromJJMM(jjmm);
                conn = DBWork.getConnectionForCatalog("EREZEPT" + jjjj.ToString());
                cmd = conn.CreateCommand();

                conn.Open();

                cmd.CommandText = "SELECT count(DISTINCT c.ERezeptId) AS Anzahl " +
                                    " FROM         ERezeptCore c" +
                                    " JOIN PerseusMeldungen m " +
                                    "   ON c.ERezeptId = m.ERezeptId " +
                                    " WHERE         c.APOIK = @apoIK " +
                                    "    AND c.JJMM  = @jjmm " +
                                    "    AND m.Art   = @art" + sqlForRestrictedView;

                cmd.Parameters.Add("@apoIK", SqlDbType.Int);
                cmd.Parameters.Add("@jjmm", SqlDbType.Int);
                cmd.Parameters.Add("@art", SqlDbType.VarChar,32);

                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Parameters["@jjmm"].Value = jjmm;
                cmd.Parameters["@art"].Value = meldungsart.Name;

                // Parameter types and the VarChar size of 32 are set before Prepare, which
                // SqlCommand needs for a prepared statement.
                cmd.Prepare();

                reader = cmd.ExecuteReader();

                int iAnzahl = reader.GetOrdinal("Anzahl");

                // COUNT without GROUP BY always returns one row, so anzahl stays 0 only when no
                // ids match.
                if (reader.Read())
                {
                    anzahl = reader.GetInt32(iAnzahl);
                }

                return anzahl;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("ERezeptStatus", "Exception bei Methode: GetAnzahlRezepteFor():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                // The reader is closed before the connection; both may still be null if opening or
                // executing failed.
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Example: (0, x) gives "Keine Warnungen", and (1, 5) gives the fixed singular text
        /// whatever anzahlRezepte is. (4, 1) gives "4 Warnungen zu 1 Rezept" and (4, 3) gives "4
        /// Warnungen zu 3 Rezepten".
        /// </summary>
        private static String GetTextForWarnung(int anzahlMeldungen, int anzahlRezepte)
        {
            if (anzahlMeldungen <= 0)
            {
                return "Keine Warnungen";
            }
            else if (anzahlMeldungen == 1)
            {
                return "1 Warnung zu einem Rezept";
            }

            string rezeptText = anzahlRezepte == 1 ? "Rezept" : "Rezepten";
            return String.Format("{0} Warnungen zu {1} {2}", anzahlMeldungen, anzahlRezepte, rezeptText);
        }

        /// <summary>
        /// There is no special case for one message, so (1, 1) gives "1 fehlerhaft zu 1 Rezept";
        /// zero or fewer gives "Keine fehlerhaft".
        /// </summary>
        private static String GetTextForFehlerhaft(int anzahlMeldungen, int anzahlRezepte)
        {
            if (anzahlMeldungen <= 0)
            {
                return "Keine fehlerhaft";
            }
            string rezeptText = anzahlRezepte == 1 ? "Rezept" : "Rezepten";
            return String.Format("{0} fehlerhaft zu {1} {2}", anzahlMeldungen, anzahlRezepte, rezeptText);
        }

        /// <summary>
        /// Same shape as the fehlerhaft text: (2, 1) gives "2 verbesserbar zu 1 Rezept", and zero
        /// or fewer gives "Keine verbesserbar".
        /// </summary>
        private static String GetTextForVerbesserbar(int anzahlMeldungen, int anzahlRezepte)
        {
            if (anzahlMeldungen <= 0)
            {
                return "Keine verbesserbar";
            }
            string rezeptText = anzahlRezepte == 1 ? "Rezept" : "Rezepten";
            return String.Format("{0} verbesserbar zu {1} {2}", anzahlMeldungen, anzahlRezepte, rezeptText);
        }

        /// <summary>
        /// As with the Warnung text, one message yields a fixed sentence, here ending in a full
        /// stop. (3, 2) gives "3 Hinweise zu 2 Rezepten".
        /// </summary>
        private static String GetTextForHinweis(int anzahlMeldungen, int anzahlRezepte)
        {
            string rezeptText = anzahlRezepte == 1 ? "Rezept" : "Rezepten";
            if (anzahlMeldungen <= 0)
            {
                return "Keine Hinweise";
            }
            else if (anzahlMeldungen == 1)
            {
                return "1 Hinweis zu einem Rezept.";
            }
            return String.Format("{0} Hinweise zu {1} {2}", anzahlMeldungen, anzahlRezepte, rezeptText);
        }
    }
}

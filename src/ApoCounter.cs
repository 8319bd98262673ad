/*
 * Tallies how often each integer key is passed to addApothekenIK, keeping one Anzahl per key, and
 * turns the tallies into a German summary with one line per key, named through
 * PrivatePublicOnlineKey.GetApothekenName.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace De.BradeFen.CommonLib.Objects
{
    public class ApoCounter
    {
        private Dictionary<int, Anzahl> dic = new Dictionary<int, Anzahl>(); 

        public ApoCounter(){
    
        }

        /// <summary>
        /// A new key starts at 1; later calls increment the stored Anzahl in place, so the entry
        /// needs no reassignment.
        /// </summary>
        public void addApothekenIK(int apothekenIK) {
            if (dic.ContainsKey(apothekenIK)) {
                Anzahl anzahl = null; 
                
                dic.TryGetValue(apothekenIK, out anzahl); 
                anzahl.addAnzahl(1);  
            }
            else {
                Anzahl anzahl = new Anzahl(1); 
                dic.Add(apothekenIK, anzahl); 
            }
        }

        public string getUebersichtsTextForApoAbgleich()
        {
            StringBuilder strBuild = new StringBuilder(); 

            // The heading needs at least one key, but the closing note below is appended even when
            // empty.
            if (dic.Count > 0)
            {
                strBuild.AppendLine("Für folgende Apotheken stehen Ergebnisse zum Abruf bereit:\n"); 
            }

            foreach (KeyValuePair<Int32, Anzahl> entry in dic) {
                Anzahl anzahl = entry.Value; 

                string apoName = PrivatePublicOnlineKey.GetApothekenName(entry.Key); 

                // Exactly one gives singular 'Auftrag', e.g. 3 gives '3 Aufträge für ...'.
                if (anzahl.getAnzahl() == 1) {
                    strBuild.AppendLine(anzahl.getAnzahl() +  " Auftrag für " + apoName); 
                }
                else { 
                    strBuild.AppendLine(anzahl.getAnzahl() + " Aufträge für " + apoName); 
                }
            }

            strBuild.AppendLine("\nBitte beachten Sie, die dunkelblau markierten Aufträge\n" + 
                                 "bzw. die Aufträge mit Bearbeitungsstatus 'bereit zur Prüfung'."); 

            return strBuild.ToString(); 
        }

        public int getAnzahlForApothekenIK(int apoIK) {
            // TryGetValue overwrites this with null for an absent key, which the check below turns
            // into 0.
            Anzahl anzahl = new Anzahl(0);
            dic.TryGetValue(apoIK, out anzahl);

            if (anzahl == null) {
                return 0;
            }

            return anzahl.getAnzahl();
        }

        public void Clear() {
            dic.Clear();
        }

        /// <summary>
        /// Counts distinct keys, not the sum of their tallies.
        /// </summary>
        public int getAnzahl()
        {
            return dic.Count; 
        }
    }

}

using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects {
    /// <summary>
    /// Ein Wirkstoff (Bezeichnung der ATC5-Ebene) mit allen ATC-Codes, unter denen er geführt wird;
    /// mehr als ein Code heißt, der Wirkstoff ist gruppiert (ATC.getWirkstoffListe).
    /// </summary>
    public class Wirkstoff {
        private string bezeichnung;
        private List<string> atcCodes = new List<string>();

        public Wirkstoff(string bezeichnung, string atcCode) {
            this.bezeichnung = bezeichnung;
            this.atcCodes.Add(atcCode);
        }

        public void addAtcCode(string atcCode) {
            this.atcCodes.Add(atcCode);
        }

        public string Bezeichnung {
            get {
                return bezeichnung;
            }
        }

        public List<string> ATCCodes {
            get {
                return atcCodes;
            }
        }

        public override string ToString() {
            return bezeichnung;
        }
    }
}

/*
 * Holds a transfer job for one pharmacy IK: the months to transfer, two image flags, and a root
 * path from which all per-month directory paths are built. Callers register months one at a time
 * with addJJJJMM, which also records each distinct year, and the getters then expose the month
 * list and both counts. Every path getter concatenates root, IK and month directly. The
 * three-argument constructor uses the online-data path as the root unchanged, while the
 * two-argument one turns a drive letter into a root ending in ":\\".
 */
using System;
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects {
	public class ApoIKTransferAuftrag {
		private readonly int apoIK;
		private bool isMitImages = false;
		private bool isNurImagesTransferieren = false;
		private readonly string laufwerk;
        private string pfadZuDenOnlineDaten;
        private string apothekenName;
		private List<string> jjjjmmListe = new List<string>();
		private List<string> jjjjListe = new List<string>();

        public ApoIKTransferAuftrag(int apoIK, string apothekenName, string pfadZuDenOnlineDaten)
        {
            this.apoIK = apoIK;
            this.apothekenName = apothekenName;
            this.pfadZuDenOnlineDaten = pfadZuDenOnlineDaten;
            // The online-data path becomes the root for every directory getter as is, with no
            // separator appended, so it must end in one for the built paths to be well formed.
            this.laufwerk = pfadZuDenOnlineDaten;
        }

        /// <summary>
        /// eine aufrufende Methode muss für jeden zu transferierenden Monat
        /// addJJJJMM() zur Erweiterung der Monatsliste verwenden! 
        /// </summary>
		public ApoIKTransferAuftrag(int apoIK, string laufwerksBuchstabe) {
			this.apoIK = apoIK;
			// A bare letter such as "E" becomes "E:\\"; input already ending in ":\\" is kept
			// unchanged.
			if (laufwerksBuchstabe.EndsWith(":\\")) {
				this.laufwerk = laufwerksBuchstabe;
			} else {
				this.laufwerk = laufwerksBuchstabe + ":\\";
			}
		}

		public int ApoIK {
			get { return this.apoIK; }
		}

		public bool IsMitImages {
			get { return this.isMitImages; }
			set { this.isMitImages = value; }
		}

		public bool IsNurImagesTransferieren {
			get { return this.isNurImagesTransferieren; }
			set { this.isNurImagesTransferieren = value; }
		}

        public string PfadZuDenOnlineDaten
        {
            get { return this.pfadZuDenOnlineDaten; }
        }

        public string ApothekenName
        {
            get { return this.apothekenName; }
        }

        /// <summary>
        /// The first four characters are taken as the year, so input shorter than four characters
        /// throws from Substring. Months are added even when repeated, but each year is recorded
        /// once: "202301" then "202302" gives two months and one year.
        /// </summary>
        public void addJJJJMM(string jjjjmm) {
			this.jjjjmmListe.Add(jjjjmm);
			string jjjj = jjjjmm.Substring(0, 4);
			if (!this.jjjjListe.Contains(jjjj)) {
				this.jjjjListe.Add(jjjj);
				Console.WriteLine("JJJJ:" + jjjj);
			}
		}

		/// <summary>
		/// Returns the internal list itself, so a caller that changes it alters this job's months
		/// without updating the year list.
		/// </summary>
		public List<string> getJJJJMMZuTransferierendeMonateListe() {
			return this.jjjjmmListe;
		}

		public int getAnzahlZuTransferierendeMonate() {
			return this.jjjjmmListe.Count;
		}

		/// <summary>
		/// ermittelt die Anzahl der zu transferierenden verschiedenen Jahre
		/// </summary>
		public int getAnzahlDistincteZuTransferierendeJahre() {
			return this.jjjjListe.Count;
		}

		public string getDatenVerzeichnisForJJJJMM(string jjjjmm) {
			// With root "E:\\", IK 123 and "202301" this yields "E:\\123\\202301\\Daten\\".
			return this.laufwerk + apoIK.ToString() + "\\" + jjjjmm + "\\Daten\\";
		}

		public string getImageVerzeichnisForJJJJMM(string jjjjmm) {
			return this.laufwerk + apoIK.ToString() + "\\" + jjjjmm + "\\Images\\";
		}

		/// <summary>
		/// Same result as getJJJJMMVerzeichnis, with no trailing separator.
		/// </summary>
		public string getAESKeyVerzeichnis(string jjjjmm) {
			return this.laufwerk + apoIK.ToString() + "\\" + jjjjmm;
		}
		
		public string getJJJJMMVerzeichnis(string jjjjmm) {
			return this.laufwerk + apoIK.ToString() + "\\" + jjjjmm;
		}

		/// <summary>
		/// The month argument is not used; the result is root plus IK only, e.g. "E:\\123".
		/// </summary>
		public string getApoIKVerzeichnis(string jjjjmm) {
			return this.laufwerk + apoIK.ToString();
		}
	}
}

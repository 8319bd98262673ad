/*
 * Maps numeric image status codes to display texts. ImageStatus is an immutable pair of a short
 * number and its text. ImageStatusDaten fills a dictionary with a fixed set of such pairs in its
 * constructor and answers lookups by number. A number missing from the table still yields an
 * ImageStatus whose text names that number, so lookups never return null. Each ImageStatusDaten
 * instance builds its own copy of the table.
 */
using System.Data.SqlClient;
using System.Xml.Serialization;
using System.Collections.Generic;


namespace De.BradeFen.CommonLib.Objects.Online
{
	/**
	 * <summary>
	 * ImageStatus<br>
	 * Image Status (Nummer und Statustext) aus der DORDADEX-Importdatei<br>
	 * bzw dem Status der sich in apokompass befindet.
	 * </summary>
	 *
	 */
    
	public class ImageStatus
	{
        /// <summary>
        /// short limits status numbers to -32768 through 32767. The largest table entry, 999, fits,
        /// and an out-of-range literal in the constructor calls below would not compile.
        /// </summary>
        private short nr;
        private string statusText;

        /// <summary>
        /// There are no setters, so an instance keeps its number and text for life. Equality is
        /// reference equality, so compare getNr() values rather than instances.
        /// </summary>
        public ImageStatus(short nr, string statusText)
        {
            this.nr = nr;
            this.statusText = statusText;
        }

        public string getStatusText()
		{
			return this.statusText;
		}


		public short getNr()
		{
			return this.nr;
		}


	}

	///<summary>
	/// zentrale Klasse zur Verwaltung der IMG-STAT Bereich
	///</summary>
	public class ImageStatusDaten 
	{
        /// <summary>
        /// Keyed by int while the numbers are short. Both getNr() in Add and the lookup argument
        /// widen implicitly, so the keys match.
        /// </summary>
        private Dictionary<int, ImageStatus> dicOfImageStatus = new Dictionary<int, ImageStatus>();

		/// <summary>
		/// Dictionary.Add throws ArgumentException on a repeated key, so a duplicate number below
		/// would make this constructor fail; each number currently appears once. Reusing one local
		/// variable is fine, because Add stores each object before the next reassignment.
		/// </summary>
		public ImageStatusDaten() 
		{
            ImageStatus status = new ImageStatus(0, "OK");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(1, "Unplausible");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(2, "OK-Papiererfasst");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(3, "Bad-Image 2");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(4, "Loeschliste");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(5, "Abgabedatum oder Ausstellungsdatum sind groesser als SYSDATE");
            dicOfImageStatus.Add(status.getNr(), status);

            // Numbering skips 6 through 10, so those numbers go through the unknown-status
            // fallback in getImageStatus.
            status = new ImageStatus(11, "Nettobetrag < 0");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(12, "falscher Mandantenbereich vom Apo-IK");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(13, "falscher dreistelliger Status");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(14, "Statusgruppenzugehoerigkeit nicht korrekt (PC-Rezept)");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(15, "Rezept-IK ist ein Sammelkassen-IK");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(16, "falsches Klassifikationskennzeichen beim Rezept-IK ");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(17, "Rezept-IK ist 8-stellig");
            dicOfImageStatus.Add(status.getNr(), status);

            // 18 is not defined, so getImageStatus(18) builds a new entry with the fallback text.
            status = new ImageStatus(19, "interne Kassennummer nicht gefunden");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(20, "keine Kostentraegerzuordnung bei VDAK-Rezept");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(21, "Regional-KZ bei PC-Rezept nicht im Bereich DORDADEX/AVN");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(22, "Statusgruppenzugehoerigkeit nicht korrekt");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(23, "interne Apo-Nummer nicht gefunden");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(24, "int. Kassen-, Apo-Nr oder Kostentraeger-IK = 0 nach Zuordnung");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(25, "Apo_ik = 0 oder Kassen-IK = 0");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(26, "allgemeiner SQL-Fehler");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(27, "Kasse ist nicht mehr gueltig");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(28, "kein Korrektursatz");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(29, "Hauptstatus bei nichtges. Kasse # 0");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(30, "Apotheke ist nicht mehr Mitglied des DORDADEX");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(31, "f03_apotheke hat Irrlaeufer-IK");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(32, "Hat nichtgesetzliche Kasse ein ABRP - IK ?");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(33, "Die ersten vier Stellen eines nichtgesetzlichen Rezept-IKs sind bei DORDADEX!=9999 bzw. bei AVN!=9900");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(34, "Bei nichtges. Kassen stimmt das Kostentreagerik MOD 999900000(DORDADEX) bzw Kostentreagerik MOD 990000000(AVN) nicht mehr mit der int.Nr ueberein");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(35, "ges. Kasse in Irrlaueferstapel wurde papiererfasst");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(36, "bes. Kotr (int.Nr. 8400) darf nur Sonderbelege (FKZ in (11,12)) abrechnen");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(37, "AOK Schleswig-Holstein/Impfstoff (IK 101310018) darf nur Impfstoff/PC abrechnen");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(38, "haendisch auf loeschliste gesetzt");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(39, "Huenxe darf keine Zahnaerzte abrechnen");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(40, "f03_apotheke ist Sanitaetshaus aber ges. Kostentraeger");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(41, "Kassenart = SAN aber f03_apotheke != Sanitaetshaus");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(42, "falscher Nummernbereich der internen Nummer einer Hilfsmittelkasse");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(43, "ber. Betrag und Taxe weichen 50 % voneinander ab");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(44, "Loeschliste durch nachtraegliche Faktorpruefung");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(45, "DM-Rezept mit f17_ausstellungsda >= 20020101");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(46, "unzulaessiges Mischrezept");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(47, "Status 7 ohne Hlfsmittel");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(48, "Nur Hilfsmittel ohne Status 7");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(49, "Abgabedatum ist unplausibel");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(50, "falscher Versichertenstatus (f05_status_dmp)");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(51, "Abgabedatum ist unplausibel (Irrlaeufer)");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(52, "Abgabedatum ist unplausibel (ab\u001Bx\u001B[D\u001B[DAusstellungsdatum < 20040101)");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(53, "Abgabedatum ist unplausibel (erm.Taxdatum < akt.Abrechnungsmonat)");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(54, "Abgabedatum ist unplausibel (Taxstatus=11 bei exist. Abgabedatum)");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(55, "Abgabedatum ist unplausibel (kein eindeutiges Taxdatum)");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(56, "Abgabedatum ist unplausibel (keine Preisermittlung bei Taxstatus 11)");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(57, "Abgabedatum ist unplausibel (es konnte kein Taxdatum ermittelt werden)");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(58, "Abgabedatum ist unplausibel (Abgabedatum < f17_ausstellungsda)");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(59, "Abgabedatum ist unplausibel (Abgabedatum > akt. Abrechnungsmonat)");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(60, "Sozialhilfe Empfaenger hat falschen Hauptstatus");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(61, "Abgabedatum ist unplausibel (HHMI==0100)");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(62, "Sanitaetshaus !!!!!!!!");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(63, "s_interne_nr between 3950 and 3999");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(64, "unzul. Sonderkennzeichen");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(65, "aponr 8000-8999 (DORDADEX) und 80000-89999 (AVN) nur bei Irrl. erlaubt");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(66, "PZN muss zurueck an Apotheke (ABGABEDATUM KORRIGIEREN !!)");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(67, "Differenz von Abgabedatum zu Ausstellungsdatum > 1 Monat");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(68, "VDAK-Rezept und Arztstempel fehlt");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(69, "diese AOK darf keine Papiererfassungen haben");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(70, "Zahnarztrezepte ohne 7-stellige Arztnummer");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(71, "f18_pzn zurueck an Apotheke");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(72, "f19_pzn zurueck an Apotheke");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(73, "f20_pzn zurueck an Apotheke");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(74, "f29_pzn zurueck an Apotheke");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(75, "f30_pzn zurueck an Apotheke");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(76, "f31_pzn zurueck an Apotheke");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(77, "f32_pzn zurueck an Apotheke");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(78, "nieders. Zahnarztrezepte sind ab Okt.2006 nicht abrechenbar");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(79, "Spezialkassen Schrott");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(80, "Plausifehler Schrott");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(81, "Tausenderprüfung Schrott");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(82, "999916050 darf kein Kostentraeger sein.");
            dicOfImageStatus.Add(status.getNr(), status);
                        
            // After 82 the sequence jumps to 88, then to 91 through 98. The numbers 83 to 87, 89,
            // 90 and 99 are undefined.
            status = new ImageStatus(88, "faelschlicherweise geloeschte Bad-Image Stapel");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(91, "Parenteralia ohne Datensatz");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(92, "Reklamation");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(93, "Bad-Image");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(94, "Doppeleinzug");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(95, "Zurueck an Apo");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(96, "Kein Rezept");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(97, "Impfbeleg");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(98, "Rezept im Folgemonat abzurechnen");
            dicOfImageStatus.Add(status.getNr(), status);

            // 100 to 102 are contiguous, and 777 and 999 follow as lone keys. Anything from 103 to
            // 776 or from 778 to 998 falls back.
            status = new ImageStatus(100, "Transferiert");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(101, "Parken");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(102, "Musterhaus und Beispielversand ist nicht abr_art 16");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(777, "Transferiert mit Fehler");
            dicOfImageStatus.Add(status.getNr(), status);

            status = new ImageStatus(999, "abgerechnet");
            dicOfImageStatus.Add(status.getNr(), status);
        }   


		/// <summary>
		/// TryGetValue leaves the out value null when the number is missing, which selects the
		/// fallback branch. Example: getImageStatus(999) returns the stored instance with its table
		/// text. getImageStatus(18) instead builds a new ImageStatus whose text embeds '18' in
		/// quotes. Fallback objects are created on each call and never added to the table.
		/// </summary>
		public ImageStatus getImageStatus(short nr) 
		{
		   ImageStatus retImageStatus = null;
		   dicOfImageStatus.TryGetValue(nr, out retImageStatus);

		   if (retImageStatus != null) {
		   	return retImageStatus;
		   }
           else {
               return new ImageStatus(nr, "unbekannter Image Status Nr. '" + nr + "'");
           }
		}

   
	}

}

namespace De.BradeFen.CommonLib.Objects.ApoAbgleich {
    /// <summary>
    /// Sammlung von Konstanten bei ApoAbgleich
    /// - Werte für den Ampelstatus
    /// - Eingabe für Zustand des Rezeptes
    /// - Kassenart
    /// </summary>
	public static class FiveRx {



		/// <summary>
		/// Rezept konnte nicht abrechenbar aus den ursprünglichen Daten ermittelt werden und bedarf einer Bearbeitung.
		/// Das Feld Abgabeinfo.ApoabgleichFlag wird im Datenbankfeld auf 99 gesetzt.
		/// </summary>
		public const byte FEHLER_NICHT_ABRECHENBAR_ROT = 4;



		/// <summary>
		/// AVA schätzt aufgrund der von der Apotheke gelieferten Daten die Auswertbarkeit als unvollständig ein.
		/// Das Feld ApoabgleichFlag der AbgabeInfo wird auf Rot gesetzt und der Hinweistext im Detailbild  
		/// empfiehlt eine weitere Bearbeitung/Optimierung.
		/// </summary>
		public const byte ERKENNUNG_FEHLER_UNVOLLSTAENDIG_GELB = 3;



		/// <summary>
		/// AVA versucht aufgrund der von der Apotheke gelieferten Daten eine Optimierung vorzunehmen. 
		/// Das Feld ApoabgleichFlag der AbgabeInfo wird auf Rot gesetzt und der Hinweistext im Detailbild 
		/// verbessert.
		/// </summary>
		public const byte VERBESSERUNG_ROT = 2;


		/// <summary>
		/// Die Prüfung ergab Hinweise für die Bearbeitung dieses Rezeptes.
		/// </summary>
		public const byte HINWEIS_ROT = 1;



		/// <summary>
		/// AVA schätzt aufgrund der von der Apotheke gelieferten Daten das Rezept als 
		/// abrechenbar ein.
		/// 
		/// Wird ein Rezept abrechenbar per Import übermittelt, so hat hier das Feld 
		/// Abgabeinfo.ApoabgleichFlag den Wert 255 und ist damit unbekannt, aber grün markiert.
		/// </summary>
		public const byte ABRECHENBAR_GRUEN = 0;



		

		#region Werte für Eingabe im Detailbild

			/// <summary>
			/// Statuszustand "Rezept verändert". Dieser wird sowohl gesetzt, wenn Felder im Detailbild verändert werden,
			/// sofort per Auto-Rechtschreibkorrektur verändert werden, oder wenn die Beratung geänderte Daten bezüglich Reihenfolgeartzneimitteln,
			/// Sonderkennzeichen, sonstiges Bemerkt werden
			/// </summary>
			public const byte EDITED = 60;



			/// <summary>
			/// Statuszustand "Rezept unverändert". Dieser wird gesetzt, wenn ein Rezept geöffnet wird, jedoch niemals für eine 
			/// Auto-Rechtschreibkorrektur. Im Falle von zusätzlichen Werten in den Datenbank-Tabellen, die von der Beratung
			/// über das Hauptbild hinzugefügt wurden, wird dieser Werte wieder auf 0 zurückgesetzt. 
			/// </summary>
			public const byte UNSET = 50;



			/// <summary>
			/// Ein Rezept gilt als "Fertig bearbeitet", wenn aus der Beratung durch den Apotheker "OK" zurückgegeben 
			/// wurde.
			/// </summary>
			public const byte RECEIPT_DONE = 99;

		#endregion






		#region KassenArten
		/// <summary>
		/// Meldet AVA, dass die Kasse als Abgabekennzeichen ein 'G' hat, d.h. eine Angestelltenbarmer-Kasse (Ersatzkrankenkasse) ist.
		/// </summary>
		public const byte KASSENART_BG = 70;


		/// <summary>
		/// Meldet die AVA, dass ein Rezept abgerechnet wird, welches reserviert für einen Apotheker der Kasse Bundeswehr ist
		/// </summary>
        public const byte KASSENART_BUNDESWEHR = 71;


		/// <summary>
		/// Meldet die AVA, dass ein Rezept abgerechnet wird, welches reserviert für einen Apotheker der Kasse Polizei-Bundesland ist
		/// </summary>
        public const byte KASSENART_POLIZEI_LAND = 72;


		/// <summary>
		/// Meldet die AVA, dass ein Rezept abgerechnet wird, welches reserviert für einen Apotheker der Kasse Polizei-Bund ist
		/// </summary>
        public const byte KASSENART_POLIZEI_BUND = 73;


		/// <summary>
		/// Meldet die AVA, dass ein Rezept abgerechnet wird, welches reserviert für einen Apotheker der Kasse Sozial-Behörde ist
		/// </summary>
        public const byte KASSENART_SOZIALBEHOERDE = 74;


		/// <summary>
		/// Meldet die AVA, dass ein Rezept abgerechnet wird, welches reserviert für einen Apotheker einer „sonstigen“ Kasse ist
		/// </summary>
        public const byte KASSENART_SONSTIGE = 75;
        #endregion


	}//class

}//namespace

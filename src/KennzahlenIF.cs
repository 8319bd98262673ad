using De.BradeFen.CommonLib.Exceptions;
using System;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Interface für die Kennzahlen-Objekte
    /// </summary>
	public interface KennzahlenIF
	{
        /// <summary>
        /// Gibt die Typkonstante des Objektes zurück
        /// 
        /// Für mögliche Werte / Typen siehe Objects.Kennzahlen.
        /// </summary>
        /// <see cref="Kennzahlen"/>
        byte TypeOfKennzahl {
			// Read only; values are the type constants in Kennzahlen.
			get;
		}



		/// <summary>
		/// Gibt das benutzerfreundliche Kennzahlenzeitraum-Textenum von TypeOfZeitraum zurück, z.B. "Quartal" für 
		/// Kennzahlen.QUARTAL.
		/// </summary>
		/// <returns>Textenum (Rezeptanzahl = 0, Quartal = 1, Halbjahr = 2, Jahr = 3, Unbekannt=99)</returns>
		/// <exception cref="UngueltigerTypeOfZeitraumException">					Wenn die Tabelle einen falschen TypeOfZeitraum hat</exception>
		string getTypeOfKennzahlAsText();



		/// <summary>
		/// Gibt die Anzahl der Rezepte zurück
		/// </summary>
		int getRezeptAnzahl();



		/// <summary>
		/// Gibt den Gesamtbruttopreis in Euro-Cents zurück
		/// </summary>
		long getGesamtBruttoInCent();



		/// <summary>
		/// Gibt die Gesamtzuzahlung in Euro-Cents zurück
		/// </summary>
		long getGesamtZuzahlungInCent();



		/// <summary>
		/// Gibt die Verordnungsanzahl zurück
		/// </summary>
		int getVerordnungsAnzahl();



		/// <summary>
		/// Gibt die Anzahl der Packungen zurück
		/// </summary>
		int getPackungen();



		/// <summary>
		/// Gibt den ATNP in Euro-Cents zurück
		/// </summary>
		long getATNPInCent();



		/// <summary>
		/// Gibt den Rohgewinn-Netto in Euro-Cents zurück
		/// </summary>
		long getRohgewinnNettoInCent();



		/// <summary>
		/// Gibt den Gesamtbruttopreis in Euro zurück
		/// </summary>
		double getGesamtBruttoInEuro();



		/// <summary>
		/// Gibt die Gesamtzuzahlung in Euro zurück
		/// </summary>
		double getGesamtZuzahlungInEuro();



		/// <summary>
		/// Gibt den ATNP in Euro zurück
		/// </summary>
		double getATNPInEuro();



		/// <summary>
		/// Gibt den Rohgewinn-Netto in Euro zurück
		/// </summary>
		double getRohgewinnNettoInEuro();




		/// <summary>
		/// Gibt den Gesamtbruttopreis als String mit einem Dezimalpunkt zurück
		/// </summary>
		string getGesamtBruttoInEuroSQL();



		/// <summary>
		/// Gibt die Gesamtzuzahlung als String mit einem Dezimalpunkt zurück
		/// </summary>
		string getGesamtZuzahlungInEuroSQL();



		/// <summary>
		/// Gibt den ATNP als String mit einem Dezimalpunkt zurück
		/// </summary>
		string getATNPInEuroSQL();



		/// <summary>
		/// Gibt den Rohgewinn-Netto als String mit einem Dezimalpunkt zurück
		/// </summary>
		string getRohgewinnNettoInEuroSQL();
	}//class

}//namespace

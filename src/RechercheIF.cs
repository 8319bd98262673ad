using System.Data;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Interface für eine Rezeptrecherche durch das ERezept
    /// </summary>
	public interface RechercheIF
	{

        #region Funktionen die im Recherchebild aufgerufen werden
        /// <summary>
        /// Gibt die Anzahl der Treffer eines SQL-Abfrage zurück
        /// </summary>
        /// <returns>Anzahl der Treffer</returns>
        int getAnzahlTreffer();



        /// <summary>
        /// Gibt das gefüllte DataSet zurück.
        /// Das DataSet hat den Namen auf den Wert von "TABLE_REZEPTDATEN_REZEPT" gesetzt.
        /// </summary>
        DataSet DataSetRecherche { get; }



        /// <summary>
        /// Gibt das gefüllte DataTable zurück.
        /// Das DataTable hat den Namen auf den Wert von "TABLE_REZEPTDATEN_REZEPT" gesetzt. 
        /// </summary>
        DataTable DataTableRecherche { get; }
        
        
        /// <summary>
		/// Überprüft, ob ein Medikamentenliste (als DataView) befüllt ist
		/// </summary>
		/// <returns>true, wenn die Eigenschaften für die Medikamentenliste gesetzt sind</returns>
		bool IsMedikamentenlistenVerfuegbar { get; }



		/// <summary>
		/// Gibt die Daten der aufgerufenen Query mit Medikamentendetails (Match-Code) zurück
		/// 
		/// Die Funktion gibt den DataView der Medikamentenlisten-Query zurück
		/// </summary>
		/// <returns>DataView (SQL View)</returns>
		/// <see cref="IsMedikamentenlistenVerfuegbar"/>
		DataTable getMedikamentenListeDetail();



		/// <summary>
		/// Gibt die aufgerufene Query mit Medikamentendetails (Match-Code) zurück
		/// 
		/// Die Funktion gibt den DataView der Medikamentenlisten-Query zurück
		/// </summary>
		/// <returns>DataView (SQL View)</returns>
		/// <see cref="IsMedikamentenlistenVerfuegbar"/>
		DataTable getMedikamentenListeKumuliert();



        /// <summary>
        /// Returns the table of pharmaceutical services; check
        /// IsPharmazeutischeDienstleistungenAvailable first.
        /// </summary>
        DataTable getDataTableForPharmazeutischeDienstleistungen();

		/// <summary>
		/// Tells whether the pharmaceutical services table can be fetched.
		/// </summary>
		bool IsPharmazeutischeDienstleistungenAvailable { get; }

		/// <summary>
		/// Implementations hold DataSets and tables, so callers release them here when the search
		/// view closes.
		/// </summary>
		void Dispose();

		#endregion

	}//class

}//namespace

using De.BradeFen.CommonLib.Objects.ERezept.Entities;
using System.Data;

namespace De.BradeFen.CommonLib.Objects.ERezept
{
    /// <summary>
    /// Interface für die GUI
    /// soll dabei helfen, dass über das Metadata-Form-Besschreibung geblättert werden kann
    /// </summary>
    public interface MetaDataIF
    {
        /// <summary>
        /// Liefert die Metadaten zurück, welche aktuell für dis Blattern angezeigt werden sollen
        /// </summary>
        /// <returns></returns>
        ERezeptMetaData GetCurrentMetaData();

        /// <summary>
        /// Liefert die Metadaten zurück, welche sichtbar sein sollen, nachdem die Vor-Vorschau-Funktion betätigt wurde
        /// </summary>
        /// <returns></returns>
        ERezeptMetaData GetNextMetaData();

        /// <summary>
        /// Liefert die Metadaten zurück, nach dem die Zurück-Funktion (DescriptionWalkPrev) aufgerufen wurde
        /// </summary>
        /// <returns></returns>
        ERezeptMetaData GetPreviousMetaData();


        /// <summary>
        /// Wird vom Form aufgerufen, wenn es sich per internem Schließen-Event schließt.
        /// Dieser Aufruf dient der Synchronisation des Datenbestandes im Log und Backend php angeforderter Datenbestand
        /// </summary>
        void OnMetaDataFormClosed();

        /// <summary>
        /// Wird abgefragt, ob das RezeptRecherche-Bild oder das E-Manager-Bild genutzt wird.
        /// Die Unterscheidung ist wichtig, weil die Protokollierung je nach Bild unterschiedlichen Aktionsnamen enthält.
        /// </summary>
        bool IsEManager();

        /// <summary>
        /// Wird abgefragt, ob das RezeptRecherche-Bild genutzt wird.
        /// Die Unterscheidung ist wichtig, weil die Protokollierung je nach Bild unterschiedlichen Aktionsnamen enthält.
        /// </summary>
        bool IsRezeptrecherche();

        /// <summary>
        /// Gibt das DataTable für das DataGrid "grdMeldungen" zurück
        /// </summary>
        DataTable GetDataSourceOfMeldungen();
        
        /// <summary>
        /// Gibt das DataTable für das DataGrid "grdArzneimittelabgabedaten" zurück 
        /// </summary>
        DataTable GetDataSourceOfArzneimittelAbgabedaten();
    }
}

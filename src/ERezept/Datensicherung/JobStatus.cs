/*
 * Lists the states of a download job, each with its display text in a Description attribute, so a
 * user interface can show readable German labels.
 */
using System.ComponentModel;

namespace De.BradeFen.CommonLib.Objects.ERezept.Datensicherung {
    /// <summary>
    /// Values start at 1, so a default zero value matches no named state.
    /// </summary>
    public enum JobStatus {
        [Description("Warte auf Download")]
        Waiting = 1,
        [Description("Wird heruntergeladen")]
        Downloading = 2,
        [Description("Erfolgreich gespeichert")]
        Completed = 3,
        [Description("Fehler beim Download")]
        BackendError = 4,
        [Description("Fehler bei der Verarbeitung")]
        ClientAborted = 5,
        [Description("Keine Daten vorhanden")]
        KeineDatenVorhanden = 6,
        [Description("Durch Anwender gelöscht")]
        DeletedByUser = 7,
        [Description("Wird abgeschlossen")]
        SendCompletedToRZ = 8,
        [Description("Abweichung der E-Rezeptanzahl")]
        AbweichungERezeptanzahl = 9,
    }
}

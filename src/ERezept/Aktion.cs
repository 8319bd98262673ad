using System.ComponentModel;

namespace De.BradeFen.CommonLib.Objects.ERezept {
    /// <summary>
    /// Wird für den Typ der eventlogger-Logebenen-Spalte 
    /// als Enum verwendet
    /// </summary>
    public enum Aktion {
        /// <summary>
        /// Description text is what the event log shows; keep it stable for existing entries.
        /// </summary>
        [Description("Eigener Zustand aktualisiert")]
        EigenerZustandAktualisiert,
        /// <summary>
        /// Covers both checking and unchecking an E-Rezept.
        /// </summary>
        [Description("E-Rezept ab-/angehakt")]
        ERezeptAngehakt
    }
}

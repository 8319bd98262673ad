namespace De.BradeFen.CommonLib.Interfaces
{
    /// <summary>
    /// interface for knowledge about this program statuses concerning AKP
    /// </summary>
    public interface AkpStatusIF
    {
        /// <summary>
        /// Sets a new state for "na_rec_korrigiert" for the package to order and simultanously a hint for a reopened receipt. This will only set provisional data containers for
        /// IDataProvisioning.TABLE_NACHTBEARBEITUNG_AUFTRAG and for IDataProvisioning.TABLE_BESTELLDATEN_WOW.
        /// </summary>
        /// <param name="jjmm">the year and month of the receipt</param>
        /// <param name="apoIK">the apo ik</param>
        void SetHinweisAufAenderungenBeiTabelleUndRezept(int jjmm, int apoIK);
    }
}

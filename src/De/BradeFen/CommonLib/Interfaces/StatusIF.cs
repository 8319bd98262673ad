namespace De.BradeFen.CommonLib.Interfaces
{
    /// <summary>
    /// interface for displaying of program statuses.
    /// </summary>
    public interface StatusIF
    {
        /// <summary>
        /// Separate main and detail text, like GuiIF, but for download progress.
        /// </summary>
        void updateDownloadStatus(string mainText, string detailText);
    }
}

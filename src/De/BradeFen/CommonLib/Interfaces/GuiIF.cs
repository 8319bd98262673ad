/*
 * Lets code pass a main and a detail status text to a user interface.
 */
namespace De.BradeFen.CommonLib.Interfaces
{
    public interface GuiIF
    {
        void updateStatusText(string mainStatus, string detailStatus);
    }
}

/*
 * Decides password expiry from the last change time and a validity span in ticks of 100 ns, so 30
 * days is 25,920,000,000,000.
 */
namespace De.BradeFen.CommonLib.Objects;

using System;

public class PasswortverwaltungHelper
{
    #region private Fields
    private DateTime letztePasswortAenderung;
    private long ablaufZeitraumPasswort;
    #endregion

    #region CTOR
    public PasswortverwaltungHelper()
    {

    }
    public PasswortverwaltungHelper(DateTime letztePasswortAenderung, long ablaufZeitraumPasswort)
    {
        this.letztePasswortAenderung = letztePasswortAenderung;
        this.ablaufZeitraumPasswort = ablaufZeitraumPasswort;
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Prüft ob das Pwd abgelaufen ist.
    /// </summary>
    public bool IsPasswortAbgelaufen()
    {
        // With the parameterless constructor both values are zero, so the password always counts
        // as expired.
        return (DateTime.Now.Ticks - this.letztePasswortAenderung.Ticks) > this.ablaufZeitraumPasswort;
    }

    public int WieVieleTageBisPasswortAblauf()
    {
        DateTime dt = new DateTime(letztePasswortAenderung.Ticks + ablaufZeitraumPasswort);

        // The cast truncates: 2.9 days left gives 2, overdue gives a negative number.
        return (int)(dt - DateTime.Now).TotalDays;
    }
    #endregion

}

using System;


/// <summary>
/// Einzelner 'Herzschlag' des Clients zur Akte, wenn er geöffnet ist.
/// </summary>
namespace De.BradeFen.CommonLib.Objects.apoarchiv
{
    /// <summary>
    /// Einzelner 'Herzschlag' des Clients zur Akte, wenn er geöffnet ist.
    /// </summary>
    public class AkteHeartbeat
    {
        #region Fields

        private long beat;
        private String workstationName;
        private DateTime lastChangeDate;

        #endregion // Fields

        #region Propertys

        /// <summary>
        /// The meaning of the beat value is not interpreted here. It is only stored.
        /// </summary>
        public long Beat
        {
            get { return beat; }
            set { beat = value; }
        }
        
        public String WorkstationName
        {
            get { return workstationName; }
            set { workstationName = value; }
        }
        
        /// <summary>
        /// This constructor does no checks. A null workstation name is accepted as given.
        /// </summary>
        public DateTime LastChangeDate
        {
            get { return lastChangeDate; }
            set { lastChangeDate = value; }
        }
        
        #endregion // Propertys

        #region Constructors

        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="beat">Heartbeat-Id.</param>
        /// <param name="workstationName">Workstation-Name.</param>
        /// <param name="lastChangeDate">Letzte Veränderung an der Akte.</param>
        public AkteHeartbeat(long beat, String workstationName, DateTime lastChangeDate)
        {
            this.beat = beat;
            this.workstationName = workstationName;
            this.lastChangeDate = lastChangeDate;
        }

        #endregion // Constructors

    } // class AkteHeartbeat
}

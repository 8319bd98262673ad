/*
 * Keeps a single process-wide status for a job, created on first use through getInstance. The
 * constructor starts at Offen and then calls init with the machine name. isToBeDone and
 * getStatusAsText both read that stored status.
 */
using System;
using Microsoft.Win32;
using De.BradeFen.DBCoreLib;
using System.Data.SqlClient;



namespace De.BradeFen.CommonLib.Objects
{
#pragma warning disable
    /// <summary>
    /// .Net Framework 4.6.2 - Status der Umstellung.
    /// </summary>
    public class Net462
    {
        /// <summary>
        /// Values are fixed at 0 to 4. A cast from any other int reaches the default branch of
        /// getStatusText; for example, 7 gives "unbekannter Status 7".
        /// </summary>
        public enum Status : int
        {
            Offen = 0,
            NichtNotwendig = 1,
            Erinnern = 2,
            NotValidOS = 3,
            Abgelehnt = 4
        }

        /// <summary>
        ///  SingleTon. Pro Instanz besser nur einmal, darum der Singleton!
        /// </summary>
        public static Net462 instance = null;
        private Status status;

        /// <summary>
        /// Creates the object on the first call and returns the same one afterwards. Because the
        /// instance field is public and writable, outside code can replace it.
        /// </summary>
        public static Net462 getInstance()
        {
            if (instance == null)
                instance = new Net462();
            return instance;
        }

        /// <summary>
        /// private Konstruktor, aufgrund des Patterns Singleton
        /// </summary>
        private Net462()
        {
            status = Status.Offen;
            init(Environment.MachineName);
        }

        public Status getStatus()
        {
            return status;
        }

        public string getStatusAsText()
        {
            return getStatusText(status);
        }

        private string getStatusText(Status status)
        {
            switch (status)
            {
                case Status.Offen:
                    return "Offen";
                case Status.NichtNotwendig:
                    return "Nicht notwendig";
                case Status.Erinnern:
                    return "Erinnern";
                case Status.NotValidOS:
                    return "No valid OS";
                case Status.Abgelehnt:
                    return "Abgelehnt";
                default:
                    return "unbekannter Status " + status.ToString();
            }
        }

        /// <summary>
        /// Liefert, ob der Job überhaupt auszuführen ist.
        /// </summary>
        public Boolean isToBeDone()
        {
            // Only Offen and Erinnern count as pending; the other three states mean the job is not
            // run.
            return status == Status.Offen || status == Status.Erinnern;
        }







        #region privMethoden 


        private void init(String hostname)
        {

        }


        #endregion privMethoden

    }
}

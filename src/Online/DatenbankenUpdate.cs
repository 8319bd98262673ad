/*
 * Collects database names together with the client's current stand for each one in a name-to-int
 * dictionary. Either overload of addDatabase fills it, and getDicOfDatabases hands out the live
 * instance rather than a copy, so changes made through it show up here.
 */
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.Online
{
    public class DatenbankenUpdate
    {
        Dictionary<string, int> dicOfDatabases = new Dictionary<string, int>();

        public DatenbankenUpdate() : base()
        {
        }

        public DatenbankenUpdate(string databaseName)
        {
            this.addDatabase(databaseName);
        }

        /// <summary>
        /// Chooses the stand by name prefix: names starting with ATC, Hersteller, Importe, Kassen
        /// or HiMiDaten each read their own LoadData value. Any other name is stored with 0. The
        /// checks are separate ifs, so if a name matched several prefixes, the last one would win.
        /// </summary>
        public int addDatabase(string databaseName)
        {
            int clientStand = 0;

            if (databaseName.StartsWith("ATC"))
            {
                clientStand = LoadData.GetStandATCYYYYMMDD();
            }
            if (databaseName.StartsWith("Hersteller"))
            {
                clientStand = LoadData.GetStandHerstellerYYYYMMDD();
            }
            if (databaseName.StartsWith("Importe"))
            {
                clientStand = LoadData.GetStandImporteYYYYMMDD();
            }
            if (databaseName.StartsWith("Kassen"))
            {
                clientStand = LoadData.GetStandKassenYYYYMMDD();
            }
            if (databaseName.StartsWith("HiMiDaten"))
            {
                clientStand = LoadData.GetStandHilfsmitteldatenYYYYMMDD();
            }

            // Dictionary.Add throws ArgumentException when the same name is added a second time,
            // through either overload. A null name already throws at StartsWith.
            dicOfDatabases.Add(databaseName, clientStand);
            return clientStand;
        }

        /// <summary>
        /// Stores the given stand as is, without asking LoadData, and follows the same rules for
        /// duplicate names.
        /// </summary>
        public int addDatabase(string databaseName, int clientStand)
        {
            this.dicOfDatabases.Add(databaseName, clientStand);
            return clientStand;
        }

        /**
         *
         * @return the dicOfDatabases
         */
        public Dictionary<string, int> getDicOfDatabases()
        {
            return this.dicOfDatabases;
        }
    }
}

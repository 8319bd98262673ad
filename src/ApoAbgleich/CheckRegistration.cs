/*
 * Holds a list of Registration entries together with a status flag, a MiscUId whose value -1 marks
 * it as invalid, and a string payload that is set and read through accessors. Most lookups first
 * filter the list to entries whose IsValid is true, then read each entry's PPoK key or its ApoIK.
 * getListOfApothekenIKs is the one lookup that reads every entry, valid or not.
 */
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.ApoAbgleich
{
    public class CheckRegistration
    {
        public const string APP_NAME_APOABGLEICH = "ApoAbgleich";
        /// <summary>
        /// Starts empty; the second constructor and the setter replace it with the caller's own
        /// list.
        /// </summary>
        private List<Registration> listOfRegistrations = new List<Registration>();
        private string someDataBase64ZipXML;
        private string miscUId;
        private bool isStatusOK;

        public CheckRegistration()
        {
        }

        /// <summary>
        /// Keeps the reference it receives, so later add calls also change the caller's list.
        /// </summary>
        public CheckRegistration(List<Registration> listOfRegistrations)
        {
            this.listOfRegistrations = listOfRegistrations;
        }

        public List<Registration> ListOfRegistrations
        {
            get { return listOfRegistrations; }
            set { listOfRegistrations = value; }
        }

        public bool IsStatusOK
        {
            get { return isStatusOK; }
            set { isStatusOK = value; }
        }

        public string MiscUId
        {
            get { return miscUId; }
            set { miscUId = value; }
        }

        /// <summary>
        /// True for any value but the string -1. MiscUId must be set first, since calling Equals on
        /// a null field throws NullReferenceException.
        /// </summary>
        public bool isMiscUIdGueltig()
        {
            return !miscUId.Equals("-1");
        }

        /// <summary>
        /// Marks the id as invalid by writing the same -1 that isMiscUIdGueltig checks for.
        /// </summary>
        public void setMiscUIdAufUngueltig()
        {
            miscUId = "-1";
        }


        public string getSomeDataBase64ZipXML()
        {
            return someDataBase64ZipXML;
        }

        public void setSomeDataBase64ZipXML(string someDataBase64ZipXML)
        {
            this.someDataBase64ZipXML = someDataBase64ZipXML;
        }


        public void add(Registration registration)
        {
            listOfRegistrations.Add(registration);
        }

        /// <summary>
        /// Unlike getArrayOfApothekenIKs, this includes invalid registrations too, in list order
        /// and with duplicates kept.
        /// </summary>
        public List<int> getListOfApothekenIKs()
        {
            List<int> listOfApotheken = new List<int>();
            foreach (Registration registration in listOfRegistrations)
            {
                listOfApotheken.Add(registration.PPoK.ApoIK);
            }
            return listOfApotheken;
        }

        public List<Registration> getListOfValidRegistrations()
        {
            List<Registration> listOfValidRegistrations = new List<Registration>();
            foreach (Registration registration in listOfRegistrations)
            {
                if (registration.IsValid)
                {
                    listOfValidRegistrations.Add(registration);
                }
            }
            return listOfValidRegistrations;
        }

        /// <summary>
        /// Returns null when no registration is valid; otherwise returns the key of the first valid
        /// one in list order.
        /// </summary>
        public PrivatePublicOnlineKey getFirstValidPrivatePublicOnlineKey()
        {
            List<Registration> listOfRegs = getListOfValidRegistrations();
            if (listOfRegs.Count == 0)
                return null;
            return listOfRegs[0].PPoK;
        }


        /// <summary>
        /// The array is sized to the valid registrations and filled by a running index in the same
        /// order, so its length equals that count.
        /// </summary>
        public int[] getArrayOfApothekenIKs()
        {
            List<Registration> listOfValidApotheken = getListOfValidRegistrations();
            int[] arrayOfIK = new int[listOfValidApotheken.Count];
            int i = 0;
            foreach (Registration registration in listOfValidApotheken)
            {
                arrayOfIK[i++] = registration.PPoK.ApoIK;
            }
            return arrayOfIK;
        }

        /// <summary>
        /// The first valid registration whose key carries the given apoIK wins. Returns null if
        /// none matches, including when the only match is invalid.
        /// </summary>
        public PrivatePublicOnlineKey getPrivatePublicOnlineKeyForApoIK(int apoIK)
        {
            List<Registration> listOfValidApotheken = getListOfValidRegistrations();
            foreach (Registration registration in listOfValidApotheken)
            {
                if (registration.PPoK.ApoIK == apoIK)
                {
                    return registration.PPoK;
                }
            }
            return null;
        }

        /// <summary>
        /// Collects the PPoK of each valid registration, in list order; returns an empty list if
        /// none is valid.
        /// </summary>
        public List<PrivatePublicOnlineKey> getListOfRegistriertePrivatePublicOnlineKey()
        {
            List<Registration> listOfValidApotheken = getListOfValidRegistrations();
            List<PrivatePublicOnlineKey> listOfPrivateKey = new List<PrivatePublicOnlineKey>();
            foreach (Registration registration in listOfValidApotheken)
            {
                listOfPrivateKey.Add(registration.PPoK);
            }
            return listOfPrivateKey;
        }
    }
}

/*
 * Groups AppTokenDevicePlain entries by device and answers questions about them in memory. The
 * constructor fills a dictionary keyed by Device, whose equality uses only the id, so all entries
 * with the same id share one list. The key keeps the name of the first such entry. Queries either
 * include or skip entries flagged as deleted, and GetDataTableForDevice turns one device's list
 * into a DataTable. setTokenDeleted and RenameDeviceId change only the cached objects and keys;
 * nothing here writes to the database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace De.BradeFen.CommonLib.Objects.App
{
    public class DeviceDataSource
    {
        // Führt eine Liste aller DevicePlain-Objekte pro unterschiedliches Device-Objekt
        private Dictionary<Device, List<AppTokenDevicePlain>> dicDevices = new Dictionary<Device, List<AppTokenDevicePlain>>();

        /// <summary>
        /// The input may hold entries of many devices; an empty list gives a source with no
        /// devices.
        /// </summary>
        public DeviceDataSource(List<AppTokenDevicePlain> listOfAppTokenDecvicesPlain)
        {
            generate(listOfAppTokenDecvicesPlain);
        }

        /// <summary>
        /// With isWithDeleted true, every key is returned. Otherwise a device stays only if at
        /// least one of its entries is not deleted: entries [deleted, active] keep it, and
        /// [deleted, deleted] drop it.
        /// </summary>
        public List<Device> getListOfDevices(bool isWithDeleted)
        {       
            List<Device> allOfDevices = new List<Device>(dicDevices.Keys);
            if (isWithDeleted)
            {
                return allOfDevices;
            }
            
            List<Device> resultList = new List<Device>();

            foreach (Device device in allOfDevices)
            {
                List<AppTokenDevicePlain> appDevices = null;
                // The key comes from the dictionary itself, so this lookup always finds a list.
                dicDevices.TryGetValue(device, out appDevices);

                foreach (AppTokenDevicePlain app in appDevices)
                {
                    if(app.isDeleted == false)
                    {
                        // Mindestens ein Eintrag in der Liste dieses Device ist nicht gelöscht
                        resultList.Add(device);
                        break;
                    }                  
                }
            }           
            return resultList;
        }

        /// <summary>
        /// Names are compared exactly and kept once, in first-seen order, so two devices with
        /// different ids but the same name produce one name.
        /// </summary>
        public List<string> GetListOfKownDeviceNames(bool isWithDeleted)
        {
            List<string> deviceNames = new List<string>();

            foreach (Device device in getListOfDevices(isWithDeleted))
            {
                if(!deviceNames.Contains(device.DeviceName))
                {
                    deviceNames.Add(device.DeviceName);
                }
            }
            return deviceNames;
        }

        public void add(AppTokenDevicePlain appTokenDevicePlain)
        {
            // This Device serves only as a lookup key. If the id is already known, the existing
            // key keeps its name and the new name is not applied to it.
            Device device = new Device(appTokenDevicePlain.deviceId, appTokenDevicePlain.deviceName);

            List<AppTokenDevicePlain> listOfAppTokenDecvicesPlain = null;
            if (dicDevices.TryGetValue(device, out listOfAppTokenDecvicesPlain))
            {
                // device vorhanden, füge pass 
                listOfAppTokenDecvicesPlain.Add(appTokenDevicePlain);
                return;
            }

            // das Gerät war nicht vorhanden legen wir es neu an
            listOfAppTokenDecvicesPlain = new List<AppTokenDevicePlain>();
            listOfAppTokenDecvicesPlain.Add(appTokenDevicePlain);
            dicDevices.Add(device, listOfAppTokenDecvicesPlain);
        }

        /// <summary>
        /// Returns null for an unknown device id; the name of the passed device plays no part in
        /// the lookup.
        /// </summary>
        public DataTable GetDataTableForDevice(Device device, bool isWithDeleted)
        {
            List<AppTokenDevicePlain> listOfAppTokenDecvicesPlain = new List<AppTokenDevicePlain>();
            if (! dicDevices.TryGetValue(device, out listOfAppTokenDecvicesPlain))
            {               
                return null;
            }

            DataTable dt = new DataTable("Devices");
            defineDataTable(dt);

            fillData(dt, listOfAppTokenDecvicesPlain, isWithDeleted);

            return dt;
        }

        /// <summary>
        /// The column names must match the keys that fillData writes. ApoIK is Int32, the two dates
        /// are DateTime, and the rest are text.
        /// </summary>
        private void defineDataTable(DataTable dt)
        {
            dt.Columns.Add("Token", System.Type.GetType("System.String"));
            dt.Columns.Add("DeviceId", System.Type.GetType("System.String"));
            dt.Columns.Add("DeviceName", System.Type.GetType("System.String"));
            dt.Columns.Add("ApoIK", System.Type.GetType("System.Int32"));
            dt.Columns.Add("ApoName", System.Type.GetType("System.String"));
            dt.Columns.Add("Status", System.Type.GetType("System.String"));
            dt.Columns.Add("Workstation", System.Type.GetType("System.String"));
            dt.Columns.Add("Username", System.Type.GetType("System.String"));
            dt.Columns.Add("CreateDate", System.Type.GetType("System.DateTime"));
            dt.Columns.Add("LastChangeDate", System.Type.GetType("System.DateTime"));
            dt.Columns.Add("BtnLoeschen", System.Type.GetType("System.String"));
        }


        /// <summary>
        /// Rows follow the list order. With isWithDeleted false, deleted entries are skipped, so
        /// Status can then only be "Aktiviert".
        /// </summary>
        private void fillData(DataTable dt, List<AppTokenDevicePlain> listOfAppTokenDecvicesPlain, bool isWithDeleted)
        {
            foreach (AppTokenDevicePlain appTokenDevicePlain in listOfAppTokenDecvicesPlain)
            {
                // Bestimmen ob Datensatz aktiv oder gelöscht
                if (isWithDeleted == false && appTokenDevicePlain.isDeleted == true)
                {
                    continue;
                }

                DataRow row = dt.NewRow();
                row["Token"] = appTokenDevicePlain.token;
                row["DeviceId"] = appTokenDevicePlain.deviceId;
                row["DeviceName"] = appTokenDevicePlain.deviceName;
                row["ApoIK"] = appTokenDevicePlain.apoIK;
                row["ApoName"] = appTokenDevicePlain.aponame;
                row["Status"] = appTokenDevicePlain.isDeleted == true ? "Gelöscht" : "Aktiviert";
                row["Workstation"] = appTokenDevicePlain.workstation;
                row["Username"] = appTokenDevicePlain.username;
                // Missing date text becomes the current time through the getters, so such rows
                // show when the table was built.
                row["CreateDate"] = appTokenDevicePlain.getCreateDatumAsDateTime();
                row["LastChangeDate"] = appTokenDevicePlain.getLastChangeDatumAsDateTime();
                // Only active entries get the delete button text; deleted rows get an empty
                // string.
                row["BtnLoeschen"] = appTokenDevicePlain.isDeleted == false ? "Löschen" : "";
                dt.Rows.Add(row);
            }
            
        }

        /// <summary>
        /// Does the same grouping as add, for a whole list, one entry at a time.
        /// </summary>
        private void generate(List<AppTokenDevicePlain> listOfAppTokenDecvicesPlain)
        {
            foreach (AppTokenDevicePlain appTokenDevicePlain in listOfAppTokenDecvicesPlain)
            {
                Device device = new Device(appTokenDevicePlain.deviceId, appTokenDevicePlain.deviceName);
               
                List<AppTokenDevicePlain> appTokenDevices = null;
                if (dicDevices.TryGetValue(device, out appTokenDevices))
                {
                    appTokenDevices.Add(appTokenDevicePlain);
                }
                else
                {
                    appTokenDevices = new List<AppTokenDevicePlain>();
                    appTokenDevices.Add(appTokenDevicePlain);
                    dicDevices.Add(device, appTokenDevices);
                }
            }
        }

        /// <summary>
        /// Marks matching entries of this device as deleted, in memory only. The device must
        /// already be a key, because the list from TryGetValue is iterated without a check. Entries
        /// of other devices with the same token stay unchanged.
        /// </summary>
        public void setTokenDeleted(Device device, string token)
        {
            List<AppTokenDevicePlain> appDevices = null;
            dicDevices.TryGetValue(device, out appDevices);

            foreach (AppTokenDevicePlain app in appDevices)
            {
                if (app.token.Equals(token) )
                {
                    app.isDeleted = true;
                }
            }           
        }

        /// <summary>
        /// Finds the list by device id alone, so oldDeviceName only completes the lookup key. Each
        /// entry with that id gets the new name and a fresh lastChangeDate. The id must be known,
        /// because the list is iterated without a check.
        /// </summary>
        public void RenameDeviceId(RenameDeviceId renameDeviceId, string oldDeviceName)
        {
            // devicePlain aktualisieren
         
            Device old = new Device(renameDeviceId.deviceId, oldDeviceName);

            List<AppTokenDevicePlain> appDevices = null;
            dicDevices.TryGetValue(old, out appDevices);

            foreach (AppTokenDevicePlain app in appDevices)
            {
                if (app.deviceId.Equals(renameDeviceId.deviceId))
                {
                    app.deviceName = renameDeviceId.deviceName;
                    app.lastChangeDate = Tools.getApoarchivDateTimeAsString(DateTime.Now);
                }
            }

            // aktualisiere die Keys der dictionary
            List<Device> allOfDevices = new List<Device>(dicDevices.Keys);

            foreach (Device device in allOfDevices)
            {
                if(device.DeviceId.Equals(renameDeviceId.deviceId))
                {
                    device.DeviceName = renameDeviceId.deviceName;
                }
            }
        }

        /// <summary>
        /// Checks every device whose name matches until one has the pharmacy registered.
        /// </summary>
        public bool isApoIKWithDeviceNameRegistriert(int apoIK, string deviceName)
        {
            List<Device> allOfDevices = new List<Device>(dicDevices.Keys);

            foreach (Device device in allOfDevices)
            {
                // String.Equals is ordinal and case-sensitive, so names that differ only in case
                // do not match.
                if(device.DeviceName.Equals(deviceName) && hasDeviceApoIKRegistriert(device, apoIK))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True only when the device has an entry for this apoIK that is not deleted; the pharmacy
        /// name is not consulted.
        /// </summary>
        private bool hasDeviceApoIKRegistriert(Device device, int apoIK)
        {
            List<AppTokenDevicePlain> appDevices = null;
            dicDevices.TryGetValue(device, out appDevices);

            // Geräte können bei Testinstallationen auch bei der Testapotheke auftauchen.
            // Daher ist es nich klug auf den Apotheknamen zu filtern.
            foreach (AppTokenDevicePlain app in appDevices)
            {
                if (app.apoIK == apoIK && !app.isDeleted)
                {
                    return true;
                }
            }
            return false;
        }
    }
}

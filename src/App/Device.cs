/*
 * Identifies a device by its id and carries a display name that can change; it serves as a
 * dictionary key.
 */
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.App
{
    public class Device
    {
        private string deviceId;
        private string deviceName;


        public Device(string deviceId, string deviceName)
        {
            DeviceId = deviceId;
            DeviceName = deviceName;
        }

        public string DeviceId
        {
            get { return deviceId; }
            set { deviceId = value; }
        }

        public string DeviceName
        {
            get { return deviceName; }
            set { deviceName = value; }
        }

        /// <summary>
        /// Only DeviceId counts, so two devices with the same id but different names are equal;
        /// this lets DeviceDataSource rename keys in place.
        /// </summary>
        public override bool Equals(object obj)
        {
            Device device = obj as Device;
            return device != null &&          
                   DeviceId == device.DeviceId;
        }

        public override int GetHashCode()
        {
            // The hash uses only DeviceId, which matches Equals.
            return 887174222 + EqualityComparer<string>.Default.GetHashCode(DeviceId);
        }
    }
}

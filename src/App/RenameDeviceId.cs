/*
 * An XML-serializable pair read by DeviceDataSource.RenameDeviceId, where deviceId selects the
 * device and deviceName becomes its new name.
 */
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.App
{
    [XmlRoot("RenameDeviceId")]
    public class RenameDeviceId
    {
        // Getter / Setter
        [XmlElement("deviceId")]
        public string deviceId;
        [XmlElement("deviceName")]
        public string deviceName;

        /// <summary>
        /// XmlSerializer requires this parameterless constructor.
        /// </summary>
        public RenameDeviceId()
        {
        }

        public RenameDeviceId(string deviceId, string deviceName)
        {
            this.deviceId = deviceId;
            this.deviceName = deviceName;
        }

        public override string ToString()
        {
            return "RenameDeviceId [deviceId=" + deviceId + ", deviceName=" + deviceName + "]";
        }
    }
}

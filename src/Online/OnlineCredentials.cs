/*
 * Carries seven identifying values of a client installation as an XML-serializable record: numeric
 * ids and indices, plus operating system, .NET and application version strings. XmlSerializer
 * reads and writes the public fields directly, under the element names given in their attributes.
 * The get/set methods and ToString give code access to the same fields and a text form of them for
 * logging.
 */
using DevExpress.Xpo;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.Online
{
    /// <summary>
    /// The root element name is fixed here, so renaming the class does not change the XML it reads
    /// or writes.
    /// </summary>
    [XmlRoot("OnlineCredentials")]
    public class OnlineCredentials
    {

        /// <summary>
        /// Element names are spelled out for each field, so changing one breaks exchange with data
        /// written under the old name.
        /// </summary>
        [XmlElement("sqlServerId")]
        public int sqlServerId;
        [XmlElement("apoIK")]
        public int apoIK;
        [XmlElement("indexUrl")]
        public int indexUrl;
        [XmlElement("indexSecurity")]
        public int indexSecurity;
        [XmlElement("osName")]
        public string osName;
        [XmlElement("dotNetVersion")]
        public string dotNetVersion;
        [XmlElement("apokompassVersion")]
        public string apokompassVersion;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create instances while
        /// deserializing.
        /// </summary>
        public OnlineCredentials() {
        }

        /// <summary>
        /// Assigns each argument to the field of the same name, in the order the fields are
        /// declared.
        /// </summary>
        public OnlineCredentials(int sqlServerId,
            int apoIK,
            int indexUrl,
            int indexSecurity,
            string osName,
            string dotNetVersion,
            string apokompassVersion)
        {
            this.sqlServerId = sqlServerId;
            this.apoIK = apoIK;
            this.indexUrl = indexUrl;
            this.indexSecurity = indexSecurity;
            this.osName = osName;
            this.dotNetVersion = dotNetVersion;
            this.apokompassVersion = apokompassVersion;
        }

        public int getSqlServerId()
        {
            return this.sqlServerId;
        }

        public void setSqlServerId(int sqlServerId)
        {
            this.sqlServerId = sqlServerId;
        }

        public int getApoIK()
        {
            return this.apoIK;
        }

        public void setApoIK(int apoIK)
        {
            this.apoIK = apoIK;
        }

        public int getIndexUrl()
        {
            return this.indexUrl;
        }

        public void setIndexUrl(int indexUrl)
        {
            this.indexUrl = indexUrl;
        }

        public int getIndexSecurity()
        {
            return this.indexSecurity;
        }

        public void setIndexSecurity(int indexSecurity)
        {
            this.indexSecurity = indexSecurity;
        }

        public string getOsName()
        {
            return this.osName;
        }

        public void setOsName(string osName)
        {
            this.osName = osName;
        }

        public string getDotNetVersion()
        {
            return this.dotNetVersion;
        }

        public void setDotNetVersion(string dotNetVersion)
        {
            this.dotNetVersion = dotNetVersion;
        }

        public string getApokompassVersion()
        {
            return this.apokompassVersion;
        }

        public void setApokompassVersion(string apokompassVersion)
        {
            this.apokompassVersion = apokompassVersion;
        }

        /// <summary>
        /// Includes all seven fields, in declaration order.
        /// </summary>
        public override string ToString()
        {
            return "OnlineCredentials [sqlServerId=" + this.sqlServerId + ", apoIK=" + this.apoIK + ", indexUrl=" + this.indexUrl + ", indexSecurity="
                    + this.indexSecurity + ", osName=" + this.osName + ", dotNetVersion=" + this.dotNetVersion + ", apokompassVersion=" + this.apokompassVersion
                    + "]";
        }
    }
}

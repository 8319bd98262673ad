/*
 * Pairs an apoIK value with a sqlServerId as an XML-serializable record. The empty constructor
 * serves XmlSerializer, and the other constructor sets both fields.
 */
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.Online
{

    [XmlRoot("ApoIKSqlServerId")]
    public class ApoIKSqlServerId
    {

        [XmlElement("apoIK")]
        public int apoIK;

        [XmlElement("sqlServerId")]
        public int sqlServerId;

        public ApoIKSqlServerId()
        {
        }

        public ApoIKSqlServerId(int apoIK, int sqlServerId)
        {
            this.apoIK = apoIK;
            this.sqlServerId = sqlServerId;
        }
    }
}

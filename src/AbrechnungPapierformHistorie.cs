/*
 * Records one change to a pharmacy IK's paper-form billing choice, together with the user name,
 * the workstation and the creation time. The public fields carry XmlElement names, so
 * XmlSerializer can write and read instances under the root element AbrechnungPapierformHistorie.
 * Two constructors fill the fields; one of them leaves createDate unset.
 */
using System;
using System.Xml.Serialization;


namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// The element names given in these attributes are the XML contract; renaming a C# field does
    /// not change the serialized form, but changing an attribute string does.
    /// </summary>
    [XmlRoot("AbrechnungPapierformHistorie")]
    public class AbrechnungPapierformHistorie
    {

        [XmlElement("workstation")]
        public String workstation;

        [XmlElement("username")]
        public String username;

        [XmlElement("apoIk")]
        public int apoIk;

        [XmlElement("isAbrechnungPapierformGewollt")]
        public bool isAbrechnungPapierformGewollt;

        [XmlElement ("createDate")]
        public DateTime createDate;



        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create instances during
        /// deserialization.
        /// </summary>
        public AbrechnungPapierformHistorie()
        {

        }

        public AbrechnungPapierformHistorie(int apoIk,
                                bool isAbrechnungPapierformGewollt,
                                String username,
                                String workstation,
                                DateTime createDate)
        {
            this.workstation = workstation;
            this.username = username;
            this.apoIk = apoIk;
            this.isAbrechnungPapierformGewollt = isAbrechnungPapierformGewollt;
            this.createDate = createDate;
        }

        /// <summary>
        /// createDate is not assigned here, so it stays DateTime.MinValue until it is set through
        /// the public field.
        /// </summary>
        public AbrechnungPapierformHistorie(int apoIk,
                                bool isAbrechnungPapierformGewollt,
                                String username,
                                String workstation)
        {
            this.workstation = workstation;
            this.username = username;
            this.apoIk = apoIk;
            this.isAbrechnungPapierformGewollt = isAbrechnungPapierformGewollt;
        }

        /// <summary>
        /// createDate is concatenated with DateTime's default ToString, so its text follows the
        /// current culture.
        /// </summary>
        public override string ToString()
        {
            return "AbrechnungPapierformHistorie [workstation=" + workstation + ", username=" + username + ", apoIk=" + apoIk + ", isAbrechnungPapierformGewollt=" + isAbrechnungPapierformGewollt + ", createDate=" + createDate + "]";
        }


  

    }
}

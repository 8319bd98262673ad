/*
 * Carries one set of summary counters and amounts for a jjmm and apoIK pair, shaped for
 * XmlSerializer. Each public field becomes a child element of an UebersichtsData root, named by
 * its XmlElement attribute. Callers either fill every field at once through the thirteen-argument
 * constructor, or start empty and accumulate with the inc, dec and add methods. The three
 * gesamtBrutto fields hold whole numbers of hundredths, which the AsDouble methods divide by 100.
 * No method validates values, so counters can go negative and sums can wrap on overflow.
 */
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.Online.Ruecklaeufer
{
    /// <summary>
    /// Fixes the root element name, so the XML keeps it even if the class is renamed.
    /// </summary>
    [XmlRoot("UebersichtsData")]
    public class UebersichtsData
    {
        /// <summary>
        /// These strings are the element names in the serialized XML. Renaming a field leaves the
        /// XML unchanged, but editing a string changes the format that readers expect.
        /// </summary>
        [XmlElement("jjmm")]
        public short jjmm;
        [XmlElement("apoIK")]
        public int apoIK;
        [XmlElement("ruecklaeufer")]
        public int ruecklaeufer;
        [XmlElement("wiederEingereichteRuecklaeufer")]
        public int wiederEingereichteRuecklaeufer;
        [XmlElement("offeneRuecklaeufer")]
        public int offeneRuecklaeufer;
        [XmlElement("folgemonat")]
        public int folgemonat;
        [XmlElement("abgerechneteFolgemonat")]
        public int abgerechneteFolgemonat;
        [XmlElement("offeneFolgemonat")]
        public int offeneFolgemonat;
        [XmlElement("sumWiedereinreicher")]
        public int sumWiedereinreicher;
        /// <summary>
        /// sumWoche5 has no get or set method, so it is read and written only through the public
        /// field or the constructor.
        /// </summary>
        [XmlElement("sumWoche5")]
        public int sumWoche5;
        [XmlElement("gesamtBrutto")]
        public int gesamtBrutto;
        [XmlElement("gesamtBruttoRL")]
        public int gesamtBruttoRL;
        [XmlElement("gesamtBruttoFolge")]
        public int gesamtBruttoFolge;

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create instances when
        /// reading XML. All fields then start at 0.
        /// </summary>
        public UebersichtsData()
        {
        }

        public UebersichtsData(short jjmm,
                               int apoIK,
                               int ruecklaeufer,
                               int wiederEingereichteRuecklaeufer,
                               int offeneRuecklaeufer,
                               int folgemonat,
                               int abgerechneteFolgemonat,
                               int offeneFolgemonat,
                               int sumWiedereinreicher,
                               int sumWoche5,
                               int gesamtBrutto,
                               int gesamtBruttoRL,
                               int gesamtBruttoFolge)
        {
            this.jjmm = jjmm;
            this.apoIK = apoIK;
            this.ruecklaeufer = ruecklaeufer;
            this.wiederEingereichteRuecklaeufer = wiederEingereichteRuecklaeufer;
            this.offeneRuecklaeufer = offeneRuecklaeufer;
            this.folgemonat = folgemonat;
            this.abgerechneteFolgemonat = abgerechneteFolgemonat;
            this.offeneFolgemonat = offeneFolgemonat;
            this.sumWiedereinreicher = sumWiedereinreicher;
            this.sumWoche5 = sumWoche5;
            this.gesamtBrutto = gesamtBrutto;
            this.gesamtBruttoRL = gesamtBruttoRL;
            this.gesamtBruttoFolge = gesamtBruttoFolge;
        }

        public short getJjmm()
        {
            return jjmm;
        }

        public void setJjmm(short jjmm)
        {
            this.jjmm = jjmm;
        }

        public int getApoIK()
        {
            return apoIK;
        }

        public void setApoIK(int apoIK)
        {
            this.apoIK = apoIK;
        }

        public int getRuecklaeufer() {
            return ruecklaeufer;
        }

        public void setRuecklaeufer(int ruecklaeufer)
        {
            this.ruecklaeufer = ruecklaeufer;
        }

        public int getWiederEingereichteRuecklaeufer()
        {
            return wiederEingereichteRuecklaeufer;
        }

        public void setWiederEingereichteRuecklaeufer(int wiederEingereichteRuecklaeufer)
        {
            this.wiederEingereichteRuecklaeufer = wiederEingereichteRuecklaeufer;
        }

        public int getOffeneRuecklaeufer()
        {
            return offeneRuecklaeufer;
        }

        public void setOffeneRuecklaeufer(int offeneRuecklaeufer)
        {
            this.offeneRuecklaeufer = offeneRuecklaeufer;
        }

        public int getFolgemonat()
        {
            return folgemonat;
        }

        public void setFolgemonat(int folgemonat)
        {
            this.folgemonat = folgemonat;
        }

        public int getAbgerechneteFolgemonat()
        {
            return abgerechneteFolgemonat;
        }

        public void setAbgerechneteFolgemonat(int abgerechneteFolgemonat)
        {
            this.abgerechneteFolgemonat = abgerechneteFolgemonat;
        }

        public int getOffeneFolgemonat()
        {
            return offeneFolgemonat;
        }

        public void setOffeneFolgemonat(int offeneFolgemonat)
        {
            this.offeneFolgemonat = offeneFolgemonat;
        }

        public int getSumWiedereinreicher()
        {
            return sumWiedereinreicher;
        }

        public void setSumWiedereinreicher(int sumWiedereinreicher)
        {
            this.sumWiedereinreicher = sumWiedereinreicher;
        }

        /// <summary>
        /// Each inc and dec method changes its counter by exactly one, with no bound: calling a dec
        /// method on a counter at 0 leaves it at -1.
        /// </summary>
        public void incRuecklaeufer()
        {
            this.ruecklaeufer++;
        }

        public void incFolgemonat()
        {
            this.folgemonat++;
        }

        /// <summary>
        /// Adds an amount in the same hundredths unit. A negative argument lowers the sum, and
        /// under C#'s default unchecked arithmetic a total past int.MaxValue wraps to a negative
        /// number.
        /// </summary>
        public void addGesamtBruttoFolge(int gesamtBruttoFolge)
        {
            this.gesamtBruttoFolge += gesamtBruttoFolge;
        }

        public void addGesamtBruttoRL(int gesamtBruttoRL)
        {
            this.gesamtBruttoRL += gesamtBruttoRL;
        }

        public void incWiederEingereichteRuecklaeufer()
        {
            this.wiederEingereichteRuecklaeufer++;
        }

        public void decWiederEingereichteRuecklaeufer()
        {
            this.wiederEingereichteRuecklaeufer--;
        }

        public void incOffneRuecklaeufer()
        {
            this.offeneRuecklaeufer++;
        }

        public void decOffneRuecklaeufer()
        {
            this.offeneRuecklaeufer--;
        }

        public void incAbgerechneteFolgemonat()
        {
            this.abgerechneteFolgemonat++;
        }

        public void decAbgerechneteFolgemonat()
        {
            this.abgerechneteFolgemonat--;
        }

        public void incOffeneFolgemonat()
        {
            this.offeneFolgemonat++;
        }

        public void decOffeneFolgemonat()
        {
            this.offeneFolgemonat--;
        }

        public void incWiedereinreicher()
        {
            this.sumWiedereinreicher++;
        }

        public int getGesamtBrutto()
        {
            return gesamtBrutto;
        }

        public void setGesamtBrutto(int gesamtBrutto)
        {
            this.gesamtBrutto = gesamtBrutto;
        }

        /// <summary>
        /// Converts hundredths to a double: 12345 becomes 123.45. The zero check returns the same
        /// 0.0 the division would give, so it only skips the division.
        /// </summary>
        public double getGesamtBruttoAsDouble()
        {
            if (gesamtBrutto == 0) {
                return 0.00;
            }

            return gesamtBrutto / 100.00;
        }

        public double getGesamtBruttoRLAsDouble()
        {
            if (gesamtBruttoRL == 0) {
                return 0.00;
            }

            // Negative sums stay negative: -250 becomes -2.5.
            return gesamtBruttoRL / 100.00;
        }

        public double getGesamtBruttoFolgeAsDouble()
        {
            if (gesamtBruttoFolge == 0) {
                return 0.00;
            }

            return gesamtBruttoFolge / 100.00;
        }

    }
}

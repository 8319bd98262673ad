/*
 * Holds one record that must be identifiable without a prescription id, as public fields that
 * XmlSerializer maps to elements under the root RezeptOhneParenteraliaDatensatz, with get/set
 * pairs over the same fields. It shares the amount, date, article and id fields of
 * ParenteraliaRuecklaeufer. It has no klassifizierung, sofortversand, wiedereingereicht or
 * kommentar, and adds the isNachgeliefert flag. The AsEuro methods divide the stored whole numbers
 * by 100, and Equals is not overridden, so instances compare by reference.
 */
using System;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.Online
{
    /// <summary>
    /// Manchmal müssen auch Parenteraliadatensätze ohne RezeptId identifizierbar sein.
    /// </summary>
    [XmlRoot("RezeptOhneParenteraliaDatensatz")]
    public class RezeptOhneParenteraliaDatensatz
    {
        [XmlElement("pic")]
        public int pic                 ;
        [XmlElement("gesamtBrutto")]
        public int gesamtBrutto        ;
        [XmlElement("zuzahlung")]
        public int zuzahlung           ;
        [XmlElement("pzn1")]
        public long pzn1                ;
        [XmlElement("taxe1")]
        public int taxe1               ;
        /// <summary>
        /// A short holds -32768 to 32767; XML text outside that range makes deserialization fail.
        /// </summary>
        [XmlElement("faktor1")]
        public short faktor1           ;
        [XmlElement("id_stapel")]
        public long id_stapel           ;
        /// <summary>
        /// Read and written as xs:dateTime; if the element is missing, the field keeps
        /// DateTime.MinValue.
        /// </summary>
        [XmlElement("abgabedatum")]
        public DateTime abgabedatum  ;
        [XmlElement("imageStatus")]
        public short imageStatus      ;	
	//Artikeldetails
	[XmlElement("artikelName")]
	public string artikelName;
	[XmlElement("form")]
	public string form;
	[XmlElement("menge")]
	public string menge;
	[XmlElement("einheit")]
	public string einheit;	
	[XmlElement("muster16Id")]
	public long muster16Id;
	/// <summary>
	/// XmlSerializer expects xs:boolean text here (true, false, 1 or 0); any other text makes
	/// deserialization fail.
	/// </summary>
	[XmlElement("isNachgeliefert")]
	public bool isNachgeliefert ;

        /// <summary>
        /// Needed by XmlSerializer. The numbers start at 0, the flag at false and the strings at
        /// null.
        /// </summary>
        public RezeptOhneParenteraliaDatensatz()
        { 
        }

        /// <summary>
        /// Sets eleven fields. artikelName, form, menge and einheit are not parameters and stay
        /// null until a setter or deserialization fills them.
        /// </summary>
        public RezeptOhneParenteraliaDatensatz(int pic, int gesamtBrutto, int zuzahlung, long pzn1, int taxe1, short faktor1,
            long id_stapel, DateTime abgabedatum, short imageStatus, long muster16Id, bool isNachgeliefert)
        {
            this.pic = pic;
            this.gesamtBrutto = gesamtBrutto;
            this.zuzahlung = zuzahlung;
            this.pzn1 = pzn1;
            this.taxe1 = taxe1;
            this.faktor1 = faktor1;
            this.id_stapel = id_stapel;
            this.abgabedatum = abgabedatum;
            this.imageStatus = imageStatus;
            this.muster16Id = muster16Id;
            this.isNachgeliefert = isNachgeliefert;
        }

        public int getPic()
        {
            return pic;
        }

        public void setPic(int pic)
        {
            this.pic = pic;
        }

        public int getGesamtBrutto()
        {
            return gesamtBrutto;
        }

        public void setGesamtBrutto(int gesamtBrutto)
        {
            this.gesamtBrutto = gesamtBrutto;
        }

        public int getZuzahlung()
        {
            return zuzahlung;
        }

        public void setZuzahlung(int zuzahlung)
        {
            this.zuzahlung = zuzahlung;
        }

        public long getPzn1()
        {
            return pzn1;
        }

        public void setPzn1(long pzn1)
        {
            this.pzn1 = pzn1;
        }

        public int getTaxe1()
        {
            return taxe1;
        }

        public void setTaxe1(int taxe1)
        {
            this.taxe1 = taxe1;
        }

        public short getFaktor1()
        {
            return faktor1;
        }

        public void setFaktor1(short faktor1)
        {
            this.faktor1 = faktor1;
        }

        public long getId_stapel()
        {
            return id_stapel;
        }

        public void setId_stapel(long id_stapel)
        {
            this.id_stapel = id_stapel;
        }

        public DateTime getAbgabedatum()
        {
            return abgabedatum;
        }

        public void setAbgabedatum(DateTime abgabedatum)
        {
            this.abgabedatum = abgabedatum;
        }

	public string getArtikelName()
        {
	    return artikelName;
	}

	public void setArtikelName(string artikelName)
        {
	    this.artikelName = artikelName;
	}

	public string getForm()
        {
	    return form;
	}

	public void setForm(string form)
        {
	    this.form = form;
	}

	public string getMenge()
        {
	    return menge;
	}

	public void setMenge(string menge)
        {
	    this.menge = menge;
	}

	public string getEinheit()
        {
	    return einheit;
	}

	public void setEinheit(string einheit)
        {
	    this.einheit = einheit;
	}

        public short getImageStatus()
        {
            return imageStatus;
        }

        public void setImageStatus(short imageStatus)
        {
            this.imageStatus = imageStatus;
        }

	public long getMuster16Id()
        {
            return muster16Id;
        }

	public void setMuster16Id(long muster16Id)
        {
            this.muster16Id = muster16Id;
        }

        /// <summary>
        /// Returns the flag as stored; it is false unless the constructor, the setter or the XML
        /// set it.
        /// </summary>
        public bool IsNachgeliefert()
        {
            return isNachgeliefert;
        }

        public void setIsNachgeliefert(bool isNachgeliefert)
        {
            this.isNachgeliefert = isNachgeliefert;
        }

	
	/// <summary>
        /// Ausgabe aller Werte
        /// </summary> 
        public override string ToString()
        {
            // Null strings print as empty text and abgabedatum follows the current culture, so
            // this output is for reading only.
            return "RezeptOhneParenteraliaDatensatz [pic=" + pic + ", gesamtBrutto=" + gesamtBrutto + ", zuzahlung=" + zuzahlung
                + ", pzn1=" + pzn1 + ", taxe1=" + taxe1 + ", faktor1=" + faktor1
                + ", id_stapel=" + id_stapel + ", abgabedatum=" + abgabedatum + ", imageStatus=" + imageStatus
                + ", artikelName=" + artikelName + ", form=" + form + ", menge=" + menge 
                + ", einheit=" + einheit+ ", muster16Id=" + muster16Id + ", isNachgeliefert = " + isNachgeliefert +"]";
        }

        #region komplexere Anforderungen

        /// <summary>
        /// Casts to double before dividing by 100 so the fraction survives: 1999 gives 19.99, where
        /// int division would give 19. Negative values keep their sign, so -250 gives -2.5.
        /// </summary>
        public double getGesamtBruttoAsEuro()
        {  
            // This shortcut returns the same 0 the division would.
            if (gesamtBrutto == 0)
            {
                return 0;
            }            
            return ((double)gesamtBrutto)/100;
        }
 
        /// <summary>
        /// Same rule for zuzahlung: 500 gives 5.0. The result is a binary double, so round before
        /// summing money.
        /// </summary>
        public double getZuzahlungAsEuro()
        {
            if (zuzahlung == 0)
            {
                return 0; 
            }
            return ((double)zuzahlung)/100;
        }

        /// <summary>
        /// Taxe in Euro
        /// </summary>
        public double getTaxeAsEuro()
        {
            // Only taxe1 is converted; 1234 gives 12.34.
            if (taxe1 == 0)
            {
                return 0;
            }
            return ((double)taxe1)/ 100;
        }
        #endregion komplexere Anforderungen
    }
}

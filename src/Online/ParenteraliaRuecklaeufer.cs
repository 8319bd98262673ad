/*
 * Holds one returned record as public fields that XmlSerializer maps to elements under the root
 * ParenteraliaRuecklaeufer, with get/set pairs that read and write the same fields. The amounts
 * gesamtBrutto, zuzahlung and taxe1 are stored as whole numbers, and the AsEuro methods divide
 * them by 100 for display. Equals and GetHashCode are not overridden, so lists and dictionaries
 * compare instances by reference.
 */
using System;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.Online
{
    /// <summary>
    /// Ein Rücklaufer ist ein zurückgegebener Parenteralia-Datensatz.
    /// 
    /// Die klassifizierung identifiziert die Ursache für den Rücklaufer.
    /// 
    /// Die restlichen Werte dienen zur Darstellung der Daten.
    /// </summary>
    [XmlRoot("ParenteraliaRuecklaeufer")]
    public class ParenteraliaRuecklaeufer
    {
        [XmlElement("pic")]
        public int pic;
        [XmlElement("gesamtBrutto")]
        public int gesamtBrutto;
        [XmlElement("zuzahlung")]
        public int zuzahlung;
        [XmlElement("pzn1")]
        public long pzn1;
        [XmlElement("taxe1")]
        public int taxe1;
        [XmlElement("faktor1")]
        public short faktor1;
        [XmlElement("id_stapel")]
        public long id_stapel;
        /// <summary>
        /// XmlSerializer reads and writes this DateTime as xs:dateTime text; if the element is
        /// missing, the field keeps DateTime.MinValue.
        /// </summary>
        [XmlElement("abgabedatum")]
        public DateTime abgabedatum;
        [XmlElement("imageStatus")]
        public short imageStatus;
        [XmlElement("muster16Id")]
        public long muster16Id;		
	/// <summary>
	/// Kept as plain text; this class gives the value no meaning and checks it against no list of
	/// allowed values.
	/// </summary>
	[XmlElement("klassifizierung")]
        public string klassifizierung;
        /// <summary>
        /// This field and wiedereingereicht are free text, not bools; nothing in this class reads
        /// or checks them.
        /// </summary>
        [XmlElement("sofortversand")]
        public string sofortversand;
        [XmlElement("wiedereingereicht")]
        public string wiedereingereicht;
        [XmlElement("kommentar")]
        public string kommentar;
	//Artikeldetails
	[XmlElement("artikelName")]
	public string artikelName;
	[XmlElement("form")]
	public string form;
	[XmlElement("menge")]
	public string menge;
	[XmlElement("einheit")]
	public string einheit;	

        /// <summary>
        /// Required by XmlSerializer. The numbers start at 0, the date at DateTime.MinValue and the
        /// strings at null.
        /// </summary>
        public ParenteraliaRuecklaeufer()
        {   
        }

        /// <summary>
        /// Sets the fourteen listed fields. artikelName, form, menge and einheit are not
        /// parameters, so they stay null until their setters or deserialization fill them.
        /// </summary>
        public ParenteraliaRuecklaeufer(int pic, int gesamtBrutto, int zuzahlung, long pzn1, int taxe1, short faktor1,
            long id_stapel, DateTime abgabedatum, short imageStatus, long muster16Id, string klassifizierung,
             string sofortversand, string wiedereingereicht, string kommentar)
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
            this.klassifizierung = klassifizierung;
             this.sofortversand = sofortversand;
            this.wiedereingereicht = wiedereingereicht;
            this.kommentar = kommentar;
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

	public string getKlassifizierung()
        {
            return klassifizierung;
        }

	public void setKlassifizierung(string klassifizierung)
        {
            this.klassifizierung = klassifizierung;
        }

        public string getSofortversand()
        {
            return sofortversand;
        }

        public void setSofortversand(string sofortversand)
        {
            this.sofortversand = sofortversand;
        }

        public string getWiedereingereicht()
        {
            return wiedereingereicht;
        }
        
        public void setWiedereingereicht(string wiedereingereicht)
        {
            this.wiedereingereicht = wiedereingereicht;
        }

        public string getKommentar()
        {
            return kommentar;
        }

        public void setKommentar(string kommentar)
        {
            this.kommentar = kommentar;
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

	/// <summary>
        /// Ausgabe aller Werte
        /// </summary> 
        public override string ToString()
        {
            // Concatenation prints null strings as empty text and formats abgabedatum with the
            // current culture, so the output is for reading and logs, not for parsing back.
            return "ParenteraliaRuecklaeufer [pic=" + pic + ", gesamtBrutto=" + gesamtBrutto + ", zuzahlung=" + zuzahlung
                + ", pzn1=" + pzn1 + ", taxe1=" + taxe1 + ", faktor1=" + faktor1
                + ", id_stapel=" + id_stapel + ", abgabedatum=" + abgabedatum + ", imageStatus=" + imageStatus + ", muster16Id=" + muster16Id
                + ", klassifizierung=" + klassifizierung + ", sofortversand=" + sofortversand 
                + ", wiedereingereicht=" + wiedereingereicht + ", kommentar=" + kommentar
                + ", artikelName=" + artikelName + ", form=" + form + ", menge=" + menge
                + ", einheit=" + einheit + "]";
        }

       
        /// <summary>
        /// The int is cast to double before dividing by 100 so the fraction survives: 1999 gives
        /// 19.99, where int division would give 19, and -250 gives -2.5. The result is the nearest
        /// binary double, not an exact decimal, so round before comparing or summing.
        /// </summary>
        public double getGesamtBruttoAsEuro()
        {  
            // This shortcut returns the same 0 the division would give.
            if (gesamtBrutto == 0)
            {
                return 0;
            }            
            return ((double)gesamtBrutto)/100;
        }
 
        /// <summary>
        /// Same conversion applied to zuzahlung: 500 gives 5.0.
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
            // Converts only taxe1; 1234 gives 12.34.
            if (taxe1 == 0)
            {
                return 0;
            }
            return ((double)taxe1)/ 100;
        }

    }
}

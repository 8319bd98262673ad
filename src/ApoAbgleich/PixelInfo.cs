using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.ApoAbgleich
{
    /// <summary>
    /// Anzahl Rote, Grüne, Blaue Pixel.
    /// </summary>
    public class PixelInfo
    {
        private long anzahlRedPixel;
        private long anzahlGreenPixel;
        private long anzahlBluePixel;

        public PixelInfo(long anzahlRedPixel, long anzahlGreenPixel, long anzahlBluePixel)
        {
            this.anzahlRedPixel = anzahlRedPixel;
            this.anzahlGreenPixel = anzahlGreenPixel;
            this.anzahlBluePixel = anzahlBluePixel;
        }

        public long AnzahlRedPixel { get => anzahlRedPixel; set => anzahlRedPixel = value; }
        public long AnzahlGreenPixel { get => anzahlGreenPixel; set => anzahlGreenPixel = value; }
        public long AnzahlBluePixel { get => anzahlBluePixel; set => anzahlBluePixel = value; }

        /// <summary>
        /// Sagt aus ob es sich hier um ein Arznei-Rot handelt.
        /// 
        /// Beachte:   Hat immer noch rote Ränder, aber wesentlich weniger gelb und blaue Störpunkte.
        /// </summary>
        /// <returns></returns>
        public bool isRed()
        {
            // ein Drittel der roten wird mit den blauen, grünen verglichen.
            long anzahlInverpixeltesRot = AnzahlRedPixel / 3;
            return (anzahlInverpixeltesRot > this.anzahlGreenPixel
                   && anzahlInverpixeltesRot > this.anzahlBluePixel);
        }

        /// <summary>
        /// Sagt aus ob es sich hier um ein Arznei-Gelb oder Privat-Rot handelt.
        /// 
        /// Beachte:   Top-Qualität immer noch viele blaue Punkte.
        /// </summary>
        /// <returns></returns>
        public bool isBlue()
        {
            // ein Drittel der blauen wird mit den roten, grünen verglichen.
            long anzahlInverpixeltesBlau = AnzahlBluePixel / 3;
            return (anzahlInverpixeltesBlau > this.anzahlGreenPixel
                   && anzahlInverpixeltesBlau > this.anzahlRedPixel);
        }


        /// <summary>
        /// Sagt aus, ob die grünen Pixel deutlich überwiegen.
        /// </summary>
        /// <returns></returns>
        public bool isGreen()
        {
            // ein Drittel der grünen wird mit den blauen, roten verglichen.
            long anzahlInverpixeltesGruen = AnzahlGreenPixel / 3;
            return (anzahlInverpixeltesGruen > this.anzahlBluePixel
                   && anzahlInverpixeltesGruen > this.anzahlRedPixel);
        }

        public bool isUnkown()
        {
            // Without a colour that dominates by three times, isUnkown is true; for example,
            // R=100, G=50, B=40 makes 33 fall short of 50.
            return !isRed() && !isGreen() && !isBlue();
        }

        public string getTypeOfRezept()
        {
            // Red is checked before green and blue, but the threefold rule means at most one of
            // them can be true anyway.
            if (isRed())
            {
                return "Red";
            }
            else if (isGreen())
            {
                return "Green";
            }
            if (isBlue())
            {
                return "Blue";
            }
            return "unkown";
        }

        public bool mostPixelAreBlue()
        {
            // These three checks only apply when no colour dominates, and they then return the
            // plain majority. On a tie they all return false.
            return (isUnkown() && anzahlBluePixel > anzahlRedPixel
                              && anzahlBluePixel > anzahlGreenPixel);
        }

        public bool mostPixelAreGreen()
        {
            return (isUnkown() && anzahlGreenPixel > anzahlRedPixel
                              && anzahlGreenPixel > anzahlBluePixel);
        }

        public bool mostPixelAreRed()
        {
            return (isUnkown() && anzahlRedPixel > anzahlBluePixel
                              && anzahlRedPixel > anzahlGreenPixel);
        }

        public static bool IsPrivatRezeptScan(List<PixelInfo> listOfPixelInfo)
        {
            int countArznei = 0;
            int countPrivat = 0;
            foreach (PixelInfo pxlInfo in listOfPixelInfo)
            {
                if (pxlInfo.isRed())
                {
                    countArznei++;
                }
                else
                {
                    // Every scan that is not red counts as private, including green and unknown
                    // ones. An empty list returns false.
                    countPrivat++;
                }
            }
            // mehr Private wie Arznei?
            return (countPrivat > countArznei);
        }
    }
}

/*
 * Wraps a list of ImageApoAbgleich objects and counts its entries, both in total and those for
 * which isErkennungNichtMoeglich() returns true.
 */
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.ApoAbgleich
{
    /// <summary>
    /// Liste für Rezept-Images von ApoAbgleich.
    /// </summary>
    public class ListOfApoAbgleichImages
    {
        private List<ImageApoAbgleich> listOfImages;

        public ListOfApoAbgleichImages(List<ImageApoAbgleich> listOfImages)
        {
            // Keeps the caller's list by reference, so later changes to it show up in both counts;
            // a null list makes both counts throw.
            this.listOfImages = listOfImages;
        }


        public List<ImageApoAbgleich> ListOfImages { get => listOfImages; set => listOfImages = value; }


        public int getAnzahlRezepte()
        {
            return listOfImages.Count;
        }

        public int getAnzahlRezepteCanNotRecog()
        {
            int result = 0;
            foreach (ImageApoAbgleich img in listOfImages)
            {
                if (img.isErkennungNichtMoeglich())
                {
                    result++;
                }
            }
            return result;
        }

    }

}

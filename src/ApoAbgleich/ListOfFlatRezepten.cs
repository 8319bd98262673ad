using System;
using System.Collections.Generic;
namespace De.BradeFen.CommonLib.Objects.ApoAbgleich
{
    /// <summary>
    /// Liste für FlatRezepte, die in den Ansichten verwendet wird.
    /// 
    /// Bei einigen Listen wird der Type gesetzt.
    /// 0 = Arznei Rot
    /// 1 = Arznei Gelb
    /// 2 = Arznei Grün
    /// 3 = Heilmittel Rot
    /// 4 = Heilmittel Gelb
    /// 5 = Heilmittel Grün
    /// 
    /// </summary>
    public class ListOfFlatRezepten
    {
        public const Byte TYPE_ARZNEI_ROT = 0;
        public const Byte TYPE_ARZNEI_GELB = 1;
        public const Byte TYPE_ARZNEI_GRUEN = 2;
        public const Byte TYPE_HIMI_ROT = 3;
        public const Byte TYPE_HIMI_GELB = 4;
        public const Byte TYPE_HIMI_GRUEN = 5;
        public const Byte TYPE_MIT_VERMERK = 6; // unterschieden nach Arznei oder Himi wird in FlatRezept und Ansichten berücksichtigt
        /// <summary>
        /// Liste hat nicht die Filter-Bereiche Gelb, Rot, Grün - d.h. auch Muster-16 mit nicht erkannter 16 sind enthalten (letztere nur in der Coral-Ansicht enthalten!)
        /// </summary>
        public const Byte TYPE_FILTER_BETRAG = 7; // hat nicht die Filter-Bereiche Gelb, Rot, Grün.
        public const Byte TYPE_UNGEPRUEFT = 8; // hat nicht die Filter-Bereiche Gelb, Rot, Grün.
        public const Byte TYPE_GEPRUEFT = 9; // hat nicht die Filter-Bereiche Gelb, Rot, Grün.
        public const Byte TYPE_OHNE_FIVERX = 10; 
        public const Byte TYPE_BTM = 11;
        public const Byte TYPE_SSB = 12;

        // Typ der Liste
        private Byte typeOfList;

        private List<FlatRezept> listOfFlatRezepten = new List<FlatRezept>();
        /// <summary>
        /// A value of -1 means the list is empty. Once an entry exists, position is an index into
        /// the list.
        /// </summary>
        private int position = -1;


        public ListOfFlatRezepten(Byte typeOfList)
        {
            this.typeOfList = typeOfList;
        }

        public ListOfFlatRezepten(List<FlatRezept> listOfFlatRezepten, Byte typeOfList)
        {
            // A null list is stored as given and the position stays -1. Count, add and the
            // navigation methods then throw, while hasNoData still answers true.
            this.listOfFlatRezepten = listOfFlatRezepten;
            this.typeOfList = typeOfList;
            if (listOfFlatRezepten != null && listOfFlatRezepten.Count > 0)
            {
                position = 0;
            }
        }

        public int Position { get => position; }
        public int Count { get => listOfFlatRezepten.Count; }


        public bool contains(FlatRezept flatRezept)
        {
            return listOfFlatRezepten.Contains(flatRezept);
        }

        public void add(FlatRezept flatRezept)
        {
            add(flatRezept, false);
        }

        /// <summary>
        /// Duplicates are ignored, using FlatRezept's equality through Contains. Inserting at the
        /// front does not move position, so the current entry shifts down by one.
        /// </summary>
        public void add(FlatRezept flatRezept, bool isVorneAnfuegen)
        {
            if (!listOfFlatRezepten.Contains(flatRezept))
            {
                if (isVorneAnfuegen)
                {
                    listOfFlatRezepten.Insert(0, flatRezept);
                } else
                {
                    listOfFlatRezepten.Add(flatRezept);
                }
                
                if (position == -1)
                {
                    position = 0;
                }
            }
        }

        public void addOrReplace(FlatRezept flatRezept, bool isVorneAnfuegen)
        {
            if (listOfFlatRezepten.Contains(flatRezept))
            {
                // replace matches entries by imageId, while Contains uses object equality, so the
                // entry found here can differ from the one that gets replaced.
                replace(flatRezept, flatRezept);

            }
            else if (isVorneAnfuegen)
            {
                listOfFlatRezepten.Insert(0, flatRezept);
            }
            else
            {
                listOfFlatRezepten.Add(flatRezept);
            }
            if (position == -1)
            {
                position = 0;
            }
        }



        public void remove(FlatRezept flatRezept)
        {
            if (listOfFlatRezepten.Contains(flatRezept))
            {
                listOfFlatRezepten.Remove(flatRezept);
                // After a removal the position is clamped to the new last index. Removing the last
                // entry leaves it at -1.
                if (position > listOfFlatRezepten.Count - 1)
                {
                    position = listOfFlatRezepten.Count - 1;
                }
            }
        }

        public void setFlatRezept(FlatRezept newFlatRezept)
        {
            int index = 0;
            bool isFound = false;
            foreach (FlatRezept tmpFlatRezept in listOfFlatRezepten)
            {
                // Only the first entry with a matching imageId is replaced; if no entry matches,
                // nothing changes.
                if (newFlatRezept.imageId == tmpFlatRezept.imageId)
                {
                    isFound = true;
                    break;
                }
                index++;
            }
            if (isFound)
            {
                listOfFlatRezepten[index] = newFlatRezept;
            }
        }

        /// <summary>
        /// Setzt die Position auf den Eintrag, wo die Image-Id übereinstimmt.
        /// Gibt Ergenis true/false zurück.
        /// </summary>
        /// <param name="imageId"></param>
        /// <returns></returns>
        public bool setPositionToImageId(long imageId)
        {
            if (listOfFlatRezepten.Count == 0)
            {
                return false;
            }
            int index = -1;
            foreach (FlatRezept rezept in listOfFlatRezepten)
            {
                index++;
                if (rezept.imageId == imageId)
                {
                    position = index;
                    return true;
                }
            }
            return false;
        }

        public bool replace(FlatRezept oldFlatRezept, FlatRezept newFlatRezept)
        {
            return replace(oldFlatRezept, newFlatRezept, false);
        }

        public bool replaceOrAdd(FlatRezept oldFlatRezept, FlatRezept newFlatRezept)
        {
            return replace(oldFlatRezept, newFlatRezept, true);
        }
        private bool replace(FlatRezept oldFlatRezept, FlatRezept newFlatRezept, bool isAddingIfNotThere)
        {
            // With an empty list this returns false; replaceOrAdd still adds the new entry.
            if (listOfFlatRezepten.Count == 0 && !isAddingIfNotThere)
            {
                return false;
            }
            int index = -1;
            bool isFound = false;
            foreach (FlatRezept tmpFlatRezept in listOfFlatRezepten)
            {
                index++;
                if (tmpFlatRezept.imageId == oldFlatRezept.imageId)
                {
                    isFound = true;
                    break;
                }
            }
            if (isFound)
            {
                // The new entry takes the old entry's index, so the order of the list and the
                // current position stay as they were.
                listOfFlatRezepten.RemoveAt(index);
                listOfFlatRezepten.Insert(index, newFlatRezept);
            }
            else if (isAddingIfNotThere)
            {
                listOfFlatRezepten.Add(newFlatRezept);
                if (position == -1)
                {
                    position = 0;
                }
            }
            return isFound;
        }

        /// <summary>
        /// Positioniert auf das nächste FlatRezept aus der Liste.
        /// </summary>
        /// <returns>Das aktuelle Element oder Null</returns>
        public FlatRezept next()
        {
            if (listOfFlatRezepten.Count == 0)
            {
                return null;
            }
            // The position stops at the ends instead of wrapping around. At the last entry, next()
            // keeps returning that same entry.
            if (position < listOfFlatRezepten.Count - 1)
            {
                position++;
            }
            return listOfFlatRezepten[position];
        }

        public FlatRezept previous()
        {
            if (listOfFlatRezepten.Count == 0)
            {
                return null;
            }
            if (position > 0)
            {
                position--;
            }
            return listOfFlatRezepten[position];
        }

        public FlatRezept first()
        {
            if (listOfFlatRezepten.Count == 0)
            {
                return null;
            }
            position = 0;
            return listOfFlatRezepten[position];
        }

        public FlatRezept last()
        {
            if (listOfFlatRezepten.Count == 0)
            {
                return null;
            }
            position = listOfFlatRezepten.Count - 1;
            return listOfFlatRezepten[position];
        }

        public bool isLastPosition()
        {
            // Also true for an empty list, because position -1 equals Count - 1.
            return position == (listOfFlatRezepten.Count - 1); 
        }

        public FlatRezept current()
        {
            if (listOfFlatRezepten.Count == 0)
            {
                return null;
            }
            return listOfFlatRezepten[position];
        }

        public void setCurrent(FlatRezept flatRezept)
        {
            if (listOfFlatRezepten.Count == 0)
            {
                return;
            }
            if (listOfFlatRezepten.Contains(flatRezept))
            {
                // This writes to the current position, not to the index where flatRezept is
                // stored.
                listOfFlatRezepten[position] = flatRezept;
                
            }
            else if (position > listOfFlatRezepten.Count - 1)
            {
                position = listOfFlatRezepten.Count - 1;
            }
        }

        /// <summary>
        /// Gibt zurück ob die ArzneiRot Daten enthalten sind.
        /// </summary>
        /// <returns></returns>
        public bool isArzneiRot()
        {
            return typeOfList == TYPE_ARZNEI_ROT;
        }

        /// <summary>
        /// Gibt zurück ob die ArzneiGelb Daten enthalten sind.
        /// </summary>
        /// <returns></returns>
        public bool isArzneiGelb()
        {
            return typeOfList == TYPE_ARZNEI_GELB;
        }

        /// <summary>
        /// Gibt zurück ob die ArzneiGruen Daten enthalten sind.
        /// </summary>
        /// <returns></returns>
        public bool isArzneiGruen()
        {
            return typeOfList == ListOfFlatRezepten.TYPE_ARZNEI_GRUEN;
        }

        public bool isHimiGruen()
        {
            return typeOfList == ListOfFlatRezepten.TYPE_HIMI_GRUEN;
        }

        public bool isHimiGelb()
        {
            return typeOfList == ListOfFlatRezepten.TYPE_HIMI_GELB;
        }

        public bool isHimiRot()
        {
            return typeOfList == ListOfFlatRezepten.TYPE_HIMI_ROT;
        }

        public bool isMitVermerk()
        {
            return typeOfList == ListOfFlatRezepten.TYPE_MIT_VERMERK;
        }
        public bool isFilterBetragListe()
        {
            return typeOfList == ListOfFlatRezepten.TYPE_FILTER_BETRAG;
        }
        public bool isBTMListe()
        {
            return typeOfList == ListOfFlatRezepten.TYPE_BTM;
        }
        /// <summary>
        /// Sagt aus, ob die Liste null oder leer ist.
        /// </summary>
        /// <returns></returns>
        public bool hasNoData()
        {
            if (listOfFlatRezepten == null)
            {
                return true;
            }
            return listOfFlatRezepten.Count == 0;
        }

        public List<FlatRezept> getListOfFlatRezepten()
        {
            // Returns the internal list itself, so changes made by the caller skip the duplicate
            // checks and the position handling.
            return this.listOfFlatRezepten;
        }
        public int getAnzahl500()
        {
            int result = 0;
            foreach(FlatRezept rezept in listOfFlatRezepten)
            {
                // An entry counts when its gross amount is at or above the threshold, for example
                // 50000 >= 50000.
                if(rezept.gesamtBrutto >= ApoKonfig.apoabgleichFilterGrenzBetragInCent)
                {
                    result++;
                }
            }
            return result;
        }
        /// <summary>
        /// Summiert alle gesamtBrutto in Cents (pro Rezept), je nach Prinzip wird bei den Hunderter der Filter beachtet.
        /// </summary>
        /// <param name="isOnly500er">true = nur Hunderter Rezepte werden berücksichtigt, false = Alle Rezepte nutzen</param>
        /// <returns></returns>
        public int getSummeGesamtBruttoInCent(bool isOnly500er)
        {
            int countCents = 0;
            // Listenlänge kann 0 sein
            foreach (FlatRezept rezept in listOfFlatRezepten)
            {
                if (isOnly500er)
                {
                    // With isOnly500er set, amounts below the threshold add 0. For 60000 and 20000
                    // cents with a threshold of 50000, the sum is 60000.
                    countCents += rezept.gesamtBrutto >= ApoKonfig.apoabgleichFilterGrenzBetragInCent ? rezept.gesamtBrutto : 0;
                } else
                {
                    countCents += rezept.gesamtBrutto;
                }
            }
            // The sum is an int of cents, so it overflows above about 21.4 million euros.
            return countCents;
        }
        /// <summary>
        /// Summiert alle gesamtZuzahlung in Cents (pro Rezept).
        /// </summary>
        /// <returns></returns>
        public int getSummeGesamtZuzahlungInCent()
        {
            int countCents = 0;
            // Listenlänge kann 0 sein
            foreach (FlatRezept rezept in listOfFlatRezepten)
            {
                countCents += rezept.gesamtZuzahlung; 
            }
            return countCents;
        }
    }
}

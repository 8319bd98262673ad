/*
 * Holds the per-image result for up to seven verordnung positions: a state value and a PZN list
 * for each position, plus a message and a bit mask of special PZN positions. Identity rests on
 * imageId alone, which lets List.Contains and replacement in the helper find an entry by image.
 */
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.ApoAbgleich {
    public class ArztVerordZeilen {
        public long imageId {
            get;
            set;
        }

        public bool isErfassungNotwendig {
            get;
            set;
        }

        public bool isAutoAbgeglichen {
            get;
            set;
        }

        public string meldung {
            get;
            set;
        }

        /// <summary>
        /// Read by GetStatusForPosition for grid row 1, and likewise stateOfPos2 to stateOfPos7 for
        /// rows 2 to 7.
        /// </summary>
        public int stateOfPos1 {
            get;
            set;
        }

        public int stateOfPos2 {
            get;
            set;
        }

        public int stateOfPos3 {
            get;
            set;
        }

        public int stateOfPos4 {
            get;
            set;
        }

        public int stateOfPos5 {
            get;
            set;
        }

        public int stateOfPos6 {
            get;
            set;
        }

        public int stateOfPos7 {
            get;
            set;
        }

        /// <summary>
        /// The position lists may be null, and addPznPositonen skips null lists.
        /// </summary>
        public List<PznPosition> listOfPznPos1 {
            get;
            set;
        }

        public List<PznPosition> listOfPznPos2 {
            get;
            set;
        }

        public List<PznPosition> listOfPznPos3 {
            get;
            set;
        }

        public List<PznPosition> listOfPznPos4 {
            get;
            set;
        }

        public List<PznPosition> listOfPznPos5 {
            get;
            set;
        }

        public List<PznPosition> listOfPznPos6 {
            get;
            set;
        }

        public List<PznPosition> listOfPznPos7 {
            get;
            set;
        }

        public int sonderPznKZ {
            get;
            set;
        }

        /// <summary>
        /// Two lines are equal when their imageId matches, whatever their other fields hold.
        /// </summary>
        public override bool Equals(object obj) {
            ArztVerordZeilen avz = obj as ArztVerordZeilen;
            return avz != null &&
                   imageId == avz.imageId;
        }

        /// <summary>
        /// Hashes imageId only, which keeps it consistent with Equals.
        /// </summary>
        public override int GetHashCode() {
            return 377116911 + imageId.GetHashCode();
        }

        /// <summary>
        /// True for any positive mask. A negative sonderPznKZ gives false here, even though
        /// isSonderPznOnPosition may still find bits set.
        /// </summary>
        public bool hasSonderPZN() {
            return (sonderPznKZ > 0);
        }

        public bool isSonderPznOnPos1() {
            return isSonderPznOnPosition(1);
        }

        public bool isSonderPznOnPos2() {
            return isSonderPznOnPosition(2);
        }

        public bool isSonderPznOnPos3() {
            return isSonderPznOnPosition(3);
        }

        public bool isSonderPznOnPos4() {
            return isSonderPznOnPosition(4);
        }

        public bool isSonderPznOnPos5() {
            return isSonderPznOnPosition(5);
        }

        public bool isSonderPznOnPos6() {
            return isSonderPznOnPosition(6);
        }

        public bool isSonderPznOnPos7() {
            return isSonderPznOnPosition(7);
        }

        /// <summary>
        /// Position n tests bit n-1. With sonderPznKZ 5 (binary 101), positions 1 and 3 are true,
        /// while position 2 and anything outside 1 to 7 are false.
        /// </summary>
        private bool isSonderPznOnPosition(int position) {
            if (position < 1 || position > 7) {
                return false;
            }
            return (sonderPznKZ & (1 << (position - 1))) != 0;
        }

        public override string ToString() {
            return "ArztVerordZeilen [imageId=" + imageId + ", isErfassungNotwendig=" + isErfassungNotwendig + ", isAutoAbgeglichen=" + isAutoAbgeglichen + ", meldung=" + meldung + ", stateOfPos1=" + stateOfPos1 + ", stateOfPos2=" + stateOfPos2 + ", stateOfPos3=" + stateOfPos3 + ", stateOfPos4=" + stateOfPos4 + ", stateOfPos5=" + stateOfPos5 + ", stateOfPos6=" + stateOfPos6 + ", stateOfPos7=" + stateOfPos7 + ", listOfPznPos1=" + listOfPznPos1 + ", listOfPznPos2=" + listOfPznPos2 + ", listOfPznPos3=" + listOfPznPos3 + ", listOfPznPos4=" + listOfPznPos4 + ", listOfPznPos5=" + listOfPznPos5 + ", listOfPznPos6=" + listOfPznPos6 + ", listOfPznPos7=" + listOfPznPos7 + ", sonderPznKZ=" + sonderPznKZ + "]";
        }
    }
}

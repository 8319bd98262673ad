/*
 * Wraps a list of TA7ExportDTO records together with progress values for one result identified by
 * Guid. The progress values are whether it is finished, the current page, a queue position and a
 * wait time in seconds. Equality and hashing use Guid alone, so results with the same Guid are
 * equal whatever their lists hold.
 */
using De.BradeFen.CommonLib.Objects.ERezept.DTOs;
using System;
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.ERezept.Entities
{
    public class TA7Result
    {
        public List<TA7ExportDTO> ListOfTA7ExportDTOs { get; set; }
        public String Guid { get; set; }
        public bool IsFinished { get; set; }
        public int CurrentPage { get; set; }
        public int Warteschlangenposition { get; set; }
        public int WartezeitInSekunden { get; set; }

        /// <summary>
        /// The parameterless constructor starts with an empty list. The full constructor stores
        /// whatever list it is given, null included.
        /// </summary>
        public TA7Result()
        {
            ListOfTA7ExportDTOs = new List<TA7ExportDTO>();
        }

        public TA7Result(List<TA7ExportDTO> listOfTA7ExportDTOs, string guid,  bool isFinished, int currentPage, int warteschlangenposition, int wartezeitInSekunden)
        {
            ListOfTA7ExportDTOs = listOfTA7ExportDTOs;
            Guid = guid;
            IsFinished = isFinished;
            CurrentPage = currentPage;
            Warteschlangenposition = warteschlangenposition;
            WartezeitInSekunden = wartezeitInSekunden;
        }

        public override bool Equals(object obj)
        {
            return obj is TA7Result result &&
                   Guid == result.Guid;
        }

        public override int GetHashCode()
        {
            return -737073652 + EqualityComparer<string>.Default.GetHashCode(Guid);
        }

        public override string ToString()
        {
            // Prints NULL instead of a count when the list is null, so logging never throws on a
            // missing list.
            return "TA7Result [Guid: " + Guid + ", IsFinished: " + IsFinished + ", CurrentPage" + CurrentPage + ", Warteschlangenposition: " + Warteschlangenposition + ", WartezeitInSekunden" + WartezeitInSekunden + ", ListOfTA7ExportDTOs.Count: " + (ListOfTA7ExportDTOs != null ? ListOfTA7ExportDTOs.Count.ToString() : "NULL") + "]";

        }
    }
}

/*
 * Pairs a fee in cents with the Abschläge offset against it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace De.BradeFen.CommonLib.Objects.apocash.DTOs
{
	public class GebuehrResult
	{

		public Int64 gebuehrInCent { get; set; }
		public List<VerrechneterAbschlag> listOfVerrechneteAbschlaege { get; set; }

        public GebuehrResult()
        {

        }

        public override string ToString()
        {
			// string.Join calls each element's ToString; a null list makes it throw
			// ArgumentNullException.
			return "GebuehrResult [gebuehrInCent=" + gebuehrInCent + ", listOfVerrechneteAbschlaege=[" + string.Join(", ", listOfVerrechneteAbschlaege)+"]]";
		}

    }
}

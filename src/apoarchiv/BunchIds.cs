/*
 * Pairs a list of DocId with a list of FileId so both travel as one object; the constructor and
 * setters store the given references as they are, null included.
 */
using System.Collections.Generic;

using De.BradeFen.CommonLib.Objects.apoarchiv;

namespace De.BradeFen.CommonLib.Objects.apoarchiv
{
	public class BunchIds
	{
		private List<DocId>	listOfDocIds;
		private List<FileId>	listOfFileIds;

		public BunchIds(List<DocId> listOfDocIds, List<FileId> listOfFileIds)
		{
			this.listOfDocIds = listOfDocIds;
			this.listOfFileIds = listOfFileIds;
		}

		public List<DocId> ListOfDocIds
		{
			get { return listOfDocIds		; }
			set { listOfDocIds = value		; }
		}

		public List<FileId> ListOfFileIds
		{
			get { return listOfFileIds		; }
			set { listOfFileIds = value		; }
		}
	}
}

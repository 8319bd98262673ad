using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.apoarchiv
{
	/// <summary>
	/// Manager für <DocBuffer>.<br>
	/// Hält Objekte der Klasse <DocBuffer> im RAM vor, so dass diese an mehreren Stellen angefragt werden können, so z.B.<br>
	/// dem Transfer nach RecLink.<br>
	/// Dies entlastet GALRAZO von DB-Zugriffen, wenn es darum geht die BLOBs der Dokumente nach TIFF, FARBE, JPG aufzuteilen.
	/// </summary>
	public class DocBufferManager
	{
		/// <summary>
		/// Kept as a list with a linear search. Adding a docId that is already there keeps the
		/// entry added first as the one returned. Entries are never removed, so memory grows with
		/// every add. There is no locking.
		/// </summary>
		private	List<DocBuffer>	listOfDocBuffer = new List<DocBuffer>();
		
		public DocBufferManager()
		{
		}
		
		////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
		// Füeg einen alls <DocBuffer> ein.
		////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
		public void add(DocBuffer docBuffer)
		{
			listOfDocBuffer.Add( docBuffer );
		}
		
		////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
		// Ermittelt einen <DocBuffer> anhand der gegebenen docId
		////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
		public DocBuffer getDocBufferForDocId(long docId)
		{
			foreach (DocBuffer dbuff in listOfDocBuffer)
			{
				if( dbuff.DocId == docId )
				{
					return dbuff;	
				}
			}
			return null;
		}
	}
}

/*
 * Bundles lists of Akte, AkteAdresse, AkteDoc and AkteFile with a Base64 string holding an AES key
 * into one object. The has-methods test only for null, so a list that is present but empty still
 * counts as present.
 */
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.apoarchiv
{
	public class ListenContainer
	{
		private List<Akte> listOfAkten;
		private List<AkteAdresse> listOfAkteAdressen;
		private List<AkteDoc> listOfAkteDocs;
		private List<AkteFile> listOfAkteFiles;
		private string aesKeyBase64;
		
	
		public string AesKeyBase64
		{
			get { return aesKeyBase64; }
			set { aesKeyBase64 = value; }
		}
		
		
		/// <summary>
		/// Stores the list references as given; passing null for a list is how its absence shows up
		/// in the has-methods.
		/// </summary>
		public ListenContainer(	List<Akte> listOfAkten, List<AkteAdresse> listOfAkteAdressen, List<AkteDoc> listOfAkteDocs, 
		       					List<AkteFile> listOfAkteFiles, string aesKeyBase64 )
		{
			this.listOfAkten = listOfAkten;
			this.listOfAkteAdressen = listOfAkteAdressen;
			this.listOfAkteDocs = listOfAkteDocs;
			this.listOfAkteFiles = listOfAkteFiles;
			this.aesKeyBase64 = aesKeyBase64;
		}
		
		public List<Akte> ListOfAkten 
		{
	  		   get{ return listOfAkten; }
	  		   set{ listOfAkten = value; }
		}

		public List<AkteAdresse> ListOfAkteAdressen 
		{
	  		   get{ return listOfAkteAdressen; }
	  		   set{ listOfAkteAdressen = value; }
		}
		
		public List<AkteDoc> ListOfAkteDocs 
		{
	  		   get{ return listOfAkteDocs; }
	  		   set{ listOfAkteDocs = value; }
		}
		
		public List<AkteFile> ListOfAkteFiles 
		{
	  		   get{ return listOfAkteFiles; }
	  		   set{ listOfAkteFiles = value; }
		}
		
		/// <summary>
		/// True only when all four lists are null; the key string is not checked, and a container
		/// with four empty lists is not treated as empty.
		/// </summary>
		public bool isContainerKomplettLeer()
		{
			return ( listOfAkten == null && listOfAkteAdressen == null && 
						  	listOfAkteDocs == null && listOfAkteFiles == null );
		}
		
		public bool hasAkten()
		{
			return listOfAkten != null ;
		}
		
		public bool hasAdressen()
		{
			return listOfAkteAdressen != null ;
		}
		
		public bool hasDocs()
		{
			return listOfAkteDocs != null ;
		}
		
		public bool hasFiles()
		{
			return listOfAkteFiles != null ;
		}
	}
}

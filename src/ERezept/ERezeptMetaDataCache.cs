/*
 * Keeps one process-wide dictionary of ERezeptMetaData keyed by E-Rezept id. It is filled from
 * sources that each supply part of an entry: messages, two HTML renderings, and pic, jjmm and
 * apoIK. Each Add method creates the entry the first time it sees an id and otherwise updates
 * fields of the stored entry, so the calls can come in any order. Lookups go by id or by pic and
 * month, and ClearCache empties the dictionary while keeping the instance.
 */
using System;
using System.Collections.Generic;
using De.BradeFen.CommonLib.Objects.ERezept.DTOs;
using De.BradeFen.CommonLib.Objects.ERezept.Entities;

namespace De.BradeFen.CommonLib.Objects.ERezept
{
	public class ERezeptMetaDataCache
	{
		private static ERezeptMetaDataCache instance = null;

		private Dictionary<String, ERezeptMetaData> dicOfERezeptMetaData = new Dictionary<String, ERezeptMetaData>();

		private ERezeptMetaDataCache() { }

		/// <summary>
		/// Creates the single instance on first call; later calls return the same object, whose
		/// contents last until ClearCache.
		/// </summary>
		public static ERezeptMetaDataCache getInstance()
		{
			if(instance == null)
			{
				instance = new ERezeptMetaDataCache();
			}
			return instance;
		}

		public void ClearCache()
		{
			this.dicOfERezeptMetaData.Clear();
		}

		/// <summary>
		/// For a known id, only a non-empty Meldungen list and non-empty HTML strings replace
		/// cached values, so partial updates don't erase data. pic, jjmm and apoIK of the incoming
		/// object are not taken over. An unknown id adds the incoming object under that id. A null
		/// list is ignored, and an id repeated within the list merges into its first occurrence.
		/// </summary>
		public void Add(List<ERezeptMetaData> listOfERezeptMetaData)
		{
			if (listOfERezeptMetaData == null)
			{
				return;
			}

			foreach(ERezeptMetaData newERezeptMetaData in listOfERezeptMetaData)
			{
				String eRezeptId = newERezeptMetaData.eRezeptId;

				if (this.dicOfERezeptMetaData.ContainsKey(eRezeptId))
				{
					ERezeptMetaData dicERezeptMetaData;
					this.dicOfERezeptMetaData.TryGetValue(eRezeptId, out dicERezeptMetaData);

					if (newERezeptMetaData.listOfMeldungen != null && newERezeptMetaData.listOfMeldungen.Count > 0)
					{
						dicERezeptMetaData.listOfMeldungen = newERezeptMetaData.listOfMeldungen;
					}
					if (!String.IsNullOrEmpty(newERezeptMetaData.eAbgabedatenAsHTML))
					{
						dicERezeptMetaData.eAbgabedatenAsHTML = newERezeptMetaData.eAbgabedatenAsHTML;
					}
                    if (!String.IsNullOrEmpty(newERezeptMetaData.eVerordnungAsHTML))
                    {
                        dicERezeptMetaData.eVerordnungAsHTML = newERezeptMetaData.eVerordnungAsHTML;
                    }
                }
				else
				{
					this.dicOfERezeptMetaData.Add(eRezeptId, newERezeptMetaData);
				}
			}
		}

		/// <summary>
		/// Unlike Add, this overwrites the cached list unconditionally, even with null or empty. A
		/// null argument list throws when iterated, as in the methods below.
		/// </summary>
		public void AddMeldungen(List<Meldungen> listOfMeldungen)
		{
			foreach (Meldungen meldung in listOfMeldungen)
			{
				String eRezeptId = meldung.eRezeptId;

				if (this.dicOfERezeptMetaData.ContainsKey(eRezeptId))
				{
					ERezeptMetaData dicERezeptMetaData;
					this.dicOfERezeptMetaData.TryGetValue(eRezeptId, out dicERezeptMetaData);
					dicERezeptMetaData.listOfMeldungen = meldung.listOfMeldungen;
				}
				else
				{
					ERezeptMetaData newERezeptMetaData = new ERezeptMetaData();
					newERezeptMetaData.eRezeptId = meldung.eRezeptId;
					newERezeptMetaData.listOfMeldungen = meldung.listOfMeldungen;
					this.dicOfERezeptMetaData.Add(eRezeptId, newERezeptMetaData);
				}
			}
		}

		/// <summary>
		/// GetHtmlData is called for each item, and its result replaces any earlier rendering for
		/// that id.
		/// </summary>
		public void AddHtmlEAbgabedaten(List<HtmlEAbgabedaten> listOfHtmlEAbgabedaten)
		{
			foreach (HtmlEAbgabedaten abgabedaten in listOfHtmlEAbgabedaten)
			{
				String eRezeptId = abgabedaten.eRezeptId;
				if (this.dicOfERezeptMetaData.ContainsKey(eRezeptId))
				{
					ERezeptMetaData dicERezeptMetaData;
					this.dicOfERezeptMetaData.TryGetValue(eRezeptId, out dicERezeptMetaData);
					dicERezeptMetaData.eAbgabedatenAsHTML = abgabedaten.GetHtmlData();
				}
				else
				{
					ERezeptMetaData newERezeptMetaData = new ERezeptMetaData();
					newERezeptMetaData.eRezeptId = abgabedaten.eRezeptId;
					newERezeptMetaData.eAbgabedatenAsHTML = abgabedaten.GetHtmlData();
					this.dicOfERezeptMetaData.Add(eRezeptId, newERezeptMetaData);
				}
			}
		}

        public void AddHtmlEVerordnungen(List<HtmlEVerordnung> listOfHtmlEVerordnung)
        {
            foreach (HtmlEVerordnung verordnung in listOfHtmlEVerordnung)
            {
                String eRezeptId = verordnung.eRezeptId;
                if (this.dicOfERezeptMetaData.ContainsKey(eRezeptId))
                {
                    ERezeptMetaData dicERezeptMetaData;
                    this.dicOfERezeptMetaData.TryGetValue(eRezeptId, out dicERezeptMetaData);
                    dicERezeptMetaData.eVerordnungAsHTML = verordnung.GetHtmlData();
                }
                else
                {
                    ERezeptMetaData newERezeptMetaData = new ERezeptMetaData();
                    newERezeptMetaData.eRezeptId = verordnung.eRezeptId;
                    newERezeptMetaData.eVerordnungAsHTML = verordnung.GetHtmlData();
                    this.dicOfERezeptMetaData.Add(eRezeptId, newERezeptMetaData);
                }
            }
        }

        /// <summary>
        /// Keyed by dto.id; for an existing id, pic, jjmm and apoIK are overwritten together.
        /// </summary>
        public void AddPicJJMMApoIK(List<ERezeptIdToPicJJMM> listOfERezeptIdToPicJJMM)
		{
			foreach (ERezeptIdToPicJJMM dto in listOfERezeptIdToPicJJMM)
			{
				String eRezeptId = dto.id;

				if (this.dicOfERezeptMetaData.ContainsKey(eRezeptId))
				{
					ERezeptMetaData dicERezeptMetaData;
					this.dicOfERezeptMetaData.TryGetValue(eRezeptId, out dicERezeptMetaData);

					dicERezeptMetaData.pic = dto.pic;
					dicERezeptMetaData.jjmm = dto.jjmm;
					dicERezeptMetaData.apoIK = dto.apoIK;
				}
				else
				{
					ERezeptMetaData newERezeptMetaData = new ERezeptMetaData();
					newERezeptMetaData.eRezeptId = dto.id;
					newERezeptMetaData.pic = dto.pic;
					newERezeptMetaData.jjmm = dto.jjmm;
					newERezeptMetaData.apoIK = dto.apoIK;
					this.dicOfERezeptMetaData.Add(eRezeptId, newERezeptMetaData);
				}
			}
		}

		/// <summary>
		/// Returns null for an unknown id; a null id throws, because Dictionary keys cannot be
		/// null.
		/// </summary>
		public ERezeptMetaData GetERezeptMetaDataByERezeptId(String eRezeptId)
		{
			ERezeptMetaData eRezeptMetaData = null;
			this.dicOfERezeptMetaData.TryGetValue(eRezeptId, out eRezeptMetaData);
			return eRezeptMetaData;
		}

		/// <summary>
		/// A linear scan of all entries that returns the first match in dictionary enumeration
		/// order, or null. Several entries sharing pic and jjmm are not detected.
		/// </summary>
		public ERezeptMetaData GetERezeptMetaDataByPicJJMM(int pic, int jjmm)
		{
			foreach(ERezeptMetaData eRezeptMetaData in this.dicOfERezeptMetaData.Values)
			{
				if(eRezeptMetaData.pic == pic && eRezeptMetaData.jjmm == jjmm)
				{
					return eRezeptMetaData;
				}
			}
			return null;
		}

		/// <summary>
		/// Example: jjjjmm 202405 searches jjmm 2405.
		/// </summary>
		public ERezeptMetaData GetERezeptMetaDataByPicJJJJMM(int pic, int jjjjmm)
		{
			int jjmm = jjjjmm - 200000;
			return this.GetERezeptMetaDataByPicJJMM(pic, jjmm);
		}
	}
}

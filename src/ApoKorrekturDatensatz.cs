/*
 * Parses one semicolon-separated correction line for a given month and pharmacy IK into integer
 * fields and renders it as an INSERT for the ApoKorrekturdaten table. The constructor accepts only
 * months from 200801 on and throws UngueltigeApoKorrekurDatenDateiException for earlier months or
 * when the line does not have exactly nine columns. The INSERT lists values by position without
 * column names, so it relies on the table's column order matching the field order used here.
 */
using System;
using De.BradeFen.CommonLib.Exceptions;
using System.Data.SqlClient;

namespace De.BradeFen.CommonLib.Objects {
	public class ApoKorrekturDatensatz {
		private const string TRUE = "1";
		private const int SPALTEN_ANZAHL_AB_200801 = 9;
		private const int MAX_JJJJMMTT = 99991231;

		private int jjmm;
		private int apoIK;
		private int pic;
		private int status;
		private int aktion;
		private int zustand;
		private int lastAccess;
		private int abwNeg;
		private int abwPos;
		private int insertFrom;

		private char[] trennzeichen = new char[] { ';' };

		public ApoKorrekturDatensatz(string csvDataZeile, int jjjjmm, int apoIK) {
			// Stored as two-digit year plus month: 202303 - 200000 = 2303.
			this.jjmm = jjjjmm - 200000;
			this.apoIK = apoIK;
			// A month such as 200712 falls below the lower bound and is rejected with an
			// exception.
			if (jjjjmm >= 200801 && jjjjmm < MAX_JJJJMMTT) {
				this.doVerarbeiteCSVDatenZeileAb200801(csvDataZeile, jjjjmm);
			} else {
				throw new UngueltigeApoKorrekurDatenDateiException("Die ApoKorrekturDaten für " + Tools.getMonatJahrTextForJJJJMM(jjjjmm) +
						" können NICHT verarbeitet werden!");
			}
		}

		private void doVerarbeiteCSVDatenZeileAb200801(string csvDataZeile, int jjjjmm) {
			// Empty fields still count as columns, so "1;;2" splits into three entries.
			string[] csvDataSpalten = csvDataZeile.Split(this.trennzeichen, Int32.MaxValue);

			if (csvDataSpalten.Length != SPALTEN_ANZAHL_AB_200801) {
				throw new UngueltigeApoKorrekurDatenDateiException("Ungültige Spaltenanzahl " + csvDataSpalten.Length.ToString() + " statt: " + SPALTEN_ANZAHL_AB_200801.ToString());
			}

			// Index 1 is read into no field; non-numeric text in the other columns makes
			// Convert.ToInt32 throw.
			this.pic = Convert.ToInt32(csvDataSpalten[0]);
			this.status = Convert.ToInt32(csvDataSpalten[2]);
			this.aktion = Convert.ToInt32(csvDataSpalten[3]);
			this.zustand = Convert.ToInt32(csvDataSpalten[4]);
			this.lastAccess = Convert.ToInt32(csvDataSpalten[5]);
			this.abwNeg = Convert.ToInt32(csvDataSpalten[6]);
			this.abwPos = Convert.ToInt32(csvDataSpalten[7]);
			this.insertFrom = Convert.ToInt32(csvDataSpalten[8]);
		}

		/// <summary>
		/// All values are integers and are joined in the fixed order JJMM, IK, then columns 0 and 2
		/// to 8.
		/// </summary>
		public string getSQLInsertStatement() {
			return "INSERT INTO ApoKorrekturdaten " + "VALUES ( " + this.jjmm.ToString() + ", " + this.apoIK.ToString() + ", "
					+ this.pic.ToString() + ", " + this.status.ToString() + ", " + this.aktion.ToString() + ", "
					+ this.zustand.ToString() + ", " + this.lastAccess.ToString() + ", " + this.abwNeg.ToString() + ", "
					+ this.abwPos.ToString() + ", " + this.insertFrom.ToString() + ")";
		}
	}
}

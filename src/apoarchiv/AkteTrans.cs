/*
 * Maps rows of the stamm..AkteTrans table to objects and back, and runs queries and upkeep over
 * the whole table; each row is identified by the pair AkteId and Id. The instance methods
 * insert(), update() and delete() act on the row for the object's own pair. The static methods
 * read one row, list pending rows, reset sending rows, count rows or purge them. Every method
 * opens its own connection from DBWork.getConnectionForCatalogSTAMM, runs one command, logs and
 * rethrows any exception, and closes the connection in finally. TransState holds one letter that
 * moves between open, sending, complete and error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;

using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects.apoarchiv
{
	/// <summary>
	/// 11.11.2016
	/// 
	/// Die Bezeichnung AkteTrans wurde nicht verwendet, da im ImportApoArchiv ein TransferWindow Objekt zur für<br>
	/// die Status Verwaltung verwendet wird!<br>
	/// Ausnahme sind hier die Akten, die ausserhalb des TransferWindow Prozesses verarbeitet werden das sind:<br>
	/// 1. Die Löschung von Akten aus dem ApoArchiv -> DocTo wird benutzt!<br>
	/// 2. Der ApoAbgleich bei dem Akten überprüft werden -> CheckToo wird benutzt!<br>
	/// 3. Die Rezeptaustausch von dem GALRAZO ApoArchiv -> SyncToo wird hier benutzt!<br> 
	/// Alle Akten-Transferanfragen mittels <AkteTrans> werden dann im DocTransferWindow nochmal<br>
	/// auf Existenz geprüft und als Zeitstempel die letzte Änderungszeit verwendet!<br>
	/// 
	/// STAMM..AkteTrans beherbergt alle Status-Infos zu den Akten, die mittels TransferWindows transportiert werden. 
	/// DocTo beherbergt die Status-Infos zu den Docs, die mittels TransferWindow transportiert werden. 
	/// FileTo beherbergt die Status-Infos zu den Files, die mittels TransferWindow transportiert werden. 
	/// 
	/// Der Vorteil von STAMM..AkteTrans liegt darin, dass (DocTo und FileTo) nicht permanent mit den schwachen GALRAZO 
	/// Hardwareressourcen belastet wird, wenn der Großteil der Akten/Dokumente gar nicht transportiert werden soll.
	/// </summary>
	public class AkteTrans
	{
		// Achtung: Bitte in logische Sortierung in den Konstruktor einarbeiten
		private long		akteId			;
		/// <summary>
		/// Second half of the row key: every single-row query filters on AkteId and Id together, so
		/// one akteId can have several rows that differ only in id.
		/// </summary>
		private long		id				;
		private int			apoIK			;
		private string		transState		;
		private DateTime	createDate		;
		private DateTime	lastSendDate	;
		private bool		isDoc			;
		
		public long AkteId
		{
			get { return akteId		;	}
			set { akteId = value	;	}
		}

		public long Id
		{
			get { return id		;			}
			set { id = value	;			}
		}

		public int ApoIK
		{
			get { return apoIK		;		}
			set { apoIK = value		;		}
		}

		public string TransState
		{
			get { return transState		;	}
			set { transState = value	;	}
		}

		public DateTime CreateDate
		{
			get { return createDate		;	}
			set { createDate = value	;	}
		}

		public DateTime LastSendDate
		{
			get { return lastSendDate		;	}
			set { lastSendDate = value		;	}
		}

		public bool IsDoc
		{
			get { return isDoc		;	}
			set { isDoc = value		;	}
		}

		/// <summary>
		/// Only fills the fields and touches no database; nothing is stored until insert() runs.
		/// GetAkteTrans and the list query build their objects through this constructor in table
		/// column order.
		/// </summary>
		public AkteTrans(long akteId, long id, int apoIK, string transState, DateTime createDate, DateTime lastSendDate, bool isDoc)
		{
			this.akteId			 = akteId		;
			this.id				 = id			;
			this.apoIK			 = apoIK		;
			this.transState		 = transState	;
			this.createDate		 = createDate	;
			this.lastSendDate	 = lastSendDate	;
			this.isDoc			 = isDoc		;
		}

		
		/// <summary>
		/// The SQL in DeleteCompleteAndOlderThen60Days,
		/// GetAkteTransWhereOPENorSENDINGolderThen20Mintues and
		/// SetzeAlleTransferauftraegeMitStatusSENDINGzurueck writes the letters 'C', 'O' and 'S'
		/// directly, so changing these values does not change those queries. Each value must stay
		/// one character to fit the Char(1) parameter used by insert() and update().
		/// </summary>
		public static string STATE_COMPLETE = "C";
		public static string STATE_SENDING  = "S";
		public static string STATE_OPEN     = "O";
		public static string STATE_ERROR    = "E";

		/// <summary>
		/// Checkt, ob die Akte in STAMM..AkteTrans vorhanden ist, so dass man 
		/// feststellen kann, ob diese übertragen wird oder nicht. 
		/// Hinweis: Hier wird <TransState> nicht abgefragt, da, wenn die Akte einmal in die STAMM..AkteTrans gepackt wird, 
		/// dann wird sie eh transportiert!
		/// </summary>
		public static bool IsExisting(long aktenId, long id)
		{
			SqlConnection readCon = null;
			try
			{
				// Each call uses a new connection, and the finally block closes and disposes it
				// whether the query succeeds or throws.
				readCon = DBWork.getConnectionForCatalogSTAMM();
				readCon.Open();
				// Lese-Command
				SqlCommand readCommand = readCon.CreateCommand();
				readCommand.CommandText = "SELECT COUNT(*) AS Anzahl FROM stamm..AkteTrans WHERE AkteId = @AkteId AND Id = @Id";
				readCommand.Parameters.Add("@AkteId", SqlDbType.BigInt);
				readCommand.Parameters.Add("@Id", SqlDbType.BigInt);
				readCommand.Parameters["@AkteId"].Value = aktenId;
				readCommand.Parameters["@Id"].Value = id;
				readCommand.Prepare();

				// ExecuteScalar returns the COUNT as an object; any count of one or more gives
				// true, so several rows for the same pair still count as existing.
				return Convert.ToInt32(readCommand.ExecuteScalar()) > 0;
			}
			catch (Exception ex)
			{
				Log.getInstance().error( typeof(AkteTrans).Name, "Fehler bei Methode IsExisting() für Akte-Id:  " + aktenId + " Id: " + id, ex);
				// The error is logged with both ids and then rethrown unchanged, so the caller
				// sees the original exception.
				throw;
			}
			finally
			{
				if (readCon != null)
				{
					readCon.Close();
					readCon.Dispose();
				}
			}
		}

		

		public void insert()
		{
			// This check makes insert() idempotent per pair. If a row for this akteId and id
			// already exists, nothing is written, and the stored TransState and dates keep their
			// old values even when this object holds different ones; change the state with
			// update().
			if (AkteTrans.IsExisting(this.akteId, this.id))
			{
				// Akte existiert schon in STAMM..AkteTrans. Kein Insert notwendig.
				return; // Hier wird entkommen
			}

			Log.getInstance().info( this, "stamm..AkteTrans - Insert Into DB ...");
			SqlConnection readCon = null;
			try
			{
				readCon = DBWork.getConnectionForCatalogSTAMM();
				readCon.Open();
				// Insert-Command
				SqlCommand insertCommand = readCon.CreateCommand();
				// Raises the timeout for this command to 240 seconds, up from the SqlCommand
				// default of 30.
				insertCommand.CommandTimeout = 240 ;	// für che laaaangen Inserts!
				// The INSERT names no columns, so the table's columns must be in the order AkteId,
				// Id, ApoIK, TransState, CreateDate, LastSendDate, IsDoc, matching the VALUES
				// list.
				insertCommand.CommandText = "INSERT INTO stamm..AkteTrans VALUES (@AkteId, @Id, @ApoIK, @TransState, @CreateDate, @LastSendDate, @IsDoc)" ;
				insertCommand.Parameters.Add("@AkteId"		, SqlDbType.BigInt	);
				insertCommand.Parameters.Add("@Id"			, SqlDbType.BigInt	);
				insertCommand.Parameters.Add("@ApoIK"		, SqlDbType.Int		);
				insertCommand.Parameters.Add("@TransState"	, SqlDbType.Char	, 1	);
				insertCommand.Parameters.Add("@CreateDate"	, SqlDbType.DateTime);
				insertCommand.Parameters.Add("@LastSendDate", SqlDbType.DateTime);
				insertCommand.Parameters.Add("@IsDoc"		, SqlDbType.Bit		);
				insertCommand.Parameters["@AkteId"		].Value = akteId		;
				insertCommand.Parameters["@Id"			].Value = id			;
				insertCommand.Parameters["@ApoIK"		].Value = apoIK			;
				insertCommand.Parameters["@TransState"	].Value = transState	;
				insertCommand.Parameters["@CreateDate"	].Value = createDate	;
				insertCommand.Parameters["@LastSendDate"].Value = lastSendDate	;
				insertCommand.Parameters["@IsDoc"		].Value = isDoc			;
				insertCommand.Prepare();
				insertCommand.ExecuteNonQuery();
				Log.getInstance().info(this,"Insert erfolgreich!");
			}
			catch(Exception ex)
			{
				Log.getInstance().error(this,"Fehler beim INSERT stamm..AkteTrans.",ex);
				throw;
			}
			finally
			{
				if(readCon != null)
				{
					readCon.Close();
					readCon.Dispose();
				}
			}
		}


		public void update()
		{
			SqlConnection readCon = null;
			SqlCommand readCommand = null;
			try
			{
				readCon = DBWork.getConnectionForCatalogSTAMM();
				readCommand = readCon.CreateCommand();
				readCon.Open();
				// Only TransState is taken from this object. LastSendDate is set to the server
				// time by getDate(), and the object's lastSendDate field is not refreshed. Setting
				// 'S' here starts the 20-minute window used by the pending-rows query. A pair with
				// no row updates nothing and raises no error.
				readCommand.CommandText = "UPDATE stamm..AkteTrans " +
											"SET          TransState    = @TransState       " +
											", LastSendDate  = getDate()  " +
											"WHERE AkteId = @AkteId AND Id = @Id" ;
				readCommand.Parameters.Add("@AkteId", SqlDbType.BigInt);
				readCommand.Parameters.Add("@Id", SqlDbType.BigInt);
				readCommand.Parameters.Add("@TransState", SqlDbType.Char, 1);
				readCommand.Parameters["@AkteId"].Value = akteId;
				readCommand.Parameters["@Id"].Value = id;
				readCommand.Parameters["@TransState"].Value = transState;
				readCommand.Prepare();
				readCommand.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				Log.getInstance().error(this, "Exception bei Methode: UPDATE stamm..AkteTrans():\n\n" + ex.ToString());
				throw;
			}
			finally
			{
				if (readCon != null)
				{
					readCon.Close();
					readCon.Dispose(); 
				}
			}
		}


		/// <summary>
		/// //Löscht alle Einträge in der stamm..AkteTrans zur gegebenen AkteId
		/// </summary>
		public static void DeleteAllForAktenId( long akteId )
		{
			SqlConnection readCon = null;
			SqlCommand readCommand = null;
			try
			{
				readCon = DBWork.getConnectionForCatalogSTAMM();
				readCommand = readCon.CreateCommand();
				readCon.Open();
				// Removes every row with this AkteId whatever its Id or TransState; an AkteId with
				// no rows deletes nothing.
				readCommand.CommandText = "DELETE FROM stamm..AkteTrans WHERE AkteId = @AkteId";
				readCommand.Parameters.Add("@AkteId", SqlDbType.BigInt);
				readCommand.Parameters["@AkteId"].Value = akteId;
				readCommand.Prepare();
				readCommand.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				Log.getInstance().error( typeof(AkteTrans).Name, "Exception bei Methode: DeleteAllForAktenIdWhereNotSending():\n\n" + ex.ToString());
				throw;
			}
			finally
			{
				if (readCon != null)
				{
					readCon.Close();
					readCon.Dispose();
				}
			}
		}

		public void delete()
		{
			SqlConnection readCon = null;
			SqlCommand readCommand = null;
			try
			{
				readCon = DBWork.getConnectionForCatalogSTAMM();
				readCommand = readCon.CreateCommand();
				readCon.Open();
				// Removes only the row for this object's pair; the object in memory stays usable,
				// and a later insert() would write it again.
				readCommand.CommandText = "DELETE FROM stamm..AkteTrans WHERE AkteId = @AkteId AND Id = @Id";
				readCommand.Parameters.Add("@AkteId", SqlDbType.BigInt);
				readCommand.Parameters.Add("@Id", SqlDbType.BigInt);
				readCommand.Parameters["@AkteId"].Value = akteId;
				readCommand.Parameters["@Id"].Value = id;
				readCommand.Prepare();
				readCommand.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				Log.getInstance().error(this, "Exception bei Methode: delete():\n\n" + ex.ToString());
				throw;
			}
			finally
			{
				if (readCon != null)
				{
					readCon.Close();
					readCon.Dispose(); 
				}
			}
		}

		/// <summary>
		/// 15.10.2018
		/// </summary>
		public static void DeleteCompleteAndOlderThen60Days()
		{
			SqlConnection readCon = null;
			SqlCommand readCommand = null;
			try
			{
				readCon = DBWork.getConnectionForCatalogSTAMM();
				readCommand = readCon.CreateCommand();
				readCon.Open();
				// In SQL Server datetime arithmetic, getDate() - 60 is sixty days before now, so
				// only complete rows last sent before that point are removed; open, sending and
				// error rows stay whatever their age.
				readCommand.CommandText = "DELETE FROM stamm..AkteTrans WHERE TransState = 'C' AND LastSendDate < getDate() - 60";
				readCommand.Prepare();
				readCommand.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				Log.getInstance().error( typeof(AkteTrans).Name, "Exception bei Methode: DeleteCompleteAndOlderThen60Days():\n\n" + ex.ToString());
				throw;
			}
			finally
			{
				if (readCon != null)
				{
					readCon.Close();
					readCon.Dispose();
				}
			}
		}


		public static AkteTrans GetAkteTrans(long akteId, long id)
		{
			AkteTrans retorno = null;
			SqlConnection readCon = null;
			SqlCommand readCommand = null;
			SqlDataReader reader = null;
			try
			{
				readCon = DBWork.getConnectionForCatalogSTAMM();
				readCommand = readCon.CreateCommand();
				readCon.Open();
				readCommand.CommandText = "SELECT * FROM stamm..AkteTrans WHERE AkteId = @AkteId AND Id = @Id " +
											"Order By AkteId ASC, Id ASC" ;
				readCommand.Parameters.Add("@AkteId", SqlDbType.BigInt);
				readCommand.Parameters.Add("@Id", SqlDbType.BigInt);
				readCommand.Parameters["@AkteId"].Value = akteId;
				readCommand.Parameters["@Id"].Value = id;
				readCommand.Prepare();
				reader = readCommand.ExecuteReader();
				// Ordinals are read from the result schema before any row, so a missing column
				// throws here even when no row matches.
				int akteIdOrd		= reader.GetOrdinal("AkteId"		) ;
				int idOrd			= reader.GetOrdinal("Id"			) ;
				int apoIKOrd		= reader.GetOrdinal("ApoIK"			) ;
				int transStateOrd	= reader.GetOrdinal("TransState"	) ;
				int createDateOrd	= reader.GetOrdinal("CreateDate"	) ;
				
				int lastSendDateOrd = reader.GetOrdinal("LastSendDate"	) ;
				int isDocOrd		= reader.GetOrdinal("IsDoc"			) ;
				// Only the first row read is used; when no row matches, the method returns null.
				if (reader.Read())
				{
					// The typed getters need non-null values of the matching SQL types (bigint,
					// bigint, int, character, datetime, datetime, bit); a NULL or another type in
					// any column throws, and the error is logged and rethrown below.
					retorno = new AkteTrans(reader.GetInt64(akteIdOrd		),
												reader.GetInt64(idOrd			),
												reader.GetInt32(apoIKOrd		),
												reader.GetString(transStateOrd	),
												reader.GetDateTime(createDateOrd	),
												reader.GetDateTime(lastSendDateOrd),
												reader.GetBoolean(isDocOrd		));
				}
				return retorno;
			}
			catch (Exception ex)
			{
				Log.getInstance().error( typeof(AkteTrans).Name, "Exception bei Methode: AkteTrans():\n\n" + ex.ToString());
				throw;
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
					reader.Dispose();
				}
				if (readCon != null)
				{
					readCon.Close();
					readCon.Dispose();
				}
			}
		}

		public static List<AkteTrans> GetAkteTransWhereOPENorSENDINGolderThen20Mintues()
		{
			// When no row qualifies, the method returns this empty list, not null.
			List<AkteTrans> retorno = new List<AkteTrans>();
			SqlConnection readCon = null;
			SqlCommand readCommand = null;
			SqlDataReader reader = null;
			try
			{
				readCon = DBWork.getConnectionForCatalogSTAMM();
				readCommand = readCon.CreateCommand();
				readCon.Open();
				// Selects every open row of any age, plus sending rows whose LastSendDate lies
				// more than 20 minutes before server time. Example: a row set to 'S' by update()
				// at 10:00 is skipped at 10:20, because 10:00 is not before 10:00, and returned at
				// 10:21. Rows reset to 'O' by SetzeAlleTransferauftraegeMitStatusSENDINGzurueck
				// return at once.
				readCommand.CommandText = "SELECT * FROM stamm..AkteTrans WHERE TransState = 'O' OR (TransState = 'S' AND LastSendDate < DateADD(mi, -20, getDate()) ) " +
											"Order By AkteId ASC, Id ASC" ;
				readCommand.Prepare();
				reader = readCommand.ExecuteReader();
				int akteIdOrd		= reader.GetOrdinal("AkteId"		) ;
				int idOrd			= reader.GetOrdinal("Id"			) ;
				int apoIKOrd		= reader.GetOrdinal("ApoIK"			) ;
				int transStateOrd	= reader.GetOrdinal("TransState"	) ;
				int createDateOrd	= reader.GetOrdinal("CreateDate"	) ;
				
				int lastSendDateOrd = reader.GetOrdinal("LastSendDate"	) ;
				int isDocOrd		= reader.GetOrdinal("IsDoc"			) ;
				while (reader.Read())
				{
					AkteTrans akteTrans = new AkteTrans(reader.GetInt64(akteIdOrd		),
												reader.GetInt64(idOrd			),
												reader.GetInt32(apoIKOrd		),
												reader.GetString(transStateOrd	),
												reader.GetDateTime(createDateOrd	),
												reader.GetDateTime(lastSendDateOrd),
												reader.GetBoolean(isDocOrd		));
					retorno.Add(akteTrans);
				}
				return retorno;
			}
			catch (Exception ex)
			{
				Log.getInstance().error( typeof(AkteTrans).Name, "Exception bei Methode: GetAkteTransWhereOPENorSENDINGolderThen20Mintues():\n\n" + ex.ToString());
				throw;
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
					reader.Dispose();
				}
				if (readCon != null)
				{
					readCon.Close();
					readCon.Dispose();
				}
			}
		}


		/// <summary>
		///  13.10.2018
		/// </summary>
		public static void SetzeAlleTransferauftraegeMitStatusSENDINGzurueck()
		{
			Log.getInstance().info( typeof(AkteTrans).Name, "Setze alle Transferauftraege mit Status SENDING 'S' zurueck!");
			SqlConnection readCon = null;
			SqlCommand readCommand = null;
			try
			{
				readCon = DBWork.getConnectionForCatalogSTAMM();
				readCommand = readCon.CreateCommand();
				readCon.Open();
				// Every row in state 'S' goes back to 'O' however long it has been sending, and
				// LastSendDate is left as it was.
				readCommand.CommandText = "UPDATE stamm..AkteTrans SET TransState = 'O' WHERE TransState = 'S'";
				readCommand.Prepare();
				int anzahl = readCommand.ExecuteNonQuery();
				Log.getInstance().info( typeof(AkteTrans).Name, "Anzahl zurückgesetzter Transferauftraege: " + anzahl);
			}
			catch (Exception ex)
			{
				Log.getInstance().error( typeof(AkteTrans).Name, "Exception bei Methode: SetzeAlleTransferauftraegeMitStatusSENDINGzurueck() stamm..AkteTrans():\n\n" + ex.ToString());
				throw;
			}
			finally
			{
				if (readCon != null)
				{
					readCon.Close();
					readCon.Dispose();
				}
			}
		}
		
		public static int GetAnzahlOffenerTransferJobs()
		{
			SqlConnection readcon = null;
			
			try
			{
				readcon = DBWork.getConnectionForCatalogSTAMM();
				readcon.Open();
				
				SqlCommand readCommand = readcon.CreateCommand();
				// Counts every row in the table whatever its TransState, so complete rows younger
				// than 60 days and error rows are included.
				readCommand.CommandText = "Select count(*) As Anzahl FROM stamm..AkteTrans";
				readCommand.Prepare();
				return Convert.ToInt32(readCommand.ExecuteScalar());
			}
			catch (Exception ex)
			{
				Log.getInstance().error( typeof(AkteTrans).Name, "Fehler bei Methode GetAnzahlOffenerTransferJobs()", ex);
				throw;
			}
			finally
			{
				if (readcon != null)
				{
					readcon.Close();
					readcon.Dispose();
				}
			}
		}

		
	}
}

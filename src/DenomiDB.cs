/*
 * Reads and saves Denomi rows. post opens a ReadCommitted transaction and checks that no other
 * live row has the first row's LocId and Dt. It then passes the DataSet through DataBase's
 * prepare, track, update and DataForHo steps on that transaction before committing, and any
 * failure is rethrown as DALException carrying the DataSet. The read methods each open a
 * connection, run one SELECT whose quoted values go through sqlEscape, and return the resulting
 * DataSet.
 */
using System;
using System.Data;

using Common;

namespace DataAccess
{
	#region Class DenomiDB
	public class DenomiDB
	{
		#region Method post
		public bool post(DataSet denomiDS, EntryEnum entry)
		{
			DataBase dataBase = new DataBase();
			IDbTransaction tran = null;
			
			try
			{
				using (IDbConnection conn = dataBase.GetConnection())
				{
					// The duplicate check and all writes below share this transaction, so a throw
					// at any step skips Commit and the finally only disposes it.
					tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
					if (entry == EntryEnum.New || entry == EntryEnum.Update)
					{
						// Only the first Denomi row is checked, so the table must hold at least
						// one row; an empty table throws here and surfaces as DALException.
						if (!validateDate(denomiDS.Tables["Denomi"].Rows[0], entry, tran, dataBase))
						{
							throw new Exception("DUPLICATE ENTRY");
						}
					}
                 

					

					dataBase.prepareDsForUpdation(denomiDS, "Denomi", entry);
					dataBase.TrackUpdate(denomiDS, entry, tran, "Denomi", "DenomiId");
					// Update the Dataset.

					dataBase.UpdateDataset(denomiDS, entry, tran, "Denomi", "DenomiId");

					// Update DataForHO Table.
					dataBase.UpdateDataForHO(denomiDS, entry, tran, "Denomi", "DenomiId");
			
					// Commit the transaction.
					tran.Commit();
					return true;
				}
			}
				// Catch the DALException and TransactionException.
			catch(Exception ex)
			{
				// Throw the typed DataAcessLayer Exception.
				throw new DALException
					("Updataion failure", ex, denomiDS);
			}
			finally
			{	if (tran != null) tran.Dispose();}
		}

		#endregion

		#region Method fillByID
		public void fillByID(DataSet denomiDS, string denomiId)
		{
			DataBase dataBase = new DataBase();
			using (IDbConnection conn = dataBase.GetConnection())
			{
				dataBase.FillDatasetByID(denomiDS, conn, "DenomiId", denomiId);
			}
		}

		#endregion

		#region Method validateDate
		/// <summary>
		/// Returns false when a live row with the same LocId and cleaned Dt exists: for New any
		/// match fails, for Update a match fails only if its DenomiId differs. Example: updating D1
		/// while the lookup returns D1 passes; if it returns D2 it fails.
		/// </summary>
		private bool validateDate(DataRow myDenomiRow, EntryEnum entry, IDbTransaction tran, DataBase dataBase)
		{
			bool returnValue = true;
			string denomiIdByDate = getDenomiIdDByDate(Utility.CleanDate(myDenomiRow["Dt"].ToString()), myDenomiRow["LocId"].ToString(), tran, dataBase);
			if (!string.IsNullOrEmpty(denomiIdByDate))
			{
				if (entry == EntryEnum.New)
				{
					returnValue = false;
				}
				else if (denomiIdByDate != myDenomiRow["DenomiId"].ToString())
				{
					returnValue = false;
				}
			}
			return returnValue;
		}

		#endregion

		#region Method getentityproperty
		public DataSet getentityproperty(string denomiId)
		{
			string strSql =
				"SELECT Denomi.* FROM Denomi " + Common.Settings.dbNoLockString  + " WHERE (Denomi.R = 0) AND Denomi.DenomiId='" + sqlEscape(denomiId) + "'";
			DataBase dataBase = new DataBase();
			DataSet ds;
			using (IDbConnection conn = dataBase.GetConnection())
			{
				ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
			}
			return ds;

		}
		#endregion

		#region Method getDenominationList
		public DataSet getDenominationList(string filterCondition)
		{
			// filterCondition is appended after a fixed AND as raw SQL, so it must be a complete
			// predicate; rows come back newest TNO first.
			string strSql = "SELECT DenomiID, Dt, OpCash, OpDenomiCash, ClCash, ClDenomiCash,T  FROM Denomi " + Common.Settings.dbNoLockString  + " WHERE R = 0 AND T = 0 AND " + filterCondition + " ORDER BY TNO desc";
			DataBase dataBase = new DataBase();
			DataSet ds;
			using (IDbConnection conn = dataBase.GetConnection())
			{
				ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
			}
			return ds;
		}
		#endregion

		#region Method getDenomiIdDByDate

		private string getDenomiIdDByDate(string strDt, string strLocId, IDbTransaction tran, DataBase dataBase)
		{
			string sqlCmd = "SELECT DenomiId from Denomi " + Common.Settings.dbNoLockString + " where R= 0 AND T = 0  AND LocId ='" 
				+sqlEscape(strLocId)+"' AND Dt ='"+ sqlEscape(strDt) + "'";

			// The cast lets a null result through, which validateDate treats as no clash.
			return (string)dataBase.ExecuteScalar(tran, CommandType.Text, sqlCmd);
		}

		#endregion
		#region Method getDenomination
		public DataSet getDenomination(string dt, string locId)
		{
			string strSql =
				"SELECT Denomi.* FROM Denomi " + Common.Settings.dbNoLockString 
				+ " WHERE R = 0 AND T = 0  AND Dt = '"+ sqlEscape(dt) + 
				"' AND LocId ='" + sqlEscape(locId) +"'";
			DataBase dataBase = new DataBase();
			DataSet ds;
			using (IDbConnection conn = dataBase.GetConnection())
			{
				ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
			}
			return ds;
		}
		#endregion

		#region Method sqlEscape
		/// <summary>
		/// Doubles each single quote so the value stays inside its quoted literal, e.g. ab'c
		/// becomes ab''c; null passes through as null.
		/// </summary>
		private static string sqlEscape(string value)
		{
			return (value == null) ? null : value.Replace("'", "''");
		}
		#endregion
	}
	#endregion
}

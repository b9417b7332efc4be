/*
 * Deletes synchronised rows from DataForHo, DataForBrDet and DataForBr once they pass an age
 * cutoff, and reports the CDT of the oldest DataForHo row still waiting to sync. Each method
 * builds its own DataBase helper and opens a new connection for each statement, with no
 * transaction joining the statements.
 */
using System;
using System.Data;

namespace DataAccess
{
	#region Class DataForHoDB
	public class DataForHoDB
	{
		public void deleteSyncDataForHO()
		{
			try
			{
				DataBase dataBase = new DataBase();

				// getdate()-15 subtracts 15 days, so only rows created more than 15 days ago with
				// IsSync=1 and R and T both zero are removed.
				string sqlCmd = "Delete from DataForHo where IsSync=1 and CDT<getdate()-15 and R=0 and T=0 ";
				using (IDbConnection conn = dataBase.GetConnection())
				{
					dataBase.ExecuteNonQuery(conn, CommandType.Text, sqlCmd);
				}
			}
			catch
			(Exception ex)
			{
				throw ex;
			}
		}

		public string getLastPendingDataForHO()
		{
			DataBase dataBase = new DataBase();
			object objCDT =null;
			try
			{
				// Ascending CDT order with top 1 picks the earliest pending row.
				string sqlCmd = "select top 1 CDT from DataForHo where IsSync=0 and R=0 and T=0 order by CDT ";
				using (IDbConnection conn = dataBase.GetConnection())
				{
					objCDT = dataBase.ExecuteScalar(conn, CommandType.Text, sqlCmd);
				}
				
			}
			catch(Exception ex)
			{
				throw new Exception(ex.ToString());
			}
			// A null or DBNull result becomes an empty string, so callers see empty when nothing
			// is pending.
			return (objCDT == null || objCDT == DBNull.Value) ? string.Empty : objCDT.ToString();
		}

		public void deleteSyncDataForBR()
		{
			try
			{
				DataBase dataBase = new DataBase();

				string sqlCmd = "Delete from DataForBrDet where IsSync=1 and EDt<getdate()-7 and R=0 and T=0 ";
				using (IDbConnection conn = dataBase.GetConnection())
				{
					dataBase.ExecuteNonQuery(conn, CommandType.Text, sqlCmd);
				}
				// This runs after the detail purge so headers whose details were just removed can
				// qualify; a header older than 7 days is kept while any of its details still has
				// IsSync=0.
				sqlCmd = "Delete from DataForBr where DataForBrId not in " +
					" (select DataForBrId from DataForBRDet where IsSync=0) and DataForBr.CDT<getdate()-7 and " +
					" DataForBr.R=0 and DataForBr.T=0";
				using (IDbConnection conn = dataBase.GetConnection())
				{
					dataBase.ExecuteNonQuery(conn, CommandType.Text, sqlCmd);
				}

			}
			catch
			(Exception ex)
			{
				throw ex;
			}
		}
	}
	#endregion
}

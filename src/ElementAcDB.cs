/*
 * Saves ElementAc rows and reads them by an AcSuperID list or joined with Element names. post
 * marks the DataSet with a PrepareDSForUpdation extended property. It then runs TrackUpdate,
 * UpdateDataset and UpdateDataForHO on one ReadCommitted transaction and commits. Errors are
 * wrapped in DALException with the original message kept in front.
 */
using System;
using System.Data;

using Common;

namespace DataAccess
{
	#region class ElementAcDB
	public class ElementAcDB
	{
		#region Method post
		public bool post(DataSet ds, EntryEnum entry)
		{
			DataBase dataBase = new DataBase();
			IDbTransaction tran = null;
			try
			{
				// The Contains check keeps Add from throwing when a DataSet that already carries
				// the flag is posted again.
				if (!ds.ExtendedProperties.Contains("PrepareDSForUpdation"))
				{	ds.ExtendedProperties.Add("PrepareDSForUpdation", true);}
				
				using (IDbConnection conn = dataBase.GetConnection())
				{
					tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
					dataBase.TrackUpdate(ds, entry, tran, "ElementAc", "ElementAcId");
					// Update the Dataset.
					dataBase.UpdateDataset(ds, entry, tran, "elementac", "ElementACId");

					// Update DataForHO Table.
					dataBase.UpdateDataForHO(ds, entry, tran, "elementac", "ElementACId");
			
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
					(ex.Message + " [Updatefailure]", ex, ds);
			}
			finally
			{	if (tran != null) tran.Dispose();	}
		}
		#endregion

		#region Method fillByAcSuperIDList
		public void fillByAcSuperIDList(DataSet ds, string acSuperIDInList)
		{
			string sqlCmd =
				"SELECT * FROM ElementAc WHERE R = 0 AND T = 0  AND "
				+ "AcSuperID IN(" + acSuperIDInList + ")";
			DataBase dataBase = new DataBase();
			using (IDbConnection conn = dataBase.GetConnection())
			{
				dataBase.FillDataset(conn, CommandType.Text, sqlCmd, ds, new string[] { "ElementAc" });
			}
		}
		#endregion

        #region getElementList
        public DataSet getElementList()
		{
			// Although this is a left join, the WHERE tests on element.r and element.t drop
			// ElementAc rows with no matching Element, so only linked rows are returned.
			string sqlCmd =
				" SELECT elementAcId, ELEMENT.ELEMENTNAME,elementAc.ElementID, ElementAC.AcSuperId,ElementAc.VoAcMAstID,elementAc.T from ElementAc left join element on ElementAc.ElementId = element.ElementId " +
				" where element.r =0 and element.t = 0 and elementac.r = 0 and elementac.t = 0 ";
			
			DataBase dataBase = new DataBase();
			DataSet ds;
			using (IDbConnection conn = dataBase.GetConnection())
			{
				ds = dataBase.ExecuteDataset(conn, CommandType.Text, sqlCmd);
			}
			return ds;
		}
		#endregion
	}
	#endregion
}

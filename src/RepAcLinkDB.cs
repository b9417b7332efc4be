/*
 * Saves and reads RepAcLink rows and their RepAcLinkDet details. post prepares the dataset, then
 * runs tracking, the update and UpdateDataForHO against one ReadCommitted transaction, committing
 * only if all succeed. postOrder writes an edited ordering dataset inside its own transaction. The
 * readers look rows up by account id with R and T equal to 0, quote-doubling values through
 * sqlValue, and the scalar readers return an empty string when nothing matches.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Common;

namespace DataAccess
{
	/// <summary>
	/// Provides database connectivity and data manipulation for RepAcLinkDB.
	/// </summary>
	public class RepAcLinkDB
	{
		public bool post(RepAcLinkDS repAcLinkDS, EntryEnum entry)
		{
			DataBase dataBase=new DataBase();
			IDbTransaction transaction = null;

			try
			{
				using(IDbConnection	connection = dataBase.GetConnection())
				{
					transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);

					// Unlike ProvTranDB, preparation happens after the transaction begins; it
					// still receives the table name used by the update calls.
					dataBase.prepareDsForUpdation(repAcLinkDS,"RepAcLink",entry);

					dataBase.TrackUpdate(repAcLinkDS, entry, transaction, "RepAcLink", "RepAcLinkId");
					dataBase.UpdateDataset(repAcLinkDS, entry, transaction, "RepAcLink", "RepAcLinkId");

					dataBase.UpdateDataForHO(repAcLinkDS,entry, transaction,"RepAcLink","RepAcLinkId");

					transaction.Commit();

					return true;
				}
			}
			catch(Exception e)
			{
				// The wrapped message keeps the original text with " [Updatefailure]" appended.
				throw new DALException(e.Message + " [Updatefailure]",e,repAcLinkDS);
			}
			finally
			{
				if (transaction != null)
					transaction.Dispose();
			}
		}

		public void fillByID(RepAcLinkDS repAcLinkDS, string repAcLinkID)
		{
			DataBase dataBase=new DataBase();

			using(IDbConnection cn = dataBase.GetConnection())
			{
				dataBase.FillDatasetByID(repAcLinkDS,cn,"RepAcLinkId",repAcLinkID);
			}
		}

		/// <summary>
		/// Returns the RepAcLinkDetID matching both ids, or an empty string when no row matches or
		/// the value is NULL.
		/// </summary>
		public string getIDbyAcMastID(string strAcMastID,string strAcHeadID)
		{
			string strSQL;
			object result;	
			strSQL=" SELECT RepAcLinkDetID From RepAcLinkDet where AcMastID='"+ sqlValue(strAcMastID)+"' and  AcHeadID='"+sqlValue(strAcHeadID)+"' and R=0 and T=0 ";
			DataBase dataBase=new DataBase();

			using(IDbConnection cn = dataBase.GetConnection())
			{
				result = dataBase.ExecuteScalar(cn,CommandType.Text,strSQL);
			}
			if (result != null && result!= System.DBNull.Value)
				return result.ToString();
			else return string.Empty;
		}

		/// <summary>
		/// Returns the RepAcLinkID for the account, or an empty string when no row matches or the
		/// value is NULL.
		/// </summary>
		public string getFactTableIDbyAcMastID(string strAcMastID)
		{
			string strSQL;
			object result;	
			strSQL=" SELECT RepAcLinkID From RepAcLink where AcMastID='"+ sqlValue(strAcMastID)+"' and R=0 and T=0 "; 
			DataBase dataBase=new DataBase();

			using(IDbConnection cn = dataBase.GetConnection())
			{
				result = dataBase.ExecuteScalar(cn,CommandType.Text,strSQL);
			}
			if (result != null && result!= System.DBNull.Value)
				return result.ToString();
			else return string.Empty;
		}

		public DataSet getRepAcLinkList(string strLinkAcID)
		{
			string strSQL;
			DataSet dSet;
			// Returns all columns, ordered by printorder.
			strSQL= " Select * FROM RepAcLink  "+Settings.dbNoLockString+" where AcMastID='"+sqlValue(strLinkAcID)+"' and R=0 and T=0 order by printorder"; 
			DataBase dataBase=new DataBase();

			using(IDbConnection cn = dataBase.GetConnection())
			{
				dSet=dataBase.ExecuteDataset(cn,CommandType.Text,strSQL); 
			}
			return dSet;
		}
		/// <summary>
		/// Only Edit writes. Any other entry value still prepares the dataset and commits an empty
		/// transaction.
		/// </summary>
		public void postOrder(DataSet repOrderDS, EntryEnum entry)
		{
			try
			{
				DataBase dataBase=new DataBase();
				dataBase.prepareDsForUpdationWithoutEDT(repOrderDS);
				using(IDbConnection connection = dataBase.GetConnection())
				{
					IDbTransaction transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);
					if(entry==EntryEnum.Edit)
					{
						dataBase.UpdateDataset(repOrderDS,entry,transaction);

					}
					transaction.Commit();
				}
			}
			catch(Exception e)
			{
				throw new DALException("Updataion failure",e,repOrderDS);
			}
		}
		public DataSet getDispNameListByAcMastID(string strAcMastID )
		{
			DataBase	dataBase =  new DataBase();
			string strSelect=" Select RepAcLinkID, DispName FROM RepAcLink  "+Settings.dbNoLockString+" where AcMastID='" + sqlValue(strAcMastID) + "' and R=0 and T=0 order by PrintOrder,DispName";
			DataSet dSet;

			using(IDbConnection	connection = dataBase.GetConnection())
			{
				dSet = dataBase.ExecuteDataset(connection,CommandType.Text, strSelect);
			}
			return dSet;
		}

		public string getRepAcLinkIDByAcMastID(string strAcMastID)
		{
			string strSQL;
			object result;	
			// Uses Top 1 under the same ordering as getDispNameListByAcMastID, so it returns the
			// first id of that list. Convert.ToString gives an empty string for null or DBNull.
			strSQL=" SELECT Top 1 RepAcLinkID From RepAcLink where AcMastID='"+ sqlValue(strAcMastID)+"' and R=0 and T=0 order by PrintOrder,DispName"; 
			DataBase dataBase=new DataBase();

			using(IDbConnection cn = dataBase.GetConnection())
			{
				result = dataBase.ExecuteScalar(cn,CommandType.Text,strSQL);
			}
				return Convert.ToString(result);
		}

		/// <summary>
		/// Doubles single quotes; null stays null.
		/// </summary>
		private static string sqlValue(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}
	
	}
}

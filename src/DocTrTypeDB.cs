/*
 * Looks up DocTrType rows. The two list queries append a caller-written predicate after fixed R
 * and T filters, and one of them also fixes Type = 2. The two single-ID queries quote the ID
 * through sqlEscape. Each call opens its own connection and returns the DataSet or scalar
 * directly.
 */
using System;
using System.Data;

namespace DataAccess
{
	#region Calss DocTrTypeDB
	public class DocTrTypeDB
	{
		#region Method getByDocEntityIDCondiString

		public DataSet getByDocEntityIDCondiString(string entityIDString)
		{
			string sqlCmd =
				"SELECT DocTrTypeID, Name, Pfix FROM DocTrType WHERE R = 0 AND T = 0 AND Type = 2  AND " + entityIDString;
			DataBase dataBase = new DataBase();
			DataSet ds;
			using (IDbConnection conn = dataBase.GetConnection())
			{
				ds = dataBase.ExecuteDataset(conn, CommandType.Text, sqlCmd);
			}
			return ds;		
		}
		#endregion

		#region Method getByCondi

		public DataSet getByCondi(string StrCondi)
		{
			string sqlCmd =
				"SELECT DocTrTypeID, Name, Pfix FROM DocTrType WHERE R = 0 AND T = 0 AND " + StrCondi ;
			DataBase dataBase = new DataBase();
			DataSet ds;
			using (IDbConnection conn = dataBase.GetConnection())
			{
				ds = dataBase.ExecuteDataset(conn, CommandType.Text, sqlCmd);
			}
			return ds;		
		}
		#endregion

		#region Method getNoID
		
		public string getNoID(string docTrTypeId)
		{
			string strSql =
				"SELECT NomastId FROM DocTrType WHERE DocTrType.R = 0 AND DocTrType.DocTrTypeId='" 
				+ sqlEscape(docTrTypeId) + "'";

			DataBase dataBase = new DataBase();
			object objNomastId ;
			using (IDbConnection conn = dataBase.GetConnection())
			{
				objNomastId = dataBase.ExecuteScalar(conn, CommandType.Text, strSql);
			}
			// A missing row yields an empty string; a DBNull NomastId also ends up empty because
			// DBNull.ToString returns an empty string.
			return objNomastId == null ? string.Empty : objNomastId.ToString();

		}
		#endregion

		#region Method getByID
		public DataSet getByID(string docTrTypeId)
		{
			// This query does not filter on R or T, so the row is returned whatever those flags
			// hold.
			string sqlCmd = "SELECT DocTrType.* from DocTrType where DocTrtype.DocTrTypeId ='" + sqlEscape(docTrTypeId) + "'";

			DataBase dataBase = new DataBase();
			DataSet ds;
			using (IDbConnection conn = dataBase.GetConnection())
			{
				ds = dataBase.ExecuteDataset(conn, CommandType.Text, sqlCmd);
			}
			return ds;
		}
		#endregion

		#region Method sqlEscape
		private static string sqlEscape(string value)
		{
			return (value == null) ? null : value.Replace("'", "''");
		}
		#endregion

	}
	#endregion
}

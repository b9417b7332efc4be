/*
 * Looks up the Fname of a live Source row (R and T both 0) by SourceId, doubling single quotes in
 * the id through escapeSql.
 */
using System;
using System.Data;
using Common;
using Common.Model;
using SmUtils;
namespace DataAccess
{
	/// <summary>
	/// Summary description for SourceDB.
	/// </summary>
	public class SourceDB
	{
		public SourceDB()
		{
		}
		#region getFname
		/// <summary>
		/// The scalar is cast to string, so null passes through as null, while a value that is not
		/// a string makes the cast throw.
		/// </summary>
		public string getFname(string sourceId)
		{
			DataBase database=new DataBase();
			string result;
			string cmdText="SELECT Source.Fname FROM Source WHERE (Source.R = 0) AND (Source.T = 0) AND SourceId ='"+escapeSql(sourceId)+"'";
			using (System.Data.IDbConnection connection = database.GetConnection())
			{
				result =  (string)database.ExecuteScalar(connection,CommandType.Text, cmdText);
			}
			return result;
		}
		#endregion

		private static string escapeSql(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}
	}
}

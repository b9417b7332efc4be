/*
 * Reads report query definitions from GQMast rows whose R and T are both 0. getQryMastList lists
 * the definitions for one report type. The four getters each return one text column (a query or
 * order string, in Q and Cr variants) for a single GQMastID, turning a missing row or NULL into an
 * empty string.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Common;


namespace DataAccess
{
	/// <summary>
	/// Reads stored report query definitions.
	/// </summary>
	public class QueryDB
	{
		#region QUERY
		public QueryDB()
		{
		}
		/// <summary>
		/// Matches GQRptMastID against reportType after quote-doubling it through sqlValue.
		/// </summary>
		public DataSet getQryMastList(string reportType)
		{
			DataBase dataBase = new DataBase();
			DataSet dsList;
			string strSQL=@"SELECT GQMastID,GQRptMastID,QueryFilename FROM GQMast where GQMast.R=0 and GQMast.T=0 and GQMast.GQRptMastID='"+sqlValue(reportType)+"'";

			using (IDbConnection	cn = dataBase.GetConnection())
			{
				dsList= dataBase.ExecuteDataset(cn,CommandType.Text,strSQL); 
				return dsList;
			}			
		}
		/// <summary>
		/// The scalar read is the first selected column, QQueryString; GQMastID is selected but
		/// never read. The cast expects the column to hold a string.
		/// </summary>
		public string getQryStrByID(string mastID)
		{
			DataBase dataBase = new DataBase();
			string strVal;
			object result;	
			string strSQL=@"SELECT QQueryString,GQMastID FROM GQMast where GQMast.R=0 and GQMast.T=0 and GQMast.GQMastID='"+sqlValue(mastID)+"'";

			using (IDbConnection	cn = dataBase.GetConnection())
			{
				result= dataBase.ExecuteScalar(cn,CommandType.Text,strSQL); 
				if(result==null||result==DBNull.Value)
					strVal = string.Empty;
				else
					strVal= (string)result; 
				return strVal;
			}			
		}
		/// <summary>
		/// Same lookup as getQryStrByID, but for CrQueryString.
		/// </summary>
		public string getCryQryStrByID(string mastID)
		{
			DataBase dataBase = new DataBase();
			string strVal;
			object result;	
			string strSQL=@"SELECT CrQueryString,GQMastID FROM GQMast where GQMast.R=0 and GQMast.T=0 and GQMast.GQMastID='"+sqlValue(mastID)+"'";

			using (IDbConnection	cn = dataBase.GetConnection())
			{
				result= dataBase.ExecuteScalar(cn,CommandType.Text,strSQL); 
				if(result==null||result==DBNull.Value)
					strVal = string.Empty;
				else
					strVal= (string)result; 
				return strVal;
			}			
		}
		/// <summary>
		/// Same lookup, for QOrderString.
		/// </summary>
		public string getOrderStrByID(string mastID)
		{
			DataBase dataBase = new DataBase();
			string strVal;
			object result;	
			string strSQL=@"SELECT QOrderString,GQMastID FROM GQMast where GQMast.R=0 and GQMast.T=0 and GQMast.GQMastID='"+sqlValue(mastID)+"'";

			using (IDbConnection	cn = dataBase.GetConnection())
			{
				result= dataBase.ExecuteScalar(cn,CommandType.Text,strSQL); 
				if(result==null||result==DBNull.Value)
					strVal = string.Empty;
				else
					 strVal= (string)result;
				return strVal;
			}			
		}

		/// <summary>
		/// Same lookup, for CrOrderString.
		/// </summary>
		public string getCryOrderStrByID(string mastID)
		{
			DataBase dataBase = new DataBase();
			string strVal;
			object result;	
			string strSQL=@"SELECT CrOrderString,GQMastID FROM GQMast where GQMast.R=0 and GQMast.T=0 and GQMast.GQMastID='"+sqlValue(mastID)+"'";

			using (IDbConnection	cn = dataBase.GetConnection())
			{
				result= dataBase.ExecuteScalar(cn,CommandType.Text,strSQL); 
				if(result==null||result==DBNull.Value)
					strVal = string.Empty;
				else
					strVal= (string)result; 
				return strVal;
			}			
		}
		#endregion

		/// <summary>
		/// Doubles single quotes for use in the quoted literal; null stays null.
		/// </summary>
		private static string sqlValue(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}
	}

}

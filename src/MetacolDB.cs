/*
 * Two read-only lookups on the Metacol table, each limited to rows with R and T both 0. One lists
 * the columns that belong to an AllMastId, and the other returns the field name, display name and
 * AllMastId of a single MetaColId.
 */
using System;
using System.Data;
using Common;
namespace DataAccess
{
	/// <summary>
	/// Summary description for Metacol.
	/// </summary>
	public class MetacolDB
	{
		public MetacolDB()
		{
		
		}
		public DataSet getMetacolList(string allmastID)
		{
			DataBase database  = new DataBase();
            string cmdString = "SELECT MetaColId, FieldName, DisplayName FROM Metacol WHERE (R = 0) AND (T = 0) AND AllMastId ='" + (allmastID ?? string.Empty).Replace("'", "''") + "'";
			DataSet ds;	
			using (IDbConnection cnn = database.GetConnection())
			{
				ds = database.ExecuteDataset(cnn, CommandType.Text, cmdString) ; ;
			}
			return ds;			
		}
        /// <summary>
        /// Single quotes in the id are doubled, and a null id is treated as an empty one.
        /// </summary>
        public DataSet getByMetaColId(string metaColID)
        {
            DataBase database = new DataBase();
            string cmdString = "SELECT  FieldName, DisplayName, AllMastId FROM Metacol WHERE (R = 0) AND (T = 0) AND MetaColId = '" + (metaColID ?? string.Empty).Replace("'", "''") + "'";
            DataSet ds;
            using (IDbConnection cnn = database.GetConnection())
            {
                ds = database.ExecuteDataset(cnn, CommandType.Text, cmdString); ;
            }
            return ds;
        }
	}
}

/*
 * Builds entity and group lists, and looks up single names, from the AllMast, Entity and AllAct
 * tables. Each call opens its own connection through DataBase. getAllPermissionAct picks one of
 * two queries by recorSourceFor and rewrites the caller's filter onto qualified column names. The
 * name lookups escape their id and read a single scalar value.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Common;

namespace DataAccess
{
	public class AllPermissionDB
	{
		public AllPermissionDB()
		{
		}
	
		public DataSet getAllPermissionAct(string fromTable, string selectCondi, string recorSourceFor)
		{
            DataBase objData = new DataBase();
            DataSet ds;
            string strSQL = string.Empty;
            
			// An empty or null filter becomes 1=1, so the WHERE and AND text around it stays
			// valid.
			if(selectCondi==null || selectCondi==string.Empty)
			{ 
				selectCondi = "1=1";
			}
			else
			{
				// Each step lowercases the whole condition before replacing, literals included;
				// for example, EntityId='E1' ends up as allmast.entityid='e1'.
				selectCondi = selectCondi.ToLower().Replace("entityid","AllMast.EntityId");
                selectCondi = selectCondi.ToLower().Replace("name", "Entity.Name");
                selectCondi = selectCondi.ToLower().Replace("softwareidlist", "Entity.SoftwareIdList");
            }

			// The match ignores case; any value other than allact or allmast leaves strSQL empty.
			if(recorSourceFor.ToLower() == "allact")
			{
                strSQL = "Select AllMast.EntityId,Entity.Name From AllMast ";
                strSQL += " Inner Join Entity  on AllMast.EntityID=Entity.EntityID ";
				strSQL += "  where "+selectCondi+" And AllMast.T=0 and AllMast.R=0 group BY AllMast.EntityId,Entity.Name Order By Entity.Name" ;
			}
			else if(recorSourceFor.ToLower()  == "allmast")
			{
				// fromTable is inserted as given, and the select and order refer to AllMast
				// columns.
				strSQL = "select AllMast.AllMastId,AllMast.Name from "+ fromTable +" where R=0 and T=0 and type=2 and " + selectCondi + "  order by  AllMast.Name";
			}

            using (IDbConnection dataConnection = objData.GetConnection())
            {

                ds = objData.ExecuteDataset(dataConnection, System.Data.CommandType.Text, strSQL);
                return ds;
            }
		}

        public string getNameByAllActId(string allActId)
        {
            DataBase objData = new DataBase();

            // Name is listed first because only the first column of the first row is returned.
            string strSql = "SELECT Name,AllActId FROM AllAct  " + Settings.dbNoLockString + "   WHERE R=0 AND T=0 AND AllActId='" + escapeQuotes(allActId) + "' ";

            using (IDbConnection dataConnection = objData.GetConnection())
            {
                return (string)objData.ExecuteScalar(dataConnection, System.Data.CommandType.Text, strSql);
            }
        }

        public string getNameByAllMastId(string allMastId)
        {
            DataBase objData = new DataBase();

            string strSql = "SELECT Name,AllMastId FROM AllMast  " + Settings.dbNoLockString + "  WHERE R=0 AND T=0 AND AllMastId='" + escapeQuotes(allMastId) + "' ";
            using (IDbConnection dataConnection = objData.GetConnection())
            {
                return (string)objData.ExecuteScalar(dataConnection, System.Data.CommandType.Text, strSql);
            }
        }

        private static string escapeQuotes(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
     }
}

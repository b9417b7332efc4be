/*
 * Checks whether a script name already has a row with R and T both zero in the OneTimeScript
 * table, using a count query.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;

using Common;

namespace DataAccess
{
    public class OneTimeScriptDB
    {
        public bool isScriptUpdated(string scriptFileName)
        {
            string strsqlqpart = "SELECT COUNT(*) AS TotRec FROM " +
                " OneTimeScript " +
                " WHERE R = 0 AND T = 0 AND ScriptName = '"+ escapeQuotes(scriptFileName) +"'";
            int count;
            DataBase database = new DataBase();
            using (IDbConnection con = database.GetConnection())
            {
                // The cast expects COUNT(*) to come back as an int.
                count = (int)(database.ExecuteScalar(con, CommandType.Text, strsqlqpart));
            }
            return (count > 0 ? true : false);
        }

        private static string escapeQuotes(string value)
        {
            // Doubling each single quote keeps a name such as O'Neil.sql (sent as O''Neil.sql)
            // inside the quoted SQL literal.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}

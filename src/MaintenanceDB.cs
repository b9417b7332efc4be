using System.Data;
using Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Data.Sql;
using System.Data.SqlClient;
using Microsoft.SqlServer.Management.Smo;
using System;

namespace DataAccess
{
    /// <summary>
    /// This class is used for all the Maintenance Database operations
    /// </summary>
    public class MaintenanceDB
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public MaintenanceDB()
        {
        }

        /// <summary>
        /// This method sets the indexes for all the tables in the DB. This makes all the select commands faster. But it will make all the updates slower.
        /// So after the packages are imported do executre this reorganize and setIndexes
        /// </summary>
        public void reorganizeandreindex()
        {
            DataBase dbase = new DataBase();
            using (IDbConnection conn = dbase.GetConnection())
            {
                dbase.ExecuteNonQuery(conn, CommandType.StoredProcedure, "ReorganizeAndSetIndex");
            }
        }

        /// <summary>
        /// This Method is to clean the Back log
        /// </summary>
        /// <param name="filterConditions"></param>
        public void cleanBackLog(string filterConditions)
        {
            string sql;
            // filterConditions is taken as raw SQL and must be a complete, non-empty predicate; it
            // alone decides which backlog rows are deleted.
            sql = "DELETE FROM backlog where " + filterConditions;
            DataBase dbase = new DataBase();
            IDbConnection conn = dbase.GetConnection();
            try
            {
                // When IsPDataInSameDB is 0, backlog lives in a sibling database named with the
                // "_P" suffix, e.g. "Shop" becomes "Shop_P"; the switch must happen before the
                // DELETE runs.
                if (Settings.softwareInfo.IsPDataInSameDB == 0) conn.ChangeDatabase(conn.Database + "_P");
                dbase.ExecuteNonQuery(conn, CommandType.Text, sql);
            }
            finally
            {
                // Disposed in finally so the connection is released whether ChangeDatabase or the
                // DELETE fails.
                if (conn != null) conn.Dispose();
            }
        }

        /// <summary>
        /// This method fixes all the item count, qty01 in the item master . For all the items an inventory query is made. So it is slow.  
        /// </summary>
        public void resetCurItem()
        {
            DataBase dbase = new DataBase();
            DbCommand cmd = dbase.getStoredProcCommand("sp_Rebuild_CurItem");
            cmd.CommandType = CommandType.StoredProcedure;
            // CommandTimeout is in seconds: 9000 s is 2.5 hours, set because an inventory query
            // runs for every item.
            cmd.CommandTimeout = 9000;
            using (IDbConnection conn = dbase.GetConnection())
            {

                dbase.ExecuteNonQuery(conn, cmd);
            }
        }

        /// <summary>
        /// This method called for rebuilding voucher
        /// </summary>
        public void rebuildVoucher()
        {
            DataBase dbase = new DataBase();
            DbCommand cmd = dbase.getStoredProcCommand("RebuildVoucher");
            cmd.CommandType = CommandType.StoredProcedure;
            // 50000 seconds is about 13.9 hours, so a long rebuild is not cut off by the client.
            cmd.CommandTimeout = 50000;
            using (IDbConnection conn = dbase.GetConnection())
            {

                dbase.ExecuteNonQuery(conn, cmd);
            }
        }

        /// <summary>
        /// This method called for rebuilding inventory
        /// </summary>
        public void rebuildInventory()
        {
            DataBase dbase = new DataBase();
            DbCommand cmd = dbase.getStoredProcCommand("RebuildInventory");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandTimeout = 50000;
            using (IDbConnection conn = dbase.GetConnection())
            {

                dbase.ExecuteNonQuery(conn, cmd);
            }
        }

        /// <summary>
        /// This method called for Repaire DB
        /// </summary>
        public void repaireDB()
        {
            DataBase dbase = new DataBase();
            DbCommand cmd = dbase.getStoredProcCommand("RepaireDB");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandTimeout = 50000;
            using (IDbConnection conn = dbase.GetConnection())
            {

                dbase.ExecuteNonQuery(conn, cmd);
            }
        }

        /// <summary>
        /// This method deletes the ItRefMast entries of batch items if there is no trans for that batch number
        /// </summary>
        public void clearUnUsedBatch()
        {
            string sql;
            // Only ItRefMast rows of items with isbatch = 1 and no matching ItRefDet row are
            // deleted. If itrefdet holds any NULL itrefmastid, NOT IN matches nothing and no row
            // is deleted.
            sql = "DELETE FROM ITREFMAST WHERE itRefMastId IN (SELECT ItRefMast.itRefMastId FROM ItMast INNER JOIN  ItRefMast ON ItMast.ItMastID = ItRefMast.Itmastid and itmast.isbatch = 1 where  itrefmastid not in(select itrefmastid from itrefdet))";
            DataBase dbase = new DataBase();
            using (IDbConnection conn = dbase.GetConnection())
            {
                dbase.ExecuteNonQuery(conn, CommandType.Text, sql);
            }
        }

        /// <summary>
        /// this method rebuilds the account tree
        /// </summary>
        public void rebuildAcTree()
        {
            DataBase dbase = new DataBase();
            using (IDbConnection conn = dbase.GetConnection())
            {
                dbase.ExecuteNonQuery(conn, CommandType.StoredProcedure, "GenerateAcTree");
            }
        }

        /// <summary>
        /// This method Build all the tables
        /// </summary>
        public void rebuildAllTree()
        {
            DataBase dbase = new DataBase();
            using (IDbConnection conn = dbase.GetConnection())
            {
                dbase.ExecuteNonQuery(conn, CommandType.StoredProcedure, "GenerateAllTree");
            }
        }

        /// <summary>
        /// This method returns the database for the data source name configured.
        /// </summary>
        /// <returns></returns>
        public string getDataBaseList()
        {
            DataBase dbase = new DataBase();
            string dbaseNames = string.Empty;
            //Get the configured data server name.
            String dataSourceName = dbase.getDataSourceName();
            //Create an instance of the server.
            Server srv = new Server(dataSourceName);
            //Loop through each database
            foreach (Microsoft.SqlServer.Management.Smo.Database database in srv.Databases)
            {
                dbaseNames = dbaseNames + "," + database.Name;
            }
            // Substring(1) drops the leading comma, e.g. ",master,Shop" becomes "master,Shop".
            // With no databases the string is empty and Substring(1) throws
            // ArgumentOutOfRangeException.
            dbaseNames = dbaseNames.Substring(1);
            return dbaseNames;
        }

        /// <summary>
        /// This function is used to delete all the records which had deletion records integer (R) as true
        /// </summary>
        public void deleteDeletedRecords()
        {
            DataBase dbase = new DataBase();
            using (IDbConnection conn = dbase.GetConnection())
            {
                dbase.ExecuteNonQuery(conn, CommandType.StoredProcedure, "deletDeletedRecords");
            }
        }
    }
}

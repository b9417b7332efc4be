/*
 * Saves and reads export definitions kept in IntExportMast, with their column rows in
 * IntExportDet. post prepares the typed DataSet, then runs tracking, the main update and the
 * head-office update inside one ReadCommitted transaction. Before saving, it copies the master's
 * Name into the log row. The read methods each open a short-lived connection and filter on R=0 and
 * T=0.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;

using Common;


namespace DataAccess
{
    /// <summary>
    /// Data access for interop data export definitions.
    /// </summary>
    public class InteropDataExportDB
    {
        /// <param name="ds"></param>
        /// <param name="entry"></param>
        /// <returns></returns>
        public bool post(Common.InteropDataExportDS ds, Common.EntryEnum entry)
        {
            // The steps run in a fixed order: preparation happens before any connection is opened,
            // the log text is set before UpdateDataset, and Commit runs only after all three
            // writes succeed. If any step fails, nothing is committed.
            DataBase db = new DataBase();
            IDbTransaction tran = null;
            try
            {
                db.prepareDsForUpdation(ds, "IntExportMast", entry);
                using (IDbConnection cnn = db.GetConnection())
                {
                    tran = cnn.BeginTransaction(IsolationLevel.ReadCommitted);
                    db.TrackUpdate(ds, entry, tran, "IntExportMast", "IntExportMastId");
                    // Both LogMast and IntExportMast must already hold at least one row; only the
                    // first master row's Name is copied into the first log row.
                    ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["IntExportMast"].Rows[0]["Name"];
                    db.UpdateDataset(ds, entry, tran, "IntExportMast", "IntExportMastId");
                    db.UpdateDataForHO(ds, entry, tran, "IntExportMast", "IntExportMastId");
                    tran.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any failure reaches the caller after the finally block has disposed the
                // uncommitted transaction.
                throw ex;
            }
            finally
            {
                // The transaction is disposed here, after the using block has already disposed its
                // connection.
                if (tran != null) tran.Dispose();
            }
        }
        /// <summary>
        /// This method is used to get the list of export masters
        /// </summary>                                       
        public DataSet getExportMasterList()
        {
            string strSql;
            DataSet ds;
            strSql
                     = " SELECT IntExportMastID, Name from IntExportMast where IntExportMast.R =0 and IntExportMast.T = 0 ";
            DataBase db = new DataBase();
            using (IDbConnection cnn = db.GetConnection())
            {
                ds = db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return ds;
        }
        /// <summary>		
        /// This method is used to get an export master by its id
        /// </summary>
        public DataSet getExportMasterListByID(string exportMastID)
        {
            string strSql;
            DataSet ds;
            strSql = "SELECT * FROM IntExportMast WHERE R=0 AND T=0 AND IntExportMastID ='"
                + EscapeSql(exportMastID) + "'";
            DataBase db = new DataBase();
            using (IDbConnection cnn = db.GetConnection())
            {
                ds = db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return ds;
        }
        /// <summary>		
        /// This method is used to get the export details of an export master
        /// </summary>
        public DataSet getExportMapDetList(string exportMapMastID)
        {
            string strSql;
            DataSet ds;
            // Detail rows come back sorted by ColOrder, so column order follows that value rather
            // than the order of insertion.
            strSql = "SELECT * FROM IntExportDet WHERE R=0 AND T=0 and IntExportMastID='"
                + EscapeSql(exportMapMastID) + "' order by ColOrder";
            DataBase db = new DataBase();
            using (IDbConnection cnn = db.GetConnection())
            {
                ds = db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return ds;
        }
        /// <summary>
        /// This method is used to set value in Dataset
        /// </summary>
        public void fillByID(Common.InteropDataExportDS ds, string exportMapMastID)
        {
            DataBase db = new DataBase();
            using (IDbConnection cnn = db.GetConnection())
            {
                // The rows to load are selected by matching the IntExportMastID key against
                // exportMapMastID.
                db.FillDatasetByID(ds, cnn, "IntExportMastID", exportMapMastID);
            }
        }

        /// <summary>
        /// Doubles single quotes; for example, A'B becomes A''B. A null value stays null and is
        /// concatenated as nothing.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}

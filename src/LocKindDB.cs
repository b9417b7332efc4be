using System;
using System.Data;
using Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace DataAccess
{
    /// <summary>
    /// This class is used for all the LocKind related MetaData
    /// </summary>
    public class LocKindDB
    {
        /// <summary>
        /// Defoult Contructor
        /// </summary>
        public LocKindDB()
        {
        }

        /// <summary>
        /// This method is to Fill the LocKind by ID
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="KindId"></param>
        public void fillByID(KindDS ds, string KindId)
        {
            DataBase dbase = new DataBase();
            using (IDbConnection conn = dbase.GetConnection())
            {
                dbase.FillDatasetByID(ds, conn, "locKindId", KindId);
            }
        }

        /// <summary>
        /// Replaces the row's TNo with a new number from TranDB.getTranNo()
        /// </summary>
        /// <param name="ds"></param>
        private void replanceTranNo(KindDS ds)
        {
            string TnNo = TranDB.getTranNo();
            DataRow drow = ds.Tables["LocKind"].Rows[0];
            drow["TNo"] = TnNo;
        }

        /// <summary>
        /// This method is used to post LocKind
        /// </summary>
        /// <param name="ds">LocKindDS Object</param>
        /// <param name="entry">Entry</param>
        /// <returns>Status</returns>
        public bool post(KindDS ds, EntryEnum entry)
        {
            try
            {
                DataBase dbase = new DataBase();
                dbase.prepareDsForUpdation(ds, "LocKind", entry); //to prepare the dataset for updation

                using (IDbConnection conn = dbase.GetConnection())
                {
                    //Open the connection and the transaction and pass the trans object to the updateDataset method
                    IDbTransaction trans = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                    dbase.TrackUpdate(ds, entry, trans, "LocKind", "locKindId");
                    // LogDesc is copied from the LocKind row's Name after TrackUpdate and before
                    // UpdateDataset, so both LogMast and LocKind must hold at least one row here.
                    // "locKind" still finds the "LocKind" table because DataTableCollection falls
                    // back to a case-insensitive match when only one table fits.
                    ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["locKind"].Rows[0]["Name"];
                    dbase.UpdateDataset(ds, entry, trans, "locKind", "locKindId");
                    dbase.UpdateDataForHO(ds, entry, trans, "locKind", "locKindId");
                    // Commit is reached only when all three writes succeed; any exception skips it
                    // and is rethrown as DALException carrying the dataset.
                    trans.Commit();
                    return true;
                }
            }
            catch (Exception excep)
            {
                throw new DALException(excep.Message + " [Updatefailure]", excep, ds);
            }
        }

        /// <summary>
        /// This function is used to get the datset by ID
        /// </summary>
        /// <param name="kindId"></param>
        /// <returns></returns>
        public DataSet getentityproperty(string kindId)
        {
            DataBase dbase = new DataBase();
            string sql;
            // Only rows with T = 0 and R = 0 are returned, matched on the escaped id.
            sql = "SELECT locKind.locKindId,locKind.MId FROM locKind  " + Settings.dbNoLockString + " WHERE (locKind.T = 0) AND (locKind.R = 0) AND locKind.locKindId='" + escapeSql(kindId) + "'";
            using (IDbConnection conn = dbase.GetConnection())
            {
                return dbase.ExecuteDataset(conn, CommandType.Text, sql);
            }
        }

        /// <summary>
        /// This function is used to get the Entity List By condition
        /// </summary>
        /// <param name="condiString"></param>
        /// <returns></returns>
        public DataSet getKindListByCondi(string condiString)
        {
            DataBase dbase = new DataBase();
            string sql;
            // condiString is appended as raw SQL after "AND", so it must be a complete, non-empty
            // predicate with its own quoting.
            sql = "SELECT locKindId,Name,T FROM locKind  " + Settings.dbNoLockString + "  WHERE  (R = 0) "+" AND " + condiString + " ORDER BY Name";
            using (IDbConnection conn = dbase.GetConnection())
            {
                return dbase.ExecuteDataset(conn, CommandType.Text, sql);
            }
        }

        /// <summary>
        /// This function is used to escape a value written into a sql string
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string escapeSql(string value)
        {
            // Doubles each single quote so the value stays inside its quoted literal, e.g. O'Neil
            // becomes O''Neil; a null value yields an empty string rather than throwing.
            return value == null ? string.Empty : value.Replace("'", "''");
        }
    }
}

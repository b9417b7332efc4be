/*
 * Reads and saves report master rows in the GQRptMast table through the shared DataBase helper.
 * Saving runs in a fixed order. A new entry first gets a fresh number from TranDB stamped into its
 * first row. The data set is then prepared, and tracking, the update and the head-office copy all
 * run on one ReadCommitted transaction that is committed only after all three return. Each lookup
 * opens its own connection and returns its DataSet or scalar after the using block has closed it.
 * Lookups that take string arguments double single quotes through escapeSql.
 */
using System;
using System.Data;
using Common;
namespace DataAccess
{
    /// <summary>
    /// Summary description for ReportDB.
    /// </summary>
    public class ReportDB
    {
        public ReportDB()
        {
        }
        #region post
        /// <summary>
        /// Returns true once the commit succeeds. Any exception, including one from numbering or
        /// preparation, is wrapped in a DALException that carries the data set and whose message
        /// ends with " [Updatefailure]". Only EntryEnum.New gets a new number; other entries keep
        /// the tno already in the row.
        /// </summary>
        public bool post(ReportDS ds, EntryEnum entry)
        {
            DataBase database = null;
            try
            {
                database = new DataBase();
                if (entry == EntryEnum.New)
                {
                    // Runs before preparation and before the connection opens, so the new number
                    // is already in the row when the data set is prepared and written.
                    replanceTranNo(ds);
                }
                database.prepareDsForUpdation(ds, "GQRptMast", entry);
                using (System.Data.IDbConnection connection = database.GetConnection())
                {
                    // The three writes below share this transaction. If any of them throws, Commit
                    // is never reached and control goes to the catch block.
                    System.Data.IDbTransaction transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);

                    database.TrackUpdate(ds, entry, transaction, "GQRptMast", "GQRptMastId");
                    database.UpdateDataset(ds, entry, transaction, "GQRptMast", "GQRptMastId");
                    database.UpdateDataForHO(ds, entry, transaction, "GQRptMast", "GQRptMastId");
                    transaction.Commit();
                }
                return true;
            }
            catch (Exception ex)
            {
                throw new DALException(ex.Message + " [Updatefailure]", ex, ds);
            }
        }
        #endregion
        #region fillByID
        /// <summary>
        /// Fills the caller's data set in place with the rows whose GQRptMastId key matches
        /// reportId; nothing is returned.
        /// </summary>
        public void fillByID(ReportDS ds, string reportId)
        {
            DataBase database = new DataBase();
            using (System.Data.IDbConnection connection = database.GetConnection())
            {
                database.FillDatasetByID(ds, connection, "GQRptMastId", reportId);
            }
        }
        #endregion fillByID
        #region 替换数据里面的TranNo
        /// <summary>
        /// Takes one number from TranDB.getTranNo and writes it into the tno column of the first
        /// GQRptMast row only. The table must hold at least one row, otherwise Rows[0] throws.
        /// </summary>
        private void replanceTranNo(ReportDS ds)
        {
            string strTranNo = string.Empty;
            strTranNo = TranDB.getTranNo();
            System.Data.DataRow dr = ds.Tables["GQRptMast"].Rows[0];
            dr["tno"] = strTranNo;
        }
        #endregion (替换数据里面的TranNo)
        #region GetRPTMASTLIST
        /// <summary>
        /// Lists the id and name of reports whose R and T columns are both 0.
        /// </summary>
        public DataSet getRptMastList()
        {
            DataBase database = new DataBase();
            DataSet ds;
            string cmdText = "SELECT GQRptMastID,ReportName FROM GQRptMast where GQRptMast.R=0 and GQRptMast.T=0";
            using (System.Data.IDbConnection connection = database.GetConnection())
            {
                ds = database.ExecuteDataset(connection, CommandType.Text, cmdText);
            }
            return ds;
        }
        /// <summary>
        /// Gives the same list as the overload above but matches T against the argument, so
        /// getRptMastList(0) returns the same rows as the parameterless version.
        /// </summary>
        public DataSet getRptMastList(int T)
        {
            DataBase database = new DataBase();
            DataSet ds;
            // T is an int, so it enters the SQL as plain digits; for example, 3 produces
            // "GQRptMast.T=3".
            string cmdText = "SELECT GQRptMastID,ReportName FROM GQRptMast where GQRptMast.R=0 and GQRptMast.T=" + T;
            using (System.Data.IDbConnection connection = database.GetConnection())
            {
                ds = database.ExecuteDataset(connection, CommandType.Text, cmdText);
            }
            return ds;
        }
        #endregion GetRPTMASTLIST
        #region GetTblList
        /// <summary>
        /// Lists the id, name and alias of GQTblMast rows whose R and T are both 0.
        /// </summary>
        public DataSet getTblList()
        {
            DataBase database = new DataBase();
            DataSet ds;
            string cmdText = "SELECT GQTblMastID,TableName,Alias FROM GQTblMast where GQTblMast.R=0 and GQTblMast.T=0";
            using (System.Data.IDbConnection connection = database.GetConnection())
            {
                ds = database.ExecuteDataset(connection, CommandType.Text, cmdText);
            }
            return ds;
        }
        #endregion GetTblList
        #region GetByName
        /// <summary>
        /// The first selected column is GQRptMastID, so the scalar returned is the id of the report
        /// with that exact name, not the name itself; the cast requires that value to be a string
        /// or null.
        /// </summary>
        public string getByName(string name)
        {
            DataBase database = new DataBase();
            // With the quotes doubled, a name such as it's is written into the literal as 'it''s'.
            string cmdText = "SELECT GQRptMastID,ReportName FROM GQRptMast where GQRptMast.R=0 and GQRptMast.T=0 AND GQRptMast.ReportName='" + escapeSql(name) + "'";
            string result;
            using (System.Data.IDbConnection connection = database.GetConnection())
            {
                result = (string)database.ExecuteScalar(connection, CommandType.Text, cmdText);
            }
            return result;
        }
        #endregion GetByName

        #region Get Master Property
        /// <summary>
        /// Returns a DataSet holding the mid column of the given report, limited to rows whose R
        /// and T are 0.
        /// </summary>
        public DataSet getentityproperty(string gQRptMastId)
        {
            DataBase db = new DataBase();
            string strSql = "SELECT GQRptMast.mid FROM GQRptMast WHERE (GQRptMast.R = 0) AND (GQRptMast.T = 0) AND GQRptMast.GQRptMastId='" + escapeSql(gQRptMastId) + "'";
            DataSet ds;
            using (System.Data.IDbConnection connection = db.GetConnection())
            {
                ds = db.ExecuteDataset(connection, CommandType.Text, strSql);
            }
            return ds;
        }
        #endregion Get Master Property

        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' SQL literal; null is
        /// returned as null.
        /// </summary>
        private static string escapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}

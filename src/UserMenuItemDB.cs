using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Common;
using System.Security.Cryptography;

namespace DataAccess
{
    /// <summary>
    /// Data access for UserMenuItemDS. Saves to the AppUser table and reads menu, permission and
    /// code lists. Every method opens its own connection and disposes it before returning.
    /// </summary>
    public class UserMenuItemDB
    {
        #region constructor
        public UserMenuItemDB()
        {
        }
        #endregion

        #region post Method
        /// <summary>
        /// post userMenuItemDS data to AppUser Table.
        /// </summary>
        /// <param name="userMenuItemDS">UserMenuItemDS userMenuItemDS data object</param>
        /// <param name="entry">EntryEnum entry to determine, whether is new,update or delete entry</param>
        /// <returns></returns>
        public bool post(UserMenuItemDS userMenuItemDS, EntryEnum entry)
        {
            DataBase db = new DataBase();
            
            try
            {
                if (entry == EntryEnum.New)
                {
                    // Only new entries get a server-issued tran number. Updates and deletes keep
                    // the one already on the row. This runs before the connection is opened, so
                    // the number is taken outside the save transaction.
                    replanceTranNo(userMenuItemDS); // TranNo is foreignKey and used for transaction tracking
                }

                db.prepareDsForUpdation(userMenuItemDS, "AppUser", entry);
                    

                // Use the Using block for the SQLConnection object so that it is disposed and
                // removed form the connection pool.
                using (IDbConnection currConn = db.GetConnection())  // open connection
                {
                    //Start Transaction
                    IDbTransaction tran = currConn.BeginTransaction(IsolationLevel.ReadCommitted);

                    db.TrackUpdate(userMenuItemDS, entry, tran, "AppUser", "AppUserID");
                    // The guard keeps Rows[0] from throwing when TrackUpdate leaves LogMast empty.
                    // AppUser still needs at least one row here.
                    if (userMenuItemDS.Tables["LogMast"].Rows.Count > 0)
                    {
                        // The log description is the user name from the first AppUser row. It is
                        // set after TrackUpdate fills LogMast and before the dataset is written.
                        userMenuItemDS.Tables["LogMast"].Rows[0]["LogDesc"] = userMenuItemDS.Tables["AppUser"].Rows[0]["AppUserName"];
                        // actually every Table should have a compulsory Desc(NAME) column
                        // this code is not generalised
                    }
                    // TrackUpdate, UpdateDataset and UpdateDataForHO all share one transaction. If
                    // any of them throws, Commit is never reached.
                    db.UpdateDataset(userMenuItemDS, entry, tran, "AppUser", "AppUserID");

                    // This method call is for updating data from local Server to HO. 
                    // userMenuItemDS: current dataset which is being updated to database. 
                    // entry         : entry type ( Newentry, Update, or delete).
                    // tran          : SqlTransaction object which is used for updations.
                    // "AppUser"     : primarytable name which is used for updations.
                    // "AppUserID"   : foreignkey name which gets updated once data is reflected in HO.
                    db.UpdateDataForHO(userMenuItemDS, entry, tran, "AppUser", "AppUserID");

                    // Commit only after the HO update has also succeeded, so the local write and
                    // the HO write land together.
                    tran.Commit();  // SUCCESSFUL UPDATES, NOW COMMIT IT

                    return true;

                }// connection will disposed here
            }
            catch (Exception ex)
            {
                // Every failure is rethrown as DALException. The original is kept as the inner
                // exception, " [Updatefailure]" is appended to the message, and the dataset is
                // attached.
                throw new DALException(ex.Message + " [Updatefailure]", ex, userMenuItemDS);
            }
        }
        #endregion

        #region New Fill Methods



        /// <summary>
        /// fill the userMenuItemDS data by AppUser ID.
        /// </summary>
        /// <param name="userMenuItemDS">UserMenuItemDS userMenuItemDS</param>
        /// <param name="appUserId">AppUser ID</param>
        public void fillByID(UserMenuItemDS userMenuItemDS, string appUserId)
        {
            DataBase db = new DataBase();

            using (IDbConnection conn = db.GetConnection())
            {
                db.FillDatasetByID(userMenuItemDS, conn, "AppUserID", appUserId);
            }
        }


        #endregion


        /// <summary>
        /// replace AppUser tranNo with Server Generated TranNo
        /// </summary>
        /// <param name="userMenuItemDS">UserMenuItemDS data object.</param>
        private void replanceTranNo(UserMenuItemDS userMenuItemDS)
        {
            // Precondition: AppUser has at least one row, or Rows[0] throws. Only the first row
            // receives the tran number.
            string strTranNo = TranDB.getTranNo();
            DataRow dr = userMenuItemDS.Tables["AppUser"].Rows[0];
            dr["tno"] = strTranNo;
        }

        /// <summary>
        /// Both values go in as stored procedure parameters, not as SQL text.
        /// </summary>
        public DataSet getAdminMenuItem(string rightsFor, string softwareId)
        {
            string strSQL;
            DataSet ds;
            DataBase db = new DataBase();
            // The connection is opened before the try. If GetConnection throws there is nothing to
            // dispose; otherwise the finally disposes it on both return and throw.
            IDbConnection currConn = db.GetConnection();
            try
            {
                strSQL = "GetMenuListOrderByType";
                DbCommand dbCommand = db.getStoredProcCommand(strSQL);
                dbCommand.CommandType = CommandType.StoredProcedure;
                db.addInParameter(dbCommand, "@RightsFor", DbType.String, rightsFor);
                db.addInParameter(dbCommand, "@SoftwareId", DbType.String, softwareId);
                ds = db.ExecuteDataset(currConn, dbCommand);
                return ds;
            }
            finally
            {
                if (currConn != null)
                    currConn.Dispose();
            }

        }

        //Get The Allow Deny
        public DataSet getYesNoDeny()
        {
            DataBase db = new DataBase();
            DataSet ds;
            string strSQL;
            // Fixed query with no input. Rows come back ordered by IntCode.
            strSQL = "SELECT IntCode,PLCodeName,PLCode FROM PLCodeMast WHERE PLEntityId='#YESNODENY' AND type=2 ORDER BY IntCode";
            IDbConnection currConn = db.GetConnection();
            try
            {
                ds = db.ExecuteDataset(currConn, CommandType.Text, strSQL);
                return ds;
            }
            finally
            {
                if (currConn != null)
                    currConn.Dispose();
            }
        }

        //Get UserRole
        public DataSet getUserRoleByAppUserID(string appUserid)
        {
            DataBase db = new DataBase();
            DataSet ds = null;
            using (IDbConnection currConn = db.GetConnection())
            {
                DbCommand dbCommand = db.getStoredProcCommand("GetPermissionByAppUserID");
                dbCommand.CommandType = CommandType.StoredProcedure;
                db.addInParameter(dbCommand, "@appUserID", DbType.String, appUserid);
                // The menu item and rights filters are sent as null; only the user id is given a
                // value.
                db.addInParameter(dbCommand, "@menuItemId", DbType.String, null);
                db.addInParameter(dbCommand, "@rightsfor", DbType.String, null);
                try
                {
                    ds = db.ExecuteDataset(currConn, dbCommand);
                }
                catch (Exception ex)
                {
                    string chk;
                    chk = ex.Message.ToString();
                }
                // Stays null when ExecuteDataset threw, so callers must handle a null DataSet.
                return ds;
            }
        }

        //Get ItemUser By appUserid
        public DataSet getUserMenuItemByAppUserID(string appUserid)
        {
            DataBase db = new DataBase();
            DataSet ds;
            string strSQL;
            // quoteValue doubles single quotes, so O'Neil is sent as 'O''Neil'. Only rows with R=0
            // and T=0 are returned.
            strSQL = "SELECT UserMID,MenuItemId,RolemastID,Type,MISelect,MIDelete,MIInsert,MIModify,MIPrint,MIViewAdv" +
                         " FROM UserM WHERE AppUserID='" + quoteValue(appUserid) + "' and R=0 and T=0";


          IDbConnection currConn = db.GetConnection();
            try
            {
                ds = db.ExecuteDataset(currConn, CommandType.Text, strSQL);
                return ds;
            }
            finally
            {
                if (currConn != null)
                    currConn.Dispose();
            }
        }

        /// <summary>
        /// To check if the userName is already exists 
        /// </summary>
        /// <param name="userName">string</param>
        /// <returns></returns>
        public string getByUserName(string userName)
        {
            DataBase db = new DataBase();
            string strSql;

            strSql = "SELECT AppUserID,AppUserName FROM AppUser where AppUser.R=0 and AppUser.T=0 and AppUser.AppUserName='" +
             quoteValue(userName) + "' ";

            string strAppUserID;
            using (IDbConnection currConn = db.GetConnection())
            {
                // ExecuteScalar yields the first column of the first row, here AppUserID, or null
                // when no user matches. The cast requires that column to hold a string.
                strAppUserID = (string)db.ExecuteScalar(
                    currConn, CommandType.Text, strSql);
            }
            return strAppUserID;
        }

        /// <summary>
        /// Doubles single quotes so that a value can be placed inside a SQL string literal.
        /// </summary>
        /// <param name="value">string value</param>
        /// <returns>string safe for a quoted literal</returns>
        private static string quoteValue(string value)
        {
            // Example: it's becomes it''s. Null stays null, and when concatenated into the SQL it
            // becomes an empty literal ''.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}

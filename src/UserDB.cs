/*
 * Reads and writes application user records and the role, rule-set, permission and menu data tied
 * to them. Queries are built as text or as stored-procedure calls and run through a DataBase
 * helper that supplies the connection. Methods that reach the database create their own DataBase
 * and connection per call, so nothing is kept between calls; the private name check reuses the
 * caller's DataBase and transaction. Only post and postEntryMode open a transaction, so the
 * duplicate-name check and the dataset writes commit together or not at all. Quoted values pass
 * through Escape before being spliced into SQL, while caller-supplied condition strings are
 * appended as given.
 */
using System;
using Common;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.SqlClient;

namespace DataAccess
{
    /// <summary>
    /// Holds no fields, so any instance can serve any number of calls.
    /// </summary>
    public class UserDB
    {
        public UserDB() { }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a single-quoted SQL literal, e.g.
        /// O'Neil becomes O''Neil. A null input comes back as null, and C# string concatenation
        /// turns that into nothing, so the literal becomes ''.
        /// </summary>
        private static string Escape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Saves a user dataset inside one read-committed transaction. The order is: prepare the
        /// dataset, reject a duplicate name, record the change, write the AppUser rows, write the
        /// HO copy, then commit. Any failure, including the duplicate check, is rethrown as a
        /// DALException whose message gets " [Updatefailure]" appended, e.g. "DUPLICATE USER NAME
        /// [Updatefailure]". Returns true only after Commit.
        /// </summary>
        public bool  post(UserDS ds, EntryEnum entry)
        {
            DataBase db = new DataBase();

            try
            {
                // Runs before the connection is opened, so problems preparing the dataset are
                // wrapped the same way as database errors.
                db.prepareDsForUpdation(ds, "AppUser",entry);

                using (IDbConnection conn = db.GetConnection()) 
                {
                    IDbTransaction tran = conn.BeginTransaction(IsolationLevel.ReadCommitted); 
                    // The name check runs on the same transaction as the writes, so it sees the
                    // same data the update will change.
                    try
                    {
                        //check dublicate user name not key
                        bool uniqueData = validateAppUserName(ds.Tables["AppUser"].Rows[0],entry,tran,db);
                        // Throwing here skips every write and the Commit; the outer catch wraps
                        // the message.
                        if (!uniqueData)
                        {
                            throw new Exception("DUPLICATE USER NAME");
                        }

                        // TrackUpdate runs before LogDesc is set and before UpdateDataset. Any
                        // LogMast row it relies on must already exist by the next line, or Rows[0]
                        // throws and the whole save fails.
                        db.TrackUpdate(ds, entry, tran, "AppUser", "AppUserId");
                        //dirty kludge to make log convenient
                        ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["AppUser"].Rows[0]["AppUserName"];
                        // Both the user rows and the HO copy must succeed before Commit is
                        // reached.
                        db.UpdateDataset(ds, entry, tran, "AppUser", "AppUserId");
                        db.UpdateDataForHO(ds, entry, tran, "AppUser", "AppUserId");
                        tran.Commit();
                        return true;
                    }
                    finally
                    {
                        if (conn != null)
                            conn.Dispose();
                    }
                }
                
            }
            catch (Exception ex)
            {
                // Keeps the original exception as the inner exception and hands the dataset along
                // with it.
                throw new DALException(ex.Message+" [Updatefailure]", ex, ds);
            }
        }

        /// <summary>
        /// Follows the same path as post, but first sets entry-mode flags on the dataset from
        /// billTypeSecurity. It skips TrackUpdate and the LogMast description, so no change log row
        /// is filled in by this path.
        /// </summary>
        public bool postEntryMode(UserDS ds, EntryEnum entry,int billTypeSecurity)
        {
            DataBase db = new DataBase();

            try
            {
                // Flags are filled before prepareDsForUpdation, so the preparation sees the rows
                // with their flags already set.
                Utility.fillEntryModeFlag(ds, billTypeSecurity);

                db.prepareDsForUpdation(ds, "AppUser", entry);

                using (IDbConnection conn = db.GetConnection())
                {
                    IDbTransaction tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                    try
                    {
                        //check dublicate user name not key
                        bool uniqueData = validateAppUserName(ds.Tables["AppUser"].Rows[0], entry, tran, db);
                        if (!uniqueData)
                        {
                            throw new Exception("DUPLICATE USER NAME");
                        }

                        db.UpdateDataset(ds, entry, tran, "AppUser", "AppUserId");
                        db.UpdateDataForHO(ds, entry, tran, "AppUser", "AppUserId");
                        tran.Commit();
                        return true;
                    }
                    finally
                    {
                        if (conn != null)
                            conn.Dispose();
                    }
                }

            }
            catch (Exception ex)
            {
                throw new DALException(ex.Message + " [Updatefailure]", ex, ds);
            }
        }

        /// <summary>
        /// Stores a login date for one user outside any transaction. The date is passed through
        /// Utility.CleanDate first, then written as a quoted literal.
        /// </summary>
        public void updateLastLogDt(string appUserID,string lastLogDate)
        {
            lastLogDate = Utility.CleanDate(lastLogDate);
            string sqlCommand = "UPDATE AppUser SET LastLogDt ='" + Escape(lastLogDate) + "' WHERE AppUserId ='" + Escape(appUserID) + "'";

            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dataBase.ExecuteNonQuery(conn, CommandType.Text, sqlCommand);
            }
            
        }

        /// <summary>
        /// Sets IsInActive to 1 for the given id. This matches on AppUserId alone, with no R or T
        /// filter.
        /// </summary>
        public void updateIsInActive(string appUserID)
        {
            string sqlCommand = "UPDATE AppUser SET IsInActive = 1 WHERE AppUserId ='" + Escape(appUserID) + "'";

            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dataBase.ExecuteNonQuery(conn, CommandType.Text, sqlCommand);
            }
        }

        /// <summary>
        /// Returns false only when the name is non-empty and already belongs to a live row that is
        /// a different user. With a New entry, any match fails. With other entry modes, a match
        /// passes if its id equals this row's AppUserId. For example, user U1 keeping its own name
        /// passes, while U2 taking U1's name fails. An empty name always passes.
        /// </summary>
        private bool validateAppUserName(DataRow myAppUserRow,EntryEnum entry,IDbTransaction tran,DataBase dataBase)
        {
            bool rtv = true;

            if (myAppUserRow["AppUserName"].ToString() != string.Empty)
            {

                string existingAppUserId = getAppUserID(myAppUserRow["AppUserName"].ToString(), tran, dataBase);
                // A null or empty id from the lookup means no live row has this name.
                if(existingAppUserId != null && existingAppUserId != string.Empty)
                {
                    if (entry == EntryEnum.New)
                    {
                        rtv = false;
                    }
                    else
                    {
                        if (existingAppUserId != myAppUserRow["AppUserId"].ToString())
                        {
                            rtv = false;
                        }
                    }
                }
            }

            return rtv;
        }

        /// <summary>
        /// Looks up only rows with R=0 and T=0, inside the caller's transaction.
        /// Settings.dbNoLockString is inserted right after the table name, as in the other queries
        /// here.
        /// </summary>
        private string getAppUserID(string userName, IDbTransaction tran, DataBase dataBase)
        {
            string sqlCommand;
            sqlCommand = "SELECT AppUser.AppUserId FROM AppUser " + Settings.dbNoLockString + " WHERE AppUser.R=0 and AppUser.T=0 and AppUser.AppUserName = '" + Escape(userName) + "'";
            return (string)dataBase.ExecuteScalar(tran,CommandType.Text,sqlCommand);
        }

        /// <summary>
        /// Fills the dataset's tables for one AppUserId through the helper's generic fill by key.
        /// </summary>
        public void fillByID(UserDS ds, string appUserId)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dataBase.FillDatasetByID(ds, conn, "AppUserId", appUserId);

            }

        }

        /// <summary>
        /// Runs the caller's statement exactly as given. Any exception is swallowed and reported
        /// only as false, so callers get no error detail.
        /// </summary>
        public bool updateHomeLocSecID(string updateString)
        {
            try
            {
                DataBase dataBase = new DataBase();
                using (IDbConnection conn = dataBase.GetConnection())
                {
                    dataBase.ExecuteNonQuery(conn, CommandType.Text, updateString);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the login row or rows whose name and stored PassWord text both match, among R=0,
        /// T=0 users. extraFilterExpr is appended after a trailing AND, so it must be a complete
        /// SQL predicate. An empty string leaves "AND " dangling and the query fails. An empty
        /// table in the result means no match.
        /// </summary>
        public DataSet authenticateUser(string userName, string passWord,string extraFilterExpr)
        {
            DataBase database = new DataBase();
            string sql = "SELECT AppUser.AppUserId, AppUser.AppUserName, AppUser.PassWord,AppUser.RuleSetId, AppUser.IsInActive,AppUser.HomeLocId,AppUser.HOmeSecId,AppUser.LastLogDt,AppUser.PwdExpDt, AppUser.PwdExpDays,IsOnlyView, AppUser.LastLogSystem  FROM AppUser " + Settings.dbNoLockString + 
                " WHERE AppUser.R=0 and AppUser.T=0 and  AppUser.AppUserName = '" + Escape(userName) +
                 "' and password = '" + Escape(passWord) +"' AND "+extraFilterExpr;

            DataSet ds;
            using (IDbConnection conn = database.GetConnection())
            {
                ds = database.ExecuteDataset(conn, CommandType.Text, sql);
            }
            return ds;
        }

        /// <summary>
        /// True when any row matches name, password and home location. Unlike authenticateUser, it
        /// applies no R or T filter. Both a null scalar and DBNull count as no match.
        /// </summary>
        public bool isValidPassword(string username, string password, string homelocid)
        {
            string sqlCommand ="SELECT APPUSERID FROM APPUSER "+ Settings.dbNoLockString +" WHERE APPUSER.APPUSERNAME ='"+Escape(username)+"'"
                             +" AND APPUSER.Password ='"+Escape(password)+"' AND APPUSER.HOMELOCID ='"+Escape(homelocid)+"'";

            DataBase dataBase = new DataBase();
            object scalar;

            using (IDbConnection conn = dataBase.GetConnection())
            {
                scalar = dataBase.ExecuteScalar(conn, CommandType.Text, sqlCommand);
            }
            

            if (scalar == null || scalar == DBNull.Value)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Returns the same columns as authenticateUser except LastLogSystem, selected by id among
        /// R=0, T=0 rows.
        /// </summary>
        public DataSet getByAppUserId(string appUserId)
        {
            DataBase database = new DataBase();
            string sql = "SELECT AppUser.AppUserId, AppUser.AppUserName, AppUser.PassWord,AppUser.RuleSetId, AppUser.IsInActive,AppUser.HomeLocId,AppUser.HOmeSecId,AppUser.LastLogDt,AppUser.PwdExpDt, AppUser.PwdExpDays,IsOnlyView  FROM AppUser " + Settings.dbNoLockString + " WHERE AppUser.R=0 and AppUser.T=0 and  AppUser.AppUserId = '" + Escape(appUserId) + "'";

            DataSet ds;
            using (IDbConnection conn = database.GetConnection())
            {
                ds = database.ExecuteDataset(conn, CommandType.Text, sql);
            }
            return ds;
        }

        /// <summary>
        /// Lists users with R=0 plus the name of their home LocSec. The left join keeps users who
        /// have no matching LocSec, with LocSecName as null. isinactiveTF is 'TRUE' when isinactive
        /// is 0. condiString must be a valid predicate after AND.
        /// </summary>
        public DataSet getUserList(string strConnString, string condiString)
        {
            DataBase database = new DataBase();
            string sql = "SELECT AppUser.AppUserId, AppUser.AppUserName, AppUser.T, AppUser.PassWord,  AppUser.fullname,AppUser.isinactive, CASE  when isinactive = 0 THEN 'TRUE' else 'FALSE' end AS isinactiveTF,  LocSec.Name LocSecName  FROM AppUser " + Settings.dbNoLockString + " LEFT OUTER JOIN LocSec  ON AppUser.HomeLocId = LocSec.LocSecId  where AppUser.R=0 AND " + condiString;


             DataSet ds;
  
            IDbConnection conn = database.GetConnection();
            try
            {
                // The connection string is swapped only when the helper hands back an already open
                // connection. It is closed, pointed at strConnString and reopened. Otherwise the
                // query runs on the helper's own connection string.
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                    conn.ConnectionString = strConnString;
                    conn.Open();
                }

                ds = database.ExecuteDataset(conn, CommandType.Text, sql);
            }
            finally
            {
                if (conn != null)
                    conn.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// Same listing as the other overload plus PrintOrder and LastLogSystem, ordered by
        /// PrintOrder, always on the helper's default connection.
        /// </summary>
        public DataSet getUserList(string condiString)
        {
            DataBase database = new DataBase();

            string sql = "SELECT AppUser.AppUserId, AppUser.AppUserName, AppUser.T, AppUser.PassWord,  AppUser.fullname,AppUser.isinactive, CASE  when isinactive = 0 THEN 'TRUE' else 'FALSE' end AS isinactiveTF,  AppUser.PrintOrder , LocSec.Name LocSecName ,LastLogSystem FROM AppUser "+Settings.dbNoLockString+" LEFT OUTER JOIN LocSec  ON AppUser.HomeLocId = LocSec.LocSecId  where AppUser.R=0 AND "+condiString+" ORDER BY AppUser.PrintOrder";

            DataSet ds;
            using (IDbConnection conn = database.GetConnection())
            {
                ds = database.ExecuteDataset(conn, CommandType.Text, sql);
            }
            return ds;
        }

        /// <summary>
        /// Lists id and name of every Rolemast row with T=0 and R=0.
        /// </summary>
        public DataSet getAllRolemast()
        {
            DataBase database = new DataBase();
            string sql = "SELECT RolemastID, RoleName FROM Rolemast " + Settings.dbNoLockString + " where T=0 and R=0";
            DataSet ds;
            using (IDbConnection conn = database.GetConnection())
            {
                ds = database.ExecuteDataset(conn, CommandType.Text, sql);
            }
            return ds;
        }

        /// <summary>
        /// Returns the live UserRole rows linking one user to role ids.
        /// </summary>
        public DataSet getUserRolemast(string appUserId)
        {
            DataBase database = new DataBase();
            string sql = "SELECT UserRoleID, RolemastID FROM UserRole " + Settings.dbNoLockString + " where T=0 and R=0 and AppUserID='" + Escape(appUserId) + "'";
            DataSet ds;
            using (IDbConnection conn = database.GetConnection())
            {
                ds = database.ExecuteDataset(conn, CommandType.Text, sql);
            }
            return ds;
        }

        /// <summary>
        /// Lists id and name of every RuleSet row with T=0 and R=0.
        /// </summary>
        public DataSet getRuleSet()
        {
            DataBase database = new DataBase();
            string sql = "SELECT RuleSetId,RuleSetName FROM RuleSet " + Settings.dbNoLockString + " where T=0 and R=0";
            DataSet ds;
            using (IDbConnection conn = database.GetConnection())
            {
                ds = database.ExecuteDataset(conn, CommandType.Text, sql);
            }
            return ds;
        }

        /// <summary>
        /// Uses the signed-in user's id from Settings.userInfo.
        /// </summary>
        public DataSet getPermission()
        {
            return getPermission(Settings.userInfo.userId);
        }

        public DataSet getPermission(string strUserID)
        {
            DataBase database = new DataBase();
            DataSet ds;
            using (IDbConnection conn = database.GetConnection())
            {
                System.Data.Common.DbCommand dbCommand = database.getStoredProcCommand("GetPermissionByAppUserID");
                dbCommand.CommandType         = CommandType.StoredProcedure;
                database.addInParameter(dbCommand, "@appUserID", DbType.String, strUserID);
                database.addInParameter(dbCommand, "@rightsfor", DbType.String, null);
                database.addInParameter(dbCommand, "@menuItemId", DbType.String, null);

                ds = database.ExecuteDataset(conn, dbCommand);
                return ds;
            }
        }

        public DataSet getPermission(string menuItemId,string strUserid)
        {
            DataBase database = new DataBase();
            DataSet ds;
            using (IDbConnection conn = database.GetConnection())
            {
                System.Data.Common.DbCommand dbCommand = database.getStoredProcCommand("GetPermissionByAppUserID");
                dbCommand.CommandType = CommandType.StoredProcedure;
                database.addInParameter(dbCommand, "@appUserID", DbType.String, strUserid);
                database.addInParameter(dbCommand, "@rightsfor", DbType.String, null);
                database.addInParameter(dbCommand, "@menuItemId", DbType.String, menuItemId);

                ds = database.ExecuteDataset(conn, dbCommand);
                return ds;
            }
        }

        /// <summary>
        /// Passes an empty allMastId, so the four-argument version uses the account branch, or
        /// returns null if acMastId is empty too.
        /// </summary>
        public DataSet getPermission(string menuItemId, string acMastId,string strUserID)
        {
            return getPermission(menuItemId, acMastId, string.Empty, strUserID);
        }

        /// <summary>
        /// Chooses the stored procedure by which id is filled. A non-empty allMastId wins and calls
        /// GetAllPermissionByAppUserID. Otherwise a non-empty acMastId calls
        /// GetAcPermissionByAppUserID. When both are null or empty, no query runs and null is
        /// returned, so callers must check for null. For example, ("M1","A1","","U1") takes the
        /// account branch.
        /// </summary>
        public DataSet getPermission(string menuItemId, string acMastId,string allMastId , string strUserID)
        {
            DataBase database = new DataBase();
            DataSet ds;
            using (IDbConnection conn = database.GetConnection())
            {
                if( allMastId != string.Empty && allMastId != null )
                {
                    System.Data.Common.DbCommand dbCommand = database.getStoredProcCommand("GetAllPermissionByAppUserID");
                    dbCommand.CommandType = CommandType.StoredProcedure;
                    database.addInParameter(dbCommand, "@appUserID", DbType.String, strUserID);
                    database.addInParameter(dbCommand, "@menuItemId", DbType.String, menuItemId);
                    database.addInParameter(dbCommand, "@allMastID", DbType.String, allMastId);

                    ds = database.ExecuteDataset(conn, dbCommand);
                    return ds;
                }
                else if( (acMastId!=string.Empty && acMastId != null ) )
                {
                    System.Data.Common.DbCommand dbCommand = database.getStoredProcCommand("GetAcPermissionByAppUserID");
                    dbCommand.CommandType = CommandType.StoredProcedure;
                    database.addInParameter(dbCommand, "@appUserID", DbType.String, strUserID);
                    database.addInParameter(dbCommand, "@menuItemId", DbType.String, menuItemId);
                    database.addInParameter(dbCommand, "@acMastID", DbType.String, acMastId);

                    ds = database.ExecuteDataset(conn, dbCommand);
                    return ds;
                }
            }
            return null;
        }

        public DataSet getSubPermission(string menuItemId)
        {
            DataBase database = new DataBase();
            DataSet ds;
            using (IDbConnection conn = database.GetConnection())
            {
                System.Data.Common.DbCommand dbCommand = database.getStoredProcCommand("GetSubPermission");
                dbCommand.CommandType = CommandType.StoredProcedure;
                database.addInParameter(dbCommand, "@appUserID", DbType.String, null);
                database.addInParameter(dbCommand, "@menuItemId", DbType.String, menuItemId);

                ds = database.ExecuteDataset(conn, dbCommand);
                return ds;
            }
        }

        /// <summary>
        /// Returns the live MenuItem rows under one menu head, ordered by PrintOrder and then by
        /// menu name within equal PrintOrder.
        /// </summary>
        public DataSet getSubPremissionByMenuHeadId(string menuHeadId)
        {
            DataBase database = new DataBase();

            string strCommand = " SELECT  MenuItem.MenuItemID, MenuItem.MenuName, MenuItem.MISelect, MenuItem.MIDelete, MenuItem.MIInsert, MenuItem.MIModify, MenuItem.MIPrint,MenuItem.MIViewAdv,MenuItem.MIPost, MenuItem.AppUserID, MenuItem.ParentID, MenuItem.Type, MenuItem.FormID, MenuItem.FormType,  MenuItem.ParamCount, MenuItem.parameter1, MenuItem.parameter2, MenuItem.parameter3, MenuItem.DesignedBy, MenuItem.Qa, MenuItem.TestBy, MenuItem.PrintOrder, MenuItem.CrystalFileName, MenuItem.MethodName, MenuItem.Parameter, MenuItem.ShortCut, MenuItem.RightsFor, MenuItem.ModuleName,  MenuItem.FromTable, MenuItem.SelectCondi, MenuItem.EnableOption,  MenuItem.MenuDesc,MenuItem.HasMdiParent,MenuItem.ReportId,MenuItem.MenuHeadId FROM MenuItem "+ Settings.dbNoLockString +" where MenuHeadId='" + Escape(menuHeadId) + "' and MenuItem.r=0 and MenuItem.t=0 Order by MenuItem.PrintOrder,MenuItem.menuName";
         

            DataSet ds;
            using (IDbConnection conn = database.GetConnection())
            {
                ds = database.ExecuteDataset(conn, CommandType.Text, strCommand);
            }
            return ds;
        }

        /// <summary>
        /// Returns the mid column of one live AppUser row as a dataset.
        /// </summary>
        public DataSet getentityproperty(string appUserId)
        {
            DataBase database = new DataBase();
            string sql = "SELECT AppUser.mid FROM AppUser " + Settings.dbNoLockString + " WHERE (AppUser.T = 0) AND (AppUser.R = 0)  AND AppUser.AppUserId='" + Escape(appUserId) + "'";
            DataSet ds;
            using (IDbConnection conn = database.GetConnection())
            {
                ds = database.ExecuteDataset(conn, CommandType.Text, sql);
            }
            return ds;

        }

        /// <summary>
        /// Lists id and name of each live Software row.
        /// </summary>
        public DataSet getSoftwareList()
        {
            DataBase db = new DataBase();
            string sql = "SELECT Software.SoftwareId ,Software.SoftwareName  FROM Software " + Settings.dbNoLockString + " WHERE Software.T = 0 AND Software.R = 0";
            DataSet ds;
            using (IDbConnection conn = db.GetConnection())
            {
                ds = db.ExecuteDataset(conn, CommandType.Text, sql);
            }
            return ds;
        }

        /// <summary>
        /// A user id of "#admin", in any letter case, is treated as admin with no query. Any other
        /// id is admin when it has a live UserRole row with RolemastID '#ADMINROLE'. A null id
        /// throws at ToLower.
        /// </summary>
        public bool hasAdminRole(string strAppUserId)
        {
            if(strAppUserId.ToLower()!="#admin")
            {
                DataBase database = new DataBase();
                string sql = "SELECT UserRoleID FROM UserRole " + Settings.dbNoLockString + " where T=0 and R=0 and RolemastID =  '#ADMINROLE' and AppUserID='" + Escape(strAppUserId) + "'";
                DataSet ds;
                using (IDbConnection conn = database.GetConnection())
                {
                    ds = database.ExecuteDataset(conn, CommandType.Text, sql);
                }

                return ds.Tables[0].Rows.Count > 0 ? true : false;
            }
            else
            {
                return true;
            }

        }


        /// <summary>
        /// Returns the AppUserId of the live user with this name, as the helper's scalar result
        /// cast to string.
        /// </summary>
        public string getByUserName(string userName)
        {
            string sqlCommand;
            sqlCommand =	"SELECT AppUserId "+
                "FROM AppUser "+Settings.dbNoLockString +" " +
                "WHERE R = 0 " +
                "AND T = 0 " +
                " AND AppUserName ='" + Escape(userName)+"'";
              
            DataBase dataBase = new DataBase();
            string outString;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                outString = (string)dataBase.ExecuteScalar(conn, CommandType.Text, sqlCommand);
            }

            return outString;
        }

        /// <summary>
        /// Returns the user's LastLogSystem as text. A null scalar gives an empty string, and
        /// DBNull.ToString also gives an empty string.
        /// </summary>
        public string getLastLogSystemByAppUserId(string appUserId)
        {
            string sqlCommand = "SELECT AppUser.LastLogSystem from AppUser "+Settings.dbNoLockString+" WHERE AppUser.R=0 and AppUser.T=0 and AppUser.AppUserId = '" + Escape(appUserId) + "'";
            object outObj;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                outObj = dataBase.ExecuteScalar(conn, CommandType.Text, sqlCommand);
            }
            return outObj == null? string.Empty : outObj.ToString();
        }

        /// <summary>
        /// Reads the user's IsAllLoc flag and parses its text as an int, e.g. "1" becomes 1. The
        /// value must be integer text. A null scalar (for example, no row) throws at ToString.
        /// </summary>
        public int getIsAllLoc(string userID)
        {
            string sqlCommand;
            sqlCommand = "SELECT IsAllLoc "+
                "FROM AppUser "+Settings.dbNoLockString +" " +
                "WHERE R = 0 " +
                "AND T = 0 " +
                "AND AppUserID ='"+Escape(userID)+"'";
              
            
            
            int outvalue;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                outvalue = int.Parse((dataBase.ExecuteScalar(conn, CommandType.Text, sqlCommand)).ToString());
            }
            return outvalue;
        }

        /// <summary>
        /// Same pattern as getIsAllLoc, for the IsAllSec column.
        /// </summary>
        public int getIsAllSec(string userID)
        {
            string sqlCommand;
            sqlCommand = "SELECT IsAllSec "+
                "FROM AppUser "+Settings.dbNoLockString +" " +
                "WHERE R = 0 " +
                "AND T = 0 " +
                "AND AppUserID ='"+Escape(userID)+"'";
              
            
            
            int outvalue;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                outvalue = int.Parse((dataBase.ExecuteScalar(conn, CommandType.Text, sqlCommand)).ToString());
            }
            return outvalue;
        }
        /// <summary>
        /// Same pattern as getIsAllLoc, for the IsSelectedEntry column.
        /// </summary>
        public int getIsSelectedEntry(string userID)
        {
            string sqlCommand;
            sqlCommand = "SELECT IsSelectedEntry "+
                "FROM AppUser "+Settings.dbNoLockString +" " +
                "WHERE R = 0 " +
                "AND T = 0 " +
                "AND AppUserID ='"+Escape(userID)+"'";
              
            
            
            int outvalue;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                outvalue = int.Parse((dataBase.ExecuteScalar(conn, CommandType.Text, sqlCommand)).ToString());
            }
            return outvalue;
        }

        /// <summary>
        /// Same pattern as getIsAllLoc, for the IsSelectedView column.
        /// </summary>
        public int getIsSelectedView(string userID)
        {
            string sqlCommand;
            sqlCommand = "SELECT IsSelectedView "+
                "FROM AppUser "+Settings.dbNoLockString +" " +
                "WHERE R = 0 " +
                "AND T = 0 " +
                "AND AppUserID ='"+Escape(userID)+"'";
              
            
            
            int outvalue;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                outvalue = int.Parse((dataBase.ExecuteScalar(conn, CommandType.Text, sqlCommand)).ToString());
            }
            return outvalue;
        }

        /// <summary>
        /// Reads SecurePwd by id with no R or T filter. Null or DBNull becomes 0; otherwise the
        /// text is parsed as an int.
        /// </summary>
        public int getIsSecurePwd(string appUserID)
        {
            string sqlCommand = "SELECT SecurePwd FROM AppUser WHERE AppUserId ='"+ Escape(appUserID) +"'";

            DataBase dataBase = new DataBase();
            object scalar;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                scalar = dataBase.ExecuteScalar(conn, CommandType.Text, sqlCommand);
            }

            return scalar == null || scalar == DBNull.Value? 0 : int.Parse(scalar.ToString());
        }


        /// <summary>
        /// Runs the caller's SQL as given. When isChangeDB is true and
        /// Settings.softwareInfo.IsPDataInSameDB is 0, it first switches to the database whose name
        /// is the current one plus "_P", e.g. Sales becomes Sales_P. Any other combination stays on
        /// the current database.
        /// </summary>
        public DataSet getFingerMastListBySqlCommand(string strSqlCommand, bool isChangeDB)
        {
            DataBase dataBase = new DataBase();
            DataSet ds;
            IDbConnection conn = dataBase.GetConnection();
            try
            {
                if (isChangeDB)
                {
                    if (Settings.softwareInfo.IsPDataInSameDB == 0)
                    {
                        conn.ChangeDatabase(conn.Database + "_P");
                    }
                }
                ds = dataBase.ExecuteDataset(conn, System.Data.CommandType.Text, strSqlCommand);
            }
            finally
            {
                if (conn != null)
                    conn.Dispose();
            }


            return ds;
        }


        /// <summary>
        /// Counts users with R=0, T=0 and IsInActive=0 that also meet filterString, which is
        /// appended after AND. For example, three such rows return 3.
        /// </summary>
        public int getTotUser(string filterString)
        {
            string sqlCommand = "SELECT COUNT(AppUserID) AS TOTUSER FROM AppUser WHERE R = 0 AND T = 0 AND IsInActive = 0 AND " + filterString;

            DataBase dataBase = new DataBase();
            object scalar;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                scalar = dataBase.ExecuteScalar(conn, CommandType.Text, sqlCommand);
            }

            return scalar == null || scalar == DBNull.Value ? 0 : int.Parse(scalar.ToString());
        }
        /// <summary>
        /// Parses IsONlyView as an int by id, with no R or T filter. Unlike getIsSecurePwd, there
        /// is no null guard, so a null scalar throws at ToString.
        /// </summary>
        public int getIsOnlyView(string appuserID)
        {
            string sqlCommand = "SELECT IsONlyView FROM AppUser WHERE AppUserId ='" + Escape(appuserID) + "'";

            DataBase dataBase = new DataBase();
            object scalar;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                scalar = dataBase.ExecuteScalar(conn, CommandType.Text, sqlCommand);
            }

            return int.Parse(scalar.ToString());
        }


        /// <summary>
        /// Matches on name among R=0 rows only, without checking T. Null and DBNull both come back
        /// as an empty string.
        /// </summary>
        public string getPartyMastIdByUserName(string strUsername)
        {
            object outObj = null;
            string strCommand;
            strCommand = "SELECT AppUser.PartyMastId from AppUser " +Settings.dbNoLockString + " where AppUser.R=0 AND AppUser.AppUserName='" + Escape(strUsername) + "'";
            DataBase database = new DataBase();
            using (IDbConnection conn = database.GetConnection())
            {
                outObj = database.ExecuteScalar(conn, CommandType.Text, strCommand);
            }
            return outObj == null ? string.Empty : outObj.ToString();
        }
        /// <summary>
        /// TOP 1 without ORDER BY means that when several R=0 rows share the name, which row's
        /// HomeLocId is returned is not fixed.
        /// </summary>
        public string getHomeLocIdByUserName(string strUsername)
        {
            object outObj = null;
            string strCommand;
            strCommand = "SELECT top 1 AppUser.HomeLocId from AppUser " + Settings.dbNoLockString + " where AppUser.R=0 AND AppUser.AppUserName='" + Escape(strUsername) + "'";
            DataBase database = new DataBase();
            using (IDbConnection conn = database.GetConnection())
            {
                outObj = database.ExecuteScalar(conn, CommandType.Text, strCommand);
            }
            return outObj == null ? string.Empty : outObj.ToString();
        }

        /// <summary>
        /// Returns the stored Password text for an id, with no R or T filter, or an empty string
        /// when none is found.
        /// </summary>
        public string getPwdByUserId(string appUserID)
        {
            string sqlCommand = "SELECT Password FROM AppUser WHERE AppUserId ='" + Escape(appUserID) + "'";

            DataBase dataBase = new DataBase();
            object scalar;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                scalar = dataBase.ExecuteScalar(conn, CommandType.Text, sqlCommand);
            }

            return scalar == null || scalar == DBNull.Value ? string.Empty : scalar.ToString();


        }
        /// <summary>
        /// Lists id, full name and user name of the R=0, T=0 users at one home location, ordered by
        /// PRINTORDER.
        /// </summary>
        public DataSet getAppUsers(string homeLocID)
        {
            string sqlCommand = "select appuserid,fullname,AppUserName from AppUser where r=0 and t=0 and homelocid ='" + Escape(homeLocID) + "' ORDER BY PRINTORDER";
            DataSet ds;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, sqlCommand);
            }
            return ds;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Common;


namespace DataAccess
{
    /// <summary>
    /// UserRoleDB class is used to handle/manage UserRoleDS Entry.
    /// 		
    /// This class is called:
    /// 1.userRoleBLL class to manage businee logic for UserRole entry
    ///
    /// It contains following module to manage UserRoleDS Entry:
    /// 1.post method 
    /// 2.fillByID-method to fill UserRoleDS by MasterEntryID);
    /// </summary>
    public class UserRoleDB
    {

        #region constructor
        /// <summary>
        /// UserRoleDB saves role rows to Rolemast and reads role, menu and assignment lists; each
        /// call uses its own connection.
        /// </summary>
        public UserRoleDB()
        {
        }
        #endregion

        #region post Method
        /// <summary>
        /// post userRoleDS data to Rolemast Table.
        /// </summary>
        /// <param name="userRoleDS">UserRoleDS userRoleDS data object</param>
        /// <param name="entry">EntryEnum entry to determine, whether is new,update or delete entry</param>
        /// <returns></returns>
        public bool post(UserRoleDS userRoleDS, EntryEnum entry)
        {
            DataBase db = new DataBase();

            try
            {
                if (entry == EntryEnum.New)
                {
                    // Only new roles get a server-issued tran number, fetched before the save
                    // transaction starts.
                    replanceTranNo(userRoleDS); // TranNo is foreignKey and used for transaction tracking
                }


                db.prepareDsForUpdation(userRoleDS, "Rolemast", entry);
                   
 
                // Use the Using block for the SQLConnection object so that it is disposed and
                // removed form the connection pool.
                using (IDbConnection currConn = db.GetConnection())  // open connection
                {
                    //Start Transaction
                    IDbTransaction tran = currConn.BeginTransaction(IsolationLevel.ReadCommitted);

                    db.TrackUpdate(userRoleDS, entry, tran, "Rolemast", "RolemastID");
                    // TrackUpdate may leave LogMast empty; the guard avoids an index error.
                    // Rolemast must still have a row.
                    if (userRoleDS.Tables["LogMast"].Rows.Count > 0)
                    {
                        // The log description is the first role's name. It is set after tracking
                        // and before the dataset is written.
                        userRoleDS.Tables["LogMast"].Rows[0]["LogDesc"] = userRoleDS.Tables["Rolemast"].Rows[0]["RoleName"];
                        // actually every Table should have a compulsory Desc(NAME) column
                        // this code is not generalised
                    }
                    // Tracking, the dataset write and the HO update run in one transaction. A
                    // throw from any of them skips Commit.
                    db.UpdateDataset(userRoleDS, entry, tran, "Rolemast", "RolemastID");

                    // This method call is for updating data from local Server to HO. 
                    // userRoleDS: current dataset which is being updated to database. 
                    // entry : entry type ( Newentry, Update, or delete).
                    // tran : SqlTransaction object which is used for updations.
                    // "Rolemast" : primarytable name which is used for updations.
                    // "RolemastID" : foreignkey name which gets updated once data is reflected in HO.
                    db.UpdateDataForHO(userRoleDS, entry, tran, "Rolemast", "RolemastID");

                    // Commit only after the HO update has also succeeded.
                    tran.Commit();  // SUCCESSFUL UPDATES, NOW COMMIT IT

                    return true;

                }// connection will disposed here
            }
            catch (Exception ex)
            {

                // Every failure is wrapped in DALException with the original as the inner
                // exception and the dataset attached.
                throw new DALException(ex.Message + " [Updatefailure]", ex, userRoleDS);
            }

        }


        #endregion



        #region New Fill Methods



        /// <summary>
        /// fill the userRoleDS data by userRoleDS MastEntry ID.
        /// </summary>
        /// <param name="userRoleDS">userRoleDS</param>
        /// <param name="rolemastId">rolemastId</param>
        public void fillByID(UserRoleDS userRoleDS, string rolemastId)
        {
            DataBase db = new DataBase();

            using (IDbConnection conn = db.GetConnection())
            {
                db.FillDatasetByID(userRoleDS, conn, "RolemastID", rolemastId);
            }
        }


        /// <summary>
        /// Fill datatable with list of User Role according to search condition and order by particular column. 
        /// </summary>
        /// <param name="commonCondiString">string: search condition that can be used in where cause in sql Statement</param>
        /// <param name="commonOrderString">string: order by column</param>
        /// <returns>DataSet </returns>
        public DataSet getRolemastListByCondi(string commonCondiString, string commonOrderString)
        {
            DataBase db = new DataBase();
            DataSet ds;
            string strSQL;
            // Both arguments are placed into the SQL as raw text. The caller supplies a full
            // predicate and an ORDER BY list. An empty condition leaves a trailing "and" and the
            // query fails; an empty order leaves a bare ORDER BY.
            strSQL = "SELECT Rolemast.RolemastID,Rolemast.RoleName FROM "
                        + " Rolemast where Rolemast.R=0 and Rolemast.T=0 and " + commonCondiString + " "
                        + " ORDER BY " + commonOrderString;

            // Opened outside the try, so the finally disposes only a connection that was actually
            // obtained.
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

        public DataSet getRoles()
        {
            DataSet ds;
            DataBase db = new DataBase();
            string strSql;

            // Only active rows (R=0, T=0), sorted by name for display.
            strSql = "SELECT RolemastID,RoleName FROM Rolemast WHERE Rolemast.R=0 and Rolemast.T=0 Order By RoleName";

            using (IDbConnection conn = db.GetConnection())
            {
                ds = db.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }


        /// <summary>
        /// To check if the roleName is already exists 
        /// </summary>
        /// <param name="roleName">string</param>
        /// <returns>string RolemastID if exits else null</returns>
        public string getByRoleName(string roleName)
        {
            DataBase db = new DataBase();
            string strSql;

            strSql = "SELECT RolemastID,RoleName FROM Rolemast where Rolemast.R=0 and Rolemast.T=0 and Rolemast.RoleName='" +
             quoteValue(roleName) + "' ";

            string strRolemastID;
            using (IDbConnection currConn = db.GetConnection())
            {
                // Returns the RolemastID of the first role with this name, or null when none
                // exists.
                strRolemastID = (string)db.ExecuteScalar(
                    currConn, CommandType.Text, strSql);
            }
            return strRolemastID;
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

        public DataSet getAdminMenuItem(string softwareId)
        {
            string strSQL;
            DataSet ds;
            DataBase db = new DataBase();
            IDbConnection currConn = db.GetConnection();
            try
            {
                strSQL = "GetMenuListOrderByType";
                DbCommand dbCommand = db.getStoredProcCommand(strSQL);
                dbCommand.CommandType = CommandType.StoredProcedure;
                // Rights are fixed to "M" here, whereas UserMenuItemDB.getAdminMenuItem takes them
                // from the caller.
                db.addInParameter(dbCommand, "@RightsFor", DbType.String, "M");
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


        /// <summary>
        /// Get New Menu item list along with its Parent Name for assigning permission. The new menu item list is fetched
        /// as per its entry type of MenuItemTypeEntryID.
        /// </summary>
        /// <param name="softwareId">string: Software Id for restrict data As program Designer: SOFT-001, As Restaurant: SOFT-002, As Guest House: SOFT-003.</param>
        /// <returns>List of new menu items.</returns>
        public DataSet getNewMenuItems(string softwareId)
        {
            // The LEFT OUTER JOIN keeps items with no matching parent; their MenuParentName is
            // null. The parent row is not filtered on R or T. Items come back in descending SlNo
            // order.
            string strSql =
            "SELECT  MenuItem.MenuItemID, MenuItem.MenuName, MenuItem.ParentID, "
           + " MenuItem.Type, MenuItem.MISelect, MenuItem.MIDelete, MenuItem.MIInsert, "
           + " MenuItem.MIModify, MenuItem.MIPrint, MenuItem.MIViewAdv, MenuItem.SlNo, "
           + " MenuItem.SoftwareId, MenuItem_1.MenuName AS MenuParentName  FROM MenuItem LEFT OUTER JOIN "
             + " MenuItem AS MenuItem_1 ON MenuItem.ParentID = MenuItem_1.MenuItemID "
            + " WHERE MenuItem.RightsFor = 'M' AND MenuItem.SoftwareId = '" + quoteValue(softwareId) + "' "
           + " AND MenuItem.R = 0 AND MenuItem.T = 0 ORDER BY MenuItem.SlNo DESC";


            DataBase db = new DataBase();
            DataSet ds;
            using (IDbConnection currConn = db.GetConnection())
            {
                ds = db.ExecuteDataset(currConn, CommandType.Text, strSql);
            }
            return ds;
        }

        #endregion

        /// <summary>
        /// replace UserRole tranNo with Server Generated TranNo
        /// </summary>
        /// <param name="userRoleDS">UserRoleDS data object.</param>
        private void replanceTranNo(UserRoleDS userRoleDS)
        {
            string strTranNo = TranDB.getTranNo();
            // Precondition: Rolemast has at least one row. Only the first row receives the tran
            // number.
            DataRow dr = userRoleDS.Tables["Rolemast"].Rows[0];
            dr["tno"] = strTranNo;
        }

        /// <summary>
        /// Check to see if User Role is being used.
        /// </summary>
        /// <param name="roleId">string: Role Master Id</param>
        /// <returns>string: Returns 
        /// 	null if Role Id is not used
        /// 	else return not null which means the Role Id is used in UserRole Table.
        /// </returns>
        public string checkUserRoleByRoleId(string roleId)
        {
            DataBase db = new DataBase();
            string strSql;

            // The value returned is UserRoleID, the first selected column. Null means no active
            // UserRole row uses this role.
            strSql = "SELECT UserRoleID,AppUserID FROM UserRole where UserRole.R=0 and UserRole.T=0 and UserRole.RolemastID='" +
             quoteValue(roleId) + "' ";

            string strAppUserID;
            using (IDbConnection currConn = db.GetConnection())
            {
                strAppUserID = (string)db.ExecuteScalar(
                    currConn, CommandType.Text, strSql);
            }
            return strAppUserID;
        }

        /// <summary>
        /// To get the Role entity property (master,transaction) log information from datbase.
        /// </summary>
        /// <param name="rolemastID">string Rolemast ID</param>
        /// <returns>DataSet MID(menuitem id) of the role after filling.</returns>
        public DataSet getentityproperty(string rolemastID)
        {
            DataBase db=new DataBase();
            // Returns the mid column of the active role row. The DataSet is empty when the id does
            // not match.
            string strSQL = "SELECT Rolemast.mid FROM "
            +" Rolemast WHERE (Rolemast.T = 0) AND (Rolemast.R = 0) AND Rolemast.RolemastId='" + quoteValue(rolemastID) + "'";
            DataSet ds;
            using(IDbConnection Conn=db.GetConnection())
            {
            ds=db.ExecuteDataset(Conn,CommandType.Text,strSQL);
            }
            return ds;
        }

        /// <summary>
        /// Check to see if menu item is being asigned with role.
        /// </summary>
        /// <param name="roleMastId">string</param>
        /// <param name="menuItemID">string</param>
        /// <returns></returns>
        public bool isAssignedMenu(string roleMastId, string menuItemID)
        {
            // Rolemast is filtered on R and T, but UserM only on R.
            string strSQL = "SELECT UserM.UserMID FROM Rolemast " +
                         "INNER JOIN  UserM ON Rolemast.RolemastID = UserM.RolemastID " +
                        " WHERE Rolemast.R= 0 AND Rolemast.T = 0 AND UserM.R = 0 AND " +
                        " Rolemast.RolemastID = '" + quoteValue(roleMastId) + "'" +
                        " AND UserM.MenuItemID ='" + quoteValue(menuItemID) + "'";

            object objScalar;
            DataBase db = new DataBase();
            IDbConnection conn = db.GetConnection();
            try
            {
                objScalar = db.ExecuteScalar(conn, CommandType.Text, strSQL);
            }
            finally
            {
                if (conn != null)
                    conn.Dispose();
            }

            // No row gives null and a null UserMID gives DBNull. Both count as not assigned.
            return objScalar != null && objScalar != System.DBNull.Value;
        }

        /// <summary>
        /// Doubles single quotes so that a value can be placed inside a SQL string literal.
        /// </summary>
        /// <param name="value">string value</param>
        /// <returns>string safe for a quoted literal</returns>
        private static string quoteValue(string value)
        {
            // Example: a'b becomes a''b. Null is returned as null.
            return value == null ? null : value.Replace("'", "''");
        }


    }
}

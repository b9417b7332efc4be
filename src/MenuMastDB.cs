using System;
using System.Data;
using Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;

namespace DataAccess
{
    /// <summary>
    /// This class is used for all the MenuMaster related MetaData
    /// </summary>
    public class MenuMastDB
    {
        /// <summary>
        /// Defoult Contructor
        /// </summary>
        public MenuMastDB()
        {
        }

        /// <summary>
        /// Posting data to menu designer
        /// </summary>
        /// <param name="menuDesignerItemDS"></param>
        /// <param name="entry"></param>
        /// <returns></returns>

        public bool post(MenuDesignerItemDS menuDesignerItemDS, EntryEnum entry)
        {
            try
            {
                DataBase dbase = new DataBase();
                using (IDbConnection conn = dbase.GetConnection())
                {
                    if (entry == EntryEnum.Create)
                    {
                        // On Create the tno of the first Software row is replaced by a number from
                        // TranDB before prepareDsForUpdation runs and outside the transaction;
                        // updates keep their existing tno.
                        replanceTranNo(menuDesignerItemDS); //to replace the temporary tran no to actual from db
                    }
                    dbase.prepareDsForUpdation(menuDesignerItemDS, "Software", entry); //to prepare the dataset for updation

                    //Open the connection and the transaction and pass the trans object to the updateDataset method
                    IDbTransaction trans = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                    dbase.TrackUpdate(menuDesignerItemDS, entry, trans, "Software", "SoftwareId");
                    // LogMast may be empty here, so the description is written only when a row
                    // exists; Software must then hold a row too.
                    if (menuDesignerItemDS.Tables["LogMast"].Rows.Count > 0) 
                    {
                        menuDesignerItemDS.Tables["LogMast"].Rows[0]["LogDesc"] = 
                            menuDesignerItemDS.Tables["Software"].Rows[0]["SoftwareName"];
                    }
                    dbase.UpdateDataset(menuDesignerItemDS, entry, trans, "Software", "SoftwareId");
                    // UpdateDataForHO is given the same transaction, so its write is committed
                    // together with the Software rows.
                    dbase.UpdateDataForHO(menuDesignerItemDS, entry, trans, "Software", "SoftwareId");
                    trans.Commit();
                }
            }
            catch (Exception excep)
            {
                                throw new DALException(excep.Message + " [Updatefailure]", excep, menuDesignerItemDS);
            }
            // Reached only when no exception occurred, so the method either returns true or throws
            // DALException; it never returns false.
            return true;
        }

        /// <summary>
        /// Posting data to menu items
        /// </summary>
        /// <param name="menuItemDS"></param>
        /// <param name="entry"></param>
        /// <returns></returns>
        public bool postMenu(MenuItemDS menuItemDS, EntryEnum entry)
        {
            DataBase dbase = new DataBase();
            try
            {
                using (IDbConnection conn = dbase.GetConnection())
                {
                    if (entry == EntryEnum.Create)
                    {
                        replanceTranNoMenu(menuItemDS); //to replace the temporary tran no to actual from db
                    }
                    dbase.prepareDsForUpdation(menuItemDS, "Software", entry); //to prepare the dataset for updation

                    //Open the connection and the transaction and pass the trans object to the updateDataset method
                    IDbTransaction trans = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                    dbase.TrackUpdate(menuItemDS, entry, trans, "Software", "SoftwareId");
                    if (menuItemDS.Tables["LogMast"].Rows.Count > 0)
                    {
                        // Here LogDesc takes the SoftwareId, not the SoftwareName used by post.
                        menuItemDS.Tables["LogMast"].Rows[0]["LogDesc"] =
                            menuItemDS.Tables["Software"].Rows[0]["SoftwareId"];
                    }
                    dbase.UpdateDataset(menuItemDS, entry, trans, "Software", "SoftwareId");
                    // This path writes only through UpdateDataset; UpdateDataForHO is not called
                    // before the commit.
                    trans.Commit();
                }
            }
            catch (Exception excep)
            {
                                throw new DALException(excep.Message + " [Updatefailure]", excep, menuItemDS);
            }
            return true;
        }

        /// <summary>
        /// This function is used to get the software info
        /// </summary>
        /// <param name="menuDesignerItemDS"></param>
        /// <param name="softwareId"></param>
        public void fillByID(MenuDesignerItemDS menuDesignerItemDS, string softwareId)
        {
            DataBase dbase = new DataBase();
            using (IDbConnection conn = dbase.GetConnection())
            {
                dbase.FillDatasetByID(menuDesignerItemDS, conn, "SoftwareId", softwareId);
            }
        }

        /// <summary>
        /// This function is used to get the software info
        /// </summary>
        /// <param name="menuItemDS"></param>
        /// <param name="softwareId"></param>
        public void fillMenuByID(MenuItemDS menuItemDS, string softwareId)
        {
            DataBase dbase = new DataBase();
            using (IDbConnection conn = dbase.GetConnection())
            {
                dbase.FillDatasetByID(menuItemDS, conn, "SoftwareId", softwareId);
            }
        }

        /// <summary>
        /// This function is used to get the software details
        /// </summary>
        /// <param name="appuserid"></param>
        /// <param name="rightsFor"></param>
        /// <param name="softwareId"></param>
        /// <returns></returns>
        public DataSet getDesignerMenuItemByAppUserID(string appuserid,string rightsFor,string softwareId)
        {
            DataBase dbase = new DataBase();
            DataSet designerMenuDS;
            string sql = string.Empty;
            // The query is built only for a non-null appuserid; rightsFor and softwareId are
            // escaped the same way.
            if (appuserid != null)
            {
                // Returns rows with R = 0 whatever their T, ordered by PrintOrder;
                // MenuDesignerItemID is aliased to MenuItemID so callers read the same column name
                // as from MenuItem.
                sql = "SELECT MenuDesignerItemID AS MenuItemID,MenuName,AppUserID, ParentID,Type,FormType,MISelect,MIDelete,MIInsert,MIModify,MIPrint,MIViewAdv,FormId, MethodName,Parameter,MenuDesc,GQRptMastID,CrystalFileName,SoftwareId,PrintOrder,t  FROM MenuDesignerItem  WHERE AppUserID='" + escapeSql(appuserid) + "' and  RightsFor='" + escapeSql(rightsFor) + "' and SoftwareId='" + escapeSql(softwareId) + "' and R=0  order by PrintOrder";
            }
            using (IDbConnection conn = dbase.GetConnection())
            {
                designerMenuDS = dbase.ExecuteDataset(conn, CommandType.Text, sql);
            }
            return designerMenuDS;
        }

        /// <summary>
        /// This function is used to get the App User Designer Menu Item By AppUserID
        /// </summary>
        /// <param name="appuserid"></param>
        /// <returns></returns>
        public DataSet getDesignerMenuItemByAppUserID(string appuserid)
        {
            DataBase dbase = new DataBase();
            DataSet designerMenuDS;
            string sql = string.Empty;
            if (appuserid != null)
            {
                // Only top-level entries (ParentId is null) for the user, newest CDT first; T is
                // not filtered.
                sql = "SELECT SoftwareID, MenuDesignerItemID AS MenuItemID, MenuName,AppUserID,ParentID,Type,FormType,MISelect,MIDelete,MIInsert,MIModify,MIPrint,MIViewAdv,FormId,MethodName,Parameter,Parameter1,Parameter2,MenuDesc,GQRptMastID,CrystalFileName,PrintOrder,t,CDT,ParamCount,HasMdiParent FROM MenuDesignerItem WHERE AppUserID='" + escapeSql(appuserid) + "' and  R=0 and ParentId is null  order by CDT desc";
            }
            using (IDbConnection conn = dbase.GetConnection())
            {
                designerMenuDS = dbase.ExecuteDataset(conn, CommandType.Text, sql);
            }
            return designerMenuDS;
        }
        /// <summary>
        /// This Method is to get the Menu Item by AppUserID
        /// </summary>
        /// <param name="userid"></param>
        /// <returns></returns>
        public DataSet getMenuItemByAppUserID(string userid)
        {
            DataBase dbase = new DataBase();
            DataSet ds = null;
            string sql = string.Empty;

            using (IDbConnection conn = dbase.GetConnection())
            {
                // rightsfor is fixed to "M" and @menuItemId is passed as null to
                // GetPermissionByAppUserID.
                DbCommand cmd = dbase.getStoredProcCommand("GetPermissionByAppUserID");
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                dbase.addInParameter(cmd, "@appUserID", DbType.String, userid);
                dbase.addInParameter(cmd, "@rightsfor", DbType.String, "M");
                dbase.addInParameter(cmd, "@menuItemId", DbType.String, null);
                ds = dbase.ExecuteDataset(conn, cmd);
            }
            return ds;
        }

        /// <summary>
        /// This function is used to get by App User id
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public string getByUserName(string userName)
        {
            DataBase dbase = new DataBase();
            string sql = "SELECT AppUserID,AppUserName FROM AppUser where AppUser.R=0 and AppUser.T=0 and AppUser.AppUserName='" + escapeSql(userName) + "' ";
            string appUserId;
            using (IDbConnection conn = dbase.GetConnection())
            {
                // Only the first column, AppUserID, is used; AppUserName is selected but not read.
                // The direct cast requires the scalar to be a string or null.
                appUserId = (string)dbase.ExecuteScalar(conn, CommandType.Text, sql);
            }
            return appUserId;
        }

        /// <summary>
        /// This function is used to get the softwareid
        /// </summary>
        /// <param name="softwareName"></param>
        /// <returns></returns>
        public string getBySoftwareName(string softwareName)
        {
            DataBase dbase = new DataBase();
            string sql = "SELECT SoftwareID,SoftwareName FROM Software where Software.R=0 and Software.T=0 and Software.SoftwareName='" + escapeSql(softwareName) + "' ";
            string softwareId;
            using (IDbConnection conn = dbase.GetConnection())
            {
                // Only the first column, SoftwareID, is used, and the cast requires it to be a
                // string or null.
                softwareId = (string)dbase.ExecuteScalar(conn, CommandType.Text, sql);
            }
            return softwareId;
        }

        /// <summary>
        /// This function is used to show the available Software
        /// </summary>
        /// <returns></returns>
        public DataSet getSoftwareDet()
        {
            DataBase dbase = new DataBase();
            string sql;
            sql = "SELECT SoftwareID,SoftwareName FROM Software where Software.R=0 and Software.T=0";
            using (IDbConnection conn = dbase.GetConnection())
            {
                return dbase.ExecuteDataset(conn, CommandType.Text, sql);
            }
        }

        /// <summary>
        /// This function is used to show the available yes, no or deny options
        /// </summary>
        /// <returns></returns>
        public DataSet getYesNoDeny()
        {
            DataBase dbase = new DataBase();
            string sql;
            // These PLCodeMast lookups share one shape: PLEntityId names the code list, type = 2
            // selects its entries and IntCode fixes the display order.
            sql = "SELECT IntCode,PLCodeName FROM PLCodeMast WHERE PLEntityId='#YESNODENY' AND type=2 ORDER BY IntCode";
            using (IDbConnection conn = dbase.GetConnection())
            {
                return dbase.ExecuteDataset(conn, CommandType.Text, sql);
            }
        }

        // This function is used to show the available rights for
        public DataSet getRightsFor()
        {
            DataBase dbase = new DataBase();
            string sql;
            // Returns StrCode as the value yet still orders by IntCode.
            sql = "SELECT StrCode,PLCodeName FROM PLCodeMast WHERE PLEntityId='#RIGHTSFOR' AND type=2 ORDER BY IntCode";
            using (IDbConnection conn = dbase.GetConnection())
            {
                return dbase.ExecuteDataset(conn, CommandType.Text, sql);
            }
        }

        // This function is used to show the available authen module
        public DataSet getAuthenModule()
        {
            DataBase dbase = new DataBase();
            string sql;
            sql = "SELECT StrCode,PLCodeName FROM PLCodeMast WHERE PLEntityId='#AUTHENTICATIONMODULE' AND type=2 ORDER BY IntCode";
            using (IDbConnection conn = dbase.GetConnection())
            {
                return dbase.ExecuteDataset(conn, CommandType.Text, sql);
            }
        }

        /// <summary>
        /// This function is used to show the available yes or no
        /// </summary>
        /// <returns></returns>
        public DataSet getYesNo()
        {
            DataBase dbase = new DataBase();
            string sql;
            sql = "SELECT IntCode,PLCodeName FROM PLCodeMast WHERE PLEntityId='#YESNO' AND type=2 ORDER BY IntCode";
            using (IDbConnection conn = dbase.GetConnection())
            {
                return dbase.ExecuteDataset(conn, CommandType.Text, sql);
            }
        }

        /// <summary>
        /// This function is used to show the form Type
        /// </summary>
        /// <returns></returns>
        public DataSet getFormType()
        {
            DataBase dbase = new DataBase();
            string sql;
            sql = "SELECT IntCode,PLCodeName FROM PLCodeMast WHERE PLEntityId='#FORMTYPE' AND type=2 ORDER BY IntCode";
            using (IDbConnection conn = dbase.GetConnection())
            {
                return dbase.ExecuteDataset(conn, CommandType.Text, sql);
            }
        }

        /// <summary>
        /// This function is used to show the menu item Type
        /// </summary>
        /// <returns></returns>
        public DataSet getMenuItemType()
        {
            DataBase dbase = new DataBase();
            string sql;
            sql = "SELECT IntCode,PLCodeName FROM PLCodeMast WHERE PLEntityId='#MENUITEMTYPE' AND type=2 ORDER BY IntCode";
            using (IDbConnection conn = dbase.GetConnection())
            {
                return dbase.ExecuteDataset(conn, CommandType.Text, sql);
            }
        }

        /// <summary>
        /// Replaces the row's TNo with a new number from TranDB.getTranNo()
        /// </summary>
        /// <param name="menuDesignerItemDS"></param>
        private void replanceTranNo(MenuDesignerItemDS menuDesignerItemDS)
        {
            string TnNo = string.Empty;
            TnNo = TranDB.getTranNo();
            // Assumes the Software table already holds a row. "tno" finds the column whatever its
            // case, because DataColumnCollection falls back to a case-insensitive match.
            DataRow drow = menuDesignerItemDS.Tables["Software"].Rows[0];
            drow["tno"] = TnNo;
        }

        /// <summary>
        /// Replaces the row's TNo with a new number from TranDB.getTranNo()
        /// </summary>
        /// <param name="menuItemDS"></param>
        private void replanceTranNoMenu(MenuItemDS menuItemDS)
        {
            string TnNo = string.Empty;
            TnNo = TranDB.getTranNo();
            DataRow drow = menuItemDS.Tables["Software"].Rows[0];
            drow["tno"] = TnNo;
        }

        /// <summary>
        /// This Function is used to transfer MenuDesignerItem to MenuItem
        /// </summary>
        public void setMenuItemfromDesigner()
        {
            DataBase dbase = new DataBase();
            using (IDbConnection conn = dbase.GetConnection())
            {
                // The copy from MenuDesignerItem to MenuItem is done entirely by the
                // MenuDesignerToMenuItem procedure.
                dbase.ExecuteNonQuery(conn, CommandType.StoredProcedure, "MenuDesignerToMenuItem");
            }

        }

        /// <summary>
        /// This function is used to get the Class name from the menuitem
        /// </summary>
        /// <param name="menuItemId"></param>
        /// <returns></returns>
        public string getClassName(string menuItemId)
        {
            DataBase dbase = new DataBase();
            string entityName;
            // The value returned as the class name is the FormId of a menu item with R = 0 and T =
            // 0.
            string sql = "SELECT MenuItem.FormId FROM MenuItem" + " WHERE (MenuItem.R = 0)" +
                 " AND (MenuItem.T = 0) AND MenuItem.MenuItemID ='" + escapeSql(menuItemId) + "'";
            using (IDbConnection conn = dbase.GetConnection())
            {
                entityName = (string)dbase.ExecuteScalar(conn, CommandType.Text, sql);
            }
            return entityName;
        }

        /// <summary>
        /// This function is used to get the menus by menuitemid
        /// </summary>
        /// <param name="menuItemId"></param>
        /// <returns></returns>
        public DataSet getByMenuItemId(string menuItemId)
        {
            DataBase dbase = new DataBase();
            string sql = "SELECT MenuItem.* FROM MenuItem WHERE (R = 0) AND (T = 0) AND MenuItem.MenuItemID ='" + escapeSql(menuItemId) + "'";
            DataSet menuDs;
            using (IDbConnection conn = dbase.GetConnection())
            {
                menuDs = dbase.ExecuteDataset(conn, CommandType.Text, sql);
            }
            return menuDs;
        }

        /// <summary>
        /// This function is used to get the menuitemid by form id
        /// </summary>
        /// <param name="formId"></param>
        /// <param name="filterConditions"></param>
        /// <returns></returns>
        public string getMenuItemIdByFormID(string formId, string filterConditions)
        {
            DataBase dbase = new DataBase();
            object obj = null;
            string sql = "SELECT MenuItem.MenuItemId " +
                                " FROM MenuItem WHERE (R = 0)" +
                                 " AND (T = 0) AND " +
                                 " MenuItem.FormID ='" + escapeSql(formId) + "' AND " +
                                 "MenuItem.SoftwareID='" + Settings.softwareInfo.softwareId + "' AND " +
                                 filterConditions;
            string menuItemID = string.Empty;
            using (IDbConnection conn = dbase.GetConnection())
            {
                obj = dbase.ExecuteScalar(conn, CommandType.Text, sql);
            }
            // A missing row leaves an empty result; a NULL MenuItemId also ends up empty, since
            // DBNull.ToString returns an empty string.
            if (obj != null)
            {
                menuItemID = obj.ToString();
            }
            return menuItemID;
        }

        /// <summary>
        /// This function is used to get the form type by menuitemid
        /// </summary>
        /// <param name="menuItemID"></param>
        /// <returns></returns>
        public int getFormTypeByMenuItemID(string menuItemID)
        {
            DataBase dbase = new DataBase();
            object obj = null;
            string sql = "SELECT MenuItem.FormType " +
                                " FROM MenuItem WHERE (R = 0)" +
                                 " AND (T = 0) AND " +
                                 " MenuItem.MenuItemID ='" + escapeSql(menuItemID) + "' AND " +
                                 "MenuItem.SoftwareID='" + Settings.softwareInfo.softwareId +"'";
            int formType = 0;
            using (IDbConnection conn = dbase.GetConnection())
            {
                obj = dbase.ExecuteScalar(conn, CommandType.Text, sql);
            }
            if (obj != null)
            {
                // A NULL FormType reaches int.Parse as an empty string and throws FormatException;
                // a missing row leaves the result at 0.
                formType = int.Parse(obj.ToString());
            }
            return formType;
        }

        /// <summary>
        /// This function is used to get the Formid for menu item id
        /// </summary>
        /// <param name="menuitemid"></param>
        /// <returns></returns>
        public string getFormIDByMenuItemId(string menuitemid)
        {
            // Unlike the other MenuItem lookups, this one does not filter on R or T, so rows with
            // either set still match.
            string sql = "SELECT MenuItem.FormID FROM MenuItem " +
                " WHERE MenuItem.MenuItemID ='" + escapeSql(menuitemid) + "'";
            object result;
            DataBase dbase = new DataBase();
            using (IDbConnection conn = dbase.GetConnection())
            {
                result = dbase.ExecuteScalar(conn, CommandType.Text, sql);
            }
            // Both a missing row and a NULL FormID yield an empty string.
            return (result != null && result != System.DBNull.Value) ? result.ToString() : string.Empty;
        }

        /// <summary>
        /// This function is used to get the menu designer details by menuitemid
        /// </summary>
        /// <param name="menuItemId"></param>
        /// <returns></returns>
        public DataSet getMenuDesignerByMenuItemId(string menuItemId)
        {
            DataBase dbase = new DataBase();
            string sql = "SELECT MenuDesignerItem.MenuName,MenuDesignerItem.Type, MenuDesignerItem.FormType, MenuDesignerItem.MISelect, MenuDesignerItem.MIDelete, MenuDesignerItem.MIInsert, MenuDesignerItem.MIModify, MenuDesignerItem.MIPrint,MenuDesignerItem.MIViewAdv,MenuDesignerItem.DesignedBy,MenuDesignerItem.Qa, MenuDesignerItem.TestBy, MenuDesignerItem.PrintOrder, MenuDesignerItem.FormId,MenuDesignerItem.MethodName,MenuDesignerItem.CreatedBy,MenuDesignerItem.ShortCut,MenuDesignerItem.RightsFor,MenuDesignerItem.AuthenticationModule,MenuDesignerItem.ModuleName,MenuDesignerItem.FormId,MenuDesignerItem.FromTable,MenuDesignerItem.SelectCondi,MenuDesignerItem.MenuDesc,MenuDesignerItem.EnableOption,MenuDesignerItem.HasMdiParent,MenuDesignerItem.Parameter,MenuDesignerItem.parameter1,MenuDesignerItem.parameter2,MenuDesignerItem.parameter3,MenuDesignerItem.BreakBar,MenuDesignerItem.GQRptMastID,MenuDesignerItem.CrystalFileName,MenuDesignerItem.ParamCount,MenuDesignerItem.ReportId FROM MenuDesignerItem WHERE (R = 0) AND (T = 0) AND MenuDesignerItem.MenuDesignerItemID ='" + escapeSql(menuItemId) + "'";
            DataSet menuDs;
            using (IDbConnection conn = dbase.GetConnection())
            {
                menuDs = dbase.ExecuteDataset(conn, CommandType.Text, sql);
            }
            return menuDs;
        }

        /// <summary>
        /// This function is used to get the swmenu entiry properties
        /// </summary>
        /// <param name="condiStr"></param>
        /// <returns></returns>
        public string getSwMenuEntityByCondi(string condiStr)
        {
            DataBase dbase = new DataBase();
            string formID;
            string sql = "SELECT FormId FROM MenuDesignerItem WHERE (MenuDesignerItem.R = 0)" +
                " AND (MenuDesignerItem.T = 0) AND " + condiStr;
            using (IDbConnection conn = dbase.GetConnection())
            {
                formID = (string)dbase.ExecuteScalar(conn, CommandType.Text, sql);
            }
            return formID;
        }

        /// <summary>
        /// This Method is to get Designer Menu Items
        /// </summary>
        /// <returns></returns>
        public DataTable getDesignerMenuItems()
        {
            // Builds a fixed in-memory list without touching the database; each Rows.Add lists its
            // values in the column order declared above.
            DataTable dt = new DataTable("DesignerMenu");
            dt.Columns.Add("MenuItemId", typeof(string));
            dt.Columns.Add("MenuName", typeof(string));
            dt.Columns.Add("Type", typeof(int));
            dt.Columns.Add("MethodName", typeof(string));
            dt.Columns.Add("FormID", typeof(string));
            dt.Columns.Add("ReportID", typeof(string));
            dt.Columns.Add("SlNo", typeof(int));
            dt.Columns.Add("ParamCount", typeof(int));
            dt.Columns.Add("HasMdiParent", typeof(int));
            // The first three entries open a form through loadMe with ParamCount 1 and
            // HasMdiParent 1; the five lettered entries carry no method or form and have 0 for
            // both.
            dt.Rows.Add("#TESTVIEWER", "REPORT AND METHOD VIEWER SCREEN", 2, "loadMe", "WinUI.TestViewer", string.Empty, 0, 1, 1);
            dt.Rows.Add("#INBUILTENTRY", "BACKEND RELATED SCREEN", 2, "loadMe", "WinUI.InbuiltMain", string.Empty, 0, 1, 1);
            dt.Rows.Add("#TITEMSTATUS", "TEST ITEM STATUS", 2, "loadMe", "WinUI.Form3", string.Empty, 0, 1, 1);
            dt.Rows.Add("#B", "SMART BANK", 2, string.Empty, string.Empty, string.Empty, 0, 0, 0);
            dt.Rows.Add("#I", "INVENTORY", 2, string.Empty, string.Empty, string.Empty, 0, 0, 0);
            dt.Rows.Add("#C", "COMMON AC AND INV", 2, string.Empty, string.Empty, string.Empty, 0, 0, 0);
            dt.Rows.Add("#P", "PIPE", 2, string.Empty, string.Empty, string.Empty, 0, 0, 0);
            dt.Rows.Add("#T", "TEMPLE", 2, string.Empty, string.Empty, string.Empty, 0, 0, 0);
            return dt;
        }

        /// <summary>
        /// This function is used to get the GetSoftware List
        /// </summary>
        /// <returns></returns>
        public DataSet getSoftwareList()
        {
            // SoftwareName is rebuilt as "id-name", e.g. "S1" and "Stock" give "S1-Stock"; under
            // SQL Server's default null handling a NULL in either part makes the whole value NULL.
            string sql = "SELECT  SoftwareId, SoftwareId + '-' + SoftwareName As SoftwareName  FROM Software WHERE R = 0  AND T = 0";
            DataSet ds;
            DataBase dbase = new DataBase();
            using (IDbConnection conn = dbase.GetConnection())
            {
                ds = dbase.ExecuteDataset(conn, CommandType.Text, sql);
            }
            return ds;
        }

        /// <summary>
        /// This function is used to get the getTotMenus
        /// </summary>
        /// <returns></returns>
        public int getTotMenus()
        {
            // Counts non-null slno in every row, including those with R or T set. COUNT returns
            // int in SQL Server, which the cast relies on.
            string sql = "select count(slno) from MenuDesignerItem";
            DataBase dbase = new DataBase();
            int totvalue = 0;
            using (IDbConnection conn = dbase.GetConnection())
            {
                totvalue = (int)dbase.ExecuteScalar(conn, CommandType.Text, sql);
            }
            return totvalue;
        }

        /// <summary>
        /// This function is used to get the menu parent name
        /// </summary>
        /// <param name="menuitemid"></param>
        /// <returns></returns>
        public string getMenuParentName(string menuitemid)
        {
            string sql = "SELECT ParentId FROM MenuItem WHERE MenuItemId ='" + escapeSql(menuitemid) + "'";
            object result, result1 = null;
            DataBase dbase = new DataBase();
            using (IDbConnection conn = dbase.GetConnection())
            {
                // The parent id is read first and its name second, on the same open connection; a
                // null or DBNull ParentId skips the second query.
                result = dbase.ExecuteScalar(conn, CommandType.Text, sql);
                if (result != null && result != System.DBNull.Value)
                {
                    sql = "SELECT MenuName FROM MenuItem WHERE MenuItemId ='" + escapeSql(result.ToString()) + "'";
                    result1 = dbase.ExecuteScalar(conn, CommandType.Text, sql);
                }
            }
            // A missing parent gives an empty string, and so does a NULL MenuName, since
            // DBNull.ToString returns empty.
            return (result1 == null) ? string.Empty : result1.ToString();
        }

        /// <summary>
        /// This function is used to delete all the rows from the menu item
        /// </summary>
        public void clearRowsFromMenuItem()
        {
            // No WHERE clause: every MenuItem row is removed, whatever its R or T.
            string sql = "Delete from MenuItem ";
            object result;
            DataBase dbase = new DataBase();
            using (IDbConnection conn = dbase.GetConnection())
            {
                result = dbase.ExecuteScalar(conn, CommandType.Text, sql);
            }
        }

        /// <summary>
        /// This function is used to escape a value written into a sql string
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string escapeSql(string value)
        {
            // Doubles single quotes so the value stays inside its literal, e.g. O'Neil becomes
            // O''Neil; null yields an empty string.
            return value == null ? string.Empty : value.Replace("'", "''");
        }
    }
}

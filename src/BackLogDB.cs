/*
 * Reads change and deletion log rows from a BackLog table in a second database, named after the
 * connection's current database with _P appended, and joins them to MenuItem and AppUser in the
 * current database. getBackLogList passes the condition 1=1 to getBackLogLstByCondi, which
 * qualifies the caller's condition with that database name before splicing it in.
 * getMenuItemListFromBacklog lists the distinct menus that have log rows, and each call opens and
 * disposes its own connection.
 */
using System;
using System.Windows.Forms;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Common;


namespace DataAccess {
	/// <summary>
	/// Is data access layer for backlog
	/// </summary>
	public class BackLogDB {
		#region GeneratedDB_Implementation
		/// <summary>
		/// A new instance of the Database Layer class named <see cref="BackLogDB"/>
		/// </summary>
		public BackLogDB() {

		}
		#endregion		

		#region getBackLogList

		/// <summary>
		/// Returns the backlog data
		/// </summary>
		/// <returns>Dataset</returns>
		public DataSet getBackLogList() {     			
			// 1=1 holds for every row, so the unfiltered list goes through the same query path as
			// filtered calls.
			return getBackLogLstByCondi("1=1");
		}
		#endregion

		#region getBackLogLstByCondi
		/// <summary>
		/// Returns the backlog report by conditions
		/// </summary>
		/// <returns>Dataset</returns>
        public DataSet getBackLogLstByCondi(string condiStr)
        {
			DataBase sysDB = new DataBase();

			using (IDbConnection conn = sysDB.GetConnection()) {
				string strSql;
				try
                {

                    string hoDBName = conn.Database + "_P";//this is ho dbname, its always assumes hoDBName = ModuleDBName + _P

                    // hoDBName becomes the _P database name, a dot and Settings.dbFuncPfix, so
                    // appending BackLog yields a qualified table name. The whole condition is then
                    // upper-cased, quoted values included, and every BACKLOG in it gets this
                    // prefix: with database Shop and a prefix of dbo., "backlog.mid = 5" becomes
                    // "Shop_P.dbo.BACKLOG.MID = 5".
                    hoDBName = hoDBName + "." + Settings.dbFuncPfix;

                    condiStr = condiStr.ToUpper();
                    condiStr = condiStr.Replace("BACKLOG", hoDBName + "BACKLOG");

                    // LogType is 'Delete' when LogFlag is 1 and 'Modification' for any other
                    // value, including null; IdLogDesc is LogDesc followed by FactId. MenuItem and
                    // AppUser resolve in the current database, and log rows are limited to R=0 and
                    // T=0 and sorted newest EDT first.
                    strSql = "SELECT "
                       + hoDBName + "BackLog.BackLogId,"
                       + hoDBName + "BackLog.FactId,"
                       + hoDBName + "BackLog.mid,"
                       + hoDBName + "BackLog.uid,"
                        + hoDBName + "BackLog.LogDesc,"
                       + hoDBName + "BackLog.CDt,"
                       + hoDBName + "BackLog.LocId,"
                       + hoDBName + "BackLog.xmlDs,"
                       + hoDBName + "BackLog.EDT, "
                       + hoDBName + "BackLog.LogDesc +"
                       + hoDBName + "BackLog.FactId AS IdLogDesc,BackLog.LogFlag, BackLog.BID, "
                       + "+MenuItem.MenuName ,AppUser.AppUserName, "
                       + "LogType = case "
                       + hoDBName + "BackLog.LogFlag when 1 then 'Delete' "
                       + "else 'Modification' "
                       + "end "
                       + "FROM "
                       + hoDBName + " BackLog INNER JOIN MenuItem ON "
                       + hoDBName + "BackLog.mid = MenuItem.MenuItemID AND "
                       + "MenuItem.R = 0 AND MenuItem.T = 0 INNER JOIN "
                       + "AppUser ON "
                       + hoDBName + "BackLog.uid = AppUser.AppUserID AND "
                       + "AppUser.R = 0 AND AppUser.T = 0 WHERE   "
                       + condiStr + " AND  ("
                       + hoDBName + "BackLog.R = 0) AND ("
                       + hoDBName + "BackLog.T = 0) ORDER BY "
                       + hoDBName + "BackLog.EDT DESC";

                    return sysDB.ExecuteDataset(conn, CommandType.Text, strSql);
                }
                catch (Exception)
                {
                    throw;
                }
			}
		}
		#endregion

		#region getMenuItemListFromBacklog
		/// <summary>
		/// Returns Menu List from Backlog
		/// </summary>
		/// <returns>Dataset</returns>
		public DataSet getMenuItemListFromBacklog() {
			DataSet ds;
			DataBase sysDB = new DataBase();
			
			using (IDbConnection conn = sysDB.GetConnection()) {
				try {
					string hoDBName = conn.Database + "_P";//this is ho dbname, its always assumes hoDBName = ModuleDBName + _P
					// Qualifies BackLog with a literal .dbo. rather than Settings.dbFuncPfix.
					// DISTINCT collapses the log rows to one row per active MenuItem that has at
					// least one BackLog entry with a matching mid.
					string strSql = " select distinct MenuItem.MenuItemID,MenuItem.MenuName from " + hoDBName + ".dbo.backlog "
                        + " INNER JOIN MenuItem ON " 
						+ hoDBName +".dbo.BackLog.mid = MenuItem.MenuItemID AND MenuItem.R = 0  AND MenuItem.T = 0 ";

					ds = sysDB.ExecuteDataset(conn, CommandType.Text, strSql);
                    
				} catch (Exception ex) {
				
					throw ex;
				}
			}

			return ds;
		}
		#endregion

	}
	
}

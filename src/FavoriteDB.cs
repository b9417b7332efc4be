/*
 * Reads and saves Favorite rows, each linking an application user to a menu item with a
 * Printorder. Reads filter by user, by menu item, or by user plus software through a join to
 * MenuItem, and order by Printorder. The two single lookups return a FavoriteId. post prepares the
 * DataSet before opening a connection, then updates Favorite and DataForHo on one ReadCommitted
 * transaction and commits.
 */
using System;
using System.Data;

using Common;

namespace DataAccess
{
	public class FavoriteDB
	{
		public FavoriteDB()
		{}

		#region Method fillByID

		/// <summary>
		/// Fills the caller's DataSet into its Favorite table and returns that same instance.
		/// </summary>
		public DataSet fillByID(DataSet ds,string appUserID)
		{
			string strSql = "SELECT * FROM Favorite where Favorite.R=0 and Favorite.T=0 and Favorite.AppUserId='"
                + sqlEscape(appUserID) + "' order by Printorder";
			DataBase dataBase = new DataBase();
			using (IDbConnection conn = dataBase.GetConnection())
			{
				dataBase.FillDataset(conn, CommandType.Text, strSql, ds, new string[] { "Favorite" });
				return ds;
			}

		}
		#endregion

		#region Method getFavoriteByappUserID
		public DataSet getFavoriteByappUserID(string appUserId,string softwareId)
		{
			DataBase dataBase = new DataBase();
			DataSet dsFavorite= new DataSet();
			
			string strSql = "";
			strSql = "SELECT     Favorite.FavoriteId, Favorite.MenuItemId, Favorite.AppUserId, MenuItem.SoftwareId ";
			strSql=strSql+" FROM         Favorite  INNER JOIN ";
			// The SoftwareId and MenuItem flag tests sit in the inner join's ON clause, so they
			// drop favorites exactly as a WHERE condition would.
			strSql=strSql+" MenuItem ON Favorite.MenuItemId = MenuItem.MenuItemId AND MenuItem.R = 0 AND MenuItem.T = 0 AND MenuItem.SoftwareId='"+sqlEscape(softwareId)+"'";
			strSql=strSql+" where Favorite.R=0 and Favorite.T=0 and Favorite.AppUserId='"+sqlEscape(appUserId)+"' order by Favorite.Printorder";

			using (IDbConnection conn = dataBase.GetConnection())
			{
				dataBase.FillDataset(conn, CommandType.Text, strSql, dsFavorite, new string[] { "Favorite" });
				return dsFavorite;
			}
		}

		#endregion
		#region Method post
		public bool post(DataSet favoriteDS, EntryEnum entry)
		{
			try
			{
				DataBase dataBase = new DataBase();
				// Preparation runs before any connection or transaction exists, so its failures
				// are wrapped in DALException before any database work starts.
				dataBase.prepareDsForUpdation(favoriteDS, "Favorite", entry);
			
				using (IDbConnection conn = dataBase.GetConnection())
				{
					IDbTransaction tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
					
					// Update the Dataset.
					dataBase.UpdateDataset(favoriteDS, entry, tran, "Favorite", "FavoriteId");
					
					// Update DataForHO Table.
					dataBase.UpdateDataForHO(favoriteDS, entry, tran, "Favorite", "FavoriteId");
					// Commit the transaction.
					tran.Commit();
					
					return true;
				}
			}
				// Catch the DALException and TransactionException.
			catch(Exception ex)
			{
				// Throw the typed DataAcessLayer Exception.
				throw new DALException
					(ex.Message + " [Updatefailure]", ex, favoriteDS);
                
			}
		}
		#endregion

        #region Method repalceTranNo

        /// <summary>
        /// Stamps every non-deleted Favorite row's tno with one number from TranDB.getTranNo;
        /// deleted rows are skipped because reading or writing their fields throws.
        /// </summary>
        private void replanceTranNo(DataSet ds)
		{
			string strTNo = TranDB.getTranNo();
			foreach (DataRow rdr in ds.Tables["Favorite"].Rows)
			{
				if (rdr.RowState != DataRowState.Deleted)
				{
					rdr["tno"] = strTNo;
				}
			}
		}
		#endregion
		
		#region Method getFavBymenuItemId
		public string getByMenuItemId(string menuItemId)
		{
			DataBase dataBase = new DataBase();
			
			string strSql = "SELECT FavoriteId,AppUserId FROM Favorite where Favorite.R=0 and Favorite.T=0 and Favorite.MenuItemId='"
				+ sqlEscape(menuItemId) + "' order by Printorder";
			string strFavId;
			using (IDbConnection conn = dataBase.GetConnection())
			{
				// The cast to string means a missing row reaches the caller as null, not as an
				// empty string.
				strFavId = (string)dataBase.ExecuteScalar(conn, CommandType.Text, strSql);
			}
			return strFavId;
		}
		#endregion
		#region Method getFavoriteMenuIsExist
		public string getFavoriteMenuIsExist(string menuItemId, string appuserId)
		{
			DataBase dataBase = new DataBase();
			
			string strSql = "SELECT FavoriteId,AppUserId FROM Favorite where Favorite.R=0 and Favorite.T=0 and Favorite.MenuItemId='"
				+ sqlEscape(menuItemId) + "' and Favorite.AppUserId='"
				+ sqlEscape(appuserId) + "' order by Printorder";
		
			string result=string.Empty;
			using (IDbConnection conn = dataBase.GetConnection())
			{
				// A null or DBNull result maps to an empty string, which callers get when no live
				// Favorite links this menu item and user.
				object results=dataBase.ExecuteScalar(conn, CommandType.Text, strSql);
				if(results==null || results==DBNull.Value || results=="")
				{
					result=string.Empty;
				}
				else
				{
				  result=results.ToString();	
				}
			}
			return result;
		}
		#endregion

		#region Method sqlEscape
		/// <summary>
		/// Doubles single quotes so values stay inside their quoted literals; null passes through
		/// unchanged.
		/// </summary>
		private static string sqlEscape(string value)
		{
			return (value == null) ? null : value.Replace("'", "''");
		}
		#endregion
	}

}

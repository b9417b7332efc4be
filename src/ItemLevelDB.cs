/*
 * Loads, saves and queries ItemLevelMast records and their ItemLevelDet rows, which hold MinQty,
 * MaxQty, MinRatePer and MaxRatePer per item and location. fillByID and post work on a typed
 * Common.ItemLevelDS. post prepares the dataset, then runs tracking, the main update and
 * UpdateDataForHO inside one ReadCommitted transaction. The query methods each open their own
 * connection and return a DataSet. The min/max methods pick the latest level row by dt, either for
 * one item and location or for every item at a list of locations.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace DataAccess
{
	public class ItemLevelDB
	{
		public ItemLevelDB()
		{
		}

        /// <summary>
        /// Doubles single quotes so the value stays inside its '...' literal; null stays null.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Fills ds with the record whose ItemLevelMastID column equals strItemLevelMastID, through
        /// DataBase.FillDatasetByID on a connection disposed afterwards.
        /// </summary>
        public void fillByID(Common.ItemLevelDS ds, string strItemLevelMastID)
        {
            DataBase db=new DataBase();
            using (IDbConnection conn = db.GetConnection())
            {
                db.FillDatasetByID(ds, conn, "ItemLevelMastID", strItemLevelMastID);
            }
        }

        /// <summary>
        /// Sets TNo on the first ItemLevelMast row to a number from TranDB.getTranNo. The table
        /// must already hold at least one row, or Rows[0] throws.
        /// </summary>
        private void replanceTranNo(Common.ItemLevelDS ds)
        {
            string tranNo;
            tranNo = TranDB.getTranNo();
            DataRow dr= ds.Tables["ItemLevelMast"].Rows[0];
            dr["TNo"] = tranNo;
        }

        /// <summary>
        /// Returns true only after the commit. Any failure is rethrown as a DALException that
        /// carries the message with ' [Updatefailure]' appended, the original exception and ds, so
        /// false is never returned.
        /// </summary>
        public bool post(Common.ItemLevelDS ds, Common.EntryEnum entry)
        {
            try
            {
                DataBase db = new DataBase();
                // The dataset is prepared for the entry mode before the connection opens and the
                // transaction begins.
                db.prepareDsForUpdation(ds, "ItemLevelMast", entry);
                using (IDbConnection conn = db.GetConnection())
                {
                    // TrackUpdate, UpdateDataset and UpdateDataForHO all receive this transaction.
                    // Their work is committed together once the last of them returns.
                    IDbTransaction tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                    db.TrackUpdate(ds, entry, tran, "ItemLevelMast", "ItemLevelMastId");
                    // Copies the ItemLevelMastId of the first ItemLevelMast row into LogDesc of
                    // the first LogMast row, after TrackUpdate and before the updates. Both tables
                    // need a row, or this line throws and the commit is not reached.
                    ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["ItemLevelMast"].Rows[0]["ItemLevelMastId"];
                    db.UpdateDataset(ds, entry, tran, "ItemLevelMast", "ItemLevelMastID");
                    db.UpdateDataForHO(ds, entry, tran, "ItemLevelMast", "ItemLevelMastID");
                    tran.Commit();
                    return true;
                }
            }
            catch (Exception error)
            {
                throw new Common.DALException(error.Message + " [Updatefailure]", error, ds);
            }
        }

        public DataSet getentityproperty(string ItemLevelMastID)
        {
            DataBase db = new DataBase();
            string sql = "SELECT ItemLevelMast.ItemLevelMastId,ItemLevelMast.MId FROM ItemLevelMast WHERE (ItemLevelMast.T = 0) AND (ItemLevelMast.R = 0) AND ItemLevelMast.ItemLevelMastid='" + SqlText(ItemLevelMastID) + "'";
           
            using (IDbConnection conn = db.GetConnection())
            {               
                return db.ExecuteDataset(conn, CommandType.Text, sql);
            }
        }

        public DataSet getItemLevelList()
        {
            DataBase db = new DataBase();
            // Lists records with R = 0 whatever their T value, newest Dt first.
            string sql = "SELECT ItemLevelMastId,locid,Dt,Refno,T FROM ItemLevelMast WHERE  (R = 0) order by Dt desc ";
            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, sql);
            }
        }

        public DataSet getItemLevelListByCondi(string condiString)
        {
            DataBase db = new DataBase();
            // condiString is joined with AND after R = 0, so it must be a complete, non-empty
            // condition.
            string sql = "SELECT ItemLevelMastId,locid,Dt,Refno,T FROM ItemLevelMast  WHERE  (R = 0) AND " + condiString + " order by Dt desc ";
            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, sql);
            }
        }

        /// <summary>
        /// Returns the item id, ItName and CitCode for each ItemLevelDet row of the given record,
        /// with R = 0 and T = 0 on both tables.
        /// </summary>
        public DataSet getItemnNoValueListByItemLevelMastId(string strItemLevelMastID)
        {
            DataBase db = new DataBase();
            string sql = " SELECT ItemLevelDet.ItmastId, ItMast.ItName, ItMast.CitCode " +
                                " FROM ItemLevelDet LEFT JOIN ItMast ON ItemLevelDet.ItmastId = ItMast.ItMastID " +
                                " WHERE ItemLevelDet.R = 0 AND ItemLevelDet.T = 0 AND Itmast.R = 0 AND Itmast.T = 0  AND ItemLevelDet.ItemLevelMastId = '" + SqlText(strItemLevelMastID) + "'";
            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, sql);
            }
        }

        /// <summary>
        /// Returns the item id and citcode for the record's ItemLevelDet rows. The INNER JOIN
        /// leaves out lines without an ItMast row that has R = 0 and T = 0.
        /// </summary>
        public DataSet getCitListByItemLevelMastId(string strItemLevelMastID)
        {
            DataBase db = new DataBase();
            string sql = "SELECT ItemLevelDet.Itmastid,Itmast.citcode FROM ItemLevelDet INNER JOIN Itmast " +
                          " ON ItemLevelDet.itmastid = Itmast.itmastid WHERE Itmast.T = 0 AND Itmast.R = 0 AND ItemLevelDet.T = 0 " +
                          " AND ItemLevelDet.ItemLevelMastId ='" + SqlText(strItemLevelMastID) + "'";
            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, sql);
            }
        }

        /// <summary>
        /// TOP 1 with ORDER BY dt DESC returns the latest MinQty and MinRatePer for the item and
        /// location, or an empty table when none exists.
        /// </summary>
        public DataSet getMinStockLevel(string itmastID,string locID)
        {
            DataBase db = new DataBase();
            string sql = "SELECT TOP 1 MinQty, MinRatePer FROM ItemLevelDet WHERE (R = 0) AND (T = 0) AND ItMastID = '" + SqlText(itmastID) + "' AND locId ='" + SqlText(locID) + "'ORDER BY dt DESC";
            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, sql);
            }
        }   

        /// <summary>
        /// Same as getMinStockLevel, but for MaxQty and MaxRatePer.
        /// </summary>
        public DataSet getMaxStockLevel(string itmastID, string locID)
        {
            DataBase db = new DataBase();
            string sql = "SELECT TOP 1 MaxQty, MaxRatePer FROM ItemLevelDet WHERE (R = 0) AND (T = 0)  AND ItMastID = '" + SqlText(itmastID) + "' AND LocId = '" + SqlText(locID) + "' ORDER BY dt DESC";
            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, sql);
            }
        }

        /// <summary>
        /// locIdList goes into IN(...) unquoted, so it must already be a comma-separated list of
        /// quoted ids, e.g. 'L1','L2'. dt is quoted through SqlText, and only rows dated on or
        /// before it count.
        /// </summary>
        public DataSet getMinStockLevelList(string locIdList, string dt)
        {
            DataBase db = new DataBase();
            // Picks one row per location and item. The subquery joins locid, itmastid and the
            // style-120 text of dt and edt into one key and takes the largest key per group; the
            // outer row must carry that key. Style-120 text sorts like the dates, so the latest dt
            // wins and a tie on dt goes to the later edt; e.g. rows dated d1 < d2 <= dt give the
            // d2 row. With default NULL concatenation, a NULL edt makes the key NULL, and that row
            // never matches.
            string strSql = "SELECT locId,itmastid,minqty,minrateper FROM itemleveldet where R=0 and t=0  and locid IN(" + locIdList + ") AND dt<='" + SqlText(dt) + "' " +
                            "AND itemleveldet.locid + itmastid + CONVERT(CHAR(20),itemleveldet.dt,120) + CONVERT(CHAR(20),itemleveldet.edt,120) IN (SELECT " + 
                            " ilMaxedt.locid + ilMaxedt.itmastid + MAX(CONVERT(CHAR(20),ilMaxedt.dt,120) + CONVERT(CHAR(20),ilMaxedt.edt,120)) FROM itemleveldet ilMaxedt " + 
                            "WHERE ilMaxedt.r = 0 AND ilMaxedt.t = 0  AND ilMaxedt.locid IN (" + locIdList + ") AND ilMaxedt.dt <='" + SqlText(dt) + "' " +
                            "GROUP BY ilMaxedt.locId,ilMaxedt.itmastid )";
            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, strSql);
            }
        }

        /// <summary>
        /// Same selection as getMinStockLevelList, but it returns MaxQty and MaxRatePer.
        /// </summary>
        public DataSet getMaxStockLevelList(string locIdList, string dt)
        {
            DataBase db = new DataBase();
            string strSql = "SELECT locId,itmastid,MaxQty,MaxRatePer FROM itemleveldet where R=0 and t=0  and locid IN (" + locIdList + ") AND dt<='" + SqlText(dt) + "' " +
                            "AND itemleveldet.locid + itmastid + CONVERT(CHAR(20),itemleveldet.dt,120) + CONVERT(CHAR(20),itemleveldet.edt,120) IN (SELECT " + 
                            "ilMaxedt.locid + ilMaxedt.itmastid + MAX(CONVERT(CHAR(20),ilMaxedt.dt,120) + CONVERT(CHAR(20),ilMaxedt.edt,120)) FROM itemleveldet ilMaxedt " + 
                            "WHERE ilMaxedt.r = 0 AND ilMaxedt.t = 0  AND ilMaxedt.locid IN (" + locIdList + ") AND ilMaxedt.dt <='" + SqlText(dt) + "' " +
                            "GROUP BY ilMaxedt.locId,ilMaxedt.itmastid )";
            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, strSql);
            }
        }

      
	}

}

/*
 * Queries batch and track records: ItSub rows for batch lists and lookups, and ItRefmast rows for
 * track numbers with their stock balance. Each method builds a SQL string, runs it on a connection
 * from DataBase inside a using block and returns the result, so calls share nothing. Id and number
 * arguments go through SqlText before they are quoted, while getItBacthListByCondi appends its
 * condition text unchanged.
 */
namespace DataAccess
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using Common;

    public class ItBatchDB
    {
        public ItBatchDB()
        {
        }

        /// <summary>
        /// Doubles single quotes so the value stays inside its '...' literal; null stays null.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public DataSet getItBacthList()
        {
            DataBase db = new DataBase();
            string sql = "SELECT ItSub.ItSubId,ItSub.BatchNo,ItSub.ExpDt,ItSub.ManufactDt FROM ItSub WHERE ItSub.R = 0 AND ItSub.T =0 ";

            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, sql);
            }
        }

        /// <summary>
        /// Only R = 0 is fixed here. T is returned as a column, and any T filter must come from
        /// condition, which must be a complete, non-empty expression. Rows come back newest TNO
        /// first.
        /// </summary>
        public DataSet getItBacthListByCondi(string condition)
        {
            DataBase db = new DataBase();
            string sql = "SELECT ItSub.ItSubId,ItSub.BatchNo,ItSub.ExpDt,ItSub.ManufactDt,T FROM ItSub WHERE ItSub.R = 0 AND " + condition + " order BY TNO desc";

            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, sql);
            }
        }

        public DataSet getItBatchNoList()
        {
            DataBase db = new DataBase();
            string sql = "SELECT ItSub.ItSubId,ItSub.BatchNo FROM ItSub WHERE ItSub.R = 0 AND ItSub.T = 0";

            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, sql);
            }
        }

        /// <summary>
        /// Returns the ItSubId for a batch number, or an empty string when the query returns null.
        /// A NULL ItSubId comes back as DBNull, whose ToString is also empty.
        /// </summary>
        public string getByBatchNo(string batchno)
        {
            DataBase db = new DataBase();
            string sql = "SELECT ItSub.ItSubId FROM ItSub WHERE ItSub.R = 0 AND ItSub.BatchNo ='" + SqlText(batchno) + "'";
            object obj1 = new object();
            using (IDbConnection conn = db.GetConnection())
            {
                obj1 = db.ExecuteScalar(conn, CommandType.Text, sql);
            }
            return obj1 == null ? string.Empty : obj1.ToString();
        }

        public DataSet getBatchListByItMastId(string itMastId)
        {
            DataBase db = new DataBase();
            string sql = "SELECT ItSub.ItSubId, ItSub.BatchNo FROM ItSub WHERE ItSub.R = 0 AND ItSub.T =0 AND ItSub.ItMastID ='" + SqlText(itMastId) + "'";

            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, sql);
            }
        }

        public DataSet getentityproperty(string itSubID)
        {
            DataBase db = new DataBase();
            string sql = "SELECT ItSub.ItMastID, ItSub.BatchNo, ItSub.ExpDt FROM ItSub WHERE (ItSub.R = 0) AND ItSub.ItSubId='" + SqlText(itSubID) + "'";

            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, sql);
            }
        }

        /// <summary>
        /// Lists the ItRefmast rows for an item with the stock balance per ItRefmastId at one
        /// location. locId limits only the balance, not which ItRefmast rows are listed.
        /// </summary>
        public DataSet getItTrackNoList(string itmastId,string locId,string trackNo)
        {
            // Derived table BatchBalance holds summed PhyBalQty per ItRefmastId from Trig_CurItem
            // for this item and location. The LEFT OUTER JOIN keeps tracks with no Trig_CurItem
            // rows, and ISNULL reports them as 0.
            string sql = "(SELECT ItRefmastId, SUM(Trig_CurItem.PhyBalQty) AS PhyBalQty FROM Trig_CurItem WHERE ItmastId = '" + SqlText(itmastId) + "' AND LocId = '" + SqlText(locId) + "' GROUP BY ItRefmastId ) AS BatchBalance";
            string sql2 = "SELECT ItRefmast.ItRefmastId,ItRefmast.ItmastId, ItRefmast.TrackNo,ItRefmast.SaleRate,ItRefmast.ExpDt,ISNULL(BatchBalance.PhyBalQty,0) AS PhyBalQty " +
                           " FROM ItRefmast LEFT OUTER JOIN " + sql + " ON ItRefmast.ItRefmastId = BatchBalance.ItRefmastId  WHERE ItRefmast.ItmastId ='" + SqlText(itmastId) + "' AND ItRefMast.R = 0 AND ItRefMast.T = 0";
 
            DataSet icTrackNoListDs = null;
            DataBase db = new DataBase();

            using (IDbConnection conn = db.GetConnection())
            {
                //first try to fetch the trackno for the given itmast
                if (!string.IsNullOrEmpty(trackNo))
                {
                    // Rows with a non-zero balance sort first, then by ItRefmast.Dt ascending. For
                    // example, an older track with 0 and a newer one with 5 list as the newer one
                    // first, then the older one.
                    icTrackNoListDs = db.ExecuteDataset(conn, CommandType.Text, sql2 + " AND ItRefmast.TrackNO ='" + SqlText(trackNo) + "' ORDER BY CASE WHEN isnull(BatchBalance.PhyBalQty,0) =0  THEN 1 ELSE 0 END ,ItRefmast.Dt");
                }

                // When no track number was given, or it matched nothing, the query reruns without
                // the TrackNO filter, so the caller gets every track of the item in the same
                // order. Tables[0] is read, so the first query must return a table.
                if (icTrackNoListDs == null || icTrackNoListDs.Tables[0].Rows.Count == 0)
                {
                    icTrackNoListDs = db.ExecuteDataset(conn, CommandType.Text, sql2 + " ORDER BY CASE WHEN isnull(BatchBalance.PhyBalQty,0) =0  THEN 1 ELSE 0 END ,ItRefmast.Dt");
                }
            }
            return icTrackNoListDs;
        }

        /// <summary>
        /// Looks up ITREFMAST rows by track number, item and location. trackno passes through
        /// Utility.CleanString instead of SqlText, while the ids are quoted through SqlText.
        /// </summary>
        public DataSet getItTrackNoListByTrackNo(string itmastid,string locId,string trackno)
        {
            string sql = "SELECT ITREFMASTID,TRACKNO FROM ITREFMAST " +
                        Settings.dbNoLockString +
                        " WHERE TRACKNO ='" + Utility.CleanString(trackno) + "' AND R= 0 AND T=0 AND Itmastid ='" + SqlText(itmastid) + "' AND LocId ='" + SqlText(locId) + "'";
            
            DataBase db = new DataBase();

            DataSet refDs;

            using(IDbConnection conn = db.GetConnection())
            {
                refDs = db.ExecuteDataset(conn, CommandType.Text,sql);
            }

            return refDs;
        }

        
    }

}

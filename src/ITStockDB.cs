/*
 * Reads item stock balances and item-location rows from the database. Each public method builds
 * one SQL statement, opens a connection through DataBase, runs it as a scalar or DataSet query,
 * and disposes the connection before returning. The sum methods put the caller's filter text after
 * WHERE, or after fixed R=0 AND T=0 terms, and turn a NULL sum into 0. The two ItMastLoc lookups
 * take item and location ids and quote them through SqlText instead. No state is kept between
 * calls, so the methods can be called in any order.
 */
namespace DataAccess
{
    using Common;
    using System;
    using System.Data;
    using System.Data.SqlClient;

    public class ITStockDB
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' literal, e.g. O'Neil
        /// becomes O''Neil. Null passes through as null, which C# concatenation treats as an empty
        /// string.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Sums PhyBalQty over the Trig_CurItem rows matching the caller's filter.
        /// filterCondiString must be a complete, non-empty condition because it is placed directly
        /// after WHERE.
        /// </summary>
        public decimal getCurrentItStock(string filterCondiString)
        {
            string sql = "SELECT SUM(PhyBalQty) AS PhyBalQty FROM Trig_CurItem " + Settings.dbNoLockString + " WHERE " + filterCondiString;
            object obj1;
            DataBase db = new DataBase();

            using (IDbConnection conn = db.GetConnection())
            {
                obj1 = db.ExecuteScalar(conn, System.Data.CommandType.Text, sql);
            }

            // SUM with no GROUP BY yields one row even when nothing matches, and that row holds
            // NULL; the DBNull case returns 0. Otherwise the value is parsed from its string form,
            // e.g. rows of 5 and -2 give 3.
            return obj1 == System.DBNull.Value ? 0 : decimal.Parse(obj1.ToString());
        }

        /// <summary>
        /// Returns one row per location with its summed PhyBalQty and LocSec name. The inner join
        /// carries LocSec.R = 0 in its ON clause, so stock rows whose location has no LocSec row
        /// with R = 0 are dropped.
        /// </summary>
        public DataSet getCurrentItStockLocWise(string filterCondiString)
        {
            string sql;
            DataSet dsItmastLoc;
            DataBase db = new DataBase();

            sql = "SELECT Trig_CurItem.LocId, SUM(Trig_CurItem.PhyBalQty) AS PhyBalQty , LocSec.name AS LocName " +
                            " FROM Trig_CurItem " + Settings.dbNoLockString +
                            " INNER JOIN  LocSec ON Trig_CurItem.LocId = LocSec.LocSecId AND LocSec.R = 0 " +
                            " WHERE " + filterCondiString + " GROUP BY Trig_CurItem.LocId,LocSec.name";
            using (IDbConnection conn = db.GetConnection())
            {
                dsItmastLoc = db.ExecuteDataset(conn, System.Data.CommandType.Text, sql);
            }

            return dsItmastLoc;
        }

        /// <summary>
        /// Sums the per-row difference PHYPURCHQTY - PHYSALESQTY over ITREFDET rows with R=0 and
        /// T=0 plus the caller's filter. A row where either column is NULL gives NULL, and SUM
        /// skips it. This query does not add Settings.dbNoLockString.
        /// </summary>
        public decimal getItStock(string filterCondiString)
        {
            string sql = "SELECT SUM(PHYPURCHQTY-PHYSALESQTY) AS PHYQTY FROM ITREFDET  WHERE R=0 AND T=0 AND " + filterCondiString;
            object obj1;
            DataBase db = new DataBase();

            using (IDbConnection conn = db.GetConnection())
            {
                obj1 = db.ExecuteScalar(conn, System.Data.CommandType.Text, sql);
            }

            return obj1 == System.DBNull.Value ? 0 : decimal.Parse(obj1.ToString());
        }

        /// <summary>
        /// Balance is SUM(PurchQty) - SUM(SalesQty) over the matching Trig_DayItem rows, e.g.
        /// purchases of 10 and 4 with one sale of 3 give 11. If either sum is NULL, the difference
        /// is NULL and the method returns 0.
        /// </summary>
        public decimal getItAcStock(string filterString)
        {
            string sql = "SELECT SUM(PurchQty)-SUM(SalesQty) As BalQty FROM Trig_DayItem " + Settings.dbNoLockString + " WHERE " + filterString;
            object obj1;
            DataBase db = new DataBase();

            using (IDbConnection conn = db.GetConnection())
            {
                obj1 = db.ExecuteScalar(conn, System.Data.CommandType.Text, sql);
            }

            return obj1 == System.DBNull.Value ? 0 : decimal.Parse(obj1.ToString());
        }

        /// <summary>
        /// Same balance formula as getItAcStock but over Itrefdet, with R=0 AND T=0 fixed in front
        /// of the caller's filter.
        /// </summary>
        public decimal getItAcStockWithBatch(string filterString)
        {
            string sql = "SELECT SUM(PurchQty)-SUM(SalesQty) As BalQty FROM Itrefdet " + Settings.dbNoLockString + " WHERE R=0 AND T=0 AND " + filterString;
            object obj1;
            DataBase db = new DataBase();

            using (IDbConnection conn = db.GetConnection())
            {
                obj1 = db.ExecuteScalar(conn, System.Data.CommandType.Text, sql);
            }

            return obj1 == System.DBNull.Value ? 0 : decimal.Parse(obj1.ToString());
        }

        /// <summary>
        /// Same as getItAcStock, but it sums PhyPurchQty and PhySalesQty.
        /// </summary>
        public decimal getItPhStock(string filterString)
        {
            string sql = "SELECT SUM(PhyPurchQty)-SUM(PhySalesQty) As BalQty FROM Trig_DayItem " + Settings.dbNoLockString + " WHERE " + filterString;
            object obj1;
            DataBase db = new DataBase();

            using (IDbConnection conn = db.GetConnection())
            {
                obj1 = db.ExecuteScalar(conn, System.Data.CommandType.Text, sql);
            }

            return obj1 == System.DBNull.Value ? 0 : decimal.Parse(obj1.ToString());
        }

        /// <summary>
        /// Same as getItAcStockWithBatch, but it sums phyPurchQty and PhySalesQty from Itrefdet.
        /// </summary>
        public decimal getItPhStockWithBatch(string filterString)
        {
            string sql = "SELECT SUM(phyPurchQty)-SUM(PhySalesQty) As BalQty FROM Itrefdet " + Settings.dbNoLockString + " WHERE R=0 AND T=0 AND " + filterString;
            object obj1;
            DataBase db = new DataBase();

            using (IDbConnection conn = db.GetConnection())
            {
                obj1 = db.ExecuteScalar(conn, System.Data.CommandType.Text, sql);
            }

            return obj1 == System.DBNull.Value ? 0 : decimal.Parse(obj1.ToString());
        }

        /// <summary>
        /// Returns PgNo of the ItMastLoc row with R=0 and T=0 for the given item id and PgLocId. It
        /// returns an empty string when no row comes back or the column is NULL.
        /// </summary>
        public string getPgNoByItMastLocId(string itmastID, string locID)
        {
            object obj1 = null;

            string sql = "SELECT PgNo FROM ItMastLoc " + Settings.dbNoLockString + " WHERE ItMastLoc.R=0 and ItMastLoc.T=0 and ItMastLoc.ItMastId='" + 
                         SqlText(itmastID) + "' and ItMastLoc.PgLocId ='" + SqlText(locID) + "'";
            DataBase db = new DataBase();

            using (IDbConnection conn = db.GetConnection())
            {
                obj1 = db.ExecuteScalar(conn, System.Data.CommandType.Text, sql);
            }

            return (obj1 == null || obj1 == DBNull.Value) ? string.Empty : obj1.ToString();
        }

        /// <summary>
        /// Returns every column of the matching ItMastLoc rows. The query result replaces the
        /// DataSet created at declaration.
        /// </summary>
        public DataSet getDataByItMastLocId(string itmastID, string locID)
        {
            DataSet icItStockLocDs = new DataSet();
            string sql = "SELECT * FROM ItMastLoc " + Settings.dbNoLockString + " WHERE ItMastLoc.R=0 and ItMastLoc.T=0 and ItMastLoc.ItMastId='" +
                           SqlText(itmastID) + "' and ItMastLoc.PgLocId ='" + SqlText(locID) + "'";
            DataBase db = new DataBase();

            using (IDbConnection conn = db.GetConnection())
            {
                icItStockLocDs = db.ExecuteDataset(conn, System.Data.CommandType.Text, sql);
            }

            return icItStockLocDs;
        }

        public ITStockDB()
        {
        }
    }

}

/*
 * Runs report queries on bill data through the DataBase helper, each on its own connection that is
 * disposed afterwards. Two methods filter BillDet rows with R = 0 and T = 0 by a raw SQL condition
 * from the caller. Two others enrich the first table of a caller's DataSet in place: they add
 * result columns when missing, then run one stored procedure call or query per row over a single
 * shared connection. The per-row purchase query escapes its quoted values with escapeLiteral.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.Common;
using Common;
namespace DataAccess
{
    public class TradeRepDB
    {

        public TradeRepDB()
        {
            
        }
        public DataSet cmdRun(string cmdstring)
        {
            DataBase db=new DataBase();
            DataSet retDs;
            using (IDbConnection cn = db.GetConnection())
            {
                retDs = db.ExecuteDataset(cn, CommandType.Text, cmdstring);
            }
            return retDs;
        }
        /// <summary>
        /// condi is appended after AND unchanged, so it must be a complete SQL boolean expression
        /// that brings its own quoting.
        /// </summary>
        public DataSet getBillDetByCondi(string condi)
        {
            DataBase db = new DataBase();
            string query = "SELECT BillDet.ItmastId,BillDet.LocId" +
                  " FROM BillDet "+Settings.dbNoLockString+
                         "  WHERE (R = 0) AND (T = 0) AND " + condi;

            DataSet retDs;
            using (IDbConnection cn = db.GetConnection())
            {
                retDs = db.ExecuteDataset(cn, CommandType.Text, query);
            }
            return retDs;
        }
        public DataSet getBillDetItemCountByCondi(string condi)
        {
            DataBase db = new DataBase();
            string query;
            DataSet retDs;
            // Settings.dbNoLockString is joined straight onto WHERE with no space, so it must be
            // empty or end in whitespace. Example: three matching rows for item X at location L
            // give one row L, X, Trancount 3.
            query = "SELECT LocId,ItmastId,COUNT(ItmastId) AS Trancount FROM BillDet  "+
                    Settings.dbNoLockString + 
                    "WHERE (R = 0) AND (T = 0) AND " + condi + " GROUP BY LocId,ItmastId ";
            IDbConnection cn=db.GetConnection();
            try
            {
                retDs = db.ExecuteDataset(cn, CommandType.Text, query);
            }
            finally
            {
                if (cn != null)
                    cn.Dispose();
            }
            return retDs;

        }
        /// <summary>
        /// Column BillMastId must exist in the first table whenever it has rows. One command object
        /// serves every row, so its parameters are cleared before each call. A null from
        /// getParameterValue is stored as 0; any other value, DBNull included, is stored as
        /// returned.
        /// </summary>
        public DataSet fillCostValue(DataSet ds,string columnName)
        {
            DataBase db = new DataBase();
            if (ds.Tables[0].Columns.Contains(columnName))
            {
                ;
            }
            else
            {
                ds.Tables[0].Columns.Add(columnName, typeof(double));
            }
            
            using (IDbConnection cn = db.GetConnection())
            {
                DbCommand cmdGetCost = db.getStoredProcCommand("CostBySalesBillid");
                cmdGetCost.CommandType = CommandType.StoredProcedure;
                
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    cmdGetCost.Parameters.Clear();

                    db.addOutParameter(cmdGetCost, "@Cost", DbType.Double, 18);
                    db.addInParameter(cmdGetCost, "@BillMastId", DbType.String, dr["BillMastId"]);
                    db.ExecuteNonQuery(cn, cmdGetCost);

                    Object cost = db.getParameterValue(cmdGetCost, "@Cost");

                    dr[columnName] = (cost == null ? 0 : cost);
                }


            }

            return ds;

        }
        /// <summary>
        /// For each row, sums the bills of that row's acsubid whose dt is at most strToDate and
        /// whose vctypeid is one of the three listed. crdr is sum(cr - dr) negated, so cr 100 and
        /// dr 30 give -70. Rows without matching bills keep DBNull in both new columns.
        /// </summary>
        public DataSet fillDSAsonDtPartyWisePurchase(DataSet ds, string strToDate,
            string endDtQtyColumnName, string endDtAmtColumnName)
        {
            DataBase db = new DataBase();
            DataSet tmpDs;
            string acsubid;
            string query;
            if (ds.Tables[0].Columns.Contains(endDtQtyColumnName))
            {
                ;
            }
            else
            {
                ds.Tables[0].Columns.Add(endDtQtyColumnName, typeof(double));
            }
            if (ds.Tables[0].Columns.Contains(endDtAmtColumnName))
            {
                ;
            }
            else
            {
                ds.Tables[0].Columns.Add(endDtAmtColumnName, typeof(double));
            }
            using (IDbConnection cn = db.GetConnection())
            {
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    acsubid = ds.Tables[0].Rows[i]["acsubid"].ToString();
                    query = "SELECT  billmast.acsubid,sum(cr-dr)*-1 as crdr,sum(tqty) as tqty " +
                        " from billmast  " + Settings.dbNoLockString + " inner join billdet  " + Settings.dbNoLockString +
                        "  on billmast.bilLmastid = billdet.billmastid " +
                        " where billmast.dt<='" + escapeLiteral(strToDate) + "' and billmast.acsubid = '" + escapeLiteral(acsubid) + "'" +
                        " and (billmast.vctypeid = '#4' or billmast.vctypeid = '#20' or billmast.vctypeid = '#124' ) "+
                        " and (billmast.R = 0) AND (billmast.T = 0) and (billdet.R= 0) and (billDet.T = 0) " +
                        " GROUP BY billmast.acsubid ";

                    tmpDs = db.ExecuteDataset(cn, CommandType.Text, query);
                    if (tmpDs.Tables[0].Rows.Count != 0)
                    {
                        ds.Tables[0].Rows[i][endDtAmtColumnName] = tmpDs.Tables[0].Rows[0]["crdr"];
                        ds.Tables[0].Rows[i][endDtQtyColumnName] = tmpDs.Tables[0].Rows[0]["tqty"];
                    }
                }
                
            }
            return ds;
        }
        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted literal, so a'b becomes
        /// a''b. Null gives an empty string.
        /// </summary>
        private static string escapeLiteral(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }
    }
   
}

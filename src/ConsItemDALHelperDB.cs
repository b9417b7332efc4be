/*
 * Looks up type 2 ConsItem rows whose R and T are 0, by code or by name, with each query using its
 * own connection from a new DataBase helper. The public searches try one kind of match and fall
 * back to another. getCNItemListByCodeOrItName also reports, through an out parameter, which
 * search produced the rows.
 */
using System;
using System.Data;
using System.Data.OracleClient;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Common;
using System.Data.Common;

namespace DataAccess
{
    public class ConsItemDALHelperDB
    {
        public ConsItemDALHelperDB()
        {
        }

        /// <summary>
        /// Doubles single quotes so the value can be used inside a quoted SQL literal. A null value
        /// is returned as null.
        /// </summary>
        private static string escapeSql(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Tries an exact CitCode match first, then an exact ItName match only if that finds no
        /// rows. An empty argument skips both queries and returns a DataSet with no tables, so
        /// callers that read Tables[0] must allow for that. A null argument is not equal to
        /// string.Empty, so it is still queried, as an empty literal.
        /// </summary>
        public DataSet getCNIdItemNameByCodeORItname(string itCodeORName)
        {
            DataBase _db = new DataBase();
            DataSet ds = new DataSet() ;

            string sqlString = "SELECT  ConsItemID, ItName, CitCode FROM ConsItem " + Settings.dbNoLockString + " WHERE (R = 0) AND (T = 0) AND (Type = 2) ";

            using (IDbConnection connection = _db.GetConnection()) {

                if (itCodeORName != string.Empty) {
                    ds = _db.ExecuteDataset(connection, CommandType.Text, sqlString + " AND CitCode ='"+escapeSql(itCodeORName)+"'");
                    if (ds.Tables[0].Rows.Count == 0)
                    {
                        ds = _db.ExecuteDataset(connection, CommandType.Text, sqlString + " AND ItName = '" + escapeSql(itCodeORName) + "'");
                    }
                }
            }
            return ds;
        }

        /// <summary>
        /// Tries a name prefix search, then a code prefix search, then falls back to the full list.
        /// The out value is ITNAME or CITCODE for whichever search found rows, and empty when the
        /// full list is returned. For example, input AB with no names or codes starting with AB
        /// yields every item and an empty flag.
        /// </summary>
        public DataSet getCNItemListByCodeOrItName(string itCodeOrName, out string citCodeORitName) {
            citCodeORitName =string. Empty;
            DataSet cnitemDS = new DataSet();
            if (itCodeOrName != string.Empty) {
                citCodeORitName = "ITNAME";
                cnitemDS = this.getCNItemListByName(itCodeOrName);
                if (cnitemDS.Tables[0].Rows.Count == 0)
                {
                    cnitemDS = this.getCNItemListByCode(itCodeOrName);
                    // This is set before it is known whether the code search found anything; the
                    // check below clears it if not.
                    citCodeORitName = "CITCODE";
                }
                
                
            }
            if (itCodeOrName == string.Empty  || cnitemDS.Tables[0].Rows.Count == 0) {
                cnitemDS = this.getCNItemList(0);
                citCodeORitName = string.Empty;
                
            }
            return cnitemDS;
        }

        /// <summary>
        /// Matches codes that begin with paraCode, e.g. A1 finds A10 and A1B.
        /// </summary>
        private DataSet getCNItemListByCode(string paraCode) {
            DataBase _db = new DataBase();
            string sqlString;
            DataSet cnitemDS;

            sqlString = "SELECT CitCode, ItName, ConsItemID, ItParentId " + 
                        " FROM ConsItem " + Settings.dbNoLockString +
                        " WHERE Type = 2" +
                        " AND R = 0" +
                        " AND T = 0" +
                        " AND CitCode LIKE '" + escapeSql(paraCode) + "%'";
            
            using (IDbConnection connection = _db.GetConnection())
            {
                cnitemDS = _db.ExecuteDataset(connection, CommandType.Text, sqlString);
            }
            return cnitemDS;
        }

        /// <summary>
        /// T is concatenated into the condition as an integer.
        /// </summary>
        private DataSet getCNItemList(int T)
        {
            DataBase _db = new DataBase();
            string sqlString;
            DataSet cnitemDS;

            sqlString = "SELECT ConsItemID,CitCode,ItName,ItParentId " +
                        "FROM ConsItem " + Settings.dbNoLockString +
                        " WHERE Type=2 AND R=0 AND T= "+ T+"";
            using (IDbConnection connection = _db.GetConnection())
            {
                cnitemDS = _db.ExecuteDataset(connection, CommandType.Text, sqlString);
            }
            return cnitemDS;
        }


        /// <summary>
        /// Returns every column of the ConsItem row with this id whose R and T are 0.
        /// </summary>
        public DataSet getByConsItemID(string consItemID)
        {
            DataBase _db = new DataBase();
            DataSet cnitemDS;

            string sqlString = "SELECT ConsItem.* FROM ConsItem " + Settings.dbNoLockString + 
                               "  WHERE (R = 0) AND (T = 0) AND " +
                               " ConsItemId = '" + escapeSql(consItemID) + "'";

            using (IDbConnection connection = _db.GetConnection())
            {
                cnitemDS = _db.ExecuteDataset(connection, CommandType.Text, sqlString);
            }
            return cnitemDS;

        }

        /// <summary>
        /// Applies the same prefix match as getCNItemListByCode, but to ItName.
        /// </summary>
        private DataSet getCNItemListByName(string paraName)
        {
            DataBase _db = new DataBase();
            string sqlString;
            DataSet cnitemDS;

            sqlString = " SELECT ConsItem.CitCode,ConsItem.ItName,ConsItem.ConsItemId,ConsItem.ItParentId FROM ConsItem " + Settings.dbNoLockString +
                        "  where ConsItem.type=2  and ConsItem.R=0 and ConsItem.T=0 and ConsItem.ItName like '" + escapeSql(paraName) + "%'";
            using (IDbConnection connection = _db.GetConnection())
            {
                cnitemDS = _db.ExecuteDataset(connection, CommandType.Text, sqlString);
            }
            return cnitemDS;
        }
    }
}

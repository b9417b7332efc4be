/*
 * Builds two balance reports for one account over a date range. Each report returns one row per
 * LocSec entry. A row holds the opening balance from the database function AcOpBal and the summed
 * CR and DR movements from AcSum between fdate and tDate, both ends included. The location report
 * groups the movements by AcSum.LocId. The sector report groups them by AcSum.SecId. Each report
 * is a single query built by string concatenation and run on its own connection. The text "#ALL"
 * switches a sector or location filter off.
 */
using System.Data;
using System.Data.SqlClient;
using Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace DataAccess
{
    public partial class AccountDB
    {
        #region Location wise Debit and Credit with OpeningBalance.

        public DataSet getLocWiseRandDWithOp(string acmastID, string fdate, string tDate, string secID, string strYrStartDt)
        {
            // Every argument passes through escapeSql before it is spliced into the query text.
            acmastID = escapeSql(acmastID); fdate = escapeSql(fdate); tDate = escapeSql(tDate); secID = escapeSql(secID); strYrStartDt = escapeSql(strYrStartDt);
            // Because of the LEFT OUTER JOIN plus ISNULL, a location with no AcSum rows in the
            // range still appears, with CR and DR of 0. The secID is handed to AcOpBal as is, even
            // when it is "#ALL".
            string strQuery = "SELECT LocSec.LocSecId, LocSec.name AS LocName, LocSec.BrPfix, LocSecK.Namek AS LocNameK, ISNULL(" + Settings.dbFuncPfix + "AcOpBal('" + acmastID + "','" + fdate + "','" + strYrStartDt + "',LocSec.LocSecId ,'" + secID + "'),0) AS OPBAL,  ISNULL(TOTCRDR.CR,0) AS CR,ISNULL(TOTCRDR.DR,0) AS DR FROM LocSec " + Settings.dbNoLockString + " INNER JOIN LocSecK " + Settings.dbNoLockString + " ON LocSec.LocSecId = LocSecK.LocSecID " + " LEFT OUTER JOIN  (SELECT AcSum.LocId,SUM(AcSum.CR) AS CR,SUM(AcSum.DR) AS DR  FROM AcSum " + Settings.dbNoLockString + " WHERE AcSum.AcmastId ='" + acmastID + "' AND AcSum.DT >='" + fdate + "' AND AcSum.DT <='" + tDate + "'";

            // Example: with secID "#ALL" no SecId condition is added, so CR and DR sum the
            // movements of every sector at each location.
            if (secID != "#ALL")
            {
                strQuery = strQuery + " AND AcSum.SecId ='" + secID + "'";
            }
            // Only LocSec rows with IsLoc = 1 and R = T = 0 are listed, ordered by BrPfix.
            strQuery = strQuery + " GROUP BY acsum.LocId) AS TOTCRDR ON LocSec.LocSecId = TOTCRDR.LocID " + " WHERE LocSec.IsLoc = 1 AND LocSec.R =0 AND LocSec.T = 0 ORDER BY LocSec.BrPfix";

            DataBase db = new DataBase();
            DataSet ds;
            using (IDbConnection cn = db.GetConnection())
            {
                ds = db.ExecuteDataset(cn, CommandType.Text, strQuery);
            }
            return ds;
        }

        #endregion

        #region Sector wise Debit and Credit with OpeningBalance.

        public DataSet getSecWiseRandDWithOp(string acmastID, string yearstartdt, string fdate, string tDate, string locid, string secID)
        {
            acmastID = escapeSql(acmastID); yearstartdt = escapeSql(yearstartdt); fdate = escapeSql(fdate); tDate = escapeSql(tDate); locid = escapeSql(locid); secID = escapeSql(secID);
            // Here AcOpBal gets locid as its fourth argument and LocSec.LocSecId as its fifth. The
            // location report passes LocSecId fourth and secID fifth.
            string strQuery = "SELECT LocSec.LocSecId, LocSec.name AS LocName, LocSec.BrPfix, LocSecK.Namek AS LocNameK, ISNULL(" + Settings.dbFuncPfix + "AcOpBal('" + acmastID + "','" + fdate + "','" + yearstartdt + "','" + locid + "', LocSec.LocSecId  ),0) AS OPBAL,  ISNULL(TOTCRDR.CR,0) AS CR,ISNULL(TOTCRDR.DR,0) AS DR FROM LocSec " + Settings.dbNoLockString + " INNER JOIN LocSecK " + Settings.dbNoLockString + " ON LocSec.LocSecId = LocSecK.LocSecID " + " LEFT OUTER JOIN  (SELECT AcSum.secid,SUM(AcSum.CR) AS CR,SUM(AcSum.DR) AS DR  FROM AcSum " + Settings.dbNoLockString + " WHERE AcSum.AcmastId ='" + acmastID + "' AND AcSum.DT >='" + fdate + "' AND AcSum.DT <='" + tDate + "'";

            if (secID != "#ALL")
            {
                strQuery = strQuery + " AND AcSum.SecId ='" + secID + "'";
            }
            // Location and sector filters are independent, so passing "#ALL" for both sums every
            // AcSum row of the account in the range.
            if (locid != "#ALL")
            {
                strQuery = strQuery + " AND AcSum.locId ='" + locid + "'";
            }

            // Movements are grouped by SecId and matched to LocSec.LocSecId. No IsLoc filter
            // applies, so every LocSec row with R = T = 0 is listed.
            strQuery = strQuery + " GROUP BY acsum.secId) AS TOTCRDR ON LocSec.LocSecId = TOTCRDR.secID " + " WHERE  LocSec.R =0 AND LocSec.T = 0 ORDER BY LocSec.BrPfix";

            DataBase db = new DataBase();
            DataSet ds;
            using (IDbConnection cn = db.GetConnection())
            {
                ds = db.ExecuteDataset(cn, CommandType.Text, strQuery);

            }
            return ds;
        }
        #endregion

    }
}

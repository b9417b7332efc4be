/*
 * Builds and runs the read queries behind ledger, balance, daily-transaction, journal, trading and
 * profit-and-loss reports, plus a few account lookups and one dataset save, through the DataBase
 * helper. Caller values placed inside quoted SQL literals are first passed through
 * EscapeSqlLiteral, then spliced into a text command. Each method takes a fresh connection from
 * GetConnection, runs one command and disposes the connection in a finally block, so no connection
 * or state is kept between calls. Arguments such as condiString, filterCondiString and
 * dtCondiString are raw SQL predicates inserted as given after WHERE or AND, so they must be
 * complete conditions. Location and section values of "#ALL" drop that filter wherever the code
 * tests for it.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace DataAccess
{
    public partial class AccountDB
    {
        /// <summary>
        /// Doubles every single quote so the value stays inside one quoted SQL literal, for example
        /// O'Brien becomes O''Brien; null comes back as null, which string concatenation then turns
        /// into an empty literal.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #region Function to Get General Ledger Transactions
        /// <summary>
        /// Returns one row per account and posting date: the account's opening balance figures
        /// joined to its summed credits and debits per day from AcSum between fromDate and toDate.
        /// Accounts with movement on three days give three rows, each repeating the same opening
        /// columns.
        /// </summary>
        public DataSet getGeneralLedger(string fromDate, string toDate, string strLocID, string strSecID,
            string condiString, string orderString,bool includecash,string strYrStartDt)
        {

            DataBase obdb = new DataBase();
            string sqlCmd, tempTable,TotOpBal=null;
            fromDate = EscapeSqlLiteral(fromDate);
            toDate = EscapeSqlLiteral(toDate);
            strLocID = EscapeSqlLiteral(strLocID);
            strSecID = EscapeSqlLiteral(strSecID);
            strYrStartDt = EscapeSqlLiteral(strYrStartDt);

            // TOTOPBAL lists every account matching condiString, with opening balance, opening
            // credit and opening debit taken from the prefixed AcOpBal, AcOpCr and AcOpDr database
            // functions. Location and section are passed to these functions unchanged, even when
            // they are "#ALL". ISNULL turns a missing result into 0.
            TotOpBal = "(SELECT Account.AcMastId , Account.Account,Account.AccountK,Account.AcParentPrintOrder, Account.PrintOrder"
                  + ",Account.Pname , ISNULL(" + Common.Settings.dbFuncPfix + "AcOpBal(Account.AcmastId,'" + fromDate + "','" + strYrStartDt
                  + "','" + strLocID + "','" + strSecID + "' ),0) AS OPBAL,  ISNULL(" + Common.Settings.dbFuncPfix
                  + "AcOpCr(Account.AcmastId,'" + fromDate + "','" + strYrStartDt + "','" + strLocID + "','" + strSecID + "' ),0) AS OPCR,"
                  + "  ISNULL(" + Common.Settings.dbFuncPfix + "AcOpDr(Account.AcmastId,'" + fromDate + "','" + strYrStartDt + "','" + strLocID + "','" + strSecID
                  + "' ),0) AS OPDr  FROM Account  " + Common.Settings.dbNoLockString + " WHERE " + condiString;
            // This clause has to be added before the closing parenthesis below, because it belongs
            // inside the derived table. It also begins with AND, so it depends on condiString
            // being a full predicate.
            if (!includecash)
            {
                TotOpBal += " AND Account.AcActId != '#ACACTCASH'";
            }            
            TotOpBal += " ) as TOTOPBAL ";
            // TOTDRCR sums AcSum credits and debits per account per day in the inclusive date
            // range, and also keeps the month number so the report can group by month.
            tempTable = "(SELECT AcSum.ACMASTID,AcSum.Dt,MONTH(AcSum.Dt) as Dtm, isnull(SUM(AcSum.CR),0) AS CR, ISNULL(SUM(AcSum.DR),0) AS DR "+
                                " FROM AcSum  "+Common.Settings.dbNoLockString+"  INNER JOIN Account  "+Common.Settings.dbNoLockString+
                                "  ON AcSum.AcMastId = Account.AcMastId  WHERE "+condiString   
                                +" AND AcSum.DT >='" + fromDate + "' AND AcSum.DT <= '" + toDate + "'";
            // Only the literal "#ALL" skips the filter; any other value, including an empty string
            // from a null argument, is compared exactly.
            if(strLocID != "#ALL")
            {
                tempTable = tempTable + " AND acsum.locid ='" + strLocID + "'";
            }
            if(strSecID != "#ALL")
            {
                tempTable = tempTable + " AND acsum.SecId ='" + strSecID + "'";
            }
            tempTable += " GROUP BY acsum.AcmastId,AcSum.Dt,MONTH(AcSum.Dt) ) AS TOTDRCR ";
            // The LEFT JOIN keeps accounts with no movement in the range, giving them dt =
            // fromDate, cr = dr = 0 and that date's month. The WHERE then drops an account only if
            // its opening balance is 0 and it has no credit or debit. For example, OPBAL 500 with
            // no AcSum rows gives one row dated fromDate, while OPBAL 0 with no rows gives none.
            // OPCR and OPDR are not checked by this filter.
            sqlCmd = "SELECT TOTOPBAL.AcMastId,TOTOPBAL.Account,TOTOPBAL.AccountK, TOTOPBAL.OPBAL,TOTOPBAL.OPDR,TOTOPBAL.OPCR, isnull(TOTDRCR.Dt,'" + fromDate + "') AS dt, "+
                "isnull(TOTDRCR.cr,0) as cr,isnull(TOTDRCR.dr,0) as dr, isnull(TOTDRCR.Dtm,MONTH('" + fromDate + "')) AS Dtm from "+TotOpBal+" LEFT OUTER JOIN "+tempTable+
                " ON TOTOPBAL.AcMastId = TOTDRCR.AcMastId  WHERE (TOTOPBAL.OPBAL<>0 OR isnull(TOTDRCR.cr,0) <> 0 OR isnull(TOTDRCR.dr,0)<>0) "
                + " ORDER BY TOTOPBAL.Pname,TOTDRCR.DT ";

            // The whole result is copied into the DataSet before the finally block runs, so
            // disposing the connection here does not affect the returned data.
            System.Data.IDbConnection conn = obdb.GetConnection();
            try
            {
                return obdb.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            finally
            {
                if (conn != null)
                    conn.Dispose();
            }
        }
        /// <summary>
        /// Uses the year start date from Common.Settings.locationInfo, so callers get the current
        /// location's financial year without passing it.
        /// </summary>
        public decimal getOpBalByActId(string strActId, string strDate, string strLocation
            , string strSubLocation)
        {
            return getOpBalByActId(strActId, strDate, strLocation, strSubLocation, Common.Settings.locationInfo.yearStartDt);
        }
        /// <summary>
        /// Returns the total opening balance at strDate of all accounts whose ACACTID equals
        /// strActId and whose T and R flags are 0. Each matching account is evaluated by the
        /// prefixed AcOpBal function, and the results are added up in memory.
        /// </summary>
        public decimal getOpBalByActId(string strActId, string strDate, string strLocation
            , string strSubLocation,string strYrStartDt)
        {
            DataBase obdb = new DataBase();
            string condiString1;
            string sqlCmd;
            strActId = EscapeSqlLiteral(strActId);
            strDate = EscapeSqlLiteral(strDate);
            strLocation = EscapeSqlLiteral(strLocation);
            strSubLocation = EscapeSqlLiteral(strSubLocation);
            strYrStartDt = EscapeSqlLiteral(strYrStartDt);

            // The argument order must match the database function's parameters after the account
            // id: date, year start, location, then sub-location.
            condiString1 = "'" + strDate + "','" +strYrStartDt
                + "','" + strLocation
                + "','" + strSubLocation + "'";

            // More than one Account row can share an ACACTID, so this query can return several
            // balances rather than one scalar.
            sqlCmd = "SELECT isnull(" + Common.Settings.dbFuncPfix + "AcOpBal(account.acmastid," + condiString1 + " ),0) as bal"
                 + "  FROM Account  " + Common.Settings.dbNoLockString
                 + "  WHERE Account.ACACTID = '" + strActId + "' AND Account.T = 0 AND Account.R = 0 ";
            System.Data.IDbConnection conn = obdb.GetConnection();
            DataSet ds;
            try
            {
                ds = obdb.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            finally
            {
                if (conn != null)
                    conn.Dispose();
            }
            // Compute sums only the non-zero rows. For balances 100, -40 and 0 it returns 60. With
            // no rows, or only zero rows, it yields DBNull, which is mapped to 0 rather than
            // causing an exception.
            object objSum = ds.Tables[0].Compute("Sum(bal)", "bal <> 0");
            return ((objSum != null) && (objSum != DBNull.Value) ? decimal.Parse(objSum.ToString()) : 0);
            
        }
        /// <summary>
        /// Uses the year start date from Common.Settings.locationInfo, the same way the
        /// opening-balance overload does.
        /// </summary>
        public decimal getClBalByActId(string strActId, string strDate, string strLocation
          , string strSubLocation)
        {
            return getClBalByActId(strActId, strDate, strLocation, strSubLocation, Common.Settings.locationInfo.yearStartDt);
        }
        /// <summary>
        /// Works like getOpBalByActId but calls the prefixed AcClBal function, so it returns the
        /// summed closing balance at strDate for all matching accounts. With no rows, or only zero
        /// balances, it returns 0.
        /// </summary>
        public decimal getClBalByActId(string strActId, string strDate, string strLocation
            , string strSubLocation, string strYrStartDt)
        {
            DataBase obdb = new DataBase();
            string condiString1;
            string sqlCmd;
            strActId = EscapeSqlLiteral(strActId);
            strDate = EscapeSqlLiteral(strDate);
            strLocation = EscapeSqlLiteral(strLocation);
            strSubLocation = EscapeSqlLiteral(strSubLocation);
            strYrStartDt = EscapeSqlLiteral(strYrStartDt);

            condiString1 = "'" + strDate + "','" + strYrStartDt
                + "','" + strLocation
                + "','" + strSubLocation + "'";

            sqlCmd = "SELECT isnull(" + Common.Settings.dbFuncPfix + "AcClBal (account.acmastid," + condiString1 + " ),0) as bal"
                 + "  FROM Account  " + Common.Settings.dbNoLockString
                 + "  WHERE Account.ACACTID = '" + strActId + "' AND Account.T = 0 AND Account.R = 0 ";
            System.Data.IDbConnection conn = obdb.GetConnection();
            DataSet ds;
            try
            {
                ds = obdb.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            finally
            {
                if (conn != null)
                    conn.Dispose();
            }
            object objSum = ds.Tables[0].Compute("Sum(bal)", "bal <> 0");
            return ((objSum != null) && (objSum != DBNull.Value) ? decimal.Parse(objSum.ToString()) : 0);

        }
        #endregion Function to Get General Ledger Transactions
        /// <summary>
        /// Returns one row per Billmast date with voucher credits and debits split into two groups.
        /// CR and DR hold lines whose description account has ACACTID '#ACACTCASH'. AJCR and AJDR
        /// hold all other lines.
        /// </summary>
        public DataSet getTranSactionSummary(string fromDate, string toDate, string strLocation
            , string strSubLocation, string condiString, string orderString)
        {
            DataBase obdb = new DataBase();
            // Starting from the always-true "1=1" lets each optional location clause be added with
            // a leading AND without checking whether one came before.
            string userDefine = "1=1";
            string sqlCmd;
            fromDate = EscapeSqlLiteral(fromDate);
            toDate = EscapeSqlLiteral(toDate);
            strLocation = EscapeSqlLiteral(strLocation);
            strSubLocation = EscapeSqlLiteral(strSubLocation);

            // Location tag
            if (strLocation != "#ALL")
            {
                userDefine = userDefine + " AND voucher.LOCID ='" + strLocation + "'";
            }
            if (strSubLocation != "#ALL")
            {
                userDefine = userDefine + " AND voucher.SECID ='" + strSubLocation + "'";
            }



            // When a voucher has no matching DescACMast row, the LEFT JOIN gives a null ACACTID,
            // the CASE falls through, and the amount lands in AJCR or AJDR. Lines posted to the
            // '#ACACTCASH' account itself are excluded. ISNULL makes a null ACACTID compare as ''
            // so those lines are kept. Rows are filtered on Voucher.Dt but grouped and ordered by
            // Billmast.DT.
            sqlCmd = "SELECT Billmast.DT, SUM(CASE DescACMast.ACACTID WHEN '#ACACTCASH' THEN voucher.Cr ELSE 0.00 END)"
                + " as CR,  SUM(CASE DescACMast.ACACTID WHEN '#ACACTCASH' THEN 0.00 ELSE voucher.Cr END) as AJCR, "
                + " SUM(CASE DescACMast.ACACTID WHEN '#ACACTCASH' THEN voucher.Dr ELSE 0.00 END) as DR ,"
                + " SUM(CASE DescACMast.ACACTID WHEN '#ACACTCASH' THEN 0.00 ELSE voucher.Dr END) as AJDR "
                + " FROM Billmast "
                + Common.Settings.dbNoLockString + " INNER JOIN voucher  " + Common.Settings.dbNoLockString +
                " ON Billmast.BillmastId = Voucher.BillmastId INNER JOIN Account  "
                + Common.Settings.dbNoLockString
                + "  ON voucher.acmastid = Account.Acmastid and Account.R = 0 "
                + " LEFT OUTER JOIN DescACMast  " + Common.Settings.dbNoLockString
                + " ON VOUCHER.DescAcMastId = DescACMast.ACMASTID AND DescACMast.R = 0 "
                + " WHERE ISNULL(ACCOUNT.ACACTID,'') != '#ACACTCASH' AND "
                + " Billmast.R = 0 AND Billmast.T = 0 AND voucher.R = 0 AND voucher.T = 0 AND "
                + " Voucher.Dt >='" + fromDate + "' AND Voucher.Dt<='" + toDate
            + "' AND " + userDefine + " GROUP BY Billmast.dt ORDER BY Billmast.Dt";
            System.Data.IDbConnection conn = obdb.GetConnection();
            try
            {
                return obdb.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            finally
            {
                if (conn != null)
                    conn.Dispose();
            }
        }

        /// <summary>
        /// Applies the same cash/other split as getTranSactionSummary, but groups per voucher
        /// account over the whole date range instead of per date. It adds the account name and its
        /// own and parent group print orders for report layout.
        /// </summary>
        public DataSet getAcDailyTransaction(string fromDate, string toDate, string strLocation,
            string strSubLocation, string condiString, string orderString)
        {
            DataBase obdb = new DataBase();
            string userDefine = "1=1";
            string sqlCmd;
            fromDate = EscapeSqlLiteral(fromDate);
            toDate = EscapeSqlLiteral(toDate);
            strLocation = EscapeSqlLiteral(strLocation);
            strSubLocation = EscapeSqlLiteral(strSubLocation);

            // Location tag
            if (strLocation != "#ALL")
            {
                userDefine = userDefine + " AND voucher.LOCID ='" + strLocation + "'";
            }
            if (strSubLocation != "#ALL")
            {
                userDefine = userDefine + " AND voucher.SECID ='" + strSubLocation + "'";
            }
            // accountgrp is LEFT JOINed, so an account with no live parent group is still listed,
            // with a null group print order. Both print orders are selected under the same name
            // PRINTORDER, so the result has two columns with that name.
            sqlCmd = " SELECT voucher.ACMASTID,Account.ACCOUNT,Account.PRINTORDER,accountgrp.PRINTORDER, " +
                " SUM(CASE DescACMast.ACACTID WHEN '#ACACTCASH' THEN voucher.Cr ELSE 0.00 END) as CR, " +
                " SUM(CASE DescACMast.ACACTID WHEN '#ACACTCASH' THEN 0.00 ELSE voucher.Cr END) as AJCR, " +
                " SUM(CASE DescACMast.ACACTID WHEN '#ACACTCASH' THEN voucher.Dr ELSE 0.00 END) as DR , " +
                " SUM(CASE DescACMast.ACACTID WHEN '#ACACTCASH' THEN 0.00 ELSE voucher.Dr END) as AJDR " +
                " FROM voucher  " + Common.Settings.dbNoLockString + "  INNER JOIN Account  " + Common.Settings.dbNoLockString +
                "  ON voucher.acmastid = Account.Acmastid and Account.R = 0 " +
                " LEFT OUTER JOIN DescACMast  " + Common.Settings.dbNoLockString +
                "  ON VOUCHER.DescAcMastId = DescACMast.ACMASTID AND DescACMast.R = 0" +
                " LEFT JOIN accountgrp  " + Common.Settings.dbNoLockString +
                "  on Account.AcparentId = accountgrp.acmastid AND accountgrp.R = 0 " +
                " WHERE ISNULL(ACCOUNT.ACACTID,'') != '#ACACTCASH' " +
                " AND voucher.R = 0 AND voucher.T = 0 AND " +
                " Voucher.Dt >='" + fromDate + "' AND Voucher.Dt<='" + toDate + "'" +
                " AND " + userDefine + " GROUP BY voucher.acmastId,Account.Account,accountgrp.printorder,Account.PrintOrder " +
                " ORDER BY accountgrp.printorder,Account.PrintOrder";
            System.Data.IDbConnection conn = obdb.GetConnection();
            try
            {
                return obdb.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            finally
            {
                if (conn != null)
                    conn.Dispose();
            }
        }

        /// <summary>
        /// Returns one row per bill (Billmast) in the date range, with the bill's summed voucher
        /// credit and debit and display names for its account, control account, sub-account, party,
        /// narration, numbering series, voucher type, location and section.
        /// </summary>
        public DataSet getVchWiseDailyTransaction(string fromDate, string toDate, string strLocation,
           string strSubLocation, string condiString, string orderString)
        {
            string userDefine = "1=1";
            string sqlCmd;
            fromDate = EscapeSqlLiteral(fromDate);
            toDate = EscapeSqlLiteral(toDate);
            strLocation = EscapeSqlLiteral(strLocation);
            strSubLocation = EscapeSqlLiteral(strSubLocation);

            #region Function part 
            // Location tag
            if (strLocation != "#ALL")
            {
                userDefine = userDefine + " AND Billmast.LOCID ='" + strLocation + "'";
            }
            if (strSubLocation != "#ALL")
            {
                userDefine = userDefine + " AND Billmast.SECID ='" + strSubLocation + "'";
            }
            // Only null selects this default ordering by voucher type, date and voucher number
            // parts.
            if (orderString == null)
            {
                orderString = "A.VCTYPESUBID,A.DT,A.PFIX,A.VCNO,A.SFIX ";
            }
            else
            {
                // The ORDER BY is applied outside the subquery aliased A, so Billmast references
                // are rewritten to A. Upper-casing first lets any casing match, for example
                // "Billmast.Dt desc" becomes "A.DT DESC".
                orderString = orderString.ToUpper();
                orderString = orderString.Replace("BILLMAST", "A");
            }
            #endregion

            string noLock = Common.Settings.dbNoLockString;

            // Subquery A groups a bill's voucher lines into one row. MAX takes the highest
            // account, head and sub-account ids among those lines as the bill's representative
            // accounts. INNER JOINs to ACCOUNT, NOMAST, VoucherBillType and both LOCSEC aliases
            // drop any bill lacking a match. LOCSEC is joined twice so location and section names
            // come back as separate columns. PARTICULARS is the account prefix, a dash, then the
            // bill party name or, if there is none, the sub-account name.
            sqlCmd = "SELECT A.LOCID,A.SECID,A.DT,A.BILLMASTID,A.SFIX,A.VCNO,A.PFIX,A.BILLNO,A.MID, A.DR,A.CR,A.REFNO, "
                + " ISNULL(ACCOUNT.ACCOUNT,'') AS ACCOUNT, ISNULL(ACCOUNT.PFIX,'') AS ACPFIX, ISNULL(ACHEAD.PFIX,'') AS ACHEADPFIX,"
                + "ISNULL(ACHEAD.ACCOUNT,'') AS CTRLACCOUNT, ISNULL(ACSUB.ACCOUNT,'') AS SUBNO,"
                + "ISNULL(ACSUB.SHORTAC,'') AS SHORTAC, ISNULL(ACSUB.NAME,' ') AS NAME, " +
                " ISNULL(BILLADD.NAME,' ') AS BILLPARTYNAME,ISNULL(NARRATION.NARRATION,' ') AS NARRATION, "
                + " NOMAST.ABRV ,ISNULL(ACCOUNT.PFIX,'') + '-' + CASE WHEN BILLADD.NAME IS NULL THEN ISNULL(ACSUB.NAME,'') ELSE BILLADD.NAME END" +
                " AS PARTICULARS, " +
                " VoucherBillType.Name AS VcSubName,VoucherBillType.Pfix As VcSubPfix, " +
                " LOCSEC.NAME AS LOCNAME,LOCSEC_A.NAME AS SECNAME "

                + " FROM "

                + " ( SELECT BILLMAST.LOCID,BILLMAST.SECID,BILLMAST.NOMASTID,BILLMAST.BILLMASTID,BILLMAST.DT, BILLMAST.PFIX,BILLMAST.VCNO,"
                + "BILLMAST.SFIX,  "
                + "BILLMAST.BILLNO,BILLMAST.REFNO,BILLMAST.VCTYPESUBID,BILLMAST.MID,SUM(VOUCHER.CR) AS CR, SUM(VOUCHER.DR) AS DR, "
                + "MAX(VOUCHER.ACMASTID) AS ACMASTID,"
                + " MAX(VOUCHER.ACHEADID) AS ACHEADID,MAX(VOUCHER.ACSUBID) AS ACSUBID "
                + " FROM BILLMAST " + noLock + " INNER JOIN VOUCHER " + noLock
                + " ON BILLMAST.BILLMASTID = VOUCHER.BILLMASTID AND VOUCHER.R = 0 "
                + " WHERE BILLMAST.T = 0 AND BILLMAST.R = 0 AND " + condiString + " AND " + userDefine +
                " AND "
                + " BILLMAST.DT >='" + fromDate + "' AND BILLMAST.DT <='" + toDate + "'"
                + " GROUP BY BILLMAST.BILLMASTID, BILLMAST.PFIX,BILLMAST.VCNO,BILLMAST.SFIX,"
                + "BILLMAST.BILLNO,BILLMAST.VCTYPESUBID,BILLMAST.DT, BILLMAST.MID,BILLMAST.REFNO,BILLMAST.NOMASTID,BILLMAST.LOCID,BILLMAST.SECID) AS A "
                + " LEFT JOIN BILLADD " + noLock
                + " ON A.BILLMASTID = BILLADD.BILLMASTID AND BILLADD.R = 0 "
                + " LEFT JOIN NARRATION " + noLock
                + " ON A.BILLMASTID = NARRATION.BILLMASTID AND NARRATION.R = 0 "
                + " INNER JOIN ACCOUNT " + noLock
                + " ON A.ACMASTID = ACCOUNT.ACMASTID  "
                + " LEFT JOIN ACHEAD " + noLock
                + " ON A.ACHEADID = ACHEAD.ACMASTID "
                + " LEFT JOIN ACSUB " + noLock
                + " ON A.ACSUBID = ACSUB.ACMASTID "
                + " INNER JOIN NOMAST " + noLock
                + " ON A.NOMASTID = NOMAST.NOMASTID "
                + " INNER JOIN VoucherBillType  " + noLock
                + " ON A.VCTYPESUBID = VoucherBillType.VoucherBillTypeiD "
                + " INNER JOIN LOCSEC " + noLock
                + " ON A.LOCID = LOCSEC.LOCSECID AND LOCSEC.R = 0 "
                + " INNER JOIN LOCSEC LOCSEC_A " + noLock
                + " ON A.SECID = LOCSEC_A.LOCSECID AND LOCSEC_A.R = 0 "
                + " ORDER BY " + orderString;


            DataBase obdb = new DataBase();
            System.Data.IDbConnection conn = obdb.GetConnection();
            try
            {
                return obdb.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            finally
            {
                if (conn != null)
                    conn.Dispose();
            }
        }

        /// <summary>
        /// Returns AcSum balances summed per account per date within the inclusive range, for rows
        /// with T = 0 that match condiString and the optional location and section filters.
        /// </summary>
        public DataSet getDayWiseTranbalList(string fromDt, string toDt, string locID, string secID, string condiString)
        {
            string sqlCmd;
            fromDt = EscapeSqlLiteral(fromDt);
            toDt = EscapeSqlLiteral(toDt);
            locID = EscapeSqlLiteral(locID);
            secID = EscapeSqlLiteral(secID);

            // Location tag
            sqlCmd = "SELECT ISNULL(SUM(bal),0) AS AMOUNT, Acmastid, dt FROM " +
                " AcSum " + Common.Settings.dbNoLockString +
                " WHERE T = 0 AND Dt >='" + fromDt + "' AND Dt <='" + toDt + "' AND " + condiString;
            if (locID != "#ALL")
            {
                sqlCmd = sqlCmd + " AND LOCID = '" + locID + "'";
            }
            if (secID != "#ALL")
            {
                sqlCmd = sqlCmd + " AND SECID = '" + secID + "'";
            }
            // GROUP BY and ORDER BY must be appended after every optional WHERE clause, so any new
            // filter has to be added above this line.
            sqlCmd = sqlCmd + " GROUP BY Acmastid,dt ORDER BY dt";
            DataBase obdb = new DataBase();
            System.Data.IDbConnection conn = obdb.GetConnection();
            try
            {
                return obdb.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            finally
            {
                if (conn != null)
                    conn.Dispose();
            }
        }

        /// <summary>
        /// Returns every voucher line of live bills matching the two caller predicates, with the
        /// line's account, control and sub-account details, narration, voucher type, numbering
        /// series, branch name and prefix, and the sub-account's name in the configured language.
        /// </summary>
        public DataSet getJournalList(string filterCondiString,string dtCondiString,
            string orderString)
        {

            DataBase obdb = new DataBase();            
            string sqlCmd;
            // Unlike getVchWiseDailyTransaction, both null and empty select the default ordering
            // by date, voucher number parts and line serial number.
            if (string.IsNullOrEmpty(orderString))
            {
                orderString = "Billmast.Dt,Billmast.Pfix,Billmast.Vcno,Billmast.Sfix,Voucher.SlNo ";
            }

            // The INNER JOINs to BillExtra, LocSec, Narration, VoucherBillType and Nomast mean
            // that a bill missing any of those rows is left out. AcHead, AcSub and AcSubK are
            // optional. AcSubK is matched on the trimmed language from
            // Common.Settings.generalSetting, so each line gets at most the name in that language.
            sqlCmd = "SELECT Billmast.BillmastId, Billmast.Dt, Billmast.BillNo, voucher.Dr, voucher.Cr, voucher.Remark "
                    + ", Account.Account,Account.AccountK,AcHead.Pfix as CtrlAcPfix, AcSub.Account AS CtrlNo,AcSub.ShortAc,AcSub.Name," 
                    + " Narration.Narration, " 
                    + " VoucherBillType.Name AS VcSubName,VoucherBillType.Pfix As VcSubPfix,Nomast.Abrv,"
                    +"  LocSec.Name As BrName,LocSec.BrPfix, "
                    + " AcSubK.NameK "
                    + " FROM Billmast  " + Common.Settings.dbNoLockString
                    + "  INNER JOIN voucher  " + Common.Settings.dbNoLockString
                    + "  ON Billmast.BillmastId = voucher.BillMastId AND voucher.R = 0 "
                    + " INNER JOIN Account  " + Common.Settings.dbNoLockString
                    + "  ON voucher.AcmastId = Account.AcmastId "
                    + " INNER JOIN BillExtra " + Common.Settings.dbNoLockString
                    + " ON Billmast.BillmastId = BillExtra.BillmastId AND BillExtra.R = 0 "
                    + " INNER JOIN LocSec " + Common.Settings.dbNoLockString
                    + " ON Billmast.LocId = LocSec.LocSecId AND LocSec.R = 0 "
                    + " LEFT JOIN AcHead  " + Common.Settings.dbNoLockString
                    + "  ON voucher.AcHeadId = AcHead.acmastId "
                    + " LEFT JOIN AcSub  " + Common.Settings.dbNoLockString
                    + "  ON voucher.AcSubId = AcSub.AcMastId "
                    + " INNER JOIN Narration  " + Common.Settings.dbNoLockString
                    + "  ON Billmast.BillmastId = Narration.BillMastId AND Narration.R = 0 "
                    + " INNER JOIN VoucherBillType  " + Common.Settings.dbNoLockString
                    + "  ON Billmast.VcTypeSubId = VoucherBillType.VoucherBillTypeId "
                    + " INNER JOIN Nomast  " + Common.Settings.dbNoLockString
                    + "  ON Billmast.NomastId = Nomast.NomastId "
                    +" LEFT OUTER JOIN AcSubK " + Common.Settings.dbNoLockString
                    +" ON Voucher.AcSubId = AcSubK.AcMastId " 
                    + " AND AcSubK.Lang ='" + Common.Settings.generalSetting.lang.Trim() + "'"
                    + " WHERE Billmast.T = 0 AND Billmast.R = 0 AND " 
                    + filterCondiString + " AND " + dtCondiString + " ORDER BY " + orderString;



            System.Data.IDbConnection conn = obdb.GetConnection();
            try
            {
                return obdb.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            finally
            {
                if (conn != null)
                    conn.Dispose();
            }

        }

        /// <summary>
        /// Fills the caller's DataSet with live AcMast rows of Type 1 or 2, ordered by pname and
        /// Account. When acmastID is null or empty, all such rows are loaded; otherwise only that
        /// id.
        /// </summary>
        public void getAcMastType(DataSet ds, string acmastID)
        {
            DataBase obdb = new DataBase();
            string sqlCmd = "SELECT * from AcMast  " + Common.Settings.dbNoLockString +
                " where AcMast.R=0 and AcMast.T=0 and (AcMast.Type=1  or AcMast.Type=2) ";
            if (acmastID != null && acmastID != string.Empty)
            {
                sqlCmd = sqlCmd + " AND Acmast.acmastId ='" + EscapeSqlLiteral(acmastID) + "'";
            }
            sqlCmd = sqlCmd + " Order By pname,Account";
            System.Data.IDbConnection conn = obdb.GetConnection();
            try
            {
                // Results go into a table named "AcMast" in the supplied DataSet, so the caller
                // reads them from there rather than from a return value.
                obdb.FillDataset(conn, CommandType.Text, sqlCmd, ds, new string[] { "AcMast" });
            }
            finally
            {
                if (conn != null)
                    conn.Dispose();
            }
        }
        /// <summary>
        /// Saves the DataSet inside a read-committed transaction and returns true once the
        /// transaction commits. Any exception, including one from preparation or the connection, is
        /// rethrown wrapped in a Common.DALException that carries the DataSet.
        /// </summary>
        public bool postOrder(DataSet ds, Common.EntryEnum entry)
        {
            try
            {
                DataBase obdb = new DataBase();
                // The DataSet is prepared before any connection is opened, so a failure here never
                // starts a transaction.
                obdb.prepareDsForUpdationWithoutEDT(ds);
                System.Data.IDbConnection conn = obdb.GetConnection();
                System.Data.IDbTransaction trns;
                try
                {
                    // BeginTransaction is called directly on the connection returned by
                    // GetConnection; this method does not open it.
                    trns = conn.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
                    // Only an Insert entry writes anything. Any other entry value commits an empty
                    // transaction and still returns true.
                    if (entry == Common.EntryEnum.Insert)
                    {
                        obdb.UpdateDataset(ds, entry, trns);
                    }
                    trns.Commit();
                    return true;
                }
                finally
                {
                    if (conn != null)
                        conn.Dispose();
                }
            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception, and the DataSet is
                // attached so the caller can inspect the rows that failed.
                throw new Common.DALException("Updataion failure"
                    , ex, ds);
            }
        }

        /// <summary>
        /// Picks the numbering record (NomastId) for an account head from its AcNoSec rows,
        /// choosing the most specific match for the location and section. It returns an empty
        /// string when the account has no rows.
        /// </summary>
        public string getNomastid(string acheadId, string NolocId, string secId)
        {
            string drFilter;
            string nomastId = string.Empty;
            string sqlCmd;
            acheadId = EscapeSqlLiteral(acheadId);
            NolocId = EscapeSqlLiteral(NolocId);
            secId = EscapeSqlLiteral(secId);
            sqlCmd = "SELECT isnull(NomastId,'') AS NomastId,NoLocId,SecId FROM AcNoSec  "
                + Common.Settings.dbNoLockString + " WHERE Acmastid='" + acheadId + "' AND R=0 AND T=0 ";

            DataBase obdb = new DataBase();
            System.Data.IDbConnection conn = obdb.GetConnection();
            DataSet ds;
            try
            {
                ds = obdb.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            finally
            {
                if (conn != null)
                    conn.Dispose();
            }

            // The first returned row is the fallback, used when none of the filters below match.
            if (ds.Tables[0].Rows.Count > 0 && ds.Tables[0].Rows[0]["NomastId"] != null)
            {
                nomastId = ds.Tables[0].Rows[0]["NomastId"].ToString();
            }
            DataRow[] drRows;
            // Priority is exact location and section, then location alone, then a row whose
            // NoLocId is "#ALL". For example, with rows (L1,S1,N1), (L1,S2,N2) and (#ALL,S1,N3), a
            // request for L1/S3 finds no exact match and returns N1 from the location-only step.
            // The already-escaped values also fit DataTable filter syntax, which likewise doubles
            // quotes.
            drFilter = "NoLocId ='" + NolocId + "' AND SecId ='" + secId + "'";
            drRows = ds.Tables[0].Select(drFilter);
            if (drRows.Length > 0)
            {
                nomastId = drRows[0]["NomastId"].ToString();
            }
            else
            {
                drFilter = "NoLocId ='" + NolocId + "'";
                drRows = ds.Tables[0].Select(drFilter);
                if (drRows.Length > 0)
                {
                    nomastId = drRows[0]["NomastId"].ToString();
                }
                else
                {
                    drFilter = "NoLocId ='#ALL'";
                    drRows = ds.Tables[0].Select(drFilter);
                    if (drRows.Length > 0)
                    {
                        nomastId = drRows[0]["NoMastId"].ToString();
                    }
                }
            }
            return nomastId;
        }

        /// <summary>
        /// Returns the acmastId of every live aclist row whose parent is ParentID; no matches give
        /// an empty table.
        /// </summary>
        public DataSet getAclistByParentID(string ParentID)
        {
            DataBase obdb = new DataBase();
            string sqlCmd;
            sqlCmd = "SELECT acmastId from aclist  " + Common.Settings.dbNoLockString +
                    " WHERE Acparentid ='" + EscapeSqlLiteral(ParentID) + "' and R=0 and T =0";
            System.Data.IDbConnection conn = obdb.GetConnection();
            try
            {
                return obdb.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            finally
            {
                if (conn != null)
                    conn.Dispose();
            }
        }

        /// <summary>
        /// Lists every Account row with BalSheet = 2, with a Balance from the prefixed AcTrade
        /// function over the date range, location and section, and a final argument of 0. Location
        /// and section are passed unchanged, even when they are "#ALL". Rows are ordered by parent
        /// print order, then the account's own.
        /// </summary>
        public DataSet getTradingAccount(string fromDate, string toDate,
              string strLocID, string strSecID, string condiString, string orderString)
        {
            DataBase obdb = new DataBase();
            string sqlCmd;
            fromDate = EscapeSqlLiteral(fromDate);
            toDate = EscapeSqlLiteral(toDate);
            strLocID = EscapeSqlLiteral(strLocID);
            strSecID = EscapeSqlLiteral(strSecID);


            sqlCmd = "SELECT AcMastId, Account, AcSuperId, BalSheet, AcActId, AcParentId, Pfix, AcParentPrintOrder, Type, PrintOrder," +
                " AcparentName, "+
                 " ISNULL(" + Common.Settings.dbFuncPfix + "AcTrade(AcmastId,'" + fromDate
                + "','" + toDate + "','" + strLocID + "','" + strSecID + "',0),0) AS Balance"
                + "  FROM Account  " + Common.Settings.dbNoLockString
                 + "  WHERE BalSheet = 2 " +
                 "ORDER BY AcParentPrintOrder,PrintOrder";

            System.Data.IDbConnection conn = obdb.GetConnection();
            try
            {
                return obdb.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            finally
            {
                if (conn != null)
                    conn.Dispose();
            }
        }
        /// <summary>
        /// Identical to getTradingAccount except that it selects accounts with BalSheet = 3.
        /// </summary>
        public DataSet getPandL(string fromDate, string toDate,
              string strLocID, string strSecID, string condiString, string orderSting)
        {
            DataBase obdb = new DataBase();
            string sqlCmd;
            fromDate = EscapeSqlLiteral(fromDate);
            toDate = EscapeSqlLiteral(toDate);
            strLocID = EscapeSqlLiteral(strLocID);
            strSecID = EscapeSqlLiteral(strSecID);

            sqlCmd = "SELECT AcMastId, Account, AcSuperId, BalSheet, AcActId, AcParentId, Pfix, AcParentPrintOrder, Type, PrintOrder," +
                " AcparentName, "
                + " ISNULL(" + Common.Settings.dbFuncPfix + "AcTrade(AcmastId,'" + fromDate
                + "','" + toDate + "','" + strLocID + "','" + strSecID + "',0),0) AS Balance"
                + "  FROM Account  " + Common.Settings.dbNoLockString
                + " WHERE BalSheet = 3 ORDER BY AcParentPrintOrder,PrintOrder";

            System.Data.IDbConnection conn = obdb.GetConnection();
            try
            {
                return obdb.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            finally
            {
                if (conn != null)
                    conn.Dispose();
            }
        }


        /// <summary>
        /// Returns the Account name of the AcMast row with the given id.
        /// </summary>
        public string getAcNameByAcSubId(string acSubID)
        {
            DataBase obdb = new DataBase();
            string sqlCmd =
                "SELECT AcMast.Account FROM AcMast  " + Common.Settings.dbNoLockString +
                " WHERE  AcMast.AcmastId ='" + EscapeSqlLiteral(acSubID) + "'";
            System.Data.IDbConnection conn = obdb.GetConnection();
            try
            {
                // ExecuteScalar reads the first column of the first row. With no row it gives
                // null, which becomes an empty string, and a database null also converts to an
                // empty string.
                object objName = obdb.ExecuteScalar(conn, CommandType.Text, sqlCmd);
                return objName == null ? string.Empty : objName.ToString();
            }
            finally
            {
                if (conn != null)
                    conn.Dispose();
            }
        }
    }
}

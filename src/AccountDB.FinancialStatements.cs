/*
 * Builds and runs the database queries behind the financial reports (the R&D summaries,
 * opening/closing balances, balance sheet and day book) and returns each result as a DataSet.
 * There are two styles of query. Some methods call a stored procedure with typed parameters.
 * Others build SQL text by string concatenation, passing each caller value through escapeSql and
 * appending Settings.dbNoLockString after table names. The location and sub-location value "#ALL"
 * means no filter: it becomes a null parameter for the procedures and an omitted WHERE clause for
 * the text queries. Overloads without a year-start date fill in Settings.locationInfo.yearStartDt,
 * and every method that queries opens its own connection and disposes it before returning.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Common;

namespace DataAccess
{
    public partial class AccountDB
    {
        #region Financial

        #region R & D

        /// <summary>
        /// Calls the "getRandD" stored procedure for a date range, location, sub-location and
        /// parent account, and returns whatever the procedure selects.
        /// </summary>
        public DataSet getRandD(string fromDate, string toDate, string strLocation, string strSubLocation, string parentId,string condiString,string orderSting)
        {
            DataBase dbase = new DataBase();

            // The "#ALL" sentinel is sent to the procedure as null rather than as the literal
            // text.
            if (strLocation == "#ALL")
            {
                strLocation = null;
            }

            if (strSubLocation == "#ALL")
            {
                strSubLocation = null;
            }


            // Only an exact empty string is turned into null here; a null parentId is passed
            // through as null anyway, and whitespace is passed through unchanged.
            if (parentId == string.Empty)
            {
                parentId = null;
            }
            // The using block disposes the connection after ExecuteDataset has built the result,
            // and also when it throws.
            using (IDbConnection dbConnection = dbase.GetConnection())
            {

                DbCommand dbCommand = dbase.getStoredProcCommand("getRandD");
                dbCommand.CommandType = CommandType.StoredProcedure;
                // The dates arrive as strings but are declared as DbType.DateTime parameters.
                dbase.addInParameter(dbCommand, "@fDate", DbType.DateTime, fromDate);
                dbase.addInParameter(dbCommand, "@tDate", DbType.DateTime, toDate);
                dbase.addInParameter(dbCommand, "@locId", DbType.String, strLocation);
                dbase.addInParameter(dbCommand, "@secId", DbType.String, strSubLocation);
                dbase.addInParameter(dbCommand, "@parentId", DbType.String, parentId);
                return dbase.ExecuteDataset(dbConnection, dbCommand);
            }
        }

        /// <summary>
        /// Sums debits and credits from AcSum per account for the accounts in acmastIdList over an
        /// inclusive date range, optionally narrowed by location and sub-location, with one row per
        /// account ordered by Pname.
        /// </summary>
        public DataSet getRandD(string acmastIdList, string fromDt, string toDt, string locID, string secID)
        {

            // acmastIdList is placed verbatim between the IN parentheses, so it must already be in
            // SQL list form. Because of the INNER JOIN, an account with no AcSum rows in the range
            // yields no row at all. ISNULL only covers a group whose sums come out null.
            string strSql = @"SELECT Account.AcMastId, Account.Account, Account.Pfix, Account.Accountk, Account.AcparentName, Account.AcparentNameK,Account.Pname,  ISNULL(SUM(AcSum.dr),0) AS Dr, ISNULL(SUM(AcSum.cr),0) AS Cr " +
                            " FROM Account " + Settings.dbNoLockString +
                            " INNER JOIN AcSum " + Settings.dbNoLockString +
                            " ON Account.AcMastId = AcSum.AcmastId  WHERE Account.AcmastId IN(" +
                            acmastIdList + ") AND  AcSum.Dt >='" + escapeSql(fromDt) + "' AND AcSum.Dt <='" + escapeSql(toDt) + "'";




            // The filter is added only when the value is not "#ALL". A null locID also passes this
            // test, and because escapeSql(null) concatenates as an empty string it produces
            // AcSum.LocId ='' instead of no filter.
            if (locID != "#ALL")
            {
                strSql += " AND AcSum.LocId ='" + escapeSql(locID) + "'";
            }

            if (secID != "#ALL")
            {
                strSql += " AND AcSum.SecId ='" + escapeSql(secID) + "'";
            }

            // The GROUP BY repeats every non-aggregated column in the SELECT list, as SUM
            // requires, so the two lists must be edited together.
            strSql += " GROUP BY Account.AcMastId, Account.Account, Account.Pfix, Account.Accountk, Account.AcparentName, Account.AcparentNameK,Account.Pname ORDER BY Account.Pname ";

            DataBase dbase = new DataBase();
            // The connection is created outside the try; if GetConnection throws there is nothing
            // to dispose, and once it exists the finally disposes it whether or not the query
            // fails.
            IDbConnection dbConnection = dbase.GetConnection();

            DataSet ds = null;
            try
            {

                ds = dbase.ExecuteDataset(dbConnection, CommandType.Text, strSql);



            }
            finally
            {
                if (dbConnection != null)
                    dbConnection.Dispose();
            }

            return ds;
        }


        /// <summary>
        /// Returns per-location totals. The inner query sums AcSum CR and DR by locsec row (IsLoc =
        /// 1 only) and account within the inclusive date range. It keeps pairs where either sum is
        /// non-zero and joins them back to the account and its parent group. Accounts whose AcActId
        /// is '#ACACTCASH' are dropped, and rows are ordered by location name, group Pname and
        /// account Pname.
        /// </summary>
        public DataSet getRanDALL(string fromDate, string toDate,string filterCondiString)
        {

            // filterCondiString is inserted verbatim after AND inside the inner WHERE, so it must
            // be a complete boolean SQL expression; "1=1" gives no extra filter. HAVING example:
            // CR 100 and DR 0 is kept, while CR 0 and DR 0 is removed before the join.
            string strSql = @"SELECT TOTCRDR.locsecid,TOTCRDR.LocSecName,TOTCRDR.BrPfix, AccountGrp.Pname As AcParentPname,AccountGrp.Account AS AcparentName, AccountGrp.Accountk AS AcparentNameK,  Account.AcParentId,Account.AcMastId , Account.Account ,Account.Accountk ,Account.Pname, ISNULL(TOTCRDR.CR,0) AS CR,ISNULL(TOTCRDR.DR,0) As DR  FROM  account " + Settings.dbNoLockString +
                                " INNER JOIN AccountGrp " + Settings.dbNoLockString +
                                " ON Account.AcParentId = AccountGrp.AcMastId  INNER JOIN  (SELECT locsec.locsecid,locsec.Name As LocSecName,locsec.BrPfix,AcSum.ACMASTID,SUM(AcSum.CR) AS CR,SUM(AcSum.DR) AS DR  FROM AcSum " + Settings.dbNoLockString +
                                " inner join  locsec " + Settings.dbNoLockString +
                                " on acsum.locid=locsec.locSECid  WHERE locsec.IsLoc = 1 AND AcSum.Dt >='" + escapeSql(fromDate) + "' AND AcSum.Dt <='" + escapeSql(toDate) + "' AND " + filterCondiString + " GROUP BY locsec.locsecid,locsec.Name,locsec.BrPfix,acsum.AcmastId  HAVING SUM(AcSum.CR) <>0  OR SUM(AcSum.DR) <>0  ) AS TOTCRDR  ON Account.AcMastId = TOTCRDR.AcMastId  WHERE Account.AcActId != '#ACACTCASH'  ORDER BY TOTCRDR.LocSecName,AccountGrp.Pname,Account.Pname";

            DataBase dbase = new DataBase();
            IDbConnection dbConnection = dbase.GetConnection();
         
            DataSet ds = null;
            try
            {

                ds = dbase.ExecuteDataset(dbConnection, CommandType.Text, strSql);

                

            }
            finally
            {
                if (dbConnection != null)
                    dbConnection.Dispose();
            }

            return ds;
        }

        /// <summary>
        /// Same as the four-argument overload, with the current location's year-start date.
        /// </summary>
        public DataSet getRanDALLWITHOP(string fromDate, string toDate, DataSet templocIDs)
        {
            return getRanDALLWITHOP(fromDate, toDate, templocIDs, Settings.locationInfo.yearStartDt);
        }

        /// <summary>
        /// For each row of templocIDs.Tables[0] this returns every account with a non-zero opening
        /// balance, credit or debit at that location, together with the location id and name. If
        /// the table has no rows, no query runs and the returned DataSet has no tables.
        /// </summary>
        public DataSet getRanDALLWITHOP(string fromDate, string toDate, DataSet templocIDs, string strYrStartDt)
        {

            // Runs the query once per location and collects every result in one table.

            string strSql;

            // The DataSet is created once, before the loop, so each FillDataset call in the loop
            // writes into the same object under the table name "RANDDWITHOP".
            DataSet ds = new DataSet();
            DataBase dbase = new DataBase();
            IDbConnection dbConnection = dbase.GetConnection();

            try
            {
                // Each row must have columns named LocSecId and name. LocSecID is also read below,
                // and it resolves to the same column because DataRow lookup by name falls back to
                // a case-insensitive match.
                foreach (DataRow templocID in templocIDs.Tables[0].Rows)
                {
                    // The location id and name are embedded as literal columns so that merged rows
                    // still show their location. The opening balance comes from AcOpBal(account,
                    // fromDate, year start, location, '#ALL'). The LEFT OUTER JOIN keeps accounts
                    // with no movement in the range. The WHERE then keeps a row if any of the
                    // three values is non-zero. Example: opening 500 with no movement is kept with
                    // CR = DR = 0, and all three zero is dropped. The AcOpBal call appears in both
                    // SELECT and WHERE, so both copies must change together.
                    strSql = @"SELECT '" + escapeSql(Convert.ToString(templocID["LocSecId"])) + "' AS locsecid,'" + escapeSql(Convert.ToString(templocID["name"])) +
                         "' AS LocSecName, AccountGrp.Pname As AcParentPname,AccountGrp.Account AS AcparentName, AccountGrp.Accountk AS AcparentNameK,  Account.AcParentId,Account.AcMastId , Account.Account ,Account.Accountk ,Account.Pname, ISNULL(" + Settings.dbFuncPfix + "AcOpBal(Account.AcmastId,'" + escapeSql(fromDate) + "','" + escapeSql(strYrStartDt) + "','" + escapeSql(Convert.ToString(templocID["LocSecID"])) + "'" + ",'#ALL'),0) AS OPBAL , ISNULL(TOTCRDR.CR,0) AS CR,ISNULL(TOTCRDR.DR,0) As DR  FROM  account " + Settings.dbNoLockString +
                         " INNER JOIN AccountGrp " + Settings.dbNoLockString +
                         " ON Account.AcParentId = AccountGrp.AcMastId  LEFT OUTER JOIN  (SELECT AcSum.ACMASTID,SUM(AcSum.CR) AS CR,SUM(AcSum.DR) AS DR  FROM AcSum " + Settings.dbNoLockString +
                         " WHERE Acsum.locid = '" + escapeSql(Convert.ToString(templocID["LocSecId"])) + "'" + " AND AcSum.Dt >='" + escapeSql(fromDate) + "' AND AcSum.Dt <='" + escapeSql(toDate) + "' GROUP BY Acsum.LocId,acsum.AcmastId  HAVing SUM(AcSum.CR) <>0  OR SUM(AcSum.DR) <>0  ) AS TOTCRDR  ON Account.AcMastId = TOTCRDR.AcMastId  WHERE Account.AcActId != '#ACACTCASH' AND " +
                         " (ISNULL(" + Settings.dbFuncPfix + "AcOpBal(Account.AcmastId,'" + escapeSql(fromDate) + "','" + escapeSql(strYrStartDt) + "','" + escapeSql(Convert.ToString(templocID["LocSecID"])) + "'" + ",'#ALL'),0) <> 0 " +
                         " OR ISNULL(TOTCRDR.CR,0)  <>0 OR ISNULL(TOTCRDR.DR,0) <>0) ORDER BY AccountGrp.Pname,Account.Pname";

                    // The connection opened before the loop is reused for every location's query.
                    dbase.FillDataset(dbConnection, CommandType.Text, strSql, ds, new string[] { "RANDDWITHOP" });

                }

            }



            finally
            {
                if (dbConnection != null)
                    dbConnection.Dispose();
            }

            return ds;

        }

        /// <summary>
        /// Returns one row with the summed DR and CR of a single account over the inclusive date
        /// range, optionally limited to a location and sub-location. The sums are not wrapped in
        /// ISNULL, so when no AcSum rows match, both columns come back as DBNull rather than 0.
        /// </summary>
        public DataSet getMonthWiseRandD(string fromDate, string toDate, string strLocation, string strSubLocation, string acmastID, string condiString, string orderSting)
        {
            DataBase dbase = new DataBase();
            // Starting from "1=1" lets each optional filter be appended with a leading AND, and
            // leaves a valid condition when both filters are "#ALL".
            string strCondition = @"1=1";

            if (strLocation != "#ALL")
            {
                strCondition = strCondition + " AND AcSum.LocId = '" + escapeSql(strLocation) + "'";
            }

            if (strSubLocation != "#ALL")
            {
                strCondition = strCondition + " AND AcSum.SecId = '" + escapeSql(strSubLocation) + "'";
            }

            string strSql = @"SELECT Sum(AcSum.dr) As DR, Sum(AcSum.cr) As CR " +
                 " FROM AcSum  " + Settings.dbNoLockString
                     + "  where acmastid = '" + escapeSql(acmastID) + "' AND AcSum.Dt >= '" + escapeSql(fromDate) + "' AND AcSum.Dt <='" + escapeSql(toDate) + "' AND " + strCondition;

            IDbConnection dbConnection = dbase.GetConnection();

            DataSet ds = null;
            try
            {

                ds = dbase.ExecuteDataset(dbConnection, CommandType.Text, strSql);



            }
            finally
            {
                if (dbConnection != null)
                    dbConnection.Dispose();
            }

            return ds;
        }

        /// <summary>
        /// Returns the individual AcSum rows (id, date, debit, credit) of one account in date
        /// order, unaggregated, with the same optional location and sub-location filters as
        /// getMonthWiseRandD.
        /// </summary>
        public DataSet getDayWiseRandD(string fromDate, string toDate, string strLocation, string strSubLocation, string acmastId, string condiString, string orderSting)
        {
            DataBase dbase = new DataBase();
            string strCondition = @"1=1";

            if (strLocation != "#ALL")
            {
                strCondition = strCondition + " AND AcSum.LocId = '" + escapeSql(strLocation) + "'";
            }

            if (strSubLocation != "#ALL")
            {
                strCondition = strCondition + " AND AcSum.SecId = '" + escapeSql(strSubLocation) + "'";
            }

            string strSql = @"SELECT AcSum.AcMastId, AcSum.dt, AcSum.dr, AcSum.cr " +
                 " FROM AcSum  " + Settings.dbNoLockString
                     + "  where acmastid = '" + escapeSql(acmastId) + "' AND AcSum.Dt >= '" + escapeSql(fromDate) + "' AND AcSum.Dt <='" + escapeSql(toDate) + "' AND " + strCondition + " ORDER BY AcSum.Dt";

            IDbConnection dbConnection = dbase.GetConnection();

            DataSet ds = null;
            try
            {
                ds = dbase.ExecuteDataset(dbConnection, CommandType.Text, strSql);
            }
            finally
            {
                if (dbConnection != null)
                    dbConnection.Dispose();
            }

            return ds;
        }

        #endregion

        /// <summary>
        /// Same as the seven-argument overload, with the current location's year-start date.
        /// </summary>
        public DataSet getRandDOpCl(string fromDate, string toDate, string strLocation, string strSubLocation, string parentId, string actid)
        {

            return getRandDOpCl(fromDate, toDate, strLocation, strSubLocation, parentId, actid, Settings.locationInfo.yearStartDt);

        }

        /// <summary>
        /// Calls the "getRandDwithOP" stored procedure, which takes the year-start date in addition
        /// to the getRandD arguments, plus an account-activity id.
        /// </summary>
        public DataSet getRandDOpCl(string fromDate, string toDate, string strLocation, string strSubLocation, string parentId, string actid, string strYrStartDt)
        {
            DataBase dbase = new DataBase();

            // "#ALL" is mapped to null as in getRandD; actid gets no such mapping and is passed
            // exactly as given.
            if (strLocation == "#ALL")
            {
                strLocation = null;
            }

            if (strSubLocation == "#ALL")
            {
                strSubLocation = null;
            }

            if (parentId == string.Empty)
            {
                parentId = null;
            }

            // This method uses try/finally around the connection instead of using; the connection
            // is still disposed after the return value is built or when an exception leaves.
            IDbConnection dbConnection = dbase.GetConnection();

            try
            {
                DbCommand dbCommand = dbase.getStoredProcCommand("getRandDwithOP");

                dbCommand.CommandType = CommandType.StoredProcedure;

                dbase.addInParameter(dbCommand, "@fDate", DbType.DateTime, fromDate);
                dbase.addInParameter(dbCommand, "@tDate", DbType.DateTime, toDate);
                dbase.addInParameter(dbCommand, "@yearStart", DbType.DateTime, strYrStartDt);
                dbase.addInParameter(dbCommand, "@locId", DbType.String, strLocation);
                dbase.addInParameter(dbCommand, "@secId", DbType.String, strSubLocation);
                dbase.addInParameter(dbCommand, "@parentId", DbType.String, parentId);
                dbase.addInParameter(dbCommand, "@actid", DbType.String, actid);

                return dbase.ExecuteDataset(dbConnection, dbCommand);
            }
            finally
            {
                if (dbConnection != null)
                    dbConnection.Dispose();
            }
        }

        /// <summary>
        /// Same as the seven-argument overload, with the current location's year-start date.
        /// </summary>
        public DataSet getBalSheetGroup(string fromDate, string toDate, string strLocation, string strSubLocation, string condiString, string orderSting)
        {

            return getBalSheetGroup(fromDate, toDate, strLocation, strSubLocation, condiString, orderSting, Settings.locationInfo.yearStartDt);

        }

        /// <summary>
        /// Returns every AccountGrp row marked BALSHEET = 1 with its balance from the ACBAL
        /// database function, which is called with toDate, the year-start date, the location and
        /// the sub-location. fromDate does not appear in the query. The location values, "#ALL"
        /// included, are passed into ACBAL unchanged instead of being turned into a filter.
        /// </summary>
        public DataSet getBalSheetGroup(string fromDate, string toDate, string strLocation, string strSubLocation, string condiString, string orderSting, string strYrStartDt)
        {
            DataBase dbase = new DataBase();
            string strSql;

            strSql = @"SELECT  AcMastId,Account,AcParentId, ISNULL(" + Settings.dbFuncPfix + "ACBAL(ACMASTID,'" + escapeSql(toDate) + "','" + escapeSql(strYrStartDt) + "','" + escapeSql(strLocation) + "','" + escapeSql(strSubLocation) + "'),0) AS BAL FROM AccountGrp  " + Settings.dbNoLockString + "  WHERE BALSHEET = 1";

            IDbConnection dbConnection = dbase.GetConnection();

            DataSet ds = null;
            try
            {
                ds = dbase.ExecuteDataset(dbConnection, CommandType.Text, strSql);
            }
            finally
            {
                if (dbConnection != null)
                    dbConnection.Dispose();
            }

            return ds;
        }

        /// <summary>
        /// Same as the seven-argument overload, with the current location's year-start date.
        /// </summary>
        public DataSet getBalSheetAccount(string fromDate, string toDate, string strLocation, string strSubLocation, string condiString, string orderSting)
        {
            return getBalSheetAccount(fromDate, toDate, strLocation, strSubLocation, condiString, orderSting, Settings.locationInfo.yearStartDt);
        }

        /// <summary>
        /// Identical to getBalSheetGroup except that it reads the Account table, so both return the
        /// same columns: AcMastId, Account, AcParentId and BAL.
        /// </summary>
        public DataSet getBalSheetAccount(string fromDate, string toDate, string strLocation, string strSubLocation, string condiString, string orderSting, string strYrStartDt)
        {
            DataBase dbase = new DataBase();
            string strSql;

            strSql = @"SELECT  AcMastId,Account,AcParentId, ISNULL(" + Settings.dbFuncPfix + "ACBAL(ACMASTID,'" + escapeSql(toDate) + "','" + escapeSql(strYrStartDt) + "','" + escapeSql(strLocation) + "','" + escapeSql(strSubLocation) + "'),0) AS BAL FROM Account  " + Settings.dbNoLockString + "  WHERE BALSHEET = 1";

            IDbConnection dbConnection = dbase.GetConnection();

            DataSet ds = null;
            try
            {
                ds = dbase.ExecuteDataset(dbConnection, CommandType.Text, strSql);
            }
            finally
            {
                if (dbConnection != null)
                    dbConnection.Dispose();
            }

            return ds;
        }

        /// <summary>
        /// Calls the "GetBalanceSheet" stored procedure. Unlike getRandD, location and subLocation
        /// are passed as given, with no "#ALL"-to-null mapping.
        /// </summary>
        public DataSet getBalSheet(string fromDate, string toDate, string location, string subLocation, string condiString, string orderSting)
        {

            DataBase dbase = new DataBase();

            using (IDbConnection dbConnection = dbase.GetConnection())
            {
                DbCommand dbCommand = dbase.getStoredProcCommand("GetBalanceSheet");

                dbCommand.CommandType = CommandType.StoredProcedure;

                dbase.addInParameter(dbCommand, "@fDate", DbType.DateTime, fromDate);

                dbase.addInParameter(dbCommand, "@tDate", DbType.DateTime, toDate);

                dbase.addInParameter(dbCommand, "@locId", DbType.String, location);

                dbase.addInParameter(dbCommand, "@secId", DbType.String, subLocation);

                return dbase.ExecuteDataset(dbConnection, dbCommand);
            }

        }

        /// <summary>
        /// Builds the day book from Billmast rows where R = 0 and T = 0, with their vouchers where
        /// R = 0, over an inclusive voucher date range, excluding accounts whose activity id is
        /// '#ACACTCASH'. Each voucher amount is split by the activity of its descriptive account.
        /// It goes to DR/CR when that activity is '#ACACTCASH', and otherwise to AJDR/AJCR.
        /// </summary>
        private DataSet getDayBookOLD(string fromDate, string toDate, string locId, string secId, string condiString)
        {
            string strCondition = @"1=1";

            // The first branch replaces "1=1" rather than appending to it. If only secId is set,
            // the condition becomes "1=1 AND Billmast.SecId = ...", which is still valid SQL.
            if (locId != "#ALL")
            {
                strCondition = "Billmast.LocId ='" + escapeSql(locId) + "'";
            }

            if (secId != "#ALL")
            {
                strCondition = strCondition + " AND Billmast.SecId ='" + escapeSql(secId) + "'";
            }

            string noLock = Settings.dbNoLockString;

            // When Account.ShrinkType or Billmast.ShrinkType is non-zero, the detail columns
            // collapse to '' or 0, so vouchers that differ only in detail fall into one group and
            // their amounts are summed. ShrinkType 1 sets the sub id to the account id and labels
            // the head ' As per details '. ShrinkType 2 sets the sub id to the head id. The GROUP
            // BY repeats each CASE expression of the SELECT list and must match it exactly. HAVING
            // drops groups whose four sums add up to zero or less.
            string strSql = @"SELECT Billmast.DT,Billmast.UN,Billmast.UC,voucher.ACMASTID, CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN voucher.ACMASTID ELSE voucher.ACHEADID END As ACHEADID, CASE WHEN Account.ShrinkType=1  OR Billmast.ShrinkType = 1 THEN voucher.AcMastId ELSE CASE WHEN Account.ShrinkType=2 OR BillMast.ShrinkType= 2 THEN voucher.AcHeadId ELSE voucher.AcSubId END END As ACSUBID, CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN '' ELSE VOUCHER.VOUCHERID  end AS VOUCHERID , CASE WHEN Account.ShrinkType<>0 THEN '' ELSE VoucherBillType.pfix  END AS ABRIVATION, CASE WHEN Account.ShrinkType<>0 THEN '' ELSE Narration.Narration END AS NARRATION, CASE WHEN Account.ShrinkType<>0 THEN '' ELSE Billmast.BillmastId END AS BILLMASTID, Account.ACCOUNT,Account.ACCOUNTK,Account.PrintOrder,Account.Pname, CASE WHEN Account.ShrinkType=1  OR Billmast.ShrinkType =1 THEN ' As per details '  ELSE achead.pfix END AS ACHEADPFIX, CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE AcSub.Account END AS ACNO, CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE AcSub.ShortAc END AS ShortAc, CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN '' ELSE AcSub.Pfix END AS AcSubPfix, CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN '' ELSE AcSub.Pzero END AS AcSubPzero, CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN 0 ELSE ISNULL(AcSub.Vcno,0) END AS AcSubVcNo, CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN '' ELSE AcSub.Sfix END AS AcSubSfix, CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE AcSub.Name END AS NAME , CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE AcMastK.NameK END AS NAMEK , CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE voucher.Remark END AS REMARKS, CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.BillNo end AS BILLNO, CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.pFIX end AS BILLPFIX, CASE WHEN Account.ShrinkType<>0 THEN  0 ELSE Billmast.vCNO end AS BILLVCNO, CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.SFIX end AS BILLSFIX, CASE WHEN Account.ShrinkType<>0 THEN '' ELSE Billmast.MId end As MID, CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE PartyAll.Pfix  end As PartyNoPfix, CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN 0 ELSE PartyAll.Vcno  end As PartyNoVcno, CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE PartyAll.Sfix  end As PartyNoSfix, CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE PartyAll.PartyNo  end As PartyNo, CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE voucher.CqLeafNo END AS CqLeafNo, SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.DR ELSE 0.00 END ) AS DR, SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN 0.00 ELSE VOUCHER.DR END ) AS AJDR, SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.CR ELSE 0.00 END ) AS CR, SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN 0.00 ELSE VOUCHER.CR END ) AS AJCR  FROM Billmast " + noLock +
                " INNER JOIN voucher ON Billmast.BillmastId = voucher.BillMastId AND Voucher.R = 0  LEFT OUTER JOIN Narration " + noLock +
                " ON Billmast.BillmastId = Narration.BillMastId AND Narration.R = 0  LEFT OUTER JOIN VoucherBillType " + noLock +
                " ON Billmast.VcTypeSubId = VoucherBillType.VoucherbilltypeId AND VoucherBillType.R = 0  LEFT OUTER JOIN AcSub " + noLock +
                " ON voucher.AcSubId = AcSub.AcMastId AND AcSub.R = 0  LEFT OUTER JOIN AcMastK " + noLock +
                " ON Acsub.AcMastId = AcmastK.AcmastId AND AcmastK.R = 0 AND AcmastK.Lang = '" + Settings.generalSetting.lang +
                "' LEFT OUTER JOIN AcHead " + noLock +
                " ON voucher.AcHeadId = AcHead.AcMastId AND AcHead.R = 0  LEFT OUTER JOIN Account " + noLock +
                " ON voucher.AcMastId = Account.AcMastId AND Account.R = 0  LEFT OUTER JOIN DescACMast " + noLock +
                " ON VOUCHER.DescAcMastId = DescACMast.ACMASTID AND DescACMast.R = 0  LEFT OUTER JOIN PartyAll " + noLock +
                " ON AcSub.PartyMastId = PartyAll.PartyMastId  WHERE Billmast.R = 0 AND Billmast.T = 0  AND Voucher.Dt >= '" + escapeSql(fromDate) +
                "' AND Voucher.Dt<='" + escapeSql(toDate) +
                "' AND ISNULL(ACCOUNT.ACACTID,'') != '#ACACTCASH' AND " + strCondition +
                " GROUP BY Billmast.Dt,voucher.AcMastId,  CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN voucher.AcMastId ELSE voucher.AcHeadId END ,  CASE WHEN Account.ShrinkType=1 OR Billmast.ShrinkType = 1 THEN voucher.AcMastId ELSE  CASE WHEN Account.ShrinkType=2 OR BillMast.ShrinkType= 2 THEN voucher.AcHeadId ELSE voucher.AcSubId END END ,  CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN '' ELSE VOUCHER.VOUCHERID  end  ,  Billmast.UN,Billmast.UC, CASE WHEN Account.ShrinkType<>0 THEN '' ELSE VoucherBillType.pfix  END ,  CASE WHEN Account.ShrinkType<>0 THEN '' ELSE Narration.Narration END ,  CASE WHEN Account.ShrinkType<>0 THEN '' ELSE Billmast.BillmastId END ,  Account.Account,Account.AccountK,Account.PrintOrder,Account.Pname,  CASE WHEN Account.ShrinkType=1  OR Billmast.ShrinkType =1 THEN ' As per details '  ELSE achead.pfix END ,  CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE AcSub.Account END ,  CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE AcSub.ShortAc END , CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN '' ELSE AcSub.Pfix END , CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN 0 ELSE ISNULL(AcSub.Vcno,0) END , CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN '' ELSE AcSub.Sfix END , CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE AcSub.Name END  ,  CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE AcmastK.NameK END  ,  CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE voucher.Remark END ,  CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.BillNo end ,  CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.pFIX end , CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN '' ELSE AcSub.Pzero END , CASE WHEN Account.ShrinkType<>0 THEN  0 ELSE Billmast.vCNO end , CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.SFIX end , CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE PartyAll.Pfix  end , CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN 0 ELSE PartyAll.Vcno  end , CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE PartyAll.Sfix  end , CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE PartyAll.PartyNo end , CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE voucher.CqLeafNo END , CASE WHEN Account.ShrinkType<>0 THEN '' ELSE Billmast.MId end " +
                " HAVING SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.DR ELSE 0.00 END ) +  SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN 0.00 ELSE VOUCHER.DR END ) +  SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.CR ELSE 0.00 END ) +  SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN 0.00 ELSE VOUCHER.CR END ) > 0 ORDER BY Account.Pname";

            // The string above ends with "ORDER BY Account.Pname", and each branch below appends
            // further sort keys starting with a comma. These appends must therefore follow the
            // base text.
            ConfigMastDB configMastDB = new ConfigMastDB();
            int orderBySubAccount = (int)configMastDB.getConfigNByID("#CM547", Settings.userInfo.userId);

            // Setting #CM547 for the current user: a value of 1 sorts by the sub-account prefix,
            // number and suffix before the bill prefix, number and suffix, and any other value
            // reverses that order.
            if (orderBySubAccount == 1)
            {
                strSql += ",CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN '' ELSE AcSub.Pfix END,  CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN 0 ELSE ISNULL(AcSub.Vcno,0) END, CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN '' ELSE AcSub.Sfix END, CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.pFIX end, CASE WHEN Account.ShrinkType<>0 THEN  0 ELSE Billmast.vCNO end , CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.SFIX end";
            }
            else
            {
                strSql += ",CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.pFIX end, CASE WHEN Account.ShrinkType<>0 THEN  0 ELSE Billmast.vCNO end , CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.SFIX end, CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN '' ELSE AcSub.Pfix END,  CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN 0 ELSE ISNULL(AcSub.Vcno,0) END, CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN '' ELSE AcSub.Sfix END";
            }

            DataBase dbase = new DataBase();
            IDbConnection dbConnection = dbase.GetConnection();

            DataSet ds = null;
            try
            {
                ds = dbase.ExecuteDataset(dbConnection, CommandType.Text, strSql);
            }
            finally
            {
                if (dbConnection != null)
                    dbConnection.Dispose();
            }

            return ds;
        }
        #endregion

        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted SQL literal; for example,
        /// O'Neil becomes O''Neil. A null input returns null, which string concatenation then
        /// treats as empty.
        /// </summary>
        private static string escapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}

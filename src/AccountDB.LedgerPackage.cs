/*
 * Builds SQL text for ledger reports and runs each statement on a new connection from DataBase.
 * The reports are day books, cash chitta lists, opening and closing balances, and linked
 * sub-account balances, and each method returns a DataSet or a decimal. Location and section
 * filters all start from "1=1" and add AND clauses unless the value is "#ALL". Balances come from
 * database functions named Common.Settings.dbFuncPfix plus a fixed suffix; the shorter overloads
 * take the year start from Common.Settings.locationInfo.yearStartDt. Parameter values inside
 * quoted literals pass through SqlText, while condition and order fragments are inserted
 * unchanged.
 */
#region Ledger Package
using System;
using System.Data;

namespace DataAccess
{
    public partial class AccountDB
    {

        /// <summary>To Get Day Book.
        /// </summary>
        public DataSet getDayBookForGalsaZa(string fromDate, string toDate, string locId, string secId, string condiString, string orderString)
        {
            // "1=1" keeps the WHERE clause valid when both filters are "#ALL". For example, locId
            // "#ALL" with secId "S1" gives "1=1 AND Billmast.SecId ='S1'".
            string strLocation = "1=1";
            if (locId != "#ALL")
            {
                // Replaces the placeholder instead of appending to it; the section clause below
                // can still be joined to it with AND.
                strLocation = "Billmast.LocId ='" + SqlText(locId) + "'";
            }

            // Appended with AND, so it combines with either the location clause or the 1=1
            // placeholder.
            if (secId != "#ALL")
            {
                strLocation = strLocation + " AND Billmast.SecId ='" + SqlText(secId) + "'";
            }

            // The settings lock string goes after the Account and DescACMast table names; Billmast
            // carries its own (NOLOCK) hint in the text.
            string strNolock = Common.Settings.dbNoLockString;
            // Counts distinct bills and splits voucher amounts per account and per debit side. DR
            // and CR sum lines whose DescACMast account has AcActId '#ACACTCASH'; AJDR and AJCR
            // take all other lines, including lines with no DescACMast match, where the CASE falls
            // to ELSE. DRCRTYPE is 1 when Dr > 0 and 0 otherwise, and it is grouped on, so an
            // account with both debit and credit lines gives two rows, DRCRTYPE 0 first. The !=
            // test drops lines with no Account match, and HAVING drops groups whose four totals
            // sum to zero or less.
            string strSql = "SELECT COUNT(DISTINCT BILLMAST.BILLMASTID) AS TOTVCH,"
                    + "  Account.ACCOUNT,Account.ACCOUNTK,Account.PrintOrder,Account.Pname,"
                    + "  SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.DR ELSE 0.00 END ) AS DR,"
                    + " SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN 0.00 ELSE VOUCHER.DR END ) AS AJDR,"
                    + " SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.CR ELSE 0.00 END ) AS CR,"
                    + " SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN 0.00 ELSE VOUCHER.CR END ) AS AJCR,"
                    + " CASE WHEN Voucher.Dr >0 THEN 1 ELSE 0 END AS DRCRTYPE "
                    + " FROM Billmast (NOLOCK) INNER JOIN voucher ON "
                    + " Billmast.BillmastId = voucher.BillMastId AND Voucher.R = 0 "
                    + " LEFT OUTER JOIN Account " + strNolock + " ON voucher.AcMastId = Account.AcMastId AND Account.R = 0 "
                    + " LEFT OUTER JOIN DescACMast " + strNolock + " ON VOUCHER.DescAcMastId = DescACMast.ACMASTID AND DescACMast.R = 0"
                    + " WHERE Billmast.R = 0 AND Billmast.T = 0 "
                    + " AND Voucher.Dt >='" + SqlText(fromDate) + "' AND Voucher.Dt<='" + SqlText(toDate)
                    + "' AND ACCOUNT.ACACTID != '#ACACTCASH'" 
                    + " AND " + strLocation
                    + " GROUP BY voucher.AcMastId, Account.Account,Account.AccountK,Account.PrintOrder,Account.Pname, CASE WHEN Voucher.Dr >0 THEN 1 ELSE 0 END"
                    + " HAVING SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.DR ELSE 0.00 END ) + " 
                    + " SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN 0.00 ELSE VOUCHER.DR END ) +" 
                    + " SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.CR ELSE 0.00 END ) +" 
                    + " SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN 0.00 ELSE VOUCHER.CR END ) >0 " 
                    + " ORDER BY DRCRTYPE,Account.Pname";

            // Each call creates its own DataBase helper and connection. The using block disposes
            // the connection after ExecuteDataset returns, and the filled DataSet stays usable
            // because it holds its rows in memory.
            DataBase Db = new DataBase();
            DataSet dsAccountDB;
            using (System.Data.IDbConnection DbConnection = Db.GetConnection())
            {
                dsAccountDB = Db.ExecuteDataset(DbConnection, CommandType.Text, strSql);
            }
            return dsAccountDB;
        }



        /// <summary>To Get Day Book.
        /// </summary>
        public DataSet getDayBookForGalsaZa1(string fromDate, string toDate, string locId, string secId, string condiString, string orderString)
        {
            // Same location and section filter as getDayBookForGalsaZa.
            string strLocation = "1=1";
            if (locId != "#ALL")
            {
                strLocation = "Billmast.LocId ='" + SqlText(locId) + "'";
            }

            if (secId != "#ALL")
            {
                strLocation = strLocation + " AND Billmast.SecId ='" + SqlText(secId) + "'";
            }

            string strNolock = Common.Settings.dbNoLockString;
            // Same sums and filters as getDayBookForGalsaZa but without DRCRTYPE, so each account
            // gives a single row ordered by Pname. Example: a debit of 500 and a credit of 200
            // against cash counterparts give one row with DR 500 and CR 200 here, but two rows in
            // the split version (DR 500 on one, CR 200 on the other).
            string strSql = "SELECT COUNT(DISTINCT BILLMAST.BILLMASTID) AS TOTVCH,"
                    + "  Account.ACCOUNT,Account.ACCOUNTK,Account.PrintOrder,Account.Pname,"
                    + "  SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.DR ELSE 0.00 END ) AS DR,"
                    + " SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN 0.00 ELSE VOUCHER.DR END ) AS AJDR,"
                    + " SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.CR ELSE 0.00 END ) AS CR,"
                    + " SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN 0.00 ELSE VOUCHER.CR END ) AS AJCR "
                    + " FROM Billmast (NOLOCK) INNER JOIN voucher ON "
                    + " Billmast.BillmastId = voucher.BillMastId AND Voucher.R = 0 "
                    + " LEFT OUTER JOIN Account " + strNolock + " ON voucher.AcMastId = Account.AcMastId AND Account.R = 0 "
                    + " LEFT OUTER JOIN DescACMast " + strNolock + " ON VOUCHER.DescAcMastId = DescACMast.ACMASTID AND DescACMast.R = 0"
                    + " WHERE Billmast.R = 0 AND Billmast.T = 0 "
                    + " AND Voucher.Dt >='" + SqlText(fromDate) + "' AND Voucher.Dt<='" + SqlText(toDate)
                    + "' AND ACCOUNT.ACACTID != '#ACACTCASH'" 
                    + " AND " + strLocation
                    + " GROUP BY voucher.AcMastId, Account.Account,Account.AccountK,Account.PrintOrder,Account.Pname HAVING "
                    + " SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.DR ELSE 0.00 END ) + " 
                    + " SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN 0.00 ELSE VOUCHER.DR END ) +" 
                    + " SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.CR ELSE 0.00 END ) +" 
                    + " SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN 0.00 ELSE VOUCHER.CR END ) >0 " 
                    + " ORDER BY Account.Pname";

            DataBase Db = new DataBase();
            DataSet dsAccountDB;
            using (System.Data.IDbConnection DbConnection = Db.GetConnection())
            {
                dsAccountDB = Db.ExecuteDataset(DbConnection, CommandType.Text, strSql);
            }
            return dsAccountDB;
        }






        /// <summary>To Get Cash Chitta Summerised.
        /// </summary>
        /// <param name="strLocation">Location</param>
        public DataSet getCashChittaSummerised(string fromDate, string toDate, string strLocation, string strSubLocation, string condiString, string orderString)
        {
            // This query puts the lock hint after every table, Billmast included. APPUSER is an
            // inner join on AID, so a bill whose AID has no user row is left out; the UCID user is
            // a left join and may be missing.
            string strNolock = Common.Settings.dbNoLockString;

            // Both filters append to "1=1" here, so any combination of "#ALL" and real ids yields
            // a valid condition.
            string strLocation1 = "1=1";
            if (strLocation != "#ALL")
            {
                strLocation1 = strLocation1 + " AND BILLMAST.LOCID ='" + SqlText(strLocation) + "'";
            }
            if (strSubLocation != "#ALL")
            {
                strLocation1 = strLocation1 + " AND BILLMAST.SECID ='" + SqlText(strSubLocation) + "'";
            }
            // A non-empty condiString is appended as raw SQL, so it must be a complete boolean
            // expression over the joined tables.
            if (condiString != null && condiString != string.Empty)
            {
                strLocation1 = strLocation1 + " AND " + condiString;
            }

            // Returns one row per voucher line posted to a cash account, because the inner join on
            // Account requires AcActId '#ACACTCASH'. NAME uses DescACMast.ACCOUNT when the bill
            // has no AcSubId; otherwise it uses AcSub.ACCOUNT when AcSub.TYPE is 2, or AcSub.NAME,
            // then adds a space and the voucher remark. PARITCULARS is the same text with leading
            // blanks trimmed. NAMEK and PARITCULARSK make the same choice between AcParentNameK
            // and the AcmastK name in the configured language. orderString follows ORDER BY
            // unchanged, so it must be a non-empty column list.
            string strSql = "SELECT Billmast.BILLMASTID, Billmast.DT, Billmast.BILLNO, Billmast.LOCID, Billmast.RefNo,"
                + "Billmast.SECID, Billmast.VCTYPESUBID, Billmast.VCTYPEID, "
                + " Billmast.AP, Billmast.AID,Billmast.UID, Billmast.UN, Billmast.UC,Billmast.UCID, Billmast.MID, voucher.AcMastId, "
                + " voucher.ACHEADID, "
                + " voucher.ACSUBID, voucher.DR, voucher.CR, voucher.REMARK, VoucherBillType.name as VCSUBNAME,VoucherBillType.pfix AS VCPFIX, "

                + " AcSub.ACCOUNT AS ACNO,AcSub.Pfix AS SubNoPfix,AcSub.Pzero As SubPzero,AcSub.Vcno AS SubVcno, "
                + " AcSub.Sfix As SubSfix,AcSub.ShortAc, "
                + " CASE WHEN BILLMAST.ACSUBID IS NULL THEN ISNULL(DescACMast.ACCOUNT,'') "
                + " ELSE ISNULL((CASE WHEN ACSUB.TYPE=2 THEN ACSUB.ACCOUNT ELSE ACSUB.NAME END),'') END " 
                + " + ' ' + VOUCHER.REMARK AS NAME , CASE WHEN BILLMAST.ACSUBID IS NULL THEN LTRIM(ISNULL(DescACMast.ACCOUNT,'')) "
                + " ELSE LTRIM(ISNULL((CASE WHEN ACSUB.TYPE=2 THEN ACSUB.ACCOUNT ELSE ACSUB.NAME END),'')) END " 
                + " + ' ' + VOUCHER.REMARK AS PARITCULARS, "
                + " CASE WHEN BILLMAST.ACSUBID IS NULL THEN ISNULL(DescACMast.ACCOUNTK,'') ELSE "
                + " ISNULL((CASE WHEN ACSUB.TYPE=2 THEN ACSUB.ACPARENTNAMEK ELSE ACMASTK.NAMEK END),'') END AS NAMEK , "
                + " CASE WHEN BILLMAST.ACSUBID IS NULL THEN LTRIM(ISNULL(DescACMast.ACCOUNTK,'')) ELSE "
                + " LTRIM(ISNULL((CASE WHEN ACSUB.TYPE=2 THEN ACSUB.ACPARENTNAMEK ELSE ACMASTK.NAMEK END),'')) END AS PARITCULARSK, "
                + " Narration.NARRATION,AcParent.Pfix as ACPFIX,Nomast.Abrv,APPUSER.PrintOrder AS APPrintOrder,"
                + " UCAppUser.PrintOrder AS UCPrintOrder "
                + " FROM Billmast " + strNolock + " "
                + "  INNER JOIN voucher " + strNolock + " ON Billmast.BillmastId = voucher.BillMastId AND voucher.R = 0 "
                + " INNER JOIN APPUSER " + strNolock + " ON Billmast.AID = APPUSER.APPUSERid "
                + " LEFT JOIN APPUSER AS UCAppUser " + strNolock + " ON Billmast.UCID = UCAPPUSER.APPUSERID "
                + " LEFT JOIN Narration " + strNolock + " ON "
                + " Billmast.BillmastId = Narration.billmastid AND Narration.R = 0  "
                + " LEFT JOIN AcSub " + strNolock + " ON Billmast.AcSubId = AcSub.Acmastid "
                + " LEFT JOIN ACMASTK " + strNolock + " ON AcSub.AcmastId = AcmastK.AcmastId AND AcmastK.R = 0 AND AcmastK.Lang ='" + Common.Settings.generalSetting.lang + "'"
                + " Left join DescACMast " + strNolock + " On Voucher.DescAcMastId = DescACMast.acmastid "
                + " LEFT JOIN AcParent " + strNolock + " ON AcSub.AcParentId = Acparent.AcmastId "
                + " INNER JOIN VoucherBillType " + strNolock + " ON Billmast.VcTypeSubId = VoucherBillType.VoucherbilltypeId AND VoucherBillType.R = 0 "
                + " INNER JOIN Account " + strNolock + " ON voucher.AcMastId = Account.AcMastId AND " 
                + " Account.R = 0 AND Account.AcActId = '#ACACTCASH' " 
                + "  INNER JOIN Nomast " + strNolock + " ON Billmast.NomastId = Nomast.NomastId "
                + "  WHERE " + strLocation1 + " AND Billmast.R = 0 AND Billmast.T = 0 AND " 
                + " Voucher.Dt >='" + SqlText(fromDate) 
                + "' AND Voucher.Dt<='" + SqlText(toDate) + "' ORDER BY " + orderString;


            DataBase Db = new DataBase();
            DataSet dsAccountDB;
            using (System.Data.IDbConnection DbConnection = Db.GetConnection())
            {
                dsAccountDB = Db.ExecuteDataset(DbConnection, CommandType.Text, strSql);
            }
            return dsAccountDB;
        }


        /// <summary>To Get Cash Chitta Detail.
        /// </summary>
        /// <param name="strLocation">Location</param>
        public DataSet getCashChittaDetail(string fromDate, string toDate, string strLocation, string strSubLocation, string condiString, string orderString)
        {
            DataBase Db = new DataBase();
            // Only Billmast and the lookup tables get the lock hint; voucher and AppUser are
            // joined without it, and AppUser is matched on Billmast.UID rather than AID.
            string strNolock = Common.Settings.dbNoLockString;

            // Same filter building as getCashChittaSummerised, including the raw condiString.
            string strLocation1 = "1=1";
            if (strLocation != "#ALL")
            {
                strLocation1 = strLocation1 + " AND BILLMAST.LOCID ='" + SqlText(strLocation) + "'";
            }
            if (strSubLocation != "#ALL")
            {
                strLocation1 = strLocation1 + " AND BILLMAST.SECID ='" + SqlText(strSubLocation) + "'";
            }
            if (condiString != null && condiString != string.Empty)
            {
                strLocation1 = strLocation1 + " AND " + condiString;
            }

            // Groups voucher lines by bill and voucher account, summing Dr and Cr. The inner join
            // keeps only lines whose DescACMast account is a '#ACACTCASH' account; Account columns
            // stay null when the voucher account is itself a cash account. When ShrinkType is 1,
            // the remark and sub-account columns become '' or 0, so those lines merge. Example:
            // three lines of a ShrinkType 1 bill on one account with Dr 100, 200 and 50 give one
            // row with DR 350. With another ShrinkType and different remarks they stay three rows.
            string strSql = "SELECT Billmast.BillmastId, Billmast.Dt, Billmast.BILLNO,Billmast.ShrinkType,Billmast.MId, Billmast.TNo,Billmast.Pfix,Billmast.VcNo,Billmast.Sfix,Billmast.UID,Billmast.UN,Billmast.AP,Billmast.UC,AppUser.PrintOrder "
                + " , sum(voucher.Dr) as DR,sum(voucher.Cr) as CR,"
                + " CASE WHEN Billmast.ShrinkType=1  THEN '' ELSE voucher.Remark END AS REMARKS, "
                + " CASE WHEN Billmast.ShrinkType=1 THEN '' ELSE AcSub.ACCOUNT END AS ACNO, "
                + " CASE WHEN Billmast.ShrinkType=1 THEN '' ELSE AcSub.ShortAc END AS ShortAc, "
                + " CASE WHEN Billmast.ShrinkType=1 THEN '' ELSE AcSub.Pfix END AS SubPfix, "
                + " CASE WHEN Billmast.ShrinkType=1 THEN '' ELSE AcSub.Pzero END AS SubPzero, "
                + " CASE WHEN Billmast.ShrinkType=1 THEN 0 ELSE AcSub.Vcno END AS SubVcno, "
                + " CASE WHEN Billmast.ShrinkType=1 THEN '' ELSE AcSub.Sfix END AS SubSfix, "
                + " CASE WHEN Billmast.ShrinkType=1 THEN '' ELSE AcSub.NAME END AS NAME, "
                + " CASE WHEN Billmast.ShrinkType=1 THEN '' ELSE AcMastK.NAMEK END AS NAMEK, "
                + " CASE WHEN Billmast.ShrinkType=1 THEN '' ELSE Achead.Pfix END AS ACPFIX, Voucher.AcmastId "
                + " ,VoucherBillType.pfix AS VCPFIX,Narration.NARRATION, Account.ACCOUNT,Account.AccountK,Account.ACCOUNT AS PARITCULARS,Account.AccountK AS PARITCULARSK, "
                + "  Account.Pname , Nomast.Abrv "
                + " FROM Billmast " + strNolock + " INNER JOIN voucher ON Billmast.BillmastId = voucher.BillMastId AND voucher.R = 0 "
                + " INNER JOIN AppUser ON Billmast.UID = AppUser.AppUserId "
                + " LEFT JOIN Narration " + strNolock + " ON Billmast.BillmastId = Narration.BillmastId AND Narration.R = 0 "
                + " LEFT JOIN Account " + strNolock + " ON Voucher.AcmastId = Account.AcmastId AND Account.R = 0 AND Account.AcActId != '#ACACTCASH' "
                + " LEFT JOIN AcHead " + strNolock + " ON Voucher.AcheadId = Achead.acmastId AND Achead.R = 0 "
                + " LEFT JOIN AcSub " + strNolock + " ON Voucher.AcSubId = AcSub.AcmastId AND AcSub.R = 0 "
                + " LEFT JOIN AcmastK " + strNolock + " ON AcSub.AcmastId = AcmastK.AcmastId AND Acmastk.R = 0 AND Acmastk.Lang ='" + Common.Settings.generalSetting.lang + "'"
                + " INNER JOIN DescACMast " + strNolock + " ON Voucher.DescAcMastId = DescACMast.AcmastId AND DescACMast.R=0 AND "
                + " DescACMast.AcActId = '#ACACTCASH' "
                + " INNER JOIN VoucherBillType " + strNolock + " ON Billmast.VcTypeSubId = VoucherBillType.VoucherbilltypeId AND VoucherBillType.R = 0 "
                + " INNER JOIN Nomast " + strNolock + " ON Billmast.NomastId = Nomast.NomastId AND Nomast.R = 0 "
                + " WHERE Billmast.R = 0 AND Billmast.T =  0 AND " + strLocation1 + " AND Voucher.Dt >='" + SqlText(fromDate)
                + "' AND Voucher.Dt<='" + SqlText(toDate) + "' GROUP BY Billmast.BillmastId,Voucher.AcmastId,Billmast.ShrinkType, "
                + " Billmast.Dt,Billmast.BillNo,Billmast.MId, "
                + " Billmast.TNo,Billmast.Pfix,Billmast.VcNo,Billmast.Sfix,Billmast.UID,AppUser.PrintOrder, "
                + " CASE WHEN Billmast.ShrinkType=1 THEN '' ELSE voucher.Remark end, "
                + " CASE WHEN Billmast.ShrinkType=1 THEN '' ELSE AcSub.ACCOUNT end  , "
                + " CASE WHEN Billmast.ShrinkType=1 THEN '' ELSE AcSub.ShortAc end  ,"
                + "CASE WHEN Billmast.ShrinkType=1  THEN '' ELSE AcSub.Pfix end  "
                + ", CASE WHEN Billmast.ShrinkType=1 THEN '' ELSE AcSub.Pzero end " 
                + ", CASE WHEN Billmast.ShrinkType=1  THEN 0 ELSE AcSub.Vcno end " 
                + ", CASE WHEN Billmast.ShrinkType=1 THEN '' ELSE AcSub.Sfix end  "
                + ", CASE WHEN Billmast.ShrinkType=1 THEN '' ELSE AcSub.NAME end " + " , CASE WHEN Billmast.ShrinkType=1 THEN " 
                + " '' ELSE AcMastK.NAMEK end, CASE WHEN Billmast.ShrinkType=1 THEN '' ELSE Achead.Pfix end " 
                + " , VoucherBillType.pfix, Narration.NARRATION,Billmast.AP,Billmast.Un,Billmast.Uc,Account.Account,Account.AccountK,Account.Pname,Nomast.Abrv "
                + " ORDER BY " + orderString;

            // Each CASE in the GROUP BY above repeats a select-list expression exactly; changing
            // one without its twin makes the server reject the statement.
            DataSet dsAccountDB;
            using (System.Data.IDbConnection DbConnection = Db.GetConnection())
            {
                dsAccountDB = Db.ExecuteDataset(DbConnection, CommandType.Text, strSql);
            }
            return dsAccountDB;
        }


        /// <summary>To Get Ledger For Month.
        /// </summary>
        public DataSet getLedgerMonth(string fromDate, string toDate, string location, string subLocation, string condiString, string orderString)
        {
            DataSet DsVcType = new DataSet();
            return DsVcType;
        }

        /// <summary>To Get Opening  Balance.
        /// </summary>
        /// <param name="strAcmastId">Account Id</param>
        /// <param name="strOpDate">Opening Date</param>
        public decimal getOpbal(string strAcmastId, string strOpDate, string strLocId, string strSecId)
        {
            // Fills in the current location's year start from
            // Common.Settings.locationInfo.yearStartDt.
            return getOpbal(strAcmastId, strOpDate, strLocId, strSecId, Common.Settings.locationInfo.yearStartDt);
        }

        /// <summary>To Get Opening  Balance.
        /// </summary>
        /// <param name="strAcmastId">Account Id</param>
        /// <param name="strOpDate">Opening Date</param>
        public decimal getOpbal(string strAcmastId, string strOpDate, string strLocId, string strSecId, string strYearStartDt)
        {
            DataBase Db = new DataBase();
            object objOpbal;
            // Calls the function named dbFuncPfix plus "AcOpBal" with account, date, year start,
            // location and section as text literals, and ISNULL turns a NULL result into 0.
            // Selecting from ACCOUNT with T = 0 and the given id ties the call to that one row, so
            // an unmatched id returns no row.
            string strSql = "SELECT ISNULL(" + Common.Settings.dbFuncPfix + "AcOpBal('" + SqlText(strAcmastId) + "','" + SqlText(strOpDate) + "','" + SqlText(strYearStartDt) + "','" + SqlText(strLocId) + "','" + SqlText(strSecId) + "'),0) AS OPBAL FROM ACCOUNT  " + Common.Settings.dbNoLockString + "  WHERE ACCOUNT.T = 0 AND ACCOUNT.ACMASTID ='" + SqlText(strAcmastId) + "'";

            using (System.Data.IDbConnection DbConnection = Db.GetConnection())
            {
                objOpbal = Db.ExecuteScalar(DbConnection, CommandType.Text, strSql);
            }
            // A null scalar gives 0; any other value is converted through its string form with
            // decimal.Parse.
            return objOpbal == null ? 0 : decimal.Parse(objOpbal.ToString());
        }

        /// <summary>To Get Closing Balance.
        /// </summary>
        /// <param name="strAcmastId">Account Id</param>
        /// <param name="strClDate">Closing Date</param>
        public decimal getClbal(string strAcmastId, string strClDate, string strLocId, string strSecId)
        {
            // Fills in the current location's year start, as the getOpbal overload does.
            return getClbal(strAcmastId, strClDate, strLocId, strSecId, Common.Settings.locationInfo.yearStartDt);
        }

        /// <summary>To Get Closing Balance.
        /// </summary>
        /// <param name="strAcmastId">Account Id</param>
        /// <param name="strClDate">Closing Date</param>
        public decimal getClbal(string strAcmastId, string strClDate, string strLocId, string strSecId, string strYrStartDt)
        {
            DataBase Db = new DataBase();
            object objClbal;

            // Same shape as getOpbal, but calls the AcClBal function with the closing date.
            string strSql = "SELECT ISNULL(" + Common.Settings.dbFuncPfix + "AcClBal('" + SqlText(strAcmastId) + "','" + SqlText(strClDate) + "','" + SqlText(strYrStartDt) + "','" + SqlText(strLocId) + "','" + SqlText(strSecId) + "'),0) AS CLBAL  FROM ACCOUNT  "
                           + Common.Settings.dbNoLockString + " WHERE ACCOUNT.T = 0 AND ACCOUNT.ACMASTID ='" + SqlText(strAcmastId) + "'";

            using (System.Data.IDbConnection DbConnection = Db.GetConnection())
            {
                objClbal = Db.ExecuteScalar(DbConnection, CommandType.Text, strSql);
            }
            // A null scalar gives 0, as in getOpbal.
            return objClbal == null ? 0 : decimal.Parse(objClbal.ToString());
        }

        /// <summary>To Get Closing Balance List.
        /// </summary>
        /// <param name="filterCondiString">Account filter condition</param>
        /// <param name="strClDate">Closing Date</param>
        public DataSet getClbalList(string filterCondiString, string strClDate, string strLocId, string strSecId)
        {
            // Fills in the current location's year start from settings.
            return getClbalList(filterCondiString, strClDate, strLocId, strSecId, Common.Settings.locationInfo.yearStartDt);
        }

        /// <summary>To Get Closing Balance List.
        /// </summary>
        /// <param name="filterCondiString">Account filter condition</param>
        /// <param name="strClDate">Closing Date</param>
        public DataSet getClbalList(string filterCondiString, string strClDate, string strLocId, string strSecId, string strYrstartDt)
        {
            string strSql;
            // Evaluates AcClBal once for each Account row that passes T = 0 and filterCondiString.
            // The filter is raw SQL and must be a non-empty condition. AMOUNT is 0 where the
            // function returns NULL, and rows are ordered by Pname.
            strSql = "SELECT  AcMastId, Account, AcParentId, Accountk, AcparentName, AcparentNameK,"
                 + " ISNULL(" + Common.Settings.dbFuncPfix + "AcClBal(Account.AcmastId,'" + SqlText(strClDate) + "','" + SqlText(strYrstartDt) + "','" + SqlText(strLocId) + "','" + SqlText(strSecId) + "'),0) AS AMOUNT "
                 + " FROM Account " + Common.Settings.dbNoLockString + " WHERE T= 0 AND " + filterCondiString + " ORDER BY Pname";

            DataBase Db = new DataBase();
            DataSet dsClosingBalList;
            using (System.Data.IDbConnection DbConnection = Db.GetConnection())
            {
                dsClosingBalList = Db.ExecuteDataset(DbConnection, CommandType.Text, strSql);
            }
            return dsClosingBalList;
        }

        /// <summary>To Get Linked Account's Balance.
        /// </summary>
        public decimal getLinkedAcOpClBalance(string paraCondiString, string paraDtCondiString, string paraLocID, string paraSecID)
        {
            // A null location or section counts as "#ALL" here and adds no clause.
            string strLocSec = "1=1";
            if (paraLocID != null && paraLocID != "#ALL")
            {
                strLocSec = strLocSec + " AND AcSubSum.LocId = '" + SqlText(paraLocID) + "'";
            }
            if (paraSecID != null && paraSecID != "#ALL")
            {
                strLocSec = strLocSec + " AND AcSubSum.SecId = '" + SqlText(paraSecID) + "'";
            }

            // paraCondiString and paraDtCondiString are raw SQL conditions, and both must be
            // non-empty. Grouping by AcMastId, AcHeadId and AcSubId yields one summed Bal per
            // sub-account.
            string strSql = "SELECT SUM(AcSubSum.bal) As Bal FROM AcSubSum  " + Common.Settings.dbNoLockString + " WHERE " + paraCondiString + " AND " + paraDtCondiString + " AND " 
                + strLocSec + " GROUP BY AcSubSum.AcMastId,AcSubSum.AcHeadId, AcSubSum.AcSubId ";

            DataBase Db = new DataBase();
            DataSet dsAccountDB;
            using (System.Data.IDbConnection DbConnection = Db.GetConnection())
            {
                dsAccountDB = Db.ExecuteDataset(DbConnection, CommandType.Text, strSql);
            }

            // DataTable.Compute adds the group totals in memory; for example, groups with Bal 150
            // and -40 give 110. With no rows Compute returns DBNull, which becomes 0.
            object result = dsAccountDB.Tables[0].Compute("SUM(Bal)", "1=1");
            return result == null || result == DBNull.Value ? 0 : decimal.Parse(result.ToString());
        }





        /// <summary>To Get Linked Account's Closing Balance.
        /// </summary>
        public DataSet getLinkedAcBalance(string condiString, string strMastCondiString, string date, string locID, string secID, string orderString)
        {
            // Fills in the current location's year start from settings.
            return getLinkedAcBalance(condiString, strMastCondiString, date, locID, secID, orderString, Common.Settings.locationInfo.yearStartDt);
        }


        /// <summary>To Get Linked Account's Closing Balance.
        /// </summary>
        public DataSet getLinkedAcBalance(string condiString, string strMastCondiString, string date, string locID, string secID, string orderString, string strYearStartDt)
        {
            DataBase Db = new DataBase();

            // A null location or section counts as "#ALL" and adds no clause.
            string strLocSec = "1=1";
            if (locID != null && locID != "#ALL")
            {
                strLocSec = strLocSec + " AND AcSubSum.LocId = '" + SqlText(locID) + "'";
            }
            if (secID != null && secID != "#ALL")
            {
                strLocSec = strLocSec + " AND AcSubSum.SecId = '" + SqlText(secID) + "'";
            }

            // Retargets conditions written for the voucher table to AcSubSum. The whole fragment
            // is lowercased and every "voucher" substring becomes "acsubsum", so "Voucher.AcMastId
            // = 'X1'" turns into "acsubsum.acmastid = 'x1'". Quoted literals and longer names
            // containing "voucher" change too. A null condiString throws NullReferenceException at
            // ToLower.
            condiString = condiString.ToLower();
            condiString = condiString.Replace("voucher", "acsubsum");

            // The derived table LinkedLedgBalance sums Dr and Cr per account, head and
            // sub-account. It also calls LinkedSubAcClBal (prefixed by dbFuncPfix) per group with
            // the date, the year start, and locID and secID as given. A null id reaches the
            // function as '' because SqlText returns null and concatenation treats it as empty.
            string strSql = "(SELECT AcSubSum.AcMastId, AcSubSum.AcHeadId, AcSubSum.AcSubId, "
                + " SUM(AcSubSum.Dr) As Dr,SUM(AcSubSum.Cr) As Cr, "
                + " ISNULL(" + Common.Settings.dbFuncPfix + "LinkedSubAcClBal(AcSubSum.AcmastId, AcSubSum.AcHeadId,AcSubSum.AcSubId ,'" + SqlText(date) + "','" + SqlText(strYearStartDt) + "','" + SqlText(locID) + "','" + SqlText(secID) + "'),0) AS BAL "
                + " FROM AcSubSum  " + Common.Settings.dbNoLockString + "  WHERE " + condiString + " AND " + strLocSec + " GROUP BY AcSubSum.AcMastId,AcSubSum.AcHeadId, AcSubSum.AcSubId) AS LinkedLedgBalance";

            // strSql is reused: the derived table text above becomes the FROM source. Sub-account
            // details come from AcSubAll; translated texts come from AcSubK rows in the trimmed
            // configured language whose PartyLang is null or the same language. strMastCondiString
            // filters the joined rows and must be non-empty.
            strSql = "SELECT LinkedLedgBalance.AcMastId,LinkedLedgBalance.AcHeadId, LinkedLedgBalance.AcSubId, "
                + "ISNULL(LinkedLedgBalance.Dr,0) AS Dr,ISNULL(LinkedLedgBalance.Cr,0) As Cr, "
                + "ISNULL(LinkedLedgBalance.Bal,0) AS Bal, AcSubAll.Account, AcSubAll.Pfix, AcSubAll.Pzero, AcSubAll.Vcno, "
                + "AcSubAll.Sfix,AcSubAll.ShortAc,AcSubAll.PartyMastId, AcSubAll.salute, AcSubAll.Name, "
                + "AcSubAll.Prelation, AcSubAll.Pname,AcSubAll.DoorNo, AcSubAll.Add1, AcSubAll.Add2, AcSubAll.Add3, "
                + "AcSubAll.Post,AcSubAll.PinCode, AcSubAll.AcOpenDt,AcSubAll.TaxNo As RefNo,AcSubAll.LocId, "
                + "AcSubAll.BrPfix,AcSubAll.BrName,AcSubAll.AcPfix,AcSubAll.AcParentName,AcSubAll.AcParentNameK,AcSubAll.EccNo , "
                + "AcSubAll.MemAcPfix,AcSubAll.MemShortAc,AcSubAll.MemberNo ,  AcSubK.SaluteK, AcSubK.NameK, "
                + "AcSubK.PNameK, AcSubK.Add1K, AcSubK.Add2K, AcSubK.Add3K, AcSubK.PostK "
                + " FROM " + strSql + " LEFT OUTER JOIN AcSubAll  " + Common.Settings.dbNoLockString + "  ON LinkedLedgBalance.AcSubId = AcSubAll.AcmastId "
                + " LEFT OUTER JOIN  AcSubK " + Common.Settings.dbNoLockString + " ON AcSubAll.AcMastId = AcSubK.AcMastId  AND AcSubK.Lang ='" + Common.Settings.generalSetting.lang.Trim() + "' AND "
                + " (AcSubK.PartyLang IS NULL OR AcSubK.PartyLang ='" + Common.Settings.generalSetting.lang.Trim() + "') WHERE " + strMastCondiString
                + " ORDER BY AcSubAll.BrPfix,AcSubAll.Pfix,AcSubAll.Vcno,AcSubAll.Sfix";

            DataSet dsAccountDB;
            using (System.Data.IDbConnection DbConnection = Db.GetConnection())
            {
                dsAccountDB = Db.ExecuteDataset(DbConnection, CommandType.Text, strSql);
            }
            return dsAccountDB;
        }

        /// <summary>Escapes a value for use inside a quoted SQL text literal.
        /// </summary>
        private static string SqlText(string value)
        {
            // Doubles each single quote so the value stays inside its quoted literal; for example,
            // O'Neil becomes O''Neil. Null comes back as null, which the callers' string
            // concatenation turns into an empty literal ''.
            return value == null ? null : value.Replace("'", "''");
        }


        #endregion
    }
}

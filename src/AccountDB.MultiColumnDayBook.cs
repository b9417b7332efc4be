/*
 * Builds SQL text queries for day-book reports, runs them and returns the results as DataSets for
 * this part of AccountDB. Each query method puts its filter values into the SQL text through
 * QuoteSqlText, opens a connection from a new DataBase object, runs the text with ExecuteDataset
 * and returns the DataSet. The day-book queries join Billmast to voucher and several lookup tables
 * and keep only rows whose R flags are 0. They group the lines and sum debits and credits, and
 * ShrinkType values decide whether a voucher line is shown in detail or merged into a summary row.
 * Nothing is stored between calls. Apart from the arguments, the only inputs are Common.Settings
 * values and, in getDayBookOLd, a config lookup for the current user.
 */
using System;
using System.Data;
using System.Data.OracleClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using Common;

namespace DataAccess
{
    public partial class AccountDB
    {
        /// <summary>
        /// Doubles each apostrophe so that the value can sit inside the single-quoted SQL literals
        /// the callers build by concatenation; for example, the text ab'c becomes ab''c. A null
        /// argument comes back as null. Because C# string concatenation treats null as empty, a
        /// null filter becomes the literal '' in the query and does not raise an exception.
        /// </summary>
        private static string QuoteSqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns every voucher line for one location and one bill date whose AcMastId is '#IS',
        /// together with its bill. locId is matched against voucher.LocId, not Billmast.LocId, so
        /// the bill itself may belong to another location. The bill's location comes back as LocId,
        /// name and BrPfix. The voucher line's location comes back as ConLocId, ConLocName and
        /// ConLocBrPfix.
        /// </summary>
        public DataSet getInterSoleDayBook(string dt, string locId)
        {
            // LocSec is joined twice, the second time under the alias LocSec_1, because the bill
            // and the voucher line each carry their own location id. The joins to LocSec and
            // VoucherBillType are inner joins, so a bill with no matching location or VcTypeSubId
            // row is left out entirely. Narration is an outer join, so a bill without a narration
            // still appears, with NULL narration columns. Only rows with R = 0 on both Billmast
            // and voucher are kept. Rows are sorted by the bill's Pfix, Vcno and Sfix.
            string CommandStr = "SELECT Billmast.Dt, Billmast.BillNo, voucher.Dr, voucher.Cr, Billmast.LocId, "
                + " voucher.LocId AS ConLocId,Narration.Narration,  Narration.NarrationK, "
                + " Billmast.BillmastId, LocSec.name, LocSec.BrPfix, LocSec_1.name AS ConLocName, "
                + " LocSec_1.BrPfix AS ConLocBrPfix, VoucherBillType.Name AS VcTypeSubName , dbo.VoucherBillType.Pfix As VcTypeSubPfix "
                + " FROM Billmast INNER JOIN voucher ON Billmast.BillmastId = voucher.BillMastId "
                + " INNER JOIN LocSec ON Billmast.LocId = LocSec.LocSecId "
                + " INNER JOIN LocSec AS LocSec_1 ON voucher.LocId = LocSec_1.LocSecId "
                + " INNER JOIN VoucherBillType ON Billmast.VcTypeSubId = VoucherBillType.VoucherbilltypeId "
                + " LEFT OUTER JOIN Narration ON Billmast.BillmastId = Narration.BillMastId"
                + " WHERE VOUCHER.LOCID ='" + QuoteSqlText(locId) + "'"
                + " AND BILLMAST.DT ='" + QuoteSqlText(dt) + "'"
                + " AND VOUCHER.AcMastId ='#IS' AND Billmast.R = 0 AND Voucher.R = 0 "
                + " ORDER BY Billmast.Pfix,Billmast.Vcno,Billmast.Sfix";

            DataBase db = new DataBase();

            // The connection is disposed when the using block ends, after ExecuteDataset has
            // returned. The caller therefore works with the returned DataSet after its connection
            // has been released.
            using (IDbConnection connection = db.GetConnection())
            {
                return db.ExecuteDataset(connection, CommandType.Text, CommandStr);
            }
        }

        /// <summary>
        /// Builds a day book over an inclusive voucher-date range. It leaves out lines whose own
        /// account has ACACTID '#ACACTCASH'. Every remaining amount is split by the ACACTID of the
        /// account referenced by voucher.DescAcMastId: amounts where that value is '#ACACTCASH' go
        /// to DR and CR, and all others go to AJDR and AJCR. A line is collapsed when
        /// Account.ShrinkType is non-zero, when Billmast.ShrinkType is 1, or when
        /// Billmast.ShrinkType is 2 on a debit line or 3 on a credit line. Collapsed lines get
        /// blank detail columns, fall into the same group and are summed into one row.
        /// </summary>
        private DataSet getDayBookOLd(string fromDate, string toDate, string locId, string secId, string condiString)
        {
            /////////To get by LocId, Security and If Id is all////////
            string strWhere = "1=1";
            // "#ALL" is the value that switches a filter off. strWhere starts as 1=1 so that the
            // WHERE clause stays valid when both filters are off, and so that the security filter
            // can always be appended with AND. For example, locId "#ALL" with secId "S1" gives 1=1
            // AND Billmast.SecId ='S1'.
            if (locId != "#ALL")
            {
                // The location condition replaces 1=1 rather than being appended to it, because
                // 1=1 is only a placeholder.
                strWhere = "Billmast.LocId ='" + QuoteSqlText(locId) + "'";
            }
            // secId is appended with AND to whatever the location step produced, so the two
            // filters combine. For example, locId L1 and secId S1 give Billmast.LocId ='L1' AND
            // Billmast.SecId ='S1'.
            if (secId != "#ALL")
            {
                strWhere = strWhere + " AND Billmast.SecId ='" + QuoteSqlText(secId) + "'";
            }
            /////////////////
            string lockString = Common.Settings.dbNoLockString;

            /////////Final Query//////////////////

            string commandStr = "SELECT Billmast.DT,Billmast.UN,Billmast.UC,voucher.ACMASTID, CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType =1 or ( Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0)  THEN voucher.ACMASTID ELSE voucher.ACHEADID END As ACHEADID, "
                                         + "CASE WHEN Account.ShrinkType=1  OR Billmast.ShrinkType = 1 or (Account.ShrinkType=0 AND Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Account.ShrinkType=0 AND Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN voucher.AcMastId ELSE  "
                                         + "CASE WHEN Account.ShrinkType=2 OR  (Account.ShrinkType=0 AND Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Account.ShrinkType=0 AND Billmast.ShrinkType = 3 and Voucher.Cr <> 0)  THEN voucher.AcHeadId ELSE voucher.AcSubId END END As ACSUBID, "
                                         + "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE VOUCHER.VOUCHERID  end "
                                         + "AS VOUCHERID , CASE WHEN Account.ShrinkType<>0 THEN '' ELSE VoucherBillType.pfix  END AS ABRIVATION, "
                                         + "CASE WHEN Account.ShrinkType<>0 THEN '' ELSE Narration.Narration END AS NARRATION, "
                                         + "CASE WHEN Account.ShrinkType<>0 THEN '' ELSE Billmast.BillmastId END AS BILLMASTID, Account.ACCOUNT,Account.ACCOUNTK,Account.PrintOrder,Account.Pname, "
                                         + "CASE WHEN Account.ShrinkType=1  OR Billmast.ShrinkType =1  OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN "
                                         + "' As per details '  ELSE achead.pfix END AS ACHEADPFIX, CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE AcSub.Account END AS ACNO, "
                                         + "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE AcSub.ShortAc END AS ShortAc, "
                                         + "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE AcSub.Pfix END AS AcSubPfix, CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE AcSub.Pzero END AS AcSubPzero, "
                                         + "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN 0 ELSE ISNULL(AcSub.Vcno,0) END AS AcSubVcNo, "
                                         + "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE AcSub.Sfix END AS AcSubSfix, "
                                         + "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE AcSub.Name END AS NAME , "
                                         + "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE AcMastK.NameK END AS NAMEK , "
                                         + "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE voucher.Remark END AS REMARKS, "
                                         + "CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.BillNo end AS BILLNO, "
                                         + "CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.pFIX end AS BILLPFIX, "
                                         + "CASE WHEN Account.ShrinkType<>0 THEN  0 ELSE Billmast.vCNO end AS BILLVCNO, "
                                         + "CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.SFIX end AS BILLSFIX, "
                                         + "CASE WHEN Account.ShrinkType<>0 THEN '' ELSE Billmast.MId end As MID, "
                                         + "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE PartyAll.Pfix  end As PartyNoPfix, "
                                         + "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN 0 ELSE PartyAll.Vcno  end As PartyNoVcno, "
                                         + "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE PartyAll.Sfix  end As PartyNoSfix, "
                                         + "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE PartyAll.PartyNo  end As PartyNo,"
                                         + "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE voucher.CqLeafNo END AS CqLeafNo,"
                                         + "SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.DR ELSE 0.00 END ) AS DR,"
                                         + "SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN 0.00 ELSE VOUCHER.DR END ) AS AJDR,"
                                         + "SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.CR ELSE 0.00 END ) AS CR,"
                                         + "SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN 0.00 ELSE VOUCHER.CR END ) AS AJCR "
                                         + "FROM Billmast " + lockString
                                         + " INNER JOIN voucher ON Billmast.BillmastId = voucher.BillMastId "
                                         + " LEFT OUTER JOIN Narration " + lockString
                                         + " ON Billmast.BillmastId = Narration.BillMastId AND Narration.R = 0 "
                                         + " LEFT OUTER JOIN VoucherBillType " + lockString
                                         + " ON Billmast.VcTypeSubId = VoucherBillType.VoucherbilltypeId AND VoucherBillType.R = 0 "
                                         + " LEFT OUTER JOIN AcSub " + lockString
                                         + " ON voucher.AcSubId = AcSub.AcMastId AND AcSub.R = 0 "
                                         + " LEFT OUTER JOIN AcMastK " + lockString
                                         + " ON Acsub.AcmastId = AcmastK.AcmastId AND AcmastK.R = 0 AND AcmastK.Lang = '" + QuoteSqlText(Common.Settings.generalSetting.lang) + "'"
                                         + " LEFT OUTER JOIN AcHead " + lockString
                                         + " ON voucher.AcHeadId = AcHead.AcMastId AND AcHead.R = 0 "
                                         + " LEFT OUTER JOIN Account " + lockString
                                         + " ON voucher.AcMastId = Account.AcMastId AND Account.R = 0 "
                                         + " LEFT OUTER JOIN DescACMast " + lockString
                                         + " ON VOUCHER.DescAcMastId = DescACMast.ACMASTID AND DescACMast.R = 0 "                                         
                                         + " LEFT OUTER JOIN PartyAll " + lockString
                                         + " ON AcSub.PartyMastId = PartyAll.PartyMastId "                                         
                                         + " WHERE Billmast.R = 0 AND Billmast.T = 0 AND Voucher.R =0  AND Voucher.Dt >= '" + QuoteSqlText(fromDate) + "' AND Voucher.Dt<='" + QuoteSqlText(toDate) + "'"
                                         + " AND ISNULL(ACCOUNT.ACACTID,'') != '#ACACTCASH' AND " + strWhere
                                         + " GROUP BY Billmast.Dt,voucher.AcMastId, "
                                         + " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType =1 or (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0)  THEN voucher.ACMASTID ELSE voucher.ACHEADID END , "
                                         + " CASE WHEN Account.ShrinkType=1  OR Billmast.ShrinkType = 1 or (Account.ShrinkType=0 AND Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Account.ShrinkType=0 AND Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN voucher.AcMastId ELSE  "
                                         + " CASE WHEN Account.ShrinkType=2 OR  (Account.ShrinkType=0 and Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Account.ShrinkType=0 and Billmast.ShrinkType = 3 and Voucher.Cr <> 0)  THEN voucher.AcHeadId ELSE voucher.AcSubId END END , "
                                         + "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE VOUCHER.VOUCHERID  end "
                                         + " , Billmast.UN,Billmast.UC,CASE WHEN Account.ShrinkType<>0 THEN '' ELSE VoucherBillType.pfix  END , CASE WHEN Account.ShrinkType<>0 THEN '' ELSE Narration.Narration END , CASE WHEN Account.ShrinkType<>0 THEN '' ELSE Billmast.BillmastId END , Account.Account,Account.AccountK"
                                         + " ,Account.PrintOrder,Account.Pname, CASE WHEN Account.ShrinkType=1  OR Billmast.ShrinkType =1  OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN "
                                         + " ' As per details '  ELSE achead.pfix END, CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE AcSub.Account END , "
                                         + " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE AcSub.ShortAc END "
                                         + ",CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE AcSub.Pfix END ,CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN 0 ELSE ISNULL(AcSub.Vcno,0) END ,  "
                                         + " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE AcSub.Sfix END , CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE AcSub.Name END  , "
                                         + " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE AcmastK.NameK END  , CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE voucher.Remark END , CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.BillNo end , "
                                         + " CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.pFIX end , CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE AcSub.Pzero END , CASE WHEN Account.ShrinkType<>0 THEN  0 ELSE Billmast.vCNO end , "
                                         + " CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.SFIX end , CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE PartyAll.Pfix  end , CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN 0 ELSE PartyAll.Vcno  end , "
                                         + " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE PartyAll.Sfix  end , CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE PartyAll.PartyNo end , CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE voucher.CqLeafNo end , "
                                         + " CASE WHEN Account.ShrinkType<>0 THEN '' ELSE Billmast.MId end "
                                         + " HAVING SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.DR ELSE 0.00 END ) +  "
                                         + "SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN 0.00 ELSE VOUCHER.DR END ) +  "
                                         + "SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.CR ELSE 0.00 END ) +  "
                                         + "SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN 0.00 ELSE VOUCHER.CR END ) > 0 "
                                         + " ORDER BY Account.Pname";

            // The query above repeats every non-aggregated SELECT expression in GROUP BY, as the
            // server requires, so any column added to the SELECT list must also be added there
            // with the same text. HAVING drops any group whose four totals add up to zero or less,
            // such as a group made only of zero-amount lines. The text ends with ORDER BY
            // Account.Pname and no terminator, which is why the next step can extend the sort
            // simply by appending comma-separated expressions.
            ConfigMastDB cConfigDB = new ConfigMastDB();
            // Reads config '#CM547' for Common.Settings.userInfo.userId and casts it to int. Only
            // the value 1 selects the first sort order below; any other value, including 0,
            // selects the second.
            int dayBookConfig = (int)cConfigDB.getConfigNByID("#CM547", Common.Settings.userInfo.userId);
            if (dayBookConfig == 1)
            {
                // With the config at 1, rows are sorted after Account.Pname by the sub-account's
                // Pfix, Vcno and Sfix, and then by the bill's Pfix, Vcno and Sfix. Collapsed lines
                // contribute '' or 0 to the sub-account keys, so within the same Pname they sort
                // ahead of detailed lines that have a non-empty prefix.
                commandStr += ",CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE AcSub.Pfix END,  "
                                   + "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN 0 ELSE ISNULL(AcSub.Vcno,0) END, "
                                   + "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE AcSub.Sfix END, "
                                   + "CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.pFIX end, CASE WHEN Account.ShrinkType<>0 THEN  0 ELSE Billmast.vCNO end , "
                                   + "CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.SFIX end";
            }
            else {
                // Otherwise the bill's Pfix, Vcno and Sfix come first and the sub-account's Pfix,
                // Vcno and Sfix break ties. Within each Pname, lines that share a bill number
                // therefore stay next to each other.
                commandStr += ",CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.pFIX end, CASE WHEN Account.ShrinkType<>0 THEN  0 ELSE Billmast.vCNO end , "
                                  + "CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.SFIX end, CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE AcSub.Pfix END,  "
                                  + "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN 0 ELSE ISNULL(AcSub.Vcno,0) END, "
                                  + "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE AcSub.Sfix END";
            }
            /////////////////
            ///////Execute query//////
            DataBase dB = new DataBase();

            // Worked case for the id columns in the query run here. With Account.ShrinkType 2 and
            // Billmast.ShrinkType 0, ACHEADID takes voucher.AcMastId and ACSUBID takes
            // voucher.AcHeadId. With Account.ShrinkType 0 and Billmast.ShrinkType 2 on a debit
            // line, both columns take voucher.AcMastId. With both at 0, the line keeps its own
            // AcHeadId and AcSubId.
            using (IDbConnection connection = dB.GetConnection())
            {
                return dB.ExecuteDataset(connection, CommandType.Text, commandStr);
            }
            //////////////////////////
        }

        /// <summary>
        /// Returns a multi-column day book for an inclusive voucher-date range. Each amount is
        /// placed in a cash, bank or other debit/credit pair according to the ACACTID of the line's
        /// own account (voucher.AcMastId joined to Account). Only Billmast.ShrinkType controls
        /// collapsing here. Any non-zero value blanks the detail columns and uses AcMastId as
        /// ACHEADID. For ACSUBID, 1 uses AcMastId, 2 uses AcHeadId, and other non-zero values keep
        /// AcSubId. Grouping includes Dt, TNo and voucher.slno, so collapsed lines with different
        /// slno still come back as separate rows.
        /// </summary>
        public DataSet getMultiColumnDayBook(string fromDate, string toDate, string locId, string secId, string condiString, string orderString)
        {
            /////////To get by LocId, Security and If Id is all////////
            string strWhere = "1=1";
            // Builds the filter the same way as getDayBookOLd: "#ALL" switches a filter off, and
            // 1=1 keeps the clause valid when both filters are off.
            if (locId != "#ALL")
            {
                strWhere = "Billmast.LocId ='" + QuoteSqlText(locId) + "'";
            }
            // The security condition is appended with AND, so it combines with either the location
            // condition or the 1=1 placeholder.
            if (secId != "#ALL")
            {
                strWhere = strWhere + " AND Billmast.SecId ='" + QuoteSqlText(secId) + "'";
            }
            /////////////////
            string lockString = Common.Settings.dbNoLockString;

            /////////Final Query//////////////////

            string commandStr = "SELECT Billmast.DT,Billmast.UN,Billmast.UC,Billmast.TNo,BillAdd.PartyBillNo,voucher.slno,voucher.ACMASTID, "
                                         + "CASE WHEN Billmast.ShrinkType <>0 THEN voucher.ACMASTID ELSE voucher.ACHEADID END As ACHEADID, "
                                         + "CASE WHEN Billmast.ShrinkType = 1 THEN voucher.AcMastId ELSE  "
                                         + "CASE WHEN BillMast.ShrinkType= 2 THEN voucher.AcHeadId ELSE voucher.AcSubId END END As ACSUBID, CASE WHEN Billmast.ShrinkType <>0 THEN '' ELSE VOUCHER.VOUCHERID  end "
                                         + "AS VOUCHERID , CASE WHEN Billmast.ShrinkType <>0 THEN '' ELSE VoucherBillType.pfix  END AS ABRIVATION, "
                                         + "CASE WHEN Billmast.ShrinkType <>0 THEN '' ELSE Narration.Narration END AS NARRATION, "
                                         + "CASE WHEN Billmast.ShrinkType <>0 THEN '' ELSE Billmast.BillmastId END AS BILLMASTID, Account.ACCOUNT,Account.AccountK, "
                                         + "CASE WHEN Billmast.ShrinkType =1 THEN ' As per details '  ELSE achead.pfix END AS ACHEADPFIX, CASE WHEN Billmast.ShrinkType <> 0 THEN '' ELSE AcSub.Account END AS ACNO, "
                                         + "CASE WHEN Billmast.ShrinkType <> 0 THEN '' ELSE AcSub.ShortAc END AS ShortAc, "
                                         + "CASE WHEN Billmast.ShrinkType <> 0 THEN '' ELSE AcSub.Name END AS NAME , "
                                         + "CASE WHEN Billmast.ShrinkType <> 0 THEN '' ELSE AcMastK.NameK END AS NAMEK , "
                                         + "CASE WHEN Billmast.ShrinkType <> 0 THEN '' ELSE voucher.Remark END AS REMARKS, "
                                         + "CASE WHEN Billmast.ShrinkType <> 0 THEN  '' ELSE Billmast.BillNo end AS BILLNO, "
                                         + "VoucherPreFix.Name As VcPfixName, "
                                         + "SUM(CASE ACCOUNT.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.DR ELSE 0.00 END ) AS CDR,"
                                         + "SUM(CASE ACCOUNT.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.CR ELSE 0.00 END ) AS CCR,"
                                         + "SUM(CASE ACCOUNT.ACACTID WHEN  '#ACACTBANK' THEN VOUCHER.DR ELSE 0.00 END ) AS BDR,"
                                         + "SUM(CASE ACCOUNT.ACACTID WHEN  '#ACACTBANK' THEN VOUCHER.CR ELSE 0.00 END ) AS BCR, "
                                         + "SUM(CASE WHEN ACCOUNT.ACACTID <> '#ACACTCASH' AND   ACCOUNT.ACACTID <> '#ACACTBANK' THEN VOUCHER.DR ELSE 0.00 END) AS ODR, "
                                         + "SUM(CASE WHEN ACCOUNT.ACACTID <> '#ACACTCASH' AND   ACCOUNT.ACACTID <> '#ACACTBANK' THEN VOUCHER.CR ELSE 0.00 END) AS OCR "
                                         + "FROM Billmast " + lockString
                                         + " INNER JOIN voucher ON Billmast.BillmastId = voucher.BillMastId AND Voucher.R = 0 "
                                         + " LEFT OUTER JOIN BillAdd " + lockString
                                         + " ON Billmast.BillmastId = BillAdd.BillmastId AND BillAdd.R = 0 "
                                         + " LEFT OUTER JOIN Narration " + lockString
                                         + " ON Billmast.BillmastId = Narration.BillMastId AND Narration.R = 0 "
                                         + " LEFT OUTER JOIN VoucherBillType " + lockString
                                         + " ON Billmast.VcTypeSubId = VoucherBillType.VoucherbilltypeId AND VoucherBillType.R = 0 "
                                         + " LEFT OUTER JOIN AcSub " + lockString
                                         + " ON voucher.AcSubId = AcSub.AcMastId AND AcSub.R = 0 "
                             + " LEFT OUTER JOIN AcmastK " + lockString
                                         + " ON Acsub.AcmastId = AcmastK.AcmastId AND AcMastK.R = 0 AND AcmastK.Lang = '" + QuoteSqlText(Common.Settings.generalSetting.lang) + "'"
                                         + " LEFT OUTER JOIN AcHead " + lockString
                                         + " ON voucher.AcHeadId = AcHead.AcMastId AND AcHead.R = 0 "
                                         + " LEFT OUTER JOIN Account " + lockString
                                         + " ON voucher.AcMastId = Account.AcMastId AND Account.R = 0 "
                                         + " LEFT OUTER JOIN VoucherPreFix " + lockString
                                         + " ON Voucher.PrefixId =  VoucherPreFix.VoucherPreFixid AND VoucherPreFix.R = 0 "
                                         + " WHERE Billmast.R = 0 AND Billmast.T = 0  AND Voucher.Dt >= '" + QuoteSqlText(fromDate) + "' AND Voucher.Dt<='" + QuoteSqlText(toDate) + "' "
                                         + " AND " + strWhere
                                         + " GROUP BY Billmast.Dt,Billmast.TNo,voucher.slno,BillAdd.PartyBillNo,voucher.AcMastId, "
                                         + " CASE WHEN Billmast.ShrinkType <>0 THEN voucher.AcMastId ELSE voucher.AcHeadId END , "
                                         + " CASE WHEN Billmast.ShrinkType = 1 THEN voucher.AcMastId ELSE  "
                                         + " CASE WHEN BillMast.ShrinkType= 2 THEN voucher.AcHeadId ELSE voucher.AcSubId END END , "
                                         + "CASE WHEN Billmast.ShrinkType <>0 THEN '' ELSE VOUCHER.VOUCHERID  end "
                                         + " , Billmast.UN,Billmast.UC, CASE WHEN Billmast.ShrinkType <>0 THEN '' ELSE VoucherBillType.pfix  END , "
                                         + " CASE WHEN Billmast.ShrinkType <>0 THEN '' ELSE Narration.Narration END , "
                                         + " CASE WHEN Billmast.ShrinkType <>0 THEN '' ELSE Billmast.BillmastId END , "
                                         + " Account.Account,Account.AccountK, "
                                         + " CASE WHEN Billmast.ShrinkType =1 THEN ' as per details '  ELSE achead.pfix END , "
                                         + " CASE WHEN Billmast.ShrinkType <> 0 THEN '' ELSE AcSub.Account END , "
                                         + " CASE WHEN Billmast.ShrinkType <> 0 THEN '' ELSE AcSub.ShortAc END ,"
                                         + " CASE WHEN Billmast.ShrinkType <> 0 THEN '' ELSE AcSub.Name END  ,  "
                                         + " CASE WHEN Billmast.ShrinkType <> 0 THEN '' ELSE AcMastK.NameK END  ,  "
                                         + " CASE WHEN Billmast.ShrinkType <> 0 THEN '' ELSE voucher.Remark END ,  "
                                         + " CASE WHEN Billmast.ShrinkType <> 0 THEN  '' ELSE Billmast.BillNo end,  "
                                         + "VoucherPreFix.Name  "
                                         + " ,billmast.shrinktype,achead.pfix "
                                         + " HAVING SUM(CASE ACCOUNT.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.DR ELSE 0.00 END ) + "
                                         + " SUM(CASE ACCOUNT.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.CR ELSE 0.00 END ) + "
                                         + " SUM(CASE ACCOUNT.ACACTID WHEN  '#ACACTBANK' THEN VOUCHER.DR ELSE 0.00 END ) + "
                                         + " SUM(CASE ACCOUNT.ACACTID WHEN  '#ACACTBANK' THEN VOUCHER.CR ELSE 0.00 END ) + "
                                         + " SUM(CASE WHEN ACCOUNT.ACACTID <> '#ACACTCASH' AND   ACCOUNT.ACACTID <> '#ACACTBANK' THEN VOUCHER.DR ELSE 0.00 END) + "
                                         + " SUM(CASE WHEN ACCOUNT.ACACTID <> '#ACACTCASH' AND   ACCOUNT.ACACTID <> '#ACACTBANK' THEN VOUCHER.CR ELSE 0.00 END) >0  "
                                         + " ORDER BY Billmast.Dt,Billmast.TNo,voucher.slno ";

            /////////////////
            ///////Execute query//////
            DataBase dB = new DataBase();

            // Each amount lands in at most one column pair: ACACTID '#ACACTCASH' goes to CDR/CCR,
            // '#ACACTBANK' to BDR/BCR, and any other non-null value to ODR/OCR. If the Account
            // join finds no row, or ACACTID is NULL, every CASE falls through to 0.00. Such
            // amounts then appear in no column, and HAVING removes a group made only of them.
            // billmast.shrinktype and achead.pfix are grouped as plain columns, so the SELECT's
            // ACHEADPFIX expression is built from grouped values. Rows come back in Dt, TNo and
            // slno order.
            using (IDbConnection connection = dB.GetConnection())
            {
                // The connection is released when the using block ends, after the DataSet has been
                // produced and returned.
                return dB.ExecuteDataset(connection, CommandType.Text, commandStr);
            }
        }
    }
}

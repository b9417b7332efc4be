/*
 * Builds SQL text for ledger and balance reports and returns each result as a DataSet.
 * Caller-supplied condition fragments, dates and location/section ids are concatenated into a
 * single SELECT, and some condition strings first get a table-name substitution. Each method is
 * independent: it creates its own DataBase, opens a connection in a using block and makes one
 * ExecuteDataset call. Location and section filters follow one pattern: "#ALL", and in most
 * methods null, adds no filter, while any other value adds an equality on Voucher.LocId or SecId.
 * The shorter overloads fill in the year start date from Common.Settings.locationInfo.yearStartDt
 * and forward to the full version.
 */
using System;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Common;
using System.Data.SqlClient;
using VPNConnectionService;
namespace DataAccess
{
   public partial class AccountDB
    {
       /// <summary>
       /// Returns voucher movement rows for each sub-account, together with one opening-balance row
       /// for each sub-account whose balance up to strFDt is nonzero. Both are joined to AcSubAll
       /// for name, address and numbering columns. dtString is the date condition for the movement
       /// rows only. strMastCondiString is applied after the join, so it can refer to AcSubAll
       /// columns.
       /// </summary>
       public DataSet getLinkedAcBalanceDetail(string condiString, string dtString, string strMastCondiString, string strFDt, string strTdate, string locID, string secID, string orderString)
       {
           DataSet ds = new DataSet();
           DataBase db = new DataBase();
           // Starting from "1=1" lets each filter be appended with " AND " without tracking
           // whether it is the first. When both ids are null or "#ALL", the clause stays "1=1" and
           // matches every row.
           string strConditions = "1=1";
           if (locID != null && locID != "#ALL")
           {
               // The escaped locID and secID are also embedded in the getLastCrVoucherDt call
               // below. A null id concatenates as an empty string, so the function receives '';
               // "#ALL" is passed through literally as '#ALL'.
               locID = escapeSql(locID);
               strConditions += " AND voucher.LocId = '" + locID + "'";
           }
           if (secID != null && secID != "#ALL")
           {
               secID = escapeSql(secID);
               strConditions += " AND voucher.SecId = '" + secID + "'";
           }
           // Lowercasing first lets the replace catch "AcSubSum" in any casing, so a condition
           // written for AcSubSum, as in getAcLedgerbalance, runs against Voucher. It also
           // lowercases any quoted values inside the condition.
           condiString = condiString.ToLower();
           condiString = condiString.Replace("acsubsum", "voucher");
           // The first UNION branch groups by date, ids, Remark and also by the Dr and Cr amounts
           // themselves. For example, vouchers on one day with Dr 100, 100 and 50 give two rows,
           // Dr 200 and Dr 50, rather than one row of 250. The second branch computes sum(dr)
           // minus sum(cr) up to and including strFDt, with a null dt, so in this ascending ORDER
           // BY it sorts before the dated rows of its account. UNION also removes rows that are
           // exact duplicates.
           string strq = @"  SELECT LinkedLedgBalance.dt,LinkedLedgBalance.AcMastId,LinkedLedgBalance.AcHeadId, LinkedLedgBalance.AcSubId, isnull(LinkedLedgBalance.remark,'') as Remark, LinkedLedgBalance.LastReceiptDt,
                            ISNULL(LinkedLedgBalance.opBAL,0) AS opBal, LinkedLedgBalance.cr, LinkedLedgBalance.Dr,
                            AcSubAll.Account, AcSubAll.Pfix, AcSubAll.Pzero, AcSubAll.Vcno, AcSubAll.Sfix,AcSubAll.ShortAc,AcSubAll.PartyMastId, AcSubAll.salute, AcSubAll.Name, AcSubAll.Prelation, AcSubAll.Pname,
                            AcSubAll.DoorNo, AcSubAll.Add1, AcSubAll.Add2, AcSubAll.Add3, AcSubAll.Post,AcSubAll.PinCode, AcSubAll.AcOpenDt,AcSubAll.TaxNo As RefNo, AcSubAll.LocId,
                            AcSubAll.BrPfix,AcSubAll.BrName,AcSubAll.AcPfix,AcSubAll.AcParentName,AcSubAll.AcParentNameK
                            FROM 
                            (  SELECT Voucher.AcMastId, Voucher.AcHeadId, Voucher.AcSubId,sum(Voucher.Cr) as Cr, sum(Voucher.Dr) as Dr , 0 as OpBal, dt,Voucher.Remark,
                               ISNULL(dbo.getLastCrVoucherDt(Voucher.AcSubId ,voucher.dt,'" + locID + "','" + secID + @"'),'') AS LastReceiptDt
                               FROM Voucher
                               WHERE  voucher.r =0 and Voucher.T = 0 and " + condiString + " and " + dtString + " AND " + strConditions + @"
                               GROUP BY  voucher.dt,Voucher.AcMastId,Voucher.AcHeadId, Voucher.AcSubId,Voucher.Remark,voucher.Dr, Voucher.Cr
                               union
                               SELECT Voucher.AcMastId, Voucher.AcHeadId, Voucher.AcSubId,0 as Cr, 0 as Dr ,sum(dr)- sum(cr) as OpBal,null as dt,'' as Remark, null AS LastReceiptDt
                               FROM Voucher
                               WHERE  voucher.r =0 and Voucher.T = 0 and " + condiString + "   and  voucher.dt <='" + strFDt + "' AND " + strConditions + @"
                               GROUP BY Voucher.AcMastId,Voucher.AcHeadId, Voucher.AcSubId having sum(dr)- sum(cr) <> 0 ) as LinkedLedgBalance
                            LEFT JOIN AcSubAll  (NOLOCK)  ON LinkedLedgBalance.AcSubId = AcSubAll.AcmastId
                            WHERE " + strMastCondiString + @"
                            ORDER BY AcSubAll.BrPfix,AcSubAll.Pfix,AcSubAll.Vcno,AcSubAll.Sfix,LinkedLedgBalance.dt";
           // The using block disposes the connection once ExecuteDataset has filled the DataSet.
           // The returned DataSet holds its rows without needing the connection.
           using (IDbConnection conn = db.GetConnection())
           {
               ds = db.ExecuteDataset(conn, CommandType.Text, strq);
           }
           return ds;
       }


       /// <summary>
       /// Sums Dr and Cr from Trig_DayAc for each account, joining on Trig_DayAc.AcHeadId, filtered
       /// by condiString. It gives one row per account, ordered by account name.
       /// Common.Settings.dbNoLockString is inserted after each table name.
       /// </summary>
       public DataSet getLinkedAcHeadBalanceList(string condiString)
       {
           string strq = @"SELECT Account.AcMastId,Account.Pfix As AcPfix, Account.Account,Account.AccountK,SUM(Trig_DayAc.Dr) As Dr,
                                 SUM(Trig_DayAc.Cr) AS Cr FROM Account " + Common.Settings.dbNoLockString + @"
                         INNER JOIN  Trig_DayAc " + Common.Settings.dbNoLockString + @" ON Account.AcMastId = Trig_DayAc.AcHeadId
                         WHERE " + condiString + @" group by Account.AcMastId,Account.Pfix, Account.Account,Account.Accountk order by Account.Account";
           DataSet ds = new DataSet();
           DataBase db = new DataBase();
           using (IDbConnection conn = db.GetConnection())
           {

               ds = db.ExecuteDataset(conn, CommandType.Text, strq);
           }
           return ds;
       }


       /// <summary>
       /// Same shape as getLinkedAcHeadBalanceList, but it sums from Voucher joined on
       /// Voucher.AcmastId and returns no AccountK column.
       /// </summary>
       public DataSet getALLLinkedAcGroupBalanceList(string condiString)
       {
           string strq = @"SELECT Account.AcMastId,Account.Pfix As AcPfix, Account.Account,SUM(Voucher.Dr) As Dr,
                                 SUM(Voucher.Cr) AS Cr FROM Account " + Common.Settings.dbNoLockString + @"
                         INNER JOIN  Voucher " + Common.Settings.dbNoLockString + @" ON Account.AcMastId = Voucher.AcmastId
                         WHERE " + condiString + @" group by Account.AcMastId,Account.Pfix, Account.Account order by Account.Account";
           DataSet ds = new DataSet();
           DataBase db = new DataBase();
           using (IDbConnection conn = db.GetConnection())
           {

               ds = db.ExecuteDataset(conn, CommandType.Text, strq);
           }
           return ds;
       }


       /// <summary>
       /// Returns one row per voucher line of each active bill in the date range, with joined
       /// descriptive columns. PARTICULARS is built by concatenating the left-trimmed description
       /// account, bill name, remark and narration, each defaulted to ''.
       /// </summary>
       public System.Data.DataSet getAcLedger(string fromDate, string toDate, string strLocId, string strSecId, string condiString, string orderSting)
       {
           // Both dates pass through Common.Utility.CleanDate before they are embedded as quoted
           // literals.
           fromDate = Common.Utility.CleanDate(fromDate);
           toDate = Common.Utility.CleanDate(toDate);
           DataSet ds = new DataSet();
           DataBase db = new DataBase();
           string strConditions = "1=1";
           if (strLocId != null && strLocId != "#ALL")
           {
               strConditions += " AND voucher.LocId = '" + strLocId + "'";
           }
           if (strSecId != null && strSecId != "#ALL")
           {
               strConditions += " AND Voucher.SecId = '" + strSecId + "'";
           }

           // The upper bound on toDate is always applied. The lower bound is added only when
           // fromDate is non-empty. For example, fromDate "" gives just "Billmast.Dt <='toDate'",
           // which covers everything up to toDate.
           string strDate = "Billmast.Dt <='" + toDate + "'";
           if (fromDate != null && fromDate != string.Empty)
           {
               strDate = "Billmast.Dt >='" + fromDate + "' AND " + strDate;

           }

           string dbNoLockString = Common.Settings.dbNoLockString;
           // The INNER JOINs to Voucher, VoucherBillType and Nomast drop bill rows that have no
           // matching row with R = 0. The LEFT JOINs keep the row and yield nulls, which the
           // ISNULL calls turn into '' inside PARTICULARS. Rows come out ordered by account id,
           // date and TNo.
           string strq = @"SELECT Billmast.BillNo,Billmast.RefNo,Billmast.Dt,Billmast.BillMastId,Billmast.MId,
                          Billmast.TNO,voucher.Dr,voucher.Cr,Voucher.Remark,
           ISNULL(DescACMast.Account,'') as DescAccount,ISNULL(DescACMast.AccountK,'') as DescAccountK,
           Achead.account as Achead,Achead.accountK as AcheadK,AcSub.account as Acsubno,
          AcSub.ShortAc,AcSub.LocId AS AcSubLocId,AcHead.Pfix As AcHeadPfix, 
           VoucherBillType.Pfix as VcPfix, Narration.Narration,BillAdd.Name, 
           LTRIM(ISNULL(DescACMast.Account,''))+ LTRIM(ISNULL(BillAdd.Name,''))
           + LTRIM(ISNULL(Voucher.Remark,''))+LTRIM(ISNULL(Narration.Narration,'')) AS PARTICULARS, 
           Nomast.Abrv AS NoAbrv,AcSub.Name AS AcSubName, acsub.AaDharIDNO, acsub.VoterIdNo,acsub.RationCrdNo,acsub.DlNo
            FROM Billmast " + dbNoLockString + @"
            INNER JOIN Voucher " + dbNoLockString + @" ON Billmast.BillmastId = voucher.BillMastId  AND Voucher.R = 0
            LEFT JOIN Narration " + dbNoLockString + @"  ON Billmast.BillmastId = Narration.BillmastId  AND Narration.R = 0
            LEFT JOIN DescACMast " + dbNoLockString + @"  ON voucher.DescAcMastId = DescACMast.acmastid  AND DescACMast.R = 0
            LEFT JOIN Achead " + dbNoLockString + @" ON Voucher.AcHeadId = Achead.AcmastId AND Achead.R = 0
            LEFT JOIN AcSub " + dbNoLockString + @"  ON Voucher.AcSubId = AcSub.AcmastId AND AcSub.R = 0
            INNER JOIN VoucherBillType " + dbNoLockString + @"  ON Billmast.VcTypeSubId = VoucherBillType.VoucherbilltypeId AND VoucherBillType.R = 0
            LEFT JOIN BillAdd " + dbNoLockString + @"  ON Billmast.BillmastId = BillAdd.BillmastId AND BillAdd.R = 0
           INNER JOIN Nomast " + dbNoLockString + @"  ON Billmast.NomastId = Nomast.NomastId AND Nomast.R = 0           
           WHERE Billmast.R = 0 AND Billmast.T = 0 AND " + strDate + " AND " + strConditions + " AND " + condiString + @"
            ORDER BY Voucher.AcmastId,Billmast.Dt,Billmast.TNo";
           using (IDbConnection conn = db.GetConnection())
           {
               ds = db.ExecuteDataset(conn, CommandType.Text, strq);
           }
           return ds;
       }


       /// <summary>
       /// Like getAcLedger, but voucher lines are collapsed to one row per bill and account with
       /// summed DR and CR. Both dates are embedded as given, with no CleanDate call and no
       /// empty-date branch.
       /// </summary>
       public System.Data.DataSet getAcLedgerEntrywiseSummerised(string fromDate, string toDate, string strLocId, string strSecId, string condiString, string orderSting)
       {
           DataSet ds = new DataSet();
           DataBase db = new DataBase();
           string strConditions = "1=1";
           if (strLocId != null && strLocId != "#ALL")
           {
               strConditions += " AND Voucher.LocId = '" + strLocId + "'";
           }
           if (strSecId != null && strSecId != "#ALL")
           {
               strConditions += " AND Voucher.SecId = '" + strSecId + "'";
           }

           string dbNoLockString = Common.Settings.dbNoLockString;
           // Remark is forced to '' and left out of PARTICULARS because it is not in the GROUP BY.
           // Every non-aggregated SELECT expression, including the PARTICULARS concatenation, must
           // be repeated in GROUP BY, or SQL Server rejects the query. For example, two lines on
           // one bill and account with Dr 40 and 60 become a single row with DR 100.
           string strq = @"SELECT Billmast.BillNo,Billmast.RefNo,Billmast.Dt,Billmast.BillMastId,Billmast.MId,
                          Billmast.TNO,Voucher.AcmastId,SUM(voucher.Dr) AS DR,SUM(voucher.Cr) AS CR,
           '' As Remark,
           ISNULL(DescACMast.Account,'') as DescAccount,ISNULL(DescACMast.AccountK,'') as DescAccountK,
           Achead.account as Achead,Achead.accountK as AcheadK,AcSub.account as Acsubno,
          AcSub.ShortAc,AcSub.LocId AS AcSubLocId,AcHead.Pfix As AcHeadPfix, 
           VoucherBillType.Pfix as VcPfix, Narration.Narration,BillAdd.Name, 
           LTRIM(ISNULL(DescACMast.Account,''))+ LTRIM(ISNULL(BillAdd.Name,''))
           + LTRIM(ISNULL(Narration.Narration,'')) AS PARTICULARS, 
           Nomast.Abrv AS NoAbrv
            FROM Billmast " + dbNoLockString + @"
            INNER JOIN Voucher " + dbNoLockString + @" ON Billmast.BillmastId = voucher.BillMastId  AND Voucher.R = 0
            LEFT JOIN Narration " + dbNoLockString + @"  ON Billmast.BillmastId = Narration.BillmastId  AND Narration.R = 0
            LEFT JOIN DescACMast " + dbNoLockString + @"  ON voucher.DescAcMastId = DescACMast.acmastid  AND DescACMast.R = 0
            LEFT JOIN Achead " + dbNoLockString + @" ON Voucher.AcHeadId = Achead.AcmastId AND Achead.R = 0
            LEFT JOIN AcSub " + dbNoLockString + @"  ON Voucher.AcSubId = AcSub.AcmastId AND AcSub.R = 0
            INNER JOIN VoucherBillType " + dbNoLockString + @"  ON Billmast.VcTypeSubId = VoucherBillType.VoucherbilltypeId AND VoucherBillType.R = 0
            LEFT JOIN BillAdd " + dbNoLockString + @"  ON Billmast.BillmastId = BillAdd.BillmastId AND BillAdd.R = 0
           INNER JOIN Nomast " + dbNoLockString + @"  ON Billmast.NomastId = Nomast.NomastId AND Nomast.R = 0           
           WHERE Billmast.R = 0 AND Billmast.T = 0 AND  Billmast.dt >= '" + fromDate + "' AND Billmast.dt <= '" + toDate + "' AND " + strConditions + " AND " + condiString + @" GROUP BY Billmast.BillMastId,Billmast.Dt,Billmast.TNO,Billmast.BillNo,Billmast.RefNo,Billmast.MId,
                          Voucher.AcmastId, ISNULL(DescACMast.Account,'') ,ISNULL(DescACMast.AccountK,'') ,
           Achead.account ,Achead.accountK ,AcSub.account ,
          AcSub.ShortAc,AcSub.LocId ,AcHead.Pfix , 
           VoucherBillType.Pfix , Narration.Narration,BillAdd.Name, 
           LTRIM(ISNULL(DescACMast.Account,''))+ LTRIM(ISNULL(BillAdd.Name,''))
           + LTRIM(ISNULL(Narration.Narration,'')), 
           Nomast.Abrv
            ORDER BY Voucher.AcmastId,Billmast.Dt,Billmast.TNo";
           using (IDbConnection conn = db.GetConnection())
           {
               ds = db.ExecuteDataset(conn, CommandType.Text, strq);
           }
           return ds;
       }






       /// <summary>
       /// Lists every account matching condiString with an opening balance from the AcOpBal
       /// function at fromDate, then left-joins that account's bill lines in the date range. An
       /// account with no movement still appears once, with null detail columns.
       /// </summary>
       public System.Data.DataSet getMultiAcLedger(string fromDate, string toDate, string strLocId, string strSecId, string condiString, string orderSting, string strYearStartDt)
       {
           DataSet ds = new DataSet();
           DataBase db = new DataBase();

           // Replace is case-sensitive, so only lowercase "voucher" is rewritten, letting the
           // condition apply to Account in the balance subquery. The reverse replace further down
           // restores it for the voucher subquery. For example, "voucher.acmastid in (1,2)"
           // becomes "account.acmastid in (1,2)" and then returns to "voucher.acmastid in (1,2)".
           // Lowercase "account" text that was already in the condition also ends up as "voucher".
           condiString = condiString.Replace("voucher", "account");
           string dbNoLockString = Common.Settings.dbNoLockString;
           string strConditions = "1=1";
           // Settings.dbFuncPfix is prepended to the function name. strLocId and strSecId are
           // passed to AcOpBal as given, including "#ALL".
           string strSubSql = @"(SELECT Account.AcMastId,Account.Account,Account.Pname,ISNULL(" + Settings.dbFuncPfix + @"AcOpBal(Account.AcmastId,'" + fromDate + @"','" + strYearStartDt + @"','" + strLocId + @"','" + strSecId + @"' ),0) AS OPBAL FROM Account  " + dbNoLockString + @" WHERE " + condiString + ") AS TOTOPBAL";

           // No null check here: a null id is not equal to "#ALL", so it adds a filter comparing
           // LocId or SecId with ''.
           if (strLocId != "#ALL")
           {
               strConditions += " AND Voucher.LocId = '" + strLocId + "'";
           }
           if (strSecId != "#ALL")
           {
               strConditions += " AND voucher.SecId = '" + strSecId + "'";
           }

           condiString = condiString.Replace("account", "voucher");
           string strDrCrSql = @"(SELECT Billmast.BillNo,Billmast.RefNo,Billmast.Dt,Billmast.BillMastId,Billmast.TNO, Billmast.MId,
                          Voucher.AcmastId,voucher.Dr,voucher.Cr,Voucher.Remark, ISNULL(DescACMast.Account,'') as DescAccount,AcSub.account as Acsubno,AcSub.ShortAc, AcSub.LocId AS AcSubLocId, VoucherBillType.Pfix as VcPfix,Narration.Narration,
                          BillAdd.Name, Nomast.Abrv As NoAbrv
            FROM Billmast " + dbNoLockString + @"
            INNER JOIN voucher " + dbNoLockString + @"  ON Billmast.BillmastId = voucher.BillMastId  AND Voucher.R = 0
            LEFT JOIN Narration " + dbNoLockString + @"  ON Billmast.BillmastId = Narration.BillmastId  AND Narration.R = 0
            LEFT JOIN DescACMast " + dbNoLockString + @"  ON voucher.DescAcMastId = DescACMast.acmastid  AND DescACMast.R = 0
            LEFT JOIN AcSub " + dbNoLockString + @"  ON Voucher.AcSubId = AcSub.AcmastId AND AcSub.R = 0
            INNER JOIN VoucherBillType " + dbNoLockString + @"  ON Billmast.VcTypeSubId = VoucherBillType.VoucherbilltypeId AND VoucherBillType.R = 0
            LEFT JOIN BillAdd " + dbNoLockString + @"  ON Billmast.BillmastId = BillAdd.BillmastId AND BillAdd.R = 0
           INNER JOIN Nomast " + dbNoLockString + @"  ON Nomast.NomastId = Billmast.NomastId AND Nomast.R = 0           
           WHERE Billmast.R = 0 AND Billmast.T = 0 AND  Billmast.dt >= '" + fromDate + "' AND Billmast.dt <= '" + toDate + "' AND " + strConditions + " AND " + condiString + @" )AS TOTDRCR";
           // The OPBAL value repeats on every detail row of the same account. Rows are ordered by
           // Pname, then date and TNO within each account.
           string strq = @"SELECT TOTOPBAL.AcmastId,TOTOPBAL.Account,TOTOPBAL.opbal, TOTDRCR.* FROM  " + strSubSql + " LEFT OUTER JOIN " + strDrCrSql + @"
            ON TOTOPBAL.AcmastId = TOTDRCR.AcmastId 
            ORDER BY TOTOPBAL.Pname,TOTDRCR.Dt,TOTDRCR.TNO";
           using (IDbConnection conn = db.GetConnection())
           {
               ds = db.ExecuteDataset(conn, CommandType.Text, strq);
           }
           return ds;
       }
       /// <summary>
       /// Uses the current location's year start date for the opening balance.
       /// </summary>
       public System.Data.DataSet getMultiAcLedger(string fromDate, string toDate, string strLocId, string strSecId, string condiString, string orderSting)
       {
           return getMultiAcLedger(fromDate, toDate, strLocId, strSecId, condiString, orderSting, Common.Settings.locationInfo.yearStartDt);         
       }

       /// <summary>
       /// Returns the summed AcSubSum balance for each sub-account, joined to AcSub details and to
       /// the AcSubK columns for the configured language.
       /// </summary>
       public DataSet getAcLedgerbalance(string condiString, string balCondiString, string dtCondiString, string acsubViewCondiString, string orderString)
       {
           
           DataSet ds = new DataSet();
            // A null or empty orderString, or the placeholder "1=1", falls back to ordering by
            // branch prefix, print order and the account number parts.
            if( orderString==null  ||orderString== string.Empty|| orderString=="" || orderString=="1=1")
           {
           orderString = "AcSub.BrPfix,AcSub.PrintOrder,AcSub.Pfix,AcSub.Vcno,AcSub.Sfix"; }

           DataBase db = new DataBase();
           // This rewrite is the reverse of the one in getLinkedAcBalanceDetail. Only lowercase
           // "voucher" is matched.
           condiString = condiString.Replace("voucher", "acsubsum");
           string strSubSql = "(SELECT AcSubSum.AcMastId, AcSubSum.AcHeadId, AcSubSum.AcSubId,  SUM(AcSubSum.bal) As Bal FROM AcSubSum  "+ Common.Settings.dbNoLockString+"  WHERE " + condiString + " AND " + dtCondiString + " GROUP BY AcSubSum.AcMastId,AcSubSum.AcHeadId, AcSubSum.AcSubId) AS LedgBalance";
           // dtCondiString filters inside the grouping subquery. acsubViewCondiString and
           // balCondiString filter after the join, so they can refer to AcSub columns or
           // LedgBalance.Bal, for example "LedgBalance.Bal <> 0". The INNER JOIN drops balances
           // without an AcSub row. AcSubK columns are null where there is no row for the trimmed
           // generalSetting.lang, or where its PartyLang is set to another language.
           string strq = @"SELECT LedgBalance.AcMastId,LedgBalance.AcHeadId,LedgBalance.AcSubId, 
                            ISNULL(LedgBalance.Bal,0) AS Bal, AcSub.Account, AcSub.Pfix, AcSub.Pzero, AcSub.Vcno, AcSub.Sfix,AcSub.ShortAc, 
                            AcSub.PartyMastId, AcSub.salute, AcSub.Name, AcSub.Prelation, AcSub.Pname, 
                            AcSub.DoorNo, AcSub.Add1, AcSub.Add2, AcSub.Add3, AcSub.Post, 
                            AcSub.PinCode, AcSub.AcOpenDt,AcSub.EccNo As RefNo, 
                            AcSub.BrPfix, AcSub.BrName, AcSub.LocId,AcSub.contactperson, 
                            AcSubK.NameK, AcSubK.PNameK, AcSubK.Add1K, AcSubK.Add2K, AcSubK.Add3K, AcSubK.PostK, AcSubK.SaluteK,AcSub.AcSuperId,AcSub.AcParentName,AcSub.AcParentNameK
                            FROM " + strSubSql + @"
                            INNER JOIN AcSub  " + Common.Settings.dbNoLockString + @" ON LedgBalance.AcSubId = AcSub.AcmastId
                            LEFT OUTER JOIN AcSubK " + Common.Settings.dbNoLockString + @" ON AcSub.AcmastId = AcSubK.AcmastId 
                             AND AcSubK.LANG ='" + Common.Settings.generalSetting.lang.Trim() + @"' AND (AcSubK.PartyLang IS NULL OR AcSubK.PartyLang ='" + Common.Settings.generalSetting.lang.Trim() + @"') WHERE " + acsubViewCondiString + @" AND " + balCondiString + @"";

           // orderString is appended as raw SQL after ORDER BY.
           strq +=" ORDER BY "+ orderString;
           using (IDbConnection conn = db.GetConnection())
           {
               ds = db.ExecuteDataset(conn, CommandType.Text, strq);

           }
           return ds;
       }


       /// <summary>
       /// Forwards with Common.Settings.locationInfo.yearStartDt as the year start date.
       /// </summary>
       public System.Data.DataSet getAcGroupLedger(string toDate,string strLocation,string strSubLocation, string strParentId, string condiString, string orderSting)
       {
           return getAcGroupLedger(toDate, strLocation, strSubLocation, strParentId, condiString, orderSting, Common.Settings.locationInfo.yearStartDt);
       }
       /// <summary>
       /// Lists the child accounts of strParentId with their closing balance (BAL) from AcClBal at
       /// toDate and RecNo from RecCount. The WHERE clause repeats the AcClBal call to exclude
       /// accounts whose closing balance is zero. The arguments of both AcClBal calls must be kept
       /// identical, or the listed BAL may not match the filter.
       /// </summary>
       public System.Data.DataSet getAcGroupLedger(string toDate, string strLocation, string strSubLocation, string strParentId, string condiString, string orderSting, string strYearStartDt)
       {
           DataSet ds = new DataSet();
           DataBase db = new DataBase();
           string strq = @"SELECT AccountGrp.Account As AcParentName,Account.AcParentId,Account.Pfix, Account.Account,Account.AccountK,
                                 Account.AcMastId,Account.Type,Account.Pname,AccountGrp.AccountK As AcParentNameK, 
                                  ISNULL(" + Settings.dbFuncPfix + "AcClBal(Account.AcmastId,'" + toDate + "','" + strYearStartDt + "','" + strLocation + "','" + strSubLocation + @"' ),0) AS BAL 
                                ,  ISNULL(" + Settings.dbFuncPfix + "RecCount(Account.AcmastId,'" + toDate + "','" + strLocation + "','" + strSubLocation + @"' ),0) AS RecNo
                                    FROM Account " + Common.Settings.dbNoLockString + @"
                         inner join AccountGrp " + Common.Settings.dbNoLockString + @" ON Account.AcParentId = AccountGrp.AcMastId 
                         WHERE Account.AcParentId='" + strParentId + @"' AND ISNULL(" + Settings.dbFuncPfix + "AcClBal(Account.AcmastId,'" + toDate + "','" + strYearStartDt + "','" + strLocation + "','" + strSubLocation + @"' ),0) <> 0
                        ORDER BY Account.Pname";
           using (IDbConnection conn = db.GetConnection())
           {

               ds = db.ExecuteDataset(conn, CommandType.Text, strq);
           }
           return ds;
       }

       /// <summary>
       /// Forwards with Common.Settings.locationInfo.yearStartDt as the year start date.
       /// </summary>
       public System.Data.DataSet getMultiAcGroupLedger(string toDate, string strLocID, string strSecID, string condiString, string orderSting)
       {
           return getMultiAcGroupLedger(toDate, strLocID, strSecID, condiString, orderSting, Common.Settings.locationInfo.yearStartDt);
       }


       /// <summary>
       /// Same as getAcGroupLedger, but accounts are selected by the caller's condiString instead
       /// of a parent id, and AcSuperId is returned as well. The same AcClBal expression appears in
       /// SELECT and in WHERE to drop zero balances.
       /// </summary>
       public System.Data.DataSet getMultiAcGroupLedger(string toDate, string strLocID, string strSecID, string condiString, string orderSting,string strYearStartDt)
       {
           DataSet ds = new DataSet();
           DataBase db = new DataBase();
           string strq = @"SELECT AccountGrp.Account As AcParentName,AccountGrp.AccountK As AcParentNameK,Account.Pfix,Account.AcParentId,Account.AcSuperId,
           Account.Account,Account.AccountK,Account.AcMastId,Account.Type,Account.Pname,
              ISNULL(" + Settings.dbFuncPfix + "AcClBal(Account.AcmastId,'" + toDate + "','" + strYearStartDt + "','" + strLocID + "','" + strSecID + @"' ),0) AS BAL 
                          , ISNULL(" + Settings.dbFuncPfix + "RecCount(Account.AcmastId,'" + toDate + "','" + strLocID + "','" + strSecID + @"' ),0) AS RecNo
                                    FROM Account " + Common.Settings.dbNoLockString + @"
                         inner join AccountGrp " + Common.Settings.dbNoLockString + @" ON Account.AcParentId = AccountGrp.AcMastId 
                         WHERE " + condiString + " AND ISNULL(" + Settings.dbFuncPfix + "AcClBal(Account.AcmastId,'" + toDate + "','" + strYearStartDt + "','" + strLocID + "','" + strSecID + @"' ),0) <> 0
                        ORDER BY Account.Pname";
           using (IDbConnection conn = db.GetConnection())
           {

               ds = db.ExecuteDataset(conn, CommandType.Text, strq);
           }
           return ds;
       }




       /// <summary>
       /// Forwards with Common.Settings.locationInfo.yearStartDt as the year start date, like the
       /// other short overloads.
       /// </summary>
       public System.Data.DataSet getGeneralLedger(string fromDate, string toDate, string strLocID, string strSecID, string condiString, string orderString, bool includecash)
       {
           return getGeneralLedger(fromDate, toDate, strLocID, strSecID, condiString, orderString, includecash, Common.Settings.locationInfo.yearStartDt);
       }

    }
}

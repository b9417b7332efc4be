/*
 * Builds SQL text and stored-procedure calls for account balances, VAT sales breakdowns, ledgers
 * and account flags, and returns the results as DataSets or scalars. Each method creates its own
 * DataBase helper, opens a connection in a using block and runs one command, so calls share no
 * state beyond the values read from Common.Settings. Filters, dates and location or section ids
 * are concatenated straight into the SQL, and the value "#ALL" is treated as no location or
 * section filter. Several overloads take the year start date from
 * Common.Settings.locationInfo.yearStartDt and pass it on to the overload that takes it
 * explicitly.
 */
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;


namespace DataAccess
{
    #region AccountDB

    public partial class AccountDB
    {
        /// <summary>
        /// Returns one row per sales account with its traded amount beside the output tax account
        /// of the same tax group. condiString is appended after an AND, so it must be a complete,
        /// non-empty predicate over Account or VatClass columns.
        /// </summary>
        public DataSet getSummerisedAcSalesWithTaxBreakUp(string fromDate, string toDate,
                                                        string strLocID, string strSecID,
                                                        string condiString, string orderString)
        {
            DataBase db = new DataBase();

            // The same caller condition is narrowed twice: here to sales accounts, below to output
            // tax accounts, so both derived tables share every other filter.
            string vatCondiString = condiString + " AND VatClass.VatType = 'SALE'";
            // The Common.Settings.dbFuncPfix prefix is put in front of the AcTrade function name,
            // and Common.Settings.dbNoLockString goes after each table name. ISNULL turns a NULL
            // from AcTrade into 0, so every sales row carries a numeric Amount.
            string totSalesSql = "(SELECT Account.vatClassId,Account.Account,VatClass.TaxGroup, ISNULL(" + Common.Settings.dbFuncPfix + "AcTrade(Account.AcmastId,'" + fromDate + "','" + toDate + "','" + strLocID + "','" + strSecID + "',0),0) AS Amount " +
                " FROM Account  " + Common.Settings.dbNoLockString + "  INNER JOIN  VatClass  " + Common.Settings.dbNoLockString + "  ON Account.vatClassId = VatClass.VatClassId  WHERE " + vatCondiString + " ) AS TOTSALES";

            string outPutCondiString = condiString + " AND VatClass.VatType IN ('OUTPUT','OUTPUTCST')";

            string totOutputSql = "(SELECT Account.vatClassId,Account.Account,VatClass.TaxGroup, ISNULL(" + Common.Settings.dbFuncPfix + "AcTrade(Account.AcmastId,'" + fromDate + "','" + toDate + "','" + strLocID + "','" + strSecID + "',0),0) AS Amount " +
                " FROM Account  " + Common.Settings.dbNoLockString + "  INNER JOIN  VatClass  " + Common.Settings.dbNoLockString + "  ON Account.vatClassId = VatClass.VatClassId  WHERE " + outPutCondiString + " ) AS TOTVOUTPUT";

            // The LEFT OUTER JOIN on TaxGroup keeps every sales row: a sales group with no output
            // account gets NULL Vaccount and Vamount, and a group with two output accounts repeats
            // its sales row once for each of them.
            string cmdString =
                "SELECT TOTSALES.Account,TOTSALES.TaxGroup,TOTSALES.Amount, TOTVOUTPUT.Account AS Vaccount,TOTVOUTPUT.TaxGroup,TOTVOUTPUT.Amount As Vamount " +
                " FROM " + totSalesSql + " LEFT OUTER JOIN " + totOutputSql + " ON TOTSALES.TaxGroup = TOTVOUTPUT.TaxGroup ";

            using (IDbConnection connection = db.GetConnection())
            {
                return db.ExecuteDataset(connection, CommandType.Text, cmdString);

            }

        }
        /// <summary>
        /// Lists the voucher lines of sales bills in the date range, split into output tax amounts
        /// and other amounts, for a register with a tax breakdown.
        /// </summary>
        public DataSet getAcSalesRegWithTaxBreakUp(string fromDate, string toDate,
                                                        string strLocID, string strSecID,
                                                        string condiString, string orderString)
        {
            DataBase db = new DataBase();

            // Starting with "1=1" lets the location and section pieces always be added with AND.
            // For example, location "#ALL" with section "S1" gives "1=1 AND Billmast.SecId ='S1'".
            string locCondiString = "1=1";
            if (strLocID != "#ALL")
                locCondiString = "Billmast.LocId ='" + strLocID + "'";

            if (strSecID != "#ALL")
                locCondiString = locCondiString + " AND Billmast.SecId ='" + strSecID + "'";


            // Voucher lines for the bill's own account are left out by the join, so only the
            // counter entries of each bill appear.
            string cmdString =
             "SELECT Billmast.BillmastId, Billmast.Dt, Billmast.BillNo, Billmast.VcNo,  Billmast.RefNo, Billmast.LocId,  Billmast.SecId, Billmast.VcTypeId,  " +
             "Billmast.VcTypeSubId,  "+
             "CASE WHEN VatClass.VatType = 'OUTPUT' OR VatClass.Vattype = 'OUTPUTCST' THEN Voucher.Dr else 0 end As Vdr,  "+
            "CASE WHEN VatClass.VatType = 'OUTPUT' OR VatClass.Vattype = 'OUTPUTCST' THEN Voucher.Cr else 0 end As VCr,  "+
            "CASE WHEN VatClass.VatType is null or (VatClass.VatType != 'OUTPUT' AND VatClass.Vattype != 'OUTPUTCST') THEN Voucher.Dr else 0 end As dr,  "+
            "CASE WHEN VatClass.VatType is null or (VatClass.VatType != 'OUTPUT' AND VatClass.Vattype != 'OUTPUTCST') THEN Voucher.Cr else 0 end As Cr,  "+
            "voucher.AcMastId, AccountGrp.PrintOrder As PrintOrderGrp, Account.Account, Account.vatClassId,Account.PrintOrder,  "+
            "CASE WHEN VatClass.VatClassId IS NULL THEN Account.Account ELSE VatClass.TaxGroup END AS TaxGroup,  "+
            "VoucherBillType.Name AS VoucherBillTypeName,Nomast.Abrv AS NoAbrv " +
            "FROM Billmast  " + Common.Settings.dbNoLockString + " " +
            "INNER JOIN voucher  " + Common.Settings.dbNoLockString + "  ON Billmast.BillmastId = voucher.BillMastId  AND VOUCHER.ACMASTID <> BILLMAST.ACMASTID AND Voucher.R = 0   " +
            "INNER JOIN Account  " + Common.Settings.dbNoLockString + "  ON voucher.AcMastId = Account.AcMastId  " +
            "INNER JOIN AccountGrp  " + Common.Settings.dbNoLockString + "  ON Account.AcParentId = AccountGrp.AcmastId  " +
            "LEFT OUTER JOIN  VatClass  " + Common.Settings.dbNoLockString + "  ON Account.vatClassId = VatClass.VatClassId  " +
            "INNER JOIN BilltypeSet  " + Common.Settings.dbNoLockString + "  ON  Billmast.VctypesUBID = BillTypeSet.AllmastID AND BillTypeSet.R = 0  " +
            "INNER JOIN VoucherBillType  " + Common.Settings.dbNoLockString + "  ON Billmast.VcTypeSubId = VoucherBillType.VoucherBillTypeID  " +
            "INNER JOIN  NoMast " + Common.Settings.dbNoLockString + " ON Billmast.NomastId = Nomast.NomastId AND Nomast.R = 0  " +
            " WHERE Billmast.R = 0 AND Billmast.T = 0 AND Billmast.Dt >='" + fromDate + "' AND  Billmast.Dt <='" + toDate + "' AND " + locCondiString + " AND (Billmast.VcTypeiD = '#3' or Billmast.VcTypeiD='#123' ) " +
              " ORDER BY Billmast.VcTypeiD desc ,Billmast.Dt,Billmast.Vcno,AccountGrp.PrintOrder,Account.PrintOrder ";

            using (IDbConnection connection = db.GetConnection())
            {
                return db.ExecuteDataset(connection, CommandType.Text, cmdString);

            }

        }



        /// <summary>
        /// Reads the BalSheet flag of an account and returns 0 when the column is NULL.
        /// getTotAcBalance uses the result to choose whether the balance runs from the year start.
        /// </summary>
        public int getBalSheetByAcmastID(string acmastID)
        {

            DataBase db = new DataBase();
            string cmdString = "SELECT BalSheet FROM Account  " + Common.Settings.dbNoLockString + " WHERE AcmastID ='" + acmastID + "'";
            using (IDbConnection connection = db.GetConnection())
            {
                object obj = db.ExecuteScalar(connection, CommandType.Text, cmdString);

                return (obj == DBNull.Value ? 0 : int.Parse(obj.ToString()));

            }

        }



        /// <summary>
        /// Uses the year start date of the current location settings.
        /// </summary>
        public decimal getTotAcBalance(string acmastID, object acHeadID, object acSubID, string locID, string secID, bool isNonBlAllBal)
        {

            return getTotAcBalance(acmastID, acHeadID, acSubID, locID, secID, isNonBlAllBal, Common.Settings.locationInfo.yearStartDt);

        }


        /// <summary>
        /// Returns credit minus debit from AcSubSum for an account, narrowed by head, sub-account,
        /// location and section when they are given. An empty result gives a NULL sum, which is
        /// returned as 0.
        /// </summary>
        public decimal getTotAcBalance(string acmastID, object acHeadID, object acSubID, string locID, string secID, bool isNonBlAllBal, string stryrStartDt)
        {

            DataBase db = new DataBase();
            // This runs a separate query on its own connection before the balance query is built.
            int balSheet = getBalSheetByAcmastID(acmastID);
            string cmdString = string.Empty;
            string conditString = "AcmastId ='" + escapeSql(acmastID) + "'";
            bool isHasAcsub = false;

            // A null or empty acHeadId or acSubID adds no filter. Each id is passed through
            // escapeSql before it is embedded.
            if (acHeadID != null && acHeadID.ToString() != string.Empty && acHeadID.ToString() != "")
                conditString = conditString + " AND AcHeadId ='" + escapeSql(acHeadID.ToString()) + "'";

            if (acSubID != null && acSubID.ToString() != string.Empty && acSubID.ToString() != "")
            {
                isHasAcsub = true;
                conditString = conditString + " AND AcSubID ='" + escapeSql(acSubID.ToString()) + "'";
            }
            // When a sub-account is given, the location and section filters are skipped, so the
            // sub-account balance covers all locations and sections. For example, acSubID empty,
            // locID "L1" and secID "#ALL" give "AcmastId ='A1' AND LocID = 'L1'" for account "A1".
            if ((!isHasAcsub) && (locID != null && locID != string.Empty && locID != "") && (locID != "#ALL"))
                conditString = conditString + " AND LocID = '" + escapeSql(locID) + "'";

            if ((!isHasAcsub) && (secID != null && secID != string.Empty && secID != "") && (secID != "#ALL"))
            {
                conditString = conditString + " AND SecId ='" + escapeSql(secID) + "'";
            }


            // BalSheet 1 sums every row with no date limit. Any other value sums only from
            // stryrStartDt on, unless isNonBlAllBal asks for the full history. For example,
            // credits of 500 and debits of 200 after the year start return 300.
            if (balSheet == 1)
            {
                cmdString = "select sum(cr)-sum(dr) As Balance from AcSubSum  " + Common.Settings.dbNoLockString + " where " + conditString;

            }
            else
            {
                cmdString = "select sum(cr)-sum(dr) As Balance from AcSubSum  " + Common.Settings.dbNoLockString + " where " + conditString;

                if (!isNonBlAllBal)
                {
                    cmdString = cmdString + " AND dt>='" + stryrStartDt + "'";
                }
            }
            using (IDbConnection connection = db.GetConnection())
            {
                object obj = db.ExecuteScalar(connection, CommandType.Text, cmdString);
                return (obj == DBNull.Value ? 0 : decimal.Parse(obj.ToString()));

            }

        }

        /// <summary>
        /// Lists type 2 accounts that match the caller's predicate, ordered by name.
        /// paraCondiString is placed after an AND and must not be empty.
        /// </summary>
        public DataSet getInvalidAcList(string paraCondiString)
        {

            string cmdString = "SELECT ACMASTID,ACCOUNT,PFIX  FROM Account  " + Common.Settings.dbNoLockString + "  WHERE TYPE = 2 AND " + paraCondiString + " ORDER BY ACCOUNT";
            DataBase db = new DataBase();
            using (IDbConnection connection = db.GetConnection())
            {
                return db.ExecuteDataset(connection, CommandType.Text, cmdString);

            }

        }

        /// <summary>
        /// Returns true only when HasSubAc is 1. The account must exist and the column must hold a
        /// number, or the parse of the result fails.
        /// </summary>
        public bool isHasSubAc(string acmastId)
        {
            string cmdString = "SELECT Account.HasSubAc FROM Account  " + Common.Settings.dbNoLockString + " WHERE Account.AcmastId ='" + acmastId + "'";
            DataBase db = new DataBase();
            using (IDbConnection connection = db.GetConnection())
            {
                object result = db.ExecuteScalar(connection, CommandType.Text, cmdString);

                return int.Parse(result.ToString()) == 1 ? true : false;

            }

        }


        /// <summary>
        /// Checks that an Acmast row with this id exists and has R = 0 and T = 0. A missing row
        /// makes ExecuteScalar return null, which gives false.
        /// </summary>
        public bool isAcmastId(string acmastId)
        {
            string cmdString = "SELECT Acmast.AcmastId FROM Acmast  " + Common.Settings.dbNoLockString + " WHERE R=0 AND T = 0 AND  Acmast.AcmastId ='" + acmastId + "'";
            DataBase db = new DataBase();
            using (IDbConnection connection = db.GetConnection())
            {
                return (db.ExecuteScalar(connection, CommandType.Text, cmdString) == null ? false : true);


            }

        }

        /// <summary>
        /// True only when LinkSub is 1. Like isHasSubAc, this needs an existing account with a
        /// numeric value.
        /// </summary>
        public bool isLinkSub(string acmastId)
        {
            string cmdString = "SELECT Account.LinkSub FROM Account  " + Common.Settings.dbNoLockString + " WHERE Account.AcmastId ='" + acmastId + "'";
            DataBase db = new DataBase();
            using (IDbConnection connection = db.GetConnection())
            {
                object result = db.ExecuteScalar(connection, CommandType.Text, cmdString);


                return int.Parse(result.ToString()) == 1 ? true : false;

            }

        }

        /// <summary>
        /// True only when BillToBill is 1. The same precondition applies: the account row must
        /// exist with a numeric value.
        /// </summary>
        public bool isBillToBill(string acmastId)
        {
            string cmdString = "SELECT  BillToBill FROM Account  " + Common.Settings.dbNoLockString + " WHERE Account.AcmastId ='" + acmastId + "'";
            DataBase db = new DataBase();
            using (IDbConnection connection = db.GetConnection())
            {
                object result = db.ExecuteScalar(connection, CommandType.Text, cmdString);


                return int.Parse(result.ToString()) == 1 ? true : false;

            }

        }


        /// <summary>
        /// Reads IsLnUsedMast from the ACHDEXTRA row with R = 0 that is joined to the account. The
        /// result is held in a local so it can be parsed after the connection block has been left.
        /// </summary>
        public bool isLnUsedMast(string acmastID)
        {
            string cmdString = "select achdextra.IsLnUsedMast FROM Account INNER JOIN ACHDEXTRA  ON Account.ACMASTID = ACHDEXTRA.ACMASTID AND ACHDEXTRA.R = 0  WHERE Account.ACMASTID ='" + acmastID + "'";
            DataBase db = new DataBase();
            object result;
            using (IDbConnection connection = db.GetConnection())
            {
                result = db.ExecuteScalar(connection, CommandType.Text, cmdString);

            }

            return int.Parse(result.ToString()) == 1 ? true : false;

        }


        /// <summary>
        /// Returns the BalSheet value as an int. Unlike getBalSheetByAcmastID, a NULL column is not
        /// mapped to 0.
        /// </summary>
        public int balSheet(string acmastId)
        {
            string cmdString = "SELECT BalSheet FROM Account  " + Common.Settings.dbNoLockString + " WHERE AcmastId ='" + acmastId + "'";

            DataBase db = new DataBase();
            using (IDbConnection connection = db.GetConnection())
            {
                object result = db.ExecuteScalar(connection, CommandType.Text, cmdString);


                return int.Parse(result.ToString());

            }

        }


        /// <summary>
        /// A missing row or a NULL column both give string.Empty, so callers can test for an empty
        /// id.
        /// </summary>
        public string getPaySalDmdMastID(string acmastId)
        {
            string cmdString = "SELECT Account.PaySalDmdMastID FROM Account  " + Common.Settings.dbNoLockString + " WHERE Account.AcmastId ='" + acmastId + "'";
            DataBase db = new DataBase();
            using (IDbConnection connection = db.GetConnection())
            {
                object result = db.ExecuteScalar(connection, CommandType.Text, cmdString);


                return (result != null && result != DBNull.Value) ? result.ToString() : string.Empty;

            }

        }


        /// <summary>
        /// Runs whatever SQL text the caller passes, as a plain-text command, and returns the
        /// result set.
        /// </summary>
        public DataSet getByCommandString(string cmdString)
        {
            DataBase db = new DataBase();
            using (IDbConnection connection = db.GetConnection())
            {
                return db.ExecuteDataset(connection, CommandType.Text, cmdString);

            }

        }




        /// <summary>
        /// Counts type 3 Acsub rows per parent account name and location, joining on the parent id.
        /// </summary>
        public DataSet getAccountCounts()
        {
            string cmdString = "select account.account,Acsub.locid,count(Acsub.account) as NoofAc FROM Acsub INNER JOIN account  ON acsub.ACParentId = account.Acmastid    WHERE acsub.type = 3  group by account.Account,acsub.locid ";
            DataBase db = new DataBase();
            using (IDbConnection connection = db.GetConnection())
            {
                return db.ExecuteDataset(connection, CommandType.Text, cmdString);

            }

        }



        /// <summary>
        /// A missing row returns 0, and otherwise the value is parsed as an int.
        /// </summary>
        public int getDpIntCalcType(string acmastID)
        {
            string cmdString = "SELECT DpIntCalcType FROM Account " + Common.Settings.dbNoLockString + " WHERE AcmastId ='" + acmastID + "'";
            DataBase db = new DataBase();
            using (IDbConnection connection = db.GetConnection())
            {
                object result = db.ExecuteScalar(connection, CommandType.Text, cmdString);

                return (result == null ? 0 : int.Parse(result.ToString()));

            }


        }


        /// <summary>
        /// Returns the highest Acmast id among type 2 rows, as text. MAX is taken in the column's
        /// own ordering, and with no type 2 rows it yields NULL.
        /// </summary>
        public string getMaxAcmastID()
        {
            string cmdString = "SELECT MAX(ACMASTID) AS MAXACMASTID FROM ACMAST WHERE TYPE = 2";
            DataBase db = new DataBase();
            using (IDbConnection connection = db.GetConnection())
            {
                object result = db.ExecuteScalar(connection, CommandType.Text, cmdString);

                return result.ToString();

            }


        }

        /// <summary>
        /// The cast unboxes the scalar directly, so the Type column must come back as a boxed int
        /// and a row must exist for the id.
        /// </summary>
        public int getTypeByAcmastID(string acmastID)
        {
            string cmdString = "SELECT Type FROM Acmast " + Common.Settings.dbNoLockString + "WHERE AcmastId ='" + acmastID + "'";
            DataBase db = new DataBase();
            using (IDbConnection connection = db.GetConnection())
            {
                return (int)db.ExecuteScalar(connection, CommandType.Text, cmdString);

            }

        }


        /// <summary>
        /// The UPDATE ... FROM join sets the same NpaLnCode on every Loan row whose Acmast has the
        /// given parent id. No count of changed rows is returned.
        /// </summary>
        public void updateNpaLnCode(string acParentId, string npaLnCode)
        {
            string cmdString = "UPDATE Loan SET NpaLnCode ='" + escapeSql(npaLnCode) + "'";
            cmdString += " FROM Acmast INNER JOIN Loan ON ACMAST.ACMASTID = LOAN.ACMASTID ";
            cmdString += " WHERE ACMAST.ACPARENTID = '" + escapeSql(acParentId) + "'";

            DataBase db = new DataBase();
            using (IDbConnection connection = db.GetConnection())
            {
                db.ExecuteNonQuery(connection, CommandType.Text, cmdString);

            }

        }

        /// <summary>
        /// Lists bill voucher lines posted to sub-accounts, with the party and deposit details for
        /// each. filterString is placed after an AND and must be a non-empty predicate.
        /// </summary>
        public DataSet getLinkedTranListPartyWise(string filterString, string orderString)
        {
            // An empty or null order falls back to party number, then name.
            if (string.IsNullOrEmpty(orderString))
            {
                orderString = "AcSubAll.PartyNo,AcSubAll.Name";
            }
            // The LEFT OUTER JOIN on Deposit keeps accounts that have no deposit, with NULL DpDt
            // and DpAmt. An account with several deposits repeats each voucher line once per
            // deposit.
            string cmdString = "SELECT  Billmast.Dt,  voucher.Dr, voucher.Cr, AcSubAll.AcmastId, AcSubAll.Account, AcSubAll.salute, AcSubAll.Name, AcSubAll.Prelation, AcSubAll.Pname, AcSubAll.AcParentName, AcSubAll.AcPfix,   " +
                                "AcSubAll.DoorNo, AcSubAll.Add1, AcSubAll.Add2, AcSubAll.Add3, AcSubAll.PinCode, AcSubAll.POST, AcSubAll.PanNo, AcSubAll.VoterIdNo,  " +
                                    "AcSubAll.PassportNo, AcSubAll.RationCrdNo, AcSubAll.DLNo, AcSubAll.AddProofType, AcSubAll.BirthDt, AcSubAll.MemAcPfix, AcSubAll.PartyMastId,Acsuball.PartyNo, AcSubAll.MemberNo," +
                                    "AcSubAll.AcOpenDt, Deposit.Dt AS DpDt, dbo.Deposit.DpAmt  " +
                                    "FROM Billmast INNER JOIN  " +
                                    "voucher ON Billmast.BillmastId = voucher.BillMastId INNER JOIN  " +
                                    "AcSubAll ON voucher.AcSubId = AcSubAll.AcMastId   " +
                                    "LEFT OUTER JOIN Deposit ON AcSubAll.AcMastId = Deposit.AcmastId  " +
                                        "WHERE Billmast.R = 0 AND Billmast.T = 0 AND VOUCHER.R =0  "
                                    + "AND " + filterString + " ORDER BY " + orderString;
            DataBase db = new DataBase();
            using (IDbConnection connection = db.GetConnection())
            {
                return db.ExecuteDataset(connection, CommandType.Text, cmdString);
            }
        }

        /// <summary>
        /// Calls the getRandDwithOPByLinkAc stored procedure with the account, date range,
        /// location, section and year start.
        /// </summary>
        public DataSet getRanddwithOpByLinkAc(string AcMastId, string fromDt, string toDt, string yearstartdt, string locID, string secID)
        {

            DataSet ds = new DataSet();
            DataBase db = new DataBase();
            DbCommand cmd = db.getStoredProcCommand("getRandDwithOPByLinkAc");

            cmd.CommandType = CommandType.StoredProcedure;

            db.addInParameter(cmd, "@acmastid", DbType.String, AcMastId);
            // The date strings are bound as DateTime parameters, so they must be in a form the
            // provider can convert.
            db.addInParameter(cmd, "@fDt", DbType.DateTime, fromDt);
            db.addInParameter(cmd, "@tDt", DbType.DateTime, toDt);
            db.addInParameter(cmd, "@locId", DbType.String, locID);
            db.addInParameter(cmd, "@secId", DbType.String, secID);
            db.addInParameter(cmd, "@yearStart", DbType.DateTime, yearstartdt);
            using (IDbConnection connection = db.GetConnection())
            {
                ds = db.ExecuteDataset(connection, cmd);
            }

            return ds;
        }


        /// <summary>
        /// Uses the year start date of the current location settings.
        /// </summary>
        public DataSet getLedgerLocationwise(string CondiString, string strFromDate, string toDate, string strLocID, string strSecID)
        {
            return getLedgerLocationwise(CondiString, strFromDate, toDate, strLocID, strSecID, Common.Settings.locationInfo.yearStartDt);        
        
        }
        /// <summary>
        /// For each account matching CondiString, returns the opening balance at strFromDate, the
        /// credit and debit totals from strFromDate to toDate, and the closing balance at toDate.
        /// The two balance functions also receive strYrStartDt. Each function result is wrapped in
        /// ISNULL, so a missing value becomes 0.
        /// </summary>
        public DataSet getLedgerLocationwise(string CondiString, string strFromDate, string toDate, string strLocID, string strSecID,string strYrStartDt)
        {
            DataBase db = new DataBase();

            string sCmdString = " SELECT Account.AcMastId , Account.Account,Account.AcParentPrintOrder, Account.PrintOrder,Account.Pname , " +
                   "ISNULL(" + Common.Settings.dbFuncPfix + "AcOpBal(Account.AcmastId,'" + strFromDate + "','" + strYrStartDt + "','" + strLocID + "','" + strSecID + "' ),0) AS OpBAL , " +
                   "ISNULL(" + Common.Settings.dbFuncPfix + "CrBal(Account.AcmastId,'" + strFromDate + "','" + toDate + "','" + strLocID + "','" + strSecID + "' ),0) AS CrBAL , " +
                   "ISNULL(" + Common.Settings.dbFuncPfix + "DrBal(Account.AcmastId,'" + strFromDate + "','" + toDate + "','" + strLocID + "','" + strSecID + "' ),0) AS DrBAL , " +
                   "ISNULL(" + Common.Settings.dbFuncPfix + "AcCLBal(Account.AcmastId,'" + toDate + "','" + strYrStartDt + "','" + strLocID + "','" + strSecID + "' ),0) AS BAL " +
                   " FROM Account  " + Common.Settings.dbNoLockString + " Where " + CondiString;

            using (IDbConnection connection = db.GetConnection())
            {
                return (db.ExecuteDataset(connection, CommandType.Text, sCmdString));
            }

        }

        /// <summary>
        /// Reads HomeLocId from the live Acextra row with R = 0 and T = 0, and returns string.Empty
        /// when no row is found.
        /// </summary>
        public string getHomeLocIdByAcMastId(string strAcMastID)
        {
            DataBase db = new DataBase();

            string sCmdString = " SELECT  HomeLocId FROM Acextra  " + Common.Settings.dbNoLockString + " Where  r = 0 and t = 0 and AcMastId = '"
                + strAcMastID + "'";

            using (IDbConnection connection = db.GetConnection())
            {
                object result = db.ExecuteScalar(connection, CommandType.Text, sCmdString);

                return (result == null ? string.Empty : result.ToString());

            }

        }

        /// <summary>
        /// Returns string.Empty when the account row is missing.
        /// </summary>
        public string getLnsCalcTmpId(string acmastID)
        {
            string cmdString = "SELECT LnsCalcTmpId FROM Account WHERE Account.acmastid ='" + acmastID + "'";
            DataBase db = new DataBase();
            using (IDbConnection connection = db.GetConnection())
            {
                object result = db.ExecuteScalar(connection, CommandType.Text, cmdString);
                return (result == null ? string.Empty : result.ToString());
            }
        }

        /// <summary>
        /// Lists every Acmast row with R = 0 except type 3, ordered by account name, with its
        /// LinkSub and HasSubAc flags.
        /// </summary>
        public DataSet getAllAccountList()
        {
            DataBase db = new DataBase();
            string cmdString = " SELECT AcMast.AcMastId,AcMast.Account,AcMast.LinkSub,AcMast.HasSubAc  FROM AcMast  " + Common.Settings.dbNoLockString + "  WHERE AcMast.R = 0 and AcMast.Type<>3  ORDER BY AcMast.Account ";
            using (IDbConnection connection = db.GetConnection())
            {
                return (db.ExecuteDataset(connection, CommandType.Text, cmdString));
            }
        }




        /// <summary>
        /// Uses the year start date of the current location settings.
        /// </summary>
        public DataSet getRandDOpClandFinStarttoToDt(string fromDate, string toDate, string strLocation, string strSubLocation, string parentId, string condiString, string orderSting)
        {

            return getRandDOpClandFinStarttoToDt(fromDate, toDate, strLocation, strSubLocation, parentId, condiString, orderSting, Common.Settings.locationInfo.yearStartDt);

        }

        /// <summary>
        /// Calls the getRandDOpClandFinStarttoToDt stored procedure. The "#ALL" location or section
        /// and an empty parent id are sent as null parameters instead.
        /// </summary>
        public DataSet getRandDOpClandFinStarttoToDt(string fromDate, string toDate, string strLocation, string strSubLocation, string parentId, string condiString, string orderSting, string strYrStartDt)
        {
            DataBase db = new DataBase();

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

            // The connection is opened before the command is built, and the command is then run on
            // that connection.
            using (IDbConnection connection = db.GetConnection())
            {

                DbCommand command = db.getStoredProcCommand("[getRandDOpClandFinStarttoToDt]");

                command.CommandType = CommandType.StoredProcedure;


                db.addInParameter(command, "@fDate", DbType.DateTime, fromDate);
                db.addInParameter(command, "@tDate", DbType.DateTime, toDate);
                db.addInParameter(command, "@yearStart", DbType.DateTime, strYrStartDt);
                db.addInParameter(command, "@locId", DbType.String, strLocation);
                db.addInParameter(command, "@secId", DbType.String, strSubLocation);
                db.addInParameter(command, "@parentId", DbType.String, parentId);
                return db.ExecuteDataset(connection, command);


            }
        }

        public void fillDS(DataSet ds)
        {

        }

        /// <summary>
        /// Uses the year start date of the current location settings.
        /// </summary>
        public DataSet getLocWiseBalance(string acmastID, string toDt, string secID)
        {
            return getLocWiseBalance(acmastID, toDt, secID, Common.Settings.locationInfo.yearStartDt);
        }
        /// <summary>
        /// Returns the closing balance of one account at toDt for every location row (IsLoc = 1, R
        /// = 0, T = 0), ordered by BrPfix.
        /// </summary>
        public DataSet getLocWiseBalance(string acmastID, string toDt, string secID, string strYrStartDt)
        {

            // toDt is passed through Common.Utility.CleanDate before it is embedded in the query.
            toDt = Common.Utility.CleanDate(toDt);
            // LocSec.LocSecId is passed as the location argument of AcClBal, so the balance is
            // worked out per row. Locations without a LocSecK row are dropped by the inner join.
            string strCmdText = "SELECT LocSec.LocSecId, LocSec.name AS LocName, LocSec.BrPfix, LocSecK.Namek AS LocNameK,  " +
                    "ISNULL(" + Common.Settings.dbFuncPfix + "AcClBal('" + acmastID + "','" + toDt + "','"+strYrStartDt+"',LocSec.LocSecId,'" + secID + "'),0) AS CLBAL " +
                    " FROM LocSec " + Common.Settings.dbNoLockString +
                    " INNER JOIN LocSecK " + Common.Settings.dbNoLockString + " ON LocSec.LocSecId = LocSecK.LocSecID" +
                    " WHERE LocSec.IsLoc = 1 AND LocSec.R =0 AND LocSec.T = 0 ORDER BY LocSec.BrPfix";

            DataBase db = new DataBase();
            using (IDbConnection connection = db.GetConnection())
            {
                return (db.ExecuteDataset(connection, CommandType.Text, strCmdText));
            }


        }
        /// <summary>
        /// Returns the closing balance for each LocSec row, with LocSecId passed as the section
        /// argument and the location fixed. Note that yearstartdt comes before toDt here, unlike in
        /// getLocWiseBalance.
        /// </summary>
        public DataSet getSecWiseBalance(string acmastID, string yearstartdt, string toDt, string locid, string secID)
        {
            // There is no IsLoc filter here, so every live LocSec row with a LocSecK match is
            // listed.
            toDt = Common.Utility.CleanDate(toDt);
            string strCmdText = "SELECT LocSec.LocSecId, LocSec.name AS LocName, LocSec.BrPfix, LocSecK.Namek AS LocNameK, " +
                                " ISNULL(" + Common.Settings.dbFuncPfix + "AcClBal('" + acmastID + "','" + toDt + "','" + yearstartdt + "','" + locid + "', LocSec.LocSecId  ),0) AS clBAL " +
                                " FROM LocSec " + Common.Settings.dbNoLockString +
                                " INNER JOIN LocSecK " + Common.Settings.dbNoLockString + " ON LocSec.LocSecId = LocSecK.LocSecID WHERE LocSec.R =0 AND LocSec.T = 0 ORDER BY LocSec.BrPfix";

            DataBase db = new DataBase();
            using (IDbConnection connection = db.GetConnection())
            {
                return (db.ExecuteDataset(connection, CommandType.Text, strCmdText));
            }


        }

        /// <summary>
        /// Uses the year start date of the current location settings.
        /// </summary>
        public DataSet getLocWiseRandDWithOp(string acmastID, string fdate, string tDate, string secID)
        {
            return getLocWiseRandDWithOp(acmastID, fdate, tDate, secID, Common.Settings.locationInfo.yearStartDt);
        
        }
    }
    #endregion
}

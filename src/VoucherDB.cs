/*
 * Reads and writes voucher (bill) records: saving a voucher together with its child tables, and
 * building plain SQL text for lookups, totals, print data and bulk locking. The two save paths
 * both pull the voucher number through NomastDB. post runs inside a transaction owned by the
 * caller. postEntryMode opens and commits its own transaction. Every read method builds one SQL
 * string, opens a connection from a new DataBase in a using block, runs one ExecuteDataset or
 * ExecuteScalar call, and returns the result. Condition and order strings passed in by callers are
 * pasted into the SQL as given, while single id values go through escapeSql first.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using Common;

namespace DataAccess
{
    /// <summary>
    /// Holds no fields, so separate calls share no state beyond the connections and transactions
    /// that callers pass in.
    /// </summary>
    public class VoucherDB
    {
        public VoucherDB()
        {
        }

        /// <summary>
        /// Doubles each single quote so the value can sit between the single quotes of a SQL
        /// literal, e.g. O'Neil becomes O''Neil. A null value stays null, and concatenation then
        /// turns it into an empty literal ''.
        /// </summary>
        private static string escapeSql(string value)
        {
            return (value == null) ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Saves a voucher within the caller's transaction and neither commits nor rolls it back.
        /// The caller decides that once this returns or throws. The header row must be Rows[0] of
        /// Billmast, and LogMast must also have a row 0.
        /// </summary>
        public bool post(Common.VoucherDS ds, Common.EntryEnum entry, System.Data.IDbTransaction tran, DataBase dataBase)
        {
            NomastDB nomastDB = new NomastDB();
            // The order matters. Numbering comes first, then the new numbers are copied into the
            // child rows, then the duplicate check, and only then the write. The check and the
            // write must see the final BillNo and TNO.
            try
            {
                /*Track the entries made*/
                dataBase.TrackUpdate(ds, entry, tran, "Billmast", "BillmastId");

                /*Now Set the transaction number*/
                if (entry == Common.EntryEnum.Normal)
                {
                    // Only Normal entries get a freshly generated BillNo, and only they rewrite
                    // the child reference numbers. Other entry kinds keep the number already in
                    // the row, but still have TNO copied to the child rows and still pass the
                    // duplicate check.
                    nomastDB.createNewTransactionNumber(ds.Tables["Billmast"].Rows[0], "BillNo", "Dt", tran, dataBase);
                    /*Now Change all the child ref numbers*/
                    replaceRefNo(ds, tran, dataBase);
                }

                /*And throughout the dataset*/
                replanceTranNoToOthers(ds);

                /*if the tran no already exists then exception wheill be thrown */
                bool result = nomastDB.validateDuplicateTransactionManualNumber(ds.Tables["Billmast"].Rows[0], ds.Tables["Billmast"], "BillNo", "Dt", tran, dataBase);

                // A false result from the duplicate check aborts the save before anything is
                // written through UpdateDataset. The catch below then wraps the error.
                if (!result)
                {
                    throw (new Exception("Duplicate Number"));
                }

                // The log entry's description is set to the final bill number, so it must follow
                // numbering and the duplicate check.
                ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["Billmast"].Rows[0]["BillNo"];
                /*Now Change the timestamps and update records*/
                dataBase.UpdateDataset(ds, entry, tran, "Billmast", "BillmastId");
                // The second write reuses the same transaction, so both writes stand or fall
                // together when the caller finishes the transaction.
                dataBase.UpdateDataForHO(ds, entry, tran, "Billmast", "BillmastId");
                return true;
            }
            catch (Exception ex)
            {
                // Every failure, including the duplicate-number one, reaches the caller as a
                // DALException. Its message ends in " [Updatefailure]", and it carries the dataset
                // and the original exception.
                throw new Common.DALException(ex.Message + " [Updatefailure]", ex, ds);
            }
        }

        /// <summary>
        /// Saves a voucher in a transaction of its own at ReadCommitted. Compared with post, it
        /// also fills the entry-mode flag and prepares the dataset. It skips change tracking, the
        /// duplicate check, the log description and the renumbering of child rows. It returns true
        /// only after Commit has run.
        /// </summary>
        public bool postEntryMode(Common.VoucherDS voucherDS, Common.EntryEnum entry, int entrySecurity)
        {
            DataBase dataBase = new DataBase();
            System.Data.IDbTransaction tran = null;

            try
            {
                // Both preparation steps run before any connection is opened, so a failure here
                // never starts a transaction.
                Utility.fillEntryModeFlag(voucherDS, entrySecurity);
                dataBase.prepareDsForUpdation(voucherDS, "BillMast", entry);
                using (System.Data.IDbConnection conn = dataBase.GetConnection())
                {
                    // tran is stored in the outer variable so the finally block can dispose it,
                    // even when an exception comes after BeginTransaction.
                    tran = conn.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
                    NomastDB nomastDb = new NomastDB();
                    // A new BillNo is generated whatever the entry kind, unlike post, which does
                    // this only for Normal entries.
                    nomastDb.createNewTransactionNumber(voucherDS.Tables["Billmast"].Rows[0],
                       "BillNo", "Dt", tran, dataBase);
                        
                    dataBase.UpdateDataset(voucherDS, entry, tran);
                    dataBase.UpdateDataForHO(voucherDS, entry, tran, "BillMast", "BillMastId");
                    tran.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Errors are wrapped the same way as in post. No explicit Rollback is issued here;
                // the uncommitted transaction is only disposed.
                throw new Common.DALException(ex.Message + " [Updatefailure]", ex, voucherDS);
            }
            finally
            {
                // tran is still null when the failure happened before BeginTransaction, so there
                // is nothing to dispose.
                if (tran != null)
                {
                    tran.Dispose();
                }
            }
        }

        /// <summary>
        /// Copies the header's TNO into every live ItRefMast and LogMast row, so the children carry
        /// the same number as the header after renumbering.
        /// </summary>
        private void replanceTranNoToOthers(Common.VoucherDS ds)
        {
            foreach (DataRow dr in ds.Tables["ItRefMast"].Rows)
            {
                // Deleted rows are skipped because writing a field of a DataRow in the Deleted
                // state throws.
                if (dr.RowState == DataRowState.Deleted)
                {
                    continue;
                }
                dr["TNO"] = ds.Tables["Billmast"].Rows[0]["TNO"];
            }

            foreach (DataRow dr in ds.Tables["LogMast"].Rows)
            {
                if (dr.RowState == DataRowState.Deleted)
                {
                    continue;
                }
                dr["TNO"] = ds.Tables["Billmast"].Rows[0]["TNO"];
            }
        }

        /// <summary>
        /// Loads the voucher's tables into the caller's dataset by its BillmastId. The connection
        /// is released as soon as the fill returns.
        /// </summary>
        public void fillByID(Common.VoucherDS ds, string billmastID)
        {
            DataBase dataBase = new DataBase();
            using (System.Data.IDbConnection conn = dataBase.GetConnection())
            {
                dataBase.FillDatasetByID(ds, conn, "BillmastId", billmastID);
            }
        }

        /// <summary>
        /// After a Normal entry gets its new BillNo, finds reference-detail rows of RefType "4".
        /// Their linked AcRefMast rows then take that BillNo as RefNo. Rows.Find needs a primary
        /// key on AcRefMast, and an id with no matching row is skipped.
        /// </summary>
        private void replaceRefNo(Common.VoucherDS ds, System.Data.IDbTransaction tran, DataBase dataBase)
        {
            System.Data.DataRow dr;
            System.Data.DataRow dr1;

            if (ds.Tables["AcRefdet"].Rows.Count != 0)
            {
                for (int i = 0; i < ds.Tables["AcRefDet"].Rows.Count; i++)
                {
                    dr = ds.Tables["AcRefDet"].Rows[i];
                    if (dr.RowState == DataRowState.Deleted)
                        continue;

                    // RefType is compared as text, so a stored 4 in any numeric column type still
                    // matches through ToString.
                    if (dr["RefType"].ToString() == "4")
                    {
                        // to tell when the reference record is about to be added and has not been saved till yet
                        dr1 = ds.Tables["AcRefMast"].Rows.Find(dr["AcRefMastId"]);
                        if (dr1 != null)
                            dr1["RefNo"] = ds.Tables["Billmast"].Rows[0]["BillNo"];
                    }
                }
            }
        }

        /// <summary>
        /// Lists live vouchers (Billmast.R = 0 with a live BillExtra row), newest TNO first. dCondi
        /// is pasted after AND as-is. It must be a non-empty SQL condition over the joined tables,
        /// or the statement ends in "AND  ORDER BY".
        /// </summary>
        public System.Data.DataSet getByCondi(string dCondi)
        {
            DataBase database = new DataBase();
            string sqlCmd = "SELECT Billmast.BillmastId, Billmast.BillNo,Billmast.VcNo, Billmast.Dt, Billmast.TotDr, Billmast.TotCr,Billmast.RefNo,BillMast.T, BillExtra.DayBeginDt," +
                "AcSub.AcPfix, AcSub.Account, AcSub.Name ,AcSub.ContactPerson as MemName,  narration.narration,narration.narrationk,AcSub.BrPfix,AcSub.ShortAc ";
            // The left joins keep vouchers that have no matching account or narration. A voucher
            // with several narration rows shows up once per narration row.
            sqlCmd = sqlCmd + " FROM Billmast " + Common.Settings.dbNoLockString + " INNER JOIN " +
                       " BillExtra " + Common.Settings.dbNoLockString + " ON Billmast.BillmastId = BillExtra.BillmastId " +
                       " LEFT OUTER JOIN AcSub " +
                       " ON Billmast.AcSubId = AcSub.Acmastid " +
                       " LEFT OUTER JOIN narration " +
                       " ON Billmast.BillmastId = Narration.BillmastId " +
                       " WHERE Billmast.R = 0 AND BillExtra.R = 0 AND " + dCondi + " ORDER BY billmast.TNO DESC ";
            DataSet dataSet;
            using (System.Data.IDbConnection conn = database.GetConnection())
            {
                dataSet = database.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            return dataSet;
        }

        /// <summary>
        /// Same filter and joins as getByCondi, minus the narration join. TOP 10 with ORDER BY TNO
        /// DESC returns the ten highest-numbered matches, or fewer if fewer match.
        /// </summary>
        public System.Data.DataSet getLast10VoucherList(string dCondi)
        {
            DataBase database = new DataBase();
            string sqlCmd = "SELECT TOP 10 Billmast.BillmastId, Billmast.BillNo,Billmast.VcNo, Billmast.Dt, Billmast.TotDr, Billmast.TotCr,Billmast.RefNo,BillMast.T, BillExtra.DayBeginDt," +
                "AcSub.AcPfix, AcSub.Account, AcSub.Name,AcSub.ContactPerson as MemName,AcSub.BrPfix,AcSub.ShortAc ";
            sqlCmd = sqlCmd + " FROM Billmast " + Common.Settings.dbNoLockString + " INNER JOIN " +
                       " BillExtra " + Common.Settings.dbNoLockString + " ON Billmast.BillmastId = BillExtra.BillmastId " +
                       " LEFT OUTER JOIN AcSub " +
                       " ON Billmast.AcSubId = AcSub.Acmastid " +
                       " WHERE Billmast.R = 0 AND BillExtra.R = 0 AND " + dCondi + " ORDER BY billmast.TNO DESC ";
            DataSet dataSet;
            using (System.Data.IDbConnection conn = database.GetConnection())
            {
                dataSet = database.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            return dataSet;
        }

        /// <summary>
        /// Returns every Billmast column for one id. No R filter is applied here.
        /// </summary>
        public System.Data.DataSet getentityproperty(string billmastID)
        {
            DataBase database = new DataBase();
            string sqlCmd = "SELECT Billmast.* FROM Billmast " + Common.Settings.dbNoLockString + " WHERE Billmast.BillmastId ='" + escapeSql(billmastID) + "'";
            DataSet dataSet;
            using (System.Data.IDbConnection conn = database.GetConnection())
            {
                dataSet = database.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            return dataSet;
        }


        /// <summary>
        /// Returns the NoticeActId of the first live notice row for the bill. It gives an empty
        /// string when no row exists or the value is NULL.
        /// </summary>
        public string getNoticeActIdByBillMastId(string billmastID)
        {
            DataBase database = new DataBase();
            string sqlCmd = " SELECT top 1 NoticeTrMast.NoticeActId from NoticeTrMast " + Common.Settings.dbNoLockString + " WHERE NoticeTrMast.R = 0 and NoticeTrMast.BillmastId ='" + escapeSql(billmastID) + "'";
            object objResult;
            using (System.Data.IDbConnection conn = database.GetConnection())
            {
                objResult = database.ExecuteScalar(conn, CommandType.Text, sqlCmd);
            }
            return (objResult == null || objResult == DBNull.Value) ? string.Empty : objResult.ToString();
        }

        /// <summary>
        /// Returns the id and FactTableId only when the bill row has both R = 0 and T = 0.
        /// Otherwise the table comes back empty.
        /// </summary>
        public System.Data.DataSet getFactTableID(string billmastID)
        {
            DataBase database = new DataBase();
            string sqlCmd = "SELECT BillmastId,FactTableId FROM Billmast " + Common.Settings.dbNoLockString + " WHERE (R = 0) AND (T = 0) AND " +
                            "  BillmastId = '" + escapeSql(billmastID) + "'";
            DataSet dataSet;
            using (System.Data.IDbConnection conn = database.GetConnection())
            {
                dataSet = database.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            return dataSet;
        }

        /// <summary>
        /// Names the sub-account of each voucher line by joining AcMast on voucher.AcSubId. Through
        /// the inner join, lines whose sub-account has no live AcMast row drop out.
        /// </summary>
        public System.Data.DataSet getSubNoValuelistByBillmastId(string billmastID)
        {
            DataBase database = new DataBase();
            string sqlCmd = " SELECT  AcMast.Account,AcMast.Name,voucher.AcmastId,voucher.acheadid, voucher.AcSubId FROM AcMast " + Common.Settings.dbNoLockString +
                                " INNER JOIN voucher " + Common.Settings.dbNoLockString +
                                "  ON AcMast.AcMastId = voucher.AcSubId " +
                                " WHERE Acmast.R = 0 AND voucher.BillMastId = '" + escapeSql(billmastID) + "'";
            DataSet dataSet;
            using (System.Data.IDbConnection conn = database.GetConnection())
            {
                dataSet = database.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            return dataSet;
        }

        /// <summary>
        /// Returns the BillmastId of a live bill with this number. The cast passes a null scalar
        /// through as null, while any non-string value, such as DBNull, makes the cast throw.
        /// </summary>
        public string getByBillNo(string billNo)
        {
            DataBase dataBase = new DataBase();
            string sBillMastID;
            string sqlCmd = " SELECT Billmast.BillmastId FROM Billmast " + Common.Settings.dbNoLockString +
                  " WHERE  Billmast.R = 0 AND Billmast.T = 0 AND Billmast.BillNo = '" + escapeSql(billNo) + "'";
            using (System.Data.IDbConnection conn = dataBase.GetConnection())
            {
                sBillMastID = (string)dataBase.ExecuteScalar(conn, CommandType.Text, sqlCmd);
            }
            return sBillMastID;
         }
        
        /// <summary>
        /// Returns the date of a live bill by parsing the scalar's text. A missing row makes
        /// ToString fail on null, and an empty text makes DateTime.Parse throw.
        /// </summary>
        public System.DateTime getVchDt(string billMastID)
        {
            DataBase dataBase = new DataBase();
            string sqlCmd = "SELECT Dt FROM  Billmast " + Common.Settings.dbNoLockString + "  WHERE R = 0 AND  Billmastid ='" + escapeSql(billMastID) + "'";
            object dtObj;
            using (System.Data.IDbConnection conn = dataBase.GetConnection())
            {
                dtObj = dataBase.ExecuteScalar(conn, CommandType.Text, sqlCmd);
            }
            return DateTime.Parse(dtObj.ToString());
        }

        /// <summary>
        /// Finds live reference rows that match all three ids at once: bill, account and voucher
        /// line.
        /// </summary>
        public System.Data.DataSet getRefNo(string acMastId, string billMastId, string voucherId)
        {
            DataBase database = new DataBase();
            string sqlCmd = " SELECT  AcRefMast.AcRefMastId,AcRefMast.RefNo " +
                                " FROM AcRefMast " + Common.Settings.dbNoLockString +
                                " WHERE AcRefMast.R=0 AND AcRefMast.T=0 AND " +
                                " AcRefMast.BillMastId = '" + escapeSql(billMastId) + "' AND AcRefMast.AcMastId = '" + escapeSql(acMastId) + "' AND AcRefMast.voucherid = '" + escapeSql(voucherId) + "'";
            DataSet dataSet;
            using (System.Data.IDbConnection conn = database.GetConnection())
            {
                dataSet = database.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            return dataSet;
        }

        /// <summary>
        /// Reads the reference-type code list from PLCodeMast, which needs no input and is ordered
        /// by IntCode.
        /// </summary>
        public System.Data.DataSet getRefType()
        {
            DataBase database = new DataBase();
            string sqlCmd = " SELECT IntCode, PLCodeName FROM PLCodeMast " + Common.Settings.dbNoLockString +
                                " WHERE (type = 2) " +
                                " AND (PLEntityId = '#REFTYPE') " +
                                " ORDER BY IntCode";
            DataSet dataSet;
            using (System.Data.IDbConnection conn = database.GetConnection())
            {
                dataSet = database.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            return dataSet;
        }

        /// <summary>
        /// Reads the BillToBill value of a live type-2 account. It returns 0 when no row matches or
        /// the value is NULL. The unboxing cast needs the column to come back as an int.
        /// </summary>
        public int getOutStandBySubAcId(string acMastId)
        {
            DataBase database = new DataBase();
            string sqlCmd = " SELECT BillToBill FROM AcMast " + Common.Settings.dbNoLockString +
                            "  WHERE (Type = 2) AND AcMastId = '" + escapeSql(acMastId) + "' AND R=0 AND T=0";
            int billToBill = 0;
            using (System.Data.IDbConnection conn = database.GetConnection())
            {
               object objBillToBill = database.ExecuteScalar(conn, CommandType.Text, sqlCmd);
               if (objBillToBill != null && objBillToBill != DBNull.Value)
                   billToBill = (int)objBillToBill;
            }
            return billToBill;
        }

        /// <summary>
        /// Totals one account's live voucher lines within one bill, with optional narrowing by head
        /// and sub-account.
        /// </summary>
        public System.Data.DataSet getSummerisedCurVoucher(string billmastId, string acmastId, string acHeadId, string acSubId)
        {
            string strCondi;
            strCondi = "BillmastId = '" + escapeSql(billmastId) + "' " +
                                "AND AcmastId ='" + escapeSql(acmastId) + "'";

            // Each optional filter is added only when it is neither null nor empty. For example,
            // acHeadId "" with acSubId "S1" adds just " AND AcSubId ='S1'".
            if (acHeadId != null)
            {
                if (acHeadId != string.Empty)
                    strCondi = strCondi + " AND AcheadId ='" + escapeSql(acHeadId) + "'";
            }

            if (acSubId != null)
            {
                if (acSubId != string.Empty)
                    strCondi = strCondi + " AND AcSubId ='" + escapeSql(acSubId) + "'";
            }

            // BALANCE is credits minus debits. For example, Cr 500 and Dr 200 give 300. When no
            // line matches, SQL aggregates return a single row of NULLs, not an empty table.
            string sqlCmd = "SELECT SUM(Dr) AS DR,SUM(Cr) AS CR,SUM(CR)-SUM(DR) AS BALANCE " +
                " FROM voucher " + Common.Settings.dbNoLockString +
                " WHERE R = 0 AND T = 0 AND " + strCondi;

            DataBase database = new DataBase();
            DataSet dataSet;
            using (System.Data.IDbConnection conn = database.GetConnection())
            {
                dataSet = database.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            return dataSet;
        }

        /// <summary>
        /// Returns one row per live voucher line of the bill, ordered by slno, with the '#IS'
        /// account lines left out. Each row carries the header totals, the account names, the party
        /// and the narration.
        /// </summary>
        public System.Data.DataSet getByBillID(string strBillMastID)
        {
            string dbNoLockString = Common.Settings.dbNoLockString;
            DataBase database = new DataBase();
            // acno joins the head prefix and a space with the party's trimmed pfix, pzero, vcno
            // and sfix. For example, 'SB', 'A', '00', 12 and '' give 'SB A0012'. ltrim is needed
            // because str() pads the number on the left.
            string sqlCmd = "SELECT billmast.billno,billmast.dt, voucher.acmastid, voucher.dr, voucher.cr,voucher.remark,billmast.totcr, " +
                "billmast.totdr,billmast.locid,billmast.secid,billmast.VcTypeSubId,billmast.vctypeid, " +
                "AcMast1.account as achead, rtrim(acHead.pfix)+ ' ' +ltrim(rtrim(party.pfix))+ltrim(rtrim(paRTY.pzero))+ltrim(rtrim(str(Party.vcno)))+ltrim(rtrim(party.sfix)) as acno" + 
                ",Party.Account as AccNo, party.name as PartyName, narration.narration ,isnull(PartyMast.MemberNo,'') as Pmno " + 
                " from billmast " + dbNoLockString +
                "  inner join voucher " + dbNoLockString +
                "  on billmast.billmastid = voucher.billmastid  and voucher.r=0 and voucher.t = 0 " +
                "left join acmast AcMast1 " + dbNoLockString +
                "  on voucher.acmastid = AcMast1.acmastid " +
                "left join acmast achead " + dbNoLockString +
                "  on voucher.acheadid = achead.acmastid " +
                "left join acmast party " + dbNoLockString +
                "  on voucher.acsubid = party.acmastid " +
                "left join narration " + dbNoLockString +
                "  on Billmast.billmastId = narration.BillmastId "+
                " left join PartyMast " + dbNoLockString +"  on Party.Partymastid =PartyMast.PartyMastId "+ 
                " where billmast.billmastid = '" + escapeSql(strBillMastID) + "' AND Voucher.AcmastId NOT IN('#IS') order by voucher.slno";

            DataSet dataSet;
            using (System.Data.IDbConnection conn = database.GetConnection())
            {
                dataSet = database.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            return dataSet;
        } 

        /// <summary>
        /// Lists bill ids and numbers for live bills matching the pasted condition. The fixed sort
        /// on Dt, Pfix, Vcno, Sfix always comes first.
        /// </summary>
        public System.Data.DataSet getBillNoListByCondi(string paraCondiString, string paraOrderString)
        {
            string sqlCmd;
            DataSet dataSet;

            sqlCmd = "SELECT BillmastId, BillNo FROM Billmast " + Common.Settings.dbNoLockString + " WHERE R = 0 AND T = 0 " +
                       " AND " + paraCondiString + " ORDER BY Dt,Pfix,Vcno,Sfix";

            // A caller's order string is appended after the fixed keys, so it only breaks ties
            // among them. Null adds nothing, but an empty string would leave a trailing comma.
            if (paraOrderString != null)
            {
                sqlCmd = sqlCmd + "," + paraOrderString;
            }
            DataBase database = new DataBase();
            using (System.Data.IDbConnection conn = database.GetConnection())
            {
                dataSet = database.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            return dataSet;
        }

        /// <summary>
        /// Counts live bills with VoFormType 5 and a live BillExtra row. Both condition strings are
        /// pasted in with AND and must be non-empty.
        /// </summary>
        public int getTotExceptionalTrans(string filterCondiString, string dtCondiString)
        {
            string sqlCmd;
            int totTran = 0;

            sqlCmd = "SELECT count(*) FROM BILLMAST " + Common.Settings.dbNoLockString + " INNER JOIN BILLEXTRA " + Common.Settings.dbNoLockString + " ON BILLMAST.BILLMASTID = BILLEXTRA.BILLMASTID AND BillExtra.R = 0" +
                     " WHERE Billmast.R = 0 AND Billmast.T = 0 AND Billmast.VoFormType = 5  AND " + filterCondiString + " AND " + dtCondiString;

            DataBase database = new DataBase();
            using (System.Data.IDbConnection conn = database.GetConnection())
            {
                totTran = (int)database.ExecuteScalar(conn, CommandType.Text, sqlCmd);
            }
            return totTran;
        }

        /// <summary>
        /// Gathers voucher lines with account, sub-account, party-language name and narration for
        /// printing. filterCondiString is required and is pasted after the fixed conditions.
        /// </summary>
        public System.Data.DataSet getVoucherTranPrintData(string filterCondiString, string orderString)
        {
            string sqlCmd;
            DataSet dataSet;
            // The inner join on Narration drops vouchers that have no narration row. The AcSubK
            // join picks names in the configured language, accepting rows whose PartyLang is NULL
            // or the same language.
            sqlCmd = "SELECT Billmast.BillmastId, Billmast.Dt, Billmast.Tm, Billmast.BillNo, Voucher.AcmastId,Voucher.AcHeadId,Voucher.AcSubId, voucher.Dr, " +
                  "voucher.Cr, voucher.remark, voucher.CqLeafNo, Account.Account,Account.Accountk,Account.Pfix, AcSub.Account AS CtrlAccount , " +
                  "AcSub.Name, AcSub.AcPfix AS CtrlAcPfix, AcSub.AcParentName AS CtrlAcParentName, AcSub.Prelation,AcSub.Pname,AcSub.DoorNo,AcSub.Add1, " +
                  "AcSub.Add2,AcSub.Add3, AcSub.PinCode, AcSub.post ,AcSub.EccNo,AcSub.ShortAc, AcSub.MemberNo, AcSub.MemHdPfix,AcSub.MemShortAc, " +
                  "AcSub.Partymastid,AcSub.PartyNo,AcSub.AcSuperId, " +
                  "Narration.Narration,AcSubK.NameK,BillExtra.TotInt " +
                " FROM Billmast " + Common.Settings.dbNoLockString +
                " INNER JOIN " +
                      " voucher " + Common.Settings.dbNoLockString + " ON Billmast.BillmastId = voucher.BillMastId " +
                      " INNER JOIN " +
                      " Account " + Common.Settings.dbNoLockString + " ON voucher.AcMastId = Account.AcMastId " +
                      " INNER JOIN " +
                      " BillExtra " + Common.Settings.dbNoLockString + " ON Billmast.BillmastId = BillExtra.BillmastId " +
                      " LEFT OUTER JOIN " +
                      " AcSub " + Common.Settings.dbNoLockString + " ON voucher.AcSubId = AcSub.AcMastId " +
                      " INNER JOIN " +
                      " Narration " + Common.Settings.dbNoLockString + " ON Billmast.billmastid = Narration.Billmastid " +
                      " LEFT OUTER JOIN " +
                      " AcSubK " + Common.Settings.dbNoLockString + " ON AcSub.AcmastId = AcSubK.AcmastId " +
                      " AND AcSubK.Lang ='" + Common.Settings.generalSetting.lang.Trim() + "'" +
                      " AND  (AcSubK.PartyLang IS NULL OR AcSubK.PartyLang ='" + Common.Settings.generalSetting.lang.Trim() + "') " +
                " WHERE BillExtra.R = 0 AND Voucher.R = 0 AND " +
                " (VOUCHER.T = 0 OR VOUCHER.T = -1 OR VOUCHER.T = -2) AND Voucher.AcmastID NOT IN('#IS') AND " +
                filterCondiString;

            // Without a caller order the lines come out by Voucher.slno. Otherwise the caller's
            // string fully replaces that order.
            if (orderString == null)
            {
                sqlCmd = sqlCmd + " ORDER BY Voucher.slno";
            }
            else
            {
                sqlCmd = sqlCmd + " ORDER BY " + orderString;
            }

            DataBase database = new DataBase();
            using (System.Data.IDbConnection conn = database.GetConnection())
            {
                dataSet = database.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            return dataSet;
        }


        /// <summary>
        /// Counts live voucher lines matching the pasted filter. Parsing the scalar's text accepts
        /// whatever numeric type the driver returns, and it yields 0 for a null or DBNull scalar.
        /// </summary>
        public int getNumberOfAcTransactions(string filterString)
        {
            string sqlCmd = "SELECT COUNT(VoucherId) AS TotTran " + 
            " FROM Voucher " + Common.Settings.dbNoLockString +
                " WHERE R = 0 AND T= 0 AND " + filterString;
            object objTotTran;
            DataBase database = new DataBase();
            using (IDbConnection conn = database.GetConnection())
            {
                objTotTran = database.ExecuteScalar(conn, CommandType.Text, sqlCmd);
            }
            return (objTotTran == null || objTotTran == DBNull.Value) ? 0 : Int32.Parse(objTotTran.ToString());
        }

        /// <summary>
        /// Uses the active location from company settings as the default for the overload below.
        /// </summary>
        public string getLastVoucherTranDt()
        {
            return getLastVoucherTranDt(Common.Settings.companyInfo.ActivePHID);
        }

        /// <summary>
        /// Returns the latest live voucher date for one location as text, or an empty string when
        /// there is none. The text comes from the value's ToString, so its layout follows the
        /// current culture.
        /// </summary>
        public string getLastVoucherTranDt(string strActivePHID)
        {
            string sqlCmd = "SELECT max(dt) as dt from voucher where r = 0 and t = 0 AND LocId ='" + escapeSql(strActivePHID) + "'";
            object objDt;
            DataBase database = new DataBase();
            using (IDbConnection conn = database.GetConnection())
            {
                objDt = database.ExecuteScalar(conn, CommandType.Text, sqlCmd);
            }
            return (objDt == null || objDt == DBNull.Value) ? string.Empty : objDt.ToString();
        }

        /// <summary>
        /// Sums Dr plus Cr over live lines on account '#C' that match the filter. ISNULL makes the
        /// sum 0 when nothing matches, so decimal.Parse receives a number.
        /// </summary>
        public decimal getVoucherTotCashAmount(string filterString)
        {
            string sqlCmd = "SELECT ISNULL(sum(DR+CR),0) as TOTCASH " +
                            " FROM voucher " + Common.Settings.dbNoLockString + 
                            " where r = 0 and acmastid ='#C' AND " + filterString;
            object objTotCash;
            DataBase database = new DataBase();
            using (IDbConnection conn = database.GetConnection())
            {
                objTotCash = database.ExecuteScalar(conn, CommandType.Text, sqlCmd);
            }
            return (objTotCash == null) ? 0 : decimal.Parse(objTotCash.ToString());
        }

         /// <summary>
         /// Like getVoucherTranPrintData, but it keeps the '#IS' lines and marks them with ISFLAG =
         /// 1. It also adds the location and the voucher-type prefix. Both filters are optional
         /// here.
         /// </summary>
         public System.Data.DataSet getVoucherTranPrintDataWithISO(string voucherfilterstring, string filterCondiString, string orderString)
        {
            string sqlCmd;
            DataSet dataSet;
            // The inner joins on Allmast through vctypesubid and on LocSec through Voucher.LocId
            // drop lines without a matching type or location row.
            sqlCmd = "SELECT Billmast.BillmastId, Billmast.Dt, Billmast.Tm, Billmast.BillNo, Voucher.AcmastId,Voucher.AcHeadId,Voucher.AcSubId, voucher.Dr, " +
                  "voucher.Cr, voucher.remark, voucher.CqLeafNo, Account.Account,Account.Accountk,Account.Pfix, AcSub.Account AS CtrlAccount , " +
                  "AcSub.Name, AcSub.AcPfix AS CtrlAcPfix, AcSub.AcParentName AS CtrlAcParentName, AcSub.Prelation,AcSub.Pname,AcSub.DoorNo,AcSub.Add1, " +
                  "AcSub.Add2,AcSub.Add3, AcSub.PinCode, AcSub.post ,AcSub.EccNo,AcSub.ShortAc, AcSub.MemberNo, AcSub.MemHdPfix,AcSub.MemShortAc, " +
                  "Narration.Narration,AcSubK.NameK,BillExtra.TotInt,  LocSec.BrPfix,LocSec.Name AS LocSecName," +
                  "CASE WHEN Voucher.AcmastId = '#IS' THEN 1 ELSE 0 END AS ISFLAG," +
                  "Allmast.Pfix As VcPfix " +
                " FROM Billmast " + Common.Settings.dbNoLockString +
                " INNER JOIN " +
                      " voucher " + Common.Settings.dbNoLockString + " ON Billmast.BillmastId = voucher.BillMastId " +
                      " INNER JOIN " +
                      " Account " + Common.Settings.dbNoLockString + " ON voucher.AcMastId = Account.AcMastId " +
                      " INNER JOIN " +
                      " BillExtra " + Common.Settings.dbNoLockString + " ON Billmast.BillmastId = BillExtra.BillmastId " +
                      " LEFT OUTER JOIN " +
                      " AcSub " + Common.Settings.dbNoLockString + " ON voucher.AcSubId = AcSub.AcMastId " +
                      " INNER JOIN " +
                      " Narration " + Common.Settings.dbNoLockString + " ON Billmast.billmastid = Narration.Billmastid " +
                "INNER JOIN " +
                "Allmast ON Billmast.vctypesubid = Allmast.allmastid " +
                      " LEFT OUTER JOIN " +
                      " AcSubK " + Common.Settings.dbNoLockString + " ON AcSub.AcmastId = AcSubK.AcmastId " +
                      " AND AcSubK.Lang ='" + Common.Settings.generalSetting.lang.Trim() + "'" +
                      " AND  (AcSubK.PartyLang IS NULL OR AcSubK.PartyLang ='" + Common.Settings.generalSetting.lang.Trim() + "') " +
                        "INNER JOIN LocSec ON Voucher.LocId = LocSec.LocSecID " +
                " WHERE BillExtra.R = 0 AND Voucher.R = 0 AND " +
                " (VOUCHER.T = 0 OR VOUCHER.T = -1 OR VOUCHER.T = -2) ";
            if (!string.IsNullOrEmpty(filterCondiString))
            {
                sqlCmd = sqlCmd + " AND " + filterCondiString;
            }
            // voucherfilterstring is applied twice. It filters the lines themselves, and the
            // subquery keeps only bills that have an '#IS' line meeting the same filter.
            if (!string.IsNullOrEmpty(voucherfilterstring))
            {
                sqlCmd = sqlCmd + " AND " + voucherfilterstring +
                    " AND BILLMAST.BillmastId IN " +
                        " (SELECT BILLMASTID FROM VOUCHER WHERE ACMASTID ='#IS' AND (T = 0 OR T = -1 OR T = -2) AND " + voucherfilterstring + ")";
            }

            // The CASE key sorts every non-'#IS' line before every '#IS' line. For example, lines
            // with slno 1 ('#IS'), 2 and 3 come out as 2, 3, 1. A caller's order string goes
            // first, and the flag then only breaks ties.
            if (orderString == null)
            {
                sqlCmd = sqlCmd + " ORDER BY CASE WHEN Voucher.AcmastId = '#IS' THEN 1 ELSE 0 END,Voucher.slno";
            }
            else
            {
                sqlCmd = sqlCmd + " ORDER BY " + orderString + ",CASE WHEN Voucher.AcmastId = '#IS' THEN 1 ELSE 0 END";
            }

            DataBase database = new DataBase();
            using (System.Data.IDbConnection conn = database.GetConnection())
            {
                dataSet = database.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            return dataSet;
        }

        /// <summary>
        /// Returns the full Billmast row for the id, with no R or T filter and without the lock
        /// hint the other reads add.
        /// </summary>
        public System.Data.DataSet getBillMastByBillMastID(string strBillmastID)
        {
            string sqlCmd = " SELECT * from Billmast where BillMastId = '" + escapeSql(strBillmastID) + "'";
            DataSet dataSet;
            DataBase database = new DataBase();
            using (System.Data.IDbConnection conn = database.GetConnection())
            {
                dataSet = database.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            return dataSet;
        }

        /// <summary>
        /// Returns all columns of the bill's voucher lines that have both r = 0 and t = 0.
        /// </summary>
        public System.Data.DataSet getVoucherByBillMastID(string strBillmastID)
        {
            string sqlCmd = " SELECT * from Voucher  where r = 0 and t = 0 and  BillMastId = '" + escapeSql(strBillmastID) + "'";
            DataSet dataSet;
            DataBase database = new DataBase();
            using (System.Data.IDbConnection conn = database.GetConnection())
            {
                dataSet = database.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            return dataSet;
        }

        /// <summary>
        /// Returns one row with the count of matching live bills and their debit and credit totals.
        /// ISNULL turns empty sums into 0, while the count is 0 in that case.
        /// </summary>
        public DataSet getTotVouchers(string filterString)
        {
            string sqlCmd;

            sqlCmd = "select count(billmastid) as totno, ISNULL(sum(totdr),0) as totdr,ISNULL(sum(totcr),0) as totcr " +
              " FROM Billmast " + Common.Settings.dbNoLockString +
              " WHERE R = 0 AND T= 0 AND " + filterString;
            DataSet dataSet;
            DataBase database = new DataBase();
            using (IDbConnection conn = database.GetConnection())
            {
                dataSet = database.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            return dataSet;
        }

        /// <summary>
        /// Stamps UCID '#ADMIN' and UC 'ADMIN' on live bills dated on or before asondate. Only rows
        /// whose UCID is still NULL are touched, so running it again leaves rows already stamped as
        /// they are.
        /// </summary>
        public void lockAllTransactions(string asondate, string locID)
        {
            string sqlCmd;
            sqlCmd = "Update Billmast SET UCID ='#ADMIN',UC = 'ADMIN' " +
            " WHERE BILLMAST.UCID IS NULL AND BILLMAST.R = 0 AND BILLMAST.T=0 " +
              " AND BILLMAST.DT <='" + escapeSql(asondate) + "'";

            // The location filter is added only for a non-empty locID other than "#ALL". Either of
            // those leaves every location in scope.
            if (string.IsNullOrEmpty(locID) == false && (locID != "#ALL"))
            {
                sqlCmd = sqlCmd + " AND Billmast.locid ='" + escapeSql(locID) + "'";
            }
            DataBase database = new DataBase();
            using (IDbConnection conn = database.GetConnection())
            {
                database.ExecuteNonQuery(conn, CommandType.Text, sqlCmd);
            }
        }
    }
}

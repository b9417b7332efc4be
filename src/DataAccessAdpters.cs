/*
 * Reads and writes account, bank, calculation-template, cancellation, foreign-key alias and
 * comment records through the shared DataBase helper. Each method creates its own DataBase, opens
 * a connection, builds SQL text and runs it with ExecuteDataset, ExecuteScalar or ExecuteNonQuery,
 * and disposes the connection before returning. Most post methods follow one order inside a single
 * ReadCommitted transaction: prepareDsForUpdation, TrackUpdate, UpdateDataset, UpdateDataForHO,
 * then Commit. Identifier arguments go through SqlLiteral.Escape before being placed between
 * single quotes. Condition arguments are SQL fragments appended verbatim to a WHERE clause.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Common;

namespace DataAccess
{
    /// <summary>
    /// Escapes values that are written into SQL text as quoted literals.
    /// </summary>
    internal static class SqlLiteral
    {
        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal; for
        /// example, O'Neil becomes O''Neil. A null input returns null, and string concatenation
        /// then treats it as empty, giving ''.
        /// </summary>
        internal static string Escape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }

    /// <summary>
    /// Summary description for BranchAcDB.
    /// </summary>
    public class BranchAcDB
    {
        /// <summary>
        /// Saves one sub-account and its AcExtra row in one transaction and returns true once
        /// Commit succeeds. It never returns false: a failed duplicate check or any database error
        /// leaves as an exception, and Commit is not reached.
        /// </summary>
        public bool post(SubAccountDS subAccountDS, EntryEnum entry)
        {

            DataBase db = new DataBase();
            // Starts as null so the finally block can tell whether BeginTransaction was ever
            // reached.
            System.Data.IDbTransaction tran = null;
            try
            {

                AccountDB ac = new AccountDB();
                NomastDB nm = new NomastDB();
                // Uses the first Acmast row as the account being saved, so the table must hold at
                // least one row or indexing throws.
                DataRow drAc = subAccountDS.Tables["Acmast"].Rows[0];


                using (IDbConnection cnn = db.GetConnection())
                {
                    tran = cnn.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);


                    // For a new entry, the number is created inside the transaction and turned
                    // into an id using the row's AcParentId. The id must be set here, before the
                    // duplicate check and before FillLink, which both read this row.
                    if (entry == EntryEnum.New)
                    {
                        Common.Model.Number newId = nm.createNewAccountNumber(drAc, tran, db);
                        drAc["AcmastId"] = nm.getIdForSubAccount(newId, subAccountDS.Tables["Acmast"].Rows[0]["AcParentId"].ToString());
                    }
                    // Runs for both new and edited entries. A false result aborts with a plain
                    // Exception before anything is written.
                    if (nm.validateDuplicateAccountNumber(drAc, entry, tran, db) == false)
                    {
                        throw new Exception("DUPLICATE NUMBER");
                    }
                    // Keyed on AcmastId, so it must follow the id assignment above. It receives
                    // the entry date supplied by the DataBase helper.
                    Utility.FillLink(subAccountDS, "Acmast", "AcmastId", db.GetEntrydt());

                    // Copies the master id into the first AcExtra row so that row links to the
                    // account. AcExtra must therefore already contain a row.
                    subAccountDS.Tables["AcExtra"].Rows[0]["AcSubBaseId"] = drAc["AcmastId"];
                    // The four helper calls run in this order on the same transaction: prepare the
                    // data set for the entry kind, track the change, write the rows, then copy the
                    // data for HO.
                    db.prepareDsForUpdation(subAccountDS, "Acmast", entry);
                    db.TrackUpdate(subAccountDS, entry, tran, "Acmast", "AcMastId");
                    db.UpdateDataset(subAccountDS, entry, tran, "AcMast", "AcMastId");
                    db.UpdateDataForHO(subAccountDS, entry, tran, "AcMast", "AcMastId");
                    tran.Commit();
                    return true;
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs after the using block has already disposed the connection. A transaction
                // that reached Commit is finished by then.
                if (tran != null) tran.Dispose();
            }


        }

        /// <summary>
        /// Loads the data set's rows whose AcMastId matches acMastID through the helper, on a
        /// connection that is disposed afterward.
        /// </summary>
        public void fillByID(SubAccountDS subAccountDS, string acMastID)
        {
            DataBase db = new DataBase();
            using (IDbConnection cnn = db.GetConnection())
            {
                db.FillDatasetByID(subAccountDS, cnn, "AcMastId", acMastID);
            }

        }

        /// <summary>
        /// Returns AcSub rows whose AcActId is '#BRDIV' and that also match the caller's condition,
        /// sorted by PFIX, VCNO, SFIX. The condition follows a literal AND, so it must be a
        /// complete predicate; an empty string would leave AND directly before ORDER BY.
        /// </summary>
        public DataSet getBranchSubAcList(string filterConditions)
        {
            // Settings.dbNoLockString is placed directly after the table name, here and in the
            // other queries, so whatever it holds must be valid SQL in that position.
            string subAccountQuery = "SELECT AcMastId, Account, AcParentId, Vcno, Name " +
                " FROM AcSub  " + Settings.dbNoLockString + " WHERE AcActId = '#BRDIV' AND " + filterConditions +
                " ORDER BY PFIX,VCNO,SFIX";
            DataSet dS;
            DataBase db = new DataBase();
            using (IDbConnection cnn = db.GetConnection())
            {
                dS = db.ExecuteDataset(cnn, CommandType.Text, subAccountQuery);
            }
            return dS;
        }

        /// <summary>
        /// The caller supplies the whole WHERE predicate. HomeLocId is returned under the name
        /// BranchLocId, and rows are ordered like the branch list above.
        /// </summary>
        public DataSet getBranchSubAccounts(string filterCondition)
        {
            string subAccountQuery = "SELECT AcMastId,LocId,AcParentId,HomeLocId As BranchLocId  FROM AcSub  " +
                                     Settings.dbNoLockString + " WHERE " + filterCondition + " ORDER BY Pfix,Vcno,Sfix";
            DataSet dS;
            DataBase db = new DataBase();
            using (IDbConnection cnn = db.GetConnection())
            {
                dS = db.ExecuteDataset(cnn, CommandType.Text, subAccountQuery);
            }
            return dS;
        }

        /// <summary>
        /// Lists OrgMast rows whose R and T are both 0, ordered by OrgName, with the id, name and
        /// code columns.
        /// </summary>
        public DataSet getBankList()
        {
            DataBase db = new DataBase();
            string query = "SELECT OrgMastId,OrgName,OrgCode FROM OrgMast " + Common.Settings.dbNoLockString +
                           " WHERE (R = 0)   and (t =0 ) order by Orgname";
            DataSet dSet;
            using (IDbConnection cnn = db.GetConnection())
            {
                dSet = db.ExecuteDataset(cnn, CommandType.Text, query);
            }
            return dSet;
        }

        /// <summary>
        /// Lists OrgbrMast rows with R and T equal to 0 that also match the caller's predicate,
        /// which follows AND. Results are ordered by BrName.
        /// </summary>
        public DataSet getBankBranchListByCondi(string filterCondiString)
        {
            string bankBranchQuery = "SELECT OrgBrMastId,BrName,BrCode FROM OrgbrMast " +
                Settings.dbNoLockString +
                " WHERE OrgbrMast.R=0 AND OrgbrMast.T=0  AND " + filterCondiString + " ORDER BY BrName";
            DataSet dS;
            DataBase db = new DataBase();
            using (IDbConnection cnn = db.GetConnection())
            {
                dS = db.ExecuteDataset(cnn, CommandType.Text, bankBranchQuery);
            }
            return dS;
        }


    }

    /// <summary>
    /// Summary description for CalcTmpDB.
    /// </summary>
    public class CalcTmpDB
    {
        /// <summary>
        /// Saves a calculation template with the standard prepare, track, write and HO sequence.
        /// Any failure is wrapped in a DALException that carries the message, the original
        /// exception and the data set being saved.
        /// </summary>
        public bool post(CalcTmpDS calcTmpDS, EntryEnum entry)
        {
            DataBase db = new DataBase();
            System.Data.IDbTransaction tran = null;
            try
            {
                using (IDbConnection cnn = db.GetConnection())
                {
                    tran = cnn.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
                    db.prepareDsForUpdation(calcTmpDS, "CalcTmpM", entry);
                    //Posting to FactTable starts here 
                    db.TrackUpdate(calcTmpDS, entry, tran, "CalcTmpM", "CalcTmpMId");
                    db.UpdateDataset(calcTmpDS, entry, tran, "CalcTmpM", "CalcTmpMId");
                    //Posting to FactTable ends here 
                    //Posting to VPNGenTables starts here 
                    db.UpdateDataForHO(calcTmpDS, entry, tran, "CalcTmpM", "CalcTmpMId");
                    //Posting to VPNGenTables ends here 
                    tran.Commit();
                    return true;
                }

            }
            catch (Exception ex)
            {
                throw new Common.DALException("Updataion failure", ex, calcTmpDS);
            }
            finally
            {
                if (tran != null) tran.Dispose();
            }
        }

        /// <summary>
        /// Fills calcTmpDS with the rows keyed by CalcTmpMId through the shared helper.
        /// </summary>
        public void fillByID(CalcTmpDS calcTmpDS, string calcTmpMId)
        {
            DataBase db = new DataBase();
            using (IDbConnection cnn = db.GetConnection())
            {
                db.FillDatasetByID(calcTmpDS, cnn, "CalcTmpMId", calcTmpMId);
            }
        }

        /// <summary>
        /// Returns every column of the CalcTmpM row with this id and R equal to 0. The id is
        /// escaped and quoted, and no dbNoLockString is added to this query.
        /// </summary>
        public DataSet getentityproperty(string calcTmpMId)
        {
            string dsString = "SELECT CalcTmpM.* FROM CalcTmpM "+
                "WHERE (CalcTmpM.R = 0) AND  CalcTmpM.CalcTmpMId='" + SqlLiteral.Escape(calcTmpMId) + "'";
            DataSet dS;
            DataBase db = new DataBase();
            using (IDbConnection cnn = db.GetConnection())
            {
                dS = db.ExecuteDataset(cnn, CommandType.Text, dsString);
            }
            return dS;
        }



        /// <summary>
        /// Lists templates with R equal to 0 that match the caller's predicate, highest TNO first.
        /// </summary>
        public DataSet getCalcTmpMList(string paraCondiString)
        {
            string calcTmpMQuery = "SELECT CalcTmpMId,Dt,TmpName,UN,T FROM CalcTmpM " +
                Settings.dbNoLockString + " WHERE CalcTmpM.R = 0 AND " + paraCondiString + " ORDER BY CalcTmpM.TNO DESC";
            DataSet dS;
            DataBase db = new DataBase();
            using (IDbConnection cnn = db.GetConnection())
            {
                dS = db.ExecuteDataset(cnn, CommandType.Text, calcTmpMQuery);
            }
            return dS;
        }

        /// <summary>
        /// Returns the id and name of every template whose R and T are both 0, alphabetically by
        /// TmpName, for use as a pick list.
        /// </summary>
        public DataSet getCalcTmps()
        {
            string calcTmpsQuery = "SELECT CalcTmpMId,TmpName FROM CalcTmpM " + Common.Settings.dbNoLockString + " WHERE CalcTmpM.R = 0 AND CalcTmpM.T = 0 ORDER BY CalcTmpM.TmpName";
            DataSet dS;
            DataBase db = new DataBase();
            using (IDbConnection cnn = db.GetConnection())
            {
                dS = db.ExecuteDataset(cnn, CommandType.Text, calcTmpsQuery);
            }
            return dS;
        }





        /// <summary>
        /// Returns a template's detail lines with R equal to 0, ordered by PrintOrder. Because this
        /// is an inner join, a template with no such detail rows returns an empty table rather than
        /// a header-only row.
        /// </summary>
        public DataSet getCalcTmpByID(string calcTmpID)
        {
            string calcTmpDtlQuery = "SELECT CalcTmpM.CalcTmpMID, CalcTmpD.CalcTmpDID, CalcTmpD.Calctype, " +
                "CalcTmpD.PrcntRate, CalcTmpD.Amount,  CalcTmpD.PrdSlabTrId, CalcTmpD.AmountType, " +
                "CalcTmpD.AcmastId,CalcTmpD.PrintOrder " +
                "FROM CalcTmpM INNER JOIN  CalcTmpD ON CalcTmpM.CalcTmpMID = CalcTmpD.CalcTmpMId " +
                "WHERE CalcTmpD.R = 0  AND CalcTmpM.CalcTmpMId ='" + SqlLiteral.Escape(calcTmpID) +
                "' ORDER BY CalcTmpD.PRINTORDER";
            DataSet dS;
            DataBase db = new DataBase();
            using (IDbConnection cnn = db.GetConnection())
            {
                dS = db.ExecuteDataset(cnn, CommandType.Text, calcTmpDtlQuery);
            }
            return dS;
        }
    }

    /// <summary>
    /// Summary description for CancelRuleDB.
    /// </summary>
    public class CancelRuleDB
    {

        /// <summary>
        /// Saves edits to a caller-named fact table, then runs updtString as raw SQL in the same
        /// transaction. When a Billmast table is present with VoFormType 1, it also unlinks and
        /// reopens the AcMast rows pointing at that bill and sends them for HO. The method always
        /// posts as Edit. Unlike the other post methods, prepareDsForUpdation runs before the
        /// transaction begins.
        /// </summary>
        public bool post(DataSet baseTempDS, string baseTempFactTblName, string baseTempFactTblFieldName, string updtString)
        {
            DataSet dataForHODS = new DataSet();
            DataBase db = new DataBase();
            System.Data.IDbConnection cnn = db.GetConnection();
            try
            {
                // Tables[name] matches case-insensitively when exactly one table fits, so
                // TableName yields that table's actual name.
                db.prepareDsForUpdation(baseTempDS, baseTempDS.Tables[baseTempFactTblName].TableName, EntryEnum.Edit);
                System.Data.IDbTransaction tran = cnn.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
                db.TrackUpdate(baseTempDS, EntryEnum.Edit, tran, baseTempFactTblName, baseTempFactTblFieldName);
                db.UpdateDataset(baseTempDS, EntryEnum.Edit, tran, baseTempFactTblName, baseTempFactTblFieldName);
                db.UpdateDataForHO(baseTempDS, EntryEnum.Edit, tran, baseTempFactTblName, baseTempFactTblFieldName);
                db.ExecuteNonQuery(tran, CommandType.Text, updtString);
                if (baseTempDS.Tables.Contains("Billmast"))
                {
                    // The first Billmast row must exist and VoFormType must parse as an int. A
                    // DBNull value becomes an empty string, and int.Parse then throws a
                    // FormatException.
                    if (int.Parse(baseTempDS.Tables["Billmast"].Rows[0]["VoFormType"].ToString()) == 1)
                    {
                        // The cleaned Edt string is written into the update below as a quoted
                        // literal and also passed to the HO fill.
                        string strEDt= Utility.CleanDateTime(baseTempDS.Tables["Billmast"].Rows[0]["EdT"].ToString());
                        // Reuses the updtString parameter, whose earlier statement has already
                        // run. Matching rows get BillMastId cleared, IsClosed set to 0 and Edt
                        // stamped.
                        updtString = "UPDATE AcMast SET BillMastId = null,IsClosed = 0,  Edt ='" +strEDt +
                                     "' WHERE AcMast.BillmastId = '" + baseTempDS.Tables["Billmast"].Rows[0]["BillmastId"] + "'";
                        db.ExecuteNonQuery(tran, CommandType.Text, updtString);
                        // Hands the helper the AcMast table name, the Edt value just written and
                        // the open transaction. The filled data set is then posted for HO as
                        // AcMast edits keyed on AcMastId.
                        fillDSForHO(dataForHODS, "AcMast", strEDt, tran);
                        db.UpdateDataForHO(dataForHODS, EntryEnum.Edit, tran, "AcMast", "AcMastId");
                    }
                }
                // This try guards only Commit: a failed commit is rolled back and rethrown, and
                // the transaction is disposed either way.
                try
                {
                    tran.Commit();
                    return true;
                }
                catch (Exception ex)
                {
                    tran.Rollback();
                    throw ex;
                }
                finally
                {
                    tran.Dispose();
                }
            }
            finally
            {
                // The connection was opened outside any using block, so this outer finally
                // releases it on every path.
                if (cnn != null)
                    cnn.Dispose();
            }

        }

        /// <summary>
        /// Delegates to VPN_HelperDB, passing the caller's data set, table name, Edt string and
        /// transaction unchanged.
        /// </summary>
        private void fillDSForHO(DataSet dataForHoDS, string strTable, string strEDt, IDbTransaction tran)
        {
            VPN_HelperDB helperDB = new VPN_HelperDB();
            helperDB.fillDSForHO(dataForHoDS, strTable, strEDt, tran);
        }

        /// <summary>
        /// Lists canceled bills that match the caller's full WHERE predicate, newest edt first.
        /// Inner joins to MenuItem and VoucherBillType, each limited to rows with T and R equal to
        /// 0, drop any bill whose menu item or bill type has no such row. A missing bill type name
        /// comes back as a single space.
        /// </summary>
        public DataSet getCancelTranMastlst(string strCondi)
        {
            DataBase db = new DataBase();
            DataSet cancelTranMastDS;
            string getCancelTranMastQuery = "SELECT CanceledBillMast.BillmastId,CanceledBillMast.Dt,CanceledBillMast.edt, CanceledBillMast.BillNo,"
                + "CanceledBillMast.VcTypeSubId,ISNULL(VoucherBillType.Name,' ') AS VcTypeSubName, CanceledBillMast.un,CanceledBillMast.uid, "
                + "CanceledBillMast.mid,CanceledBillMast.TotCr,CanceledBillMast.UCID, CanceledBillMast.LocId,MenuItem.MenuName,MenuItem.parentID,"
                + "MenuItem.FormID, MenuItem.AuthenticationModule FROM CanceledBillMast  " + Common.Settings.dbNoLockString + "  INNER JOIN  MenuItem  "
                + Common.Settings.dbNoLockString + "  ON CanceledBillMast.mid = MenuItem.MenuItemID AND MenuItem.T=0 AND MenuItem.R=0 INNER JOIN VoucherBillType  "
                + Common.Settings.dbNoLockString + "  ON CanceledBillMast.VcTypeSubId = VoucherBillType.VoucherbilltypeId AND VoucherBillType.R=0 AND "
                + "VoucherBillType.T=0 WHERE " + strCondi + " ORDER BY CanceledBillMast.edt DESC";
            System.Data.IDbConnection cnn = db.GetConnection();
            try
            {

                cancelTranMastDS = db.ExecuteDataset(cnn, CommandType.Text, getCancelTranMastQuery);
                return cancelTranMastDS;
            }
            finally
            {
                if (cnn != null)
                    cnn.Dispose();
            }
        }

        /// <summary>
        /// Same shape as the canceled-bill list, but reads DeletedBillMast and also returns the
        /// DelAppUserName and DelFullName columns.
        /// </summary>
        public DataSet getDeletedTranMastlst(string strCondi)
        {
            DataBase db = new DataBase();
            DataSet deletedTranMastDS;
            string getDeletedTranMastQuery = "SELECT DeletedBillMast.BillmastId,DeletedBillMast.Dt,DeletedBillMast.edt, DeletedBillMast.BillNo,"
                + "DeletedBillMast.VcTypeSubId,ISNULL(VoucherBillType.Name,' ') AS VcTypeSubName, DeletedBillMast.un,DeletedBillMast.uid, "
                + "DeletedBillMast.mid,DeletedBillMast.TotCr,DeletedBillMast.UCID, DeletedBillMast.LocId,MenuItem.MenuName,MenuItem.parentID,"
                + "MenuItem.FormID, MenuItem.AuthenticationModule, DeletedBillMast.DelAppUserName,DeletedBillMast.DelFullName  FROM DeletedBillMast  " + Common.Settings.dbNoLockString + "  INNER JOIN  MenuItem  "
                + Common.Settings.dbNoLockString + "  ON DeletedBillMast.mid = MenuItem.MenuItemID AND MenuItem.T=0 AND MenuItem.R=0 INNER JOIN VoucherBillType  "
                + Common.Settings.dbNoLockString + "  ON DeletedBillMast.VcTypeSubId = VoucherBillType.VoucherbilltypeId AND VoucherBillType.R=0 AND "
                + "VoucherBillType.T=0 WHERE " + strCondi + " ORDER BY DeletedBillMast.edt DESC";
            System.Data.IDbConnection cnn = db.GetConnection();
            try
            {
                deletedTranMastDS = db.ExecuteDataset(cnn, CommandType.Text, getDeletedTranMastQuery);
                return deletedTranMastDS;
            }
            finally
            {
                if (cnn != null)
                    cnn.Dispose();
            }
        }


        /// <summary>
        /// Returns the live cancel rules for a fact id. The left join keeps rules whose ReasonId
        /// has no AllMast row; for those, CancelRuleName is null.
        /// </summary>
        public DataSet getByFactID(string factID)
        {
            string cancelRuleDtl = "SELECT CancelRule.CancelRuleID, CancelRule.Reason, CancelRule.ReasonId, " +
                "AllMast.Name AS CancelRuleName " +
                " FROM CancelRule " + Common.Settings.dbNoLockString +
                " LEFT OUTER JOIN AllMast "+Common.Settings.dbNoLockString+
                " ON CancelRule.ReasonId = AllMast.AllMastId "+
                " WHERE CancelRule.R = 0 AND CancelRule.T = 0 AND CancelRule.FactId ='" + SqlLiteral.Escape(factID) + "'";
            DataSet dS;
            DataBase db = new DataBase();
            using (IDbConnection cnn = db.GetConnection())
            {
                dS = db.ExecuteDataset(cnn, CommandType.Text, cancelRuleDtl);
            }
            return dS;
        }
    }
    /// <summary>
    /// Summary description for CheckAliasNameDB.
    /// </summary>
    public class CheckAliasNameDB
    {
        /// <summary>
        /// Returns all fieldlist columns for rows whose Name equals the given field name, with no R
        /// filter.
        /// </summary>
        public DataSet getByFieldName(string strFieldName)
        {
            DataSet dS;
            DataBase db = new DataBase();
            string strGetAliasNameFieldQry = "SELECT * from fieldlist where Name ='" + SqlLiteral.Escape(strFieldName) + "'";
            using (IDbConnection cnn = db.GetConnection())
            {
                dS = db.ExecuteDataset(cnn, CommandType.Text, strGetAliasNameFieldQry);
            }
            return dS;
        }

        /// <summary>
        /// Returns frnkeyref rows for this foreign key whose originalfield differs from
        /// strOrgnlField. Rows with a null originalfield are excluded as well, because a comparison
        /// with NULL is not true.
        /// </summary>
        public DataSet getFromFrnKeyRef(string strFieldName, string strOrgnlField)
        {
            DataSet dS;
            DataBase db = new DataBase();
            string strGetFNFromFrnKeyRef = "SELECT * from frnkeyref where frnkeyref.foreignkey = '" + SqlLiteral.Escape(strFieldName) + "' and (originalfield <> '" + SqlLiteral.Escape(strOrgnlField) + "')";
            System.Data.IDbConnection cnn = db.GetConnection();
            try
            {
                dS = db.ExecuteDataset(cnn, CommandType.Text, strGetFNFromFrnKeyRef);
            }
            finally
            {
                if (cnn != null)
                    cnn.Dispose();
            }
            return dS;
        }

        /// <summary>
        /// Inserts one frnkeyref row and stamps locid with the head-office location from Settings.
        /// It returns true after Commit, and any database error propagates to the caller.
        /// </summary>
        public bool insert(string tblId, string TblName, string ForeignKey, string OriginalTbl, string originalfield)
        {
            System.Data.IDbTransaction tran = null;
            DataBase db = new DataBase();
            string stSql = "INSERT INTO frnkeyref (frnkeyRefId,TblName,ForeignKey,OriginalTbl,originalfield,locid) " +
                " VALUES ('" + SqlLiteral.Escape(tblId) + "','" + SqlLiteral.Escape(TblName) + "','" + SqlLiteral.Escape(ForeignKey) + "','" + SqlLiteral.Escape(OriginalTbl) + "','" + SqlLiteral.Escape(originalfield) + "','" + Common.Settings.companyInfo.hoLocID + "')";
            System.Data.IDbConnection cnn = db.GetConnection();
            try
            {
                tran = cnn.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
                db.ExecuteNonQuery(tran, CommandType.Text, stSql);
                tran.Commit();
                return true;
            }
            finally
            {
                if (cnn != null)
                    cnn.Dispose();
            }
        }

        /// <summary>
        /// Sets originalfield on the row with this id and returns true after Commit. The
        /// affected-row count is not checked, so a missing id also yields true.
        /// </summary>
        public bool update(string tblId, string stroriginalfield)
        {
            System.Data.IDbTransaction tran = null;
            DataBase db = new DataBase();
            string stSql = "update frnkeyref "
                         + " set originalfield =  '" + SqlLiteral.Escape(stroriginalfield) + "'"
                         + " where frnkeyrefid = '" + SqlLiteral.Escape(tblId) + "'";
            System.Data.IDbConnection cnn = db.GetConnection();
            try
            {
                tran = cnn.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
                db.ExecuteNonQuery(tran, CommandType.Text, stSql);
                tran.Commit();
                return true;
            }
            finally
            {
                if (cnn != null)
                    cnn.Dispose();
            }
        }

        /// <summary>
        /// Returns the table, foreign key and original table and field for every frnkeyref row with
        /// r equal to 0 that uses this foreign key, ordered by TblName.
        /// </summary>
        public DataSet getAliasNameDepencency(string strFieldName)
        {
            DataSet dS;
            DataBase db = new DataBase();
            string strGetAliasNameDepncyQry = "select TblName,ForeignKey,OriginalTbl,originalfield from frnkeyref where r = 0 and ForeignKey = '" + SqlLiteral.Escape(strFieldName) + "' order by TblName";
            using (IDbConnection cnn = db.GetConnection())
            {
                dS = db.ExecuteDataset(cnn, CommandType.Text, strGetAliasNameDepncyQry);
            }
            return dS;
        }

        /// <summary>
        /// ExecuteScalar gives the first column of the first matching row. No row produces null,
        /// which returns a single space; a NULL column produces DBNull, whose ToString is an empty
        /// string.
        /// </summary>
        public string getOriginalFieldName(string strFieldName)
        {
            object result;
            string strGetOriginalFieldName;
            DataBase db = new DataBase();
            strGetOriginalFieldName = "select Originalfield from frnkeyref where r = 0 and ForeignKey = '" + SqlLiteral.Escape(strFieldName) + "' ";
            using (IDbConnection cnn = db.GetConnection())
            {
                result = db.ExecuteScalar(cnn, CommandType.Text, strGetOriginalFieldName);
            }
            return result == null ? " " : result.ToString();
        }

        /// <summary>
        /// Returns fieldlist rows with this name whose tbltype is not 'S'. The second column is
        /// name, returned under the alias tbltype.
        /// </summary>
        public DataSet getSelfNameDep(string strFieldName)
        {
            DataSet dS;
            string strGetSlfDtls;
            DataBase db = new DataBase();
            strGetSlfDtls = "select tblname ,name tbltype from fieldlist where tbltype<>'S' and name = '" + SqlLiteral.Escape(strFieldName) + "' order by name";
            using (IDbConnection cnn = db.GetConnection())
            {
                dS = db.ExecuteDataset(cnn, CommandType.Text, strGetSlfDtls);
            }
            return dS;
        }

        /// <summary>
        /// Returns each distinct OriginalTbl that references this foreign key among rows with r
        /// equal to 0.
        /// </summary>
        public DataSet getGrpByAliasNameDep(string strFieldName)
        {
            DataSet dS;
            string strGetGrpDtls;
            DataBase db = new DataBase();
            strGetGrpDtls = "select distinct(OriginalTbl)  from frnkeyref where r = 0 and ForeignKey = '" + SqlLiteral.Escape(strFieldName) + "' ";
            using (IDbConnection cnn = db.GetConnection())
            {
                dS = db.ExecuteDataset(cnn, CommandType.Text, strGetGrpDtls);
            }
            return dS;
        }



        /// <summary>
        /// Looks for a frnkeyref row whose originalfield differs from the field itself, meaning the
        /// field is used as an alias. It returns an empty string when there is no such row, unlike
        /// getOriginalFieldName, which returns a space.
        /// </summary>
        public string CheckAliasField(string strFieldName)
        {
            string strGetAliasName;
            object result;
            DataBase db = new DataBase();
            strGetAliasName = "select originalfield from "
                + " frnkeyref where r = 0 and foreignkey = '" + SqlLiteral.Escape(strFieldName) + "' "
                + " and originalfield <>'" + SqlLiteral.Escape(strFieldName) + "' ";
            System.Data.IDbConnection cnn = db.GetConnection();
            try
            {
                result = db.ExecuteScalar(cnn, CommandType.Text, strGetAliasName);
            }
            finally
            {
                if (cnn != null)
                    cnn.Dispose();
            }
            return result == null ? string.Empty : result.ToString();
        }

        /// <summary>
        /// Exact match on table, foreign key and original field, returning all columns and
        /// including rows of any R value.
        /// </summary>
        public DataSet GetForignKeyTbl(string strTblName, string strFieldName, string strOriginalField)
        {
            string strqry;
            DataSet dS;
            DataBase db = new DataBase();

            strqry = "SELECT * FROM FRNKEYREF WHERE TBLNAME = '" + SqlLiteral.Escape(strTblName) + "' AND FOREIGNKEY = '" + SqlLiteral.Escape(strFieldName) + "' AND ORIGINALFIELD = '" + SqlLiteral.Escape(strOriginalField) + "'";
            System.Data.IDbConnection cnn = db.GetConnection();
            try
            {
                dS = db.ExecuteDataset(cnn, CommandType.Text, strqry);
            }
            finally
            {
                if (cnn != null)
                    cnn.Dispose();
            }
            return dS;
        }

        /// <summary>
        /// Same as GetForignKeyTbl but matched only on table and foreign key, so it can return
        /// several rows.
        /// </summary>
        public DataSet GetForignKey(string strTblName, string strFieldName)
        {
            string strqry;
            DataSet dS;
            DataBase db = new DataBase();

            strqry = "SELECT * FROM FRNKEYREF WHERE TBLNAME = '" + SqlLiteral.Escape(strTblName) + "' AND FOREIGNKEY = '" + SqlLiteral.Escape(strFieldName) + "'";
            System.Data.IDbConnection cnn = db.GetConnection();
            try
            {
                dS = db.ExecuteDataset(cnn, CommandType.Text, strqry);
            }
            finally
            {
                if (cnn != null)
                    cnn.Dispose();
            }
            return dS;
        }


        /// <summary>
        /// Returns the fieldlist rows of user tables ('U') that have this table name and field
        /// name. An empty table means the field is not listed.
        /// </summary>
        public DataSet GetFieldExist(string strTblName, string strFieldName)
        {
            string strqry;
            DataSet dS;
            DataBase db = new DataBase();
            strqry = "select * from fieldlist where tbltype ='U' and  tblname= '" + SqlLiteral.Escape(strTblName) + "' and  name  = '" + SqlLiteral.Escape(strFieldName) + "'";
            System.Data.IDbConnection cnn = db.GetConnection();
            try
            {
                dS = db.ExecuteDataset(cnn, CommandType.Text, strqry);

            }
            finally
            {
                if (cnn != null)
                    cnn.Dispose();
            }
            return dS;
        }

        /// <summary>
        /// The second condition compares two literals, strTblName plus "id" against strFieldName,
        /// inside SQL under the database collation. For table Acmast and field Acmastid it is true
        /// and fieldlist rows named Acmastid return. For any other field it is false and the result
        /// is empty.
        /// </summary>
        public DataSet isforprimaryid(string strTblName, string strFieldName)
        {
            string strqry;
            DataSet dS;
            DataBase db = new DataBase();

            strqry = "Select * from fieldlist where tbltype='U' and name = '" + SqlLiteral.Escape(strFieldName) + "' and '" + SqlLiteral.Escape(strTblName) + "id'= '" + SqlLiteral.Escape(strFieldName) + "'";
            System.Data.IDbConnection cnn = db.GetConnection();
            try
            {
                dS = db.ExecuteDataset(cnn, CommandType.Text, strqry);
            }
            finally
            {
                if (cnn != null)
                    cnn.Dispose();
            }
            return dS;
        }

    }
    /// <summary>
    /// Summary description for CommentMastDB.
    /// </summary>
    public class CommentMastDB
    {
        /// <summary>
        /// Saves comment rows with the standard prepare, track, write and HO sequence in one
        /// transaction, returning true after Commit and rethrowing any failure.
        /// </summary>
        public bool post(CommentMastDS commentMastDS, EntryEnum entry)
        {
            DataBase db = new DataBase();
            System.Data.IDbTransaction tran = null;
            try
            {
                using (IDbConnection cnn = db.GetConnection())
                {
                    tran = cnn.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
                    db.prepareDsForUpdation(commentMastDS, "CommentMast", entry);
                    //Posting to FactTable starts here 
                    db.TrackUpdate(commentMastDS, entry, tran, "CommentMast", "CommentMastId");
                    db.UpdateDataset(commentMastDS, entry, tran, "CommentMast", "CommentMastId");
                    //Posting to FactTable ends here 
                    //Posting to VPNGenTables starts here 
                    db.UpdateDataForHO(commentMastDS, entry, tran, "CommentMast", "CommentMastId");
                    //Posting to VPNGenTables ends here 
                    tran.Commit();
                    return true;
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (tran != null) tran.Dispose();
            }
        }

        /// <summary>
        /// Sets the entry-mode flag from billTypeSecurity before any connection opens, then saves
        /// like post but without the TrackUpdate step.
        /// </summary>
        public bool postEntryMode(CommentMastDS commentMastDS, EntryEnum entry, int billTypeSecurity)
        {
            DataBase db = new DataBase();
            System.Data.IDbTransaction tran = null;
            try
            {
                Utility.fillEntryModeFlag(commentMastDS, billTypeSecurity);
                using (IDbConnection cnn = db.GetConnection())
                {
                    tran = cnn.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
                    db.prepareDsForUpdation(commentMastDS, "CommentMast", entry);
                    //Posting to FactTable starts here 
                    db.UpdateDataset(commentMastDS, entry, tran, "CommentMast", "CommentMastId");
                    //Posting to FactTable ends here 
                    //Posting to VPNGenTables starts here 
                    db.UpdateDataForHO(commentMastDS, entry, tran, "CommentMast", "CommentMastId");
                    //Posting to VPNGenTables ends here 
                    tran.Commit();
                    return true;
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (tran != null) tran.Dispose();
            }
        }

        /// <summary>
        /// Fills commentMastDS with the rows keyed by CommentMastId through the shared helper.
        /// </summary>
        public void fillByID(CommentMastDS commentMastDS, string commentMastId)
        {
            DataBase db = new DataBase();
            using (IDbConnection cnn = db.GetConnection())
            {
                db.FillDatasetByID(commentMastDS, cnn, "CommentMastId", commentMastId);
            }
        }

        /// <summary>
        /// Returns all columns of the CommentMast row with this id and R equal to 0.
        /// </summary>
        public DataSet getentityproperty(string commentMastId)
        {
            string dsString = "SELECT CommentMast.* FROM CommentMast "+
                              Common.Settings.dbNoLockString + " WHERE CommentMast.R = 0 AND CommentMast.CommentMastId='" + SqlLiteral.Escape(commentMastId)+"'";
            DataSet dS;
            DataBase db = new DataBase();
            using (IDbConnection cnn = db.GetConnection())
            {
                dS = db.ExecuteDataset(cnn, CommandType.Text, dsString);
            }
            return dS;
        }

        /// <summary>
        /// Lists the live comments attached to one fact-table id, ordered by DT and then TNO, so
        /// comments on the same date keep their TNO order.
        /// </summary>
        public DataSet getCommentList(string factTableId)
        {
            string commentQuery = "SELECT CommentMastId, Dt,Note,UN,FactTableId,LocId,Mid FROM CommentMast " + Common.Settings.dbNoLockString + " WHERE R = 0 AND FactTableId ='" + SqlLiteral.Escape(factTableId) + "' ORDER BY DT,TNO";
            DataSet dS;
            DataBase db = new DataBase();
            using (IDbConnection cnn = db.GetConnection())
            {
                dS = db.ExecuteDataset(cnn, CommandType.Text, commentQuery);
            }
            return dS;
        }
    }
}

/*
 * Reads and writes the data behind final accounts. It posts year-wise datasets in a single
 * transaction and works out the opening profit at a year start. It fetches per-account balances
 * and turnover through database functions, and it builds in-memory account tree tables that
 * callers fill with amounts. Most methods create a DataBase helper, open a connection in a using
 * or try/finally block, bind string parameters and return a DataSet or a scalar read through the
 * private executeScalar helper. A location or section of "#ALL" turns that filter off in the
 * methods that test for it. Several methods append a caller-supplied condi string straight after
 * WHERE, so callers must pass a complete SQL predicate.
 */
using System;

using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Common;

namespace DataAccess
{
    /// <summary>
    /// Holds no state: every method builds its own DataBase helper and connection, so an instance
    /// can be created for each call.
    /// </summary>
    public class FinalAcDB
    {


        public FinalAcDB() { }

        #region updation

        #region post
        /// <summary>
        /// Saves a posted dataset and returns true. It never returns false, because any failure is
        /// rethrown as a DALException that carries the original exception and the dataset.
        /// </summary>
        public bool post(DataSet ds, EntryEnum entry)
        {
            try
            {
                //Entering the main tables in this function
                DataBase dbHelp = new DataBase();
                //A query transaction is started and continues until commit or rollback

                dbHelp.prepareDsForUpdation(ds, entry, dbHelp.GetEntrydt(), string.Empty);
                // The dataset is prepared with the entry date from GetEntrydt before any
                // connection is opened. The connection and transaction are then disposed together,
                // and disposing an uncommitted transaction rolls it back, so an exception in
                // either update below leaves nothing committed.
                using (IDbConnection mainconnection = dbHelp.GetConnection())
                using (IDbTransaction transaction = mainconnection.BeginTransaction(IsolationLevel.ReadCommitted))
                {
                    dbHelp.UpdateDataset(ds, entry, transaction);
                    // UpdateDataForHO runs in the same transaction as UpdateDataset, for table
                    // ywise and key column ywiseId, so the two writes commit together or not at
                    // all.
                    dbHelp.UpdateDataForHO(ds, entry, transaction, "ywise", "ywiseId");

                    transaction.Commit();
                }

                return true;
            }

            catch (Exception e)
            {
                throw new DALException(e.Message + " [Updatefailure]", e, ds);
            }
        }
        #endregion post

        #endregion



        #region cash account and bank book

        /// <summary>
        /// Returns the opening net profit at a year start as credits minus debits on one account id
        /// fixed in the query. For example, credits of 500 and debits of 200 give 300, and debits
        /// larger than credits give a negative figure.
        /// </summary>
        public decimal opNetProfitAtYearStart(string yearStartDate, string strLocID, string strSecID, string strBookBeginDt)
        {

            // Starting from 1=1 lets each optional filter be appended with AND, whatever mix of
            // location and section is chosen. With only the section set, the condition becomes 1=1
            // AND SecId =@secId.
            string locIdCondi = "1=1";
            if (strLocID != "#ALL")
            {
                locIdCondi = "LocId =@locId";
            }
            if (strSecID != "#ALL")
            {
                locIdCondi = locIdCondi + " AND SecId =@secId";
            }
            // strBookBeginDt must parse as a date or DateTime.Parse throws. For a single location
            // its value is replaced by that location's own book beginning date from LocDB.
            DateTime bookStartDt = DateTime.Parse(strBookBeginDt);

            if (strLocID != "#ALL")
            {
                LocDB ObjLocDB = new LocDB();
                string bookStart = Utility.CleanDate(ObjLocDB.getBookBeginingDateByLocID(strLocID));
                bookStartDt = DateTime.Parse(bookStart);
            }

            string query;
            string dtValue;
            // For a single location whose year starts on or before its book beginning date, the
            // figure is summed from vouchers dated strictly before the year start. In every other
            // case it is read from the ywise row dated on the day before the year start.
            if (strLocID != "#ALL" && DateTime.Parse(yearStartDate) <= bookStartDt)
            {
                //sum(cr)-sum(dr) implies credit is taken as surplus, dr as deficit
                dtValue = Utility.CleanDate(yearStartDate);
                query = " select sum(cr)-sum(dr) from voucher where r=0 and t=0 and  acmastid='#ACMASPANDLAC' and dt<@dt AND " + locIdCondi;
            }
            else
            {
                DateTime ysDate = DateTime.Parse(Utility.CleanDate(yearStartDate));
                // Stepping back one day means the query matches the ywise row dated exactly one
                // day before yearStartDate, so a year starting on the first of a month reads the
                // row for the last day of the month before.
                ysDate = ysDate.AddDays(-1);
                dtValue = Utility.CleanDate(ysDate.ToString());
                query = " select sum(cr)-sum(dr) from ywise where r=0 and t=0 and  acmastid='#ACMASPANDLAC' and dt=@dt AND " + locIdCondi;
            }
            DataBase db = new DataBase();
            object profitValue;
            using (IDbConnection conn = db.GetConnection())
            {
                DbCommand cmd = db.getSqlStringCommand(query);
                // @dt is always bound, while @locId and @secId are bound only when their clauses
                // were added above, which keeps the placeholders and parameters matched.
                db.addInParameter(cmd, "@dt", DbType.String, dtValue);
                if (strLocID != "#ALL")
                {
                    db.addInParameter(cmd, "@locId", DbType.String, strLocID);
                }
                if (strSecID != "#ALL")
                {
                    db.addInParameter(cmd, "@secId", DbType.String, strSecID);
                }
                // A NULL sum, as when no rows match, comes back as DBNull, and its ToString is an
                // empty string.
                profitValue = executeScalar(db, conn, cmd).ToString();
            }
            // An empty result gives 0. Any other text must parse as a decimal.
            return (profitValue == null || profitValue.ToString() == string.Empty) ? 0 : decimal.Parse(profitValue.ToString());


        }

        /// <summary>
        /// Returns the start date of the financial period whose start and end enclose the given
        /// date, as text, or an empty string when no period matches. If several periods match, only
        /// the first row returned is used.
        /// </summary>
        public string getYearstartDt(string date)
        {
            string query = " select yearstartdt from finperiod where yearstartdt<=@date and yearenddt>=@date";
            DataBase db = new DataBase();
            string result = string.Empty;
            IDbConnection conn = db.GetConnection();
            try
            {
                DbCommand cmd = db.getSqlStringCommand(query);
                db.addInParameter(cmd, "@date", DbType.String, date);
                object obj = executeScalar(db, conn, cmd);
                result = obj == null ? string.Empty : obj.ToString();
            }
            finally
            {
                if (conn != null) conn.Dispose();
            }
            return result;
        }

        #endregion

        /// <summary>
        /// Reads a single value through ExecuteDataset: the first column of the first row, or null
        /// when there is no table or no row. A database NULL in that cell comes back as
        /// DBNull.Value rather than null, so callers test for both.
        /// </summary>
        private static object executeScalar(DataBase db, IDbConnection conn, DbCommand cmd)
        {
            DataSet ds = db.ExecuteDataset(conn, cmd);
            if (ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0) return null;
            return ds.Tables[0].Rows[0][0];
        }


        /// <summary>
        /// Uses the current location's year start from Settings as the start of the financial year.
        /// </summary>
        public DataSet acBalance(string condi, string asonDate, string strLocID, string strSecID)
        {
            return acBalance(condi, asonDate, strLocID, strSecID, Settings.locationInfo.yearStartDt);
        }


        /// <summary>
        /// Returns one row per account matching condi. Each row's balance is computed in the
        /// database by the AcClBal function, whose name carries the Settings.dbFuncPfix prefix, for
        /// the as-on date, year start, location and section. The left join keeps accounts that have
        /// no matching refacmastid node, and their isclosed is null.
        /// </summary>
        public DataSet acBalance(string condi, string asonDate, string strLocID, string strSecID, string finYearStart)
        {
            string strQry = "SELECT account.acmastid,"
                            + (Settings.dbFuncPfix + "AcClBal(  account.acmastid ,@asonDate,@finYearStart,@locId,@secId) AS Balance,")
                            + "  account.drcr,account.refacmastid,refStartNode.isclosed "
                            + " FROM ACCOUNT"
                            + " left join acmast refStartNode on account.refacmastid=refstartnode.acmastid WHERE " + condi;



            DataBase db = new DataBase();
            using (IDbConnection myConn = db.GetConnection())
            {
                DbCommand cmd = db.getSqlStringCommand(strQry);
                db.addInParameter(cmd, "@asonDate", DbType.String, asonDate);
                db.addInParameter(cmd, "@finYearStart", DbType.String, finYearStart);
                db.addInParameter(cmd, "@locId", DbType.String, strLocID);
                db.addInParameter(cmd, "@secId", DbType.String, strSecID);
                return db.ExecuteDataset(myConn, cmd);

            }


        }


        /// <summary>
        /// Builds the two-table Income and Expense form described at the private overload.
        /// </summary>
        public DataSet getFinalAcDS()
        {
            return getFinalAcDS(0);
        }
        /// <summary>
        /// Turns the account top tree into a working table keyed on acmastid and adds the link and
        /// total columns. Mode 0 adds Amount and duplicates the table as Income and Expense, while
        /// any other mode adds opBal, Dr and Cr and keeps a single table. Columns added to a table
        /// that already has rows give those rows the column default, so every account starts with
        /// empty tags and zero totals and amounts.
        /// </summary>
        private DataSet getFinalAcDS(int paraTblCount)
        {

            AccountDB objAccountDB = new AccountDB();
            DataSet ds = objAccountDB.getAcTopTree();


            System.Data.DataTable tbl = ds.Tables[0];
            // The primary key on acmastid allows lookups with Rows.Find and rejects duplicate ids.
            // Setting it throws if the tree already holds a repeated acmastid.
            tbl.PrimaryKey = new System.Data.DataColumn[] { ds.Tables[0].Columns["acmastid"] };




            System.Data.DataColumn col1 = new DataColumn();
            col1.DataType = System.Type.GetType("System.String");
            col1.DefaultValue = "";
            col1.ColumnName = "Tag";
            ds.Tables[0].Columns.Add(col1);

            System.Data.DataColumn col2 = new DataColumn();
            col2.DataType = System.Type.GetType("System.String");
            col2.DefaultValue = null;
            col2.ColumnName = "RepAcLinkID";
            ds.Tables[0].Columns.Add(col2);

            System.Data.DataColumn col3 = new DataColumn();
            col3.DataType = System.Type.GetType("System.String");
            col3.DefaultValue = null;
            col3.ColumnName = "LinkAcmastID";
            ds.Tables[0].Columns.Add(col3);

            System.Data.DataColumn col4 = new DataColumn();
            col4.DataType = System.Type.GetType("System.Int16");
            col4.DefaultValue = 0;
            col4.ColumnName = "TotAchead";
            ds.Tables[0].Columns.Add(col4);

            System.Data.DataColumn col5 = new DataColumn();
            col5.DataType = System.Type.GetType("System.String");
            col5.DefaultValue = "";
            col5.ColumnName = "LinkLocID";
            ds.Tables[0].Columns.Add(col5);

            System.Data.DataColumn col6 = new DataColumn();
            col6.DataType = System.Type.GetType("System.String");
            col6.DefaultValue = "";
            col6.ColumnName = "LinkAcSubID";
            ds.Tables[0].Columns.Add(col6);

            if (paraTblCount == 0)
            {
                System.Data.DataColumn col7 = new DataColumn();
                col7.DataType = System.Type.GetType("System.Decimal");
                col7.DefaultValue = 0;
                col7.ColumnName = "Amount";
                ds.Tables[0].Columns.Add(col7);

                ds.Tables[0].TableName = "Income";
                // Copy takes both the schema and the rows, so Expense gets the same accounts and
                // the Amount column. Amount therefore has to be added before this line for both
                // tables to carry it.
                System.Data.DataTable incomeNstock = ds.Tables[0].Copy();
                incomeNstock.TableName = "Expense";
                ds.Tables.Add(incomeNstock);
            }
            else
            {
                System.Data.DataColumn col7 = new DataColumn();
                col7.DataType = System.Type.GetType("System.Decimal");
                col7.DefaultValue = 0;
                col7.ColumnName = "opBal";
                ds.Tables[0].Columns.Add(col7);

                System.Data.DataColumn col8 = new DataColumn();
                col8.DataType = System.Type.GetType("System.Decimal");
                col8.DefaultValue = 0;
                col8.ColumnName = "Dr";
                ds.Tables[0].Columns.Add(col8);

                System.Data.DataColumn col9 = new DataColumn();
                col9.DataType = System.Type.GetType("System.Decimal");
                col9.DefaultValue = 0;
                col9.ColumnName = "Cr";
                ds.Tables[0].Columns.Add(col9);
            }

            return ds;

        }





        /// <summary>
        /// For each account matching condi, calls the AcTrade database function three times over
        /// the date range. Its last argument is 0 for Balance, 1 for RandD_Dr and 2 for RandD_Cr,
        /// and ISNULL turns a NULL from the function into 0.
        /// </summary>
        public DataSet turnOver(string condi, string fromDate, string toDate, string strLocID, string strSecID)
        {
            DataBase db = new DataBase();

            string query = " SELECT account.AcMastId,"
                           + " ISNULL( " + Settings.dbFuncPfix + "AcTrade(account.AcmastId,@fromDt,@toDt,@locId,@secId,0),0) AS Balance , "
                           + " ISNULL( " + Settings.dbFuncPfix + "AcTrade(account.AcmastId,@fromDt,@toDt,@locId,@secId,1),0) AS RandD_Dr , "
                           + " ISNULL(" + Settings.dbFuncPfix + "AcTrade(account.AcmastId,@fromDt,@toDt,@locId,@secId,2),0) AS RandD_Cr "
                           + " ,account.refAcmastid "
                           + " ,refStartNode.isclosed "
                           + " FROM Account "
                           + "  left join acmast refStartNode on account.refacmastid=refstartnode.acmastid "
                           + " WHERE " + condi;
            DataSet resultDs;

            using (IDbConnection myConn = db.GetConnection())
            {
                DbCommand cmd = db.getSqlStringCommand(query);
                db.addInParameter(cmd, "@fromDt", DbType.String, fromDate);
                db.addInParameter(cmd, "@toDt", DbType.String, toDate);
                db.addInParameter(cmd, "@locId", DbType.String, strLocID);
                db.addInParameter(cmd, "@secId", DbType.String, strSecID);
                resultDs = db.ExecuteDataset(myConn, cmd);
            }


            return resultDs;
        }

        /// <summary>
        /// Restricts turnover to accounts whose balsheet column equals the given number; for
        /// example, 1 gives the predicate account.balsheet=1.
        /// </summary>
        public DataSet turnOver(int balsheet, string fromDate, string toDate, string strLocID, string strSecID)
        {
            string condii = "account.balsheet=" + balsheet.ToString();
            return turnOver(condii, fromDate, toDate, strLocID, strSecID);

        }

        /// <summary>
        /// Looks up the ywiseId of the row dated yearEndDt for one location among rows with R and T
        /// both 0. Returns the id trimmed, or an empty string when no row exists or the id is NULL.
        /// </summary>
        public string getProfitNextYearByDtLoc(string yearEndDt, string strLocID)
        {
            DataBase db = new DataBase();
            string strCmd = "SELECT ywiseId FROM Ywise WHERE Dt=@dt AND LocId=@locId AND R=0 AND T=0";
            string result = string.Empty;
            IDbConnection conn = db.GetConnection();
            try
            {
                DbCommand cmd = db.getSqlStringCommand(strCmd);
                db.addInParameter(cmd, "@dt", DbType.String, yearEndDt);
                db.addInParameter(cmd, "@locId", DbType.String, strLocID);
                object obj = executeScalar(db, conn, cmd);
                if (obj != DBNull.Value && obj != null)
                {
                    result = obj.ToString().Trim();
                }
            }

            finally
            {
                if (conn != null) conn.Dispose();
            }
            return result;
        }

        /// <summary>
        /// Runs the given SQL text exactly as passed, on its own connection, with no parameters and
        /// outside any transaction.
        /// </summary>
        public void executeUpdateCmd(string strUpdateCommand)
        {
            DataBase db = new DataBase();
            using (IDbConnection myConn = db.GetConnection())
            {

                int noRows = db.ExecuteNonQuery(myConn, CommandType.Text, strUpdateCommand);
            }

        }//executeUpdateCmd


        public DataSet getProfitNextYearList()
        {
            return getProfitNextYearList("1=1");
        }
        /// <summary>
        /// Returns every ywise column for rows with R and T both 0 that also satisfy condi. The
        /// parameterless overload passes 1=1 to get all of them.
        /// </summary>
        public DataSet getProfitNextYearList(string condi)
        {
            DataBase db = new DataBase();
            string strCmd = "SELECT *  FROM ywise WHERE R=0 AND T=0 AND " + condi;
            DataSet ds;
            using (IDbConnection conn = db.GetConnection())
            {
                ds = db.ExecuteDataset(conn, CommandType.Text, strCmd);
            }
            return ds;

        }

        /// <summary>
        /// Runs the getTrialBalance stored procedure up to toDate, starting from the current
        /// location's year start in Settings. A null location or section is sent as "#ALL".
        /// </summary>
        public DataSet getTrialBalance(string toDate, string strLocId, string strSecID, string condiString,
                                        string orderSting)
        {
            DataBase db = new DataBase();
            DataSet ds;
            if (strLocId == null)
            {
                strLocId = "#ALL";
            }
            if (strSecID == null)
                strSecID = "#ALL";

            using (IDbConnection conn = db.GetConnection())
            {
                DbCommand dbCmdTB = db.getStoredProcCommand("getTrialBalance");
                dbCmdTB.CommandType = CommandType.StoredProcedure;

                // toDate is a string bound with DbType.DateTime, so it must be text the provider
                // can convert to a date.
                db.addInParameter(dbCmdTB, "@tDate", DbType.DateTime, toDate);
                db.addInParameter(dbCmdTB, "@yearStart", DbType.DateTime, Settings.locationInfo.yearStartDt);
                db.addInParameter(dbCmdTB, "@locId", DbType.String, strLocId);
                db.addInParameter(dbCmdTB, "@secId", DbType.String, strSecID);

                ds = db.ExecuteDataset(conn, dbCmdTB);

            }
            return ds;
        }

        #region turnOver R And D


        /// <summary>
        /// Makes the same AcTrade calls as turnOver but reads Account alone, without the
        /// refacmastid join, and names the columns Dr and Cr. When calcOp is true, an OpBal column
        /// from mode 0 comes first. These names match the opBal, Dr and Cr columns that
        /// getFinalAcRanddDS adds, since DataTable column lookup ignores case when there is no
        /// exact match.
        /// </summary>
        public DataSet turnOverRandD(string condi, string fromDate, string toDate, string strLocID, string strSecID, bool calcOp)
        {
            DataBase db = new DataBase();
            string query = "SELECT AcMastId ";

            if (calcOp)
            {
                query = query + ", ISNULL(" + Settings.dbFuncPfix + "AcTrade(AcmastId,@fromDt,@toDt,@locId,@secId,0),0) AS OpBal ";


            }

            query = query + ", ISNULL(" + Settings.dbFuncPfix + "AcTrade(AcmastId,@fromDt,@toDt,@locId,@secId,1),0) AS Dr, "
                        + " ISNULL(" + Settings.dbFuncPfix + "AcTrade(AcmastId,@fromDt,@toDt,@locId,@secId,2),0) AS Cr "
                        + " FROM Account WHERE " + condi;

            DataSet ds;

            using (IDbConnection conn = db.GetConnection())
            {
                DbCommand cmd = db.getSqlStringCommand(query);
                db.addInParameter(cmd, "@fromDt", DbType.String, fromDate);
                db.addInParameter(cmd, "@toDt", DbType.String, toDate);
                db.addInParameter(cmd, "@locId", DbType.String, strLocID);
                db.addInParameter(cmd, "@secId", DbType.String, strSecID);
                ds = db.ExecuteDataset(conn, cmd);
            }

            return ds;
        }

        /// <summary>
        /// Builds the single-table account tree with opBal, Dr and Cr columns in place of Amount.
        /// </summary>
        public DataSet getFinalAcRanddDS()
        {
            return getFinalAcDS(1);
        }





        #endregion turnover R and D


        #region Repacklink

        /// <summary>
        /// Loads two tables for one account, each holding only rows with R and T both 0. REPACLINK
        /// lists the link ids and display names in printorder, and REPACLINKDet lists the acheadid
        /// entries under each link. The two tables share repaclinkid as the column that relates
        /// them.
        /// </summary>
        public DataSet GetRepaclinkDS(string acmastid)
        {

            DataBase dbHelp = new DataBase();
            DataSet ds = new DataSet();
            using (IDbConnection conn = dbHelp.GetConnection())
            {
                string headCmdText = "select repaclink.repaclinkid,dispname,dispnamek from repaclink where r=0 and t=0 and acmastid =@acmastid order by printorder";
                string detailCmdText = "select repaclinkid,acheadid from repaclinkdet where r=0 and t=0 and acmastid =@acmastid ";

                DbCommand headCmd = dbHelp.getSqlStringCommand(headCmdText);
                DbCommand detailCmd = dbHelp.getSqlStringCommand(detailCmdText);


                dbHelp.addInParameter(headCmd, "@acmastid", DbType.String, acmastid);
                dbHelp.addInParameter(detailCmd, "@acmastid", DbType.String, acmastid);

                dbHelp.FillDataset(headCmd, ds, "REPACLINK");
                dbHelp.FillDataset(detailCmd, ds, "REPACLINKDet");

                return ds;
            }
        }
        #endregion Repacklink
        #region Provisionentry
        /// <summary>
        /// Sums Dr and Cr of provision detail rows for each EffectCode and account pair, for one
        /// voucher type. Only master records whose whole FromDt to ToDt span lies inside the
        /// requested range are counted.
        /// </summary>
        public DataSet GetProvisionEntry(string fromDate, string toDate, string strLocID, string strSecID, int provType)
        {
            DataBase dbHelp = new DataBase();
            DataSet ds = new DataSet();

            IDbConnection conn = dbHelp.GetConnection();

            try
            {
                // For example, a master covering days 1 to 20 is counted for a range of days 1 to
                // 30 but not for a range of days 1 to 10.
                string detailCmdText =
                           " SELECT EffectCode, IncomeExpAcMastID, BalsheetAcMastID, sum(Dr) Dr, sum(Cr) Cr" +
                           " FROM ProvTrMast " +
                           " inner join ProvTrDet on ProvTrDet.ProvTrMastId=ProvTrMast.ProvTrMastID " +
                   " and ProvTrMast.FromDt>=@fromDt AND ProvTrMast.ToDt<=@toDt  where ProvTrDet.R=0 and ProvTrDet.T=0 and VcTypeId=@vcTypeId ";
                // The "#all" test here ignores case, and each clause is added together with its
                // matching parameter below so that the placeholders and parameters stay in step.
                if (strLocID.ToLower() != "#all")
                {
                    detailCmdText += " and ProvTrMast.LocId=@locId ";
                }
                if (strSecID.ToLower() != "#all")
                {
                    detailCmdText += " and ProvTrMast.SecId=@secId ";
                }
                detailCmdText += " group by EffectCode, IncomeExpAcMastID, BalsheetAcMastID";

                DbCommand detailCmd = dbHelp.getSqlStringCommand(detailCmdText);

                dbHelp.addInParameter(detailCmd, "@fromDt", DbType.String, fromDate);
                dbHelp.addInParameter(detailCmd, "@toDt", DbType.String, toDate);
                if (strLocID.ToLower() != "#all")
                {
                    dbHelp.addInParameter(detailCmd, "@locId", DbType.String, strLocID);
                }
                if (strSecID.ToLower() != "#all")
                {
                    dbHelp.addInParameter(detailCmd, "@secId", DbType.String, strSecID);
                }

                // Any provType other than 0 or 1 declares @vcTypeId without giving it a value.
                if (provType == 1)
                {   //Bad Debts
                    dbHelp.addInParameter(detailCmd, "@vcTypeId", DbType.String, "#401");
                }
                else if (provType == 0)
                {   //Depriciation
                    dbHelp.addInParameter(detailCmd, "@vcTypeId", DbType.String, "#403");
                }
                else
                {
                    dbHelp.addInParameter(detailCmd, "@vcTypeId", DbType.String);
                }
                dbHelp.FillDataset(detailCmd, ds, "ProvTrDet");
                return ds;
            }
            finally
            {
                if (conn != null) conn.Dispose();
            }

        }
        #endregion

        #region clStock
        /// <summary>
        /// Lists accounts whose AcActId equals one fixed value, with their tree fields Type,
        /// AcParentId, Pname and PrintOrder. The query applies no R or T filter.
        /// </summary>
        public DataSet getClStockAcList()
        {
            string query = "SELECT AcMastId, Account, Type, AcParentId, Pname, PrintOrder, Accountk "
                         + " FROM Account WHERE AcActId ='#STOCKINHAND'";
            DataSet ds;

            DataBase db = new DataBase();
            using (IDbConnection conn = db.GetConnection())
            {
                ds = db.ExecuteDataset(conn, CommandType.Text, query);
            }


            return ds;

        }
        #endregion clStock


        /// <summary>
        /// Returns one more than the largest yearstartyr in Trig_CurAc, as text; for example, a
        /// largest value of N gives N+1. An empty table makes MAX return NULL, which gives an empty
        /// string. Settings.dbNoLockString is appended straight after the table name.
        /// </summary>
        public string getTopFinYr()
        {
            string strQry = "select MAX(yearstartyr)+1 from Trig_CurAc " + Settings.dbNoLockString;
            object obj;
            DataBase db = new DataBase();
            using (IDbConnection myConn = db.GetConnection())
            {
                obj = db.ExecuteScalar(myConn, CommandType.Text, strQry);
            }
            return (obj != null && obj != DBNull.Value) ? obj.ToString() : string.Empty;

        }





        #region YWISE for Audit Entry

        /// <summary>
        /// Loads all ywise rows whatever their R and T values, names the table ywise and keys it on
        /// ywiseid. The key allows lookups with Rows.Find and makes the table reject rows with a
        /// repeated id.
        /// </summary>
        public DataSet getYwiseEmptyDS()
        {
            DataBase db = new DataBase();
            DataSet ds;

            string strQry = "Select * from Ywise  where 1=1 ";
            using (IDbConnection dbConn = db.GetConnection())
            {
                ds = db.ExecuteDataset(dbConn, CommandType.Text, strQry);
            }
            ds.Tables[0].TableName = "ywise";
            System.Data.DataTable tbl = ds.Tables["ywise"];
            tbl.PrimaryKey = new System.Data.DataColumn[] { ds.Tables["ywise"].Columns["ywiseid"] };

            return ds;

        }
        /// <summary>
        /// Deletes every ywise row for the location and date, including rows whose R or T is
        /// nonzero. It runs on its own connection, outside any transaction, and builds the command
        /// directly on the connection instead of through the DataBase helpers.
        /// </summary>
        public void DeleteYwisebyLocid(string strYrEndDt, string strLocID)
        {
            DataBase db = new DataBase();
            string Strsql = " delete from ywise"
                          + " where locid= @locId and dt=@dt";
            IDbConnection conn = db.GetConnection();
            try
            {
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = Strsql;
                    addStringParameter(cmd, "@locId", strLocID);
                    addStringParameter(cmd, "@dt", strYrEndDt);
                    cmd.ExecuteNonQuery();
                }
            }
            finally
            {
                if (conn != null) conn.Dispose();
            }
        }

        /// <summary>
        /// Maps a null string to DBNull.Value, because ADO.NET treats a null parameter Value as not
        /// supplied rather than as SQL NULL.
        /// </summary>
        private static void addStringParameter(IDbCommand cmd, string name, string value)
        {
            IDbDataParameter param = cmd.CreateParameter();
            param.ParameterName = name;
            param.DbType = DbType.String;
            param.Value = (object)value ?? DBNull.Value;
            cmd.Parameters.Add(param);
        }
        #endregion
    }





}

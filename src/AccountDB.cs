/*
 * Reads and writes account records. post saves an AccountDS (Acmast plus its AcHdExtra,
 * P20AcHdExtra and LogMast rows) in one read-committed transaction and rebuilds the account's
 * AcList rows, one per ancestor, alongside it. The query methods build SQL text against Account,
 * Acmast, ywise and AcBal. Each method creates its own DataBase and opens and closes its own
 * connection, so no call shares a connection or transaction with another. Id-based lookups embed
 * their argument as a quoted literal after sqlSafe, while condition and filter parameters are
 * appended as raw SQL. Common.Settings.dbNoLockString is inserted after every table name.
 */
using System;
using System.Data;
using Common;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using SmUtils;

namespace DataAccess
{
    public partial class AccountDB
    {
        #region Constructors

        /// <summary>
        /// The class has no fields, so an instance carries nothing between calls and can be reused
        /// freely.
        /// </summary>
        public AccountDB()
        {
        }

      

        #endregion

        #region Public Methods

        /// <summary>
        /// Saves the account and its AcList ancestry together and returns true only after commit. A
        /// failure at any step surfaces as a DALException, never as false.
        /// </summary>
        public bool post(AccountDS ds, EntryEnum entry)
        {
            DataBase db = new DataBase();
            // Declared outside the try so the finally block can dispose the transaction even when
            // a step after BeginTransaction throws.
            IDbTransaction dbTran = null;
            try
            {
                // Collects the AcList rows to insert, or the loaded rows handed to deleteRows, so
                // they can be written in the same transaction as Acmast.
                AclistDS aclistDS = new AclistDS();
                if (entry == EntryEnum.New)
                {
                    // Only new entries need derived ids for the extra tables. This runs before
                    // prepareDsForUpdation so those rows already carry their ids when the dataset
                    // is prepared.
                    replaceAcmastId(ds);
                }
                db.prepareDsForUpdation(ds, "Acmast", entry);

                using (IDbConnection dbCon = db.GetConnection())
                {
                    // Everything from here to Commit runs under this one transaction. An exception
                    // before Commit leaves it uncommitted when it is disposed in finally.
                    dbTran = dbCon.BeginTransaction(IsolationLevel.ReadCommitted);
                    db.TrackUpdate(ds, entry, dbTran, "Acmast", "AcMastId");
                    // New builds the ancestor rows. Modify first loads and removes the existing
                    // ones, then adds a fresh set into the same aclistDS. Delete only removes
                    // them. Any other entry value leaves aclistDS with no rows.
                    switch (entry)
                    {
                        case EntryEnum.New:
                            prepareAclist(ds, aclistDS);
                            break;
                        case EntryEnum.Modify:
                            // The account id always comes from the first Acmast row, so Acmast
                            // must hold at least one row for Modify and Delete.
                            deleteAclist(ds.Tables["Acmast"].Rows[0]["AcmastId"].ToString(), aclistDS);
                            prepareAclist(ds, aclistDS);
                            break;
                        case EntryEnum.Delete:
                            deleteAclist(ds.Tables["Acmast"].Rows[0]["AcmastId"].ToString(), aclistDS);
                            break;
                    }

                    // Copies the account name into the first LogMast row, so the dataset must
                    // contain a LogMast row for every entry type.
                    ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["Acmast"].Rows[0]["Account"];
                    // aclistDS is created fresh in each call, so adding this key cannot collide
                    // with an earlier entry.
                    aclistDS.ExtendedProperties.Add("PrepareDSForUpdation", true);
                    // AcList is written before Acmast, and both use the same transaction, so
                    // either both changes persist or neither does.
                    db.UpdateDataset(aclistDS, entry, dbTran, "AcList", "AcListId");
                    db.UpdateDataset(ds, entry, dbTran, "Acmast", "AcmastId");
                    // Runs last before Commit so its writes are part of the same transaction.
                    db.UpdateDataForHO(ds, entry, dbTran, "Acmast", "AcMastId");
                    dbTran.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Every failure is rewrapped with the " [Updatefailure]" suffix and the original
                // exception as inner. The dataset is passed along so the caller can inspect it.
                throw new DALException(ex.Message + " [Updatefailure]", ex, ds);
            }
            finally
            {
                if (dbTran != null)
                {
                    dbTran.Dispose();
                }
            }
        }

        /// <summary>
        /// Loads the account's rows into the caller's dataset, matched on the AcMastId column. The
        /// connection is closed before returning.
        /// </summary>
        public void fillByID(AccountDS ds, string acMastId)
        {
            DataBase db = new DataBase();
            using (IDbConnection dbCon = db.GetConnection())
            {
                db.FillDatasetByID(ds, dbCon, "AcMastId", acMastId);
            }
        }

        
        #endregion

        #region Private Methods

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' literal, e.g. O'Neil
        /// becomes O''Neil. Null stays null, and string concatenation turns it into empty text, so
        /// a null id queries for ''.
        /// </summary>
        private static string sqlSafe(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Derives the extra-table ids by prefixing the account id. For example, an AcmastId of A1
        /// gives AXHD_A1 and P20AC_A1. The first row of each of the three tables must exist.
        /// </summary>
        private void replaceAcmastId(AccountDS ds)
        {
            //AcHdExtra
            ds.Tables["AcHdExtra"].Rows[0]["AcHdExtraID"] = "AXHD_" + ds.Tables["AcMast"].Rows[0]["AcmastId"].ToString();
            //P20AcHdExtra
            ds.Tables["P20AcHdExtra"].Rows[0]["P20AcHdExtraID"] = "P20AC_" + ds.Tables["AcMast"].Rows[0]["AcmastId"].ToString();
        }

        /// <summary>
        /// Adds one AcList row for the direct parent with Slno 1, then one row for each further
        /// ancestor with Slno 2, 3 and so on. For example, an account whose parent is P, where P's
        /// parent is G and G's parent lookup comes back empty, gets rows (P,1) and (G,2).
        /// </summary>
        private void prepareAclist(AccountDS ds, AclistDS aclistDS)
        {
            int slno = 1;
            DataTable Table = aclistDS.Tables["AcList"];
            DataRow NewRow = Table.NewRow();
            // Parsed once from the Acmast edt's text, so every generated row shares the same Edt.
            // The value must be parseable as a date or the method throws before adding any row.
            DateTime edt = DateTime.Parse(ds.Tables["Acmast"].Rows[0]["edt"].ToString());

            //assign own slno,parent and mastId
            ControlDB cDb = new ControlDB();
            // Each row requests its own new primary id, so a deep tree costs one id request per
            // ancestor.
            NewRow["AcListId"] = cDb.NewPrimaryId("AcList"); 
            // The direct parent comes from the dataset being saved, not from the database, so a
            // parent changed in this save is honoured.
            NewRow["AcParentId"] = ds.Tables["Acmast"].Rows[0]["AcParentId"];
            NewRow["AcMastId"] = ds.Tables["Acmast"].Rows[0]["AcmastId"];
            NewRow["Slno"] = 1;
            NewRow["T"] = 0;
            NewRow["R"] = 0;
            NewRow["TNO"] = ds.Tables["Acmast"].Rows[0]["TNO"];
            NewRow["Edt"] = edt;
            NewRow["locId"] = ds.Tables["Acmast"].Rows[0]["LocId"];

            Table.Rows.Add(NewRow);

            //to get the full tree	
            string parentId = getParentById(ds.Tables["Acmast"].Rows[0]["AcParentId"].ToString());
            string acMastId = ds.Tables["Acmast"].Rows[0]["AcmastId"].ToString();
            // The walk ends only when getParentById returns empty, that is, when no Acmast row
            // with R = 0 matches the current id. The parent chain must therefore reach such an id.
            while (parentId != string.Empty)
            {
                slno++;
                NewRow = Table.NewRow();
                NewRow["AcListId"] = cDb.NewPrimaryId("AcList");
                NewRow["AcParentId"] = parentId;
                NewRow["AcMastId"] = acMastId;
                NewRow["Slno"] = slno;
                NewRow["R"] = 0;
                NewRow["T"] = 0;
                NewRow["locId"] = ds.Tables["Acmast"].Rows[0]["LocId"];
                NewRow["Edt"] = edt;
                NewRow["TNO"] = ds.Tables["Acmast"].Rows[0]["TNO"];
                Table.Rows.Add(NewRow);
                // Moves one level up. Each iteration issues one query, so the number of queries
                // equals the tree depth.
                parentId = getParentById(parentId);
            }
        }


        /// <summary>
        /// Loads the account's current AcList rows over its own connection, outside post's
        /// transaction, then hands that table to TableHelper.deleteRows before post writes
        /// aclistDS.
        /// </summary>
        private void deleteAclist(string acmastId, AclistDS aclistDS) 
        {
            DataBase db = new DataBase();
            using (IDbConnection dbCon = db.GetConnection())
            {
                db.FillDatasetByID(aclistDS, dbCon,"AcMastId", acmastId);
            }
            TableHelper.deleteRows(aclistDS.Tables["AcList"]);
        }

        #endregion

        /// <summary>
        /// Returns every Account column for one id, in a dataset whose first table has zero or one
        /// matching rows.
        /// </summary>
        public DataSet getAcProperties(string acmastID) 
        {
            DataBase db = new DataBase();
            string sql = "Select Account.* FROM Account  " + Common.Settings.dbNoLockString + " where Account.AcMastId='" + sqlSafe(acmastID) + "'";
            DataSet aclistDS;
            using (IDbConnection dbCon = db.GetConnection())
            {
                aclistDS = db.ExecuteDataset(dbCon, CommandType.Text, sql);
            }
            return aclistDS;
        }
        

        public string getAcPfix(string acmastID)
        {
            DataBase db = new DataBase();
            // Returns the prefix as text, or empty when no row matches.
            string sql = "SELECT Pfix FROM Account  " + Common.Settings.dbNoLockString + " WHERE AcmastId = '" + sqlSafe(acmastID) + "'";
            object result;
            using (IDbConnection dbCon = db.GetConnection())
            {
                result = db.ExecuteScalar(dbCon, CommandType.Text, sql);
            }
            return (result == null ? string.Empty : result.ToString());
        }
        

        /// <summary>
        /// Rows whose R is not 0 are filtered out, so for them this returns empty, the same as for
        /// an unknown id.
        /// </summary>
        public string getAcNameByID(string acmastID)
        {
            DataBase db = new DataBase();
            string sql = "SELECT Account.Account FROM Account  " + Common.Settings.dbNoLockString +
                " WHERE Account.R = 0 AND Account.AcmastId ='" + sqlSafe(acmastID) + "'";
            object result;
            using (IDbConnection dbCon = db.GetConnection())
            {
                result = db.ExecuteScalar(dbCon, CommandType.Text, sql);
            }
            return (result == null ? string.Empty : result.ToString());
        }

        /// <summary>
        /// Same lookup pattern as getAcNameByID, reading AcParentName instead.
        /// </summary>
        public string getAcParentNameByID(string acmastID)
        {
            DataBase db = new DataBase();
            string sql = "SELECT Account.AcParentName FROM Account  " + Common.Settings.dbNoLockString +
                " WHERE Account.R = 0 AND Account.AcmastId ='" + sqlSafe(acmastID) + "'";
            object result;
            using (IDbConnection dbCon = db.GetConnection())
            {
                result = db.ExecuteScalar(dbCon, CommandType.Text, sql);
            }
            return (result == null ? string.Empty : result.ToString());
        }

        /// <summary>
        /// Same lookup pattern as getAcNameByID, reading AccountK instead.
        /// </summary>
        public string getAcNameKByID(string acmastID)
        {
            DataBase db = new DataBase();
            string sql = "SELECT Account.AccountK FROM Account  " + Common.Settings.dbNoLockString +
                " WHERE Account.R = 0 AND Account.AcmastId ='" + sqlSafe(acmastID) + "'";
            object result;
            using (IDbConnection dbCon = db.GetConnection())
            {
                result = db.ExecuteScalar(dbCon, CommandType.Text, sql);
            }
            return (result == null ? string.Empty : result.ToString());
        }

        /// <summary>
        /// Reads Acmast rather than Account. An empty result is the stop signal for the ancestor
        /// walk in prepareAclist.
        /// </summary>
        public string getParentById(string acmastID) 
        {
            DataBase db = new DataBase();
            string sql = "SELECT Acmast.AcParentId FROM Acmast  " + Common.Settings.dbNoLockString + " where Acmast.R = 0 AND Acmast.AcMastId='" + sqlSafe(acmastID) + "'";
            object result;
            using (IDbConnection dbCon = db.GetConnection())
            {
                result = db.ExecuteScalar(dbCon, CommandType.Text, sql);
            }
            return (result == null ? string.Empty : result.ToString());
        }
        /// <summary>
        /// filterString is appended after AND as raw SQL, so it must be a complete, non-empty
        /// boolean expression with any literals already quoted.
        /// </summary>
        public DataSet getHasSubList(string filterString)
        {
            DataBase db = new DataBase();
            string strSql = "SELECT Account.acmastid,Account.account,Account.pfix  FROM Account " +
                Common.Settings.dbNoLockString +
                " where Account.type=2 and Account.HasSubAc=1 and Account.R=0 and Account.T=0  " + " AND " + filterString;
            DataSet ds;
            using (IDbConnection dbCon = db.GetConnection())
            {
                ds = db.ExecuteDataset(dbCon, CommandType.Text, strSql);
            }
            return ds;
        }

        /// <summary>
        /// Fixed filter: type 2 accounts with Inveffect = 1, R = 0 and T = 0. It takes no
        /// parameters.
        /// </summary>
        public DataSet getInvEffectList()
        {
            DataBase db = new DataBase();
            string strSql = "SELECT Account.Acmastid,Account.Inveffect FROM Account " +
                Common.Settings.dbNoLockString +
                " where Account.type=2 AND Account.Inveffect = 1 AND Account.R=0 and Account.T=0";
            DataSet ds;
            using (IDbConnection dbCon = db.GetConnection())
            {
                ds = db.ExecuteDataset(dbCon, CommandType.Text, strSql);
            }
            return ds;
        }

        /// <summary>
        /// Returns only ids of accounts flagged BillToBill = 1 with R = 0 and T = 0.
        /// </summary>
        public DataSet getBillToBillList()
        {
            DataBase db = new DataBase();
            string strSql = " SELECT Account.AcMastId FROM Account  "
            + Common.Settings.dbNoLockString +
            " WHERE (Account.R = 0) AND (Account.T = 0) AND (Account.BillToBill = 1)";
            DataSet ds;
            using (IDbConnection dbCon = db.GetConnection())
            {
                ds = db.ExecuteDataset(dbCon, CommandType.Text, strSql);
            }
            return ds;
        }

        /// <summary>
        /// Gets all accounts, with and without prefix, that match the given condition.
        /// </summary>
        public DataSet getAccountListByCondi(string condition)
        {
            DataBase db = new DataBase();
            DataSet ds;
            // The first SELECT lists every match under its name, and the second adds a row under
            // the prefix for each account with a non-empty PFIX. For example, "Cash" with Pfix
            // "CA" yields AccountPfix values "Cash" and "CA". condition is inserted into both
            // halves, and ORDER BY 2 sorts on that display column.
            string sql = " SELECT Account.AcMastId,Account.Account as AccountPfix ,Account.Account" +
                " , Account.LinkSub,Account.HasSubAc,Account .T,Account.AcParentID" +
                ",Account.AcSuperID " +
                " FROM Account  "
                + Common.Settings.dbNoLockString +
                "  WHERE Account.R = 0 AND " + "   " + condition +
                " UNION SELECT Account.Acmastid,Account.pfix" +
                ",Account.account,Account.LinkSub,Account.HasSubAc,Account.T,Account.AcParentID" +
                ",Account.AcSuperID " +
                " FROM Account  "
                + Common.Settings.dbNoLockString +
                "  WHERE Account.R = 0 AND Account.PFIX<>'' AND " + "   " + condition + " ORDER BY   2 ";
            using (IDbConnection dbCon = db.GetConnection())
            {
                ds = db.ExecuteDataset(dbCon, CommandType.Text, sql);
            }
            return ds;
        }
        /// <summary>
        /// Same rows as getAcTree, but accounts whose parent is '#ROOT' get a DBNull parent so they
        /// appear as top-level nodes. The change is made only in memory.
        /// </summary>
        public DataSet getAcTopTree()
        {
            DataSet dtTree = getAcTree();
            // A filter on '#ROOT' that matches nothing leaves the dataset untouched.
            DataRow[] drArray = dtTree.Tables[0].Select("acPARENTID='#ROOT'");
            //should not be null only for root
            foreach (DataRow dr in drArray)
            {
                dr["acparentid"] = System.DBNull.Value;
            }
            return dtTree;
        }

        /// <summary>
        /// Left joins keep accounts that have no AchdExtra row or no referenced account, with nulls
        /// in those columns. The self-join aliased RefStartNode supplies the referenced account's
        /// name and isclosed.
        /// </summary>
        public DataSet getAcTree()
        {
            DataBase db = new DataBase();
            DataSet ds;
            // Only types 1, 2 and 9 are returned, the '#ROOT' row itself is excluded, and the rows
            // are ordered by Pname then Account.
            string sql = " SELECT achdExtra.isExpandSubAc,acmast.linksub,acmast.hassubAc" +
                ",acmast.AcMastId" +
                ",Acmast.Account,acmast.acparentid,acmast.accountk" +
                ", acmast.type,acmast.printOrder" +
                ",acmast.pname,acmast.refacmastid" +
                ",acmast.drcr" +
                ", RefStartNode.isclosed " +
                ",refstartnode.account as refStartName" +
                ", AcMast.BalSheet,Acmast.AcActId " +
                " FROM Acmast  "
                + Common.Settings.dbNoLockString +
                " left join achdExtra on acmast.acmastid=acHDextra.Acmastid " +
                " left join acmast RefStartNode  " + Common.Settings.dbNoLockString
                + "  on acmast.refacmastid= refstartNode.acmastid" + " WHERE " +
                " (acmast.type =1 or acmast.type= 2 or acmast.type =9) AND acmast.ACMASTID<>'#ROOT' " +
                "ORDER BY acmast.Pname, Acmast.Account ";

            using (IDbConnection dbCon = db.GetConnection())
            {
                ds = db.ExecuteDataset(dbCon, CommandType.Text, sql);
            }
            return ds;
        }
        /// <summary>
        /// Same name-plus-prefix UNION as getAccountListByCondi, filtered on T instead of a caller
        /// condition. T is an int, so it is concatenated without quotes.
        /// </summary>
        private DataSet populateAccountList(int T)
        {
            DataBase db = new DataBase();
            DataSet ds;
            string sql = " SELECT Account.AcMastId,Account.Account as AccountPfix ,Account.Account " +
                " FROM Account  "
                + Common.Settings.dbNoLockString +
                "  WHERE Account.R = 0 AND Account.T = " + T +
                " UNION SELECT Account.Acmastid,Account.pfix" +
                ",Account.account FROM Account  "
                + Common.Settings.dbNoLockString +
                "  WHERE Account.R = 0 AND Account.T = " + T + " AND Account.PFIX<>''  ORDER BY  " + "2 ";
            using (IDbConnection dbCon = db.GetConnection())
            {
                ds = db.ExecuteDataset(dbCon, CommandType.Text, sql);
            }
            return ds;
        }

        /// <summary>
        /// T = 0 variant of the name-plus-prefix UNION, with the extra flag and hierarchy columns
        /// the caller needs in each row.
        /// </summary>
        public DataSet populateSerial()
        {
            DataBase db = new DataBase();
            string strSql = " SELECT Account.AcMastId,Account.Account as AccountPfix ,Account.Account, " +
                " Account.HasSubAc,Account.LinkSub,Account.BillToBill,Account.Inveffect,Account.AcActId,"
            + "Account.Type, " + "Account.AcParentId,Account.AcSuperId,Account.ApplyTDS,Account.BalSheet FROM Account  "
            + Common.Settings.dbNoLockString +
            "  WHERE Account.R = 0 AND Account.T = 0  UNION SELECT Account.Acmastid,Account.pfix" +
            ",Account.account,Account.HasSubAc,Account.LinkSub, Account.BillToBill,Account.Inveffect,Account.AcActId,Account.Type, " +
            "Account.AcParentId,Account.AcSuperId,Account.ApplyTDS,Account.BalSheet FROM Account  "
            + Common.Settings.dbNoLockString + "  WHERE Account.R = 0 AND Account.T = 0 AND" +
            " Account.PFIX<>'' ORDER BY  " + "2 ";
            DataSet ds;
            using (IDbConnection dbCon = db.GetConnection())
            {
                ds = db.ExecuteDataset(dbCon, CommandType.Text, strSql);
            }
            return ds;
        }

        /// <summary>
        /// Only type 1 and 2 accounts with R = 0 match. An unmatched name returns null, unlike the
        /// name getters above, which return empty.
        /// </summary>
        public string getByAccount(string account)
        {
            DataBase db = new DataBase();
            string str = "SELECT Account.AcMastId from Account  " + Common.Settings.dbNoLockString +
                " where Account.R=0 and (Account.Type=1 or Account.Type=2) and Account.account='" + sqlSafe(account) + "'";
            object result;
            using (IDbConnection dbCon = db.GetConnection())
            {
                result = db.ExecuteScalar(dbCon, CommandType.Text, str);
            }
            return (result == null ? null : result.ToString());
        }

        /// <summary>
        /// Same as getByAccount, matching on accountK instead.
        /// </summary>
        public string getByAccountK(string accountK)
        {
            DataBase db = new DataBase();
            string str = "SELECT Account.AcMastId from Account  " + Common.Settings.dbNoLockString +
                " where Account.R=0 and (Account.Type=1 or Account.Type=2) and Account.accountK='" + sqlSafe(accountK) + "'";
            object result;
            using (IDbConnection dbCon = db.GetConnection())
            {
                result = db.ExecuteScalar(dbCon, CommandType.Text, str);
            }
            return (result == null ? null : result.ToString());
        }

        /// <summary>
        /// The scalar is cast straight to string, so an unmatched prefix returns null.
        /// </summary>
        public string getByPfix(string pfix)
        {
            DataBase db = new DataBase();
            string str = "SELECT Account.AcMastId from Account  " + Common.Settings.dbNoLockString +
                "   where Account.R=0 AND (Account.Type=1 or Account.Type=2) and Account.pfix='" + sqlSafe(pfix) + "'";
            string result;
            using (IDbConnection dbCon = db.GetConnection())
            {
                result = (string)db.ExecuteScalar(dbCon, CommandType.Text, str);
            }
            return result;
        }

        public DataSet getAccountByID(string acmastID)
        {
            DataBase db = new DataBase();
            string strSql = "SELECT Account.account FROM Account  "
            + Common.Settings.dbNoLockString + " WHERE Account.R=0 AND Account.AcMastId='" + sqlSafe(acmastID) + "'";
            DataSet ds;
            using (IDbConnection dbCon = db.GetConnection())
            {
                ds = db.ExecuteDataset(dbCon, CommandType.Text, strSql);
            }
            return ds;
        }

        /// <summary>
        /// Both joins are inner joins, so an account without a matching AcAct row or parent AcMast
        /// row is left out of the result.
        /// </summary>
        public DataSet getAccountDetailByID(string acmastID)
        {
            DataBase db = new DataBase();
            string strSql = " SELECT Account.account,AcAct.Name,AcMast.Account as Parent FROM Account " + Common.Settings.dbNoLockString +
                " inner join AcAct on AcAct.AcActId=Account.AcActId " +
                " inner join AcMast on Account.AcParentId = AcMast.AcMAstId" +
                " WHERE Account.R=0 AND Account.AcMastId='" + sqlSafe(acmastID) + "'";
            DataSet ds;
            using (IDbConnection dbCon = db.GetConnection())
            {
                ds = db.ExecuteDataset(dbCon, CommandType.Text, strSql);
            }
            return ds;
        }

        public DataSet getByActId(string actID)
        {
            DataBase db = new DataBase();
            string sql = " SELECT Account.AcMastId,Account.Account"
            + " FROM Account  "
            + Common.Settings.dbNoLockString + " WHERE Account.R = 0 AND Account.AcActId ='" + sqlSafe(actID) + "'";
            DataSet ds;
            using (IDbConnection dbCon = db.GetConnection())
            {
                ds = db.ExecuteDataset(dbCon, CommandType.Text, sql);
            }
            return ds;
        }
        /// <summary>
        /// Pname is returned under the alias AcPrintOrder and also drives the sort order.
        /// </summary>
        public DataSet getByAcSuperID(string acSuperID)
        {
            DataBase db = new DataBase();
            string sql = " SELECT Account.AcMastId,Account.Account,Account.AccountK, Account.Pname AS AcPrintOrder"
            + " FROM Account  "
            + Common.Settings.dbNoLockString + " WHERE Account.R = 0 AND Account.AcSuperID ='" + sqlSafe(acSuperID) + "' ORDER BY Account.Pname";
            DataSet ds;
            using (IDbConnection dbCon = db.GetConnection())
            {
                ds = db.ExecuteDataset(dbCon, CommandType.Text, sql);
            }
            return ds;
        }

        /// <summary>
        /// Unlike getByAcSuperID, this also requires T = 0.
        /// </summary>
        public DataSet getByParetId(string parentId)
        {
            DataBase db = new DataBase();
            string sql = "SELECT Account.AcMastId,Account.Account"
            + " FROM Account  "
            + Common.Settings.dbNoLockString + " WHERE Account.R = 0 AND Account.T = 0 AND Account.AcParentId ='"
            + sqlSafe(parentId) + "'";
            DataSet ds;
            using (IDbConnection dbCon = db.GetConnection())
            {
                ds = db.ExecuteDataset(dbCon, CommandType.Text, sql);
            }
            return ds;
        }

        /// <summary>
        /// Returns null when no row matches, in contrast to getVatHeadId, which returns empty.
        /// </summary>
        public string getVatClassId(string acmastID)
        {
            DataBase db = new DataBase();
            string str = "SELECT Account.vatClassId FROM Account  "
            + Common.Settings.dbNoLockString + " WHERE Account.R = 0  AND Account.AcmastId = '" + sqlSafe(acmastID) + "'";
            object result;
            using (IDbConnection dbCon = db.GetConnection())
            {
                result = db.ExecuteScalar(dbCon, CommandType.Text, str);
            }
            return (result == null ? null : result.ToString());
        }

        /// <summary>
        /// Has no R = 0 filter, so it also finds accounts with any other R value.
        /// </summary>
        public string getVatHeadId(string acmastID)
        {
            string str = "SELECT  vatheadid FROM Account " + Common.Settings.dbNoLockString +
                " WHERE AcmastId ='" + sqlSafe(acmastID) + "'";
            DataBase db = new DataBase();
            object result;
            using (IDbConnection dbCon = db.GetConnection())
            {
                result = db.ExecuteScalar(dbCon, CommandType.Text, str);
            }
            return (result == null ? string.Empty : result.ToString());
        }

        /// <summary>
        /// Reads NoMastId from AcMast and casts straight to string, so no match gives null.
        /// </summary>
        public string getNoID(string acmastID)
        {
            DataBase db = new DataBase();
            string sql = " SELECT AcMast.NoMastId FROM AcMast  "
            + Common.Settings.dbNoLockString + " WHERE AcMast.R=0 and AcMast.AcMastId='" + sqlSafe(acmastID) + "'";
            string result;
            using (IDbConnection dbCon = db.GetConnection())
            {
                result = (string)db.ExecuteScalar(dbCon, CommandType.Text, sql);
            }
            return result;
        }

        /// <summary>
        /// The id is trimmed before it is returned, which removes any padding stored in the column.
        /// </summary>
        public string getAcActIdByID(string acmastID)
        {
            DataBase db = new DataBase();
            object result;
            string sql = "SELECT Account.AcActId FROM Account  " + Common.Settings.dbNoLockString +
                " WHERE Account.R = 0 AND Account.AcMastId = '" + sqlSafe(acmastID) + "'";

            using (IDbConnection dbCon = db.GetConnection())
            {
                result = db.ExecuteScalar(dbCon, CommandType.Text, sql);
            }
            return (result == null ? string.Empty : result.ToString().Trim());
        }
        public string getAcSuperIDByID(string acmastID)
        {
            DataBase db = new DataBase();
            object result;
            string sql = "SELECT Account.AcSuperId FROM Account  " + Common.Settings.dbNoLockString +
                " WHERE Account.R = 0 AND Account.AcMastId = '" + sqlSafe(acmastID) + "'";

            using (IDbConnection dbCon = db.GetConnection())
            {
                result = db.ExecuteScalar(dbCon, CommandType.Text, sql);
            }
            return (result == null ? string.Empty : result.ToString());
        }

        public string getPartyRefTypeByID(string acmastID)
        {
            DataBase db = new DataBase();
            object result;
            string sql = "SELECT Account.PartyRefType FROM Account  " + Common.Settings.dbNoLockString +
                " WHERE Account.R = 0 AND Account.AcMastId = '" + sqlSafe(acmastID) + "'";

            using (IDbConnection dbCon = db.GetConnection())
            {
                result = db.ExecuteScalar(dbCon, CommandType.Text, sql);
            }
            return (result == null ? string.Empty : result.ToString());
        }


        /// <summary>
        /// condistring is the entire WHERE clause and no R filter is added, so the caller decides
        /// which rows count.
        /// </summary>
        public DataSet getOtherAclistByCondi(string condistring)
        {
            string sql = "SELECT AcMastId, Account FROM Account  " + Common.Settings.dbNoLockString + " WHERE " + condistring;
            DataSet ds;
            DataBase db = new DataBase();
            using (IDbConnection dbCon = db.GetConnection())
            {
                ds = db.ExecuteDataset(dbCon, CommandType.Text, sql);
            }
            return ds;
        }

        /// <summary>
        /// Adds only T = 0 ahead of the caller's filter and sorts by name. filterCondiString must
        /// not be empty.
        /// </summary>
        public DataSet getAccountListWithoutAcPrefix(string filterCondiString)
        {
            string cmd = "SELECT AcMastId, Account FROM Account " + Common.Settings.dbNoLockString +
                " WHERE T = 0 AND " + filterCondiString + " ORDER BY ACCOUNT";
            DataSet ds;
            DataBase db = new DataBase();
            using (IDbConnection dbCon = db.GetConnection())
            {
                ds = db.ExecuteDataset(dbCon, CommandType.Text, cmd);
            }
            return ds;
        }
 
        /// <summary>
        /// dcondi is the whole WHERE clause. Rows come back sorted by LocID, then Pfix, Vcno and
        /// Sfix.
        /// </summary>
        public DataSet getAcListByCondi(string dcondi)
        {
            DataBase db = new DataBase();
            string strCmd = "SELECT Account.AcMastId,Account.Account,Account.HasSubAc," +
                        " Account.LinkSub,Account.AcSuperID,Account.AcActID" +
                        " FROM Account  " + Common.Settings.dbNoLockString + " WHERE " + dcondi + " ORDER BY LocID,Pfix,Vcno,Sfix";
            DataSet ds;
            using (IDbConnection dbCon = db.GetConnection())
            {
                ds = db.ExecuteDataset(dbCon, CommandType.Text, strCmd);
            }
            return ds;
        }
        /// <summary>
        /// Returns cr minus dr from the single ywise row for the fixed '#ACMASPANDLAC' id, dated
        /// one day before toDate, as an opening figure. No matching row gives 0.
        /// </summary>
        private double getOpNetP(string toDate, string location, string subLocation)
        {
            DataBase db = new DataBase();
            string sql;
            // Starting from "1=1" lets each optional filter be appended uniformly as " AND ...". A
            // location or subLocation of "#ALL" adds no filter.
            string stWhere = "1=1";
            //if location param is "#ALL" then value is returned for all location
            if (location != "#ALL")
            {
                stWhere = stWhere + " AND LocId = '" + sqlSafe(location) + "'";
            }

            if (subLocation != "#ALL")
            {
                stWhere = stWhere + " AND SecId = '" + sqlSafe(subLocation) + "'";
            }

            // toDate is parsed, moved back one day and reformatted through Utility.CleanDate. A
            // toDate of day D therefore reads the row for day D-1.
            DateTime dtTemp = DateTime.Parse(toDate.ToString());
            dtTemp = dtTemp.AddDays(-1);
            toDate = Utility.CleanDate(dtTemp.ToString());

            sql = " SELECT cr-dr FROM ywise  " + Common.Settings.dbNoLockString + 
                " WHERE ywise.R = 0 AND ywise.T = 0 AND ywise.AcmastId = '#ACMASPANDLAC'  AND DT = '"
                        + sqlSafe(toDate) + " ' AND " + stWhere;
            object result;
            using (IDbConnection dbCon = db.GetConnection())
            {
                result = db.ExecuteScalar(dbCon, CommandType.Text, sql);
            }
            return result == null ? 0 : double.Parse(result.ToString());
        }
        /// <summary>
        /// Sums AcBal debits and credits for one account between fromDate and toDate, both
        /// inclusive, with the same "#ALL" location rules as getOpNetP.
        /// </summary>
        private double getTrade(string acmastId, string fromDate, string toDate, int returnType, string location, string subLocation)
        {
            DataBase db = new DataBase();
            string stWhere = "1=1";
            double retTotal = 0;
            //if location param is "#ALL" then value is returned for all location
            if (location != "#ALL")
            {
                stWhere = stWhere + " AND LocId = '" + sqlSafe(location) + "'";
            }

            if (subLocation != "#ALL")
            {
                stWhere = stWhere + " AND SecId = '" + sqlSafe(subLocation) + "'";
            }

            // An aggregate without GROUP BY always yields one row, so Rows[0] exists even when
            // nothing matches. In that case the sums are DBNull.
            string sql = " SELECT sum(AcBal.dr) as dr , sum(AcBal.cr) as cr  FROM AcBal  " + Common.Settings.dbNoLockString + 
                "  WHERE AcBal.AcmastId = '" + sqlSafe(acmastId) + "' AND dt >= '" + sqlSafe(fromDate) + "' AND dt <= '" + sqlSafe(toDate) + "' AND " + stWhere;
            DataSet ds;
            using (IDbConnection dbCon = db.GetConnection())
            {
                 ds = db.ExecuteDataset(dbCon, CommandType.Text, sql);
            }
            // DBNull sums are turned into 0 so an empty range gives 0 rather than a parse failure.
            object cr = (ds.Tables[0].Rows[0]["cr"] == DBNull.Value ? 0 : ds.Tables[0].Rows[0]["cr"]);
            object dr = (ds.Tables[0].Rows[0]["dr"] == DBNull.Value ? 0 : ds.Tables[0].Rows[0]["dr"]);
            // Type 1 returns the debit total, 2 the credit total, and any other value cr minus dr.
            // For example, dr 150 and cr 400 give 150, 400 and 250 respectively.
            switch (returnType)
            {
                case 1: // total debit in the range
                    {
                        retTotal = double.Parse(dr.ToString());
                        break;
                    }
                case 2: // total credit in the range
                    {
                        retTotal = double.Parse(cr.ToString());
                        break;
                    }
                default:
                    {
                        retTotal = double.Parse(cr.ToString()) - double.Parse(dr.ToString());
                        break;
                    }
            }
            return retTotal;
        }

    }
}

/*
 * Reads and writes number-series master rows (NoMast) and builds document, account, party and
 * organisation numbers from them. Saves go through post or postEntryMode, which stamp a new TNO on
 * new entries and push the dataset inside one ReadCommitted transaction. A new counter comes from
 * the GetNewNoAddSequence stored procedure, run inside the caller's transaction by the core newNo
 * overload. The result is then either kept as the procedure returned it or rebuilt element by
 * element from a NoMaskDet layout by setNoAsPerNoMask. Manual-entry variants skip the procedure
 * and rebuild the number from prefix, counter and suffix values the caller supplies. The validate
 * methods query the target table in the same transaction to reject a number another row already
 * holds, and the getIdFor methods join the Number parts into key strings.
 */
using System;
using System.Data;
using System.Data.Common;
using Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Common.Model;

namespace DataAccess
{
	/// <summary>
	/// Declares no fields. Each method either builds its own DataBase helper and connection or uses
	/// the transaction and DataBase the caller passes, and reads ambient values only from the
	/// static Settings class.
	/// </summary>
	public class NomastDB
	{
        public NomastDB()
        {
        }

        /// <summary>
        /// Saves a NoMast dataset. It returns true after commit and otherwise throws, so callers
        /// never see false. The dataset must hold a Nomast table and a LogMast table, each with at
        /// least one row, because row 0 of both is read below.
        /// </summary>
        public bool post(NomastDS ds, EntryEnum entry)
        {
            DataBase db = new DataBase();
            // Declared outside the try so the finally block can dispose the transaction whether
            // the commit ran or an exception left it pending.
            IDbTransaction tran = null;
            try
            {
                // Only new entries get a fresh TNO. It is written into row 0 before the dataset is
                // prepared, so the stamped value is part of what gets saved.
                if (entry == EntryEnum.New) //new
                {
                    replanceTranNo(ds);
                }
                // Preparation happens before any connection is opened, so a failure here throws
                // through the catch without touching the database.
                db.prepareDsForUpdation(ds, "Nomast", entry);
                db.ResetPhidtoOriginStateForModified(ds, "nomast", entry);
                // The connection is disposed when the using block ends, after the commit or while
                // an exception passes through.
                using (IDbConnection conn = db.GetConnection())
                {
                    tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                    // TrackUpdate runs first inside the transaction, before the log description is
                    // set and before the dataset itself is written.
                    db.TrackUpdate(ds, entry, tran, "Nomast", "NomastId");
                    // Copies the master's Name into the log row so the log entry carries the
                    // record's display name.
                    ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["Nomast"].Rows[0]["Name"];
                    // The NoMast table is written with NoMastId as its key, then the same rows are
                    // passed to UpdateDataForHO in the same transaction, so both succeed or
                    // neither is committed.
                    db.UpdateDataset(ds, entry, tran, "NoMast", "NoMastId");
                    db.UpdateDataForHO(ds, entry, tran, "NoMast", "NoMastId");
                    tran.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                
                // Any failure, including one from the commit, is rethrown as a DALException with "
                // [Updatefailure]" appended to the message and the dataset attached.
                throw new DALException(ex.Message + " [Updatefailure]", ex, ds);
            }
            finally
            {
                if (tran != null)
                    tran.Dispose();
            }
        }

        /// <summary>
        /// Save variant that stamps entry-mode flags from billTypeSecurity before preparation.
        /// Unlike post, it skips the PHID reset, TrackUpdate and the LogMast description, so the
        /// dataset needs no LogMast table.
        /// </summary>
        public bool postEntryMode(NomastDS ds, EntryEnum entry, int billTypeSecurity)
        {
            DataBase db = new DataBase();
            IDbTransaction tran = null;
            try
            {
                if (entry == EntryEnum.New) //new
                {
                    replanceTranNo(ds);
                }
                // The flags must be filled before prepareDsForUpdation, so the prepared rows
                // already carry them.
                Utility.fillEntryModeFlag(ds, billTypeSecurity);
                db.prepareDsForUpdation(ds, "Nomast", entry);

                using (IDbConnection conn = db.GetConnection())
                {
                    tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                    db.UpdateDataset(ds, entry, tran, "NoMast", "NoMastId");
                    db.UpdateDataForHO(ds, entry, tran, "NoMast", "NoMastId");
                    tran.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {

                throw new DALException(ex.Message + " [Updatefailure]", ex, ds);
            }
        }

        /// <summary>
        /// Stamps only row 0 of Nomast with the next transaction number from TranDB. Any further
        /// rows keep whatever TNO they had.
        /// </summary>
        private void replanceTranNo(NomastDS ds)
        {
            string strNo = TranDB.getTranNo();
            DataRow row = ds.Tables["Nomast"].Rows[0];
            row["TNO"] = strNo;
        }

        # region Common Methods
        /// <summary>
        /// Loads the dataset's tables for one NoMastId through the DataBase helper. The connection
        /// lives only for the duration of the fill.
        /// </summary>
        public void fillByID(NomastDS ds,string nomastID)
        {
            DataBase db = new DataBase();
            using (IDbConnection conn = db.GetConnection())
            {
                db.FillDatasetByID(ds, conn, "NoMastId",nomastID);
            }
        }

        /// <summary>
        /// Lists live (R=0) masters whose T column equals the argument, sorted by name. T is an
        /// int, so splicing it into the SQL text yields only digits and an optional minus sign.
        /// </summary>
        public DataSet getNoMastList(int T)
        {
            DataBase db = new DataBase();
            // Settings.dbNoLockString is placed straight after each table name here and in the
            // other queries, so it must be valid SQL text at that position.
            string strQry = "SELECT NoMast.nomastid,NoMast.name,Nomast.LocId FROM NoMast  "
                          + Settings.dbNoLockString 
                          + "  WHERE NoMast.R=0 AND NoMast.T=" + T + " order by NoMast.name";

            DataSet ds;
            using (IDbConnection conn = db.GetConnection())
            {
                ds = db.ExecuteDataset(conn, CommandType.Text, strQry);
                return ds;
            }
        }

        /// <summary>
        /// strCondi is appended as raw SQL after AND, so callers must pass a complete, correctly
        /// quoted predicate, for example "NoMast.T=0".
        /// </summary>
        public DataSet getNoMastListByCondi(string strCondi)
        {
            DataBase db = new DataBase();
            // The WHERE clause tests plcodeMast columns, so masters with no matching plcodeMast
            // row are dropped even though the join is written as a left join.
            string strQry = "SELECT NoMast.nomastid,NoMast.name,NOMAST.NoGenCode, plcodeMast.PlCodeName as NoMastType,Nomast.LocId,NoMast.T FROM NoMast  "
                          + Settings.dbNoLockString
                          +" left join plcodeMast "
                          + Settings.dbNoLockString
                          +" on NoMast.NoMastType = plcodeMAst.intcode "
                          +"  WHERE  plcodeMast.plEntityId ='#NOMASTTYPE' and plcodemast.type = 2 and NoMast.R=0 AND " + strCondi + " order by NoMast.name";

            DataSet ds;
            using (IDbConnection conn = db.GetConnection())
            {
                ds = db.ExecuteDataset(conn, CommandType.Text, strQry);
                return ds;
            }
        }

        /// <summary>
        /// Returns id and name of live masters with T=0 for one SecId. The value travels as a
        /// parameter, so it needs no quoting.
        /// </summary>
        public DataSet getNoMastListBySecId(string secId)
        {
            DataBase db = new DataBase();
            string strQry = "SELECT NoMast.nomastid,NoMast.name FROM NoMast  "
                          + Settings.dbNoLockString 
                          + "  WHERE NoMast.R=0 AND NoMast.T = 0 AND Nomast.SecId = @SecId";
            DataSet ds;
            using (IDbConnection conn = db.GetConnection())
            {
                DbCommand cmd = createTextCommand(conn, strQry);
                db.addInParameter(cmd, "@SecId", System.Data.DbType.String, secId);
                ds = db.ExecuteDataset(conn, cmd);
            }
            return ds;
        }

        /// <summary>
        /// Returns the NoMastId of the first live master with this exact name. ExecuteScalar reads
        /// only the first column of the first row, and yields null when no row matches.
        /// </summary>
        public string getByName(string name)
        {
            DataBase db = new DataBase();
            string strQry = "SELECT NoMast.NoMastId,NoMast.Name FROM NoMast  "
                          + Settings.dbNoLockString 
                          + "  where NoMast.R=0  and Name = @Name";
            string nomastID;
            using (IDbConnection conn = db.GetConnection())
            {
                DbCommand cmd = createTextCommand(conn, strQry);
                db.addInParameter(cmd, "@Name", System.Data.DbType.String, name);
                nomastID = (string)cmd.ExecuteScalar();  
            }
            return nomastID;
        }

        /// <summary>
        /// Returns name, id, abbreviation and NoGenCode for one live master, or an empty table when
        /// the id is unknown or the row is not live.
        /// </summary>
        public DataSet getentityproperty(string nomastID)
        {
            DataBase db = new DataBase();
            string strQry = "SELECT NoMast.Name, NoMast.NoMastId,Nomast.Abrv, Nomast.NoGenCode FROM NoMast  "
                          + Settings.dbNoLockString 
                          + "  WHERE (NoMast.R = 0)  AND NoMast.NoMastId = @NoMastId";
            DataSet ds;
            using (IDbConnection conn = db.GetConnection())
            {
                DbCommand cmd = createTextCommand(conn, strQry);
                db.addInParameter(cmd, "@NoMastId", System.Data.DbType.String, nomastID);
                ds = db.ExecuteDataset(conn, cmd);
            }
            return ds;
        }
        /// <summary>
        /// Returns every column of one master without an R filter, so rows with R other than 0 are
        /// returned too. getNoMaskIdByNoMastID, newBillNo, newRefNo and getIdforCode read Rows[0]
        /// of this result and need the row to exist.
        /// </summary>
        public DataSet getByID(string nomastID)
        {
            DataBase db = new DataBase();
            string strQry = "SELECT * FROM NoMast  " 
                           +  Settings.dbNoLockString
                           + " WHERE  NoMast.NoMastId = @NoMastId";
            DataSet ds;
            using (IDbConnection conn = db.GetConnection())
            {
                DbCommand cmd = createTextCommand(conn, strQry);
                db.addInParameter(cmd, "@NoMastId", System.Data.DbType.String, nomastID);
                ds = db.ExecuteDataset(conn, cmd);
            }
            return ds;
        }

        /// <summary>
        /// Reads BrPrefixType for a live master with T=0. isnull turns a NULL column into 0, and
        /// the value is cast directly to int.
        /// </summary>
        public int getBrPrefixTypeByNoMastId(string noMastId)
        {
            DataBase db = new DataBase();
            int brpfixType = 0;
            string strQry = "Select isnull(BrPrefixType,0) as BrPrefixType from NoMast  "
                          + Settings.dbNoLockString
                          + "  Where NoMastId = @NoMastId and R=0 and T=0";
            using (IDbConnection conn = db.GetConnection())
            {
                DbCommand cmd = createTextCommand(conn, strQry);
                db.addInParameter(cmd, "@NoMastId", System.Data.DbType.String, noMastId);
                brpfixType = (int)cmd.ExecuteScalar();
            }
            return brpfixType;
        }

        /// <summary>
        /// Builds a text command on the given connection. It does not attach a transaction, so it
        /// serves read-only lookups outside any transaction.
        /// </summary>
        private static DbCommand createTextCommand(IDbConnection conn, string strQry)
        {
            DbCommand cmd = (DbCommand)conn.CreateCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strQry;
            return cmd;
        }

        /// <summary>
        /// Builds the command on the transaction's own connection and enlists it, so the query runs
        /// inside the caller's transaction and sees its uncommitted changes.
        /// </summary>
        private static DbCommand createTextCommand(IDbTransaction tran, string strQry)
        {
            DbCommand cmd = createTextCommand(tran.Connection, strQry);
            ((IDbCommand)cmd).Transaction = tran;
            return cmd;
        }

        /// <summary>
        /// Makes a value embeddable inside single quotes by doubling each quote. For example,
        /// O'Neil becomes O''Neil, and null becomes an empty string.
        /// </summary>
        private static string sqlLiteral(object value)
        {
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Returns pfix, vcno and sfix of the most recent row (by edt) in the named table for this
        /// master, limited to live rows with T=0. table and condi go in as raw SQL text.
        /// </summary>
        public DataSet getLastNo(string noMastId, string table, string condi)
        {
            DataBase db = new DataBase();
            string strCondi = " nomastid = '" + sqlLiteral(noMastId) + "' and r=0  and t = 0 ";
            // Only a non-empty condi is appended, so an empty string leaves the base filter alone.
            if (condi != string.Empty)
            {
                strCondi = strCondi + " and  " + condi;
            }
            string strQry = "SELECT top 1 pfix,vcno,sfix  from " + table + "  " 
                          + Settings.dbNoLockString
                          + "  where " + strCondi + " order by edt desc";
            DataSet ds;
            using (IDbConnection conn = db.GetConnection())
            {
                ds = db.ExecuteDataset(conn, CommandType.Text, strQry);
            }
            return ds;
        }

        /// <summary>
        /// Lists the NoTran ids of live rows (R=0, T=0) linked to one NoConfig id.
        /// </summary>
        public DataSet getNoTranIdByNoConfigId(string strNoConfigId)
        {
            DataBase db = new DataBase();
            string strQry = "SELECT NoTraNID FROM NOTRAN   "
                + Settings.dbNoLockString
                + "  where NOTRAN.R=0 and NOTRAN.T=0 AND NOTRAN.NOCONFIGID = @NoConfigId";
            DataSet ds;
            using (IDbConnection conn = db.GetConnection())
            {
                DbCommand cmd = createTextCommand(conn, strQry);
                db.addInParameter(cmd, "@NoConfigId", System.Data.DbType.String, strNoConfigId);
                ds = db.ExecuteDataset(conn, cmd);
                return ds;
            }
        }

        /// <summary>
        /// Returns the layout rows of one number mask in element order. These are the columns
        /// setNoAsPerNoMask reads to build a formatted number.
        /// </summary>
        public DataSet getNomaskDetByNomaskID(string nomaskID)
        {
            DataBase db = new DataBase();
            string strQry = "SELECT NoElementType, NoElementOrd, ElementWidth, PrefixChar ,SqFillType,saparator,SaparatorPosition  FROM NoMaskDet  "
                         + Settings.dbNoLockString 
                         + "  WHERE R = 0 AND T = 0 AND NomaskID = @NoMaskId ORDER BY NoElementOrd";
            DataSet ds;
            using (IDbConnection conn = db.GetConnection())
            {

                DbCommand cmd = createTextCommand(conn, strQry);
                db.addInParameter(cmd, "@NoMaskId", System.Data.DbType.String, nomaskID);
                ds = db.ExecuteDataset(conn, cmd);
            }
            return ds;
        }

        /// <summary>
        /// Same columns as the mask query above, but filtered by a single detail id, so it yields
        /// at most the rows sharing that NoMaskDetID.
        /// </summary>
        public DataSet getNomaskDetByNoMaskDetID(string nomaskDetID)
        {
            DataBase db = new DataBase();
            string strQry = "SELECT NoElementType, NoElementOrd, ElementWidth, PrefixChar ,SqFillType,"
                          + "  Saparator,SaparatorPosition  FROM NoMaskDet  "
                          + Settings.dbNoLockString
                          + "  WHERE R = 0 AND T = 0 AND NomaskDetID = @NoMaskDetId ORDER BY NoElementOrd";
            DataSet ds;
            using (IDbConnection conn = db.GetConnection())
            {
                DbCommand cmd = createTextCommand(conn, strQry);
                db.addInParameter(cmd, "@NoMaskDetId", System.Data.DbType.String, nomaskDetID);
                ds = db.ExecuteDataset(conn, cmd);
            }
            return ds;
        }

        /// <summary>
        /// Adds up ElementWidth over element types 4, 5 and 6, which setNoAsPerNoMask fills from
        /// pPfix, vcNo and sPfix. For example, widths 3, 5 and 2 give 10.
        /// </summary>
        public int getNoWidthByNoMaskID(string paraNomaskID)
        {
            string strQry = "SELECT sum(ElementWidth) as NoWidth FROM NoMaskDet  "
                       + Settings.dbNoLockString 
                       + "  WHERE NoMaskId = @NoMaskId"
                       + " and  noelementType in (4,5,6) and r = 0 and t = 0 ";
            DataBase db = new DataBase();
            object o;
            using (IDbConnection conn = db.GetConnection())
            {
                DbCommand cmd = createTextCommand(conn, strQry);
                db.addInParameter(cmd, "@NoMaskId", System.Data.DbType.String, paraNomaskID);
                o = cmd.ExecuteScalar();
            }
            return int.Parse(o.ToString());
        }
        /// <summary>
        /// filterString is appended after AND as raw SQL. Every column of the matching live detail
        /// rows is returned in element order.
        /// </summary>
        public DataSet getNomaskDetRows(string filterString)
        {
            string strQry = "select nomaskdet.* FROM nomaskdet WHERE R =0 AND T = 0 AND " + filterString + " ORDER BY NOELEMENTORD";
            DataSet ds;
            DataBase db = new DataBase();
            using (IDbConnection conn = db.GetConnection())
            {
                ds = db.ExecuteDataset(conn, CommandType.Text, strQry);
            }
            return ds;
        }

        /// <summary>
        /// Returns the master's NoGenCode, or an empty string when no live row matches or the
        /// column is NULL.
        /// </summary>
        public string getNoGenCode(string paraNoMastID)
        {
            string strQry = "SELECT NoGenCode FROM NoMast  "
                          + Settings.dbNoLockString
                          + "  WHERE R = 0 AND T = 0 AND NomastId = @NoMastId";
            DataBase db = new DataBase();
            object strCode;
            using (IDbConnection conn = db.GetConnection())
            {
                DbCommand cmd = createTextCommand(conn, strQry);
                db.addInParameter(cmd, "@NoMastId", System.Data.DbType.String, paraNoMastID);
                strCode =  cmd.ExecuteScalar();
            }

            return (strCode == null || strCode == System.DBNull.Value) ? string.Empty : strCode.ToString();

        }


        /// <summary>
        /// Builds the base list of number-generation codes in memory with no database call. The
        /// table is named tblnoGenCode and has Code and Name columns.
        /// </summary>
        public System.Data.DataSet GetNoGenCode()
        {
            System.Data.DataSet ds = new System.Data.DataSet();
            System.Data.DataTable dt = new System.Data.DataTable("tblnoGenCode");
            dt.Columns.Add("Code", typeof(string));
            dt.Columns.Add("Name", typeof(string));
            dt.Rows.Add(new object[] { "S", "sec Wise" });
            dt.Rows.Add(new object[] { "LS", "Loc Sec Wise" });
            dt.Rows.Add(new object[] { "L", "Loc Wise" });
            dt.Rows.Add(new object[] { "LA", "Loc AcHead Wise" });
            ds.Tables.Add(dt);
            return ds;
        }
        /// <summary>
        /// Adds the DT code to the base list. The lower-case column names still resolve, because
        /// DataRow lookup by name ignores case when the name is unique.
        /// </summary>
        public System.Data.DataSet GetNoGenCodeForParty()
        {
            System.Data.DataSet ds = GetNoGenCode();
            System.Data.DataTable dt = ds.Tables["tblnoGenCode"];
            System.Data.DataRow dr = dt.NewRow();
            dr["code"] = "DT";
            dr["name"] = "District Taluk Wise";
            dt.Rows.Add(dr);
            return ds;

        }

        /// <summary>
        /// Adds the N code to the base list in the same way as the party variant.
        /// </summary>
        public System.Data.DataSet GetNoGenCodeForShareAndTran()
        {
            System.Data.DataSet ds = GetNoGenCode();
            System.Data.DataTable dt = ds.Tables["tblnoGenCode"];
            System.Data.DataRow dr = dt.NewRow();
            dr["code"] = "N";
            dr["name"] = "NoMast Wise";
            dt.Rows.Add(dr);
            return ds;

        }

        # region generate new number
        //Global No
        private Number newNo(string nomastID, string locId, string secID, string districtId, string talukId,
                             string districtCode, string talukCode, string locPfix, string secPfix,string parentIdPfix, IDbTransaction tran, DataBase dataBase)
        {
            // These overloads always send the parsed date 1/1/1900 as @date, so every number drawn
            // through them is requested for that same date.
            DateTime dt = DateTime.Parse("1/1/1900");
            return newNo(nomastID, locId, secID, dt, districtId, talukId, districtCode, talukCode, locPfix, secPfix, parentIdPfix, tran, dataBase,string.Empty);
        }

        # region New No By Sequence

        /// <summary>
        /// Loads the active number configuration for a master, date, location and section through
        /// GetNoConfigDetailByNomastid. It then scans the master's mask to see whether a prefix or
        /// suffix element exists. The connection is disposed in the finally block even when the
        /// lookup throws.
        /// </summary>
        public Number getNoConfig(string nomastID, DateTime dt, string strLocID, string strSecID)
        {
            DataBase db = new DataBase();
            Number head = new Number();
            IDbConnection conn = db.GetConnection();
            try
            {
                DbCommand cmd = db.getStoredProcCommand("GetNoConfigDetailByNomastid");
                cmd.CommandType = CommandType.StoredProcedure;
                db.addInParameter(cmd, "@NoMastId", System.Data.DbType.String, nomastID);
                db.addInParameter(cmd, "@date", System.Data.DbType.DateTime, dt);
                db.addInParameter(cmd, "@LocID", System.Data.DbType.String, strLocID);
                db.addInParameter(cmd, "@SecID", System.Data.DbType.String, strSecID);
                DataSet ds = db.ExecuteDataset(conn, cmd);
                DataRow row;
                try
                {
                    // An empty result has no row 0, and that IndexOutOfRange is rethrown as
                    // DALException " Invalid NoId " so callers see a configuration error.
                    row = ds.Tables[0].Rows[0];
                }
                catch(Exception ex)
                {
                    throw new DALException(" Invalid NoId  ", ex, ds);
                }
                // The procedure must return every one of these columns, and the numeric ones must
                // hold integer text, or int.Parse throws.
                head.prdTypeId = row["prdTypeId"] == null ? string.Empty : row["prdTypeId"].ToString();
                head.pPfix = row["pfix"] == null ? string.Empty : row["pfix"].ToString().Trim();
                head.sPfix = row["sfix"] == null ? string.Empty : row["sfix"].ToString().Trim();
                head.noEntryType = row["noEntryType"] == null ? 0 : int.Parse(row["noEntryType"].ToString());
                head.chkDupli = row["chkDupli"] == null ? 0 : int.Parse(row["chkDupli"].ToString());
                head.noGenCode = row["nogencode"] == null ? string.Empty : row["nogencode"].ToString();
                head.sqFillType = row["SQFilltype"] == null ? 0 : int.Parse(row["SQFilltype"].ToString());

                #region

				// The mask is found through NoMaskDB, not through this class's
				// getNoMaskIdByNoMastID, so the fallback rules used here are those of NoMaskDB.
				NoMaskDB noMask = new NoMaskDB();
				string noMask_ID = noMask.getNoMaskIDByNoMastID(nomastID);
				DataSet maskDet = noMask.GetNoMaskDetByNoMaskID(noMask_ID);
				// Both flags start at 0 and are raised only when a matching element appears, so a
				// mask without type 4 or 6 rows reports neither.
				head.enablePfix = 0;
				head.enableSfix = 0;
				foreach (DataRow rw in maskDet.Tables[0].Rows)
				{
					// Rows with no element type are skipped rather than failing the switch.
					if (rw["NoElementType"] == null || rw["NoElementType"] == System.DBNull.Value)
						continue;

					switch (rw["NoElementType"].ToString())
					{
						// Type 4 holds the prefix in setNoAsPerNoMask. If several type 4 rows
						// exist, the separator of the last one wins.
						case "4" :
							head.enablePfix = 1;
							head.sqSaparator = rw["Saparator"] != null ? rw["Saparator"].ToString() : string.Empty;
							break;

						case "6" :
							head.enableSfix = 1;
							break;
					}
				}

                #endregion
            }
            finally
            {
                if (conn != null)
                    conn.Dispose();
            }

            return head;
        }

        # endregion

        /// <summary>
        /// Convenience overload that uses the company's active PHID.
        /// </summary>
        private Number newAcNoByManual(string nomastId, string acHeadId, string locpfix, string secpfix, string pfix, int vcno, string sfix)
        {
            return newAcNoByManual(nomastId, acHeadId, locpfix, secpfix, pfix, vcno, sfix, Common.Settings.companyInfo.ActivePHID);
        }
        /// <summary>
        /// Builds an account number from values the user typed, with no sequence drawn from the
        /// database. The account prefix is looked up from the parent account head.
        /// </summary>
        private Number newAcNoByManual(string nomastId, string acHeadId, string locpfix, string secpfix, string pfix, int vcno, string sfix,string strActivePhid)
        {
            Number number = new Number();
            number.pPfix = pfix;
            number.sPfix = sfix;
            number.vcNo = vcno;
            number.locPfix = locpfix;
            number.secPfix = secpfix;
			number.sqSaparator = string.Empty;
            number.phId = strActivePhid;
            AccountDB  accountDB = new AccountDB();
            string acPfix = accountDB.getAcPfix(acHeadId);
            number.acPfix = acPfix;
            // With no master id the Number comes back with its parts set but no formatted number
            // built. Otherwise the master's mask lays the parts out.
            if (nomastId != string.Empty)
            {
                return setAccountNoAsPerNoMask(number, nomastId);
            }
            return number;

        }

        //main purpose of all the methods  are to generate the no by using Sequence 

        public Number newAcNo(string nomastId, string acheadId, string locId, string secId,string locpfix,string secpfix, IDbTransaction tran, DataBase dataBase)
        {
            // The parent's account prefix goes to newNo as parentIdPfix and ends up in
            // number.acPfix, which mask element type 3 places.
            AccountDB accountDB = new AccountDB();
            string acPfix = accountDB.getAcPfix(acheadId);
            // Calls the fixed-date overload with null district and taluk ids, then rebuilds
            // number.no from the master's mask. The string the procedure returned in number.no is
            // overwritten.
            Number number = newNo(nomastId, locId, secId, null, null, string.Empty, string.Empty,locpfix,secpfix, acPfix, tran, dataBase);
            return setAccountNoAsPerNoMask(number, nomastId);
        }


    /// <summary>
    /// Same result as newAcNo. Other masters share the account numbering path.
    /// </summary>
    public Number newOtherMasterNo(string nomastId, string acheadId, string locId, string secId, string locpfix, string secpfix,IDbTransaction tran, DataBase dataBase)
    {
        return newAcNo(nomastId, acheadId, locId, secId, locpfix, secpfix, tran, dataBase);
    }

    /// <summary>
    /// Always formats with the mask whose id is "#NOMASK1", whatever master the number came from.
    /// </summary>
    public Number setAccountNoAsPerNoMask(Number number)
    {
        DataSet nomaskDet = getNomaskDetByNomaskID("#NOMASK1");
        return setNoAsPerNoMask(number, nomaskDet.Tables[0]);
    }

    /// <summary>
    /// Formats using the mask resolved for this master, which falls back to "#NOMASK1" when nothing
    /// specific is configured.
    /// </summary>
    public Number setAccountNoAsPerNoMask(Number number, string strNomastID)
    {
        string noMaskID = getNoMaskIdByNoMastID(strNomastID);
        DataSet nomaskDet = getNomaskDetByNomaskID(noMaskID);
        return setNoAsPerNoMask(number, nomaskDet.Tables[0]);
    }

        /// <summary>
        /// Resolves which mask a master uses in three steps: a NoMastMask row for this exact
        /// master, else a row with no master but the master's NoMastType, else "#NOMASK1".
        /// </summary>
        public string getNoMaskIdByNoMastID(string strNoMastId)
        {
            string strNoMaskId;
            // The id is embedded as a quoted literal because GetNoMaskIDByCondi takes raw SQL
            // text.
            string strCondi = "NoMastId = '" + sqlLiteral(strNoMastId) + "'";
            strNoMaskId = GetNoMaskIDByCondi(strCondi);
            if (strNoMaskId == string.Empty)
            {
                // Needs the NoMast row to exist, because Rows[0] is read to get NoMastType.
                DataSet ds = this.getByID(strNoMastId);
                // When the master has no type, the condition stays "NoMastId is null" alone, and
                // the first generic mask row found is taken.
                strCondi = "NoMastId   is null ";
                if (ds.Tables[0].Rows[0]["NoMAstType"] != null &&
                    ds.Tables[0].Rows[0]["NoMAstType"] != System.DBNull.Value)
                {
                    strCondi = strCondi + " and NoMastType = '" + sqlLiteral(ds.Tables[0].Rows[0]["NoMAstType"]) + "'";
                }

                strNoMaskId = GetNoMaskIDByCondi(strCondi);
            }
            if (strNoMaskId == string.Empty)
            {
                strNoMaskId = "#NOMASK1";
            }
            return strNoMaskId;
     }

        /// <summary>
        /// Draws a party number with district and taluk ids passed to the procedure. The result is
        /// formatted by the party mask chosen from the returned noGenCode.
        /// </summary>
        public Number newPartyNo(string nomastId, string locId, string secId, string districtId, string talukId,
                                 string locpfix, string secpfix, string districtCode, string talukCode, IDbTransaction tran, DataBase dataBase)
        {
            Number number = newNo(nomastId, locId, secId, districtId, talukId, districtCode, talukCode, locpfix, secpfix, string.Empty, tran, dataBase);
            return setPartyNoAsPerNoMask(number);
        }

        /// <summary>
        /// Convenience overload that uses the company's active PHID.
        /// </summary>
        public Number newPartyNoByMannual(string nomastId, string locpfix, string secPfix, string pfix, int vcno, string sfix,
                                          string districtCode, string talukCode, IDbTransaction tran, DataBase dataBase)
        {
            return newPartyNoByMannual(nomastId, locpfix, secPfix, pfix, vcno, sfix, districtCode, talukCode, tran, dataBase, Common.Settings.companyInfo.ActivePHID);
        }
    /// <summary>
    /// Builds a party number from typed values with no sequence drawn. tran and dataBase are
    /// accepted but not used in this body.
    /// </summary>
    public Number newPartyNoByMannual(string nomastId, string locpfix, string secPfix, string pfix, int vcno, string sfix,
                                          string districtCode, string talukCode, IDbTransaction tran, DataBase dataBase, string strActivePhId)
    {
        Number number = new Number();
        number.locPfix = locpfix;
        number.secPfix = secPfix;
        number.pPfix = pfix;
        number.sPfix = sfix;
        number.vcNo = vcno;
        number.phId = strActivePhId;
        number.districtCode = districtCode;
        number.talukCode = talukCode;
        number.sqSaparator = string.Empty;
        // The master "#PG" is laid out with the DT mask, and every other master with the LS one.
        // That choice decides which mask setPartyNoAsPerNoMask applies.
        switch (nomastId.Trim())
        {
            case "#PG" :
                number.noGenCode = "DT";
                break;

            default :
                number.noGenCode = "LS";
                break;
        }
        return setPartyNoAsPerNoMask(number);
    }


        /// <summary>
        /// DT numbers use mask "#NOMASK4", and any other code, including an empty one, uses
        /// "#NOMASK2".
        /// </summary>
        public Number setPartyNoAsPerNoMask(Number number)
        {
            switch (number.noGenCode)
            {
                case "DT" :
                    DataSet nomaskDet = getNomaskDetByNomaskID("#NOMASK4");
                    return setNoAsPerNoMask(number, nomaskDet.Tables[0]);

                default :
                    nomaskDet = getNomaskDetByNomaskID("#NOMASK2");
                    return setNoAsPerNoMask(number, nomaskDet.Tables[0]);
            }
        }

        /// <summary>
        /// Draws a number and formats it with the fixed "#NOMASK1" mask, not a mask chosen by the
        /// master.
        /// </summary>
        public Number newPayOrgNo(string nomastId, string locId, string secId,string locpfix,string secpfix, IDbTransaction tran, DataBase dataBase)
        {
            Number number = newNo(nomastId, locId, secId, null, null, string.Empty, string.Empty,locpfix,secpfix, string.Empty, tran, dataBase);
            return setAccountNoAsPerNoMask(number);
        }
        /// <summary>
        /// Manual counterpart that builds from typed parts and formats with "#NOMASK1". The PHID is
        /// not set here.
        /// </summary>
        public Number newPayOrgNoByMannual(string locpfix, string secPfix, string pfix, int vcno, string sfix, IDbTransaction tran, DataBase dataBase)
        {
            Number number = new Number();
            number.locPfix = locpfix;
            number.secPfix = secPfix;
            number.pPfix = pfix;
            number.sPfix = sfix;
            number.vcNo = vcno;
            number.sqSaparator = string.Empty;
            return setAccountNoAsPerNoMask(number);
        }

        /// <summary>
        /// Looks up "#NOMASK3" through the detail-id query, so it is treated as a NoMaskDetID
        /// rather than a mask id.
        /// </summary>
        private Number setPayOrgNoAsPerNoMask(Number number)
        {
            DataSet nomaskDet = getNomaskDetByNoMaskDetID("#NOMASK3");
            return setNoAsPerNoMask(number, nomaskDet.Tables[0]);
        }


        /// <summary>
        /// Draws a number with no account prefix and formats it with the "#NOMASKORGMAST" mask.
        /// </summary>
        public Number newAcNoOrgMast(string nomastId, string locId, string secId,string locpfix,string secpfix, IDbTransaction tran, DataBase dataBase)
        {
            string acPfix = string.Empty;
            Number number = newNo(nomastId, locId, secId, null, null, string.Empty, string.Empty,locpfix,secpfix, string.Empty, tran, dataBase);
            return setOrgMastNoAsPerNoMask(number);
        }

        /// <summary>
        /// Convenience overload that uses the company's active PHID.
        /// </summary>
        public Number newOrgMastAcNoByManual(string locpfix, string secpfix, string pfix, int vcno, string sfix)
        {
            return newOrgMastAcNoByManual(locpfix, secpfix, pfix, vcno, sfix,Common.Settings.companyInfo.ActivePHID);
        }
        /// <summary>
        /// Builds an organisation-master number from typed parts and formats it with the
        /// "#NOMASKORGMAST" mask.
        /// </summary>
        public Number newOrgMastAcNoByManual(string locpfix, string secpfix, string pfix, int vcno, string sfix,string strActivePHID)
        {
            Number number = new Number();
            number.pPfix = pfix;
            number.sPfix = sfix;
            number.vcNo = vcno;
            number.locPfix = locpfix;
            number.secPfix = secpfix;
            number.sqSaparator = string.Empty;
            number.phId = strActivePHID;
            return setOrgMastNoAsPerNoMask(number);
        }

        /// <summary>
        /// Every organisation-master number, drawn or manual, goes through this one fixed mask.
        /// </summary>
        private Number setOrgMastNoAsPerNoMask(Number number)
        {
            DataSet nomaskDet = getNomaskDetByNomaskID("#NOMASKORGMAST");
            return setNoAsPerNoMask(number, nomaskDet.Tables[0]);
        }

        /// <summary>
        /// Draws a bill number for the given date and keeps the procedure's formatted string
        /// instead of rebuilding it from a mask.
        /// </summary>
        private Number newBillNo(string nomastId, string locId, string secId,string locpfix,string secpfix,
        DateTime date, IDbTransaction tran, DataBase dataBase)
        {
            Number number = newNo(nomastId, locId, secId, date, null, null, string.Empty, string.Empty, locpfix, secpfix, string.Empty, tran, dataBase,string.Empty);
            DataSet ds = this.getByID(nomastId);
            // When the master's BrPrefixType is "1", branch prefixes are put in front. For
            // example, loc "A", sec "B" and number "00042" give "AB00042".
            if (ds.Tables[0].Rows[0]["BrPrefixType"].ToString().Trim() == "1")
            {
                number.no = filllocsecprefix(number.no, locpfix, secpfix);
            }
            return number;
        }

        /// <summary>
        /// Same as the overload above, but AddSq is forwarded to the procedure.
        /// createNewTransactionNumber passes the row's Pfix through it.
        /// </summary>
        private Number newBillNo(string nomastId, string locId, string secId, string locpfix, string secpfix,
        DateTime date, IDbTransaction tran, DataBase dataBase,string AddSq)
        {
            Number number = newNo(nomastId, locId, secId, date, null, null, string.Empty, string.Empty, locpfix, secpfix, string.Empty, tran, dataBase, AddSq);
            DataSet ds = this.getByID(nomastId);
            if (ds.Tables[0].Rows[0]["BrPrefixType"].ToString().Trim() == "1")
            {
                number.no = filllocsecprefix(number.no, locpfix, secpfix);
            }
            return number;
        }

        /// <summary>
        /// Public form of the bill-number path for reference numbers. It uses the same
        /// date-specific draw and the same BrPrefixType rule.
        /// </summary>
        public Number newRefNo(string nomastId, string locId, string secId, string locpfix, string secpfix,
            DateTime date, IDbTransaction tran, DataBase dataBase)
        {
            Number number = newNo(nomastId, locId, secId, date, null, null, string.Empty,string.Empty, locpfix, secpfix, string.Empty, tran, dataBase,string.Empty);
            DataSet ds = this.getByID(nomastId);
            if (ds.Tables[0].Rows[0]["BrPrefixType"].ToString().Trim() == "1")
            {
                number.no = filllocsecprefix(number.no, locpfix, secpfix);
            }
            return number;
        }

        /// <summary>
        /// Rebuilds number.no from its parts by walking the mask rows in element order. It also
        /// appends the prefix, counter and suffix parts to shortAc. Each element is left-padded to
        /// ElementWidth with PrefixChar. A width of 0 leaves the element unpadded and may attach a
        /// separator. Example: rows (type 1, width 2, '0') and (type 5, width 5, '0') with locPfix
        /// "7" and vcNo 42 give no "0700042", and add "42" to shortAc.
        /// </summary>
        public Number setNoAsPerNoMask(Number number, DataTable curNoMaskDetTable)
        {
            // no and pZero are cleared first, so any string newNo returned is discarded and only
            // the mask layout remains.
            number.no = string.Empty;
            number.pZero = string.Empty ;
            int elementType;
            int elementWidth;
            int Saparatorposition;
            char repeatChar;
            string Saparator;
            string curElement = string.Empty;
            string strCurPfix = string.Empty;
            // The "1=1" filter selects every row, and the sort argument orders them by
            // NoElementOrd whatever their order in the table.
            foreach (DataRow row in curNoMaskDetTable.Select("1=1", "NoElementOrd"))
            {
                elementType = int.Parse(row["NoElementType"].ToString());
                elementWidth = int.Parse(row["ElementWidth"].ToString());
                // Only types 4, 5 and 6 set strCurPfix, so shortAc collects prefix, counter and
                // suffix and leaves out location, section, account, district and taluk parts.
                strCurPfix = string.Empty;
                // DBNull separators and positions become empty and 0, so a missing position means
                // the separator goes before the element.
                Saparator = row["Saparator"] != null && row["Saparator"] != System.DBNull.Value ? row["Saparator"].ToString() : string.Empty;
                
                Saparatorposition = row["SaparatorPosition"] != null && row["SaparatorPosition"] != System.DBNull.Value ? int.Parse(row["SaparatorPosition"].ToString()) : 0;

                // A non-empty PrefixChar must trim to exactly one character, because char.Parse
                // accepts only a single-character string. An empty one pads with spaces.
                if (row["PrefixChar"].ToString() != "")
                {
                    repeatChar = char.Parse(row["PrefixChar"].ToString().Trim());
                }
                else
                {
                    repeatChar = char.Parse(" ");
                }

                switch (elementType)
                {
                    case 1:  //'Local Prefix
                        curElement = number.locPfix.Trim();
                        break;
                    case 2: //'Sector Prefix
                        // If the location and section prefixes are equal, the section slot is
                        // filled with zeros only. For example, width 3 gives "000".
                        if (number.locPfix.Equals(number.secPfix))
                        {
                            curElement = "0";
                            repeatChar = char.Parse("0");
                        }
                        else
                        {
                            curElement = number.secPfix.Trim();
                        }
                        break;
                    case 3:
                        // acPfix is null unless the Number came through a path that sets it, such
                        // as newNo's parentIdPfix or newAcNoByManual.
                        curElement = number.acPfix.Trim();
                        break;
                    case 4:
                        curElement = number.pPfix.Trim();
                        strCurPfix = curElement;
                        break;
                    case 5:
                        // The counter is taken as plain decimal text before padding. For example,
                        // vcNo 42 with width 5 and '0' becomes "00042".
                        curElement = number.vcNo.ToString().Trim();
                        strCurPfix = curElement;
                        break;
                    case 6:
                        curElement = number.sPfix.Trim();
                        strCurPfix = curElement;
                        break;
                    case 7:
                        curElement = number.districtCode.Trim();
                        break;
                    case 8:
                        curElement = number.talukCode.Trim();
						break;
                }

                if (elementWidth > 0)
                {

                    // PadLeft never truncates, so a value longer than the width is kept whole and
                    // the number grows past the mask width.
                    curElement = curElement.PadLeft(elementWidth, repeatChar);
                    number.no = number.no + curElement;
                    // shortAc gets the unpadded part. With the example above it gains "42" while
                    // no gains "00042".
                    number.shortAc = number.shortAc + strCurPfix;
                }
                else
                {
                    // The separator is applied only to zero-width elements. Padded elements are
                    // simply concatenated.
                    if (Saparator != string.Empty)
                    {
                        // Position 0 puts the separator before the element, any other value puts
                        // it after. For example, "/" with element "A" gives "/A" or "A/".
                        if (Saparatorposition == 0)
                        {
                            number.no = number.no + Saparator.ToString().Trim() + curElement;
                            number.shortAc = number.shortAc + Saparator.ToString().Trim() + strCurPfix;
                        }
                        else
                        {
                            number.no = number.no + curElement + Saparator.ToString().Trim();
                            number.shortAc = number.shortAc + strCurPfix + Saparator.ToString().Trim();
                        }
                    }
                    else
                    {
                        number.no = number.no + curElement;
                        number.shortAc = number.shortAc + strCurPfix;
                    }
                }
            }
            return number;
        }

        /// <summary>
        /// Puts the section prefix in front of the number first and the location prefix in front of
        /// that, so the location ends up leftmost. Null or empty prefixes are skipped.
        /// </summary>
        private string filllocsecprefix(string strNo, string locpfix, string secpfix)
        {
            string strNewNo = strNo;
            if (secpfix != null && secpfix != string.Empty)
            {
                strNewNo = secpfix.Trim() + strNewNo;

            }

            if (locpfix != null && locpfix != string.Empty)
            {
                strNewNo = locpfix.Trim() + strNewNo;

            }
            return strNewNo;
        }
        /// <summary>
        /// Builds a key by joining the master's Abrv and the number with "^". For example, "INV"
        /// and "AB00042" give "INV^AB00042". The NoMast row must exist.
        /// </summary>
        private string getIdforCode(string strNo, string nomastID)
        {

            DataSet ds = getByID(nomastID);
            string strID = ds.Tables[0].Rows[0]["Abrv"].ToString().Trim() + "^" + strNo;
            return strID;

        }
        /// <summary>
        /// Convenience overload that takes location, financial-year dates and section from
        /// Settings.locationInfo.
        /// </summary>
        public bool validateDuplicateTransactionManualNumber(DataRow myRow, DataTable myTable, string noFieldName,
            string dtFieldName, IDbTransaction tran, DataBase dataBase)
        {
            return validateDuplicateTransactionManualNumber(myRow, myTable, noFieldName, dtFieldName, tran, dataBase,
            Settings.locationInfo.locationID, Settings.locationInfo.yearStartDt, Settings.locationInfo.yearEndDt, Settings.locationInfo.SecID);
        }

        /// <summary>
        /// Checks whether a manually entered number on myRow is already used by another row of
        /// myTable. It returns false only when a live row with the same number and scope exists and
        /// its primary key differs from myRow's. Rows with NoEntryType "0", and null rows, always
        /// pass.
        /// </summary>
        public bool validateDuplicateTransactionManualNumber(DataRow myRow, DataTable myTable, string noFieldName,
        string dtFieldName, IDbTransaction tran, DataBase dataBase, string strlocInfoLocID, string strlocInfoyearStartDt,
            string strlocInfoyearEndDt, string strlocInfoSecID)
        {
            bool blnIsAcceptable = true;
            string mastID;

            if (myRow != null)
            {
                if (myRow["NoEntryType"].ToString() != "0")
                {
                    mastID = string.Empty;
                    // Reads the configuration for the row's own master and date to learn the scope
                    // code, the duplicate-check switch and the check period.
                    Number number = getNoConfig(myRow["NoMastId"].ToString(), DateTime.Parse(myRow[dtFieldName].ToString()), strlocInfoLocID,
                        strlocInfoSecID);
                    // Concatenating myTable uses DataTable.ToString, which gives the table name
                    // when no display expression is set. The table name must therefore match the
                    // database table.
                    string noConfigCondi = myTable + ".NomastId ='" + sqlLiteral(myRow["NomastId"]) + "'";

                    // Codes L, S and LS narrow the check to the row's location, its section or
                    // both. Any other code, such as LA, leaves the check across the whole master.
                    if (number.noGenCode != null && number.noGenCode != string.Empty)
                    {
                        switch (number.noGenCode)
                        {
                            case "L" :
                                noConfigCondi = noConfigCondi + " AND " + myTable + ".LocId ='" + sqlLiteral(myRow["LocId"]) + "'";
                                break;
                            case "S" :
                                noConfigCondi = noConfigCondi + " AND " + myTable + ".SecId ='" + sqlLiteral(myRow["SecId"]) + "'";
                                break;
                            case "LS" :
                                noConfigCondi = noConfigCondi + " AND " + myTable + ".LocId ='" + sqlLiteral(myRow["LocId"]) + "'";
                                noConfigCondi = noConfigCondi + " AND " + myTable + ".SecId ='" + sqlLiteral(myRow["SecId"]) + "'";
                                break;
                        }
                    }

                    // With chkDupli other than 1, or a period code not listed, no query runs.
                    // mastID then stays empty and the row is accepted.
                    if (number.chkDupli == 1)
                    {
                        switch (number.prdTypeId)
                        {
                            case "#NR" :
                                mastID = getMastID(myTable, noFieldName, myRow[noFieldName].ToString(), noConfigCondi, tran, dataBase);
                                break;

                            case "#NY" : //To check Duplication cycle Yearwise
                                // The window runs from Utility's calendar-year start for the row
                                // date to one year later, and both ends are inclusive (>= and <=).
                                DateTime clyrStartDate = Utility.getClYrStartDt(DateTime.Parse(myRow[dtFieldName].ToString()));
                                DateTime clyrEndDate = clyrStartDate.AddYears(1);
                                string clyrStartDt = Utility.CleanDate(clyrStartDate.ToString());
                                string clyrEndDt = Utility.CleanDate(clyrEndDate.ToString());
                                noConfigCondi = noConfigCondi + " AND " + myTable + "." + dtFieldName + ">= '" + clyrStartDt + "'";
                                noConfigCondi = noConfigCondi + " AND " + myTable + "." + dtFieldName + "<= '" + clyrEndDt + "'";
                                mastID = getMastID(myTable, noFieldName, myRow[noFieldName].ToString(), noConfigCondi, tran, dataBase);
                                break;

                            case "#ND" : //To check Duplication cycle Datewise
                                string strDt = Utility.CleanDate(myRow[dtFieldName].ToString());
                                noConfigCondi = noConfigCondi + " AND " + myTable + "." + dtFieldName + "='" + strDt + "'";
                                mastID = getMastID(myTable, noFieldName, myRow[noFieldName].ToString(), noConfigCondi, tran, dataBase);
                                break;

                            case "#NF" : //To check Duplication FinYear wise for Local
                                string strStartDt;
                                string strEndDt;
                                // For the current location the year dates come from the passed
                                // values. Any other location has its financial year read from
                                // LocDB.
                                if (myRow["LocId"].ToString().Equals(strlocInfoLocID))
                                {
                                    strStartDt = Utility.CleanDate(strlocInfoyearStartDt);
                                    strEndDt = Utility.CleanDate(strlocInfoyearEndDt);
                                }
                                else
                                {
                                    LocDB locDB = new LocDB();
                                    strStartDt = Utility.CleanDate(locDB.getYearStartDate(myRow["LocId"].ToString()));
                                    strEndDt = Utility.CleanDate(locDB.getYearEndDate(myRow["LocId"].ToString()));
                                }
                                noConfigCondi = noConfigCondi + " AND " + myTable + "." + dtFieldName + ">= '" + strStartDt + "'";
                                noConfigCondi = noConfigCondi + " AND " + myTable + "." + dtFieldName + "<= '" + strEndDt + "'";
                                mastID = getMastID(myTable, noFieldName, myRow[noFieldName].ToString(), noConfigCondi, tran, dataBase);
                                break;

                            case "#NT" : //To check Duplication cycle Monthwise
                                // Month window: from the month start to the same day one month
                                // later, with both ends inclusive.
                                DateTime startMonthDate = Utility.getMonthStartDt(DateTime.Parse(myRow[dtFieldName].ToString()));
                                DateTime endMonthDate = startMonthDate.AddMonths(1);
                                string strstartMonthDt = Utility.CleanDate(startMonthDate.ToString());
                                string strEnddMonthDt = Utility.CleanDate(endMonthDate.ToString());
                                noConfigCondi = noConfigCondi + " AND " + myTable + "." + dtFieldName + ">= '" + strstartMonthDt + "'";
                                noConfigCondi = noConfigCondi + " AND " + myTable + "." + dtFieldName + "<= '" + strEnddMonthDt + "'";
                                mastID = getMastID(myTable, noFieldName, myRow[noFieldName].ToString(), noConfigCondi, tran, dataBase);
                                break;
                        }
                    }

                    // An empty or null result means no other row holds the number.
                    if (mastID != null)
                    {
                        if (mastID != string.Empty)
                        {
                            // Only the first primary-key column is compared, so myTable needs a
                            // primary key, and a single-column key is fully compared.
                            DataColumn[] dcMyTabPrimaryKeys = myTable.PrimaryKey;
                            string strMyTabMastId = dcMyTabPrimaryKeys[0].ColumnName;
                            if (mastID != myRow[strMyTabMastId].ToString())
                                blnIsAcceptable = false;
                        }
                    }
                }
            }
            return blnIsAcceptable;
        }

        /// <summary>
        /// Returns the first-key-column value of the first live row holding this number and
        /// matching the extra condition, or an empty string when none matches. It runs inside the
        /// caller's transaction.
        /// </summary>
        private string getMastID(DataTable myTable,string noFieldName,string number,string noconfigCondi,
         IDbTransaction tran, DataBase dataBase)
        {
            DataColumn[] dcMyTabPrimaryKeys = myTable.PrimaryKey;
            string strMyTabMastId = dcMyTabPrimaryKeys[0].ColumnName;
            // Table and column names are concatenated into the SQL, while the number itself is
            // bound as @No.
            string strSql = "Select " + myTable + "." + strMyTabMastId + " FROM " + myTable + "  " + Settings.dbNoLockString 
                            + "  WHERE "
                            + myTable + "." + noFieldName + " = @No AND "
                            + myTable + ".R = 0 ";
             // A condition is appended only when one was given.
             if ((noconfigCondi != string.Empty) && (noconfigCondi != null))
            {
                strSql = strSql + " AND " + noconfigCondi;
            }
            DbCommand cmd = createTextCommand(tran, strSql);
            dataBase.addInParameter(cmd, "@No", System.Data.DbType.String, number);
            object mastID = cmd.ExecuteScalar();
            // ExecuteScalar gives null when no row matches, which maps to an empty string. A
            // DBNull key would print as empty too.
            return (mastID == null ? string.Empty : mastID.ToString());
        }

        /// <summary>
        /// Convenience overload that uses the company's aiscustomerID.
        /// </summary>
        public string newId(string nomastId, string locId, string secId, string locpfix, string secpfix)
        {
            return newId(nomastId, locId, secId, locpfix, secpfix, Common.Settings.companyInfo.aiscustomerID);
        }

        /// <summary>
        /// Draws a number in a short transaction of its own and turns it into a string id. Example:
        /// number "00042", loc "A", sec "B", Abrv "INV" and customer "C1" give "C1_INV^AB00042".
        /// </summary>
        public string newId(string nomastId, string locId, string secId, string locpfix, string secpfix, string strAisCustomerID)
        {
            DataBase db = new DataBase();
            string strId = string.Empty;
            Number number;
            using (IDbConnection conn = db.GetConnection())
            {
                // The draw is committed at once, so the counter advances even if the caller never
                // stores the id.
                IDbTransaction tran = conn.BeginTransaction();
                number = newNo(nomastId, locId, secId, null, null, string.Empty, string.Empty, locpfix, secpfix, string.Empty, tran, db);
                tran.Commit();
            }
            // Prefixes are added after the connection has closed, so only the sequence draw sits
            // inside the transaction.
            strId = filllocsecprefix(number.no, locpfix, secpfix);
            strId = getIdforCode(strId, nomastId);
            strId = strAisCustomerID + "_" + strId;
            return strId;
        }

        /// <summary>
        /// Convenience overload that uses the company's aiscustomerID.
        /// </summary>
        public string getIdForSubAccount(Number number, string acParentID)
        {
            return getIdForSubAccount(number, acParentID, Common.Settings.companyInfo.aiscustomerID);
        }

        /// <summary>
        /// Joins customer, parent, location, section, prefix, counter and suffix with "_". For
        /// example, "C1","P9","01","02","","5","" gives "C1_P9_01_02__5_". Empty parts keep their
        /// separators.
        /// </summary>
        public string getIdForSubAccount(Number number, string acParentID, string aisCustomerID)
        {
            string strId = aisCustomerID.Trim();
            strId = strId + "_" + acParentID.Trim()
                  + "_" + number.locPfix.Trim()
                  + "_" + number.secPfix.Trim()
                  + "_" + number.pPfix.Trim()
                  + "_" + number.vcNo.ToString().Trim()
                  + "_" + number.sPfix.Trim();
            return strId;
        }

        /// <summary>
        /// Convenience overload that uses the company's aiscustomerID.
        /// </summary>
        public string getIdForParty(Number number)
        {
            return getIdForParty(number, Common.Settings.companyInfo.aiscustomerID);
        }

        /// <summary>
        /// DT numbers use district, taluk and counter after location and section, and other codes
        /// use prefix, counter and suffix. For example, a DT id reads "C1_01_02_D3_T4_5".
        /// </summary>
        public string getIdForParty(Number number, string strAisCustomerID)
        {
            string strId = strAisCustomerID.Trim() + "_" + number.locPfix.Trim() + "_" + number.secPfix.Trim();
            switch (number.noGenCode)
            {
                case "DT" :
                    strId = strId + "_" + number.districtCode.Trim()
                          + "_" + number.talukCode.Trim()
                          + "_" + number.vcNo.ToString().Trim();
                    break;

                default :
                    strId = strId + "_" + number.pPfix.Trim()
                          + "_" + number.vcNo.ToString().Trim()
                          + "_" + number.sPfix.Trim();
                    break;
            }
            return strId;
        }

        /// <summary>
        /// Convenience overload that uses the company's aiscustomerID.
        /// </summary>
        public string getIdForPayOrgMast(Number number)
        {
            return getIdForPayOrgMast(number, Common.Settings.companyInfo.aiscustomerID);
        }

        /// <summary>
        /// Same layout as a sub-account id without the parent part, with every part separated by
        /// "_".
        /// </summary>
        public string getIdForPayOrgMast(Number number, string strAiscustomerId)
        {
            string strId = strAiscustomerId.Trim()
                         + "_" + number.locPfix.Trim()
                         + "_" + number.secPfix.Trim()
                         + "_" + number.pPfix.Trim()
                         + "_" + number.vcNo.ToString().Trim()
                         + "_" + number.sPfix.Trim();
            return strId;
        }

        /// <summary>
        /// Convenience overload that uses the company's aiscustomerID.
        /// </summary>
        public string getIdForOrgMast(Number number)
        {
            return getIdForOrgMast(number, Common.Settings.companyInfo.aiscustomerID);
        }

        /// <summary>
        /// Only the customer id is followed by "_". The remaining parts run together, so
        /// "C1","01","02","","5","" gives "C1_01025".
        /// </summary>
        public string getIdForOrgMast(Number number, string strAisCustomerID)
        {
            string strId = strAisCustomerID.Trim() + "_"
                         + number.locPfix.Trim()
                         + number.secPfix.Trim()
                         + number.pPfix.Trim()
                         + number.vcNo.ToString().Trim()
                         + number.sPfix.Trim();
            return strId;
        }

        /// <summary>
        /// Returns the first live NoMastMask id matching a raw SQL condition, or an empty string
        /// when there is none or the value is NULL.
        /// </summary>
        public string GetNoMaskIDByCondi(string strCondi)
        {
            DataBase db = new DataBase();
            string strQry = "SELECT NomastMask.NoMaskId FROM NoMastMask  "
                          + Settings.dbNoLockString
                          + " where NoMastMask.R=0  and " + strCondi;
            object oNoMaskId;
            using (IDbConnection conn = db.GetConnection())
            {
                oNoMaskId = db.ExecuteScalar(conn, CommandType.Text, strQry);
            }
            return (oNoMaskId == null || oNoMaskId == System.DBNull.Value) ? string.Empty : oNoMaskId.ToString();
        }

        /// <summary>
        /// Returns the next counter text for a master from the highest live NoTran LastNo.
        /// </summary>
        public string getLastNoByNoMastID(string strNoMastID)
        {
            DataBase db = new DataBase();
            string strQry = "SELECT  Max(LastNo) from notran  "
                          + Settings.dbNoLockString
                          + " where NoTran.R=0  and NoMastId = @NoMastId";
            object oLastNo;
            using (IDbConnection conn = db.GetConnection())
            {
                DbCommand cmd = createTextCommand(conn, strQry);
                db.addInParameter(cmd, "@NoMastId", System.Data.DbType.String, strNoMastID);
                oLastNo = cmd.ExecuteScalar();
            }
            // With no NoTran rows the result is "000000001". Otherwise nine zeros are put in front
            // of max+1, so max 41 gives "00000000042", and the length depends on the digit count.
            return (oLastNo == null || oLastNo == System.DBNull.Value) ? "000000001" : "000000000" + (int.Parse(oLastNo.ToString()) + 1).ToString();
        }

        # endregion
        /// <summary>
        /// Same as the fixed-date overload but forwards AddSq to the procedure.
        /// </summary>
        private Number newNo(string nomastID, string locId, string secID, string districtId, string talukId,
                                 string districtCode, string talukCode, string locPfix, string secPfix, string parentIdPfix, IDbTransaction tran, DataBase dataBase, string AddSq)
        {
            DateTime dt = DateTime.Parse("1/1/1900");
            return newNo(nomastID, locId, secID, dt, districtId, talukId, districtCode, talukCode, locPfix, secPfix, parentIdPfix, tran, dataBase, AddSq);
        }
        /// <summary>
        /// Core draw. It runs GetNewNoAddSequence in the caller's transaction, so the counter
        /// update commits or rolls back with the caller's work. The returned prefix, counter,
        /// formatted number, generation code and separator are copied into a new Number, together
        /// with the branch and district values the caller passed.
        /// </summary>
        private Number newNo(string nomastID, string locID, string secID, DateTime dt, string districtId, string talukId,
                             string districtCode, string talukCode, string locPfix, string secPfix,string parentIdPfix, IDbTransaction tran,
                             DataBase dataBase,string AddSq)
        {
            // sub routine to create a new no in notran with a counter value and returns the required nomenclature

            Number number = new Number();
            // The command comes from the DataBase helper and is not bound to a connection here.
            // ExecuteNonQuery(tran, cmd) below runs it on the transaction.
            System.Data.Common.DbCommand cmd = dataBase.getStoredProcCommand("GetNewNoAddSequence");
            cmd.CommandType = CommandType.StoredProcedure;
            dataBase.addInParameter(cmd, "@NoMastId", System.Data.DbType.String, nomastID);
            dataBase.addInParameter(cmd, "@date", System.Data.DbType.DateTime, dt);
            dataBase.addInParameter(cmd, "@NoLocId", System.Data.DbType.String, locID);
            dataBase.addInParameter(cmd, "@NoSecId", System.Data.DbType.String, secID);
            // The active PHID always comes from Settings, not from a parameter.
            dataBase.addInParameter(cmd, "@PhID", System.Data.DbType.String, Common.Settings.companyInfo.ActivePHID);
                dataBase.addInParameter(cmd, "@ShgDistrictID", System.Data.DbType.String, districtId);
                dataBase.addInParameter(cmd, "@ShgTalukID", System.Data.DbType.String, talukId);
            dataBase.addInParameter(cmd, "@AddSq", System.Data.DbType.String, AddSq);

            // Output sizes cap what the procedure can return. Prefix and suffix take 15 characters
            // and the formatted number 50.
            dataBase.addOutParameter(cmd, "@mOutSFix", System.Data.DbType.String, 15);
            dataBase.addOutParameter(cmd, "@mOutPFix", System.Data.DbType.String, 15);
            dataBase.addOutParameter(cmd, "@mOutVcno", System.Data.DbType.Int32, 4);
            dataBase.addOutParameter(cmd, "@mOutNo", System.Data.DbType.String, 50);
            dataBase.addOutParameter(cmd, "@mNoGenCode", System.Data.DbType.String, 10);
            dataBase.addOutParameter(cmd, "@mSQPosition", System.Data.DbType.Int32, 4);
            dataBase.addOutParameter(cmd, "@mSQSaparator", System.Data.DbType.String, 10);
            dataBase.addOutParameter(cmd, "@mEnableAddSq", System.Data.DbType.Int32, 4);
            dataBase.ExecuteNonQuery(tran, cmd);
            object oSfix = dataBase.getParameterValue(cmd, "@mOutSFix");
            object oPfix = dataBase.getParameterValue(cmd, "@mOutPFix");
            object oVcno = dataBase.getParameterValue(cmd, "@mOutVcno");
            object oNo = dataBase.getParameterValue(cmd, "@mOutNo");
            object oNoGenCode = dataBase.getParameterValue(cmd, "@mNoGenCode");
            object oSqSaparator = dataBase.getParameterValue(cmd, "@mSQSaparator");
            number.phId = Common.Settings.companyInfo.ActivePHID;
            // A DBNull output prints as an empty string, so missing prefix or suffix values become
            // "".
            number.sPfix = oSfix.ToString().Trim();
            number.pPfix = oPfix.ToString().Trim();
            // A missing counter is treated as a failed draw and aborts with an exception. The
            // caller's transaction is left for the caller to roll back.
            if (oVcno == null || oVcno == System.DBNull.Value)
            {
                throw new Exception("Invalid Number (Number is Empty)");

            }
            else
            {
                number.vcNo = int.Parse(oVcno.ToString().Trim());
            }
            // This is the procedure's formatted number. Callers that apply a mask afterwards
            // replace it, while the bill and reference paths keep it.
            number.no = oNo.ToString().Trim();
            number.locPfix = locPfix;
            number.secPfix = secPfix;
            number.districtCode = districtCode;
            number.talukCode = talukCode;
            number.acPfix = parentIdPfix;
            number.noGenCode = oNoGenCode.ToString();
            number.sqSaparator = oSqSaparator.ToString();
            return number;
        }
        /// <summary>
        /// Account draw that forwards AddSq. createNewAccountNumber uses it with the row's Pfix.
        /// </summary>
        private Number newAcNo(string nomastId, string acheadId, string locId, string secId, string locpfix,
            string secpfix, IDbTransaction tran, DataBase dataBase, string AddSq)
        {
            AccountDB accountDB = new AccountDB();
            string acPfix = accountDB.getAcPfix(acheadId);
            Number number = newNo(nomastId, locId, secId, null,  null, string.Empty, string.Empty, locpfix, secpfix, acPfix, tran, dataBase,AddSq);
            return setAccountNoAsPerNoMask(number, nomastId);
        }
        /// <summary>
        /// Organisation-master draw with AddSq, formatted by the "#NOMASKORGMAST" mask.
        /// </summary>
        public Number newAcNoOrgMast(string nomastId, string locId, string secId, string locpfix, string secpfix, IDbTransaction tran, DataBase dataBase,string AddSq)
        {
            string acPfix = string.Empty;
            Number number = newNo(nomastId, locId, secId, null, null, string.Empty, string.Empty, locpfix, secpfix, string.Empty, tran, dataBase, AddSq);
            return setOrgMastNoAsPerNoMask(number);
        }
        /// <summary>
        /// Forwards to the AddSq account draw.
        /// </summary>
        public Number newOtherMasterNo(string nomastId, string acheadId, string locId, string secId, string locpfix, string secpfix,
            IDbTransaction tran, DataBase dataBase, string AddSq)
        {
            return newAcNo(nomastId, acheadId, locId, secId, locpfix, secpfix, tran, dataBase, AddSq);
        }
        /// <summary>
        /// Party draw with AddSq. The mask is chosen from the noGenCode the procedure returned.
        /// </summary>
        public Number newPartyNo(string nomastId, string locId, string secId, string districtId, string talukId,
                                 string locpfix, string secpfix, string districtCode, string talukCode, IDbTransaction tran, DataBase dataBase,string AddSq)
        {
            Number number = newNo(nomastId, locId, secId, districtId, talukId, districtCode, talukCode, locpfix, secpfix, string.Empty, tran, dataBase, AddSq);
            return setPartyNoAsPerNoMask(number);
        }
        /// <summary>
        /// Pay-organisation draw with AddSq, formatted by the fixed "#NOMASK1" mask.
        /// </summary>
        public Number newPayOrgNo(string nomastId, string locId, string secId, string locpfix, string secpfix, IDbTransaction tran, DataBase dataBase, string AddSq)
        {
            Number number = newNo(nomastId, locId, secId, null, null, string.Empty, string.Empty, locpfix, secpfix, string.Empty, tran, dataBase,AddSq);
            return setAccountNoAsPerNoMask(number);
        }
        /// <summary>
        /// Reference-number draw with AddSq. BrPrefixType "1" adds location and section prefixes to
        /// the procedure's number.
        /// </summary>
        public Number newRefNo(string nomastId, string locId, string secId, string locpfix, string secpfix,
           DateTime date, IDbTransaction tran, DataBase dataBase, string AddSq)
        {
            Number number = newNo(nomastId, locId, secId, date, null, null, string.Empty, string.Empty, locpfix, secpfix, string.Empty, tran, dataBase,AddSq);
            DataSet ds = this.getByID(nomastId);
            if (ds.Tables[0].Rows[0]["BrPrefixType"].ToString().Trim() == "1")
            {
                number.no = filllocsecprefix(number.no, locpfix, secpfix);
            }
            return number;
        }
        #endregion

        /// <summary>
        /// Lists each master linked from live AllMast rows of one super id once, by id and name.
        /// </summary>
        public DataSet GetNoMastByVcTypeID(string strVcTypeID)
        {
            DataBase db = new DataBase();
            string sqlCmd = " SELECT distinct allmast.nomastid,nomast.name from allmast "
                            + " Inner join nomast on allmast.nomastid = nomast.nomastid "
                            + " where  allmast.r =0 and allmast.t = 0 and "
                            + " allsuperid = @AllSuperId";
            DataSet ds;
            using (IDbConnection conn = db.GetConnection())
            {
                DbCommand cmd = createTextCommand(conn, sqlCmd);
                db.addInParameter(cmd, "@AllSuperId", System.Data.DbType.String, strVcTypeID);
                ds = db.ExecuteDataset(conn, cmd);
            }
            return ds;
        }
        /// <summary>
        /// Returns the master's Abrv, or an empty string when it is missing or NULL. There is no R
        /// filter.
        /// </summary>
        public string getNoPfixByID(string strNoMastID)
        {
            DataBase db = new DataBase();
            string sqlCmd = " SELECT abrv from Nomast "
                            + " where  Nomastid = @NoMastId";
            object strNoPfix;
            using (IDbConnection conn = db.GetConnection())
            {
                DbCommand cmd = createTextCommand(conn, sqlCmd);
                db.addInParameter(cmd, "@NoMastId", System.Data.DbType.String, strNoMastID);
                strNoPfix = cmd.ExecuteScalar();
            }
            return (!(strNoPfix == null || strNoPfix == DBNull.Value) ? strNoPfix.ToString() : string.Empty);

        }

        # region Change AllmastNewTran , AllmastNewAccount Methods to NomastDB

        # region used methods

        /// <summary>
        /// Fills a transaction row's number column before saving. Auto-entry rows (NoEntryType "0")
        /// draw a bill number only while Vcno is 0, and manual rows concatenate their own parts.
        /// The row needs LOCID, SECID, NoEntryType, Vcno, Pfix and Sfix columns.
        /// </summary>
        public void createNewTransactionNumber(DataRow sourceMastRow, string numFieldName,  string dtFieldName, IDbTransaction tran, DataBase database)
        {
            LocDB locDB = new LocDB();
            string locpfix = locDB.getBrPfix(sourceMastRow["LOCID"].ToString());
            string secpfix = locDB.getBrPfix(sourceMastRow["SECID"].ToString());

            // NoEntryType is compared as text, so only the exact value "0" takes the auto path.
            if (sourceMastRow["NoEntryType"].ToString() == "0")
            {
                // A non-zero Vcno means a number was already assigned, so a re-save keeps it
                // instead of drawing a new one. A NULL Vcno draws nothing either.
                if (!sourceMastRow.IsNull("Vcno") && int.Parse(sourceMastRow["Vcno"].ToString()) == 0)
                {
                    AllmastDB allmast = new AllmastDB();
                    string strNomastId = sourceMastRow["NoMastId"].ToString();
                    string strLocId = sourceMastRow["LocId"].ToString();
                    string strSecId = sourceMastRow["SecId"].ToString();
                    string strPfix = sourceMastRow["pfix"].ToString();
                    DateTime dtDate = DateTime.Parse(sourceMastRow[dtFieldName].ToString());
                    NomastDB nomast = new NomastDB();
                    // The row's existing Pfix is passed as AddSq, and the procedure's returned
                    // parts are written back into the row.
                    Number number = nomast.newBillNo(
                        strNomastId, strLocId, strSecId, locpfix, secpfix, dtDate, tran, database,strPfix);
                    sourceMastRow[numFieldName] = number.no;
                    sourceMastRow["Pfix"] = number.pPfix;
                    sourceMastRow["Vcno"] = number.vcNo;
                    sourceMastRow["Sfix"] = number.sPfix;
                }
            }
            else
            {
                // Manual numbers are the trimmed parts joined together. For example, Pfix "INV",
                // Vcno 12 and Sfix "A" give "INV12A".
                sourceMastRow[numFieldName] = sourceMastRow["Pfix"].ToString().Trim()
                                  + sourceMastRow["Vcno"].ToString().Trim()
                                  + sourceMastRow["Sfix"].ToString().Trim();
            }
        }

        /// <summary>
        /// Always draws a fresh bill number for the given master, whatever NoEntryType or Vcno
        /// hold. The parts are written back only when the row has a Vcno column.
        /// </summary>
        public void createNewTransactionAutoNumberOnly(DataRow sourceMastRow, string strNomastID, string numFieldName, string dtFieldName, IDbTransaction tran, DataBase database)
        {
            LocDB locDB = new LocDB();
            string strLocID = sourceMastRow["LOCID"].ToString();
            string strSecID = sourceMastRow["SECID"].ToString();
            string locpfix = locDB.getBrPfix(strLocID);
            string secpfix = locDB.getBrPfix(strSecID);
            DateTime dtDate = DateTime.Parse(sourceMastRow[dtFieldName].ToString());
            NomastDB nomast = new NomastDB();
            Number number = nomast.newBillNo(
                strNomastID, strLocID, strSecID, locpfix, secpfix, dtDate, tran, database);
            sourceMastRow[numFieldName] = number.no;
            // When a Vcno column exists, Pfix and Sfix columns are assumed to exist as well.
            if (sourceMastRow.Table.Columns.Contains("Vcno"))
            {
                sourceMastRow["Vcno"] = number.vcNo;
                sourceMastRow["Pfix"] = number.pPfix; 
                sourceMastRow["Sfix"] = number.sPfix;
            }
            
        }

        /// <summary>
        /// Fills Account, AccountK and Pzero on an account row. Auto rows that are not from the
        /// centre draw a sequence when Vcno is 0. All other rows format their typed parts. It
        /// returns null when an auto row already has a number.
        /// </summary>
        public Number createNewAccountNumber(DataRow acMastRow, IDbTransaction tran, DataBase database)
        {
            LocDB locDB = new LocDB();
            string locpfix = string.Empty;
            // The section prefix is resolved up front. The location prefix depends on which branch
            // runs.
            string secpfix = locDB.getBrPfix(acMastRow["SECID"].ToString());

            string strNomastId = acMastRow["NomastId"].ToString();
            string strAc_Parent_Id = acMastRow["AcParentId"].ToString();
            string strPfix = acMastRow["Pfix"].ToString();

            int iNoEntryType = int.Parse(acMastRow["NoEntryType"].ToString());
            // A NULL IsfromCenter counts as 0, while the column itself must exist in the row's
            // table.
            int iIsfromCenter = acMastRow.IsNull("IsfromCenter") ? 0 : int.Parse(acMastRow["IsfromCenter"].ToString());
            Number number = null;
            // Both conditions must hold for a drawn number. A centre row with NoEntryType 0 still
            // takes the manual path.
            if (iNoEntryType == 0 && iIsfromCenter == 0)
            {
                if (!acMastRow.IsNull("Vcno") && int.Parse(acMastRow["Vcno"].ToString()) == 0)
                {
                    
                    locpfix = locDB.getBrPfix(acMastRow["LOCID"].ToString());
                    
                    // Uses the AddSq overload with the row's Pfix. The result is formatted by the
                    // master's mask.
                    number = newAcNo(strNomastId, strAc_Parent_Id,
                    acMastRow["LOCID"].ToString(), acMastRow["SECID"].ToString(), locpfix, secpfix, tran, database,strPfix);
                    acMastRow["pfix"] = number.pPfix;
                    acMastRow["vcno"] = number.vcNo;
                    acMastRow["sfix"] = number.sPfix;
                    // setNoAsPerNoMask clears pZero and never fills it, so Pzero receives an empty
                    // string here.
                    acMastRow["Pzero"] = number.pZero;
                    acMastRow["Account"] = number.no;
                    acMastRow["AccountK"] = number.shortAc;
                }
            }
            else
            {
                // Rows from the centre take their location prefix from NOLOCID, other rows from
                // LOCID.
                if (iIsfromCenter == 1)
                {
                    locpfix = locDB.getBrPfix(acMastRow["NOLOCID"].ToString());
                }
                else
                {
                    locpfix = locDB.getBrPfix(acMastRow["LOCID"].ToString());
                }
                string strPFix = acMastRow["Pfix"] == System.DBNull.Value ? string.Empty : acMastRow["Pfix"].ToString();
                // A NULL Vcno becomes 0 on this path.
                int iVcno = acMastRow["Vcno"] == System.DBNull.Value ? 0 : int.Parse(acMastRow["Vcno"].ToString());
                string strSfix = acMastRow["Sfix"] == System.DBNull.Value ? string.Empty : acMastRow["Sfix"].ToString();
                number = newAcNoByManual(strNomastId,
                        strAc_Parent_Id,
                        locpfix, secpfix, strPFix.Trim(), iVcno, strSfix.Trim());
                acMastRow["Pzero"] = number.pZero;
                acMastRow["Account"] = number.no;
                acMastRow["AccountK"] = number.shortAc;
            }
            return number;
        }

        /// <summary>
        /// Generic form of createNewAccountNumber for other master tables. The number column is
        /// named by the caller and the parent id comes from an optional column. No AccountK column
        /// is written.
        /// </summary>
        public Number createNewCommonAccountNumber(DataRow sourceMastRow, IDbTransaction tran, DataBase database,
        string numFieldName, string parentIdFieldName)
        {
            LocDB locDB = new LocDB();
            string strLocID = sourceMastRow["LOCID"].ToString();
            string strSecID = sourceMastRow["SECID"].ToString();
            string locpfix = string.Empty;

            string secpfix = locDB.getBrPfix(sourceMastRow["SECID"].ToString());
            string strNomastId = sourceMastRow["NomastId"].ToString();
            // Without a parent column name the parent id is empty, so getAcPfix is asked about an
            // empty id.
            string strAc_Parent_Id = parentIdFieldName == null || parentIdFieldName == string.Empty ?
                string.Empty : sourceMastRow[parentIdFieldName].ToString();
            int iNoEntryType = int.Parse(sourceMastRow["NoEntryType"].ToString());
            int iIsfromCenter = 0;

            // IsfromCenter is read only if the table has it. Otherwise the row counts as not from
            // the centre.
            if (sourceMastRow.Table.Columns.Contains("IsfromCenter"))
            {
                iIsfromCenter = sourceMastRow.IsNull("IsfromCenter") ? 0 : int.Parse(sourceMastRow["IsfromCenter"].ToString());
            }
            Number number = null;
            if (iNoEntryType == 0 && iIsfromCenter == 0)
            {
                if (!sourceMastRow.IsNull("Vcno") && int.Parse(sourceMastRow["Vcno"].ToString()) == 0)
                {
                    locpfix = locDB.getBrPfix(sourceMastRow["LOCID"].ToString());
                    // Uses the overload without AddSq, so the row's Pfix is not sent to the
                    // procedure.
                    number = newAcNo(strNomastId,
                strAc_Parent_Id,
                strLocID, strSecID, locpfix, secpfix, tran, database);
                    sourceMastRow["pfix"] = number.pPfix;
                    sourceMastRow["Pzero"] = number.pZero;
                    sourceMastRow["vcno"] = number.vcNo;
                    sourceMastRow["sfix"] = number.sPfix;
                    sourceMastRow[numFieldName] = number.no;
                }
            }
            else
            {
                if (iIsfromCenter == 1)
                {
                    locpfix = locDB.getBrPfix(sourceMastRow["NOLOCID"].ToString());
                }
                else
                {
                    locpfix = locDB.getBrPfix(sourceMastRow["LOCID"].ToString());
                } 
                string strPFix = sourceMastRow["Pfix"] == System.DBNull.Value ? string.Empty : sourceMastRow["Pfix"].ToString();
                // A NULL Vcno becomes 1 on this path, unlike 0 in createNewAccountNumber. Pfix and
                // Sfix are passed untrimmed.
                int iVcno = sourceMastRow["Vcno"] == System.DBNull.Value ? 1 : int.Parse(sourceMastRow["Vcno"].ToString());
                string strSfix = sourceMastRow["Sfix"] == System.DBNull.Value ? string.Empty : sourceMastRow["Sfix"].ToString();
                number = newAcNoByManual(strNomastId,
                            strAc_Parent_Id,
                            locpfix, secpfix, strPFix, iVcno, strSfix);
                sourceMastRow["Pzero"] = number.pZero;
                sourceMastRow[numFieldName] = number.no;
            }
            return number;
        }

        # endregion

        /// <summary>
        /// Rejects an account number when another AcMast row under the same parent already holds
        /// it, or when VcNo is 0. Rows with an empty Account are accepted without any check.
        /// </summary>
        public bool validateDuplicateAccountNumber(DataRow acMastRow, EntryEnum entry, IDbTransaction tran, DataBase dataBase)
        {
            bool blnIsAcceptable = true;
            string acMastID;
            if (acMastRow["Account"].ToString() != string.Empty)
            {
                // The account text is cleaned by Utility.CleanString before the lookup, while the
                // stored value is compared as the query finds it.
                acMastID = getAcmastIDByAccountNumber(
                           acMastRow["AcParentId"].ToString(),
                           Utility.CleanString(acMastRow["Account"].ToString()),  tran, dataBase);
                if (acMastID != null && acMastID != string.Empty)
                {
                    // On a new entry any match is a duplicate. On an edit only a match with a
                    // different AcmastId is.
                    if (entry == EntryEnum.New)
                    {
                        blnIsAcceptable = false;
                    }
                    else
                    {
                        if (acMastID != acMastRow["AcmastId"].ToString())
                        {
                            blnIsAcceptable = false;
                        }
                    }
                }

                // A zero counter is rejected even when no duplicate exists. VcNo must parse as an
                // integer.
                if (acMastRow["VcNo"] == null || int.Parse(acMastRow["VcNo"].ToString()) == 0)
                {
                    blnIsAcceptable = false;
                }
            }
            return blnIsAcceptable;
        }

        /// <summary>
        /// Finds the AcMastId for a parent and account number inside the caller's transaction.
        /// There is no R filter, so rows with R other than 0 also count.
        /// </summary>
        private string getAcmastIDByAccountNumber(string acParentId,string accountNo, 
            IDbTransaction tran, DataBase dataBase)
        {
            string strMastID;
            string strQry = "SELECT Acmast.AcMastId from AcMast "
                            + Settings.dbNoLockString 
                            + " where AcMast.AcparentId = @AcParentId"
                            + " AND  AcMast.Account = @Account";
            DbCommand cmd = createTextCommand(tran, strQry);
            dataBase.addInParameter(cmd, "@AcParentId", System.Data.DbType.String, acParentId);
            dataBase.addInParameter(cmd, "@Account", System.Data.DbType.String, accountNo);
            // Null when no row matches.
            strMastID = (string)cmd.ExecuteScalar();
            return strMastID;
        }

        /// <summary>
        /// Returns the most recent NoConfig id for a master by dt, or null when none exists.
        /// </summary>
        public string getLatestConfigMastIdByNomastid(string strNoMastID)
        {
            DataBase db = new DataBase();
            string strMastID;
            string strQry = "select top 1  noconfigid from noconfig "
                        + Settings.dbNoLockString
                        + " where nomastid = @NoMastId order by dt desc ";
            using (IDbConnection conn = db.GetConnection())
            {
                DbCommand cmd = createTextCommand(conn, strQry);
                db.addInParameter(cmd, "@NoMastId", System.Data.DbType.String, strNoMastID);
                strMastID = (string)cmd.ExecuteScalar();
            }
            return strMastID;

        }

        /// <summary>
        /// Reads the LastNo of one configuration's NoTran row as text.
        /// </summary>
        public string getLatestNobyNoConfigID(string strNoConfigID)
        {
            DataBase db = new DataBase();
            string strLastNo;
            string strQry = "SELECT lastno from notran  "
                          + Settings.dbNoLockString
                          + " where   noconfigid = @NoConfigId";
            object ob;
            using (IDbConnection conn = db.GetConnection())
            {
               DbCommand cmd = createTextCommand(conn, strQry);
               db.addInParameter(cmd, "@NoConfigId", System.Data.DbType.String, strNoConfigID);
               ob = cmd.ExecuteScalar();
            }
            // Missing, NULL or empty values read as "0".
            return ((ob != null && ob != System.DBNull.Value && ob.ToString() != string.Empty) ? ob.ToString() : "0");
        }

        # endregion

        /// <summary>
        /// Lists live masks (R=0, T=0) with their id, name and total width.
        /// </summary>
        public DataSet getNoMaskList()
        {
            DataBase db = new DataBase();
            string strQry = " SELECT NoMaskId,Name,NoWidth FROM NOMASK  "
                            + Settings.dbNoLockString
                            + " where R=0  and  T = 0";
            DataSet dsNoMask;
            using (IDbConnection conn = db.GetConnection())
            {
                dsNoMask = db.ExecuteDataset(conn, CommandType.Text, strQry);
            }
            return dsNoMask;
        }


        /// <summary>
        /// Same list, filtered to masks built for one number-generation code.
        /// </summary>
        public DataSet getNoMaskListByNoGenCode(string strNoGencode)
        {
            DataBase db = new DataBase();
            string strQry = " SELECT NoMaskId,Name,NoWidth FROM NOMASK  "
                           + Settings.dbNoLockString 
                           + " where R=0  and  T = 0 and NoGenCode = @NoGenCode";
            DataSet dsNoMask;
            using (IDbConnection conn = db.GetConnection())
            {
                DbCommand cmd = createTextCommand(conn, strQry);
                db.addInParameter(cmd, "@NoGenCode", System.Data.DbType.String, strNoGencode);
                dsNoMask = db.ExecuteDataset(conn, cmd);
            }
            return dsNoMask;
        }

        /// <summary>
        /// Looks at the latest live NoConfig row for a master (by Dt). It reports true only when
        /// EnablePfix there is present, non-empty and not "0", and false when no configuration
        /// exists.
        /// </summary>
        public bool isAdditionalSequenceFound(string strNoMastID)
        {
            object oReturn;
            DataBase db = new DataBase();
            string strQry = " SELECT top 1 EnablePfix FROM NoConfig  "
                + Settings.dbNoLockString + " where R=0  and  T = 0 and NoMastId = @NoMastId order by Dt desc";
            using (IDbConnection conn = db.GetConnection())
            {
                DbCommand cmd = createTextCommand(conn, strQry);
                db.addInParameter(cmd, "@NoMastId", System.Data.DbType.String, strNoMastID);
                oReturn = cmd.ExecuteScalar();
            }
            return ((oReturn != null && oReturn != System.DBNull.Value && oReturn.ToString() != string.Empty && oReturn.ToString() != "0") ? true : false);
        }




}
}

/*
 * Reads and saves account groups kept in the Acmast table and read back through AccountGrp. post
 * saves one group inside a single transaction. A new group first gets a transaction number. For a
 * changed group, post rebuilds its AcList ancestry and pushes changes to RefAcmastId, BalSheet,
 * DrCr, AcActId and AcSuperId down to its sub-groups, which getChildGroupTreeList finds by
 * recursive descent. The old values are read on separate connections before the new Acmast row is
 * written, because the cascades are decided by comparing old with new. The remaining methods are
 * single-query lookups, each on its own connection.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Diagnostics;

namespace DataAccess
{
    public class AccountGroupDB
    {
        public AccountGroupDB(){}

        #region Post

        /// <summary>
        /// Saves the first Acmast row of ds and returns true once the transaction commits. Any
        /// failure comes back as a DALException.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough()]
        public bool post(AccountGroupDS ds, EntryEnum entry)
        {
            string strRefAcmastId = string.Empty; 
            string strAcParentId = string.Empty;
            string strAcSuperId = string.Empty;
            string strAcActId = string.Empty;
            Int32 intBalSheet = 0; 
            Int32 intDrCr = 0;
            string strRefAcmastIdMast = string.Empty;
            string strAcmastId = string.Empty;
            string strAcSuperIdMast = string.Empty;
            string strAcParentIdMast = string.Empty;
            string strAcActIDMast = string.Empty;
            int intNewBalSheet = 0;
            int intNewDrCr = 0;
            string strNewEDt = string.Empty;
            DataSet dataForHoDS = new DataSet();

            DataBase dataBase = new DataBase();
            IDbTransaction tran = null;

            try //to catch exception and wrap it in Common.DALException and rethrow
            {
                AclistDS aclistDS = new AclistDS();

                if (entry.Equals(EntryEnum.New))
                {
                    // Only new entries get a fresh TNo, and it is set before prepareDsForUpdation
                    // runs.
                    replanceTranNo(ds);
                }

                //**************************Prepare DS updation
                dataBase.prepareDsForUpdation(ds, "Acmast", entry);

                //Open connection
                using (IDbConnection conn = dataBase.GetConnection())
                {
                    tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);

                    //**************************To Determine Action Tracking
                    dataBase.TrackUpdate(ds, entry, tran, "Acmast", "AcMastId");

                    //*************************** Update AcList Table before updating the main table
                    if (entry.Equals(EntryEnum.Modified))
                    {
                        // updateAcList must run before Acmast is written, since it compares the
                        // stored parent with the new AcParentId. The AcList rows it builds are
                        // saved next in the same transaction.
                        updateAcList(ds, aclistDS, tran);
                        aclistDS.ExtendedProperties.Add("PrepareDSForUpdation", true);
                        dataBase.UpdateDataset(aclistDS, entry, tran, "AcList", "aclistId");
                        //##HO
                        dataBase.UpdateDataForHO(aclistDS, entry, tran, "AcList", "aclistId");

                        //To find the Ref AcmastId present in database
                        DataSet dataSetToCheckAcMastId = getByID(ds.Tables[0].Rows[0]["AcmastId"].ToString());
                        // Stored values of the group, read through getByID on its own connection.
                        // Rows[0] requires the group to exist already, which holds for a modified
                        // entry.
                        strRefAcmastId = dataSetToCheckAcMastId.Tables[0].Rows[0]["RefAcmastId"].ToString();
                        strAcSuperId = dataSetToCheckAcMastId.Tables[0].Rows[0]["AcSuperId"].ToString();
                        strAcParentId = dataSetToCheckAcMastId.Tables[0].Rows[0]["AcParentId"].ToString();
                        strAcActId = dataSetToCheckAcMastId.Tables[0].Rows[0]["AcActId"].ToString();
                        intBalSheet = int.Parse(dataSetToCheckAcMastId.Tables[0].Rows[0]["BalSheet"].ToString());
                        intDrCr = int.Parse(dataSetToCheckAcMastId.Tables[0].Rows[0]["DrCr"].ToString());
                        //##HO If Ref A/c is changed we have to force a complete sync process

                        strRefAcmastIdMast = ds.Tables["Acmast"].Rows[0]["RefAcmastId"].ToString();
                        strAcmastId = ds.Tables["Acmast"].Rows[0]["AcmastId"].ToString();

                        strAcActIDMast = ds.Tables["Acmast"].Rows[0]["AcActId"].ToString();
                        strAcParentIdMast = ds.Tables["Acmast"].Rows[0]["AcParentId"].ToString();
                        strAcSuperIdMast = ds.Tables["Acmast"].Rows[0]["AcSuperId"].ToString();
                        // New values come from the row being saved. BalSheet and DrCr must hold
                        // integer text or int.Parse throws, and the whole save fails.
                        intNewBalSheet = int.Parse(ds.Tables["Acmast"].Rows[0]["BalSheet"].ToString());
                        intNewDrCr = int.Parse(ds.Tables["Acmast"].Rows[0]["DrCr"].ToString());
                        // This cleaned EDt text is stamped on every sub-group that a cascade below
                        // updates.
                        strNewEDt = Utility.CleanDateTime(ds.Tables["Acmast"].Rows[0]["EDt"].ToString());
                    }
                    // ds must carry a LogMast table with at least one row; its LogDesc takes the
                    // group's Account name on both new and modified saves.
                    ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["Acmast"].Rows[0]["Account"];
                    //Update the AcMast table
                    dataBase.UpdateDataset(ds, entry, tran, "Acmast", "AcmastId");
                    //##HO
                    dataBase.UpdateDataForHO(ds, entry, tran, "Acmast", "AcmastId");
                    if (entry == EntryEnum.Modified)
                    {
                        //##HO If Ref A/c is changed we have to force a complete sync process
                        if (!(strRefAcmastId.Equals(strRefAcmastIdMast)
                            && intBalSheet.Equals(intNewBalSheet) && intDrCr.Equals(intNewDrCr)))
                        {
                            string strqueryParentGrp = string.Empty;
                            DataSet dataSetParentGroup;
                            // The filter "1=1" adds no condition, so every sub-group at every
                            // depth receives the new values.
                            dataSetParentGroup = getChildGroupTreeList(strAcmastId, dataBase, tran, "1=1");
                            foreach (DataRow drParentVal in dataSetParentGroup.Tables[0].Rows)
                            {
                                strqueryParentGrp = "UPDATE ACMAST SET REFACMASTID ='" + strRefAcmastIdMast +
                                                    "', BALSHEET = " + intNewBalSheet +
                                                    ", DRCR = " + intNewDrCr + ", EDt='" + strNewEDt + "' WHERE AcmastId ='"
                                                    + drParentVal["AcmastId"] + "'";
                                // These updates run through tran, so later reads through tran in
                                // this save see them before the commit.
                                dataBase.ExecuteNonQuery(tran, CommandType.Text, strqueryParentGrp);
                            }
                            fillDSForHO(dataForHoDS, "AcMast", strNewEDt, tran);
                        }

                        if (!strAcActId.Equals(strAcActIDMast))
                        {
                            // Only sub-groups still holding the old AcActId are updated. The
                            // filter applies at every level of the descent, so a sub-group with a
                            // different value is skipped along with its whole branch. Example: old
                            // value A, children C1 (A) and C2 (B): C1 and its matching descendants
                            // change, while nothing under C2 is touched.
                            string oldValueFilter = "AcActId = '" + strAcActId + "'";
                            if (string.IsNullOrEmpty(strAcActId))
                            {
                                // An empty old value comes from a NULL column, because DBNull
                                // turns into empty text. A comparison with '' would not match
                                // NULL, so IS NULL is used instead.
                                oldValueFilter = "AcActId IS NULL";
                            }

                            DataSet dataSetParentGroup = getChildGroupTreeList(strAcmastId, dataBase, tran, oldValueFilter);
                            foreach (DataRow drParentVal in dataSetParentGroup.Tables[0].Rows)
                            {
                                string strNewQuery = "UPDATE ACMAST SET ACACTID ='" + strAcActIDMast +
                                                     "', EDt='" + strNewEDt + "' WHERE AcmastId ='" + drParentVal["AcmastId"] + "'";
                                dataBase.ExecuteNonQuery(tran, CommandType.Text, strNewQuery);
                            }
                            fillDSForHO(dataForHoDS, "AcMast", strNewEDt, tran);
                        }

                        if (!strAcSuperId.Equals(strAcSuperIdMast))
                        {
                            // The same old-value rule as for AcActId, applied to AcSuperId.
                            string oldValueFilter = "AcSuperId ='" + strAcSuperId + "'";
                            if (string.IsNullOrEmpty(strAcSuperId))
                            {
                                oldValueFilter = "AcSuperId IS NULL";
                            }

                            DataSet dataSetParentGroup = getChildGroupTreeList(strAcmastId, dataBase, tran, oldValueFilter);
                            foreach (DataRow drParentVal in dataSetParentGroup.Tables[0].Rows)
                            {
                                string strNewQuery = "UPDATE ACMAST SET ACSUPERID ='" + strAcSuperIdMast +
                                                     "', EDt='" + strNewEDt + "' WHERE AcmastId ='" + drParentVal["AcmastId"] + "'"; 
                                dataBase.ExecuteNonQuery(tran, CommandType.Text, strNewQuery);
                            }
                            fillDSForHO(dataForHoDS, "AcMast", strNewEDt, tran);
                        }
                        
                        // Sends the rows gathered by the fillDSForHO calls in one step. It runs
                        // for every modified save, whether or not any cascade ran.
                        dataBase.UpdateDataForHO(dataForHoDS, entry, tran, "AcMast", "AcMastId");
                    }
                    // Commit is reached only when every step above succeeded; any exception skips
                    // it.
                    tran.Commit();
                    return true; //everything's ok
                }
            }
                //if something wrong happened
            catch (Exception ex)
            {
                // Appends " [Updatefailure]" to the message and keeps the original exception and
                // ds.
                throw new DALException(ex.Message + " [Updatefailure]", ex, ds);
            }
            finally
            {
                // Disposes the transaction on every path, after a commit or after a failure. The
                // using block closes the connection.
                if (tran != null)
                {
                    tran.Dispose();
                }
            }
        }

        /// <summary>
        /// Each call passes the same dataForHoDS, which post hands to UpdateDataForHO once at the
        /// end.
        /// </summary>
        private void fillDSForHO(DataSet dataForHoDS, string strTable, string strEDt, IDbTransaction tran)
        {
            VPN_HelperDB vpnHelperDB = new VPN_HelperDB();
            vpnHelperDB.fillDSForHO(dataForHoDS, strTable, strEDt, tran);
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Sets TNo from TranDB.getTranNo on the first Acmast row only.
        /// </summary>
        private void replanceTranNo(AccountGroupDS ds)
        {
            string strTranNo = TranDB.getTranNo();

            DataRow dr = ds.Tables["Acmast"].Rows[0];

            dr["TNo"] = strTranNo;
            
        }

        #endregion

        /// <summary>
        /// Fills ds with the rows whose AcMastId equals acMastId, on a connection closed when the
        /// call ends.
        /// </summary>
        public void fillByID(AccountGroupDS ds, string acMastId)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dataBase.FillDatasetByID(ds, conn, "AcMastId", acMastId);
            }
        }

        /// <summary>
        /// AcList holds one row per pair of ancestor group and member, linking each member to every
        /// group above it. When the group's parent changes, every member listed under this group
        /// loses its rows for the old ancestor chain and gains rows for the new chain. The new rows
        /// are only added to aclistDS; post saves them.
        /// </summary>
        private void updateAcList(AccountGroupDS ds, AclistDS aclistDS, IDbTransaction tran)
        {
            DataBase dataBase = new DataBase();
            //if the new parent Id & id is same, there will not be any change in parent
            DataSet newDs;
            string oldParentId = getParentById(ds.Tables["Acmast"].Rows[0]["AcmastId"].ToString());
            // The parent is unchanged, so there is nothing to rebuild and aclistDS stays empty.
            if (oldParentId == ds.Tables["Acmast"].Rows[0]["AcParentId"].ToString())
            {
                return;
            }
            string parentId;
            string strQuery;
            //find all the members for which the current AcMastId is the parentId
            string strAcMastId = ds.Tables["Acmast"].Rows[0]["AcMastId"].ToString();
            // Finds the members linked to this group; their rows pointing at the group itself are
            // kept.
            string strQuery2 = " SELECT AcList.AcParentId,AcList.AcMastId FROM Aclist " +
                Settings.dbNoLockString + "  WHERE  AcList.AcParentId = '" + strAcMastId + "'";

            // slno is incremented before each row and never reset between members, so the first
            // new row gets 2 and the numbers keep running across all members.
            int slno = 1;

            DataTable dtAclist = aclistDS.Tables["AcList"];

            newDs = dataBase.ExecuteDataset(tran, CommandType.Text, strQuery2);

            //while getting all the parent records delete the member's other parent records
            for (int ch = 0; ch < newDs.Tables[0].Rows.Count; ch++)
            {
                string chilAcMastId = newDs.Tables[0].Rows[ch]["AcmastId"].ToString();
                parentId = oldParentId;
                // Walks up the old chain until getParentById returns empty text, meaning no row or
                // a NULL parent. Example: old parent P1, whose parent is root P0. For member M
                // this deletes the (P1, M) row, then the (P0, M) row, then stops.
                while (parentId != string.Empty)
                {
                    strQuery = "DELETE FROM aclist WHERE aclist.AcParentId ='" + parentId +
                               "' AND aclist.AcMastId ='" + chilAcMastId + "'";
                    parentId = getParentById(parentId);
                    dataBase.ExecuteNonQuery(tran, CommandType.Text, strQuery);
                }
            }

            for (int ch = 0; ch < newDs.Tables[0].Rows.Count; ch++)
            {
                strAcMastId = ds.Tables["Acmast"].Rows[0]["AcParentId"].ToString();
                string chilAcMastId = newDs.Tables[0].Rows[ch]["AcmastId"].ToString();
                // Adds one row per ancestor on the new chain. Example: new parent N under root R
                // gives rows (N, M) with Slno 2 and (R, M) with Slno 3.
                while (strAcMastId != string.Empty)
                {
                    slno++;
                    DataRow newRow = dtAclist.NewRow();
                    ControlDB db = new ControlDB();
                    // Each AcList row takes its own id from ControlDB.NewPrimaryId.
                    newRow["AcListId"] = db.NewPrimaryId("AcList");
                    newRow["AcParentId"] = strAcMastId;
                    newRow["AcMastId"] = chilAcMastId;
                    newRow["Slno"] = slno;
                    newRow["R"] = 0;
                    newRow["T"] = 0;
                    // Edt, TNO and LocId are copied from the group being saved, so every new link
                    // carries its stamps.
                    newRow["Edt"] = ds.Tables["Acmast"].Rows[0]["Edt"];
                    newRow["TNO"] = ds.Tables["Acmast"].Rows[0]["TNO"];
                    newRow["LocId"] = ds.Tables["Acmast"].Rows[0]["LocId"];
                    dtAclist.Rows.Add(newRow);
                    strAcMastId = getParentById(strAcMastId);
                }
            }
        }

        /// <summary>
        /// Returns a single-table DataSet with one AcmastId column listing all sub-groups of
        /// acMastId depth first, each parent before its children, leaving acMastId itself out. Only
        /// Type 1 or 2 rows are followed. additonalFilterString is appended after AND at every
        /// level, so it must be a valid non-empty predicate ("1=1" for none).
        /// </summary>
        public DataSet getChildGroupTreeList(string acMastId, DataBase dataBase, IDbTransaction tran, string additonalFilterString)
        {
            // The first level requires T = 0; the deeper levels in recursiveGetChildGroupTreeList
            // also require R = 0.
            string strQuery = "SELECT AcMastId FROM Acmast " + Settings.dbNoLockString + " WHERE T = 0 AND  (AcMast.Type = 1 OR AcMast.Type = 2) AND AcParentId ='" + acMastId + "' AND " + additonalFilterString;
            DataSet ds;
            // With no transaction the query runs on a new connection. With tran it goes through
            // the transaction and so sees changes post has already made there.
            if (tran == null)
            {
                using (IDbConnection con = dataBase.GetConnection())
                {
                    ds = dataBase.ExecuteDataset(con, CommandType.Text, strQuery);
                }
            }
            else
            {
                ds = dataBase.ExecuteDataset(tran, CommandType.Text, strQuery);
            }
            DataSet outputDs = new DataSet();
            DataTable dt = new DataTable();
            dt.Columns.Add("AcmastId", typeof(string));
            outputDs.Tables.Add(dt);
            string curAcMastId;
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                curAcMastId = dr["AcmastId"].ToString();
                outputDs.Tables[0].Rows.Add(new object[] { curAcMastId });
                recursiveGetChildGroupTreeList(outputDs, curAcMastId, dataBase, tran, additonalFilterString);
            }
            return outputDs;
        }

        /// <summary>
        /// Appends the children of acmastID to outputDs and descends into each child before moving
        /// to the next one.
        /// </summary>
        private void recursiveGetChildGroupTreeList(DataSet outputDs, string acmastID, DataBase dataBase, IDbTransaction tran, string additionalFilterString)
        {
            string strQuery = "SELECT AcMastId FROM ACMAST " + Settings.dbNoLockString +
                              " WHERE R = 0 AND T = 0 AND   (Acmast.Type = 1 or Acmast.Type = 2) " +
                              "AND AcParentId ='" + acmastID + "' AND " + additionalFilterString;
            DataSet ds;
            if (tran == null)
            {
                using (IDbConnection con = dataBase.GetConnection())
                {
                    ds = dataBase.ExecuteDataset(con, CommandType.Text, strQuery);
                }
            }
            else
            {
                ds = dataBase.ExecuteDataset(tran, CommandType.Text, strQuery);
            }
            // The recursion stops at a group with no matching children.
            if (ds.Tables[0].Rows.Count == 0)
            {
                return;
            }
            string curAcMastId;
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                curAcMastId = dr["acmastId"].ToString();
                outputDs.Tables[0].Rows.Add(new object[] { curAcMastId });
                recursiveGetChildGroupTreeList(outputDs, curAcMastId, dataBase, tran, additionalFilterString);
            }
        }

        #region Get Data

        public DataSet getByID(string acmastID)
        {
            DataBase db = new DataBase();
            // Returns the columns post reads as old values, or an empty table when the id is
            // unknown.
            string strQuery = " SELECT AccountGrp.BalSheet,AccountGrp.AcSuperId,AccountGrp.AcActId, AccountGrp.HasSubAc,AccountGrp.LinkSub,AccountGrp.Account,AccountGrp.drcr, AccountGrp.AcParentid,AccountGrp.RefAcmastId  FROM AccountGrp  " + Settings.dbNoLockString + " WHERE AccountGrp.AcMastId = '" + acmastID + "'";

            DataSet ds;
            using (IDbConnection cn = db.GetConnection())
            {
                ds = db.ExecuteDataset(cn, CommandType.Text, strQuery);
            }
            return ds;
        }

        public DataSet getGroupList()
        {
            DataBase db = new DataBase();

            // Lists every AccountGrp row with T = 0 by name, with no condition on R.
            string strQuery = "SELECT AccountGrp.acmastid,AccountGrp.account FROM AccountGrp  " + Settings.dbNoLockString + " WHERE AccountGrp.T = 0 ORDER BY AccountGrp.account";

            DataSet ds;
            using (IDbConnection cn = db.GetConnection())
            {
                ds = db.ExecuteDataset(cn, CommandType.Text, strQuery);
            }
            return ds;
        }

        public DataSet getGroupListByCondi(string condition)
        {
            DataBase db = new DataBase();
			// condition is spliced in as raw SQL after "R=0 AND", so it must be a complete
			// predicate. T is returned so callers can tell rows apart.
			string strQuery = "SELECT AccountGrp.acmastid,AccountGrp.account,T FROM AccountGrp  " + Settings.dbNoLockString + " WHERE AccountGrp.R=0 AND " + condition + " ORDER BY AccountGrp.account";

            DataSet ds;
            using (IDbConnection cn = db.GetConnection())
            {
                ds = db.ExecuteDataset(cn, CommandType.Text, strQuery);
            }
            return ds;
        }
        public string getByAccountGrp(string accountGrp)
        {
            // Looks up a group by exact name; null becomes empty text and single quotes are
            // doubled. A null scalar result passes through the string cast as null.
            DataBase db = new DataBase(); string strQuery = "SELECT AccountGrp.AcMastId FROM AccountGrp  " + Settings.dbNoLockString + " WHERE AccountGrp.R=0 AND AccountGrp.T=0 AND AccountGrp.account = '" + (accountGrp ?? string.Empty).Replace("'", "''") + "'";
            using (IDbConnection cn = db.GetConnection())
            {
                return (string)db.ExecuteScalar(cn, CommandType.Text, strQuery);
            }
        }

        public DataSet getByCondi(string dcondi)
        {
            DataBase db = new DataBase();

            // dcondi must be non-null and form a complete predicate; rows with T of 0 or 1 are
            // included.
            string strQuery = "SELECT AccountGrp.acmastid,AccountGrp.account FROM AccountGrp  " + Settings.dbNoLockString + " WHERE AccountGrp.R=0 AND (AccountGrp.T=0 or AccountGrp.T=1)  AND " + dcondi.ToString();

            DataSet ds;
            using (IDbConnection cn = db.GetConnection())
            {
                ds = db.ExecuteDataset(cn, CommandType.Text, strQuery);
            }
            return ds;
        }

        public string getParentById(string acmastID)
        {
            DataBase db = new DataBase();
            string strQuery = "SELECT AccountGrp.AcParentId  FROM AccountGrp  " + Settings.dbNoLockString + " WHERE AccountGrp.AcMastId='" + acmastID + "'";
            object obj;
            using (IDbConnection cn = db.GetConnection())
            {
                obj = db.ExecuteScalar(cn, CommandType.Text, strQuery);
            }
            // Both a missing row and a NULL parent give empty text. That empty text is what ends
            // the ancestor walks in updateAcList.
            return (obj == null || obj == System.DBNull.Value) ? string.Empty : obj.ToString();
        }

        public string getRefAcmastID(string acmastID)
        {
            DataBase db = new DataBase();

            string strQuery = "SELECT AccountGrp.RefAcmastId FROM AccountGrp  " + Settings.dbNoLockString + " WHERE AccountGrp.AcMastId='" + acmastID + "'";
            object obj;
            using (IDbConnection cn = db.GetConnection())
            {
                obj = db.ExecuteScalar(cn, CommandType.Text, strQuery);
            }
            // Same empty-text rule as getParentById, applied to RefAcmastId.
            return (obj == null || obj == System.DBNull.Value) ? string.Empty : obj.ToString();
        }

        public DataSet getentityproperty(string acmastID)
        {
            DataBase db = new DataBase();
            // Only rows with R = 0 are returned, so such a row yields an empty table.
            string strQuery = "SELECT AccountGrp.BalSheet, AccountGrp.AcSuperId, AccountGrp.AcActId, AccountGrp.AcParentId,AccountGrp.HasSubAc,AccountGrp.LinkSub,AccountGrp.NoMastId  FROM AccountGrp  " + Settings.dbNoLockString + " WHERE (R = 0) AND AccountGrp.AcmastId='" + acmastID + "'";

            DataSet ds;
            using (IDbConnection cn = db.GetConnection())
            {
                ds = db.ExecuteDataset(cn, CommandType.Text, strQuery);
            }
            return ds;
        }

        public string getAcGroupNameByID(string acmastID)
        {
            DataBase db = new DataBase();
            string strQuery = "SELECT AccountGrp.Account FROM AccountGrp  " + Settings.dbNoLockString + "  WHERE AccountGrp.R = 0  AND AccountGrp.AcmastId ='" + acmastID + "'";
            object obj;
            using (IDbConnection cn = db.GetConnection())
            {
                obj = db.ExecuteScalar(cn, CommandType.Text, strQuery);
            }
            // DBNull.ToString is empty text, so a missing row or a NULL name both yield empty
            // text.
            return obj == null ? string.Empty : obj.ToString();
        }

        public string getAcGroupNameKByID(string acmastID)
        {
            DataBase db = new DataBase();
            string strQuery = "SELECT AccountGrp.AccountK FROM AccountGrp  " + Settings.dbNoLockString + "  WHERE AccountGrp.R = 0  AND AccountGrp.AcmastId ='" + acmastID + "'";
            object obj;
            using (IDbConnection cn = db.GetConnection())
            {
                obj = db.ExecuteScalar(cn, CommandType.Text, strQuery);
            }
            return obj == null ? string.Empty : obj.ToString();
        }

        public DataSet getAcListByParentID(string acparentID)
        {
            DataBase db = new DataBase();

            // Reads AcList, so the result includes members at every depth below acparentID,
            // limited to rows with R = T = 0.
            string strQuery = "SELECT  AcMastId FROM AcList  " + Settings.dbNoLockString + " WHERE R = 0 AND T = 0 AND AcParentId = '" + acparentID + "'";

            DataSet ds;
            using (IDbConnection cn = db.GetConnection())
            {
                ds = db.ExecuteDataset(cn, CommandType.Text, strQuery);
            }
            return ds;
        }

        public DataSet getAcSuperList()
        {
            DataBase db = new DataBase();

            // A group counts as a super group when its AcMastID equals its own AcSuperID.
            string strQuery = "SELECT AccountGrp.AcSuperID,AccountGrp.Account  FROM AccountGrp  " + Settings.dbNoLockString + " WHERE AccountGrp.R=0 AND AccountGrp.T=0 AND AccountGrp.AcMastID=AccountGrp.AcSuperID";

            DataSet ds;
            using (IDbConnection cn = db.GetConnection())
            {
                ds = db.ExecuteDataset(cn, CommandType.Text, strQuery);
            }
            return ds;
        }
        public DataSet getAcSuperListByParentId(string strParentId)
        {
            DataBase db = new DataBase();

            // Restricts the super groups to the given id itself and its direct children.
            string strQuery = "SELECT AccountGrp.AcSuperID,AccountGrp.Account  FROM AccountGrp  " + Settings.dbNoLockString 
                + " WHERE  (acparentid = '" + strParentId + "' or AcMastId = '" + strParentId + "') "
                + "and AccountGrp.R=0 AND AccountGrp.T=0 AND AccountGrp.AcMastID=AccountGrp.AcSuperID";

            DataSet ds;
            using (IDbConnection cn = db.GetConnection())
            {
                ds = db.ExecuteDataset(cn, CommandType.Text, strQuery);
            }
            return ds;
        }

        public string getAcSuperID(string acmastID)
        {
            DataBase db = new DataBase();

            string strQuery = "SELECT AccountGrp.AcSuperID FROM AccountGrp  " + Settings.dbNoLockString + " WHERE AccountGrp.AcMastId='" + acmastID + "'";
            object obj;
            using (IDbConnection cn = db.GetConnection())
            {
                obj = db.ExecuteScalar(cn, CommandType.Text, strQuery);
            }
            // Same empty-text rule for a missing row or a NULL AcSuperID.
            return (obj == null || obj == System.DBNull.Value) ? string.Empty : obj.ToString();

        }
        #endregion
    }
}

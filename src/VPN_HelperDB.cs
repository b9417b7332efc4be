/*
 * Moves sync data between this database and HO through outbound queue tables and calls relayed to
 * VPN_ServerHelperDB. Outbound rows from DataForHo and DataPForHo are picked one per call, handed
 * to VPN_ServerHelperDB, and marked IsSync=1 in the same transaction only when the send reports
 * success. Data meant for other locations is packed into a DataForBR row plus one DataForBRDet row
 * per destination, with the source DataSet stored as schema-bearing XML bytes;
 * getDistDSByFactIdAndSendForBr later reads such bytes from DataForHO and forwards them. Each
 * method opens its own DataBase and connection, so no state is kept between calls. Most remaining
 * methods only pass their arguments to a new VPN_ServerHelperDB.
 */
using System;
using System.Data;
using Common;
using System.IO;

namespace DataAccess
{
    /// <summary>
    /// Holds no fields; every method builds the helpers it needs, so instances can be created and
    /// dropped freely.
    /// </summary>
    public class VPN_HelperDB
    {
        #region Send Data
        /// <summary>
        /// Data sends to HO 
        /// </summary>
        public bool getDataForHOandUpdate()
        {
            // A fresh server helper per call; it is only used for the send step.
            VPN_ServerHelperDB vpnServerHelperDB = new VPN_ServerHelperDB();
            DataBase db = new DataBase();
            // Kept outside the using block so the finally clause can dispose it even when an
            // exception is thrown before Commit.
            IDbTransaction tran = null;
            bool blnStatus = false;
            DataSet dataForHoDs = null;
            try
            {
                using (IDbConnection con = db.GetConnection())
                {
                    // The transaction spans the select, the send and both updates, so the row lock
                    // taken by the select is held until Commit.
                    tran = con.BeginTransaction(IsolationLevel.ReadCommitted);
                    // Takes only the oldest unsent row, ordered by SeqNo and then CDT, so one call
                    // sends at most one row. UPDLOCK with ROWLOCK makes another caller running the
                    // same select wait on that row until this transaction ends, instead of reading
                    // it and sending it twice.
                    string strSql = "SELECT Top 1 * from DataForHo  with (UpdLock, Rowlock) where r=0 and t=0 and isSync=0 order by SeqNo, CDT";
                    dataForHoDs = db.ExecuteDataset(tran, CommandType.Text, strSql);
                    // The whole single-row DataSet is handed over; the rest of the block runs only
                    // when the helper returns true.
                    blnStatus = vpnServerHelperDB.sendDataForHO(dataForHoDs);
                    if (blnStatus)
                    {
                        // The key is read from the same row that was sent, so only that row is
                        // marked as sent.
                        string DataforHOId = dataForHoDs.Tables[0].Rows[0]["DataForHOId"].ToString();
                        // Setting IsSync=1 takes the row out of the next call's select, which
                        // filters on isSync=0.
                        strSql = "Update DataForHo Set IsSync=1 where DataForHoId='" + DataforHOId + "' and R=0 and T=0 ";
                        db.ExecuteNonQuery(tran, CommandType.Text, strSql);

                        // TDt is given the sent row's EDt after cleaning, and EDt is given the
                        // current entry date from GetEntrydt, both on the '#FORBRANCH' row of
                        // SyncMast.
                        string strDTt = Common.Utility.CleanDateTime(dataForHoDs.Tables[0].Rows[0]["EDt"].ToString());
                        DateTime dtEDt = db.GetEntrydt();
                        string dtQEdt = Common.Utility.CleanDateTime(dtEDt.ToString());
                        strSql = "Update SyncMast Set TDt='" + strDTt + "', EDt='"+ dtQEdt +"' where SyncMastId='#FORBRANCH'";
                        db.ExecuteNonQuery(tran, CommandType.Text, strSql);
                    }
                    // Commit runs whether or not the send succeeded; with no updates made it only
                    // releases the row lock.
                    tran.Commit();
                }
            }
            catch (Exception) { throw; }
            finally { if (tran != null) tran.Dispose(); }
            // Returns false when the helper reported failure; the queue row then stays at IsSync=0
            // and is picked again on the next call.
            return blnStatus;
        }



        /// <summary>
        /// Data P send to HO 
        /// </summary>
        public bool getDataPForHOandUpdate()
        {
            VPN_ServerHelperDB vpnServerHelperDB = new VPN_ServerHelperDB();
            DataBase db = new DataBase();
            IDbTransaction tran = null;
            bool blnStatus = false;
            DataSet dataForHoDs = null;
            try
            {
                using (IDbConnection con = db.GetConnection())
                {

                    // When the P data is not kept in the same database, the connection moves to
                    // the database named after the current one plus "_P", for example "Shop"
                    // becomes "Shop_P". This must happen before BeginTransaction so the select and
                    // update run there.
                    if (Common.Settings.softwareInfo.IsPDataInSameDB == 0)
                    {
                        con.ChangeDatabase(con.Database + "_P");
                    }



                    tran = con.BeginTransaction(IsolationLevel.ReadCommitted);
                    // Same single-row pick with an update lock as getDataForHOandUpdate, but on
                    // DataPForHo, and no SyncMast timestamps are written afterwards.
                    string strSql = "SELECT Top 1 * from DataPForHo  with (UpdLock, Rowlock) where r=0 and t=0 and isSync=0 order by SeqNo, CDT";
                    dataForHoDs = db.ExecuteDataset(tran, CommandType.Text, strSql);
                    blnStatus = vpnServerHelperDB.sendDataPForHO(dataForHoDs);
                    if (blnStatus)
                    {
                        // The id column here is DataPForHOId, not DataForHOId.
                        string DataforHOPId = dataForHoDs.Tables[0].Rows[0]["DataPForHOId"].ToString();
                        strSql = "Update DataPForHo Set IsSync=1 where DataPForHoId='" + DataforHOPId + "' and R=0 and T=0 ";
                        db.ExecuteNonQuery(tran, CommandType.Text, strSql);
                    }
                    tran.Commit();
                }
            }
            catch (Exception ex) { throw new Exception(ex.ToString()); }
            finally { if (tran != null) tran.Dispose(); }
            return blnStatus;
        }

        #region Data Handling for Barnch to HO


        /// <summary>
        /// Get DataSet from HO by String Type
        /// </summary>
        public DataSet getDataSetFromHO(string classWithNamespace, string methodName, object[] objParameters)
        {
            VPN_ServerHelperDB vpnServerHelperDB = new VPN_ServerHelperDB();
            return vpnServerHelperDB.getDataSetFromHO(classWithNamespace, methodName, objParameters);
        }


        /// <summary>
        /// Get Server Data derived from client request
        /// </summary>
        public void fillServerData(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            VPN_ServerHelperDB vpnServerHelperDB = new VPN_ServerHelperDB();
            vpnServerHelperDB.fillServerData(classWithNamespace, methodName, ref objParameters);
        }

        /// <summary>
        /// Get DataSet along with status as return variable
        /// </summary>
        public bool fillServerDataWithStatus(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            VPN_ServerHelperDB vpnServerHelperDB = new VPN_ServerHelperDB();
            return vpnServerHelperDB.fillServerDataWithStatus(classWithNamespace, methodName, ref objParameters);
        }

        /// <summary>
        /// Relays the call with the parameter array passed by ref and returns the helper's status
        /// as given.
        /// </summary>
        public bool getBranchDataSyncStatus(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            VPN_ServerHelperDB vpnServerHelperDB = new VPN_ServerHelperDB();
            return vpnServerHelperDB.getBranchDataSyncStatus(classWithNamespace, methodName, ref objParameters);
        }

        /// <summary>
        /// Relays the call and returns the helper's DataSet; the parameter array is passed by ref.
        /// </summary>
        public DataSet getServerDataByNotifyID(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            VPN_ServerHelperDB vpnServerHelperDB = new VPN_ServerHelperDB();
            return vpnServerHelperDB.getServerDataByNotifyID(classWithNamespace, methodName, ref objParameters);
        }





        /// <summary>
        /// Get int Value from Server
        /// </summary>
        public int getServerIntValue(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            VPN_ServerHelperDB vpnServerHelperDB = new VPN_ServerHelperDB();
            return vpnServerHelperDB.getServerIntValue(classWithNamespace, methodName, ref objParameters);
        }


        /// <summary>
        /// Get string Value from Server
        /// </summary>
        public string getServerStringValue(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            VPN_ServerHelperDB vpnServerHelperDB = new VPN_ServerHelperDB();
            return vpnServerHelperDB.getServerStringValue(classWithNamespace, methodName, ref objParameters);
        }


        /// <summary>
        /// Get decimal Value from Server
        /// </summary>
        public decimal getServerDecimalValue(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            VPN_ServerHelperDB vpnServerHelperDB = new VPN_ServerHelperDB();
            return vpnServerHelperDB.getServerDecimalValue(classWithNamespace, methodName, ref objParameters);
        }


        /// <summary>
        /// Get double Value from Server
        /// </summary>
        public double getServerDoubleValue(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            VPN_ServerHelperDB vpnServerHelperDB = new VPN_ServerHelperDB();
            return vpnServerHelperDB.getServerDoubleValue(classWithNamespace, methodName, ref objParameters);
        }

        /// <summary>
        /// used to access the Servers Date and Time
        /// </summary>
        public DateTime getServerDateTime(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            VPN_ServerHelperDB vpnServerHelperDB = new VPN_ServerHelperDB();
            return vpnServerHelperDB.getServerDateTime(classWithNamespace, methodName, ref objParameters);
        }

        /// <summary>
        /// Get DataSet Value from Server
        /// </summary>
        public DataSet getServerDataSet(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            VPN_ServerHelperDB vpnServerHelperDB = new VPN_ServerHelperDB();
            return vpnServerHelperDB.getServerDataSet(classWithNamespace, methodName, ref objParameters);
        }


        /// <summary>
        /// Overload for server methods that take no parameters; no array is built or passed.
        /// </summary>
        public DataSet getServerDataSet(string classWithNamespace, string methodName)
        {
            VPN_ServerHelperDB vpnServerHelperDB = new VPN_ServerHelperDB();
            return vpnServerHelperDB.getServerDataSet(classWithNamespace, methodName);
        }

        /// <summary>
        /// Get bool Value from Server
        /// </summary>
        public bool getServerBoolValue(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            VPN_ServerHelperDB vpnServerHelperDB = new VPN_ServerHelperDB();
            return vpnServerHelperDB.getServerBoolValue(classWithNamespace, methodName, ref objParameters);
        }



        /// <summary>
        /// Save Data in given DataSet to HO
        /// </summary>
        public string saveToBusiness(string classWithNamespace, string methodName, object[] objParameters)
        {
            VPN_ServerHelperDB vpnServerHelperDB = new VPN_ServerHelperDB();
            return vpnServerHelperDB.saveToBusiness(classWithNamespace, methodName, objParameters);
        }


        /// <summary>
        /// Get Value from HO by String Type
        /// </summary>
        public string getStringFromHO(string classWithNamespace, string methodName, object[] objParameters)
        {
            VPN_ServerHelperDB vpnServerHelperDB = new VPN_ServerHelperDB();
            return vpnServerHelperDB.getStringFromHO(classWithNamespace, methodName, objParameters);
        }


        /// <summary>
        /// Get Value from HO by int Type
        /// </summary>
        public int getIntegerFromHO(string classWithNamespace, string methodName, object[] objParameters)
        {
            VPN_ServerHelperDB vpnServerHelperDB = new VPN_ServerHelperDB();
            return vpnServerHelperDB.getIntegerFromHO(classWithNamespace, methodName, objParameters);
        }
        #endregion
        #endregion

        #region Update Functions

        /// <summary>
        /// Reads the single AnyValue setting for ConfigMastId '#CM644' and ConfigCode 'CURL',
        /// limited to rows with R=0 and T=0.
        /// </summary>
        public string getVPN_URL()
        {
            object ob = null;
            try
            {
                DataBase db = new DataBase();
                string srtQry = "Select AnyValue from ConfigSub where ConfigMastId='#CM644' and ConfigCode='CURL' and R=0 and T=0 ";

                using (IDbConnection con = db.GetConnection())
                {
                    // ExecuteScalar yields the first column of the first row, so if several rows
                    // match, only the first one is used.
                    ob = db.ExecuteScalar(con, CommandType.Text, srtQry);
                }
            }
            catch (System.Exception e)
            {
                throw e;
            }
            // A missing row or a NULL AnyValue both give an empty string, so callers test for
            // empty rather than null.
            return ((ob == DBNull.Value || ob == null) ? string.Empty : ob.ToString());
        }



        /// <summary>
        /// Same lookup as getVPN_URL but for ConfigCode 'NURL', with the same empty-string result
        /// when nothing is set.
        /// </summary>
        public string getNotify_URL()
        {
            object ob = null;
            try
            {
                DataBase db = new DataBase();
                string srtQry = "Select AnyValue from ConfigSub where ConfigMastId='#CM644' and ConfigCode='NURL' and R=0 and T=0 ";
                using (IDbConnection con = db.GetConnection())
                {
                    ob = db.ExecuteScalar(con, CommandType.Text, srtQry);
                }
            }
            catch (System.Exception e)
            {
                throw e;
            }
            return ((ob == DBNull.Value || ob == null) ? string.Empty : ob.ToString());
        }

        public string checkBranch(DateTime dtEntryDt)
        {
            VPN_ServerHelperDB vpnServerHelperDB = new VPN_ServerHelperDB();
            return vpnServerHelperDB.checkBranch(dtEntryDt);
        }

        public bool isVpnAvailable()
        {
            VPN_ServerHelperDB vpnServerHelperDB = new VPN_ServerHelperDB();
            return vpnServerHelperDB.isVpnAvailable();
        }

        /// <summary>
        /// Returns the LastDt text for one DataFromHo row, read with the configured lock hint
        /// string.
        /// </summary>
        public string getLastDateById(string strDataFromHoId)
        {
            // The id is passed through EscapeSql, so single quotes in it are doubled before it
            // goes into the literal.
            string sqlText = "SELECT LastDt FROM DataFromHo " + Common.Settings.dbNoLockString + " WHERE R = 0 AND T = 0 and DataFromHoId = '" + EscapeSql(strDataFromHoId) + "'";
            DataBase db = new DataBase();
            System.Data.IDbConnection conn = db.GetConnection();
            object objdt;
            try
            {
                objdt = db.ExecuteScalar(conn, CommandType.Text, sqlText);
            }
            finally
            {
                // The connection is disposed in finally, so it is released even when the query
                // throws.
                conn.Dispose();
            }

            // No matching row gives an empty string; a NULL LastDt also ends up empty, because
            // DBNull's ToString returns an empty string.
            return (objdt == null ? string.Empty : objdt.ToString());
        }

        /// <summary>
        /// Writes strDt as text into LastDt; unlike the read above there is no R or T filter, so
        /// every row with that id is updated.
        /// </summary>
        public void updateLastDateById(string strDataFromHoId, string strDt)
        {

            string sqlText = "update DataFromHo set LastDt  = '" + EscapeSql(strDt) + "' WHERE  DataFromHoId = '" + EscapeSql(strDataFromHoId) + "'";
            DataBase db = new DataBase();
            System.Data.IDbConnection conn = db.GetConnection();
            try
            {
                // The update is run through ExecuteScalar and its result is ignored.
                db.ExecuteScalar(conn, CommandType.Text, sqlText);
            }
            finally
            {
                conn.Dispose();
            }
        }
        #endregion

        /// <summary>
        /// Adds the rows of strTable whose EDt equals the cleaned strEDt, excluding T&lt;&gt;0, to
        /// a same-named table in dataForHoDS. It runs on the caller's transaction. Calling it twice
        /// for one table with different EDt values gathers both batches into that one table.
        /// </summary>
        public void fillDSForHO(DataSet dataForHoDS, string strTable, string strEDt, IDbTransaction tran)
        {
            DataBase db = new DataBase();
            // strTable is placed into the SQL as-is, so it must be a plain table name.
            string sqlText = " Select * from " + strTable + " WHERE T = 0 and EDt='" + Common.Utility.CleanDateTime(strEDt) + "'";
            DataSet masterDS = db.ExecuteDataset(tran, CommandType.Text, sqlText);

            // If the table is missing, an empty one is added first; Merge then brings in the
            // columns from masterDS because missing schema is added by default.
            if (dataForHoDS.Tables.Contains(strTable))
            {
                dataForHoDS.Tables[strTable].Merge(masterDS.Tables[0]);
            }
            else
            {
                dataForHoDS.Tables.Add(strTable);
                dataForHoDS.Tables[strTable].Merge(masterDS.Tables[0]);
            }
        }

         /// <summary>
        /// Server Date, Time will be gotting without date masking
        /// </summary>
        public string getHOServerDt()
        {
            VPN_ServerHelperDB vpnServerHelperDB = new VPN_ServerHelperDB();
            return vpnServerHelperDB.getHOServerDt();
        }

        /// <summary>
        /// strCondi is appended as raw SQL after the fixed R=0 AND T=0 filter, so it must be a
        /// complete predicate such as "IsSync=0". Results are ordered by EDt.
        /// </summary>
        public DataSet getDataForHo(string strCondi)
        {
            // EntryType shows 'Edit' when IsNewData is 0 and 'New' for any other value; CDt is
            // returned under the name Last_Update_Date.
            string sqlText = " SELECT DataForHOId, FactTable, FactTableID, case IsNewData when 0 then 'Edit' else 'New' end as EntryType, CDt as Last_Update_Date FROM DataForHO " + Common.Settings.dbNoLockString
                                 + " WHERE R = 0 AND T = 0 and " + strCondi + " order by EDt";
            DataSet dsDataForHO = new DataSet();
            DataBase db = new DataBase();
            System.Data.IDbConnection conn = db.GetConnection();
            try
            {
                dsDataForHO = db.ExecuteDataset(conn, CommandType.Text, sqlText);
            }
            finally
            {
                if (conn != null)
                    conn.Dispose();
            }
            return dsDataForHO;
        }

        /// <summary>
        /// Lists DataFromHO entries as Particulars and Last_Update_Date for the raw strCondi
        /// predicate, ordered by EDt.
        /// </summary>
        public DataSet getDataFromHo(string strCondi)
        {
            string sqlText = " SELECT DataSetType as Particulars, lastDt as Last_Update_Date FROM DataFromHO" + Common.Settings.dbNoLockString
                                 + " WHERE R = 0 AND T = 0 and " + strCondi + " order by EDt";
            DataSet dsDataForHO = new DataSet();
            DataBase db = new DataBase();
            System.Data.IDbConnection conn = db.GetConnection();
            try
            {
                dsDataForHO = db.ExecuteDataset(conn, CommandType.Text, sqlText);
            }
            finally
            {
                if (conn != null)
                    conn.Dispose();
            }
            return dsDataForHO;
        }

        /// <summary>
        /// Applies the pending row changes in dataForBranchDS inside one transaction. On a normal
        /// return the result is always true; any failure throws instead of returning false.
        /// </summary>
        public bool updateDataForBR(DataSet dataForBranchDS)
        {
            bool blnStatus = false;
            System.Data.IDbTransaction tran = null;
            DataBase db = new DataBase();
            try
            {
                using (IDbConnection con = db.GetConnection())
                {
                    tran = con.BeginTransaction(IsolationLevel.ReadCommitted);
                    db.UpdateDataset(dataForBranchDS, EntryEnum.Data, tran);
                    tran.Commit();
                    // Set only after Commit, so true means the changes were stored.
                    blnStatus = true;
                }
            }
            catch (System.Exception e)
            {
                // The DALException carries the original exception and the DataSet that failed,
                // with " [Updatefailure]" appended to the message.
                throw new DALException(e.Message + " [Updatefailure]", e, dataForBranchDS);
            }
            return blnStatus;
        }

        public void prepareDSForUpdation(DataSet distDS)
        {
            DataBase db = new DataBase();
            // Prepares the DataSet for an update against DataForBR with EntryEnum.Data;
            // prepareDsForDataForBR calls this as its last step.
            db.prepareDsForUpdation(distDS, "DataForBR", EntryEnum.Data);
        }

        /// <summary>
        /// Lists the unsynced DataForBRDet rows for one notify id and one destination location,
        /// with the parent's ByteData, oldest DataForBR first by CDt.
        /// </summary>
        public DataSet getDistDataForBR(string strNotifyId, string strDistLocId)
        {
            DataSet ds = new DataSet();
            try
            {
                // The inner join means a DataForBR row with no detail row for this location is not
                // returned.
                string sqlText = " select DataForBR.DataForBRID, DataForBR.ByteData, DataForBR.NotifyID, DataForBRDet.DataForBRDetID " +
                                 " from DataForBR with (UpdLock, Rowlock) inner join dataforbrdet on dataforbr.dataforbrid=dataforbrdet.dataforbrid " +
                                 " where DataForBR.R = 0 and DataForBR.T=0 and DataForBrDet.R=0 and DataForBRDet.IsSync=0 " +
                                 " and DataForBR.NotifyId='" + EscapeSql(strNotifyId) + "' and DataForBRDet.DistLocId='" + EscapeSql(strDistLocId) + "' order by DataForBR.CDt ";
                DataBase db = new DataBase();
                IDbConnection conn = db.GetConnection();
                try
                {
                    ds = db.ExecuteDataset(conn, CommandType.Text, sqlText);
                }
                finally
                {
                    if (conn != null)
                        conn.Dispose();
                }
            }
            catch (Exception e)
            {
                throw new DALException(e.Message + " [Updatefailure]", e, ds);
            }
            return ds;
        }

        /// <summary>
        /// Same list as getDistDataForBR, but the notify filter is replaced by the raw strCondi
        /// predicate. The detail R=0 filter is not applied here.
        /// </summary>
        public DataSet getDistDataForBRByCondi(string strCondi, string strDistLocID)
        {
            DataSet ds = new DataSet();
            try
            {
                string sqlText = " select DataForBR.DataForBRID, DataForBR.ByteData, DataForBR.NotifyID, DataForBRDet.DataForBRDetID " +
                                 " from DataForBR with (UpdLock, Rowlock) inner join dataforbrdet on dataforbr.dataforbrid=dataforbrdet.dataforbrid " +
                                 " where DataForBR.R = 0 and DataForBR.T=0 and DataForBRDet.IsSync=0 and " + strCondi + " and DataForBRDet.DistLocId='" + EscapeSql(strDistLocID) + "' order by DataForBR.CDt";
                DataBase db = new DataBase();
                IDbConnection conn = db.GetConnection();
                try
                {
                    ds = db.ExecuteDataset(conn, CommandType.Text, sqlText);
                }
                finally
                {
                    if (conn != null)
                        conn.Dispose();
                }
            }
            catch (Exception e)
            {
                throw new DALException(e.Message + " [Updatefailure]", e, ds);
            }
            return ds;
        }

        /// <summary>
        /// Hands the DataSet to MergeMasterData. It either returns true or throws a DALException
        /// that carries the DataSet.
        /// </summary>
        public bool MergeDistData(DataSet mergeDistDS)
        {
            bool blnStatus = false;
            try
            {
                DataBase db = new DataBase();
                db.MergeMasterData(mergeDistDS);
                blnStatus = true;
            }
            catch (Exception e)
            {
                throw new DALException(e.Message + " [Updatefailure]", e, mergeDistDS);
            }
            return blnStatus;
        }

        /// <summary>
        /// Marks one DataForBRDet row as synced and stamps its EDt.
        /// </summary>
        public bool setSyncStatusById(string strDataForBRDetId)
        {
            bool blnStatus = false;
            try
            {
                DataBase db = new DataBase();
                DateTime dtEntryDate = db.GetEntrydt();
                // CleanDate is used here rather than CleanDateTime, so the stored EDt is built
                // from the date form of the entry date.
                string strEDt = Common.Utility.CleanDate(dtEntryDate.ToString());
                string strSql = " update DataForBRDet set IsSync=1, EDt='" + strEDt + "' where DataForBRDet.DataForBRDetId='" + EscapeSql(strDataForBRDetId) + "'";
                using (IDbConnection con = db.GetConnection())
                {
                    db.ExecuteNonQuery(con, CommandType.Text, strSql);
                    // Reached only when ExecuteNonQuery does not throw. The number of rows changed
                    // is not checked, so an unknown id still returns true.
                    blnStatus = true;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }
            return blnStatus;
        }

        /// <summary>
        /// Shows, for one notify id and fact table id, each destination of the queued data with its
        /// location name and a Yes/No sync flag.
        /// </summary>
        public DataSet getDataForBRList(string strNotifyID, string factTableId)
        {
            DataSet ds = new DataSet();
            try
            {
                string sqlText = " select DataForBR.DataForBRID, DataForBR.NotifyID, DataForBR.EDt as SyncDt,  DataForBR.FactTable, DataForBRDet.DataForBRDetID, DataForBRDet.DistLocId, LocSec.Name, " +
                                 " case DataForBRDet.IsSync when 0 then 'No' else 'Yes' end as IsSync from DataForBR " +
                                 " inner join DataForBRDet on DataForBR.DataForBRId=DataForBRDet.DataForBRId " +
                                 " inner join LocSec on LocSec.LocSecId = DataForBRDet.DistLocId " +
                                 " where DataForBR.R = 0 and DataForBR.T=0 and " +
                                 " DataForBR.NotifyId='" + EscapeSql(strNotifyID) + "' and DataForBR.FactTableId='" + EscapeSql(factTableId) + "'";
                DataBase db = new DataBase();
                IDbConnection conn = db.GetConnection();
                try
                {
                    ds = db.ExecuteDataset(conn, CommandType.Text, sqlText);
                }
                finally
                {
                    if (conn != null)
                        conn.Dispose();
                }
            }
            catch (Exception e)
            {
                throw new DALException(e.Message + " [Updatefailure]", e, ds);
            }
            return ds;
        }

        /// <summary>
        /// Returns true when at least one DataForBR row with R=0 and T=0 exists for the notify id
        /// and fact table id.
        /// </summary>
        public bool isDataSyncToHo(string strNotifyID, string factTableId)
        {
            object obj = null;
            try
            {
                string sqlText = " select DataForBRID from DataForBR where R=0 and T=0 and " +
                                 " NotifyId='" + EscapeSql(strNotifyID) + "' and FactTableId='" + EscapeSql(factTableId) + "'";
                DataBase db = new DataBase();
                IDbConnection conn = db.GetConnection();
                try
                {
                    obj = db.ExecuteScalar(conn, CommandType.Text, sqlText);
                }
                finally
                {
                    if (conn != null)
                        conn.Dispose();
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }
            // ExecuteScalar gives null when no row matches, which is the only case that yields
            // false.
            return (obj == null ? false : true);
        }

        /// <summary>
        /// Builds an unsaved DataForBrDS holding one DataForBR row that carries the whole branchDS
        /// as XML. One DataForBRDet row is added for each location except the active one. If
        /// branchDS is null, has no tables or has no rows in factTableName, the empty DataForBrDS
        /// is returned.
        /// </summary>
        public DataSet prepareDsForDataForBR(DataSet branchDS, string factTableName, string factTableNameId, string notifyID)
        {
            DataForBrDS ds = new DataForBrDS();
            try
            {
                // branchDS must contain a table named factTableName; the row count is read through
                // that name.
                if (branchDS != null && branchDS.Tables.Count > 0 && branchDS.Tables[factTableName].Rows.Count > 0)
                {
                    // The loops walk the original DataSet and remove columns from the copy, so no
                    // collection is changed while it is being enumerated. Read-only columns are
                    // dropped, which keeps them out of the serialized XML.
                    DataSet _branchDS = branchDS.Copy();
                    foreach (DataTable dt in branchDS.Tables)
                    {
                        foreach (DataColumn dc in dt.Columns)
                        {
                            if (dc.ReadOnly)
                            { _branchDS.Tables[dt.TableName].Columns.Remove(dc.ColumnName); }
                        }
                    }


                    ControlDB db = new ControlDB();
                    // New ids for the parent row and its sequence number come from ControlDB
                    // before any fields are read.
                    string strPriId = db.newPrimaryIDSmall("DataForBR");
                    string strSeqNo = db.newSequenceID("DataForBR");
                    // Only the first row of the fact table supplies TNo, Edt, the fact id, LocID
                    // and PhID; further rows travel only inside the XML.
                    DataRow dr = _branchDS.Tables[factTableName].Rows[0];
                    string strTNo = dr["TNo"].ToString();

                    // An empty TNo, which includes a NULL column value, is replaced with a new
                    // number from TranDB.getTranNo.
                    if (string.IsNullOrEmpty(strTNo))
                    {
                        strTNo = TranDB.getTranNo();
                    }

                    string strFactEdt = dr["Edt"].ToString();
                    string strFactTableId = dr[factTableNameId].ToString();

                    // The name test ignores case, so "RateMast" and "RATEMAST" both match. For
                    // that table the DataForBR id is the fact row's own id rather than the new
                    // one.
                    if (factTableName.ToLower() == "ratemast")
                    {
                        strPriId = strFactTableId;
                    }

                    string strLocId = dr["LocID"].ToString();
                    string strPhId = dr["PhID"].ToString();
                    DataBase db2 = new DataBase();
                    DateTime dtEntryDate;
                    dtEntryDate = db2.GetEntrydt();

                    MemoryStream xmlDestStream = new MemoryStream();
                    // WriteSchema stores the table layout with the data;
                    // getDistDSByFactIdAndSendForBr reads such bytes back with
                    // XmlReadMode.ReadSchema.
                    _branchDS.WriteXml(xmlDestStream, XmlWriteMode.WriteSchema);
                    byte[] byteData = xmlDestStream.ToArray();

                    DataRow drParent = ds.Tables["DataForBR"].NewRow();
                    drParent["DataForBrId"] = strPriId;
                    drParent["FactTableId"] = strFactTableId;
                    drParent["EDT"] = dtEntryDate;
                    drParent["LocId"] = strLocId;
                    drParent["PhId"] = strPhId;
                    drParent["FactTable"] = factTableName;
                    drParent["TNo"] = strTNo;
                    drParent["FactEdt"] = strFactEdt;
                    drParent["ByteData"] = byteData;
                    drParent["SeqNo"] = strSeqNo;
                    drParent["NotifyID"] = notifyID;
                    ds.Tables["DataForBR"].Rows.Add(drParent);

                    #region DataForBrDet
                    LocDB locDB = new LocDB();
                    DataSet dsLoc = locDB.getLocationsIncludeExtentionCounter();
                    // Detail rows are added only when the location list has rows; otherwise the
                    // parent row is saved alone.
                    if (dsLoc != null && dsLoc.Tables.Count > 0 && dsLoc.Tables[0].Rows.Count > 0)
                    {
                        // One base id is taken for all detail rows and a counter suffix makes each
                        // one unique.
                        string strPriId2 = db.newPrimaryIDSmall("DataForBRDet");
                        int i = 1;
                        foreach (DataRow dr2 in dsLoc.Tables[0].Rows)
                        {
                            // The active location is skipped and the counter moves only for added
                            // rows. For example, with locations A, the active one and B, the ids
                            // are base_1 for A and base_2 for B.
                            if (dr2["LocSecID"].ToString() != Settings.companyInfo.ActivePHID)
                            {
                                DataRow drChild = ds.Tables["DataForBRDet"].NewRow();
                                string strPriId4DetFile = strPriId2 + "_" + i.ToString();

                                drChild["DataForBrDetId"] = strPriId4DetFile;
                                drChild["EDT"] = dtEntryDate;
                                drChild["LocId"] = strLocId;
                                drChild["PhId"] = strPhId;
                                drChild["TNo"] = strTNo;
                                drChild["DataForBrId"] = strPriId;
                                drChild["DistLocId"] = dr2["LocSecId"].ToString();
                                // Each destination starts at IsSync=0, which is the state
                                // getDistDataForBR and getDistDataForBRByCondi select on.
                                drChild["IsSync"] = 0;
                                ds.Tables["DataForBRDet"].Rows.Add(drChild);
                                i = i + 1;
                            }
                        }
                    }
                    #endregion

                    // The DataSet is prepared for the later update here; nothing is written to the
                    // database in this method.
                    prepareDSForUpdation(ds);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }
            return ds;
        }

        /// <summary>
        /// Sends the first unsent DataForHO row for one fact table and id by rebuilding its stored
        /// DataSet and passing it to sendDataForBR. Only on success is the row set to IsSync=2 and
        /// the transaction committed.
        /// </summary>
        public bool getDistDSByFactIdAndSendForBr(string factTableName, string strFactTableID)
        {
            bool sendStatus = false;
            System.Data.IDbTransaction tran = null;
            DataBase db = new DataBase();
            try
            {
                // Both values are escaped, and the update lock keeps another caller from taking
                // the same row until the transaction ends.
                string sqlText = " select * from DataForHO with (UpdLock, Rowlock) where FactTableId='" + EscapeSql(strFactTableID) + "' and IsSync=0 and FactTable='" + EscapeSql(factTableName) + "'";
                using (System.Data.IDbConnection conn = db.GetConnection())
                {
                    tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                    DataSet distDS = db.ExecuteDataset(tran, CommandType.Text, sqlText);
                    if (distDS != null && distDS.Tables.Count > 0 && distDS.Tables[0].Rows.Count > 0)
                    {
                        DataRow dr = distDS.Tables[0].Rows[0];
                        DataSet sendDS = new DataSet();
                        string strDataForHOId = dr["DataForHOId"].ToString();
                        // byteData must hold schema-bearing XML such as the bytes written by
                        // prepareDsForDataForBR; the cast throws when the column is NULL.
                        byte[] byteData = (Byte[])dr["byteData"];
                        MemoryStream xmlSourceStream = new MemoryStream(byteData);
                        sendDS.ReadXml(xmlSourceStream, XmlReadMode.ReadSchema);

                        // When the send fails, or no row is found, Commit is never called. The
                        // finally block then disposes the transaction, so the update lock is
                        // released and nothing is changed.
                        if (sendDataForBR(sendDS))
                        {
                            // IsSync=2 is a different value from the 1 written by
                            // getDataForHOandUpdate, and both differ from the 0 that this method's
                            // select requires.
                            sqlText = "Update DataForHo Set IsSync=2 where DataForHoId='" + strDataForHOId + "' and R=0 and T=0 ";
                            db.ExecuteNonQuery(tran, CommandType.Text, sqlText);
                            tran.Commit();
                            sendStatus = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The new exception keeps the original message and that exception's inner
                // exception, but the original exception object itself is not attached.
                throw new Exception(ex.Message, ex.InnerException);
            }
            finally
            {
                if (tran != null)
                    tran.Dispose();
            }
            return sendStatus;
        }

        /// <summary>
        /// Wraps the DataSet as the only parameter and relays it to "BusinessRules.VPN_Helper"
        /// method "updateDataForBR" through fillServerDataWithStatus. It returns the status
        /// reported back.
        /// </summary>
        public bool sendDataForBR(DataSet distDS)
        {
            bool blnStatus = false;
            object[] objParameters = new object[] { distDS };
            blnStatus = fillServerDataWithStatus("BusinessRules.VPN_Helper", "updateDataForBR", ref objParameters);
            return blnStatus;
        }

        public DataSet getUpdateDSDataForHoByID(string strDataForHoId)
        {
            VPN_ServerHelperDB vpnServerHelperDB = new VPN_ServerHelperDB();
            return vpnServerHelperDB.getUpdateDSDataForHoByID(strDataForHoId);
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, for example
        /// it's becomes it''s. A null input stays null, which string concatenation turns into an
        /// empty literal.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}

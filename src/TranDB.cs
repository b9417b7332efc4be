/*
 * Takes row locks inside a caller's transaction and hands out transaction numbers from the
 * GetTranNo stored procedure. The list builders turn one id column of a DataTable into a comma
 * list of quoted, escaped literals. The lock methods insert such a list unchanged into an IN
 * clause and run a SELECT WITH (UPDLOCK ROWLOCK) or an UPDATE on the caller's transaction, so the
 * rows stay locked until it commits or rolls back. In Edit mode the builders also include rows
 * deleted from the table, so those records are locked too. Empty lists make the list-taking lock
 * methods do nothing.
 */
using System;
using System.Data;
using System.Data.Common;
using Common;

namespace DataAccess
{
    public class TranDB
    {
        public TranDB()
        {
            
        }
        /// <summary>
        /// Returns the count ExecuteNonQuery reports, unchanged. The procedure runs on the caller's
        /// transaction, so whatever it locks stays locked until that transaction ends.
        /// </summary>
        public static int LockTran(DataBase dataBase, IDbTransaction tran)
        {
            DbCommand cmdLockTran = dataBase.getStoredProcCommand("LockTran");

            //to overcome deadlock timeout problem during lock tran we set command timeout to 100 sec
            cmdLockTran.CommandTimeout = 100;
            
            cmdLockTran.CommandType = CommandType.StoredProcedure;

            return dataBase.ExecuteNonQuery(tran, cmdLockTran);

           
        }
        
        
        
        public static string getTranNo()
        {
            DataBase localDataBase = new DataBase();
            string returnValue;
            using (IDbConnection cn = localDataBase.GetConnection())
            {
                DbCommand cmdgetTranNo = localDataBase.getStoredProcCommand("GetTranNo");
                cmdgetTranNo.CommandType = CommandType.StoredProcedure;
                localDataBase.addOutParameter(cmdgetTranNo, "@newnoC", System.Data.DbType.String, 100);
                localDataBase.ExecuteNonQuery(cn, cmdgetTranNo);
                Object oTranNo = localDataBase.getParameterValue(cmdgetTranNo, "@newnoC");

                // A NULL output arrives as DBNull rather than null, so both are checked before the
                // value's text is returned.
                returnValue = ((oTranNo != null && oTranNo != DBNull.Value) ? oTranNo.ToString() : string.Empty);
            }
            return returnValue;
        }
        /// <summary>
        /// Same call on the caller's transaction. Nothing is disposed here because the caller owns
        /// the transaction.
        /// </summary>
        public static string getTranNo(DataBase dataBase, IDbTransaction tran)
        {
            string returnValue;
                DbCommand cmdgetTranNo = dataBase.getStoredProcCommand("GetTranNo");
                cmdgetTranNo.CommandType = CommandType.StoredProcedure;
                dataBase.addOutParameter(cmdgetTranNo, "@newnoC", System.Data.DbType.String, 100);
                dataBase.ExecuteNonQuery(tran, cmdgetTranNo);
                Object oTranNo = dataBase.getParameterValue(cmdgetTranNo, "@newnoC");

                returnValue = ((oTranNo != null && oTranNo != DBNull.Value) ? oTranNo.ToString() : string.Empty);
            
            return returnValue;

        }
        /// <summary>
        /// Targets the database given by provider and strConn instead of the default one; otherwise
        /// it matches the parameterless overload.
        /// </summary>
        public static string getTranNo(string provider,string strConn)
        {
            DataBase localDataBase = new DataBase(provider, strConn);//Initialize database by passing provider and string
                string returnValue;
                using (IDbConnection cn = localDataBase.GetConnection())
                {
                    DbCommand cmdgetTranNo = localDataBase.getStoredProcCommand("GetTranNo");
                    cmdgetTranNo.CommandType = CommandType.StoredProcedure;
                    localDataBase.addOutParameter(cmdgetTranNo, "@newnoC", System.Data.DbType.String, 100);
                    localDataBase.ExecuteNonQuery(cn, cmdgetTranNo);
                    Object oTranNo = localDataBase.getParameterValue(cmdgetTranNo, "@newnoC");

                    returnValue = ((oTranNo != null && oTranNo != DBNull.Value) ? oTranNo.ToString() : string.Empty);
                }
            

            return returnValue;
        }
        /// <summary>
        /// Identical steps; only the DataBase construction differs.
        /// </summary>
        public static string getTranNo(string keyVal)
        {
            DataBase localDataBase = new DataBase(keyVal);//Initialize database with path to connection string

            string returnValue;
            using (IDbConnection cn = localDataBase.GetConnection())
            {
                DbCommand cmdgetTranNo = localDataBase.getStoredProcCommand("GetTranNo");
                cmdgetTranNo.CommandType = CommandType.StoredProcedure;
                localDataBase.addOutParameter(cmdgetTranNo, "@newnoC", System.Data.DbType.String, 100);
                localDataBase.ExecuteNonQuery(cn, cmdgetTranNo);
                Object oTranNo = localDataBase.getParameterValue(cmdgetTranNo, "@newnoC");

                returnValue = ((oTranNo != null && oTranNo != DBNull.Value) ? oTranNo.ToString() : string.Empty);
            }
            return returnValue;

        }
        /// <summary>
        /// acmastIdINList goes into IN(...) unchanged, so it must already be quoted and escaped, as
        /// getSubAcLockIdList produces, e.g. 'A1','B2'. The SELECT's rows are discarded; the point
        /// is its UPDLOCK ROWLOCK locks, held on tran until it ends.
        /// </summary>
        public static void lockAcmast(DataBase dataBase, IDbTransaction tran, string acmastIdINList)
        {
            if (!string.IsNullOrEmpty(acmastIdINList))
            {
                string cmdstrLockAccTbl = @"SELECT AcmastId FROM Acmast WITH (UPDLOCK ROWLOCK)" +
                                        " WHERE AcmastId IN(" + acmastIdINList + ")";
                dataBase.ExecuteNonQuery(tran, CommandType.Text,cmdstrLockAccTbl);
            }
        }
        /// <summary>
        /// Instead of selecting, writes strUID into AcLockUId on the AcLock rows whose AcLockId is
        /// in the list. The update holds its row locks until tran ends. strUID is escaped here, but
        /// the list is not.
        /// </summary>
        public static void lockAcmast(DataBase dataBase, IDbTransaction tran, string acmastIdINList,
                string strUID)
        {
            if (!string.IsNullOrEmpty(acmastIdINList))
            {
                string cmdstrLockAccTbl = @"update AcLock WITH (UPDLOCK ROWLOCK)" +
                                            " set AcLockUId='" + escapeLiteral(strUID) + "'" +
                                        " WHERE AcLockId IN(" + acmastIdINList + ")";
                dataBase.ExecuteNonQuery(tran, CommandType.Text, cmdstrLockAccTbl);
            }
        }
        /// <summary>
        /// Returns the AcSubId list for locking. In Edit mode, rows deleted from the table since
        /// its last AcceptChanges are added after the current ones. Example: current A and B plus
        /// deleted C give 'A','B','C'. Ids present in both parts appear twice, which IN tolerates.
        /// An empty table gives string.Empty.
        /// </summary>
        public string getSubAcLockIdList(DataTable acmastIdTable, EntryEnum entry)
        {
            string lockAcIDList = string.Empty;
            if (acmastIdTable.Rows.Count != 0)
            {
                lockAcIDList = getSubAcIdINString(acmastIdTable);
                // Only Edit adds deleted rows; any other entry value returns just the current ids.
                if (entry == EntryEnum.Edit)
                {
                    //get deleted subAcId
                    string strDeleted = string.Empty;
                    // GetChanges returns a copy holding only the deleted rows, or null when there
                    // are none.
                    DataTable dtDeleted = acmastIdTable.GetChanges(DataRowState.Deleted);
                    if (dtDeleted != null)
                    {
                        // RejectChanges acts on that copy only, turning its rows back to Unchanged
                        // with their original values so they can be read. The caller's table keeps
                        // its deletions.
                        dtDeleted.RejectChanges(); //to avoid deletedRow invalid error comming in during getsubAcId
                        strDeleted = getSubAcIdINString(dtDeleted);
                    }
                    if (!string.IsNullOrEmpty(strDeleted))
                    {
                        if (string.IsNullOrEmpty(lockAcIDList))
                        {
                            lockAcIDList = strDeleted;
                        }
                        else
                        {
                            // When the current list is empty, the deleted list is used alone, so
                            // no leading comma appears.
                            lockAcIDList = lockAcIDList + "," + strDeleted;
                        }
                    }
                }
            }
            return lockAcIDList;
        }
        /// <summary>
        /// Deleted rows are skipped because reading their current values throws. Null, DBNull and
        /// empty ids are skipped too. Each id is escaped and wrapped in quotes, so x, DBNull, o'k
        /// gives 'x','o''k'.
        /// </summary>
        private string getSubAcIdINString(DataTable myIdTable)
        {
            string returnACIDListString = string.Empty;

            foreach (DataRow retDR in myIdTable.Rows)
            {
                if (retDR.RowState == DataRowState.Deleted)
                {
                    continue;
                }

                if (retDR["AcSubId"] == null || retDR["AcSubId"] == DBNull.Value ||
                     retDR["AcSubId"].ToString() == string.Empty || retDR["AcSubId"].ToString() == "")
                {
                    continue;
                }

                if (string.IsNullOrEmpty(returnACIDListString))
                {
                    returnACIDListString = "'" + escapeLiteral(retDR["AcSubId"].ToString()) + "'";
                }
                else
                {
                    returnACIDListString = returnACIDListString + ",'" + escapeLiteral(retDR["AcSubId"].ToString()) + "'";
                }

            }
            return returnACIDListString;
        }
       
        /// <summary>
        /// Same pattern as lockAcmast, on Itmast, for lists from getLockItmastIDList.
        /// </summary>
        public static void lockItMast(DataBase dataBase, IDbTransaction tran, string itmastIdList)
        {
            if (!string.IsNullOrEmpty(itmastIdList))
            {
                string cmdstrLockItTbl = @"SELECT ItmastId FROM Itmast WITH (UPDLOCK ROWLOCK)" +
                                        " WHERE ItmastId IN (" + itmastIdList + ")";
                dataBase.ExecuteNonQuery(tran, CommandType.Text, cmdstrLockItTbl);
            }
        }
        /// <summary>
        /// PHIDlist is matched against locsecid and must be a ready quoted list like the others.
        /// </summary>
        public static void lockLocSecByPHID(DataBase dataBase, IDbTransaction tran, string PHIDlist)
        {
            if (!string.IsNullOrEmpty(PHIDlist))
            {
                string cmdstrLockLocSecTbl = @"SELECT locsecid FROM locsec WITH (UPDLOCK ROWLOCK)" +
                                        " WHERE locsecid IN (" + PHIDlist + ")";
                dataBase.ExecuteNonQuery(tran, CommandType.Text, cmdstrLockLocSecTbl);
            }
        }
        /// <summary>
        /// Same current-plus-deleted rule as getSubAcLockIdList, reading column ItMastId.
        /// </summary>
        public string getLockItmastIDList(DataTable itmastIdTable, EntryEnum entry)
        {
            string lockItIDList = string.Empty;
            if (itmastIdTable.Rows.Count != 0)
            {
                lockItIDList = getItmastIDINString(itmastIdTable);
                if (entry == EntryEnum.Edit)
                {
                    //get deleted subItId
                    string strDeleted = string.Empty;
                    DataTable dtDeleted = itmastIdTable.GetChanges(DataRowState.Deleted);
                    if (dtDeleted != null)
                    {
                        dtDeleted.RejectChanges(); //to avoid deletedRow invalid error comming in during getsubItId
                        strDeleted = getItmastIDINString(dtDeleted);
                    }
                    if (!string.IsNullOrEmpty(strDeleted))
                    {
                        if (string.IsNullOrEmpty(lockItIDList))
                        {
                            lockItIDList = strDeleted;
                        }
                        else
                        {
                            lockItIDList = lockItIDList + "," + strDeleted;
                        }
                    }
                }
            }
            return lockItIDList;
        }
        private string getItmastIDINString(DataTable myIdTable)
        {
            string returnIDListString = string.Empty;

            foreach (DataRow retDR in myIdTable.Rows)
            {
                if (retDR.RowState == DataRowState.Deleted)
                {
                    continue;
                }

                if (retDR["ItMastId"] == null || retDR["ItMastId"] == DBNull.Value ||
                     retDR["ItMastId"].ToString() == string.Empty || retDR["ItMastId"].ToString() == "")
                {
                    continue;
                }

                if (string.IsNullOrEmpty(returnIDListString))
                {
                    returnIDListString = "'" + escapeLiteral(retDR["ItMastId"].ToString()) + "'";
                }
                else
                {
                    // The name is spelled ItmastId here. DataTable column lookup falls back to a
                    // case-insensitive match, so it reaches the same column as ItMastId above.
                    returnIDListString = returnIDListString + ",'" + escapeLiteral(retDR["ItmastId"].ToString()) + "'";
                }

            }
            return returnIDListString;
        }
        /// <summary>
        /// Generic form of the list builders for any id column named by myIDColumn. If the table
        /// has rows and the column is missing, the row indexer throws an ArgumentException.
        /// </summary>
        public string getLockIDList(DataTable myIdTable, string myIDColumn, EntryEnum entry)
        {
            string lockAnyIDList = string.Empty;
            if (myIdTable.Rows.Count != 0)
            {
                lockAnyIDList = getIDINString(myIdTable, myIDColumn);
                if (entry == EntryEnum.Edit)
                {
                    //get deleted subAcId
                    string strDeleted = string.Empty;
                    DataTable dtDeleted = myIdTable.GetChanges(DataRowState.Deleted);
                    // No deleted rows means GetChanges returns null, and only current ids are
                    // used.
                    if (dtDeleted != null)
                    {
                        dtDeleted.RejectChanges(); //to avoid deletedRow invalid error comming in during getsubAcId
                        strDeleted = getIDINString(dtDeleted, myIDColumn);
                    }
                    if (!string.IsNullOrEmpty(strDeleted))
                    {
                        if (string.IsNullOrEmpty(lockAnyIDList))
                        {
                            lockAnyIDList = strDeleted;
                        }
                        else
                        {
                            lockAnyIDList = lockAnyIDList + "," + strDeleted;
                        }
                    }
                }
            }
            return lockAnyIDList;
        }
        /// <summary>
        /// Same filtering and quoting as getSubAcIdINString, for the given column.
        /// </summary>
        private string getIDINString(DataTable myIdTable, string myIDColumn)
        {
            string returnIDListString = string.Empty;

            foreach (DataRow retDR in myIdTable.Rows)
            {
                if (retDR.RowState == DataRowState.Deleted)
                {
                    continue;
                }

                if (retDR[myIDColumn] == null || retDR[myIDColumn] == DBNull.Value ||
                     retDR[myIDColumn].ToString() == string.Empty || retDR[myIDColumn].ToString() == "")
                {
                    continue;
                }

                if (string.IsNullOrEmpty(returnIDListString))
                {
                    returnIDListString = "'" + escapeLiteral(retDR[myIDColumn].ToString()) + "'";
                }
                else
                {
                    returnIDListString = returnIDListString + ",'" + escapeLiteral(retDR[myIDColumn].ToString()) + "'";
                }

            }
            return returnIDListString;
        }
        /// <summary>
        /// Forms the key column as tableName + "Id", so tableName must be a plain table name whose
        /// key follows that pattern. It is inserted unquoted.
        /// </summary>
        public static void lockAnyMast(DataBase dataBase, IDbTransaction tran, string tableName, string lockIDList)
        {
            if (!string.IsNullOrEmpty(lockIDList))
            {
                // Example: tableName Itmast and list 'I1' give SELECT ItmastId FROM Itmast WITH
                // (UPDLOCK ROWLOCK) WHERE ItmastId IN ('I1'), the same statement as lockItMast.
                string cmdstrLockSpTbl = "SELECT "+tableName+"Id FROM  "+tableName+" WITH (UPDLOCK ROWLOCK) " +
                                        " WHERE "+tableName+"Id IN (" + lockIDList + ")";

                dataBase.ExecuteNonQuery(tran, CommandType.Text, cmdstrLockSpTbl);
            }

        }
        /// <summary>
        /// Current-plus-deleted ConsItemID list, built as in getSubAcLockIdList.
        /// </summary>
        public string getLockConsItemIDList(DataTable consItemIDTable, EntryEnum entry)
        {
            string lockItIDList = string.Empty;
            if (consItemIDTable.Rows.Count != 0)
            {
                lockItIDList = getConsItemIDINString(consItemIDTable);
                if (entry == EntryEnum.Edit)
                {
                    //get deleted subItId
                    string strDeleted = string.Empty;
                    DataTable dtDeleted = consItemIDTable.GetChanges(DataRowState.Deleted);
                    if (dtDeleted != null)
                    {
                        dtDeleted.RejectChanges(); //to avoid deletedRow invalid error comming in during getsubItId
                        strDeleted = getConsItemIDINString(dtDeleted);
                    }
                    if (!string.IsNullOrEmpty(strDeleted))
                    {
                        if (string.IsNullOrEmpty(lockItIDList))
                        {
                            lockItIDList = strDeleted;
                        }
                        else
                        {
                            lockItIDList = lockItIDList + "," + strDeleted;
                        }
                    }
                }
            }
            return lockItIDList;
        }
        private string getConsItemIDINString(DataTable myIdTable)
        {
            string returnIDListString = string.Empty;

            foreach (DataRow retDR in myIdTable.Rows)
            {
                if (retDR.RowState == DataRowState.Deleted)
                {
                    continue;
                }

                // Column ConsItemID must exist. Rows whose id is null, DBNull or empty contribute
                // nothing.
                if (retDR["ConsItemID"] == null || retDR["ConsItemID"] == DBNull.Value ||
                     retDR["ConsItemID"].ToString() == string.Empty || retDR["ConsItemID"].ToString() == "")
                {
                    continue;
                }

                if (string.IsNullOrEmpty(returnIDListString))
                {
                    returnIDListString = "'" + escapeLiteral(retDR["ConsItemID"].ToString()) + "'";
                }
                else
                {
                    returnIDListString = returnIDListString + ",'" + escapeLiteral(retDR["ConsItemID"].ToString()) + "'";
                }

            }
            return returnIDListString;
        }
        /// <summary>
        /// Locks the ConsItem rows named in a list from getLockConsItemIDList, on the caller's
        /// transaction.
        /// </summary>
        public static void lockConsItem(DataBase dataBase, IDbTransaction tran, string consItemIdList)
        {
            if (!string.IsNullOrEmpty(consItemIdList))
            {
                string cmdstrLockItTbl = @"SELECT ConsItemId FROM ConsItem WITH (UPDLOCK ROWLOCK)" +
                                        " WHERE ConsItemId IN (" + consItemIdList + ")";
                dataBase.ExecuteNonQuery(tran, CommandType.Text, cmdstrLockItTbl);
            }
        }
        /// <summary>
        /// Doubles single quotes for use inside a quoted literal. Null becomes an empty string, so
        /// a null strUID is written as ''.
        /// </summary>
        private static string escapeLiteral(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }
    }
}

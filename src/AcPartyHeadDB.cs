/*
 * Saves AcPartyHead rows from a DataSet in one read-committed transaction, after making sure that
 * no prefix is already held by a different AcPartyHead record, and loads AcPartyHead rows back.
 * post flags the DataSet, opens a connection and transaction, and runs the prefix check through
 * that transaction. It then passes the same DataSet and transaction to UpdateDataset and
 * UpdateDataForHO, and commits only after both return. fill and getByAcPartyHdPropertyList read
 * rows whose R and T columns are 0, embedding text values through quote.
 */
namespace DataAccess
{
    using System;
    using System.Data;
    using Common;

    public class AcPartyHeadDB
    {
        public bool post(DataSet ds, EntryEnum entry)
        {
            DataBase db = new DataBase();
            IDbTransaction tran = null;

            try
            {
                // The key is added only when absent, because adding an existing key to
                // ExtendedProperties throws.
                if (!ds.ExtendedProperties.Contains("PrepareDSForUpdation"))
                    ds.ExtendedProperties.Add("PrepareDSForUpdation", true);

                using (IDbConnection conn = db.GetConnection())
                {
                    // The duplicate check and both updates share this transaction, so Commit is
                    // reached only if all three succeed.
                    tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);

                    if (!validateDuplicateAcPartyHdPfix(ds,tran,db))
                    {
                        throw new Exception("DUPLICATE SEARCHPFIX");
                    }
                    db.UpdateDataset(ds, entry, tran, "AcPartyHead", "AcPartyHeadId");
                    db.UpdateDataForHO(ds, entry, tran, "AcPartyHead", "AcPartyHeadId");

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
                // tran stays null if GetConnection or BeginTransaction threw, so there is nothing
                // to dispose.
                if (tran != null)
                    tran.Dispose();
            }
        }

        /// <summary>
        /// Returns false at the first live row whose prefix belongs to another id. Example: a row
        /// with prefix "X" and id 5 fails if the table holds "X" under id 7, and passes if it holds
        /// "X" under id 5.
        /// </summary>
        private bool validateDuplicateAcPartyHdPfix(DataSet ds, IDbTransaction tran, DataBase dataBase)
        {
            bool retValue = true;
            string acPartyHeadId = string.Empty;

            foreach (DataRow dataRow in ds.Tables[0].Rows)
            {
                // RowState is tested first because reading a column of a deleted row throws. Rows
                // with an empty prefix are never checked.
                if (dataRow.RowState != DataRowState.Deleted && dataRow["AcPartyHdPfix"].ToString() != string.Empty)
                {
                    acPartyHeadId = getAcPartyHeadIdByAcPartyHdPfix(dataRow["AcPartyHdPfix"].ToString(), tran, dataBase);

                    if (acPartyHeadId != string.Empty)
                    {
                        if (acPartyHeadId != dataRow["AcPartyHeadId"].ToString())
                        {
                            retValue = false;
                            break;
                        }
                    }
                }
            }

            return retValue;
        }

        private string getAcPartyHeadIdByAcPartyHdPfix(string acPartyHdPfix, IDbTransaction tran, DataBase dataBase)
        {
            object pscalarRes;
            string psSQLCmd;

            psSQLCmd = "SELECT AcPartyHeadId from AcPartyHead " + Settings.dbNoLockString + " where AcPartyHead.AcPartyHdPfix ='" + quote(acPartyHdPfix) + "'";

            pscalarRes = dataBase.ExecuteScalar(tran, CommandType.Text, psSQLCmd);

            // A null result becomes an empty string, which the caller reads as an unused prefix.
            return pscalarRes == null ? string.Empty : pscalarRes.ToString();
        }

        public void fill(DataSet ds)
        {
            string sqlCmd = "SELECT * FROM AcPartyHead WHERE R = 0 AND T = 0";
            DataBase db = new DataBase();

            using (IDbConnection conn = db.GetConnection())
            {
                db.FillDataset(conn, CommandType.Text, sqlCmd, ds, new String[] { "AcPartyHead" });
            }
        }

        public DataSet getByAcPartyHdPropertyList(string acPartyHdPfix)
        {
            string lsSQLCmd = "SELECT AcPartyHead.* FROM AcPartyHead " + Settings.dbNoLockString + " WHERE AcPartyHdPfix ='" + quote(acPartyHdPfix) + "' AND R = 0 AND T= 0";
            DataBase loDataBase = new DataBase();
            DataSet loDs;

            using (IDbConnection conn = loDataBase.GetConnection())
            {
                loDs = loDataBase.ExecuteDataset(conn, CommandType.Text, lsSQLCmd);
            }

            return loDs;
        }

        /// <summary>
        /// Doubles apostrophes, so O'Neil becomes O''Neil. A null input stays null, and
        /// concatenating null yields an empty string.
        /// </summary>
        private static string quote(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}

/*
 * Saves support-log entries. The DataSet is first prepared for the given entry kind. Then, for new
 * entries only, it is written to the support-log table and passed to UpdateDataForHO on one
 * transaction. Any failure is wrapped in a DALException that carries the DataSet.
 */
using System;
using System.Data;

using Common;

namespace DataAccess
{
    public class SupportLogDB
    {
        public Boolean post(SupportLogDS supportLogDS, EntryEnum entry)
        {
            DataBase db = new DataBase();
            IDbTransaction transaction = null;
            try
            {
                db.prepareDsForUpdation(supportLogDS, SupportLogDS.SupportLog_TABLE, entry);
                using (IDbConnection cn = db.GetConnection())
                {
                    transaction = cn.BeginTransaction(IsolationLevel.ReadCommitted);
                    // Only EntryEnum.New writes anything; for other kinds the transaction is
                    // disposed without a commit and post still returns true.
                    if (entry == EntryEnum.New)
                    {
                        db.UpdateDataset(supportLogDS, entry, transaction, SupportLogDS.SupportLog_TABLE, SupportLogDS.SupportLogId_FLD);

                        db.UpdateDataForHO(supportLogDS, entry, transaction, SupportLogDS.SupportLog_TABLE, SupportLogDS.SupportLogId_FLD);
                        transaction.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new DALException("Updataion failure", ex, supportLogDS);
            }
            finally
            {
                if (transaction != null)
                    transaction.Dispose();
            }
            return true;
        }
    }
}

/*
 * Stores and reads InstallerNote rows. post saves a typed dataset in one transaction. The read
 * methods list notes, load one note by id into a given or a new DataSet, or find the most recently
 * created note, and each call opens and disposes its own connection.
 */
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Common;

namespace DataAccess
{
    public class InstallerNoteDB
    {

        #region updation

        #region post
        /// <summary>
        /// Prepares the dataset with prepareDsForUpdationWithoutEDT, writes it through
        /// updateDataSetDirect inside a ReadCommitted transaction and returns true after the
        /// commit; any failure becomes a DALException. The finally block disposes the transaction,
        /// which rolls it back if Commit was never reached.
        /// </summary>
        public bool post(InstallerNoteDS ds, EntryEnum entry)
        {

            DataBase db = new DataBase();

            IDbTransaction transaction = null;
            try
            {
                db.prepareDsForUpdationWithoutEDT(ds);
                using (IDbConnection conn = db.GetConnection())
                {
                    //A query transaction is started and continues until commit or rollback
                    transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted);

                    db.updateDataSetDirect(ds, entry, transaction);
                    transaction.Commit();
                    return true;
                }
            }
            catch (Exception e)
            {
                throw new DALException(e.Message + " [Updatefailure]", e, ds);
            }
            finally
            {
                if (transaction != null) transaction.Dispose();
            }


        }
        #endregion post

        #endregion updation
        public DataSet getInstallerNoteList()
        {
            DataBase db = new DataBase();
            string cmdText = "SELECT InstallerNoteId, ModuleId, DevDesc from InstallerNote ";
            DataSet ds;
            using (IDbConnection conn = db.GetConnection())
            {
                ds = db.ExecuteDataset(conn, CommandType.Text, cmdText);
            }
            return ds;

        }
        #region fillByID
        /// <summary>
        /// Fills the InstallerNote table of the caller's typed dataset with the row for that id, if
        /// such a row exists.
        /// </summary>
        public void fillByID(InstallerNoteDS installerNoteDS, string installerNoteId)
        {
            DataBase db = new DataBase();

            using (IDbConnection conn = db.GetConnection())
            {
                string query = "select * from InstallerNote where InstallerNoteId=@installerNoteId";
                DbCommand cmd = db.getSqlStringCommand(query);
                db.addInParameter(cmd, "@installerNoteId", DbType.String, installerNoteId);
                db.FillDataset(cmd, installerNoteDS, "InstallerNote");
            }
        }

        #endregion fillByID

        /// <summary>
        /// Runs the same query as getEntityProperty and returns a new DataSet instead of filling
        /// one.
        /// </summary>
        public DataSet fillDsByID(string installerNoteId)
        {
            DataBase db = new DataBase();
            string cmdText = "SELECT * from InstallerNote where InstallerNoteId=@installerNoteId";
            DataSet ds;
            using (IDbConnection conn = db.GetConnection())
            {
                DbCommand cmd = db.getSqlStringCommand(cmdText);
                db.addInParameter(cmd, "@installerNoteId", DbType.String, installerNoteId);
                ds = db.ExecuteDataset(conn, cmd);
            }
            return ds;

        }
        /// <summary>
        /// Returns the id of the note with the latest CDT, or an empty string when the table is
        /// empty or that id is NULL. When several notes share the latest CDT, any one of them may
        /// be returned.
        /// </summary>
        public string getLastInstallerNoteId()
        {

            string strQry = "SELECT top 1 InstallerNoteId From InstallerNote  " + Settings.dbNoLockString + " order by CDT desc";
            object obj = null;
            DataBase db = new DataBase();
            IDbConnection conn = db.GetConnection();
            try
            {
                obj = db.ExecuteScalar(conn, CommandType.Text, strQry);
                if (obj == null || obj == DBNull.Value)
                {
                    return string.Empty;
                }
            }
            finally
            {
                if (conn != null) conn.Dispose();
            }

            return obj.ToString();

        }
        /// <summary>
        /// Returns every column of the note with that id; an unknown id yields no rows.
        /// </summary>
        public DataSet getEntityProperty(string strInstallerNoteId)
        {
            DataBase db = new DataBase();
            string query = "SELECT * FROM InstallerNote WHERE InstallerNote.InstallerNoteId=@installerNoteId";
            DataSet ds;
            using (IDbConnection conn = db.GetConnection())
            {
                DbCommand cmd = db.getSqlStringCommand(query);
                db.addInParameter(cmd, "@installerNoteId", DbType.String, strInstallerNoteId);
                ds = db.ExecuteDataset(conn, cmd);
            }

            return ds;


        }
    }
}

/*
 * Loads and saves Form records. fillByID fills a dataset by FormId, post writes a FormDS in one
 * transaction, and two queries check for or search live forms with R and T both 0. For every entry
 * other than Modify, post stamps a fresh transaction number on the Form rows before it prepares
 * and writes the data.
 */
using System;

using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;


using Common;

namespace DataAccess
{
    public class FormDB
    {

        public FormDB()
        {
        }



        #region fill
        /// <summary>
        /// Static DataSets are filled through this method
        /// </summary>
        public void fillByID(DataSet ds, String formId)
        {
            DataBase db = new DataBase();
            using (IDbConnection conn = db.GetConnection())
            {
                db.FillDatasetByID(ds, conn, "FormId", formId);
            }
        }


        #endregion fill

        #region updation

        #region post
        /// <summary>
        /// Runs TrackUpdate, UpdateDataset and UpdateDataForHO in that order inside one
        /// ReadCommitted transaction and commits only after all three succeed. Any failure is
        /// rethrown as a DALException that carries the dataset.
        /// </summary>
        public bool post(FormDS formDS, EntryEnum entry)
        {
            try
            {
                DataBase db = new DataBase();
                //Temporary transaction number is replaced
                if (entry != EntryEnum.Modify)
                    this.replanceTranNo(formDS);

                db.prepareDsForUpdation(formDS, "Form", entry);

                using (IDbConnection conn = db.GetConnection())
                {
                    //A query transaction is started and continues until commit or rollback
                    IDbTransaction transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted);

                    db.TrackUpdate(formDS, entry, transaction, "Form", "FormId");
                    db.UpdateDataset(formDS, entry, transaction, "Form", "FormId");
                    db.UpdateDataForHO(formDS, entry, transaction, "Form", "FormId");

                    transaction.Commit();
                }

                return true;
            }
            catch (Exception e)
            {
                throw new DALException("Updataion failure", e, formDS);
            }
        }
        #region replanceTranNo
        /// <summary>
        /// Fetches a single number from TranDB and writes it into TNO on every Form row. Deleted
        /// rows are skipped, because reading or writing a field of a deleted row throws.
        /// </summary>
        private void replanceTranNo(DataSet ds)
        {
            string tranNo = string.Empty;

            tranNo = TranDB.getTranNo();

            foreach (DataRow row in ds.Tables["Form"].Rows)
            {
                if ((row.RowState != DataRowState.Deleted))
                    row["TNO"] = tranNo;
            }
        }

        #endregion replanceTranNo
        #endregion post

        #region getFormIDIsExist
        /// <summary>
        /// Returns the FormId of a live form with that id, or an empty string when none exists or
        /// the value is NULL. The cast requires the column to hold a string.
        /// </summary>
        public string getFormIDIsExist(string formId)
        {
            DataBase db = new DataBase();
            string query = "SELECT FormId,Remark FROM Form where Form.R=0 and Form.T=0 and Form.FormId=@formId";

            string existingFormId = string.Empty;

            IDbConnection conn = db.GetConnection();
            try
            {
                DbCommand cmd = db.getSqlStringCommand(query);
                db.addInParameter(cmd, "@formId", DbType.String, formId);
                DataSet resultDs = db.ExecuteDataset(conn, cmd);
                object checkexist = (resultDs.Tables.Count == 0 || resultDs.Tables[0].Rows.Count == 0) ? null : resultDs.Tables[0].Rows[0][0];
                if (checkexist != null && checkexist != DBNull.Value)
                {
                    existingFormId = (string)checkexist;
                }
            }

            finally
            {
                if (conn != null) conn.Dispose();
            }
            return existingFormId;
        }

        #endregion getFormIDIs Exist

        #region FormIdSearch
        /// <summary>
        /// FormID is selected twice, the second copy as FormName. condi is appended after the R and
        /// T filter, so it must be a full predicate.
        /// </summary>
        public DataSet getByCondi(string condi)
        {


            DataBase db = new DataBase();
            string query = "SELECT FormID,FormID as FormName,Remark FROM Form where Form.R=0 and Form.T=0 and " + condi;
            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, query);
            }
        }
        #endregion FormSearch


    }
}
#endregion updation

/*
 * Reads and saves rows of the Report table through the DataBase helper. post stamps a number from
 * TranDB on every non-deleted Report row unless the entry is a modification. It then prepares the
 * data set and runs tracking, the update and the head-office copy on one ReadCommitted transaction
 * before committing. Each lookup opens its own connection and builds SQL text, doubling single
 * quotes in string arguments with escapeSql. getByCondi is the exception: it appends its condition
 * text as given.
 */
using System;
using System.Data;
using Common;

namespace DataAccess
{
	/// <summary>
	/// Summary description for ReportDetDB.
	/// </summary>
	public class ReportDetDB
	{
		public ReportDetDB()
		{
		}
		#region filllByID
		/// <summary>
		/// Fills the given data set in place with the rows whose ReportId key matches reportId.
		/// </summary>
		public void fillByID(System.Data.DataSet ds, string reportId)
		{
			DataBase database = new DataBase();
			using (System.Data.IDbConnection connection = database.GetConnection())
			{
				database.FillDatasetByID(ds, connection, "ReportId", reportId);
			}
		}

		#endregion filllByID
        #region post
        /// <summary>
        /// To save the data to data base
        /// </summary>
        /// <param name="reportDetDS"></param>
        /// <param name="entry"></param>
        /// <returns></returns>
        public bool post(ReportDetDS reportDetDS, EntryEnum entry)
        {
            try
            {
                DataBase database = null;
                database = new DataBase();
                // Every entry value other than Modify gets a new number, not only New, which
                // differs from ReportDB.post.
                if (entry != EntryEnum.Modify)
                    replanceTranNo(reportDetDS);
                database.prepareDsForUpdation(reportDetDS, "Report", entry);
                using (System.Data.IDbConnection connection = database.GetConnection())
                {
                    // Tracking, update and head-office copy share this transaction, and Commit
                    // runs only after all three return. A failure anywhere in the try block is
                    // wrapped in a DALException with " [Updatefailure]" appended and the data set
                    // attached.
                    System.Data.IDbTransaction transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);
                    database.TrackUpdate(reportDetDS, entry, transaction, "Report", "ReportId");
                    database.UpdateDataset(reportDetDS, entry, transaction, "Report", "ReportId");
                    database.UpdateDataForHO(reportDetDS, entry, transaction, "Report", "ReportId");
                    transaction.Commit();
                }
                return true;
            }
            catch (Exception ex)
            {
                throw new DALException(ex.Message + " [Updatefailure]", ex, reportDetDS);
            }
        }
        #endregion post
        #region 替换数据里面的TranNo
        /// <summary>
        /// Fetches one number and writes it into TNO on every Report row, so all rows of one save
        /// share the same value. Deleted rows are skipped because ADO.NET throws when a deleted
        /// row's current values are set.
        /// </summary>
        private void replanceTranNo(System.Data.DataSet ds)
        {
            string strTranNo = string.Empty;
            strTranNo = TranDB.getTranNo();
            foreach (System.Data.DataRow dr in ds.Tables["Report"].Rows)
            {
                if (dr.RowState != DataRowState.Deleted)
                {
                    dr["TNO"] = strTranNo;
                }
            }
        }
        #endregion (替换数据里面的TranNo)
        #region getReportIDIsExist
        /// <summary>
        /// Returns the ReportId of the live row (R and T 0) with that id, or an empty string when
        /// the scalar is null or DBNull. A non-empty result therefore means the id exists; for
        /// example, an existing "R1" returns "R1".
        /// </summary>
        public string getReportIDIsExist(string reportId)
        {
            DataBase database = new DataBase();
            string cmdText = "SELECT ReportId,Remark FROM Report where Report.R=0 and Report.T=0 and Report.ReportId='" + escapeSql(reportId) + "'";
            string result = string.Empty;
            using (System.Data.IDbConnection connection = database.GetConnection())
            {
                object value = database.ExecuteScalar(connection, CommandType.Text, cmdText);
                if (value != null && value != DBNull.Value)
                {
                    result = (string)value;
                }
            }
            return result;
        }
        #endregion getReportIDIsExist
        #region getByCondi
        /// <summary>
        /// condi is appended after "and" as raw SQL, so it must be a complete boolean expression
        /// such as "Remark like 'A%'". ReportId is returned twice, the second time under the name
        /// ReportName.
        /// </summary>
        public DataSet getByCondi(string condi)
        {
            DataBase database = new DataBase();
            DataSet ds;
            string cmdText = "SELECT ReportId,ReportId as ReportName,Remark FROM Report where Report.R=0 and Report.T=0 and " + condi;
            using (System.Data.IDbConnection connection = database.GetConnection())
            {
                ds = database.ExecuteDataset(connection, CommandType.Text, cmdText);
            }
            return ds;
        }
        #endregion getByCondi
        #region getFormID
        /// <summary>
        /// Returns the FormID of the live report as text, or an empty string when the scalar is
        /// null or DBNull.
        /// </summary>
        public string getFormID(string reportID)
        {
            string cmdText = "SELECT FormID FROM Report WHERE ReportId ='" + escapeSql(reportID) + "' AND R = 0 AND T = 0";
            object result;
            DataBase database = new DataBase();
            using (System.Data.IDbConnection connection = database.GetConnection())
            {
                result = database.ExecuteScalar(connection, CommandType.Text, cmdText);
            }
            return result == null || result == DBNull.Value ? string.Empty : result.ToString();
        }
        #endregion getFormID

        /// <summary>
        /// Doubles single quotes so the value fits inside a '...' literal; null stays null.
        /// </summary>
        private static string escapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}

/*
 * Reads and writes configuration rows in ConfigMast, UserConfig and ConfigSub, and stamps SMSMast
 * rows, by building SQL text and passing it to a DataBase helper. Each method creates its own
 * DataBase and opens a connection in a using block. Fill methods load rows into a caller-supplied
 * DataSet under a named table. Write methods run their steps inside one ReadCommitted transaction
 * and then commit. Single quoted values go through EscapeSqlValue, while condition strings passed
 * in by callers are concatenated as given.
 */
using System;
using System.Data;
using Common;

namespace DataAccess
{
    public class UserConfigDB
    {
        public UserConfigDB()
		{
        }

        /// <summary>
        /// Doubles each apostrophe so a value can sit inside a quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil. Null stays null, and concatenating it then adds an empty string.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Saves user configuration changes and returns true only after Commit. Any exception from
        /// preparation, tracking or update is wrapped in a DALException that carries the dataset.
        /// </summary>
        public bool post(DataSet userConfigDS, EntryEnum entry, string strLocID, string strActivePHID, string strUserID)
        {
            try
            {
                DataBase dtBase = new DataBase();
                // Preparation runs before the connection is opened, so it is outside the
                // transaction.
                dtBase.prepareDsForUpdation(userConfigDS, entry, dtBase.GetEntrydt(), string.Empty);
                using (IDbConnection transConn = dtBase.GetConnection())
                {
                    IDbTransaction transaction;
                    transaction = transConn.BeginTransaction(IsolationLevel.ReadCommitted);
                    // Tracking, the dataset update and the ConfigMast update for HO all share one
                    // transaction. None of them is committed unless every step reaches the single
                    // Commit below.
                    dtBase.TrackUpdate(userConfigDS, entry, transaction, "ConfigMast",
                                     strUserID, "#B39", strLocID, strActivePHID);
                    dtBase.UpdateDataset(userConfigDS, entry, transaction);
                    dtBase.UpdateDataForHO(userConfigDS, entry, transaction, "ConfigMast", "ConfigMastId");
                    transaction.Commit();

                    return true;
                }
            }
            catch (Exception e)
            {
                throw new Common.DALException("Updataion failure", e, userConfigDS);
            }
        }
        public void fillConfigMast(DataSet ds, string parentID)
        {
            DataBase dtBase= new DataBase();
            string sWhereSoftwareIdList =string.Empty;
            // Keeps rows whose list holds the current software id followed by a comma, or that
            // have no list. For example, id 5 matches "2,5," but not "2,5", which has no trailing
            // comma.
            sWhereSoftwareIdList = " AND (SoftwareIdList LIKE '%" +
                                Settings.softwareInfo.softwareId + ",%' OR SoftwareIdList IS NULL)";
            using(IDbConnection Conn = dtBase.GetConnection())
            {
                // Loads the child rows of parentID in ConfigNo order into the "ConfigMast" table.
                dtBase.FillDataset(Conn, CommandType.Text, "Select * from ConfigMast where R=0 and T=0 and ParentId='" + EscapeSqlValue(parentID) + "' " +sWhereSoftwareIdList + " Order By ConfigNo",
                                        ds, new string[] {"ConfigMast"});
            }
        }

        public void fillConfigMastALL(DataSet ds, string filterString)
        {
            DataBase dtBase = new DataBase();
            // Unlike the other overloads, there is no leading AND here because the query inserts "
            // AND " itself after filterString. So filterString must be a complete SQL condition.
            string sWhereSoftwareIdList = " (SoftwareIdList LIKE '%" +
                        Settings.softwareInfo.softwareId + ",%' OR SoftwareIdList IS NULL)";
            using (IDbConnection Conn = dtBase.GetConnection())
            {
                dtBase.FillDataset(Conn, CommandType.Text, "Select * from ConfigMast where configmast.R=0 and configmast.T=0 and " + filterString + " AND " + sWhereSoftwareIdList + " Order By ConfigNo",
                                        ds, new string[] { "ConfigMast" });
            }
        }

        public void fillUserConfigByID(DataSet ds, string configMastID)
        {
            DataBase dtBase = new DataBase();
            using (IDbConnection Conn = dtBase.GetConnection())
            {
                // Rows come back ordered by edt.
                dtBase.FillDataset(Conn, CommandType.Text, "Select * from UserConfig where R=0 and T=0 and ConfigMastID='" + EscapeSqlValue(configMastID) + "' Order By edt ",
                                        ds, new string[] { "UserConfig"});
            }
        }

        /// <summary>
        /// Overload without a parent: loads type 2 rows, newest CDT first, under the same software
        /// id filter.
        /// </summary>
        public void fillConfigMast(DataSet ds)
        {
            DataBase dtBase = new DataBase();
            string sWhereSoftwareIdList = string.Empty;
            sWhereSoftwareIdList = " AND (SoftwareIdList LIKE '%" +
                                Settings.softwareInfo.softwareId  + ",%' OR SoftwareIdList IS NULL)";
            using (IDbConnection Conn = dtBase.GetConnection())
            {
                dtBase.FillDataset(Conn, CommandType.Text, "Select * from ConfigMast where R=0 and T=0 AND TYPE = 2 " + sWhereSoftwareIdList + " Order By CDT DESC",
                                        ds, new string[] { "ConfigMast" });
            }
        }

        public DataSet getUserConfigByConfigMastID(string configMastID)
        {
            // Selects a fixed column list and returns a new DataSet rather than filling one from
            // the caller.
            string strSQLString = "SELECT UserConfigId, AcMastID, NumValue,  CharValue, DtValue, AcActID, AcSuperID, ConfigKindFieldName, ConfigKindFieldValue, CharSubValue , ConfigLocId,ConfigSecId,ConfigDt "
                + " FROM UserConfig   WHERE R = 0 AND T = 0 AND ConfigMastId ='" + EscapeSqlValue(configMastID) + "'";
            DataSet results;
                DataBase dtBase = new DataBase();
                using (IDbConnection transConn = dtBase.GetConnection())
                {
                    results = dtBase.ExecuteDataset(transConn, CommandType.Text, strSQLString);
                }
                return results;
        }

        public void fillConfigSub(DataSet ds, string configMastID)
        {
            // Rows are ordered by PRINTORDER and loaded into the "ConfigSub" table.
            string strSql = "SELECT * FROM ConfigSub WHERE R = 0 AND T = 0 AND ConfigmastID = '"+EscapeSqlValue(configMastID)+"' ORDER BY PRINTORDER";

            DataBase dataBase = new DataBase();
            using (IDbConnection transConn = dataBase.GetConnection())
            {
                dataBase.FillDataset(transConn, CommandType.Text, strSql, ds, new string[] { "ConfigSub" });
            }
        }
        public bool postConfigSub(DataSet ds, EntryEnum entry)
        {
            DataBase dtBase = new DataBase();
            IDbTransaction transaction = null;
            try
            {
                // Adds the PrepareDSForUpdation flag only when it is missing, before UpdateDataset
                // sees the dataset. An existing entry keeps its current value.
                if (!ds.ExtendedProperties.Contains("PrepareDSForUpdation"))
                {
                    ds.ExtendedProperties.Add("PrepareDSForUpdation", true);
                }
               
                using (IDbConnection transConn = dtBase.GetConnection())
                {

                    transaction = transConn.BeginTransaction(IsolationLevel.ReadCommitted);
                    // Here the table name and key column are passed straight to UpdateDataset,
                    // with no separate preparation or tracking step as in post.
                    dtBase.UpdateDataset(ds, entry, transaction, "ConfigSub", "ConfigSubId");
                    transaction.Commit();
                    return true;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Disposes the transaction whether or not Commit ran. The transaction is still
                // null if GetConnection or BeginTransaction threw.
                if (transaction != null)
                {
                    transaction.Dispose();
                }
            }
        }
        public void setSMSMailLastEdtTNo(string strNewTNo, string strCondi)
        {
            try
            {
                DataBase dtBase = new DataBase();
                // Sets InnerLEDt to the server time and InnerLTNo to the new number on SMSMast
                // rows with R=0 that also satisfy strCondi. strCondi must be a complete SQL
                // condition, because it is appended after "and".
                string strSQLString = "Update SMSMast Set InnerLEDt=getdate(), InnerLTNo='" + EscapeSqlValue(strNewTNo) + "' where SMSMast.R=0 and " + strCondi;
                using (IDbConnection transConn = dtBase.GetConnection())
                {
                    IDbTransaction transaction;
                    transaction = transConn.BeginTransaction(IsolationLevel.ReadCommitted);
                    dtBase.ExecuteNonQuery(transaction, CommandType.Text, strSQLString);
                    transaction.Commit();
                }
            }
            catch (Exception e)
            {
                // The wrapped exception carries no dataset, since this update works from SQL text
                // alone.
                throw new Common.DALException("Updataion failure", e, null);
            }
        }
    }
}

/*
 * Reads and writes configuration settings held in ConfigMast and related tables. A single setting
 * is resolved for a user, account, account group or branch by trying the most specific override
 * rows in UserConfig first and falling back to the ConfigMast default row. Each typed getter
 * (number, date, string) calls a private resolver that returns a DataSet, then reads one column of
 * the first row, substituting 0, a fixed fallback date or an empty string when the row or value is
 * missing. Every method creates its own DataBase helper and opens a connection inside a using
 * block, so the class keeps no state between calls. Saving goes through post, which runs
 * numbering, tracking and both update calls in one transaction. The remaining methods return
 * lookup lists, either queried from PLCodeMast, ConfigMast and ConfigCategory or built in memory.
 */
#region Using

using System;
using System.Data;
using Common;
using System.Data.Common;
using Common.Model;

#endregion

namespace DataAccess
{
    /// <summary>
    /// Summary description for Configration.
    /// </summary>
    public class ConfigMastDB
    {
        /// <summary>
        /// Holds no fields; each method builds its own DataBase instance, so an instance carries
        /// nothing from one call to the next.
        /// </summary>
        public ConfigMastDB()
        {
        }

        #region post

        /// <summary>
        /// Saves the ConfigMast data of the dataset as an add or an edit, depending on entry. It
        /// returns true once the commit succeeds and otherwise throws, so false is never returned.
        /// </summary>
        public bool post(ConfigMastDS configMastDS, EntryEnum entry)
        {
            // A failure in numbering, preparation, any update call or the commit lands in the
            // catch below and is rethrown as DALException.
            try
            {
                //Create the DataBase class model 
                DataBase dbCls = new DataBase();
                // Only a new record gets a fresh transaction number; an edit keeps the tno already
                // on the row. This runs before prepareDsForUpdation so the number is in place when
                // the dataset is prepared.
                if (entry == EntryEnum.Add)
                {
                    replanceTranNo(configMastDS);
                }
                // Prepares the ConfigMast table for the given entry kind before any connection is
                // opened.
                dbCls.prepareDsForUpdation(configMastDS, "ConfigMast", entry);

                //Create the DbConnection, Transaction Objects
                using (IDbConnection dbConnection = dbCls.GetConnection())
                {
                    //Update the dataset with the new values
                    IDbTransaction dbTransaction = dbConnection.BeginTransaction(IsolationLevel.ReadCommitted);
                    // TrackUpdate runs ahead of the data write and is keyed by the ConfigMastID
                    // column.
                    dbCls.TrackUpdate(configMastDS, entry, dbTransaction, "ConfigMast", "ConfigMastID");
                    
                    // Copies ConfigName from the first ConfigMast row into LogDesc of the first
                    // LogMast row. The dataset must therefore hold a LogMast table with at least
                    // one row by this point; otherwise the indexer throws and the save fails
                    // through the catch.
                    configMastDS.Tables["LogMast"].Rows[0]["LogDesc"] = configMastDS.Tables["ConfigMast"].Rows[0]["ConfigName"];

                    // Writes the ConfigMast changes inside the transaction, after the log
                    // description is set.
                    dbCls.UpdateDataset(configMastDS, entry, dbTransaction, "ConfigMast", "ConfigMastID");
                    // UpdateDataForHO gets the same dataset, entry kind, table and key column as
                    // the write above it.
                    dbCls.UpdateDataForHO(configMastDS, entry, dbTransaction, "ConfigMast", "ConfigMastID");
                    // Reached only when every call above has succeeded. If any of them throws, the
                    // commit is skipped and the connection is disposed with the transaction
                    // uncommitted.
                    dbTransaction.Commit();
                }
                return true;
            }
            catch (Exception excp)
            {
                // The message gets " [Updatefailure]" appended, the original exception is kept as
                // the inner exception, and the dataset is handed along with it.
                throw new DALException(excp.Message + " [Updatefailure]", excp, configMastDS);
            }
        }
        #endregion

        #region fillByRuleID

        /// <summary>
        /// Fills the caller's dataset in place instead of returning a new one. ruleSetId is matched
        /// against the RuleSetID column by FillDatasetByID.
        /// </summary>
        public void fillByRuleID(ConfigMastDS ds, string ruleSetId)
        {
            DataBase dbCls = new DataBase();

            // The connection is disposed as soon as the fill returns.
            using (IDbConnection dbConnection = dbCls.GetConnection())
            {
                dbCls.FillDatasetByID(ds, dbConnection, "RuleSetID", ruleSetId);
            }
        }

        #endregion

        #region getConfigMastListByCondi

        /// <summary>
        /// Lists ConfigMast rows whose R and T are both 0. Both arguments go into the SQL verbatim:
        /// commonCondiString follows "and" and commonOrderString follows ORDER BY, so neither may
        /// be empty. For example, an empty condition leaves "and  ORDER BY" and the statement
        /// fails.
        /// </summary>
        public DataSet getConfigMastListByCondi(string commonCondiString, string commonOrderString)
        {
            // Remains null only if ExecuteDataset itself returns null.
            DataSet ds = null;

            // The text of Settings.dbNoLockString is placed directly after the table name, as in
            // every query of this class that uses it.
            string sqlstr = "SELECT ConfigMast.ConfigMastID,ConfigMast.ConfigName,ConfigMast.Remark, ConfigMast.Inbuilt,ConfigMast.ConfigCategoryId,ConfigMast.R,ConfigMast.T,ConfigMast.IsRisk, ConfigMast.Type,ConfigMast.ParentId,ConfigMast.EDT,ConfigMast.ConfigType, ConfigMast.ConfigKind FROM  ConfigMast  " + Settings.dbNoLockString + "   where ConfigMast.R=0 and ConfigMast.T=0 and " + commonCondiString + " ORDER BY " + commonOrderString;

            DataBase dbCls = new DataBase();

            using (IDbConnection dbConnection = dbCls.GetConnection())
            {
                ds = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);

            }
            return ds;

        }

        #endregion

        #region getYesNo

        /// <summary>
        /// Returns the IntCode and PLCodeName pairs of PLCodeMast entries with PLEntityId '#YESNO'
        /// and type 2, ordered by IntCode. Unlike the other PLCodeMast lookups in this class, it
        /// applies no R or T condition.
        /// </summary>
        public DataSet getYesNo()
        {
            DataSet ds = null;
            string sqlstr = "SELECT IntCode,PLCodeName FROM PLCodeMast  " + Settings.dbNoLockString + "  WHERE PLEntityId='#YESNO' AND type=2 ORDER BY IntCode";

            DataBase dbCls = new DataBase();

            using (IDbConnection dbConnection = dbCls.GetConnection())
            {
                ds = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);
            }
            return ds;
        }

        #endregion

        #region getConfigKind
        /// <summary>
        /// Built in memory without touching the database. The table is named ConfigKind and holds
        /// ID and name columns as strings.
        /// </summary>
        public DataSet getConfigKind()
        {
            DataSet ds = new System.Data.DataSet();
            DataTable dt = new DataTable("ConfigKind");

            dt.Columns.Add("ConfigKindID", typeof(string));
            dt.Columns.Add("ConfigKindName", typeof(string));

            // The only row: ID "AC", name "ACCOUNTS".
            dt.Rows.Add(new object[] { "AC", "ACCOUNTS" });

            ds.Tables.Add(dt);

            return ds;
        }

        #endregion

        #region getResponseType

        /// <summary>
        /// Same shape as getYesNo, but for '#RESPONSETYPE'. It keeps only rows whose R and T are
        /// both 0.
        /// </summary>
        public DataSet getResponseType()
        {
            DataSet ds = null;
            string sqlstr = "SELECT IntCode,PLCodeName FROM PLCodeMast  " + Settings.dbNoLockString + "  WHERE PLEntityId='#RESPONSETYPE' AND type=2 AND R=0 AND T=0 ORDER BY IntCode";

            DataBase dbCls = new DataBase();

            using (IDbConnection dbConnection = dbCls.GetConnection())
            {
                ds = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);
            }
            return ds;
        }

        #endregion
        
        #region getValueType

        /// <summary>
        /// Lists '#VALUETYPE' codes by StrCode, sorted descending. filterString is appended after "
        /// AND " verbatim, so it must be a valid, non-empty SQL condition.
        /// </summary>
        public DataSet getValueType(string filterString)
        {
            DataSet ds = null;
            string sqlstr = "SELECT StrCode,PLCodeName FROM PLCodeMast  "
								+ Settings.dbNoLockString
								+ "  WHERE PLEntityId='#VALUETYPE' AND type=2 AND R=0 AND T=0 "
								+ " AND " + filterString + " ORDER BY StrCode desc";

            DataBase dbCls = new DataBase();

            using (IDbConnection dbConnection = dbCls.GetConnection())
            {
                ds = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);
            }
            return ds;
        }

        #endregion

        #region getConfigCategory

        /// <summary>
        /// Returns active ConfigCategory rows, with the Name ordering reversed (descending).
        /// </summary>
        public DataSet getConfigCategory()
        {
            DataSet ds = null;
            string sqlstr = "SELECT ConfigCategoryId,Name FROM ConfigCategory  " + Settings.dbNoLockString + "  WHERE R=0 AND T=0   ORDER BY Name desc";

            DataBase dbCls = new DataBase();

            using (IDbConnection dbConnection = dbCls.GetConnection())
            {
                ds = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);
            }
            return ds;
        }

        #endregion

        #region getConfigType

        /// <summary>
        /// Returns '#CONFIGTYPE' codes from PLCodeMast, active rows only, sorted by StrCode
        /// descending.
        /// </summary>
        public DataSet getConfigType()
        {
            DataSet ds = null;
            string sqlstr = "SELECT StrCode,PLCodeName FROM PLCodeMast  " + Settings.dbNoLockString + "  WHERE PLEntityId='#CONFIGTYPE' AND type=2 AND R=0 AND T=0 ORDER BY StrCode desc";

            DataBase dbCls = new DataBase();

            using (IDbConnection dbConnection = dbCls.GetConnection())
            {
                ds = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);
            }
            return ds;
        }

        #endregion

        #region getGroupConfigDS

        /// <summary>
        /// Returns active ConfigMast rows with Type 1. There is no ORDER BY, so the row order is
        /// whatever the database returns.
        /// </summary>
        public DataSet getGroupConfigDS()
        {
            DataSet ds = null;
            string sqlstr = "SELECT ConfigMast.ConfigMastId,ConfigMast.ConfigName,ConfigMast.ConfigType "
									+ "FROM ConfigMast  " + Settings.dbNoLockString
									+ "  WHERE (ConfigMast.R = 0) AND  "
									+ "(ConfigMast.T = 0) AND ConfigMast.Type=1";

            DataBase dbCls = new DataBase();

            using (IDbConnection dbConnection = dbCls.GetConnection())
            {
                ds = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);
            }
            return ds;
        }

        #endregion

        #region getentityproperty

        /// <summary>
        /// Returns RuleSetId and mid for one ConfigMastID. The ID passes through escapeSql, so an
        /// embedded quote stays inside the literal; for example, O'X is sent as O''X. An unknown ID
        /// yields a table with zero rows.
        /// </summary>
        public DataSet getentityproperty(string configMastID)
        {
            string sqlstr = "SELECT ConfigMast.RuleSetId,ConfigMast.mid "
								+ "FROM ConfigMast  " + Settings.dbNoLockString
								+ "  WHERE ConfigMast.configmastid ='" + escapeSql(configMastID) + "'";

            DataBase dbCls = new DataBase();
            DataSet ds;

            using (IDbConnection dbConnection = dbCls.GetConnection())
            {
                ds = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);
            }
            return ds;
        }

        #endregion

        #region getConfigValSource

        /// <summary>
        /// Built in memory with five fixed rows. The first row, "Not Applicable", has a DBNull
        /// ConfigValSourceID, so a binding that selects it yields null rather than a code.
        /// </summary>
        public DataSet getConfigValSource()
        {
            DataSet ds = new System.Data.DataSet("ConfigValSource");
            DataTable dt = new DataTable("ConfigValSource");

            dt.Columns.Add("ConfigValSourceID", typeof(string));
            dt.Columns.Add("Name", typeof(string));
            dt.Columns.Add("Description", typeof(string));

            dt.Rows.Add(new object[] { DBNull.Value, "Not Applicable", "Default" });
            dt.Rows.Add(new object[] { "#CVSRespType", "Response Type", "Error Log" });
            dt.Rows.Add(new object[] { "#CVSYN", "Yes/No", "Yes/No ComboBox" });
            dt.Rows.Add(new object[] { "#CVSAC", "Account Type 2", "Account ComboBox" });
            dt.Rows.Add(new object[] { "#CVSCMB", "Combo Box", "Query ComboBox" });

            ds.Tables.Add(dt);

            return ds;
        }

        #endregion

        #region [Private Method]

        #region replanceTranNo

        /// <summary>
        /// Stores the number from TranDB.getTranNo in the tno column of the first ConfigMast row.
        /// An empty ConfigMast table makes Rows[0] throw, and post wraps that exception.
        /// </summary>
        private void replanceTranNo(ConfigMastDS ds)
        {
            string newTranNo = TranDB.getTranNo();
            DataRow dr = ds.Tables["ConfigMast"].Rows[0];
            dr["tno"] = newTranNo;
        }

        #endregion

        #region escapeSql

        /// <summary>
        /// Doubles every single quote so the value can sit between quotes in SQL text. Null is
        /// returned as null, which string concatenation then renders as nothing, giving ''.
        /// </summary>
        private static string escapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #endregion

        #endregion

        #region [Config Table]
        #region Config Number

        /// <summary>
        /// Resolves the setting through the user, rule-set and default chain in
        /// getConfigByIDUserID, then reads NumValue of the first row. A missing row, DBNull or
        /// empty text gives 0; for example, a stored 2.50 comes back as 2.5.
        /// </summary>
        public double getConfigNByID(string configMastId, string userID)
        {
            double configValue = 0;

            DataSet ds = getConfigByIDUserID(configMastId, userID);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                object obj = ds.Tables[0].Rows[0]["NumValue"];
                // double.Parse runs under the current culture on obj.ToString(). Every resolver
                // query already wraps NumValue in ISNULL(...,0).
                configValue = double.Parse(obj == DBNull.Value || obj == null || obj.ToString() == string.Empty ? "0" : obj.ToString());
            }
            return configValue;
        }

        /// <summary>
        /// Same as the two-argument form, except that a non-empty strConn sends the lookup to the
        /// database named by that connection string.
        /// </summary>
        public double getConfigNByID(string configMastId, string userID, string strConn)
        {
            double configValue = 0;

            DataSet ds = getConfigByIDUserID(configMastId, userID, strConn);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                object obj = ds.Tables[0].Rows[0]["NumValue"];
                configValue = double.Parse(obj == DBNull.Value || obj == null || obj.ToString() == string.Empty ? "0" : obj.ToString());
            }
            return configValue;
        }

        /// <summary>
        /// Reads NumValue directly from the ConfigMast row and skips UserConfig overrides entirely.
        /// A missing row or null value gives 0.
        /// </summary>
        public double getConfigMastNByID(string configMastId)
        {
            string sqlstr = "SELECT NumValue From Configmast WHERE configmastid ='" + escapeSql(configMastId) + "'";
            object obj;
            DataBase dbCls = new DataBase();
            using (IDbConnection dbConnection = dbCls.GetConnection())
            {
                obj = dbCls.ExecuteScalar(dbConnection, CommandType.Text, sqlstr);
            }
            // ExecuteScalar gives null when no row matches and DBNull when the column is null;
            // both map to 0.
            return obj == null || obj == DBNull.Value ? 0 : double.Parse(obj.ToString());
        }
        #endregion

        #region Config Date

        /// <summary>
        /// Returns DtValue from the resolved row. The fallback literal is also the value this class
        /// uses everywhere for "no date". Its day and month are both 01, so it parses the same
        /// under day-first and month-first cultures.
        /// </summary>
        public DateTime getConfigDByID(string configMastId, string userID)
        {
            DateTime configValue = DateTime.Parse("01/01/1800");

            DataSet ds = getConfigByIDUserID(configMastId, userID);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                object obj = ds.Tables[0].Rows[0]["DtValue"];
                // Null, DBNull or empty text parse the fallback literal; any other value is parsed
                // from its ToString form under the current culture.
                configValue = DateTime.Parse(obj == DBNull.Value || obj == null || obj.ToString() == string.Empty ? "01/01/1800" : obj.ToString());
            }

            return configValue;
        }
        #endregion

        #region Config String

        /// <summary>
        /// Reads AnyValue, not CharValue as the account getters do. Null or DBNull becomes an empty
        /// string.
        /// </summary>
        public string getConfigSByID(string configMastId, string userID)
        {
            string configValue = string.Empty;
            DataSet ds = getConfigByIDUserID(configMastId, userID);

            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                object obj = ds.Tables[0].Rows[0]["AnyValue"];
                configValue = obj == DBNull.Value || obj == null ? string.Empty : obj.ToString();
            }
            return configValue;
        }
        #endregion

        #region [Private Method]

        #region getConfigByIDUserID

        /// <summary>
        /// Resolves one setting in three steps on a single connection, stopping at the first step
        /// that returns rows. Step 1: this user's UserConfig row. Step 2: the UserConfig row of the
        /// user's rule set. Step 3: the ConfigMast row itself. Each check assumes a non-null
        /// dataset has a table at index 0.
        /// </summary>
        private DataSet getConfigByIDUserID(string configMastID, string userID)
        {
            DataBase dbCls = new DataBase();
            // Step 1 joins to ConfigMast so that only rows whose master has R and T equal to 0
            // count. ISNULL turns a null NumValue into 0.
            string sqlstr = "SELECT UserConfig.ConfigMastID,UserConfig.ValueType, "
									+ "ISNULL(UserConfig.NumValue,0) AS NumValue,UserConfig.CharValue, "
                                    + "UserConfig.CharSubValue,UserConfig.DtValue,UserConfig.AnyValue,ConfigMast.ErrorMessage, UserConfig.ParentID FROM UserConfig  " + Settings.dbNoLockString + "  INNER JOIN ConfigMast  " + Settings.dbNoLockString + "  ON UserConfig.ConfigMastID=ConfigMast.ConfigMastID AND ConfigMast.R=0 and ConfigMast.T=0"
									+ "  WHERE UserConfig.ConfigMastID='" + escapeSql(configMastID) + "' AND UserConfig.AppUserID='" + escapeSql(userID) + "' AND UserConfig.R=0 AND UserConfig.T=0";

            DataSet ds;

            using (IDbConnection dbConnection = dbCls.GetConnection())
            {
                ds = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);

                // Step 2 runs when the dataset is null or its first table is empty.
                if (ds == null || ds.Tables[0].Rows.Count <= 0)
                {
                    // Reads the RuleSetID of the active AppUser row. When there is none, or it is
                    // null or empty, the current session's Settings.userInfo.ruleSetId is used
                    // instead.
                    object ruleSetId = dbCls.ExecuteScalar(dbConnection, CommandType.Text, "SELECT RuleSetID FROM AppUser Where AppUserID='" + escapeSql(userID) + "' AND R=0 and T=0");
                    if (ruleSetId == null || ruleSetId == DBNull.Value || ruleSetId.ToString() == string.Empty)
                    {
                        ruleSetId = Settings.userInfo.ruleSetId;
                    }
                    // Same columns and join as step 1, but matched on RuleSetID instead of
                    // AppUserID.
                    sqlstr = "SELECT UserConfig.ConfigMastID,UserConfig.ValueType, "
							 + "ISNULL(UserConfig.NumValue,0) AS NumValue,UserConfig.CharValue, "
                             + "UserConfig.CharSubValue,UserConfig.DtValue,UserConfig.AnyValue, ConfigMast.ErrorMessage,UserConfig.ParentID FROM UserConfig  " + Settings.dbNoLockString + "  INNER JOIN ConfigMast  " + Settings.dbNoLockString + "  ON UserConfig.ConfigMastID=ConfigMast.ConfigMastID AND ConfigMast.T=0 AND ConfigMast.R=0"
							 + " WHERE UserConfig.ConfigMastID='" + escapeSql(configMastID) + "' AND UserConfig.RuleSetID='" + ruleSetId + "' AND UserConfig.R=0 AND UserConfig.T=0";

                    ds = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);
                }

                // Step 3 reads ConfigMast without any R or T filter, so it returns the default
                // even for rows the joins above exclude. An ID missing from ConfigMast still ends
                // in zero rows, and callers then apply their own fallback.
                if (ds == null || ds.Tables[0].Rows.Count <= 0)
                {
                    sqlstr = "SELECT ConfigMastID,ValueType,ISNULL(NumValue,0) AS NumValue,CharValue, "
							+ "CharSubValue,DtValue,AnyValue,ErrorMessage,ParentID FROM ConfigMast  " + Settings.dbNoLockString + "  WHERE ConfigMastID='" + escapeSql(configMastID) + "'";

                    ds = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);
                }

            }
            return ds;
        }

        #endregion

        #region getConfigByIDUserID

        /// <summary>
        /// Same three-step chain as the two-argument overload, run against either the default
        /// database or the one named by strConn.
        /// </summary>
        private DataSet getConfigByIDUserID(string configMastID, string userID, string strConn)
        {

            DataBase dbCls = new DataBase();
            // A non-empty strConn replaces the default helper with one built from the default
            // provider name and that connection string. Null or empty keeps the default. The
            // rule-set fallback still reads the session's Settings.userInfo.ruleSetId.
            if (strConn != null && strConn != string.Empty)
            {
                dbCls = new DataBase(DataBase.getDefaultProviderName(), strConn);
            }

            string sqlstr = "SELECT UserConfig.ConfigMastID,UserConfig.ValueType, "
									+ "ISNULL(UserConfig.NumValue,0) AS NumValue,UserConfig.CharValue,"
                                    + "UserConfig.CharSubValue, UserConfig.DtValue,UserConfig.AnyValue,ConfigMast.ErrorMessage,UserConfig.ParentID FROM UserConfig  " + Settings.dbNoLockString + "  INNER JOIN ConfigMast  " + Settings.dbNoLockString + "  ON UserConfig.ConfigMastID=ConfigMast.ConfigMastID AND ConfigMast.R=0 and ConfigMast.T=0"
									+ " WHERE UserConfig.ConfigMastID='" + escapeSql(configMastID) + "' AND UserConfig.AppUserID='" + escapeSql(userID) + "' AND UserConfig.R=0 AND UserConfig.T=0";

            DataSet ds;

            using (IDbConnection dbConnection = dbCls.GetConnection())
            {
                ds = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);

                if (ds == null || ds.Tables[0].Rows.Count <= 0)
                {
                    object ruleSetId = dbCls.ExecuteScalar(dbConnection, CommandType.Text, "SELECT RuleSetID FROM AppUser Where AppUserID='" + escapeSql(userID) + "' AND R=0 and T=0");
                    if (ruleSetId == null || ruleSetId == DBNull.Value || ruleSetId.ToString() == string.Empty)
                    {
                        ruleSetId = Settings.userInfo.ruleSetId;
                    }
                    sqlstr = "SELECT UserConfig.ConfigMastID,UserConfig.ValueType, "
								+ "ISNULL(UserConfig.NumValue,0) AS NumValue,UserConfig.CharValue,"
                                + "UserConfig.CharSubValue, UserConfig.DtValue,UserConfig.AnyValue,ConfigMast.ErrorMessage,UserConfig.ParentID FROM UserConfig  " + Settings.dbNoLockString + "  INNER JOIN ConfigMast  " + Settings.dbNoLockString + "  ON UserConfig.ConfigMastID=ConfigMast.ConfigMastID AND ConfigMast.T=0  AND ConfigMast.R=0"
								+ " WHERE UserConfig.ConfigMastID='" + escapeSql(configMastID) + "' AND UserConfig.RuleSetID='" + ruleSetId + "' AND UserConfig.R=0 AND UserConfig.T=0";

                    ds = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);
                }

                if (ds == null || ds.Tables[0].Rows.Count <= 0)
                {
                    sqlstr = "SELECT ConfigMastID,ValueType,ISNULL(NumValue,0) AS NumValue,CharValue, "
							+ "CharSubValue,DtValue,AnyValue,ErrorMessage,ParentID FROM ConfigMast  " + Settings.dbNoLockString + "  WHERE ConfigMastID='" + escapeSql(configMastID) + "'";

                    ds = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);
                }

            }
            return ds;
        }

        #endregion

        #endregion

        /// <summary>
        /// Exposes the whole resolved row as a DataSet. Besides the values it carries ErrorMessage
        /// and ParentID, which the typed getters never read.
        /// </summary>
        public DataSet getConfigDSByConfigMastID(string configMastID, string userID)
        {
            return getConfigByIDUserID(configMastID, userID);
        }
        /// <summary>
        /// Connection-string variant; an empty strConn behaves like the overload above.
        /// </summary>
        public DataSet getConfigDSByConfigMastID(string configMastID, string userID, string strConn)
        {
            return getConfigByIDUserID(configMastID, userID, strConn);
        }
        #endregion

        #region [AcMast Config]

        #region Config Number

        /// <summary>
        /// Returns NumValue from the account chain in getAcConfigByAcMastID. Those queries do not
        /// wrap NumValue in ISNULL, so DBNull is mapped to 0 here.
        /// </summary>
        public double getAcConfigNByAcMastID(string configMastID, string acMastID, string userID)
        {
            double configValue = 0;

            DataSet ds = getAcConfigByAcMastID(configMastID, acMastID, userID);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                object obj = ds.Tables[0].Rows[0]["NumValue"];
                configValue = double.Parse(obj == DBNull.Value || obj == null || obj.ToString() == string.Empty ? "0" : obj.ToString());
            }
            return configValue;
        }


        #endregion

        #region Config Date

        /// <summary>
        /// Returns DtValue from the account chain, or the fixed fallback date when the value is
        /// missing, null or empty.
        /// </summary>
        public DateTime getAcConfigDByAcMastID(string configMastID, string acMastID, string userID)
        {
            DateTime configValue = DateTime.Parse("01/01/1800");

            DataSet ds = getAcConfigByAcMastID(configMastID, acMastID, userID);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                object obj = ds.Tables[0].Rows[0]["DtValue"];
                configValue = DateTime.Parse(obj == DBNull.Value || obj == null || obj.ToString() == string.Empty ? "01/01/1800" : obj.ToString());
            }

            return configValue;
        }
        #endregion

        #region Config String

        /// <summary>
        /// Returns CharValue from the account chain; null or DBNull becomes an empty string.
        /// </summary>
        public string getAcConfigSByAcMastID(string configMastID, string acMastID, string userID)
        {
            string configValue = string.Empty;
            DataSet ds = getAcConfigByAcMastID(configMastID, acMastID, userID);

            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                object obj = ds.Tables[0].Rows[0]["CharValue"];
                configValue = obj == DBNull.Value || obj == null ? string.Empty : obj.ToString();
            }
            return configValue;
        }
        #endregion

        #region [Private Method]

        #region getAcConfigByAcMastID

        /// <summary>
        /// Resolves a setting for an account from the most specific UserConfig row to the most
        /// general, on one connection. The order is: this user and AcMastID; AcMastID with no user;
        /// the account's AcActID with the user, then without; its AcSuperID with the user, then
        /// without; finally the ConfigMast default. Each step runs only when the previous one gave
        /// null or no rows.
        /// </summary>
        private DataSet getAcConfigByAcMastID(string configMastID, string acMastID, string userID)
        {
            DataBase dbCls = new DataBase();
            // Ordering by EDT descending puts the latest matching row first, and callers read only
            // Rows[0].
            string sqlstr = "SELECT ValueType,NumValue,DtValue,CharValue,CharSubValue FROM UserConfig " +
                             "WHERE ConfigMastID='" + escapeSql(configMastID) + "' AND AcMastID='" + escapeSql(acMastID) + "' AND AppUserID='" + escapeSql(userID)
                             + "' AND R=0 AND T=0 Order By EDT DESC";

            DataSet ds;

            using (IDbConnection dbConnection = dbCls.GetConnection())
            {
                ds = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);
                // Step 2 matches rows saved for the account with AppUserID null, again latest EDT
                // first.
                if (ds == null || ds.Tables[0].Rows.Count <= 0)
                {
                    sqlstr = "SELECT ValueType,NumValue,DtValue,CharValue,CharSubValue "
									+ " FROM UserConfig  " + Settings.dbNoLockString
									+ "  WHERE ConfigMastID='" + escapeSql(configMastID) + "' "
									+ "AND AcMastID='" + escapeSql(acMastID) + "' AND AppUserID IS NULL AND R=0 AND T=0 Order By EDT DESC";

                    ds = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);
                    if (ds == null || ds.Tables[0].Rows.Count <= 0)
                    {
                        // Fetches the account's AcActID and AcSuperID for the group-level steps.
                        // An active AcMast row must exist, because the Rows[0] reads below throw
                        // when this returns no rows.
                        sqlstr = "SELECT AcActID,AcSuperID "
										+ "FROM AcMast  " + Settings.dbNoLockString
										+ "  WHERE AcMastID='" + escapeSql(acMastID) + "' AND R=0 AND T=0";

                        DataSet dsTemp = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);

                        // AcActID is taken from dsTemp and written into the SQL through its
                        // ToString form.
                        sqlstr = "SELECT ValueType,NumValue,DtValue,CharValue,CharSubValue "
										+ " FROM UserConfig  " + Settings.dbNoLockString
										+ "  WHERE ConfigMastID='" + escapeSql(configMastID) + "' "
										+ "AND AcActID='" + dsTemp.Tables[0].Rows[0]["AcActID"] + "' AND AppUserID='" + escapeSql(userID) + "' AND R=0 AND T=0";

                        ds = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);
                        if (ds == null || ds.Tables[0].Rows.Count <= 0)
                        {
                            // From here on the steps select four columns without CharSubValue.
                            // Callers read only NumValue, DtValue and CharValue, which every step
                            // returns.
                            sqlstr = "SELECT ValueType,NumValue,DtValue,CharValue"
											+ " FROM UserConfig  " + Settings.dbNoLockString
											+ " WHERE ConfigMastID='" + escapeSql(configMastID) + "' "
											+ "AND AcActID='" + dsTemp.Tables[0].Rows[0]["AcActID"] + "' AND AppUserID IS NULL AND R=0 AND T=0";

                            ds = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);
                            if (ds == null || ds.Tables[0].Rows.Count <= 0)
                            {
                                // Moves from AcActID to AcSuperID, again trying the user row
                                // before the null-user row.
                                sqlstr = "SELECT ValueType,NumValue,DtValue,CharValue"
												+ " FROM UserConfig  " + Settings.dbNoLockString
												+ " WHERE ConfigMastID='" + escapeSql(configMastID) + "' "
												+ "AND AcSuperID='" + dsTemp.Tables[0].Rows[0]["AcSuperID"] + "' AND AppUserID='" + escapeSql(userID) + "'AND R=0 AND T=0";

                                ds = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);

                                if (ds == null || ds.Tables[0].Rows.Count <= 0)
                                {
                                    sqlstr = "SELECT ValueType,NumValue,DtValue,CharValue"
													+ " FROM UserConfig WHERE ConfigMastID='" + escapeSql(configMastID) + "' "
													+ "AND AcSuperID='" + dsTemp.Tables[0].Rows[0]["AcSuperID"] + "' AND AppUserID IS NULL AND R=0 AND T=0";

                                    ds = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);
                                }
                            }
                        }
                    }
                }

                // The final default applies after all six UserConfig steps come back empty.
                // ConfigMast has no R or T filter here.
                if (ds == null || ds.Tables[0].Rows.Count <= 0)
                {
                    sqlstr = "SELECT ValueType,NumValue,DtValue,CharValue"
							+ " FROM ConfigMast  " + Settings.dbNoLockString
							+ "  WHERE ConfigMastID='" + escapeSql(configMastID) + "'";

                    ds = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);
                }

            }
            return ds;
        }

        #endregion

        #endregion

        #endregion

        #region [AcActId Config]

        #region Config Number

        /// <summary>
        /// Returns NumValue from the three-step AcActID chain; a missing row, DBNull or empty text
        /// gives 0.
        /// </summary>
        public double getAcConfigNByAcActID(string configMastID, string acActID, string userID)
        {
            double configValue = 0;

            DataSet ds = getAcConfigByAcActID(configMastID, acActID, userID);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                object obj = ds.Tables[0].Rows[0]["NumValue"];
                configValue = double.Parse(obj == DBNull.Value || obj == null || obj.ToString() == string.Empty ? "0" : obj.ToString());
            }
            return configValue;
        }


        #endregion

        #region Config Date

        /// <summary>
        /// Returns DtValue from the AcActID chain, or the fixed fallback date.
        /// </summary>
        public DateTime getAcConfigDByAcActID(string configMastID, string acActID, string userID)
        {
            DateTime configValue = DateTime.Parse("01/01/1800");

            DataSet ds = getAcConfigByAcActID(configMastID, acActID, userID);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                object obj = ds.Tables[0].Rows[0]["DtValue"];
                configValue = DateTime.Parse(obj == DBNull.Value || obj == null || obj.ToString() == string.Empty ? "01/01/1800" : obj.ToString());
            }

            return configValue;
        }
        #endregion

        #region Config String

        /// <summary>
        /// Returns CharValue from the AcActID chain, or an empty string.
        /// </summary>
        public string getAcConfigSByAcActID(string configMastID, string acActID, string userID)
        {
            string configValue = string.Empty;
            DataSet ds = getAcConfigByAcActID(configMastID, acActID, userID);

            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                object obj = ds.Tables[0].Rows[0]["CharValue"];
                configValue = obj == DBNull.Value || obj == null ? string.Empty : obj.ToString();
            }
            return configValue;
        }
        #endregion

        #region [Private Method]

        #region getAcConfigByAcActID

        /// <summary>
        /// Three steps on one connection: this user and AcActID, then AcActID with AppUserID null,
        /// then the ConfigMast default. There is no EDT ordering, so when several rows match, the
        /// first row is whatever the database returns.
        /// </summary>
        private DataSet getAcConfigByAcActID(string configMastID, string acActID, string userID)
        {
            DataBase dbCls = new DataBase();
            string sqlstr = "SELECT ValueType,NumValue,DtValue,CharValue FROM UserConfig  " + Settings.dbNoLockString + "  WHERE ConfigMastID='" + escapeSql(configMastID) + "' "
                            + "AND AcActID='" + escapeSql(acActID) + "' AND AppUserID='" + escapeSql(userID) + "' AND R=0 AND T=0";

            DataSet ds;

            using (IDbConnection dbConnection = dbCls.GetConnection())
            {
                ds = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);

                // Step 2 runs when step 1 gave a null dataset or no rows.
                if (ds == null || ds.Tables[0].Rows.Count <= 0)
                {
                    sqlstr = "SELECT ValueType,NumValue,DtValue,CharValue FROM UserConfig   " + Settings.dbNoLockString + "  WHERE ConfigMastID='" + escapeSql(configMastID) + "' "
                            + "AND AcActID='" + escapeSql(acActID) + "' AND AppUserID IS NULL AND R=0 AND T=0";

                    ds = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);
                }

                // The ConfigMast default is read with no R or T filter.
                if (ds == null || ds.Tables[0].Rows.Count <= 0)
                {
                    sqlstr = "SELECT ValueType,NumValue,DtValue,CharValue FROM ConfigMast  " + Settings.dbNoLockString + "  WHERE ConfigMastID='" + escapeSql(configMastID) + "'";

                    ds = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);
                }
            }
            return ds;
        }

        #endregion

        #endregion

        #endregion

        #region [AcSuperID Config]

        #region Config Number

        /// <summary>
        /// Returns NumValue from the three-step AcSuperID chain; a missing row, DBNull or empty
        /// text gives 0.
        /// </summary>
        public double getAcConfigNByAcSuperID(string configMastID, string acSuperID, string userID)
        {
            double configValue = 0;

            DataSet ds = getAcConfigByAcSuperID(configMastID, acSuperID, userID);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                object obj = ds.Tables[0].Rows[0]["NumValue"];
                configValue = double.Parse(obj == DBNull.Value || obj == null || obj.ToString() == string.Empty ? "0" : obj.ToString());
            }
            return configValue;
        }


        #endregion

        #region Config Date

        /// <summary>
        /// Returns DtValue from the AcSuperID chain, or the fixed fallback date.
        /// </summary>
        public DateTime getAcConfigDByAcSuperID(string configMastID, string acSuperID, string userID)
        {
            DateTime configValue = DateTime.Parse("01/01/1800");

            DataSet ds = getAcConfigByAcSuperID(configMastID, acSuperID, userID);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                object obj = ds.Tables[0].Rows[0]["DtValue"];
                configValue = DateTime.Parse(obj == DBNull.Value || obj == null || obj.ToString() == string.Empty ? "01/01/1800" : obj.ToString());
            }

            return configValue;
        }
        #endregion

        #region Config String

        /// <summary>
        /// Returns CharValue from the AcSuperID chain, or an empty string.
        /// </summary>
        public string getAcConfigSByAcSuperID(string configMastID, string acSuperID, string userID)
        {
            string configValue = string.Empty;
            DataSet ds = getAcConfigByAcSuperID(configMastID, acSuperID, userID);

            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                object obj = ds.Tables[0].Rows[0]["CharValue"];
                configValue = obj == DBNull.Value || obj == null ? string.Empty : obj.ToString();
            }
            return configValue;
        }
        #endregion

        #region [Private Method]

        #region getAcConfigByAcSuperID

        /// <summary>
        /// Mirrors getAcConfigByAcActID with AcSuperID as the match column: user row, then
        /// null-user row, then the ConfigMast default.
        /// </summary>
        private DataSet getAcConfigByAcSuperID(string configMastID, string acSuperID, string userID)
        {
            DataBase dbCls = new DataBase();
            string sqlstr = "SELECT ValueType,NumValue,DtValue,CharValue FROM UserConfig  " + Settings.dbNoLockString + "  WHERE ConfigMastID='" + escapeSql(configMastID) + "' "
                            + "AND AcSuperID='" + escapeSql(acSuperID) + "' AND AppUserID='" + escapeSql(userID) + "' AND R=0 AND T=0";

            DataSet ds;
            using (IDbConnection dbConnection = dbCls.GetConnection())
            {
                ds = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);

                if (ds == null || ds.Tables[0].Rows.Count <= 0)
                {
                    sqlstr = "SELECT ValueType,NumValue,DtValue,CharValue FROM UserConfig  " + Settings.dbNoLockString + "  WHERE ConfigMastID='" + escapeSql(configMastID) + "' "
                            + "AND AcSuperID='" + escapeSql(acSuperID) + "' AND AppUserID IS NULL AND R=0 AND T=0";

                    ds = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);
                }

                if (ds == null || ds.Tables[0].Rows.Count <= 0)
                {
                    sqlstr = "SELECT ValueType,NumValue,DtValue,CharValue FROM ConfigMast  " + Settings.dbNoLockString + "  WHERE ConfigMastID='" + escapeSql(configMastID) + "'";

                    ds = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);
                }
            }
            return ds;
        }

        #endregion

        #endregion

        #endregion

        #region get Config Object
        /// <summary>
        /// Uses the current session's Settings.userInfo.userId as the user.
        /// </summary>
        public Common.Model.Config getConfigObjectByID(string configMastID)
        {
            return getConfigObjectByID(configMastID, Settings.userInfo.userId);
        }
        /// <summary>
        /// Builds a Config from the row resolved by getConfigByIDUserID. When no row comes back,
        /// the new Config is returned with its field defaults untouched.
        /// </summary>
        public Common.Model.Config getConfigObjectByID(string configMastID, string userID)
        {
            Common.Model.Config config = new Common.Model.Config();

            DataSet ds = getConfigByIDUserID(configMastID, userID);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                DataRow dr = ds.Tables[0].Rows[0];
                config.valueType = dr["ValueType"] == DBNull.Value || dr["ValueType"] == null ? null : dr["ValueType"].ToString();
                // The unboxing cast requires the column to arrive as decimal. Any other numeric
                // type throws InvalidCastException.
                config.numValue = dr["NumValue"] == DBNull.Value || dr["NumValue"] == null ? 0 : (decimal)dr["NumValue"];
                // The decimal is truncated toward zero: 7.9 gives 7 and -2.5 gives -2. A value
                // outside the int range throws OverflowException.
                config.intNumValue = dr["NumValue"] == DBNull.Value || dr["NumValue"] == null ? 0 : (int)(decimal)dr["NumValue"];
                config.charValue = dr["CharValue"] == DBNull.Value || dr["CharValue"] == null ? null : dr["CharValue"].ToString();
                config.charSubValue = dr["CharSubValue"] == DBNull.Value || dr["CharSubValue"] == null ? null : dr["CharSubValue"].ToString();
                // DtValue must arrive as a DateTime; DBNull or null becomes the fixed fallback
                // date.
                config.dtValue = dr["DtValue"] == DBNull.Value || dr["DtValue"] == null ? DateTime.Parse("01/01/1800") : (DateTime)(dr["DtValue"]);
            }

            return config;
        }
        #endregion

        #region [AcMast Config For Branch]

        #region Config Date

        /// <summary>
        /// Date getter for one branch. It returns DtValue from getAcConfigByAcMastIDForBranch, or
        /// the fixed fallback date.
        /// </summary>
        public DateTime getAcConfigDByAcMastIDForBranch(string configMastID, string acMastID, string userID, string strLocId)
        {
            DateTime configValue = DateTime.Parse("01/01/1800");

            DataSet ds = getAcConfigByAcMastIDForBranch(configMastID, acMastID, userID, strLocId);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                object obj = ds.Tables[0].Rows[0]["DtValue"];
                configValue = DateTime.Parse(obj == DBNull.Value || obj == null || obj.ToString() == string.Empty ? "01/01/1800" : obj.ToString());
            }

            return configValue;
        }
        #endregion

        #region [Private Method]

        #region getAcConfigByAcMastIDForBranch

        /// <summary>
        /// Same seven-step order as getAcConfigByAcMastID, but every step reads UserConfigForBranch
        /// filtered by strLocId. The final default comes from ConfigMastForBranch for that LocID,
        /// not from ConfigMast. A setting with no row for the branch therefore ends with zero rows.
        /// </summary>
        private DataSet getAcConfigByAcMastIDForBranch(string configMastID, string acMastID, string userID, string strLocId)
        {
            DataBase dbCls = new DataBase();
            string sqlstr = "SELECT ValueType,NumValue,DtValue,CharValue,CharSubValue FROM UserConfigForBranch WHERE ConfigMastID='" + escapeSql(configMastID) + "' "
                             + "AND AcMastID='" + escapeSql(acMastID) + "' AND AppUserID='" + escapeSql(userID) + "' AND R=0 AND T=0  and LocID ='" + escapeSql(strLocId) + "'"
                             + " Order By EDT DESC";

            DataSet ds;

            using (IDbConnection dbConnection = dbCls.GetConnection())
            {
                ds = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);
                if (ds == null || ds.Tables[0].Rows.Count <= 0)
                {
                    sqlstr = "SELECT ValueType,NumValue,DtValue,CharValue,CharSubValue "
                            + " FROM UserConfigForBranch  " + Settings.dbNoLockString
                            + "  WHERE ConfigMastID='" + escapeSql(configMastID) + "' "
                            + "AND AcMastID='" + escapeSql(acMastID) + "' AND AppUserID IS NULL AND R=0 AND T=0 and LocID ='" + escapeSql(strLocId) + "' Order By EDT DESC";

                    ds = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);
                    if (ds == null || ds.Tables[0].Rows.Count <= 0)
                    {
                        // The AcMast lookup has no LocID filter. It must find an active row,
                        // because Rows[0] is read below.
                        sqlstr = "SELECT AcActID,AcSuperID "
                                + "FROM AcMast  " + Settings.dbNoLockString
                                + "  WHERE AcMastID='" + escapeSql(acMastID) + "' AND R=0 AND T=0";

                        DataSet dsTemp = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);

                        sqlstr = "SELECT ValueType,NumValue,DtValue,CharValue,CharSubValue "
                            + " FROM UserConfigForBranch  " + Settings.dbNoLockString
                            + "  WHERE ConfigMastID='" + escapeSql(configMastID) + "' "
                            + "AND AcActID='" + dsTemp.Tables[0].Rows[0]["AcActID"] + "' AND AppUserID='" + escapeSql(userID) + "' AND R=0 AND T=0 and LocID ='" + escapeSql(strLocId) + "'";

                        ds = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);
                        if (ds == null || ds.Tables[0].Rows.Count <= 0)
                        {
                            sqlstr = "SELECT ValueType,NumValue,DtValue,CharValue"
                                    + " FROM UserConfigForBranch  " + Settings.dbNoLockString
                                    + " WHERE ConfigMastID='" + escapeSql(configMastID) + "' "
                                    + "AND AcActID='" + dsTemp.Tables[0].Rows[0]["AcActID"] + "' AND AppUserID IS NULL AND R=0 AND T=0 and LocID ='" + escapeSql(strLocId) + "'";

                            ds = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);
                            if (ds == null || ds.Tables[0].Rows.Count <= 0)
                            {
                                sqlstr = "SELECT ValueType,NumValue,DtValue,CharValue"
                                    + " FROM UserConfigForBranch  " + Settings.dbNoLockString
                                    + " WHERE ConfigMastID='" + escapeSql(configMastID) + "' "
                                    + "AND AcSuperID='" + dsTemp.Tables[0].Rows[0]["AcSuperID"] + "' AND AppUserID='" + escapeSql(userID) + "'AND R=0 AND T=0 and LocID ='" + escapeSql(strLocId) + "'";

                                ds = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);

                                if (ds == null || ds.Tables[0].Rows.Count <= 0)
                                {
                                    sqlstr = "SELECT ValueType,NumValue,DtValue,CharValue"
                                            + " FROM UserConfigForBranch WHERE ConfigMastID='" + escapeSql(configMastID) + "' "
                                            + "AND AcSuperID='" + dsTemp.Tables[0].Rows[0]["AcSuperID"] + "' AND AppUserID IS NULL AND R=0 AND T=0 and LocID ='" + escapeSql(strLocId) + "'";

                                    ds = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);
                                }
                            }
                        }
                    }
                }

                // The branch default step; it still runs only when every UserConfigForBranch step
                // is empty.
                if (ds == null || ds.Tables[0].Rows.Count <= 0)
                {
                    sqlstr = "SELECT ValueType,NumValue,DtValue,CharValue"
                    + " FROM ConfigMastForBranch  " + Settings.dbNoLockString
                    + "  WHERE ConfigMastID='" + escapeSql(configMastID) + "' and LocID ='" + escapeSql(strLocId) + "'";

                    ds = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);
                }

            }
            return ds;
        }

        #endregion

        #endregion

        #endregion

        #region Get Configuration
        /// <summary>
        /// Reads the single anyValue of one ConfigSub row. A missing row or null value gives an
        /// empty string.
        /// </summary>
        public string getConfigSubCValue(string strConfigSubID)
        {
            string sqlstr = "select anyValue from ConfigSub where ConfigSubID = '" + escapeSql(strConfigSubID) + "'";
            object obj;
            DataBase dbCls = new DataBase();
            using (IDbConnection dbConnection = dbCls.GetConnection())
            {
                obj = dbCls.ExecuteScalar(dbConnection, CommandType.Text, sqlstr);
            }
            return obj == null || obj == DBNull.Value ? "" : obj.ToString();
        }
        #endregion

        #region Other user Config
        /// <summary>
        /// Returns NumValue resolved by location via getAcConfigByLocId; a missing row, DBNull or
        /// empty text gives 0.
        /// </summary>
        public double getAcConfigNByLocID(string configMastID, string strLocId)
        {
            double configValue = 0;

            DataSet ds = getAcConfigByLocId(configMastID, strLocId);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                object obj = ds.Tables[0].Rows[0]["NumValue"];
                configValue = double.Parse(obj == DBNull.Value || obj == null || obj.ToString() == string.Empty ? "0" : obj.ToString());
            }
            return configValue;
        }
        /// <summary>
        /// Two steps: UserConfig rows whose ConfigLocID matches, for any user, then the ConfigMast
        /// default. There is no ORDER BY, so if several users' rows match, which one comes first is
        /// up to the database.
        /// </summary>
        private DataSet getAcConfigByLocId(string configMastID, string strLocID)
        {
            DataBase dbCls = new DataBase();
            string sqlstr = "SELECT ValueType,NumValue,DtValue,CharValue FROM UserConfig  " + Settings.dbNoLockString
							+ "  WHERE ConfigMastID='" + escapeSql(configMastID) + "' AND ConfigLocID='" + escapeSql(strLocID)
							+ "' AND R=0 AND T=0";

            DataSet ds;

            using (IDbConnection dbConnection = dbCls.GetConnection())
            {
                ds = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);

                if (ds == null || ds.Tables[0].Rows.Count <= 0)
                {
                    sqlstr = "SELECT ValueType,NumValue,DtValue,CharValue FROM ConfigMast  " + Settings.dbNoLockString
							+ "  WHERE ConfigMastID='" + escapeSql(configMastID) + "'";
                    ds = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);
                }
            }
            return ds;
        }

        #endregion

        #region [New Config]

        /// <summary>
        /// Convenience overload that passes a null dt.
        /// </summary>
        public double getConfigNByParameter(string configMastid, string appUserID, string acMastId,
               string acActId, string acSuperID, string locId, string secID, string rolemastid)
        {
            return getConfigNByParameter(configMastid, appUserID, acMastId, acActId, acSuperID, locId, secID, rolemastid, null);
        }

        /// <summary>
        /// Resolution itself happens in the GetConfigValue stored procedure. This method returns
        /// that procedure's first-row NumValue, with 0 for a missing row, DBNull or empty text. It
        /// assumes a non-null dataset has a table at index 0.
        /// </summary>
        public double getConfigNByParameter(string configMastid, string appUserID, string acMastId,
               string acActId, string acSuperID, string locId, string secID, string rolemastid, string dt)
        {
            DataSet ds = getConfigByParameter(configMastid, appUserID, acMastId, acActId, acSuperID, locId, secID, rolemastid, dt);
            double configValue = 0;
            if (ds != null && ds.Tables[0].Rows.Count > 0)
            {
                object obj = ds.Tables[0].Rows[0]["NumValue"];
                configValue = double.Parse(obj == DBNull.Value || obj == null || obj.ToString() == string.Empty ? "0" : obj.ToString());
            }
            return configValue;
        }
        /// <summary>
        /// Date counterpart, with no dt argument; it falls back to the fixed date when the row or
        /// value is missing.
        /// </summary>
        public DateTime getConfigDByParameter(string configMastid, string appUserID, string acMastId, string acActId, string acSuperID, string locId, string secID, string rolemastid)
        {
            DataSet ds = getConfigByParameter(configMastid, appUserID, acMastId, acActId, acSuperID, locId, secID, rolemastid);
            DateTime configValue = DateTime.Parse("01/01/1800");
            if (ds != null && ds.Tables[0].Rows.Count > 0)
            {
                object obj = ds.Tables[0].Rows[0]["DtValue"];
                configValue = DateTime.Parse(obj == DBNull.Value || obj == null || obj.ToString() == string.Empty ? "01/01/1800" : obj.ToString());
            }
            return configValue;
        }
        /// <summary>
        /// String counterpart that reads CharValue, with no dt argument; it gives an empty string
        /// when there is no value.
        /// </summary>
        public string getConfigSByParameter(string configMastid, string appUserID, string acMastId,
                   string acActId, string acSuperID, string locId, string secID, string rolemastid)
        {
            DataSet ds = getConfigByParameter(configMastid, appUserID, acMastId, acActId, acSuperID, locId, secID, rolemastid);
            string configValue = string.Empty;
            if (ds != null && ds.Tables[0].Rows.Count > 0)
            {
                object obj = ds.Tables[0].Rows[0]["CharValue"];
                configValue = obj == DBNull.Value || obj == null ? string.Empty : obj.ToString();
            }
            return configValue;
        }
        /// <summary>
        /// Forwards with dt null.
        /// </summary>
        private DataSet getConfigByParameter(string configMastid, string appUserID, string acMastId,
                   string acActId, string acSuperID, string locId, string secID, string rolemastid)
        {
            return getConfigByParameter(configMastid, appUserID, acMastId, acActId, acSuperID, locId, secID, rolemastid, null);
        }
        /// <summary>
        /// Binds the nine arguments to the GetConfigValue stored procedure and returns whatever it
        /// produces. Apart from locId, every argument is passed as given, including nulls.
        /// </summary>
        private DataSet getConfigByParameter(string configMastid, string appUserID, string acMastId,
         string acActId, string acSuperID, string locId, string secID, string rolemastid, string dt)
        {
            // A null or empty locId is replaced with Settings.companyInfo.ActivePHID before
            // binding.
            if (string.IsNullOrEmpty(locId))
            {
                locId = Settings.companyInfo.ActivePHID;
            }
            DataBase dbCls = new DataBase();
            DataSet ds;
            using (IDbConnection dbConnection = dbCls.GetConnection())
            {
                DbCommand cmd = dbCls.getStoredProcCommand("GetConfigValue");
                // The command type is set explicitly even though the command comes from
                // getStoredProcCommand.
                cmd.CommandType = CommandType.StoredProcedure;

                dbCls.addInParameter(cmd, "@ConfigMastid", DbType.String, configMastid);
                dbCls.addInParameter(cmd, "@LocId", DbType.String, locId);
                dbCls.addInParameter(cmd, "@AcMastId", DbType.String, acMastId);
                dbCls.addInParameter(cmd, "@AppUserID", DbType.String, appUserID);
                dbCls.addInParameter(cmd, "@AcActId", DbType.String, acActId);
                dbCls.addInParameter(cmd, "@AcSuperID", DbType.String, acSuperID);
                dbCls.addInParameter(cmd, "@SecID", DbType.String, secID);
                dbCls.addInParameter(cmd, "@rolemastid", DbType.String, rolemastid);
                // dt is a string bound with DbType.DateTime. The overloads above pass null.
                dbCls.addInParameter(cmd, "@dt", DbType.DateTime, dt);
                // The command runs on the connection opened above, which is disposed when the
                // using block ends.
                ds = dbCls.ExecuteDataset(dbConnection, cmd);

            }
            return ds;
        }
        #endregion

        #region New Config

        /// <summary>
        /// Returns AcMastID and NumValue for every active UserConfig row of the fixed config ID
        /// '#cm772'. There is no user or location filter.
        /// </summary>
        public DataSet getColumnwisePassbookHeads()
        {
            string sqlstr = "select AcMastID,NumValue from userconfig  where configmastid = '#cm772' and r = 0 and t = 0 ";
            DataSet ds;
            DataBase dbCls = new DataBase();
            using (IDbConnection dbConnection = dbCls.GetConnection())
            {
                ds = dbCls.ExecuteDataset(dbConnection, CommandType.Text, sqlstr);
            }
            return ds;
        }

        #endregion
    }
}

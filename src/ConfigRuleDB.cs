/*
 * Reads and saves rule-set and configuration data through the shared DataBase helper, creating a
 * new helper and opening a connection for each call. The three post methods prepare a typed
 * dataset, open a ReadCommitted transaction, push the changes through DataBase and commit. Any
 * failure is wrapped in a DALException that carries the dataset. The read methods build SQL text
 * from escapeSql-quoted values, or call the GetConfigAll stored procedure, and then either fill a
 * dataset the caller passes in or return a new one. Several reads share the same optional
 * comma-delimited SoftwareIdList filter.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.OracleClient;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Common;

namespace DataAccess
{
    public class ConfigRuleDB
    {
        public ConfigRuleDB()
        {
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. it's
        /// becomes it''s. A null value is passed back unchanged, and string concatenation then
        /// turns it into an empty literal.
        /// </summary>
        private static string escapeSql(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Saves a rule set and its related tables in one transaction and returns true. It never
        /// returns false: any failure is thrown as a DALException whose message ends with
        /// [Updatefailure].
        /// </summary>
        public Boolean post(ConfigRuleDS configRuleDS, EntryEnum entry) {
            DataBase _db = new DataBase();
            try
            {
                // Only new entries get a fresh tran no, and it is stamped before the dataset is
                // prepared and written.
                if (entry == EntryEnum.Add)
                {
                    this.replanceTranNo(configRuleDS);
                }
                _db.prepareDsForUpdation(configRuleDS, "RuleSet",entry);
                using (IDbConnection connection = _db.GetConnection())
                {
                    // All the writes below share this transaction. Commit is reached only if every
                    // step succeeds, and the using block disposes the connection either way.
                    IDbTransaction transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);

                    _db.TrackUpdate(configRuleDS, entry, transaction, "RuleSet", "RuleSetID");
                    // This check runs after TrackUpdate. When a LogMast row exists, its LogDesc is
                    // set to the rule set's name, so RuleSet must then hold at least one row.
                    if (configRuleDS.Tables["LogMast"].Rows.Count > 0)
                    {
                        configRuleDS.Tables["LogMast"].Rows[0]["LogDesc"] = configRuleDS.Tables["RuleSet"].Rows[0]["RuleSetName"];
                    }
                    // UpdateDataset and UpdateDataForHO both key on RuleSet/RuleSetID and run
                    // inside the same transaction.
                    _db.UpdateDataset(configRuleDS, entry, transaction, "RuleSet", "RuleSetID");
                    _db.UpdateDataForHO(configRuleDS, entry, transaction, "RuleSet", "RuleSetID");
                    transaction.Commit();
                    return true;
                }
            }
            catch (Exception e)
            {
                throw new DALException(e.Message + " [Updatefailure]", e, configRuleDS);
            }
        }

        /// <summary>
        /// Saves a ConfigMast dataset in one ReadCommitted transaction, preparing it with the entry
        /// date from GetEntrydt and an empty string. Success returns true, and any failure becomes
        /// a DALException with a fixed message.
        /// </summary>
        public Boolean postConfigMast(ConfigMastDS configMastDS, EntryEnum entry) {
            try
            {
                DataBase _db = new DataBase();
                _db.prepareDsForUpdation(configMastDS, entry, _db.GetEntrydt(), string.Empty);

                using (IDbConnection connection = _db.GetConnection())
                {
                    IDbTransaction transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);

                    _db.UpdateDataset(configMastDS, entry, transaction);
                    transaction.Commit();
                    return true;
                }
            }
            catch (Exception e)
            {
                throw new DALException("Updataion failure", e, configMastDS);
            }
        }

        /// <summary>
        /// Follows the same save path as postConfigMast, with two additions. It first sets
        /// entry-mode flags from billTypeSecurity, and it also runs UpdateDataForHO on
        /// ConfigMast/ConfigMastId inside the same transaction.
        /// </summary>
        public Boolean postConfigMastEntryMode(ConfigMastDS configMastDS, EntryEnum entry,int billTypeSecurity)
        {
            try
            {
                DataBase _db = new DataBase();
                // Runs before prepareDsForUpdation, so preparation already sees the filled flags.
                Utility.fillEntryModeFlag(configMastDS, billTypeSecurity);
                _db.prepareDsForUpdation(configMastDS, entry, _db.GetEntrydt(), string.Empty);

                using (IDbConnection connection = _db.GetConnection())
                {
                    IDbTransaction transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);

                    _db.UpdateDataset(configMastDS, entry, transaction);
                    _db.UpdateDataForHO(configMastDS, entry, transaction, "ConfigMast", "ConfigMastId");
                    transaction.Commit();
                    return true;
                }
            }
            catch (Exception e)
            {
                throw new DALException("Updataion failure", e, configMastDS);
            }
        }

        /// <summary>
        /// Fills the caller's dataset with the rows whose RuleSetID equals ruleSetId.
        /// </summary>
        public void fillByID(ConfigRuleDS ds, string ruleSetId) {
            DataBase _db = new DataBase();
            using (IDbConnection connection = _db.GetConnection()) {
                _db.FillDatasetByID(ds, connection, "RuleSetID", ruleSetId);
            }
        }

        /// <summary>
        /// Passes a null software id, which leaves out the SoftwareIdList filter.
        /// </summary>
        public void fillAllByID(DataSet ds, string ruleSetId, string configType) {
            this.fillAllByID(ds, ruleSetId, configType, null);
        }

        /// <summary>
        /// Fills three tables of ds in order. RuleSet gets the row for the id, ConfigMast gets the
        /// non-inbuilt rows of configType ordered by ConfigNo, and ConfigAll gets the result of
        /// GetConfigAll.
        /// </summary>
        public void fillAllByID(DataSet ds, string ruleSetId, string configType,string softwareId) {
            DataBase _db = new DataBase();

            string softwareCondi = string.Empty;
            // A null or empty id adds no filter. Otherwise a row matches when its list starts with
            // the id followed by a comma, contains the id between commas, or is NULL. For example,
            // id 3 matches '3,5,' and '1,3,', but not '13,' and not a bare '3' with no trailing
            // comma.
            if (softwareId != null && softwareId != string.Empty)
            {
                softwareCondi = " AND (SoftwareIdList LIKE '" + escapeSql(softwareId) + ",%' OR SoftwareIdList LIKE '%," + escapeSql(softwareId) + ",%' OR SoftwareIdList IS NULL)";
            }
            using (IDbConnection connection = _db.GetConnection()) {
                _db.FillDataset(connection, CommandType.Text, "Select * from RuleSet where R=0 and T=0 and RuleSetId='" + escapeSql(ruleSetId) + "'", ds, new string[] { "RuleSet" });
                _db.FillDataset(connection, CommandType.Text, "Select * from ConfigMast where R=0 and T=0 and Inbuilt=0 and ConfigType='" + escapeSql(configType) + "' " + softwareCondi + " Order By ConfigNo", ds, new string[] { "ConfigMast" });

                DbCommand cmd = _db.getStoredProcCommand("GetConfigAll");
                cmd.CommandType = CommandType.StoredProcedure;

                _db.addInParameter(cmd, "@ruleSetId", DbType.String, ruleSetId);
                // Here configMastId is null and inBuilt is 0, whereas getConfigAllByConfigMastId
                // passes a mast id and a null inBuilt.
                _db.addInParameter(cmd, "@configMastId", DbType.String, null);
                _db.addInParameter(cmd, "@inBuilt", DbType.Int32, 0);

                _db.FillDataset(connection, cmd, ds, "ConfigAll");
            }
        }

        
        /// <summary>
        /// Lists rule sets whose R and T are 0, using caller-supplied SQL. commonCondiString is
        /// placed verbatim after "and" and commonOrderString after ORDER BY, so both must be
        /// non-empty, valid SQL fragments.
        /// </summary>
        public DataSet getRuleSetListByCondi(string commonCondiString, string commonOrderString)
        {
            DataBase _db = new DataBase();
            DataSet mastDS;

            string sqlString ="SELECT RuleSet.RuleSetID,RuleSet.RuleSetName,RuleSet.R,RuleSet.T " +
                              " FROM RuleSet " + Settings.dbNoLockString + 
                              " where RuleSet.R=0 and RuleSet.T=0 and " + 
                              commonCondiString + " ORDER BY " + commonOrderString;

            using (IDbConnection connection = _db.GetConnection())
            {
                mastDS = _db.ExecuteDataset(connection, CommandType.Text, sqlString);
            }
            return mastDS;       
        }


        /// <summary>
        /// Returns ConfigDetID and Name for the ConfigDet rows that belong to one ConfigMastID.
        /// </summary>
        public DataSet getConfigMastDetbyID(string configMastId)
        {
            DataBase _db = new DataBase();
            DataSet configDS;

            string sqlString = "SELECT ConfigDetID,Name FROM  ConfigDet " + Settings.dbNoLockString + 
                "  where ConfigDet.R=0 and ConfigDet.T=0 and  " +
                "  ConfigDet.ConfigMastID='" + escapeSql(configMastId) +"'";

            using (IDbConnection connection = _db.GetConnection())
            {
                configDS = _db.ExecuteDataset(connection, CommandType.Text, sqlString);
            }
            return configDS;       
        }


        /// <summary>
        /// getYesNo, getResponseType and getValueType each read the type 2 PLCodeMast rows for one
        /// PLEntityId. The first two return IntCode in ascending order, while getValueType returns
        /// StrCode in descending order.
        /// </summary>
        public DataSet getYesNo()
        {
            DataBase _db = new DataBase();
            DataSet configDS;

            string sqlString = "SELECT IntCode,PLCodeName FROM PLCodeMast " + Settings.dbNoLockString + 
                               " WHERE PLEntityId='#YESNO' " +
                               " AND type=2 "+
                               " ORDER BY IntCode";

            using (IDbConnection connection = _db.GetConnection())
            {
                configDS = _db.ExecuteDataset(connection, CommandType.Text, sqlString);
            }
            return configDS;       
        }

        public DataSet getResponseType()
        {
            DataBase _db = new DataBase();
            DataSet configDS;

            string sqlString = "SELECT IntCode,PLCodeName FROM PLCodeMast " + Settings.dbNoLockString + 
                "  WHERE PLEntityId='#RESPONSETYPE' " +
                " AND type=2 " +
                " ORDER BY IntCode";

            using (IDbConnection connection = _db.GetConnection())
            {
                configDS = _db.ExecuteDataset(connection, CommandType.Text, sqlString);
            }
            return configDS;
        }

        public DataSet getValueType()
        {
            DataBase _db = new DataBase();
            DataSet configDS;

            string sqlString = "SELECT StrCode,PLCodeName FROM PLCodeMast " + Settings.dbNoLockString + 
                               "  WHERE PLEntityId='#VALUETYPE' " +
                               " AND type=2 " +
                               " ORDER BY StrCode desc";

            using (IDbConnection connection = _db.GetConnection())
            {
                configDS = _db.ExecuteDataset(connection, CommandType.Text, sqlString);
            }
            return configDS;
        }

        public DataSet getConfigMastList()
        {
            return this.getConfigMastList(null);
        }

        /// <summary>
        /// Lists the ids and names of non-inbuilt ConfigMast rows, applying the same optional
        /// SoftwareIdList filter as fillAllByID. No ORDER BY is applied.
        /// </summary>
        public DataSet getConfigMastList(string softwareId)
        {
            DataBase _db = new DataBase();
            DataSet configDS;

            string softwareCondi = string.Empty;
            if (softwareId != null && softwareId != string.Empty)
            {
                softwareCondi = " AND (SoftwareIdList LIKE '" + escapeSql(softwareId) + ",%' OR SoftwareIdList LIKE '%," + escapeSql(softwareId) + ",%' OR SoftwareIdList IS NULL)";
            }

            string sqlString = "SELECT ConfigMastID,ConfigName FROM ConfigMast " + Settings.dbNoLockString + 
                "  where ConfigMast.R=0 and ConfigMast.T=0 and ConfigMast.Inbuilt=0 " + softwareCondi;

            using (IDbConnection connection = _db.GetConnection())
            {
                configDS = _db.ExecuteDataset(connection, CommandType.Text, sqlString);
            }
            return configDS;       
        }

        /// <summary>
        /// ExecuteScalar returns the first column of the first row. The result is therefore the
        /// RuleSetID for the name, or null when no row matches.
        /// </summary>
        public string getByRuleName(string ruleName)
        {
            DataBase _db = new DataBase();
            string returnString;

            string sqlString = "SELECT RuleSetID,RuleSetName FROM RuleSet " + Settings.dbNoLockString + 
                               "  where RuleSet.R=0 and RuleSet.T=0 and " + 
                               "RuleSet.RuleSetName='" + escapeSql(ruleName) + "' ";


            using (IDbConnection connection = _db.GetConnection())
            {
                returnString = (String)_db.ExecuteScalar(connection, CommandType.Text, sqlString);
            }
            return returnString;
        }

        /// <summary>
        /// Returns ValueType, the first selected column, from the matching ConfigDet row, or null
        /// when none matches.
        /// </summary>
        public string getValueTypeByConfigDetID(string configDetID)
        {
            DataBase _db = new DataBase();
            string returnString;

            string sqlString = "SELECT ValueType,Name FROM ConfigDet " + Settings.dbNoLockString + 
                               "  where ConfigDet.R=0 and ConfigDet.T=0 and " + 
                               "ConfigDet.ConfigDetID='" + escapeSql(configDetID) +"'";

            using (IDbConnection connection = _db.GetConnection())
            {
                returnString = (String)_db.ExecuteScalar(connection, CommandType.Text, sqlString);
            }
            return returnString;
        }

        //save the replaced tran no
        private void replanceTranNo(ConfigRuleDS ds)
        {

            // Takes one new number from TranDB and writes it to the first RuleSet row and to every
            // UserConfig row, so both tables share the same value. RuleSet must have at least one
            // row.
            string newTranNo = TranDB.getTranNo();
            DataRow configDsRow = ds.Tables["RuleSet"].Rows[0];
            configDsRow["tno"] = newTranNo;

            foreach (DataRow dr in ds.Tables["UserConfig"].Rows)
            {
                dr["tno"] = newTranNo;
            }                 
        }

        /// <summary>
        /// Calls GetConfigAll for the rule set held in Settings.userInfo and the given mast id, and
        /// returns the result as a new dataset.
        /// </summary>
        public DataSet getConfigAllByConfigMastId(string configMastId)
        {
            DataBase _db = new DataBase();
            DataSet ds;
            using (IDbConnection connection = _db.GetConnection())
            {
                DbCommand cmd = _db.getStoredProcCommand("GetConfigAll");
                cmd.CommandType = CommandType.StoredProcedure;
                //add parameter to get record set
                _db.addInParameter(cmd, "@ruleSetId", DbType.String, Settings.userInfo.ruleSetId);
                _db.addInParameter(cmd, "@configMastId", DbType.String, configMastId);
                // inBuilt is sent as a null string parameter here, not the 0 that fillAllByID
                // sends.
                _db.addInParameter(cmd, "@inBuilt", DbType.String, null);
                //call stored proc
                ds = _db.ExecuteDataset(connection, cmd);
            }
            return ds;
        }

        /// <summary>
        /// Passes null so that no software filter is added.
        /// </summary>
        public void fillFeatureRoleByID(DataSet ds, string ruleSetId) {
            this.fillFeatureRoleByID(ds,ruleSetId,null);
        }

        /// <summary>
        /// Fills FeatureRole with rows whose RuleSetId and MastRuleSetId both equal ruleSetId,
        /// applying the optional SoftwareIdList filter.
        /// </summary>
        public void fillFeatureRoleByID(DataSet ds, string ruleSetId, string softwareId)
        {
            DataBase _db = new DataBase();
            string softwareCondi = string.Empty;
            if (softwareId != null && softwareId != string.Empty)
            {
                softwareCondi = " AND (SoftwareIdList LIKE '" + escapeSql(softwareId) + ",%' OR SoftwareIdList LIKE '%," + escapeSql(softwareId) + ",%' OR SoftwareIdList IS NULL)";
            }
            using (IDbConnection connection = _db.GetConnection())
            {
                _db.FillDataset(connection, CommandType.Text, "Select * from FeatureRole   " + Settings.dbNoLockString +
                    "   where RuleSetId='" + escapeSql(ruleSetId) + "' AND MastRuleSetId='" + escapeSql(ruleSetId) + "' " + softwareCondi, ds, new string[] { "FeatureRole" });
            }
        }

        public DataSet getentityproperty(string configMastID)
        {
            DataSet entityproperty = new DataSet();
            return entityproperty;
        }
    }
}

/*
 * Reads and saves dictionary entries that pair an English word with its word in a given language.
 * The post method opens one connection and one read-committed transaction, checks for a duplicate
 * English word, then runs the update steps and commits. Each lookup method opens its own
 * connection, filters on R = 0 and T = 0, and returns an empty string rather than null when
 * nothing matches.
 */
using System;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Common;
namespace DataAccess
{
    public class LangDictDB
    {
        /// <summary>
        /// Returns true only after the commit. Any exception, including a failed duplicate check,
        /// reaches the caller, and the transaction is disposed in finally without being committed.
        /// </summary>
        public bool post(LangDictDS langDictDS, EntryEnum entry)
        {
            DataBase dataBase = new DataBase();
            IDbTransaction tran = null;
            try
            {
                IDbConnection connection = dataBase.GetConnection();
                using (connection)
                {
                    tran = connection.BeginTransaction(IsolationLevel.ReadCommitted);
                    // Only the first row of the LangDict table is checked, and the check runs
                    // before any write, so a duplicate stops the save before any update step has
                    // used the transaction.
                    bool isValid = validateEngWord(langDictDS.Tables["LangDict"].Rows[0], entry , tran, dataBase);

                    if (isValid == false)
                    {
                        throw new Exception("DUPLICATE : THIS ENGLISH WORD ALREADY FOUND");
                    }
                    // These four steps share one transaction and run in this order. The commit
                    // follows only when all of them return without throwing.
                    dataBase.prepareDsForUpdation(langDictDS, "LangDict", entry);
                    dataBase.TrackUpdate(langDictDS, entry, tran, "LangDict", "LangDictId");
                    dataBase.UpdateDataset(langDictDS, entry, tran, "LangDict", "LangDictId");
                    dataBase.UpdateDataForHO(langDictDS, entry, tran, "LangDict", "LangDictId");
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
                if (tran != null) tran.Dispose();
            }
        }

        public void fillByID(LangDictDS langDictDS, string langDictId)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection connection = dataBase.GetConnection())
            {
                dataBase.FillDatasetByID(langDictDS, connection, "LangDictId", langDictId);
            }
        }

        public string getWordByEnglisth(string englishWord)
        {
            string strSQL = "SELECT LangWord FROM LangDict " +  Settings.dbNoLockString + " WHERE R = 0 AND T = 0 AND EngWord ='" + escapeSql(englishWord) + "' " +
                            "AND Lang ='" + Settings.generalSetting.lang + "'";

            object result;
            DataBase dataBase = new DataBase();
            using (IDbConnection connection = dataBase.GetConnection())
            {
                result = dataBase.ExecuteScalar(connection, CommandType.Text, strSQL);
            }
            
            return (result == null) ? string.Empty : result.ToString();
        }
        public DataSet getLangDictList()
        {
            string strSQL = "SELECT LangDictID, EngWord, LangWord, Lang , MID ,T FROM LangDict WHERE R = 0 AND T = 0 AND LANG ='" + Settings.generalSetting.lang.Trim() + "'";
            DataSet ds;
            DataBase dataBase = new DataBase();
            using (IDbConnection connection = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(connection, CommandType.Text, strSQL);
            }
            return ds;
        }
        /// <summary>
        /// An empty English word always passes. Otherwise the cleaned word is looked up under the
        /// row's own language. On INSERT any match is a duplicate. For other entries a match fails
        /// only when it belongs to another id: a row with id 12 whose word is found under id 12
        /// passes, but a match under id 7 fails.
        /// </summary>
        private bool validateEngWord(DataRow myLangDictRow, EntryEnum entry, IDbTransaction tran, DataBase dataBase)
        {
            bool isValid = true;
            if (myLangDictRow["EngWord"].ToString() != string.Empty)
            {
                string langDictId = getLangDictIdByEngWord(Utility.CleanString(myLangDictRow["EngWord"].ToString()), myLangDictRow["Lang"].ToString(), tran, dataBase);
                if (langDictId!=null && langDictId != "")
                {
                    if (entry==EntryEnum.INSERT)
                    {
                      isValid=false;  
                    }
                    else if (langDictId != myLangDictRow["LangDictId"].ToString())
                    {
                        isValid = false;                       
                    }
                }
            }
            return isValid;
        }
        private string getLangDictIdByEngWord(string engWord, string lang, IDbTransaction tran, DataBase dataBase)
        {
            // Unlike the read methods, this lookup does not filter on T, so rows with a non-zero T
            // still count as duplicates.
            string strSQL = "SELECT LangDictId FROM LangDict " + Settings.dbNoLockString + " WHERE R = 0 AND EngWord ='" + escapeSql(engWord) + "' " +
                            "AND Lang ='" + escapeSql(lang) + "'";
            // The scalar is cast to string, giving null when no row matches, and validateEngWord
            // treats null the same as an empty id.
            return (string)dataBase.ExecuteScalar(tran, CommandType.Text, strSQL);
        }

        public string getByWord(string engWord, string langCode)
        {
            string strSQL = " SELECT LangWord FROM LangDict " + Settings.dbNoLockString + " WHERE R = 0 AND T = 0 "
                            + "AND EngWord ='" + escapeSql(engWord) + "' AND Lang ='" + escapeSql(langCode) + "'";

            object result;
            DataBase dataBase = new DataBase();
            using(IDbConnection connection = dataBase.GetConnection())
            {
                result = dataBase.ExecuteScalar(connection, CommandType.Text, strSQL);
            }
            return (result == null) ? string.Empty : result.ToString();
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its quoted SQL literal; for example,
        /// O'Neil becomes O''Neil. A null value is returned unchanged.
        /// </summary>
        private static string escapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
} //end of namespace

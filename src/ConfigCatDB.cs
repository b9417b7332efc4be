/*
 * Saves and reads ConfigCategory rows through the DataBase helper. post stamps a new record with a
 * transaction number from TranDB and prepares the dataset. It then runs tracking, the dataset
 * update and UpdateDataForHO in one ReadCommitted transaction, committed only when all three
 * succeed and wrapped in DALException otherwise. The read methods each open and dispose their own
 * connection and return ConfigCategoryId and Name for rows with R of zero and Type 2.
 */
using System;
using Common;
using System.Data;
using System.Data.OleDb;

namespace DataAccess
{
    public class ConfigCatDB
    {
        #region Constructor

        /// <summary>
        /// ConfigCatDB Constructor
        /// </summary>
        public ConfigCatDB() { }

        #endregion

        /// <summary>
        /// post config category dataset
        /// </summary>
        /// <param name="ds">dataset</param>
        /// <param name="entry">entry mode</param>
        /// <returns>on success update true or false</returns>
        public Boolean post(ConfigCategoryDS ds, EntryEnum entry)
        {
            DataBase db = new DataBase();
            IDbTransaction transaction = null;
            try
            {
                // Only new entries get a fresh transaction number; edits keep the TNo already in
                // the dataset.
                if (entry == EntryEnum.New)
                {
                    replanceTranNo(ds);
                }
                using (IDbConnection connection = db.GetConnection())
                {
                    // Preparation runs on the open connection before the transaction begins, so it
                    // is not part of the commit.
                    db.prepareDsForUpdation(ds, "ConfigCategory", entry);
                    transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);
                    db.TrackUpdate(ds, entry, transaction, "ConfigCategory", "ConfigCategoryId");
                    db.UpdateDataset(ds, entry, transaction, "ConfigCategory", "ConfigCategoryId");
                    db.UpdateDataForHO(ds, entry, transaction, "ConfigCategory", "ConfigCategoryId");                    
                    transaction.Commit();
                }
                return true;
            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception and the dataset is
                // attached, matching CompanyDB.post.
                throw new DALException(ex.Message + " [Updatefailure]", ex, ds);            
            }
            finally
            {
                // The transaction is still null if preparation, the connection or BeginTransaction
                // failed, so this check avoids disposing nothing.
                if (transaction != null)
                {
                    transaction.Dispose();
                }
            }
        }

        /// <summary>
        /// Retrive Single ConfigCategory
        /// </summary>
        /// <param name="ds">condiDataset</param>
        /// <param name="ConfigCategoryId">configCategoryId</param>
        public void fillByID(ConfigCategoryDS ds, string configCategoryId)
        {
            DataBase db = new DataBase();
            using (IDbConnection connection = db.GetConnection())
            {
                db.FillDatasetByID(ds, connection, "ConfigCategoryId", configCategoryId);          
            }
        }

        private void replanceTranNo(ConfigCategoryDS ds)
        {
            string trno = string.Empty;
            trno = TranDB.getTranNo();
            // Only the first ConfigCategory row is stamped, and that table must hold at least one
            // row or Rows[0] throws.
            DataRow dataRow = ds.Tables["ConfigCategory"].Rows[0];
            dataRow["TNo"] = trno;
        }

        /// <summary>
        /// Gets the record based on ParentID
        /// </summary>
        /// <param name="parentID">parent id</param>
        /// <returns>configCat dataset</returns>
        public DataSet getByParentID(String parentID)
        {
            // Defaults T to 0, so only rows whose T is zero are returned.
            return getByParentID(parentID, 0);
        }
        /// <summary>
        /// Gets the record based on ParentID
        /// </summary>
        /// <param name="parentID">parent id</param>
        /// <returns>configCat dataset</returns>
        public DataSet getByParentID(string parentID, int T)
        {
            DataBase db = new DataBase();
            // T is an int concatenated straight into the SQL, while parentID is escaped and
            // quoted.
            string query = " SELECT ConfigCategory.ConfigCategoryId,ConfigCategory.Name " +
            "from ConfigCategory WHERE ConfigCategory.R=0 and ConfigCategory.T=" + T + " AND ConfigCategory.Type = 2"+
            " AND ConfigCategory.ParentId ='" + escapeSql(parentID) + "'";
            DataSet ds;
            using (IDbConnection connection = db.GetConnection())
            {
                ds = db.ExecuteDataset(connection, CommandType.Text, query);
            }
            return ds;
        }


        public DataSet getListByCondi(string condition)
        {
            DataBase db = new DataBase();
            // Unlike getByParentID, T is not filtered. condition is appended as raw SQL after
            // "AND" and must be a complete predicate.
            string query = " SELECT ConfigCategory.ConfigCategoryId,ConfigCategory.Name " +
                          "from ConfigCategory WHERE ConfigCategory.R=0 AND ConfigCategory.Type = 2 AND " + condition;

            DataSet ds;
            using (IDbConnection connection = db.GetConnection())
            {
                ds = db.ExecuteDataset(connection, CommandType.Text, query);
            }
            return ds;            
        }

        private static string escapeSql(string value)
        {
            // Same quote-doubling as CompanyDB.escapeSql: a single quote becomes two, and null
            // stays null.
            return (value == null) ? null : value.Replace("'", "''");
        }
    }
}

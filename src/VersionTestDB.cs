using System;
using System.Data;
using Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;


namespace DataAccess
{
    /// <summary>
    /// Metadata queries used for version checks, covering FieldList, the system catalog and trial
    /// inserts of datasets.
    /// </summary>
    public class VersionTestDB
    {
        /// <summary>
        /// Insert and test Datasets for Version updation.
        /// </summary>
        /// <param name="ds">DataSet: contains teh dataset  for version updation.</param>
        /// <returns></returns>
        public bool insertAndTestDataSet(DataSet ds)
        {
            DataBase db = new DataBase();
            IDbTransaction tran = null;
            try
            {
                // The flag is added only when absent, because ExtendedProperties.Add throws on a
                // duplicate key.
                if (!ds.ExtendedProperties.Contains("PrepareDSForUpdation"))
                {
                    ds.ExtendedProperties.Add("PrepareDSForUpdation", true);
                }

                using (IDbConnection currConn = db.GetConnection())
                {
                    // start transaction
                    tran = currConn.BeginTransaction(IsolationLevel.ReadCommitted);

                    // call method for update
                    db.UpdateDataset(ds, EntryEnum.New, tran);
                    // rollback transaction
                    tran.Rollback();

                    // Reached only when UpdateDataset succeeded, and the rows have already been
                    // rolled back. True means the dataset could be written, not that it was kept.
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw new DALException(ex.Message + " [Updatefailure]", ex, ds);
            }
            finally
            {
                if (tran != null)
                    tran.Dispose();
            }

        }


        /// <summary>
        /// List of views.
        /// </summary>
        /// <returns></returns>
        public DataSet getAllViewList()
        {
            DataBase db = new DataBase();
            DataSet ds;
            string strSQL;
            // Views are FieldList entries with tbltype 'V'. DISTINCT collapses their per-field
            // rows to one name each.
            strSQL = "SELECT distinct tblname FROM FieldList where tbltype = 'V' order by TBLNAME";

            using (IDbConnection currConn = db.GetConnection())
            {
                ds = db.ExecuteDataset(currConn, CommandType.Text, strSQL);
            }
            return ds;
        }


        /// <summary>
        /// List of table with Invalid EDT description
        /// </summary>
        /// <returns>DataSet: list of tables with null, blank EDT description</returns>
        public DataSet getInvalidEDTDescTableList()
        {
            // User tables whose EDT field has a null or empty description in FieldList.
            string strSQL = "SELECT tblname FROM FieldList WHERE (name = 'EDT') AND (tbltype = 'U') "
            + " AND (flddesc IS NULL or flddesc='') ORDER BY TBLNAME";
            DataBase db = new DataBase();
            DataSet ds;
            using (IDbConnection Conn = db.GetConnection())
            {
                ds = db.ExecuteDataset(Conn, CommandType.Text, strSQL);
            }
            return ds;
        }


        /// <summary>
        /// List of table from database.
        /// </summary>
        /// <returns></returns>
        public DataSet getDBTableList()
        {
            // Reads the SQL Server catalog directly: user tables (xtype 'U') that have a column
            // named EDT.
            string strSql = @" select sysobjects.NAME from sysobjects " +
                                       " INNER JOIN syscolumns ON sysobjects.ID = syscolumns.ID " +
                                       " where  sysobjects.xtype = 'U' AND SYSCOLUMNS.NAME ='EDT' ORDER BY sysobjects.NAME";

            DataSet ds;
            DataBase db = new DataBase();
            using (IDbConnection currConn = db.GetConnection())
            {
                ds = db.ExecuteDataset(currConn, CommandType.Text, strSql);
            }
            return ds;

        }
        /// <summary>
        /// List of table from fieldlist table.
        /// </summary>
        /// <returns></returns>

        public DataSet getTableList()
        {
            // Distinct user table names as listed in FieldList, in no particular order.
            string strSql = "SELECT DISTINCT TBLNAME FROM FieldList WHERE tbltype = 'U'";

            DataSet ds;
            DataBase db = new DataBase();
            using (IDbConnection currConn = db.GetConnection())
            {
                ds = db.ExecuteDataset(currConn, CommandType.Text, strSql);
            }
            return ds;
        }


        /// <summary>
        /// Get primary constraint nmae for the table.
        /// If all primary keys have same constraint name, we can check by fieldlist and syscolumnns table, that primary key is UNIQUE or not
        /// So if all primary keys have different constraint name, we cannot check by fieldlist and syscolumnns table,
        /// that primary key is UNIQUE or not.
        /// </summary>
        /// <param name="tablename">string: table name for which constraint name has to be fetched</param>
        /// <returns>string: constraint name</returns>
        public string getPrimaryKeyCONSTRAINT_NAME(string tablename)
            {
            // The schema comes from Settings.dbFuncPfix with trailing dots trimmed, so "dbo."
            // becomes "dbo".
            string strSql ="SELECT CONSTRAINT_NAME "  
                  +"FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS "
                  +" WHERE CONSTRAINT_TYPE = 'PRIMARY KEY' AND TABLE_NAME = '" + quoteValue(tablename) + "'" +
                  " AND TABLE_SCHEMA ='"+Settings.dbFuncPfix.TrimEnd('.')+"'";
            DataBase db=new DataBase();
                object obj;
                using(IDbConnection conn=db.GetConnection())
            {
                    obj=db.ExecuteScalar(conn,CommandType.Text,strSql);
            }
                // An empty string, not null, when the table has no primary key.
                return (obj != null && obj != System.DBNull.Value) ? obj.ToString() : string.Empty;

            }

        public DataSet getForBranchTableList()
        {
            // Tables whose name ends in FORBRANCH, taken from FieldList.
            string strSql = "select DISTINCT TBLNAME from fieldlist where tbltype ='U' AND TBLNAME LIKE '%FORBRANCH' ORDER BY TBLNAME";

            DataSet ds;
            DataBase db = new DataBase();
            using (IDbConnection currConn = db.GetConnection())
            {
                ds = db.ExecuteDataset(currConn, CommandType.Text, strSql);
            }
            return ds;

        }
        //To Get ForBranchSourceTable
        public DataSet getForBranchSourceTable(string strTblName)
        {
            // WHERE 1<>1 matches no rows, so only the column layout is returned. The table name is
            // inserted unquoted and must be a valid name.
            string strSql = "SELECT * FROM " + strTblName + " WHERE 1<>1";

            DataSet ds;
            DataBase db = new DataBase();
            using (IDbConnection currConn = db.GetConnection())
            {
                ds = db.ExecuteDataset(currConn, CommandType.Text, strSql);
            }
            return ds;

        }
        //To Get ForBranchTable
        public DataSet getForBranchTable(string strTblName)
        {
            // Same layout-only read as getForBranchSourceTable: no rows, just columns.
            string strSql = "SELECT * FROM " + strTblName + " WHERE 1<>1";

            DataSet ds;
            DataBase db = new DataBase();
            using (IDbConnection currConn = db.GetConnection())
            {
                ds = db.ExecuteDataset(currConn, CommandType.Text, strSql);
            }
            return ds;

        }

        public DataSet getSoftDsModulesAsPerSoftwareID()
        {
            DataBase db = new DataBase();

            DataSet ds;
            // Modules for the current software, plus modules with a null SoftwareId, which apply
            // to every software.
            string SqlStmt = "SELECT SOFTWAREMODULEID, RefDsClassName  " +
                                   "  FROM SOFTWAREMODULE WHERE R = 0 AND T = 0" +
                                   " AND (SoftwareId ='" +Settings.softwareInfo.softwareId +
                                   "' OR SoftwareId IS NULL)";

            using (IDbConnection currConn = db.GetConnection())
            {
                ds = db.ExecuteDataset(currConn, CommandType.Text, SqlStmt);
            }
            return ds;
        }

        /// <summary>
        /// Doubles single quotes so that a value can be placed inside a SQL string literal.
        /// </summary>
        /// <param name="value">string value</param>
        /// <returns>string safe for a quoted literal</returns>
        private static string quoteValue(string value)
        {
            // Example: a'b becomes a''b. Null is returned as null.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}

/*
 * Looks up rows of IFSCCodeList from text the user has typed. One method matches exactly on any of
 * four columns, and another runs a prefix search that tries those columns one at a time. The
 * prefix search reports, through an out parameter, which column produced its rows.
 */
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

using Common;

namespace DataAccess
{
    public class IFSCCodeDB
    {
        /// <summary>
        /// Matches the text exactly against ifscmastid, BKName, branchName or micrcode, and returns
        /// a row that matches on any one of them.
        /// </summary>
        public DataSet getIFSCCodeByTypedText(string strTypedText)
        {
            DataBase db = new DataBase();
            DataSet ds;

            string cmdSql = "SELECT IFSCCodeList.* FROM IFSCCodeList "
                            + Settings.dbNoLockString + " WHERE ifscmastid =@typedText"
                            + " OR BKName =@typedText"
                            + " OR branchName =@typedText"
                            + " OR micrcode =@typedText";
            using (IDbConnection conn = db.GetConnection())
            {
                DbCommand cmd = db.getSqlStringCommand(cmdSql);
                db.addInParameter(cmd, "@typedText", DbType.String, strTypedText);
                ds = db.ExecuteDataset(conn, cmd);
            }
            return ds;

        }
        /// <summary>
        /// Tries a prefix match on IFSCMASTID, then BKName, BranchName and MICRCODE, stopping at
        /// the first column that yields rows. seachedcolname names that column, or is empty when
        /// nothing matched. An empty typedString skips the search and returns a DataSet with no
        /// tables. filterString is joined with AND, so it must be a complete predicate.
        /// </summary>
        public DataSet getIFSCCODELIST(string typedString, string filterString, out string seachedcolname)
        {
            DataBase db = new DataBase();

            seachedcolname = string.Empty;

            string query = "SELECT IFSCCodeList.* FROM IFSCCodeList " + Settings.dbNoLockString;
            DataSet resultDs = new DataSet();

            IDbConnection conn = db.GetConnection();
            try
            {

                if (typedString != string.Empty)
                {
                    seachedcolname = "IFSCMASTID";
                    resultDs = searchLike(db, conn, query + " WHERE " + filterString + " AND IFSCCodeList.IFSCMASTID like @typedText ORDER BY IFSCMASTID", typedString);
                    if (resultDs.Tables[0].Rows.Count == 0)
                    {
                        resultDs = searchLike(db, conn, query + " WHERE " + filterString + " AND IFSCCodeList.BKName like @typedText ORDER BY BKNAME", typedString);
                        seachedcolname = "BKNAME";
                    }
                    if (resultDs.Tables[0].Rows.Count == 0)
                    {
                        resultDs = searchLike(db, conn, query + " WHERE " + filterString + " AND IFSCCodeList.BranchName like @typedText ORDER BY BranchName", typedString);
                        seachedcolname = "BRANCHNAME";
                    }
                    if (resultDs.Tables[0].Rows.Count == 0)
                    {
                        resultDs = searchLike(db, conn, query + " WHERE " + filterString + " AND IFSCCodeList.MICRCODE like @typedText ORDER BY MICRCODE", typedString);
                        seachedcolname = "MICRCODE";
                    }
                    if (resultDs.Tables[0].Rows.Count == 0)
                    {
                        seachedcolname = string.Empty;
                    }
                }
            }

            finally
            {
                if (conn != null) conn.Dispose();
            }
            return resultDs;
        }

        private DataSet searchLike(DataBase db, IDbConnection conn, string cmdSql, string typedString)
        {
            DbCommand cmd = db.getSqlStringCommand(cmdSql);
            // The trailing % turns the typed text into a prefix pattern, so typing ab searches for
            // values starting with ab.
            db.addInParameter(cmd, "@typedText", DbType.String, typedString + "%");
            return db.ExecuteDataset(conn, cmd);
        }

        /// <summary>
        /// Returns all columns of the rows matching filterString, without using any typed text.
        /// </summary>
        public DataSet getIFSCCODELISTByCondi(string filterString)
        {
            string query = "SELECT IFSCCodeList.* FROM IFSCCodeList " + Settings.dbNoLockString + " WHERE " + filterString;
            DataSet resultDs;
            DataBase db = new DataBase();
            using (IDbConnection conn = db.GetConnection())
            {
                resultDs = db.ExecuteDataset(conn, CommandType.Text, query);
            }
            return resultDs;
        }


    }
}

using System;
using System.Data;
using System.Data.Common;
using Common;
using System.Data.SqlClient;

namespace DataAccess
{
	/// <summary>
	/// Summary description for AcActDB.
	/// </summary>
	public class AcActDB
	{
		/// <summary>
		/// Default constructor for the AcActDB class
		/// 
		/// </summary>
        public AcActDB()
        { 
        }
        /// <summary>
        /// 取科目信息
        /// 
        /// </summary>
        public DataSet getAcActNameList()
        {
            DataBase db = new DataBase();
            string strNoLock = Common.Settings.dbNoLockString;
            // Only rows where both T and R are 0 are returned, ordered by name.
            string strSql = "SELECT AcAct.acactid, AcAct.name " +
                "FROM  AcAct " + Common.Settings.dbNoLockString + " WHERE  (T = 0) AND (R = 0) " +
                "ORDER BY AcAct.name ";

            // The using block disposes the connection when the method exits, including when the
            // query throws.
            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, strSql);
            }
        }

        /// <summary>
        /// 更据条件取科目信息
        /// </summary>
        /// <param name="strCondi">条件</param>
        public DataSet getAcActNameListByCondi(string strCondi)
        {
            DataBase db = new DataBase();
            string strNoLock = Common.Settings.dbNoLockString;
            // strCondi must be a complete SQL boolean expression, because it is appended directly
            // after "and" in the WHERE clause.
            string strSql = "SELECT AcAct.acactid, AcAct.name,AcAct.Type " +
                "FROM  AcAct" + Common.Settings.dbNoLockString + " WHERE  (T = 0) AND (R = 0) and  " + strCondi + " ORDER BY AcAct.name ";
            DataSet ds;
            using (IDbConnection conn = db.GetConnection())
            {
                ds = db.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }

        public DataSet getHoBranchAct()
        {
            string strNolock = Common.Settings.dbNoLockString;
            string strSql = "SELECT AcActId, Name FROM AcHoBrAct " + Common.Settings.dbNoLockString + " ORDER BY Name";
            DataBase db = new DataBase();
            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, strSql);
            }
        }

        /// <summary>
        /// Returns the list of AcAct records in the database
        /// 
        /// </summary>
        public DataSet getBySuperId(string strAcSuperID)
        {
            DataBase db = new DataBase();
            string strNoLock = Common.Settings.dbNoLockString;
            // Null becomes empty and each single quote is doubled so the value stays inside the
            // quoted literal; for example O'Neil is sent as O''Neil.
            string safeSuperId = (strAcSuperID ?? string.Empty).Replace("'", "''");
            // The #ACACTGENERAL account row is added by the OR clause, alongside the rows matching
            // the super ID.
            string strSql = "SELECT AcAct.acactid, AcAct.name " +
                "FROM  AcAct " + Common.Settings.dbNoLockString + " WHERE  (T = 0) AND (R = 0)  and  AcSuperId ='" + safeSuperId + "' OR AcActId ='#ACACTGENERAL' " +
                "ORDER BY AcAct.name ";

            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, strSql);
            }
        }
	}
}

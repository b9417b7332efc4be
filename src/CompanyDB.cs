/*
 * Reads and writes company-level data through the DataBase helper. It saves a CompanyDS inside one
 * transaction, fills a CompanyDS by id, reads single settings from the Company, LocSec, logmast
 * and trigger tables, and rolls the financial year forward. Each method creates its own DataBase
 * and opens a connection in a using block, so the connection is disposed on exit and no state is
 * kept between calls. Most Company reads keep only rows where R and T are zero and put
 * Settings.dbNoLockString after the table name. Most quoted values pass through escapeSql, while
 * condition arguments are appended as raw SQL predicates. Only the two post overloads use a
 * transaction.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Common;

namespace DataAccess
{
    public class CompanyDB
    {

        /// <summary>
        /// Save database
        /// </summary>
        /// <param name="ds">dataset</param>
        /// <param name="entry">entry mode</param>
        /// <returns>true or false</returns>
        public bool post(CompanyDS ds, EntryEnum entry)
        {
            DataBase db = new DataBase();
            IDbTransaction transaction = null;
            try
            {                
                // The flag lives in the dataset's ExtendedProperties hashtable, and Add throws on
                // a duplicate key, so checking first lets the same dataset be posted more than
                // once.
                if (!ds.ExtendedProperties.Contains("PrepareDSForUpdation"))
                {
                    ds.ExtendedProperties.Add("PrepareDSForUpdation", true);
                }

                using (IDbConnection connection = db.GetConnection())
                {
                    // All three update steps share this ReadCommitted transaction, so they are
                    // committed together or not at all.
                    transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);                   
                    db.TrackUpdate(ds, entry, transaction, "Company", "CompanyId");
                    db.UpdateDataset(ds, entry, transaction, "Company", "CompanyId");                    
                    db.UpdateDataForHO(ds, entry, transaction, "Company", "CompanyId");                    
                    // Commit is reached only after tracking, the dataset update and
                    // UpdateDataForHO have all returned without throwing.
                    transaction.Commit();
                    return true;
                }
            }
            catch(System.Exception ex)
            {
                // The original exception is kept as the inner exception and the dataset travels
                // with the DALException, so callers can inspect both.
                throw new DALException(ex.Message + " [Updatefailure]", ex, ds);            
            }
            finally 
            {
                // The transaction stays null if GetConnection or BeginTransaction throws, so this
                // check avoids a NullReferenceException in the finally block.
                if (transaction != null)
                {
                    transaction.Dispose();
                }
            }
        }

        /// <summary>
        /// Get single row by companyId
        /// </summary>
        /// <param name="ds">dataset</param>
        /// <param name="companyId">company id</param>
        public void fillByID(CompanyDS ds, string companyId)
        {
            DataBase db = new DataBase();
            using (IDbConnection connection = db.GetConnection())
            {
                // The lookup uses the CompanyId column, and the connection is disposed as soon as
                // the fill returns.
                db.FillDatasetByID(ds, connection, "CompanyId", companyId);            
            }            
        }
           
        /// <summary>
        /// Save Values to EDt and TNO
        /// </summary>
        /// <param name="ds"></param>
        private void setData(CompanyDS ds)
        {
            DataBase db = new DataBase();
            // TNO is read from the first Company row, so that table must hold at least one row. A
            // DBNull value turns into an empty string here.
            string tNo = ds.Tables["Company"].Rows[0]["TNO"].ToString();
            // One entry timestamp is fetched and written to every row, so all tables in the
            // dataset carry the same EDT.
            object EDt = db.GetEntrydt();
            foreach (DataTable table in ds.Tables)
            {
                foreach (DataRow row in table.Rows)
                {
                    // Reading or writing a column of a deleted DataRow throws
                    // DeletedRowInaccessibleException, so deleted rows are skipped. Every other
                    // table in the dataset must have both EDT and TNO columns.
                    if (row.RowState != DataRowState.Deleted)
                    {
                        row["EDT"] = EDt;
                        // An empty TNO leaves each row's existing TNO untouched; only EDT is
                        // overwritten.
                        if (tNo != null && tNo != string.Empty)
                        {
                            row["TNO"] = tNo;
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Gte Company Info
        /// </summary>
        /// <returns>Retuen DataSet</returns>
        public DataSet getCompanyInfo()
        {
            DataBase dB = new DataBase();
            // Returns every Company column for rows where R and T are zero, with
            // Settings.dbNoLockString inserted between the table name and WHERE.
            string query = "SELECT Company.* "+
                           "FROM Company "+Settings.dbNoLockString +" WHERE R = 0 AND T = 0";

            DataSet ds;
            using (IDbConnection connection = dB.GetConnection())
            {
                ds = dB.ExecuteDataset(connection, CommandType.Text, query);
            }
            return ds;
        }

         //  function to change the start date and End date for the Year         
        public bool post()
        {            
            // Copies the year range from Settings.locationInfo into LocSec. It then adds a
            // matching FinPeriod row if none exists yet, with both steps in one transaction.
            DataBase db = new DataBase();
            string strStartDate = Settings.locationInfo.yearStartDt;
            string strEndDate = Settings.locationInfo.yearEndDt;
            string strUpdateQueryLocSec= "UPDATE LocSec SET LocSec.YearStartDt = '"+escapeSql(strStartDate)+"'" + 
                ", LocSec.YearEndDt = '"+escapeSql(strEndDate)+"'"+
                " ,LastEDt = getdate() "+
                " WHERE LocSec.R = 0 AND LocSec.T = 0 ";
                                    

            // Looks for an existing FinPeriod with exactly the same start and end strings; the
            // insert below runs only when this finds nothing.
            string strFinPeriod = "SELECT FinPeriodId FROM FinPeriod " +
            "WHERE     (R = 0) AND (T = 0) AND YearStartDt ='" + escapeSql(strStartDate) + "' AND YearEndDt ='" + escapeSql(strEndDate) + "'";

            
            string FinPeriodId = "#F";
            // DateTime.Parse runs before the try block, so a settings string that cannot be parsed
            // raises FormatException unwrapped.
            DateTime startDate = DateTime.Parse(strStartDate);
            string startYear = startDate.Year.ToString();
            int startYearLength = startYear.Length;

            DateTime endDate = DateTime.Parse(strEndDate);
            string endYear = endDate.Year.ToString();
            int endYearLength = endYear.Length;

            // The id is "#F" plus the last two digits of the start year and of the end year. For
            // example, years ending in 98 and 99 give "#F9899".
            FinPeriodId = FinPeriodId + startYear.Substring(startYearLength - 2, 2);
            FinPeriodId = FinPeriodId + endYear.Substring(endYearLength - 2, 2);             
            // The entry date comes from the database and is passed through Utility.CleanDate
            // before it is quoted into the insert.
            string entrydt = Utility.CleanDate(db.GetEntrydt().ToString());
            string strInsertQueryForFinPeriod = "INSERT INTO FinPeriod " +
                                                "(FinPeriodId,YearStartDt,YearEndDt,LocId,EDT,PHID) VALUES ('"+ FinPeriodId +
                                                "','" + escapeSql(strStartDate) + "','"+ escapeSql(strEndDate) +
                                                "','"+ escapeSql(Convert.ToString(Settings.locationInfo.locationID)) +"','"+ escapeSql(entrydt) +"','"+escapeSql(Convert.ToString(Settings.companyInfo.ActivePHID))+"'"+")";                                                
                         
            try
            {
                using (IDbConnection connection = db.GetConnection())
                {
                    IDbTransaction transaction;
                    transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);
                    // LocSec is updated before the FinPeriod lookup, and LastEDt is set to the
                    // server's getdate().
                    db.ExecuteNonQuery(transaction, CommandType.Text, strUpdateQueryLocSec);
                    DataSet ds;
                    ds = db.ExecuteDataset(transaction, CommandType.Text, strFinPeriod);
                    // Only when no FinPeriod row matches the year range is a new one inserted, so
                    // posting the same range twice adds one row.
                    if (ds.Tables[0].Rows.Count == 0 && ds.Tables[0] != null)
                    {
                        db.ExecuteNonQuery(transaction, CommandType.Text, strInsertQueryForFinPeriod);
                    }
                    transaction.Commit();                    
                    return true;
                }
            }
            catch (Exception ex)
            {                
                // The new exception carries the full ToString text of the original, including its
                // stack trace, but drops its type and inner exception.
                throw new Exception (ex.ToString());
            }            
        }



        public void updateSoftwareID(string softwareID)
        {
            // The statement has no WHERE clause, so every row in Company gets the same softwareid.
            string strqry = "UPDATE company set softwareid ='" + escapeSql(softwareID) + "'";
            DataBase db = new DataBase();
            using (IDbConnection connection = db.GetConnection())
            {
                db.ExecuteNonQuery(connection, CommandType.Text, strqry);
            }
        }

        public DataSet getCompanyListByCondi(string condiString)
        {
            DataBase dB = new DataBase();
            string strQry;
            // Only R = 0 is fixed, and T is returned as a column. condiString is appended after
            // "AND" as raw SQL, so it must be a complete predicate; an empty string leaves the
            // statement invalid.
            strQry = "SELECT  CompanyId,ActivePhid, CompanyName, AddLockDt, EditLockDt,T  FROM Company " +
                    Settings.dbNoLockString + " WHERE R = 0 AND " + condiString+" ORDER BY CompanyName";
            DataSet ds;
                        
            using (IDbConnection connection = dB.GetConnection())
            {
                ds = dB.ExecuteDataset(connection, CommandType.Text, strQry);
            }
            return ds;
        }

        public void setAppCustID(out string cloudAppID, out string cloudAisCustID)
        {
            DataSet ds;
            ds = getCompanyInfo();
            // Uses the first row of getCompanyInfo, so at least one Company row with R and T zero
            // must exist. DBNull columns come back as empty strings before Trim.
            cloudAppID = ds.Tables[0].Rows[0]["SoftwareId"].ToString().Trim();
            cloudAisCustID = ds.Tables[0].Rows[0]["AisCustomerId"].ToString().Trim();
        }
        public string getMajorVer(string filterCondiString)
        {
            // filterCondiString is appended as raw SQL after the fixed R and T filter.
            string strQry = "SELECT MajorVer" +
                            " FROM Company " + Settings.dbNoLockString +
                            " WHERE R = 0 AND T = 0  AND " + filterCondiString;
            DataBase db = new DataBase();            
            string strRetVer;
            using (IDbConnection connection = db.GetConnection())
            {
                // A missing row yields null. A NULL MajorVer yields DBNull, and the cast to String
                // then throws InvalidCastException.
                strRetVer = (String)db.ExecuteScalar(connection, CommandType.Text, strQry);
            }
            return strRetVer;
        }

        public string getScriptVer(string filterCondiString)
        {
            string strQry = "SELECT ScriptVer" +
                            " FROM Company " + Settings.dbNoLockString +
                            " WHERE R = 0 AND T = 0  AND " + filterCondiString;
            DataBase db = new DataBase();            
            string strRetVer;
            using (IDbConnection connection = db.GetConnection())
            {
                // The result follows the same rules as getMajorVer: null when no row matches, and
                // InvalidCastException when ScriptVer is NULL.
                strRetVer = (String)db.ExecuteScalar(connection, CommandType.Text, strQry);
            }
            return strRetVer;
        }

        public string getSendTno()
        {
            DataBase db = new DataBase();
            string strQry = "SELECT sendTno FROM Company " + Settings.dbNoLockString +
                            " WHERE R = 0 AND T = 0 ";
            string strSendTno;
            using (IDbConnection connection = db.GetConnection())
            {
                // ExecuteScalar returns null when no row matches, so ToString needs at least one
                // row. A NULL sendTno becomes an empty string.
                strSendTno = db.ExecuteScalar(connection, CommandType.Text, strQry).ToString();
            }
            db = null;
            return strSendTno;
        }
        public string getVersionDt()
        {
            string strQry = "SELECT VersionDt" +
                            " FROM Company " + Settings.dbNoLockString +
                            " WHERE R = 0 AND T = 0";
            object objVersionDt;
            DataBase db = new DataBase();
            using (IDbConnection connection = db.GetConnection())
            {
                objVersionDt = db.ExecuteScalar(connection, CommandType.Text, strQry);
            }
            // Both no row (null) and a NULL column (DBNull, whose ToString is empty) give an empty
            // string.
            return (objVersionDt == null) ? string.Empty : objVersionDt.ToString();
        }
        public string getOldVersionDt()
        {
            string strQry = "SELECT OldVersionDt" +
                            " FROM Company " + Settings.dbNoLockString +
                            " WHERE R = 0 AND T = 0";
            object objVersionDt;
            DataBase db = new DataBase();
            using (IDbConnection connection = db.GetConnection())
            {
                objVersionDt = db.ExecuteScalar(connection, CommandType.Text, strQry);
            }
            return (objVersionDt == null) ? string.Empty : objVersionDt.ToString();
        }
        public string getLastSendTNo(string strConnection)
        {
            DataBase db;
            if (strConnection != null && strConnection != string.Empty)
            {
                // A non-empty connection string opens a database other than the default, using the
                // default provider name.
                db = new DataBase(DataBase.getDefaultProviderName(), strConnection);
            }
            else
            {
                db = new DataBase();
            }
            // MAX always returns one row, holding DBNull when no row matches. Both that and null
            // are mapped to an empty string.
            string strQry = "SELECT MAX(LastSendTNo) FROM Company WHERE R = 0 AND T = 0";
            object objtNo;
            using (IDbConnection connection = db.GetConnection())
            {
                objtNo = db.ExecuteScalar(connection, CommandType.Text, strQry);
            }
            return ((objtNo == DBNull.Value || objtNo == null) ? string.Empty : objtNo.ToString());
        }
        public string getActivePhID()
        {
            string strQry = "SELECT ActivePhID" +
                            " FROM Company " + Settings.dbNoLockString +
                            " WHERE R = 0 AND T = 0";
            DataBase db = new DataBase();
            string strActivePhId;
            using (IDbConnection connection = db.GetConnection())
            {
                // The cast gives null when no row matches and throws InvalidCastException when
                // ActivePhID is NULL.
                strActivePhId = (String)db.ExecuteScalar(connection, CommandType.Text, strQry);
            }
            return strActivePhId;
        }

        /// <summary>
        /// Get Date of last transaction Entry
        /// </summary>
        /// <returns></returns>
        public string getLastEntryDt()
        {

            // Takes the newest edt in logmast whose locId equals the company's ActivePHID.
            string strQry = "SELECT TOP 1 edt from logmast  WHERE locId ='" + escapeSql(Convert.ToString(Settings.companyInfo.ActivePHID)) + "' order by edt desc";
            object objRetOutput;
            DataBase db = new DataBase();
            using (IDbConnection connection = db.GetConnection())
            {
                objRetOutput = db.ExecuteScalar(connection, CommandType.Text, strQry);
            }
            // With no matching row the result is empty; otherwise the value's string form is
            // reformatted by Utility.setDMYdtFormat.
            return ((objRetOutput == null || objRetOutput == DBNull.Value) ? string.Empty : Utility.setDMYdtFormat(objRetOutput.ToString()));
        }

        /// <summary>
        /// Get Users Limit
        /// </summary>
        /// <returns></returns>
        public int getUserLmt()
        {
            string strQry = "SELECT UserLmt FROM Company WHERE R = 0 AND T =0";
            object objOutput;
            DataBase db = new DataBase();

            using (IDbConnection connection = db.GetConnection())
            {
                objOutput = db.ExecuteScalar(connection, CommandType.Text, strQry);
            }
            // Requires a matching row: null throws NullReferenceException, and a NULL UserLmt
            // gives an empty string that int.Parse rejects with FormatException.
            return int.Parse(objOutput.ToString());
        }
        public string getLastEdtByLocSecID(string StrLocSEcID)
        {
            string strQry = "SELECT LastEdt FROM LocSec " + Settings.dbNoLockString +
                            " WHERE R = 0 AND T = 0 and LocSecID = '" + escapeSql(StrLocSEcID) + "'";
            object objOutput;
            DataBase db = new DataBase();
            using (IDbConnection connection = db.GetConnection())
            {
                objOutput = db.ExecuteScalar(connection, CommandType.Text, strQry);
            }
            // A NULL LastEdt comes back as DBNull, whose ToString is also an empty string.
            return ((objOutput == null) ? string.Empty : objOutput.ToString());
        }

        public string getTransactionLastEdtByLocSecID(string StrLocSecID, string StartYr)
        {
            // MAX always yields one row, so with no matching rows the DBNull result becomes an
            // empty string.
            string strQry = "SELECT max(LastEdt) as LastEDT FROM Trig_curAC " + Settings.dbNoLockString +
                            " WHERE LocID = '" + escapeSql(StrLocSecID) + "' and  YearStartYr = '" + escapeSql(StartYr) + "'";
            object objOutput;
            DataBase db = new DataBase();
            using (IDbConnection connection = db.GetConnection())
            {
                objOutput = db.ExecuteScalar(connection, CommandType.Text, strQry);
            }
            return ((objOutput == null) ? string.Empty : objOutput.ToString());
        }
        public string getMAC_Address()
        {
            string strQry = "SELECT AuthorisedPC FROM Company WHERE R = 0 AND T = 0";
            DataBase db = new DataBase();
            string strRetVer;
            using (IDbConnection connection = db.GetConnection())
            {
                // The cast gives null for no row and throws InvalidCastException for a NULL
                // AuthorisedPC.
                strRetVer = (string)db.ExecuteScalar(connection, CommandType.Text, strQry);
            }
            return strRetVer;
        }

        public DataSet getPLTransfer()
        {
            // Cu groups trig_curac by locid and YearStartYr, labelling YearStartYr + 1 as CurAcYr;
            // yr groups ywise by locid and calendar year with its latest edt. They are joined so a
            // YearStartYr of N meets ywise rows dated in year N+1. A pair is kept when ywise has
            // no such rows or its latest edt is older than the trig_curac LastEdt. Per location
            // the output holds the earliest YrEdt and, under the alias CuEdt, the smallest
            // CurAcYr, which is a year number.
            string strQry = "   select ISNULL(yr.locid,cu.locid) as LocSecId, min(yr.YrEdt) as YrEDt," +
                            "min(cu.CurAcYr)  as CuEdt  " +
                            "from  " +
                            "( "+
                            "select locid, YearStartYr + 1 as CurAcYr,MAX(Lastedt) as CuEdt " +
                            " from trig_curac  " +
                            " group by locid, YearStartYr " +
                            " ) as Cu  " +
                            " left  join  "+
                            " (  "+
                            "select locid, year(dt) as YWiseYr,MAX(edt) as YrEdt from ywise " +
                            " group by locid, year(dt) "+
                            ") as yr "+
                            " on cu.LocId = yr.locid  and   cu.CurAcYr = yr.YWiseYr "+
                            "where  yr.YrEdt is null " +
                            "or yr.YrEdt < cu.CuEdt "+
                            "   group by ISNULL(yr.locid,cu.locid)  "+
                            "  order by  ISNULL(yr.locid,cu.locid)  " ;
                             
            DataBase db = new DataBase();
            DataSet ds;
            using (IDbConnection connection = db.GetConnection())
            {
                ds = db.ExecuteDataset(connection, CommandType.Text, strQry);
            }
            return ds;
        }

        public string getSupportTeamId()
        {
            string strQry = "SELECT SupportTeamId FROM Company " + Settings.dbNoLockString +
                " WHERE R = 0 AND T = 0";
            DataBase db = new DataBase();
            object objOutput;
            using (IDbConnection connection = db.GetConnection())
            {
                objOutput = db.ExecuteScalar(connection, CommandType.Text, strQry);
            }

            // Only a missing row gives "1"; a NULL SupportTeamId gives an empty string through
            // DBNull's ToString.
            return (objOutput == null ? "1" : objOutput.ToString());
        }

        private static string escapeSql(string value)
        {
            // Doubling each single quote lets the value sit inside a quoted SQL literal, so "it's"
            // becomes "it''s". Null passes through and concatenates as an empty string.
            return (value == null) ? null : value.Replace("'", "''");
        }
    }

}

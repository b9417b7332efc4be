/*
 * Runs SQL text and reads SQL Server metadata (backup and restore history, database status, file
 * sizes, version and edition), runs DBCC maintenance commands, and reads or writes a few
 * application rows. It also resolves a host's MAC addresses by pinging it, resolving its addresses
 * through DNS and calling the Win32 SendARP function. Nearly every database method opens a fresh
 * connection from DataBase inside a using block, runs one command and maps a null or DBNull scalar
 * to a fallback value chosen per method. Text values are embedded through QuoteSqlLiteral or
 * QuoteSqlIdentifier, while the methods that take whole command strings run them as given.
 */
using System;
using System.Text;
using System.Data;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Data.SqlClient;
using System.Windows.Forms;


using Microsoft.Practices.EnterpriseLibrary.Data;

namespace DataAccess
{
    public class DALHelper
    {
        public DALHelper()
        {
        }
        /// <summary>
        /// Win32 ARP lookup: DestIP is an IPv4 address as an integer, pMacAddr receives the
        /// physical address bytes, PhyAddrLen is the buffer length in and the written length out,
        /// and a return value of 0 means success.
        /// </summary>
        [DllImport("iphlpapi.dll", ExactSpelling = true)]
        static extern int SendARP(Int32 DestIP, Int32 SrcIP, [Out] Byte[] pMacAddr, ref UInt32 PhyAddrLen);

        // Escapes a value for use inside a quoted SQL string literal.
        internal static string QuoteSqlLiteral(string value)
        {
            // Doubles each single quote, so a'b becomes a''b. Null stays null, and C#
            // concatenation turns null into nothing, so callers then produce an empty '' literal.
            return value == null ? null : value.Replace("'", "''");
        }

        // Escapes a value for use as a bracketed SQL identifier.
        private static string QuoteSqlIdentifier(string value)
        {
            // Doubles each closing bracket and wraps the value, so x]y becomes [x]]y] and null
            // becomes [].
            return "[" + (value == null ? string.Empty : value.Replace("]", "]]")) + "]";
        }

        /// <summary>
        /// Runs the text as given and returns the DataSet from ExecuteDataset. Exceptions go to the
        /// caller.
        /// </summary>
        public DataSet excuteAnySqlCommandString(string cmdString)
        {
            DataSet ds;
            DataBase db = new DataBase();
            using (IDbConnection dbConnection = db.GetConnection())
            {
                ds = db.ExecuteDataset(dbConnection, CommandType.Text, cmdString);
            }
            return ds;
        }

        public void excuteAnyNonQuerySqlCommandString(string cmdNonQueryString)
        {
            DataBase db = new DataBase();
            using (IDbConnection dbConnection = db.GetConnection())
            {
                db.ExecuteNonQuery(dbConnection, CommandType.Text, cmdNonQueryString);
            }
        }

        /// <summary>
        /// Return the last back up date of the current DB.
        /// </summary>
        /// <returns></returns>
        public string getLastBackUpDate()
        {
            DataBase db = new DataBase();
            using (IDbConnection conn = db.GetConnection())
            {
                // Uses the Database property of a fresh connection, which is the name of its
                // current database, so the result is for whatever database the connection points
                // at.
                return getLastBackUpDate(conn.Database);
            }
        }
     
        /// <summary>
        /// Return the Last back up date of the DB.
        /// </summary>
        /// <returns></returns>
        public string getLastBackUpDate(string dbName)
        {
            // In msdb.dbo.backupset, type 'D' marks full database backups. TOP 1 combined with the
            // descending ORDER BY appended below picks the latest finish date.
            string qry = "SELECT " +
                      " top 1 backup_finish_date " +
                      " AS backup_finish_date " +
                      " FROM " +
                      " msdb.dbo.backupset WHERE type = 'D' ";


            object scalar;
            DataBase db = new DataBase();
            using (IDbConnection dbConnection = db.GetConnection())
            {
                qry = qry + " AND database_name = '" + QuoteSqlLiteral(dbName) + "' order by backup_finish_date desc";
                scalar = db.ExecuteScalar(dbConnection, CommandType.Text, qry);
            }
            // When the database has no matching backup row, ExecuteScalar yields null and the
            // method returns an empty string.
            return (scalar != null && scalar != DBNull.Value) ? scalar.ToString() : string.Empty;
        }

        /// <summary>
        /// Return the last log done of the DB.
        /// </summary>
        /// <returns></returns>
        public string getLastBackUpLogDate()
        {
            DataBase db = new DataBase();
            using (IDbConnection conn = db.GetConnection())
            {
                return getLastBackUpLogDate(conn.Database);
            }
        }

        /// <summary>
        /// Return the Last log date.
        /// </summary>
        /// <returns></returns>
        public string getLastBackUpLogDate(string dbName)
        {
            // Type 'L' marks transaction log backups. The rest mirrors the full-backup query
            // above.
            string qry = "SELECT " +
                      " top 1 backup_finish_date " +
                      " AS backup_finish_date " +
                      " FROM " +
                      " msdb.dbo.backupset WHERE type = 'L' ";

            object scalar;
            DataBase db = new DataBase();
            using (IDbConnection dbConnection = db.GetConnection())
            {
                qry = qry + " AND database_name = '" + QuoteSqlLiteral(dbName) + "' order by backup_finish_date desc";
                scalar = db.ExecuteScalar(dbConnection, CommandType.Text, qry);
            }
            return (scalar != null && scalar != DBNull.Value) ? scalar.ToString() : string.Empty;
        }

        //Return the is enable broker bool
        public bool isDbEnable_Broker()
        {
            // Returns true without querying the server.
            return true;
        }

        //--------------Get Photo DataBase Status string ---------------
        public string getPhotoDataBaseStatus()
        {
            DataBase db = new DataBase();
            string DataBaseName = db.getDataBaseName();
            // The photo database name is the main name with "_P" appended, so Main becomes Main_P.
            DataBaseName = DataBaseName + "_P";
            return getDataBaseStatus(DataBaseName);
        }


        //--------------Get DataBase Status string ---------------
        public string getDataBaseStatus()
        {
            DataBase db = new DataBase();
            string DataBaseName = db.getDataBaseName();
            return getDataBaseStatus(DataBaseName);
        }


        //--------------Get DataBase Status string ---------------
        public string getDataBaseStatus(string dbName)
        {
            // DATABASEPROPERTYEX with 'STATUS' returns values such as ONLINE, OFFLINE or
            // RESTORING. It returns NULL for a name the server does not know, and this method then
            // reports "ONLINE". The catch passes any exception on to the caller.
            object scalar = null;
            try
            {
                DataBase db = new DataBase();
                string qry =
                    "SELECT databasepropertyex('" + QuoteSqlLiteral(dbName) + "', 'STATUS')";

                using (IDbConnection dbConnection = db.GetConnection())
                {
                    scalar = db.ExecuteScalar(dbConnection, CommandType.Text, qry);
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return (scalar != null && scalar != DBNull.Value) ? scalar.ToString() : "ONLINE";
        }


        //--------------Get DataBase Log Size string ---------------
        /// <summary>  
        /// returns log size in mb 
        /// </summary> 
        /// <param name="dbName">Name of database</param>  
        /// <returns>Size in Mb</returns> 
        public string getDataBaseLogSize(string dbName)
        {
            // sys.master_files counts size in 8 KB pages, and the integer math runs per file
            // before SUM. For example, 1000 pages gives 8000 KB, and 8000/1024 truncates to 7 MB.
            // With no log file matched, SUM is NULL and the method returns "None..".
            object scalar = null;
            try
            {
                DataBase db = new DataBase();
                string qry =
                    "SELECT SUM((size*8)/1024) as LogSize FROM sys.master_files WHERE DB_NAME(database_id) = '" + QuoteSqlLiteral(dbName) + "' AND type_desc = 'log'";

                using (IDbConnection dbConnection = db.GetConnection())
                {
                    scalar = db.ExecuteScalar(dbConnection, CommandType.Text, qry);
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return (scalar != null && scalar != DBNull.Value) ? scalar.ToString() : "None..";
        }


        //--------------Get DataBase Size dbl ---------------
        //--Returns Mb
        public double getDataBaseSize(string dbName)
        {
            // The initial "0.00" is always replaced by the ExecuteScalar result or lost to an
            // exception. type = 0 selects data files, which use the same page-to-MB integer math
            // as the log query. A NULL sum returns 0, and any other value is parsed from its
            // string form.
            object scalar = "0.00";
            try
            {
                DataBase db = new DataBase();
                string qry =
                    "SELECT SUM((size*8)/1024) as DBSize FROM sys.master_files WHERE DB_NAME(database_id) = '" + QuoteSqlLiteral(dbName) + "' AND type = 0";
                using (IDbConnection dbConnection = db.GetConnection())
                {
                    scalar = db.ExecuteScalar(dbConnection, CommandType.Text, qry);
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return (scalar == null || scalar == DBNull.Value) ? 0 : Double.Parse(scalar.ToString());
        }

        //--------------Get SQL Server Version string ---------------
        public string getSQLServerVersion()
        {
            object scalar = null;
            try
            {
                DataBase db = new DataBase();
                // Keeps only the first five characters of the product version, so 15.0.2000.5
                // becomes "15.0.".
                string qry =
                    "select left(cast(serverproperty('productversion') as varchar), 5)";

                using (IDbConnection dbConnection = db.GetConnection())
                {
                    scalar = db.ExecuteScalar(dbConnection, CommandType.Text, qry);
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return (scalar != null && scalar != DBNull.Value) ? scalar.ToString() : string.Empty;
        }

        //--------------Get SQL Server Edition string ---------------
        public string getSQLServerEdition()
        {
            object scalar = null;
            try
            {
                DataBase db = new DataBase();
                string qry =
                    "select serverproperty('edition')";

                using (IDbConnection dbConnection = db.GetConnection())
                {
                    scalar = db.ExecuteScalar(dbConnection, CommandType.Text, qry);
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return (scalar != null && scalar != DBNull.Value) ? scalar.ToString() : string.Empty;
        }

        public string getDBCC_CheckDB(string dbName)
        {
            // PHYSICAL_ONLY limits the check to physical structures. The name goes in as an
            // escaped string literal.
            string dbccCmd = "DBCC CHECKDB ('" + QuoteSqlLiteral(dbName) + "') with Physical_only";
            //Execution completed. If DBCC printed error messages, content an error message.
            //Execution failed. Content an Error Message. This return is generally because of user not staisfying the requirements to excute the dbcc.
            return getDBCCStatus(dbccCmd);
        }

        public string getDBCC_FREEPROCCACHE(string dbName)
        {
            // USE switches the batch to the bracketed database before the DBCC command runs. The
            // DROPCLEANBUFFERS method below uses the same pattern.
            string dbccCmd = "USE " + QuoteSqlIdentifier(dbName) + " DBCC FREEPROCCACHE";
            return getDBCCStatus(dbccCmd);
        }


        public string getDBCC_DROPCLEANBUFFERS(string dbName)
        {
            string dbccCmd = "USE " + QuoteSqlIdentifier(dbName) + " DBCC DROPCLEANBUFFERS";
            return getDBCCStatus(dbccCmd);
        }


        //--------------Run DBCC command and get status string ---------------
        private string getDBCCStatus(string dbccCmd)
        {
            object status = null;
            try
            {
                DataBase db = new DataBase();

                using (IDbConnection dbConnection = db.GetConnection())
                {
                    // Casts the connection to SqlConnection so a SqlCommand can run the raw text.
                    // If the cast fails, the catch below turns that into the returned message.
                    SqlCommand cmd = new SqlCommand(dbccCmd, (SqlConnection)dbConnection);
                    SqlParameter returnValue = new SqlParameter();
                    returnValue.Direction = ParameterDirection.ReturnValue;
                    cmd.Parameters.Add(returnValue);
                    int i = cmd.ExecuteNonQuery();

                    // ExecuteNonQuery returns -1 for statements that affect no rows, such as DBCC,
                    // so -1 is reported as success. Any row count gives the error text.
                    if (i == -1)
                    {
                        return "Execution successfully completed";
                    }
                    else
                    {
                        status = "Execution error..!";
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are not thrown. The exception message becomes the return value, so
                // callers always receive a string.
                status = ex.Message;
            }
            return (status != null) ? status.ToString() : string.Empty;
        }

        /// <summary>
        /// Get the Scheduler status to show in monitor class.
        /// </summary>
        /// <returns></returns>
        /// This function is used to get the Scheduler status to show in monitor class.
        public string getScheduleStatus(string strApp)
        {
            object scalar = null;
            try
            {
                DataBase db = new DataBase();
                // Reads the status column of the ScheduleMast row whose id equals strApp. If no
                // row matches, the method returns an empty string.
                string qry = "SELECT status FROM ScheduleMast WHERE ScheduleMastId='" + QuoteSqlLiteral(strApp) + "'";

                using (IDbConnection dbConnection = db.GetConnection())
                {
                    scalar = db.ExecuteScalar(dbConnection, CommandType.Text, qry);
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return (scalar != null && scalar != DBNull.Value) ? scalar.ToString() : string.Empty;
        }


        /// <summary>
        /// Get the LastScheduleRunDt to show in monitor class.
        /// </summary>
        /// <returns></returns>
        /// This function is used to get the LastScheduleRunDt to show in monitor class.
        public string getLastScheduleRunDt(string strApp)
        {
            object scalar = null;
            try
            {
                DataBase db = new DataBase();
                // Reads LastExDt from the SMSMast row matched on SMSMastId. No row or a NULL value
                // gives an empty string.
                string qry = "SELECT LastExDt FROM SMSMast WHERE SMSMastId='" + QuoteSqlLiteral(strApp) + "'";

                using (IDbConnection dbConnection = db.GetConnection())
                {
                    scalar = db.ExecuteScalar(dbConnection, CommandType.Text, qry);
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return (scalar != null && scalar != DBNull.Value) ? scalar.ToString() : string.Empty;
        }

        //Function to get the table checksum
        public decimal getCheckSumOfTable(string tableName)
        {
            // The name is sent as a parameter and rebuilt server-side. PARSENAME splits it into up
            // to three dot-separated parts, and QUOTENAME brackets each part. For example,
            // dbo.Orders yields FROM [dbo].[Orders], and db..T keeps the empty schema as [db]..[T]
            // through the CASE. If the last part is NULL, @sql becomes NULL, and RAISERROR at
            // severity 16 raises a SqlException from ExecuteScalar.
            string qry =
                "DECLARE @sql nvarchar(max); " +
                "SET @sql = N'SELECT CHECKSUM_AGG(BINARY_CHECKSUM(*)) FROM ' + " +
                "ISNULL(QUOTENAME(PARSENAME(@tableName, 3)) + N'.', N'') + " +
                "ISNULL(QUOTENAME(PARSENAME(@tableName, 2)) + N'.', CASE WHEN PARSENAME(@tableName, 3) IS NULL THEN N'' ELSE N'.' END) + " +
                "QUOTENAME(PARSENAME(@tableName, 1)); " +
                "IF @sql IS NULL RAISERROR(N'Invalid object name.', 16, 1); " +
                "ELSE EXEC sp_executesql @sql;";

            object scalar;
            DataBase db = new DataBase();
            using (IDbConnection dbConnection = db.GetConnection())
            {
                SqlCommand cmd = new SqlCommand(qry, (SqlConnection)dbConnection);
                // A null table name becomes DBNull, which leads to the RAISERROR branch above.
                cmd.Parameters.Add("@tableName", SqlDbType.NVarChar, 776).Value = (object)tableName ?? DBNull.Value;
                scalar = cmd.ExecuteScalar();
            }
            // CHECKSUM_AGG over an empty table returns NULL, which maps to 0.
            return (scalar == null || scalar == DBNull.Value) ? 0 : decimal.Parse(scalar.ToString());
        }


        public DataSet getDbRestoreStatus(string strDB)
        {
            DataSet dsStatus = new DataSet();
            try
            {
                DataBase db = new DataBase();
                // restore_type 'D' is labelled FULL and every other type TRAN. Rows are ordered
                // newest restore first.
                string qry = " select destination_database_name, Restore_date, case restore_type when 'D' then 'FULL' else 'TRAN' end as RestoreType, recovery" +

                            " from " +
                            " msdb.dbo.restorehistory " +
                            " where destination_database_name = '" + QuoteSqlLiteral(strDB) + "' order by restore_date desc ";

                using (IDbConnection dbConnection = db.GetConnection())
                {
                    dsStatus = db.ExecuteDataset(dbConnection, CommandType.Text, qry);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dsStatus;
        }

        public string getLastSyncDate(string filterCondtion)
        {
            object scalar;
            DataBase db = new DataBase();
            // The filter text is appended verbatim after "and", so it must be a complete boolean
            // SQL expression. MAX over no rows gives NULL, which returns an empty string.
            string qry = "select max(tdt) from syncmast where r=0  and t=0  and " + filterCondtion;
            using (IDbConnection dbConnection = db.GetConnection())
            {
                scalar = db.ExecuteScalar(dbConnection, CommandType.Text, qry);
            }
            return (scalar == DBNull.Value || scalar == null) ? string.Empty : scalar.ToString();
        }

        /// <summary>
        /// Runs the caller's query and returns the first column of its first row as text, or an
        /// empty string. getPrevDisplayId has the same body.
        /// </summary>
        public static string getNextDisplayId(string strCmdString)
        {
            object scalar;
            DataBase db = new DataBase();
            using (IDbConnection dbConnection = db.GetConnection())
            {
                scalar = db.ExecuteScalar(dbConnection, CommandType.Text, strCmdString);
            }
            return (scalar == DBNull.Value || scalar == null) ? string.Empty : scalar.ToString();
        }

        public static string getPrevDisplayId(string strCmdString)
        {
            object scalar;
            DataBase db = new DataBase();
            using (IDbConnection dbConnection = db.GetConnection())
            {
                scalar = db.ExecuteScalar(dbConnection, CommandType.Text, strCmdString);
            }
            return (scalar == DBNull.Value || scalar == null) ? string.Empty : scalar.ToString();
        }
        public bool updateMACAddressListToCompany(string strMACAddress)
        {
            try
            {
                // The UPDATE has no WHERE clause, so ",<mac>" is appended to AuthorisedPC in every
                // COMPANY row. Any exception is swallowed and reported as false.
                string strCmd = "UPDATE COMPANY SET AuthorisedPC=AuthorisedPC +','+'" + QuoteSqlLiteral(strMACAddress) + "'";
                DataBase db = new DataBase();
                using (IDbConnection dbConnection = db.GetConnection())
                {
                    db.ExecuteNonQuery(dbConnection, CommandType.Text, strCmd);
                }
                return (true);
            }
            catch
            {
                return (false);
            }
        }
        public static bool updateDataSendFilePath(string strfilePath)
        {
            try
            {
                // Writes the same escaped path into both charValue and AnyValue of one ConfigMast
                // row. getDataSendFilePath reads charValue back from that row.
                string strCmd = "UPDATE configmast SET charValue='" + QuoteSqlLiteral(strfilePath) + "', AnyValue = '" + QuoteSqlLiteral(strfilePath) + "' where configmastid = '#CM763'";
                DataBase db = new DataBase();
                using (IDbConnection dbConnection = db.GetConnection())
                {
                    db.ExecuteNonQuery(dbConnection, CommandType.Text, strCmd);
                }
                return (true);
            }
            catch
            {
                return (false);
            }
        }
        public static string getDataSendFilePath()
        {
            string qry = "Select charValue from ConfigMast where configmastid = '#CM763'";
            object val;
            DataBase db = new DataBase();
            using (IDbConnection dbConnection = db.GetConnection())
            {
                val = db.ExecuteScalar(dbConnection, CommandType.Text, qry);
            }
            return (val != null && val != DBNull.Value) ? val.ToString() : string.Empty;
        }
        /// <summary>
        /// Returns an empty string for a null host or one that does not answer the ping. It throws
        /// when DNS gives no addresses or when SendARP returns non-zero. Each IPv4 address
        /// overwrites the result, so the last one wins.
        /// </summary>
        public static string GetMAC_AddressByHostName(string strHostName)
        {
            string MACHexAddress = string.Empty;
            if (strHostName != null)
            {
                if (!IsHostAccessible(strHostName))
                    return MACHexAddress;
                IPHostEntry hostEntry = Dns.GetHostEntry(strHostName);
                if (hostEntry.AddressList.Length == 0)
                    throw new Exception("Host Entry null [MAC Addess]");

                Byte[] mac_Add = new Byte[6];
                UInt32 macAddLen = (uint)mac_Add.Length;
                for (int i = 0; i < hostEntry.AddressList.Length; i++)
                {
                    if (hostEntry.AddressList[i].AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        // The Address property gives the IPv4 address as an integer, which is cast
                        // to int for SendARP. Source 0 lets the system pick the interface.
                        int retval = SendARP((int)hostEntry.AddressList[i].Address, 0, mac_Add, ref macAddLen);
                        if (retval != 0)
                        {
                            throw new Exception("MAC Address Error - null");
                        }
                        StringBuilder macAdd = new StringBuilder();
                        for (int j = 0; j < mac_Add.Length; j++)
                        {
                            // Each byte becomes two lowercase hex digits before uppercasing, so
                            // six bytes give twelve characters without separators, such as
                            // 001A2B3C4D5E.
                            macAdd.AppendFormat("{0:x2}", mac_Add[j]);
                        }
                        MACHexAddress = macAdd.ToString().ToUpper();
                    }
                }
            }
            return MACHexAddress;
        }

        /// <summary>
        /// List variant: SendARP's return value is not checked. An empty address list shows a
        /// message box instead of throwing, and then the loop does not run. Each IPv4 address adds
        /// ",XXXXXXXXXXXX", so two addresses end as "AAAA...,BBBB..." after the leading comma is
        /// removed.
        /// </summary>
        public static string GetMAC_AddressListByHostName(string strHostName)
        {
            string MACHexAddress = string.Empty;
            if (strHostName != null)
            {
                if (!IsHostAccessible(strHostName))
                    return MACHexAddress;
                IPHostEntry hostEntry = Dns.GetHostEntry(strHostName);
                if (hostEntry.AddressList.Length == 0)
                    MessageBox.Show("Host Entry null [MAC Addess]", "SmartBank");

                Byte[] mac_Add = new Byte[6];
                UInt32 macAddLen = (uint)mac_Add.Length;
                for (int i = 0; i < hostEntry.AddressList.Length; i++)
                {
                    if (hostEntry.AddressList[i].AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        SendARP((int)hostEntry.AddressList[i].Address, 0, mac_Add, ref macAddLen);
                        StringBuilder macAdd = new StringBuilder();
                        for (int j = 0; j < mac_Add.Length; j++)
                        {
                            macAdd.AppendFormat("{0:x2}", mac_Add[j]);
                        }
                        MACHexAddress = MACHexAddress + "," + macAdd.ToString().ToUpper();
                    }
                }
            }
            if (MACHexAddress.Length > 0)
                MACHexAddress = MACHexAddress.Substring(1);
            return MACHexAddress;
        }

        private static bool IsHostAccessible(string hostNameOrAddress)
        {            
            try {
                Ping oPing = new Ping();
                // Waits up to 1000 ms. Any non-success status returns false, while an exception
                // from Ping is replaced by a new exception naming the host and the config key to
                // check.
                PingReply reply = oPing.Send(hostNameOrAddress, 1000);
                return reply.Status == IPStatus.Success;
            }
            catch (Exception)
            {
                throw new Exception("Server Name : " + hostNameOrAddress + "\r\nPing request failed for getting MAC Address \r\nPlease check the ServerAppPath key value in config file");
            }
        }

        public static DataSet GetAuthorisedSettings(string sysName, string serverMACID)
        {
            DataSet ds = new DataSet();
            try
            {
                DataBase db = new DataBase();

                // Both the system name and the MAC id must match an AuthDevice row. The result can
                // hold zero or more rows.
                string strSql = " select AppPath, IsAuthDevice from AuthDevice " +
                                " where SysName = '" + QuoteSqlLiteral(sysName) + "' and MacId ='" + QuoteSqlLiteral(serverMACID) + "'";

                using (IDbConnection dbConnection = db.GetConnection())
                {
                    ds = db.ExecuteDataset(dbConnection, CommandType.Text, strSql);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ds;
        }

        public static bool ClearLastLogSysByUsername(string strUserName)
        {
            string strQry = " AppUserName='" + QuoteSqlLiteral(strUserName) + "' ";
            // A null or empty user name switches the condition to 1=1. The UPDATE then clears
            // LastLogSystem and stamps Edt with getdate() on every AppUser row, not one user.
            // Exceptions are swallowed and reported as false.
            if (string.IsNullOrEmpty(strUserName))
            {
                strQry = "1=1";
            }
            try
            {
                string strCmd = "UPDATE AppUser SET LastLogSystem='', Edt=getdate()  where " + strQry;
                DataBase db = new DataBase();
                using (IDbConnection dbConnection = db.GetConnection())
                {
                    db.ExecuteNonQuery(dbConnection, CommandType.Text, strCmd);
                }
                return (true);
            }
            catch
            {
                return (false);
            }
        }
    }
}

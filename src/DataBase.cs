/*
 * Wraps an Enterprise Library Database to run SQL text and stored procedures as non-queries,
 * scalars, readers, DataSets and bulk copies, and to save edited DataSets back table by table. The
 * constructors pick a configured connection key; when its data source starts with "cloud", a
 * connection string is fetched over HTTP, decrypted, cached in a static field, and written into
 * every connection CreateConnection builds. Most execution overloads funnel into the pair taking
 * an open connection or a transaction plus a DbCommand, and overloads taking a raw connection
 * string replace the instance's database first. Saving is two-step: prepareDsForUpdation stamps
 * rows and sets a "PrepareDSForUpdation" extended property, and the public UpdateDataset overloads
 * refuse a DataSet without it and remove it once used. TrackUpdate and the HO methods add BackLog,
 * DataForHO and DataPForHO rows holding XML snapshots of the DataSet inside the caller's
 * transaction.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.IO;
using Common;
using SmUtils;
using System.Security.Cryptography;
using System.Net;
using System.Text;
using System.Web;
using System.Windows.Forms;

#endregion

namespace DataAccess
{
    /// <summary>
    /// For executing stored procedure(s) Or SQL Command using the Enterprise Library.
    /// </summary>
    public sealed class DataBase
    {
        /// <summary>
        /// The Enterprise Library database behind every command, adapter and parameter helper here.
        /// Overloads that take a connection string replace it, so after such a call the instance
        /// keeps using the newly created database for all later calls too.
        /// </summary>
        private Database db;

        #region variabes
        /// <summary>
        /// Static, so one fetched cloud connection string is shared by every instance in the
        /// process. getCloudConFromServer returns it without contacting the server while it is
        /// non-empty, and CreateConnection writes it over the configured connection string unless
        /// usesGivenConString is true.
        /// </summary>
        private static string cloudConKey;
        /// <summary>
        /// True after CreateDataBase(provider, connectionString) and false after the parameterless
        /// CreateDataBase; the keyed CreateDataBase leaves it as it was. CreateConnection reads it
        /// to decide whether the cached cloud string replaces the connection string.
        /// </summary>
        private bool usesGivenConString;

        #endregion

        #region constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DataBase"/> class.
        /// </summary>
        public DataBase()
        {
            // For a cloud data source the database object is still created from the "DefaultDb"
            // configuration key, but CreateConnection later replaces its connection string with
            // cloudConKey. When the server answers with an empty body no database is created and
            // db stays null; for a non-cloud source the key comes from the shared DBConnectionInfo
            // instance.
            string cloudAppID, cloudPridalinCustID;
            // if the Db is a Cloud DB, manipulate the ConnectionString accordingly.
            if (isCloudClient(out cloudAppID, out cloudPridalinCustID))
            {
                // Served from the static cache when a string was already fetched, so only the
                // first instance in a process reaches the server.
                cloudConKey = getCloudConFromServer(cloudAppID, cloudPridalinCustID);
                if (!string.IsNullOrEmpty(cloudConKey))
                {
                    // The check is case-insensitive because of ToUpper: a body such as "Err:
                    // unknown customer" or "ERROR" counts as a server error rather than a
                    // connection string.
                    if (!cloudConKey.ToUpper().StartsWith("ERR"))
                        db = this.CreateDataBase("DefaultDb");
                    else
                    {
                        // Clearing the shared cache before throwing makes the next construction
                        // ask the server again instead of reusing the error text.
                        cloudConKey = string.Empty;
                        throw new Exception(cloudConKey);
                    }
                }
            }
            else
                db = this.CreateDataBase(Common.DBConnectionInfo.Instance.KeyName);
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="DataBase"/> class.
        /// </summary>
        /// <param name="connectionKey">The key of the connection string in the configuration.</param>
        public DataBase(string connectionKey)
        {
            // Same cloud handling as the parameterless constructor, but the cloud test reads the
            // given configuration key, so any key whose data source starts with "cloud" routes
            // through the fetched string; a non-cloud key is used directly.
            string cloudAppID, cloudPridalinCustID;
            // if the Db is a Cloud DB, manipulate the ConnectionString accordingly.
            if (isCloudClient(out cloudAppID, out cloudPridalinCustID, connectionKey))
            {
                cloudConKey = getCloudConFromServer(cloudAppID, cloudPridalinCustID);
                if (!string.IsNullOrEmpty(cloudConKey))
                {
                    if (!cloudConKey.ToUpper().StartsWith("ERR"))
                        db = this.CreateDataBase("defaultDb");
                    else
                    {
                        cloudConKey = string.Empty;
                        throw new Exception(cloudConKey);
                    }
                }
            }
            else
                db = this.CreateDataBase(connectionKey);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataBase"/> class.
        /// </summary>
        /// <param name="provider">The provider.</param>
        /// <param name="connectionString">The connection string.</param>
        public DataBase(string provider, string connectionString)
        {
            // The pair is written into the executable's configuration file under a per-user
            // temporary key by AddConnectionKey before the database is created, so this
            // constructor touches the file system.
            this.db = this.CreateDataBase(provider, connectionString);
        }

        #endregion

        // Methods for Cloud Software.
        #region cloudSoftware

        /// <summary>
        /// Checks whether the default connection points to a cloud data source.
        /// </summary>
        /// <returns></returns>
        public static bool isCloudClient(out string cloudAppID, out string cloudPridalinCustID)
        {
            // The key "DefaultDB" is fixed here; callers needing another key use the
            // three-argument overload.
            return isCloudClient(out cloudAppID, out cloudPridalinCustID, "DefaultDB");
        }
        /// <summary>
        /// Checks whether the given connection points to a cloud data source.
        /// </summary>
        /// <returns></returns>
        public static bool isCloudClient(out string cloudAppID, out string cloudPridalinCustID, string connKey)
        {
            // Both outputs start empty so they stay empty for a non-cloud source and for a cloud
            // source with fewer than three path segments.
            cloudAppID = string.Empty;
            cloudPridalinCustID = string.Empty;


            // The SqlConnection is never opened; it serves only to parse the configured string and
            // expose DataSource. A key missing from the configuration makes the indexer return
            // null, so reading ConnectionString from it throws NullReferenceException.
            System.Data.SqlClient.SqlConnection sqCn = new SqlConnection();
            sqCn.ConnectionString = ConfigurationManager.ConnectionStrings[connKey].ConnectionString;

            // The match is a case-insensitive prefix, so "Cloud\..." and "CLOUD/..." both qualify.
            if (sqCn.DataSource.ToLower().StartsWith("cloud"))
            {
                // Both slash kinds separate segments: a data source "Cloud\App7/Cust42" splits
                // into "Cloud", "App7", "Cust42", giving the application id from index 1 and the
                // customer id from index 2.
                string[] serverSplit = sqCn.DataSource.Split(new char[2] { '\\', '/' });
                // A cloud source with too few segments still returns true, leaving both ids empty
                // for the server request.
                if (serverSplit.Length >= 3)
                {
                    cloudAppID = serverSplit[1];
                    cloudPridalinCustID = serverSplit[2];
                }

                return true;
            }

            return false;
        }


        /// <summary>
        /// Connect to Cloud Server to Fetch Connection String.
        /// </summary>
        public static string getCloudConFromServer(string strSoftwareID, string strPridalinCustID)
        {
            // Uses the cache when present; pass isFreshRead true to force a new request.
            return getCloudConFromServer(strSoftwareID, strPridalinCustID, false);
        }
        public static string getCloudConFromServer(string strSoftwareID, string strPridalinCustID, bool isFreshRead)
        {

            string cloudConNString = string.Empty;


            // The request is skipped whenever a cached string exists, unless a fresh read is
            // forced; a fresh read replaces the cache only when the answer is not an error.
            if (string.IsNullOrEmpty(cloudConKey) || isFreshRead)
            {
                string strSysName = Environment.MachineName;
                string path = Application.ExecutablePath;
                // When the executable runs from a UNC path the host sent to the server is the
                // share host rather than the local machine: "\\FileSrv\Apps\app.exe" splits into
                // "", "", "FileSrv", "Apps", "app.exe", so index 2 is "FileSrv".
                if (path.StartsWith("\\"))
                {
                    string[] split = path.Split(new char[] { '\\' });
                    strSysName = split[2].ToString();
                }
                // The MAC address is looked up for whichever host name was chosen above, so a UNC
                // launch reports the share host's address.
                string strMacId = DALHelper.GetMAC_AddressByHostName(strSysName);
                //Constrct URL
                string _GetConStringUrl = "http://connauth.example/Auth/GetConStringByCondi/?";
                // Every value is URL-encoded so spaces, ampersands or backslashes in the path or
                // names cannot break the query string.
                string strUrlParams = string.Format("PridalinCustId={0}&SoftwareId={1}&MacID={2}&SysName={3}&AppPath={4}",
                 HttpUtility.UrlEncode(strPridalinCustID), HttpUtility.UrlEncode(strSoftwareID),
                  HttpUtility.UrlEncode(strMacId), HttpUtility.UrlEncode(strSysName), HttpUtility.UrlEncode(Application.StartupPath));


                _GetConStringUrl += strUrlParams;

                //Fetch Cloud Connection String.
                WebRequest req = WebRequest.Create(_GetConStringUrl);
                // A synchronous GET; network and HTTP errors surface as WebException from
                // GetResponse and propagate to the constructor.
                WebResponse resp = req.GetResponse();
                StreamReader sr = new StreamReader(resp.GetResponseStream());
                // The whole body is read as one string, which is either an error text or Base64
                // ciphertext.
                cloudConNString = sr.ReadToEnd();
                resp.Close();

                if (!string.IsNullOrEmpty(cloudConNString))
                {
                    // Error answers are returned unchanged and are not cached, so the constructors
                    // can recognise the "ERR" prefix.
                    if (!cloudConNString.ToUpper().StartsWith("ERR"))
                    {
                        cloudConNString = cloudConNString.ToString();

                        // Decrypt expects Base64 text; a body that is neither an error nor valid
                        // Base64 makes it throw.
                        cloudConNString = Decrypt(cloudConNString, "SHARED_SECRET_PLACEHOLDER");
                        // The plaintext may carry a location id after a literal "{split}":
                        // "Server=s;Database=d{split}L01" yields the connection part
                        // "Server=s;Database=d" and "L01"; without the marker the array has one
                        // element.
                        string[] strConn = cloudConNString.Split(new String[] { "{split}" }, StringSplitOptions.None);

                        // Only the connection part is cached and returned.
                        cloudConKey = strConn[0];

                        if (strConn.Length > 1)
                        {
                            // The optional second part is written into the global user info, so a
                            // fetch changes application-wide state besides the cache.
                            Common.Settings.userInfo.cloudLocID = strConn[1];
                        }
                        cloudConNString = strConn[0];
                    }
                    else
                    {
                        cloudConNString = cloudConNString;
                    }

                }


            }
            else
            {
                // Cached path: no network call, and the location id set during the earlier fetch
                // is left as it is.
                cloudConNString = cloudConKey;

            }

            return cloudConNString;
        }

        //Decrypt Message.

        static byte[] _salt = Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");

        /// <summary>
        /// Derives the AES key and IV from the shared secret and _salt with PBKDF2
        /// (Rfc2898DeriveBytes), then decrypts the Base64 input and reads it as text. Whoever
        /// encrypts must use the same secret and salt, otherwise the padding check fails with
        /// CryptographicException.
        /// </summary>
        private static string Decrypt(string cipherText, string sharedSecret)
        {

            RijndaelManaged aesAlg = null;
            string plaintext = null;
            try
            {
                // generate the key from the shared secret and the salt
                Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(sharedSecret, _salt);
                // RijndaelManaged defaults to a 256-bit key, 128-bit block, CBC mode and PKCS7
                // padding, which together fix the byte counts taken below.
                aesAlg = new RijndaelManaged();
                // The derived byte stream is consumed in order: the first 32 bytes (256 / 8)
                // become the key and the next 16 (128 / 8) the IV, so swapping these two lines
                // would change both values.
                aesAlg.Key = key.GetBytes(aesAlg.KeySize / 8);
                aesAlg.IV = key.GetBytes(aesAlg.BlockSize / 8);
                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                // Throws FormatException for text that is not Base64; the finally block still runs
                // and clears the algorithm object.
                byte[] byteText = Convert.FromBase64String(cipherText);

                // Create the streams used for decryption.
                using (MemoryStream msDecrypt = new MemoryStream(byteText))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        // The decrypted bytes are decoded by StreamReader, which detects a
                        // byte-order mark and otherwise assumes UTF-8.
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                            plaintext = srDecrypt.ReadToEnd();
                    }
                }
            }
            finally
            {
                // Clear the RijndaelManaged object.
                if (aesAlg != null)
                    aesAlg.Clear();
            }

            // Holds null only if reading was skipped by an exception, in which case the exception
            // propagates instead of this return.
            return plaintext;
        }

        #endregion

        #region ExecuteNonQuery methods

        /// <summary>
        /// Executes a Command.
        /// </summary>
        /// <param name="commandType">An enumeration that specifies how a command string is interpreted by the provider. </param>
        /// <param name="commandText">The command string: the name of a stored procedure, a TableDirect string, or a command string that contains embedded input and output parameter declarations.</param>
        internal int ExecuteNonQuery(string connectionString, CommandType commandType, string commandText)
        {
            // The connection-string overloads build a database through AddConnectionKey, which
            // saves the string into the configuration file, and assign it to db, so every later
            // call on this instance also targets that database.
            if (connectionString == null || connectionString.Length == 0) throw new ArgumentNullException("connectionString");

            db = CreateDataBase(getDefaultProviderName(), connectionString);

            // GetConnection opens the connection; the using block disposes it once the command
            // returns.
            using (IDbConnection con = GetConnection())
            {
                return ExecuteNonQuery(con, commandType, commandText);
            }
        }

        /// <summary>
        /// Executes the stored procedure.
        /// </summary>
        /// <param name="spName">Name of the stored procedure.</param>
        internal int ExecuteNonQuery(string connectionString, string spName)
        {
            if (connectionString == null || connectionString.Length == 0) throw new ArgumentNullException("connectionString");
            // Stored-procedure shortcut: the command type is fixed to StoredProcedure before
            // delegating.
            if (spName == null || spName.Length == 0) throw new ArgumentNullException("spName");

            return this.ExecuteNonQuery(connectionString, CommandType.StoredProcedure, spName);
        }

        /// <summary>
        /// Executes a Command (that returns no resultset) against a database.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="commandType">Type of the command.</param>
        /// <param name="commandText">The command text.</param>
        /// <returns>The number of rows affected.</returns>
        public int ExecuteNonQuery(IDbConnection connection, CommandType commandType, string commandText)
        {
            // Unlike the other connection overloads, this one also rejects a connection whose
            // connection string is empty.
            if (connection == null || connection.ConnectionString.Length == 0) throw new ArgumentNullException("connection");

            DbCommand dbCommand = null;

            // Only StoredProcedure gets a procedure command; Text and TableDirect both take the
            // SQL-string path, and the type passed in is then assigned to the command.
            if (commandType == CommandType.StoredProcedure)
            {
                dbCommand = this.getStoredProcCommand(commandText);


            }
            else
            {
                dbCommand = this.getSqlStringCommand(commandText);

            }

            if (dbCommand != null)
            {
                dbCommand.CommandType = commandType;
                // Replaces the 100000 set by the command helpers with a larger timeout for this
                // path.
                dbCommand.CommandTimeout = 5000000;
                // Delegates to the connection-and-command overload, which opens the connection if
                // it is closed and leaves it open afterwards.
                return this.ExecuteNonQuery(connection, dbCommand);
            }
            else
                return 0;
        }

        /// <summary>
        /// Executes a Command(that returns no resultset and takes no parameters) against the source.
        /// </summary>
        /// <param name="spName">Name of the stored procedure.</param>
        internal int ExecuteNonQuery(IDbConnection connection, string spName)
        {
            if (connection == null) throw new ArgumentNullException("connection");
            if (spName == null || spName.Length == 0) throw new ArgumentNullException("spName");

            return this.ExecuteNonQuery(connection, CommandType.StoredProcedure, spName);
        }

        /// <summary>
        /// Executes the non query.
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        /// <param name="commandType">Type of the command.</param>
        /// <param name="commandText">The command text.</param>
        /// <returns></returns>
        public int ExecuteNonQuery(IDbTransaction transaction, CommandType commandType, string commandText)
        {
            if (transaction == null) throw new ArgumentNullException("transaction");
            // A transaction whose Connection is null has already been committed or rolled back
            // under ADO.NET, so it is rejected here rather than failing inside the provider.
            if (transaction == null || transaction.Connection == null) throw new ArgumentException("The transaction was rollbacked or commited, please provide an open transaction.", "transaction");

            DbCommand dbCommand = null;

            if (commandType == CommandType.StoredProcedure)
            {
                dbCommand = this.getStoredProcCommand(commandText);


            }
            else
            {
                dbCommand = this.getSqlStringCommand(commandText);

            }

            if (dbCommand != null)
            {
                dbCommand.CommandType = commandType;
                dbCommand.CommandTimeout = 5000000;
                // Runs through the Enterprise Library database, which binds the command to the
                // transaction's connection.
                return this.ExecuteNonQuery(transaction, dbCommand);
            }
            else
                return 0;
        }

        /// <summary>
        /// Executes a Command (that returns no resultset and takes no parameters) against a database.
        /// </summary>
        /// <param name="spName">Name of the stored procedure.</param>
        internal int ExecuteNonQuery(IDbTransaction transaction, string spName)
        {
            if (transaction == null) throw new ArgumentNullException("transaction");
            if (transaction == null || transaction.Connection == null) throw new ArgumentException("The transaction was rollbacked or commited, please provide an open transaction.", "transaction");
            if (spName == null || spName.Length == 0) throw new ArgumentNullException("spName");

            return this.ExecuteNonQuery(transaction, CommandType.StoredProcedure, spName);
        }

        /// <summary>
        /// Executes the non query.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <returns></returns>
        public int ExecuteNonQuery(DbCommand command)
        {
            // Owns its connection: a new one from CreateConnection, so the cloud string applies,
            // is opened and disposed around the single command.
            using (IDbConnection conn = CreateConnection())
            {
                conn.Open();
                return this.ExecuteNonQuery(conn, command);
            }
        }

        /// <summary>
        /// Executes the non query.
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        /// <param name="command">The command.</param>
        /// <returns></returns>
        public int ExecuteNonQuery(IDbTransaction transaction, DbCommand command)
        {
            if (transaction == null) throw new ArgumentNullException("transaction");

            // The cast requires the transaction to be a DbTransaction from the same provider as
            // db.
            return db.ExecuteNonQuery(command, (DbTransaction)transaction);
        }

        /// <summary>
        /// Executes the non query.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="command">The command.</param>
        /// <returns></returns>
        public int ExecuteNonQuery(IDbConnection connection, DbCommand command)
        {
            if (connection == null) throw new ArgumentNullException("connection");
            // A closed connection is opened here but not closed again; whoever passed the
            // connection owns it.
            if (connection.State == ConnectionState.Closed)
            {
                connection.Open();
            }
            try
            {
                // The cast requires a provider connection derived from DbConnection, and no
                // transaction is attached to the command.
                command.Connection = (DbConnection)connection;
                return command.ExecuteNonQuery();
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion

        #region ExecuteDataset methods

        /// <summary>
        /// Executes the dataset.
        /// </summary>
        /// <param name="commandType">Type of the command.</param>
        /// <param name="commandText">The command text.</param>
        /// <returns></returns>
        public DataSet ExecuteDataset(string connectionString, CommandType commandType, string commandText)
        {
            // Like the other connection-string overloads, this replaces db before running.
            if (connectionString == null || connectionString.Length == 0) throw new ArgumentNullException("connectionString");

            db = CreateDataBase(getDefaultProviderName(), connectionString);

            using (IDbConnection con = GetConnection())
            {
                return ExecuteDataset(con, commandType, commandText);
            }
        }

        /// <summary>
        /// Executes the dataset.
        /// </summary>
        /// <param name="spName">Name of the sp.</param>
        /// <returns></returns>
        internal DataSet ExecuteDataset(string connectionString, string spName)
        {
            if (connectionString == null || connectionString.Length == 0) throw new ArgumentNullException("connectionString");
            if (spName == null || spName.Length == 0) throw new ArgumentNullException("spName");

            return this.ExecuteDataset(connectionString, CommandType.StoredProcedure, spName);
        }

        /// <summary>
        /// Executes the results of a query as a <see cref="DataSet"/>.
        /// </summary>
        /// <param name="commandType">Type of the command.</param>
        /// <param name="commandText">The command text.</param>
        /// <returns></returns>
        public DataSet ExecuteDataset(IDbConnection connection, CommandType commandType, string commandText)
        {
            if (connection == null) throw new ArgumentNullException("connection");


            bool isClosed = false;
            // Returned empty when no command could be built.
            DataSet returnDS = new DataSet();
            DbCommand dbCommand = null;

            if (commandType == CommandType.StoredProcedure)
            {
                dbCommand = this.getStoredProcCommand(commandText);


            }
            else
            {
                dbCommand = this.getSqlStringCommand(commandText);

            }

            if (dbCommand != null)
            {
                dbCommand.CommandTimeout = 5000000;
                dbCommand.CommandType = commandType;

                // Fills through the connection overload, which opens a closed connection and
                // leaves it open.
                returnDS = this.ExecuteDataset(connection, dbCommand);
            }
            if (isClosed) connection.Close();
            return returnDS;
        }

        /// <summary>
        /// Executes the dataset.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="spName">Name of the sp.</param>
        /// <returns></returns>
        internal DataSet ExecuteDataset(IDbConnection connection, string spName)
        {
            if (connection == null) throw new ArgumentNullException("connection");
            if (spName == null || spName.Length == 0) throw new ArgumentNullException("spName");

            return this.ExecuteDataset(connection, CommandType.StoredProcedure, spName);
        }

        /// <summary>
        /// Executes the results of a query as a <see cref="DataSet"/>.
        /// </summary>
        /// <param name="commandType">Type of the command.</param>
        /// <param name="commandText">The command text.</param>
        /// <returns></returns>
        public DataSet ExecuteDataset(IDbTransaction transaction, CommandType commandType, string commandText)
        {
            if (transaction == null) throw new ArgumentNullException("transaction");
            if (transaction == null || transaction.Connection == null) throw new ArgumentException("The transaction was rollbacked or commited, please provide an open transaction.", "transaction");


            DataSet returnDS = new DataSet();
            DbCommand dbCommand = null;

            if (commandType == CommandType.StoredProcedure)
            {
                dbCommand = this.getStoredProcCommand(commandText);


            }
            else
            {
                dbCommand = this.getSqlStringCommand(commandText);

            }

            if (dbCommand != null)
            {
                dbCommand.CommandType = commandType;
                dbCommand.CommandTimeout = 5000000;
                returnDS = this.ExecuteDataset(transaction, dbCommand);

            }

            return returnDS;
        }

        /// <summary>
        /// Executes the results of a query as a <see cref="DataSet"/>.
        /// </summary>
        /// <param name="spName">Name of the sp.</param>
        /// <returns></returns>
        internal DataSet ExecuteDataset(IDbTransaction transaction, string spName)
        {

            if (transaction == null) throw new ArgumentNullException("transaction");
            if (transaction == null || transaction.Connection == null) throw new ArgumentException("The transaction was rollbacked or commited, please provide an open transaction.", "transaction");
            if (spName == null || spName.Length == 0) throw new ArgumentNullException("spName");

            return this.ExecuteDataset(transaction, CommandType.StoredProcedure, spName);
        }

        /// <summary>
        /// Executes the dataset.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <returns></returns>
        public DataSet ExecuteDataset(DbCommand command)
        {
            // The opened connection is disposed after the adapter has filled the DataSet, so the
            // result is detached from the database.
            using (IDbConnection conn = CreateConnection())
            {
                conn.Open();
                return this.ExecuteDataset(conn, command);
            }
        }

        /// <summary>
        /// Executes the dataset.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="command">The command.</param>
        /// <returns></returns>
        public DataSet ExecuteDataset(IDbConnection connection, DbCommand command)
        {
            DataSet returnDS;

            if (connection == null) throw new ArgumentException("connection");
            if (connection.State == ConnectionState.Closed)
            {
                connection.Open();
            }

            // The command is bound to the caller's connection without a transaction, so under
            // SqlClient this overload needs a connection with no pending transaction.
            command.Connection = (DbConnection)connection;
            returnDS = new DataSet();


            // The provider adapter names result sets "Table", "Table1", "Table2" and so on in the
            // new DataSet, one table per result set.
            DbDataAdapter dA = db.GetDataAdapter();
            dA.SelectCommand = command;
            dA.Fill(returnDS);
            return returnDS;
        }

        /// <summary>
        /// SqlBulkCopy the specified source reader.
        /// </summary>
        /// <param name="sourceReader">The source reader.</param>
        /// <param name="destiTableName">Name of the destiTableName.</param>
        public void SqlBulkCopy(IDataReader sourceReader, IDbConnection destinationCon, string destiTableName)
        {
            // The connection must be a SqlConnection; any other implementation fails the cast with
            // InvalidCastException.
            using (SqlBulkCopy sbc = new SqlBulkCopy((SqlConnection)destinationCon))
            {
                sbc.DestinationTableName = destiTableName;
                try
                {
                    // Reads the source reader to its end and writes the rows into
                    // DestinationTableName, matching columns by position because no column
                    // mappings are added.
                    sbc.WriteToServer(sourceReader);
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    // The reader is closed whether or not the copy succeeded, so callers cannot
                    // reuse it afterwards.
                    sourceReader.Close();
                }
            }
        }

        /// <summary>
        /// DataTable variant used by the DataSet overload; unlike the reader variant it leaves its
        /// source untouched.
        /// </summary>
        private void SqlBulkCopy(DataTable sourceTbl, IDbConnection destinationCon, string destiTableName)
        {
            using (SqlBulkCopy sbc = new SqlBulkCopy((SqlConnection)destinationCon))
            {
                sbc.DestinationTableName = destiTableName;
                try
                {
                    sbc.WriteToServer(sourceTbl);
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        public void SqlBulkCopy(DataSet sourceDS, IDbConnection destinationCon)
        {
            // Each table goes to a destination table with the same name, one after another and
            // without a transaction, so tables copied before a failure stay written.
            foreach (DataTable dt in sourceDS.Tables)
            {
                this.SqlBulkCopy(dt, destinationCon, dt.TableName);
            }

        }
        /// <summary>
        /// Executes the dataset.
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        /// <param name="command">The command.</param>
        /// <returns></returns>
        public DataSet ExecuteDataset(IDbTransaction transaction, DbCommand command)
        {
            // Only a non-null transaction that has already finished is rejected here; a null
            // transaction is passed on to the library call as it is.
            if (transaction != null && transaction.Connection == null) throw new ArgumentException("The transaction was rollbacked or commited, please provide an open transaction.", "transaction");

            return db.ExecuteDataSet(command, (DbTransaction)transaction);
        }

        /// <summary>
        /// Unlike ExecuteDataset, this path neither raises the timeout nor reassigns the command
        /// type, so the helper's choice stands: Text for any non-procedure type, TableDirect
        /// included.
        /// </summary>
        public DataTable ExecuteDatatable(IDbConnection connection, CommandType commandType, string commandText)
        {
            if (connection == null) throw new ArgumentNullException("connection");

            DataSet resultDS = new DataSet();
            DataTable resultTbl = new DataTable();
            DbCommand dbCommand = null;

            if (commandType == CommandType.StoredProcedure)
            {
                dbCommand = this.getStoredProcCommand(commandText);


            }
            else
            {
                dbCommand = this.getSqlStringCommand(commandText);

            }

            if (dbCommand != null)
            {
                resultTbl = this.ExecuteDatatable(connection, dbCommand);
            }
            return resultTbl;
        }

        /// <summary>
        /// Opens and disposes its own connection; the returned table stays usable because its rows
        /// are already loaded.
        /// </summary>
        public DataTable ExecuteDatatable(DbCommand command)
        {
            using (IDbConnection conn = CreateConnection())
            {
                conn.Open();
                return this.ExecuteDatatable(conn, command);
            }
        }

        public DataTable ExecuteDatatable(IDbConnection connection, DbCommand command)
        {

            if (connection == null) throw new ArgumentNullException("connection");

            DataSet resultDS = new DataSet();
            DataTable resultTbl = new DataTable();

            resultDS = this.ExecuteDataset(connection, command);
            // Returns the first result set; a query with no result set yields a new, empty,
            // unnamed DataTable rather than null.
            if (resultDS != null && resultDS.Tables.Count > 0)
            {
                resultTbl = resultDS.Tables[0];
            }
            return resultTbl;
        }

        public DataTable ExecuteDatatable(IDbTransaction transaction, DbCommand command)
        {
            // A null transaction is accepted here as well; only a finished one is rejected.
            if (transaction != null && transaction.Connection == null) throw new ArgumentNullException("transaction");

            DataSet resultDS = new DataSet();
            DataTable resultTbl = new DataTable();

            resultDS = this.ExecuteDataset(transaction, command);
            if (resultDS != null && resultDS.Tables.Count > 0)
            {
                resultTbl = resultDS.Tables[0];
            }
            return resultTbl;
        }

        #endregion

        #region ExecuteReader Methods

        /// <summary>
        /// Executes the reader.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="transaction">The transaction.</param>
        /// <param name="commandType">Type of the command.</param>
        /// <param name="commandText">The command text.</param>
        /// <returns></returns>
        private IDataReader ExecuteReader(IDbConnection connection, IDbTransaction transaction, CommandType commandType, string commandText)
        {

            // Shared body of the text-based reader overloads: it builds the command straight from
            // db, so these readers keep the library's default timeout instead of the 100000 set by
            // the command helpers.
            if (connection == null) throw new ArgumentNullException("connection");
            bool isClosed = false;
            try
            {
                DbCommand dbCommand = null;
                if (commandType == CommandType.StoredProcedure)
                {
                    dbCommand = db.GetStoredProcCommand(commandText);


                }
                else
                {
                    dbCommand = db.GetSqlStringCommand(commandText);

                }

                if (dbCommand != null)
                {
                    dbCommand.CommandType = commandType;
                    // Without a transaction the connection overload runs the command; with one,
                    // the transaction overload binds it to that transaction.
                    if (transaction == null)
                        return ExecuteReader(connection, dbCommand);
                    return ExecuteReader(transaction, dbCommand);
                }
            }
            catch
            {
                if (isClosed) connection.Close();

                throw;
            }
            // Reached only when no command could be built.
            return null;

        }

        /// <summary>
        /// Executes the datareader.
        /// </summary>
        /// <param name="commandType">Type of the command.</param>
        /// <param name="commandText">The command text.</param>
        /// <returns>A <see cref="IDataReader"/> object that is ready to read the results of the command.</returns>
        public IDataReader ExecuteReader(string connectionString, CommandType commandType, string commandText)
        {
            if (connectionString == null || connectionString.Length == 0) throw new ArgumentNullException("connectionString");

            // The connection opened here is disposed in the finally block even on success; the
            // command passed on to db.ExecuteReader is never attached to con, so disposing con
            // does not touch it.
            db = CreateDataBase(getDefaultProviderName(), connectionString);
            IDbConnection con = GetConnection();
            try
            {
                return this.ExecuteReader(con, null, commandType, commandText);
            }
            catch
            {
                // On failure the connection is closed before the exception is rethrown; the
                // finally block then disposes it.
                if (con != null) con.Close();
                throw;
            }
            finally
            {
                if (con != null) con.Dispose();
            }

        }

        /// <summary>
        /// Executes the datareader.
        /// </summary>
        /// <param name="spName">Name of the sp.</param>
        /// <returns>A <see cref="IDataReader"/> object that is ready to read the results of the command.</returns>
        public IDataReader ExecuteReader(string connectionString, string spName)
        {
            if (connectionString == null || connectionString.Length == 0) throw new ArgumentNullException("connectionString");
            if (spName == null || spName.Length == 0) throw new ArgumentNullException("spName");

            return this.ExecuteReader(connectionString, CommandType.StoredProcedure, spName);
        }

        /// <summary>
        /// Executes the datareader using the connection.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="commandType">Type of the command.</param>
        /// <param name="commandText">The command text.</param>
        /// <returns></returns>
        public IDataReader ExecuteReader(IDbConnection connection, CommandType commandType, string commandText)
        {
            //According to design connection reference and its life cycle managed by calling function.
            if (connection == null) throw new ArgumentNullException("connection");

            // Passing null as the transaction routes the shared body to the connection overload.
            return this.ExecuteReader(connection, null, commandType, commandText);
        }

        /// <summary>
        /// Executes the datareader using the transaction.
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        /// <param name="commandType">Type of the command.</param>
        /// <param name="commandText">The command text.</param>
        /// <returns>An <see cref="IDataReader"/> object that is ready to read the results of the command.</returns>
        public IDataReader ExecuteReader(IDbTransaction transaction, CommandType commandType, string commandText)
        {

            if (transaction == null) throw new ArgumentNullException("transaction");
            if (transaction == null || transaction.Connection == null) throw new ArgumentException("The transaction was rollbacked or commited, please provide an open transaction.", "transaction");

            // The transaction's own connection is used, so the reader sees the uncommitted work of
            // that transaction.
            return this.ExecuteReader(transaction.Connection, transaction, commandType, commandText);

        }

        /// <summary>
        /// Executes the datareader using the transaction.
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        /// <param name="spName">Name of the sp.</param>
        /// <returns>An <see cref="IDataReader"/> object that is ready to read the results of the command.</returns>
        public IDataReader ExecuteReader(IDbTransaction transaction, string spName)
        {
            if (transaction == null) throw new ArgumentNullException("transaction");
            if (transaction == null || transaction.Connection == null) throw new ArgumentException("The transaction was rollbacked or commited, please provide an open transaction.", "transaction");
            if (spName == null || spName.Length == 0) throw new ArgumentNullException("spName");

            return this.ExecuteReader(transaction, CommandType.StoredProcedure, spName);
        }

        /// <summary>
        /// Executes the datareader.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <returns>An <see cref="IDataReader"/> object that is ready to read the results of the command.</returns>
        public IDataReader ExecuteReader(IDbCommand command)
        {
            // The connection opened here is disposed on return; only its opening matters, because
            // the reader comes from db.ExecuteReader rather than from this connection.
            using (IDbConnection conn = CreateConnection())
            {
                conn.Open();
                return this.ExecuteReader(conn, command);
            }
        }

        /// <summary>
        /// Executes the datareader.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="command">The command.</param>
        /// <returns>An <see cref="IDataReader"/> object that is ready to read the results of the command.</returns>
        public IDataReader ExecuteReader(IDbConnection connection, IDbCommand command)
        {
            if (connection == null) throw new ArgumentNullException("connection");
            if (connection.State == ConnectionState.Closed)
            {
                connection.Open();
            }

            // The command is not attached to connection here; the reader runs on whatever
            // connection db.ExecuteReader supplies for it, and closing the returned reader is the
            // caller's duty.
            return db.ExecuteReader((DbCommand)command);
        }

        /// <summary>
        /// Executes the datareader.
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        /// <param name="command">The command.</param>
        /// <returns>An <see cref="IDataReader"/> object that is ready to read the results of the command.</returns>
        public IDataReader ExecuteReader(IDbTransaction transaction, IDbCommand command)
        {
            //test if the transaction isn't null, so we need to use the same connection.
            if (transaction == null) throw new ArgumentNullException("transaction");
            if (transaction == null || transaction.Connection == null) throw new ArgumentException("The transaction was rollbacked or commited, please provide an open transaction.", "transaction");

            // Binds the command to the transaction through the library, so the read takes part in
            // it.
            return db.ExecuteReader((DbCommand)command, (DbTransaction)transaction);
        }

        #endregion

        #region UpdateDataset Methodss

        /// <summary>
        /// Needs a DataSet that prepareDsForUpdation has marked; the mark is removed first, so each
        /// preparation allows one save. The update runs in a new transaction on c that is committed
        /// only if every table succeeds; an exception leaves the using block, and disposing the
        /// uncommitted transaction rolls it back.
        /// </summary>
        public void UpdateDataset(DataSet ds, EntryEnum entry, IDbConnection c, string factTableName, string factTableIdFieldName)
        {

            if (ds.ExtendedProperties.Contains("PrepareDSForUpdation"))
            {
                ds.ExtendedProperties.Remove("PrepareDSForUpdation");
                using (IDbTransaction t = c.BeginTransaction())
                {

                    UpdateDataset(ds, entry, c, t, factTableName, factTableIdFieldName);


                    t.Commit();
                }
            }
            else
            {
                // Thrown when the DataSet was not prepared or its mark was already consumed by an
                // earlier save.
                throw (new Exception("You never Call dataBase.prepareDsForUpdation method before updateDataSet."));
            }


        }


        /// <summary>
        /// Same marker rule, but the caller's transaction is used and not committed here; the
        /// caller commits or rolls back.
        /// </summary>
        public void UpdateDataset(DataSet ds, EntryEnum entry, IDbTransaction t, string factTableName, string factTableIdFieldName)
        {

            if (ds.ExtendedProperties.Contains("PrepareDSForUpdation"))
            {
                ds.ExtendedProperties.Remove("PrepareDSForUpdation");
                UpdateDataset(ds, entry, t.Connection, t, factTableName, factTableIdFieldName);
            }
            else
            {
                throw (new Exception("You never Call dataBase.prepareDsForUpdation method before updateDataSet."));
            }


        }

        /// <summary>
        /// Saves only the given table, on the transaction's connection; it still consumes the
        /// DataSet-wide mark, so a second call on the same DataSet throws.
        /// </summary>
        public void UpdateDataset(DataSet ds, EntryEnum entry, IDbTransaction t, DataTable dataTable)
        {

            if (ds.ExtendedProperties.Contains("PrepareDSForUpdation"))
            {
                ds.ExtendedProperties.Remove("PrepareDSForUpdation");
                UpdateDataset(ds, entry, t.Connection, t, dataTable);
            }
            else
            {
                throw (new Exception("You never Call dataBase.prepareDsForUpdation method before updateDataSet."));
            }


        }

        /// <summary>
        /// Saves one table's pending rows by pairing a SELECT over its writable columns with a
        /// provider command builder. The SELECT exists only to give the builder a schema: for
        /// columns ItemID, Name and read-only Total in table Item it reads "select ItemID,Name from
        /// Item". A table whose columns are all read-only or "cdt" leaves an empty list, and the
        /// Remove call then throws ArgumentOutOfRangeException.
        /// </summary>
        private void UpdateDataset(DataSet ds, EntryEnum entry, IDbConnection c, IDbTransaction t, DataTable tbl)
        {
            string commandText = "";
            foreach (DataColumn col in tbl.Columns)
            {
                if (col.ReadOnly || col.ColumnName.ToLower() == "cdt")
                {
                    //do nothing
                }
                else
                    commandText = commandText + col.ColumnName.ToString() + ",";
            }

            commandText = commandText.Remove(commandText.Length - 1, 1);
            commandText = "select " + commandText + " from " + tbl.TableName.ToString();


            // The provider branch is chosen from the runtime type name of c, lowercased:
            // "sqlconnection", "oracleconnection" or "oledbconnection"; a connection of any other
            // type passes through without saving anything.
            string cType = c.GetType().Name.ToLower();
            try
            {
                // A second connection is opened only so the command builder can query the schema
                // without disturbing c or its transaction; switching it to c's database makes the
                // schema match where the rows will be written.
                using (IDbConnection sqlCon = this.CreateConnection())
                {
                    sqlCon.Open();
                    sqlCon.ChangeDatabase(c.Database);

                    if (cType == "sqlconnection")
                    {
                        SqlDataAdapter da = new SqlDataAdapter(commandText, (SqlConnection)sqlCon);
                        da.TableMappings.Clear();
                        SqlCommandBuilder cb = new SqlCommandBuilder(da);


                        // The nested negation reduces to: overwrite when the DataSet has
                        // "UpdateDatasetOverwrite" set to true, or when entry is Create. A Modify
                        // without the flag keeps the builder's default optimistic concurrency, so
                        // an update of a row changed on the server affects zero rows and the
                        // adapter raises DBConcurrencyException.
                        if (!((!(ds.ExtendedProperties.ContainsKey("UpdateDatasetOverwrite")) || ((bool)ds.ExtendedProperties["UpdateDatasetOverwrite"] == false)) && entry != EntryEnum.Create))
                        {
                            // OverwriteChanges limits the generated WHERE clauses to the primary
                            // key, and SetAllValues makes UPDATE write every column rather than
                            // only the changed ones.
                            cb.ConflictOption = ConflictOption.OverwriteChanges;
                            cb.SetAllValues = true;
                        }



                        // Generated while SelectCommand still points at the schema connection,
                        // because the builder needs it to read key and column information.
                        da.InsertCommand = cb.GetInsertCommand();
                        da.UpdateCommand = cb.GetUpdateCommand();
                        da.DeleteCommand = cb.GetDeleteCommand();


                        // A batch size of 0 lets the adapter send as many statements per round
                        // trip as the server accepts.
                        da.UpdateBatchSize = 0;

                        // Batched updates require UpdatedRowSource None or OutputParameters, and
                        // None also stops the adapter from copying server values back into the
                        // rows.
                        da.InsertCommand.UpdatedRowSource = UpdateRowSource.None;
                        da.DeleteCommand.UpdatedRowSource = UpdateRowSource.None;
                        da.UpdateCommand.UpdatedRowSource = UpdateRowSource.None;

                        da.InsertCommand.CommandTimeout = 100000;
                        da.UpdateCommand.CommandTimeout = 100000;
                        da.DeleteCommand.CommandTimeout = 100000;

                        // Cleared so nothing left on the adapter refers to the schema connection
                        // that is about to be disposed.
                        da.SelectCommand = null;
                        // The generated commands are moved onto the caller's connection and
                        // transaction, so the actual writes join that transaction.
                        da.InsertCommand.Connection = (SqlConnection)c;
                        da.UpdateCommand.Connection = (SqlConnection)c;
                        da.DeleteCommand.Connection = (SqlConnection)c;

                        da.InsertCommand.Transaction = (SqlTransaction)t;
                        da.UpdateCommand.Transaction = (SqlTransaction)t;
                        da.DeleteCommand.Transaction = (SqlTransaction)t;


                        // Applies the inserts, updates and deletes for the rows of this table in
                        // ds; the adapter stops at the first failing row and throws.
                        da.Update(ds, tbl.TableName);


                    }
                    else
                    {
                        if (cType == "oracleconnection")
                        {

                            // The Oracle and OleDb branches only move the commands onto c and t;
                            // they keep the builder defaults for conflict handling, batching and
                            // timeouts.
                            System.Data.OracleClient.OracleDataAdapter da = new System.Data.OracleClient.OracleDataAdapter(commandText, (System.Data.OracleClient.OracleConnection)sqlCon);
                            da.TableMappings.Clear();
                            System.Data.OracleClient.OracleCommandBuilder cb = new System.Data.OracleClient.OracleCommandBuilder(da);

                            da.InsertCommand = cb.GetInsertCommand();
                            da.UpdateCommand = cb.GetUpdateCommand();
                            da.DeleteCommand = cb.GetDeleteCommand();

                            da.InsertCommand.Connection = (System.Data.OracleClient.OracleConnection)c;
                            da.UpdateCommand.Connection = (System.Data.OracleClient.OracleConnection)c;
                            da.DeleteCommand.Connection = (System.Data.OracleClient.OracleConnection)c;

                            da.InsertCommand.Transaction = (System.Data.OracleClient.OracleTransaction)t;
                            da.UpdateCommand.Transaction = (System.Data.OracleClient.OracleTransaction)t;
                            da.DeleteCommand.Transaction = (System.Data.OracleClient.OracleTransaction)t;



                            da.Update(ds, tbl.TableName);

                        }
                        else
                        {
                            if (cType == "oledbconnection")
                            {
                                System.Data.OleDb.OleDbDataAdapter da = new System.Data.OleDb.OleDbDataAdapter(commandText, (System.Data.OleDb.OleDbConnection)sqlCon);
                                da.TableMappings.Clear();
                                System.Data.OleDb.OleDbCommandBuilder cb = new System.Data.OleDb.OleDbCommandBuilder(da);

                                da.InsertCommand = cb.GetInsertCommand();
                                da.UpdateCommand = cb.GetUpdateCommand();
                                da.DeleteCommand = cb.GetDeleteCommand();

                                da.InsertCommand.Connection = (System.Data.OleDb.OleDbConnection)c;
                                da.UpdateCommand.Connection = (System.Data.OleDb.OleDbConnection)c;
                                da.DeleteCommand.Connection = (System.Data.OleDb.OleDbConnection)c;

                                da.InsertCommand.Transaction = (System.Data.OleDb.OleDbTransaction)t;
                                da.UpdateCommand.Transaction = (System.Data.OleDb.OleDbTransaction)t;
                                da.DeleteCommand.Transaction = (System.Data.OleDb.OleDbTransaction)t;


                                da.Update(ds, tbl.TableName);
                            }
                        }
                    }
                }


            }
            catch (Exception)
            {
                // On failure, rows whose R column equals 5, which fillRstateForDeleted appends for
                // deleted rows, are removed from the table through TableHelper before the
                // exception is rethrown.
                DataRow[] rs = tbl.Select("R=5");
                if (rs.Length > 0)
                {
                    TableHelper.deleteRows(rs);
                }
                throw;
            }

        }

        /// <summary>
        /// Works on a changes-only copy: GetChanges returns null when nothing is pending, and then
        /// the method returns without touching the database or dataDs.
        /// </summary>
        private void UpdateDataset(DataSet dataDs, EntryEnum entry, IDbConnection c, IDbTransaction t, string factTableName, string factTableIdFieldName)
        {
            if (dataDs != null)
            {
                DataSet ds = dataDs.GetChanges();
                if (ds == null)
                {
                    return;
                }



                try
                {
                    //if fact table is set, update it and then update all other,
                    // otherwise update in the order they appear
                    if (factTableName != string.Empty)
                    {
                        this.UpdateDataset(ds, entry, c, t, ds.Tables[factTableName]);
                    }

                    foreach (DataTable tabl in ds.Tables)
                    {
                        if (factTableName.ToLower() == tabl.TableName.ToLower())
                            continue;

                        this.UpdateDataset(ds, entry, c, t, tabl);
                    }




                }
                catch (Exception ex)
                {
                    // On failure the R=5 rows are deleted from the changes copy, and that copy
                    // travels inside the DALException to the caller.
                    this.rivertUpdateDs(ds);
                    throw new DALException(ex.Message, ex, ds);
                }
                // AcceptChanges runs on the original only after every table succeeded; a failure
                // leaves its pending changes intact so the save can be retried.
                dataDs.AcceptChanges();
            }
        }

        public void UpdateDataset(IDbCommand insertCommand, IDbCommand deleteCommand, IDbCommand updateCommand, DataSet dataSet, string tableName)
        {
            // Delegates to the library with caller-built commands; UpdateBehavior.Standard stops
            // at the first failing row.
            this.db.UpdateDataSet(dataSet, tableName, (DbCommand)insertCommand, (DbCommand)updateCommand, (DbCommand)deleteCommand, UpdateBehavior.Standard);
        }

        /// <summary>
        /// Forces overwrite semantics for one save: the flag makes UpdateDataset use key-only WHERE
        /// clauses and full-row updates, and a successful save removes the flag again.
        /// </summary>
        public void UpdateDatasetOverwrite(DataSet ds, EntryEnum entry, IDbTransaction t)
        {
            if (!ds.ExtendedProperties.ContainsKey("UpdateDatasetOverwrite"))
            {
                ds.ExtendedProperties.Add("UpdateDatasetOverwrite", true);
            }
            else
            {
                ds.ExtendedProperties["UpdateDatasetOverwrite"] = true;
            }

            this.UpdateDataset(ds, entry, t);
        }

        /// <summary>
        /// Every table is saved in DataSet order on the transaction's connection. For Create the
        /// overwrite flag is added if absent; the preparation mark is consumed before the save
        /// starts and the overwrite flag is removed after it succeeds, so the next save needs a new
        /// preparation.
        /// </summary>
        public void UpdateDataset(DataSet ds, EntryEnum entry, IDbTransaction t)
        {
            if (entry == EntryEnum.Create)
            {


                if (!ds.ExtendedProperties.ContainsKey("UpdateDatasetOverwrite"))
                {
                    ds.ExtendedProperties.Add("UpdateDatasetOverwrite", true);

                }

            }


            if (ds.ExtendedProperties.Contains("PrepareDSForUpdation"))
            {
                ds.ExtendedProperties.Remove("PrepareDSForUpdation");
                this.UpdateDataset(ds, entry, t.Connection, t, string.Empty, string.Empty);

                if (ds.ExtendedProperties.Contains("UpdateDatasetOverwrite"))
                {
                    ds.ExtendedProperties.Remove("UpdateDatasetOverwrite");

                }

            }
            else
            {
                throw (new Exception("You never Called dataBase.prepareDsForUpdation method before updateDataSet."));
            }
        }

        /// <summary>
        /// Unlike the public overloads this one neither checks nor consumes the preparation mark.
        /// </summary>
        private void UpdateDataset(DataSet ds, EntryEnum entry, IDbConnection c)
        {


            IDbTransaction t = c.BeginTransaction();

            UpdateDataset(ds, entry, c, t, string.Empty, string.Empty);


            t.Commit();

        }

        /// <summary>
        /// Runs the lock update in a new transaction on c and commits it.
        /// </summary>
        private void UpdateLockDataset(DataSet ds, string tableName, EntryEnum entry, IDbConnection c)
        {

            IDbTransaction t = c.BeginTransaction();

            UpdateLockDataset(ds, tableName, entry, c, t);


            t.Commit();

        }

        private void UpdateLockDataset(DataSet ds, string tableName, EntryEnum entry, IDbTransaction t)
        {
            UpdateLockDataset(ds, tableName, entry, t.Connection, t);
        }

        /// <summary>
        /// Builds and runs one parameterised UPDATE per non-deleted row of the named table, keyed
        /// by its primary key. The key is the first primary-key column, falling back to TableName +
        /// "ID"; a table lacking that column throws. Rows with a null or empty key are skipped.
        /// </summary>
        private void UpdateLockDataset(DataSet ds, string tableName, EntryEnum entry, IDbConnection c, IDbTransaction t)
        {

            #region Variable Declaration

            string strSet;

            string primaryKey;


            #endregion

            #region Processing

            foreach (DataTable tbl in ds.Tables)
            {
                if (tbl.TableName.ToLower() == tableName.ToLower())
                {


                    #region is it has PrimaryKey


                    primaryKey = tbl.TableName + "ID";//Default

                    if (tbl.PrimaryKey.Length > 0)
                    {
                        primaryKey = tbl.PrimaryKey[0].ColumnName;
                    }

                    if (!tbl.Columns.Contains(primaryKey))
                    {
                        throw new Exception("Error While updating: '" + tbl.TableName + "' table does'nt contain PrimaryKey.");
                    }
                    #endregion



                    foreach (DataRow row in tbl.Rows)
                    {
                        if (row.RowState == DataRowState.Deleted)
                        {
                            //do nothing
                        }
                        else
                        {
                            if (row[primaryKey] == DBNull.Value || row[primaryKey] == null || row[primaryKey].ToString() == string.Empty)
                            {
                                continue;
                            }
                            string pValue = row[primaryKey].ToString();

                            // The SET list is rebuilt for each row, so every row updates every
                            // column of the table, the key column included.
                            strSet = string.Empty;
                            List<string> setValues = new List<string>();

                            //Build the set list
                            foreach (DataColumn col1 in tbl.Columns)
                            {
                                if (strSet != string.Empty)
                                {
                                    strSet = strSet + " , ";
                                }


                                // DateTime values go through a string round trip: parsed with
                                // DateTime.Parse and formatted by Common.Utility.CleanDateTime. A
                                // null date has an empty string form, and Parse then throws
                                // FormatException.
                                if (col1.DataType.ToString() == "System.DateTime")
                                {
                                    DateTime updateValue = new DateTime();
                                    updateValue = System.DateTime.Parse(row[col1].ToString());
                                    strSet = strSet + " " + col1.ColumnName + "=@p" + setValues.Count + " ";
                                    setValues.Add(Common.Utility.CleanDateTime(updateValue.ToString()));
                                }
                                else
                                {
                                    if (tbl.Columns[col1.ColumnName].DataType.ToString() != "System.DateTime")
                                    {
                                        // Parameter names follow the count of values already
                                        // collected, so names and values stay aligned: the first
                                        // column gets @p0, the second @p1.
                                        strSet = strSet + " " + col1.ColumnName + "=@p" + setValues.Count + " ";
                                        setValues.Add(row[col1].ToString());
                                    }

                                }
                            }

                            if (strSet != string.Empty)
                            {
                                // For table Lock with columns LockID and Name this builds "UPDATE
                                // Lock SET LockID=@p0 , Name=@p1 WHERE LockID=@pkValue" (with
                                // extra spaces); every value, the key included, is bound as a
                                // string.
                                string sqlstr = "UPDATE " + tbl.TableName + " SET " + strSet + " WHERE " + primaryKey + "=@pkValue";

                                DbCommand updateCommand = getSqlStringCommand(sqlstr);
                                for (int i = 0; i < setValues.Count; i++)
                                {
                                    addInParameter(updateCommand, "@p" + i, DbType.String, setValues[i]);
                                }
                                addInParameter(updateCommand, "@pkValue", DbType.String, pValue);

                                // Runs inside the caller's transaction through the library.
                                ExecuteNonQuery(t, updateCommand);
                            }
                        }
                    }
                }
            }




            #endregion

        }
        #endregion

        #region ExecuteScalar Methods


        /// <summary>
        /// Executes the scalar.
        /// </summary>
        /// <param name="commandType">Type of the command.</param>
        /// <param name="commandText">The command text.</param>
        /// <returns></returns>
        public object ExecuteScalar(string connectionString, CommandType commandType, string commandText)
        {
            // Replaces db from the connection string, then runs on a connection that is opened and
            // disposed around the call.
            if (connectionString == null || connectionString.Length == 0) throw new ArgumentNullException("connectionString");

            db = CreateDataBase(getDefaultProviderName(), connectionString);

            using (IDbConnection con = GetConnection())
            {
                return ExecuteScalar(con, commandType, commandText);
            }
        }


        /// <summary>
        /// Executes the scalar.
        /// </summary>
        /// <param name="spName">Name of the sp.</param>
        /// <returns></returns>
        public object ExecuteScalar(string connectionString, string spName)
        {
            if (connectionString == null || connectionString.Length == 0) throw new ArgumentNullException("connectionString");
            if (spName == null || spName.Length == 0) throw new ArgumentNullException("spName");

            // Builds the database itself rather than delegating, with the same side effect of
            // replacing db.
            db = CreateDataBase(getDefaultProviderName(), connectionString);

            using (IDbConnection con = GetConnection())
            {
                return ExecuteScalar(con, CommandType.StoredProcedure, spName);
            }
        }

        /// <summary>
        /// Executes the scalar.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="commandType">Type of the command.</param>
        /// <param name="commandText">The command text.</param>
        /// <returns></returns>
        public object ExecuteScalar(IDbConnection connection, CommandType commandType, string commandText)
        {
            // Keeps the 100000 timeout from the command helpers; only the command type is
            // reassigned.
            DbCommand dbCommand = null;
            if (connection == null) throw new ArgumentNullException("connection");

            if (commandType == CommandType.StoredProcedure)
            {
                dbCommand = this.getStoredProcCommand(commandText);


            }
            else
            {
                dbCommand = this.getSqlStringCommand(commandText);

            }

            if (dbCommand != null)
            {
                dbCommand.CommandType = commandType;
                return this.ExecuteScalar(connection, dbCommand);
            }
            else
                return DBNull.Value;
        }

        /// <summary>
        /// Executes the scalar.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="spName">Name of the sp.</param>
        /// <returns></returns>
        public object ExecuteScalar(IDbConnection connection, string spName)
        {
            if (connection == null) throw new ArgumentNullException("connection");
            if (spName == null || spName.Length == 0) throw new ArgumentNullException("spName");

            return this.ExecuteScalar(connection, CommandType.StoredProcedure, spName);


        }


        /// <summary>
        /// Executes the scalar.
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        /// <param name="commandType">Type of the command.</param>
        /// <param name="commandText">The command text.</param>
        /// <returns></returns>
        public object ExecuteScalar(IDbTransaction transaction, CommandType commandType, string commandText)
        {
            DbCommand dbCommand = null;

            if (transaction == null) throw new ArgumentNullException("transaction");
            if (transaction == null || transaction.Connection == null) throw new ArgumentException("The transaction was rollbacked or commited, please provide an open transaction.", "transaction");

            if (commandType == CommandType.StoredProcedure)
            {
                dbCommand = this.getStoredProcCommand(commandText);


            }
            else
            {
                dbCommand = this.getSqlStringCommand(commandText);

            }

            if (dbCommand != null)
            {
                dbCommand.CommandType = commandType;
                // Runs through the library with the transaction.
                return this.ExecuteScalar(transaction, dbCommand);
            }
            else
                return DBNull.Value;
        }
        /// <summary>
        /// Executes the scalar.
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        /// <param name="spName">Name of the sp.</param>
        /// <returns></returns>
        public object ExecuteScalar(IDbTransaction transaction, string spName)
        {
            if (transaction == null) throw new ArgumentNullException("transaction");
            if (transaction == null || transaction.Connection == null) throw new ArgumentException("The transaction was rollbacked or commited, please provide an open transaction.", "transaction");
            if (spName == null || spName.Length == 0) throw new ArgumentNullException("spName");



            return this.ExecuteScalar(transaction, CommandType.StoredProcedure, spName);


        }

        /// <summary>
        /// Executes the scalar.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <returns></returns>
        public object ExecuteScalar(IDbCommand command)
        {
            // Opens and disposes a connection from CreateConnection around a single scalar call.
            using (IDbConnection conn = CreateConnection())
            {
                conn.Open();
                return this.ExecuteScalar(conn, command);
            }
        }

        /// <summary>
        /// Executes the scalar.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="command">The command.</param>
        /// <returns></returns>
        public object ExecuteScalar(IDbConnection connection, IDbCommand command)
        {
            if (connection == null) throw new ArgumentNullException("connection");
            if (connection.State == ConnectionState.Closed)
            {
                connection.Open();
            }

            // Attached through IDbCommand, so the command runs on connection without a
            // transaction; the first column of the first row is returned.
            command.Connection = connection;
            return command.ExecuteScalar();
        }

        /// <summary>
        /// Executes the scalar.
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        /// <param name="command">The command.</param>
        /// <returns></returns>
        public object ExecuteScalar(IDbTransaction transaction, IDbCommand command)
        {
            if (transaction == null) throw new ArgumentNullException("transaction");
            if (transaction == null || transaction.Connection == null) throw new ArgumentException("The transaction was rollbacked or commited, please provide an open transaction.", "transaction");

            return db.ExecuteScalar((DbCommand)command, (DbTransaction)transaction);
        }

        #endregion

        #region ExecuteFillTablesInDataSet Methods

        /// <summary>
        /// Replaces db, then fills the DataSet on a connection opened and disposed here, mapping
        /// result sets to tableNames by position.
        /// </summary>
        public void FillDataset(string connectionString, CommandType commandType, string commandText, DataSet dataSet, string[] tableNames)
        {
            if (connectionString == null || connectionString.Length == 0) throw new ArgumentNullException("connectionString");
            if (dataSet == null) throw new ArgumentNullException("dataSet");

            db = CreateDataBase(getDefaultProviderName(), connectionString);


            using (IDbConnection con = GetConnection())
            {
                FillDataset(con, null, commandType, commandText, dataSet, tableNames);
            }
        }

        public void FillDataset(string connectionString, string spName, DataSet dataSet, string[] tableNames)
        {
            if (connectionString == null || connectionString.Length == 0) throw new ArgumentNullException("connectionString");
            if (dataSet == null) throw new ArgumentNullException("dataSet");

            db = CreateDataBase(getDefaultProviderName(), connectionString);

            using (IDbConnection con = GetConnection())
            {
                FillDataset(con, null, CommandType.StoredProcedure, spName, dataSet, tableNames);
            }
        }

        public void FillDataset(IDbConnection connection, CommandType commandType, string commandText, DataSet dataSet, string[] tableNames)
        {
            this.FillDataset(connection, null, commandType, commandText, dataSet, tableNames);
        }

        public void FillDataset(IDbConnection connection, string spName, DataSet dataSet, string[] tableNames)
        {
            if (connection == null) throw new ArgumentNullException("connection");
            if (dataSet == null) throw new ArgumentNullException("dataSet");
            if (spName == null || spName.Length == 0) throw new ArgumentNullException("spName");

            FillDataset(connection, null, CommandType.StoredProcedure, spName, dataSet, tableNames);
        }

        public void FillDataset(IDbTransaction transaction, CommandType commandType, string commandText, DataSet dataSet, string[] tableNames)
        {
            // Uses the transaction's connection; a null transaction throws NullReferenceException
            // at the property access.
            this.FillDataset(transaction.Connection, transaction, commandType, commandText, dataSet, tableNames);
        }

        public void FillDataset(IDbTransaction transaction, string spName, DataSet dataSet, string[] tableNames)
        {
            if (transaction == null) throw new ArgumentNullException("transaction");
            if (transaction == null || transaction.Connection == null) throw new ArgumentException("The transaction was rollbacked or commited, please provide an open transaction.", "transaction");
            if (dataSet == null) throw new ArgumentNullException("dataSet");
            if (spName == null || spName.Length == 0) throw new ArgumentNullException("spName");

            // Runs the stored procedure inside the transaction through the library's LoadDataSet.
            this.FillDataset(transaction.Connection, transaction, CommandType.StoredProcedure, spName, dataSet, tableNames);
        }

        // Filling dataset for Large table
        public int  FillDatasetUsingRange(IDbConnection connection, CommandType commandType, string commandText, DataSet dataSet, string tableName, int StartRecord, int MaxRecords)
        {
            // Fills tableName page by page from a command built on this instance's database and
            // bound to connection. MaxRecords 0 means load everything in pages of 1000; any other
            // value loads one page starting at StartRecord and returns the rows added.
            int NoOfRecord;
            DbCommand dbCommand = null;
            if (commandType == CommandType.StoredProcedure)
            {
                dbCommand = this.getStoredProcCommand(commandText);


            }
            else
            {
                dbCommand = this.getSqlStringCommand(commandText);

            }
            dbCommand.Connection = (System.Data.Common.DbConnection)connection;

            DbDataAdapter dA = db.GetDataAdapter();
            dA.SelectCommand = dbCommand;
            string BaseTableName = "Table"; //default name for first table
            dA.TableMappings.Add(BaseTableName, tableName);
            
            if (MaxRecords ==0)
            {
                StartRecord =0;
                MaxRecords =1000;
                
                int FillCount=0;
                // Each Fill re-runs the query and skips StartRecord rows before adding up to 1000,
                // ending when a page adds nothing. For 2500 rows the pages add 1000, 1000, 500 and
                // 0, leaving StartRecord at 2500, so the method reports 2501.
                do
                {
                FillCount = dA.Fill(dataSet, StartRecord, MaxRecords, tableName);
                StartRecord = StartRecord + FillCount;
                }
                while(FillCount!=0);

                NoOfRecord = StartRecord + 1;
                }
            else
            {

            NoOfRecord = dA.Fill(dataSet, StartRecord, MaxRecords, tableName);
            }
            return NoOfRecord;


        }

        /// <summary>
        /// Shared body of the command-text fill overloads. With a transaction the library's
        /// LoadDataSet fills the named tables; otherwise an adapter on connection is used with
        /// explicit table mappings.
        /// </summary>
        private void FillDataset(IDbConnection connection, IDbTransaction transaction, CommandType commandType, string commandText, DataSet dataSet, string[] tableNames)
        {
            if (connection == null) throw new ArgumentNullException("connection");
            if (dataSet == null) throw new ArgumentNullException("dataSet");



            DbCommand dbCommand = null;

            if (commandType == CommandType.StoredProcedure)
            {
                dbCommand = this.getStoredProcCommand(commandText);


            }
            else
            {
                dbCommand = this.getSqlStringCommand(commandText);

            }

            if (dbCommand != null)
            {
                // Replaces the helper's 100000 timeout for both paths.
                dbCommand.CommandTimeout = 5000000;
                dbCommand.CommandType = commandType;

                if (transaction != null)
                    db.LoadDataSet(dbCommand, dataSet, tableNames, (DbTransaction)transaction);
                else
                {
                    dbCommand.Connection = (System.Data.Common.DbConnection)connection;

                    DbDataAdapter dA = db.GetDataAdapter();
                    dA.SelectCommand = dbCommand;

                    string BaseTableName = "Table"; //default name for first table
                    // Maps the provider's default result-set names onto tableNames by position:
                    // for { "Mast", "Det" } the mappings are "Table" to "Mast" and "Table1" to
                    // "Det". Result sets beyond the array keep default names, and a null array
                    // throws when its Length is read.
                    for (int c1 = 0; c1 < tableNames.Length; c1++)
                    {
                        string TableName = c1 == 0 ? BaseTableName : BaseTableName + c1.ToString();
                        dA.TableMappings.Add(TableName, tableNames[c1]);
                    }
                    dA.Fill(dataSet);



                }



            }




        }

        #endregion

        #region ExecuteFillDataSetUsingCommand Methods

        /// <summary>
        /// Opens and disposes its own connection from CreateConnection around the fill.
        /// </summary>
        public void FillDataset(IDbCommand command, DataSet dataSet, string tableName)
        {
            using (IDbConnection conn = CreateConnection())
            {
                conn.Open();
                this.FillDataset(conn, command, dataSet, tableName);
            }
        }

        public void FillDataset(IDbConnection connection, IDbCommand command, DataSet dataSet, string tableName)
        {
            if (connection == null) throw new ArgumentNullException("connection");
            if (dataSet == null) throw new ArgumentNullException("dataSet");

            if (connection.State == ConnectionState.Closed)
            {
                connection.Open();
            }

            command.Connection = connection;


            DbDataAdapter dA = db.GetDataAdapter();
            dA.SelectCommand = (DbCommand)command;
            // The first result set fills tableName; further result sets from the same command go
            // into tableName1, tableName2 and so on.
            dA.Fill(dataSet, tableName);
        }

        /// <summary>
        /// Fills a data set.
        /// </summary>
        /// <param name="transaction">The transaction to use.</param>
        /// <param name="command">The command.</param>
        /// <param name="dataSet">The data set.</param>
        /// <param name="tableName">Name of the table.</param>
        public void FillDataset(IDbTransaction transaction, IDbCommand command, DataSet dataSet, string tableName)
        {
            if (transaction == null) throw new ArgumentNullException("transaction");
            if (transaction == null || transaction.Connection == null) throw new ArgumentException("The transaction was rollbacked or commited, please provide an open transaction.", "transaction");

            // Passes the transaction's own connection to the private overload, which fills through
            // the library with the transaction.
            this.FillDataset(transaction, transaction.Connection, command, dataSet, tableName);
        }

        /// <summary>
        /// Fills a data set.
        /// </summary>
        /// <param name="transaction">The transaction to use.</param>
        /// <param name="connection">The connection.</param>
        /// <param name="command">The command.</param>
        /// <param name="dataSet">The data set.</param>
        /// <param name="tableName">Name of the table.</param>
        private void FillDataset(IDbTransaction transaction, IDbConnection connection, IDbCommand command, DataSet dataSet, string tableName)
        {
            if (transaction == null) throw new ArgumentNullException("transaction");
            if (transaction == null || transaction.Connection == null) throw new ArgumentException("The transaction was rollbacked or commited, please provide an open transaction.", "transaction");
            if (dataSet == null) throw new ArgumentNullException("dataSet");

            db.LoadDataSet((DbCommand)command, dataSet, tableName, (DbTransaction)transaction);
        }

        ///<summary>
        /// Fills a table in a data set.
        /// </summary>
        public void FillDataSetByIDWithBlank(IDbCommand command, DataSet dataSet, string tableName, string factTableField, string factTableID)
        {
            // An empty or null id clears the table instead of querying. Otherwise, when the
            // command returns no rows, a single new row carrying only factTableField = factTableID
            // is added, so the table holds at least one row after a fill.
            if (factTableID == null || factTableID == string.Empty)
            {
                dataSet.Tables[tableName].Clear();
            }
            else
            {
                this.FillDataset(command, dataSet, tableName);
                //  if the return set has no row we add a row with (factTableField,factTableId)
                if (dataSet.Tables[tableName].Rows.Count == 0)
                {
                    DataRow rw = dataSet.Tables[tableName].NewRow();
                    rw[factTableField] = factTableID;
                    dataSet.Tables[tableName].Rows.Add(rw);
                }
            }
        }

        ///<summary>
        /// This methode fills the Dataset with all the data of the factable for that  id and all its related children
        /// </summary>
        /// <param name="t">The transaction to use</param>
        private void FillDatasetByID(DataSet ds, IDbConnection cnn, IDbTransaction t, string factTableField, string factTableId, int includeExclude, string[] tableList)
        {
            // Loads, for one fact id, every table of ds (or a listed subset) with rows whose
            // factTableField matches, adding a placeholder row where nothing came back. The fact
            // table name is the field without its last two characters: "InvoiceID" gives
            // "Invoice". An empty id only clears the DataSet.
            if (cnn == null) throw new ArgumentNullException("connection");
            if (ds == null) throw new ArgumentNullException("dataSet");
            if (factTableId == null || factTableId == string.Empty)
            {
                ds.Clear();
            }
            else
            {
                string tableName = factTableField.Substring(0, factTableField.Length - 2);

                // Constraints are switched off so tables load independently in DataSet order and
                // placeholder rows need no parent row; the setting stays off when the method
                // returns.
                ds.EnforceConstraints = false;

                try
                {
                    foreach (DataTable tbl in ds.Tables)
                    {
                        // includeExclude 1 loads only the listed tables; any other value loads
                        // every table except the listed ones. Names are compared
                        // case-insensitively, and a null list loads all tables.
                        if (tableList != null) // include or exclude if specified
                        {
                            bool isListed = false;
                            if (includeExclude == 1)//if list is to include
                            {
                                foreach (string s in tableList)
                                {
                                    if (tbl.TableName.ToString().ToLower() == s.ToLower())
                                    {
                                        isListed = true;
                                    }
                                }
                                if (!isListed)
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                foreach (string s in tableList)
                                {
                                    if (tbl.TableName.ToString().ToLower() == s.ToLower())
                                    {
                                        isListed = true;
                                    }
                                }
                                if (isListed)
                                {
                                    continue;
                                }
                            }
                        }

                        string commandText;
                        // logmast is read as its single most relevant row for this fact id: the
                        // filter accepts a matching facttblName or null, and ordering facttblname
                        // descending makes SQL Server place the non-null match ahead of nulls.
                        if (tbl.TableName.ToLower() == "logmast")
                        {
                            commandText = string.Empty;
                            foreach (DataColumn col in tbl.Columns)
                            {
                                if (col.ColumnName.ToLower() == "cdt")
                                {
                                    //do nothing
                                }
                                else
                                    commandText = commandText + "," + col.ColumnName;
                            }

                            // Drops the leading comma added before the first column.
                            commandText = commandText.Substring(1);
                            commandText = "select top 1 " + commandText + " from logmast " + Common.Settings.dbNoLockString + "  where facttableid=@factTableId";
                            commandText = commandText + " and (facttblName=@factTblName or facttblName is null) order by facttblname desc";

                        }
                        else if (Common.Settings.companyInfo.IsVPNUpdate)
                        {
                            // In VPN update mode the SELECT lists writable columns other than
                            // "cdt" instead of "*"; both this query and the default one need
                            // columns r and SlNo in every table they read.
                            commandText = string.Empty;
                            foreach (DataColumn col in tbl.Columns)
                            {
                                if (col.ReadOnly)
                                {
                                    //do nothing
                                }
                                else
                                {
                                    if (col.ColumnName.ToLower() == "cdt")
                                    {
                                        continue; //do nothing
                                    }
                                    commandText = commandText + "," + col.ColumnName;
                                }
                            }

                            commandText = commandText.Substring(1);
                            commandText = "select " + commandText + " from " + tbl.TableName.ToString() + Common.Settings.dbNoLockString + "  where " + factTableField + "=@factTableId and r<>5 order by SlNo ";
                        }
                        else
                            commandText = "select * from " + tbl.TableName.ToString() + Common.Settings.dbNoLockString + "  where " + factTableField + "=@factTableId and r<>5 order by SlNo ";

                        // Fill Dataset
                        DbCommand command1 = getSqlStringCommand(commandText);
                        // The fill itself goes through the connection overload, so it uses cnn and
                        // not the transaction t.
                        command1.CommandTimeout = 100000;
                        addInParameter(command1, "@factTableId", DbType.String, factTableId);
                        if (tbl.TableName.ToLower() == "logmast")
                        {
                            addInParameter(command1, "@factTblName", DbType.String, tableName);
                        }
                        FillDataset(cnn, command1, ds, tbl.TableName);

                        //If nothing was found add an empty row.
                        if (tbl.Rows.Count == 0)
                        {
                            // Placeholder rows: logmast and logdet receive FactTableId and the
                            // upper-cased fact table name; other tables receive the fact id in
                            // factTableField, except a table whose name equals the field name.
                            DataRow rw = tbl.NewRow();
                            if (tbl.TableName.ToLower() == "logmast" || tbl.TableName.ToLower() == "logdet")
                            {
                                rw["FactTableId"] = factTableId;
                                rw["FactTblname"] = tableName.ToUpper();
                            }
                            else
                            {
                                if (tbl.TableName.ToLower() != factTableField.ToLower())
                                {
                                    rw[factTableField] = factTableId;
                                }
                            }
                            tbl.Rows.Add(rw);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, placeholder rows included, is wrapped together with the DataSet
                    // in its partly loaded state.
                    throw (new DALException("Error Retriving Data", ex, ds));
                }
            }


        }

        public void FillDatasetByID(DataSet ds, IDbTransaction t, string factTableField, string factTableId)
        {
            // Loads through t's connection with no include or exclude list.
            this.FillDatasetByID(ds, t.Connection, t, factTableField, factTableId, 0, null);

        }

        /// <summary>
        /// Fills the dataset by ID.
        /// </summary>
        /// <param name="ds">The ds.</param>
        /// <param name="c">The c.</param>
        /// <param name="factTableField">The fact table field.</param>
        /// <param name="factTableId">The fact table id.</param>
        public void FillDatasetByID(DataSet ds, IDbConnection c, string factTableField, string factTableId)
        {
            this.FillDatasetByID(ds, c, null, factTableField, factTableId, 0, null);
        }
        public void FillDatasetByID(DataSet ds, IDbConnection c, string factTableField, string factTableId, int includeExclude, string[] tableList)
        {
            this.FillDatasetByID(ds, c, null, factTableField, factTableId, includeExclude, tableList);

        }

        /// <summary>
        /// For Modify only, builds a schema copy in which each table's original rows are re-added
        /// with fresh ids and an oldID column, so the old versions can be saved as new rows.
        /// RelationDs rows name a master table ("child"), a detail table ("subchild") and the
        /// detail's foreign-key column; each detail row's key is rewritten from the master's old id
        /// to its new one.
        /// </summary>
        private void TrackUpdateBackId(DataSet ds, EntryEnum entry, IDbTransaction t, string factTableName, string factTableIdFieldName, RelationData RelationDs)
        {
            if (entry != EntryEnum.Modify)
            {
                return;

            }



            //Implementing Back Id Consept.

            DataSet oldDs = ds;
            DataSet newDs = oldDs.Clone();

            oldDs.EnforceConstraints = false;
            foreach (DataTable tbl in oldDs.Tables)
            {
                // The extra column exists only in the copy; PerformLogData throws if a source
                // table already has a column named oldid.
                DataColumn col = new DataColumn("oldID", typeof(string));
                newDs.Tables[tbl.TableName].Columns.Add(col);

                PerformLogData(tbl, ds.Tables[tbl.TableName], newDs.Tables[tbl.TableName]);
                newDs.Tables[tbl.TableName].Columns["oldid"].ReadOnly = true;

            }

            //update relation in newDs based on RelationDs;
            if (RelationDs != null)
            {
                foreach (DataRow rw in RelationDs.Tables[0].Rows)
                {
                    string childtableName = rw["child"].ToString();
                    DataTable masterTbl = newDs.Tables[childtableName];
                    DataTable childTbl = newDs.Tables[rw["subchild"].ToString()];
                    string foreignkeyColumnName = rw["SubChildForeignKey"].ToString();

                    foreach (DataRow rw1 in childTbl.Rows)
                    {
                        // Example: a detail row with foreign key "M1" finds the copied master row
                        // whose oldid is "M1" and takes its new value from column child + "id".
                        DataRow[] foundRows = masterTbl.Select("oldid='" + rw1[foreignkeyColumnName].ToString() + "'");

                        if (foundRows.Length > 0)
                        {
                            rw1[foreignkeyColumnName] = foundRows[0][childtableName + "id"].ToString();
                        }
                    }
                }
            }

            // Saves through the overload that requires the preparation mark on newDs.
            this.UpdateDataset(newDs, entry, t, factTableName, factTableIdFieldName);

        }

        private void TrackUpdateBackId(DataSet ds, EntryEnum entry, IDbTransaction t, string factTableName, string factTableIdFieldName)
        {
            TrackUpdate(ds, entry, t, factTableName, factTableIdFieldName, null);
        }
        /// <summary>
        /// Tracks the update.
        /// </summary>
        /// <param name="ds">The ds.</param>
        /// <param name="entry">The entry.</param>
        /// <param name="t">The t.</param>
        /// <param name="factTableName">Name of the fact table.</param>
        /// <param name="factTableIdFieldName">Name of the fact table id field.</param>
        /// <param name="RelationDs">The relation ds.</param>
        public void TrackUpdate(DataSet ds, EntryEnum entry, IDbTransaction t, string factTableName, string factTableIdFieldName, RelationData RelationDs)
        {
            // The BID column of the BackLog row gets the current user's id from the global
            // settings.
            TrackUpdate(ds, entry, t, factTableName, factTableIdFieldName, RelationDs, Settings.userInfo.userId);
        }

        /// <summary>
        /// Tracks the update.
        /// </summary>
        /// <param name="ds">The ds.</param>
        /// <param name="entry">The entry.</param>
        /// <param name="t">The t.</param>
        /// <param name="factTableName">Name of the fact table.</param>
        /// <param name="factTableIdFieldName">Name of the fact table id field.</param>
        /// <param name="RelationDs">The relation ds.</param>
        /// <param name="UserID">The user ID.</param>
        public void TrackUpdate(DataSet ds, EntryEnum entry, IDbTransaction t, string factTableName, string factTableIdFieldName, RelationData RelationDs, string UserID)
        {
            // Writes one BackLog row holding the pre-edit XML of ds for Modify and Delete; Create
            // and Search return at once. The fact table's first row must exist and carry TNo, EDT,
            // mid, LocId, PhId and either oid or uid.
            string tempXmlFileName = string.Empty;
            if (entry == EntryEnum.Create || entry == EntryEnum.Search)
            {
                return;

            }

            int logflag = 0;
            string logflagdesc = "";

            string tNo = ds.Tables[factTableName].Rows[0]["TNo"].ToString();

            // Copy keeps row versions, so RejectChanges on the copy restores the pre-edit values
            // and drops added rows without touching ds.
            DataSet ds1 = ds.Copy();

            if (entry == EntryEnum.Delete)
            {
                // LogFlag is 1 for Delete and 0 otherwise; it is concatenated into the SQL as a
                // numeric literal while all other values are parameters.
                logflag = 1;
                logflagdesc = "Delete";
            }

            //to get the signatures;
            ds1.RejectChanges();
            string logDescValue = logflagdesc;
            // For Modify, the log description comes from the logmast row of the pre-edit copy; the
            // raw text goes into BackLog and a CleanString version goes to the HO copy.
            if (entry == EntryEnum.Modify && ds1.Tables.Contains("logmast"))
            {
                if (ds1.Tables["logmast"].Rows.Count != 0)
                {
                    logDescValue = ds1.Tables["logmast"].Rows[0]["logdesc"].ToString();
                    logflagdesc = Common.Utility.CleanString(logDescValue);
                }
            }


            //Add a new record to the backlog Table
            string backlogId = Common.Utility.GenerateId("BackLog");
            tempXmlFileName = Path.GetTempFileName();

            // Date part formatted by Common.Utility.CleanDate, time part by ToShortTimeString
            // under the current culture, joined by a space.
            string strEdt = Common.Utility.CleanDate(ds.Tables[factTableName].Rows[0]["EDT"].ToString()) + " " + DateTime.Parse(ds.Tables[factTableName].Rows[0]["EDT"].ToString()).ToShortTimeString();

            // The XML, schema included, passes through a temporary file, which is deleted once
            // read back.
            ds1.WriteXml(tempXmlFileName, XmlWriteMode.WriteSchema);
            string strUserID = string.Empty;



            // An "oid" column, when present on the fact table, takes precedence over "uid" as the
            // user recorded.
            if (ds.Tables[factTableName].Columns.Contains("oid"))
            {
                strUserID = ds.Tables[factTableName].Rows[0]["oid"].ToString();
            }
            else
            {
                strUserID = ds.Tables[factTableName].Rows[0]["uid"].ToString();
            }



            string xmlDsValue = System.IO.File.ReadAllText(tempXmlFileName);
            System.IO.File.Delete(tempXmlFileName);

            string backlogCommandText = "Insert into BackLog (BackLogId,FactId,EDT,mid,uid,xmlDs,LocId,PhId,FactTblName,TNo,logdesc,LogFlag,BID) values ("
              + "@BackLogId,@FactId,@EDT,@mid,@uid,@xmlDs"
              + ",@LocId,@PhId,@FactTblName,@TNo,@logdesc"
              + "," + logflag
              + ",@BID)";
            DbCommand backlogCommand = getSqlStringCommand(backlogCommandText);
            addInParameter(backlogCommand, "@BackLogId", DbType.String, backlogId);
            addInParameter(backlogCommand, "@xmlDs", DbType.String, xmlDsValue);
            addInParameter(backlogCommand, "@logdesc", DbType.String, logDescValue);
            addInParameter(backlogCommand, "@FactId", DbType.String, ds.Tables[factTableName].Rows[0][factTableIdFieldName].ToString());
            addInParameter(backlogCommand, "@EDT", DbType.String, strEdt);
            addInParameter(backlogCommand, "@mid", DbType.String, ds.Tables[factTableName].Rows[0]["mid"].ToString());
            addInParameter(backlogCommand, "@uid", DbType.String, strUserID);
            addInParameter(backlogCommand, "@LocId", DbType.String, ds.Tables[factTableName].Rows[0]["LocId"].ToString());
            addInParameter(backlogCommand, "@PhId", DbType.String, ds.Tables[factTableName].Rows[0]["PhId"].ToString());
            addInParameter(backlogCommand, "@FactTblName", DbType.String, factTableName);
            addInParameter(backlogCommand, "@TNo", DbType.String, tNo);
            addInParameter(backlogCommand, "@BID", DbType.String, UserID);
            IDbConnection c = t.Connection;
            string dbname = c.Database;



            // When IsPDataInSameDB is 0 the BackLog table lives in a sibling database named after
            // the current one plus "_P" ("Acct" becomes "Acct_P"); the shared connection is
            // switched there for the insert and the HO copy.
            if (Common.Settings.softwareInfo.IsPDataInSameDB == 0)
            {
                c.ChangeDatabase(dbname + "_P");
            }
            ExecuteNonQuery(t, backlogCommand);




            // Called while the connection is still on the "_P" database, so the HO rows land there
            // too.
            UpdateBackLogForHO(ds1, ds, backlogId, "BackLog", entry, t, strEdt, strUserID, factTableName, logflagdesc);

            // Switches back only when the switch above happened.
            if (Common.Settings.softwareInfo.IsPDataInSameDB == 0)
            {
                c.ChangeDatabase(dbname);
            }
        }

        public void TrackUpdate(DataSet ds, EntryEnum entry, IDbTransaction t, string factTableName, string factTableIdFieldName)
        {
            // DataSets marked by SetUpdateFlagAsItIs are not logged.
            if (ds.ExtendedProperties.Contains("UpdateFlagAsItIs"))
            {
                return;

            }

            TrackUpdate(ds, entry, t, factTableName, factTableIdFieldName, null);
        }

        /// <summary>
        /// Variant for callers that supply user, machine, location and PH ids directly instead of
        /// reading them from the fact row; only Modify is logged, and EDT is the local clock time.
        /// </summary>
        public void TrackUpdate(DataSet ds, EntryEnum entry, IDbTransaction t, string factTableName,
               string strUserID, string strMID, string strLocID, string strPhID)
        {
            if (ds.ExtendedProperties.Contains("UpdateFlagAsItIs"))
            {
                return;

            }
            string tempXmlFileName = string.Empty;
            if (entry != EntryEnum.Modify)
            {
                return;
            }

            DataSet ds1 = ds.Copy();

            //to get the signatures;
            ds1.RejectChanges();
            string logflagdesc = "";
            string logDescValue = "";
            if (ds1.Tables.Contains("logmast"))
            {
                if (ds1.Tables["logmast"].Rows.Count != 0)
                {
                    logDescValue = ds1.Tables["logmast"].Rows[0]["logdesc"].ToString();
                    logflagdesc = Common.Utility.CleanString(logDescValue);
                }
            }


            //Add a new record to the backlog Table
            string backlogId = Common.Utility.GenerateId("BackLog");


            tempXmlFileName = Path.GetTempFileName();


            string strEdt = Common.Utility.CleanDate(DateTime.Now.ToString()) + " " + DateTime.Parse(DateTime.Now.ToString()).ToShortTimeString();

            ds1.WriteXml(tempXmlFileName, XmlWriteMode.WriteSchema);

            string xmlContent = System.IO.File.ReadAllText(tempXmlFileName);
            System.IO.File.Delete(tempXmlFileName);

            string backlogCommandText = "Insert into BackLog "
                 + "(BackLogId,FactId,EDT,mid,uid,xmlDs,LocId,PhId,FactTblName,logdesc) values "
                 + "(@BackLogId,@FactId,@EDT,@mid,@uid,@xmlDs"
                 + ",@LocId,@PhId,@FactTblName,@logdesc)";
            DbCommand backlogCommand = getSqlStringCommand(backlogCommandText);
            addInParameter(backlogCommand, "@BackLogId", DbType.String, backlogId);
            addInParameter(backlogCommand, "@xmlDs", DbType.String, xmlContent);
            addInParameter(backlogCommand, "@logdesc", DbType.String, logDescValue);
            addInParameter(backlogCommand, "@FactId", DbType.String, factTableName);
            addInParameter(backlogCommand, "@EDT", DbType.String, strEdt);
            addInParameter(backlogCommand, "@mid", DbType.String, strMID);
            addInParameter(backlogCommand, "@uid", DbType.String, strUserID);
            addInParameter(backlogCommand, "@LocId", DbType.String, strLocID);
            addInParameter(backlogCommand, "@PhId", DbType.String, strPhID);
            addInParameter(backlogCommand, "@FactTblName", DbType.String, factTableName);
            IDbConnection c = t.Connection;
            string dbname = c.Database;

            if (Common.Settings.softwareInfo.IsPDataInSameDB == 0)
            {
                c.ChangeDatabase(dbname + "_P");
            }
            ExecuteNonQuery(t, backlogCommand);

            UpdateBackLogForHO(ds1, ds, backlogId, "BackLog", entry, t, strEdt, strUserID, factTableName, logflagdesc);

            // Switches back unconditionally; when no switch took place the database name is
            // unchanged.
            c.ChangeDatabase(dbname);
        }

        /// <summary>
        /// Copies each non-deleted row's original values into modifiedTbl as a new row with a fresh
        /// key, R set to 1 and oldID holding the old key, and stamps BID on the live row. Deleted
        /// rows are then copied with fresh keys and R set to 4. oldtbl needs a primary key,
        /// otherwise PrimaryKey[0] throws.
        /// </summary>
        private void PerformLogData(DataTable oldtbl, DataTable newtbl, DataTable modifiedTbl)
        {
            string primaryKeyName = oldtbl.PrimaryKey[0].ColumnName.ToString().ToLower();

            foreach (DataRow rw in oldtbl.Rows)
            {
                if (rw.RowState == DataRowState.Deleted)
                {
                    //do nothing
                }
                else
                {
                    string oldId = string.Empty;
                    string backlogId = Common.Utility.GenerateId(oldtbl.TableName);
                    DataRow modifiedRow = modifiedTbl.NewRow();


                    // An added row has no original version; the first one met ends the whole
                    // method, so rows after it and the deleted-row pass are not processed.
                    if (rw.HasVersion(DataRowVersion.Original) == false)
                    {
                        return;
                    }

                    foreach (DataColumn col in oldtbl.Columns)
                    {
                        if (col.ToString().ToLower() == "oldid")
                        {
                            throw (new Exception("Please don't give oldId field Name"));
                        }
                        modifiedRow[col.ToString()] = rw[col, DataRowVersion.Original];
                        if (col.ToString().ToLower() == primaryKeyName)
                        {
                            // The old key is read from the row's current version, then replaced by
                            // the new id in the copy.
                            oldId = rw[col].ToString();
                            modifiedRow[col.ToString()] = backlogId;
                        }
                        modifiedRow["oldID"] = oldId;
                    }
                    modifiedRow["R"] = 1;
                    modifiedTbl.Rows.Add(modifiedRow);
                    // Find works on the primary key; callers pass the same table as oldtbl and
                    // newtbl, so the live row found is the one just copied.
                    DataRow newtblrow = newtbl.Rows.Find(oldId);


                    if (newtblrow != null && newtblrow.RowState != DataRowState.Deleted)
                    {
                        newtblrow["BID"] = backlogId;
                    }
                }
            }


            //Collecting for deleted rows
            DataTable deletedTbl = oldtbl.GetChanges(DataRowState.Deleted);

            if (deletedTbl != null)
            {
                // RejectChanges on the deleted-rows copy brings those rows back to their original
                // values so they can be read.
                deletedTbl.RejectChanges();
                foreach (DataRow rw in deletedTbl.Rows)
                {
                    DataRow modifiedRow = modifiedTbl.NewRow();
                    string backlogId = Common.Utility.GenerateId(deletedTbl.TableName);
                    foreach (DataColumn col in deletedTbl.Columns)
                    {
                        if (col.ColumnName.ToString().ToLower() == deletedTbl.PrimaryKey[0].ColumnName.ToString().ToLower())
                        {
                            modifiedRow[col.ColumnName] = backlogId;
                        }
                        else
                        {
                            modifiedRow[col.ColumnName] = rw[col.ColumnName];
                        }
                    }

                    // Rows copied from deleted rows get R set to 4, while rows copied in the first
                    // pass get 1.
                    modifiedRow["R"] = 4; //For deleted

                    modifiedTbl.Rows.Add(modifiedRow);

                }
            }
        }

        /// <summary>
        /// Updates the data for HO.
        /// </summary>
        /// <param name="dataForHoDS">The data for ho ds.</param>
        /// <param name="entry">The entry.</param>
        /// <param name="t">The t.</param>
        /// <param name="factTableName">Name of the fact table.</param>
        public void UpdateDataForHO(DataSet dataForHoDS, EntryEnum entry, IDbTransaction t, string factTableName, string factTableNameId)
        {
            // Queues the DataSet for HO only in VPN update mode when isHeadOffice reports false
            // for ActivePHID; otherwise nothing happens. A row goes into DataForHO with the whole
            // DataSet serialised as XML bytes, a generated id and a sequence number from
            // ControlDB.
            LocDB locDb = new LocDB();
            if (Common.Settings.companyInfo.IsVPNUpdate && locDb.isHeadOffice(Common.Settings.companyInfo.ActivePHID) == false)//No Issue Expected for if HO is Not Define in that_PH. Case
            {
                // IsNewData is "1" only for Create; every other entry type sends "0".
                string isNewData = "1"; // if any record is new set true or 1 otherwise 0 means false
                if (entry != EntryEnum.Create)
                {
                    isNewData = "0";
                }
                ControlDB controlDB = new ControlDB();
                string dataForHoId = Common.Utility.GenerateId("DataForHO");
                string seqNo = controlDB.newSequenceID("DataForHO");

                // Nothing is inserted when the DataSet is null, has no tables or the fact table
                // has no rows.
                if (dataForHoDS != null && dataForHoDS.Tables.Count > 0 && dataForHoDS.Tables[factTableName].Rows.Count > 0)
                {
                    DataRow row = dataForHoDS.Tables[factTableName].Rows[0];

                    string strTno = row["TNo"].ToString();

                    //Processing time.
                    string strFactEdt = Common.Utility.CleanDate(row["Edt"].ToString()) + " "
                                        + DateTime.Parse(row["Edt"].ToString()).ToShortTimeString();

                    string strFactTableIdVal = row[factTableNameId].ToString();
                    string strLocID = row["LocID"].ToString();
                    string strPhID = row["PhID"].ToString();

                    //Entry time.
                    string strEDt = Common.Utility.CleanDate(DateTime.Now.ToString()) + " "
                                    + DateTime.Parse(DateTime.Now.ToString()).ToShortTimeString();

                    // WriteXml to a stream writes UTF-8 with the schema inline, so the receiver
                    // can rebuild the DataSet's tables from the bytes alone.
                    MemoryStream memOut = new MemoryStream();
                    dataForHoDS.WriteXml(memOut, XmlWriteMode.WriteSchema);
                    byte[] bytes = memOut.ToArray();

                    //Quary
                    string commandText = "Insert into DataForHO (DataForHoId,FactTableId,EDT,LocId,PhId,FactTable,FactCode,IsNewData,TNo,FactEdt,ByteData,SeqNo) " +
                                           "values (@DataForHoId, @strFactTableIdVal, @strEDt,  @strLocID, @strPhID, @factTableName, @strFactCode, @strIsNewData, @strTno, @strFactEdt, @bytes, @strSeqNo)";

                    DbCommand command = getSqlStringCommand(commandText);
                    addInParameter(command, "@DataForHoId", DbType.String, dataForHoId);
                    addInParameter(command, "@strFactTableIdVal", DbType.String, strFactTableIdVal);
                    // The date strings are passed with DbType.DateTime, leaving the conversion to
                    // the provider.
                    addInParameter(command, "@strEDt", DbType.DateTime, strEDt);
                    addInParameter(command, "@strLocID", DbType.String, strLocID);
                    addInParameter(command, "@strPhID", DbType.String, strPhID);
                    addInParameter(command, "@factTableName", DbType.String, factTableName);
                    addInParameter(command, "@strFactCode", DbType.String, "NA");
                    addInParameter(command, "@strIsNewData", DbType.String, isNewData);
                    addInParameter(command, "@strTno", DbType.String, strTno);
                    addInParameter(command, "@strFactEdt", DbType.DateTime, strFactEdt);
                    addInParameter(command, "@bytes", DbType.Binary, bytes);
                    addInParameter(command, "@strSeqNo", DbType.String, seqNo);

                    this.ExecuteNonQuery(t, command);
                }
            }
        }

        /// <summary>
        /// UPDATE BACKLOG FOR HO databse.
        /// </summary>
        /// <param name="entry">The entry.</param>
        /// <param name="t">The t.</param>
        /// <param name="strUserID">The STR user ID.</param>
        /// <param name="factTableName">Name of the fact table.</param>
        /// <param name="logDesc">The log desc.</param>
        private void UpdateBackLogForHO(DataSet oldDS, DataSet newDS, string logTblId, string logTblName, EntryEnum entry, IDbTransaction t,
                                string strEdt, string strUserID, string factTableName, string logDesc)
        {

            // The HO copy is built when VPN update mode is on or the per-user configuration value
            // "#CM644" equals 1. It makes a one-row DataSet shaped like the log table and hands it
            // to UpdateDataPForHO, which inserts only in VPN mode when isHeadOffice reports false.
            ConfigMastDB CMDB = new ConfigMastDB();
            double configValue = CMDB.getConfigNByID("#CM644", strUserID);

            if (Common.Settings.companyInfo.IsVPNUpdate || configValue == 1)
            {
                DataSet BackLogDS = new DataSet();
                BackLogDS.Tables.Add(logTblName);
                BackLogDS.Tables[0].Columns.Add(logTblName + "id", typeof(string));
                BackLogDS.Tables[0].Columns.Add("factid", typeof(string));
                BackLogDS.Tables[0].Columns.Add("EDt", typeof(System.DateTime));
                BackLogDS.Tables[0].Columns.Add("Mid", typeof(string));
                BackLogDS.Tables[0].Columns.Add("xmlds", typeof(string));
                BackLogDS.Tables[0].Columns.Add("LocId", typeof(string));
                BackLogDS.Tables[0].Columns.Add("PhID", typeof(string));
                BackLogDS.Tables[0].Columns.Add("FactTblName", typeof(string));
                BackLogDS.Tables[0].Columns.Add("TNo", typeof(string));
                BackLogDS.Tables[0].Columns.Add("uid", typeof(string));
                BackLogDS.Tables[0].Columns.Add("LogDesc", typeof(string));

                // The fact id column name is the fact table name plus "id", which every fact table
                // passed here must have.
                string factTableNameId = factTableName + "id";

                DataRow factRow = newDS.Tables[factTableName].Rows[0];
                string strFactTableIdVal = factRow[factTableNameId].ToString();
                string strTno = factRow["TNo"].ToString();
                string strMid = factRow["mid"].ToString();
                string strLocId = factRow["LocId"].ToString();
                string strPhId = factRow["PhId"].ToString();

                string tempXmlFileName = Path.GetTempFileName();
                oldDS.WriteXml(tempXmlFileName, XmlWriteMode.WriteSchema);

                // The XML text is cleaned by CleanString before being stored in the xmlds column.
                string tempXmlString = Common.Utility.CleanString(System.IO.File.ReadAllText(tempXmlFileName));
                System.IO.File.Delete(tempXmlFileName);

                //Add the Data in the Table to be posted to HO
                BackLogDS.Tables[0].Rows.Add(logTblId, strFactTableIdVal, strEdt, strMid, tempXmlString, strLocId, strPhId, factTableName, strTno, strUserID, logDesc);

                // Sent under the log table's name with its "<name>Id" column as the fact id.
                UpdateDataPForHO(BackLogDS, entry, t, logTblName, logTblName + "Id");
            }
        }

        /// <summary>
        /// Updates the photo/sign for HO.
        /// </summary>
        /// <param name="entry">The entry.</param>
        /// <param name="t">The t.</param>
        /// <param name="strEdt">The STR EDT.</param>
        /// <param name="strUserID">The STR user ID.</param>
        /// <param name="factTableName">Name of the fact table.</param>
        /// <param name="logDesc">The log desc.</param>
        public void UpdatePhotoSignForHO(DataSet oldDS, DataSet newDS, string logTblId, string logTblName, EntryEnum entry, IDbTransaction t,
                                string strEdt, string strUserID, string factTableName, string logDesc)
        {
            // Same shape as UpdateBackLogForHO without the uid and LogDesc columns, and gated only
            // by VPN mode with isHeadOffice reporting false.
            LocDB locDb = new LocDB();
            if (Common.Settings.companyInfo.IsVPNUpdate && locDb.isHeadOffice(Common.Settings.companyInfo.ActivePHID) == false)//No Issue Expected for if HO is Not Define in that_PH. Case
            {
                DataSet BackLogDS = new DataSet();
                BackLogDS.Tables.Add(logTblName);
                BackLogDS.Tables[0].Columns.Add(logTblName + "id", typeof(string));
                BackLogDS.Tables[0].Columns.Add("factid", typeof(string));
                BackLogDS.Tables[0].Columns.Add("EDt", typeof(System.DateTime));
                BackLogDS.Tables[0].Columns.Add("Mid", typeof(string));
                BackLogDS.Tables[0].Columns.Add("xmlds", typeof(string));
                BackLogDS.Tables[0].Columns.Add("LocId", typeof(string));
                BackLogDS.Tables[0].Columns.Add("PhID", typeof(string));
                BackLogDS.Tables[0].Columns.Add("FactTblName", typeof(string));
                BackLogDS.Tables[0].Columns.Add("TNo", typeof(string));

                string factTableNameId = factTableName + "id";

                DataRow factRow = newDS.Tables[factTableName].Rows[0];

                string strFactTableIdVal = factRow[factTableNameId].ToString();
                string strTno = factRow["TNo"].ToString();
                string strMid = factRow["mid"].ToString();
                string strLocId = factRow["LocId"].ToString();
                string strPhId = factRow["PhId"].ToString();

                string tempXmlFileName = Path.GetTempFileName();
                oldDS.WriteXml(tempXmlFileName, XmlWriteMode.WriteSchema);

                string tempXmlString = Common.Utility.CleanString(System.IO.File.ReadAllText(tempXmlFileName));
                System.IO.File.Delete(tempXmlFileName);

                //Add the Data in the Table to be posted to HO

                BackLogDS.Tables[0].Rows.Add(logTblId, strFactTableIdVal, strEdt, strMid, tempXmlString, strLocId, strPhId, factTableName, strTno);

                // The fact table name passed on is the log table name, so UpdateDataPForHO reads
                // the one row built above.
                UpdateDataPForHO(BackLogDS, entry, t, logTblName, logTblName + "Id");
            }
        }

        /// <summary>
        /// Updates the data for HO.
        /// </summary>
        /// <param name="dataPForHoDS">The data for ho ds.</param>
        /// <param name="entry">The entry.</param>
        /// <param name="t">The t.</param>
        /// <param name="factTableName">Name of the fact table.</param>
        public void UpdateDataPForHO(DataSet dataPForHoDS, EntryEnum entry, IDbTransaction t, string factTableName, string factTableNameId)
        {
            // Same as UpdateDataForHO but writes into DataPForHO with its own id prefix and
            // sequence.
            LocDB locDb = new LocDB();
            if (Common.Settings.companyInfo.IsVPNUpdate && locDb.isHeadOffice(Common.Settings.companyInfo.ActivePHID) == false)//No Issue Expected for if HO is Not Define in that_PH. Case
            {
                string isNewData = "1"; // if any record is new set true or 1 otherwise 0 means false
                if (entry != EntryEnum.Create)
                {
                    isNewData = "0";
                }
                ControlDB controlDB = new ControlDB();
                string dataPForHoId = Common.Utility.GenerateId("DataPForHO");
                string seqNo = controlDB.newSequenceID("DataPForHO");

                if (dataPForHoDS != null && dataPForHoDS.Tables.Count > 0 && dataPForHoDS.Tables[factTableName].Rows.Count > 0)
                {
                    DataRow row = dataPForHoDS.Tables[factTableName].Rows[0];

                    string strTno = row["TNo"].ToString();

                    //Processing time.
                    string strFactEdt = Common.Utility.CleanDate(row["Edt"].ToString()) + " "
                                        + DateTime.Parse(row["Edt"].ToString()).ToShortTimeString();

                    string strFactTableIdVal = row[factTableNameId].ToString();
                    string strLocID = row["LocID"].ToString();
                    string strPhID = row["PhID"].ToString();

                    //Entry time.
                    string strEDt = Common.Utility.CleanDate(DateTime.Now.ToString()) + " "
                                    + DateTime.Parse(DateTime.Now.ToString()).ToShortTimeString();

                    MemoryStream memOut = new MemoryStream();
                    dataPForHoDS.WriteXml(memOut, XmlWriteMode.WriteSchema);
                    byte[] bytes = memOut.ToArray();

                    //Quary
                    string commandText = "Insert into DataPForHO (DataPForHoId,FactTableId,EDT,LocId,PhId,FactTable,FactCode,IsNewData,TNo,FactEdt,ByteData,SeqNo) " +
                                           "values (@DataPForHoId, @strFactTableIdVal, @strEDt,  @strLocID, @strPhID, @factTableName, @strFactCode, @strIsNewData, @strTno, @strFactEdt, @bytes, @SeqNo)";

                    DbCommand command = getSqlStringCommand(commandText);
                    addInParameter(command, "@DataPForHoId", DbType.String, dataPForHoId);
                    addInParameter(command, "@strFactTableIdVal", DbType.String, strFactTableIdVal);
                    addInParameter(command, "@strEDt", DbType.DateTime, strEDt);
                    addInParameter(command, "@strLocID", DbType.String, strLocID);
                    addInParameter(command, "@strPhID", DbType.String, strPhID);
                    addInParameter(command, "@factTableName", DbType.String, factTableName);
                    addInParameter(command, "@strFactCode", DbType.String, "NA");
                    addInParameter(command, "@strIsNewData", DbType.String, isNewData);
                    addInParameter(command, "@strTno", DbType.String, strTno);
                    addInParameter(command, "@strFactEdt", DbType.DateTime, strFactEdt);
                    addInParameter(command, "@bytes", DbType.Binary, bytes);
                    addInParameter(command, "@SeqNo", DbType.String, seqNo);

                    this.ExecuteNonQuery(t, command);
                }
            }
        }

        /// <summary>
        /// Sends pending DataPForHO batches: it calls itself again whenever getDataPForHOandUpdate
        /// reports success, continuing until a call returns false. The lock on this is re-entrant
        /// for the same thread, so the recursion does not block itself.
        /// </summary>
        public void sendDataPForHO()
        {
            lock (this)
            {

                VPN_HelperDB VPNH_DB;

                LocDB loc_DB = new LocDB();
                if (Common.Settings.companyInfo.IsVPNUpdate && loc_DB.isHeadOffice(Common.Settings.companyInfo.ActivePHID) == false)//No Issue Expected for if HO is Not Define in that_PH. Case
                {
                    try
                    {
                        VPNH_DB = new VPN_HelperDB();
                        if (VPNH_DB.getDataPForHOandUpdate())
                        {
                            sendDataPForHO();
                        }
                    }
                    catch (Exception ee)
                    {
                        // Errors are shown in a message box and not rethrown, so the method
                        // returns normally after showing the message.
                        MessageBox.Show(ee.ToString());
                    }
                }
            }
        }

        public void postanyway(DataSet ds, EntryEnum entry)
        {
            try
            {
                // Uses the default configured database; any failure is wrapped again here with the
                // DataSet.
                postanyway(ds, entry, string.Empty);
            }


            catch (Exception e)
            {
                throw new DALException("Updatefailure", e, ds);
            }
        }
        /// <summary>
        /// A non-empty connection string selects that database; otherwise the default configured
        /// database is created, which clears usesGivenConString so the cloud string applies.
        /// </summary>
        public void postanyway(DataSet ds, EntryEnum entry, string connectionString)
        {
            try
            {

                if (connectionString != null && connectionString != string.Empty)
                {
                    db = CreateDataBase(getDefaultProviderName(), connectionString);
                }
                else
                {
                    db = CreateDataBase();
                }

                using (IDbConnection insertConnection = GetConnection())
                {
                    // Create marks each row's R with 10 and saves the rows directly; any other
                    // entry writes proposed copies through ProposedUpdate. Both run under a
                    // serializable transaction, and the DataSet must already carry the preparation
                    // mark.
                    if (entry == EntryEnum.Create)
                    {
                        fillSendApproveFlag(ds, entry);
                        using (IDbTransaction insertTransaction = insertConnection.BeginTransaction(IsolationLevel.Serializable))
                        {

                            UpdateDataset(ds, entry, insertTransaction);

                            insertTransaction.Commit();
                        }
                    }
                    else                 //post proposed
                    {
                        using (IDbTransaction insertTransaction = insertConnection.BeginTransaction(IsolationLevel.Serializable))
                        {
                            ProposedUpdate(ds, entry, insertTransaction);
                            insertTransaction.Commit();
                        }
                    }
                }
            }


            catch (Exception e)
            {
                throw new DALException("Updatefailure", e, ds);
            }
        }

        /// <summary>
        /// Prepares the DataSet from its fact table, then saves it in a read-committed transaction
        /// on a new connection. Returns true after commit; any failure is wrapped in DALException,
        /// so failures surface as exceptions rather than as false.
        /// </summary>
        public bool postEntryMode(DataSet entryModeDS, string factTableName, EntryEnum entry)
        {
            bool result = false;
            try
            {
                this.prepareDsForUpdation(entryModeDS, factTableName, entry);

                using (IDbConnection conn = GetConnection())
                {
                    IDbTransaction t = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                    this.UpdateDataset(entryModeDS, entry, t);
                    t.Commit();
                    result = true;
                }

            }
            catch (Exception e)
            {
                throw new DALException("Update Failure", e, entryModeDS);
            }
            return result;
        }

        /// <summary>
        /// Create sets R to 10 and Modify to 11 on every row of every table; other entry types
        /// leave rows as they are.
        /// </summary>
        private void fillSendApproveFlag(DataSet ds, EntryEnum entry)
        {
            foreach (System.Data.DataTable tbl in ds.Tables)
            {
                foreach (System.Data.DataRow rw in tbl.Rows)
                {
                    if (entry == EntryEnum.Create)
                    {
                        rw["R"] = 10;
                    }
                    if (entry == EntryEnum.Modify)
                    {
                        rw["R"] = 11;
                    }
                }
            }
        }

        /// <summary>
        /// Writes a proposed version instead of changing existing rows: each current row is copied
        /// into a schema clone with a fresh key and BID holding the old key, flagged through
        /// fillSendApproveFlag, and saved as new rows.
        /// </summary>
        public void ProposedUpdate(DataSet ds, EntryEnum entry, IDbTransaction t)
        {
            DataSet modifiedDs = ds.Clone();

            ds.EnforceConstraints = false;
            foreach (DataTable tbl in ds.Tables)
            {
                PerformProposedData(tbl, ds.Tables[tbl.TableName], modifiedDs.Tables[tbl.TableName]);
            }

            fillSendApproveFlag(modifiedDs, entry);
            UpdateDataset(modifiedDs, entry, t);
        }

        private void PerformProposedData(DataTable oldtbl, DataTable newtbl, DataTable modifiedTbl)
        {
            string primaryKeyName = oldtbl.PrimaryKey[0].ColumnName.ToString().ToLower();

            foreach (DataRow rw in oldtbl.Rows)
            {
                string oldId = string.Empty;
                string backlogId = Common.Utility.GenerateId(oldtbl.TableName);
                DataRow modifiedRow = modifiedTbl.NewRow();


                // A deleted row has no current version; the first one met ends the method for this
                // table.
                if (rw.HasVersion(DataRowVersion.Current) == false)
                {
                    return;
                }

                foreach (DataColumn col in oldtbl.Columns)
                {
                    modifiedRow[col.ToString()] = rw[col, DataRowVersion.Current];
                    if (col.ToString().ToLower() == primaryKeyName)
                    {
                        oldId = rw[col].ToString();
                        modifiedRow[col.ToString()] = backlogId;
                    }
                }

                // BID records which existing row the proposed copy stands for.
                modifiedRow["BID"] = oldId;

                modifiedTbl.Rows.Add(modifiedRow);
            }

        }

        private IDbCommand CreateCommand(IDbConnection connection, string spName, params string[] sourceColumns)
        {
            if (connection == null) throw new ArgumentNullException("connection");
            if (spName == null || spName.Length == 0) throw new ArgumentNullException("spName");

            // Only connection is checked; the command comes from the library with parameters
            // mapped to the given source columns.
            return this.db.GetStoredProcCommandWithSourceColumns(spName, sourceColumns);
        }

        #endregion

        /// <summary>
        /// Adds the in parameter.
        /// </summary>
        /// <param name="command">The System.Data.Common.DbCommand.</param>
        /// <param name="name">The name.</param>
        /// <param name="dbType">The database type.</param>
        public void addInParameter(DbCommand command, string name, DbType dbType)
        {
            // Adds an input parameter with no value, to be set later with setParameterValue.
            this.db.AddInParameter(command, name, dbType);
        }

        /// <summary>
        /// Adds the in parameter.
        /// </summary>
        /// <param name="command">The System.Data.Common.DbCommand.</param>
        /// <param name="name">The name.</param>
        /// <param name="dbType">The database type.</param>
        /// <param name="value">The value.</param>
        public void addInParameter(DbCommand command, string name, DbType dbType, object value)
        {
            this.db.AddInParameter(command, name, dbType, value);
        }

        ///<summary>
        ///Adds the in-out parameter.
        ///</summary>
        ///<param name="command">The System.Data.Common.DbCommand.</param>
        ///<param name="name">The name.</param>
        ///<param name="dbType">The database type.</param>
        ///<param name="sourceColumn">The source column.</param>
        ///<param name="sourceVersion">The version of the source column.</param>
        public void addInParameter(DbCommand command, string name, DbType dbType, string sourceColumn, DataRowVersion sourceVersion)
        {
            // Binds the parameter to a DataRow column and version for adapter-driven updates.
            this.db.AddInParameter(command, name, dbType, sourceColumn, sourceVersion);
        }

        /// <summary>
        /// Adds the out parameter.
        /// </summary>
        /// <param name="command">The System.Data.Common.DbCommand.</param>
        /// <param name="name">The name.</param>
        /// <param name="dbType">The database type.</param>
        /// <param name="size">The size.</param>
        public void addOutParameter(DbCommand command, string name, DbType dbType, int size)
        {
            //handle the OUTPUT Parameter of DbType.Decimal
            if (dbType == DbType.Decimal)
            {
                // Decimal output parameters are declared as Double instead, so their values come
                // back as double.
                dbType = DbType.Double;
            }
            this.db.AddOutParameter(command, name, dbType, size);
        }


        /// <summary>
        /// Adds the in-out parameter.
        /// </summary>
        /// <param name="command">The System.Data.Common.DbCommand.</param>
        /// <param name="name">The name.</param>
        /// <param name="dbType">The database type.</param>
        /// <param name="direction">The direction the parameter will be used.</param>
        /// <param name="sourceColumn">The source column.</param>
        /// <param name="sourceVersion">The version of the source column.</param>
        /// <param name="value">The value.</param>
        public void addParameter(DbCommand command, string name, DbType dbType, ParameterDirection direction, string sourceColumn, DataRowVersion sourceVersion, Object value)
        {
            this.db.AddParameter(command, name, dbType, direction, sourceColumn, sourceVersion, value);
        }


        /// <summary>
        /// Adds the in-out parameter.
        /// </summary>
        /// <param name="command">The System.Data.Common.DbCommand.</param>
        /// <param name="name">The name.</param>
        /// <param name="dbType">The database type.</param>
        /// <param name="size">The size.</param>
        /// <param name="direction">The direction the parameter will be used.</param>
        /// <param name="nullable">A <see cref="T:System.Boolean" /> value indicating whether the parameter accepts null values.</param>
        /// <param name="precision">The total number of digits to the left and right of the decimal point to which <see cref="T:System.Data.SqlTypes.SqlDecimal.Value" /> is resolved.</param>
        /// <param name="scale">The total number of decimal places to which <see cref="T:System.Data.SqlTypes.SqlDecimal.Value" /> is resolved.</param>
        /// <param name="sourceColumn">The source column.</param>
        /// <param name="sourceVersion">The version of the source column.</param>
        /// <param name="value">The value.</param>
        public void addParameter(DbCommand command, string name, DbType dbType, int size, ParameterDirection direction,
            bool nullable, byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, object value)
        {
            this.db.AddParameter(command, name, dbType, size, direction, nullable, precision, scale, sourceColumn, sourceVersion, value);
        }

        /// <summary>
        /// To set value of the parameter
        /// </summary>
        /// <param name="command">The System.Data.Common.DbCommand.</param>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="value">The value.</param>
        public void setParameterValue(DbCommand command, string parameterName, object value)
        {
            this.db.SetParameterValue(command, parameterName, value);
        }

        /// <summary>
        /// Text commands from this helper get a 100000 timeout; several callers raise it further.
        /// </summary>
        public DbCommand getSqlStringCommand(string query)
        {
            DbCommand command = this.db.GetSqlStringCommand(query);
            command.CommandTimeout = 100000;
            return command;
        }

        public Object getParameterValue(DbCommand command, string name)
        {
            return db.GetParameterValue(command, name);
        }

        /// <summary>
        /// Gets the stored proc command.
        /// </summary>
        /// <param name="storedProcedureName">Name of the stored procedure.</param>
        /// <returns></returns>
        public DbCommand getStoredProcCommand(string storedProcedureName)
        {
            DbCommand command = db.GetStoredProcCommand(storedProcedureName);
            command.CommandTimeout = 100000;
            return command;
        }



        public DbCommand getStoredProcCommand(string storedProcedureName, params Object[] parameterValues)
        {
            // The library fills the procedure's parameters from parameterValues in order, which
            // relies on discovering the procedure's parameters from the database.
            DbCommand command = db.GetStoredProcCommand(storedProcedureName, parameterValues);
            command.CommandTimeout = 100000;
            return command;
        }


        /// <summary>
        /// Gets the stored proc command with source columns.
        /// </summary>
        /// <param name="storedProcedureName">Name of the stored procedure.</param>
        /// <param name="sourceColumns">The source columns.</param>
        /// <returns></returns>
        public DbCommand getStoredProcCommandWithSourceColumns(string storedProcedureName, params string[] sourceColumns)
        {
            // No timeout is set here, unlike the other command helpers.
            return db.GetStoredProcCommandWithSourceColumns(storedProcedureName, sourceColumns);
        }

        /// <summary>
        /// Create a database based on default configuration provider.
        /// </summary>
        /// <returns>The database.</returns>
        private Database CreateDataBase()
        {
            //if return null have a look at you're default database existence in the configuration file
            try
            {
                usesGivenConString = false;
                // Creates the library's default database from configuration; the flag cleared
                // above lets the cloud override apply again.
                return DatabaseFactory.CreateDatabase();
            }
            catch (Exception ex)
            {
                // The rethrown exception keeps the message and inner exception but not the
                // original exception object or its stack trace.
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Create a database based on a specified name for the specified connection.
        /// </summary>
        /// <param name="keyValue">name of the database configuration.</param>
        /// <returns>The database.</returns>
        private Database CreateDataBase(string keyValue)
        {
            //if return null have a look at you're default database existence in the configuration file
            try
            {
                return DatabaseFactory.CreateDatabase(keyValue);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Creates a Database object by using the specified connection string and data provider.
        /// </summary>
        /// <param name="provider">The DbProviderFactory object to use to create the DbConnection.</param>
        /// <param name="connectionString">The connection string for the database.</param>
        /// <returns>A Database object.</returns>
        private Database CreateDataBase(string provider, string connectionString)
        {
            try
            {
                // The string is saved to the executable's configuration under a per-user temporary
                // key, and the database is created from that key.
                string keyName = AddConnectionKey(connectionString, provider);
                usesGivenConString = true;

                return DatabaseFactory.CreateDatabase(keyName);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Create a connection for the current database configuration.
        /// </summary>
        /// <returns>The connection.</returns>
        public IDbConnection CreateConnection()
        {
            try
            {
                IDbConnection conn = db.CreateConnection();

                // The cached cloud string replaces the connection string only when one has been
                // fetched and db was not built from an explicit string; after
                // ExecuteScalar(connectionString, ...) the given string is used even in cloud
                // mode.
                if (cloudConKey != null && !usesGivenConString)
                {
                    if (!string.IsNullOrEmpty(cloudConKey))
                        conn.ConnectionString = cloudConKey;
                }



                return conn;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// A IDbDataAdapter represents a set of data commands and a database connection that are used to fill the DataSet and update a SQL data source.
        /// </summary>
        /// <returns>The data adapter.</returns>
        public IDbDataAdapter GetDataAdapter()
        {
            return db.GetDataAdapter();
        }

        /// <summary>
        /// To Create an connection, and open it.
        /// </summary>
        /// <returns>a connection opened.</returns>
        public IDbConnection GetConnection()
        {
            // Returns an open connection that the caller must dispose.
            IDbConnection conn = CreateConnection();
            conn.Open();
            return conn;
        }

        /// <summary>
        /// To GetAppDataBaseName
        /// </summary>
        /// <returns>the database name.</returns>
        public String getDataBaseName()
        {
            string dbName;
            using (DbConnection conn = (DbConnection)this.GetConnection())
            {
                // Opens a connection only to read the database name, then disposes it.
                dbName = conn.Database;
            }
            return dbName;
        }

        /// <summary>
        /// To GetAppDataSourceName
        /// </summary>
        /// <returns>the data source name.</returns>
        public String getDataSourceName()
        {
            string dataSourceName = "";
            string strSoftware, strPridalinCustId;
            if (isCloudClient(out strSoftware, out strPridalinCustId))
            {
                // For cloud clients the name is rebuilt from the configured path, e.g.
                // "Cloud\App7\Cust42", so no connection is opened.
                dataSourceName = "Cloud\\" + strSoftware + "\\" + strPridalinCustId;
            }
            else
            {
                using (DbConnection conn = (DbConnection)this.GetConnection())
                {
                    dataSourceName = conn.DataSource;
                }
            }
            return dataSourceName;
        }

        /// <summary>
        /// To GetEntry Date
        /// </summary>
        public DateTime GetEntrydt()
        {
            DateTime edt = DateTime.Now;
            using (IDbConnection con = GetConnection())
            {
                // Asks the server for the entry time through stored procedure GetEntryDT; a null
                // result keeps the local clock value. The text is parsed with DateTime.Parse under
                // the current culture.
                object result = this.ExecuteScalar(con, CommandType.StoredProcedure, "GetEntryDT");

                if (result != null && result != string.Empty)
                {
                    edt = DateTime.Parse(result.ToString());
                }
            }
            return edt;
        }

        /// <summary>
        /// Modify the connection string timeout
        /// </summary>
        /// <returns>new connection string.</returns>
        public string modifyTimeout(string connectionString, string newTimeout)
        {
            // Replaces the first part whose key starts with "timeout" (case-insensitive).
            // "Server=a;Timeout=30;Database=b" becomes "Server=a;timeout=600;;Database=b", since
            // the new part carries its own semicolon. Keys such as "Connect Timeout" do not start
            // with "timeout" and are left alone; with no match the string is rebuilt unchanged.
            string result = string.Empty;
            string[] parts = connectionString.Split(';');
            int i = 0;
            while (i < parts.Length)
            {
                if (parts.GetValue(i).ToString().ToLower().StartsWith("timeout"))
                {
                    parts.SetValue("timeout=" + newTimeout + ";", i);
                    break;
                }
                i++;
            }
            return String.Join(";", parts);

        }

        /// <summary>
        /// Sets the connection by changing the datasource and database.
        /// </summary>
        /// <returns>IsConnectionChange.</returns>
        public static bool setActiveConnection(string connectionKey)
        {
            // Validates and records the active connection for a configuration key: throws when the
            // key is missing, notes whether its data source is a cloud one, opens a test
            // connection with timeout 600 through a new DataBase, and stores key, connection
            // string, server and database in DBConnectionInfo. Returns true or throws.
            string cloudServer = "";
            bool IsCloudDB = false;

            if (System.Configuration.ConfigurationManager.ConnectionStrings[connectionKey] == null)
            {
                throw new Exception(connectionKey + " Not found in app.config file");
            }
            else
            {
                Microsoft.Practices.EnterpriseLibrary.Data.Database database = Microsoft.Practices.EnterpriseLibrary.Data.DatabaseFactory.CreateDatabase(connectionKey);
                System.Data.Common.DbConnection tstConn = database.CreateConnection();
                if (tstConn.DataSource.ToUpper().StartsWith("CLOUD"))
                {
                    IsCloudDB = true;
                    cloudServer = tstConn.DataSource;
                }


                // Constructing DataBase with the key runs the cloud check and, for a cloud source,
                // the server request.
                DataBase db = new DataBase(connectionKey);



                using (DbConnection conn = (DbConnection)db.CreateConnection())
                {
                    string preConnString = conn.ConnectionString;
                    string preServer = conn.DataSource;
                    string preDb = conn.Database;

                    // For cloud databases the recorded server keeps the configured "Cloud..." data
                    // source rather than the server inside the fetched string.
                    if (!IsCloudDB)
                        cloudServer = preServer;

                    string tempConnString = db.modifyTimeout(preConnString, "600");

                    try
                    {
                        // Opening with the modified string only proves the connection works; the
                        // string recorded below is the unmodified one.
                        conn.ConnectionString = tempConnString;
                        conn.Open();
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Please check  applicaion config file [exe.config] " + ex.Message);
                    }
                    finally
                    {
                        conn.Close();
                        conn.Dispose();
                    }
                    DBConnectionInfo.setDBConnectionInfoInstance(connectionKey, preConnString, cloudServer, preDb);

                }
            }
            return true;
        }

        /// <summary>
        /// add a connection string in the application config. then refresh it so it can be used immediatly
        /// </summary>
        /// <param name="connectionString">the connection string to use.</param>
        /// <returns>the key name under which the connection string was saved.</returns>
        public static string AddConnectionKey(string connectionString, string strProviderName)
        {
            // One key per user: a user id "#U12" gives "TempSU12", so each call overwrites that
            // user's earlier entry.
            string keyName = "Temp" + Common.Settings.userInfo.userId.Replace('#', 'S');
            return AddConnectionKey(keyName, connectionString, strProviderName);
        }



        /// <summary>
        /// add a connection string in the application config. then refresh it so it can be used immediatly
        /// </summary>
        /// <param name="keyName"></param>
        /// <param name="connectionString">the connection string to use.</param>
        /// <returns>the key name under which the connection string was saved.</returns>
        public static string AddConnectionKey(string keyName, string connectionString, string strProviderName)
        {
            // Opens the configuration file of the entry assembly; saving writes that file, so the
            // process needs write access to its folder.
            System.Configuration.Configuration config = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Reflection.Assembly.GetEntryAssembly().Location);

            System.Configuration.ConnectionStringsSection connStrings = config.GetSection("connectionStrings") as System.Configuration.ConnectionStringsSection;

            // An empty provider defaults to SqlClient.
            if (String.IsNullOrEmpty(strProviderName))
            {
                strProviderName = "System.Data.SqlClient";
            }

            if (connStrings.ConnectionStrings[keyName] == null)
            {
                System.Configuration.ConnectionStringSettings newConnStr = new System.Configuration.ConnectionStringSettings(keyName, connectionString, strProviderName);
                connStrings.ConnectionStrings.Add(newConnStr);
                // Make sure it saves
                connStrings.SectionInformation.ForceSave = true;
            }
            else
            {
                connStrings.ConnectionStrings[keyName].ConnectionString = connectionString;
                connStrings.ConnectionStrings[keyName].ProviderName = strProviderName;
                connStrings.ConnectionStrings[keyName].Name = keyName;

            }

            // Save config
            config.Save();

            // Refresh ConfigurationManager with new settings 
            System.Configuration.ConfigurationManager.RefreshSection("connectionStrings");
            // RefreshSection ran before this return, so lookups through ConfigurationManager see
            // the new key at once.
            return keyName;
        }

        /// <summary>
        /// To GetApp Defaultc  ProviderName
        /// </summary>
        /// <returns>the provider name.</returns>
        public static string getDefaultProviderName()
        {
            // Always SqlClient, for every connection-string overload in this class.
            return "System.Data.SqlClient";
        }

        /// <summary>
        /// To GetApp ProviderName
        /// </summary>
        /// <returns>the provider name.</returns>
        public static string getProviderName(DatabaseTypeEnum providerEnum)
        {
            // Only SqlBase maps to SqlClient; every other value maps to OracleClient.
            string returnValue = string.Empty;
            if (providerEnum == DatabaseTypeEnum.SqlBase)
            {
                returnValue = "System.Data.SqlClient";
            }
            else
            {
                returnValue = "System.Data.OracleClient";
            }
            return returnValue;
        }
        #region customized Update Methode

        /// <summary>
        /// Stamps phid, EDT and TNo on every non-deleted row of every table except HISTMAST,
        /// HISTDET and DIGITRAN, so all other tables need these columns. For a Create with a TNo
        /// that sorts before the company's last sent TNo, a new number from TranDB replaces it:
        /// "T0005" against "T0010" compares below zero and is replaced.
        /// </summary>
        private void fillEdtTNo(DataSet ds, EntryEnum entry, DateTime eDt, string strTNo)
        {
            if (strTNo != string.Empty && entry == EntryEnum.Create)
            {
                CompanyDB companyDB = new CompanyDB();
                string strLastSendTNo = companyDB.getSendTno();
                if (strTNo.CompareTo(strLastSendTNo) < 0)
                {
                    strTNo = TranDB.getTranNo();
                }
            }
            foreach (DataTable tbl in ds.Tables)
            {
                if (tbl.TableName.ToUpper() == "HISTMAST"
                    || tbl.TableName.ToUpper() == "HISTDET" || tbl.TableName.ToUpper() == "DIGITRAN")
                {

                }
                else
                    foreach (DataRow rw in tbl.Rows)
                    {
                        if (rw.RowState == DataRowState.Deleted)
                        {
                            //do nothing
                        }
                        else
                        {
                            rw["phid"] = Common.Settings.companyInfo.ActivePHID;
                            rw["EDT"] = eDt;
                            rw["TNo"] = strTNo;
                        }

                    }
            }
        }

        /// <summary>
        /// For each pending deleted row, a copy with the original values and R set to 5 is merged
        /// into ds as an added row, so the save also writes a row flagged 5. rivertUpdateDs and the
        /// save failure path remove these copies again.
        /// </summary>
        private void fillRstateForDeleted(DataSet ds)
        {
            DataSet deletedDs = new DataSet();
            DataSet appendingDS = null;

            deletedDs = ds.GetChanges(DataRowState.Deleted);
            if (deletedDs != null)
            {
                appendingDS = deletedDs.Clone();

                foreach (DataTable tbl in deletedDs.Tables)
                {
                    foreach (DataRow rw in tbl.Rows)
                    {
                        DataRow newrow = appendingDS.Tables[tbl.TableName].NewRow();
                        foreach (DataColumn col in tbl.Columns)
                        {
                            if (col.ColumnName.ToLower() != "r")
                            {
                                newrow[col.ColumnName] = rw[col.ColumnName, DataRowVersion.Original];
                            }
                            else
                            {
                                if (col.ColumnName.ToLower() == "r")
                                {
                                    newrow[col.ColumnName] = 5;
                                }
                            }
                        }
                        appendingDS.Tables[tbl.TableName].Rows.Add(newrow);

                    }

                }

                // preserveChanges false lets incoming values win where rows match on a primary
                // key.
                ds.Merge(appendingDS, false);


            }
        }

        /// <summary>
        /// Preparation pipeline: UpdateFlagAsItIs DataSets only get stamped. Otherwise designer
        /// mode shows the data for checking and may refuse it; the Company row's lastlogDt is read;
        /// the mark is set; a working set is chosen (entryds itself for Create, its changes
        /// otherwise); the server time must not precede lastlogDt; deleted rows get R=5 copies;
        /// rows are stamped when postEDT is true; and for non-Create saves the working copy is
        /// merged back when the first table has a primary key.
        /// </summary>
        private void prepareDsForUpdation(DataSet entryds, EntryEnum entry, DateTime eDt, string strTNo, bool postEDT)
        {


            if (entryds.ExtendedProperties.Contains("UpdateFlagAsItIs"))
            {
                fillEdtTNo(entryds, entry, eDt, strTNo);

                return;

            }


            if (System.Configuration.ConfigurationManager.AppSettings["DesignerOrUser"] != null && System.Configuration.ConfigurationManager.AppSettings["DesignerOrUser"].ToLower() == "designer")
            {
                Common.TestDataSet.canPost = true;
                Common.TestDataSet.errorColMsg = string.Empty;
                Common.TestDataSet.ShowGrid(entryds);
                if (!Common.TestDataSet.canPost)
                {
                    throw (new Exception("Cannot post empty string to " + Common.TestDataSet.errorColMsg + " fields."));
                }
            }
            // Assumes one Company row matching R = 0 AND T = 0; with none, Rows[0] below throws.
            string strChkLst = "SELECT Company.lastlogDt FROM Company WHERE R = 0 AND T = 0";
            DataSet dsLst = null;

            using (IDbConnection conn = this.GetConnection())
            {
                dsLst = this.ExecuteDataset(conn, CommandType.Text, strChkLst);
            }


            // The mark is set even when nothing has changed, so a later UpdateDataset call is
            // accepted and simply finds no changes.
            if (!entryds.ExtendedProperties.Contains("PrepareDSForUpdation"))
            {
                entryds.ExtendedProperties.Add("PrepareDSForUpdation", true);
            }




            DataSet ds;
            if (entry == EntryEnum.Create)
            {
                ds = entryds;
            }
            else
            {
                // GetChanges returns a separate copy, or null when nothing is pending, which skips
                // the remaining steps.
                ds = entryds.GetChanges();
            }

            if (ds != null)
            {

                object objEdt = this.GetEntrydt();
                if (dsLst != null)
                {
                    object resultlstDt = dsLst.Tables[0].Rows[0]["LastLogDt"];
                    if (resultlstDt != (object)string.Empty && resultlstDt != DBNull.Value && resultlstDt != null)
                    {
                        // Rejects saving when the server's entry time is earlier than the
                        // company's last log time.
                        if (DateTime.Parse(objEdt.ToString()) < DateTime.Parse(resultlstDt.ToString()))
                        {
                            throw (new Exception("System Date should not be less than " + resultlstDt.ToString() + "..!Please Check the System Date."));
                        }
                    }
                }

                if (strTNo == null)
                {
                    strTNo = string.Empty;
                }
                // Runs before stamping, so the R=5 copies are stamped too.
                fillRstateForDeleted(ds);

                if (postEDT)
                {
                    fillEdtTNo(ds, entry, eDt, strTNo);
                }

                // To move back this data to Client,
                // will merge the Data whose primary key must be defined.

                if (entry != EntryEnum.Create && entryds.Tables[0].PrimaryKey.Length > 0)
                    entryds.Merge(ds);


            }
        }


        /// <summary>
        /// Resets Phid to Origin State For modification During Internet VPN post svaing To cLient if the Trasaction Is Modified Transaction Disconnected Client.
        /// </summary>
        /// <param name="ds">DataSet.</param>
        /// <param name="factTableName">FactTable Name.</param>
        public void ResetPhidtoOriginStateForModified(DataSet ds, string factTableName, EntryEnum entry)
        {
            // Refuses a DataSet with pending deleted rows. For Modify, when the fact row's
            // original phid differs from ActivePHID, every row with an original version gets its
            // phid reset to that original value.
            if (ds.GetChanges(DataRowState.Deleted) != null)
            {
                throw (new Exception("You never Called dataBase.prepareDsForUpdation method before ResetPhidtoOriginState."));
            }
            else
                if (!(entry != EntryEnum.Modify || !(ds.Tables[factTableName].Rows[0]["phid", DataRowVersion.Original].ToString() != Common.Settings.companyInfo.ActivePHID)))
                {
                    foreach (DataTable tbl in ds.Tables)
                    {
                        foreach (DataRow rw in tbl.Rows)
                        {

                            if (rw.HasVersion(DataRowVersion.Original))
                            {
                                rw.BeginEdit();
                                rw["phid"] = rw["phid", DataRowVersion.Original];
                                rw.EndEdit();
                            }
                        }
                    }
                }
        }

        /// <summary>
        /// UpdateFlagAsItIs DataSets are only checked for a single LogMast row and stamped;
        /// everything else goes through the full preparation with stamping enabled.
        /// </summary>
        public void prepareDsForUpdation(DataSet ds, EntryEnum entry, DateTime eDt, string strTNo)
        {

            if (ds.ExtendedProperties.Contains("UpdateFlagAsItIs"))
            {
                if (!validateUpdateFlagAsItIsSettings(ds))
                {
                    throw new Exception("LogMast Table has multiple rows !");
                }
                fillEdtTNo(ds, entry, eDt, strTNo);

                return;

            }
            this.prepareDsForUpdation(ds, entry, eDt, strTNo, true);
        }

        /// <summary>
        /// Entry point that derives the entry time and TNo from the fact table. It requires a
        /// named, existing fact table with at least one row. Non-Modify entries need a filled TNO;
        /// for Modify, TNO must equal its original value and a row whose R is 2 is rejected. The
        /// entry time comes from the server.
        /// </summary>
        public void prepareDsForUpdation(DataSet ds, string factTableName, EntryEnum entry)
        {
            if (ds.ExtendedProperties.Contains("UpdateFlagAsItIs"))
            {
                if (!validateUpdateFlagAsItIsSettings(ds))
                {
                    throw new Exception("LogMast Table has multiple rows !");
                }
                // The EDT value is cast directly, so it must already hold a DateTime.
                fillEdtTNo(ds, entry, (DateTime)ds.Tables[factTableName].Rows[0]["EDT"], ds.Tables[factTableName].Rows[0]["TNo"].ToString());
                return;

            }
            if (ds != null)
            {
                if (factTableName == null || factTableName == string.Empty)
                {
                    throw new Exception("FactTable name is not defined.");
                }

                if (!ds.Tables.Contains(factTableName))
                {
                    throw new Exception("Invalid FactTable name.");
                }

                if (ds.Tables[factTableName].Rows.Count <= 0)
                {
                    throw new Exception("There is no rows in FactTable (" + factTableName + ").");
                }

                DataRow rw = ds.Tables[factTableName].Rows[0];

                if (entry != EntryEnum.Modify)
                {
                    if (rw["TNO"] == DBNull.Value || rw["TNO"] == null || rw["TNO"].ToString().Trim() == string.Empty)
                    {
                        throw new Exception("Transaction No.(TNO) is not filled to FactTable (" + factTableName + ")." +
                            "Please see that fill the TNO to FactTable Before calling the 'PrepareDSForUpdation' Method.");
                    }
                }
                else
                {
                    // Equals compares the boxed current and original values, so an unchanged TNO
                    // of the same type passes.
                    if (!(rw["TNO"].Equals(rw["TNO", DataRowVersion.Original])))
                    {

                        throw new Exception("Alert to The Programmer    Do not Change TNO in EntryEnum.Modify");
                    }

                    // The double negation reduces to: throw when R is not null and equals 2.
                    if (!(rw["R"] == DBNull.Value || int.Parse(rw["R"].ToString()) != 2))
                    {
                        throw (new Exception("Record is  deleted by other user " + factTableName));
                    }
                }

                object edt = GetEntrydt();

                object strTNo = string.Empty;
                // A deleted fact row leaves TNo empty because its current values are unreadable.
                if (rw.RowState != DataRowState.Deleted)
                    strTNo = rw["TNO"];

                this.prepareDsForUpdation(ds, entry, DateTime.Parse(edt.ToString()), strTNo.ToString());
            }
        }

        public void prepareDsForUpdationWithoutEDT(DataSet ds)
        {
            // postEDT false means no stamping happens, so the fixed date and null TNo are never
            // written to rows.
            this.prepareDsForUpdation(ds, EntryEnum.Modify, DateTime.Parse("01/01/1800"), null, false);
        }

        /// <summary>
        /// Removes the R=5 copies added by fillRstateForDeleted, except for UpdateFlagAsItIs
        /// DataSets. Deleting an added row removes it outright rather than marking it deleted.
        /// </summary>
        public void rivertUpdateDs(DataSet ds)
        {
            if (!ds.ExtendedProperties.Contains("UpdateFlagAsItIs"))
            {
                foreach (DataTable tbl in ds.Tables)
                {
                    DataRow[] rws = tbl.Select("R=5");
                    if (rws.Length > 0)
                    {
                        for (int i = 0; i < rws.Length; i++)
                        {
                            rws[i].Delete();
                        }
                    }
                }


            }
        }

        /// <summary>
        /// Builds in lockDS a table named lockTblName with one key column whose rows are the
        /// non-empty ids from sourceTblFieldName, each marked Modified. The field name must end
        /// with "id" case-insensitively and exist in the source table.
        /// </summary>
        private void lockDataset(DataSet sourceDS, string sourceTblName, string sourceTblFieldName,
            DataSet lockDS, string lockTblName)
        {
            if (sourceDS != null)
            {
                if (lockDS == null)
                {
                    throw (new Exception("You cannot pass null value to the lockDS parameter." +
                        "Please see lockDataset method,pass the new dataset to the lockDS parameter"));
                }
                if (!sourceDS.Tables.Contains(sourceTblName))
                {
                    throw (new Exception("Invalid '" + sourceTblName + "' Table name." +
                        "Please see that in lockDataset method,pass the correct sourceTblName value."));
                }
                if (!sourceTblFieldName.ToLower().EndsWith("id"))
                {
                    throw (new Exception("Invalid '" + sourceTblFieldName + "' field name." +
                        "Please see that in lockDataset method,pass the correct sourceTblFieldName value which ends with 'ID'."));
                }
                if (!sourceDS.Tables[sourceTblName].Columns.Contains(sourceTblFieldName))
                {
                    throw (new Exception("Invalid '" + sourceTblFieldName + "' field name in '" + sourceTblName + "' Table." +
                        "Please see that in lockDataset method,pass the correct sourceTblFieldName value."));
                }


                string strgetlock = "SELECT * FROM " + lockTblName + " WHERE R = 0 AND T = 0";
                DataTable tblLock;

                using (IDbConnection conn = GetConnection())
                {
                    // The TableDirect type is not reapplied by ExecuteDatatable, so the statement
                    // runs as plain SQL text.
                    tblLock = this.ExecuteDatatable(conn, CommandType.TableDirect, strgetlock);
                }

                string primaryKeyColumnForLockDtlTbl = string.Empty;

                // Unless the adapter adds key information, the filled table has no primary key and
                // the name comes from the lockTblName + "ID" fallback.
                if (tblLock != null && tblLock.PrimaryKey.Length > 0)
                {
                    primaryKeyColumnForLockDtlTbl = tblLock.PrimaryKey[0].ColumnName;
                }
                if (primaryKeyColumnForLockDtlTbl == string.Empty)
                {
                    primaryKeyColumnForLockDtlTbl = lockTblName + "ID";
                }


                // If the lock table lacks that column, nothing is added to lockDS.
                if ((primaryKeyColumnForLockDtlTbl != string.Empty) && (tblLock.Columns.Contains(primaryKeyColumnForLockDtlTbl)))
                {
                    DataTable tbl = new DataTable(lockTblName);
                    tbl.Columns.Add(primaryKeyColumnForLockDtlTbl, tblLock.Columns[primaryKeyColumnForLockDtlTbl].DataType);
                    DataColumn[] dcs = new DataColumn[1];
                    if (tbl.Columns.Contains(primaryKeyColumnForLockDtlTbl))
                    {
                        dcs[0] = tbl.Columns[primaryKeyColumnForLockDtlTbl];

                    }
                    tbl.PrimaryKey = dcs;


                    foreach (DataRow rw in sourceDS.Tables[sourceTblName].Rows)
                    {
                        // The key column is the table's primary key, so a duplicated id in the
                        // source makes Rows.Add throw ConstraintException.
                        if (rw[sourceTblFieldName] != null && rw[sourceTblFieldName] != DBNull.Value && rw[sourceTblFieldName] != (object)string.Empty)
                        {
                            DataRow rw1 = tbl.NewRow();
                            rw1[primaryKeyColumnForLockDtlTbl] = rw[sourceTblFieldName];
                            tbl.Rows.Add(rw1);
                            // AcceptChanges followed by SetModified makes each row look like an
                            // existing record that was changed, so an adapter would issue UPDATE
                            // rather than INSERT for it.
                            rw1.AcceptChanges();
                            rw1.SetModified();
                        }
                    }
                    lockDS.Tables.Add(tbl);
                }
            }
        }

        #region Merge Master data

        /// <summary>
        /// For each table, stores a MERGE statement and a row-less SELECT in its
        /// ExtendedProperties, replacing earlier ones, then merges every row into the local
        /// database. The result comes from mergeToLocalDB; failures are wrapped in DALException.
        /// </summary>
        public bool MergeMasterData(DataSet mergeMasterDS)
        {
            bool masterDataMerged = false;
            try
            {
                foreach (DataTable tbl in mergeMasterDS.Tables)
                {
                    string statementForMerge = getMargeStatementUsingTableMaster(tbl);

                    if (tbl.ExtendedProperties.Contains("MergeStatment"))
                    {
                        tbl.ExtendedProperties.Remove("MergeStatment");
                    }

                    tbl.ExtendedProperties.Add("MergeStatment", statementForMerge);

                    string strSelect = string.Empty;
                    foreach (DataColumn col in tbl.Columns)
                    {
                        strSelect = strSelect + col.ColumnName.ToString() + ",";
                    }
                    strSelect = strSelect.Remove(strSelect.Length - 1, 1);

                    // "where 1=2" returns no rows; the SELECT only supplies the column schema for
                    // the command builder.
                    string selectStatement = "select " + strSelect + " from " + tbl.TableName.ToString() + " where 1=2";


                    if (tbl.ExtendedProperties.Contains("selectStat"))
                    {
                        tbl.ExtendedProperties.Remove("selectStat");
                    }

                    tbl.ExtendedProperties.Add("selectStat", selectStatement);

                }

                if (mergeToLocalDB(mergeMasterDS))
                {
                    masterDataMerged = true;
                }
            }

            catch (Exception mstrupdatedExcep)
            {
                throw new DALException("Merge Master data Failed !", mstrupdatedExcep, mergeMasterDS);
            }
            return masterDataMerged;
        }

        //table name is taken from the first key of the table masters and field name are taken from tableName+'ID'
        private string getMargeStatementUsingTableMaster(DataTable table)
        {
            // Builds an upsert keyed on TableName + "ID". For table Item with columns ItemID and
            // Name the text is roughly "MERGE Item as target USING (VALUES (@ItemID,@Name)) as
            // source (ItemID,Name) ON target.ItemID = source.ItemID WHEN MATCHED THEN UPDATE SET
            // target.ItemID= source.ItemID, target.Name= source.Name WHEN NOT MATCHED THEN
            // INSERT(ItemID,Name) VALUES ( source.ItemID, source.Name);". A table without columns
            // makes the first Remove throw.
            StringBuilder sb = new StringBuilder();
            string tableId = table.TableName + "ID";
            sb.Append("MERGE ");
            sb.Append(table.TableName + " ");
            sb.Append(" as target USING (VALUES (");
            foreach (DataColumn col in table.Columns)
            {
                sb.Append("@" + col.ColumnName + ",");
            }

            sb.Remove(sb.Length - 1, 1);
            sb.Append(")) as source (");

            foreach (DataColumn col in table.Columns)
            {
                sb.Append(col.ColumnName + ",");
            }

            sb.Remove(sb.Length - 1, 1);
            sb.Append(") ON target." + tableId + " = source." + tableId + "   WHEN MATCHED THEN UPDATE SET ");

            foreach (DataColumn col in table.Columns)
            {
                sb.Append(" target." + col.ColumnName + "= source." + col.ColumnName + ",");
            }

            sb.Remove(sb.Length - 1, 1);
            sb.Append(" WHEN NOT MATCHED THEN INSERT(");

            foreach (DataColumn col in table.Columns)
            {
                sb.Append(col.ColumnName + ",");
            }

            sb.Remove(sb.Length - 1, 1);
            sb.Append(") VALUES (");

            foreach (DataColumn col in table.Columns)
            {
                sb.Append(" source." + col.ColumnName + ",");
            }

            sb.Remove(sb.Length - 1, 1);
            sb.Append(");");

            return sb.ToString();

        }

        /// <summary>
        /// Sends every row through the stored MERGE inside one transaction on a connection from
        /// GetConnection, committing only after all tables succeed; any failure leaves the
        /// transaction uncommitted and is wrapped in DALException.
        /// </summary>
        internal bool mergeToLocalDB(DataSet serverDS)
        {
            int cnt = 0;
            try
            {

                using (SqlConnection conn = (SqlConnection)this.GetConnection())
                {
                    SqlTransaction t = conn.BeginTransaction();
                    IDbConnection sqlCon = db.CreateConnection();

                    foreach (DataTable table in serverDS.Tables)
                    {
                        foreach (DataRow rw in table.Rows)
                        {
                            // Every row is forced to Added so the adapter routes it through the
                            // insert command, which carries the MERGE text.
                            if (rw.RowState != DataRowState.Added)
                            {
                                rw.SetAdded();
                            }
                        }
                        SqlDataAdapter sda = new SqlDataAdapter();
                        SqlCommandBuilder scb = new SqlCommandBuilder(sda);
                        // The SELECT sits on a second connection from db used only to give the
                        // builder a schema; the writes use conn and t.
                        sda.SelectCommand = new SqlCommand(table.ExtendedProperties["selectStat"].ToString(), (SqlConnection)sqlCon);

                        // Passing true names the parameters after the columns, "@ItemID" and
                        // "@Name", which are exactly the names the MERGE statement refers to, so
                        // swapping in the MERGE text keeps every parameter valid.
                        SqlCommand insertCommand = scb.GetInsertCommand(true);

                        insertCommand.CommandText = table.ExtendedProperties["MergeStatment"].ToString();
                        insertCommand.Connection = conn;
                        insertCommand.Transaction = t;
                        insertCommand.CommandTimeout = 100000;

                        SqlDataAdapter ida = new SqlDataAdapter();
                        ida.InsertCommand = insertCommand;

                        // cnt holds the count of the latest table only, so the returned flag is
                        // true when the last table processed affected at least one row.
                        cnt = ida.Update(table);
                    }
                    sqlCon.Close();
                    t.Commit();

                    return cnt == 0 ? false : true;
                }


            }
            catch (Exception ex)
            {
                throw new DALException("Merge to local DB Failed !", ex, serverDS);
            }

        }

        #endregion

        #endregion

        /// <summary>
        /// Stamps Edt with the server entry time, sets the preparation mark, and saves; there is no
        /// TNo or phid stamping and no R=5 copies.
        /// </summary>
        public void updateDataSetDirect(DataSet ds, EntryEnum entry, IDbTransaction tran)
        {
            setEntryDate(ds);
            UpdateDataset(ds, entry, tran);
        }

        /// <summary>
        /// The three flags together make preparation only stamp rows, TrackUpdate skip logging, and
        /// the save use key-only, full-row updates.
        /// </summary>
        public static void SetUpdateFlagAsItIs(DataSet ds)
        {
            if (!ds.ExtendedProperties.Contains("PrepareDSForUpdation"))
            {
                ds.ExtendedProperties.Add("PrepareDSForUpdation", true);
            }

            if (!ds.ExtendedProperties.Contains("UpdateFlagAsItIs"))
            {
                ds.ExtendedProperties.Add("UpdateFlagAsItIs", true);
            }
            if (!ds.ExtendedProperties.Contains("UpdateDatasetOverwrite"))
            {
                ds.ExtendedProperties.Add("UpdateDatasetOverwrite", true);
            }
        }

        /// <summary>
        /// Sets the entry date for update time.
        /// </summary>
        /// <param name="ds">pass the DataSet</param>
        private void setEntryDate(DataSet ds)
        {
            // One server entry time is applied to all non-deleted rows of every table, so each
            // table needs an Edt column.
            DateTime edt = GetEntrydt();

            for (int i = 0; i < ds.Tables.Count; i++)
            {
                foreach (DataRow rw in ds.Tables[i].Rows)
                {
                    if (rw.RowState != DataRowState.Deleted)
                        rw["Edt"] = edt;
                }
            }
            if (!ds.ExtendedProperties.Contains("PrepareDSForUpdation"))
            {
                ds.ExtendedProperties.Add("PrepareDSForUpdation", true);
            }
        }

        /// <summary>
        /// To validate LogMastTable row count will always be 1 in UpdateFlagAsItIs
        /// </summary>
        /// <param name="ds">pass the DataSet</param>
        /// <returns>result</returns>
        private bool validateUpdateFlagAsItIsSettings(DataSet ds)
        {
            //To validate LogMastTable row count will always be 1 in UpdateFlagAsItIs
            bool result = true;
            // False only when a LogMast table exists with more than one row; a missing table or a
            // null DataSet counts as valid.
            if ((ds != null) && (ds.Tables.Contains("LogMast")) && (ds.Tables["LogMast"].Rows.Count > 1))
            {
                result = false;
            }
            return result;
        }
    }
}

/*
 * Wraps the Control table and the stored procedures that hand out new ids. NewPrimaryId,
 * newPrimaryIDSmall and newSequenceID each call a procedure with the table name and read its
 * @returnId output, turning null or DBNull into an empty string. The first two then add the active
 * company id, depending on the location settings. The remaining methods read single Control values
 * or rows, and recreateControl runs the RecreateControl procedure inside a transaction.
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
    public class ControlDB
    {
        public ControlDB()
        {
        }

        private static string escapeSql(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns the Control rows for a table name where R and T are 0. The dataset is built
        /// before the using block disposes the connection.
        /// </summary>
        public DataSet getByName(string strTableName) {
            DataBase _db = new DataBase();

            string sqlString = "SELECT control.* "+
                               "from Control where R=0 AND T = 0 AND Control.TableName='" + escapeSql(strTableName) + "'";
            
            using (IDbConnection connection = _db.GetConnection())
            {
                return _db.ExecuteDataset(connection, CommandType.Text, sqlString);
            }

        }


        /// <summary>
        /// Asks GetNewPrimaryID for the next id of strTableName through a 100-character output
        /// parameter.
        /// </summary>
        public String NewPrimaryId(String strTableName)
        {

            DataBase _db = new DataBase();
            Object returnValue;
            string returnString=string.Empty;

            // This connection is opened outside a using block, so the finally below is what
            // disposes it, even when the procedure throws.
            IDbConnection connection = _db.GetConnection();

            try
            {
                DbCommand cmd = _db.getStoredProcCommand("GetNewPrimaryID");
                cmd.CommandType = CommandType.StoredProcedure;

                //add an input parameter to the command. 
                _db.addInParameter(cmd, "@tblName", DbType.String,strTableName);

                _db.addOutParameter(cmd, "@returnId", DbType.String, 100);

                //call stored proc
                _db.ExecuteNonQuery(connection,cmd); 

                // get the output parameter value 
                returnValue = _db.getParameterValue(cmd, "@returnId");

            }
            finally
            {
                if (connection != null) {
                    connection.Dispose();
                }
            }
            returnString = returnValue == null || returnValue == DBNull.Value ? string.Empty : returnValue.ToString();

            // When isCore is 0, appends an underscore and ActivePHID with its leading zeros
            // removed. For example, a procedure value of 125 with ActivePHID 007 becomes 125_7.
            if (Settings.locationInfo.isCore == 0)
            {
                returnString += "_" + Settings.companyInfo.ActivePHID.TrimStart('0');
            }

            return returnString;
        }


        /// <summary>
        /// Uses the same call pattern as NewPrimaryId, but against GetNewPrimaryIDSmall, and also
        /// disposes its connection in a finally block.
        /// </summary>
        public String newPrimaryIDSmall(String strTablename) {
            DataBase _db = new DataBase();
            Object returnValue;
            IDbConnection connection = _db.GetConnection();

            DbCommand cmd;
            string returnString ;
            try {
                cmd = _db.getStoredProcCommand("GetNewPrimaryIDSmall");
                cmd.CommandType = CommandType.StoredProcedure;
                _db.addInParameter(cmd, "@tblName", DbType.String, strTablename);
                _db.addOutParameter(cmd, "@returnId", DbType.String, 100);
                _db.ExecuteNonQuery(connection, cmd);
                returnValue = _db.getParameterValue(cmd, "@returnId");
            }finally{
                 if (connection != null) {
                    connection.Dispose();
                }
            }
            returnString = returnValue == null || returnValue == DBNull.Value ? string.Empty : returnValue.ToString();

            // Here the company part is added as a prefix, and only when isCore is 0 and locAcActID
            // is not #HOAC. For example, 125 with ActivePHID 007 becomes 7_125.
            if (Settings.locationInfo.locAcActID != "#HOAC" && Settings.locationInfo.isCore == 0)
            {
                returnString = Settings.companyInfo.ActivePHID.TrimStart('0') + "_"+returnString;
            }
            return returnString;
        }

        /// <summary>
        /// Reads the next value from GetNewSequenceID and returns it unchanged, with no company
        /// part added. Null or DBNull gives an empty string.
        /// </summary>
        public String newSequenceID(String strTablename)
        {
            DataBase _db = new DataBase();

            DbCommand cmd;

            Object returnValue;
            using (IDbConnection connection1 = _db.GetConnection())
            {
                 cmd = _db.getStoredProcCommand("GetNewSequenceID");
                cmd.CommandType = CommandType.StoredProcedure;

                //add an input parameter to the command. 
                _db.addInParameter(cmd, "@tblName", DbType.String, strTablename);

                _db.addOutParameter(cmd, "@returnId", DbType.String, 100);

                //call stored proc
                _db.ExecuteNonQuery(connection1, cmd);

                // get the output parameter value 
                returnValue = _db.getParameterValue(cmd, "@returnId");
            }
            return returnValue == null || returnValue == DBNull.Value ? string.Empty : returnValue.ToString();
        }

        /// <summary>
        /// Returns the ImpCode of the Control row with this id whose R and T are 0. It returns an
        /// empty string when no row or a NULL value comes back.
        /// </summary>
        public String getImpCode(String controlID) {

            string sqlString = "SELECT ImpCode FROM Control WHERE (R = 0) AND (T = 0) "+
                                " AND ControlID ='"+  escapeSql(controlID) +"'";

            DataBase _db = new DataBase();
            Object returnValue;
            using (IDbConnection connection = _db.GetConnection())
            {
                returnValue = _db.ExecuteScalar(connection, CommandType.Text, sqlString);
            }
            return returnValue == null || returnValue == DBNull.Value ? string.Empty : returnValue.ToString();
        }

        /// <summary>
        /// Runs RecreateControl inside a ReadCommitted transaction and commits only if the
        /// procedure completes.
        /// </summary>
        public void recreateControl() {
            DataBase _db = new DataBase();
            IDbTransaction transaction = null;
            using (IDbConnection connection = _db.GetConnection()) {

                transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);
                
                DbCommand cmd;
                cmd = _db.getStoredProcCommand("RecreateControl");
                cmd.CommandType = CommandType.StoredProcedure;

                // Gives the procedure up to 900 seconds to run, instead of the provider's default
                // timeout.
                cmd.CommandTimeout = 900;
                _db.ExecuteNonQuery(transaction, cmd);

                transaction.Commit();

            }
        }

        /// <summary>
        /// Casts the scalar result directly to string, so no matching row gives null, unlike the
        /// empty string that getImpCode returns.
        /// </summary>
        public string getTblPrefix(string controlID) {
            string sqlString, returnString;
            sqlString = "SELECT tblPrefix FROM Control " + Settings.dbNoLockString + 
                        " WHERE R = 0 AND T = 0 AND ControlID ='" + escapeSql(controlID) + "'";
            DataBase _db = new DataBase();
            using (IDbConnection connection = _db.GetConnection())
            {
                returnString = (string)_db.ExecuteScalar(connection, CommandType.Text, sqlString);
            }
            return returnString;
        }
        
    }
}

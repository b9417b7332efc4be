/*
 * Reads and overwrites the registration code stored in the Pcode column of the Company table,
 * opening a fresh connection through DataBase for each call.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Common;

namespace DataAccess
{
	public class AmcRenewalDB
	{
        public string getAmcDueDate()
        {
            DataBase objData = new DataBase();

            string strSql = " SELECT  Pcode FROM Company  " + Settings.dbNoLockString + " WHERE R = 0 AND T = 0";

            using (IDbConnection dataConnection = objData.GetConnection())
            {
                // Takes Pcode from an active Company row; a missing row or a NULL value gives an
                // empty string.
                object objPCode = objData.ExecuteScalar(dataConnection, System.Data.CommandType.Text, strSql);
                return (objPCode != null && objPCode != System.DBNull.Value) ? objPCode.ToString() : string.Empty;
            }
        }

        /// <summary>
        /// Used to update the Registration Code
        /// </summary>
        /// <param name="strCode">Registration Code</param>
        /// <returns>void</returns>
        public void updateRegistrationCode(string strCode)
        {
            // There is no WHERE clause, so every Company row gets the new code; quotes are
            // doubled, and a null strCode stores an empty string.
            string strToNewSql = "UPDATE company set Pcode ='" + (strCode == null ? null : strCode.Replace("'", "''")) + "'";
            DataBase objData = new DataBase();

            using (IDbConnection dataConnection = objData.GetConnection())
            {
                objData.ExecuteNonQuery(dataConnection, System.Data.CommandType.Text, strToNewSql);
            }

        }
		public AmcRenewalDB() {}
	}
}

/*
 * Returns the AllowClosedAc value stored for one AcmastId and AcHeadId pair, reading only rows
 * whose R and T are both 0. The DebuggerStepThrough attribute on the class makes the debugger step
 * over its methods.
 */
using System.Data.SqlClient;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace DataAccess
{
    [System.Diagnostics.DebuggerStepThrough()]
    public class AcLinkHasSubDB
    {
       #region getAllowClosedAc

        public int getAllowClosedAc(string acmastId, string acHeadId)
        {
            string strQuery = "SELECT AllowClosedAc FROM AcLinkHasSub  " + Common.Settings.dbNoLockString + "  WHERE R = 0 AND T = 0  AND AcmastId ='" + (acmastId ?? string.Empty).Replace("'", "''") + "' AND AcHeadId ='" + (acHeadId ?? string.Empty).Replace("'", "''") + "'";
            DataBase db = new DataBase();

            object obj;
            using (IDbConnection cn = db.GetConnection())
            {
                obj = db.ExecuteScalar(cn, CommandType.Text, strQuery);
            }
            // When no row matches and the scalar result is null, the method returns 0.
            return (obj == null ? 0 : int.Parse(obj.ToString()));
        }
        #endregion
    }
}

/*
 * Returns the TDSNature id and name for one TDSNEntityId, limited to rows with R and T 0 and TYPE
 * 2; quotes in the id are doubled, and a null id is treated as an empty one.
 */
using System;
using System.Data;
using Common;

namespace DataAccess
{
    public class TDSNatureDB
    {
        public DataSet getByTDSNentityID(string tDSNEntityID)
        {
            string strSQL = "SELECT  TDSNatureID, TDSNname " +
                            " FROM TDSNature  " + Settings.dbNoLockString +
                            "  WHERE R = 0 AND T = 0 " +
                            " AND TYPE = 2 " +
                            " AND TDSNEntityId ='" + (tDSNEntityID ?? string.Empty).Replace("'", "''") + "'";

            DataBase db = new DataBase();
            using (IDbConnection cn = db.GetConnection())
            {
                return db.ExecuteDataset(cn, CommandType.Text, strSQL);
            }
        }
    }
}

/*
 * Lists TDSPartyClass id, name and type code ordered by ClassName; filterCondiString follows a
 * fixed AND, so it must be a non-empty SQL condition.
 */
using System.Data;
using Common;

namespace DataAccess
{
    public class TDSPartyClassDB
    {
        public DataSet getTDSPartyClassList(string filterCondiString)
        {
            string strSQL = "SELECT TDSPartyClassID, ClassName, TDSPartyTypeCode " +
                            " FROM  TDSPartyClass  " + Settings.dbNoLockString +
                            "  WHERE R = 0 AND T = 0 AND TYPE = 2  AND  " +
                            filterCondiString + " ORDER BY ClassName";

            DataBase db = new DataBase();
            using (IDbConnection cn = db.GetConnection())
            {
                return db.ExecuteDataset(cn, CommandType.Text, strSQL);
            }
        }
    }
}

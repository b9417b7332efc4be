/*
 * Lists TaxSection ids and names ordered by SectionName, limited to T and R 0 and TYPE 2;
 * filterCondiString is ANDed in only when it is non-null and not blank.
 */
using System.Data;
using Common;

namespace DataAccess
{
    public class TaxSectionDB
    {
        public DataSet getTaxSectionList(string filterCondiString)
        {
            string strSQL = "SELECT TaxSectionID, SectionName FROM TaxSection  " + Settings.dbNoLockString +
                            "  WHERE T = 0 AND R = 0 AND TYPE = 2" +
                            ((filterCondiString == null || filterCondiString.Trim().Length == 0) ? "" : " AND " + filterCondiString) +
                            " ORDER BY SectionName";

            DataBase db = new DataBase();
            using (IDbConnection cn = db.GetConnection())
            {
                return db.ExecuteDataset(cn, CommandType.Text, strSQL);
            }
        }
    }
}

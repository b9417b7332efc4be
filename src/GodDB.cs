/*
 * Reads the id and name of every GodCategory row with R and T both 0 into a DataSet, using a
 * connection that is disposed before the DataSet is returned.
 */
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Common;

namespace DataAccess
{
    public class GodDB
    {

        #region Browser

        public DataSet getGodCategory()
        {
            DataBase db = new DataBase();
            DataSet ds;


            string query = " SELECT GodCategory.GodCategoryid,GodCategory.name"
                          + " FROM GodCategory "
                          + " WHERE GodCategory.R=0 and GodCategory.T=0 ";

            using (IDbConnection conn = db.GetConnection())
            {
                ds = db.ExecuteDataset(conn, CommandType.Text, query);
            }
            return ds;

        }


        #endregion Browser
    }

}

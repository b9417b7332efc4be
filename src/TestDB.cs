/*
 * Runs ad hoc queries for manual testing and shows most results through TestDataSet.ShowGrid. One
 * path reads a per-customer connection string from the DefaultDB configuration database. It then
 * reuses that database's provider factory to query the customer database. Three other methods take
 * a connection from the DataBase helper, open a Serializable transaction, run a fixed query and
 * commit. A fourth only requests an HTTP endpoint.
 */
using System;
using System.Linq;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Common;
using System.Windows.Forms;
using System.Net;
using System.Data.Common;
using System.IO;

namespace DataAccess
{
    public class TestDB
    {
        /// <summary>
        /// Runs cmdString as plain text against the database of customer "1", shows the resulting
        /// DataSet, then returns it.
        /// </summary>
        public DataSet getByCommandString(Object db, string cmdString)
        {
            DataSet retDs;
            string strConn="";
            strConn = getConStrByCustID("1");


            Database confingurationDb = DatabaseFactory.CreateDatabase("DefaultDB");

            // Only the connection string differs between the two databases. The provider factory
            // comes from DefaultDB, so the customer database must use the same ADO.NET provider.
            DbProviderFactory factory = confingurationDb.DbProviderFactory;

            GenericDatabase dbGen = 
                new GenericDatabase(strConn, factory);

            confingurationDb = dbGen;


            using(DbConnection connect=confingurationDb.CreateConnection())
            {
                retDs = confingurationDb.ExecuteDataSet(CommandType.Text, cmdString);
                TestDataSet.ShowGrid(retDs);
            }
            return retDs;
        }
        /// <summary>
        /// Returns string.Empty when no row matches (ExecuteScalar gives null), when ConStr is NULL
        /// (DBNull) or when it holds empty text. Otherwise it returns the column's text.
        /// </summary>
        public string getConStrByCustID(string acCustID)
        {
            string sqlCmd = "SELECT ConStr FROM AisCust WHERE AisCustId = @AisCustId";
            object objTemp;

            Database confingurationDb = DatabaseFactory.CreateDatabase("DefaultDB");

            DbCommand cmdGetConStr = confingurationDb.GetSqlStringCommand(sqlCmd);
            confingurationDb.AddInParameter(cmdGetConStr, "@AisCustId", DbType.String, acCustID);
            objTemp = confingurationDb.ExecuteScalar(cmdGetConStr);

            return (objTemp == null || objTemp == DBNull.Value ||
                 string.IsNullOrEmpty(objTemp.ToString())) ? string.Empty : objTemp.ToString();
        }
        /// <summary>
        /// Fetches the same endpoint three ways and keeps the replies only in locals. A non-success
        /// status makes GetResponse or DownloadData throw a WebException.
        /// </summary>
        public void getDBFromWcf()
        {
            
            // Create a request for the URL.   
            string uri = "http://localhost:57669/api/Values/GetDBConnectionByCustId/1";
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();

            string url = "http://localhost:57669/api/Values/GetDBConnectionByCustId/1";
            System.Net.WebRequest request1 = System.Net.WebRequest.Create(url);
            System.Net.WebResponse response1 = request1.GetResponse();
            System.IO.StreamReader reader = new StreamReader(response1.GetResponseStream());
            string responseStringy = reader.ReadToEnd();

            System.Net.WebClient client = new System.Net.WebClient();

            var data = client.DownloadData("http://localhost:57669/api/Values/GetDBConnectionByCustId/1");

        }
        /// <summary>
        /// SET LOCK_TIMEOUT 180000 lets a blocked statement wait up to 180 seconds. The UPDLOCK on
        /// the selected row lasts until Commit, which runs only after ShowGrid returns. A second
        /// caller reaching that row meanwhile waits and, on timeout, lands in the catch block.
        /// </summary>
        public void lockTest()
        {
            DataBase db = new DataBase();
            DataSet retDs;
            IDbTransaction tran = null;
            string cmdstring = "set lock_timeout 180000 "+
                    "SELECT TOP 1 * FROM AcMast WITH (UPDLOCK) where R=0 and T=0 Order by Edt";
            try
            {
                using (IDbConnection cn = db.GetConnection())
                {
                    tran = cn.BeginTransaction(IsolationLevel.Serializable);

                    retDs=db.ExecuteDataset(tran, CommandType.Text, cmdstring);

                    TestDataSet.ShowGrid(retDs);
                    tran.Commit();
                    tran.Dispose();
                }
            }
            catch(Exception )
            {
                // Any exception after BeginTransaction shows this message, whether or not it was a
                // lock timeout. One thrown earlier is swallowed silently.
                if (tran != null)
                {
                    tran.Dispose();
                    MessageBox.Show("locked by other tran");
                }
            }

        }
        /// <summary>
        /// On failure the transaction is disposed and the DataSet created at the start is returned,
        /// and that DataSet has no tables.
        /// </summary>
        public DataSet getDSForXML()
        {
            DataBase db = new DataBase();
            DataSet retDs=new DataSet();
            IDbTransaction tran = null;
            string cmdstring = " select '2016/07/30' DemandDt, Staff.AcMastId StaffID, vo.AcMastId, vo.AcSubID, vo.Dr,vo.Cr, account.Account from voucher as vo "+
                                " left join account on vo.AcMastId=Account.AcMastId"+
                                " left join Account as achd on vo.acheadid =achd.AcMastId"+
                                " left join AcSub "+
                                " on vo.AcSubId = AcSub.AcMastId and acsub.Type=3 "+
                                " left join acsub as Staff on AcSub.PartyMastId = Staff.PartyMastId and "+
                                "Staff.AcActId='#staffac' and staff.R=0 and staff.Type=3 "+
                                " where vo.BillMastId in ('B_317636_#H','B_317633_#H')"+
                                " order by vo.BillMastId,acsub.PartyMastId,vo.AcSubId ";
            try
            {

                using (IDbConnection cn = db.GetConnection())
                {

                    tran = cn.BeginTransaction(IsolationLevel.Serializable);

                    retDs = db.ExecuteDataset(tran, CommandType.Text, cmdstring);

                    TestDataSet.ShowGrid(retDs);
                    tran.Commit();
                    tran.Dispose();
                 }
            }
            catch
            {
                if (tran != null)
                {
                    tran.Dispose();
                    
                }
            }
            return retDs;

        }
        /// <summary>
        /// Queries the database named by strConStr instead of the DataBase default, reusing only
        /// the connection object. Unlike the other test methods, it rethrows after disposing the
        /// transaction.
        /// </summary>
        public DataSet getCompDetails(string strConStr)
        {
            
            DataBase db = new DataBase();
            DataSet retDs=new DataSet();
            IDbTransaction tran = null;
            
            string cmdstring = " select * from Company ";
            try
            {

                using (IDbConnection cn = db.GetConnection())
                {
                    // The connection is closed before its ConnectionString is replaced, since
                    // providers such as SqlClient reject that change on an open connection. It is
                    // reopened before the transaction starts.
                    cn.Close();
                    cn.ConnectionString = strConStr;
                    cn.Open();
                    

                    tran = cn.BeginTransaction(IsolationLevel.Serializable);

                    retDs = db.ExecuteDataset(tran, CommandType.Text, cmdstring);

                    tran.Commit();
                    tran.Dispose();
                }
            }
            catch
            {
                if (tran != null)
                {
                    tran.Dispose();
                    
                }
                throw;
            }
            return retDs;

        }
    }
}

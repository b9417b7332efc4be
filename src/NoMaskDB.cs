/*
 * Reads and saves number mask records: NoMask, its detail rows in nomaskDet, and the
 * NoMaskDependency rows that pair a NoMaskId with a NoMastId. post prepares the dataset, then
 * tracks, copies the mask id into the log description, updates and sends the head-office update on
 * one ReadCommitted transaction before committing. Each read method runs one query on a
 * short-lived default connection.
 */
using System;
using System.Data;
using Common;
namespace DataAccess
{
	/// <summary>
	/// Summary description for NoMask.
	/// </summary>
	public class NoMaskDB
	{
		/// <summary>
		/// Fills the typed dataset by matching noMaskID against the NoMaskID key column.
		/// </summary>
		public void fillByID(NoMaskDS ds,string noMaskID)			
		{
			DataBase dataBase  = new DataBase();

			using (IDbConnection cnn = dataBase.GetConnection())
			{		        
				dataBase.FillDatasetByID(ds, cnn, "NoMaskID", noMaskID);
			}			
		
		}
		
		public bool post(NoMaskDS ds,EntryEnum entry)		
		{
			 try
			{
				DataBase dataBase  = new DataBase();
				dataBase.prepareDsForUpdation(ds,"NoMask",entry);//To prepare the dataset for update	
				using (IDbConnection cnn = dataBase.GetConnection())
				{
					System.Data.IDbTransaction transaction= cnn.BeginTransaction(IsolationLevel.ReadCommitted);//start the transaction
					dataBase.TrackUpdate(ds,entry,transaction,"NoMask", "NoMaskID");
                    // There is no row count check here: LogMast must hold a row after TrackUpdate
                    // or Rows[0] throws, and the failure is wrapped as a DALException.
                    ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["NoMask"].Rows[0]["NoMaskId"];
					dataBase.UpdateDataset(ds,entry,transaction,"NoMask","NoMaskID");//submit the operation						
					dataBase.UpdateDataForHO(ds,entry,transaction,"NoMask","NoMaskID");	
					transaction.Commit();
				} 	//disconnects the connection depite errors.
				
				return true;
			}
			catch (Exception err)
			{
				throw new DALException(err.Message +" [Updatefailure]" , err,ds);
			}
		}
        public DataSet getNoMaskList()
        {
            DataBase dataBase = new DataBase();
            // Only masks with both R and T equal to 0 are listed.
            string strCmd = " SELECT NoMaskId,Name,NoWidth ,T FROM NOMASK  " + Settings.dbNoLockString + " where R=0  and  T = 0";
            DataSet ds;

            using (IDbConnection cnn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(cnn, CommandType.Text, strCmd);
            }
            return ds;
        }
        /// <summary>
        /// No R or T filter is applied to the dependency rows.
        /// </summary>
        public DataSet NoMaskDependency(string strNoMaskID)
        {
            DataBase dataBase = new DataBase();
            string strCmd = " SELECT NoMastId,Name from NoMaskDependency " +
                                Settings.dbNoLockString + " where NomaskID ='" + (strNoMaskID ?? string.Empty).Replace("'", "''") + "'";
            DataSet ds;

            using (IDbConnection cnn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(cnn, CommandType.Text, strCmd);
            }

            return ds;
        }


        /// <summary>
        /// Returns string.Empty when the scalar is null or a database null, and otherwise the
        /// value's ToString text.
        /// </summary>
        public string getNoMaskIDByNoMastID(string strNoMastID)
        {
            DataBase dataBase = new DataBase();
            string strCmd = " SELECT NoMaskId from NoMaskDependency " +
                                Settings.dbNoLockString + " where NomastID ='" + (strNoMastID ?? string.Empty).Replace("'", "''") + "'";

            object obj;

            using (IDbConnection cnn = dataBase.GetConnection())
            {
                obj = dataBase.ExecuteScalar(cnn, CommandType.Text, strCmd);
            }

            return (obj == null || obj == System.DBNull.Value ? string.Empty : obj.ToString());
        }

        public DataSet GetNoMaskDetByNoMaskID(string strNoMaskID)
        {
            DataBase dataBase = new DataBase();
            string strCmd = " SELECT * from  nomaskDet" +
                                Settings.dbNoLockString + " where r = 0 and t = 0 and  NomaskID ='" + (strNoMaskID ?? string.Empty).Replace("'", "''") + "'";

            DataSet ds;

            using (IDbConnection cnn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(cnn, CommandType.Text, strCmd);
            }

            return ds;
        }

       /// <summary>
       /// Same lookup as getNoMaskIDByNoMastID but without the lock setting string. A missing,
       /// database-null or empty result falls back to "#NOMASK1" instead of string.Empty.
       /// </summary>
       public string  getNoMaskIdByNoMastID(string strNoMastId)
        {
            string strCmd = "  SELECT  NoMaskId FROM   NoMaskDependency where NoMastId='" + (strNoMastId ?? string.Empty).Replace("'", "''") + "'";
            
            object obj;
            DataBase dataBase = new DataBase();

            using (IDbConnection cnn = dataBase.GetConnection())
            {
                obj= dataBase.ExecuteScalar(cnn, CommandType.Text, strCmd);
            }
            return (obj == null || obj == System.DBNull.Value || obj.ToString() == string.Empty ? "#NOMASK1" : obj.ToString());
        }
	}
}

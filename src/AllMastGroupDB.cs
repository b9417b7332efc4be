/*
 * Reads and writes group rows of the Allmast table through the shared DataBase helper. post saves
 * a typed AllmastDS inside one ReadCommitted transaction. Each query method opens its own
 * connection, builds a SQL string and returns a DataSet or a single value. Most queries keep only
 * rows with R = 0 and type = 1. String ids and names are embedded after escapeQuotes doubles their
 * single quotes, while getByCondi and getBillGroups splice in caller-written conditions unchanged.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Common;

namespace DataAccess
{
	public class AllmastGroupDB
	{
		#region public Constructor
		public AllmastGroupDB()
		{
		}
		#endregion

		#region public methods
		/// <summary>
		/// Saves the group in ds for the given entry mode and returns true once committed; any
		/// failure is rethrown as a DALException carrying the original exception and ds, with
		/// [Updatefailure] appended to the message.
		/// </summary>
		public bool post(AllmastDS ds,EntryEnum entry)
		{
			DataBase objData = new DataBase();
			IDbTransaction dataTransaction = null;	
			
			try
			{
				AllListDS allListDS = new AllListDS( );
                if (entry == Common.EntryEnum.Add)
                {
                    // Only new records get a fresh TNo from TranDB, written into the first Allmast
                    // row before the dataset is prepared for update.
                    replanceTranNo(ds);
                }

                objData.prepareDsForUpdation(ds, "Allmast", entry);


                using (IDbConnection dataConnection = objData.GetConnection())
                {

                    //update code starts here

                    dataTransaction = dataConnection.BeginTransaction( IsolationLevel.ReadCommitted);
                    
                    // These steps share one transaction and run in this order: track the change,
                    // copy the name into the log, write the dataset, then write the head-office
                    // copy; a throw in any of them skips Commit.
                    objData.TrackUpdate(ds, entry, dataTransaction, "Allmast", "AllmastId");
                    // Needs at least one row in both LogMast and Allmast; the log description is
                    // the first group row's Name.
                    ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["Allmast"].Rows[0]["Name"];
                    objData.UpdateDataset(ds, entry, dataTransaction, "AllMast", "AllMastId");
                    objData.UpdateDataForHO(ds, entry, dataTransaction, "AllMast", "AllMastId");
                    dataTransaction.Commit();
                    return true;
                }
			}
			catch(Exception ex)
			{
				throw(new DALException(ex.Message + " [Updatefailure]",ex,ds));
			}
			finally
			{
				// Sits in finally so the transaction object is disposed on both the success and
				// the failure path.
				if (dataTransaction != null)
				{
					dataTransaction.Dispose();
				}
			}
		}

        private void replanceTranNo(AllmastDS ds)
        {
            ds.Tables["Allmast"].Rows[0]["TNo"] = TranDB.getTranNo();

        }


        /// <summary>
        /// Fills ds with the row whose allmastId matches, using the helper's ID lookup on a
        /// connection that is closed when the using block ends.
        /// </summary>
        public void fillByID(AllmastDS ds,String allmastId)
		{
			DataBase objData = new DataBase();

            using (IDbConnection dataConnection = objData.GetConnection())
            {
                objData.FillDatasetByID(ds, dataConnection, "allmastId", allmastId);
            }
		}

		public DataSet getByEntityID(string entityID)
		{
			DataBase objData=new DataBase();

			
            // Returns the active type 1 groups of one entity; Settings.dbNoLockString is placed
            // directly after the table name.
            string strSQL=" SELECT Allmast.AllMastId,Allmast.Name from Allmast  " + Settings.dbNoLockString +
				" WHERE Allmast.R = 0 And Allmast.type=1 and Allmast.EntityId ='"+escapeQuotes(entityID)+"'";

            using (IDbConnection dataConnection = objData.GetConnection())
            {
                return objData.ExecuteDataset(dataConnection, System.Data.CommandType.Text, strSQL);
            }
			
		}

        public DataSet getByParentID(string parentID)
        {
            DataBase objData = new DataBase();


            // Returns the direct children of parentID, with each child's group code and T value.
            string strSQL = " SELECT Allmast.AllMastId,Allmast.Name,ALLMAST.AllGrpCode,Allmast.T from Allmast  " + Settings.dbNoLockString + " " +
                " WHERE Allmast.type = 1 AND Allmast.R=0   And Allmast.type=1 and Allmast.AllParentId ='" + escapeQuotes(parentID) + "'";

            using (IDbConnection dataConnection = objData.GetConnection())
            {
                return objData.ExecuteDataset(dataConnection, System.Data.CommandType.Text, strSQL);
            }

        }

        public DataSet getAllGroupList(int T)
        {
            DataBase objData = new DataBase();

            // T is an int, so it is appended without quotes or escaping; for T = 2 the condition
            // ends in AllMast.T = 2.
            string strSQL = "SELECT AllMast.AllMastId, AllMast.Name FROM AllMast  " + Settings.dbNoLockString + " WHERE AllMast.type =1 AND AllMast.R = 0  AND AllMast.T = " + T;

            using (IDbConnection dataConnection = objData.GetConnection())
            {
                return objData.ExecuteDataset(dataConnection, System.Data.CommandType.Text, strSQL);
            }
        }


		/// <summary>
		/// Returns the AllMastId of a group matching the name, because the scalar result is the
		/// first column of the first row.
		/// </summary>
		public string getByName(string name,string entityID)
		{
			DataBase objData=new DataBase();

            string strSQL = "SELECT Allmast.AllMastId,Allmast.Name from Allmast  " + Settings.dbNoLockString +
				" where Allmast.type = 1 AND Allmast.R=0 and Allmast.Name='"+escapeQuotes(name)+"'";

			// Only an empty string skips the entity filter; a null entityID still adds EntityId =
			// '' because null concatenates as an empty string.
			if(entityID!=string.Empty)
			{
				strSQL+=" AND Allmast.EntityId ='"+escapeQuotes(entityID)+"'";
			}

            using (IDbConnection dataConnection = objData.GetConnection())
            {
                return (string)objData.ExecuteScalar(dataConnection, System.Data.CommandType.Text, strSQL);
            }
		}

        private string getParentById(string allmastID)
        {
            DataBase objData = new DataBase();

            string strSQL = "SELECT Allmast.AllParentId FROM Allmast  " + Settings.dbNoLockString + " where Allmast.type =1 AND Allmast.R=0 AND Allmast.AllMastId='" + escapeQuotes(allmastID) + "'";

            using (IDbConnection dataConnection = objData.GetConnection())
            {
                object objParenId = objData.ExecuteScalar(dataConnection, System.Data.CommandType.Text, strSQL);
                // When no row is returned, the result is an empty string rather than null.
                return objParenId == null ? string.Empty : objParenId.ToString();
            }
        }

        public DataSet getentityproperty(string allmastID)
        {
            DataBase objData = new DataBase();

            // Unlike the group lookups, this query has no type filter, so it matches the id
            // whatever its type.
            string strSQL = "SELECT AllMast.AllParentId,AllMast.AllActId, AllMast.AllSuperId, AllMast.EntityId, AllMast.NoMastId FROM AllMast  " + Settings.dbNoLockString +
                            " WHERE (R = 0) AND AllMast.AllMastId='" + escapeQuotes(allmastID) + "'";

            using (IDbConnection dataConnection = objData.GetConnection())
            {
                return objData.ExecuteDataset(dataConnection, System.Data.CommandType.Text, strSQL);
            }
        }

        public DataSet getByCondi(string dCondi)
        {
            DataBase objData = new DataBase();


            // dCondi is placed verbatim after AND, so it must be a complete SQL condition with its
            // own quoting; results are ordered by Name.
            string strSQL = "SELECT Allmast.AllMastId,Allmast.Name,Allmast.AllparentId,Allmast.AllActId, Allmast.AllSuperId,Allmast.EntityId, Allmast.T FROM  AllMast  " + Settings.dbNoLockString +
                " WHERE  Allmast.R=0 and Allmast.type = 1  AND " + dCondi + " ORDER BY Allmast.Name"; ;

            using (IDbConnection dataConnection = objData.GetConnection())
            {
                return objData.ExecuteDataset(dataConnection, System.Data.CommandType.Text, strSQL);
            }

        }

        public string getGroupNameByID(string allmastID)
        {
            // Requires T = 0 as well as R = 0; a missing row and a NULL name both give an empty
            // string.
            string strSQL = "SELECT Allmast.Name FROM ALLMAST  " + Settings.dbNoLockString + " WHERE ALLMAST.ALLMASTID ='" + escapeQuotes(allmastID) + "' AND R = 0 AND T = 0 ";
            DataBase objData = new DataBase();

            using (IDbConnection dataConnection = objData.GetConnection())
            {
                object objName = objData.ExecuteScalar(dataConnection, System.Data.CommandType.Text, strSQL);
                return (objName != null && objName != System.DBNull.Value) ? objName.ToString() : string.Empty;
            }
        }

        public DataSet getBillGroups(string filterCondiString)
        {
            // Reads VoucherBillTypeGrp and renames its id to AllMastId, so callers see the same id
            // column as in the group lists; filterCondiString follows WHERE directly and must not
            // be empty.
            string strSQL = "SELECT VoucherbilltypeId AS AllMastId,Allgrpcode, Name FROM VoucherBillTypeGrp " + Settings.dbNoLockString + " WHERE " + filterCondiString + " ORDER BY Name";
            DataBase objData = new DataBase();

            using (IDbConnection dataConnection = objData.GetConnection())
            {
                return objData.ExecuteDataset(dataConnection, System.Data.CommandType.Text, strSQL);
            }
        }

        #endregion

        /// <summary>
        /// Doubles each single quote, which is how SQL writes a quote inside a literal; for
        /// example, it's becomes it''s. null is returned as null and concatenates as nothing.
        /// </summary>
        private static string escapeQuotes(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}

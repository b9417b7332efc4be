/*
 * Saves and reads narration records in NarrationMast. Both save paths open one ReadCommitted
 * transaction and reject the row when another record at the same LocId already has the same
 * NarrationU text. They then prepare and write the dataset, including the head-office update,
 * commit, and dispose the transaction in finally. The duplicate lookup runs on that same
 * transaction rather than on a separate connection. The read methods return narration lists and
 * single records as DataSets.
 */
using System;
using System.Data;
using Common;

namespace DataAccess
{
	/// <summary>
	/// Summary description for NarrationMastDB.
	/// </summary>
	public class NarrationMastDB
	{
		public NarrationMastDB()
		{
		}

        public bool post(NarrationMastDS narrationMastDS, EntryEnum entry)
		{
			DataBase dataBase  = new DataBase();			
			IDbTransaction tran = null;

			try
			{
				using (IDbConnection cnn = dataBase.GetConnection())
				{		
					// The transaction must start before validation because
					// getNarrationMastIdByNarrationU queries through it instead of opening its own
					// connection.
					tran = cnn.BeginTransaction(IsolationLevel.ReadCommitted);

                    // Only the first NarrationMast row is validated. A duplicate aborts with a
                    // plain Exception, not a DALException, before the dataset is prepared or
                    // written, and finally still disposes the transaction.
                    if (!validateNarrationU(narrationMastDS.Tables["NarrationMast"].Rows[0], entry, tran, dataBase))
                    {
                        throw new Exception("DUPLICATE NARRATION, VERFIY");
                    }
					
					dataBase.prepareDsForUpdation(narrationMastDS, "NarrationMast", entry);
					
					dataBase.TrackUpdate(narrationMastDS, entry, tran, "NarrationMast", "NarrationMastId");
					
					dataBase.UpdateDataset(narrationMastDS, entry, tran, "NarrationMast", "NarrationMastId");
					
					dataBase.UpdateDataForHO(narrationMastDS, entry, tran, "NarrationMast", "NarrationMastId");
					tran.Commit();								
				}
				return true;
			}
			catch (Exception err)
			{
				throw err;
			}
            finally
            {
                if (tran != null) tran.Dispose();
            }
        }		

        /// <summary>
        /// Differs from post in two steps: Utility.fillEntryModeFlag is applied with
        /// billTypeSecurity before any connection opens, and TrackUpdate is not called.
        /// </summary>
        public bool postEntryMode(NarrationMastDS narrationMastDS, EntryEnum entry,int billTypeSecurity)
        {
            DataBase dataBase = new DataBase();
            IDbTransaction tran = null;

            try
            {
                Utility.fillEntryModeFlag(narrationMastDS, billTypeSecurity);

                using (IDbConnection cnn = dataBase.GetConnection())
                {
                    tran = cnn.BeginTransaction(IsolationLevel.ReadCommitted);

                    if (!validateNarrationU(narrationMastDS.Tables["NarrationMast"].Rows[0], entry, tran, dataBase))
                    {
                        throw new Exception("DUPLICATE NARRATION, VERFIY");
                    }

                    dataBase.prepareDsForUpdation(narrationMastDS, "NarrationMast", entry);                    
                                        
                    dataBase.UpdateDataset(narrationMastDS, entry, tran, "NarrationMast", "NarrationMastId");
                    dataBase.UpdateDataForHO(narrationMastDS, entry, tran, "NarrationMast", "NarrationMastId");
                    tran.Commit();
                }
                return true;
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                if (tran != null) tran.Dispose();
            }
        }
		
		public void fillByID(NarrationMastDS narrationMastDS, string narrationMastId)	
		{			
			DataBase dataBase  = new DataBase();
				
			using (IDbConnection cnn = dataBase.GetConnection())
			{		        
				dataBase.FillDatasetByID(narrationMastDS, cnn, "NarrationMastId", narrationMastId);               
			}						
		}

        /// <summary>
        /// Returns true when NarrationU is empty or unused at the row's LocId. If a match with id
        /// N5 exists, a New entry is rejected. Any other entry kind passes when its own
        /// NarrationMastID is N5, because that is the record itself, and fails when it is, say, N7.
        /// </summary>
        private bool validateNarrationU(DataRow myNarrationMastRow, EntryEnum entry, IDbTransaction tran, DataBase dataBase)
        {
            bool result = true;
            string existingNarrationMastId = string.Empty;

            if (myNarrationMastRow["NarrationU"].ToString() != string.Empty)
            {
                existingNarrationMastId = getNarrationMastIdByNarrationU(myNarrationMastRow["NarrationU"].ToString(), tran, dataBase,myNarrationMastRow["LocId"].ToString());

                if (existingNarrationMastId != null && existingNarrationMastId != string.Empty)
                {
                    if (entry == EntryEnum.New)
                    {
                        result = false;
                    }
                    else
                    {
                        if (existingNarrationMastId != myNarrationMastRow["NarrationMastID"].ToString())
                        {
                            result = false;
                        }
                    }
                }
            }

            return result;
        }

        private string getNarrationMastIdByNarrationU(string narrationU, IDbTransaction tran, DataBase dataBase,string locID)
        {
            // Only R = 0 is filtered, so records with any T value still count as duplicates. The
            // narration text goes through Common.Utility.CleanString and the location has its
            // single quotes doubled before both are placed in the SQL.
            string cmdString = "SELECT NarrationMastID FROM NarrationMast " + Settings.dbNoLockString +
                " WHERE R = 0 AND NarrationU ='" + Common.Utility.CleanString(narrationU) + "' AND LocId ='" + (locID ?? string.Empty).Replace("'", "''") + "'";

            // Runs on the caller's transaction. The cast yields null when the scalar is null, and
            // validateNarrationU treats that like an empty id.
            return (string)dataBase.ExecuteScalar(tran, CommandType.Text, cmdString);
        }

        public DataSet getentityproperty(string narrationMastId)
        {
            // Returns every column of one record filtered on R = 0 only, so rows with a nonzero T
            // are still returned.
            string strCmd =
                            "SELECT NarrationMast.* FROM NarrationMast " + Settings.dbNoLockString +
                            " WHERE NarrationMast.R = 0 AND NarrationMast.NarrationMastId='" + (narrationMastId ?? string.Empty).Replace("'", "''") + "'";
            DataSet ds;
            DataBase dataBase = new DataBase();
            using (IDbConnection cnn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(cnn, CommandType.Text, strCmd);
            }
            return ds;
        }

        public DataSet getNarrationMastList(string filterCondiString)
        {
            // The left outer join keeps narrations that have no matching VoucherBillTypeGrp.
            // VcTypeId '#ALL' shows as ALL, and any other unmatched id gives a null VctypeName.
            // filterCondiString is inserted as written and must be a valid condition, and rows
            // come back with the highest TNO first.
            string strCmd =
                            "SELECT NarrationMast.NarrationMastID, NarrationMast.NarrationU,(CASE WHEN NarrationMast.VcTypeId ='#ALL' THEN 'ALL' ELSE VoucherBillTypeGrp.Name end) as VctypeName, NarrationMast.MID, NarrationMast.UN,NarrationMast.T " +
                            " FROM NarrationMast " + Settings.dbNoLockString + " LEFT OUTER JOIN  VoucherBillTypeGrp " + Settings.dbNoLockString + " ON NarrationMast.VcTypeId = VoucherBillTypeGrp.VoucherbilltypeId " +
                            " WHERE NarrationMast.R = 0 AND " + filterCondiString + " ORDER BY NarrationMast.TNO DESC";
            DataSet ds;
            DataBase dataBase = new DataBase();
            using (IDbConnection cnn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(cnn, CommandType.Text, strCmd);
            }
            return ds;
        }
        public DataSet getNarration(string filterCondiSting)
        {
            // Unlike getNarrationMastList, this also requires T = 0 and sorts alphabetically by
            // NarrationU.
            string strCmd =
                "SELECT NarrationMastID, NarrationU FROM NarrationMast " + Settings.dbNoLockString + " WHERE R = 0 AND T = 0 AND "
                + filterCondiSting + " ORDER BY NarrationU";
            DataSet ds;
            DataBase dataBase = new DataBase();
            using (IDbConnection cnn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(cnn, CommandType.Text, strCmd);
            }
            return ds;
        }
	}
}

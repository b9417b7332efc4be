/*
 * Stores and reads pin-code master records. post saves a PinMastDS inside one read-committed
 * transaction, after checking that no other record already holds its Post value. The read methods
 * build SQL text against PinMastView and return DataSets or single values. Each public method
 * creates its own DataBase helper and connection and releases the connection before returning.
 * Both write paths follow one order: open the transaction, run validatePost on that same
 * transaction, let DataBase prepare and write the rows, then commit. Any failure, including the
 * duplicate check, reaches callers as a DALException that carries the dataset.
 */
using System.Data.SqlClient;
using System;
using System.Data;
using Common;

namespace DataAccess
{
    /// <summary>
    /// Summary description for PinMastDB.
    /// </summary>
    public class PinMastDB
    {
        public PinMastDB()
        {


		}
        /// <summary>
        /// Only the first row of the PinMast table is checked for a duplicate Post, so callers must
        /// put the record being saved at row 0. The later DataBase steps receive the whole dataset.
        /// </summary>
        public bool post(PinMastDS pinMastDS, EntryEnum entry)
        {

            DataBase dataBase = new DataBase();
            IDbTransaction tran = null;
            try
            {
                using (IDbConnection cn = dataBase.GetConnection())
                {
                    // The duplicate lookup runs on this same transaction, so it reads through the
                    // connection that will do the write.
                    tran = cn.BeginTransaction(IsolationLevel.ReadCommitted);
                    if (!validatePost(pinMastDS.Tables[PinMast.TABLE].Rows[0], entry, tran, dataBase))
                    {
                        throw new Exception("DUPLICATE POST");
                    }
                    dataBase.prepareDsForUpdation(pinMastDS, PinMast.TABLE, entry);
                    // TrackUpdate runs before the rows are written. postEntryMode leaves this step
                    // out.
                    dataBase.TrackUpdate(pinMastDS, entry, tran, PinMast.TABLE, PinMast.PINMASTID_FLD);
                    dataBase.UpdateDataset(pinMastDS, entry, tran, PinMast.TABLE, PinMast.PINMASTID_FLD);
                    dataBase.UpdateDataForHO(pinMastDS, entry, tran, PinMast.TABLE, PinMast.PINMASTID_FLD);
                    // Commit is reached only when every step above has returned. On any exception
                    // the finally block disposes the transaction, and no commit is called here.
                    tran.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                // The "DUPLICATE POST" exception thrown above is wrapped here too, so callers find
                // that message in the inner exception.
                throw new Common.DALException("Updataion failure", ex, pinMastDS); 
            }
            finally
            {
                if (tran != null)
                {
                    tran.Dispose();
                }
            }
        }

        /// <summary>
        /// Updates the dataset. 
        /// </summary>
        public bool postEntryMode(PinMastDS pinMastDS, EntryEnum entry, int billTypeSecurity)
        {

            // The entry-mode flag is filled from billTypeSecurity before any connection opens. A
            // failure there also surfaces as a DALException, with no transaction started.
            DataBase dataBase = new DataBase();
            IDbTransaction tran = null;
            try
            {
                Utility.fillEntryModeFlag(pinMastDS, billTypeSecurity);
                using (IDbConnection cn = dataBase.GetConnection())
                {
                    tran = cn.BeginTransaction(IsolationLevel.ReadCommitted);
                    if (!validatePost(pinMastDS.Tables[PinMast.TABLE].Rows[0], entry, tran, dataBase))
                    {
                        throw new Exception("DUPLICATE POST");
                    }
                    dataBase.prepareDsForUpdation(pinMastDS, PinMast.TABLE, entry);
                    dataBase.UpdateDataset(pinMastDS, entry, tran, PinMast.TABLE, PinMast.PINMASTID_FLD);
                    dataBase.UpdateDataForHO(pinMastDS, entry, tran, PinMast.TABLE, PinMast.PINMASTID_FLD);
                    tran.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw new Common.DALException("Updataion failure", ex, pinMastDS);
            }
            finally
            {
                if (tran != null)
                {
                    tran.Dispose();
                }
            }
        }
        public void fillByID(PinMastDS pinMastDS, string paraPinMastID)
        {


			DataBase dataBase=new DataBase();
			using (IDbConnection connection= dataBase.GetConnection())
			{
				dataBase.FillDatasetByID(pinMastDS,connection,PinMast.PINMASTID_FLD,paraPinMastID);				
			}

		}

        /// <summary>
        /// Returns false when the row's Post belongs to another record. Example: saving an edit of
        /// record "A" whose Post matches a stored row with id "A" passes. If the match has id "B",
        /// or the entry is New and any match exists, it fails. An empty Post, or a lookup that
        /// returns null or an empty id, passes.
        /// </summary>
        private bool validatePost(DataRow myPinMastRow, EntryEnum entry, IDbTransaction tran, DataBase dataBase)
        {

            bool boolOK = true;
            if (myPinMastRow[PinMast.POST_FLD].ToString() != string.Empty)
            {
                string tempPinMastID = this.getPinMastIDByPost(myPinMastRow[PinMast.POST_FLD].ToString(), tran, dataBase);
                if (tempPinMastID != null)
                {
                    if (tempPinMastID != string.Empty)
                    {
                        if (entry == EntryEnum.New)
                        {
                            boolOK = false;
                        }
                        else if (tempPinMastID != myPinMastRow[PinMast.PINMASTID_FLD].ToString())
                        {
                            boolOK = false;
                        }
                    }
                }
            }
            return boolOK;
        }

        public DataSet getPinMastList(string paraCondiString)
        {

            // paraCondiString is placed after WHERE exactly as written, so callers must pass a
            // complete condition. Rows come back newest first by TNO.
            string sqlCmd = "SELECT PinMastID, PinCode, Post, PostK ,T " +
                            " FROM PinMastView " +
                            Settings.dbNoLockString +
                            " WHERE " + paraCondiString +
                            " ORDER BY TNO DESC";
            DataBase dataBase = new DataBase();
			using (IDbConnection connection= dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(connection,CommandType.Text,sqlCmd);
			}

		}

        public DataSet getEntityProperty(string paraPinMastID)
        {

            string sqlCmd = "SELECT PinMastView.* " +
                            "FROM PinMastView  " +
                            Settings.dbNoLockString +
                            " WHERE PinMastID ='" + escapeSqlValue(paraPinMastID) + "'";

			DataBase dataBase=new DataBase();
			using (IDbConnection connection= dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(connection,CommandType.Text,sqlCmd);
			}

		}
        private string getPinMastIDByPost(string paraPost, IDbTransaction tran, DataBase dataBase)
        {

            string sqlCmd = "SELECT PinMastId " +
                            "FROM PinMast  " +
                            Settings.dbNoLockString +
                            " WHERE Post ='" + escapeSqlValue(paraPost.Trim()) + "'";
            // The Post value is trimmed before this lookup, while validatePost tests the untrimmed
            // value for emptiness.
            return (string)dataBase.ExecuteScalar(tran, CommandType.Text, sqlCmd);
        }

        public DataSet getPinAndPostList()
        {
            string sqlCmd = "SELECT PinMastID, PinCode, Post " +
                            " FROM PinMastView  " +
                           Settings.dbNoLockString +
                            "  ORDER BY Post";

			DataBase dataBase=new DataBase();
			using (IDbConnection connection= dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(connection,CommandType.Text,sqlCmd);
			}

		}

        public DataSet getByPinMastID(string paraPinMastID)
        {
            string sqlCmd = "SELECT PinMastID, PinCode, Post, PostK " +
                            " FROM PinMastView  " +
                            Settings.dbNoLockString +
                            "  WHERE PinMastID ='" + escapeSqlValue(paraPinMastID) + "'";

			DataBase dataBase=new DataBase();
			using (IDbConnection connection= dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(connection,CommandType.Text,sqlCmd);
			}


		}

        public string getDistrictIDByPinMastID(string paraPinMastID)
        {
            string sqlCmd = "SELECT DistrictID " +
                            "FROM PinMastView " +
                            Settings.dbNoLockString +
                            " WHERE PinMastID = '" + escapeSqlValue(paraPinMastID) + "'";

            DataBase dataBase = new DataBase();
            object retVal;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                retVal = dataBase.ExecuteScalar(connection, CommandType.Text, sqlCmd);
            }
            // A missing row and a NULL DistrictID both come back as an empty string.
            return ((retVal == null) || (retVal == DBNull.Value)) ? string.Empty : retVal.ToString();
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside a quoted literal, e.g. O'Neil
        /// becomes O''Neil. A null value is returned unchanged.
        /// </summary>
        private static string escapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
	}
}

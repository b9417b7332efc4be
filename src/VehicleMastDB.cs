using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Common;

namespace DataAccess
{
    /// <summary>
    /// VehicleMastDB class is used to handle/manage VehicleMast Entry.
    ///		
    ///
    /// </summary>
    /// This class is called:
    /// 1.VehicleMastBLL class to manage businee logic for Vehicle entry
    ///
    /// It contains following module to manage VehicleMast Entry:
    /// 1.post method 
    /// 2.fillByID-method to fill VehicleMastDS by VehicleMastID;
    
    public class VehicleMastDB
    {
        #region constructor
        public VehicleMastDB()
        {
        }
        #endregion

        #region post Method
        /// <summary>
        /// post VehicleMastDS data to VehicleMast Table.
        /// </summary>
        /// <param name="ds">VehicleMastDS data object</param>
        /// <param name="entry">EntryEnum entry to determine, whether is new,update or delete entry</param>
        /// <returns></returns>
        public bool post(VehicleMastDS ds, EntryEnum entry)
        {
            DataBase db = new DataBase();
            // Declared outside the try so the finally can dispose the transaction whether or not
            // Commit ran.
            IDbTransaction tran = null;
            try
            {
                // Unlike the user and role classes, no server tran number is assigned here for new
                // entries.
                db.prepareDsForUpdation(ds, "VehicleMast", entry);
                

                // Use the Using block for the SQLConnection object so that it is disposed and
                // removed form the connection pool.
                using (IDbConnection currConn = db.GetConnection())  // open connection
                {
                    //Start Transaction
                    tran = currConn.BeginTransaction(IsolationLevel.ReadCommitted);

                    db.TrackUpdate(ds, entry, tran, "VehicleMast", "VehicleMastId");
                    // There is no row-count check. LogMast must have a row after TrackUpdate, and
                    // VehicleMast must have one too, or the index error surfaces as DALException.
                    ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["VehicleMast"].Rows[0]["VehicleName"];

                    // This write and the HO update share the transaction; a throw from either
                    // skips Commit.
                    db.UpdateDataset(ds, entry, tran, "VehicleMast", "VehicleMastId");


                    // This method call is for updating data from local Server to HO. 
                    // ds: current dataset which is being updated to database. 
                    // entry : entry type ( Newentry, Update, or delete).
                    // tran : SqlTransaction object which is used for updations.
                    // "VehicleMast" : primarytable name which is used for updations.
                    // "VehicleMastId" : foreignkey name which gets updated once data is reflected in HO.
                    db.UpdateDataForHO(ds, entry, tran, "VehicleMast", "VehicleMastId");

                    tran.Commit();  // SUCCESSFUL UPDATES, NOW COMMIT IT

                    return true;

                }// connection will disposed here

            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception, and the dataset is
                // attached for the caller.
                throw new DALException(ex.Message + " [Updatefailure]", ex, ds);
            }
            finally
            {
                // Runs after the using block has already disposed the connection, on both return
                // and throw.
                if (tran != null)
                    tran.Dispose();
            }
        }


        /// <summary>
        /// post VehicleMast Entry for entry mode
        /// </summary>
        /// <param name="ds">VehicleMastDS data object.</param>
        /// <param name="entry">EntryEnum entry to determine, whether is new,update or delete entry</param>
        /// <param name="billTypeSecurity">int billTypeSecurity No.Used for entryMode</param>
        /// <returns></returns>
        public bool postEntryMode(VehicleMastDS ds, EntryEnum entry, int billTypeSecurity)
        {
            DataBase db = new DataBase();
            IDbTransaction tran = null;
            try
            {
                // Entry mode flags are set from billTypeSecurity first, before the dataset is
                // prepared and written.
                Utility.fillEntryModeFlag(ds,billTypeSecurity);

                db.prepareDsForUpdation(ds, "VehicleMast", entry);
                
                // Use the Using block for the SQLConnection object so that it is disposed and
                // removed form the connection pool.
                using (IDbConnection currConn = db.GetConnection())  // open connection
                {
                    //Start Transaction
                    tran = currConn.BeginTransaction(IsolationLevel.ReadCommitted);

                    // This path does not call TrackUpdate or set a LogMast description; only
                    // VehicleMast and the HO update are written.
                    db.UpdateDataset(ds, entry, tran, "VehicleMast", "VehicleMastId");

                    // This method call is for updating data from local Server to HO. 
                    // ds: current dataset which is being updated to database. 
                    // entry : entry type ( Newentry, Update, or delete).
                    // tran : SqlTransaction object which is used for updations.
                    // "VehicleMast" : primarytable name which is used for updations.
                    // "VehicleMastId" : foreignkey name which gets updated once data is reflected in HO.
                    db.UpdateDataForHO(ds, entry, tran, "VehicleMast", "VehicleMastId");

                    // Commit only after both the local write and the HO write have succeeded.
                    tran.Commit();  // SUCCESSFUL UPDATES, NOW COMMIT IT

                    return true;

                }// connection will disposed here

            }
            catch (Exception ex)
            {
                throw new DALException(ex.Message + " [Updatefailure]", ex, ds);
            }
            finally
            {
                if (tran != null)
                    tran.Dispose();
            }
        }

        #endregion


        #region New Fill Methods


        /// <summary>
        /// fill the VehicleMastDS data by VehicleMast Id.
        /// </summary>
        /// <param name="ds">VehicleMastDS</param>
        /// <param name="VehicleMastID">VehicleMast Id</param>
        public void fillByID(VehicleMastDS ds, string VehicleMastID)
        {
            DataBase db = new DataBase();

            using (IDbConnection conn = db.GetConnection())
            {
                db.FillDatasetByID(ds, conn, "VehicleMastId", VehicleMastID);
            }
        }

        #endregion


        /// <summary>
        /// Fill datatable with list of Vehicle ID, Vehicle No, Vehicle Name. 
        /// </summary>
        /// <returns>DataSet </returns>
        public DataSet getVehicleList()
        {
            DataBase db = new DataBase();
            DataSet ds;
            string strSQL;
            // Only active rows (R=0, T=0), with no ordering.
            strSQL = "SELECT VehicleMastId, VehicleNo, VehicleName FROM VehicleMast WHERE (R = 0) AND T = 0";
            using (IDbConnection currConn = db.GetConnection())
            {
                ds = db.ExecuteDataset(currConn, CommandType.Text, strSQL);
            }
            return ds;

        }

        public DataSet getVehicleListByCondi(string condition)
        {
            DataBase db = new DataBase();
            // Only R=0 is enforced. T is returned so the caller can tell rows apart. The condition
            // is inserted as raw SQL text and must be a complete predicate.
            string strSQL = "SELECT VehicleMastId, VehicleNo, VehicleName ,T " +
                 "FROM VehicleMast WHERE (R = 0) AND " + condition + " ORDER BY VehicleName";
            DataSet ds;
            using (IDbConnection currConn = db.GetConnection())
            {
                ds = db.ExecuteDataset(currConn, CommandType.Text, strSQL);
            }
            return ds;
        }

        public DataSet getentityproperty(string VehicleMastID)
        {
            DataBase db = new DataBase();
            // Filters on R only, so rows with any T value are returned.
            string strSQL = "SELECT VehicleNo,VehicleMastId,VehicleName,MenuItemId FROM VehicleMast WHERE (R = 0) AND VehicleMastId ='" + quoteValue(VehicleMastID) + "'";

            DataSet ds;
            using (IDbConnection Conn = db.GetConnection())
            {
                ds = db.ExecuteDataset(Conn, CommandType.Text, strSQL);
            }
            return ds;
        }

        /// <summary>
        /// Doubles single quotes so that a value can be placed inside a SQL string literal.
        /// </summary>
        /// <param name="value">string value</param>
        /// <returns>string safe for a quoted literal</returns>
        private static string quoteValue(string value)
        {
            // Example: a'b becomes a''b. Null is returned as null.
            return value == null ? null : value.Replace("'", "''");
        }

    }
}

/*
 * Reads and saves PrdSlabTr records and their slab detail rows. The two save methods open a
 * connection and a read-committed transaction, then pass the dataset through the DataBase helper's
 * prepare, update and UpdateDataForHO steps and commit. Any failure in them is wrapped in a
 * DALException that carries the dataset. post also calls TrackUpdate, while postEntryMode first
 * runs Utility.fillEntryModeFlag and skips tracking. The read methods each open their own
 * connection. They either build SQL text, quoting key values with escapeSql and splicing caller
 * conditions in verbatim, or call the GetPrdSlabTrDet and GetAmtSlabTrDet stored procedures with
 * typed parameters.
 */
#region Using Directives
using System;
using System.Data;
using System.Data.Common;

using Common;
#endregion

namespace DataAccess
{
    public class PrdSlabTrDB
    {
        /// <summary>
        /// Doubles single quotes so a value fits inside a quoted SQL literal, e.g. it's becomes
        /// it''s. Null passes through and concatenates as nothing, giving an empty literal.
        /// </summary>
        private static string escapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// This method is used to update the PrdSlabTr table. 
        /// </summary>
        /// <param name="prdSlabTrDS"></param>
        /// <param name="entry"></param>
        /// <returns></returns>
        public bool post(PrdSlabTrDS prdSlabTrDS, EntryEnum entry)
        {
            DataBase db = new DataBase();
            IDbTransaction transaction = null;

            try
            {
                using (IDbConnection cnection = db.GetConnection())
                {
                    transaction = cnection.BeginTransaction(IsolationLevel.ReadCommitted);
                    // Here the dataset is prepared after the transaction begins, and no
                    // duplicate-name check runs before the update.
                    db.prepareDsForUpdation(prdSlabTrDS, "PrdSlabTr", entry);

                    // TrackUpdate runs on the same transaction before UpdateDataset, so a failure
                    // in either step leaves nothing committed.
                    db.TrackUpdate(prdSlabTrDS, entry, transaction, "PrdSlabTr", "PrdSlabTrId");

                    db.UpdateDataset(prdSlabTrDS, entry, transaction, "PrdSlabTr", "PrdSlabTrId");

                    db.UpdateDataForHO(prdSlabTrDS, entry, transaction, "PrdSlabTr", "PrdSlabTrId");
                    // Commit happens before returning true, so reaching the return means every
                    // helper call succeeded.
                    transaction.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Every failure, including one from GetConnection or BeginTransaction, surfaces as
                // a DALException holding the original exception and the dataset.
                throw new DALException("Updataion failure", ex, prdSlabTrDS);
            }
            finally
            {
                // Disposal is skipped when the failure came before BeginTransaction.
                if (transaction != null) transaction.Dispose();
            }
        }

        public bool postEntryMode(PrdSlabTrDS prdSlabTrDS, EntryEnum entry, int billTypeSecurity)
        {
            DataBase db = new DataBase();
            IDbTransaction transaction = null;
            try
            {
                // Runs before any connection opens, so an exception here is wrapped as a
                // DALException with no transaction to dispose. The rest of the path matches post
                // except that TrackUpdate is not called.
                Utility.fillEntryModeFlag(prdSlabTrDS, billTypeSecurity);

                using (IDbConnection cnection = db.GetConnection())
                {
                    transaction = cnection.BeginTransaction(IsolationLevel.ReadCommitted);
                    db.prepareDsForUpdation(prdSlabTrDS, "PrdSlabTr", entry);

                    db.UpdateDataset(prdSlabTrDS, entry, transaction, "PrdSlabTr", "PrdSlabTrId");

                    db.UpdateDataForHO(prdSlabTrDS, entry, transaction, "PrdSlabTr", "PrdSlabTrId");
                    transaction.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw new DALException("Updataion failure", ex, prdSlabTrDS);
            }
            finally
            {
                if (transaction != null) transaction.Dispose();
            }
        }

        /// <summary>
        /// Fills the prdSlabTrDS with records.
        /// </summary>
        /// <param name="prdSlabTrDS"></param>
        /// <param name="prdSlabTrId"></param>
        public void fillByID(PrdSlabTrDS prdSlabTrDS, string prdSlabTrId)
        {

            DataBase db = new DataBase();

            using (IDbConnection cnection = db.GetConnection())
            {
                // The connection is disposed as soon as FillDatasetByID returns.
                db.FillDatasetByID(prdSlabTrDS, cnection, "PrdSlabTrId", prdSlabTrId);
            }
        }

        /// <summary>
        /// To PrdSlabTr info with a condition
        /// </summary>     
        /// <returns>DataSet</returns>
        public DataSet getentityproperty(string prdSlabTrId)
        {

            //Forming the Sql String

            string strsql = "SELECT PrdSlabTr.* FROM PrdSlabTr " +
        "WHERE (PrdSlabTr.R = 0) " +
        " AND  PrdSlabTr.PrdSlabTrId='" + escapeSql(prdSlabTrId) + "'";

            //return dataset 
            DataSet ds;

            DataBase db = new DataBase();

            using (IDbConnection cnection = db.GetConnection())
            {

                // Returns all columns of rows with this ID and R = 0; unlike the list queries
                // below, no Settings.dbNoLockString is appended.
                ds = db.ExecuteDataset(cnection, CommandType.Text, strsql);
            }
            return ds;

        }

        /// <summary>
        /// To get PrdSlabTr records For a Condition
        /// </summary>  
        /// <param name="paraCondiString"></param>
        /// <returns>PrdSlabTrDS</returns>   
        public DataSet getPrdSlabTrList(string paraCondiString)
        {

            //Forming the Sql String
            string strSQL = "SELECT PrdSlabTr.PrdSlabTrId,PrdSlabTr.Dt,PrdSlabTr.Name " +
                                    " ,PrdSlabTr.T, PrdSlabTr.GQOperatorID, PrdSlabTr.FLimit, PrdSlabTr.TLimit, " +
                                    " PrdSlabTr.IntwlPrd, PrdSlabTr.IntwlPrdtype " +
                                    " FROM PrdSlabTr " + Settings.dbNoLockString + " INNER JOIN Allmast " +
                                    Settings.dbNoLockString +
                                    " ON PrdSlabTr.PrdSlabTypeId = Allmast.allmastid " +
                                    " AND Allmast.R = 0  WHERE PrdSlabTr.R = 0 AND " + paraCondiString +
                                    " ORDER BY PrdSlabTr.TNO DESC";

            DataSet prdSlabTrDS;

            DataBase db = new DataBase();

            using (IDbConnection cnection = db.GetConnection())
            {
                // The inner join drops any PrdSlabTr row whose PrdSlabTypeId has no Allmast row
                // with R = 0. paraCondiString must be a full SQL condition and may refer to either
                // table. Rows come back highest TNO first.
                prdSlabTrDS = db.ExecuteDataset(cnection, CommandType.Text, strSQL);
            }
            return prdSlabTrDS;

        }

        /// <summary>
        /// To get PrdSlabTr records For a Condition
        /// </summary>  
        /// <param name="paraCondiString"></param>
        /// <returns>PrdSlabTrDS</returns>
        public DataSet getTopPrdSlabTrList(string paraCondiString)
        {
            //Forming the Sql String
            string strSQL = "SELECT TOP 1 PrdSlabTr.PrdSlabTrId,PrdSlabTr.Dt,PrdSlabTr.Name " +
                                    " ,PrdSlabTr.T, PrdSlabTr.GQOperatorID, PrdSlabTr.FLimit, PrdSlabTr.TLimit, " +
                                    " PrdSlabTr.IntwlPrd, PrdSlabTr.IntwlPrdtype " +
                                    " FROM PrdSlabTr " + Settings.dbNoLockString + " INNER JOIN Allmast " +
                                    Settings.dbNoLockString +
                                    " ON PrdSlabTr.PrdSlabTypeId = Allmast.allmastid " +
                                    " AND Allmast.R = 0  WHERE PrdSlabTr.R = 0 AND PrdSlabTr.T = 0 AND " +
                                    paraCondiString +
                                    " ORDER BY PrdSlabTr.TNO ,PrdSlabTr.Dt DESC";
            DataSet prdSlabTrDS;

            DataBase db = new DataBase();

            using (IDbConnection cnection = db.GetConnection())
            {
                // TOP 1 with TNO ascending returns the live T = 0 match with the lowest TNO, and
                // Dt descending only breaks ties between equal TNO values. This is the reverse of
                // getPrdSlabTrList, which sorts TNO descending.
                prdSlabTrDS = db.ExecuteDataset(cnection, CommandType.Text, strSQL);
            }
            return prdSlabTrDS;
        }

        /// <summary>
        /// To get PrdSlabTrID For a slab type and date
        /// </summary>  
        /// <param name="prdSlabTypeId"></param>
        /// <param name="wefDt"></param>
        /// <returns>prdSlabTrID</returns>
        public string getTopPrdSlabTrID(string prdSlabTypeId, string wefDt)
        {
            // The cleaned date is placed in a quoted literal, so its text must be in a form the
            // database reads as a date.
            wefDt = Utility.CleanDate(wefDt);
            //Forming the Sql String
            string strSQL = "SELECT TOP 1 PrdSlabTr.PrdSlabTrId " +
                                    " FROM PrdSlabTr " + Settings.dbNoLockString +
                                    " WHERE PrdSlabTr.R = 0 AND PrdSlabTr.T = 0 AND " +
                                    " PrdSlabTypeId ='" + escapeSql(prdSlabTypeId) + "'" +
                                    " AND DT <='" + escapeSql(wefDt) +
                                    "' ORDER BY PrdSlabTr.TNO DESC";

            DataBase db = new DataBase();

            object prdSlabTrIDObj;

            using (IDbConnection cnection = db.GetConnection())
            {
                // Picks the highest-TNO live T = 0 record of this slab type with DT on or before
                // wefDt. Example: with rows TNO 3 (DT before wefDt) and TNO 5 (DT after), the TNO
                // 5 row is filtered out and the TNO 3 ID is returned.
                prdSlabTrIDObj = db.ExecuteScalar(cnection, CommandType.Text, strSQL);
            }

            // No match (null) or a NULL ID (DBNull) returns an empty string, which callers test
            // instead of null.
            if ((prdSlabTrIDObj == null) || (prdSlabTrIDObj == DBNull.Value))
            {
                return string.Empty;
            }
            else
            {
                return prdSlabTrIDObj.ToString();
            }

        }

        /// <summary>
        /// To get PrdSlabTr name and id for a Slabtype ID 
        /// </summary>  
        /// <param name="paraPrdSlabTypeID"></param>
        /// <returns>prdSlabTrDS</returns>
        public DataSet getPrdSlabTrNameByPrdSlabTypeID(string paraPrdSlabTypeID)
        {

            //Forming the Sql string
            string strSQL = "SELECT PrdSlabTrID, Name FROM PrdSlabTr WHERE R = 0 " +
                    " AND PrdSlabTypeId = '" + escapeSql(paraPrdSlabTypeID) + "'";
            //Declaring the dataset and other required objects
            DataSet prdSlabTrDS;

            DataBase db = new DataBase();

            using (IDbConnection cnection = db.GetConnection())
            {
                // Unlike the other header queries, this one has no T filter, so rows with R = 0
                // are returned whatever their T value.
                prdSlabTrDS = db.ExecuteDataset(cnection, CommandType.Text, strSQL);
            }
            //returning the combofilled PrdSlabTrName dataset
            return prdSlabTrDS;
        }

        /// <summary>
        /// getting the period slab records for the given slabtrId and fromdate and todate
        /// </summary>
        /// <param name="prdSlabTrID"></param>
        /// <param name="fromDate"></param>
        /// <param name="toDate"></param>
        /// <returns></returns>
        public DataSet getPeriodSlab(string prdSlabTrID, string fromDate, string toDate)
        {


            DataBase db = new DataBase();
            DataSet prdSlabTrDetDS;

            using (IDbConnection cnection = db.GetConnection())
            {

                // The parameter names must match the procedure's own; the ID is sent as a string
                // and both dates as DateTime values.
                DbCommand cmd = db.getStoredProcCommand("GetPrdSlabTrDet");

                cmd.CommandType = CommandType.StoredProcedure;

                db.addInParameter(cmd, "@prdslabtrid", DbType.String, prdSlabTrID);
                // DateTime.Parse uses the current culture and throws FormatException for
                // unparsable text or ArgumentNullException for null. Either happens before the
                // procedure runs, and the using block still disposes the connection.
                db.addInParameter(cmd, "@fdt", DbType.DateTime, DateTime.Parse(fromDate));
                db.addInParameter(cmd, "@Tdt", DbType.DateTime, DateTime.Parse(toDate));

                prdSlabTrDetDS = db.ExecuteDataset(cnection, cmd);

            }

            return prdSlabTrDetDS;
        }

        /// <summary>
        /// getting the amount slab records for the given slabtrId and amount
        /// </summary>
        /// <param name="prdSlabTrID"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        public DataSet getAmountSlab(string prdSlabTrID, decimal amount)
        {


            DataBase db = new DataBase();
            DataSet prdSlabTrDetDS;

            using (IDbConnection cnection = db.GetConnection())
            {

                DbCommand cmd = db.getStoredProcCommand("GetAmtSlabTrDet");

                cmd.CommandType = CommandType.StoredProcedure;

                db.addInParameter(cmd, "@prdslabtrid", DbType.String, prdSlabTrID);
                // The amount is already a decimal, so unlike the dates in getPeriodSlab no
                // culture-dependent parsing takes place.
                db.addInParameter(cmd, "@Amt", DbType.Decimal, amount);

                prdSlabTrDetDS = db.ExecuteDataset(cnection, cmd);

            }

            return prdSlabTrDetDS;
        }

        /// <summary>
        /// To get List of SlabTr Detail Based on the supplied condition
        /// </summary>
        /// <param name="paraCondiString"></param>
        /// <returns></returns>
        public DataSet getPrdSlabTrDetListBycondi(string paraCondiString)
        {
            string strSQL = "SELECT PrdSlabTr.PrdSlabTrID, PrdSlabTrDetALL.PrdSlabTrDetID, " +
                       " PrdSlabTrDetALL.Name, PrdSlabTrDetALL.PrdSlSubType,  " +
                       " PrdSlabTrDetALL.PrdSlSubTypeName,PrdSlabTrDetALL.Provision1,PrdSlabTrDetALL.Provision2 " +
                       " FROM PrdSlabTr INNER JOIN  PrdSlabTrDetALL ON PrdSlabTr.PrdSlabTrID = PrdSlabTrDetALL.PrdSlabTrID " +
                       " WHERE PrdSlabTr.R = 0 AND PrdSlabTr.T = 0 AND " + paraCondiString;

            DataSet prdSlabTrDS;

            DataBase db = new DataBase();

            using (IDbConnection cnection = db.GetConnection())
            {

                // Joins headers to PrdSlabTrDetALL on PrdSlabTrID and keeps only headers with R =
                // 0 and T = 0; paraCondiString is appended verbatim and can filter on columns of
                // either table.
                prdSlabTrDS = db.ExecuteDataset(cnection, CommandType.Text, strSQL);
            }
            return prdSlabTrDS;

        }

        /// <summary>
        /// To get PrdSlabTr and prdslabdesc for a prdSlabTrId
        /// </summary>
        /// <param name="prdSlabTrId"></param>
        /// <returns></returns>
        public DataSet getPrdSlabs(string prdSlabTrId)
        {
            string strSql = "SELECT PrdSlabTrDetID, Name FROM PrdSlabTrDet" + Settings.dbNoLockString +
                " WHERE PrdSlabTrDet.PrdSlabTrId ='" + escapeSql(prdSlabTrId) + "' Order by PrdSlabTrDet.PrintOrder";

            DataBase db = new DataBase();

            DataSet prdSlabTrDetDS;

            using (IDbConnection cnection = db.GetConnection())
            {
                // Returns detail IDs and names for one PrdSlabTr in PrintOrder; unlike the header
                // queries, no R filter is applied to these detail rows.
                prdSlabTrDetDS = db.ExecuteDataset(cnection, CommandType.Text, strSql);
            }

            return prdSlabTrDetDS;
        }

    }
}

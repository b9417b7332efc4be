/*
 * Reads and writes rows of the PLCodeMast table. post is the only write path: it prepares the
 * dataset, opens a connection and a read-committed transaction, and rejects a duplicate name
 * through validatePlcodeName and getPlcodeMastIDByPlcodeName. It then passes the dataset to the
 * DataBase helper's TrackUpdate, UpdateDataset and UpdateDataForHO steps before committing. The
 * read methods each open their own connection, build SQL text with key values quoted by escapeSql,
 * and return a DataSet or a string. getPLCodeList instead filters a static in-memory copy of the
 * type 2 codes, which populatePLCodeDS loads on the first call and every instance then shares.
 */
namespace DataAccess
{
    #region Using Directives
    using System;
    using System.Data;
    using System.Data.Common;

    using Common;
    #endregion
    public class PLCodeMastDB
    {
        /// <summary>
        /// Shared cache of live type 2 codes. It stays null until the first getPLCodeList call
        /// fills it, and no code in this class refills it afterwards, so later database changes are
        /// not seen by that method.
        /// </summary>
        private static DataSet plCodeDS;

        public PLCodeMastDB()
        {
        }

        /// <summary>
        /// Doubles each single quote so the value fits inside a quoted SQL literal, e.g. it's
        /// becomes it''s. Null stays null, which concatenates as nothing and gives an empty literal
        /// ''.
        /// </summary>
        private static string escapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public bool post(PlCodeMastDS plCodeMastDS, EntryEnum entry)
        {

            DataBase db = new DataBase();
            IDbTransaction transaction = null;

            try
            {
                // The dataset is prepared before any connection or transaction exists.
                db.prepareDsForUpdation(plCodeMastDS, "Plcodemast", entry);

                using (IDbConnection cnection = db.GetConnection())
                {
                    // Every later step receives this transaction, so the name check, tracking and
                    // update share one uncommitted unit that commits together.
                    transaction = cnection.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);

                    // Only the first Plcodemast row is checked, so the dataset is expected to
                    // carry one record; an empty table makes Rows[0] throw.
                    bool namevalidation =
                        this.validatePlcodeName(plCodeMastDS.Tables["Plcodemast"].Rows[0], entry, transaction, db);

                    if (namevalidation == false)
                    {
                        // Throwing here skips Commit, and the finally block then disposes the
                        // uncommitted transaction.
                        throw new Exception("DUPLICATE NAME");
                    }
                    //track Update
                    db.TrackUpdate(plCodeMastDS, entry, transaction, "Plcodemast", "PlcodemastId");
                    // Copies the code's name into the first LogMast row after TrackUpdate and
                    // before UpdateDataset, so the dataset must hold at least one LogMast row.
                    plCodeMastDS.Tables["LogMast"].Rows[0]["LogDesc"] = plCodeMastDS.Tables["Plcodemast"].Rows[0]["PlcodeName"];
                    //Update PlCode
                    db.UpdateDataset(plCodeMastDS, entry, transaction, "Plcodemast", "PlcodemastId");
                    //Prepare Dt and SeqNo For Ho
                    db.UpdateDataForHO(plCodeMastDS, entry, transaction, "Plcodemast", "PlcodemastId");
                    transaction.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The null check covers failures that happen before BeginTransaction, such as in
                // prepareDsForUpdation or GetConnection.
                if (transaction != null) transaction.Dispose();
            }
        }

        public void fillByID(PlCodeMastDS plCodeMastDS, string plcodemastId)
        {
            DataBase db = new DataBase();

            using (IDbConnection cnection = db.GetConnection())
            {
                db.FillDatasetByID(plCodeMastDS, cnection, "PlcodeMastId", plcodemastId);
            }
        }

        /// <summary>
        /// Returns false when another record with R = 0 already uses the name. Example: when
        /// editing record 7 named Cash, a lookup returning 7 keeps true because the match is the
        /// record itself, while 9 gives false; on insert any match gives false. A blank name skips
        /// the lookup.
        /// </summary>
        private bool validatePlcodeName(DataRow myPlcodeMastRow, EntryEnum entry, IDbTransaction tran, DataBase dataBase)
        {
            bool retvalue = true;

            if (myPlcodeMastRow["PlcodeName"].ToString() != string.Empty)
            {
                //Validate new record  or modify
                string plcodemastID =
                    this.getPlcodeMastIDByPlcodeName(myPlcodeMastRow["PlcodeName"].ToString(), tran, dataBase);

                if (plcodemastID != null && plcodemastID != string.Empty)
                {
                    if (entry == EntryEnum.Insert)
                    {
                        retvalue = false;
                    }
                    else
                    {
                        if (plcodemastID != myPlcodeMastRow["PlcodemastId"].ToString())
                        {
                            retvalue = false;
                        }
                    }

                }
            }

            return retvalue;
        }

        /// <summary>
        /// Runs on the caller's transaction. The string cast accepts a null result, but would throw
        /// InvalidCastException for any non-string value such as DBNull.
        /// </summary>
        private string getPlcodeMastIDByPlcodeName(string plcodename, IDbTransaction tran, DataBase dataBase)
        {

            string sqlCommand = "SELECT PlcodemastId FROM Plcodemast " + Settings.dbNoLockString +
                    " WHERE R = 0 AND Plcodename ='" + escapeSql(plcodename) + "'";

            return (string)dataBase.ExecuteScalar(tran, CommandType.Text, sqlCommand);
        }

        /// <summary>
        /// To get PlcodeMast info with plCodeMastId
        /// </summary>     
        /// <param name="plCodeMastId"></param>
        /// <returns>DataSet</returns>
        public DataSet getentityproperty(string plCodeMastId)
        {

            //Forming the Sql String

            string strsql = "SELECT PlCodeMast.* FROM PlCodeMast " + Settings.dbNoLockString +
                            " WHERE PlCodeMast.R = 0  AND PlCodeMast.PlCodeMastId = '" + escapeSql(plCodeMastId) + "'";

            //return dataset 
            DataSet ds;

            DataBase db = new DataBase();

            using (IDbConnection cnection = db.GetConnection())
            {


                ds = db.ExecuteDataset(cnection, CommandType.Text, strsql);


            }
            return ds;

        }

        /// <summary>
        /// Get plCodemastName For a given ID.
        /// </summary>        
        /// <param name="plCodeMastID">PlCodeMastID</param>
        /// <returns>plCodeName</returns>
        public string getPlCodeNameByID(string plCodeMastID)
        {

            DataBase db = new DataBase();
            string sqlCommand = "SELECT PlcodeMast.PlCodeName From PlCodemast  " + Settings.dbNoLockString +
                " where PlcodeMast.R=0 and PlcodeMast.PlcodeMastId='" + escapeSql(plCodeMastID) + "'";

            object plCodeNameObj;

            using (IDbConnection cnection = db.GetConnection())
            {

                plCodeNameObj = db.ExecuteScalar(cnection, CommandType.Text, sqlCommand);
            }
            // A missing row gives null and returns an empty string; a NULL name arrives as DBNull,
            // whose ToString is also an empty string.
            if (plCodeNameObj == null)
            {
                return string.Empty;
            }
            else
            {
                return plCodeNameObj.ToString();
            }

        }

        /// <summary>
        /// To get All PLparent properties for a Given PLEntityId
        /// </summary>     
        /// <param name="plEntityID">PlEntityID</param>
        /// <returns>PLParentMast records</returns>
        public DataSet getPlParentListByPlEntityID(string plEntityID)
        {

            DataBase db = new DataBase();

            // Keeps type 1 rows with R = 0 and T = 0 for one entity. Unlike most queries here, it
            // appends no Settings.dbNoLockString.
            string strSQL = "SELECT PLCodeMastId, PLCodeName FROM PLCodeMast WHERE R= 0 AND T = 0 AND TYPE = 1 AND " +
                    " PLEntityId = '" + escapeSql(plEntityID) + "'";

            DataSet plParentDS;

            using (IDbConnection cnection = db.GetConnection())
            {
                plParentDS = db.ExecuteDataset(cnection, CommandType.Text, strSQL);
            }

            return plParentDS;
        }

        /// <summary>
        /// To get All PLparent properties for a Given PlParentId
        /// </summary>     
        /// <param name="plParentID">PlParentID</param>
        /// <param name="intstrcodeFldName"></param>
        /// <returns>PLParentMast records</returns>
        public DataSet getPlParentListByPlParentID(string plParentID, string intstrcodeFldName)
        {

            //Forming the Sql String

            DataBase db = new DataBase();
            // intstrcodeFldName is inserted unescaped as the first selected column, so it must
            // name a real column such as IntCode or StrCode.
            string strSQL = "SELECT " + intstrcodeFldName + ", PLCodeName FROM PLCodeMast WHERE R= 0 AND T = 0 AND TYPE = 1 AND " +
                    " PlParentId = '" + escapeSql(plParentID) + "'";

            DataSet plParentDS;

            using (IDbConnection cnection = db.GetConnection())
            {
                plParentDS = db.ExecuteDataset(cnection, CommandType.Text, strSQL);
            }

            //return dataset 
            return plParentDS;
        }

        /// <summary>
        /// To get Plcode List For PLEntitfy
        /// </summary>   
        ///
        /// <returns>PLCodemastDS</returns>
        public DataSet getPLEntityList(string filterCondition)
        {

            //Forming the Sql String
            string strSQL = "SELECT PLCodeMastId, PLCodeName, PLParentId, PLEntityId, IsAllow, type " +
                    " FROM PLCodeMast WHERE R= 0 AND T = 0 AND TYPE = 1 AND " + filterCondition + " ORDER BY PLCodeName";

            DataSet plCodeDS;

            DataBase db = new DataBase();

            using (IDbConnection cnection = db.GetConnection())
            {
                // filterCondition is spliced in verbatim after AND, so it must be a complete SQL
                // condition; an empty string leaves AND directly before ORDER BY and the query
                // fails.
                plCodeDS = db.ExecuteDataset(cnection, CommandType.Text, strSQL);
            }

            return plCodeDS;
        }

        /// <summary>
        /// To get Plcode List For PLEntitfy
        /// </summary>   
        /// <param name="filterCondiString"></param>
        /// <returns>PLCodemastDS</returns>

        public DataSet getPLCodeMastListByCondi(string filterCondiString)
        {
            //Forming the Sql String

            string strSQL = " SELECT PLCodeMastId, PLCodeName, PLParentId, IntCode, StrCode, DecValue, PLEntityId, remark,T " +
                            " FROM  PLCodeMast WHERE R= 0 AND " + filterCondiString + " ORDER BY PLCodeName";

            DataSet plCodeDS;

            DataBase db = new DataBase();

            using (IDbConnection cnection = db.GetConnection())
            {
                // Unlike getPLEntityList, this applies no T or TYPE filter and returns T as a
                // column.
                plCodeDS = db.ExecuteDataset(cnection, CommandType.Text, strSQL);
            }

            return plCodeDS;
        }

        /// <summary>
        /// Gets Datarow To fill the combo box for the corresponding strcondi   
        /// </summary>
        /// <param name="strCondi"></param>
        /// <returns> datarow for combo box</returns>
        public DataSet getPLCodeList(string strCondi, string strIntCodeOrStrCode)
        {
            if (plCodeDS == null)
            {
                plCodeDS = this.populatePLCodeDS();
            }

            DataSet dsPLCodeInfo = new DataSet();

            DataTable plCodeTable = new DataTable("PLCode");

            // The chosen column, e.g. IntCode or StrCode, is typed object so either kind of value
            // fits. It must be one that populatePLCodeDS selects, otherwise the row indexer below
            // throws.
            plCodeTable.Columns.Add(strIntCodeOrStrCode, typeof(object));
            plCodeTable.Columns.Add("PLCodeName", typeof(string));

            // strCondi uses DataTable.Select expression syntax against the cached rows, not SQL;
            // an empty condition returns every cached row.
            DataRow[] plCodeRows = plCodeDS.Tables[0].Select(strCondi);

            for (int i = 0; i < plCodeRows.Length; i++)
            {
                DataRow plCoderow = plCodeRows[i];
                // Copying just two values into a fresh table means callers never hold rows of the
                // shared cache.
                plCodeTable.Rows.Add(new object[] { plCoderow[strIntCodeOrStrCode], plCoderow["PLCodeName"] });
            }

            dsPLCodeInfo.Tables.Add(plCodeTable);
            return dsPLCodeInfo;
        }

        /// <summary>
        /// To Populate the PLCode dataset
        /// </summary>
        /// <returns></returns>
        private DataSet populatePLCodeDS()
        {
            DataBase db = new DataBase();
            string strSql;

            strSql= "SELECT PLCodeMast.PLCodeMastId,PLCodeMast.PLCodeName,PLCodeMast.PLParentId, " +
               " PLCodeMast.IntCode,PLCodeMast.StrCode, PLCodeMast.DecValue, PLCodeMast.PLEntityId,PLCodeMast.PLCode " +
               " FROM  PLCodeMast " + Settings.dbNoLockString +
               " WHERE (PLCodeMast.R = 0) AND (PLCodeMast.T = 0) AND PLCodeMast.type = 2 ORDER BY PLCodeName";

            using (IDbConnection cnection = db.GetConnection())
            {
                // Loads live type 2 rows with T = 0, sorted by PLCodeName. Returning inside using
                // still disposes the connection.
                return db.ExecuteDataset(cnection, CommandType.Text, strSql);
            }
        }

        /// <summary>
        /// To get NameK From PLCodeMast For a Particular Condition
        /// </summary>        
        /// <param name="paraCondiString"></param>
        /// <returns>NameK</returns>
        public string getNameKByCondi(string paraCondiString)
        {
            // paraCondiString is appended verbatim after AND and must be a full SQL condition;
            // only type 2 rows with R = 0 are searched.
            string strSql = "SELECT PlcodeMast.NameK from PlCodeMAst  " + Settings.dbNoLockString +
                " where plcodeMast.Type = 2 AND PlCodeMast.R=0  AND " + paraCondiString;

            DataBase db = new DataBase();

            object nameKObj;
            string nameK = string.Empty;

            using (IDbConnection cnection = db.GetConnection())
            {

                nameKObj = db.ExecuteScalar(cnection, CommandType.Text, strSql);
            }

            // Both a missing row (null) and a NULL NameK (DBNull) map to an empty string, so
            // callers cannot tell them apart.
            if ((nameKObj == null) || (nameKObj == DBNull.Value))
            {
                nameK = string.Empty;
            }
            else
            {
                nameK = nameKObj.ToString();
            }

            return nameK;
        }

        public DataSet getSaluteByPLGrpCode(string strCondi)
        {

            //Forming the Sql String
            DataBase db = new DataBase();
            // Limited to live type 2 rows with T = 0 under the '#SALUTE' entity. strCondi is
            // followed directly by Order by with no space, so the condition must end in a space,
            // quote or parenthesis to keep the tokens apart.
            string strsql = "SELECT PLCodeMast.PLCodeName,PLCodeMast.strCode " +
                    " FROM  PLCodeMast " + Settings.dbNoLockString + " WHERE (PLCodeMast.R = 0) AND (PLCodeMast.T = 0) AND PLCodeMast.type = 2 " +
                    " AND PLCodeMast.PLEntityId='#SALUTE' AND " + strCondi + "Order by PLCodeMast.PLCodeName";

            DataSet dsPlCodeMast;

            using (IDbConnection cnection = db.GetConnection())
            {
                dsPlCodeMast = db.ExecuteDataset(cnection, CommandType.Text, strsql);
            }
            return dsPlCodeMast;
        }


    }
}

/*
 * Reads and writes bill-type settings kept in the Allmast, BillTypeSet, Tradeconfig, TermMast,
 * Billmeta and VoucherBillType tables. post saves one Allmast record in a single transaction. It
 * gives new entries a transaction number and checks that the name is unique. It then rebuilds the
 * AllList rows that tie the record to its ancestors, writes AllList and AllMast through
 * UpdateDataset and UpdateDataForHO, and commits. The lookup methods build a SQL string with
 * values quoted through SqlQuote, open their own connection from DataBase, and return a scalar, a
 * DataSet or a default such as an empty string or 0. Many of them filter on R = 0 and T = 0.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;

using Common;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using System.Data.OleDb;
using System.Data.OracleClient;
using SmUtils;

namespace DataAccess
{
    /// <summary>
    /// Keeps no instance state: every method creates its own DataBase and connection, so one
    /// BillSetDB can serve calls in any order.
    /// </summary>
    public class BillSetDB
    {
        public BillSetDB()
        {

        }

        /// <summary>
        /// Doubles each single quote so the value fits inside a '...' SQL literal; for example a'b
        /// becomes a''b. A null value stays null, and string concatenation then adds nothing
        /// between the quotes.
        /// </summary>
        private static string SqlQuote(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Needs ds to hold row 0 in both its Allmast and LogMast tables. Returns true only after
        /// Commit; on any exception the error is rethrown and the finally block disposes the
        /// transaction without committing it.
        /// </summary>
        public bool post(BillSetDS ds, EntryEnum entry)
        {
            DataBase db = new DataBase();
            AllmastDB allDb = new AllmastDB();
            IDbTransaction Transaction = null;
            try
            {
                AllListDS allListDS = new AllListDS();
                // The transaction number is set before prepareDsForUpdation and the duplicate-name
                // check, so every later step, including the Tno copied into AllList rows, sees the
                // new value.
                if (entry == EntryEnum.New)
                {
                    replanceTranNo(ds);
                }

                // Runs before the connection is opened, so this preparation happens outside the
                // transaction.
                db.prepareDsForUpdation(ds, "Allmast", entry);
                using (IDbConnection Cnn = db.GetConnection())
                {

                    // All writes below share this one ReadCommitted transaction, so they are
                    // committed together or not at all.
                    Transaction = Cnn.BeginTransaction(IsolationLevel.ReadCommitted);

                    // Checks row 0 inside the transaction; a false result stops the save before
                    // any table is written.
                    if (allDb.validateDuplicateName(ds.Tables["Allmast"].Rows[0], entry, Transaction, db) == false)
                        throw new Exception("DUPLICATE NAME");

                    // Passed the same transaction, so whatever it writes is kept or discarded
                    // along with the AllList and AllMast updates.
                    db.TrackUpdate(ds, entry, Transaction, "Allmast", "AllmastId");


                    // New builds AllList rows, Modified replaces them and Delete only removes
                    // them; any other EntryEnum value leaves allListDS empty, so the AllList calls
                    // below get no rows from this switch.
                    switch (entry)
                    {
                        case EntryEnum.New:
                            allDb.prepareAllList(ds.Tables["Allmast"], allListDS);
                            break;

                        case EntryEnum.Modified:
                            // deleteAllList fills allListDS on its own connection, outside this
                            // transaction, then marks those rows deleted. prepareAllList then adds
                            // the new rows to the same table, so one UpdateDataset call does both.
                            deleteAllList(ds.Tables["Allmast"].Rows[0]["AllmastId"].ToString(), allListDS);
                            allDb.prepareAllList(ds.Tables["Allmast"], allListDS);
                            break;

                        case EntryEnum.Delete:
                            // Delete only marks the stored rows deleted and adds no new ones.
                            deleteAllList(ds.Tables["Allmast"].Rows[0]["AllmastId"].ToString(), allListDS);
                            break;
                    }


                    // LogMast row 0 takes the record's Name as its description, so the log row is
                    // written together with AllMast further down.
                    ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["Allmast"].Rows[0]["Name"];

                    // The flag travels with allListDS into UpdateDataset. Nothing in this class
                    // reads it.
                    allListDS.ExtendedProperties.Add("PrepareDSForUpdation", true);
                    // AllList is written before AllMast, and each table gets UpdateDataset
                    // followed by UpdateDataForHO with the same entry, transaction and key column.
                    db.UpdateDataset(allListDS, entry, Transaction, "AllList", "AllListId");
                    db.UpdateDataForHO(allListDS, entry, Transaction, "AllList", "AllListId");

                    // ds still holds the LogMast row filled above when it is handed to
                    // UpdateDataset here.
                    db.UpdateDataset(ds, entry, Transaction, "AllMast", "AllMastId");
                    db.UpdateDataForHO(ds, entry, Transaction, "AllMast", "AllMastId");

                    // Reached only when every step above succeeded; an exception anywhere earlier
                    // skips it.
                    Transaction.Commit();
                    return true;
                }

            }
            catch (Exception ex)
            {

                throw ex;
            }
            finally
            {
                // Transaction is still null if GetConnection or BeginTransaction failed, so the
                // check avoids a null dereference; after a commit, disposing only releases the
                // transaction.
                if (Transaction != null)
                    Transaction.Dispose();
            }
        }
        /// <summary>
        /// Fills ds with the rows keyed by the given AllMastId; the using block closes the
        /// connection as soon as the fill ends.
        /// </summary>
        public void fillByID(BillSetDS ds, string allMastId)
        {
            DataBase db = new DataBase();
            using (IDbConnection Cnn = db.GetConnection())
            {
                db.FillDatasetByID(ds, Cnn, "AllMastId", allMastId);
            }
        }

        /// <summary>
        /// Writes a number from TranDB.getTranNo into TNo of the first AllMast row. The table is
        /// named AllMast here and Allmast in post; DataTableCollection falls back to a
        /// case-insensitive match, so both names reach the same table.
        /// </summary>
        void replanceTranNo(BillSetDS ds)
        {
            string tranNo = TranDB.getTranNo();

            DataRow dr = ds.Tables["AllMast"].Rows[0];
            dr["TNo"] = tranNo;
        }

        /// <summary>
        /// Adds one AllList row for the record's direct parent with Slno 1, then one row per
        /// further ancestor with Slno 2, 3 and so on. For a record X whose parent is P, where P's
        /// parent is G and G's parent is null, the rows are (P, 1) and (G, 2). Each row gets a new
        /// id from ControlDB.NewPrimaryId and copies LocId, Tno, AllMastId and Edt from the record,
        /// with T and R set to 0. The first row is added even when AllParentId is empty.
        /// </summary>
        void prepareAllList(BillSetDS ds, AllListDS allListDS)
        {
            DataRow newRow;
            string parentid;
            string allmastid;
            DateTime edt;
            int slno = 1;
            System.Data.DataTable dtMain = allListDS.Tables["AllList"];

            // Inserting data in AllList
            newRow = dtMain.NewRow();

            // Edt goes through ToString and DateTime.Parse, so the parse uses the current culture;
            // a DBNull value gives an empty string, which DateTime.Parse rejects with an
            // exception.
            edt = DateTime.Parse(ds.Tables["Allmast"].Rows[0]["Edt"].ToString());

            ControlDB contDB = new ControlDB();

            newRow["AllListId"] = contDB.NewPrimaryId("AllList");
            newRow["AllParentId"] = ds.Tables["Allmast"].Rows[0]["AllParentId"];
            newRow["AllMastId"] = ds.Tables["Allmast"].Rows[0]["AllmastId"];
            newRow["Tno"] = ds.Tables["Allmast"].Rows[0]["Tno"];
            newRow["Slno"] = slno;
            newRow["T"] = 0;
            newRow["R"] = 0;
            newRow["LocId"] = ds.Tables["Allmast"].Rows[0]["LocId"];

            newRow["Edt"] = edt;

            dtMain.Rows.Add(newRow);


            // Looks up the parent of the direct parent, so the loop starts at the grandparent
            // level.
            parentid = getParentById(ds.Tables["Allmast"].Rows[0]["AllParentId"].ToString());
            allmastid = ds.Tables["Allmast"].Rows[0]["AllmastId"].ToString();

            // The walk ends when a parent lookup finds no live row or a null/empty parent, so a cycle
            // in AllParentId would loop forever. Each level costs one extra query on its own connection.
            while (parentid != string.Empty)
            {
                slno++;

                newRow = dtMain.NewRow();
                newRow["AllListId"] = contDB.NewPrimaryId("AllList");
                newRow["LocId"] = ds.Tables["Allmast"].Rows[0]["LocId"];
                newRow["Tno"] = ds.Tables["AllMast"].Rows[0]["Tno"];
                newRow["AllParentId"] = parentid;
                newRow["AllMastId"] = allmastid;
                newRow["Slno"] = slno;
                newRow["R"] = 0;
                newRow["T"] = 0;
                newRow["Edt"] = edt;

                dtMain.Rows.Add(newRow);


                parentid = getParentById(parentid);

            }
        }

        /// <summary>
        /// The rows are only marked in memory here, and nothing reaches the database until post
        /// calls UpdateDataset. When no AllList rows exist for the id, the table stays empty and
        /// only the rows added afterwards, if any, are written.
        /// </summary>
        void deleteAllList(string allmastId, AllListDS allListDS)
        {

            DataBase db = new DataBase();
            using (IDbConnection Cnn = db.GetConnection())
            {
                db.FillDatasetByID(allListDS, Cnn, "AllMastId", allmastId);
            }

            TableHelper.deleteRows(allListDS.Tables["AllList"]);

        }

        /// <summary>
        /// Returns the AllParentId of the Allmast row with R = 0, with no T filter. A missing row
        /// gives null from ExecuteScalar and so an empty string. A DBNull parent turns into an
        /// empty string through ToString, so both cases end the ancestor walk.
        /// </summary>
        string getParentById(string allmastID)
        {
            DataBase db = new DataBase();
            string sql, parentID;
            object obj;


            sql = "SELECT Allmast.AllParentId "
                  + " FROM Allmast " + Settings.dbNoLockString + "  where Allmast.R=0 "
                  + " AND Allmast.AllMastId='" + SqlQuote(allmastID) + "'";

            using (IDbConnection Cnn = db.GetConnection())
            {
                obj = db.ExecuteScalar(Cnn, CommandType.Text, sql);
            }

            if (obj == null)
                return string.Empty;
            else
                return obj.ToString();

        }

        /// <summary>
        /// The tax rate is appended with the invariant number format. The cast fails if the
        /// column is not a string, and null is returned when there is no match.
        /// </summary>
        public string getVatHeadId(double taxRate, string billType)
        {
            DataBase db = new DataBase();

            string sql, vatHead;

            // Same filter as getTradeConfigItAcmastId, but reads only the vatHead column.
            sql = " SELECT Tradeconfig.vatHead "


                 + " FROM Tradeconfig " + Settings.dbNoLockString + " "

                 + " WHERE Tradeconfig.R = 0 AND Tradeconfig.T = 0 "
                 + " AND Tradeconfig.AllMastId = '" + SqlQuote(billType) + "' AND Tradeconfig.TaxRate = " + taxRate.ToString(System.Globalization.CultureInfo.InvariantCulture);

            using (IDbConnection Cnn = db.GetConnection())
            {
                vatHead = (string)db.ExecuteScalar(Cnn, CommandType.Text, sql);
            }

            return vatHead;
        }

        /// <summary>
        /// ExecuteScalar takes the first column of the first row, so if several live BillTypeSet
        /// rows share the AllMastId only one is used. No row gives an empty string, and a DBNull
        /// value also becomes empty through ToString.
        /// </summary>
        public string getTradeHeadTypeByBilltype(string allMastId)
        {
            DataBase db = new DataBase();

            string sql;
            object obj;

            sql = "SELECT BillTypeSet.TradeHeadTypeId "
                  + " FROM BillTypeSet " + Settings.dbNoLockString
                  + " "
                  + " WHERE (BillTypeSet.T = 0) AND (BillTypeSet.R = 0) "
                  + " AND BillTypeSet.AllMastId = '" + SqlQuote(allMastId) + "'";


            using (IDbConnection Cnn = db.GetConnection())
            {
                obj = db.ExecuteScalar(Cnn, CommandType.Text, sql);
            }


            if (obj == null)
                return string.Empty;

            return obj.ToString();
        }

        /// <summary>
        /// Same lookup pattern as getTradeHeadTypeByBilltype, returning AcmastId as a string or an
        /// empty string when there is no row.
        /// </summary>
        public string getAcmastIdByBilltype(string allmastId)
        {
            DataBase db = new DataBase();

            string sql;
            object obj;
            sql = "SELECT BillTypeSet.AcmastId "
                            + " FROM BillTypeSet " + Settings.dbNoLockString
                            + "  "
                            + " WHERE (BillTypeSet.T = 0) AND (BillTypeSet.R = 0) "
                            + " AND  BillTypeSet.AllMastId = '" + SqlQuote(allmastId) + "'";


            using (IDbConnection Cnn = db.GetConnection())
            {
                obj = db.ExecuteScalar(Cnn, CommandType.Text, sql);
            }


            if (obj == null)
                return string.Empty;

            return obj.ToString();
        }

        /// <summary>
        /// Returns the whole result set, with AcmastId, AcSubId, AcHeadId and IsFixedParty per live
        /// row. With no match, the DataSet still comes back, holding an empty table.
        /// </summary>
        public DataSet getPartyAccountByBilltype(string allmastId)
        {
            DataBase db = new DataBase();

            string sql;
            DataSet ds;
            sql = "SELECT AcmastId, AcSubId, AcHeadId,IsFixedParty "
                  + " FROM BillTypeSet " + Settings.dbNoLockString
                  + "  "
                  + " WHERE BillTypeSet.T = 0 AND BillTypeSet.R = 0 "
                  + " AND BillTypeSet.AllMastId = '" + SqlQuote(allmastId) + "'";



            using (IDbConnection Cnn = db.GetConnection())
            {
                ds = db.ExecuteDataset(Cnn, CommandType.Text, sql);
            }


            return ds;

        }

        /// <summary>
        /// Maps the first matching Tradeconfig row into a BillItem. TaxRate must match exactly, and
        /// the invariant format keeps the literal valid under any culture: 12.5 is written as 12.5,
        /// never 12,5.
        /// </summary>
        public Common.Model.BillItem getTradeConfigItAcmastId(string billType, double taxRate)
        {
            DataBase db = new DataBase();

            Common.Model.BillItem item = new Common.Model.BillItem();
            DataSet ds;
            string sql;
            sql = " SELECT Tradeconfig.TradeHeadId,Tradeconfig.TradeSubId,Tradeconfig.VatHeadId "


                 + " FROM Tradeconfig " + Settings.dbNoLockString + " "

                 + " WHERE Tradeconfig.R = 0 AND Tradeconfig.T = 0 "
                 + " AND Tradeconfig.AllMastId = '" + SqlQuote(billType) + "' AND Tradeconfig.TaxRate = " + taxRate.ToString(System.Globalization.CultureInfo.InvariantCulture);

            using (IDbConnection Cnn = db.GetConnection())
            {
                ds = db.ExecuteDataset(Cnn, CommandType.Text, sql);
            }


            // When there is no row, all three fields are set to empty strings, so the caller
            // always gets a non-null item. DBNull in TradeHeadId or VatHeadId also turns into an
            // empty string through ToString.
            if ((ds != null) && (ds.Tables[0].Rows.Count != 0))
            {
                item.acmastID = ds.Tables[0].Rows[0]["TradeHeadId"].ToString();
                item.acsubID = ds.Tables[0].Rows[0]["TradeSubId"] == System.DBNull.Value ? string.Empty : ds.Tables[0].Rows[0]["TradeSubId"].ToString();
                item.vatAcmastID = ds.Tables[0].Rows[0]["VatHeadId"].ToString();
            }
            else
            {
                item.acmastID = string.Empty;
                item.acsubID = string.Empty;
                item.vatAcmastID = string.Empty;
            }

            return item;
        }

        /// <summary>
        /// Term settings for the bill type, ordered by slno so callers see the terms in their
        /// configured order.
        /// </summary>
        public DataSet getTermConfigByAllmastId(string allmastID)
        {
            DataBase db = new DataBase();

            DataSet ds;
            string sql;
            sql = " SELECT TermMast.Percentage, TermMast.Amount, TermMast.TermTypeId, "
                 + " TermMast.AcMastId, TermMast.AcheadId,"
                 + " TermMast.AcSubId, TermMast.VatClassId ,TermMast.RoundoffType "
                 + " FROM TermMast " + Settings.dbNoLockString + " "
                 + " WHERE (R = 0) AND (T = 0) "
                 + " AND allmastId = '" + SqlQuote(allmastID) + "' ORDER BY slno ";

            using (IDbConnection Cnn = db.GetConnection())
            {
                ds = db.ExecuteDataset(Cnn, CommandType.Text, sql);
            }

            return ds;
        }

        /// <summary>
        /// The inner join drops terms whose AcSubId is null or has no live AcMast row, so this can
        /// return fewer rows than getTermConfigByAllmastId.
        /// </summary>
        public DataSet getSubNoValuelistAllMastId(string allmastID)
        {
            DataBase db = new DataBase();

            string sql;
            DataSet ds;

            sql = "SELECT TermMast.AcSubId,TermMast.AcheadId,"
                    + " AcMast.Account,AcMast.Name "
                    + " FROM TermMast " + Settings.dbNoLockString + "  "
                    + " INNER JOIN  AcMast " + Settings.dbNoLockString + " "
                    + " ON TermMast.AcSubId = AcMast.AcMastId "
                    + " WHERE TermMast.R = 0 AND TermMast.T = 0 AND AcMast.R = 0 "
                    + " AND AcMast.T = 0 AND  TermMast.allmastId = '" + SqlQuote(allmastID) + "'";



            using (IDbConnection Cnn = db.GetConnection())
            {
                ds = db.ExecuteDataset(Cnn, CommandType.Text, sql);
            }

            return ds;

        }

        /// <summary>
        /// The aliases give the first two columns the same names, AcSubId and AcHeadId, as the
        /// result of getSubNoValuelistAllMastId, though the rows come from Tradeconfig instead of
        /// TermMast.
        /// </summary>
        public DataSet getTradeConfigSubNoListByAllMastId(string allmastID)
        {
            DataBase db = new DataBase();

            string sql;
            DataSet ds;

            sql = "SELECT Tradeconfig.TradeSubId AS AcSubId,Tradeconfig.TradeHeadId AS AcHeadId, "
                    + " AcMast.Account,AcMast.Name "
                    + " FROM Tradeconfig " + Settings.dbNoLockString + " "
                    + " INNER JOIN AcMast " + Settings.dbNoLockString + " "
                    + " ON Tradeconfig.TradeSubId = AcMast.AcMastId "
                    + " WHERE Tradeconfig.AllMastId ='" + SqlQuote(allmastID) + "' AND " +
                    "(Tradeconfig.R = 0) AND (Tradeconfig.T = 0) AND (AcMast.R = 0) AND (AcMast.T = 0)";

            using (IDbConnection Cnn = db.GetConnection())
            {
                ds = db.ExecuteDataset(Cnn, CommandType.Text, sql);
            }

            return ds;
        }

        /// <summary>
        /// No row gives 0. Otherwise the value goes through ToString and decimal.Parse under the
        /// current culture, and a DBNull value becomes an empty string that decimal.Parse rejects
        /// with an exception.
        /// </summary>
        public decimal getRoundOfftype(string allmastID)
        {
            DataBase db = new DataBase();
            object obj;
            string sql;

            sql = "SELECT BillTypeSet.RoundOfftype "
                + " FROM BillTypeSet " + Settings.dbNoLockString
                + " "
                + " WHERE BillTypeSet.R = 0 AND BillTypeSet.T = 0 "
                + " AND BillTypeSet.AllMastId = '" + SqlQuote(allmastID) + "'";


            using (IDbConnection Cnn = db.GetConnection())
            {
                obj = db.ExecuteScalar(Cnn, CommandType.Text, sql);
            }


            if (obj == null)
                return 0;
            else
                return decimal.Parse(obj.ToString());

        }

        /// <summary>
        /// Returns every BillTypeSet column plus SecId. The join only keeps rows whose Allmast
        /// record has T = 0 and R = 0.
        /// </summary>
        public DataSet getBillFeaturesByID(string allmastID)
        {
            DataBase db = new DataBase();
            string sql;
            DataSet ds;
            sql = "SELECT BillTypeSet.*, AllMast.SecId "

                + " FROM BillTypeSet " + Settings.dbNoLockString + "  "
                + " INNER JOIN Allmast " + Settings.dbNoLockString + " "
                + " ON BillTypeSet.AllMastId = AllMast.AllMastId AND "
                + " Allmast.T = 0 AND Allmast.R = 0 "
                + " WHERE (BillTypeSet.T = 0) AND (BillTypeSet.R = 0) "

                + "AND BillTypeSet.AllMastId = '" + SqlQuote(allmastID) + "'";
            using (IDbConnection Cnn = db.GetConnection())
            {
                ds = db.ExecuteDataset(Cnn, CommandType.Text, sql);
            }

            return ds;

        }

        /// <summary>
        /// Returns 0 when no row exists; otherwise the IsLineNar value is parsed from its string
        /// form with int.Parse.
        /// </summary>
        public int getLineNarYN(string allmastID)
        {
            DataBase db = new DataBase();

            string sql;
            object obj;
            sql = "SELECT  BillTypeSet.IsLineNar "
                  + " FROM BillTypeSet " + Settings.dbNoLockString + "  "
                  + " WHERE (BillTypeSet.T = 0) AND (BillTypeSet.R = 0) "
                  + " AND BillTypeSet.AllMastId = '" + SqlQuote(allmastID) + "'";


            using (IDbConnection Cnn = db.GetConnection())
            {
                obj = db.ExecuteScalar(Cnn, CommandType.Text, sql);
            }

            if (obj == null)
                return 0;
            else
                return int.Parse(obj.ToString());

        }

        /// <summary>
        /// Returns PricelistId and GwnPriceLstId for the live BillTypeSet rows of the bill type.
        /// </summary>
        public DataSet getPriceIdList(string allmastID)
        {
            DataBase db = new DataBase();
            string sql;
            DataSet ds;
            sql = "SELECT BillTypeSet.PricelistId,GwnPriceLstId "
                                + " FROM BillTypeSet " + Settings.dbNoLockString
                                + "  "
                                + " WHERE (BillTypeSet.T = 0) AND (BillTypeSet.R = 0) "
                                + " AND BillTypeSet.AllMastId = '" + SqlQuote(allmastID) + "'";


            using (IDbConnection Cnn = db.GetConnection())
            {
                ds = db.ExecuteDataset(Cnn, CommandType.Text, sql);
            }

            return ds;

        }

        /// <summary>
        /// Only AllMast is in the query, so the unqualified R refers to AllMast.R. T is not
        /// filtered.
        /// </summary>
        public DataSet getentityproperty(string allmastID)
        {
            DataBase db = new DataBase();

            string sql;
            DataSet ds;
            sql = "SELECT AllMast.AllParentId,AllMast.AllActId, AllMast.AllSuperId, AllMast.EntityId, AllMast.NoMastId,Allmast.Type,Allmast.mid "
               + " FROM AllMast " + Settings.dbNoLockString + "  "
               + " WHERE (R = 0)  "
               + " AND AllMast.AllMastId='" + SqlQuote(allmastID) + "'";


            using (IDbConnection Cnn = db.GetConnection())
            {
                ds = db.ExecuteDataset(Cnn, CommandType.Text, sql);
            }

            return ds;

        }

        /// <summary>
        /// Returns the FieldName rows configured in Billmeta for the bill type, one row per field.
        /// </summary>
        public DataSet getFieldConfigartion(string allmastID)
        {
            DataBase db = new DataBase();

            string sql;
            DataSet ds;
            sql = "SELECT FieldName "
                  + " FROM Billmeta " + Settings.dbNoLockString + "  "
                  + " WHERE (R = 0) AND (T = 0) "
                  + " AND  AllmastId = '" + SqlQuote(allmastID) + "'";


            using (IDbConnection Cnn = db.GetConnection())
            {
                ds = db.ExecuteDataset(Cnn, CommandType.Text, sql);
            }

            return ds;

        }

        /// <summary>
        /// Reads TradeId. It returns an empty string for a missing row or a DBNull value.
        /// </summary>
        public string getBillTypeAcmastId(string allmastID)
        {
            DataBase db = new DataBase();

            string sql;
            object obj;
            sql = "SELECT TradeId "
                + " FROM BillTypeSet " + Settings.dbNoLockString + "  "
                + " WHERE (R = 0) AND (T = 0) "
                + " AND AllmastId ='" + SqlQuote(allmastID) + "'";


            using (IDbConnection Cnn = db.GetConnection())
            {
                obj = db.ExecuteScalar(Cnn, CommandType.Text, sql);
            }

            if (obj == null)
                return string.Empty;
            else
                return obj.ToString();
        }

        /// <summary>
        /// Same pattern as getLineNarYN: 0 when there is no row, otherwise the OverRide value
        /// parsed with int.Parse.
        /// </summary>
        public int getOverride(string allmastID)
        {
            DataBase db = new DataBase();

            string sql;
            object obj;
            sql = "Select OverRide FROM BillTypeSet " + Settings.dbNoLockString + "  "
                         + " WHERE (R = 0) AND (T = 0) " + " AND AllmastId ='" + SqlQuote(allmastID) + "'";

            using (IDbConnection Cnn = db.GetConnection())
            {
                obj = db.ExecuteScalar(Cnn, CommandType.Text, sql);
            }

            if (obj == null)
                return 0;
            else
                return int.Parse(obj.ToString());

        }

        /// <summary>
        /// Filters on R = 0 only, so rows with any T value are returned.
        /// </summary>
        public DataSet getById(string allmastID)
        {
            DataBase db = new DataBase();

            string sql;
            DataSet ds;
            sql = "SELECT billtypeset.* FROM billtypeset " + Settings.dbNoLockString
                  + " WHERE R = 0 and allmastid = '" + SqlQuote(allmastID) + "'";

            using (IDbConnection Cnn = db.GetConnection())
            {
                ds = db.ExecuteDataset(Cnn, CommandType.Text, sql);
            }

            return ds;
        }

        /// <summary>
        /// Matches on BillTypeSetId, not AllMastId. It sets LayoutType to 1, stamps Edt with the
        /// server time from getdate() and stores the layout name in RepName. It runs outside any
        /// transaction, and when no row matches nothing changes and no error is raised.
        /// </summary>
        public void updateLocalDevLayout(string strBillSetId, string strLayoutName)
        {
            DataBase db = new DataBase();

            string sql;
            sql = " UPDATE BillTypeSet set LayoutType=1, Edt=getdate(), RepName='" + SqlQuote(strLayoutName) 
                + "' WHERE R=0 and T=0 and BillTypeSetId = '" + SqlQuote(strBillSetId) + "'";

            using (IDbConnection Cnn = db.GetConnection())
            {
                db.ExecuteNonQuery(Cnn, CommandType.Text, sql);
            }
        }

        /// <summary>
        /// Fills the table named tblName inside FillableDS with two sets of report layout settings,
        /// the plain columns and the ones ending in 1, plus OverRide, isPrg and MethodName. Only R
        /// is filtered.
        /// </summary>
        public void fillDSByID(string allmastID, DataSet FillableDS, string tblName)
        {
            DataBase db = new DataBase();
            string sqlRpt;
            sqlRpt = "SELECT Repname,reptitle " +
                               ",reportWidth,ReportHight,LMargin,RMargin," +
                               "TMargin,BMargin "
                               + ",Repname1,reptitle1 " +
                               ",reportWidth1,ReportHight1,LMargin1,RMargin1," +
                               "TMargin1,BMargin1" +
                               ",OverRide,isPrg,MethodName  from billtypeset " + Settings.dbNoLockString
                               + "  where  r=0 and allmastid = '" + SqlQuote(allmastID) + "'";

            using (IDbConnection Cnn = db.GetConnection())
            {
                db.FillDataset(Cnn, CommandType.Text, sqlRpt, FillableDS, new string[] { tblName });
            }

        }

        /// <summary>
        /// Returns the Pfix value; a missing row and a DBNull value both give an empty string.
        /// </summary>
        public string getVcPfix(string allmastId)
        {
            string sql;
            object obj;
            DataBase db = new DataBase();

            sql = "SELECT Pfix FROM AllMast " + Settings.dbNoLockString + "  "
                  + " WHERE R = 0 AND Allmastid ='" + SqlQuote(allmastId) + "'";


            using (IDbConnection Cnn = db.GetConnection())
            {
                obj = db.ExecuteScalar(Cnn, CommandType.Text, sql);
            }
            if (obj == null || obj == DBNull.Value)
                return string.Empty;
            else
                return obj.ToString();
        }

        /// <summary>
        /// To get froma and props. for some
        /// particular billtype.
        /// </summary>
        /// <param name="allmastID"></param>
        /// <returns></returns>
        public DataSet getBillSetProperties(string allmastID)
        {
            DataBase db = new DataBase();

            DataSet ds;
            string sql;
            // Unlike getBillFeaturesByID, the Allmast filters sit in WHERE instead of the join
            // condition; with an inner join both forms keep the same rows.
            sql = "SELECT BillTypeSet.*,Allmast.SecId "

                + " FROM BillTypeSet " + Settings.dbNoLockString + " "
                + " INNER JOIN Allmast "
                + " ON BillTypeSet.ALLMASTID = ALLMAST.ALlmastid "
                + " WHERE Allmast.R = 0 AND Allmast.T = 0 AND BillTypeSet.R = 0 AND BillTypeSet.T = 0 "
                + " AND BillTypeSet.AllMastId ='" + SqlQuote(allmastID) + "'";

            using (IDbConnection Cnn = db.GetConnection())
            {
                ds = db.ExecuteDataset(Cnn, CommandType.Text, sql);
            }

            return ds;

        }

        /// <summary>
        /// Returns true only when the stored value is exactly 1; any other integer, such as 0 or 2,
        /// gives false.
        /// </summary>
        public bool isLockAfterPrint(string allmastID)
        {
            DataBase db = new DataBase();

            string sql;
            object obj;

            // This query has no R or T filter, so deleted rows can match. A missing row or a
            // DBNull value means not locked, and the (int) cast throws unless the column
            // is typed int.
            sql = "SELECT LockAfterPrint FROM BillTypeSet " + Settings.dbNoLockString + " "
                + " WHERE AllmastID = '" + SqlQuote(allmastID) + "'";
            using (IDbConnection Cnn = db.GetConnection())
            {
                obj = db.ExecuteScalar(Cnn, CommandType.Text, sql);
            }
            if (obj == null || obj == DBNull.Value)
                return false;
            if ((int)obj == 1)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Counts every BillTypeSet row, including those with R or T set. On SQL Server COUNT(*)
        /// returns an int, which matches the cast.
        /// </summary>
        public int getTotBillTypeSetRecs()
        {
            string sqlBillTypeSet = "SELECT COUNT(*) AS TotRec FROM BillTypeSet " + Settings.dbNoLockString;
            int totBillTypeSetRecs;
            DataBase dbBillset = new DataBase();

            using (IDbConnection Cnn = dbBillset.GetConnection())
            {
                totBillTypeSetRecs = (int)dbBillset.ExecuteScalar(Cnn, CommandType.Text, sqlBillTypeSet);
            }

            return totBillTypeSetRecs;

        }

        /// <summary>
        /// A missing row, a DBNull value or an empty string all give 0; any other value is parsed
        /// with int.Parse.
        /// </summary>
        public int getLicenceValidationRequired(string strAllmastId)
        {
            string sql;
            DataBase db;
            object value;

            sql = "SELECT IsValidLicenece FROM BillTypeSet " + Settings.dbNoLockString
                 + " where r = 0 and t = 0 and AllmastID = '" + SqlQuote(strAllmastId) + "'";
            db = new DataBase();
            using (IDbConnection Cnn = db.GetConnection())
            {
                value = db.ExecuteScalar(Cnn, CommandType.Text, sql);
            }

            if (value == null || value == DBNull.Value || value.ToString() == string.Empty)
            {
                return 0;
            }
            else
            {
                return int.Parse(value.ToString());
            }
        }


        /// <summary>
        /// No R or T filter is applied to either table. The join gives one row per BillTypeSet row
        /// attached to the Allmast record.
        /// </summary>
        public DataSet getMTTypeProperty(string allmastID)
        {
            DataBase db = new DataBase();

            DataSet ds;
            string sql;
            sql = "select allmast.allmastid,allmast.name, allmast.allparentid,billtypeset.acmastid, billtypeset.amount,"
                  + "billtypeset.tradeid, billtypeset.totradeid,"
                  + "billtypeset.roundheadid,billtypeset.Cons2BillTypeId "

                  + " from allmast "
                  + " inner join billtypeset "
                  + " on allmast.allmastid = billtypeset.allmastid "
                  + " WHERE Allmast.AllmastId ='" + SqlQuote(allmastID) + "'";

            using (IDbConnection Cnn = db.GetConnection())
            {
                ds = db.ExecuteDataset(Cnn, CommandType.Text, sql);
            }
            return ds;

        }

        /// <summary>
        /// Reads VoucherBillType, keyed by VoucherBillTypeId, using the id passed as allmastID.
        /// ISNULL turns a null SAVETYPE into 0, and the initial 0 in val is replaced by the result
        /// of ExecuteScalar.
        /// </summary>
        public int getSaveType(string allmastID)
        {
            string sql;
            object val = 0;

            sql = "SELECT ISNULL(SAVETYPE,0) AS SAVETYPE FROM VoucherBillType "
                  + " WHERE VoucherBillTypeId ='" + SqlQuote(allmastID) + "'";

            DataBase dbPer = new DataBase();
            using (IDbConnection Cnn = dbPer.GetConnection())
            {
                val = dbPer.ExecuteScalar(Cnn, CommandType.Text, sql);
            }

            return int.Parse(val.ToString());
        }
    }
}

/*
 * Runs lookup queries over items (ItMast, ItAll, ItRefMast), units, VAT classes, product rows,
 * barcode batches and goods vouchers, and returns DataSets or single values. Each method opens its
 * own DataBase connection and disposes it before returning. Most item queries append
 * Common.Settings.dbNoLockString after table names and filter on R=0 and T=0.
 * getListByCodeOrItName chains the private name, code and full-list queries into a fallback
 * search. postOrder is the one write path, and it wraps any failure in a DALException.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;


namespace DataAccess
{
    /// <summary>
    /// Helper queries for items, units and VAT classes.
    /// </summary>
    public class InvDALHelperDB
    {
        public InvDALHelperDB()
        {
        }
        public DataSet getItemGroups()
        {
            DataBase db = new DataBase();
            // Only ItMast rows with type 1 are returned here, while the item searches below use
            // type 2.
            string strSql = "SELECT ItMast.ItMastID,ItMast.ItName FROM ItMast where ItMast.type=1 and ItMast.R=0 and ItMast.T = 0 ";
            DataSet ds;
            using (IDbConnection cnn = db.GetConnection())
            {
                ds = db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return ds;
        }

        /// <param name="itCodeOrName">The typed item name or item code (CitCode) to search for</param>
        /// <returns>DataSet</returns>
        public DataSet getListByCodeOrItName(string itCodeOrName, out string citCodeORitName)
        {
            citCodeORitName = string.Empty;

            DataSet ds = new DataSet();
            // A null input passes this test, and EscapeSql(null) concatenates as nothing, so the
            // name search becomes LIKE '%' and returns every type 2 item with "ITNAME".
            if (itCodeOrName != string.Empty)
            {
                citCodeORitName = "ITNAME";
                ds = this.getItemListByName(itCodeOrName);

                // Falls back to a code-prefix search only when no name starts with the text; for
                // example, "AB" with no matching name but a code AB12 yields "CITCODE".
                if (ds.Tables[0].Rows.Count == 0)
                {
                    ds = this.getItemListByCode(itCodeOrName);
                    citCodeORitName = "CITCODE";
                }
            }
            // Covers both empty input and a code search that also found nothing. The full T=0 list
            // is returned, and the flag is cleared so callers can tell no match was found.
            if ((itCodeOrName == string.Empty) || (ds.Tables[0].Rows.Count == 0))
            {
                ds = this.getItemList(0);
                citCodeORitName = string.Empty;
            }
            return ds;
        }

        /// <param name="paraName">Condition string, used to get items based on Item Name passed</param>
        /// <returns>DataSet</returns>
        private DataSet getItemListByName(string paraName)
        {
            DataBase db = new DataBase();
            // The match is a prefix match, since the escaped text is followed by %. Rows are
            // limited to type 2 items that are not flagged by R or T.
            string strSql = " SELECT ItMast.CitCode,ItMast.ItName,ItMast.ItMastId,ItMast.ItParentId,ItMast.SaleRate FROM ItMast  " + Common.Settings.dbNoLockString + "  where ItMast.type=2 and ItMast.R=0 and ItMast.T=0 and ItMast.ItName like '" + EscapeSql(paraName) + "%'";
            DataSet dsItemList;
            using (IDbConnection cnn = db.GetConnection())
            {
                dsItemList = db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return dsItemList;
        }

        /// <summary>
        /// This method is used to get item details by condition, including UnitId
        /// </summary>
        /// <param name="strCondi"></param>
        /// <returns></returns>
        public DataSet getByCondi(string strCondi)
        {
            DataBase db = new DataBase();
            DataSet dsItmast;
            // strCondi is appended after AND exactly as given, so it must be a complete boolean
            // expression over ItMast columns.
            string strSql = "SELECT ItMast.ItMastID,ItMast.ItName,ItMast.CitCode,Itmast.UnitId, Itmast.hasItSub FROM ItMast  " + Common.Settings.dbNoLockString + "  WHERE (ItMast.R = 0) AND (ItMast.T = 0) AND " + strCondi;
            using (IDbConnection cnn = db.GetConnection())
            {
                dsItmast = db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return dsItmast;
        }

        /// <param name="itMastID"></param>
        /// <returns>string</returns>
        public string getItNameByItmastId(string itMastID)
        {
            DataBase db = new DataBase();
            // Only R is filtered here, not T.
            string strSql = " SELECT ItMast.ItName FROM ItMast  " + Common.Settings.dbNoLockString + "  WHERE (Itmast.R = 0) and Itmast.ItMastId = '" + EscapeSql(itMastID) + "'";
            object scalarResult;
            using (IDbConnection cnn = db.GetConnection())
            {
                scalarResult = db.ExecuteScalar(cnn, CommandType.Text, strSql);
            }

            // When there is no row, the result is an empty string; a NULL name also gives an empty
            // string, because DBNull converts to empty text.
            return (scalarResult == null) ? string.Empty : scalarResult.ToString();
        }

        public DataSet getProductList()
        {
            DataBase db = new DataBase();
            string strSql = "SELECT PipeProductId,Name FROM PipeProduct  " + Common.Settings.dbNoLockString + "  WHERE R = 0 and T = 0 AND Type = 2";
            DataSet ds;
            using (IDbConnection cnn = db.GetConnection())
            {
                ds = db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return ds;
        }

        /// <param name="itMastID"></param>
        /// <returns>DataSet</returns>
        public DataSet getByItMastID(string itMastID)
        {
            DataBase db = new DataBase();
            DataSet dsItemAll;
            // Returns every ItAll column for the id, which may be several rows.
            string strSql = "SELECT Itall.* FROM itall  " + Common.Settings.dbNoLockString + "  WHERE (R = 0) AND (T = 0) AND  ItMastID = '" + EscapeSql(itMastID) + "'";
            using (IDbConnection cnn = db.GetConnection())
            {
                dsItemAll = db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return dsItemAll;
        }

        /// <param name="itCodeORName"></param>
        /// <returns>DataSet</returns> 
        public DataSet getIdItemNameByCodeORItname(string itCodeORName)
        {
            DataBase db = new DataBase();
            DataSet dsIdItemName = new DataSet();
            // Exact matches are tried in order: CitCode first, then ItName only if the code query
            // returned no rows. Both queries reuse one connection.
            string strSql = "SELECT ItMastID, ItName, CitCode FROM ItMast  " + Common.Settings.dbNoLockString + "  WHERE (R = 0) AND (T = 0) AND (Type = 2) ";
            IDbConnection cnn = db.GetConnection();
            try
            {
                // For an empty input, no query runs and the returned DataSet has no tables, so
                // callers must check Tables.Count before reading Tables[0].
                if (itCodeORName != string.Empty)
                {
                    dsIdItemName = db.ExecuteDataset(cnn, CommandType.Text, strSql + " AND ItMast.CitCode ='" + EscapeSql(itCodeORName) + "'");
                    if (dsIdItemName.Tables[0].Rows.Count == 0)
                    {
                        dsIdItemName = db.ExecuteDataset(cnn, CommandType.Text, strSql + " AND ItMast.ItName = '" + EscapeSql(itCodeORName) + "'");
                    }
                }
            }
            finally
            {
                if (cnn != null) cnn.Dispose();
            }
            return dsIdItemName;
        }

        /// <param name="barcode"></param>
        /// <returns>DataSet</returns> 
        public DataSet getItemListByBarCode(string barcode)
        {
            DataBase db = new DataBase();
            string strSql = null;
            // ItRefMast is filtered on R only, so rows whose T is set still match the barcode.
            strSql = "SELECT Itmast.ItmastId, ItMast.ItName, ItRefMast.itRefMastId,ItRefMast.TrackNo " +
                     " FROM ItMast INNER JOIN " +
                     " ItRefMast ON ItMast.ItMastID = ItRefMast.Itmastid " +
                     " WHERE Itmast.R = 0 AND Itmast.T = 0 AND ItRefMast.R = 0  " +
                     " AND ItRefMast.Barcode = '" + EscapeSql(barcode) + "'";
            DataSet dsIdItemName;
            using (IDbConnection cnn = db.GetConnection())
            {
                dsIdItemName = db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return dsIdItemName;
        }

        /// <param name="T"></param>
        /// <returns>DataSet</returns>
        private DataSet getItemList(int T)
        {
            DataBase db = new DataBase();
            string strSql;
            DataSet dsItemList;
            // T is written into the query as the value the ItMast.T column must equal; the only
            // caller here passes 0.
            strSql = "SELECT ItMast.ItMastId,ItMast.CitCode,ItMast.ItName,ItMast.ItParentId,itmast.SaleRate FROM ItMast  " + Common.Settings.dbNoLockString + "  WHERE ItMast.type=2 AND ItMast.R=0 AND ItMast.T= "
                + T + "";
            using (IDbConnection cnn = db.GetConnection())
            {
                dsItemList = db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return dsItemList;
        }

        /// <param name="paraCode"></param>
        /// <returns>DataSet</returns>
        private DataSet getItemListByCode(string paraCode)
        {
            DataBase db = new DataBase();
            string strSql = string.Empty;
            strSql = " SELECT ItMast.CitCode,ItMast.ItName,ItMast.ItMastId,ItMast.ItParentId,ItMast.saleRate FROM ItMast  " + Common.Settings.dbNoLockString + "  where ItMast.type=2 and ItMast.R=0 and ItMast.T=0 " +
                " and ItMast.CitCode like '" + EscapeSql(paraCode) + "%'";
            DataSet dsItemList;
            using (IDbConnection cnn = db.GetConnection())
            {
                dsItemList = db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }

            return dsItemList;
        }

        /// <param name="condi">String for the where statement</param>
        /// <returns>DataSet</returns>
        public DataSet getItAllListByCondi(string condi)
        {
            DataBase db = new DataBase();
            DataSet dsItemList;
            // condi follows "ItAll.r= 0 and" directly, so it must be a complete expression; T is
            // not filtered unless condi does it.
            string strSql = "SELECT ItName, ItParentId, CitCode, ItVatGrpId, ItMastID, UnitId, UnitName, " +
                            " pipemtr,pipekg,StockCount FROM ItAll  " + Common.Settings.dbNoLockString + "  WHERE  ItAll.r= 0 and " + condi;
            using (IDbConnection cnn = db.GetConnection())
            {
                dsItemList = db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }

            return dsItemList;
        }

        /// <param name="strCondi"></param>
        /// <returns>DataSet</returns>
        public DataSet GetAllByCondi(string strCondi)
        {
            DataBase db = new DataBase();
            // Although ItRefMast is left-joined, the WHERE clause tests ItRefMast.R and T, so
            // ItAll rows with no ItRefMast row are dropped. strCondi is appended last, exactly as
            // given.
            string strSql = "SELECT ItAll.ItMastID,ItAll.ItName,ItAll.CitCode,itall.unitid, itall.unitname,itrefmast.itrefmastid, itrefmast.TrackNo  FROM Itall  " + Common.Settings.dbNoLockString + "  left join itrefmast " +
                            Common.Settings.dbNoLockString + "  on itall.itmastid = itRefMast.itmastid WHERE (Itall.R = 0) AND (Itall.T = 0) AND " +
                            " ItRefMast.R = 0 and ItRefMast.T = 0 and " + strCondi;
            DataSet dsItemAll;
            using (IDbConnection cnn = db.GetConnection())
            {
                dsItemAll = db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return dsItemAll;
        }

        /// <param name="itmastID"></param>
        /// <returns>int</returns>
        public int getHasMultiUnit(string itmastID)
        {
            // There is no R or T filter here.
            string strSql = "SELECT HasMultiUnit FROM Itmast WHERE ITMASTID ='"
                + EscapeSql(itmastID) + "'";
            int HasMultiUnit = 0;
            DataBase db = new DataBase();
            using (IDbConnection cnn = db.GetConnection())
            {
                // When no row is found, ExecuteScalar's null converts to 0, so a missing item
                // reads as not multi-unit.
                HasMultiUnit = Convert.ToInt32(db.ExecuteScalar(cnn, CommandType.Text, strSql));
            }
            return HasMultiUnit;
        }

        /// <param name="itmastID"></param>
        /// <returns>DataSet</returns>
        public DataSet getSingleUnit(string itmastID)
        {
            DataBase db = new DataBase();
            DataSet dsItemAll;
            // Returns the single unit stored on ItMast itself, joined to Unit for its name.
            string strSql = "SELECT ItMast.UnitId , Unit.UnitName, ItMast.HasMultiUnit " +
                " FROM ItMast  " + Common.Settings.dbNoLockString + "  INNER JOIN Unit  " + Common.Settings.dbNoLockString + "  ON ItMast.UnitId = Unit.UnitId " +
                " WHERE ItMast.R = 0 AND ItMast.T = 0 AND Unit.R = 0 AND Unit.T = 0 AND " +
                " ItMast.ItMastID = '" + EscapeSql(itmastID) + "'";
            using (IDbConnection cnn = db.GetConnection())
            {
                dsItemAll = db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return dsItemAll;
        }

        /// <param name="itMastID"></param>
        /// <returns>DataSet</returns>
        public DataSet getMultiUnit(string itMastID)
        {
            DataBase db = new DataBase();
            DataSet dsItemAll;
            // Returns one row per ItUnit entry for the item, so an item with three units gives
            // three rows, each repeating HasMultiUnit.
            string strSql = "SELECT ItUnit.UnitId, Unit.UnitName ,ItMast.HasMultiUnit " +
                " FROM ItMast  " + Common.Settings.dbNoLockString + "  INNER JOIN ItUnit  " + Common.Settings.dbNoLockString + "  ON ItMast.ItMastID = ItUnit.ItMastId INNER JOIN " +
                " Unit  " + Common.Settings.dbNoLockString + "  ON itunit.UnitId = Unit.UnitId WHERE ItMast.R = 0 AND ItMast.T = 0 AND ItUnit.R = 0 " +
                " AND ItUnit.T = 0 AND Unit.R = 0 AND Unit.T = 0 AND ItMast.ItMastID = '" + EscapeSql(itMastID) + "'";
            using (IDbConnection cnn = db.GetConnection())
            {
                dsItemAll = db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return dsItemAll;
        }

        /// <summary>
        /// Loads type 1 and type 2 ItMast rows into the "ItMast" table of the caller's DataSet,
        /// either all of them or just one id.
        /// </summary>
        public void fillItemMaster(DataSet ds, string itmastId)
        {
            DataBase db = new DataBase();
            string strSql = "SELECT * from ItMast  " + Common.Settings.dbNoLockString + " where Itmast.R=0 and Itmast.T=0 and (Itmast.Type=1  or Itmast.Type=2) ";
            // A null or empty id leaves the id filter off, so every active type 1 and type 2 row
            // is loaded.
            if ((itmastId != null) && (itmastId != string.Empty))
            {
                strSql += " AND ItMast.itmastId ='" + EscapeSql(itmastId) + "'";
            }
            strSql += " Order By pname,ItName";
            using (IDbConnection cnn = db.GetConnection())
            {
                db.FillDataset(cnn, CommandType.Text, strSql, ds, new string[] { "ItMast" });
            }
        }
        /// <summary>
        /// Returns true after committing. Any failure, including in preparation, is rethrown as a
        /// DALException that carries the DataSet.
        /// </summary>
        public bool postOrder(DataSet ds, Common.EntryEnum entry)
        {
            try
            {
                DataBase db = new DataBase();
                db.prepareDsForUpdationWithoutEDT(ds);
                IDbConnection cnn = db.GetConnection();
                IDbTransaction tran;
                try
                {
                    tran = cnn.BeginTransaction(IsolationLevel.ReadCommitted);

                    // Only New entries write anything; any other EntryEnum value commits an empty
                    // transaction and still returns true.
                    if (entry == Common.EntryEnum.New)
                    {
                        db.UpdateDataset(ds, entry, tran);
                    }
                    tran.Commit();
                    return true;
                }
                finally
                {
                    // The connection is disposed whether or not Commit ran; the transaction itself
                    // is not disposed here.
                    if (cnn != null) cnn.Dispose();
                }
            }
            catch (Exception ex)
            {
                throw new Common.DALException("Updataion failure", ex, ds);
            }
        }
        /// <summary>
        /// This method is used to get IT VAT class table data
        /// </summary>
        public DataSet getVatItClassList()
        {
            DataBase db = new DataBase();
            string strSql = " SELECT VatITclass.VatItClassId,VatITclass.Name,VatITclass.TaxRate FROM VatITclass WHERE VatITclass.R = 0 AND VatITclass.T = 0 ";
            DataSet dsVatItClass;
            using (IDbConnection cnn = db.GetConnection())
            {
                dsVatItClass = db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return dsVatItClass;
        }
        /// <summary>
        /// This method is used to get list of VAtClass based on VatParentId
        /// </summary>
        /// <param name="vatParentID">parent Id</param>
        /// <returns></returns>
        public DataSet getVatClassByParentID(string vatParentID)
        {
            // Returns type 3 VatClass rows under the given parent, sorted by name.
            string strSql = "SELECT VatClassId, Name FROM VatClass " + Common.Settings.dbNoLockString +
                " WHERE TYPE =3 AND R = 0 AND T = 0 AND " +
                " VATparentid ='" + EscapeSql(vatParentID) + "' ORDER BY Name";
            DataBase db = new DataBase();
            DataSet dsVatClass;
            using (IDbConnection cnn = db.GetConnection())
            {
                dsVatClass = db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return dsVatClass;
        }
        /// <summary>
        /// This method is used to get head of Vatclass
        /// </summary>
        /// <returns></returns>
        public DataSet getVatClassHeads()
        {
            // Returns type 2 VatClass rows with no parent filter, sorted by name.
            string strSql = "SELECT VatClassId, Name FROM VatClass " + Common.Settings.dbNoLockString +
                            "WHERE TYPE =2 AND R = 0 AND T = 0 ORDER BY Name";
            DataBase db = new DataBase();
            DataSet dsVatClass;
            using (IDbConnection cnn = db.GetConnection())
            {
                dsVatClass = db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return dsVatClass;
        }

        /// <summary>
        /// This method is used to get the VAT class id for a tax rate and voucher type
        /// </summary>
        public string getVatItClassId(double taxRate, string vcType)
        {
            DataBase db = new DataBase();
            string strSql;
            string vatItClassId = string.Empty;
            // The rate is written into the SQL from the double's default string form.
            strSql = "SELECT VatITclass.* FROM VatITclass WHERE VatITclass.R = 0 AND VatITclass.T = 0 AND VatITclass.TaxRate = " + taxRate;

            DataSet ds;
            IDbConnection cnn = db.GetConnection();
            try
            {
                ds = db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            finally
            {
                if (cnn != null) cnn.Dispose();
            }
            // Only the first matching row is used, so when several VatITclass rows share a rate,
            // the choice depends on the row order the query returns.
            if (ds.Tables[0].Rows.Count > 0)
            {
                // "#3" and "#123" read SaleClassId; "#4", "#124" and "#41" read PurchaseClassId.
                // Any other code, or no matching row, returns an empty string.
                switch (vcType)
                {
                    case "#3":
                    case "#123":
                        vatItClassId = ds.Tables[0].Rows[0]["SaleClassId"].ToString();
                        break;
                    case "#4":
                    case "#124":
                    case "#41":
                        vatItClassId = ds.Tables[0].Rows[0]["PurchaseClassId"].ToString();
                        break;
                }
            }
            return vatItClassId;
        }
        /// <summary>
        /// This method is used to get daily transactions of  voucherwise
        /// </summary>
        public DataSet getVchWiseDailyTransaction(string fromDate, string toDate, string strLocation, string strSubLocation, string condiString, string orderString)
        {
            string conditonString = "1=1";

            // "#ALL" turns the location or sub-location filter off; any other value must equal
            // GoodsMast.LOCID or SECID.
            if (strLocation != "#ALL")
            {
                conditonString += " AND Goodsmast.LOCID ='" + EscapeSql(strLocation) + "'";
            }
            if (strSubLocation != "#ALL")
            {
                conditonString += " AND Goodsmast.SECID ='" + EscapeSql(strSubLocation) + "'";
            }
            // The whole condition is upper-cased, quoted literals included, and BILLMAST becomes
            // goodsmast. For example, BillMast.LocId='x' turns into goodsmast.LOCID='X'.
            condiString = condiString.ToUpper();
            condiString = condiString.Replace("BILLMAST", "goodsmast");

            // The order text gets the same treatment, so a caller's BillMast sort columns map onto
            // GoodsMast.
            orderString = orderString.ToUpper();
            orderString = orderString.Replace("BILLMAST", "GOODSMAST");

            // Both date bounds are inclusive string comparisons on GoodsMast.Dt. A null
            // condiString or orderString throws at ToUpper before any query runs.
            string strSql = "SELECT GoodsMast.GoodsMastId,GoodsMast.DT,GoodsMast.Totamt AS CR,GoodsMast.BILLNO, GoodsMast.RefNo, GoodsMast.LocId, GoodsMast.SecId,  GoodsMast.REMARK As Narration," +
                            "GoodsMast.mid, GoodsAdd.NAME, GoodsMast.AcsubId, GoodsMast.AcheadId, GoodsMast.Pfix,GoodsMast.Vcno,GoodsMast.Sfix, ISNULL(ACCOUNT.PFIX,' ') AS ACPFIX," +
                            "ISNULL(ACSUB.ACCOUNT,' ') AS SUBNO, " +
                            " ISNULL(ACCOUNT.PFIX,'') + '-' + ISNULL(GoodsAdd.Name,'') AS PARTICULARS, " +
                            " Nomast.Abrv,VoucherBillType.Name AS VcSubName,VoucherBillType.Pfix As VcSubPfix, " +
                            " LocSec.Name AS LOCNAME,LocSec_A.NAME AS SecName " +
                            " FROM " +
                            " GoodsMast INNER JOIN GoodsAdd ON GoodsMast.GoodsMastId = GoodsAdd.GoodsMastId AND GoodsAdd.R = 0 " +
                            " LEFT OUTER JOIN Account ON GoodsMast.AcmastId = Account.AcMastId " +
                            " LEFT OUTER JOIN Acsub ON  GoodsMast.AcsubId = Acsub.acmastid " +
                            " INNER JOIN Nomast ON GoodsMast.NomastId = Nomast.NomastId AND Nomast.R = 0 " +
                            " INNER JOIN VoucherBillType ON GoodsMast.VcTypeSubId = VoucherBillTypeID " +
                            " INNER JOIN LOCSEC ON GoodsMast.LocId = LOCSEC.locsecId AND LocSec.R = 0 " +
                            " INNER JOIN LOCSEC LOCSEC_A ON GoodsMast.SecId = LocSec_A.LocSecID AND LocSec_A.R = 0 " +
                            " WHERE GoodsMast.T = 0 AND GoodsMast.R = 0 AND " + conditonString +
                            " AND " + condiString +
                            " AND GoodsMast.Dt >='" + EscapeSql(fromDate) + "' AND GoodsMast.Dt <='" + EscapeSql(toDate) +
                            "' ORDER BY " + orderString;
            DataBase db = new DataBase();
            DataSet ds;
            IDbConnection cnn = db.GetConnection();
            try
            {
                ds = db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            finally
            {
                if (cnn != null) cnn.Dispose();
            }
            return ds;
        }

        /// <param name="barcode"></param>
        /// <param name="locId"></param>
        /// <returns>DataSet</returns>
        public DataSet getItBarCodeTrackNoList(string barcode, string locId)
        {
            // A null or empty locId is treated as "#ALL", which drops both location filters below.
            locId = ((locId == null) || (locId == string.Empty)) ? "#ALL" : locId;
            // The BatchBalance derived table sums PhyBalQty per ItRefmastId for this barcode,
            // within the location when one is given.
            string strSql = "(SELECT Trig_CurItem.ItRefmastId, SUM(Trig_CurItem.PhyBalQty) AS PhyBalQty " +
                                " FROM Trig_CurItem INNER JOIN ItRefMast ON " +
                                " Trig_CurItem.ItRefmastId = ItRefMast.ItRefmastId " +
                                " WHERE ItRefMast.BarCode = '" + EscapeSql(barcode) + "'";
            if (locId != "#ALL")
            {
                strSql = strSql + " AND Trig_CurItem.LocId = '" + EscapeSql(locId) + "'";
            }
            strSql = strSql + " AND ItRefMast.R = 0 GROUP BY Trig_CurItem.ItRefmastId ) AS BatchBalance";
            // The derived table is left-joined, so a batch with no stock rows still appears with
            // PhyBalQty 0.
            strSql = "SELECT ItRefmast.ItmastId,ItMast.ItName,ItRefmast.TrackNo, ItRefMast.Barcode," +
                                "ISNULL(BatchBalance.PhyBalQty,0) AS PhyBalQty,ItRefmast.ItRefmastId, ItRefmast.SaleRate,ItRefmast.PurchRate,ItRefmast.ExpDt " +
                                " FROM ItRefmast INNER JOIN Itmast ON ItRefmast.ItMastId = Itmast.ItMastId " +
                                " LEFT OUTER JOIN " + strSql +
                                " ON ItRefmast.ItRefmastId = BatchBalance.ItRefmastId " +
                                " WHERE ItRefmast.BarCode ='" + EscapeSql(barcode) + "' AND ItRefMast.R = 0 AND ItRefMast.T = 0 AND Itmast.R = 0 AND Itmast.T = 0";
            if (locId != "#ALL")
            {
                // When a location is given, it filters both the summed balances and the ItRefMast
                // rows themselves.
                strSql = strSql + " AND ItRefMast.LocId ='" + EscapeSql(locId) + "'";
            }
            DataSet dsIdItemName = null;
            DataBase db = new DataBase();
            IDbConnection cnn = db.GetConnection();
            try
            {
                // Batches with stock sort first, then by ItRefmast.Dt. For example, A (5, older),
                // B (0) and C (2, newer) come back as A, C, B.
                dsIdItemName = db.ExecuteDataset(cnn, CommandType.Text, strSql + " ORDER BY CASE WHEN isnull(BatchBalance.PhyBalQty,0) =0  " +
                    " THEN 1 ELSE 0 END ,ItRefmast.Dt");
            }
            finally
            {
                if (cnn != null) cnn.Dispose();
            }
            return dsIdItemName;
        }

        /// <returns>DataSet</returns>
        public DataSet getItVatGrp()
        {
            // Returns active ItvatGrp rows sorted by name.
            string strSql = "SELECT ItVatGrpId, Name FROM ItvatGrp " + Common.Settings.dbNoLockString + " WHERE R = 0 AND T = 0 ORDER BY NAME";
            DataSet ds;
            DataBase db = new DataBase();
            using (IDbConnection cnn = db.GetConnection())
            {
                ds = db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return ds;
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its quoted literal; for example, 5'
        /// PIPE becomes 5'' PIPE. A null value stays null and is concatenated as empty text.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    } // Class Ends
} // namespace

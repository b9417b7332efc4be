/*
 * Builds and runs SQL reads for stock balances, stock ledgers and item rates, and returns ADO.NET
 * DataSets or decimals. Each public method pastes caller-supplied condition, field, group and
 * order fragments and date strings into one SQL text. It then opens a connection from a fresh
 * DataBase inside a using block, executes the text and lets the connection close before returning.
 * No state is kept between calls, so the methods can run in any order. Only getCurrentStock
 * combines other methods, and the fill methods add a column to a caller's DataSet and fill it row
 * by row over one connection.
 */
namespace DataAccess
{
    using Microsoft.Practices.EnterpriseLibrary.Data;
    using System;
    using System.Data;
    using System.Data.SqlClient;

    /// <summary>
    /// Holds no fields, so one instance can be reused for any number of calls. Fragments such as
    /// strCondi, strFieldlist and strOrderBy go into the SQL verbatim. They must therefore be valid
    /// SQL for the table names and aliases each query uses. Date strings must be in a form the
    /// server reads as a date literal.
    /// </summary>
    public class StockDB
    {
		/// <summary>
		/// Nothing to initialise, because each query method creates its own DataBase and
		/// connection.
		/// </summary>
		public StockDB()
		{
		}

        #region accounted Balance

        /// <summary>
        /// Returns one row per item and per extra grouping column, summing BillSum movements up to
        /// dtAsOn. BalQty is purchases minus sales, BalMQty is the same for the M columns, and
        /// BalTQty is the T difference scaled by 0.001, so 3000 in and 500 out gives 2.5. There is
        /// no HAVING, so zero balances are kept.
        /// </summary>
        public DataSet GetAccountedQty(string strCondi, string strFieldlist, string strGroupBy, string strOrderBy, string dtAsOn)
        {
            DataBase dbBase = new DataBase();
            // strFieldlist is selected and strGroupBy is grouped, so every non-aggregated column
            // in the field list must also appear in strGroupBy or the server rejects the query.
            // The WHERE tests on BillSum.t and billsum.dt need a BillSum row, so items with no
            // BillSum entries drop out even though the join is a LEFT JOIN.
            string strSql = "SELECT ItAll.ITMASTID,itAll.ItparentID,itAll.ItGrpName,itAll.stockCount,itall.PipeMtr," + strFieldlist + " , sum( PurchQty- SalesQty) as BalQty , sum(MPurchQty-MSalesQty) as BalMQty , sum(TPurchQty-TSalesQty)* 0.001 as BalTQty  from ItAll  " + Common.Settings.dbNoLockString + "  LEFT JOIN BILLSUM  " + Common.Settings.dbNoLockString + "  ON ITALL.ITMASTID = BILLSUM.ITMASTID  where " + strCondi + " AND ItAll.R=0 and ItAll.T=0 and ItAll.type=2 AND BillSum.t=0 and billsum.dt<= '" + dtAsOn + "'  GROUP BY ItAll.ITMASTID,itAll.ItparentID,itAll.ItGrpName,itAll.stockCount,itall.PipeMtr," + strGroupBy + " ORDER BY " + strOrderBy + "";
            DataSet dsItem;
            // The using block disposes the connection even if ExecuteDataset throws. The returned
            // DataSet is disconnected and stays usable after the connection closes.
            using (IDbConnection cn = dbBase.GetConnection())
            {
                dsItem = dbBase.ExecuteDataset(cn, CommandType.Text, strSql);
            }

            return dsItem;
        }

        /// <summary>
        /// Per-location balances. The inner SUMQTY query groups BillSum by item and location and
        /// keeps a group only when the balance that matters for it is nonzero. The outer query then
        /// joins ItAll again for all item columns and TranLoc for the location name.
        /// </summary>
        public DataSet GetAccountedQtyLocWise(string strCondi, string strFieldlist, string strGroupBy, string strOrderBy, string dtAsOn)
        {
            DataBase dbBase = new DataBase();
            // The HAVING test depends on StockCount: for 'T' items only the scaled T balance
            // counts, and for all other items only BalQty counts. For example, a 'T' item with
            // BalQty 0 and a raw T difference of 1500 is kept with BalTQty 1.5. A non-'T' item
            // with BalQty 0 is dropped whatever its T balance. itall.* and SUMQTY.* both
            // contribute ITMASTID and stockcount columns.
            string strSql = @"SELECT itall.* ," + strFieldlist + @" ,tranloc.tranlocname as Location ,SUMQTY.*  FROM (SELECT BILLSUM.LOCID,  BILLsum.ITMASTID,itall.stockcount, sum( PurchQty- SalesQty) as BalQty , sum(MPurchQty-MSalesQty) as BalMQty , sum(TPurchQty-TSalesQty)* 0.001 as BalTQty  FROM ITALL  " + Common.Settings.dbNoLockString + @"  LEFT JOIN BILLSUM  " + Common.Settings.dbNoLockString + @" ON ITALL.ITMASTID = BILLSUM.ITMASTID   where " + strCondi + @" AND ItAll.R=0 and ItAll.T=0 and ItAll.type=2 AND BillSum.t=0 and  billsum.dt<= '" + dtAsOn + @"' GROUP BY   billsum.itmastid,BILLSUM.LOCID,ItAll.StockCount  HAVING (ItAll.StockCount <> 'T' AND sum( PurchQty- SalesQty) <> 0) OR (ItAll.StockCount = 'T' AND  sum(TPurchQty-TSalesQty)* 0.001 <> 0)) AS SUMQTY  LEFT JOIN ITALL " + Common.Settings.dbNoLockString + @"  ON ITALL.ITMASTID = SUMQTY.ITMASTID left join  Tranloc on SUMQTY.locid = tranLoc.tranlocid ORDER BY " + strOrderBy + "";

            DataSet dsItem;
            using (IDbConnection cn = dbBase.GetConnection())
            {
                dsItem = dbBase.ExecuteDataset(cn, CommandType.Text, strSql);
            }

            // For items counted in pieces ('P'), the metre and tonne balances from SQL are
            // overwritten with values derived from the piece balance and the item's per-piece
            // factors. BalQty 4 with pipemtr 6 and pipeTon 0.5 gives BalMQty 24 and BalTQty 2.0.
            // The test is an exact, case-sensitive string match, so a 'p' row is left unchanged.
            foreach (DataRow drAcc in dsItem.Tables[0].Rows)
            {
                if (drAcc["StockCount"].ToString() == "P")
                {
                    // BalQty, pipemtr and pipeTon must hold numeric text here. A DBNull becomes an
                    // empty string and decimal.Parse then throws. Both ToString and Parse use the
                    // current culture's number format, so they agree with each other.
                    drAcc["BalMQty"] = decimal.Parse(drAcc["BalQty"].ToString()) * decimal.Parse(drAcc["pipemtr"].ToString());
                    drAcc["BalTQty"] = decimal.Parse(drAcc["BalQty"].ToString()) * decimal.Parse(drAcc["pipeTon"].ToString());
                }
            }
       
            return dsItem;
        }

        /// <summary>
        /// Same as the location-wise query above but without the HAVING clause, so item and
        /// location pairs whose balances net to zero are returned too. The pipe conversion loop is
        /// the same.
        /// </summary>
        public DataSet GetAccountedQtyLocWiseWithZeroStock(string strCondi, string strFieldlist, string strGroupBy, string strOrderBy, string dtAsOn)
        {
            DataBase dbBase = new DataBase();
            // With no HAVING, ItAll.StockCount is in the inner GROUP BY only so that the inner
            // select may return itall.stockcount.
            string strSql = @"SELECT itall.* ," + strFieldlist + @" ,tranloc.tranlocname as Location ,SUMQTY.*  FROM (SELECT BILLSUM.LOCID,  BILLsum.ITMASTID,itall.stockcount, sum( PurchQty- SalesQty) as BalQty , sum(MPurchQty-MSalesQty) as BalMQty , sum(TPurchQty-TSalesQty)* 0.001 as BalTQty  FROM ITALL  " + Common.Settings.dbNoLockString + @" LEFT JOIN BILLSUM  " + Common.Settings.dbNoLockString + @" ON ITALL.ITMASTID = BILLSUM.ITMASTID   where " + strCondi + @" AND ItAll.R=0 and ItAll.T=0 and ItAll.type=2 AND BillSum.t=0 and  billsum.dt<= '" + dtAsOn + @"' GROUP BY   billsum.itmastid,BILLSUM.LOCID,ItAll.StockCount ) AS SUMQTY  LEFT JOIN ITALL  " + Common.Settings.dbNoLockString + @"  ON ITALL.ITMASTID = SUMQTY.ITMASTID left join  Tranloc " + Common.Settings.dbNoLockString + @"  on SUMQTY.locid = tranLoc.tranlocid ORDER BY " + strOrderBy + "";
            DataSet dsItem;

            using (IDbConnection cn = dbBase.GetConnection())
            {
                dsItem = dbBase.ExecuteDataset(cn, CommandType.Text, strSql);
            }


            // Rows with StockCount 'P' get BalMQty and BalTQty recomputed from BalQty. A
            // zero-balance 'P' row therefore ends with zero derived values, whatever the M and T
            // sums were.
            foreach (DataRow drAcc in dsItem.Tables[0].Rows)
            {
                if (drAcc["StockCount"].ToString() == "P")
                {
                    drAcc["BalMQty"] = decimal.Parse(drAcc["BalQty"].ToString()) * decimal.Parse(drAcc["pipemtr"].ToString());
                    drAcc["BalTQty"] = decimal.Parse(drAcc["BalQty"].ToString()) * decimal.Parse(drAcc["pipeTon"].ToString());
                }
            }
            return dsItem;
        }

        /// <summary>
        /// Supplier-wise stock: sums ItRefDet quantities per account, sub-account, item, item name,
        /// StockCount and location name up to strAsOnDate. It then joins Account and AcSub for the
        /// account and sub-account names. The header, detail and item rows must all have R and T
        /// equal to zero.
        /// </summary>
        public DataSet GetSupplierWiseStock(string strCondi, string strAsOnDate)
        {
            DataBase dbBase = new DataBase();

            // strCondi follows an AND inside the inner query, so it may use itrefmast, itrefdet,
            // ItAll or tranloc columns. The inner HAVING uses the same StockCount rule as the
            // balance readers: 'T' items need a nonzero scaled T balance, other items a nonzero
            // balQty. The outer ORDER BY is fixed: account name, sub-account name, then IDs, item
            // and location.
            string strSql = "  SElect account.account ,acsub.name,INQUERY.* from (Select " +
"itrefMast.AcMastid ,itrefmast.AcSubId ,ItrefDet.ItMAstId,ItAll.ItName,isnull(ItAll.STockCount,'P') as StockCount,tranloc.tranlocname as Location, sum(purchQty - SalesQty) as balQty, sum(mpurchQty-mSalesQty) as balMQty,  sum(TPurchQty - TSalesQty) *0.001 as BalTQty  " +
"from itrefmast " + Common.Settings.dbNoLockString + "  inner join itrefdet " + Common.Settings.dbNoLockString + " on itrefmast.itrefmastid =  itrefdet.itrefmastid   " +
"Inner join ItAll  " + Common.Settings.dbNoLockString + " on Itrefdet.ItMastId = Itall.ItMastId  " +
"Left join TranLoc " + Common.Settings.dbNoLockString + "  on ItRefDet.LocId = TranLoc.Tranlocid  " +
"Where ItrefMast.r = 0 and ItRefMast.T = 0 and  ItRefDet.R = 0 and ItRefDet.T = 0 and   Itall.R = 0 and ItAll.T = 0 and itrefMast.Dt < = '" + strAsOnDate + "' and " + strCondi +
" group by itrefMast.AcMastid,itrefmast.AcSubId,ItrefDet.ItMAstId, ItAll.ItName, ItAll.StockCount,tranloc.tranlocname  HAVING (ItAll.StockCount <> 'T' AND sum( PurchQty- SalesQty) <> 0) OR (ItAll.StockCount = 'T' AND  sum(TPurchQty-TSalesQty)* 0.001 <> 0) ) as INQUERY  " +
"left Join Account " + Common.Settings.dbNoLockString + "  on INQUERY.AcMastId = account.acmastid  " +
"Left Join AcSub  " + Common.Settings.dbNoLockString + " on INQUERY.AcSubId = AcSub.AcMastId  " +
"order by account.account , acsub.name, INQUERY.AcMastid,INQUERY.AcSubId,INQUERY.ItMAstId, INQUERY.ItName,INQUERY.location ";




            DataSet dsItem;
            using (IDbConnection cn = dbBase.GetConnection())
            {
                dsItem = dbBase.ExecuteDataset(cn, CommandType.Text, strSql);
            }

           
            return dsItem;
        }
        /// <summary>
        /// Three-argument overload. The inner query keeps only nonzero item and location balances.
        /// The outer INNER JOIN to ItAll returns all item columns with locid and the three balances
        /// appended. Unlike the five-argument version, it adds no location name and takes no field
        /// list.
        /// </summary>
        public DataSet GetAccountedQtyLocWise(string strCondi, string strOrderBy, string dtAsOn)
        {
            DataBase dbBase = new DataBase();
            // ItAll.StockCount is grouped next to ITMASTID and locid so that the HAVING can test
            // it. strCondi is ANDed before the fixed R, T, type and date tests.
            string strSql = @" SELECT ItAll.*,billsum.locid,billsum.BalQty,billsum.BalMQty,billsum.BalTQty from itall  " + Common.Settings.dbNoLockString + @" inner join (SELECT ItAll.ITMASTID ,billsum.locid, sum( PurchQty- SalesQty) as BalQty  ,sum(MPurchQty-MSalesQty) as BalMQty , sum(TPurchQty-TSalesQty)*0.001 as BalTQty  from ItAll " + Common.Settings.dbNoLockString + @"  LEFT JOIN BILLSUM  " + Common.Settings.dbNoLockString + @" ON ITALL.ITMASTID = BILLSUM.ITMASTID  where " + strCondi + @" AND ItAll.R=0 and ItAll.T=0 and ItAll.type=2 AND BillSum.t=0 and billsum.dt<= '" + dtAsOn + @"' GROUP BY billsum.locid ,ItAll.ITMASTID ,ItAll.StockCount  HAVING (ItAll.StockCount <> 'T' AND sum( PurchQty- SalesQty) <> 0) OR (ItAll.StockCount = 'T' AND  sum(TPurchQty-TSalesQty)* 0.001 <> 0)) AS Billsum  on itall.itmastid = billsum.itmastid ORDER BY " + strOrderBy + "";

            DataSet dsItem;
            using (IDbConnection cn = dbBase.GetConnection())
            {
                dsItem = dbBase.ExecuteDataset(cn, CommandType.Text, strSql);
            }

            // Same pipe conversion as the other location-wise readers. pipemtr and pipeTon come
            // from the ItAll.* columns of the outer select.
            foreach (DataRow drAcc in dsItem.Tables[0].Rows)
            {
                if (drAcc["StockCount"].ToString() == "P")
                {
                    drAcc["BalMQty"] = decimal.Parse(drAcc["BalQty"].ToString()) * decimal.Parse(drAcc["pipemtr"].ToString());
                    drAcc["BalTQty"] = decimal.Parse(drAcc["BalQty"].ToString()) * decimal.Parse(drAcc["pipeTon"].ToString());
                }
            }
            return dsItem;

        }

        #region Last Purchase Rate

        /// <summary>
        /// Adds columnName as a Double column when it is absent. For each row it then asks the
        /// function named by dbFuncPfix plus LastPurchRate for a rate, passing AsonDt and the row's
        /// locid and StockCount. Rows must carry itmastid, locid and StockCount columns, or the
        /// indexer throws. Returns the same DataSet instance, now modified.
        /// </summary>
        public DataSet fillLastValue(DataSet ds, string columnName, string AsonDt)
        {
            DataBase dbBase = new DataBase();

            // Checking Contains first lets the method run again on the same DataSet. The second
            // run overwrites the earlier values instead of failing on a duplicate column.
            if (!ds.Tables[0].Columns.Contains(columnName))
            {
                ds.Tables[0].Columns.Add(columnName, typeof(Double));
            }

            object obj;

            // One connection serves the whole loop, so N rows cost N scalar round trips but only
            // one open.
            using (IDbConnection cn = dbBase.GetConnection())
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {

                    string dbFuncPfix = Common.Settings.dbFuncPfix;
                    // Row values are written into quoted literals through their default ToString.
                    // The WHERE on itmastid returns the function value once for that item, or no
                    // row if the item is not in itall.
                    string strSql = "SELECT " + dbFuncPfix + "LastPurchRate(itall.itmastid ,'" + AsonDt + "','" + dr["locid"] + "','" + dr["StockCount"] + "') as rate from itall WHERE itAll.itmastid ='" + dr["itmastid"] + "'";

                    obj = dbBase.ExecuteScalar(cn, CommandType.Text, strSql);
                    // A null scalar becomes 0. A DBNull result is not null, so it is stored as it
                    // is and leaves the cell empty. Any other value must convert to Double,
                    // because the column was created as Double. For example, a rate of 125.5 is
                    // stored as 125.5.
                    dr[columnName]= (obj == null ? 0 : obj);
                }

            }

            return ds;
        }

        /// <summary>
        /// Fills columnName with the price-list rate for each row, calling the prefixed
        /// PriceListRate function with strPriceListId and AsonDt. Only the row's itmastid column is
        /// read. Like fillLastValue, it uses one connection for all rows and returns the same
        /// DataSet.
        /// </summary>
        public DataSet fillPriceListValue(DataSet ds, string strPriceListId, string columnName, string AsonDt)
        {
            DataBase dbBase = new DataBase();

            if (!ds.Tables[0].Columns.Contains(columnName))
            {
                ds.Tables[0].Columns.Add(columnName, typeof(Double));
            }
            object obj;
            using (IDbConnection cn = dbBase.GetConnection())
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {

                    string dbFuncPfix = Common.Settings.dbFuncPfix;
                    // strPriceListId and AsonDt are the same for every row, so only the item ID
                    // changes between the per-row queries.
                    string strSql = "SELECT " + dbFuncPfix + "PriceListRate(itAll.itmastid ,'" + strPriceListId + "','" + AsonDt + "') as rate from itall "+Common.Settings.dbNoLockString+"  WHERE itAll.itmastid ='" + dr["itmastid"] + "'";

                    obj = dbBase.ExecuteScalar(cn, CommandType.Text, strSql);

                    // A null result is replaced by the double 0.00, which matches the Double
                    // column. A DBNull result is stored unchanged.
                    dr[columnName] = (obj == null ? 0.00 : obj);
                }

            }

            return ds;
        }

        public decimal getActualCostByItMastID(string itMastID, string toDate, string locID)
        {
            DataBase dbBase = new DataBase();
            object obj;
            using (IDbConnection cn = dbBase.GetConnection())
            {                
                System.Data.Common.DbCommand dbCmd = dbBase.getStoredProcCommand(@"RateByItMastid");
                dbCmd.CommandType = CommandType.StoredProcedure;
                dbBase.addInParameter(dbCmd, "@itmastid", DbType.String, itMastID);
                dbBase.addInParameter(dbCmd, "@Dt", DbType.DateTime, toDate);
                dbBase.addInParameter(dbCmd, "@LocId", DbType.String, locID);
                // If the procedure leaves @Rate unset, the value read back is DBNull and the
                // method returns 0.
                dbBase.addOutParameter(dbCmd, "@Rate", DbType.Double, 18);
                dbBase.ExecuteNonQuery(cn, dbCmd);
                // The output value is read after ExecuteNonQuery completes and before the using
                // block closes the connection.
                obj = dbBase.getParameterValue(dbCmd, "@Rate");
            }
            // Null and DBNull give 0. Any other value is parsed from its string form, so a Double
            // 12.75 prints as 12.75 and comes back as 12.75m, using the current culture's format.
            return obj != null && obj != DBNull.Value && obj != string.Empty ? decimal.Parse(obj.ToString()) : 0;
        }
        #endregion
        #endregion

        /// <summary>
        /// Reference-wise balances for one item. ItRefSum rows are filtered by item, optional
        /// location and optional as-on date, then summed per reference base and rack. The sums are
        /// joined to ITREFMAST and lookup tables for track number, party bill, party name, stock
        /// book, location, voucher prefix and item StockCount. Newest references come first, and
        /// ties are ordered by track number.
        /// </summary>
        public DataSet getRefQtyByItmastID(string itmastID, string asondate, string locID)
        {
            DataBase dbBase = new DataBase();
            // Single quotes in each value are doubled before they go into a literal, so an ID A'B
            // is sent as 'A''B' and stays one literal. A null itmastID is replaced before Replace
            // is called, so it does not throw.
            string strCondistring = "ItRefSum.ItmastId ='" + (itmastID ?? string.Empty).Replace("'", "''") + "'";

            // locID null, or the literal #ALL, means no location filter. Any other value,
            // including an empty string, adds an equality test.
            if ((locID != null) && (locID != "#ALL"))
                strCondistring += " AND ItRefSum.LocId ='" + locID.Replace("'", "''") + "'";
            // A null or empty asondate means no date limit, so every ItRefSum row for the item is
            // summed.
            if ((asondate != null) && (asondate != string.Empty))
                strCondistring += " AND ItRefSum.DT <='" + asondate.Replace("'", "''") + "'";

            // The inner HAVING keeps a reference when any of the three sums is nonzero, and the
            // outer WHERE narrows the result further. BalTqty is summed raw here and is not scaled
            // by 0.001 as in getRefJobQtyByItmastID.
            string strAsonSql = "(SELECT ItRefBaseId,SUM(Balqty) AS Balqty, SUM(BalMqty) AS BalMqty, SUM(BalTqty) AS BalTqty,RackId,RackName FROM ItRefSum  " + Common.Settings.dbNoLockString + "WHERE " + strCondistring + "GROUP BY ItRefBaseId,RackId,RackName HAVING ( SUM(Balqty) <> 0 OR  SUM(BalMqty)<> 0 OR SUM(BalTqty) <> 0 )) AS BaseWiseSum ";

            // The outer WHERE keeps rows with nonzero Balqty, or 'T' items with nonzero BalTqty. A
            // non-'T' reference with Balqty 0 and BalMqty 5 passes the inner HAVING but is removed
            // here. ITREFMAST.R = 0 is part of the INNER JOIN condition, so references with any
            // other R value never join.
            string strSql = "SELECT BaseWiseSum.ItRefBaseId,ITREFMAST.trackno,BaseWiseSum.RackName,BaseWiseSum.Balqty,BaseWiseSum.BalMqty ,BaseWiseSum.BalTqty,ITREFMAST.PartyBillNo,AcSub.Name,ITREFMAST.dt,BaseWiseSum.RackId, ITREFMAST.stockbookid,ItRefMast.acmastid,ItRefMast.Acsubid,StockBook.Name as stockbookName,TranLoc.TranLocName,VoucherBillTypeGrp.Pfix AS VcPfix, ItAll.StockCount,ItAll.pipeton FROM ITREFMAST  " + Common.Settings.dbNoLockString + "  INNER JOIN " + strAsonSql + "ON ITREFMAST.ITREFMASTID = BaseWiseSum.ITREFBASEID AND ITREFMAST.R = 0 LEFT OUTER JOIN AcSub " + Common.Settings.dbNoLockString + "  ON ITREFMAST.ACSUBID = AcSub.ACMASTID LEFT OUTER JOIN StockBook " + Common.Settings.dbNoLockString + "  ON ITREFMAST.stockbookid = StockBook.StockBookId AND StockBook.R = 0 LEFT OUTER JOIN TranLoc  " + Common.Settings.dbNoLockString + " ON ITREFMAST.LOCID = TranLoc.TranLocId LEFT OUTER JOIN VoucherBillTypeGrp " + Common.Settings.dbNoLockString + "  ON ITREFMAST.VcTypeId = VoucherBillTypeGrp.VoucherBillTypeId LEFT OUTER JOIN ItAll " + Common.Settings.dbNoLockString + "  ON ITREFMAST.ItmastId = ItAll.ItmastId WHERE BaseWiseSum.Balqty <> 0 or (ItAll.StockCount = 'T' AND BaseWiseSum.BalTqty<>0) ORDER BY ITREFMAST.DT DESC ,ITREFMAST.trackNo ";


            DataSet value;
            using (IDbConnection cn = dbBase.GetConnection())
            {
                value = dbBase.ExecuteDataset(cn, CommandType.Text, strSql);
            }

            return value;
        }

        /// <summary>
        /// Reference-wise balances for many items. ItRefSum is summed per reference base and rack
        /// name up to asondate under condistring. condistring may use ItAll columns, because ItAll
        /// is joined inside the subquery. The outer query adds each reference's Agedt and ItmastID
        /// plus all ItAll columns, ordered by ItRefMastAll.dt ascending.
        /// </summary>
        public DataSet getRefQty(string asondate, string condistring, string orderstring)
        {
            DataBase dbBase = new DataBase();

            // BalTqty is scaled by 0.001 after summing, while the HAVING tests the unscaled sum.
            // The two are zero in exactly the same cases, so the filter is the same.
            string strSql1 = "(SELECT itrefsum.rackName,ItRefSum.ItRefBaseId,SUM(ItRefSum.Balqty) AS Balqty, SUM(ItRefSum.BalMqty) AS BalMqty, SUM(ItRefSum.BalTqty)*0.001 AS BalTqty FROM ItRefSum  " + Common.Settings.dbNoLockString + " INNER JOIN ItAll " + Common.Settings.dbNoLockString + "  ON ItRefSum.Itmastid = ItAll.ItMastID WHERE ItRefSum.DT <='" + asondate + "' AND " + condistring + "GROUP BY ItRefSum.ItRefBaseId,itrefsum.rackName HAVING ( SUM(ItRefSum.Balqty) <> 0 OR  SUM(ItRefSum.BalMqty)<> 0 OR SUM(ItRefSum.BalTqty) <> 0 )) AS BaseWiseSum ";

            string strSql = "SELECT basewisesum.rackname,BaseWiseSum.ItRefBaseId,BaseWiseSum.Balqty,BaseWiseSum.BalMqty ,BaseWiseSum.BalTqty,ItRefMastAll.Agedt,ItRefMastAll.ItmastID,ItAll.* FROM ItRefMastAll  " + Common.Settings.dbNoLockString + "  INNER JOIN " + strSql1 + " ON ItRefMastAll.ITREFMASTID = BaseWiseSum.ITREFBASEID INNER JOIN ItAll " + Common.Settings.dbNoLockString + "  ON ItRefMastAll.ItmastID = ItAll.ItmastId ORDER BY ItRefMastAll.dt";

            DataSet value;
            using (IDbConnection cn = dbBase.GetConnection())
            {
                value = dbBase.ExecuteDataset(cn, CommandType.Text, strSql);
            }
            return value;
        }

        /// <summary>
        /// Item and location totals from ItRefSum up to asondate, with many ItAll descriptive
        /// columns. Every selected ItAll column is repeated in GROUP BY because the server requires
        /// non-aggregated select columns to be grouped. A row is kept when the balance that matters
        /// for the item's StockCount is nonzero, and rows are sorted by item name.
        /// </summary>
        public DataSet getRefQtyGroupbyIt(string asondate, string condistring)
        {


            DataBase dbBase = new DataBase();

            // The HAVING tests the unscaled T sum while the select scales it by 0.001, which gives
            // the same result: a raw 400 shows as 0.4 and the row passes.
            string strSql = @"SELECT ItRefSum.LocId,ItRefSum.Itmastid,SUM(ItRefSum.Balqty) AS Balqty,SUM(ItRefSum.BalMqty) AS BalMqty, SUM(ItRefSum.BalTqty )*0.001 AS BalTqty,ItAll.ItName,ItAll.CitCode,ItAll.StockCount,ItAll.pipetonpermtr,ItAll.pipeton, ItAll.pipeProductid, ItAll.PipeDimId, ItAll.PipeGaugeId, ItAll.pipeSizeId, ItAll.MakeMastId, ItAll.pipeproductParentId, ItAll.pipedimParentId,ItAll.pipesizeParentId, ItAll.pipegaugeParentId, ItAll.makeParentId, ItAll.ProductName, ItAll.DimName, ItAll.SizeName, ItAll.GaugeName, ItAll.MakeName, ItAll.pipemtr, ItAll.ItAliasName, ItAll.ConvQty, ItAll.UnitId, ItAll.BasicUnitId, ItAll.basicUnitName, ItAll.UnitName, ItAll.Mcolumn, ItAll.Tcolumn, ItAll.ItGrpName,ItAll.StockCount FROM ItRefSum  " + Common.Settings.dbNoLockString + @" INNER JOIN ItAll " + Common.Settings.dbNoLockString + @"  ON ItRefSum.Itmastid = ItAll.ItmastId WHERE DT <='" + asondate + @"' AND " + condistring + @"GROUP BY ItRefSum.LocId,ItRefSum.Itmastid,ItAll.ItName,ItAll.CitCode,ItAll.StockCount,ItAll.pipetonpermtr,ItAll.pipeton, ItAll.pipeProductid, ItAll.PipeDimId, ItAll.PipeGaugeId, ItAll.pipeSizeId, ItAll.MakeMastId, ItAll.pipeproductParentId, ItAll.pipedimParentId,ItAll.pipesizeParentId, ItAll.pipegaugeParentId, ItAll.makeParentId, ItAll.ProductName, ItAll.DimName, ItAll.SizeName, ItAll.GaugeName, ItAll.MakeName, ItAll.pipemtr, ItAll.ItAliasName, ItAll.ConvQty, ItAll.UnitId, ItAll.BasicUnitId, ItAll.basicUnitName, ItAll.UnitName,ItAll.Mcolumn, ItAll.Tcolumn, ItAll.ItGrpName,ItAll.StockCount HAVING ( (ItAll.StockCount <> 'T' AND  SUM(ItRefSum.Balqty) <> 0) OR (ItAll.StockCount = 'T' AND SUM(ItRefSum.BalTqty) <> 0) )ORDER BY ItAll.ItName";

            DataSet value;
            using (IDbConnection cn = dbBase.GetConnection())
            {
                value = dbBase.ExecuteDataset(cn, CommandType.Text, strSql);
            }

            return value;
        }

        /// <summary>
        /// Same shape as getRefQtyGroupbyIt, but it reads ItRefCurSum and has no date limit, so it
        /// reports whatever that table holds. condistring is the whole WHERE body and must not be
        /// empty, because WHERE is always emitted.
        /// </summary>
        public DataSet getCurRefQtyGroupbyIt(string condistring)
        {
                     DataBase dbBase = new DataBase();
        string strSql = @"SELECT ItRefCurSum.LocId,ItRefCurSum.ItMastId,SUM(ItRefCurSum.balqty) AS balqty,SUM(ItRefCurSum.BalMqty) AS BalMqty, SUM(ItRefCurSum.BalTqty )* 0.001 AS BalTqty, ItAll.ItName,ItAll.CitCode,ItAll.StockCount,ItAll.pipetonpermtr,ItAll.pipeton, ItAll.pipeProductid, ItAll.PipeDimId, ItAll.PipeGaugeId, ItAll.pipeSizeId, ItAll.MakeMastId, ItAll.pipeproductParentId, ItAll.pipedimParentId,ItAll.pipesizeParentId, ItAll.pipegaugeParentId, ItAll.makeParentId, ItAll.ProductName, ItAll.DimName, ItAll.SizeName, ItAll.GaugeName, ItAll.MakeName, ItAll.pipemtr, ItAll.ItAliasName, ItAll.ConvQty, ItAll.UnitId, ItAll.BasicUnitId, ItAll.basicUnitName, ItAll.UnitName, ItAll.Mcolumn, ItAll.Tcolumn, ItAll.ItGrpName,ItAll.StockCount FROM ItRefCurSum  " + Common.Settings.dbNoLockString + @" INNER JOIN ItAll " + Common.Settings.dbNoLockString + @"  ON ItRefCurSum.ItMastId = ItAll.ItMastID WHERE " + condistring + @"GROUP BY ItRefCurSum.LocId,ItRefCurSum.ItMastId,ItAll.ItName,ItAll.CitCode,ItAll.StockCount,ItAll.pipetonpermtr,ItAll.pipeton, ItAll.pipeProductid, ItAll.PipeDimId, ItAll.PipeGaugeId, ItAll.pipeSizeId, ItAll.MakeMastId, ItAll.pipeproductParentId, ItAll.pipedimParentId,ItAll.pipesizeParentId, ItAll.pipegaugeParentId, ItAll.makeParentId, ItAll.ProductName, ItAll.DimName, ItAll.SizeName, ItAll.GaugeName, ItAll.MakeName, ItAll.pipemtr, ItAll.ItAliasName, ItAll.ConvQty, ItAll.UnitId, ItAll.BasicUnitId, ItAll.basicUnitName, ItAll.UnitName, ItAll.Mcolumn, ItAll.Tcolumn, ItAll.ItGrpName,ItAll.StockCount HAVING ( (ItAll.StockCount <> 'T' AND SUM(ItRefCurSum.Balqty) <> 0) OR (ItAll.StockCount = 'T' AND SUM(ItRefCurSum.BalTqty) <> 0) ) ORDER BY ItAll.ItName ";
        DataSet value;
        using (IDbConnection cn = dbBase.GetConnection())
        {
            value = dbBase.ExecuteDataset(cn, CommandType.Text, strSql);
        }

            return value;
        }

        /// <summary>
        /// Job-work reference balances. ItRefJobSum is summed per reference base up to asondate
        /// under condistring, keeping bases where any sum is nonzero. The sums are then joined to
        /// ItRefMastAll, ItAll and AcSub for date, item and party name, ordered by reference date.
        /// condistring can use only ItRefJobSum columns, because the inner query joins nothing
        /// else.
        /// </summary>
        public DataSet getRefJobQty(string asondate, string condistring, string orderstring)
        {
            DataBase dbBase = new DataBase();

            string strSql1 = "(SELECT ItRefBaseId,SUM(Balqty) AS Balqty, SUM(BalMqty) AS BalMqty, SUM(BalTqty)*0.001 AS BalTqty FROM ItRefJobSum WHERE DT <='" + asondate + "' AND " + condistring + "GROUP BY ItRefBaseId HAVING ( SUM(Balqty) <> 0 OR  SUM(BalMqty)<> 0 OR SUM(BalTqty) <> 0 )) AS BaseWiseSum ";

            string strSql = "SELECT BaseWiseSum.ItRefBaseId,BaseWiseSum.Balqty,BaseWiseSum.BalMqty ,BaseWiseSum.BalTqty,ItRefMastAll.dt,ItRefMastAll.ItmastID,ItAll.Itname,ItAll.CitCode,ItAll.Stockcount,AcSub.Name,ItRefMastAll.AcsubId,ItRefMastAll.AcmastId FROM ItRefMastAll  " + Common.Settings.dbNoLockString + "  INNER JOIN " + strSql1 + " ON ItRefMastAll.ITREFMASTID = BaseWiseSum.ITREFBASEID INNER JOIN ItAll ON ItRefMastAll.ItmastID = ItAll.ItmastId LEFT OUTER JOIN AcSub  " + Common.Settings.dbNoLockString + " ON ItRefMastAll.AcsubId = AcSub.AcmastId ORDER BY ItRefMastAll.dt";

            DataSet value;
            using (IDbConnection cn = dbBase.GetConnection())
            {
                value = dbBase.ExecuteDataset(cn, CommandType.Text, strSql);
            }

            return value;
        }

        /// <summary>
        /// One-item job-work references, built like getRefQtyByItmastID but over ItRefJobSum. It
        /// has optional location and date filters that treat #ALL the same way, per-base-and-rack
        /// sums, and lookup joins. There is no outer balance filter, so any base with a nonzero
        /// Balqty, BalMqty or BalTqty is returned, newest first.
        /// </summary>
        public DataSet getRefJobQtyByItmastID(string itmastID, string asondate, string locID)
        {
            DataBase dbBase = new DataBase();
            // The item test is always added. A null itmastID becomes nothing between the quotes,
            // because string concatenation treats null as empty.
            string strCondistring = "ItRefJobSum.ItmastId ='" + itmastID + "'";
            if ((locID != null) && (locID != "#ALL"))
                strCondistring += " AND ItRefJobSum.LocID ='" + locID + "'";
            if ((asondate != null) && (asondate != string.Empty))
                strCondistring += " AND ItRefJobSum.DT <='" + asondate + "'";

            // BalTqty is scaled by 0.001 after summing, so a raw 750 comes back as 0.75.
            string strAsonSql = "(SELECT ItRefBaseId,SUM(Balqty) AS Balqty, SUM(BalMqty) AS BalMqty, SUM(BalTqty)*0.001 AS BalTqty,RackId,RackName FROM ItRefJobSum  " + Common.Settings.dbNoLockString + "WHERE " + strCondistring + "GROUP BY ItRefBaseId,RackId,RackName HAVING ( SUM(Balqty) <> 0 OR  SUM(BalMqty)<> 0 OR SUM(BalTqty) <> 0 )) AS BaseWiseSum ";

            string strSql = "SELECT BaseWiseSum.ItRefBaseId,ITREFMAST.trackno,BaseWiseSum.RackName,BaseWiseSum.Balqty,BaseWiseSum.BalMqty ,BaseWiseSum.BalTqty,ITREFMAST.PartyBillNo,AcSub.Name,ITREFMAST.dt,BaseWiseSum.RackId, ITREFMAST.stockbookid,ItRefMast.acmastid,ItRefMast.Acsubid,StockBook.Name as stockbookName,TranLoc.TranLocName,VoucherBillTypeGrp.Pfix AS VcPfix FROM ITREFMAST  " + Common.Settings.dbNoLockString + " INNER JOIN " + strAsonSql + "ON ITREFMAST.ITREFMASTID = BaseWiseSum.ITREFBASEID AND ITREFMAST.R = 0 LEFT OUTER JOIN AcSub  " + Common.Settings.dbNoLockString + " ON ITREFMAST.ACSUBID = AcSub.ACMASTID LEFT OUTER JOIN StockBook  " + Common.Settings.dbNoLockString + " ON ITREFMAST.stockbookid = StockBook.StockBookId AND StockBook.R = 0 LEFT OUTER JOIN TranLoc  " + Common.Settings.dbNoLockString + " ON ITREFMAST.LOCID = TranLoc.TranLocId LEFT OUTER JOIN VoucherBillTypeGrp  " + Common.Settings.dbNoLockString + " ON ITREFMAST.VcTypeId = VoucherBillTypeGrp.VoucherBillTypeId ORDER BY ITREFMAST.DT DESC ,ITREFMAST.trackNo";

            DataSet value;

            using (IDbConnection cn = dbBase.GetConnection())
            {
                value = dbBase.ExecuteDataset(cn, CommandType.Text, strSql);
            }
            return value;
        }

        /// <summary>
        /// Runs cmdstring as text and returns the resulting DataSet. Nothing is added to the text
        /// or checked.
        /// </summary>
        public DataSet cmdRun(string cmdstring)
        {

            DataBase dbBase = new DataBase();
            DataSet value;
            using (IDbConnection cn = dbBase.GetConnection())
            {
                 value = dbBase.ExecuteDataset(cn, CommandType.Text, cmdstring);
            }

            return value;
        }

        /// <summary>
        /// Fills the caller's DataSet in place, passing tblName as the only table name. It returns
        /// nothing, so the caller reads the result from ds afterwards.
        /// </summary>
        public void cmdFill(DataSet ds, string cmdString, string tblName)
        {
            DataBase dbBase = new DataBase();

            using (IDbConnection cn = dbBase.GetConnection())
            {
                dbBase.FillDataset(cn, CommandType.Text, cmdString, ds, new string[] { tblName });
            }
        }

        /// <summary>
        /// Totals of the purchase and sales columns in ItRefSum for one item between fromDt and
        /// toDt. Without a GROUP BY, the aggregate query always yields exactly one row. If nothing
        /// matches, every column in that row is NULL rather than zero.
        /// </summary>
        public DataSet getMonthwiseRefStock(string itmastID, string locID, string fromDt, string toDt)
        {
            DataBase dbBase = new DataBase();
            // Both date bounds are inclusive, so passing the same date twice returns that one
            // day's totals.
            string strSql = "SELECT SUM(PurchQty) AS PurchQty,  SUM(SalesQty) AS SalesQty, SUM(MPurchQty) AS MPurchQty,SUM(MSalesQty) AS MSalesQty, SUM(TpurchQty) AS TpurchQty, SUM(TsalesQty) AS TsalesQty FROM  ItRefSum  " + Common.Settings.dbNoLockString + "  WHERE ItmastId = '" + itmastID + "' AND DT >='" + fromDt + "' AND DT <='" + toDt + "'";

            // The location filter is appended after the date range. A null locID or #ALL skips it.
            if ((locID != null) && (locID != "#ALL"))
            {
                strSql = strSql + " AND LocID ='" + locID + "'";
            }


            DataSet value;
            using (IDbConnection cn = dbBase.GetConnection())
            {
                value  = dbBase.ExecuteDataset(cn, CommandType.Text, strSql);
            }
            
            return value;

        }

        /// <summary>
        /// Physical balance of one item from ItRefSum, optionally for one location and up to
        /// toDate. BalTqty is scaled by 0.001 here, while getAccountingStock returns BillSum's
        /// BalTqty unscaled.
        /// </summary>
        public DataSet getPhysicalStock(string itmastID, string locID, string toDate)
        {
            DataBase dbBase = new DataBase();

            string strSql = "SELECT SUM(BalQty) AS BalQty, SUM(BalMqty) AS BalMqty , SUM(BalTqty)*0.001 AS BalTqty FROM ItRefSum  " + Common.Settings.dbNoLockString + " WHERE ItmastId ='" + itmastID + "'";

            if ((locID != null) && (locID != "#ALL"))
                strSql = strSql + " AND LocId ='" + locID + "' ";
            if ((toDate != null) && (toDate != string.Empty))
                strSql = strSql + " AND ItRefSum.Dt <= '" + toDate + "'";

            // With GROUP BY ItmastId, no matching rows gives an empty table instead of one row of
            // NULLs.
            strSql = strSql + " GROUP BY ItmastId";


            DataSet value;
            using (IDbConnection cn = dbBase.GetConnection())
            {
                value= dbBase.ExecuteDataset(cn, CommandType.Text, strSql);
            }

            return value;

        }

        /// <summary>
        /// Ledger of ItRefDet movements for one item between fromDt and toDt. Each line carries its
        /// reference track number, voucher type name and prefix, account and sub-account details,
        /// and a bill number taken from BillMast or, when that is null, from GoodsMast. Only lines
        /// with Flag 0, R and T zero and WorkId '#T' qualify. Lines are ordered by date,
        /// transaction number, then line number.
        /// </summary>
        public DataSet getItRefLedger(string itmastID, string locID, string fromDt, string toDt, string strItRefBaseID)
        {
            DataBase dbBase = new DataBase();
            // ItRefMast is LEFT JOINed with the detail R and T tests in its ON clause. The WHERE
            // repeats those tests, so they filter detail rows whether or not a header joins.
            string strSql = @"SELECT ItRefMast.ItRefmastId,ItRefmast.TrackNo,ItRefMast.PartyBillNo,ItRefmast.TNO, ItRefDet.Dt,ItRefDet.BillmastId,ItRefDet.GoodsmastId,ItRefDet.MandiMastId,ItRefDet.LocId,ItRefDet.SecId,  ItRefDet.PurchQty,ItRefDet.SalesQty,ItRefDet.MpurchQty,ItRefDet.MSalesQty,ItRefDet.TPurchQty,ItRefDet.TsalesQty, ItRefdet.Qty, ItRefDet.Amount,ItRefDet.Rate,ItRefDet.MQty, ItRefDet.Tqty,ItRefDet.SLNO,  VoucherBillType.Name AS VctypeName,VoucherBillType.Pfix AS VcPfix,  Account.Account,Account.Pfix,AcSub.Account AS AcNo,AcSub.Name,Acsub.Add1,AcSub.Add2,AcSub.Add3, AcSub.Post,AcSub.Pincode ,isnull(BillMast.BillNo,goodsmast.BillNo) as Billno FROM ItRefDet  " + Common.Settings.dbNoLockString + " left JOIN  ItREfMast " + Common.Settings.dbNoLockString + "  ON ItRefDet.ItREfmastId = ItREfMAst.ItREfmastId AND ItREfDet.T = 0 AND ItREfDet.R = 0   LEFT OUTER JOIN VoucherBillType " + Common.Settings.dbNoLockString + "  ON ItRefDet.VcTypeSubId = VoucherBillType.VoucherBillTypeId  LEFT OUTER JOIN Account " + Common.Settings.dbNoLockString + "  ON ItRefDet.AcmastId = Account.acmastId  LEFT OUTER JOIN AcSub  " + Common.Settings.dbNoLockString + " ON ItRefDet.AcsubId = AcSub.AcmastId  LEFT OUTER join  BillMast " + Common.Settings.dbNoLockString + "  on  ItrefDet.BillMastId = BillMast.BillMastId  LEFT OUTER join  GoodsMast " + Common.Settings.dbNoLockString + "  on  ItrefDet.GoodsMastId = GoodsMast.GoodsMastId  WHERE Itrefdet.Flag = 0 AND ItREfDet.T = 0 AND ItREfDet.R = 0 AND  ItRefDet.WorkId = '#T' AND ItRefDet.ItmastId ='" + itmastID + "' AND ItRefDet.Dt >='" + fromDt + "' AND ItRefDet.Dt <='" + toDt + "'";
            if ((locID != null) && (locID != "#ALL"))
            {
                strSql = strSql + " AND ItRefDet.locID='" + locID + "'";
            }
            // strItRefBaseID narrows the ledger to one reference base. Null or empty shows all
            // bases.
            if ((strItRefBaseID != null) && (strItRefBaseID != string.Empty))
            {
                strSql = strSql + " AND ItRefDet.ItRefBaseId = '" + strItRefBaseID + "'";
            }

            // The ORDER BY is appended last, so the optional filters above stay inside the WHERE.
            strSql += " ORDER BY ItRefDet.Dt,ItRefmast.TNO,ItRefDet.Slno ";

            DataSet value;
            using (IDbConnection cn = dbBase.GetConnection())
            {
                value= dbBase.ExecuteDataset(cn, CommandType.Text, strSql);
            }

            return value;
        }

        /// <summary>
        /// Adds strFieldName as a Double column when it is absent. For each row it then sums
        /// goodstracksum.stockqty for the row's locid and itmastId over one shared connection, with
        /// no date limit. Returns the same DataSet.
        /// </summary>
        public DataSet FillUnRealizedStock(DataSet ds, string strFieldName)
        {
            DataBase dbBase = new DataBase();
            string strCondi;
            string strSQL;

            if (!ds.Tables[0].Columns.Contains(strFieldName))
            {
                ds.Tables[0].Columns.Add(strFieldName, typeof(Double));
            }


            object obj;
            using (IDbConnection cn = dbBase.GetConnection())
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    strCondi = "LocId = '" + dr["locid"].ToString() + "' And Itmastid = '" + dr["itmastId"].ToString() + "'";
                    // Because of the GROUP BY, an unmatched location and item pair returns no row
                    // at all. A null scalar is written as 0.00, and any returned value is stored
                    // as it is.
                    strSQL = "SELECT sum(stockqty) from goodstracksum  " + Common.Settings.dbNoLockString + " where " + strCondi + "group by locid, ITMASTID ";

                    obj = dbBase.ExecuteScalar(cn, CommandType.Text, strSQL);
                    dr[strFieldName]= obj == null ? 0.00 : obj;
                }
            }
            return ds;
        }

        /// <summary>
        /// Location-wise unrealised stock from goodstracksum up to dtAsOn. The inner query returns
        /// BalQty, BalMQty and BalTQty as constant zeros and the summed stockqty as UnReStock. The
        /// result thus has the same balance columns as the other readers, with the quantity in its
        /// own column. Output is sorted by item name, then code.
        /// </summary>
        public DataSet getUnRealizedStockLocWise(string strCondi, string strFieldlist, string strGroupBy, string strOrderBy, string dtAsOn)
        {
            DataBase dbBase = new DataBase();
            // There is no HAVING, so pairs whose stockqty sums to zero are included. The outer
            // LEFT JOIN to ItAll supplies StockCount and the pipe fields.
            string strSql = @"SELECT  ItAll.StockCount,itall.pipemtr,itall.pipeton,itall.PipeProductId,ITALL.PRODUCTNAME,itall.makeName,itall.dimname,itall.sizename,itall.gaugename," + strFieldlist + @" ,tranloc.tranlocname as Location ,SUMQTY.*  FROM (SELECT goodstracksum.LOCID,  goodstracksum.ITMASTID, 0  as BalQty ,0 as BalMQty , 0 BalTQty ,sum(stockqty) as UnReStock   FROM ITALL  " + Common.Settings.dbNoLockString + " LEFT JOIN goodstracksum  " + Common.Settings.dbNoLockString + " ON ITALL.ITMASTID = goodstracksum.ITMASTID   where " + strCondi + " AND ItAll.R=0 and ItAll.T=0 and ItAll.type=2 AND goodstracksum.t=0 and  goodstracksum.dt<= '" + dtAsOn + "' GROUP BY   goodstracksum.itmastid,goodstracksum.LOCID  )  AS SUMQTY  LEFT JOIN ITALL " + Common.Settings.dbNoLockString + "  ON ITALL.ITMASTID = SUMQTY.ITMASTID left join  Tranloc  " + Common.Settings.dbNoLockString + " on SUMQTY.locid = tranLoc.tranlocid ORDER BY  ItAll.itname,ItAll.Citcode";

            DataSet dsItem;
            using (IDbConnection cn = dbBase.GetConnection())
            {
                dsItem = dbBase.ExecuteDataset(cn, CommandType.Text, strSql);
            }

            return dsItem;
        }

        /// <summary>
        /// Accounting balance of one item from BillSum, with an optional location (#ALL skips it)
        /// and an optional upper date. The three balances are summed as stored, without the 0.001
        /// scaling used elsewhere. The result is grouped by item, so the table is empty when
        /// nothing matches.
        /// </summary>
        public DataSet getAccountingStock(string itmastID, string locID, string toDate)
        {
            DataBase dbBase = new DataBase();

            string strSql = "SELECT SUM(BalQty) AS BalQty, SUM(BalMqty) AS BalMqty , SUM(BalTqty) AS BalTqty FROM BillSum  " + Common.Settings.dbNoLockString + " WHERE ItmastId ='" + itmastID + "'";

            if ((locID != null) && (locID != "#ALL"))
            {
                strSql = strSql + " AND LocId ='" + locID + "' ";
            }

            if ((toDate != null) && (toDate != string.Empty))
            {
                strSql = strSql + " AND BillSum.Dt <= '" + toDate + "'";
            }

            strSql = strSql + " GROUP BY ItmastId";

            DataSet value;

            using (IDbConnection cn = dbBase.GetConnection())
            {
                value= dbBase.ExecuteDataset(cn, CommandType.Text, strSql);
            }
            return value;
        }

        /// <summary>
        /// Returns the accounting balance table from getAccountingStock with the unrealised totals
        /// from getUnRealisedStock appended as extra rows. The unrealised totals are not added into
        /// the first row. Each source filters on one item and groups by item, so each gives at most
        /// one row and the result has zero to two rows. For example, accounting BalQty 40 and
        /// unrealised 5 give two rows, and summing BalQty over them gives 45.
        /// </summary>
        public DataSet getCurrentStock(string itmastID, string locID, string toDate)
        {
            // The two reads run one after the other, each opening and closing its own connection.
            DataSet dsActualStock = getAccountingStock(itmastID, locID, toDate);
            DataSet dsUnRealized = getUnRealisedStock(itmastID, locID, toDate);
            DataRow drRow;

            if (dsUnRealized.Tables[0].Rows.Count != 0)
            {
                foreach (DataRow drUnRealized in dsUnRealized.Tables[0].Rows)
                {
                    // New rows follow the accounting table's schema. The indexer finds BalQty
                    // under the name Balqty because DataTable column lookup falls back to a
                    // case-insensitive match.
                    drRow = dsActualStock.Tables[0].NewRow();
                    drRow["Balqty"] = drUnRealized["BalQty"];
                    drRow["BalMqty"] = drUnRealized["BalMqty"];
                    drRow["BalTqty"] = drUnRealized["BalTqty"];
                    dsActualStock.Tables[0].Rows.Add(drRow);

                }
            }
            return dsActualStock;
        }

        /// <summary>
        /// Unrealised quantities for one item from goodsTrackSum, aliased as BalQty, BalMqty and
        /// BalTqty so that the rows line up with getAccountingStock's columns in getCurrentStock.
        /// </summary>
        public DataSet getUnRealisedStock(string itmastID, string locID, string toDate)
        {
            DataBase dbBase = new DataBase();

            // With GROUP BY ItmastId, an item with no goodsTrackSum rows gives an empty table, and
            // getCurrentStock then appends nothing.
            string strSql = "SELECT SUM(StockQty) AS BalQty, SUM(StockMqty) AS BalMqty,SUM(StockTqty) AS BalTqty FROM goodsTrackSum  " + Common.Settings.dbNoLockString + " WHERE ItmastId ='" + itmastID + "'";

            if ((locID != null) && (locID != "#ALL"))
                strSql = strSql + " AND LocId ='" + locID + "'";
            if ((toDate != null) && (toDate != string.Empty))
                strSql = strSql + " AND DT <= '" + toDate + "'";


            strSql = strSql + "GROUP BY ItmastId";

            DataSet value;

            using (IDbConnection cn = dbBase.GetConnection())
            {
                value =dbBase.ExecuteDataset(cn, CommandType.Text, strSql);
            }

            return value;

        }

        /// <summary>
        /// Accounting movement totals from BillSum for one item between two inclusive dates. Like
        /// getMonthwiseRefStock, it has no GROUP BY and returns one row, which is all NULL when
        /// nothing matches.
        /// </summary>
        public DataSet getMonthwiseAcStock(string itmastID, string locID, string fromDt, string toDt)
        {
            DataBase dbBase = new DataBase();
            string strSql = "SELECT SUM(PurchQty) AS PurchQty,  SUM(SalesQty) AS SalesQty, SUM(MPurchQty) AS MPurchQty,SUM(MSalesQty) AS MSalesQty, SUM(TpurchQty) AS TpurchQty, SUM(TsalesQty) AS TsalesQty FROM  BillSum " + Common.Settings.dbNoLockString + "  WHERE ItmastId = '" + itmastID + "' AND DT >='" + fromDt + "' AND DT <='" + toDt + "'";

            if ((locID != null) && (locID != "#ALL"))
            {
                strSql = strSql + " AND LocId ='" + locID + "'";
            }

            DataSet value;

            using (IDbConnection cn = dbBase.GetConnection())
            {
                value =dbBase.ExecuteDataset(cn, CommandType.Text, strSql);
            }
            return value;
        }
        /// <summary>
        /// Daily accounting movements: one row per distinct DT value between fromDt and toDt, in
        /// ascending order. locID is always applied as an equality filter, with no #ALL handling.
        /// </summary>
        public DataSet getDayWiseAcStock(string itmastID, string locID, string fromDt, string toDt)
        {
            DataBase dbBase = new DataBase();
            string strSql = "SELECT dt,SUM(PurchQty) AS PurchQty,  SUM(SalesQty) AS SalesQty, SUM(MPurchQty) AS MPurchQty,SUM(MSalesQty) AS MSalesQty, SUM(TpurchQty) AS TpurchQty, SUM(TsalesQty) AS TsalesQty FROM  BillSum  " + Common.Settings.dbNoLockString + "  WHERE ItmastId = '" + itmastID + "' AND LocID ='" + locID + "'AND DT >='" + fromDt + "' AND DT <='" + toDt + "'GROUP BY DT ORDER BY DT";

            DataSet value;

            using (IDbConnection cn = dbBase.GetConnection())
            {
                value= dbBase.ExecuteDataset(cn, CommandType.Text, strSql);
            }
            return value;

        }
         
        /// <summary>
        /// Bill-based ledger for one item. Each BillDet line with R and T zero is joined to its
        /// Billmast header, its optional BillAdd party address and its voucher type. The line's
        /// date must fall between fromDt and toDt inclusive.
        /// </summary>
        public DataSet getItLedger(string itmastID, string locID, string fromDt, string toDt)
        {
            DataBase dbBase = new DataBase();
            // Only BillDet.Dt is filtered by date. Sorting uses the header's Dt and TNO, then the
            // line's SLNO.
            string strSql = @"SELECT Billmast.BillmastId, Billmast.TNO, Billmast.Dt, Billmast.BillNo, Billmast.LocId, Billmast.SecId,  Billmast.mid, BillDet.Qty, BillDet.Amount, BillDet.Rate, BillDet.MQty, BillDet.Tqty, BillDet.Remark, BillDet.SLNO,  BillDet.PurchQty,BillDet.SalesQty,BillDet.MpurchQty,BillDet.MSalesQty,BillDet.TpurchQty,BillDet.TSalesQty,  VoucherBillType.Name AS VctypeName,VoucherBillType.Pfix AS VcPfix, BillAdd.PartyBillNo, BillAdd.Name,BillAdd.Add1,BillAdd.Add2,BillAdd.Add3,BillAdd.Post,BillAdd.Pincode  FROM Billmast " + Common.Settings.dbNoLockString + "  INNER JOIN  BillDet " + Common.Settings.dbNoLockString + "  ON Billmast.BillmastId = BillDet.BillMastId AND BillDet.T = 0 AND BillDet.R = 0   LEFT OUTER JOIN BillAdd  " + Common.Settings.dbNoLockString + " ON Billmast.BillmastId = BillAdd.BillMastId   LEFT OUTER JOIN VoucherBillType " + Common.Settings.dbNoLockString + "  ON Billmast.VcTypeSubId = VoucherBillType.VoucherBillTypeId  WHERE BillDet.ItmastId ='" + itmastID + "' AND BillDet.Dt >='" + fromDt + "' AND BillDet.Dt <='" + toDt + "'";

            if ((locID != null) && (locID != "#ALL"))
            {
                strSql = strSql + " AND BillDet.LocID ='" + locID + "'";
            }

            strSql += " ORDER BY Billmast.Dt,Billmast.TNO,BillDet.Slno ";

            DataSet value;

            using (IDbConnection cn = dbBase.GetConnection())
            {
                value = dbBase.ExecuteDataset(cn, CommandType.Text, strSql);
            }

            return value;
        }

        /// <summary>
        /// Opening balances and period movements per item from BillDet. TOTOPBAL sums net
        /// quantities before strFromDate, and TOTINOUT sums purchases, sales, Dr and Cr from
        /// strFromDate to strToDate. A FULL JOIN merges them, so items with only an opening or only
        /// movements still appear. The closing quantity is not returned and follows as opening plus
        /// purchases minus sales, so opening 10, purchases 5 and sales 3 give 12.
        /// </summary>
        public DataSet getAcStockRanddWithOpCl(string fieldList, string itemCondition, string locCondition, string otherCondition, string groupString, string havstring, string orderString, string strLocId, string strFromDate, string strToDate)
        {
            DataBase dbBase = new DataBase();

            // locCondition, otherCondition and itemCondition are ANDed inside both subqueries.
            // Each must be a non-empty predicate valid against ItAll, BillDet and LocSec; a
            // condition such as 1=1 disables one.
            string strAsOnSql1 = "(SELECT ItAll.itmastId,SUM(BillDet.PurchQty-BillDet.SalesQty) AS OPQTY,SUM(BillDet.MPurchQty-BillDet.MSalesQty) AS OPMQTY,SUM(BillDet.TpurchQty-BillDet.TsalesQty) AS OPTQTY FROM ItAll  " + Common.Settings.dbNoLockString + "  INNER JOIN BillDet " + Common.Settings.dbNoLockString + "  ON ItAll.ItmastId = BillDet.ItMastId INNER JOIN LocSec " + Common.Settings.dbNoLockString + "  ON BillDet.LocId = LocSec.LocSecId AND LocSec.R = 0 WHERE Billdet.R = 0 AND BillDet.T = 0 AND BillDet.Dt <'" + strFromDate + "' AND " + locCondition + " AND " + otherCondition + " AND " + itemCondition + " GROUP BY ItAll.ItmastId ) AS TOTOPBAL";

            string strAsOnSql2 = "(SELECT ItAll.itmastId,SUM(BillDet.PurchQty) As PurchQty,SUM(BillDet.SalesQty) AS SalesQty,SUM(BillDet.MpurchQty) AS MpurchQty,SUM(BillDet.MSalesQty) AS MSalesQty,SUM(BillDet.TpurchQty) AS TpurchQty,SUM(BillDet.TSalesQTy) AS TSalesQty,SUM(BillDet.Dr) AS Dr,SUM(BillDet.Cr) AS Cr FROM ItAll " + Common.Settings.dbNoLockString + "  INNER JOIN BillDet  " + Common.Settings.dbNoLockString + "ON BillDet.ItmastId = ItAll.ItmastId INNER JOIN LocSec  " + Common.Settings.dbNoLockString + "  ON BillDet.LocId = LocSec.LocSecId AND LocSec.R = 0 WHERE BillDet.R = 0  AND BillDet.T = 0 AND BillDet.Dt >='" + strFromDate + "' AND BillDet.Dt <= '" + strToDate + "' AND " + locCondition + " AND " + otherCondition + " AND " + itemCondition + "GROUP BY ItAll.ItmastId ) AS TOTINOUT  ";

            // ISNULL on the FULL JOIN keys picks whichever side has the item, and the outer
            // ISNULLs turn a missing side into 0. The WHERE drops items whose nine quantity
            // columns are all zero. Dr and Cr are not part of that test, so an item with only
            // value movements is left out.
            string strAsOnSql = "SELECT ITALL.*,ISNULL(OPINOUT.OPQTY,0) AS OPQTY,ISNULL(OPINOUT.OPMQTY,0) AS OPMQTY,ISNULL(OPINOUT.OPTQTY,0) AS OPTQTY,ISNULL(OPINOUT.PURCHQTY,0) AS PURCHQTY,ISNULL(OPINOUT.SALESQTY,0) AS SALESQTY,ISNULL(OPINOUT.MPURCHQTY,0) AS MPURCHQTY,ISNULL(OPINOUT.MSALESQTY,0) AS MSALESQTY,ISNULL(OPINOUT.TPURCHQTY,0) AS TPURCHQTY,ISNULL(OPINOUT.TSALESQTY,0) AS TSALESQTY,ISNULL(OPINOUT.CR,0) AS CR,ISNULL(OPINOUT.DR,0) AS DR FROM ITALL  " + Common.Settings.dbNoLockString + " INNER JOIN  (SELECT ISNULL(TOTOPBAL.ITMASTID,TOTINOUT.ITMASTID) AS ITMASTID,TOTOPBAL.OPQTY,TOTOPBAL.OPMQTY,TOTOPBAL.OPTQTY,TOTINOUT.PurchQty,TOTINOUT.SalesQty,TOTINOUT.MpurchQty,TOTINOUT.MSalesQty,TOTINOUT.TpurchQty,TOTINOUT.TSalesQty,TOTINOUT.Dr,TOTINOUT.Cr FROM " + strAsOnSql1 + " FULL JOIN " + strAsOnSql2 + " ON TOTOPBAL.ItmastId = TOTINOUT.ItmastId ) AS OPINOUT ON ItAll.Itmastid = OPINOUT.Itmastid WHERE (OPINOUT.OPQTY <> 0 OR OPINOUT.OPMQTY <> 0 OR OPINOUT.OPTQTY <> 0 OR OPINOUT.PURCHQTY <> 0 OR OPINOUT.SALESQTY <> 0 OR OPINOUT.MPURCHQTY <> 0 OR OPINOUT.MSALESQTY <> 0 OR OPINOUT.TPURCHQTY <> 0 OR  OPINOUT.TSALESQTY <> 0 ) ORDER BY ItAll.ItName ";

            DataSet value;
            using (IDbConnection cn = dbBase.GetConnection())
            {
                value = dbBase.ExecuteDataset(cn, CommandType.Text, strAsOnSql);
            }

            return value;
        }

        /// <summary>
        /// Period totals of BillDet quantities and Dr/Cr per item and per the caller's fieldList
        /// columns, joined to LocSec and VoucherBillTypeGrp. VcTypeId, Name and Pfix are returned
        /// as blank placeholders. fieldList appears in both SELECT and GROUP BY, so it must list
        /// plain column expressions without aliases.
        /// </summary>
        public DataSet getItInAndOut(string fieldList, string itemCondition, string locCondition, string otherCondition, string groupString, string orderString, string strFromDate, string strToDate)
        {
            DataBase dbBase = new DataBase();
            // The replacement is case-sensitive: 'billmast' in otherCondition becomes 'billdet',
            // while 'BillMast' or 'BILLMAST' are left as they are.
            otherCondition = otherCondition.Replace("billmast", "billdet");
            string strAsOnSql = "SELECT " + fieldList + ",ItAll.ItMastID, '' AS VcTypeId,' ' As Name,' ' As Pfix , SUM(BillDet.PurchQty) As PurchQty,SUM(BillDet.SalesQty) AS SalesQty, SUM(BillDet.MpurchQty) AS MpurchQty,SUM(BillDet.MSalesQty) AS MSalesQty, SUM(BillDet.TpurchQty) AS TpurchQty,SUM(BillDet.TSalesQTy) AS TSalesQty, SUM(BillDet.Dr) AS Dr,SUM(BillDet.Cr) AS Cr  FROM ItAll " + Common.Settings.dbNoLockString + "  INNER JOIN BillDet  " + Common.Settings.dbNoLockString + " ON BillDet.ItmastId = ItAll.ItmastId INNER JOIN LocSec  " + Common.Settings.dbNoLockString + "  ON BillDet.LocId = LocSec.LocSecId AND LocSec.R = 0  INNER JOIN VoucherBillTypeGrp " + Common.Settings.dbNoLockString + "  ON BillDet.VcTypeId = VoucherBillTypeGrp.VoucherbilltypeId  WHERE BillDet.R = 0  AND BillDet.T = 0 AND BillDet.Dt >='" + strFromDate + "' AND  BillDet.Dt <= '" + strToDate + "' AND " + locCondition + " AND " + otherCondition + " AND " + itemCondition + " GROUP BY ItAll.ItmastId," + fieldList + "";

            DataSet value;

            using (IDbConnection cn = dbBase.GetConnection())
            {
                value = dbBase.ExecuteDataset(cn, CommandType.Text, strAsOnSql);
            }
            return value;
        }

        /// <summary>
        /// Physical counterpart of getAcStockRanddWithOpCl. It uses the same split into an opening
        /// before the from date and movements within the range, the same FULL JOIN and the same
        /// zero filter, but over ItRefDet rows whose workid is '#T'.
        /// </summary>
        public DataSet getPhyStockRanddWithOpCl(string fieldList, string itemCondition, string locCondition, string otherCondition, string groupString, string havstring, string orderString, string strLocId, string strFromDate, string strToDate)
        {
            DataBase dbBase = new DataBase();

            // The opening excludes strFromDate itself (strict <), while the movements include both
            // bounds, so each line counts in exactly one of the two parts.
            string strAsOnSql1 = "(SELECT ItAll.itmastId,SUM(ItRefDet.PurchQty-ItRefDet.SalesQty) AS OPQTY,SUM(ItRefDet.MPurchQty-ItRefDet.MSalesQty) AS OPMQTY,SUM(ItRefDet.TpurchQty-ItRefDet.TsalesQty) AS OPTQTY FROM ItAll  " + Common.Settings.dbNoLockString + " INNER JOIN ItRefDet  " + Common.Settings.dbNoLockString + " ON ItAll.ItmastId = ItRefDet.ItMastId INNER JOIN LocSec " + Common.Settings.dbNoLockString + "  ON ItRefDet.LocId = LocSec.LocSecId AND LocSec.R = 0 WHERE ItRefDet.R = 0 AND ItRefDet.T = 0 AND ItRefDet.workid = '#T' AND ItRefDet.Dt <'" + strFromDate + "' AND " + locCondition + " AND " + otherCondition + " AND " + itemCondition + " GROUP BY ItAll.ItmastId ) AS TOTOPBAL";

            string strAsOnSql2 = "(SELECT ItAll.itmastId,SUM(ItRefDet.PurchQty) As PurchQty,SUM(ItRefDet.SalesQty) AS SalesQty,SUM(ItRefDet.MpurchQty) AS MpurchQty,SUM(ItRefDet.MSalesQty) AS MSalesQty,SUM(ItRefDet.TpurchQty) AS TpurchQty,SUM(ItRefDet.TSalesQTy) AS TSalesQty,SUM(ItRefDet.Dr) AS Dr,SUM(ItRefDet.Cr) AS Cr FROM ItAll  " + Common.Settings.dbNoLockString + "  INNER JOIN ItRefDet  " + Common.Settings.dbNoLockString + "ON ItRefDet.ItmastId = ItAll.ItmastId INNER JOIN LocSec  " + Common.Settings.dbNoLockString + " ON ItRefDet.LocId = LocSec.LocSecId AND LocSec.R = 0 WHERE ItRefDet.R = 0  AND ItRefDet.T = 0 AND ItRefDet.WORKID = '#T' AND ItRefDet.Dt >='" + strFromDate + "' AND ItREfDet.Dt <= '" + strToDate + "' AND " + locCondition + " AND " + otherCondition + " AND " + itemCondition + " GROUP BY ItAll.ItmastId ) AS TOTINOUT  ";

            // The outer filter tests the same nine quantity columns as the accounting version, in
            // a different order. Again, Dr and Cr do not keep a row.
            string strAsOnSql = "SELECT ITALL.*,ISNULL(OPINOUT.OPQTY,0) AS OPQTY,ISNULL(OPINOUT.OPMQTY,0) AS OPMQTY,ISNULL(OPINOUT.OPTQTY,0) AS OPTQTY,ISNULL(OPINOUT.PURCHQTY,0) AS PURCHQTY,ISNULL(OPINOUT.SALESQTY,0) AS SALESQTY,ISNULL(OPINOUT.MPURCHQTY,0) AS MPURCHQTY,ISNULL(OPINOUT.MSALESQTY,0) AS MSALESQTY,ISNULL(OPINOUT.TPURCHQTY,0) AS TPURCHQTY,ISNULL(OPINOUT.TSALESQTY,0) AS TSALESQTY,ISNULL(OPINOUT.CR,0) AS CR,ISNULL(OPINOUT.DR,0) AS DR FROM ITALL  " + Common.Settings.dbNoLockString + "  INNER JOIN  (SELECT ISNULL(TOTOPBAL.ITMASTID,TOTINOUT.ITMASTID) AS ITMASTID,TOTOPBAL.OPQTY,TOTOPBAL.OPMQTY,TOTOPBAL.OPTQTY,TOTINOUT.PurchQty,TOTINOUT.SalesQty,TOTINOUT.MpurchQty,TOTINOUT.MSalesQty,TOTINOUT.TpurchQty,TOTINOUT.TSalesQty,TOTINOUT.Dr,TOTINOUT.Cr FROM " + strAsOnSql1 + " FULL JOIN " + strAsOnSql2 + " ON TOTOPBAL.ItmastId = TOTINOUT.ItmastId ) AS OPINOUT ON ItAll.Itmastid = OPINOUT.Itmastid WHERE (OPINOUT.OPQTY<>0 OR OPINOUT.OPMQTY<>0 OR OPINOUT.OPTQTY<>0 OR OPINOUT.PURCHQTY<>0 OR OPINOUT.MPURCHQTY<>0 OR OPINOUT.TPURCHQTY <> 0 OR OPINOUT.SALESQTY<>0 OR OPINOUT.MSALESQTY <>0 OR OPINOUT.TSALESQTY<>0) ORDER BY ITALL.ITNAME ";

            DataSet value;
            using (IDbConnection cn = dbBase.GetConnection())
            {
                value = dbBase.ExecuteDataset(cn, CommandType.Text, strAsOnSql);
            }

            return value;
        }

        /// <summary>
        /// Location-wise physical balances from ItRefSum up to dtAsOn, with location name and
        /// caller fields. A group is kept when its BalQty is nonzero, or when a 'T' item has a
        /// nonzero scaled T balance. Unlike the accounting readers, a 'T' item with nonzero BalQty
        /// and zero T balance still appears.
        /// </summary>
        public DataSet GetPhisicalStockLocWise(string strCondi, string strFieldlist, string strGroupBy, string strOrderBy, string dtAsOn)
        {
            DataBase dbBase = new DataBase();
            // The inner query groups by StockCount only so that the HAVING may test it. The outer
            // LEFT JOIN to ITALL supplies pipemtr and pipeTon for the conversion below.
            string strSql = @"SELECT itall.* ," + strFieldlist + @" ,tranloc.tranlocname as Location ,SUMQTY.*  FROM (SELECT ItRefSum.LOCID,  ItRefSum.ITMASTID, SUM(BalQty) as BalQty , SUM(BalMqty)  as BalMQty , SUM(BalTqty)*0.001 as BalTQty  FROM ITALL  " + Common.Settings.dbNoLockString + " LEFT JOIN ItRefSum " + Common.Settings.dbNoLockString + "   ON ITALL.ITMASTID = ItRefSum.ITMASTID   where " + strCondi + " AND ItAll.R=0 and ItAll.T=0 and ItAll.type=2 AND ItRefSum.t=0 and  ItRefSum.dt<= '" + dtAsOn + "' GROUP BY   ItRefSum.itmastid,ItRefSum.LOCID,ItAll.StockCount  HAVING sum( balqty) <> 0 OR (ItAll.StockCount = 'T' AND  sum(baltqty)*0.001 <> 0)) AS SUMQTY  LEFT JOIN ITALL  " + Common.Settings.dbNoLockString + " ON ITALL.ITMASTID = SUMQTY.ITMASTID left join  Tranloc  " + Common.Settings.dbNoLockString + " on SUMQTY.locid = tranLoc.tranlocid ORDER BY " + strOrderBy + "";

            DataSet dsItem;
            using (IDbConnection cn = dbBase.GetConnection())
            {
                dsItem = dbBase.ExecuteDataset(cn, CommandType.Text, strSql);
            }
            // As in the other readers, 'P' rows get metres and tonnes recomputed from BalQty.
            foreach (DataRow drAcc in dsItem.Tables[0].Rows)
            {
                if (drAcc["StockCount"].ToString() == "P")
                {
                    drAcc["BalMQty"] = decimal.Parse(drAcc["BalQty"].ToString()) * decimal.Parse(drAcc["pipemtr"].ToString());
                    drAcc["BalTQty"] = decimal.Parse(drAcc["BalQty"].ToString()) * decimal.Parse(drAcc["pipeTon"].ToString());
                }
            }

            return dsItem;
        }

        /// <summary>
        /// For each location, section and account combination matching strCondi, returns only the
        /// latest stocktrdet entry on or before dtAson, with its dr reported as amount. The
        /// correlated subquery orders that combination's rows by date, then tno, both descending,
        /// and keeps the top one.
        /// </summary>
        public DataSet manualStockValue(string strCondi,string dtAson)
        { 
            DataBase dbBase = new DataBase();
            // strCondi is inserted twice: once against the alias cStTrDet and once inside the
            // subquery against stocktrdet. It must be valid in both scopes, and inside the
            // subquery unqualified column names resolve to its own table. For example, two entries
            // on the same date with tno 7 and 9 return only tno 9.
            string  strSql = @"select cStTrDet.stocktrdetid,cStTrDet.r,cStTrDet.t,cStTrDet.locid,cStTrDet.secid, cStTrDet.acmastid,cStTrDet.dr as amount  from stocktrdet as cStTrDet "+Common.Settings.dbNoLockString+" where cStTrDet.t=0 and cStTrDet.r=0 and cStTrDet.Dt <='" + dtAson + "' AND " + strCondi + @" and cStTrDet.stocktrdetid in  ( select top 1 stocktrdetid from stocktrdet " + Common.Settings.dbNoLockString + " where stocktrdet.r=0 and stocktrdet.t=0 and stocktrdet.locid=cStTrDet.locid and  stocktrdet.secid=cStTrDet.secid and stocktrdet.acmastid=cStTrDet.acmastid  AND stocktrdet.DT <='" + dtAson + "' AND " + strCondi + " order by stocktrdet.locid,stocktrdet.secid,stocktrdet.acmastid,stocktrdet.dt DESC,stocktrdet.tno DESC)";

            DataSet value;

            using (IDbConnection cn = dbBase.GetConnection())
            {
                value = dbBase.ExecuteDataset(cn, CommandType.Text, strSql);
            }
            
            return value;


        } 

        #region Account stock with price rate
        /// <summary>
        /// Item-wide accounting balances, not split by location, with a price-list rate per item.
        /// The rate comes from the prefixed PriceListRate function for strPriceListId at dtAsOn and
        /// defaults to 0 through isnull. Balances follow the BillSum rules used above, and 'P' rows
        /// then get metres and tonnes recomputed.
        /// </summary>
        public DataSet GetAccountedQtyPriceRate(string strCondi, string strFieldlist, string strGroupBy, string strOrderBy, string dtAsOn, string strPriceListId)
        {
            DataBase dbBase = new DataBase();
            string dbFuncPfix = Common.Settings.dbFuncPfix;
            // The HAVING keeps any group with a nonzero BalQty, plus 'T' groups with a nonzero
            // scaled T balance. itall.stockcount is in the inner GROUP BY so the HAVING may test
            // it.
            string strSql = "SELECT itall.*,isnull(" + dbFuncPfix + "PriceListRate(itAll.itmastid ,'" + strPriceListId + "','" + dtAsOn + "'),0) as rate ," + strFieldlist + @" ,SUMQTY.*  FROM (SELECT  BILLsum.ITMASTID, itall.stockcount ,sum( PurchQty- SalesQty) as BalQty , sum(MPurchQty-MSalesQty) as BalMQty, sum(TPurchQty-TSalesQty)* 0.001 as BalTQty  FROM ITALL " + Common.Settings.dbNoLockString + "  LEFT JOIN BILLSUM  " + Common.Settings.dbNoLockString + " ON ITALL.ITMASTID = BILLSUM.ITMASTID   where " + strCondi + " AND ItAll.R=0 and ItAll.T=0 and ItAll.type=2 AND BillSum.t=0 and  billsum.dt<= '" + dtAsOn + "' GROUP BY   billsum.itmastid,itall.stockcount  HAVING sum( PurchQty- SalesQty) <> 0 OR (ItAll.StockCount = 'T' AND  sum(TPurchQty-TSalesQty)* 0.001 <> 0)) AS SUMQTY  LEFT JOIN ITALL  " + Common.Settings.dbNoLockString + " ON ITALL.ITMASTID = SUMQTY.ITMASTID    ORDER BY " + strOrderBy + "";
            DataSet dsItem;

            using (IDbConnection cn = dbBase.GetConnection())
            {
                dsItem = dbBase.ExecuteDataset(cn, CommandType.Text, strSql);
            }

            foreach (DataRow drAcc in dsItem.Tables[0].Rows)
            {
                if (drAcc["StockCount"].ToString() == "P")
                {
                    drAcc["BalMQty"] = decimal.Parse(drAcc["BalQty"].ToString()) * decimal.Parse(drAcc["pipemtr"].ToString());
                    drAcc["BalTQty"] = decimal.Parse(drAcc["BalQty"].ToString()) * decimal.Parse(drAcc["pipeTon"].ToString());
                }
            }

            return dsItem;

        }

        /// <summary>
        /// Per-reference balances with a price-list rate. ItRefDet is summed per item, reference,
        /// rack and stock book plus the caller's fields, giving the accounting net (PurchQty minus
        /// SalesQty) and the physical net (PhyPurchQty minus PhySalesQty) side by side with the
        /// parent item's name. Only groups with a nonzero accounting balance are kept.
        /// </summary>
        public DataSet GetAccountedQtyLocWiseWithPriceRate(string strCondi, string strFieldlist, string strGroupBy, string strOrderBy, string dtAsOn, string strPriceListId)
        {
            DataBase dbBase = new DataBase();
            string dbFuncPfix = Common.Settings.dbFuncPfix;
            // The rate calls dbo.PriceListRate directly rather than through dbFuncPfix.
            // strFieldlist is both selected and grouped, and strCondi may use ItRefDet, itmast,
            // ItParent, Rack or ITRefMast columns.
            string strSql = "SELECT ItRefDet.ITMASTID, ItParent.ItName as ItParentname,  sum (PurchQty) -Sum(SalesQty) as BalQty , sum (PhyPurchQty) -Sum(PhySalesQty) as PhyClBal, itMast.ItName, itMast.CItCode, itMast.itnamek ,itrefmast.TrackNo, dbo.PriceListRate(ItRefDet.ITMASTID ,'" + strPriceListId + "','" + dtAsOn + "') as Rate, " + strFieldlist + " FROM ItRefDet inner join itmast on ItRefDet.ItMastId = ItMast.ItmastId LEFT JOIN ITMAST as ItParent on itmast.itparentid = itParent.itmastid  LEFT JOIN RACK ON ItRefDet.RackId = Rack.Rackid LEFT JOIN ITRefMast ON itrefdet.ITrefMASTID = ITRefMast.ITrefMASTID  WHERE ItRefDet.r =0 and itrefdet.t = 0 and  " + strCondi + " and ItRefDet.Dt <='" + dtAsOn + "' GROUP BY ItRefDet.ITMASTID,ItRefDet.ItrefMastId, ItRefDet.RackId, ItRefDet.StockBookId, ItParent.ItName,  itMast.ItName, itMast.CItCode, itMast.itnamek,itrefmast.TrackNo, " + strFieldlist + " having sum (PurchQty) -Sum(SalesQty)  <> 0 ";
            DataSet dsItem;
            using (IDbConnection cn = dbBase.GetConnection())
            {
                dsItem = dbBase.ExecuteDataset(cn, CommandType.Text, strSql);
            }
            return dsItem;
        }

        /// <summary>
        /// Same grouping as the price-rate version, but Rate is the item master's PurchRate, which
        /// is therefore also in GROUP BY.
        /// </summary>
        public DataSet GetAccountedQtyLocWiseWithMasterPurchRate(string strCondi, string strFieldlist, string strGroupBy, string strOrderBy, string dtAsOn)
        {
            DataBase dbBase = new DataBase();
            string dbFuncPfix = Common.Settings.dbFuncPfix;
            string strSql = "SELECT ItRefDet.ITMASTID, ItParent.ItName as ItParentname,  sum (PurchQty) -Sum(SalesQty) as BalQty , sum (PhyPurchQty) -Sum(PhySalesQty) as PhyClBal, itMast.ItName, itMast.CItCode, itMast.itnamek , ItMast.PurchRate as Rate,itrefmast.TrackNo, " + strFieldlist + " FROM ItRefDet inner join itmast on ItRefDet.ItMastId = ItMast.ItmastId LEFT JOIN ITMAST as ItParent on itmast.itparentid = itParent.itmastid  LEFT JOIN RACK ON ItRefDet.RackId = Rack.Rackid LEFT JOIN ITRefMast ON ItRefDet.itrefmastid = ITRefMast.itrefmastid  WHERE ItRefDet.r =0 and ItRefDet.t = 0 and " + strCondi + " and ItRefDet.Dt <='" + dtAsOn + "' GROUP BY ItRefDet.ITMASTID, ItRefDet.itrefMastId,ItRefDet.RackId, ItRefDet.StockBookId, ItParent.ItName,  itMast.ItName, itMast.CItCode, itMast.itnamek, ItMast.PurchRate,itrefmast.TrackNo, " + strFieldlist + " having sum (PurchQty) -Sum(SalesQty)  <> 0 ";
            DataSet dsItem;
            using (IDbConnection cn = dbBase.GetConnection())
            {
                dsItem = dbBase.ExecuteDataset(cn, CommandType.Text, strSql);
            }

            return dsItem;
        }

        /// <summary>
        /// Same grouping again, with Rate as the constant 0.00 and itmast.Pricelistid returned next
        /// to the balances.
        /// </summary>
        public DataSet GetAccountedQtyLocWiseWithMasterCostMethod(string strCondi, string strFieldlist, string strGroupBy, string strOrderBy, string dtAsOn)
        {
            DataBase dbBase = new DataBase();
            string dbFuncPfix = Common.Settings.dbFuncPfix;
            string strSql = "SELECT ItRefDet.ITMASTID, ItParent.ItName as ItParentname,itmast.Pricelistid,  sum (PurchQty) -Sum(SalesQty) as BalQty , sum (PhyPurchQty) -Sum(PhySalesQty) as PhyClBal, itMast.ItName, itMast.CItCode, itMast.itnamek , 0.00 as Rate, " + strFieldlist + " FROM ItRefDet inner join itmast on ItRefDet.ItMastId = ItMast.ItmastId LEFT JOIN ITMAST as ItParent on itmast.itparentid = itParent.itmastid  LEFT JOIN RACK ON ItRefDet.RackId = Rack.Rackid LEFT JOIN ITRefMast ON ItRefDet.itrefmastid = ITRefMast.ITMASTID  WHERE ItRefDet.r =0 and ItRefDet.t = 0 and  " + strCondi + " and ItRefDet.Dt <='" + dtAsOn + "' GROUP BY ItRefDet.ITMASTID,ItRefDet.itrefmastid, ItRefDet.RackId, ItRefDet.StockBookId, ItParent.ItName,  itMast.ItName, itMast.CItCode, itMast.itnamek, ItMast.PurchRate,itmast.Pricelistid, " + strFieldlist + " having sum (PurchQty) -Sum(SalesQty)  <> 0 ";
            DataSet dsItem;
            using (IDbConnection cn = dbBase.GetConnection())
            {
                dsItem = dbBase.ExecuteDataset(cn, CommandType.Text, strSql);
            }
            return dsItem;
        }

        /// <summary>
        /// Same grouping, with Rate taken from the item master's SaleRate and the reference's
        /// Trackno grouped and returned.
        /// </summary>
        public DataSet GetAccountedQtyLocWiseWithMasterSaleRate(string strCondi, string strFieldlist, string strGroupBy, string strOrderBy, string dtAsOn)
        {
            DataBase dbBase = new DataBase();
            string dbFuncPfix = Common.Settings.dbFuncPfix;
            string strSql = "SELECT ItRefDet.ITMASTID, ItParent.ItName as ItParentname,  sum (PurchQty) -Sum(SalesQty) as BalQty , sum (PhyPurchQty) -Sum(PhySalesQty) as PhyClBal, itMast.ItName, itMast.CItCode, itMast.itnamek , ItMast.SaleRate as Rate,itrefmast.Trackno, " + strFieldlist + " FROM ItRefDet inner join itmast on ItRefDet.ItMastId = ItMast.ItmastId LEFT JOIN ITMAST as ItParent on itmast.itparentid = itParent.itmastid  LEFT JOIN RACK ON ItRefDet.RackId = Rack.Rackid LEFT JOIN ITRefMast ON ItRefDet.itrefmastid = ITRefMast.ITrefmastID  WHERE itrefdet.r =0  and itrefdet.t =0 and  " + strCondi + " and ItRefDet.Dt <='" + dtAsOn + "' GROUP BY ItRefDet.ITMASTID,ItRefDet.itrefmastid, ItRefDet.RackId, ItRefDet.StockBookId, ItParent.ItName,  itMast.ItName, itMast.CItCode, itMast.itnamek, ItMast.SaleRate,itrefmast.Trackno, " + strFieldlist + " having sum (PurchQty) -Sum(SalesQty)  <> 0 ";
            DataSet dsItem;
            using (IDbConnection cn = dbBase.GetConnection())
            {
                dsItem = dbBase.ExecuteDataset(cn, CommandType.Text, strSql);
            }
            return dsItem;
        }

        /// <summary>
        /// Last purchase rate of one item at toDate and locID through the prefixed LastPurchRate
        /// function, passing the item's own StockCount. ISNULL turns a null function result into 0.
        /// A missing ItAll row gives a null scalar, which also returns 0.
        /// </summary>
        public decimal getLastPurchaseCostByItMastID(string itmastID, string toDate, string locID)
        {

            DataBase dbBase = new DataBase();
            string dbFuncPfix = Common.Settings.dbFuncPfix;
            string strSql = "SELECT ISNULL(" + dbFuncPfix + " LastPurchRate(itAll.itmastid,'" + toDate + "','" + locID + "', itAll.StockCount),0) as rate  FROM ItAll  " + Common.Settings.dbNoLockString + "  WHERE ItAll.ItmastId = '" + itmastID + "'";
            object obj;
            using (IDbConnection cn = dbBase.GetConnection())
            {               
                obj = dbBase.ExecuteScalar(cn, CommandType.Text, strSql);
            }
            // decimal.Parse reads the scalar's string form, so a value of 98.5 returns 98.5m.
            return obj == null ? 0 : decimal.Parse(obj.ToString());
        }


        /// <summary>
        /// Last-purchase-rate valuation over Trig_DayItem, where strCondi is the whole WHERE body.
        /// The rate uses each group's own LocId, SecId and the item's isBatch flag, so those
        /// columns are in GROUP BY. Only groups with a nonzero accounting balance remain.
        /// </summary>
        public DataSet GetAccountedQtyLocWiseWithLastPurchRate(string strCondi, string strFieldlist, string strGroupBy, string strOrderBy, string dtAsOn)
        {
            DataBase dbBase = new DataBase();
            string dbFuncPfix = Common.Settings.dbFuncPfix;
            string strSql = "SELECT Trig_DayItem.ITMASTID, ItParent.ItName as ItParentname,  sum (PurchQty) -Sum(SalesQty) as BALQty , sum (PhyPurchQty) -Sum(PhySalesQty) as PhyClBal, itMast.ItName,itMast.CItCode, itMast.itnamek , dbo.LastPurchaseRateBothItemwiseandRefWise(Trig_DayItem.ITMASTID,'" + dtAsOn + "',Trig_DayItem.LocId, Trig_DayItem.SecId, itmast.isBatch) as Rate, " + strFieldlist + " FROM Trig_DayItem inner join itmast on Trig_DayItem.ItMastId = ItMast.ItmastId LEFT JOIN ITMAST as ItParent on itmast.itparentid = itParent.itmastid  LEFT JOIN RACK ON Trig_DayItem.RackId = Rack.Rackid WHERE " + strCondi + " GROUP BY Trig_DayItem.ITMASTID, Trig_DayItem.RackId, Trig_DayItem.StockBookId, ItParent.ItName,Trig_DayItem.locid, Trig_DayItem.SecId,  itMast.ItName, itMast.CItCode,  itMast.isbatch ,itMast.itnamek, " + strFieldlist + " having sum (PurchQty) -Sum(SalesQty)  <> 0 ";

            DataSet dsItem;

            using (IDbConnection cn = dbBase.GetConnection())
            {
                dsItem = dbBase.ExecuteDataset(cn, CommandType.Text, strSql);
            }

            return dsItem;
        }

        /// <summary>
        /// Overload over ItRefDet, grouped per reference, rack and stock book. The rate is computed
        /// with the one strLocId and strSecID passed in for every row, not with each row's own
        /// location.
        /// </summary>
        public DataSet GetAccountedQtyLocWiseWithLastPurchRate(string strCondi, string strFieldlist, string strGroupBy,
            string strOrderBy, string dtAsOn, string strLocId, string strSecID)
        {
            DataBase dbBase = new DataBase();
            string dbFuncPfix = Common.Settings.dbFuncPfix;
            // ITRefMast.trackno is grouped, so each reference keeps its own track number in the
            // output.
            string strSql = "SELECT ItRefDet.ITMASTID, ItParent.ItName as ItParentname,  sum (PurchQty) -Sum(SalesQty) as BALQty , sum (PhyPurchQty) -Sum(PhySalesQty) as PhyClBal, itMast.ItName,itMast.CItCode, itMast.itnamek ,ITRefMast.trackno, dbo.LastPurchaseRateBothItemwiseandRefWise(ItRefDet.ITMASTID,'" + dtAsOn + "','" + strLocId + "','" + strSecID + "', itmast.isBatch) as Rate, " + strFieldlist + " FROM ItRefDet inner join itmast on ItRefDet.ItMastId = ItMast.ItmastId LEFT JOIN ITMAST as ItParent on itmast.itparentid = itParent.itmastid  LEFT JOIN RACK ON ItRefDet.RackId = Rack.Rackid LEFT JOIN ITRefMast ON ItRefDet.itRefMAstID = ITRefMast.ItRefMastId  WHERE  ItRefDet.r= 0 and ItRefDet.T =0 and  " + strCondi + " and ItRefDet.Dt <='" + dtAsOn + "' GROUP BY ItRefDet.ITMASTID,ItRefDet.itrefmastid, ItRefDet.RackId, ItRefDet.StockBookId, ItParent.ItName,ItRefDet.locid,  itMast.ItName, itMast.CItCode,  itMast.isbatch ,itMast.itnamek,ITRefMast.trackno, " + strFieldlist + " having sum (PurchQty) -Sum(SalesQty)  <> 0 ";

            DataSet dsItem;
            using (IDbConnection cn = dbBase.GetConnection())
            {
                dsItem = dbBase.ExecuteDataset(cn, CommandType.Text, strSql);
            }

            return dsItem;
        }
        #endregion


        #region Stock Statement with Landed Cost rate
        /// <summary>
        /// Stock statement valued at landed cost. ItRefDet is grouped like the other per-reference
        /// readers, with ItRefDet.LocID added, and dbo.LandedItemRate supplies the rate for strToDt
        /// and the given location and section. Groups with a zero accounting balance are dropped.
        /// </summary>
        public DataSet getStockSttLandedCost(string strCondistrig, string strFieldList, string strToDt, string strLocID, string strSecID)
        {
            // strCondistrig is ANDed after the R and T tests and before the date limit.
            // strFieldList is both selected and grouped, so it must be plain columns.
            string strSql = "SELECT ItRefDet.ITMASTID, ItParent.ItName as ItParentname,  sum (PurchQty) -Sum(SalesQty) as BalQty , sum (PhyPurchQty) -Sum(PhySalesQty) as PhyClBal, itMast.ItName, itMast.CItCode,itrefmast.trackno, itMast.itnamek , dbo.LandedItemRate(ItRefDet.ITMASTID ,'" + strToDt + "','" + strLocID + "','" + strSecID + "') as Rate, " + strFieldList + " FROM ItRefDet inner join itmast on ItRefDet.ItMastId = ItMast.ItmastId LEFT JOIN ITMAST as ItParent on itmast.itparentid = itParent.itmastid  LEFT JOIN RACK ON ItRefDet.RackId = Rack.Rackid LEFT JOIN ITRefMast ON ItRefDet.itrefmastid = ITRefMast.itrefmastid  WHERE itrefdet.r = 0 and itrefdet.t = 0 and " + strCondistrig + " and ItRefDet.Dt <='" + strToDt + "' GROUP BY ItRefDet.ITMASTID,ItRefDet.itrefmastid, ItRefDet.RackId, ItRefDet.StockBookId, ItParent.ItName,  itMast.ItName, itMast.CItCode, itMast.itnamek,ItRefDet.LocID,itrefmast.trackno, " + strFieldList + " having sum (PurchQty) -Sum(SalesQty)  <> 0 ";
            DataBase dbBase = new DataBase();

            DataSet value;
            using (IDbConnection cn = dbBase.GetConnection())
            {
                value = dbBase.ExecuteDataset(cn, CommandType.Text, strSql);
            }

            return value;
        }

        #endregion

        // Physical stock with price list value
        public DataSet GetPhysicalStockWithPriceValue(string strCondi, string strFieldlist, string strGroupBy, string strOrderBy, string dtAsOn, string strPriceListId)
        {
            DataBase dbBase = new DataBase();
            string dbFuncPfix = Common.Settings.dbFuncPfix;
            // Item-wide physical balances from ItRefSum up to dtAsOn, with a price-list rate that
            // defaults to 0. A group is kept when a non-'T' item has a nonzero BalQty or a 'T'
            // item has a nonzero scaled T balance. For example, a 'T' item with a raw T sum of 250
            // shows BalTQty 0.25 and is kept.
            string strSql = "SELECT itall.*,isnull(" + dbFuncPfix + "PriceListRate(itAll.itmastid ,'" + strPriceListId + "','" + dtAsOn + "'),0) as rate ," + strFieldlist + "  ,SUMQTY.*  FROM (SELECT   ItRefSum.ITMASTID,itall.stockcount, SUM(BalQty) as BalQty , SUM(BalMqty)  as BalMQty , SUM(BalTqty)*0.001 as BalTQty  FROM ITALL  " + Common.Settings.dbNoLockString + " LEFT JOIN ItRefSum  " + Common.Settings.dbNoLockString + " ON ITALL.ITMASTID = ItRefSum.ITMASTID   where " + strCondi + " AND ItAll.R=0 and ItAll.T=0 and ItAll.type=2 AND ItRefSum.t=0 and  ItRefSum.dt<= '" + dtAsOn + "' GROUP BY   ItRefSum.itmastid,itall.stockcount  HAVING ( ItAll.StockCount <> 'T' and  sum( balqty) <> 0) OR (ItAll.StockCount = 'T' AND  SUM(BalTqty)*0.001 <> 0)) AS SUMQTY  LEFT JOIN ITALL  " + Common.Settings.dbNoLockString + "  ON ITALL.ITMASTID = SUMQTY.ITMASTID  ORDER BY " + strOrderBy + "";

            DataSet dsItem;
            using (IDbConnection cn = dbBase.GetConnection())
            {
                dsItem = dbBase.ExecuteDataset(cn, CommandType.Text, strSql);
            }

            // 'P' rows are converted from pieces as in the other readers. All other rows keep the
            // values returned by SQL.
            foreach (DataRow drAcc in dsItem.Tables[0].Rows)
            {
                if (drAcc["StockCount"].ToString() == "P")
                {
                    drAcc["BalMQty"] = decimal.Parse(drAcc["BalQty"].ToString()) * decimal.Parse(drAcc["pipemtr"].ToString());
                    drAcc["BalTQty"] = decimal.Parse(drAcc["BalQty"].ToString()) * decimal.Parse(drAcc["pipeTon"].ToString());
                }
            }

            return dsItem;
        }

        /// <summary>
        /// Location-wise form of the physical price-valued read. It adds the location key and the
        /// TranLoc name and groups per item and location.
        /// </summary>
        public DataSet GetPhysicalStockLocWiseWithPriceValue(string strCondi, string strFieldlist, string strGroupBy, string strOrderBy, string dtAsOn, string strPriceListId)
        {
            DataBase dbBase = new DataBase();
            string dbFuncPfix = Common.Settings.dbFuncPfix;
            // The LEFT JOIN to Tranloc supplies the location name. A location ID with no Tranloc
            // row gives a NULL Location.
            string strSql = "SELECT itall.*,isnull(" + dbFuncPfix + "PriceListRate(itAll.itmastid ,'" + strPriceListId + "','" + dtAsOn + "'),0) as rate ," + strFieldlist + " ,tranloc.tranlocname as Location ,SUMQTY.*  FROM (SELECT ItRefSum.LOCID,  ItRefSum.ITMASTID,itall.stockcount, SUM(BalQty) as BalQty , SUM(BalMqty)  as BalMQty , SUM(BalTqty)*0.001 as BalTQty  FROM ITALL  " + Common.Settings.dbNoLockString + " LEFT JOIN ItRefSum  " + Common.Settings.dbNoLockString + " ON ITALL.ITMASTID = ItRefSum.ITMASTID   where " + strCondi + " AND ItAll.R=0 and ItAll.T=0 and ItAll.type=2 AND ItRefSum.t=0 and  ItRefSum.dt<= '" + dtAsOn + "' GROUP BY   ItRefSum.itmastid,ItRefSum.LOCID,itall.stockcount  HAVING ( ItAll.StockCount <> 'T' and  sum( balqty) <> 0) OR (ItAll.StockCount = 'T' AND  SUM(BalTqty)*0.001 <> 0)) AS SUMQTY  LEFT JOIN ITALL  " + Common.Settings.dbNoLockString + " ON ITALL.ITMASTID = SUMQTY.ITMASTID left join  Tranloc on SUMQTY.locid = tranLoc.tranlocid ORDER BY " + strOrderBy + "";

            DataSet dsItem;

            using (IDbConnection cn = dbBase.GetConnection())
            {
                dsItem = dbBase.ExecuteDataset(cn, CommandType.Text, strSql);
            }

            foreach (DataRow drAcc in dsItem.Tables[0].Rows)
            {
                if (drAcc["StockCount"].ToString() == "P")
                {
                    drAcc["BalMQty"] = decimal.Parse(drAcc["BalQty"].ToString()) * decimal.Parse(drAcc["pipemtr"].ToString());
                    drAcc["BalTQty"] = decimal.Parse(drAcc["BalQty"].ToString()) * decimal.Parse(drAcc["pipeTon"].ToString());
                }
            }
            return dsItem;
        }

        //Job stock
        public DataSet GetJobWorkStockLocWiseWithPriceValue(string strCondi, string strFieldlist, string strGroupBy, string strOrderBy, string dtAsOn, string strPriceListId)
        {
            DataBase dbBase = new DataBase();
            string dbFuncPfix = Common.Settings.dbFuncPfix;
            // Job-work stock per item and location from ItRefJobSum. It is otherwise built like
            // GetPhysicalStockLocWiseWithPriceValue, with the same price-list rate,
            // StockCount-based HAVING and pipe conversion.
            string strSql = "SELECT itall.*,isnull(" + dbFuncPfix + "PriceListRate(itAll.itmastid ,'" + strPriceListId + "','" + dtAsOn + "'),0) as rate ," + strFieldlist + " ,tranloc.tranlocname as Location ,SUMQTY.*  FROM (SELECT ItRefjobSum.LOCID,  ItRefJobSum.ITMASTID,itall.stockcount, SUM(BalQty) as BalQty , SUM(BalMqty)  as BalMQty , SUM(BalTqty)*0.001 as BalTQty  FROM ITALL  " + Common.Settings.dbNoLockString + "  LEFT JOIN ItRefjobSum  " + Common.Settings.dbNoLockString + " ON ITALL.ITMASTID = ItRefjobSum.ITMASTID   where " + strCondi + " AND ItAll.R=0 and ItAll.T=0 and ItAll.type=2 AND ItRefjobSum.t=0 and  ItRefjobSum.dt<= '" + dtAsOn + "' GROUP BY   ItRefjobSum.itmastid,ItRefjobSum.LOCID,itall.stockcount  HAVING ( ItAll.StockCount <> 'T' and  sum( balqty) <> 0) OR (ItAll.StockCount = 'T' AND  SUM(BalTqty)*0.001 <> 0)) AS SUMQTY  LEFT JOIN ITALL  " + Common.Settings.dbNoLockString + " ON ITALL.ITMASTID = SUMQTY.ITMASTID left join  Tranloc  " + Common.Settings.dbNoLockString + " on SUMQTY.locid = tranLoc.tranlocid ORDER BY " + strOrderBy + "";

            DataSet dsItem;

            using (IDbConnection cn = dbBase.GetConnection())
            {
                dsItem = dbBase.ExecuteDataset(cn, CommandType.Text, strSql);
            }

            foreach (DataRow drAcc in dsItem.Tables[0].Rows)
            {
                if (drAcc["StockCount"].ToString() == "P")
                {
                    drAcc["BalMQty"] = decimal.Parse(drAcc["BalQty"].ToString()) * decimal.Parse(drAcc["pipemtr"].ToString());
                    drAcc["BalTQty"] = decimal.Parse(drAcc["BalQty"].ToString()) * decimal.Parse(drAcc["pipeTon"].ToString());
                }
            }
            return dsItem;
        }

        /// <summary>
        /// Per-location accounting balances priced twice from the same price list: lastrate at
        /// dtAsOn and Actrate at oldPricelistDt, both defaulting to 0. The rate difference times
        /// BalQty gives the change in value. For example, BalQty 10, lastrate 12 and Actrate 10
        /// give an increase of 20.
        /// </summary>
        public DataSet GetAppreciatedStock(string strCondi, string strFieldlist, string strGroupBy, string strOrderBy, string dtAsOn, string strPriceListId, string oldPricelistDt)
        {
            DataBase dbBase = new DataBase();
            string dbFuncPfix = Common.Settings.dbFuncPfix;
            // Both rate calls use the same item and price list and differ only in the date
            // argument.
            string strSql = "SELECT itall.*,isnull(" + dbFuncPfix + "PriceListRate(itAll.itmastid ,'" + strPriceListId + "','" + dtAsOn + "'),0) as lastrate , isnull(" + dbFuncPfix + "PriceListRate(itAll.itmastid ,'" + strPriceListId + "','" + oldPricelistDt + "'),0) as Actrate ," + strFieldlist + " ,tranloc.tranlocname as Location ,SUMQTY.*  FROM (SELECT BILLSUM.LOCID, BILLsum.ITMASTID, itall.stockcount ,sum( PurchQty- SalesQty) as BalQty , sum(MPurchQty-MSalesQty) as BalMQty, sum(TPurchQty-TSalesQty)* 0.001 as BalTQty  FROM ITALL  " + Common.Settings.dbNoLockString + " LEFT JOIN BILLSUM  " + Common.Settings.dbNoLockString + " ON ITALL.ITMASTID = BILLSUM.ITMASTID   where " + strCondi + " AND ItAll.R=0 and ItAll.T=0 and ItAll.type=2 AND BillSum.t=0 and  billsum.dt<= '" + dtAsOn + "' GROUP BY   billsum.itmastid,BILLSUM.LOCID,itall.stockcount  HAVING sum( PurchQty- SalesQty) <> 0 OR (ItAll.StockCount = 'T' AND  sum(TPurchQty-TSalesQty)* 0.001 <> 0)) AS SUMQTY  LEFT JOIN ITALL  " + Common.Settings.dbNoLockString + "  ON ITALL.ITMASTID = SUMQTY.ITMASTID left join  Tranloc on SUMQTY.locid = tranLoc.tranlocid ORDER BY " + strOrderBy + "";

            DataSet dsItem;

            using (IDbConnection cn = dbBase.GetConnection())
            {
                dsItem = dbBase.ExecuteDataset(cn, CommandType.Text, strSql);
            }

            foreach (DataRow drAcc in dsItem.Tables[0].Rows)
            {
                if (drAcc["StockCount"].ToString() == "P")
                {
                    drAcc["BalMQty"] = decimal.Parse(drAcc["BalQty"].ToString()) * decimal.Parse(drAcc["pipemtr"].ToString());
                    drAcc["BalTQty"] = decimal.Parse(drAcc["BalQty"].ToString()) * decimal.Parse(drAcc["pipeTon"].ToString());
                }
            }
            return dsItem;
        }

        /// <summary>
        /// Period totals from BillDet lines attached to vouchers whose acmast row has balsheet 2,
        /// grouped by item and groupString. otherCondition and locCondition are both rewritten
        /// first, and otherCondition appears in the WHERE twice.
        /// </summary>
        public DataSet getItInAndOutTrade(string fieldList, string itemCondition, string locCondition, string otherCondition, string groupString, string orderString, string strFromDate, string strToDate)
        {
            DataBase dbBase = new DataBase();
            otherCondition = otherCondition.Replace("billmast", "billdet");
            // Every lowercase 'locid' becomes 'locSecid', including inside longer names such as
            // 'billdet.locid'. Other casings are left as they are.
            locCondition = locCondition.Replace("locid", "locSecid");
            // fieldList is selected but groupString is grouped, so every non-aggregated column in
            // fieldList must also appear in groupString.
            string strAsOnSql = " select " + fieldList + ",ItAll.ItMastID,  SUM(billdet.PurchQty) As PurchQty,SUM(billdet.SalesQty) AS SalesQty, SUM(billdet.MpurchQty) AS MpurchQty,SUM(billdet.MSalesQty) AS MSalesQty, SUM(billdet.TpurchQty) AS TpurchQty,SUM(billdet.TSalesQTy) AS TSalesQty, SUM(billdet.Dr) AS Dr,SUM(billdet.Cr) AS Cr  from voucher  " + Common.Settings.dbNoLockString + "  inner join billdet  " + Common.Settings.dbNoLockString + " on voucher.voucherid= billdet.voucherid   and billdet.r=0 and billdet.t=0 inner join acmast  " + Common.Settings.dbNoLockString + " on voucher.acmastid=acmast.acmastid and balsheet=2 left join itall on billdet.itmastid = itall.itmastid left join locsec on billdet.locid = locsec.locid  where voucher.r=0 and voucher.t=0 and " + locCondition + " AND " + otherCondition + " AND " + itemCondition + " and billdet.Dt >='" + strFromDate + "' AND  billdet.Dt <= '" + strToDate + "' AND " + otherCondition + " GROUP BY ItAll.ItmastId," + groupString + "";
            DataSet value;

            using (IDbConnection cn = dbBase.GetConnection())
            {
                value = dbBase.ExecuteDataset(cn, CommandType.Text, strAsOnSql);
            }

            return value;
        }

        /// <summary>
        /// Line-level rows from ItRefDet for vouchers whose acmast row has balsheet 2. Each line
        /// carries its item, account, voucher type name and prefix, quantities, Dr and Cr, and
        /// source document IDs, within the inclusive date range.
        /// </summary>
        public DataSet getItInAndOutTradeDetail(string strCondi, string strFromDate, string strToDate)
        {
            DataBase dbBase = new DataBase();

            // strCondi is ANDed after the voucher R and T tests. There is no grouping and no ORDER
            // BY, so rows come back in whatever order the server returns them.
            string strSql = " select ItAll.ItName,ItAll.CitCode ,ItRefDet.itacmastid,VoucherBillTypeGrp.name  as vcTypeName ,VoucherBillTypeGrp.Pfix,ItAll.ItMastID, acmast.account,itrefdet.PurchQty,itrefdet.SalesQty,itrefdet.MpurchQty,itrefdet.MSalesQty,itrefdet.TpurchQty,itrefdet.TSalesQty,itrefdet.Dr,itrefdet.Cr ,itrefdet.goodsmastid,itrefdet.billmastid,itrefdet.mandimastid  from voucher  " + Common.Settings.dbNoLockString + @" inner join itrefdet  " + Common.Settings.dbNoLockString + @" on voucher.voucherid= itrefdet.voucherid   and itrefdet.r=0 and itrefdet.t=0 inner join acmast  " + Common.Settings.dbNoLockString + @"  on voucher.acmastid=acmast.acmastid and balsheet=2 left join itall " + Common.Settings.dbNoLockString + @"  on itrefdet.itmastid = itall.itmastid left join locsec " + Common.Settings.dbNoLockString + @"  on itrefdet.locid = locsec.locid  left JOIN VoucherBillTypeGrp  " + Common.Settings.dbNoLockString + @"  ON itrefdet.VcTypeId = VoucherBillTypeGrp.VoucherbilltypeId where voucher.r=0 and voucher.t=0 and " + strCondi + " and ItRefDet.Dt >='" + strFromDate + "' AND  ItRefDet.Dt <= '" + strToDate + "'";

            DataSet value;
            using (IDbConnection cn = dbBase.GetConnection())
            {
                value= dbBase.ExecuteDataset(cn, CommandType.Text, strSql);
            }

            return value;
        }

        /// <summary>
        /// Builds two per-item-and-location tables on one connection. dsItem sums ItRefDet
        /// movements within strFromDt to strToDt for three fixed voucher type IDs into the RBal
        /// columns and carries zero BalQty, BalMQty and BalTQty placeholders. dsItem1 holds the
        /// full balance up to strToDt. The three FillColumnFromDS calls then take dsItem and
        /// dsItem1, and dsItem is returned.
        /// </summary>
        public DataSet getStockVerification(string strCondi, string strFromDt, string strToDt)
        {
            DataBase dbBase = new DataBase();
            DataSet dsItem, dsItem1;
            string dbFuncPfix = Common.Settings.dbFuncPfix;
            // Both queries use the StockCount-based HAVING. An item and location pair whose
            // movements net to zero in the period is therefore absent from dsItem, even if it has
            // a closing balance in dsItem1.
            string strSql = "SELECT itall.ItmastID,Itall.ItName,ITAll.ItGrpName, ITALL.StockCount,ITREFDET.LocId, sum( PurchQty- SalesQty) as RBalQty , sum(MPurchQty-MSalesQty) as RBalMQty, sum(TPurchQty-TSalesQty)* 0.001 as RBalTQty , 0 as BalQty,0 as BalMQty,0 as BalTQty FROM ITALL " + Common.Settings.dbNoLockString + "  LEFT JOIN ITREFDET " + Common.Settings.dbNoLockString + " ON ITALL.ITMASTID = ITREFDET.ITMASTID   where " + strCondi + " AND (ITREFDET.VCTYPEID ='#28'  OR ITREFDET.VCTYPEID = '#54' OR ITREFDET.VCTYPEID = '#120' )   AND ItAll.R=0 and ItAll.T=0 and ItAll.type=2 AND  ITREFDET.R = 0 AND ITREFDET.t=0 and  ITREFDET.dt> = '" + strFromDt + "' AND ITREFDET.dt<= '" + strToDt + "' GROUP BY   ITall.itmastid,Itall.ItName, ITAll.ItGrpName,ITALL.StockCount,ITREFDET.LOCID HAVING sum( PurchQty- SalesQty) <> 0 OR (ItAll.StockCount = 'T' AND  sum(TPurchQty-TSalesQty)* 0.001 <> 0) ";
            string strSql1 = "SELECT itall.ItmastID,Itall.ItName,ITAll.ItGrpName, ITALL.StockCount,ITREFDET.LocId, sum( PurchQty- SalesQty) as BalQty , sum(MPurchQty-MSalesQty) as BalMQty, sum(TPurchQty-TSalesQty)* 0.001 as BalTQty  FROM ITALL " + Common.Settings.dbNoLockString + "  LEFT JOIN ITREFDET  " + Common.Settings.dbNoLockString + " ON ITALL.ITMASTID = ITREFDET.ITMASTID   where " + strCondi + "    AND ItAll.R=0 and ItAll.T=0 and ItAll.type=2 AND ITREFDET.R = 0 AND ITREFDET.t=0 and   ITREFDET.dt<= '" + strToDt + "' GROUP BY   ITall.itmastid,Itall.ItName,ITAll.ItGrpName, ITALL.StockCount,ITREFDET.LOCID  HAVING sum( PurchQty- SalesQty) <> 0 OR (ItAll.StockCount = 'T' AND  sum(TPurchQty-TSalesQty)* 0.001 <> 0) ";

            using (IDbConnection cn = dbBase.GetConnection())
            {
                // Both queries run on the one open connection before it closes.
                dsItem = dbBase.ExecuteDataset(cn, CommandType.Text, strSql);
                dsItem1 = dbBase.ExecuteDataset(cn, CommandType.Text, strSql1);
            }

            // Each call passes the key pairs ItMastId|ItmastId and LocId|LocId, one balance column
            // name in each spelling (BalQty and BALQty, then the M and T pairs), and false.
            Common.Utility.FillColumnFromDS(dsItem, dsItem1, new string[] { "ItMastId|ItmastId", "LocId|LocId" }, new string[] { "BalQty" }, new string[] { "BALQty" }, false);
            Common.Utility.FillColumnFromDS(dsItem, dsItem1, new string[] { "ItMastId|ItmastId", "LocId|LocId" }, new string[] { "BalMQty" }, new string[] { "BALMQty" }, false);
            Common.Utility.FillColumnFromDS(dsItem, dsItem1, new string[] { "ItMastId|ItmastId", "LocId|LocId" }, new string[] { "BalTQty" }, new string[] { "BALTQty" }, false);


            return dsItem;
        } 

        #region supporting Fn

        /// <summary>
        /// Purchase rate from ITRefMast for one item, requiring item and reference rows with R and
        /// T zero. With no ORDER BY, the reference that supplies the value is not fixed when
        /// several match. Null, DBNull or empty text returns 0, since the string form of DBNull is
        /// empty.
        /// </summary>
        public decimal GetItemMastPurchaseRate(string strItMastID)
        {
            DataBase dbBase = new DataBase();
            string strSql = "SELECT ItRefMast.PurchRate  FROM itmast inner JOIN ITRefMast ON ITMAST.ITMASTID = ITRefMast.ITMASTID  WHERE itmast.ItMastID ='" + strItMastID + "' and ITRefMast.r = 0 and itrefmast.t = 0 and itmast.r = 0 and itmast.t = 0";
            object obj;
            using (IDbConnection cn = dbBase.GetConnection())
            {
                obj = dbBase.ExecuteScalar(cn, CommandType.Text, strSql);
            }
            return obj != null && obj.ToString() != string.Empty ? decimal.Parse(obj.ToString()) : 0;
        }

        /// <summary>
        /// Sale-rate version of GetItemMastPurchaseRate, with the same join, filters and zero
        /// default.
        /// </summary>
        public decimal GetItemMastSaleRate(string strItMastID)
        {
            DataBase dbBase = new DataBase();
            string strSql = "SELECT ItRefMast.SaleRate  FROM itmast inner JOIN ITRefMast ON ITMAST.ITMASTID = ITRefMast.ITMASTID  WHERE itmast.ItMastID ='" + strItMastID + "' and ITRefMast.r = 0 and itrefmast.t = 0 and itmast.r = 0 and itmast.t = 0";
            object obj;
            using (IDbConnection cn = dbBase.GetConnection())
            {
                obj = dbBase.ExecuteScalar(cn, CommandType.Text, strSql);
            }
            return obj != null && obj.ToString() != string.Empty ? decimal.Parse(obj.ToString()) : 0;
        }

        
        /// <summary>
        /// Landed rate from dbo.LandedItemRate for the item, date, location and section. The FROM
        /// ItMAst filter makes the scalar null when the item does not exist, which returns 0.
        /// </summary>
        public decimal GetLandedItemRate(string strItMastID, string strToDt, string strLocID, string strSecID)
        {
            DataBase dbBase = new DataBase();
            string strSql = "Select dbo.LandedItemRate('" + strItMastID + "','" + strToDt + "','" + strLocID + "','" + strSecID + "') as Rate from ItMAst where Itmastid = '" + strItMastID + "'";
            object obj;
            using (IDbConnection cn = dbBase.GetConnection())
            {
                obj = dbBase.ExecuteScalar(cn, CommandType.Text, strSql);
            }
            return obj != null && obj.ToString() != string.Empty ? decimal.Parse(obj.ToString()) : 0;
        }

        /// <summary>
        /// Same pattern through dbo.LastPurchaseRate with location and section.
        /// getLastPurchaseCostByItMastID instead uses the prefixed LastPurchRate function and the
        /// item's StockCount.
        /// </summary>
        public decimal GetLastPurchaseRate(string strItMastID, string strToDt, string strLocID, string strSecID)
        {
            DataBase dbBase = new DataBase();
            string strSql = "Select dbo.LastPurchaseRate('" + strItMastID + "','" + strToDt + "','" + strLocID + "','" + strSecID + "') as Rate from ItMAst where Itmastid = '" + strItMastID + "'";
            object obj;
            using (IDbConnection cn = dbBase.GetConnection())
            {
                obj = dbBase.ExecuteScalar(cn, CommandType.Text, strSql);
            }
            return obj != null && obj.ToString() != string.Empty ? decimal.Parse(obj.ToString()) : 0;
        }

        /// <summary>
        /// Price-list rate for one item at strToDt. The function receives the price list ID before
        /// the date, while this method's parameters list the date first.
        /// </summary>
        public decimal GetPriceListRate(string strItMastID, string strToDt, string strPriceListID)
        {
            DataBase dbBase = new DataBase();
            string strSql = "Select dbo.PriceListRate('" + strItMastID + "','" + strPriceListID + "','" + strToDt + "') as Rate from ItMAst where Itmastid = '" + strItMastID + "'";
            object obj;
            using (IDbConnection cn = dbBase.GetConnection())
            {
                obj = dbBase.ExecuteScalar(cn, CommandType.Text, strSql);
            }
            return obj != null && obj.ToString() != string.Empty ? decimal.Parse(obj.ToString()) : 0;
        }

        #endregion
    }
}

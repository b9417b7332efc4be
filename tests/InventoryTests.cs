using System;
using System.Data;
using Common;
using Xunit;
using static DataAccess.Tests.TransactionTests;

namespace DataAccess.Tests
{
    /// <summary>Items, batches, stock levels, stock enquiries, statements, ledgers and trade analysis (jobs 56-64).</summary>
    [Collection("db")]
    public class InventoryTests
    {
        public InventoryTests(StandIn standIn)
        {
            StandIn.LogIn();
        }

        /// <summary>A new stock item as the re-order screen posts it (InvDALHelperDB.postOrder).</summary>
        private static string NewItem(string name, string code)
        {
            DataSet ds = new DataSet();
            DataTable table = DataSetSchemaFor(ds);
            DataRow row = table.NewRow();
            row["ItMastId"] = new ControlDB().NewPrimaryId("ItMast");
            row["CitCode"] = code;
            row["ItName"] = name;
            row["Type"] = 2;
            row["HasMultiUnit"] = 0;
            row["TNo"] = TranDB.getTranNo();
            Stamp(row);
            table.Rows.Add(row);
            Assert.True(new InvDALHelperDB().postOrder(ds, EntryEnum.New));
            return row["ItMastId"].ToString();
        }

        private static DataTable DataSetSchemaFor(DataSet ds)
        {
            DataTable table = ds.Tables.Add("ItMast");
            foreach (string c in new[] { "ItMastId", "CitCode", "ItName", "LocId", "mid", "uid", "TNo", "PhId" })
                table.Columns.Add(c);
            foreach (string c in new[] { "Type", "HasMultiUnit", "SlNo", "R", "T" })
                table.Columns.Add(c, typeof(int));
            table.PrimaryKey = new[] { table.Columns[0] };
            return table;
        }

        private static void Exec(string sql)
        {
            DataBase db = new DataBase();
            using (IDbConnection cn = db.GetConnection())
                db.ExecuteNonQuery(cn, CommandType.Text, sql);
        }

        private static string BillId(VoucherDS ds)
        {
            return ds.Tables["Billmast"].Rows[0]["BillmastId"].ToString();
        }

        [Fact]
        public void StockFiguresFollowPostedBills()
        {
            string name = Unique("Bolt"), item = NewItem(name, Unique("C")), party = Unique("P");
            Post(NewBill("#4", new DateTime(2026, 5, 1), party, 500m, item, 10, 50), EntryEnum.New);
            Post(NewBill("#4", new DateTime(2026, 5, 10), party, 280m, item, 5, 56), EntryEnum.New);
            VoucherDS sale = NewBill("#3", new DateTime(2026, 5, 15), Unique("P"), 280m, item, 4, 70);
            Post(sale, EntryEnum.New);
            // By hand: 10 + 5 bought, 4 sold = 11 in stock; 15 by 12 May; cost (500 + 280) / 15 = 52.
            string itemCondi = "ItMastId = '" + item + "'";

            ITStockDB itStock = new ITStockDB();
            Assert.Equal(11m, itStock.getCurrentItStock(itemCondi));
            Assert.Equal(11m, (decimal)itStock.getCurrentItStockLocWise(itemCondi).Tables[0].Rows[0]["PhyBalQty"]);
            Assert.Equal(15m, itStock.getItAcStock(itemCondi + " AND Dt <= '2026-05-12'"));
            Assert.Equal(11m, itStock.getItPhStock(itemCondi));

            StockDB stock = new StockDB();
            DataRow acc = stock.GetAccountedQty("ItAll." + itemCondi, "ItAll.ItName", "ItAll.ItName", "ItAll.ItName", "2026-05-31").Tables[0].Rows[0];
            Assert.Equal(11m, acc["BalQty"]);
            Assert.Equal(15m, stock.getAccountingStock(item, "#LOC1", "2026-05-12").Tables[0].Rows[0]["BalQty"]);
            DataRow locWise = stock.GetAccountedQtyLocWise("ItAll." + itemCondi, "ItAll.ItName", "ItAll.ItName", "ItAll.ItName", "2026-05-31").Tables[0].Rows[0];
            Assert.Equal(11m, locWise["BalQty"]);
            Assert.Equal("Head Office", locWise["Location"]);
            Assert.Equal(11m, stock.GetPhisicalStockLocWise("ItAll." + itemCondi, "ItAll.ItName", "ItAll.ItName", "ItAll.ItName", "2026-05-31").Tables[0].Rows[0]["BalQty"]);
            DataRow month = stock.getMonthwiseAcStock(item, "#LOC1", "2026-05-01", "2026-05-31").Tables[0].Rows[0];
            Assert.Equal(15m, month["PurchQty"]);
            Assert.Equal(4m, month["SalesQty"]);
            DataRow opCl = stock.getAcStockRanddWithOpCl("", "ItAll." + itemCondi, "1=1", "1=1", "", "", "", "#LOC1", "2026-05-05", "2026-05-31").Tables[0].Rows[0];
            Assert.Equal(10m, opCl["OPQTY"]);
            Assert.Equal(5m, opCl["PURCHQTY"]);
            Assert.Equal(4m, opCl["SALESQTY"]);

            Assert.Equal(52m, stock.GetLandedItemRate(item, "2026-05-31", "#LOC1", ""));
            Assert.Equal(50m, stock.GetLandedItemRate(item, "2026-05-05", "#LOC1", ""));
            Assert.Equal(56m, stock.GetLastPurchaseRate(item, "2026-05-31", "#LOC1", ""));
            Assert.Equal(52m, stock.getActualCostByItMastID(item, "2026-05-31", "#LOC1"));
            Assert.Equal(52m, new ServiceItMastDB().getLandedRateByItMastID(item, "2026-05-31", "#LOC1", ""));
            Assert.Equal(56m, new ServiceItMastDB().getPartysLastRate(item, "#4", party));
            DataTable lots = stock.getStockSttLandedCost("ItRefDet." + itemCondi, "ItRefDet.LocId", "2026-05-31", "#LOC1", "").Tables[0];
            Assert.Equal(2, lots.Rows.Count);
            Assert.Equal(11m, (decimal)lots.Compute("SUM(BalQty)", null));
            Assert.Equal(52m, lots.Rows[0]["Rate"]);

            TradeRepDB trade = new TradeRepDB();
            DataSet sold = trade.getBillDetItemCountByCondi(itemCondi);
            Assert.Equal(3, Convert.ToInt32(sold.Tables[0].Rows[0]["Trancount"]));
            DataSet cost = trade.getBillDetByCondi("BillmastId = '" + BillId(sale) + "'");
            cost.Tables[0].Columns.Add("BillMastId");
            cost.Tables[0].Rows[0]["BillMastId"] = BillId(sale);
            trade.fillCostValue(cost, "Cost");
            Assert.Equal(208, cost.Tables[0].Rows[0]["Cost"]);   // 4 sold at a cost of 52

            // Deleting the sale (the bill marked deleted, its lines removed) gives the 4 back.
            VoucherDS del = Fill(BillId(sale));
            del.Tables["Billmast"].Rows[0]["R"] = 5;
            foreach (string table in new[] { "Voucher", "BillDet", "ItRefDet", "BillExtra", "Narration" })
                foreach (DataRow row in del.Tables[table].Select())
                    row.Delete();
            Post(del, EntryEnum.Delete);
            Assert.Equal(15m, itStock.getCurrentItStock(itemCondi));
            Assert.Equal(15m, stock.getAccountingStock(item, "#LOC1", "2026-05-31").Tables[0].Rows[0]["BalQty"]);
            Assert.Null(new VoucherDB().getByBillNo(sale.Tables["Billmast"].Rows[0]["BillNo"].ToString()));
        }
    }
}

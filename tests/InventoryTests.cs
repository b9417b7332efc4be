using System;
using System.Data;
using System.Linq;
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
        internal static string NewItem(string name, string code)
        {
            DataSet ds = new DataSet();
            DataTable table = AddItMastTable(ds);
            DataRow row = table.NewRow();
            // The id is taken from ControlDB before posting, because postOrder gives back only
            // true or false.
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

        private static DataTable AddItMastTable(DataSet ds)
        {
            DataTable table = ds.Tables.Add("ItMast");
            foreach (string c in new[] { "ItMastId", "CitCode", "ItName", "LocId", "mid", "uid", "TNo", "PhId" })
                table.Columns.Add(c);
            foreach (string c in new[] { "Type", "HasMultiUnit", "SlNo", "R", "T" })
                table.Columns.Add(c, typeof(int));
            // This is the same key the filled table gets before the Modify post further down.
            table.PrimaryKey = new[] { table.Columns[0] };
            return table;
        }

        internal static void Exec(string sql)
        {
            DataBase db = new DataBase();
            // The connection is disposed when the statement ends, also when it throws.
            using (IDbConnection cn = db.GetConnection())
                db.ExecuteNonQuery(cn, CommandType.Text, sql);
        }

        private static string BillId(VoucherDS ds)
        {
            // Each VoucherDS here holds one bill, so the first Billmast row gives its id.
            return ds.Tables["Billmast"].Rows[0]["BillmastId"].ToString();
        }

        [Fact]
        public void StockFiguresFollowPostedBills()
        {
            string name = Unique("Bolt"), item = NewItem(name, Unique("C")), party = Unique("P");
            // A purchase (#4) of 10 at 50 makes 500: the amount is quantity times rate.
            Post(NewBill("#4", new DateTime(2026, 5, 1), party, 500m, item, 10, 50), EntryEnum.New);
            // 5 at 56 make 280, from the same party, so 56 becomes that party's last rate.
            Post(NewBill("#4", new DateTime(2026, 5, 10), party, 280m, item, 5, 56), EntryEnum.New);
            // A sale (#3) of 4 at 70 makes 280, to another party.
            VoucherDS sale = NewBill("#3", new DateTime(2026, 5, 15), Unique("P"), 280m, item, 4, 70);
            Post(sale, EntryEnum.New);
            // By hand: 10 + 5 bought, 4 sold = 11 in stock; 15 by 12 May; cost (500 + 280) / 15 = 52.
            string itemCondi = "ItMastId = '" + item + "'";

            ITStockDB itStock = new ITStockDB();
            Assert.Equal(11m, itStock.getCurrentItStock(itemCondi));
            Assert.Equal(11m, (decimal)itStock.getCurrentItStockLocWise(itemCondi).Tables[0].Rows[0]["PhyBalQty"]);
            // The cut-off falls between the second purchase and the sale, so the 4 sold are still
            // counted.
            Assert.Equal(15m, itStock.getItAcStock(itemCondi + " AND Dt <= '2026-05-12'"));
            Assert.Equal(11m, itStock.getItPhStock(itemCondi));
            // The page number is kept per item and location. #LOC2 has no row, which gives "".
            Exec("INSERT INTO ItMastLoc (ItMastLocId, ItMastId, PgLocId, PgNo, R, T) VALUES ('" + item + "L', '" + item + "', '#LOC1', '12', 0, 0)");
            Assert.Equal("12", itStock.getPgNoByItMastLocId(item, "#LOC1"));
            Assert.Equal("", itStock.getPgNoByItMastLocId(item, "#LOC2"));

            StockDB stock = new StockDB();
            DataRow acc = stock.GetAccountedQty("ItAll." + itemCondi, "ItAll.ItName", "ItAll.ItName", "ItAll.ItName", "2026-05-31").Tables[0].Rows[0];
            // Assert.Equal against an object compares boxed values, so the column must hold a
            // decimal; 11 as an int or a double would not be equal.
            Assert.Equal(11m, acc["BalQty"]);
            Assert.Equal(15m, stock.GetAccountedQty("ItAll." + itemCondi, "ItAll.ItName", "ItAll.ItName", "ItAll.ItName", "2026-05-12").Tables[0].Rows[0]["BalQty"]);
            Assert.Equal(15m, stock.getAccountingStock(item, "#LOC1", "2026-05-12").Tables[0].Rows[0]["BalQty"]);
            DataRow locWise = stock.GetAccountedQtyLocWise("ItAll." + itemCondi, "ItAll.ItName", "ItAll.ItName", "ItAll.ItName", "2026-05-31").Tables[0].Rows[0];
            Assert.Equal(11m, locWise["BalQty"]);
            Assert.Equal("Head Office", locWise["Location"]);
            Assert.Equal(11m, stock.GetPhisicalStockLocWise("ItAll." + itemCondi, "ItAll.ItName", "ItAll.ItName", "ItAll.ItName", "2026-05-31").Tables[0].Rows[0]["BalQty"]);
            DataRow month = stock.getMonthwiseAcStock(item, "#LOC1", "2026-05-01", "2026-05-31").Tables[0].Rows[0];
            Assert.Equal(15m, month["PurchQty"]);
            Assert.Equal(4m, month["SalesQty"]);
            DataRow opCl = stock.getAcStockRanddWithOpCl("", "ItAll." + itemCondi, "1=1", "1=1", "", "", "", "#LOC1", "2026-05-05", "2026-05-31").Tables[0].Rows[0];
            // Only the first purchase lies before the 5th, so the opening is 10, while the 5
            // bought and 4 sold fall in the period.
            Assert.Equal(10m, opCl["OPQTY"]);
            Assert.Equal(5m, opCl["PURCHQTY"]);
            Assert.Equal(4m, opCl["SALESQTY"]);

            // 780 / 15 = 52 once both lots are in. On the 5th only the first lot counts, giving
            // 50.
            Assert.Equal(52m, stock.GetLandedItemRate(item, "2026-05-31", "#LOC1", ""));
            Assert.Equal(50m, stock.GetLandedItemRate(item, "2026-05-05", "#LOC1", ""));
            // The last purchase rate is the second bill's 56, not the average.
            Assert.Equal(56m, stock.GetLastPurchaseRate(item, "2026-05-31", "#LOC1", ""));
            Assert.Equal(52m, stock.getActualCostByItMastID(item, "2026-05-31", "#LOC1"));
            Assert.Equal(52m, new ServiceItMastDB().getLandedRateByItMastID(item, "2026-05-31", "#LOC1", ""));
            Assert.Equal(56m, new ServiceItMastDB().getPartysLastRate(item, "#4", party));
            DataTable lots = stock.getStockSttLandedCost("ItRefDet." + itemCondi, "ItRefDet.LocId", "2026-05-31", "#LOC1", "").Tables[0];
            // There is one lot per purchase bill, 6 + 5 = 11, and the first lot is at the average
            // cost of 52.
            Assert.Equal(2, lots.Rows.Count);
            Assert.Equal(11m, (decimal)lots.Compute("SUM(BalQty)", null));
            Assert.Equal(52m, lots.Rows[0]["Rate"]);
            // The same lots at the price list's rate on the day: 6 left of the first lot, 5 of the second, at 65 (70 only from June).
            string priceList = Unique("#PL");
            Exec("INSERT INTO PriceListDet (PriceListDetId, PriceListId, ItMastId, Dt, Rate, R, T) VALUES ('" + priceList + "1', '" + priceList + "', '" + item + "', '2026-05-01', 65, 0, 0)");
            Exec("INSERT INTO PriceListDet (PriceListDetId, PriceListId, ItMastId, Dt, Rate, R, T) VALUES ('" + priceList + "2', '" + priceList + "', '" + item + "', '2026-06-01', 70, 0, 0)");
            DataTable priced = stock.GetAccountedQtyLocWiseWithPriceRate("ItRefDet." + itemCondi, "ItRefDet.LocId", "", "", "2026-05-31", priceList).Tables[0];
            // The rows are sorted by BalQty, so the second lot's 5 comes before the first lot's 6.
            Assert.Equal(new[] { 5m, 6m }, priced.Select("", "BalQty").Select(r => (decimal)r["BalQty"]));
            Assert.Equal(new[] { 65m, 65m }, priced.Select().Select(r => (decimal)r["Rate"]));
            // A price list rate holds from its own day until the day of the next row.
            Assert.Equal(new[] { 65m, 70m }, new[] { stock.GetPriceListRate(item, "2026-05-31", priceList), stock.GetPriceListRate(item, "2026-06-01", priceList) });
            // The three-argument overload gives the location id and item name beside the balance.
            DataRow atLoc = stock.GetAccountedQtyLocWise("ItAll." + itemCondi, "ItAll.ItName", "2026-05-31").Tables[0].Rows[0];
            Assert.Equal(new object[] { 11m, "#LOC1", name }, new[] { atLoc["BalQty"], atLoc["locid"], atLoc["ItName"] });

            TradeRepDB trade = new TradeRepDB();
            DataSet sold = trade.getBillDetItemCountByCondi(itemCondi);
            // The item has three bill lines: two purchases and the sale.
            Assert.Equal(3, Convert.ToInt32(sold.Tables[0].Rows[0]["Trancount"]));
            DataSet cost = trade.getBillDetByCondi("BillmastId = '" + BillId(sale) + "'");
            cost.Tables[0].Columns.Add("BillMastId");
            cost.Tables[0].Rows[0]["BillMastId"] = BillId(sale);
            trade.fillCostValue(cost, "Cost");
            // This column holds a double, so the expected value is 208.0 rather than a decimal.
            Assert.Equal(208.0, cost.Tables[0].Rows[0]["Cost"]);   // 4 sold at a cost of 52

            // Deleting the sale (the bill marked deleted, its lines removed) gives the 4 back.
            VoucherDS del = Fill(BillId(sale));
            del.Tables["Billmast"].Rows[0]["R"] = 5;
            foreach (string table in new[] { "Voucher", "BillDet", "ItRefDet", "BillExtra", "Narration" })
                foreach (DataRow row in del.Tables[table].Select())
                    row.Delete();
            Post(del, EntryEnum.Delete);
            Assert.Equal(15m, itStock.getCurrentItStock(itemCondi));
            Assert.Equal(15m, stock.getAccountingStock(item, "#LOC1", "2026-05-31").Tables[0].Rows[0]["BalQty"]);
            // Once deleted, the bill is no longer found by its number.
            Assert.Null(new VoucherDB().getByBillNo(sale.Tables["Billmast"].Rows[0]["BillNo"].ToString()));
        }
    
        /// <summary>A bill type under a voucher group (#1 receipts, #3 sales, #4 purchases), the group made the first time.</summary>
        internal static string BillType(string group, string name)
        {
            string type = Unique("#VT");
            // Groups are shared by every test using the database, so the group is inserted only
            // when missing. A bill type gets a fresh id on every call.
            Exec("IF NOT EXISTS (SELECT * FROM AllMast WHERE AllMastId = '" + group + "') INSERT INTO AllMast (AllMastId, Name, Pfix, Type, R, T) VALUES ('" + group + "', 'Group " + group + "', '', 1, 0, 0)");
            // Type 1 is the group and Type 2 a bill type under it, linked through AllParentId.
            Exec("INSERT INTO AllMast (AllMastId, Name, Pfix, AllParentId, Type, R, T) VALUES ('" + type + "', '" + name + "', 'BT', '" + group + "', 2, 0, 0)");
            Exec("INSERT INTO BillTypeSet (BillTypeSetId, AllMastId, R, T) VALUES ('" + type + "S', '" + type + "', 0, 0)");
            return type;
        }

        private static VoucherDS Typed(VoucherDS ds, string type)
        {
            ds.Tables["Billmast"].Rows[0]["VcTypeSubId"] = type;
            // Every lot row carries the bill type as well as the bill itself.
            foreach (DataRow row in ds.Tables["ItRefDet"].Rows)
                row["VcTypeSubId"] = type;
            return ds;
        }

        [Fact]
        public void ItemLedgersListEachBillAndLot()
        {
            string item = NewItem(Unique("Valve"), Unique("V")), party = Unique("P");
            string purchase = BillType("#4", "Credit purchase"), sales = BillType("#3", "Cash sale");
            VoucherDS first = Typed(NewBill("#4", new DateTime(2026, 5, 1), party, 500m, item, 10, 50), purchase);
            Add(first, "BillAdd", "BillmastId", BillId(first), "PartyBillNo", "INV-77", "Name", "Supplier One");
            Post(first, EntryEnum.New);
            Post(Typed(NewBill("#4", new DateTime(2026, 5, 10), party, 280m, item, 5, 56), purchase), EntryEnum.New);
            VoucherDS sale = Typed(NewBill("#3", new DateTime(2026, 5, 15), Unique("P"), 280m, item, 4, 70), sales);
            Post(sale, EntryEnum.New);
            StockDB stock = new StockDB();

            // By hand: 10 @ 50 on 1 May (INV-77), 5 @ 56 on 10 May, 4 @ 70 sold on 15 May, in that order.
            DataTable ledger = stock.getItLedger(item, "#LOC1", "2026-05-01", "2026-05-31").Tables[0];
            // The rows come in bill order: the two purchases, then the sale, which shows 0 bought.
            Assert.Equal(3, ledger.Rows.Count);
            Assert.Equal(new object[] { 10m, 5m, 0m }, new[] { ledger.Rows[0]["PurchQty"], ledger.Rows[1]["PurchQty"], ledger.Rows[2]["PurchQty"] });
            Assert.Equal(4m, ledger.Rows[2]["SalesQty"]);
            Assert.Equal(280m, ledger.Rows[2]["Amount"]);
            Assert.Equal("INV-77", ledger.Rows[0]["PartyBillNo"]);
            Assert.Equal("Credit purchase", ledger.Rows[0]["VctypeName"]);
            Assert.Equal("Cash sale", ledger.Rows[2]["VctypeName"]);
            // From the 5th the first purchase drops out. #ALL takes every location.
            Assert.Equal(2, stock.getItLedger(item, "#ALL", "2026-05-05", "2026-05-31").Tables[0].Rows.Count);
            // No stock moved at #SEC9, so its ledger is empty.
            Assert.Empty(stock.getItLedger(item, "#SEC9", "2026-05-01", "2026-05-31").Tables[0].Rows);

            // The lot ledger: the sale came out of the first lot, which keeps 10 - 4 = 6.
            string lot = first.Tables["ItRefMast"].Rows[0]["ItRefMastId"].ToString();
            DataTable lots = stock.getItRefLedger(item, "#LOC1", "2026-05-01", "2026-05-31", null).Tables[0];
            Assert.Equal(3, lots.Rows.Count);
            Assert.Equal(sale.Tables["Billmast"].Rows[0]["BillNo"], lots.Rows[2]["Billno"]);
            DataTable firstLot = stock.getItRefLedger(item, "#ALL", "2026-05-01", "2026-05-31", lot).Tables[0];
            // Only the first lot is listed: its purchase and the sale taken from it.
            Assert.Equal(2, firstLot.Rows.Count);
            Assert.Equal(first.Tables["ItRefMast"].Rows[0]["TrackNo"], firstLot.Rows[0]["TrackNo"]);
            Assert.Equal(6m, (decimal)firstLot.Compute("SUM(PurchQty)", null) - (decimal)firstLot.Compute("SUM(SalesQty)", null));

            // In and out per voucher group: 15 bought for 780, 4 sold for 280; only the purchases when asked.
            DataTable inOut = stock.getItInAndOut("VoucherBillTypeGrp.VoucherBillTypeId", "ItAll.ItMastId = '" + item + "'", "LocSec.LocSecId = '#LOC1'", "1=1", "", "", "2026-05-01", "2026-05-31").Tables[0];
            Assert.Equal(2, inOut.Rows.Count);
            DataRow bought = inOut.Select("VoucherBillTypeId = '#4'")[0], sold = inOut.Select("VoucherBillTypeId = '#3'")[0];
            Assert.Equal(15m, bought["PurchQty"]);
            // The purchases add up on the debit side: 500 + 280 = 780.
            Assert.Equal(780m, bought["Dr"]);
            Assert.Equal(4m, sold["SalesQty"]);
            Assert.Equal(280m, sold["Cr"]);
            Assert.Single(stock.getItInAndOut("VoucherBillTypeGrp.VoucherBillTypeId", "ItAll.ItMastId = '" + item + "'", "1=1", "billmast.VcTypeId = '#3'", "", "", "2026-05-01", "2026-05-31").Tables[0].Rows);

            // A stock verification (#28) on 20 May finds one short: it shows -1, and the stock that day is 15 - 4 - 1 = 10.
            Post(NewBill("#28", new DateTime(2026, 5, 20), Unique("P"), 0m, item, 1, 52), EntryEnum.New);
            // The range starts after the sale, so only the verification falls in it.
            DataRow verified = stock.getStockVerification("ItAll.ItMastId = '" + item + "'", "2026-05-16", "2026-05-31").Tables[0].Rows[0];
            Assert.Equal(-1m, verified["RBalQty"]);
            Assert.Equal(10m, Convert.ToDecimal(verified["BalQty"]));
        }

        [Fact]
        public void PurchasesOfEachPartyUpToTheDayAreSummed()
        {
            string item = NewItem(Unique("Hose"), Unique("H")), party = Unique("P"), other = Unique("P");
            // One bill with two lines of the item: 3 at 10 and 2 at 20 make 70.
            Post(NewBill("#4", new DateTime(2026, 5, 20), party, 70m, item, 3, 10, item, 2, 20), EntryEnum.New);
            Post(NewBill("#4", new DateTime(2026, 5, 20), party, 20m, item, 4, 5), EntryEnum.New);
            // This bill falls the day after the cut-off, so it is left out of the sum.
            Post(NewBill("#4", new DateTime(2026, 5, 21), party, 99m, item, 9, 11), EntryEnum.New);
            // This bill falls the day before the cut-off, so its 15 is counted.
            Post(NewBill("#4", new DateTime(2026, 5, 19), party, 15m, item, 1, 15), EntryEnum.New);
            // This is a sale to the other party, not a purchase from it.
            Post(NewBill("#3", new DateTime(2026, 5, 20), other, 50m, item, 1, 50), EntryEnum.New);

            DataSet parties = new DataSet();
            // Each row is one party, and the method fills the Qty and Amt columns it is given.
            parties.Tables.Add().Columns.Add("acsubid");
            parties.Tables[0].Rows.Add(party);
            parties.Tables[0].Rows.Add(other);
            new TradeRepDB().fillDSAsonDtPartyWisePurchase(parties, "2026-05-20", "Qty", "Amt");
            // By hand: 15 on 19 May and 30 + 40 + 20 on 20 May bought from the party; the other party only bought from us.
            Assert.Equal(105.0, parties.Tables[0].Rows[0]["Amt"]);
            Assert.Equal(0.0, parties.Tables[0].Rows[0]["Qty"]);
            // A party with no purchases gets DBNull, not 0.
            Assert.Equal(DBNull.Value, parties.Tables[0].Rows[1]["Amt"]);
        }

        [Fact]
        public void ItemsUnitsAndVatClassesAreLookedUp()
        {
            string name = Unique("Nut"), code = Unique("N"), item = NewItem(name, code);
            InvDALHelperDB inv = new InvDALHelperDB();
            string found;
            // Unique must give a name of at least 9 characters or Substring throws. The found
            // value tells whether the name or the code matched.
            Assert.Equal(item, inv.getListByCodeOrItName(name.Substring(0, 9), out found).Tables[0].Rows[0]["ItMastId"]);
            Assert.Equal("ITNAME", found);
            Assert.Equal(item, inv.getListByCodeOrItName(code, out found).Tables[0].Rows[0]["ItMastId"]);
            Assert.Equal("CITCODE", found);
            Assert.Equal(name, inv.getIdItemNameByCodeORItname(code).Tables[0].Rows[0]["ItName"]);
            Assert.Equal(name, inv.getIdItemNameByCodeORItname(name).Tables[0].Rows[0]["ItName"]);

            VoucherDS bill = NewBill("#4", new DateTime(2026, 7, 1), Unique("P"), 30m, item, 3, 10);
            Post(bill, EntryEnum.New);
            // The barcode is given to the lot when the bill is posted.
            string barcode = bill.Tables["ItRefMast"].Rows[0]["Barcode"].ToString();
            Assert.Equal(item, inv.getItemListByBarCode(barcode).Tables[0].Rows[0]["ItmastId"]);
            // These are the 3 bought on this bill.
            Assert.Equal(3m, inv.getItBarCodeTrackNoList(barcode, "#LOC1").Tables[0].Rows[0]["PhyBalQty"]);

            Exec("INSERT INTO Unit (UnitId, UnitName, R, T) VALUES ('" + item + "U', 'Box', 0, 0)");
            Exec("INSERT INTO ItUnit (ItUnitId, ItMastId, UnitId, R, T) VALUES ('" + item + "IU', '" + item + "', '" + item + "U', 0, 0)");
            Exec("INSERT INTO VatITclass (VatItClassId, Name, TaxRate, SaleClassId, PurchaseClassId, R, T) VALUES ('" + item + "V', 'VAT 12.5', 12.75, '#VS1275', '#VP1275', 0, 0)");
            Assert.Equal("Box", inv.getMultiUnit(item).Tables[0].Rows[0]["UnitName"]);
            // This stays 0 although the item now has a unit row, because it is the flag the item
            // was posted with.
            Assert.Equal(0, inv.getHasMultiUnit(item));
            // The same tax rate gives the sale class for #3 and the purchase class for #4.
            Assert.Equal("#VS1275", inv.getVatItClassId(12.75, "#3"));
            Assert.Equal("#VP1275", inv.getVatItClassId(12.75, "#4"));

            // The re-order post saves only new items: any other entry leaves the item as it was.
            DataSet order = new DataSet();
            new InvDALHelperDB().fillItemMaster(order, item);
            // This is the same ItMastId key that NewItem sets.
            order.Tables[0].PrimaryKey = new[] { order.Tables[0].Columns["ItMastId"] };
            order.Tables[0].Rows[0]["ItName"] = "Renamed";
            Assert.True(inv.postOrder(order, EntryEnum.Modify));
            Assert.Equal(name, inv.getItNameByItmastId(item));

            string cons = Unique("CI");
            Exec("INSERT INTO ConsItem (ConsItemID, CitCode, ItName, Type, R, T) VALUES ('" + cons + "', '" + cons + "', 'Paper " + cons + "', 2, 0, 0)");
            ConsItemDALHelperDB consDB = new ConsItemDALHelperDB();
            Assert.Equal(cons, consDB.getCNItemListByCodeOrItName("Paper " + cons, out found).Tables[0].Rows[0]["ConsItemID"]);
            Assert.Equal("Paper " + cons, consDB.getByConsItemID(cons).Tables[0].Rows[0]["ItName"]);
        }

        [Fact]
        public void ServiceItemIsNumberedEditedAndDuplicateNameRefused()
        {
            // Settings.userInfo is static, so this day stays for the tests that run after.
            Settings.userInfo.today = "2026-06-01";
            string name = Unique("Repair");
            ServiceItMastDB serviceDB = new ServiceItMastDB();
            ServiceItMastDS ds = NewServiceItem(name);
            Assert.True(serviceDB.post(ds, EntryEnum.New, "#LOC1"));
            string id = ds.Tables["ItMast"].Rows[0]["ItMastId"].ToString();
            Assert.StartsWith("HO", id);   // the location prefix, then the number
            Assert.Equal(id, ds.Tables["ItMast"].Rows[0]["CitCode"]);

            ServiceItMastDS back = new ServiceItMastDS();
            serviceDB.fillByID(back, id);
            Assert.Equal(name, back.Tables["ItMast"].Rows[0]["ItName"]);
            Assert.Equal(name, ds.Tables["LogMast"].Rows[0]["LogDesc"]);
            DataRow log = back.Tables["LogMast"].Rows[0];   // the blank row fillByID adds: its first description
            // The blank log row needs its own id and stamp before the Modify post writes it.
            log["LogMastId"] = new ControlDB().NewPrimaryId("LogMast");
            Stamp(log);
            back.Tables["ItMast"].Rows[0]["SaleRate"] = 450m;
            Assert.True(serviceDB.post(back, EntryEnum.Modify, "#LOC1"));
            // The name is unchanged, since only the sale rate was edited.
            Assert.Equal(name, serviceDB.getItemName(id));
            Assert.Equal(id, serviceDB.getServiceItemList("ItMast.ItMastId = '" + id + "'").Tables[0].Rows[0]["ItMastID"]);

            // ThrowsAny accepts Exception or any subclass, but the message must match exactly.
            Exception refused = Assert.ThrowsAny<Exception>(() => serviceDB.post(NewServiceItem(name), EntryEnum.New, "#LOC1"));
            Assert.Equal("DUPLICATE ITEM NAME", refused.Message);
        }

        private static ServiceItMastDS NewServiceItem(string name)
        {
            ServiceItMastDS ds = new ServiceItMastDS();
            DataRow row = Add(ds, "ItMast", "ItName", name, "Type", 2, "SaleRate", 400m);
            row["TNo"] = TranDB.getTranNo();
            // The log row points at the item through FactTableId and the table name.
            Add(ds, LogMast.TABLE, "FactTableId", row["ItMastId"], "FactTblName", "ItMast");
            return ds;
        }

        [Fact]
        public void StockLevelsLatestPerItemAndLocation()
        {
            string item = NewItem(Unique("Pipe"), Unique("P"));
            ItemLevelDB levelDB = new ItemLevelDB();
            string first = PostLevel(item, new DateTime(2026, 4, 1), 5m, 50m);
            // These are two levels for the same item and location, months apart.
            PostLevel(item, new DateTime(2026, 8, 1), 8m, 80m);

            ItemLevelDS back = new ItemLevelDS();
            levelDB.fillByID(back, first);
            Assert.Equal(5m, back.Tables["ItemLevelDet"].Rows[0]["MinQty"]);
            Assert.Equal(first, back.Tables["LogMast"].Rows[0]["LogDesc"]);
            // Min and max both come from the later level.
            Assert.Equal(8m, levelDB.getMinStockLevel(item, "#LOC1").Tables[0].Rows[0]["MinQty"]);
            Assert.Equal(80m, levelDB.getMaxStockLevel(item, "#LOC1").Tables[0].Rows[0]["MaxQty"]);
            // At this cut-off the later level is not yet in force, so the earlier 5 applies.
            DataRow[] asOnJune = levelDB.getMinStockLevelList("'#LOC1'", "2026-06-30").Tables[0].Select("itmastid = '" + item + "'");
            Assert.Single(asOnJune);
            Assert.Equal(5m, asOnJune[0]["minqty"]);
            Assert.Equal(item, levelDB.getItemnNoValueListByItemLevelMastId(first).Tables[0].Rows[0]["ItmastId"]);
        }

        private static string PostLevel(string item, DateTime dt, decimal min, decimal max)
        {
            ItemLevelDS ds = new ItemLevelDS();
            DataRow mast = Add(ds, "ItemLevelMast", "Dt", dt, "RefNo", "LVL");
            mast["TNo"] = TranDB.getTranNo();
            Add(ds, "ItemLevelDet", "ItemLevelMastId", mast["ItemLevelMastId"], "ItMastId", item, "Dt", dt, "MinQty", min, "MaxQty", max);
            Add(ds, LogMast.TABLE, "FactTableId", mast["ItemLevelMastId"], "FactTblName", "ItemLevelMast");
            Assert.True(new ItemLevelDB().post(ds, EntryEnum.New));
            return mast["ItemLevelMastId"].ToString();
        }

        [Fact]
        public void ClassificationsBatchesAndTrackNumbersAreBrowsed()
        {
            string p = Unique("PP");
            Exec("INSERT INTO PipeProduct (PipeProductId, Name, Code, StockCount, Type, R, T) VALUES ('" + p + "', 'GI pipe', '" + p + "', 'P', 2, 0, 0)");
            Exec("INSERT INTO PipeDim (PipeDimId, Name, Code, Type, R, T) VALUES ('" + p + "D', 'Round', '" + p + "', 2, 0, 0)");
            Exec("INSERT INTO PipeSize (PipeSizeId, Name, Code, SizePara, PipeDimId, Type, R, T) VALUES ('" + p + "S', '25 mm', '" + p + "', 25, '" + p + "D', 2, 0, 0)");
            Exec("INSERT INTO MakeMast (MakeMastId, Name, Code, Type, R, T) VALUES ('" + p + "M', 'Tata', '" + p + "', 2, 0, 0)");
            string item = NewItem(Unique("GI"), Unique("G"));
            // Each piece is 6 metres and 0.02 tonnes.
            Exec("UPDATE ItMast SET PipeProductId = '" + p + "', PipeDimId = '" + p + "D', PipeSizeId = '" + p + "S', MakeMastId = '" + p + "M', PipeMtr = 6, PipeTon = 0.02 WHERE ItMastId = '" + item + "'");

            ItemClassDB classDB = new ItemClassDB();
            Assert.Equal("P", classDB.getProductByCondi("Code = '" + p + "'", "Name").Tables[0].Rows[0]["StockCount"]);
            Assert.Equal(p + "D", classDB.getSizeByCondi("Code = '" + p + "'", "Name").Tables[0].Rows[0]["dimId"]);
            Assert.Equal(p, classDB.getDimTree().Tables[0].Select("PipeDimId = '" + p + "D'")[0]["productId"]);
            DataRow make = classDB.getMakeTree().Tables[0].Select("MakeMastId = '" + p + "M'")[0];
            Assert.Equal(new object[] { "Tata", p, p + "S", p + "D" }, new[] { make["Name"], make["productId"], make["sizeId"], make["dimId"] });
            Assert.Equal(item, new InvDALHelperDB().getItAllListByCondi("ItMastId = '" + item + "'").Tables[0].Rows[0]["ItMastID"]);
            Assert.Equal("GI pipe", new InvDALHelperDB().getByItMastID(item).Tables[0].Rows[0]["ProductName"]);

            // Pipes are counted in pieces; the statement gives metres and tonnes from the piece count.
            Post(NewBill("#4", new DateTime(2026, 7, 2), Unique("P"), 1000m, item, 10, 100), EntryEnum.New);
            DataRow pipes = new StockDB().GetAccountedQtyLocWise("ItAll.ItMastId = '" + item + "'", "ITALL.ITNAME", "", "ITALL.ITNAME", "2026-07-31").Tables[0].Rows[0];
            // 10 pieces × 6 = 60 metres.
            Assert.Equal(60m, Convert.ToDecimal(pipes["BalMQty"]));
            // 10 pieces × 0.02 = 0.2 tonnes.
            Assert.Equal(0.2m, Convert.ToDecimal(pipes["BalTQty"]));

            string batch = Unique("BT");
            Exec("INSERT INTO ItSub (ItSubId, ItMastId, BatchNo, ExpDt, R, T, TNo) VALUES ('" + batch + "', '" + item + "', '" + batch + "', '2027-01-31', 0, 0, '1')");
            ItBatchDB batchDB = new ItBatchDB();
            Assert.Equal(batch, batchDB.getBatchListByItMastId(item).Tables[0].Rows[0]["BatchNo"]);
            Assert.Equal(batch, batchDB.getByBatchNo(batch));
            Assert.Single(batchDB.getItBacthList().Tables[0].Select("ItSubId = '" + batch + "'"));
            // A null track number lists every lot of the item at the location, here the one lot of
            // 10 bought.
            DataRow lot = batchDB.getItTrackNoList(item, "#LOC1", null).Tables[0].Rows[0];
            Assert.Equal(10m, lot["PhyBalQty"]);
            // Looking up that lot's track number gives the same lot back.
            Assert.Equal(lot["ItRefmastId"], batchDB.getItTrackNoListByTrackNo(item, "#LOC1", lot["TrackNo"].ToString()).Tables[0].Rows[0]["ITREFMASTID"]);
        }
    }
}

using System;
using System.Data;
using System.Linq;
using Common;
using Xunit;
using static DataAccess.Tests.AccountMasterTests;

namespace DataAccess.Tests
{
    /// <summary>The smaller accounting masters (jobs 8-11 and 14-19).</summary>
    [Collection("db")]
    public class AccountSmallMastersTests
    {
        /// <summary>
        /// Used only by Exec, to seed or change rows by plain SQL.
        /// </summary>
        private readonly DataBase db = new DataBase();

        /// <summary>
        /// xUnit makes a new instance for every test, so each test logs in again; the StandIn
        /// argument comes from the shared "db" collection.
        /// </summary>
        public AccountSmallMastersTests(StandIn standIn)
        {
            StandIn.LogIn();
        }

        /// <summary>
        /// Opens and disposes one connection per statement, for rows the classes under test only
        /// read or for changes they do not make themselves.
        /// </summary>
        private void Exec(string sql)
        {
            using (IDbConnection cn = db.GetConnection())
                db.ExecuteNonQuery(cn, CommandType.Text, sql);
        }

        /// <summary>A DataSet of one table with the given columns and the posted ones, for the posts that take a plain DataSet.</summary>
        private static DataSet Plain(string table, string columns)
        {
            DataSet ds = new DataSet();
            DataTable t = ds.Tables.Add(table);
            // Each token is a name with an optional ":int", ":date" or ":decimal"; anything else
            // becomes a string column. The Denomi columns below give 4 + 9 = 13 columns. A name
            // that repeats one of the appended ones makes Columns.Add throw.
            foreach (string c in (columns + " LocId mid uid SlNo:int R:int T:int TNo EDT:date PhId").Split(' '))
            {
                string type = c.Contains(":") ? c.Split(':')[1] : null;
                t.Columns.Add(c.Split(':')[0], type == "date" ? typeof(DateTime) : type == "int" ? typeof(int) : type == "decimal" ? typeof(decimal) : typeof(string));
            }
            // The first given column becomes the key, so it must be the id; adding a second row
            // with the same id throws ConstraintException.
            t.PrimaryKey = new[] { t.Columns[0] };
            return ds;
        }

        [Fact]
        public void Job08_BranchAccountsAndBanks()
        {
            BranchAcDB branchAcDB = new BranchAcDB();
            // A level-2 head under a level-1 group under #ROOT.
            string head = NewAccount(Uniq("Branch division"), 2, NewAccount(Uniq("Branches"), 1, "#ROOT"));
            // The head gets the #BRDIV activity by SQL, and the sub account below carries the same
            // value.
            Exec("UPDATE AcMast SET AcActId = '#BRDIV' WHERE AcMastId = '" + head + "'");
            string series = NewSeries("LS", "BR");
            SubAccountDS ds = SubAccount(head, series, Uniq("Town branch"));
            ds.Tables["AcMast"].Rows[0]["AcActId"] = "#BRDIV";
            Assert.True(branchAcDB.post(ds, EntryEnum.New));
            string id = ds.Tables["AcMast"].Rows[0]["AcMastId"].ToString();
            // The id is built from the head id, the literal HO_HO, the series prefix and the
            // number. For a head H it is _H_HO_HO_BR_1_.
            Assert.Equal("_" + head + "_HO_HO_BR_1_", id);
            SubAccountDS back = new SubAccountDS();
            branchAcDB.fillByID(back, id);
            // The account name is the prefix followed by the number, so BR1.
            Assert.Equal("BR1", back.Tables["AcMast"].Rows[0]["Account"]);
            // The AcExtra row points back at the new account id.
            Assert.Equal(id, back.Tables["AcExtra"].Rows[0]["AcSubBaseId"]);
            Assert.Single(branchAcDB.getBranchSubAcList("AcParentId = '" + head + "'").Tables[0].Rows);

            // a number that the head already has, and a manual number 0, are refused
            Exception dup = Assert.Throws<Exception>(() => branchAcDB.post(SubAccount(head, series, Uniq("Copy"), vcno: 1, entryType: 1, pfix: "BR"), EntryEnum.New));
            Assert.Equal("DUPLICATE NUMBER", dup.Message);
            Exception zero = Assert.Throws<Exception>(() => branchAcDB.post(SubAccount(head, series, Uniq("Zero"), vcno: 0, entryType: 1, pfix: "BR"), EntryEnum.New));
            Assert.Equal("DUPLICATE NUMBER", zero.Message);

            // R and T are 0, so the bank and its branch count as live, enabled rows.
            string bank = Id("OrgMast");
            Exec("INSERT INTO OrgMast (OrgMastId, OrgName, OrgCode, R, T) VALUES ('" + bank + "', 'State Bank', 'SB', 0, 0)");
            Exec("INSERT INTO OrgBrMast (OrgBrMastId, OrgMastId, BrName, BrCode, R, T) VALUES ('" + Id("OrgBrMast") + "', '" + bank + "', 'Main road', 'MR', 0, 0)");
            // Other banks may be listed too, so only this id is counted.
            Assert.Single(branchAcDB.getBankList().Tables[0].Select("OrgMastId = '" + bank + "'"));
            Assert.Equal("Main road", branchAcDB.getBankBranchListByCondi("OrgMastId = '" + bank + "'").Tables[0].Rows[0]["BrName"]);
        }

        [Fact]
        public void Job09_OpeningBalancesTakeTheirSideFromThePrimaryGroup()
        {
            string series = NewSeries("LS", "OB");
            string share = NewAccount(Uniq("Share capital"), 2, NewAccount(Uniq("Capital"), 1, "#ROOT"));
            string loan = NewAccount(Uniq("Loans"), 2, NewAccount(Uniq("Assets"), 1, "#ROOT"));
            string[] ids = new[] { share, loan }.Select(head =>
            {
                SubAccountDS ds = SubAccount(head, series, Uniq("Holder"));
                // The primary group set here decides on which side the opening balance lands, as
                // the checks below show.
                ds.Tables["AcMast"].Rows[0]["AcSuperId"] = head == share ? "#ACMASSHARECAPITAL" : "#ACMASLOANS";
                // The AcOp row starts with every amount at 0 and shares the sub account's TNo.
                Add(ds, "AcOp", "AcOpId", Id("AcOp"), "AcMastId", "x", "OpAmt", 0m, "OpCr", 0m, "OpDr", 0m, "OpInt", 0m, "OpPInt", 0m,
                    "OpPaidInt", 0m, "OpActualInt", 0m, "OpIntDiff", 0m, "OpProduct", 0m, "DivDue", 0m, "TNo", ds.Tables["AcMast"].Rows[0]["TNo"]);
                new SubAccountDB().post(ds, EntryEnum.New);
                return ds.Tables["AcMast"].Rows[0]["AcMastId"].ToString();
            }).ToArray();

            SubAccountOPBalDB opBalDB = new SubAccountOPBalDB();
            string condi = "AcSub.AcMastId IN ('" + ids[0] + "', '" + ids[1] + "')";
            DataSet list = opBalDB.getAcSubOpBalList(condi, "AcSub.AcMastId");
            foreach (DataRow row in list.Tables[0].Rows)
            {
                bool isShare = row["AcMastId"].ToString() == ids[0];
                // Share capital gets only an amount; the loan gets only a debit and a credit.
                row["OpAmt"] = isShare ? 500m : 0m;
                row["OpDr"] = isShare ? 0m : 300m;
                row["OpCr"] = isShare ? 0m : 100m;
                row["BmrNo"] = "B-7";
            }
            Assert.True(opBalDB.updateOpBal(list));

            DataTable after = opBalDB.getAcSubOpBalList(condi, "AcSub.AcMastId").Tables[0];
            DataRow shareRow = after.Select("AcMastId = '" + ids[0] + "'")[0], loanRow = after.Select("AcMastId = '" + ids[1] + "'")[0];
            // A positive amount on share capital is taken as credit. 500 gives credit 500 and
            // debit 0.
            Assert.Equal(new[] { 500m, 500m, 0m }, new[] { shareRow["OpAmt"], shareRow["OpCr"], shareRow["OpDr"] }.Select(Convert.ToDecimal));
            Assert.Equal("B-7", shareRow["BmrNo"]);
            // The loan keeps debit 300 and credit 100, and its amount becomes 300 - 100 = 200.
            Assert.Equal(new[] { 200m, 100m, 300m }, new[] { loanRow["OpAmt"], loanRow["OpCr"], loanRow["OpDr"] }.Select(Convert.ToDecimal));
            list.Tables[0].Select("AcMastId = '" + ids[0] + "'")[0]["OpAmt"] = -200m;   // share capital in debit
            Assert.True(opBalDB.updateOpBal(list));
            shareRow = opBalDB.getAcSubOpBalList(condi, "AcSub.AcMastId").Tables[0].Select("AcMastId = '" + ids[0] + "'")[0];
            // The negative amount moves to the debit side and is stored unsigned. -200 gives debit
            // 200, credit 0 and amount 200.
            Assert.Equal(new[] { 200m, 0m, 200m }, new[] { shareRow["OpAmt"], shareRow["OpCr"], shareRow["OpDr"] }.Select(Convert.ToDecimal));
        }

        [Fact]
        public void Job10_ElementAccountsFallBackFromAccountToActivityToPrimaryGroup()
        {
            string freight = Id("Element"), discount = Id("Element");
            // Freight is type 1 with order 1, and Discount is type 2 with order 2. The order
            // decides the list order below.
            Exec("INSERT INTO Element (ElementId, ElementName, ElementType, ElementOrd, R, T) VALUES ('" + freight + "', 'Freight', 1, 1, 0, 0)");
            Exec("INSERT INTO Element (ElementId, ElementName, ElementType, ElementOrd, R, T) VALUES ('" + discount + "', 'Discount', 2, 2, 0, 0)");
            string grp = NewAccount(Uniq("Expenses"), 1, "#ROOT");
            string sales = NewAccount(Uniq("Sales"), 2, grp, grp);
            string freightAc = NewAccount(Uniq("Freight"), 2, grp, grp);
            string byGroupAc = NewAccount(Uniq("Discount"), 2, grp, grp);

            DataSet ds = Plain("ElementAc", "ElementAcId ElementId AcMastId AcActId AcSuperId VoAcMastId");
            // Freight is mapped for the sales account itself.
            Add(ds, "ElementAc", "ElementAcId", Id("ElementAc"), "ElementId", freight, "AcMastId", sales, "VoAcMastId", freightAc, "TNo", TranDB.getTranNo(), "EDT", DateTime.Now);
            // Discount is mapped only for the primary group, through AcSuperId.
            Add(ds, "ElementAc", "ElementAcId", Id("ElementAc"), "ElementId", discount, "AcSuperId", grp, "VoAcMastId", byGroupAc, "TNo", TranDB.getTranNo(), "EDT", DateTime.Now);
            Assert.True(new ElementAcDB().post(ds, EntryEnum.New));

            ElementDB elementDB = new ElementDB();
            Assert.Equal(freightAc, elementDB.getElementAccount(sales, freight));
            // Sales has no account-level row for Discount, so the group row answers.
            Assert.Equal(byGroupAc, elementDB.getElementAccount(sales, discount));
            // An account under another group matches neither row and gets an empty string, not
            // null.
            Assert.Equal(string.Empty, elementDB.getElementAccount(NewAccount(Uniq("Other"), 2, NewAccount(Uniq("G"), 1, "#ROOT")), freight));
            Assert.Equal(freight, elementDB.getAcElementListByVoAcmastID(freightAc).Tables[0].Rows[0]["ElementID"]);
            // The type comes back as a string.
            Assert.Equal("1", elementDB.getElementType(freight));
            DataTable list = elementDB.getAcElementList(sales, null, "ElementId IN ('" + freight + "', '" + discount + "')").Tables[0];
            // Discount, with the higher order, comes first here as well.
            Assert.Equal(new object[] { discount, freight }, list.Rows.Cast<DataRow>().Select(r => r["ElementID"]));
            Assert.All(list.Rows.Cast<DataRow>(), r => Assert.Equal(0, Convert.ToInt32(r["IsExclude"])));
            DataSet bySuper = new DataSet();
            new ElementAcDB().fillByAcSuperIDList(bySuper, "'" + grp + "'");
            // Only the Discount row carries AcSuperId, so one row comes back. The argument is a
            // list of quoted ids.
            Assert.Single(bySuper.Tables["ElementAc"].Rows);
            // the elements by their order, highest first, and the element accounts with the element's name
            Assert.Equal(new object[] { discount, freight }, elementDB.getElementList("ElementId IN ('" + freight + "', '" + discount + "')").Tables[0].Rows.Cast<DataRow>().Select(r => r["ElementID"]));
            // DataTable finds column names without regard to case, so ELEMENTNAME reaches the
            // element's name column.
            Assert.Equal("Freight", new ElementAcDB().getElementList().Tables[0].Select("VoAcMAstID = '" + freightAc + "'")[0]["ELEMENTNAME"]);
        }

        [Fact]
        public void Job11_ReportAccountLinks()
        {
            RepAcLinkDB repAcLinkDB = new RepAcLinkDB();
            string grp = NewAccount(Uniq("Income"), 1, "#ROOT");
            string report = NewAccount(Uniq("Interest"), 2, grp, grp);
            string head = NewAccount(Uniq("Loan interest"), 2, grp, grp);
            RepAcLinkDS ds = new RepAcLinkDS();
            string id = Id("RepAcLink");
            string tno = TranDB.getTranNo();
            // Master and detail share one TNo.
            Add(ds, "RepAcLink", "RepAcLinkId", id, "AcMastId", report, "DispName", "Interest on loans", "PrintOrder", 2, "TNo", tno);
            Add(ds, "RepAcLinkDet", "RepAcLinkDetId", Id("RepAcLinkDet"), "RepAcLinkId", id, "AcMastId", report, "AcHeadId", head, "TNo", tno);
            Assert.True(repAcLinkDB.post(ds, EntryEnum.New));

            RepAcLinkDS back = new RepAcLinkDS();
            repAcLinkDB.fillByID(back, id);
            Assert.Equal(head, back.Tables["RepAcLinkDet"].Rows[0]["AcHeadId"]);
            // The fact-table id for the report account is the link's own id.
            Assert.Equal(id, repAcLinkDB.getFactTableIDbyAcMastID(report));
            Assert.NotEqual(string.Empty, repAcLinkDB.getIDbyAcMastID(report, head));
            Assert.Equal("Interest on loans", repAcLinkDB.getDispNameListByAcMastID(report).Tables[0].Rows[0]["DispName"]);
            // The final-accounts reader sees the same single detail row.
            DataSet forReport = new FinalAcDB().GetRepaclinkDS(report);
            Assert.Single(forReport.Tables["REPACLINKDet"].Rows);

            // Delete is posted with R set on the loaded master row; afterwards the link is no
            // longer listed.
            back.Tables["RepAcLink"].Rows[0]["R"] = 2;
            Assert.True(repAcLinkDB.post(back, EntryEnum.Delete));
            Assert.Empty(repAcLinkDB.getRepAcLinkList(report).Tables[0].Rows);
        }

        [Fact]
        public void Job14_NarrationsAreUniquePerLocation()
        {
            NarrationMastDB narrationDB = new NarrationMastDB();
            string text = Uniq("Being cash paid");
            // Builds a fresh narration with the same text on each call, differing only by
            // location.
            Func<string, NarrationMastDS> narration = loc =>
            {
                NarrationMastDS ds = new NarrationMastDS();
                Add(ds, "NarrationMast", "NarrationMastId", Id("NarrationMast"), "NarrationU", text, "VcTypeId", "#ALL", "TNo", TranDB.getTranNo());
                ds.Tables[0].Rows[0]["LocId"] = loc;
                return ds;
            };
            NarrationMastDS first = narration("#LOC1");
            Assert.True(narrationDB.post(first, EntryEnum.New));
            // The same text at the same location is refused.
            Exception dup = Assert.Throws<Exception>(() => narrationDB.post(narration("#LOC1"), EntryEnum.New));
            Assert.Equal("DUPLICATE NARRATION, VERFIY", dup.Message);
            // The same text at another location is allowed.
            Assert.True(narrationDB.post(narration("#LOC2"), EntryEnum.New));

            string id = first.Tables[0].Rows[0]["NarrationMastId"].ToString();
            NarrationMastDS back = new NarrationMastDS();
            narrationDB.fillByID(back, id);
            // A modify of the first narration is not refused as a duplicate of itself, and the
            // count stays at one per location.
            back.Tables[0].Rows[0]["UN"] = "ADMIN";
            Assert.True(narrationDB.post(back, EntryEnum.Modify));
            Assert.Equal(2, narrationDB.getNarration("NarrationU = '" + text + "'").Tables[0].Rows.Count);
            // #ALL lists with the voucher type name ALL.
            Assert.Equal("ALL", narrationDB.getNarrationMastList("NarrationMast.NarrationMastId = '" + id + "'").Tables[0].Rows[0]["VctypeName"]);
        }

        [Fact]
        public void Job15_ChargeTemplates()
        {
            CalcTmpDB calcTmpDB = new CalcTmpDB();
            CalcTmpDS ds = new CalcTmpDS();
            string id = Id("CalcTmpM"), name = Uniq("Loan charges");
            string tno = TranDB.getTranNo();
            Add(ds, "CalcTmpM", "CalcTmpMId", id, "TmpName", name, "Dt", new DateTime(2026, 4, 1), "UN", "ADMIN", "TNo", tno);
            // The percent line has amount 0 and print order 2; the fixed 100 line has print order
            // 1.
            Add(ds, "CalcTmpD", "CalcTmpDId", Id("CalcTmpD"), "CalcTmpMId", id, "CalcType", 1, "PrcntRate", 1.5m, "Amount", 0m, "PrintOrder", 2, "TNo", tno);
            Add(ds, "CalcTmpD", "CalcTmpDId", Id("CalcTmpD"), "CalcTmpMId", id, "CalcType", 2, "Amount", 100m, "PrintOrder", 1, "TNo", tno);
            Assert.True(calcTmpDB.post(ds, EntryEnum.New));

            DataTable lines = calcTmpDB.getCalcTmpByID(id).Tables[0];
            // Lines come back by print order: the fixed 100 first, then the percent line with 0.
            Assert.Equal(new[] { 100m, 0m }, lines.Rows.Cast<DataRow>().Select(r => Convert.ToDecimal(r["Amount"])));
            Assert.Single(calcTmpDB.getCalcTmps().Tables[0].Select("TmpName = '" + name + "'"));

            CalcTmpDS back = new CalcTmpDS();
            calcTmpDB.fillByID(back, id);
            Assert.Equal(2, back.Tables["CalcTmpD"].Rows.Count);
            // Delete is posted with R = 2 on the master; afterwards the template is no longer
            // listed.
            back.Tables["CalcTmpM"].Rows[0]["R"] = 2;
            Assert.True(calcTmpDB.post(back, EntryEnum.Delete));
            Assert.Empty(calcTmpDB.getCalcTmpMList("CalcTmpMId = '" + id + "'").Tables[0].Rows);
        }

        [Fact]
        public void Job16_PeriodAndAmountSlabs()
        {
            PrdSlabTrDB slabDB = new PrdSlabTrDB();
            string type = Id("SlabType");
            Func<DateTime, string> post = wef =>
            {
                PrdSlabTrDS ds = new PrdSlabTrDS();
                string id = Id("PrdSlabTr"), tno = TranDB.getTranNo();
                Add(ds, "PrdSlabTr", "PrdSlabTrId", id, "Name", Uniq("Deposit rates"), "Dt", wef, "PrdSlabTypeId", type, "IntwlPrdtype", "D", "TNo", tno);
                // Short covers 0 to 90 days and amounts up to 10000, at 5.
                Add(ds, "PrdSlabTrDet", "PrdSlabTrDetId", Id("PrdSlabTrDet"), "PrdSlabTrId", id, "Name", "Short", "FPrd", 0, "TPrd", 90,
                    "FAmt", 0m, "TAmt", 10000m, "Rate", 5m, "PrintOrder", 1, "TNo", tno);
                // A TPrd or TAmt of 0 leaves Long open-ended: from 91 days and from 10000.01
                // upward, at 6.5.
                Add(ds, "PrdSlabTrDet", "PrdSlabTrDetId", Id("PrdSlabTrDet"), "PrdSlabTrId", id, "Name", "Long", "FPrd", 91, "TPrd", 0,
                    "FAmt", 10000.01m, "TAmt", 0m, "Rate", 6.5m, "PrintOrder", 2, "TNo", tno);
                Assert.True(slabDB.post(ds, EntryEnum.New));
                return id;
            };
            string older = post(new DateTime(2026, 4, 1));
            string newer = post(new DateTime(2026, 6, 1));

            // A date between the two effective dates picks the older set; a date after both picks
            // the newer one.
            Assert.Equal(older, slabDB.getTopPrdSlabTrID(type, "2026-05-01"));
            Assert.Equal(newer, slabDB.getTopPrdSlabTrID(type, "2026-07-01"));
            // Dates 122 days apart fall past 90 and pick Long; dates 90 days apart stay in Short.
            Assert.Equal("Long", slabDB.getPeriodSlab(newer, "2026-04-01", "2026-08-01").Tables[0].Rows[0]["Name"]);
            Assert.Equal("Short", slabDB.getPeriodSlab(newer, "2026-04-01", "2026-06-30").Tables[0].Rows[0]["Name"]);
            // 10000 sits on Short's upper bound and still counts as Short; 250000 falls in Long's
            // open range.
            Assert.Equal(5m, Convert.ToDecimal(slabDB.getAmountSlab(newer, 10000m).Tables[0].Rows[0]["Rate"]));
            Assert.Equal(6.5m, Convert.ToDecimal(slabDB.getAmountSlab(newer, 250000m).Tables[0].Rows[0]["Rate"]));
            Assert.Equal(2, slabDB.getPrdSlabs(newer).Tables[0].Rows.Count);
            Exec("INSERT INTO AllMast (AllMastId, Name, R, T) VALUES ('" + type + "', 'Deposit interest', 0, 0)");
            // Newest effective date first.
            Assert.Equal(new[] { newer, older }, slabDB.getPrdSlabTrList("PrdSlabTypeId = '" + type + "'").Tables[0].Rows.Cast<DataRow>().Select(r => r["PrdSlabTrId"]));
        }

        [Fact]
        public void Job17_TaxActsAndHsnCodes()
        {
            TaxActDB taxActDB = new TaxActDB();
            TaxActDS ds = new TaxActDS();
            string id = Id("TaxAct"), name = Uniq("GST 18%");
            Add(ds, TaxActDS.TaxAct_TABLE, "TaxActId", id, "Name", name, "TaxCode", "8471", "GS", "G", "TNo", TranDB.getTranNo());
            // AddLog adds the LogMast row; reading it back shows the tax act's name as LogDesc.
            AddLog(ds, id, "TaxAct");
            Assert.True(taxActDB.post(ds, EntryEnum.New));
            Assert.Equal("8471", taxActDB.getTaxCodeByTaxActId(id));
            Assert.Single(taxActDB.getHSNCodeList().Tables[0].Select("TaxActId = '" + id + "'"));

            TaxActDS back = new TaxActDS();
            taxActDB.fillByID(back, id);
            Assert.Equal(name, back.Tables[TaxActDS.LogMast_TABLE].Rows[0]["LogDesc"]);
            // T = 1 disables the act. It leaves getTaxAcActList but stays in
            // getTaxAcActListByCondi.
            back.Tables[TaxActDS.TaxAct_TABLE].Rows[0]["T"] = 1;
            Assert.True(taxActDB.post(back, EntryEnum.Modify));
            Assert.Empty(taxActDB.getTaxAcActList("TaxActId = '" + id + "'").Tables[0].Rows);
            Assert.Single(taxActDB.getTaxAcActListByCondi("TaxActId = '" + id + "'").Tables[0].Rows);
        }

        [Fact]
        public void Job18_TdsNaturesPartyClassesAndSectionsListOnlyTheChoosableRows()
        {
            string entity = Id("TDSNEntity"), group = Id("TDSNature"), nature = Id("TDSNature");
            // Type 1 is the group row and type 2 the nature; only type 2 is returned for the
            // entity.
            Exec("INSERT INTO TDSNature (TDSNatureId, TDSNname, TDSNEntityId, Type, R, T) VALUES ('" + group + "', 'Payments', '" + entity + "', 1, 0, 0)");
            Exec("INSERT INTO TDSNature (TDSNatureId, TDSNname, TDSNEntityId, Type, R, T) VALUES ('" + nature + "', 'Contractors', '" + entity + "', 2, 0, 0)");
            DataTable natures = new TDSNatureDB().getByTDSNentityID(entity).Tables[0];
            Assert.Equal(nature, natures.Rows.Cast<DataRow>().Single()["TDSNatureID"]);

            string cls = Id("TDSPartyClass"), section = Id("TaxSection");
            Exec("INSERT INTO TDSPartyClass (TDSPartyClassId, ClassName, TDSPartyTypeCode, Type, R, T) VALUES ('" + cls + "', 'Company', 'C', 2, 0, 0)");
            // The section has R = 1, which keeps it out of the list, while the party class with R
            // = 0 shows.
            Exec("INSERT INTO TaxSection (TaxSectionId, SectionName, Type, R, T) VALUES ('" + section + "', '194C', 2, 1, 0)");
            Assert.Single(new TDSPartyClassDB().getTDSPartyClassList("TDSPartyClassId = '" + cls + "'").Tables[0].Rows);
            Assert.Empty(new TaxSectionDB().getTaxSectionList("TaxSectionId = '" + section + "'").Tables[0].Rows);

            string sub = Id("AcMast"), party = Id("PartyMast");
            Assert.False(new SubAccountDB().isTDSDeductedAccount(sub));
            // Both checks go by this VoTDS row: the sub account through AcSubId and the party
            // through PriPartyMastId, not PartyMastId.
            Exec("INSERT INTO VoTDS (VoTDSId, AcSubId, PartyMastId, PriPartyMastId, TdsCr, R, T) VALUES ('" + Id("VoTDS") + "', '" + sub + "', 'P', '" + party + "', 150, 0, 0)");
            Assert.True(new SubAccountDB().isTDSDeductedAccount(sub));
            Assert.True(new PartyDB().isTDSDeductedParty(party));
        }

        [Fact]
        public void Job19_OneDenominationRegisterPerLocationAndDay()
        {
            DenomiDB denomiDB = new DenomiDB();
            string loc = Id("Loc");
            // Each call builds a register for the same location and day with a new id.
            Func<DataSet> register = () =>
            {
                DataSet ds = Plain("Denomi", "DenomiId Dt:date OpCash:decimal ClCash:decimal");
                Add(ds, "Denomi", "DenomiId", Id("Denomi"), "Dt", new DateTime(2026, 5, 4), "OpCash", 1000m, "ClCash", 1500m, "TNo", TranDB.getTranNo());
                ds.Tables[0].Rows[0]["LocId"] = loc;
                return ds;
            };
            DataSet first = register();
            Assert.True(denomiDB.post(first, EntryEnum.New));
            // A second register for that location and day is refused. The reason is in the inner
            // exception's message.
            DALException dup = Assert.Throws<DALException>(() => denomiDB.post(register(), EntryEnum.New));
            Assert.Equal("DUPLICATE ENTRY", dup.InnerException.Message);

            string id = first.Tables[0].Rows[0]["DenomiId"].ToString();
            // Read back into the same Plain layout the register was posted from.
            DataSet back = Plain("Denomi", "DenomiId Dt:date OpCash:decimal ClCash:decimal");
            denomiDB.fillByID(back, id);
            back.Tables[0].Rows[0]["ClCash"] = 1600m;
            // Update raises closing cash from 1500 to 1600. The refused duplicate left no second
            // row, as the single list row shows.
            Assert.True(denomiDB.post(back, EntryEnum.Update));
            Assert.Equal(1600m, Convert.ToDecimal(denomiDB.getDenomination("2026-05-04", loc).Tables[0].Rows[0]["ClCash"]));
            Assert.Single(denomiDB.getDenominationList("LocId = '" + loc + "'").Tables[0].Rows);
        }
    }
}

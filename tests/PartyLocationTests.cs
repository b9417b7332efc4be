using System;
using System.Data;
using System.Linq;
using Common;
using Xunit;
using static DataAccess.Tests.StandIn;
using static DataAccess.Tests.MasterTests;

namespace DataAccess.Tests
{
    /// <summary>Parties, party heads, the temple masters, the company, locations and a user's locations (jobs 20-22, 33-36).</summary>
    [Collection("db")]
    public class PartyLocationTests
    {
        public PartyLocationTests(StandIn standIn)
        {
            StandIn.LogIn();
        }

        private static string AddParty(string partyNo, string name, int t, int isExpired)
        {
            string id = Unique("#P");
            Run("INSERT INTO PartyMast (PartyMastId, PartyNo, Pfix, VcNo, Name, T, IsExpired, OrgTypeId) VALUES ('" + id + "', '" + partyNo + "', 'P', 1, '" + name + "', " + t + ", " + isExpired + ", '#ORG1')");
            Run("INSERT INTO Address (AddressId, PartyMastId, AddCategoryId, Name, Add1, Post, PinCode, MobileNo) VALUES ('" + Unique("#A") + "', '" + id + "', '#PA', '" + name + "', 'Main Road', 'Thrissur', '680001', '9447000000')");
            return id;
        }

        [Fact]
        public void PartiesAreFoundByNumberOrNameWithTheirAddressAndStatus()
        {
            string no = Unique("M"), name = Unique("Ravi"), id = AddParty(no, name, 0, 0);
            string partyOrName;
            DataSet found = new PartyDB().getListByPartyNoOrName(no, "T = 0", out partyOrName);
            Assert.Equal("PARTYNO", partyOrName);
            Assert.Equal("Main Road", found.Tables[0].Rows[0]["Add1"]);
            found = new PartyDB().getListByPartyNoOrName(name.Substring(0, 8), "T = 0", out partyOrName);
            Assert.Equal("NAME", partyOrName);
            Assert.Equal(1, Count(found, "PartyMastId", id));
            new PartyDB().getListByPartyNoOrName("zz-none", "T = 0", out partyOrName);
            Assert.Equal(string.Empty, partyOrName);

            Assert.Equal(id, new PartyDB().getIdAndNameByPartyNoOrName(name).Tables[0].Rows[0]["PartyMastId"]);
            Assert.Equal(id, new PartyDB().getPartyMastIDByPartyNo(no));
            Assert.Equal("680001", new PartyDB().getPartyAddressByPartymastID(id).Tables[0].Rows[0]["PinCode"]);
            Assert.Equal(0, new PartyDB().getIsDisabled(id));

            string expired = AddParty(Unique("M"), Unique("Old"), 1, 1);
            Assert.Equal(1, new PartyDB().getIsExpired(expired));
            Assert.Equal(1, new PartyDB().getIsDisabled(expired));
            Assert.Equal(1, Convert.ToInt32(new PartyDB().getPartyActiveStatus(expired).Tables[0].Rows[0]["T"]));
            Assert.Empty(new PartyDB().getCustomerListByCondi("T = 0 AND PartyMastId = '" + expired + "'").Tables[0].Rows);

            // The customers of a parent account are the parties of its sub accounts.
            string head = Unique("#H");
            Run("INSERT INTO AcMast (AcMastId, Account, Name, Type, R, T) VALUES ('" + head + "', 'Members', 'Members', 2, 0, 0)");
            Run("INSERT INTO AcMast (AcMastId, Account, Name, Type, AcParentId, PartyMastId, R, T) VALUES ('" + Unique("#S") + "', '" + no + "', '" + name + "', 3, '" + head + "', '" + id + "', 0, 0)");
            Assert.Equal(id, ((DataRow)Assert.Single(new PartyDB().getCustomerListByParentID(head).Tables[0].Rows))["PartyMastId"]);
        }

        private static DataSet PartyHeads()
        {
            DataSet ds = new DataSet();
            new AcPartyHeadDB().fill(ds);
            return ds;
        }

        private static void AddPartyHead(DataSet ds, string prefix)
        {
            DataRow row = ds.Tables["AcPartyHead"].NewRow();
            row["AcPartyHeadId"] = Unique("#PH");
            row["AcPartyHdPfix"] = prefix;
            row["AcHeadId"] = "#SB";
            row["R"] = 0;
            row["T"] = 0;
            ds.Tables["AcPartyHead"].Rows.Add(row);
        }

        [Fact]
        public void PartyHeadPrefixesArePostedAndADuplicateRefusedEvenWhenDeleted()
        {
            string prefix = Unique("SB").Substring(0, 12);
            DataSet ds = PartyHeads();
            AddPartyHead(ds, prefix);
            new AcPartyHeadDB().post(ds, EntryEnum.New);
            Assert.Equal("#SB", new AcPartyHeadDB().getByAcPartyHdPropertyList(prefix).Tables[0].Rows[0]["AcHeadId"]);

            DataSet dup = PartyHeads();
            AddPartyHead(dup, prefix);
            Assert.Equal("DUPLICATE SEARCHPFIX", Assert.ThrowsAny<Exception>(() => new AcPartyHeadDB().post(dup, EntryEnum.New)).Message);

            Run("UPDATE AcPartyHead SET R = 5 WHERE AcPartyHdPfix = '" + prefix + "'");
            Assert.Empty(new AcPartyHeadDB().getByAcPartyHdPropertyList(prefix).Tables[0].Rows);
            dup = PartyHeads();
            AddPartyHead(dup, prefix);
            Assert.ThrowsAny<Exception>(() => new AcPartyHeadDB().post(dup, EntryEnum.New));
        }

        [Fact]
        public void TemplePartyTakesAFreshTNoWhenNewAndIsFoundByNumber()
        {
            TemplePartyMastDS ds = new TemplePartyMastDS();
            string id = new ControlDB().NewPrimaryId("PartyMastTemple"), no = Unique("T");
            DataRow row = NewRow(ds, TemplePartyMastDS.PartyMastTemple_TABLE, TemplePartyMastDS.PartyMastTempleId_FLD, id);
            row["TNo"] = DBNull.Value;
            row["PartyNo"] = no;
            row["Name"] = "Devotee";
            new TemplePartyMastDB().post(ds, EntryEnum.New);
            Assert.NotEqual(string.Empty, row["TNo"].ToString());

            Assert.Equal(id, new TemplePartyMastDB().getByPartyNo(no));
            Assert.Equal(1, Count(new TemplePartyMastDB().partyListByCondi("1 = 1"), "PartyMastTempleId", id));
            Assert.Equal(0, Count(new TemplePartyMastDB().partyListByCondi("1 = 0"), "PartyMastTempleId", id));
            TemplePartyMastDS back = new TemplePartyMastDS();
            new TemplePartyMastDB().fillByID(back, id);
            back.Tables[0].Rows[0]["Name"] = "Devotee Two";
            new TemplePartyMastDB().post(back, EntryEnum.Modify);

            string village = PostPlace(Unique("V"), PostPlace(Unique("T"), PostPlace(Unique("D"), PostPlace(Unique("S"), PostPlace(Unique("C"), "#ROOT")))));
            Run("INSERT INTO AddressTemple (AddressTempleId, PartyMastId, PlaceMastId) VALUES ('" + Unique("#AT") + "', '" + id + "', '" + village + "')");
            Assert.Equal(village, new TemplePartyMastDB().getPlaceByPartyId(id).Tables[0].Rows[0]["PlaceMastId"]);
            string god = Unique("#G");
            Run("INSERT INTO GodCategory (GodCategoryId, Name) VALUES ('" + god + "', 'Vishnu')");
            Assert.Equal(1, Count(new GodDB().getGodCategory(), "GodCategoryid", god));
        }

        [Fact]
        public void CompanyProfileIsEditedAndTheFinancialYearChanged()
        {
            CompanyDS ds = new CompanyDS();
            new CompanyDB().fillByID(ds, "#COMPANY");
            string name = Unique("Co-op Bank ");
            ds.Tables["Company"].Rows[0]["CompanyName"] = name;
            new CompanyDB().post(ds, EntryEnum.Modify);
            Assert.Equal(name, new CompanyDB().getCompanyInfo().Tables[0].Rows[0]["CompanyName"]);
            Assert.Equal("#LOC1", new CompanyDB().getActivePhID());
            Assert.Equal(new[] { "1.0", "1" }, new[] { new CompanyDB().getMajorVer("1=1"), new CompanyDB().getScriptVer("1=1") });
            Assert.Equal("000000000000", new CompanyDB().getSendTno());
            Assert.Equal("000000000000", new CompanyDB().getLastSendTNo(string.Empty));
            Assert.Single(new CompanyDB().getCompanyListByCondi("CompanyId = '#COMPANY'").Tables[0].Rows);
            new CompanyDB().updateSoftwareID("DA'1");
            string app, customer;
            new CompanyDB().setAppCustID(out app, out customer);
            Run("UPDATE Company SET SoftwareId = NULL");
            Assert.Equal("DA'1", app);

            Assert.True(new CompanyDB().post());
            Assert.True(new CompanyDB().post());
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM FinPeriod WHERE FinPeriodId = '#F2627'")));
            Assert.Equal(new DateTime(2026, 4, 1), DateTime.Parse(new LocDB().getYearStartDate("#SEC1")));
        }

        internal static string PostLocation(string brPfix, string acActId)
        {
            LocDS ds = new LocDS();
            string id = Unique("#L");
            DataRow row = NewRow(ds, "locSec", "locSecId", id);
            row["Name"] = "Branch " + brPfix;
            row["BrPfix"] = brPfix;
            row["AcActId"] = acActId;
            row["IsLoc"] = 1;
            row["IsSec"] = 0;
            row["IsExtention"] = 0;
            row["YearStartDt"] = new DateTime(2031, 4, 1);
            row["YearEndDt"] = new DateTime(2032, 3, 31);
            row["BookBeginDT"] = new DateTime(2031, 4, 1);
            row["EDT"] = DateTime.Now;
            DataRow nameK = ds.Tables["LocSecK"].Rows.Add(id + "K", id, string.Empty, "Branch K " + brPfix);
            nameK["R"] = 0;
            nameK["T"] = 0;
            new LocDB().post(ds, EntryEnum.New);
            return id;
        }

        [Fact]
        public void LocationsArePostedWithTheirFinancialYearAndLookedUp()
        {
            string pfix = Unique("B").Substring(0, 8), id = PostLocation(pfix, "#BRDIV");
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM FinPeriod WHERE FinPeriodId = '#F3132'")));
            PostLocation(Unique("B").Substring(0, 8), "#BRDIV");
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM FinPeriod WHERE FinPeriodId = '#F3132'")));

            Assert.Equal(pfix, new LocDB().getBrPfix(id));
            Assert.False(new LocDB().isHeadOffice(id));
            Assert.True(new LocDB().isHeadOffice("#LOC1"));
            DataTable locations = new LocDB().getLocationsList().Tables[0];
            Assert.Equal(new[] { "Head Office", "Branch K " + pfix }, new[] { "#LOC1", id }.Select(l => locations.Select("LocSecId = '" + l + "'")[0]["NameK"]));
            Assert.Equal("#LOC1", new LocDB().getHoLocID());
            Assert.Equal(pfix + "-Branch " + pfix, new LocDB().getLocations("LocSecId = '" + id + "'").Tables[0].Rows[0]["Name"]);
            Assert.Equal(new DateTime(2032, 3, 31), DateTime.Parse(new LocDB().getYearEndDate(id)));
            Assert.Equal(new DateTime(2031, 4, 1), DateTime.Parse(new LocDB().getBookBeginingDateByLocID(id)));

            LocDS ds = new LocDS();
            new LocDB().fillByID(ds, id);
            Assert.Equal(id, ds.Tables["LogMast"].Rows[0]["LogDesc"]);
            ds.Tables["locSec"].Rows[0]["Name"] = "Renamed";
            new LocDB().post(ds, EntryEnum.Modify);
            Assert.Equal("Renamed", new LocDB().getNameByID(id));
            ds.Tables["locSec"].Rows[0]["R"] = 2;
            new LocDB().post(ds, EntryEnum.Delete);
            Assert.Empty(new LocDB().getLocations("LocSecId = '" + id + "'").Tables[0].Rows);
        }

        [Fact]
        public void LocationKindsArePostedAndListed()
        {
            KindDS ds = new KindDS();
            string id = new ControlDB().NewPrimaryId("LocKind"), name = Unique("Extension Counter");
            DataRow row = NewRow(ds, "locKind", "locKindId", id);
            row["Name"] = name;
            row["Type"] = 2;
            new LocKindDB().post(ds, EntryEnum.New);
            Assert.NotEqual(string.Empty, new CompanyDB().getLastEntryDt()); // the active head's (#LOC1) last entry

            KindDS back = new KindDS();
            new LocKindDB().fillByID(back, id);
            Assert.Equal(name, back.Tables["LogMast"].Rows[0]["LogDesc"]);
            Assert.Equal(1, Count(new LocKindDB().getKindListByCondi("T = 0"), "locKindId", id));
            Assert.Equal(1, Count(new LocDB().getKind(), "lockindId", id));
            back.Tables["locKind"].Rows[0]["R"] = 2;
            new LocKindDB().post(back, EntryEnum.Delete);
            Assert.Empty(new LocKindDB().getentityproperty(id).Tables[0].Rows);
        }

        [Fact]
        public void UserLocationsComeFromTheUserOrFromTheHomeLocation()
        {
            string picked = Unique("#U"), byLocation = Unique("#U");
            Run("INSERT INTO AppUser (AppUserID, AppUserName, HomeLocId, IsSelectedEntry, IsSelectedView, IsAllLoc) VALUES ('" + picked + "', 'picked', '#LOC1', 1, 1, 0)");
            Run("INSERT INTO AppUser (AppUserID, AppUserName, HomeLocId, IsSelectedEntry, IsSelectedView, IsAllLoc) VALUES ('" + byLocation + "', 'byloc', '#LOC1', 0, 0, 1)");
            Run("INSERT INTO UserLS (UserLSId, AppUserId, LocSecId) VALUES ('" + Unique("#ULS") + "', '" + picked + "', '#SEC1')");
            Run("INSERT INTO UserLSView (UserLSViewId, AppUserId, LocSecId) VALUES ('" + Unique("#ULV") + "', '" + picked + "', '#LOC1')");
            Run("INSERT INTO LocRight (LocRightId, LocSecId, SecId) VALUES ('" + Unique("#LR") + "', '#LOC1', '#LOC1')");
            Run("INSERT INTO LocView (LocViewId, LocSecId, SecId) VALUES ('" + Unique("#LV") + "', '#LOC1', '#SEC1')");

            Assert.Empty(new LocDB().getEntryLocationsByUserID(picked, "#LOC1").Tables[0].Rows);
            Assert.Equal("#SEC1", new LocDB().getEntrySectionsByUserID(picked, "#LOC1").Tables[0].Rows[0]["EntrySecID"]);
            Assert.Equal(1, new LocDB().isEntryLocSecRight(picked, "#SEC1"));
            Assert.Equal(0, new LocDB().isEntryLocSecRight(picked, "#LOC1"));
            Assert.Equal("#LOC1", new LocDB().getViewLocationsByUserID(picked).Tables[0].Rows[0]["ViewLocID"]);

            Settings.userInfo.homeLocId = "#LOC1";
            Assert.Equal(1, Count(new LocDB().getEntryLocationsByUserID(byLocation), "EntryLocID", "#LOC1"));
            Assert.Equal(1, new LocDB().isEntryLocSecRight(byLocation, "#LOC1"));
            Assert.Equal(1, Count(new LocDB().getViewSectionsByUserID(byLocation), "ViewSecID", "#SEC1"));
            Assert.Equal(1, new UserDB().getIsAllLoc(byLocation));
            Assert.Equal(0, new UserDB().getIsSelectedView(byLocation));
            Assert.ThrowsAny<Exception>(() => new UserDB().getIsSelectedEntry(Unique("#NOUSER")));
        }

        [Fact]
        public void APartysShareAccountGivesItsMemberNumberAddressesAndHeads()
        {
            string partyNo = Unique("M"), id = AddParty(partyNo, Unique("Sita"), 0, 0);
            Run("UPDATE PartyMast SET ComAddressId = '#CA' WHERE PartyMastId = '" + id + "'");
            Run("INSERT INTO Address (AddressId, PartyMastId, AddCategoryId, Name, Add1, Post, PinCode) VALUES ('" + Unique("#A") + "', '" + id + "', '#CA', 'Sita', 'Office Lane', 'Kochi', '682001')");
            string head = AccountMasterTests.NewAccount(AccountMasterTests.Uniq("Shares"), 2, AccountMasterTests.NewAccount(AccountMasterTests.Uniq("Capital"), 1, "#ROOT"));
            SubAccountDS share = AccountMasterTests.SubAccount(head, AccountMasterTests.NewSeries("LS", "SH"), "Sita");
            share.Tables["AcMast"].Rows[0]["PartyMastId"] = id;
            share.Tables["AcMast"].Rows[0]["AcSuperId"] = "#ACMASSHARECAPITAL";
            Assert.True(new SubAccountDB().post(share, EntryEnum.New));
            string acId = share.Tables["AcMast"].Rows[0]["AcMastId"].ToString();

            // the share account's number becomes the party's member number, and the party is found by it; its surety gets the account
            string surety = Unique("#SU");
            Run("INSERT INTO Surity (SurityId, PartyMastId) VALUES ('" + surety + "', '" + id + "')");
            Assert.True(new PartyDB().updatePartyMemberNo(head));
            Assert.Equal(acId, Scalar("SELECT AcSubId FROM Surity WHERE SurityId = '" + surety + "'"));
            Assert.Equal("SH1", new SubAccountDB().getSubAccountProperties(acId).Tables[0].Rows[0]["MemberNo"]);
            Assert.Equal(partyNo, new PartyDB().getPartyNoByMemberNo(head, "SH1"));
            Assert.Equal(string.Empty, new PartyDB().getPartyNoByMemberNo(head, "SH2"));

            DataTable permanent = new PartyDB().getPermanentAddress("AcSub.AcMastId = '" + acId + "'").Tables[0];
            Assert.Equal(new object[] { "Main Road", 0m }, new[] { "Add1", "BAL" }.Select(c => permanent.Rows[0][c]).ToArray());
            Assert.Equal("Office Lane", new PartyDB().getCommunicationAddress("AcSub.AcMastId = '" + acId + "'").Tables[0].Rows[0]["Add1"]);
            DataRow heads = new PartyDB().getPartyHeadFeatureByID(id).Tables[0].Rows[0];
            Assert.Equal(new object[] { head, acId }, new[] { "AcHeadId", "AcSubId" }.Select(c => heads[c]).ToArray());
        }

        [Fact]
        public void TdsDeductedPartiesAndSelfHelpGroupCircles()
        {
            string deducted = Unique("#P"), primary = Unique("#P"), refunded = Unique("#P");
            Run("INSERT INTO VoTDS (VoTDSId, PartyMastId, PriPartyMastId, TdsCr) VALUES ('" + Unique("#T") + "', '" + deducted + "', '" + primary + "', 12.5)");
            Run("INSERT INTO VoTDS (VoTDSId, PartyMastId, TdsCr, TdsDr) VALUES ('" + Unique("#T") + "', '" + refunded + "', 0, 12.5)");
            Assert.True(new PartyDB().isTDSDeductedParty(deducted));
            Assert.True(new PartyDB().isTDSDeductedParty(primary));
            Assert.False(new PartyDB().isTDSDeductedParty(refunded));

            string centre = Unique("#C"), code = Unique("C"), animator = AccountMasterTests.NewAccount(AccountMasterTests.Uniq("Animator"), 2, "#ROOT");
            Run("INSERT INTO shgCentre (shgCentreId, Name) VALUES ('" + centre + "', 'Town centre')");
            Run("INSERT INTO ShgCircle (ShgCircleId, Code, shgCentreId, AnimatorAcSubId) VALUES ('" + Unique("#S") + "', '" + code + "', '" + centre + "', '" + animator + "')");
            Run("INSERT INTO ShgCircle (ShgCircleId, Code, shgCentreId, R) VALUES ('" + Unique("#S") + "', '" + code + "X', '" + centre + "', 2)");
            DataTable circles = new AllmastDB().getSHGCircles().Tables[0];
            Assert.Equal("Town centre", circles.Select("Code = '" + code + "'")[0]["Center"]);
            Assert.Empty(circles.Select("Code = '" + code + "X'"));
        }
    }
}

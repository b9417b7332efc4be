using System;
using System.Data;
using System.IO;
using System.Linq;
using Common;
using Common.Model;
using Xunit;

namespace DataAccess.Tests
{
    /// <summary>The accounting masters (jobs 5-19): accounts, groups, sub-accounts, numbering and the small masters.</summary>
    [Collection("db")]
    public class AccountMasterTests
    {
        private readonly DataBase db = new DataBase();

        /// <summary>
        /// Runs before every test because the login lives in static Settings and a test may switch
        /// to a branch login. Job06 does this and logs back in itself, but a failed assertion would
        /// skip that.
        /// </summary>
        public AccountMasterTests(StandIn standIn)
        {
            StandIn.LogIn();
        }

        /// <summary>
        /// Adds eight hex digits of a new GUID so names don't clash with rows from earlier runs,
        /// e.g. "Cash 1a2b3c4d". The first two letters stay the caller's, and NewAccount builds its
        /// prefix from them.
        /// </summary>
        internal static string Uniq(string name)
        {
            return name + " " + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        internal static string Id(string table)
        {
            return new ControlDB().NewPrimaryId(table);
        }

        /// <summary>Adds a row as the front end fills it: the given columns, the location, the user and live flags.</summary>
        internal static DataRow Add(DataSet ds, string table, params object[] values)
        {
            DataRow row = ds.Tables[table].NewRow();
            // SlNo is set before the row is added, so rows are numbered 1, 2, 3 in the order they
            // are added to that table.
            row["SlNo"] = ds.Tables[table].Rows.Count + 1;
            ds.Tables[table].Rows.Add(Set(row, values));
            return row;
        }

        /// <summary>Fills a row, such as the empty one that fillByID gives for a table without rows.</summary>
        internal static DataRow Set(DataRow row, params object[] values)
        {
            // The defaults are written first so that a name/value pair in values can override any
            // of them.
            row["LocId"] = Settings.locationInfo.locationID;
            row["uid"] = Settings.userInfo.userId;
            row["R"] = 0;
            row["T"] = 0;
            // values alternates column name and value, so an odd count throws on the last index. A
            // null value is stored as DBNull.
            for (int i = 0; i < values.Length; i += 2)
                row[(string)values[i]] = values[i + 1] ?? DBNull.Value;
            return row;
        }

        internal static void AddLog(DataSet ds, string factId, string factTable)
        {
            // Every post here carries one LogMast row, pointing back at the fact row's id and
            // table.
            Add(ds, "LogMast", "LogMastId", Id("LogMast"), "FactTableId", factId, "FactTblName", factTable);
        }

        /// <summary>Posts a new group or ledger through AccountDB and gives its id.</summary>
        internal static string NewAccount(string name, int type, string parentId, string superId = null)
        {
            AccountDS ds = new AccountDS();
            string id = Id("AcMast");
            // A group with no super account is its own super. Only a type 2 head gets HasSubAc 1.
            // Pfix is the first two letters upper-cased, e.g. "Cash 1a2b3c4d" gives "CA", so the
            // name needs at least two characters.
            Add(ds, "AcMast", "AcMastId", id, "Account", name, "Type", type, "AcParentId", parentId, "AcSuperId", superId ?? id,
                "AcActId", "#ACACTGENERAL", "DrCR", 1, "BalSheet", 1, "HasSubAc", type == 2 ? 1 : 0, "LinkSub", 0, "BillToBill", 0,
                "Pfix", name.Substring(0, 2).ToUpper(), "TNo", TranDB.getTranNo());
            // Both extra rows share the AcMast row's TNo. Job05 expects the AcHdExtra id to read
            // back as "AXHD_" plus the account id, so the "x" given here is not what is stored.
            Add(ds, "AcHdExtra", "AcHdExtraID", "x", "AcMastId", id, "TNo", ds.Tables["AcMast"].Rows[0]["TNo"]);
            Add(ds, "P20AcHdExtra", "P20AcHdExtraID", "x", "AcMastId", id, "TNo", ds.Tables["AcMast"].Rows[0]["TNo"]);
            AddLog(ds, id, "AcMast");
            Assert.True(new AccountDB().post(ds, EntryEnum.New));
            return id;
        }

        /// <summary>
        /// Converts any scalar to int, so it also reads single values such as PrintOrder, not only
        /// counts.
        /// </summary>
        private int Count(string sql)
        {
            using (IDbConnection cn = db.GetConnection())
                return Convert.ToInt32(db.ExecuteScalar(cn, CommandType.Text, sql));
        }

        [Fact]
        public void Job05_AccountHeadPostFillEditDeleteAndLookUps()
        {
            AccountDB accountDB = new AccountDB();
            string grp = NewAccount(Uniq("Assets"), 1, "#ROOT");
            string name = Uniq("Cash");
            string id = NewAccount(name, 2, grp, grp);

            AccountDS ds = new AccountDS();
            accountDB.fillByID(ds, id);
            Assert.Equal(name, ds.Tables["AcMast"].Rows[0]["Account"]);
            Assert.Equal("AXHD_" + id, ds.Tables["AcHdExtra"].Rows[0]["AcHdExtraID"]);
            // The post fills LogDesc with the account's name.
            Assert.Equal(name, ds.Tables["LogMast"].Rows[0]["LogDesc"]);
            Assert.Equal(name, accountDB.getAcNameByID(id));
            Assert.Equal(id, accountDB.getByAccount(name));
            Assert.True(accountDB.isHasSubAc(id));
            Assert.False(accountDB.isLinkSub(id));
            Assert.False(accountDB.isBillToBill(id));
            Assert.Equal(1, accountDB.balSheet(id));
            // the ancestry: the group, then #ROOT above it
            Assert.Equal(1, Count("SELECT COUNT(*) FROM AcList WHERE AcMastId = '" + id + "' AND AcParentId = '" + grp + "' AND SlNo = 1"));
            // In this list the AccountPfix column carries the full account name, unlike
            // populateSerial below.
            Assert.Single(accountDB.getAccountListByCondi("Account.AcMastId = '" + id + "'").Tables[0].Select("AccountPfix = '" + name + "'"));
            Assert.Single(accountDB.getByParetId(grp).Tables[0].Rows);

            // The top tree shows the group with a null parent, while getAcTree gives the stored
            // "#ROOT".
            Assert.Contains(accountDB.getAcTopTree().Tables[0].Rows.Cast<DataRow>(), r => r["AcMastId"].ToString() == grp && r["acparentid"] == DBNull.Value);
            Assert.Equal("#ROOT", accountDB.getAcTree().Tables[0].Select("AcMastId = '" + grp + "'")[0]["AcParentId"]);
            // "Cash ..." gives the prefix "CA".
            Assert.Single(accountDB.populateSerial().Tables[0].Select("AcMastId = '" + id + "' AND AccountPfix = 'CA'"));


            ds.Tables["AcMast"].Rows[0]["Account"] = name + " A/c";
            Assert.True(accountDB.post(ds, EntryEnum.Modify));
            Assert.Equal(name + " A/c", accountDB.getAcNameByID(id));

            // re-ordering writes the print order only when asked to insert
            DataSet order = new DataSet();
            // Fills an AcMast table into a plain DataSet, and postOrder writes PrintOrder from it.
            accountDB.getAcMastType(order, id);
            order.Tables["AcMast"].Rows[0]["PrintOrder"] = 7;
            Assert.True(accountDB.postOrder(order, EntryEnum.Insert));
            Assert.Equal(7, Count("SELECT PrintOrder FROM AcMast WHERE AcMastId = '" + id + "'"));

            ds = new AccountDS();
            accountDB.fillByID(ds, id);
            // R = 2 marks the row for deletion. After the delete, no ancestry row for the account
            // is left with R = 0.
            ds.Tables["AcMast"].Rows[0]["R"] = 2;
            Assert.True(accountDB.post(ds, EntryEnum.Delete));
            Assert.Equal(string.Empty, accountDB.getAcNameByID(id));
            Assert.Empty(accountDB.getByParetId(grp).Tables[0].Rows);
            Assert.Equal(0, Count("SELECT COUNT(*) FROM AcList WHERE AcMastId = '" + id + "' AND R = 0"));
        }

        /// <summary>Posts a numbering series with one configuration and gives its id.</summary>
        internal static string NewSeries(string genCode, string pfix, int entryType = 0, int chkDupli = 0, string prdType = "#NR", int enablePfix = 0)
        {
            NomastDS ds = new NomastDS();
            string id = Id("NoMast");
            Add(ds, "NoMast", "NoMastId", id, "Name", Uniq("Series"), "Abrv", "S" + id.Substring(id.Length - 3), "NoGenCode", genCode, "BrPrefixType", 0);
            Add(ds, "NoConfig", "NoConfigId", Id("NoConfig"), "NoMastId", id, "Dt", new DateTime(2026, 4, 1), "PrdTypeId", prdType, "Pfix", pfix,
                "Sfix", "", "NoEntryType", entryType, "ChkDupli", chkDupli, "EnablePfix", enablePfix);
            AddLog(ds, id, "NoMast");
            Assert.True(new NomastDB().post(ds, EntryEnum.New));
            return id;
        }

        /// <summary>A new sub-account under the head, numbered by the series unless a number is given.</summary>
        internal static SubAccountDS SubAccount(string headId, string series, string name, int vcno = 0, int entryType = 0, string pfix = null)
        {
            // The sub-account is returned unposted so callers can change columns first. With Vcno
            // 0 and entry type 0, the series gives the number, which the post writes to Account.
            SubAccountDS ds = new SubAccountDS();
            string id = Id("AcMast");
            // Name holds the person's name, and Account receives the number. SecId comes from the
            // login, and Job13 overrides it to test section-wise counting.
            Add(ds, "AcMast", "AcMastId", id, "Name", name, "Type", 3, "AcParentId", headId, "AcSuperId", headId, "NoMastId", series,
                "NoEntryType", entryType, "IsfromCenter", 0, "SecId", Settings.locationInfo.SecID, "Pfix", pfix, "Vcno", vcno, "Sfix", "",
                "TNo", TranDB.getTranNo());
            // The AcExtra id is "AX_" plus the account id.
            Add(ds, "AcExtra", "AcExtraId", "AX_" + id, "AcMastId", id);
            AddLog(ds, id, "AcMast");
            return ds;
        }

        [Fact]
        public void Job07and13_SubAccountsTakeTheNextNumberOfTheirSeries()
        {
            string grp = NewAccount(Uniq("Members"), 1, "#ROOT");
            string head = NewAccount(Uniq("Deposits"), 2, grp, grp);
            string series = NewSeries("LS", "SB");
            SubAccountDB subAccountDB = new SubAccountDB();
            string name = Uniq("Ravi");
            SubAccountDS first = SubAccount(head, series, name);
            // The series is new, so numbers start at 1 and follow the order of posting: "SB" plus
            // 1, then 2.
            Assert.True(subAccountDB.post(first, EntryEnum.New));
            SubAccountDS second = SubAccount(head, series, Uniq("Mini"));
            Assert.True(subAccountDB.post(second, EntryEnum.New));
            Assert.Equal("SB1", first.Tables["AcMast"].Rows[0]["Account"]);
            Assert.Equal("SB2", second.Tables["AcMast"].Rows[0]["Account"]);
            string id = first.Tables["AcMast"].Rows[0]["AcMastId"].ToString();

            SubAccountDS ds = new SubAccountDS();
            subAccountDB.fillByID(ds, id);
            // The post sets AcSubBaseId to the sub-account's own id.
            Assert.Equal(id, ds.Tables["AcExtra"].Rows[0]["AcSubBaseId"]);
            DataTable list = subAccountDB.getByAcParentID(head).Tables[0];
            Assert.Equal(2, list.Rows.Count);
            Assert.Equal(id, subAccountDB.getIdAcNameDSByAccountOrTypedText(head, null, "SB1", name, null).Tables[0].Rows[0]["AcMastId"]);
            string found;
            Assert.Single(subAccountDB.getListByAccountOrName(head, null, name, out found, 1).Tables[0].Rows);
            Assert.Equal(name, subAccountDB.getSubAccountProperties(id).Tables[0].Rows[0]["name"]);
            // The typed text "1" with the prefix "SB" finds SB1.
            Assert.Equal(id, subAccountDB.getAcsubidByTypedTextSP("1", null, "SB", head).Tables[0].Rows[0]["AcMastId"]);
        }

        [Fact]
        public void Job05_ActivitiesAndLinkedSubAccountLookUps()
        {
            string act = Id("AcAct"), branchAct = Id("AcAct"), superId = Id("AcMast");
            using (IDbConnection cn = db.GetConnection())
            {
                // Activities and the link are written with plain SQL. The link row reuses the
                // activity id, and "A" and "H" are literal ids.
                db.ExecuteNonQuery(cn, CommandType.Text, "INSERT INTO AcAct (AcActId, Name, AcSuperId, Type, R, T) VALUES ('" + act + "', 'Loans', '" + superId + "', 1, 0, 0)");
                db.ExecuteNonQuery(cn, CommandType.Text, "INSERT INTO AcAct (AcActId, Name, AcSuperId, Type, R, T) VALUES ('" + branchAct + "', 'Branch', NULL, 2, 0, 0)");
                db.ExecuteNonQuery(cn, CommandType.Text, "INSERT INTO AcLinkHasSub (AcLinkHasSubId, AcMastId, AcHeadId, AllowClosedAc, R, T) VALUES ('" + act + "', 'A', 'H', 1, 0, 0)");
            }
            AcActDB acActDB = new AcActDB();
            Assert.Single(acActDB.getAcActNameList().Tables[0].Select("acactid = '" + act + "'"));
            Assert.Single(acActDB.getBySuperId(superId).Tables[0].Select("acactid = '" + act + "'"));
            Assert.Single(acActDB.getHoBranchAct().Tables[0].Select("AcActId = '" + branchAct + "'"));
            // Only the type 2 activity is listed as head-office/branch. The type 1 activity is
            // not.
            Assert.Empty(acActDB.getHoBranchAct().Tables[0].Select("AcActId = '" + act + "'"));
            Assert.Equal(1, new AcLinkHasSubDB().getAllowClosedAc("A", "H"));
        }

        [Fact]
        public void Job06_GroupEditCascadesToItsSubGroupsAndMovesTheAncestry()
        {
            AccountGroupDB groupDB = new AccountGroupDB();
            string top = NewAccount(Uniq("Liabilities"), 1, "#ROOT");
            string other = NewAccount(Uniq("Capital"), 1, "#ROOT");
            // mid sits under top with top as its super, and the ledger sits under mid with top as
            // its super.
            string mid = NewAccount(Uniq("Loans"), 1, top, top);
            string ledger = NewAccount(Uniq("Bank loan"), 2, mid, top);

            AccountGroupDS ds = new AccountGroupDS();
            groupDB.fillByID(ds, mid);
            Assert.Equal(top, groupDB.getParentById(mid));
            DataRow row = ds.Tables["AcMast"].Rows[0];
            // One edit changes BalSheet and moves the group under another parent. Both changes
            // must reach the ledger below it.
            row["BalSheet"] = 2;
            row["AcParentId"] = other;
            HeadOfficeTests.LogInAsBranch(); // what the edit changes below the group goes to the head office too
            Assert.True(groupDB.post(ds, EntryEnum.Modified));
            StandIn.LogIn();
            DataSet queued = new DataSet();
            // Takes the newest AcMast packet queued for the head office. It relies on nothing else
            // queuing one in between, which the shared "db" collection ensures by keeping these
            // tests from running in parallel.
            using (IDbConnection cn = db.GetConnection())
                queued.ReadXml(new MemoryStream((byte[])db.ExecuteScalar(cn, CommandType.Text, "SELECT TOP 1 ByteData FROM DataForHO WHERE FactTable = 'AcMast' ORDER BY SeqNo DESC")), XmlReadMode.ReadSchema);
            Assert.Equal(2, Convert.ToInt32(queued.Tables["AcMast"].Select("AcMastId = '" + ledger + "'")[0]["BalSheet"]));

            Assert.Equal(2, new AccountDB().balSheet(ledger));
            Assert.Equal(other, groupDB.getParentById(mid));
            // the ledger under the moved group now has the new grandparent, not the old one
            Assert.Equal(1, Count("SELECT COUNT(*) FROM AcList WHERE AcMastId = '" + ledger + "' AND AcParentId = '" + other + "'"));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM AcList WHERE AcMastId = '" + ledger + "' AND AcParentId = '" + top + "'"));
            // Below mid only the ledger is listed, and getGroupList below leaves the ledger out.
            Assert.Equal(new[] { ledger }, ToIds(groupDB.getChildGroupTreeList(mid, new DataBase(), null, "1=1")));
            Assert.Single(groupDB.getGroupListByCondi("AccountGrp.AcMastId = '" + mid + "'").Tables[0].Rows);
            Assert.Equal(new[] { mid }, groupDB.getGroupList().Tables[0].Select("acmastid IN ('" + mid + "', '" + ledger + "')").Select(r => r[0]));
            Assert.Contains(groupDB.getAcSuperList().Tables[0].Rows.Cast<DataRow>(), r => r["AcSuperID"].ToString() == top);
        }

        private static string[] ToIds(DataSet ds)
        {
            return ds.Tables[0].Rows.Cast<DataRow>().Select(r => r[0].ToString()).ToArray();
        }

        [Fact]
        public void Job12_SeriesAndMasksPostFillEditAndList()
        {
            NomastDB nomastDB = new NomastDB();
            NoMaskDB noMaskDB = new NoMaskDB();
            NoMaskDS mask = new NoMaskDS();
            string maskId = Id("NoMask");
            // Width 5 with the "0" pad character is what makes the first number under this mask
            // read "FD00001" below.
            Add(mask, "NoMask", "NoMaskId", maskId, "Name", Uniq("Mask"), "NoGenCode", "LS", "NoWidth", 5, "TNo", TranDB.getTranNo());
            Add(mask, "NoMaskDet", "NoMaskDetId", Id("NoMaskDet"), "NoMaskId", maskId, "NoElementType", 4, "NoElementOrd", 1, "ElementWidth", 0, "PrefixChar", "");
            Add(mask, "NoMaskDet", "NoMaskDetId", Id("NoMaskDet"), "NoMaskId", maskId, "NoElementType", 5, "NoElementOrd", 2, "ElementWidth", 5, "PrefixChar", "0");
            AddLog(mask, maskId, "NoMask");
            Assert.True(noMaskDB.post(mask, EntryEnum.New));
            Assert.Equal(5, nomastDB.getNoWidthByNoMaskID(maskId));
            Assert.Equal(5, nomastDB.getNoMaskList().Tables[0].Select("NoMaskId = '" + maskId + "'")[0]["NoWidth"]);
            Assert.Single(noMaskDB.getNoMaskList().Tables[0].Select("NoMaskId = '" + maskId + "'"));

            string series = NewSeries("LS", "FD");
            NomastDS ds = new NomastDS();
            nomastDB.fillByID(ds, series);
            // One NoConfig row, from NewSeries.
            Assert.Single(ds.Tables["NoConfig"].Rows);
            string name = Uniq("Fixed deposits");
            ds.Tables["NoMast"].Rows[0]["Name"] = name;
            ds.Tables["NoMast"].Rows[0]["NoMastType"] = 3;
            // fillByID leaves an empty NoMastMask row when the series has none, and Set fills it
            // in place.
            Set(ds.Tables["NoMastMask"].Rows[0], "NoMastMaskId", Id("NoMastMask"), "NoMaskId", maskId, "SlNo", 1);
            Assert.True(nomastDB.post(ds, EntryEnum.Modify));
            Assert.Equal(series, nomastDB.getByName(name));
            Assert.Equal("LS", nomastDB.getNoGenCode(series));
            // Gives NoMastType 3, set above, a code row before the series is listed. IF NOT EXISTS
            // keeps reruns from adding a second one.
            using (IDbConnection cn = db.GetConnection())
                db.ExecuteNonQuery(cn, CommandType.Text, "IF NOT EXISTS (SELECT * FROM PLCodeMast WHERE PLEntityId = '#NOMASTTYPE' AND IntCode = 3) "
                    + "INSERT INTO PLCodeMast (PLCodeMastId, PLCodeName, PLEntityId, IntCode, Type, R, T) VALUES ('" + Id("PLCodeMast") + "', 'Deposit', '#NOMASTTYPE', 3, 2, 0, 0)");
            Assert.Single(nomastDB.getNoMastListByCondi("NoMast.NoMastId = '" + series + "'").Tables[0].Rows);
            // NewSeries posts BrPrefixType 0.
            Assert.Equal(0, nomastDB.getBrPrefixTypeByNoMastId(series));
            Assert.Single(nomastDB.getNoMastList(0).Tables[0].Select("nomastid = '" + series + "'"));
            Assert.Equal(maskId, noMaskDB.getNoMaskIDByNoMastID(series));
            Assert.Equal(series, noMaskDB.NoMaskDependency(maskId).Tables[0].Rows[0]["NoMastId"]);
            Assert.Equal(2, noMaskDB.GetNoMaskDetByNoMaskID(maskId).Tables[0].Rows.Count);

            // the series' own mask lays out its sub-account numbers
            string head = NewAccount(Uniq("Deposits"), 2, NewAccount(Uniq("Members"), 1, "#ROOT"));
            SubAccountDS sub = SubAccount(head, series, Uniq("Asha"));
            Assert.True(new SubAccountDB().post(sub, EntryEnum.New));
            Assert.Equal("FD00001", sub.Tables["AcMast"].Rows[0]["Account"]);
        }

        /// <summary>A document or master row with the columns that the numbering methods read and write.</summary>
        private static DataRow Doc(string series, int entryType, object vcno, string pfix = "", string sfix = "")
        {
            DataTable t = new DataTable("Doc");
            // These columns are untyped, while NoEntryType, Vcno and Dt are typed. The values in
            // Rows.Add must follow this column order, and Pzero and No start null.
            foreach (string c in "LocId SecId NoMastId Pfix Sfix Pzero No".Split(' '))
                t.Columns.Add(c);
            t.Columns.Add("NoEntryType", typeof(int));
            t.Columns.Add("Vcno", typeof(int));
            t.Columns.Add("Dt", typeof(DateTime));
            return t.Rows.Add("#LOC1", "#SEC1", series, pfix, sfix, null, null, entryType, vcno, new DateTime(2026, 5, 1));
        }

        [Fact]
        public void Job13_NumberingRulesAndRefusals()
        {
            NomastDB nomastDB = new NomastDB();
            SubAccountDB subAccountDB = new SubAccountDB();
            string head = NewAccount(Uniq("Loans"), 2, NewAccount(Uniq("Assets"), 1, "#ROOT"));

            // an additional sequence keeps a counter per prefix
            string bySq = NewSeries("LS", "", enablePfix: 1);
            // ToArray runs the posts in order A, B, A. The prefix A keeps its own counter, so the
            // second A gets 2.
            string[] numbers = new[] { "A", "B", "A" }.Select(p =>
            {
                SubAccountDS ds = SubAccount(head, bySq, Uniq("Loanee"), pfix: p);
                subAccountDB.post(ds, EntryEnum.New);
                return ds.Tables["AcMast"].Rows[0]["Account"].ToString();
            }).ToArray();
            Assert.Equal(new[] { "A1", "B1", "A2" }, numbers);

            // a section-wise series counts each section on its own
            string bySec = NewSeries("S", "L");
            SubAccountDS one = SubAccount(head, bySec, Uniq("One"));
            subAccountDB.post(one, EntryEnum.New);
            SubAccountDS other = SubAccount(head, bySec, Uniq("Other"));
            // Changed after SubAccount took SecId from the login, so this row counts under another
            // section.
            other.Tables["AcMast"].Rows[0]["SecId"] = "#SEC2";
            subAccountDB.post(other, EntryEnum.New);
            Assert.Equal("L1", one.Tables["AcMast"].Rows[0]["Account"]);
            Assert.Equal("L1", other.Tables["AcMast"].Rows[0]["Account"]);

            // a manual number is taken as given
            SubAccountDS manual = SubAccount(head, bySec, Uniq("Manual"), vcno: 77, entryType: 1, pfix: "M");
            // With entry type 1 the given prefix and Vcno are used, and the series' own "L" is
            // ignored.
            subAccountDB.post(manual, EntryEnum.New);
            Assert.Equal("M77", manual.Tables["AcMast"].Rows[0]["Account"]);

            // a manual number already used in a series with the duplicate check is refused
            string checkedSeries = NewSeries("LS", "C", entryType: 1, chkDupli: 1);
            // The series is manual with ChkDupli 1, so a second C5 is refused while C6 passes.
            SubAccountDS first = SubAccount(head, checkedSeries, Uniq("First"), vcno: 5, entryType: 1, pfix: "C");
            subAccountDB.post(first, EntryEnum.New);
            DataRow again = SubAccount(head, checkedSeries, Uniq("Again"), vcno: 5, entryType: 1, pfix: "C").Tables["AcMast"].Rows[0];
            // The validator reads the number and date from the columns named in its arguments, so
            // they are filled by hand on this unposted row.
            again["Account"] = "C5";
            again["AcOpenDt"] = new DateTime(2026, 5, 1);
            using (IDbConnection cn = db.GetConnection())
            {
                // The checks run inside a transaction that is rolled back, so nothing they do
                // stays.
                IDbTransaction tran = cn.BeginTransaction();
                Assert.False(nomastDB.validateDuplicateTransactionManualNumber(again, again.Table, "Account", "AcOpenDt", tran, db));
                again["Account"] = "C6";
                Assert.True(nomastDB.validateDuplicateTransactionManualNumber(again, again.Table, "Account", "AcOpenDt", tran, db));
                // an account keeps its own number when edited; another account under the head may not take it
                DataRow m77 = manual.Tables["AcMast"].Rows[0], copy = SubAccount(head, bySec, Uniq("Copy"), vcno: 77, entryType: 1, pfix: "M").Tables["AcMast"].Rows[0];
                copy["Account"] = "M77";
                // Under Modify an account keeps its own number, but another row with that number
                // is refused.
                Assert.True(nomastDB.validateDuplicateAccountNumber(m77, EntryEnum.Modify, tran, db));
                Assert.False(nomastDB.validateDuplicateAccountNumber(copy, EntryEnum.Modify, tran, db));
                tran.Rollback();
            }

            // documents: the series' next number, the number as entered, and the next number whatever the entry type;
            // other masters: the next number, or as entered (1 when none is given)
            string bills = NewSeries("LS", "INV"), orgs = NewSeries("LS", "OR");
            // The expected numbers are: auto INV1; typed M + 9 + "/A" = "M9/A"; forced INV2, with
            // its Vcno rewritten to 2 even though 9 was typed; org OR1; orgTyped X1, because a
            // null Vcno counts as 1.
            DataRow auto = Doc(bills, 0, 0), typed = Doc(bills, 1, 9, "M", "/A"), forced = Doc(bills, 1, 9, "M"), org = Doc(orgs, 0, 0), orgTyped = Doc(orgs, 1, null, "X");
            // party numbers: a district-and-taluk series counts each taluk on its own;
            // reference numbers of a series with branch prefixes start with the location's and section's
            string parties = NewSeries("DT", ""), members = NewSeries("LS", "PA"), refs = NewSeries("LS", "RF"), payOrgs = NewSeries("LS", "PO");
            Number[] nos = new Number[6];
            using (IDbConnection cn = db.GetConnection())
            {
                // Run before BeginTransaction, since this call takes no transaction.
                db.ExecuteNonQuery(cn, CommandType.Text, "UPDATE NoMast SET BrPrefixType = 1 WHERE NoMastId = '" + refs + "'");
                IDbTransaction tran = cn.BeginTransaction();
                nomastDB.createNewTransactionNumber(auto, "No", "Dt", tran, db);
                nomastDB.createNewTransactionNumber(typed, "No", "Dt", tran, db);
                nomastDB.createNewTransactionAutoNumberOnly(forced, bills, "No", "Dt", tran, db);
                nomastDB.createNewCommonAccountNumber(org, tran, db, "No", null);
                nomastDB.createNewCommonAccountNumber(orgTyped, tran, db, "No", null);
                // A district-and-taluk series prefixes the two codes. TVM/NDD counts 1 and 2, and
                // TVM/KTM starts again at 1.
                nos[0] = nomastDB.newPartyNo(parties, "#LOC1", "#SEC1", "D1", "T1", "HO", "HO", "TVM", "NDD", tran, db);
                nos[1] = nomastDB.newPartyNo(parties, "#LOC1", "#SEC1", "D1", "T1", "HO", "HO", "TVM", "NDD", tran, db);
                nos[2] = nomastDB.newPartyNo(parties, "#LOC1", "#SEC1", "D1", "T2", "HO", "HO", "TVM", "KTM", tran, db);
                nos[3] = nomastDB.newPartyNo(members, "#LOC1", "#SEC1", null, null, "HO", "HO", "", "", tran, db);
                // With BrPrefixType 1 the location and section codes come first: "HO" + "HO" +
                // "RF1".
                nos[4] = nomastDB.newRefNo(refs, "#LOC1", "#SEC1", "HO", "HO", new DateTime(2026, 5, 1), tran, db);
                nos[5] = nomastDB.newPayOrgNo(payOrgs, "#LOC1", "#SEC1", "HO", "HO", tran, db);
                // Committed, unlike the validation transaction above, so these numbers are used
                // up.
                tran.Commit();
            }
            Assert.Equal(new object[] { "INV1", "M9/A", "INV2", "OR1", "X1" }, new[] { auto, typed, forced, org, orgTyped }.Select(r => r["No"]).ToArray());
            Assert.Equal(2, forced["Vcno"]);
            Assert.Equal(new[] { "TVMNDD1", "TVMNDD2", "TVMKTM1", "PA1", "HOHORF1", "PO1" }, nos.Select(n => n.no).ToArray());
            // an id from the series: the customer, the series' abbreviation and the prefixed number
            string ids = NewSeries("LS", "ID");
            Assert.Equal("_" + nomastDB.getNoPfixByID(ids) + "^HOHOID1", nomastDB.newId(ids, "#LOC1", "#SEC1", "HO", "HO"));

            // an unknown series, and a series without a configuration
            DALException invalid = Assert.Throws<DALException>(() => nomastDB.getNoConfig("#NOSUCH", new DateTime(2026, 5, 1), "#LOC1", "#SEC1"));
            // An unknown series throws instead of returning an empty configuration.
            Assert.Contains("Invalid NoId", invalid.Message);
            string noConfig = Id("NoMast");
            NomastDS empty = new NomastDS();
            Add(empty, "NoMast", "NoMastId", noConfig, "Name", Uniq("Empty"), "NoGenCode", "LS");
            AddLog(empty, noConfig, "NoMast");
            // This series is posted with no NoConfig row, and the result is not checked.
            nomastDB.post(empty, EntryEnum.New);
            // With no configuration no number can be made, so the post throws and the reason sits
            // in the inner exception.
            DALException noNumber = Assert.Throws<DALException>(() => subAccountDB.post(SubAccount(head, noConfig, Uniq("None")), EntryEnum.New));
            Assert.Equal("Invalid Number (Number is Empty)", noNumber.InnerException.Message);
        }

        [Fact]
        public void SubAccountOfAPartyShowsThePartysParticularsAndOthersThoseEnteredWithIt()
        {
            string head = NewAccount(Uniq("Deposits"), 2, NewAccount(Uniq("Members"), 1, "#ROOT"));
            string series = NewSeries("LS", "PD"), party = Id("PartyMast"), address = Id("Address");
            using (IDbConnection cn = db.GetConnection())
            {
                // Party, address and two second-language rows (KN and HI) are written with plain
                // SQL.
                db.ExecuteNonQuery(cn, CommandType.Text, "INSERT INTO PartyMast (PartyMastId, PartyNo, Name, PanNo) VALUES ('" + party + "', 'P-" + party + "', 'Ravi', 'ABCDE1234F')");
                db.ExecuteNonQuery(cn, CommandType.Text, "INSERT INTO Address (AddressId, PartyMastId, AddCategoryId, Add1, MobileCode, MobileNo, FaxNo) VALUES ('" + address
                    + "', '" + party + "', '#PA', 'Party Road', '+91', '9447000001', '0487-2000')");
                foreach (string lang in new[] { "KN", "HI" })
                    db.ExecuteNonQuery(cn, CommandType.Text, "INSERT INTO AddressK (AddressKId, AddressId, PartyMastId, Lang, NameK, Add1K) VALUES ('" + Id("AddressK") + "', '" + address
                        + "', '" + party + "', '" + lang + "', 'Ravi " + lang + "', 'Road " + lang + "')");
            }
            SubAccountDB subAccountDB = new SubAccountDB();
            SubAccountDS ofParty = SubAccount(head, series, "Ravi");
            ofParty.Tables["AcMast"].Rows[0]["PartyMastId"] = party;
            // Add1 "Old Road" is entered with the account. The properties below show the party's
            // "Party Road" instead, but keep the "Ward 4" entered here.
            Set(ofParty.Tables["AcExtra"].Rows[0], "AcExtraId", ofParty.Tables["AcExtra"].Rows[0]["AcExtraId"], "AcMastId", ofParty.Tables["AcMast"].Rows[0]["AcMastId"],
                "Add1", "Old Road", "Add2", "Ward 4", "GSTNO", "32ABCDE1234F1Z5", "AddProofType", "Passport");
            Assert.True(subAccountDB.post(ofParty, EntryEnum.New));
            SubAccountDS own = SubAccount(head, series, "Mini");
            Set(own.Tables["AcExtra"].Rows[0], "AcExtraId", own.Tables["AcExtra"].Rows[0]["AcExtraId"], "AcMastId", own.Tables["AcMast"].Rows[0]["AcMastId"],
                "Add1", "Own Road", "TinNo", "TIN-9");
            Assert.True(subAccountDB.post(own, EntryEnum.New));

            // Rows are ordered by Vcno, so the party's account, posted first, is row 0.
            DataRow p = subAccountDB.getSubAccountProperties(ofParty.Tables["AcMast"].Rows[0]["AcMastId"].ToString()).Tables[0].Rows[0];
            Assert.Equal(new object[] { "Party Road", "Ward 4", "P-" + party, "ABCDE1234F" }, new[] { "add1", "add2", "PartyNo", "panno" }.Select(c => p[c]).ToArray());
            DataTable detail = subAccountDB.getByAcParentIDDetail(head, "1=1", "ORDER BY AcSub.Vcno").Tables[0];
            // For the party's account TAXNO shows the GSTNO entered with it, and for the other
            // account the TinNo.
            Assert.Equal(new object[] { "Party Road", "+91", "0487-2000", "32ABCDE1234F1Z5" }, new[] { "ADD1", "MOBILECODE", "FAXNO", "TAXNO" }.Select(c => detail.Rows[0][c]).ToArray());
            Assert.Equal(new object[] { "Own Road", DBNull.Value, "TIN-9" }, new[] { "ADD1", "FAXNO", "TAXNO" }.Select(c => detail.Rows[1][c]).ToArray());
            // the second-language particulars: the party's in the language asked for, else the account's own name
            using (IDbConnection cn = db.GetConnection())
                db.ExecuteNonQuery(cn, CommandType.Text, "INSERT INTO AcMastK (AcMastKId, AcMastId, Lang, NameK) VALUES ('" + Id("AcMastK") + "', '"
                    + own.Tables["AcMast"].Rows[0]["AcMastId"] + "', 'KN', 'Mini KN')");
            // Settings is static, so the language is reset in finally for later tests.
            Settings.generalSetting.lang = "KN";
            try
            {
                DataTable all = subAccountDB.getSubAcBalStatus("AcSubAll.AcParentId = '" + head + "'", "2026-04-30", "#ALL", null).Tables[0];
                Assert.Equal(new object[] { "Passport", DBNull.Value }, all.Rows.Cast<DataRow>().Select(r => r["AddProofType"]).ToArray());
                // The party's name and address come from its KN row, and the HI row is ignored.
                // The other account takes its name from AcMastK and has no address.
                Assert.Equal(new object[] { "Ravi KN", "Road KN", "Mini KN", DBNull.Value }, all.Rows.Cast<DataRow>().SelectMany(r => new[] { r["NameK"], r["Add1K"] }).ToArray());
            }
            finally
            {
                Settings.generalSetting.lang = string.Empty;
            }
        }

        [Fact]
        public void PeriodSlabsAreListedWithTheNameOfTheirSubTypeUntilDeleted()
        {
            string subType = Id("AllMast");
            using (IDbConnection cn = db.GetConnection())
                db.ExecuteNonQuery(cn, CommandType.Text, "INSERT INTO AllMast (AllMastId, Name, R, T) VALUES ('" + subType + "', 'Senior citizen', 0, 0)");
            PrdSlabTrDB slabDB = new PrdSlabTrDB();
            PrdSlabTrDS ds = new PrdSlabTrDS();
            string id = Id("PrdSlabTr"), tno = TranDB.getTranNo();
            Add(ds, "PrdSlabTr", "PrdSlabTrId", id, "Name", Uniq("Provisions"), "Dt", new DateTime(2026, 4, 1), "PrdSlabTypeId", Id("SlabType"), "TNo", tno);
            // Only the first slab row has a sub-type, so only it gets a PrdSlSubTypeName.
            Add(ds, "PrdSlabTrDet", "PrdSlabTrDetId", Id("PrdSlabTrDet"), "PrdSlabTrId", id, "Name", "Sub-standard", "PrdSlSubType", subType,
                "Provision1", 10m, "Provision2", 15m, "PrintOrder", 1, "TNo", tno);
            Add(ds, "PrdSlabTrDet", "PrdSlabTrDetId", Id("PrdSlabTrDet"), "PrdSlabTrId", id, "Name", "Doubtful", "Provision1", 25m, "PrintOrder", 2, "TNo", tno);
            Assert.True(slabDB.post(ds, EntryEnum.New));
            DataTable list = slabDB.getPrdSlabTrDetListBycondi("PrdSlabTr.PrdSlabTrId = '" + id + "'").Tables[0];
            // false sorts before true, so Sub-standard comes first whatever order the list
            // returns.
            Assert.Equal(new object[] { "Senior citizen", DBNull.Value }, list.Rows.Cast<DataRow>().OrderBy(r => r["Name"].ToString() == "Doubtful").Select(r => r["PrdSlSubTypeName"]).ToArray());
            Assert.Equal(10m, Convert.ToDecimal(list.Select("Name = 'Sub-standard'")[0]["Provision1"]));

            PrdSlabTrDS back = new PrdSlabTrDS();
            slabDB.fillByID(back, id);
            // R = 2 marks the slab for deletion, after which its rows are no longer listed.
            back.Tables["PrdSlabTr"].Rows[0]["R"] = 2;
            Assert.True(slabDB.post(back, EntryEnum.Delete));
            Assert.Empty(slabDB.getPrdSlabTrDetListBycondi("PrdSlabTr.PrdSlabTrId = '" + id + "'").Tables[0].Rows);
        }
    }
}

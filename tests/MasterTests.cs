using System;
using System.Data;
using System.Linq;
using Common;
using Xunit;
using static DataAccess.Tests.StandIn;

namespace DataAccess.Tests
{
    /// <summary>Generic masters, bill types, pick-list codes, places, PIN codes, IFSC codes, vehicles, words and comments (jobs 23-32).</summary>
    [Collection("db")]
    public class MasterTests
    {
        /// <summary>
        /// The fixture is shared by the "db" collection. Logging in here fills
        /// Settings.locationInfo and Settings.userInfo, which NewRow reads for every row it builds.
        /// </summary>
        public MasterTests(StandIn standIn)
        {
            StandIn.LogIn();
        }

        /// <summary>
        /// Makes names and ids unique per run so tests on one shared database do not trip each
        /// other's duplicate checks.
        /// </summary>
        internal static string Unique(string prefix)
        {
            // The prefix is followed by the first 10 hex digits of a GUID, so "Grp" gives a
            // 13-character value such as "Grp3f2a9c01bd". The digits are lower case.
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        /// <summary>A new row of a master as the front end fills it: id, location, user, live, and a TNo.</summary>
        internal static DataRow NewRow(DataSet ds, string table, string idField, string id)
        {
            // Every master starts live, with R = 0 and T = 0, and gets a fresh TNo. Callers that
            // must post without a TNo clear it after this call.
            DataRow row = ds.Tables[table].NewRow();
            row[idField] = id;
            row["LocId"] = Settings.locationInfo.locationID;
            row["uid"] = Settings.userInfo.userId;
            row["R"] = 0;
            row["T"] = 0;
            row["TNo"] = TranDB.getTranNo();
            ds.Tables[table].Rows.Add(row);
            // Only datasets that carry a LogMast table get a log row. It shares the master's id as
            // both LogMastId and FactTableId, and names the table in upper case.
            if (ds.Tables.Contains(LogMast.TABLE))
            {
                DataRow log = ds.Tables[LogMast.TABLE].NewRow();
                log["LogMastId"] = id;
                log["FactTableId"] = id;
                log["FactTblName"] = table.ToUpper();
                log["LocId"] = row["LocId"];
                log["R"] = 0;
                log["T"] = 0;
                log["TNo"] = row["TNo"];
                ds.Tables[LogMast.TABLE].Rows.Add(log);
            }
            return row;
        }

        /// <summary>
        /// Writes rows straight into tables that the tests have no post method for. The connection
        /// is disposed after the one statement.
        /// </summary>
        internal static void Run(string sql)
        {
            DataBase db = new DataBase();
            using (IDbConnection cn = db.GetConnection())
                db.ExecuteNonQuery(cn, CommandType.Text, sql);
        }

        /// <summary>
        /// Looks only at the first table. Equals compares boxed values, so the value's type must
        /// match the column's type exactly. An empty table gives 0.
        /// </summary>
        internal static int Count(DataSet ds, string column, object value)
        {
            int n = 0;
            foreach (DataRow row in ds.Tables[0].Rows)
                if (Equals(row[column], value))
                    n++;
            return n;
        }

        /// <summary>
        /// Type 1 is a group and goes through AllmastGroupDB. Any other type is posted as a plain
        /// master through AllmastDB.
        /// </summary>
        private static string PostAllMast(string name, string entityId, string parentId, int type, EntryEnum entry)
        {
            AllmastDS ds = new AllmastDS();
            string id = new ControlDB().NewPrimaryId("AllMast");
            DataRow row = NewRow(ds, "Allmast", "AllMastId", id);
            row["Name"] = name;
            row["EntityId"] = entityId;
            row["AllParentId"] = parentId;
            row["Type"] = type;
            if (type == 1)
                new AllmastGroupDB().post(ds, entry);
            else
                new AllmastDB().post(ds, entry);
            return id;
        }

        [Fact]
        public void GenericMasterIsPostedWithItsAncestryAndLookedUp()
        {
            string entity = Unique("#E"), group = PostAllMast(Unique("Grp"), entity, "#ROOT", 1, EntryEnum.Add);
            string sub = PostAllMast(Unique("Sub"), entity, group, 1, EntryEnum.Add);
            string name = Unique("Caste");
            string id = PostAllMast(name, entity, sub, 2, EntryEnum.Add);

            AllmastDS ds = new AllmastDS();
            new AllmastDB().fillByID(ds, id);
            Assert.Equal(name, ds.Tables["Allmast"].Rows[0]["Name"]);
            Assert.Equal(name, ds.Tables[LogMast.TABLE].Rows[0]["LogDesc"]);
            // AllList keeps one live row per ancestor, so a master under sub, which is under
            // group, has a row for each of them.
            Assert.Equal(2, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM AllList WHERE R = 0 AND AllMastId = '" + id + "' AND AllParentId IN ('" + sub + "', '" + group + "')")));
            Assert.Equal(1, new AllmastDB().getByEntityID(entity).Tables[0].Rows.Count);
            Assert.Equal(1, new AllmastDB().getAllListByParentID(group).Tables[0].Rows.Count);
            Assert.Equal(id, new AllmastDB().getListByCondi("Allmast.EntityId = '" + entity + "'").Tables[0].Rows[0]["AllMastId"]);
            Assert.Equal(1, new AllmastGroupDB().getByParentID(group).Tables[0].Rows.Count);
            Assert.Equal(1, Count(new AllmastGroupDB().getAllGroupList(0), "AllMastId", sub));
            // getAllGroupList lists groups only, so the type 2 master must not appear in it.
            Assert.Equal(0, Count(new AllmastGroupDB().getAllGroupList(0), "AllMastId", id));

            ds.Tables["Allmast"].Rows[0]["Name"] = name + "X";
            new AllmastDB().post(ds, EntryEnum.Modify);
            Assert.Equal(name + "X", new AllmastDB().getNameByID(id));
            // This counts every live AllList row for the id, not just the two ancestors checked
            // above, and after a modify that is 3.
            Assert.Equal(3, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM AllList WHERE R = 0 AND AllMastId = '" + id + "'")));

            AllmastDS order = new AllmastDS();
            new AllmastDB().getAllMastType(order, id);
            order.Tables["Allmast"].Rows[0]["PrintOrder"] = 7;
            new AllmastDB().postOrder(order, EntryEnum.Modify);
            Assert.Equal(7, Convert.ToInt32(Scalar("SELECT PrintOrder FROM AllMast WHERE AllMastId = '" + id + "'")));

            // The Entity row is inserted only now. getEntityList filters on EntityType 77.
            Run("INSERT INTO Entity (EntityId, Name, EntityType, SoftwareIdList) VALUES ('" + entity + "', 'Castes', 77, NULL)");
            Assert.Equal(1, Count(new AllmastDB().getEntityList(77), "EntityId", entity));
        }

        [Fact]
        public void GenericMasterRefusesADuplicateNameAndHidesDeletedRows()
        {
            string entity = Unique("#E"), name = Unique("Religion");
            string id = PostAllMast(name, entity, "#ROOT", 2, EntryEnum.Add);
            DALException dup = Assert.Throws<DALException>(() => PostAllMast(name, entity, "#ROOT", 2, EntryEnum.Add));
            Assert.Contains("DUPLICATE NAME", dup.Message);
            // Names are unique per entity, so the same name under a new entity is accepted.
            PostAllMast(name, Unique("#E"), "#ROOT", 2, EntryEnum.Add);

            AllmastDS ds = new AllmastDS();
            new AllmastDB().fillByID(ds, id);
            // A delete is posted as a row marked R = 2.
            ds.Tables["Allmast"].Rows[0]["R"] = 2;
            new AllmastDB().post(ds, EntryEnum.Delete);
            Assert.Empty(new AllmastDB().getByEntityID(entity).Tables[0].Rows);
            Assert.Equal(0, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM AllList WHERE R = 0 AND AllMastId = '" + id + "'")));
            // The delete leaves one BackLog row with LogFlag 1 in the DACompany_P database.
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM DACompany_P.dbo.BackLog WHERE FactId = '" + id + "' AND LogFlag = 1")));
            // A deleted generic master still blocks its name within the same entity.
            Assert.Throws<DALException>(() => PostAllMast(name, entity, "#ROOT", 2, EntryEnum.Add));
        }
        [Fact]
        public void BillTypeIsSetUpAndLookedUp()
        {
            BillSetDS ds = new BillSetDS();
            string id = new ControlDB().NewPrimaryId("AllMast"), group = PostAllMast(Unique("Sales"), "#BILLTYPE", "#ROOT", 1, EntryEnum.Add);
            DataRow row = NewRow(ds, "Allmast", "AllMastId", id);
            // The bill type is posted without a TNo.
            row["TNo"] = DBNull.Value;
            row["Name"] = Unique("Cash Sale");
            row["EntityId"] = "#BILLTYPE";
            row["AllParentId"] = group;
            row["Pfix"] = "CS";
            row["Type"] = 2;
            // The BillTypeSet row points at the Allmast row through AllMastId. Both rows go in one
            // post.
            DataRow set = NewRow(ds, "BillTypeSet", "BillTypeSetId", Unique("BTS"));
            set["AllMastId"] = id;
            set["LockAfterPrint"] = 1;
            set["IsSelectedRight"] = 1;
            set["SaveType"] = 2;
            new BillSetDB().post(ds, EntryEnum.New);

            BillSetDS back = new BillSetDS();
            new BillSetDB().fillByID(back, id);
            Assert.Equal("CS", back.Tables["Allmast"].Rows[0]["Pfix"]);
            Assert.Equal(1, back.Tables["BillTypeSet"].Rows[0]["LockAfterPrint"]);
            Assert.True(new BillSetDB().isLockAfterPrint(id));
            Assert.Equal(2, new BillSetDB().getSaveType(id));
            Assert.Equal(1, new BillSetDB().getBillSetProperties(id).Tables[0].Rows.Count);
            Assert.Equal(1, Count(new AllmastDB().getVcTypeByCondi("Allmast.AllParentId = '" + group + "'"), "AllMastId", id));
            Assert.Equal(1, Count(new AllmastGroupDB().getBillGroups("VoucherBillTypeId = '" + group + "'"), "AllMastId", group));

            string rightsSql = "Allmast.AllMastId = '" + id + "'";
            // With no BillRight row, the bill type is not listed for this location and section.
            Assert.Empty(new AllmastDB().getRightVcTypeListByCondi(rightsSql, "#LOC1", "#SEC1").Tables[0].Rows);
            // A right granted to section '#ALL' makes the bill type visible for section '#SEC1'.
            Run("INSERT INTO BillRight (BillRightId, AllMastId, BillLocId, BillSecId) VALUES ('" + Unique("BR") + "', '" + id + "', '#LOC1', '#ALL')");
            Assert.Single(new AllmastDB().getRightVcTypeListByCondi(rightsSql, "#LOC1", "#SEC1").Tables[0].Rows);

            Run("INSERT INTO Tradeconfig (TradeconfigId, AllMastId, TaxRate, TradeHeadId, VatHeadId) VALUES ('" + Unique("TC") + "', '" + id + "', 5, '#SALES5', '#VAT5')");
            // The tax rate 5 picks the Tradeconfig row, and its VatHeadId comes back as
            // vatAcmastID.
            Assert.Equal("#VAT5", new BillSetDB().getTradeConfigItAcmastId(id, 5).vatAcmastID);
            new BillSetDB().updateLocalDevLayout(set["BillTypeSetId"].ToString(), "CashSale.rpt");
            Assert.Equal("CashSale.rpt", new BillSetDB().getById(id).Tables[0].Rows[0]["RepName"]);

            back.Tables["Allmast"].Rows[0]["Pfix"] = "CX";
            new BillSetDB().post(back, EntryEnum.Modified);
            Assert.Equal("CX", new BillSetDB().getVcPfix(id));
            // A bill type under one group keeps 2 live AllList rows after a modify.
            Assert.Equal(2, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM AllList WHERE R = 0 AND AllMastId = '" + id + "'")));

            BillSetDS dup = new BillSetDS();
            // Only Name and EntityId are copied from the first bill type, and that is enough for
            // the name check to refuse it.
            NewRow(dup, "Allmast", "AllMastId", new ControlDB().NewPrimaryId("AllMast"))["Name"] = row["Name"];
            dup.Tables["Allmast"].Rows[0]["EntityId"] = "#BILLTYPE";
            // ThrowsAny is used here because only the message is checked, not the exception type.
            Assert.Contains("DUPLICATE NAME", Assert.ThrowsAny<Exception>(() => new BillSetDB().post(dup, EntryEnum.New)).Message);
        }

        [Fact]
        public void DocumentTypesAreLookedUp()
        {
            string id = Unique("#DT"), entity = Unique("#E");
            Run("INSERT INTO DocTrType (DocTrTypeId, Name, Pfix, NoMastId, EntityId, Type) VALUES ('" + id + "', 'Receipt', 'RC', '#NO1', '" + entity + "', 2)");
            Assert.Equal("#NO1", new DocTrTypeDB().getNoID(id));
            Assert.Equal("RC", new DocTrTypeDB().getByID(id).Tables[0].Rows[0]["Pfix"]);
            Assert.Single(new DocTrTypeDB().getByCondi("EntityId = '" + entity + "'").Tables[0].Rows);
            Assert.Single(new DocTrTypeDB().getByDocEntityIDCondiString("EntityId = '" + entity + "'").Tables[0].Rows);
        }

        private static PlCodeMastDS NewPlCode(string name, string entity, string strCode)
        {
            PlCodeMastDS ds = new PlCodeMastDS();
            DataRow row = NewRow(ds, "Plcodemast", "PlcodemastId", new ControlDB().NewPrimaryId("PLCodeMast"));
            row["PLCodeName"] = name;
            row["PLEntityId"] = entity;
            row["StrCode"] = strCode;
            row["Type"] = 2;
            return ds;
        }

        [Fact]
        public void PickListCodesArePostedAndDuplicatesRefused()
        {
            string name = Unique("Mr");
            PlCodeMastDS ds = NewPlCode(name, "#SALUTE", "M");
            new PLCodeMastDB().post(ds, EntryEnum.Insert);
            string id = ds.Tables["Plcodemast"].Rows[0]["PlcodemastId"].ToString();

            PlCodeMastDS back = new PlCodeMastDS();
            new PLCodeMastDB().fillByID(back, id);
            Assert.Equal(name, back.Tables["LogMast"].Rows[0]["LogDesc"]);
            Assert.Equal(name, new PLCodeMastDB().getPlCodeNameByID(id));
            Assert.Single(new PLCodeMastDB().getSaluteByPLGrpCode("PLCodeMast.PLCodeName = '" + name + "' ").Tables[0].Rows);
            Assert.Single(new PLCodeMastDB().getPLCodeList("PLCodeName = '" + name + "'", "StrCode").Tables[0].Rows);
            // a pick-list itself (type 1) is listed apart from its codes
            string entity = Unique("#PL");
            PlCodeMastDS list = NewPlCode(Unique("Titles"), entity, "T");
            list.Tables["Plcodemast"].Rows[0]["Type"] = 1;
            new PLCodeMastDB().post(list, EntryEnum.Insert);
            new PLCodeMastDB().post(NewPlCode(Unique("Dr"), entity, "D"), EntryEnum.Insert);
            // getPLEntityList returns just the type 1 row, not the code posted beside it.
            Assert.Equal(list.Tables["Plcodemast"].Rows[0]["PlcodemastId"], new PLCodeMastDB().getPLEntityList("PLEntityId = '" + entity + "'").Tables[0].Rows.Cast<DataRow>().Single()["PLCodeMastId"]);

            // The duplicate name is refused both for an Insert post and for a New post.
            Assert.Contains("DUPLICATE NAME", Assert.ThrowsAny<Exception>(() => new PLCodeMastDB().post(NewPlCode(name, "#SALUTE", "X"), EntryEnum.Insert)).Message);
            Assert.Contains("DUPLICATE NAME", Assert.ThrowsAny<Exception>(() => new PLCodeMastDB().post(NewPlCode(name, "#SALUTE", "X"), EntryEnum.New)).Message);

            back.Tables["Plcodemast"].Rows[0]["StrCode"] = "MR";
            new PLCodeMastDB().post(back, EntryEnum.Modify);
            back.Tables["Plcodemast"].Rows[0]["R"] = 2;
            new PLCodeMastDB().post(back, EntryEnum.Delete);
            // A deleted code reads back as an empty string rather than null.
            Assert.Equal(string.Empty, new PLCodeMastDB().getPlCodeNameByID(id));
            // After the delete, the name may be used again under the same entity.
            new PLCodeMastDB().post(NewPlCode(name, "#SALUTE", "M"), EntryEnum.Insert);
        }

        internal static string PostPlace(string name, string parentId)
        {
            PlaceMastDS ds = new PlaceMastDS();
            string id = new ControlDB().NewPrimaryId(PlaceMast.TABLE);
            DataRow row = NewRow(ds, PlaceMast.TABLE, PlaceMast.PLACEMASTID_FLD, id);
            // Places are posted without a TNo.
            row["TNo"] = DBNull.Value;
            row[PlaceMast.PLACENAME_FLD] = name;
            row[PlaceMast.PLACEPARENTID_FLD] = parentId;
            new PlaceMastDB().post(ds, EntryEnum.New);
            return id;
        }

        [Fact]
        public void PlacesAreKeptAsATreeAndListedByLevel()
        {
            // Five levels are built from country down to village so that each level lookup below
            // has one row to find.
            string country = PostPlace(Unique("India"), "#ROOT"), state = PostPlace(Unique("Kerala"), country);
            string district = PostPlace(Unique("Thrissur"), state), taluk = PostPlace(Unique("Chavakkad"), district);
            string villageName = Unique("Guruvayur"), village = PostPlace(villageName, taluk);

            DataRow found = new PlaceMastDB().getVillageListByName(villageName).Tables[0].Rows[0];
            Assert.Equal(village, found["villageId"]);
            Assert.Equal(new PlaceMastDB().getPlaceNameById(district), found["districtname"]);
            Assert.Equal(1, Count(new PlaceMastDB().getDistrictListByStateID(state), "DistrictId", district));
            Assert.Equal(1, Count(new PlaceMastDB().getTalukListByDistrictID(district), "talukid", taluk));
            Assert.Equal(1, Count(new PlaceMastDB().getCountryList(), "countryid", country));
            Assert.Equal(district, new PlaceMastDB().getDistictIDByPlaceMastID(village));
            // For a place, getByID returns the parent's id.
            Assert.Equal(taluk, new PlaceMastDB().getByID(village));

            DALException dup = Assert.Throws<DALException>(() => PostPlace(villageName, taluk));
            // Place names are unique per parent, so the same name is accepted under the district
            // on the next line.
            Assert.Contains("DUPLICATE PLACE NAME", dup.Message);
            PostPlace(villageName, district);

            PlaceMastDS ds = new PlaceMastDS();
            new PlaceMastDB().fillByID(ds, village);
            Assert.Equal(villageName, ds.Tables[LogMast.TABLE].Rows[0]["LogDesc"]);
            ds.Tables[PlaceMast.TABLE].Rows[0]["R"] = 2;
            new PlaceMastDB().post(ds, EntryEnum.Delete);
            Assert.Empty(new PlaceMastDB().getVillageListByName(villageName).Tables[0].Rows);
            // Once the village is deleted, its name may be used again under the same taluk.
            PostPlace(villageName, taluk);
        }

        private static PinMastDS NewPin(string pin, string post)
        {
            PinMastDS ds = new PinMastDS();
            DataRow row = NewRow(ds, PinMast.TABLE, PinMast.PINMASTID_FLD, new ControlDB().NewPrimaryId(PinMast.TABLE));
            row["PinCode"] = pin;
            row[PinMast.POST_FLD] = post;
            row["DistrictId"] = "#D1";
            return ds;
        }

        [Fact]
        public void PinCodesArePostedAndADuplicatePostRefusedEvenWhenDeleted()
        {
            string post = Unique("Chalakudy");
            PinMastDS ds = NewPin("680307", post);
            new PinMastDB().post(ds, EntryEnum.New);
            string id = ds.Tables[PinMast.TABLE].Rows[0][PinMast.PINMASTID_FLD].ToString();
            Assert.Equal("#D1", new PinMastDB().getDistrictIDByPinMastID(id));
            Assert.Equal(post, new PinMastDB().getByPinMastID(id).Tables[0].Rows[0]["Post"]);
            Assert.Equal(1, Count(new PinMastDB().getPinAndPostList(), "PinMastID", id));
            Assert.Single(new PinMastDB().getPinMastList("Post = '" + post + "'").Tables[0].Rows);
            // The duplicate post message arrives in the inner exception, not in the DALException
            // itself.
            Assert.Contains("DUPLICATE POST", Assert.Throws<DALException>(() => new PinMastDB().post(NewPin("680308", post), EntryEnum.New)).InnerException.Message);

            PinMastDS back = new PinMastDS();
            new PinMastDB().fillByID(back, id);
            back.Tables[PinMast.TABLE].Rows[0]["R"] = 2;
            new PinMastDB().post(back, EntryEnum.Delete);
            Assert.Empty(new PinMastDB().getPinMastList("Post = '" + post + "'").Tables[0].Rows);
            // A deleted PIN row still blocks its post name.
            Assert.Throws<DALException>(() => new PinMastDB().post(NewPin("680308", post), EntryEnum.New));
        }

        [Fact]
        public void IfscCodesAreFoundByCodeBankBranchOrMicr()
        {
            // Unique yields lower-case hex, so the code is upper-cased to look like an IFSC code.
            string ifsc = Unique("SBIN").ToUpper(), bank = Unique("Bank");
            Run("INSERT INTO IFSCCodeList (IFSCMastId, BKName, BranchName, MICRCode) VALUES ('" + ifsc + "', '" + bank + "', 'Round South', '680002001')");
            Assert.Equal(ifsc, new IFSCCodeDB().getIFSCCodeByTypedText(bank).Tables[0].Rows[0]["IFSCMastId"]);
            string column;
            // The first 8 characters are "Bank" plus 4 hex digits. The out value names the column
            // that matched, here the bank name.
            DataSet found = new IFSCCodeDB().getIFSCCODELIST(bank.Substring(0, 8), "T = 0", out column);
            Assert.Equal("BKNAME", column);
            Assert.Equal(1, Count(found, "IFSCMastId", ifsc));
            // When nothing matches, the out column comes back empty.
            new IFSCCodeDB().getIFSCCODELIST("zzz-none", "T = 0", out column);
            Assert.Equal(string.Empty, column);
            Assert.Single(new IFSCCodeDB().getIFSCCODELISTByCondi("IFSCMastId = '" + ifsc + "'").Tables[0].Rows);
        }

        [Fact]
        public void VehiclesArePostedEditedAndDeleted()
        {
            VehicleMastDS ds = new VehicleMastDS();
            string id = new ControlDB().NewPrimaryId("VehicleMast"), name = Unique("Lorry");
            DataRow row = NewRow(ds, "VehicleMast", "VehicleMastId", id);
            row["VehicleNo"] = "KL-08-1234";
            row["VehicleName"] = name;
            new VehicleMastDB().post(ds, EntryEnum.New);

            VehicleMastDS back = new VehicleMastDS();
            new VehicleMastDB().fillByID(back, id);
            Assert.Equal(name, back.Tables["LogMast"].Rows[0]["LogDesc"]);
            Assert.Equal(1, Count(new VehicleMastDB().getVehicleList(), "VehicleMastId", id));
            back.Tables["VehicleMast"].Rows[0]["VehicleNo"] = "KL-08-9999";
            new VehicleMastDB().post(back, EntryEnum.Modify);
            Assert.Equal("KL-08-9999", new VehicleMastDB().getVehicleListByCondi("VehicleMastId = '" + id + "'").Tables[0].Rows[0]["VehicleNo"]);

            back.Tables["VehicleMast"].Rows[0]["R"] = 2;
            new VehicleMastDB().post(back, EntryEnum.Delete);
            // After the delete, getentityproperty returns no rows for the vehicle.
            Assert.Empty(new VehicleMastDB().getentityproperty(id).Tables[0].Rows);
        }

        private static LangDictDS NewWord(string english, string word, string lang)
        {
            LangDictDS ds = new LangDictDS();
            DataRow row = NewRow(ds, "LangDict", "LangDictId", new ControlDB().NewPrimaryId("LangDict"));
            row["EngWord"] = english;
            row["LangWord"] = word;
            row["Lang"] = lang;
            return ds;
        }

        [Fact]
        public void LanguageDictionaryTranslatesAndRefusesAKnownEnglishWord()
        {
            string english = Unique("Receipt");
            new LangDictDB().post(NewWord(english, "Rasheed", "ML"), EntryEnum.INSERT);
            Assert.Equal("Rasheed", new LangDictDB().getByWord(english, "ML"));
            // getWordByEnglisth reads the language from the shared static settings.
            Settings.generalSetting.lang = "ML";
            Assert.Equal("Rasheed", new LangDictDB().getWordByEnglisth(english));
            Assert.Equal(1, Count(new LangDictDB().getLangDictList(), "EngWord", english));
            // This resets the shared language so later tests in the collection do not see ML. The
            // reset is skipped if an assert above fails.
            Settings.generalSetting.lang = string.Empty;

            Exception dup = Assert.ThrowsAny<Exception>(() => new LangDictDB().post(NewWord(english, "Raseed", "ML"), EntryEnum.INSERT));
            // The same English word is refused within one language.
            Assert.Contains("DUPLICATE : THIS ENGLISH WORD ALREADY FOUND", dup.Message);
            new LangDictDB().post(NewWord(english, "Raseed", "TA"), EntryEnum.INSERT);   // the same word in another language
            Assert.Equal("Raseed", new LangDictDB().getByWord(english, "TA"));
        }

        [Fact]
        public void CommentsAreAttachedToARecordAndListed()
        {
            CommentMastDS ds = new CommentMastDS();
            string id = new ControlDB().NewPrimaryId("CommentMast"), fact = Unique("#BILL");
            DataRow row = NewRow(ds, "CommentMast", "CommentMastId", id);
            row["FactTableId"] = fact;
            // A fixed date keeps the row the same from run to run.
            row["Dt"] = new DateTime(2026, 5, 4);
            row["Note"] = "Customer will pay next week";
            new CommentMastDB().post(ds, EntryEnum.New);

            CommentMastDS back = new CommentMastDS();
            new CommentMastDB().fillByID(back, id);
            Assert.Equal(fact, back.Tables["CommentMast"].Rows[0]["FactTableId"]);
            Assert.Equal("Customer will pay next week", new CommentMastDB().getCommentList(fact).Tables[0].Rows[0]["Note"]);
            back.Tables["CommentMast"].Rows[0]["R"] = 2;
            new CommentMastDB().post(back, EntryEnum.Delete);
            Assert.Empty(new CommentMastDB().getCommentList(fact).Tables[0].Rows);
        }
    }
}


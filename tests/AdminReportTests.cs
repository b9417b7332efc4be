using System;
using System.Data;
using System.Linq;
using Common;
using Xunit;

namespace DataAccess.Tests
{
    /// <summary>Jobs 77-80: report designs, saved queries, the data dictionary and data-export mappings.</summary>
    [Collection("db")]
    public class AdminReportTests
    {
        /// <summary>
        /// Each test logs in before it builds rows; AddRow takes the location and the user from
        /// Settings.
        /// </summary>
        public AdminReportTests(StandIn standIn)
        {
            StandIn.LogIn();
        }

        internal static string Unique(string name)
        {
            // Adds the first 8 hex digits of a new Guid, e.g. "Reports 1a2b3c4d", so names do not
            // clash with rows left by other runs.
            return name + " " + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>A new row with its id from Control and the columns the front end fills.</summary>
        internal static DataRow AddRow(DataSet ds, string table, string idField, string tno, params object[] nameValues)
        {
            DataRow row = ds.Tables[table].NewRow();
            row[idField] = new ControlDB().NewPrimaryId(table);
            row["TNo"] = tno;
            row["LocId"] = Settings.locationInfo.locationID;
            row["uid"] = Settings.userInfo.userId;
            // Counted before the row is added, so rows are numbered 1, 2, 3 in the order they are
            // added.
            row["SlNo"] = ds.Tables[table].Rows.Count + 1;
            row["R"] = 0;
            row["T"] = 0;
            // Pairs of column name and value. An odd count leaves the last name without a value
            // and throws IndexOutOfRangeException.
            for (int i = 0; i < nameValues.Length; i += 2)
                row[(string)nameValues[i]] = nameValues[i + 1];
            ds.Tables[table].Rows.Add(row);
            return row;
        }

        internal static void Sql(string text)
        {
            new DALHelper().excuteAnyNonQuerySqlCommandString(text);
        }

        private static bool Listed(DataSet list, string column, object value)
        {
            // value goes first, so a DBNull cell simply compares false. It must have the same type
            // as the cell, since a boxed int never equals a decimal.
            return list.Tables[0].Rows.Cast<DataRow>().Any(r => value.Equals(r[column]));
        }

        private static string NewTable(string tableName, string alias)
        {
            TableReportDS ds = new TableReportDS();
            string id = (string)AddRow(ds, "GQTblMast", "GQTblMastId", null, "TableName", tableName, "Alias", alias)["GQTblMastId"];
            // ReportName is auto-filled with operator #Opt1 and Remark is not, so only ReportName
            // is a default field.
            AddRow(ds, "GQField", "GQFieldId", null, "GQTblMastId", id, "FieldName", "ReportName", "DisplayName", "Report", "Type", "S", "IsAutoFill", 1, "GQOperatorId", "#Opt1");
            AddRow(ds, "GQField", "GQFieldId", null, "GQTblMastId", id, "FieldName", "Remark", "DisplayName", "Remark", "Type", "S", "IsAutoFill", 0);
            new TableReportDB().post(ds, EntryEnum.New);
            return id;
        }

        private static string NewReport(string name, string tblMastId)
        {
            ReportDS ds = new ReportDS();
            string id = (string)AddRow(ds, "GQRptMast", "GQRptMastId", null, "ReportName", name)["GQRptMastId"];
            // The report uses only the one table design passed in.
            AddRow(ds, "GQRptTbl", "GQRptTblId", null, "GQRptMastId", id, "GQTblMastId", tblMastId);
            new ReportDB().post(ds, EntryEnum.New);
            return id;
        }

        [Fact]
        public void ReportDesignIsPostedEditedAndDeleted()
        {
            string alias = Unique("Reports"), name = Unique("Report list");
            TableReportDB tableReportDB = new TableReportDB();
            ReportDB reportDB = new ReportDB();
            // The design describes GQRptMast itself, with its ReportName and Remark fields.
            string tblId = NewTable("GQRptMast", alias);
            string rptId = NewReport(name, tblId);

            TableReportDS tbl = new TableReportDS();
            tableReportDB.fillByID(tbl, tblId);
            Assert.Equal(alias, tbl.Tables["GQTblMast"].Rows[0]["Alias"]);
            Assert.Equal(2, tbl.Tables["GQField"].Rows.Count);
            Assert.NotNull(tableReportDB.getByName("GQRptMast"));
            Assert.True(Listed(tableReportDB.getTblMastList(), "Alias", alias));
            Assert.True(Listed(reportDB.getTblList(), "Alias", alias));

            ReportDS rpt = new ReportDS();
            reportDB.fillByID(rpt, rptId);
            Assert.Equal(name, rpt.Tables["GQRptMast"].Rows[0]["ReportName"]);
            // Although it was posted with a null TNo, the report comes back with one.
            Assert.False(string.IsNullOrEmpty(rpt.Tables["GQRptMast"].Rows[0]["TNo"].ToString()));
            Assert.Equal(rptId, reportDB.getByName(name));
            Assert.True(Listed(reportDB.getRptMastList(), "GQRptMastID", rptId));

            // the report offers both fields of its table; only the auto-filled one by default
            DataTable fields = new DACommand().DSField(rptId).Tables[0];
            // Sorted here because the order of the returned fields is not checked.
            Assert.Equal(new[] { "Remark", "ReportName" }, fields.Rows.Cast<DataRow>().Select(r => (string)r["FieldName"]).OrderBy(f => f));
            DataTable defaults = tableReportDB.getGqFieldDefautDataList(rptId).Tables[0];
            Assert.Equal("ReportName", Assert.Single(defaults.Rows.Cast<DataRow>())["FieldName"]);

            rpt.Tables["GQRptMast"].Rows[0]["ReportName"] = name + " v2";
            reportDB.post(rpt, EntryEnum.Modify);
            // A rename keeps the same id.
            Assert.Equal(rptId, reportDB.getByName(name + " v2"));

            rpt = new ReportDS();
            reportDB.fillByID(rpt, rptId);
            // Delete is posted with R set on the loaded row; afterwards getByName returns null,
            // not an empty string.
            rpt.Tables["GQRptMast"].Rows[0]["R"] = 5;
            reportDB.post(rpt, EntryEnum.Delete);
            Assert.False(Listed(reportDB.getRptMastList(), "GQRptMastID", rptId));
            Assert.Null(reportDB.getByName(name + " v2"));

            // a disabled table design leaves the active list and shows in the list of disabled ones
            tbl.Tables["GQTblMast"].Rows[0]["T"] = 1;
            tableReportDB.post(tbl, EntryEnum.Modify);
            Assert.False(Listed(tableReportDB.getTblMastList(), "Alias", alias));
            // getTblMastList(1) lists the disabled designs.
            Assert.True(Listed(tableReportDB.getTblMastList(1), "Alias", alias));
        }

        [Fact]
        public void ChangedTNoOrDeletedByOtherIsRefused()
        {
            string rptId = NewReport(Unique("Guarded"), NewTable("GQTblMast", Unique("Tables")));
            ReportDB reportDB = new ReportDB();
            ReportDS rpt = new ReportDS();
            reportDB.fillByID(rpt, rptId);
            // Changing the TNo of a loaded row makes the modify fail.
            rpt.Tables["GQRptMast"].Rows[0]["TNo"] = "999999999999";
            DALException error = Assert.Throws<DALException>(() => reportDB.post(rpt, EntryEnum.Modify));
            Assert.Contains("Do not Change TNO", error.Message);

            // Sets R = 2 straight in the table, as a delete elsewhere would; a modify of that
            // master is then refused.
            Sql("UPDATE GQRptMast SET R = 2 WHERE GQRptMastId = '" + rptId + "'");
            rpt = new ReportDS();
            reportDB.fillByID(rpt, rptId);
            rpt.Tables["GQRptMast"].Rows[0]["Remark"] = "late edit";
            error = Assert.Throws<DALException>(() => reportDB.post(rpt, EntryEnum.Modify));
            Assert.Contains("deleted by other user", error.Message);
        }

        [Fact]
        public void SavedQueryIsRead()
        {
            string rptId = NewReport(Unique("Queries"), NewTable("GQRptMast", Unique("Rpt")));
            string file = Unique("query"), qid = Guid.NewGuid().ToString("N");
            Sql("INSERT INTO GQMast (GQMastId, GQRptMastId, QueryFilename, QQueryString, QOrderString, CrQueryString, CrOrderString) VALUES ('" + qid + "', '" + rptId + "', '" + file +
                "', 'SELECT ReportName FROM GQRptMast WHERE GQRptMastId = ''" + rptId + "''', 'ReportName', 'SELECT * FROM GQRptMast', 'TNo')");
            // Rows go in out of SlNo order, and the third has R = 5. DSQuery returns Remark (SlNo
            // 1), then ReportName (SlNo 2), and leaves out the R = 5 row.
            Sql("INSERT INTO GQDet (GQDetId, GQMastId, QFields, QOperator, Qvalue, SlNo) VALUES ('" + qid + "b', '" + qid + "', 'ReportName', '<>', 'x', 2)");
            Sql("INSERT INTO GQDet (GQDetId, GQMastId, QFields, QOperator, Qvalue, SlNo) VALUES ('" + qid + "a', '" + qid + "', 'Remark', '=', 'y', 1)");
            Sql("INSERT INTO GQDet (GQDetId, GQMastId, QFields, QOperator, Qvalue, SlNo, R) VALUES ('" + qid + "c', '" + qid + "', 'TNo', '=', 'z', 3, 5)");
            Sql("INSERT INTO GQOrderDet (GQOrderDetId, GQMastId, GQFields, GQOrderBy) VALUES ('" + qid + "', '" + qid + "', 'ReportName', 'DESC')");

            QueryDB queryDB = new QueryDB();
            Assert.Equal(file, Assert.Single(queryDB.getQryMastList(rptId).Tables[0].Rows.Cast<DataRow>())["QueryFilename"]);
            string query = queryDB.getQryStrByID(qid);
            Assert.StartsWith("SELECT ReportName", query);
            Assert.Equal("SELECT * FROM GQRptMast", queryDB.getCryQryStrByID(qid));
            Assert.Equal("ReportName", queryDB.getOrderStrByID(qid));
            Assert.Equal("TNo", queryDB.getCryOrderStrByID(qid));
            // An unknown id gives an empty string rather than null.
            Assert.Equal(string.Empty, queryDB.getQryStrByID("no such query"));

            DACommand command = new DACommand();
            Assert.Equal(new[] { "Remark", "ReportName" }, command.DSQuery(file, rptId).Tables[0].Rows.Cast<DataRow>().Select(r => (string)r["QFields"]));
            Assert.Equal("DESC", Assert.Single(command.DSOrder(file, rptId).Tables[0].Rows.Cast<DataRow>())["GQOrderBy"]);
            // The stored query selects the one report by its id, so one row.
            Assert.Single(command.DSReport(query).Tables[0].Rows.Cast<DataRow>());
        }

        [Fact]
        public void OperatorsForIdFieldsHideDisabledOnes()
        {
            DACommand command = new DACommand();
            Assert.True(Listed(command.DSOperator(), "GQOperatorId", "#Opt2"));
            // Sorted because the order is not checked; only #Opt1 and #Opt2 are offered for id
            // fields.
            Assert.Equal(new[] { "#Opt1", "#Opt2" }, command.DSOperatorForId().Tables[0].Rows.Cast<DataRow>().Select(r => (string)r["GQOperatorId"]).OrderBy(i => i));
            // #Opt2 is disabled only for this check, and finally restores it, since the GQOperator
            // rows are shared by the other tests.
            Sql("UPDATE GQOperator SET T = 1 WHERE GQOperatorId = '#Opt2'");
            try
            {
                Assert.Equal("#Opt1", Assert.Single(command.DSOperatorForId().Tables[0].Rows.Cast<DataRow>())["GQOperatorId"]);
            }
            finally
            {
                Sql("UPDATE GQOperator SET T = 0 WHERE GQOperatorId = '#Opt2'");
            }
        }

        [Fact]
        public void DataDictionaryIsMaintained()
        {
            MetaDB metaDB = new MetaDB();
            string name = Unique("Meta");
            MetaTableDS ds = new MetaTableDS();
            string id = (string)AddRow(ds, "MetaTable", "MetaTableId", null, "MetaTableName", name, "FieldListType", "U")["MetaTableId"];
            AddRow(ds, "MetaField", "MetaFieldId", null, "MetaTableId", id, "FieldName", "Name", "DisplayName", "Name");
            metaDB.post(ds, EntryEnum.New);

            MetaTableDS back = new MetaTableDS();
            metaDB.fillByID(back, id);
            Assert.Equal(name, back.Tables["MetaTable"].Rows[0]["MetaTableName"]);
            Assert.Equal("Name", Assert.Single(back.Tables["MetaField"].Rows.Cast<DataRow>())["FieldName"]);
            MetaTableDS byCondi = new MetaTableDS();
            metaDB.fillByCondi(byCondi, "MetaTableId = '" + id + "'");
            Assert.Single(byCondi.Tables["MetaField"].Rows.Cast<DataRow>());
            Assert.Equal(id, metaDB.getByName(name));
            Assert.True(Listed(metaDB.getMetaTableList(), "MetaTableID", id));

            // T = 1 moves the table from getMetaTableList() to getMetaTableList(1).
            back.Tables["MetaTable"].Rows[0]["T"] = 1;
            metaDB.post(back, EntryEnum.Modify);
            Assert.False(Listed(metaDB.getMetaTableList(), "MetaTableID", id));
            Assert.True(Listed(metaDB.getMetaTableList(1), "MetaTableID", id));

            string allMastId = Guid.NewGuid().ToString("N");
            // The same Guid serves as MetaColId and AllMastId, so both lookups find this row.
            Sql("INSERT INTO Metacol (MetaColId, AllMastId, FieldName, DisplayName) VALUES ('" + allMastId + "', '" + allMastId + "', 'Extra1', 'Colour')");
            Assert.Equal("Colour", Assert.Single(new MetacolDB().getMetacolList(allMastId).Tables[0].Rows.Cast<DataRow>())["DisplayName"]);
            Assert.Equal(allMastId, new MetacolDB().getByMetaColId(allMastId).Tables[0].Rows[0]["AllMastId"]);
        }

        [Fact]
        public void FieldAliasesAndFieldList()
        {
            CheckAliasNameDB alias = new CheckAliasNameDB();
            string id = Guid.NewGuid().ToString("N"), key = "Fk" + id.Substring(0, 8);
            // Registers the key as an alias of GQOperatorId in GQOperator, for table GQField.
            Assert.True(alias.insert(id, "GQField", key, "GQOperator", "GQOperatorId"));
            Assert.Equal("GQOperatorId", alias.CheckAliasField(key));
            Assert.Equal("GQOperator", alias.getGrpByAliasNameDep(key).Tables[0].Rows[0][0]);
            Assert.Single(alias.GetForignKeyTbl("GQField", key, "GQOperatorId").Tables[0].Rows.Cast<DataRow>());
            Assert.True(alias.update(id, key));
            Assert.Equal(string.Empty, alias.CheckAliasField(key));   // a field that is its own original is no alias
            Assert.Equal(key, alias.getOriginalFieldName(key));
            Assert.Single(alias.getAliasNameDepencency(key).Tables[0].Rows.Cast<DataRow>());

            Assert.Single(alias.GetFieldExist("GQField", "GQOperatorId").Tables[0].Rows.Cast<DataRow>());
            Assert.Empty(alias.GetFieldExist("GQField", "NoSuchField").Tables[0].Rows);
            // GQFieldId is GQField's primary key; GQTblMastId is a column of it but not its key.
            Assert.Single(alias.isforprimaryid("GQField", "GQFieldId").Tables[0].Rows.Cast<DataRow>());
            Assert.Empty(alias.isforprimaryid("GQField", "GQTblMastId").Tables[0].Rows);
            // GQRptTbl is among the tables that hold a GQRptMastId field.
            Assert.Contains(alias.getSelfNameDep("GQRptMastId").Tables[0].Rows.Cast<DataRow>(), r => "GQRptTbl".Equals(r["TblName"]));
            Assert.Contains(new VersionTestDB().getAllViewList().Tables[0].Rows.Cast<DataRow>(), r => "PinMastView".Equals(r["tblname"]));
        }

        [Fact]
        public void ExportMappingIsPostedAndRead()
        {
            InteropDataExportDB exportDB = new InteropDataExportDB();
            string name = Unique("Export");
            InteropDataExportDS ds = new InteropDataExportDS();
            DataRow mast = AddRow(ds, "IntExportMast", "IntExportMastId", null, "Name", name, "ExportFile", "pins.csv");
            string id = (string)mast["IntExportMastId"];
            AddRow(ds, "IntExportDet", "IntExportDetId", null, "IntExportMastId", id, "FieldName", "Post", "ColName", "POST", "ColOrder", 2);
            // ColOrder is given as 2 then 1, and the detail list below comes back PIN, POST.
            AddRow(ds, "IntExportDet", "IntExportDetId", null, "IntExportMastId", id, "FieldName", "PinCode", "ColName", "PIN", "ColOrder", 1);
            AddRow(ds, "LogMast", "LogMastId", null, "FactTableId", id, "FactTblName", "IntExportMast");

            // The master has no TNo yet, so the post is refused with a message naming TNO. The
            // same data set posts once TNo is set.
            Exception missing = Assert.Throws<Exception>(() => exportDB.post(ds, EntryEnum.New));
            Assert.Contains("TNO", missing.Message);

            mast["TNo"] = TranDB.getTranNo();
            exportDB.post(ds, EntryEnum.New);
            Assert.True(Listed(exportDB.getExportMasterList(), "Name", name));
            Assert.Equal(new[] { "PIN", "POST" }, exportDB.getExportMapDetList(id).Tables[0].Rows.Cast<DataRow>().Select(r => (string)r["ColName"]));
            Assert.Equal(name, exportDB.getExportMasterListByID(id).Tables[0].Rows[0]["Name"]);

            InteropDataExportDS back = new InteropDataExportDS();
            exportDB.fillByID(back, id);
            // LogDesc is filled with the mapping's name.
            Assert.Equal(name, back.Tables["LogMast"].Rows[0]["LogDesc"]);
            back.Tables["IntExportMast"].Rows[0]["Name"] = name + " v2";
            // R = 5 on one detail row, posted with a modify, removes that row from the detail list
            // and keeps the other.
            back.Tables["IntExportDet"].Select("ColName = 'POST'")[0]["R"] = 5;
            exportDB.post(back, EntryEnum.Modify);
            Assert.True(Listed(exportDB.getExportMasterList(), "Name", name + " v2"));
            Assert.Equal("PIN", Assert.Single(exportDB.getExportMapDetList(id).Tables[0].Rows.Cast<DataRow>())["ColName"]);
        }
    }
}

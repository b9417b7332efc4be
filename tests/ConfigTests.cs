using System;
using System.Data;
using Common;
using Xunit;
using static DataAccess.Tests.UserConfigTests;

namespace DataAccess.Tests
{
    /// <summary>Configuration masters, categories, rule sets, stored values and their resolution (jobs 46-49).</summary>
    [Collection("db")]
    public class ConfigTests
    {
        public ConfigTests(StandIn standIn)
        {
            StandIn.LogIn();
        }

        /// <summary>A setting with a number, a text and no date as its defaults.</summary>
        private static string Setting(string parentId = null, string softwareIdList = null, string ruleSetId = null)
        {
            // The defaults are NumValue 5, CharValue 'dflt' and AnyValue 'any'. The tests expect
            // the text getter to fall back to 'any'. Parameters bind as @p0 to @p4 in argument
            // order.
            string id = Unique("#CM");
            Sql("INSERT INTO ConfigMast (ConfigMastID, ConfigName, ConfigNo, ConfigType, Type, ValueType, NumValue, CharValue, AnyValue, " +
                "ParentId, SoftwareIdList, RuleSetID, Inbuilt, R, T) VALUES (@p0, @p1, 1, 'RST', 2, 'N', 5, 'dflt', 'any', @p2, @p3, @p4, 0, 0, 0)",
                id, "Setting " + id, parentId, softwareIdList, ruleSetId);
            return id;
        }

        /// <summary>A UserConfig row of the setting: the columns it names (pairs), live.</summary>
        private static void Value(string configMastId, decimal number, params object[] named)
        {
            string cols = "", vals = "";
            // Four fixed values come first, then one per pair. For example, Value(s, 9, "AcActId",
            // a, "AppUserID", u) makes 6 values, with cols ", AcActId, AppUserID" and vals ", @p4,
            // @p5". CharValue "v9" shows which row a text getter picked.
            object[] values = new object[named.Length / 2 + 4];
            values[0] = Unique("UC");
            values[1] = configMastId;
            values[2] = number;
            values[3] = "v" + number;
            for (int i = 0; i < named.Length; i += 2)
            {
                cols += ", " + named[i];
                vals += ", @p" + (i / 2 + 4);
                values[i / 2 + 4] = named[i + 1];
            }
            Sql("INSERT INTO UserConfig (UserConfigId, ConfigMastID, NumValue, CharValue, ValueType, R, T" + cols + ") VALUES (@p0, @p1, @p2, @p3, 'N', 0, 0" + vals + ")", values);
        }

        [Fact]
        public void ConfigMastersAndCategoriesArePostedEditedAndDeleted()
        {
            string category = new ControlDB().NewPrimaryId("ConfigCategory"), parent = Unique("CC"), name = Unique("cat");
            ConfigCategoryDS categoryDS = new ConfigCategoryDS();
            Add(categoryDS, "ConfigCategory", "ConfigCategoryId", category, "Name", name, "ParentId", parent, "Type", 2);
            ConfigCatDB catDB = new ConfigCatDB();
            catDB.post(categoryDS, EntryEnum.New);
            catDB.fillByID(categoryDS = new ConfigCategoryDS(), category);
            Assert.Equal(name, categoryDS.Tables["ConfigCategory"].Rows[0]["Name"]);
            Assert.Equal(new[] { category }, Column(catDB.getByParentID(parent), "ConfigCategoryId"));
            // For this Type 2 category, the overload with 1 returns no rows.
            Assert.Empty(catDB.getByParentID(parent, 1).Tables[0].Rows);
            Assert.Single(catDB.getListByCondi("ConfigCategory.Name = '" + name + "'").Tables[0].Rows);
            Assert.Contains(category, Column(new ConfigMastDB().getConfigCategory(), "ConfigCategoryId"));

            string id = Unique("#CM"), ruleSetId = Unique("RS");
            ConfigMastDS ds = new ConfigMastDS();
            Add(ds, "ConfigMast", "ConfigMastID", id, "ConfigName", "Round off", "ConfigCategoryId", category, "ConfigType", "GEN", "Type", 2,
                "ValueType", "N", "NumValue", 3m, "RuleSetID", ruleSetId, "Inbuilt", 0, "mid", "#B39");
            Log(ds, ruleSetId, "RuleSet");
            ConfigMastDB configMastDB = new ConfigMastDB();
            // The master is posted with Add, and its LogMast row carries ConfigName as LogDesc.
            configMastDB.post(ds, EntryEnum.Add);
            configMastDB.fillByRuleID(ds = new ConfigMastDS(), ruleSetId);
            Assert.Equal("Round off", ds.Tables["LogMast"].Rows[0]["LogDesc"]);
            Assert.Equal(ruleSetId, configMastDB.getentityproperty(id).Tables[0].Rows[0]["RuleSetId"]);

            ds.Tables["ConfigMast"].Rows[0]["NumValue"] = 4m;
            configMastDB.post(ds, EntryEnum.Modify);
            Assert.Equal(4, configMastDB.getConfigMastNByID(id));
            string condi = "ConfigMast.ConfigMastID = '" + id + "'";
            Assert.Equal("GEN", configMastDB.getConfigMastListByCondi(condi, "ConfigName").Tables[0].Rows[0]["ConfigType"]);
            ds.Tables["ConfigMast"].Rows[0]["R"] = 2;
            // R is set to 2 before the Delete, and afterwards the condition finds nothing.
            configMastDB.post(ds, EntryEnum.Delete);
            Assert.Empty(configMastDB.getConfigMastListByCondi(condi, "ConfigName").Tables[0].Rows);

            // the yes/no pick-list of the editor, by its code
            Assert.Equal(new[] { "NO", "YES" }, Column(configMastDB.getYesNo(), "PLCodeName"));
        }

        [Fact]
        public void RuleSetsCarryTheirValuesAndFeatureRoles()
        {
            string ruleSetId = new ControlDB().NewPrimaryId("RuleSet"), name = Unique("rule"), setting = Setting();
            ConfigRuleDS ds = new ConfigRuleDS();
            Add(ds, "RuleSet", "RuleSetID", ruleSetId, "RuleSetName", name);
            Add(ds, "UserConfig", "UserConfigId", Unique("UC"), "ConfigMastID", setting, "RuleSetID", ruleSetId, "ValueType", "N", "NumValue", 7m);
            Log(ds, ruleSetId, "RuleSet");
            ConfigRuleDB ruleDB = new ConfigRuleDB();
            ruleDB.post(ds, EntryEnum.Add);

            ruleDB.fillByID(ds = new ConfigRuleDS(), ruleSetId);
            Assert.Equal(name, ds.Tables["LogMast"].Rows[0]["LogDesc"]);
            Assert.Equal(ruleSetId, ruleDB.getByRuleName(name));
            Assert.Single(ruleDB.getRuleSetListByCondi("RuleSet.RuleSetName = '" + name + "'", "RuleSetName").Tables[0].Rows);
            ds.Tables["UserConfig"].Rows[0]["NumValue"] = 8m;
            ruleDB.post(ds, EntryEnum.Modify);

            DataSet all = new DataSet();
            ruleDB.fillAllByID(all, ruleSetId, "RST");
            Assert.Equal(name, all.Tables["RuleSet"].Rows[0]["RuleSetName"]);
            Assert.Equal(8m, all.Tables["ConfigAll"].Select("ConfigMastID = '" + setting + "'")[0]["NumValue"]);
            Assert.Single(all.Tables["ConfigMast"].Select("ConfigMastID = '" + setting + "'"));
            Settings.userInfo.ruleSetId = Unique("RS");
            // With another rule set on the current user, the default 5 comes back instead of 8.
            // The rule set is then cleared again.
            Assert.Equal(5m, ruleDB.getConfigAllByConfigMastId(setting).Tables[0].Rows[0]["NumValue"]);
            Settings.userInfo.ruleSetId = string.Empty;

            Sql("INSERT INTO FeatureRole (FeatureRoleId, RuleSetID, MastRuleSetId, Name, IsAllow, SoftwareIdList, R, T) VALUES (@p0, @p1, @p1, 'Bills', 1, 'SWA,', 0, 0)", Unique("FR"), ruleSetId);
            Sql("INSERT INTO FeatureRole (FeatureRoleId, RuleSetID, MastRuleSetId, Name, IsAllow, R, T) VALUES (@p0, @p1, @p2, 'Stock', 1, 0, 0)", Unique("FR"), ruleSetId, Unique("RS"));
            DataSet roles = new DataSet();
            ruleDB.fillFeatureRoleByID(roles, ruleSetId);
            // Of the two roles only Bills comes back. Asking for SWB, which Bills' list 'SWA,'
            // lacks, returns none.
            Assert.Equal(new[] { "Bills" }, Column(roles, "Name"));
            ruleDB.fillFeatureRoleByID(roles = new DataSet(), ruleSetId, "SWB");
            Assert.Empty(roles.Tables[0].Rows);

            string detail = Unique("CD");
            Sql("INSERT INTO ConfigDet (ConfigDetID, ConfigMastID, Name, ValueType, R, T) VALUES (@p0, @p1, 'Nearest rupee', 'N', 0, 0)", detail, setting);
            Assert.Equal(new[] { detail }, Column(ruleDB.getConfigMastDetbyID(setting), "ConfigDetID"));
            Assert.Equal("N", ruleDB.getValueTypeByConfigDetID(detail));

            ConfigMastDS configMastDS = new ConfigMastDS();
            string created = Unique("#CM");
            Add(configMastDS, "ConfigMast", "ConfigMastID", created, "ConfigName", "Made in the rule editor", "Inbuilt", 0);
            ruleDB.postConfigMast(configMastDS, EntryEnum.Create);
            Assert.Contains(created, Column(ruleDB.getConfigMastList(), "ConfigMastID"));
        }

        [Fact]
        public void UserValuesAndSubOptionsAreStored()
        {
            string parent = Unique("CP"), setting = Setting(parent), userId = Unique("US");
            Setting(parent, "SWB,");
            UserConfigDB userConfigDB = new UserConfigDB();
            DataSet ds = new DataSet();
            Settings.softwareInfo.softwareId = "SWA";
            // The setting limited to 'SWB,' is left out for software SWA, and the one with no list
            // is kept. The software id is cleared right after.
            userConfigDB.fillConfigMast(ds, parent);
            Settings.softwareInfo.softwareId = string.Empty;
            Assert.Equal(new[] { setting }, Column(ds, "ConfigMastID"));
            userConfigDB.fillUserConfigByID(ds, setting);
            Add(ds, "UserConfig", "UserConfigId", Unique("UC"), "ConfigMastID", setting, "AppUserID", userId, "ValueType", "N", "NumValue", 2m);
            userConfigDB.post(ds, EntryEnum.Create, "#LOC1", "#LOC1", "#ADMIN");
            Assert.Equal(2m, userConfigDB.getUserConfigByConfigMastID(setting).Tables[0].Rows[0]["NumValue"]);

            ds.Tables["UserConfig"].Rows[0]["NumValue"] = 3m;
            userConfigDB.post(ds, EntryEnum.Modify, "#LOC1", "#LOC1", "#ADMIN");
            // The user's 3 comes back although the user has no AppUser row.
            Assert.Equal(3, new ConfigMastDB().getConfigNByID(setting, userId));
            DataSet filled = new DataSet();
            userConfigDB.fillConfigMastALL(filled, "ConfigMast.ParentId = '" + parent + "'");
            // Filling by condition has no software filter, so both settings are returned.
            Assert.Equal(2, filled.Tables["ConfigMast"].Rows.Count);

            DataSet sub = new DataSet();
            userConfigDB.fillConfigSub(sub, setting);
            string subId = Unique("CS");
            Add(sub, "ConfigSub", "ConfigSubId", subId, "ConfigMastID", setting, "ConfigCode", "A", "AnyValue", "Option A", "PrintOrder", 1, "TNo", "1");
            userConfigDB.postConfigSub(sub, EntryEnum.Create);
            Assert.Equal("Option A", new ConfigMastDB().getConfigSubCValue(subId));

            string sms = Unique("SM");
            Sql("INSERT INTO SMSMast (SMSMastId, Name, R, T) VALUES (@p0, 'Mail', 0, 0)", sms);
            // InnerLTNo is written on the SMSMast rows that match the condition.
            userConfigDB.setSMSMailLastEdtTNo("000000000123", "SMSMast.SMSMastId = '" + sms + "'");
            DataBase db = new DataBase();
            using (IDbConnection cn = db.GetConnection())
                Assert.Equal("000000000123", db.ExecuteScalar(cn, CommandType.Text, "SELECT InnerLTNo FROM SMSMast WHERE SMSMastId = '" + sms + "'"));
        }

        [Fact]
        public void TheEffectiveValueComesFromTheUserThenTheRuleSetThenTheDefault()
        {
            string setting = Setting(), ruleSetId = Unique("RS"), userId = Unique("US"), otherUser = Unique("US");
            Sql("INSERT INTO AppUser (AppUserID, AppUserName, RuleSetID, R, T) VALUES (@p0, @p1, @p2, 0, 0)", userId, Unique("usr"), ruleSetId);
            ConfigMastDB configMastDB = new ConfigMastDB();
            // With no stored values, the number is 5, the date is 1800-01-01 and the text is the
            // AnyValue 'any'.
            Assert.Equal(5, configMastDB.getConfigNByID(setting, userId));
            Assert.Equal(new DateTime(1800, 1, 1), configMastDB.getConfigDByID(setting, userId));
            Assert.Equal("any", configMastDB.getConfigSByID(setting, userId));

            Value(setting, 6, "RuleSetID", ruleSetId);
            // The rule set's 6 beats the default, and the user's 7 beats the rule set. The other
            // user has no AppUser row and gets 5.
            Assert.Equal(6, configMastDB.getConfigNByID(setting, userId));
            Value(setting, 7, "AppUserID", userId);
            Assert.Equal(7, configMastDB.getConfigNByID(setting, userId));
            Assert.Equal(5, configMastDB.getConfigNByID(setting, otherUser));
            Common.Model.Config config = configMastDB.getConfigObjectByID(setting, userId);
            Assert.Equal(7m, config.numValue);
            // All three values come from the same user row, so 7 and "v7".
            Assert.Equal(7, config.intNumValue);
            Assert.Equal("v7", config.charValue);
        }

        [Fact]
        public void AccountValuesFallBackFromAccountToGroupToDefault()
        {
            string setting = Setting(), userId = Unique("US"), account = Unique("AC"), act = Unique("AA"), otherAct = Unique("AA");
            ConfigMastDB configMastDB = new ConfigMastDB();
            Value(setting, 8, "AcActId", act);
            // The act's value of 8 applies to any user. The user-specific 9 is preferred, and an
            // act without values gives the default 5.
            Assert.Equal(8, configMastDB.getAcConfigNByAcActID(setting, act, userId));
            Value(setting, 9, "AcActId", act, "AppUserID", userId);
            Assert.Equal(9, configMastDB.getAcConfigNByAcActID(setting, act, userId));
            Assert.Equal("v9", configMastDB.getAcConfigSByAcActID(setting, act, userId));
            Assert.Equal(5, configMastDB.getAcConfigNByAcActID(setting, otherAct, userId));
            Value(setting, 4, "AcSuperId", act);
            Assert.Equal("v4", configMastDB.getAcConfigSByAcSuperID(setting, act, userId));
            Value(setting, 10, "AcMastId", account);
            Assert.Equal(10, configMastDB.getAcConfigNByAcMastID(setting, account, userId));
            Value(setting, 11, "AcMastId", account, "AppUserID", userId);
            Assert.Equal(11, configMastDB.getAcConfigNByAcMastID(setting, account, userId));
            string grouped = Unique("AC");
            Sql("INSERT INTO AcMast (AcMastId, Account, Type, AcActId, AcSuperId, R, T) VALUES (@p0, 'Cash', 2, @p1, @p1, 0, 0)", grouped, act);
            // The grouped account has no value of its own. It takes its act's value, 9 for this
            // user and 8 for any other.
            Assert.Equal(9, configMastDB.getAcConfigNByAcMastID(setting, grouped, userId));
            Assert.Equal(8, configMastDB.getAcConfigNByAcMastID(setting, grouped, Unique("US")));
            // An account with no AcMast row throws IndexOutOfRangeException instead of giving the
            // default 5.
            Assert.Throws<IndexOutOfRangeException>(() => configMastDB.getAcConfigNByAcMastID(setting, Unique("AC"), userId));
            Sql("INSERT INTO AcAct (AcActId, Name, R, T) VALUES (@p0, 'Cash in hand', 0, 0)", act);
            AcPermissionDB acPermissionDB = new AcPermissionDB();
            Assert.Equal(new[] { act }, Column(acPermissionDB.getAcPermissionAct("AcMast", "AcMastId = '" + grouped + "'", "acact"), "acactId"));
            Assert.Equal(new[] { grouped }, Column(acPermissionDB.getAcPermissionAct("AcMast", "AcActId = '" + act + "'", "acmast"), "AcMastId"));
            Assert.Equal("Cash", acPermissionDB.getNameByAcMastId(grouped));

            Value(setting, 14, "ConfigLocId", "#LOC3");
            Assert.Equal(14, configMastDB.getAcConfigNByLocID(setting, "#LOC3"));
            // Only #LOC3 has a location value. Any other location gives the default 5.
            Assert.Equal(5, configMastDB.getAcConfigNByLocID(setting, "#LOC4"));
            Sql("INSERT INTO UserConfigForBranch (UserConfigForBranchId, ConfigMastID, AcMastId, AppUserID, DtValue, LocId, R, T) " +
                "VALUES (@p0, @p1, @p2, @p3, '2026-06-01', '#LOC1', 0, 0)", Unique("UB"), setting, account, userId);
            Assert.Equal(new DateTime(2026, 6, 1), configMastDB.getAcConfigDByAcMastIDForBranch(setting, account, userId, "#LOC1"));
            Sql("INSERT INTO UserConfigForBranch (UserConfigForBranchId, ConfigMastID, AcSuperId, DtValue, LocId, R, T) " +
                "VALUES (@p0, @p1, @p2, '2026-07-01', '#LOC1', 0, 0)", Unique("UB"), setting, act);   // the primary group's, for all users
            // The grouped account has no branch row of its own, so it takes the row of its
            // AcSuperId at #LOC1.
            Assert.Equal(new DateTime(2026, 7, 1), configMastDB.getAcConfigDByAcMastIDForBranch(setting, grouped, userId, "#LOC1"));
        }

        [Fact]
        public void TheValueByParameterIsTheOneThatNamesMostAndIsInForce()
        {
            string setting = Setting(), userId = Unique("US"), account = Unique("AC"), act = Unique("AA");
            ConfigMastDB configMastDB = new ConfigMastDB();
            Value(setting, 8, "AcActId", act);
            Value(setting, 9, "AcActId", act, "AppUserID", userId);
            Value(setting, 11, "AcMastId", account, "AppUserID", userId, "ConfigLocId", "#LOC1");
            Value(setting, 12, "AcMastId", account, "AcActId", act, "AppUserID", userId, "ConfigLocId", "#LOC1", "ConfigDt", "2030-01-01");
            // Row 12 names the most but carries ConfigDt 2030-01-01. Without the last argument row
            // 11 wins, and with 2031-01-01 row 12 wins.
            Assert.Equal(11, configMastDB.getConfigNByParameter(setting, userId, account, act, null, "#LOC1", "#SEC1", null));
            Assert.Equal(12, configMastDB.getConfigNByParameter(setting, userId, account, act, null, "#LOC1", "#SEC1", null, "2031-01-01"));
            // At #LOC2 the location rows 11 and 12 drop out, leaving the user's act value of 9.
            // Another user with only the act gets 8.
            Assert.Equal(9, configMastDB.getConfigNByParameter(setting, userId, account, act, null, "#LOC2", "#SEC1", null));
            Assert.Equal("v8", configMastDB.getConfigSByParameter(setting, Unique("US"), null, act, null, "#LOC2", null, null));
            Assert.Equal(5, configMastDB.getConfigNByParameter(setting, null, null, null, null, "#LOC2", null, null));
            Sql("INSERT INTO ConfigMastForBranch (ConfigMastForBranchId, ConfigMastID, NumValue, LocId, R, T) VALUES (@p0, @p1, 13, '#LOC2', 0, 0)", Unique("CB"), setting);
            // With nothing named the default 5 is used, until a ConfigMastForBranch row for #LOC2
            // replaces it with 13.
            Assert.Equal(13, configMastDB.getConfigNByParameter(setting, null, null, null, null, "#LOC2", null, null));
            // the user's own value before the value of the user's rule set
            string member = Unique("US"), rules = Unique("RS");
            Sql("INSERT INTO AppUser (AppUserID, AppUserName, RuleSetID, R, T) VALUES (@p0, @p0, @p1, 0, 0)", member, rules);
            Value(setting, 2, "RuleSetID", rules);
            Value(setting, 4, "AppUserID", member);
            // The user's own 4 wins over the rule set's 2 in both getters.
            Assert.Equal(4, configMastDB.getConfigNByID(setting, member));
            Assert.Equal(4, configMastDB.getConfigNByParameter(setting, member, null, null, null, "#LOC2", null, null));
        }
    }
}

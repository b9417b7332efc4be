using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using Common;
using Xunit;

namespace DataAccess.Tests
{
    /// <summary>Users, log-in, roles, permissions and menus (jobs 37-45) against the SQL Server stand-in.</summary>
    [Collection("db")]
    public class UserConfigTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this log-in runs before every test. Add
        /// reads the branch and user from Settings.
        /// </summary>
        public UserConfigTests(StandIn standIn)
        {
            StandIn.LogIn();
        }

        internal static string Unique(string prefix)
        {
            // The "N" format gives 32 hex digits with no dashes. Taking 12 of them, "usr" becomes
            // a 15-character name, so runs sharing the database do not collide on keys or names.
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        /// <summary>Adds a row as the front end does: the given column values, live, of this branch and user.</summary>
        internal static DataRow Add(DataSet ds, string table, params object[] values)
        {
            DataRow row = ds.Tables[table].NewRow();
            // R 0 and T 0 mark the row as live. The caller's pairs are applied afterwards, so they
            // can override any of these defaults.
            row["R"] = 0;
            row["T"] = 0;
            row["LocId"] = Settings.locationInfo.locationID;
            row["uid"] = Settings.userInfo.userId;
            // SlNo counts rows already in the table, including ones marked deleted, plus one: the
            // third row added gets 3.
            row["SlNo"] = ds.Tables[table].Rows.Count + 1;
            // values are name/value pairs. An odd count fails on the last name with no value.
            for (int i = 0; i < values.Length; i += 2)
                row[(string)values[i]] = values[i + 1];
            ds.Tables[table].Rows.Add(row);
            return row;
        }

        internal static void Log(DataSet ds, string factId, string factTable)
        {
            Add(ds, "LogMast", "LogMastId", new ControlDB().NewPrimaryId("LogMast"), "FactTableId", factId, "FactTblName", factTable);
        }

        /// <summary>Runs setup SQL whose values go in as parameters @p0, @p1, ...</summary>
        internal static void Sql(string text, params object[] values)
        {
            DataBase db = new DataBase();
            DbCommand cmd = db.getSqlStringCommand(text);
            for (int i = 0; i < values.Length; i++)
                db.addInParameter(cmd, "@p" + i, values[i] is int ? DbType.Int32 : values[i] is decimal ? DbType.Decimal : DbType.String, values[i] ?? DBNull.Value);
            // The connection is disposed after the one statement.
            using (IDbConnection cn = db.GetConnection())
                db.ExecuteNonQuery(cn, cmd);
        }

        internal static string[] Column(DataSet ds, string column)
        {
            // Reads only the first table. A DBNull cell comes back as an empty string.
            return ds.Tables[0].Rows.Cast<DataRow>().Select(r => r[column].ToString()).ToArray();
        }

        private static UserDS NewUser(string id, string name, string password)
        {
            UserDS ds = new UserDS();
            // HomeLocId #LOC1, IsAllLoc 1 and IsAllSec 0 are the values the read-back asserts
            // expect.
            Add(ds, "AppUser", "AppUserID", id, "AppUserName", name, "fullname", "Full " + name, "PassWord", password, "HomeLocId", "#LOC1",
                "HOmeSecId", "#SEC1", "IsAllLoc", 1, "IsAllSec", 0, "IsInActive", 0, "IsOnlyView", 0, "PrintOrder", 1, "TNo", TranDB.getTranNo());
            // LogDesc is not set here, yet the posted user reads it back as the user name.
            Log(ds, id, "AppUser");
            return ds;
        }

        private static string PostUser(string name, string password)
        {
            string id = new ControlDB().NewPrimaryId("AppUser");
            new UserDB().post(NewUser(id, name, password), EntryEnum.New);
            return id;
        }

        [Fact]
        public void UsersArePostedReadBackEditedAndListed()
        {
            string name = Unique("usr"), id = PostUser(name, "pw1");
            UserDB userDB = new UserDB();
            UserDS ds = new UserDS();
            userDB.fillByID(ds, id);
            Assert.Equal(name, ds.Tables["AppUser"].Rows[0]["AppUserName"]);
            Assert.Equal(name, ds.Tables["LogMast"].Rows[0]["LogDesc"]);

            ds.Tables["AppUser"].Rows[0]["fullname"] = "Edited";
            userDB.post(ds, EntryEnum.Modify);
            DataRow listed = userDB.getUserList("AppUser.AppUserName = '" + name + "'").Tables[0].Rows[0];
            Assert.Equal("Edited", listed["fullname"]);
            // A user posted with IsInActive 0 lists as TRUE. After updateIsInActive it lists as
            // FALSE.
            Assert.Equal("TRUE", listed["isinactiveTF"]);
            Assert.Equal("Head Office", listed["LocSecName"]);
            Assert.Contains(id, Column(userDB.getAppUsers("#LOC1"), "appuserid"));
            Assert.Equal("#LOC1", userDB.getHomeLocIdByUserName(name));
            Assert.Equal(1, userDB.getIsAllLoc(id));
            Assert.Equal(0, userDB.getIsAllSec(id));

            userDB.updateIsInActive(id);
            Assert.Equal("FALSE", userDB.getUserList("AppUser.AppUserId = '" + id + "'").Tables[0].Rows[0]["isinactiveTF"]);
        }

        [Fact]
        public void UserPostsRefuseDuplicateNamesAndMissingTNoAndDeletesAreHidden()
        {
            string name = Unique("dup"), id = PostUser(name, "pw");
            UserDB userDB = new UserDB();
            // A second id with an existing name is refused on New, and again on Modify below.
            DALException error = Assert.Throws<DALException>(() => userDB.post(NewUser(Unique("ID"), name, "x"), EntryEnum.New));
            Assert.StartsWith("DUPLICATE USER NAME", error.Message);

            string otherId = PostUser(Unique("oth"), "pw");
            UserDS other = new UserDS();
            userDB.fillByID(other, otherId);
            other.Tables["AppUser"].Rows[0]["AppUserName"] = name;
            Assert.StartsWith("DUPLICATE USER NAME", Assert.Throws<DALException>(() => userDB.post(other, EntryEnum.Modify)).Message);

            UserDS noTNo = NewUser(Unique("ID"), Unique("not"), "x");
            noTNo.Tables["AppUser"].Rows[0]["TNo"] = DBNull.Value;
            Assert.Contains("(TNO) is not filled", Assert.Throws<DALException>(() => userDB.post(noTNo, EntryEnum.New)).Message);

            UserDS gone = new UserDS();
            userDB.fillByID(gone, id);
            // R 2 marks the row as deleted for the Delete post. Afterwards the user no longer
            // lists or resolves by name.
            gone.Tables["AppUser"].Rows[0]["R"] = 2;
            userDB.post(gone, EntryEnum.Delete);
            Assert.Empty(userDB.getUserList("AppUser.AppUserId = '" + id + "'").Tables[0].Rows);
            Assert.Null(userDB.getByUserName(name));
            // fillByID still returns the deleted row, but posting a change to it is refused.
            userDB.fillByID(gone = new UserDS(), id);
            gone.Tables["AppUser"].Rows[0]["fullname"] = "Stale";
            Assert.Contains("deleted by other user", Assert.Throws<DALException>(() => userDB.post(gone, EntryEnum.Modify)).Message);
            // Once the holder is deleted, the same name posts again without a duplicate error.
            PostUser(name, "pw");
        }
    
        [Fact]
        public void LogInChecksTheNameAndPasswordAndTracksTheSession()
        {
            string name = Unique("log"), id = new ControlDB().NewPrimaryId("AppUser");
            UserDS ds = NewUser(id, name, "secret");
            ds.Tables["AppUser"].Rows[0]["LastLogSystem"] = "PC-7";
            ds.Tables["AppUser"].Rows[0]["SecurePwd"] = "1";
            UserDB userDB = new UserDB();
            userDB.post(ds, EntryEnum.New);

            // The third argument is a condition that "1=1" leaves open to every row.
            Assert.Equal(id, userDB.authenticateUser(name, "secret", "1=1").Tables[0].Rows[0]["AppUserId"]);
            Assert.Empty(userDB.authenticateUser(name, "Secret!", "1=1").Tables[0].Rows);
            Assert.True(userDB.isValidPassword(name, "secret", "#LOC1"));
            // Returns false for any location but the home #LOC1, even with IsAllLoc 1.
            Assert.False(userDB.isValidPassword(name, "secret", "#LOC9"));
            Assert.Equal("secret", userDB.getPwdByUserId(id));
            Assert.Equal(1, userDB.getIsSecurePwd(id));

            userDB.updateLastLogDt(id, "2026-05-02");
            Assert.Equal(new DateTime(2026, 5, 2), userDB.getByAppUserId(id).Tables[0].Rows[0]["LastLogDt"]);
            Assert.Equal("PC-7", userDB.getLastLogSystemByAppUserId(id));
            // Clearing leaves an empty string, not null.
            Assert.True(DALHelper.ClearLastLogSysByUsername(name));
            Assert.Equal(string.Empty, userDB.getLastLogSystemByAppUserId(id));
        }

        /// <summary>Published menus of a new software: a group and its items, each selectable (MISelect 1).</summary>
        internal static string[] Menus(string softwareId, int count)
        {
            // All ids are made first so every item can point at ids[0] as its parent.
            string[] ids = Enumerable.Range(0, count).Select(i => Unique("MI")).ToArray();
            // Row 0 is the group (Type 1, no parent). The others are items (Type 2) under it, and
            // PrintOrder is the index. A count of 3 gives one group and two items ordered 0, 1, 2.
            for (int i = 0; i < count; i++)
                Sql("INSERT INTO MenuItem (MenuItemID, SoftwareId, MenuName, ParentId, Type, RightsFor, FormId, FormType, MISelect, PrintOrder, R, T) " +
                    "VALUES (@p0, @p1, @p2, @p3, @p4, 'M', @p5, 1, 1, @p6, 0, 0)",
                    ids[i], softwareId, "Menu " + ids[i], i == 0 ? null : ids[0], i == 0 ? 1 : 2, "WinUI." + ids[i], i);
            return ids;
        }

        /// <summary>Posts a role with rights on menus: menu id, then its MISelect, MIModify, MIPrint codes.</summary>
        private static string PostRole(string name, params object[] rights)
        {
            string roleId = new ControlDB().NewPrimaryId("Rolemast");
            UserRoleDS ds = new UserRoleDS();
            Add(ds, "Rolemast", "RolemastID", roleId, "RoleName", name);
            // rights come in fours: menu id, MISelect, MIModify, MIPrint. Eight values make two
            // UserM rows.
            for (int i = 0; i < rights.Length; i += 4)
                Add(ds, "UserM", "UserMID", Unique("UM"), "RolemastID", roleId, "MenuItemID", rights[i], "Type", 2,
                    "MISelect", rights[i + 1], "MIModify", rights[i + 2], "MIPrint", rights[i + 3]);
            Log(ds, roleId, "Rolemast");
            new UserRoleDB().post(ds, EntryEnum.New);
            return roleId;
        }

        [Fact]
        public void RolesArePostedWithTheirMenuRightsAndEdited()
        {
            string sw = Unique("SW");
            string[] menus = Menus(sw, 3);
            string name = Unique("role"), roleId = PostRole(name, menus[1], 1, 1, 0);
            UserRoleDB roleDB = new UserRoleDB();
            UserRoleDS ds = new UserRoleDS();
            roleDB.fillByID(ds, roleId);
            Assert.Equal(name, ds.Tables["Rolemast"].Rows[0]["RoleName"]);
            Assert.Equal(menus[1], ds.Tables["UserM"].Rows[0]["MenuItemID"]);
            Assert.Equal(roleId, roleDB.getByRoleName(name));
            Assert.Contains(roleId, Column(roleDB.getRoles(), "RolemastID"));
            Assert.Single(roleDB.getRolemastListByCondi("Rolemast.RoleName = '" + name + "'", "RoleName").Tables[0].Rows);
            // Codes for a right are 0, 1 and 2. Here 2 is the deny that outweighs a 1 from a role
            // in the effective-rights test.
            Assert.Equal(new[] { "0", "1", "2" }, Column(roleDB.getYesNoDeny(), "IntCode"));
            Assert.True(roleDB.isAssignedMenu(roleId, menus[1]));
            Assert.False(roleDB.isAssignedMenu(roleId, menus[2]));
            DataSet newMenus = roleDB.getNewMenuItems(sw);
            Assert.Equal(3, newMenus.Tables[0].Rows.Count);
            Assert.Equal("Menu " + menus[0], newMenus.Tables[0].Select("MenuItemID = '" + menus[1] + "'")[0]["MenuParentName"]);

            ds.Tables["Rolemast"].Rows[0]["RoleName"] = name + "X";
            ds.Tables["UserM"].Rows[0]["MIPrint"] = 1;
            roleDB.post(ds, EntryEnum.Modify);
            roleDB.fillByID(ds = new UserRoleDS(), roleId);
            Assert.Equal(name + "X", ds.Tables["Rolemast"].Rows[0]["RoleName"]);
            Assert.Equal(1, ds.Tables["UserM"].Rows[0]["MIPrint"]);
            // Null while no user holds the role. The assignment test expects non-null once a user
            // has it.
            Assert.Null(roleDB.checkUserRoleByRoleId(roleId));
        }

        /// <summary>Gives a user roles, own menu rights (menu id, MISelect, MIModify, MIPrint) and account limits (menu id, fact id).</summary>
        private static void Assign(string userId, string[] roles, object[] rights, params string[] limits)
        {
            UserMenuItemDB userMenuItemDB = new UserMenuItemDB();
            UserMenuItemDS ds = new UserMenuItemDS();
            userMenuItemDB.fillByID(ds, userId);
            // Rows whose first column (the key) is null are deleted before the new ones are added,
            // so the posted tables hold only rows with a key.
            foreach (string table in new[] { "UserRole", "UserM", "AcPermission" })
                foreach (DataRow blank in ds.Tables[table].Select(ds.Tables[table].Columns[0].ColumnName + " IS NULL"))
                    blank.Delete();
            foreach (string role in roles)
                Add(ds, "UserRole", "UserRoleID", Unique("UR"), "AppUserID", userId, "RolemastID", role);
            for (int i = 0; i < rights.Length; i += 4)
                Add(ds, "UserM", "UserMID", Unique("UM"), "AppUserID", userId, "MenuItemID", rights[i], "Type", 2,
                    "MISelect", rights[i + 1], "MIModify", rights[i + 2], "MIPrint", rights[i + 3]);
            // limits come in pairs: menu id, then the account or master id the menu is limited to.
            for (int i = 0; i < limits.Length; i += 2)
                Add(ds, "AcPermission", "AcPermissionId", Unique("AP"), "AppUserID", userId, "MenuItemId", limits[i], "FactTableId", limits[i + 1]);
            // Posted as Modify even on the first assignment, because fillByID has already loaded
            // the user.
            userMenuItemDB.post(ds, EntryEnum.Modify);
        }

        [Fact]
        public void MenuRightsRolesAndAccountLimitsAreAssignedToAUser()
        {
            string sw = Unique("SW"), account = Unique("AC");
            string[] menus = Menus(sw, 3);
            string roleName = Unique("role"), roleId = PostRole(roleName, menus[1], 1, 0, 0), userId = PostUser(Unique("usr"), "pw");
            Assign(userId, new[] { roleId }, new object[] { menus[2], 1, 1, 0 }, menus[2], account);

            UserMenuItemDS ds = new UserMenuItemDS();
            new UserMenuItemDB().fillByID(ds, userId);
            Assert.Equal(roleId, ds.Tables["UserRole"].Rows[0]["RolemastID"]);
            Assert.Equal(menus[2], ds.Tables["UserM"].Rows[0]["MenuItemID"]);
            Assert.Equal(account, ds.Tables["AcPermission"].Rows[0]["FactTableId"]);
            // Lists only the user's own rows (menus[2]), not menus[1], which comes through the
            // role.
            Assert.Equal(new[] { menus[2] }, Column(new UserMenuItemDB().getUserMenuItemByAppUserID(userId), "MenuItemId"));
            Assert.Equal(new[] { roleId }, Column(new UserDB().getUserRolemast(userId), "RolemastID"));
            Assert.Equal(menus[2], new AcPermissionDB().getAcPermissionByFactId(account).Tables[0].Rows[0]["MenuItemId"]);
            Assert.NotNull(new UserRoleDB().checkUserRoleByRoleId(roleId));
            Assert.Equal(roleName, new AcPermissionDB().getNameByRolemastId(roleId));
            Assert.Contains(roleId, Column(new AcPermissionDB().getRolemast(), "RolemastID"));
            string entity = Unique("#EN"), master = Unique("AM");
            Sql("INSERT INTO Entity (EntityId, Name, R, T) VALUES (@p0, @p1, 0, 0)", entity, "Entity " + entity);
            Sql("INSERT INTO AllMast (AllMastId, Name, EntityId, Type, R, T) VALUES (@p0, 'Caste A', @p1, 2, 0, 0)", master, entity);
            AllPermissionDB allPermissionDB = new AllPermissionDB();
            Assert.Equal(new[] { entity }, Column(allPermissionDB.getAllPermissionAct("AllMast", "EntityId = '" + entity + "'", "allact"), "EntityId"));
            Assert.Equal(new[] { master }, Column(allPermissionDB.getAllPermissionAct("AllMast", "EntityId = '" + entity + "'", "allmast"), "AllMastId"));
            Assert.Equal("Caste A", allPermissionDB.getNameByAllMastId(master));
            DataSet admin = new UserMenuItemDB().getAdminMenuItem("M", sw);
            // The admin list holds every menu of the software, the group first, in PrintOrder.
            Assert.Equal(menus, Column(admin, "MenuItemID"));
            Assert.Equal(Column(admin, "MenuItemID"), Column(new UserRoleDB().getAdminMenuItem(sw), "MenuItemID"));
        }

        [Fact]
        public void EffectiveRightsJoinRolesAndOwnRowsAndADenyOutweighsAYes()
        {
            string sw = Unique("SW"), account = Unique("AC"), master = Unique("AM");
            string[] menus = Menus(sw, 4);
            string roleId = PostRole(Unique("role"), menus[1], 1, 1, 0, menus[2], 1, 0, 0, menus[3], 1, 0, 0);
            string userId = PostUser(Unique("usr"), "pw");
            // The user's own rows meet the role's rows per menu. For menus[1] the role gives 1,1,0
            // and the own row 0,2,0, which comes out as 1,0,0: a deny (2) in MIModify beats the
            // role's yes, but an own 0 in MISelect does not clear the role's 1. For menus[2], role
            // 1,0,0 and own 0,0,1 come out as 1,0,1.
            Assign(userId, new[] { roleId }, new object[] { menus[1], 0, 2, 0, menus[2], 0, 0, 1 }, menus[2], account, menus[3], master);

            UserDB userDB = new UserDB();
            DataTable rights = userDB.getPermission(userId).Tables[0];
            // Only menus that carry rights rows appear, so the group menus[0] is left out.
            Assert.Equal(new[] { menus[1], menus[2], menus[3] }, rights.Rows.Cast<DataRow>().Select(r => r["MenuItemID"].ToString()));
            Assert.Equal(new object[] { 1, 0, 0 }, new[] { "MISelect", "MIModify", "MIPrint" }.Select(c => rights.Rows[0][c]));
            Assert.Equal(new object[] { 1, 0, 1 }, new[] { "MISelect", "MIModify", "MIPrint" }.Select(c => rights.Rows[1][c]));
            Assert.Single(userDB.getPermission(menus[2], userId).Tables[0].Rows);
            Assert.Equal(3, new MenuMastDB().getMenuItemByAppUserID(userId).Tables[0].Rows.Count);
            Assert.Equal(3, new UserMenuItemDB().getUserRoleByAppUserID(userId).Tables[0].Rows.Count);

            // menus[2] is limited to one account, so another account gives no row. menus[1] has no
            // limit, so any account passes.
            Assert.Single(userDB.getPermission(menus[2], account, userId).Tables[0].Rows);
            Assert.Empty(userDB.getPermission(menus[2], Unique("AC"), userId).Tables[0].Rows);
            Assert.Single(userDB.getPermission(menus[1], Unique("AC"), userId).Tables[0].Rows);
            // menus[3] is limited to a master id, passed as the fourth argument with the account
            // left null.
            Assert.Single(userDB.getPermission(menus[3], null, master, userId).Tables[0].Rows);
            Assert.Empty(userDB.getPermission(menus[3], null, Unique("AM"), userId).Tables[0].Rows);

            Assert.Equal(new[] { menus[1], menus[2], menus[3] }, Column(userDB.getSubPermission(menus[0]), "MenuItemID"));
            Assert.False(userDB.hasAdminRole(userId));
            // The id #Admin counts as admin without any role being assigned here.
            Assert.True(userDB.hasAdminRole("#Admin"));
            // fillByID reloads the existing role, so the user keeps the first role and gains
            // #ADMINROLE. From then on, menus[0], which has no rights row, is granted, and the
            // denied MIModify on menus[1] reads back as 1.
            Assign(userId, new[] { "#ADMINROLE" }, new object[0]);
            Assert.True(userDB.hasAdminRole(userId));
            Assert.Single(userDB.getPermission(menus[0], userId).Tables[0].Rows);
            Assert.Equal(1, userDB.getPermission(menus[1], userId).Tables[0].Rows[0]["MIModify"]);
        }

        [Fact]
        public void MenusAreDesignedPublishedAndEdited()
        {
            string sw = Unique("SW"), swName = Unique("Soft"), group = Unique("MD"), item = Unique("MD");
            MenuDesignerItemDS ds = new MenuDesignerItemDS();
            Add(ds, "Software", "SoftwareId", sw, "SoftwareName", swName);
            Add(ds, "MenuDesignerItem", "MenuDesignerItemID", group, "SoftwareId", sw, "MenuName", "Masters", "AppUserID", "#ADMIN",
                "Type", 1, "RightsFor", "M", "PrintOrder", 1);
            Add(ds, "MenuDesignerItem", "MenuDesignerItemID", item, "SoftwareId", sw, "MenuName", "Users", "AppUserID", "#ADMIN",
                "ParentId", group, "MenuHeadId", group, "Type", 2, "RightsFor", "M", "FormId", "WinUI." + item, "FormType", 3, "MISelect", 1, "PrintOrder", 2);
            Log(ds, sw, "Software");
            MenuMastDB menuMastDB = new MenuMastDB();
            // The designer set is posted with Create, not New.
            menuMastDB.post(ds, EntryEnum.Create);

            menuMastDB.fillByID(ds = new MenuDesignerItemDS(), sw);
            Assert.Equal(swName, ds.Tables["Software"].Rows[0]["SoftwareName"]);
            Assert.Equal(2, ds.Tables["MenuDesignerItem"].Rows.Count);
            Assert.Equal(sw, menuMastDB.getBySoftwareName(swName));
            // Each software lists as its id, a dash, then its name.
            Assert.Contains(sw + "-" + swName, Column(menuMastDB.getSoftwareList(), "SoftwareName"));
            Assert.Equal(new[] { group, item }, Column(menuMastDB.getDesignerMenuItemByAppUserID("#ADMIN", "M", sw), "MenuItemID"));
            Assert.Equal(new[] { group, item }, Column(new MenuPakageDB().getDesignerMenuItemByAppUserID("#ADMIN", sw), "MenuItemID"));
            Assert.Contains(group, Column(menuMastDB.getDesignerMenuItemByAppUserID("#ADMIN"), "MenuItemID"));
            Assert.Empty(menuMastDB.getDesignerMenuItemByAppUserID(Unique("US"), "M", sw).Tables[0].Rows);   // another user has none designed
            Assert.Equal("WinUI." + item, menuMastDB.getMenuDesignerByMenuItemId(item).Tables[0].Rows[0]["FormId"]);
            Assert.True(menuMastDB.getTotMenus() >= 2);

            // The lookups below expect this call to have copied the designer rows into the
            // published menu.
            menuMastDB.setMenuItemfromDesigner();
            Assert.Equal("WinUI." + item, menuMastDB.getClassName(item));
            Assert.Equal("WinUI." + item, menuMastDB.getFormIDByMenuItemId(item));
            Assert.Equal("Masters", menuMastDB.getMenuParentName(item));
            Assert.Equal(new[] { item }, Column(new UserDB().getSubPremissionByMenuHeadId(group), "MenuItemID"));
            // Set only for the two lookups below, and reset in finally so later tests do not see
            // this software.
            Settings.softwareInfo.softwareId = sw;
            try
            {
                Assert.Equal(item, menuMastDB.getMenuItemIdByFormID("WinUI." + item, "Type = 2"));
                Assert.Equal(3, menuMastDB.getFormTypeByMenuItemID(item));
            }
            finally
            {
                Settings.softwareInfo.softwareId = string.Empty;
            }

            MenuItemDS published = new MenuItemDS();
            menuMastDB.fillMenuByID(published, sw);
            published.Tables["MenuItem"].Select("MenuItemID = '" + item + "'")[0]["MenuName"] = "App users";
            menuMastDB.postMenu(published, EntryEnum.Modify);
            Assert.Equal("App users", menuMastDB.getByMenuItemId(item).Tables[0].Rows[0]["MenuName"]);
        }

        [Fact]
        public void MenuPackagesArePostedEditedAndDeleted()
        {
            string id = new ControlDB().NewPrimaryId("PakageMast"), name = Unique("pkg");
            MenuPakageDS ds = new MenuPakageDS();
            Add(ds, "PakageMast", "PakageMastId", id, "Name", name, "mid", "#MENU1");
            Log(ds, id, "PakageMast");
            MenuPakageDB pakageDB = new MenuPakageDB();
            pakageDB.post(ds, EntryEnum.New);

            pakageDB.fillByID(ds = new MenuPakageDS(), id);
            Assert.Equal(name, ds.Tables["LogMast"].Rows[0]["LogDesc"]);
            Assert.Equal(id, pakageDB.getByPakageName(name));
            Assert.Equal("#MENU1", pakageDB.getentityproperty(id).Tables[0].Rows[0]["mid"]);
            ds.Tables["PakageMast"].Rows[0]["Name"] = name + "X";
            pakageDB.post(ds, EntryEnum.Modify);
            Assert.Equal(new[] { id }, Column(pakageDB.getPakageListByCondi("PakageMast.Name LIKE '" + name + "%'", "Name"), "PakageMastId"));

            // As with users, R 2 marks the package deleted before the Delete post.
            ds.Tables["PakageMast"].Rows[0]["R"] = 2;
            pakageDB.post(ds, EntryEnum.Delete);
            Assert.Empty(pakageDB.getPakageListByCondi("PakageMast.Name LIKE '" + name + "%'", "Name").Tables[0].Rows);
        }

        [Fact]
        public void FavouritesAreKeptPerUserAndNeedATNo()
        {
            string sw = Unique("SW"), userId = Unique("US");
            string[] menus = Menus(sw, 3);
            FavoriteDB favoriteDB = new FavoriteDB();
            DataSet ds = favoriteDB.fillByID(new DataSet(), userId);
            string tno = TranDB.getTranNo();
            DataRow first = Add(ds, "Favorite", "FavoriteId", Unique("FV"), "AppUserId", userId, "MenuItemId", menus[1], "PrintOrder", 1, "TNo", tno);
            Add(ds, "Favorite", "FavoriteId", Unique("FV"), "AppUserId", userId, "MenuItemId", menus[2], "PrintOrder", 2, "TNo", tno);
            favoriteDB.post(ds, EntryEnum.New);

            Assert.Equal(new[] { menus[1], menus[2] }, Column(favoriteDB.getFavoriteByappUserID(userId, sw), "MenuItemId"));
            Assert.Empty(favoriteDB.getFavoriteByappUserID(userId, Unique("SW")).Tables[0].Rows);
            Assert.Equal(first["FavoriteId"], favoriteDB.getFavoriteMenuIsExist(menus[1], userId));
            // A menu with no favourite gives an empty string, not null.
            Assert.Equal(string.Empty, favoriteDB.getFavoriteMenuIsExist(menus[0], userId));
            Assert.Equal(first["FavoriteId"], favoriteDB.getByMenuItemId(menus[1]));

            ds = favoriteDB.fillByID(new DataSet(), userId);
            // Only the second favourite is marked, so one row is left after the Delete post.
            ds.Tables[0].Rows[1].Delete();
            favoriteDB.post(ds, EntryEnum.Delete);
            Assert.Equal(new[] { menus[1] }, Column(favoriteDB.fillByID(new DataSet(), userId), "MenuItemId"));

            // The set is filled for some other user and gets a row with no TNo, so the post must
            // fail.
            ds = favoriteDB.fillByID(new DataSet(), Unique("US"));
            Add(ds, "Favorite", "FavoriteId", Unique("FV"), "AppUserId", userId, "MenuItemId", menus[0]);
            Assert.Contains("(TNO) is not filled", Assert.Throws<DALException>(() => favoriteDB.post(ds, EntryEnum.New)).Message);
        }

        [Fact]
        public void FormsAndReportsAreRegisteredAndEdited()
        {
            string formId = Unique("WinUI.F"), reportId = Unique("RP"), sourceId = Unique("SR");
            FormDS formDS = new FormDS();
            Add(formDS, "Form", "FormId", formId, "Remark", "Users form");
            FormDB formDB = new FormDB();
            formDB.post(formDS, EntryEnum.New);
            Assert.Equal(formId, formDB.getFormIDIsExist(formId));
            // An unknown form id gives an empty string, not null.
            Assert.Equal(string.Empty, formDB.getFormIDIsExist(Unique("WinUI.F")));
            formDS.Tables["Form"].Rows[0]["Remark"] = "App users form";
            formDB.post(formDS, EntryEnum.Modify);
            Assert.Equal("App users form", formDB.getByCondi("Form.FormId = '" + formId + "'").Tables[0].Rows[0]["Remark"]);

            ReportDetDS reportDS = new ReportDetDS();
            Add(reportDS, "Report", "ReportId", reportId, "FormId", formId, "Remark", "User list");
            ReportDetDB reportDB = new ReportDetDB();
            reportDB.post(reportDS, EntryEnum.New);
            ReportDetDS filled = new ReportDetDS();
            reportDB.fillByID(filled, reportId);
            Assert.Equal("User list", filled.Tables["Report"].Rows[0]["Remark"]);
            Assert.Equal(reportId, reportDB.getReportIDIsExist(reportId));
            Assert.Equal(formId, reportDB.getFormID(reportId));
            filled.Tables["Report"].Rows[0]["Remark"] = "Users";
            reportDB.post(filled, EntryEnum.Modify);
            Assert.Equal("Users", reportDB.getByCondi("Report.FormId = '" + formId + "'").Tables[0].Rows[0]["Remark"]);

            Sql("INSERT INTO Source (SourceId, Fname, R, T) VALUES (@p0, 'users.rpt', 0, 0)", sourceId);
            Assert.Equal("users.rpt", new SourceDB().getFname(sourceId));
        }
}
}

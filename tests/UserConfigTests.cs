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
        public UserConfigTests(StandIn standIn)
        {
            StandIn.LogIn();
        }

        internal static string U(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        /// <summary>Adds a row as the front end does: the given column values, live, of this branch and user.</summary>
        internal static DataRow Add(DataSet ds, string table, params object[] values)
        {
            DataRow row = ds.Tables[table].NewRow();
            row["R"] = 0;
            row["T"] = 0;
            row["LocId"] = Settings.locationInfo.locationID;
            row["uid"] = Settings.userInfo.userId;
            row["SlNo"] = ds.Tables[table].Rows.Count + 1;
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
            using (IDbConnection cn = db.GetConnection())
                db.ExecuteNonQuery(cn, cmd);
        }

        internal static string[] Column(DataSet ds, string column)
        {
            return ds.Tables[0].Rows.Cast<DataRow>().Select(r => r[column].ToString()).ToArray();
        }

        private static UserDS NewUser(string id, string name, string password)
        {
            UserDS ds = new UserDS();
            Add(ds, "AppUser", "AppUserID", id, "AppUserName", name, "fullname", "Full " + name, "PassWord", password, "HomeLocId", "#LOC1",
                "HOmeSecId", "#SEC1", "IsInActive", 0, "IsOnlyView", 0, "PrintOrder", 1, "TNo", TranDB.getTranNo());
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
            string name = U("usr"), id = PostUser(name, "pw1");
            UserDB userDB = new UserDB();
            UserDS ds = new UserDS();
            userDB.fillByID(ds, id);
            Assert.Equal(name, ds.Tables["AppUser"].Rows[0]["AppUserName"]);
            Assert.Equal(name, ds.Tables["LogMast"].Rows[0]["LogDesc"]);

            ds.Tables["AppUser"].Rows[0]["fullname"] = "Edited";
            userDB.post(ds, EntryEnum.Modify);
            DataRow listed = userDB.getUserList("AppUser.AppUserName = '" + name + "'").Tables[0].Rows[0];
            Assert.Equal("Edited", listed["fullname"]);
            Assert.Equal("TRUE", listed["isinactiveTF"]);
            Assert.Equal("Head Office", listed["LocSecName"]);
            Assert.Contains(id, Column(userDB.getAppUsers("#LOC1"), "appuserid"));

            userDB.updateIsInActive(id);
            Assert.Equal("FALSE", userDB.getUserList("AppUser.AppUserId = '" + id + "'").Tables[0].Rows[0]["isinactiveTF"]);
        }

        [Fact]
        public void UserPostsRefuseDuplicateNamesAndMissingTNoAndDeletesAreHidden()
        {
            string name = U("dup"), id = PostUser(name, "pw");
            UserDB userDB = new UserDB();
            DALException error = Assert.Throws<DALException>(() => userDB.post(NewUser(U("ID"), name, "x"), EntryEnum.New));
            Assert.StartsWith("DUPLICATE USER NAME", error.Message);

            string otherId = PostUser(U("oth"), "pw");
            UserDS other = new UserDS();
            userDB.fillByID(other, otherId);
            other.Tables["AppUser"].Rows[0]["AppUserName"] = name;
            Assert.StartsWith("DUPLICATE USER NAME", Assert.Throws<DALException>(() => userDB.post(other, EntryEnum.Modify)).Message);

            UserDS noTNo = NewUser(U("ID"), U("not"), "x");
            noTNo.Tables["AppUser"].Rows[0]["TNo"] = DBNull.Value;
            Assert.Contains("(TNO) is not filled", Assert.Throws<DALException>(() => userDB.post(noTNo, EntryEnum.New)).Message);

            UserDS gone = new UserDS();
            userDB.fillByID(gone, id);
            gone.Tables["AppUser"].Rows[0]["R"] = 5;
            userDB.post(gone, EntryEnum.Delete);
            Assert.Empty(userDB.getUserList("AppUser.AppUserId = '" + id + "'").Tables[0].Rows);
            Assert.Null(userDB.getByUserName(name));
            userDB.fillByID(gone = new UserDS(), id);
            Assert.Equal(DBNull.Value, gone.Tables["AppUser"].Rows[0]["AppUserName"]);
            PostUser(name, "pw");
        }
    }
}

using System;
using System.Data;
using Common;
using Xunit;

namespace DataAccess.Tests
{
    /// <summary>Generic masters, bill types, pick-list codes, places, PIN codes, IFSC codes, vehicles, words and comments (jobs 23-32).</summary>
    [Collection("db")]
    public class MasterTests
    {
        public MasterTests(StandIn standIn)
        {
            StandIn.LogIn();
        }

        internal static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        /// <summary>A new row of a master as the front end fills it: id, location, user, live, and a TNo.</summary>
        internal static DataRow NewRow(DataSet ds, string table, string idField, string id)
        {
            DataRow row = ds.Tables[table].NewRow();
            row[idField] = id;
            row["LocId"] = Settings.locationInfo.locationID;
            row["uid"] = Settings.userInfo.userId;
            row["R"] = 0;
            row["T"] = 0;
            row["TNo"] = TranDB.getTranNo();
            ds.Tables[table].Rows.Add(row);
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

        internal static object Scalar(string sql)
        {
            DataBase db = new DataBase();
            using (IDbConnection cn = db.GetConnection())
                return db.ExecuteScalar(cn, CommandType.Text, sql);
        }

        internal static void Run(string sql)
        {
            DataBase db = new DataBase();
            using (IDbConnection cn = db.GetConnection())
                db.ExecuteNonQuery(cn, CommandType.Text, sql);
        }

        internal static int Count(DataSet ds, string column, object value)
        {
            int n = 0;
            foreach (DataRow row in ds.Tables[0].Rows)
                if (Equals(row[column], value))
                    n++;
            return n;
        }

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
            Assert.Equal(2, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM AllList WHERE R = 0 AND AllMastId = '" + id + "' AND AllParentId IN ('" + sub + "', '" + group + "')")));
            Assert.Equal(1, new AllmastDB().getByEntityID(entity).Tables[0].Rows.Count);
            Assert.Equal(1, new AllmastDB().getAllListByParentID(group).Tables[0].Rows.Count);
            Assert.Equal(id, new AllmastDB().getListByCondi("Allmast.EntityId = '" + entity + "'").Tables[0].Rows[0]["AllMastId"]);
            Assert.Equal(1, new AllmastGroupDB().getByParentID(group).Tables[0].Rows.Count);

            ds.Tables["Allmast"].Rows[0]["Name"] = name + "X";
            new AllmastDB().post(ds, EntryEnum.Modify);
            Assert.Equal(name + "X", new AllmastDB().getNameByID(id));
            Assert.Equal(3, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM AllList WHERE R = 0 AND AllMastId = '" + id + "'")));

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
            PostAllMast(name, Unique("#E"), "#ROOT", 2, EntryEnum.Add);

            AllmastDS ds = new AllmastDS();
            new AllmastDB().fillByID(ds, id);
            ds.Tables["Allmast"].Rows[0]["R"] = 5;
            new AllmastDB().post(ds, EntryEnum.Delete);
            Assert.Empty(new AllmastDB().getByEntityID(entity).Tables[0].Rows);
            Assert.Equal(0, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM AllList WHERE R = 0 AND AllMastId = '" + id + "'")));
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM DACompany_P.dbo.BackLog WHERE FactId = '" + id + "' AND LogFlag = 1")));
            Assert.Throws<DALException>(() => PostAllMast(name, entity, "#ROOT", 2, EntryEnum.Add));
        }
    }
}

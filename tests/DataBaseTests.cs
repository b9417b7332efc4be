using System;
using System.Data;
using System.Data.Common;
using Common;
using Xunit;

namespace DataAccess.Tests
{
    /// <summary>DataBase (src/DataBase.cs) through the Enterprise Library stand-in against the SQL Server stand-in.</summary>
    [Collection("db")]
    public class DataBaseTests
    {
        private readonly DataBase db = new DataBase();

        /// <summary>
        /// xUnit builds a new instance for every test, so this runs each time. The OBJECT_ID guard
        /// creates the table once and keeps rows from earlier tests, which is why every test works
        /// on new Guid ids.
        /// </summary>
        public DataBaseTests(StandIn standIn)
        {
            using (IDbConnection cn = db.GetConnection())
            {
                db.ExecuteNonQuery(cn, CommandType.Text,
                    "IF OBJECT_ID('TstItem') IS NULL CREATE TABLE TstItem (TstItemId varchar(50) NOT NULL PRIMARY KEY, Name nvarchar(100) NULL, " +
                    "Qty int NULL, Amt decimal(18, 2) NULL, Dt datetime NULL, PhId varchar(20) NULL, EDT datetime NULL, TNo varchar(30) NULL, R int NOT NULL DEFAULT 0, BID varchar(50) NULL)");
            }
        }

        private static string NewId()
        {
            // The "N" format gives 32 hex digits with no dashes, which fits TstItemId's
            // varchar(50) and can sit inside quoted SQL text.
            return Guid.NewGuid().ToString("N");
        }

        [Fact]
        public void CommandsWithTextAndParameters()
        {
            string id = NewId();
            DbCommand insert = db.getSqlStringCommand("INSERT INTO TstItem (TstItemId, Name, Qty, Amt, Dt) VALUES (@id, @name, @qty, @amt, @dt)");
            db.addInParameter(insert, "@id", DbType.String, id);
            db.addInParameter(insert, "@name", DbType.String, "Bolt");
            db.addInParameter(insert, "@qty", DbType.Int32, 7);
            db.addInParameter(insert, "@amt", DbType.Decimal, 12.5m);
            db.addInParameter(insert, "@dt", DbType.DateTime, new DateTime(2026, 5, 1));
            using (IDbConnection cn = db.GetConnection())
            {
                Assert.Equal(1, db.ExecuteNonQuery(cn, insert));
                Assert.Equal("Bolt", db.ExecuteScalar(cn, CommandType.Text, "SELECT Name FROM TstItem WITH (NOLOCK) WHERE TstItemId = '" + id + "'"));
                // The range covers the whole of 2026-05-01, so the midnight value inserted above
                // matches.
                DataRow row = db.ExecuteDataset(cn, CommandType.Text,
                    "SELECT Qty, Amt, Dt FROM TstItem WHERE TstItemId = '" + id + "' AND Dt >= '2026-05-01' AND Dt < '2026-05-02'").Tables[0].Rows[0];
                Assert.Equal(7, row["Qty"]);
                Assert.Equal(12.5m, row["Amt"]);
                Assert.Equal(new DateTime(2026, 5, 1), row["Dt"]);
                using (IDataReader reader = db.ExecuteReader(cn, CommandType.Text, "SELECT Name FROM TstItem WHERE TstItemId = '" + id + "'"))
                {
                    Assert.True(reader.Read());
                    Assert.Equal("Bolt", reader.GetString(0));
                }
            }
        }

        [Fact]
        public void TransactionCommitsOrRollsBack()
        {
            string kept = NewId(), dropped = NewId();
            using (IDbConnection cn = db.GetConnection())
            {
                IDbTransaction t = cn.BeginTransaction(IsolationLevel.ReadCommitted);
                db.ExecuteNonQuery(t, CommandType.Text, "INSERT INTO TstItem (TstItemId) VALUES ('" + kept + "')");
                t.Commit();
                t = cn.BeginTransaction(IsolationLevel.ReadCommitted);
                db.ExecuteNonQuery(t, CommandType.Text, "INSERT INTO TstItem (TstItemId) VALUES ('" + dropped + "')");
                t.Rollback();
                // Only the committed row remains: kept counts 1 and the rolled-back dropped counts
                // 0.
                Assert.Equal(1, db.ExecuteScalar(cn, CommandType.Text, "SELECT COUNT(*) FROM TstItem WHERE TstItemId IN ('" + kept + "', '" + dropped + "')"));
            }
        }

        private DataSet Load(string id)
        {
            DataSet ds = new DataSet();
            using (IDbConnection cn = db.GetConnection())
                db.FillDataset(cn, CommandType.Text, "SELECT TstItemId, Name, Qty, PhId, EDT, TNo, R, BID FROM TstItem WHERE TstItemId = '" + id + "'", ds, new[] { "TstItem" });
            // Column 0 is TstItemId, the first column Load selects.
            ds.Tables[0].PrimaryKey = new[] { ds.Tables[0].Columns[0] };
            return ds;
        }

        private void Post(DataSet ds, EntryEnum entry)
        {
            // A delete gets only the PrepareDSForUpdation property, added by hand; creates and
            // modifies go through prepareDsForUpdation.
            if (entry == EntryEnum.Delete)
                ds.ExtendedProperties.Add("PrepareDSForUpdation", true);
            else
                db.prepareDsForUpdation(ds, "TstItem", entry);
            using (IDbConnection cn = db.GetConnection())
            {
                IDbTransaction t = cn.BeginTransaction(IsolationLevel.ReadCommitted);
                db.UpdateDataset(ds, entry, t, "TstItem", "TstItemId");
                t.Commit();
            }
        }

        [Fact]
        public void UpdateDatasetInsertsUpdatesAndDeletes()
        {
            string id = NewId();
            DataSet ds = Load(id);
            // Values follow Load's column order: TstItemId, Name, Qty, PhId, EDT, TNo, R, BID.
            // PhId is left null here and reads back as #LOC1 after the create.
            ds.Tables[0].Rows.Add(id, "Nut", 3, null, null, "000000000001", 0, null);
            Post(ds, EntryEnum.Create);

            ds = Load(id);
            Assert.Equal("Nut", ds.Tables[0].Rows[0]["Name"]);
            Assert.Equal("#LOC1", ds.Tables[0].Rows[0]["PhId"]);
            ds.Tables[0].Rows[0]["Qty"] = 4;
            Post(ds, EntryEnum.Modify);
            Assert.Equal(4, Load(id).Tables[0].Rows[0]["Qty"]);

            ds = Load(id);
            ds.Tables[0].Rows[0].Delete();
            Post(ds, EntryEnum.Delete);
            Assert.Empty(Load(id).Tables[0].Rows);
        }

        [Fact]
        public void RowChangedByAnotherUserFirstIsRefused()
        {
            string id = NewId();
            DataSet ds = Load(id);
            ds.Tables[0].Rows.Add(id, "Washer", 1, null, null, "000000000001", 0, null);
            Post(ds, EntryEnum.Create);

            // Both copies are read before either is posted, so both hold the same original Qty of
            // 1. Once theirs is posted with 2, mine still carries 1 as its original value, so its
            // post is refused and 2 stays stored.
            DataSet mine = Load(id), theirs = Load(id);
            theirs.Tables[0].Rows[0]["Qty"] = 2;
            Post(theirs, EntryEnum.Modify);
            mine.Tables[0].Rows[0]["Qty"] = 3;
            DALException error = Assert.Throws<DALException>(() => Post(mine, EntryEnum.Modify));
            Assert.IsType<DBConcurrencyException>(error.InnerException);
            Assert.Equal(2, Load(id).Tables[0].Rows[0]["Qty"]);
        }

        [Fact]
        public void ProposedChangeIsWrittenAsACopyAwaitingApproval()
        {
            string id = NewId();
            DataSet ds = Load(id);
            ds.Tables[0].Rows.Add(id, "Rivet", 1, null, null, "000000000001", 0, null);
            Post(ds, EntryEnum.Create);

            ds = Load(id);
            ds.Tables[0].Rows[0]["Qty"] = 9;
            db.prepareDsForUpdation(ds, "TstItem", EntryEnum.Modify);
            // The source row keeps Qty 1. postanyway writes a new row under a new id whose BID is
            // the source id, with Qty 9 and R 11.
            db.postanyway(ds, EntryEnum.Modify);
            DataSet copy = new DataSet();
            using (IDbConnection cn = db.GetConnection())
                db.FillDataset(cn, CommandType.Text, "SELECT TstItemId, Qty, R FROM TstItem WHERE BID = '" + id + "'", copy, new[] { "TstItem" });
            DataRow proposal = copy.Tables[0].Rows[0];
            Assert.NotEqual(id, proposal["TstItemId"]);
            Assert.Equal(9, proposal["Qty"]);
            Assert.Equal(11, proposal["R"]);
            Assert.Equal(1, Load(id).Tables[0].Rows[0]["Qty"]);
        }
    }
}

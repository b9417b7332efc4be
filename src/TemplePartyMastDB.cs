/*
 * Saves and looks up PartyMastTemple records. post stamps a transaction number on new records and
 * prepares the DataSet. It then runs TrackUpdate, UpdateDataset and UpdateDataForHO in that order
 * on one transaction before committing. Any failure is wrapped in a DALException. The lookups
 * return parties matching a condition, places linked through addresstemple and Village, or a party
 * id found by party number.
 */
using System;
using Common;
using System.Data;

namespace DataAccess
{
    public class TemplePartyMastDB
    {
        public TemplePartyMastDB()
        {
        }

        /// <summary>
        /// The number is fetched and written before prepareDsForUpdation, and only for new entries;
        /// edits keep whatever TNo the DataSet already holds.
        /// </summary>
        public Boolean post(TemplePartyMastDS ds, EntryEnum entry)
        {
            try
            {
                DataBase db = new DataBase();
                if (entry == EntryEnum.New)
                {
                    replanceTranNo(ds);
                }
                db.prepareDsForUpdation(ds, TemplePartyMastDS.PartyMastTemple_TABLE, entry);
                using (IDbConnection cn = db.GetConnection())
                {
                    IDbTransaction transaction = cn.BeginTransaction(IsolationLevel.ReadCommitted);
                    db.TrackUpdate(ds, entry, transaction, TemplePartyMastDS.PartyMastTemple_TABLE, TemplePartyMastDS.PartyMastTempleId_FLD);
                    db.UpdateDataset(ds, entry, transaction, TemplePartyMastDS.PartyMastTemple_TABLE, TemplePartyMastDS.PartyMastTempleId_FLD);
                    db.UpdateDataForHO(ds, entry, transaction, TemplePartyMastDS.PartyMastTemple_TABLE, TemplePartyMastDS.PartyMastTempleId_FLD);
                    transaction.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw new DALException("Updation failure", ex, ds);
            }
        }

        public void fillByID(TemplePartyMastDS ds, string PartyMastTempleId)
        {
            DataBase db = new DataBase();
            using (IDbConnection cn = db.GetConnection())
            {
                db.FillDatasetByID(ds, cn, TemplePartyMastDS.PartyMastTempleId_FLD, PartyMastTempleId);
            }
        }

        /// <summary>
        /// condi follows a fixed AND verbatim and must be a non-empty condition; unlike the other
        /// lookups, T is not filtered here.
        /// </summary>
        public System.Data.DataSet partyListByCondi(string condi)
        {
            DataBase db = new DataBase();
            string cmdTxt = @"SELECT PartyMastTempleId,PartyNo,Name FROM dbo.PartyMastTemple WHERE R = 0 AND " + condi;
            using (IDbConnection cn = db.GetConnection())
            {
                return db.ExecuteDataset(cn, CommandType.Text, cmdTxt);
            }
        }

        /// <summary>
        /// Requires at least one row in the PartyMastTemple table, and only the first row gets the
        /// number.
        /// </summary>
        private void replanceTranNo(TemplePartyMastDS ds)
        {
            string tranNo = TranDB.getTranNo();
            DataRow row = ds.Tables["PartyMastTemple"].Rows[0];
            row["TNo"] = tranNo;
        }

        /// <summary>
        /// The inner join drops addresses whose PlaceMastId has no Village row; the id is matched
        /// against addresstemple.PartyMastId with quotes doubled.
        /// </summary>
        public System.Data.DataSet getPlaceByPartyId(string paraPartyMastId)
        {
            DataBase db = new DataBase();
            string cmdTxt=" SELECT addressTemple.PlaceMastId,Village.PlaceName FROM addresstemple INNER JOIN Village " + 
            " ON addresstemple.PlaceMastId = Village.PlaceMastId " + 
            " WHERE addresstemple.R = 0 AND addresstemple.T = 0 AND addresstemple.PartyMastId = '" + (paraPartyMastId ?? string.Empty).Replace("'", "''") + "'";
            using (IDbConnection cn = db.GetConnection())
            {
                return db.ExecuteDataset(cn, CommandType.Text, cmdTxt);
            }
        }

        /// <summary>
        /// 根据部员编号获取部员内码
        /// </summary>
        /// <param name="paraPartyNo"></param>
        /// <returns></returns>
        public string getByPartyNo(string paraPartyNo)
        {
            // Returns the PartyMastTempleId of the first row with R and T 0 for this party number,
            // cast to string.
            DataBase db = new DataBase();
            string cmdTxt = "SELECT PartyMastTemple.PartyMastTempleId FROM PartyMastTemple WHERE " +
                            "PartyMastTemple.R=0 AND PartyMastTemple.T=0 AND PartyMastTemple.PartyNo ='" + (paraPartyNo ?? string.Empty).Replace("'", "''") + "'";

            using (IDbConnection cn = db.GetConnection())
            {
                return (string)db.ExecuteScalar(cn, CommandType.Text, cmdTxt);
            }
        }

     

    }
}

/*
 * Reads integration status from SyncMast and PhSyncMast joined to LocSec names, and VPN sync rows
 * from VpnSync, each call opening its own DataBase connection and returning a DataSet. Both status
 * queries keep only each location's latest Tdt row. Condition strings from callers are spliced
 * into the SQL as given, while the single id passes through EscapeSql.
 */
using System;
using System.Data;

namespace DataAccess
{
    /// <summary>
    /// This class is used for get Integration status of each branch (selection is based on SyncMast combined with LocSec)
    /// </summary>
    public class IntegStatusDB
    {

        public IntegStatusDB()
        {
        }
        public DataSet getIntegrationStatusByCondi(string commonCondiString)
        {
            DataBase db = new DataBase();
            // The latest row per location is chosen by text matching: style 120 renders Tdt as
            // fixed-width, year-first text, so the grouped LocId+max(text) equals LocId+text only
            // for that location's newest Tdt. commonCondiString is inserted in both the outer
            // WHERE and the grouping subquery, so it must be valid SQL in both places.
            string strSql = " SELECT SyncMast.LocId, LocSec.Name, CAST(SyncMast.Tdt AS VARCHAR) AS ToDate, "
                                + "  LastBackupdt as Last_Backup_Date, IsViaVPN as ViaVPN "
                                + "  FROM SyncMast   "
                                + " INNER JOIN LocSec ON SyncMast.LocId=LocSec.LocSecId and LocSec.R=0 and LocSec.T=0  "
                                + " WHERE SyncMast.R=0 and SyncMast.T=0 and " + commonCondiString + " "
                                + " and SyncMast.locid+convert(char(20), SyncMast.tdt,120)  "
                                + " in ( Select locid+max(convert(char(20), SyncMast.tdt,120))  "
                                + " from SyncMast where SyncMast.r=0 and SyncMast.t=0 and " + commonCondiString + " group by locid ) "
                                + " order by SyncMast.tdt, SyncMast.LocId, locsec.name, SyncMast.fdt ";
            using (IDbConnection cnn = db.GetConnection())
            {
                return db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
        }

        public DataSet getIntegrationStatus_P_ByCondi(string commonCondiString)
        {
            DataBase db = new DataBase();
            // {DB} marks the LocSec references that must keep pointing at the starting database.
            // PhSyncMast is left unqualified, so it resolves in whatever database the connection
            // is using when the query runs.
            string strSql = " SELECT {DB}.LocSec.Name, CAST(PhSyncMast.Tdt AS VARCHAR) AS ToDate, IsViaVPN as ViaVPN   "
                                       + " FROM PhSyncMast   "
                                       + " INNER JOIN {DB}.LocSec ON PhSyncMast.LocId={DB}.LocSec.LocSecId AND {DB}.LocSec.R=0 AND {DB}.LocSec.T=0  "
                                       + " WHERE PhSyncMast.R=0 AND PhSyncMast.T=0 and " + commonCondiString + " and PhSyncMast.locid+convert(char(20),PhSyncMast.tdt,120)  "
                                       + " in ( Select locid+max(convert(char(20),PhSyncMast.tdt,120))  "
                                       + " from PhSyncMast where PhSyncMast.r=0 and PhSyncMast.t=0 and " + commonCondiString + " group by locid ) "
                                       + " order by PhSyncMast.tdt, {DB}.locsec.name, PhSyncMast.fdt ";
            using (IDbConnection cnn = db.GetConnection())
            {
                // The name is read before ChangeDatabase, so {DB} becomes the original database
                // plus ".DBO".
                string dbName = cnn.Database;
                strSql = strSql.Replace("{DB}", dbName + ".DBO") ;

                // When the setting is 0, the query runs in a database named after the current one
                // with "_P" appended; for example, Acc becomes Acc_P.
                if (Common.Settings.softwareInfo.IsPDataInSameDB == 0)
                {
                    cnn.ChangeDatabase(dbName+"_P");
                }
                
                return db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
        }
        /// <summary>
        /// Get Status of VPN Sync for corresponding branch
        /// </summary>
        /// <param name="strLocId"></param>
        /// <returns></returns>
        public DataSet getVpnSyncStatusByLocId(string strLocId)
        {
            DataBase db = new DataBase();
            // An IsDataP of 1 is labelled 'Main DB'; any other value, NULL included, is labelled
            // 'Photo DB'.
            string strSql = " SELECT BranchPhID, LastBrCDt as UpdateDT, LgnDtAtHo as HOLoginDT, LgnDtAtBr as BranchLoginDT, case (IsDataP) when 1 then 'Main DB' else 'Photo DB' end as DatabaseType from VpnSync where R=0 and T=0 and PhId='" + EscapeSql(strLocId) + "'";
            using (IDbConnection cnn = db.GetConnection())
            {
                return db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its quoted literal, so O'Neil
        /// becomes O''Neil. A null value is returned as null, and concatenation turns it into an
        /// empty literal.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }//Class Ends
}

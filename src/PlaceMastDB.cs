/*
 * Reads and writes the place hierarchy. State rows point to a country, District rows to a state
 * and Taluk rows to a district through PlaceParentId, and the Village view carries each village's
 * taluk, district, state and country ids and names. post saves one PlaceMastDS record: a new
 * record gets a fresh transaction number, then a read-committed transaction checks that no other
 * live row under the same parent has the same name, tracks the change, fills the log description,
 * writes the rows and commits. The other methods each open their own DataBase connection, run one
 * SELECT built as text with quoted values passed through escapeSqlValue, and return a DataSet or a
 * single string.
 */
namespace DataAccess
{
    using System;
    using System.Data;
    using System.Data.SqlClient;

    /// <summary>
    /// Summary description for PlaceMastDB.
    /// </summary>
    public class PlaceMastDB
    {

        public PlaceMastDB()
        {            
        }


        /// <summary>
        /// Insert update
        /// </summary>
        public bool post(Common.PlaceMastDS ds, Common.EntryEnum entry)
        {
            // Only row 0 of the PlaceMast table is validated and copied into the log, so the
            // record being saved must be the first row. The dataset is prepared before the
            // connection opens. A failure in replanceTranNo or prepareDsForUpdation is therefore
            // still wrapped as a DALException, but no transaction exists yet to dispose.
            DataBase dataBase = new DataBase();
            IDbTransaction tran = null;
            try
            {
                if (entry == Common.EntryEnum.New)
                {
                    // Only new records get a number from TranDB.getTranNo. Edits keep the TNO
                    // already in the row.
                    replanceTranNo(ds);
                }
                dataBase.prepareDsForUpdation(ds, Common.PlaceMast.TABLE, entry);
                using (IDbConnection cn = dataBase.GetConnection())
                {
                    tran = cn.BeginTransaction(IsolationLevel.ReadCommitted);
                    // The duplicate-name check reads through the same transaction that will write
                    // the row.
                    if (!validatePlaceName(ds.Tables[Common.PlaceMast.TABLE].Rows[0], entry, tran, dataBase))
                    {
                        throw new Exception("DUPLICATE PLACE NAME");
                    }
                    dataBase.TrackUpdate(ds, entry, tran, Common.PlaceMast.TABLE, Common.PlaceMast.PLACEMASTID_FLD);
                    // Copies the place name into the log row's description after TrackUpdate has
                    // run. The LogMast table must hold at least one row by this point, or the
                    // indexer throws and the whole save is reported as a failure.
                    ds.Tables[Common.LogMast.TABLE].Rows[0][Common.LogMast.LOGDESC_FLD] = ds.Tables[Common.PlaceMast.TABLE].Rows[0][Common.PlaceMast.PLACENAME_FLD];
                    dataBase.UpdateDataset(ds, entry, tran, Common.PlaceMast.TABLE, Common.PlaceMast.PLACEMASTID_FLD);
                    dataBase.UpdateDataForHO(ds, entry, tran, Common.PlaceMast.TABLE, Common.PlaceMast.PLACEMASTID_FLD);
                    // Commit happens only after every write has returned. On an exception the
                    // finally block disposes the transaction, and no commit is called here.
                    tran.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                // The original message is kept and tagged, so a duplicate name surfaces as
                // "DUPLICATE PLACE NAME [Updatefailure]".
                throw new Common.DALException(ex.Message + " [Updatefailure]", ex, ds);
            }
            finally
            {
                if (tran != null)
                {
                    tran.Dispose();
                }
            }
        }
        public void fillByID(Common.PlaceMastDS ds, string placeMastId)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection connection = dataBase.GetConnection())
            {
                dataBase.FillDatasetByID(ds, connection, Common.PlaceMast.PLACEMASTID_FLD, placeMastId);
            }
        }

        /// <summary>
        /// Overwrites the TNO field of row 0 with the next number from TranDB. post calls it only
        /// for EntryEnum.New.
        /// </summary>
        private void replanceTranNo(Common.PlaceMastDS ds)
        {

            string NewTranNo = TranDB.getTranNo();
            DataRow PlaceRow = ds.Tables[Common.PlaceMast.TABLE].Rows[0];
            PlaceRow[Common.PlaceMast.TNO_FLD] = NewTranNo;
        }

        /// <summary>
        /// A blank name passes. Otherwise any match blocks a new record, and for an edit only a
        /// match with a different PlaceMastId blocks it. Example: renaming place "P1" to a name
        /// that "P2" already uses under the same parent fails, while saving "P1" under its own name
        /// passes.
        /// </summary>
        private bool validatePlaceName(DataRow myPlaceMastRow, Common.EntryEnum entry, IDbTransaction tran, DataBase dataBase)
        {

            bool boolOK = true;
            if (myPlaceMastRow[Common.PlaceMast.PLACENAME_FLD].ToString() != string.Empty)
            {
                string tempPlaceMastID = getPlaceMastID(myPlaceMastRow, tran, dataBase);
                if (tempPlaceMastID != null)
                {
                    if (tempPlaceMastID != string.Empty)
                    {
                        if ((entry == Common.EntryEnum.New))
                        {
                            boolOK = false;
                        }
                        else if (tempPlaceMastID != myPlaceMastRow[Common.PlaceMast.PLACEMASTID_FLD].ToString())
                        {
                            boolOK = false;
                        }
                    }
                }
            }
            return boolOK;
        }

        /// <summary>
        /// Finds a row with the same parent and the same name among rows with R = 0, so rows with R
        /// set are ignored. The name goes through Common.Utility.CleanString, while the parent id
        /// goes through escapeSqlValue. Two columns are selected, but the scalar result is used as
        /// the id, so PlaceMastId must stay the first column.
        /// </summary>
        private string getPlaceMastID(DataRow myPlaceMastRow, IDbTransaction tran, DataBase dataBase)
        {

            string sqlQry = "SELECT PlaceMastId, PlaceName " +
                            "FROM Placemast " + Common.Settings.dbNoLockString +
                            " WHERE Placemast.PlaceParentId = '" + escapeSqlValue(myPlaceMastRow[Common.PlaceMast.PLACEPARENTID_FLD].ToString()) + "'" +
                            " AND Placemast.PlaceName ='" + Common.Utility.CleanString(myPlaceMastRow[Common.PlaceMast.PLACENAME_FLD].ToString()) + "'" + " AND R = 0";

            return (string)dataBase.ExecuteScalar(tran, CommandType.Text, sqlQry);
        }

        /// <summary>
        /// Returns the id of a place with exactly this name among rows with T = 0 and R = 0. An
        /// empty parentId leaves the parent unfiltered, so the same name under several parents can
        /// match more than one row.
        /// </summary>
        public string getIdByName(string paraName, string parentId)
        {
            DataBase dataBase = new DataBase();
            string sqlcmd = "SELECT placemast.PlaceMastId" +
                            " FROM placemast  " + Common.Settings.dbNoLockString +
                            " WHERE (T = 0) " +
                            "AND (R = 0) " +
                            "AND PlaceName = '" + escapeSqlValue(paraName) + "'";

            if (parentId != string.Empty)
            {
                // A null parentId also reaches this branch. escapeSqlValue returns null, and the
                // concatenation turns the condition into PlaceParentId = ''.
                sqlcmd += " AND PlaceParentId = '" + escapeSqlValue(parentId) + "'";
            }
            string placeMastId;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                placeMastId = (string)dataBase.ExecuteScalar(connection, CommandType.Text, sqlcmd);
            }
            return placeMastId;
        }


        public DataSet getVillageList()
        {
            // Lists every village with its taluk, district, state and country names, sorted by
            // place name.
            DataBase dataBase = new DataBase();
            string sqlCmd = "SELECT villageId,placename,talukname,districtname,statename, countryname" +
                            " FROM village  " + Common.Settings.dbNoLockString +
                            "  ORDER BY placename ";

            DataSet retDS;
            using (IDbConnection cn = dataBase.GetConnection())
            {
                retDS = dataBase.ExecuteDataset(cn, CommandType.Text, sqlCmd);
            }
            return retDS;
        }
        public DataSet getVillageListWithLoc()
        {
            DataBase dataBase = new DataBase();
            // The left outer join keeps villages whose PHId has no LocSec row. For those villages
            // BrName comes back NULL.
            string sqlCmd = "SELECT village.villageId,village.placename,LocSec.Name AS BrName" +
                            " FROM village  " + Common.Settings.dbNoLockString +
                            " LEFT OUTER JOIN LocSec " + Common.Settings.dbNoLockString +
                            " ON village.PHId = LocSec.LocSecId ORDER BY village.placename ";

            DataSet retDS;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                retDS = dataBase.ExecuteDataset(connection, CommandType.Text, sqlCmd);
            }
            return retDS;
        }

        public DataSet getVillageListByName(string paraVillageName)
        {
            DataBase dataBase = new DataBase();
            // Prefix search, e.g. "Ram" matches "Rampur". Only quotes are escaped, so a % or _ in
            // the caller's text still acts as a LIKE wildcard.
            string sqlCmd = "SELECT placename,talukname,districtname,statename,countryname, villageId" +
                            " FROM  Village " + Common.Settings.dbNoLockString + "  WHERE placename like '" + escapeSqlValue(paraVillageName) + "%' ORDER BY placename";

            DataSet retDS;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                retDS = dataBase.ExecuteDataset(connection, CommandType.Text, sqlCmd);
            }
            return retDS;
        }

        /// <summary>
        /// Search villages by locId
        /// </summary>
        public DataSet getVillageListByLocId(string paraLocId)
        {
            DataBase dataBase = new DataBase();
            // Exact match on the view's locid column, sorted by place name.
            string sqlCmd = "SELECT placename,talukname,districtname,statename,countryname, villageId" +
                            " FROM village  " + Common.Settings.dbNoLockString +
                            " WHERE locid = '" + escapeSqlValue(paraLocId) + "' ORDER BY placename";

            DataSet retDS;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                retDS = dataBase.ExecuteDataset(connection, CommandType.Text, sqlCmd);
            }
            return retDS;
        }


        public DataSet getByVillageName(string paraVillageName)
        {
            DataBase dataBase = new DataBase();
            // Exact match on the name, not a prefix match. Several villages sharing the name all
            // come back.
            string sqlCmd = "SELECT placename,talukname,districtname,statename,countryname, villageId" +
                            " FROM village  " + Common.Settings.dbNoLockString +
                            " WHERE PlaceName = '" + escapeSqlValue(paraVillageName) + "' ORDER BY placename";

            DataSet retDS;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                retDS = dataBase.ExecuteDataset(connection, CommandType.Text, sqlCmd);
            }
            return retDS;
        }
        public DataSet getVillageListByCondi(string paraCondi)
        {
            DataBase dataBase = new DataBase();
            // paraCondi is placed after WHERE exactly as written and must be a full condition.
            // Each returned village also carries its taluk, district, state and country ids, so
            // the condition can test any of them.
            string sqlCmd = "SELECT talukid,DistrictId,StateId,CountryId,villageId,placename, talukname,districtname,statename,countryname" +
                            " FROM village  " + Common.Settings.dbNoLockString +
                            " WHERE " + paraCondi + " ORDER BY placename ";
            DataSet retDS;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                retDS = dataBase.ExecuteDataset(connection, CommandType.Text, sqlCmd);
            }
            return retDS;
        }
        public DataSet getVillageListByTalukID(string paraTalukID)
        {
            DataBase dataBase = new DataBase();
            // Only the id and name columns are returned for the given taluk.
            string sqlCmd = "SELECT villageId,placename" +
                            " FROM village  " + Common.Settings.dbNoLockString + " WHERE talukid = '" + escapeSqlValue(paraTalukID) + "' ORDER BY placename ";

            DataSet retDS;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                retDS = dataBase.ExecuteDataset(connection, CommandType.Text, sqlCmd);
            }
            return retDS;
        }
        public DataSet getVillageListByID(string placeMastId)
        {
            DataBase dataBase = new DataBase();
            // placeMastId is matched against the view's villageId, so an id that is not in the
            // Village view returns no rows.
            string sqlCmd = "SELECT villageId,placename" +
                            " FROM village  " + Common.Settings.dbNoLockString + " WHERE villageId = '" + escapeSqlValue(placeMastId) + "'";
            DataSet retDS;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                retDS = dataBase.ExecuteDataset(connection, CommandType.Text, sqlCmd);
            }
            return retDS;
        }
        public DataSet getCountryList()
        {

            DataBase dataBase = new DataBase();
            // Leaves out the row whose countryid is '#ROOT' and sorts the rest by name.
            string sqlCmd = "SELECT countryid,placename" +
                             " FROM Country  " + Common.Settings.dbNoLockString +
                             " WHERE (countryid <> '#ROOT') ORDER BY placename ";
            DataSet retDS;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                retDS = dataBase.ExecuteDataset(connection, CommandType.Text, sqlCmd);
            }
            return retDS;
        }

        public DataSet getStateList()
        {

            DataBase dataBase = new DataBase();
            // Lists all states regardless of country. getStateListByCountryID narrows the list by
            // parent.
            string sqlCmd = "SELECT StateId,placename" +
                             " FROM State  " + Common.Settings.dbNoLockString + " ORDER BY placename ";
            DataSet retDS;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                retDS = dataBase.ExecuteDataset(connection, CommandType.Text, sqlCmd);
            }
            return retDS;
        }

        public DataSet getStateListByCountryID(string paraCountryID)
        {

            DataBase dataBase = new DataBase();
            // A state is a child of a country through PlaceParentId.
            string sqlCmd = "SELECT StateId,placename" +
                            " FROM State  " + Common.Settings.dbNoLockString +
                            " WHERE PlaceParentId= '" + escapeSqlValue(paraCountryID) + "' ORDER BY placename ";
            DataSet retDS;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                retDS = dataBase.ExecuteDataset(connection, CommandType.Text, sqlCmd);
            }
            return retDS;
        }

        public DataSet getStateListByID(string stateID)
        {

            DataBase dataBase = new DataBase();
            string sqlCmd = "SELECT StateId,placename" +
                            " FROM State  " + Common.Settings.dbNoLockString + " WHERE StateId = '" + escapeSqlValue(stateID) + "'";
            DataSet retDS;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                retDS = dataBase.ExecuteDataset(connection, CommandType.Text, sqlCmd);
            }
            return retDS;
        }
        public DataSet getDistrictList(string filterString)
        {

            DataBase dataBase = new DataBase();
            // A null filterString lists every district. Any other value, including an empty
            // string, is appended after WHERE, so an empty string would leave WHERE with no
            // condition.
            string sqlCmd = "SELECT DistrictId,placename" +
                             " FROM District  " + Common.Settings.dbNoLockString;
            if (filterString != null)
            {
                sqlCmd += " WHERE " + filterString;
            }
            sqlCmd += " ORDER BY placename";
            DataSet retDS;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                retDS = dataBase.ExecuteDataset(connection, CommandType.Text, sqlCmd);
            }
            return retDS;
        }

        public DataSet getDistrictListByStateID(string paraStateID)
        {

            DataBase dataBase = new DataBase();
            // A district is a child of a state through PlaceParentId.
            string sqlCmd = "SELECT DistrictId,placename" +
                            " FROM District  " + Common.Settings.dbNoLockString +
                            " WHERE PlaceParentId= '" + escapeSqlValue(paraStateID) + "' ORDER BY placename ";
            DataSet retDS;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                retDS = dataBase.ExecuteDataset(connection, CommandType.Text, sqlCmd);
            }
            return retDS;
        }

        public DataSet getDistrictListByID(string districtID)
        {

            DataBase dataBase = new DataBase();
            string sqlCmd = "SELECT DistrictId,placename" +
                            " FROM District  " + Common.Settings.dbNoLockString +
                            " WHERE DistrictId= '" + escapeSqlValue(districtID) + "'";
            DataSet retDS;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                retDS = dataBase.ExecuteDataset(connection, CommandType.Text, sqlCmd);
            }
            return retDS;
        }
        public DataSet getTalukList()
        {

            DataBase dataBase = new DataBase();
            string sqlCmd = "SELECT talukid,placename" +
                             " FROM Taluk  " + Common.Settings.dbNoLockString + " ORDER BY placename ";
            DataSet retDS;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                retDS = dataBase.ExecuteDataset(connection, CommandType.Text, sqlCmd);
            }
            return retDS;
        }
        public DataSet getTalukListByState(string stateFilterString)
        {
            // Taluk is joined to its parent District so that stateFilterString can test District
            // columns, e.g. District.PlaceParentId for a given state. The string is placed after
            // WHERE as written and must not be empty.
            string sqlCmd = "SELECT Taluk.talukid, Taluk.PlaceName  " +
                              "FROM Taluk " + Common.Settings.dbNoLockString + " INNER JOIN " +
                              " District " + Common.Settings.dbNoLockString + " ON Taluk.PlaceParentId = District.DistrictId " +
                              " WHERE " + stateFilterString + " ORDER BY Taluk.PlaceName";

            DataBase dataBase = new DataBase();
            DataSet retDS;
            using (IDbConnection cn = dataBase.GetConnection())
            {
                retDS = dataBase.ExecuteDataset(cn, CommandType.Text, sqlCmd);
            }
            return retDS;

        }
        public DataSet getTalukListByName(string strPlaceName)
        {

            DataBase dataBase = new DataBase();
            // Prefix match on the taluk name, with the same wildcard behaviour as
            // getVillageListByName.
            string sqlCmd = "SELECT talukid,placename" +
                             " FROM Taluk  " + Common.Settings.dbNoLockString + " where " +
                             "placename like '" + escapeSqlValue(strPlaceName) + "%' ORDER BY " +
                             "placename ";
            DataSet retDS;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                retDS = dataBase.ExecuteDataset(connection, CommandType.Text, sqlCmd);
            }
            return retDS;
        }

        public DataSet getTalukListByDistrictID(string paraDistID)
        {

            DataBase dataBase = new DataBase();
            // A taluk is a child of a district through PlaceParentId.
            string sqlCmd = "SELECT talukid,placename" +
                            " FROM Taluk  " + Common.Settings.dbNoLockString +
                            " WHERE PlaceParentId= '" + escapeSqlValue(paraDistID) + "' ORDER BY placename ";
            DataSet retDS;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                retDS = dataBase.ExecuteDataset(connection, CommandType.Text, sqlCmd);
            }
            return retDS;
        }
        public DataSet getTalukListByID(string talukID)
        {

            DataBase dataBase = new DataBase();
            string sqlCmd = "SELECT talukid,placename" +
                             " FROM Taluk  " + Common.Settings.dbNoLockString +
                             " WHERE talukid= '" + escapeSqlValue(talukID) + "'";
            DataSet retDS;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                retDS = dataBase.ExecuteDataset(connection, CommandType.Text, sqlCmd);
            }
            return retDS;
        }
        public string getTalukIDByPlaceMastID(string paraPlaceMastID)
        {
            // Reads TalukId from the Village view by matching the given id against villageId. No
            // row, or a NULL TalukId, yields an empty string.
            string sqlCmd = "SELECT TalukId " +
                            "FROM Village  " +
                            Common.Settings.dbNoLockString +
                            " WHERE villageId ='" + escapeSqlValue(paraPlaceMastID) + "'";

            DataBase dataBase = new DataBase();
            object retVal;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                retVal = dataBase.ExecuteScalar(connection, CommandType.Text, sqlCmd);
            }
            return ((retVal == null) || (retVal == DBNull.Value)) ? string.Empty : retVal.ToString();
        }

        /// <summary>
        /// Returns the parent id of the specified place.
        /// </summary>
        public string getByID(string placemastId)
        {
            DataBase dataBase = new DataBase();
            // Only rows with both T = 0 and R = 0 count. Unlike getPlaceNameById, the scalar
            // result is cast straight to string and is not mapped to an empty string.
            string sqlQry = "SELECT placemast.placeparentId " +
                            "from placemast  " + Common.Settings.dbNoLockString +
                            " WHERE (T = 0) AND (R = 0) " +
                            "AND placemastId = '" + escapeSqlValue(placemastId) + "'";
            string parentPlaceMastId;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                parentPlaceMastId = (string)dataBase.ExecuteScalar(connection, CommandType.Text, sqlQry);
            }
            return parentPlaceMastId;
        }


        /// <summary>
        /// This method returns village, taluk, district, state and country names from the Village view.
        /// </summary>
        /// <returns>Return type is DataSet.</returns>
        public DataSet getVillageTqDistList()
        {
            // No filter and no ORDER BY, so every village row comes back in whatever order the
            // database returns.
            string sqlCmd = "SELECT villageId, PlaceName, talukname, " +
                "DistrictName, StateName, CountryName   " +
                "FROM Village  " + Common.Settings.dbNoLockString;
            DataBase dataBase = new DataBase();
            DataSet retDS;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                retDS = dataBase.ExecuteDataset(connection, CommandType.Text, sqlCmd);
            }
            return retDS;
        }

        public string getDistictIDByPlaceMastID(string paraPlaceMastID)
        {
            // Same lookup as getTalukIDByPlaceMastID but for DistrictId. An empty string comes
            // back when nothing is found.
            string sqlCmd = "SELECT DistrictId " +
                            "FROM Village  " +
                            Common.Settings.dbNoLockString +
                            " WHERE villageId ='" + escapeSqlValue(paraPlaceMastID) + "'";

            DataBase dataBase = new DataBase();
            object retVal;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                retVal = dataBase.ExecuteScalar(connection, CommandType.Text, sqlCmd);
            }
            return ((retVal == null) || (retVal == DBNull.Value)) ? string.Empty : retVal.ToString();
        }

        /// <summary>
        /// This method returns the place name of the specified placemast id.
        /// </summary>
        /// <param name="placeMastID"></param>
        public string getPlaceNameById(string placeMastID)
        {
            // Only R = 0 is tested here, without the T = 0 condition that getIdByName uses. No
            // match yields an empty string.
            string sqlCmd = "SELECT PlaceName" +
                            " FROM placemast  " + Common.Settings.dbNoLockString +
                            " WHERE R = 0" +
                            " AND PlaceMastId ='" + escapeSqlValue(placeMastID) + "'";

            DataBase dataBase = new DataBase();
            object retVal;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                retVal = dataBase.ExecuteScalar(connection, CommandType.Text, sqlCmd);
            }
            return ((retVal == null) || (retVal == DBNull.Value)) ? string.Empty : retVal.ToString();
        }

        /// <summary>
        /// Returns the village name and talukName, districName, stateName and countryName of the village Id.
        /// </summary>
        /// <param name="villageID"></param>
        /// <returns></returns>
        public DataSet getVillageList(string villageID)
        {
            // Overload of the parameterless getVillageList: the same columns for a single
            // villageId, with no sorting.
            string sqlCmd = "SELECT villageId, PlaceName, Talukname, DistrictName, StateName, CountryName " +
                " FROM Village  " + Common.Settings.dbNoLockString +
                "  WHERE villageId ='" + escapeSqlValue(villageID) + "'";
            DataBase dataBase = new DataBase();
            DataSet retDS;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                retDS = dataBase.ExecuteDataset(connection, CommandType.Text, sqlCmd);
            }
            return retDS;
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside the quoted literal, e.g. Kerala's
        /// becomes Kerala''s. A null value passes through unchanged.
        /// </summary>
        private static string escapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}

/*
 * Reads and updates location and section records in the LocSec table and its companion tables. The
 * class offers one write path and many read queries. post is the only method that writes: it saves
 * the locSec table of a LocDS inside one ReadCommitted transaction, makes sure a FinPeriod row
 * exists for the record's financial year, and sends both changes to the head-office copy before
 * committing. Each read method builds its SQL text by concatenation, escapes single values through
 * sqlText, runs the query on a connection it opens and disposes itself, and returns a DataSet, a
 * value as text or an int flag. No state is kept on the instance; shared inputs come from the
 * static Settings object.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Common;

namespace DataAccess
{
	/// <summary>
	/// Data access class for Loc related operations.
	/// </summary>
	public class LocDB
	{
		/// <summary>
		/// An instance carries no state, and every method creates its own DataBase helper, so any
		/// instance can serve any call.
		/// </summary>
		public LocDB() { }

		#region Actions

        /// <summary>
        /// Saves the first locSec row of ds and its financial period, then returns true after the
        /// commit; every failure inside the transaction reaches the caller as a DALException rather
        /// than a false result.
        /// </summary>
        public bool post(LocDS ds, EntryEnum entry)
		{
			// Starts empty; fillDSForHO fills it with FinPeriod rows so they can be sent to the
			// head-office copy after the insert.
			DataSet dataForHoDS = new DataSet();
			DataBase db = new DataBase();
			// Only the first row is read, so ds must hold at least one locSec row or the indexer
			// throws before any database work starts.
			DataRow locSecRow = ds.Tables["locSec"].Rows[0];
            // The cleaned start and end dates are used both in the SQL text and in DateTime.Parse
            // below; if they do not parse, the method throws here, outside the try block, so the
            // exception is not wrapped in DALException.
            string yearSD = Common.Utility.CleanDate(locSecRow["yearStartDt"].ToString());
            string yearED = Common.Utility.CleanDate(locSecRow["YearEndDt"].ToString());
            string eDT = Common.Utility.CleanDateTime(locSecRow["EDt"].ToString());
			// Looks up an existing FinPeriod row for exactly this start and end date pair,
			// matching only rows whose R and T are both 0.
			string strQuery = "SELECT FinPeriodId FROM FinPeriod WHERE     (R = 0) AND (T = 0) AND YearStartDt ='"+sqlText(yearSD)+"' AND YearEndDt ='"+sqlText(yearED)+"'";
			// The period ID is '#F' followed by the last two characters of the start year and of
			// the end year; a start year ending in 23 and an end year ending in 24 give '#F2324'.
			string str_FinYearId="#F";
			DateTime sd= DateTime.Parse(yearSD);
			string syear  = sd.Year.ToString();
			int y1 = syear.Length;
			DateTime ed = DateTime.Parse(yearED);
			string year = ed.Year.ToString();
			int y2=year.Length;
			// Substring(length - 2, 2) takes the final two characters of the year text, which is
			// where y1 and y2 are used.
			str_FinYearId += syear.Substring(y1-2, 2);
			str_FinYearId +=  year.Substring(y2-2, 2);
			// Built before the transaction but run only when the lookup finds no row; the current
			// location ID from Settings fills both LocId and phid, and eDT is the cleaned EDt
			// value.
			string strInsertQuery="INSERT INTO FinPeriod (FinPeriodId,YearStartDt,YearEndDt,LocId,EDt,phid) VALUES ('" + sqlText(str_FinYearId)+ "','"+ sqlText(yearSD) + "','" + sqlText(yearED) + "','" + sqlText(Settings.locationInfo.locationID) + "','" + sqlText(eDT) + "','" + sqlText(Settings.locationInfo.locationID) + "')"; 
            // Copies the record key into LogDesc on the first LogMast row, so ds must also contain
            // a LogMast table with at least one row.
            ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["locSec"].Rows[0]["locSecId"];
			// Called once on the locSec table, before the connection opens, with the same entry
			// mode that the update calls below receive.
			db.prepareDsForUpdation(ds, "locSec", entry);
			IDbTransaction tran = null;
		
			try
			{
				using(IDbConnection conn = db.GetConnection())
				{
					// Every write below, including the FinPeriod check and insert, runs on this
					// transaction, so nothing is committed unless all steps reach Commit.
					tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
					// These three calls run in this order on the locSec table, each keyed on
					// locSecId: track the change, write it, then send it to the head-office copy.
					db.TrackUpdate(ds, entry, tran, "locSec", "locSecId");
					db.UpdateDataset(ds, entry, tran, "locSec", "locSecId");
                    db.UpdateDataForHO(ds, entry, tran, "locSec", "locSecId");
					// The lookup runs on tran so that the check and the conditional insert belong
					// to the same unit of work as the locSec update.
					DataSet ds1 = db.ExecuteDataset(tran, CommandType.Text, strQuery);
					// A FinPeriod row is inserted only when none matches the two dates; when a row
					// already exists it is left as it is, so posting a record for the same year
					// again adds no second period row.
					if(ds1.Tables[0].Rows.Count == 0 || ds1.Tables[0] == null)
					{
					db.ExecuteNonQuery(tran,CommandType.Text,strInsertQuery);
					}
					// Collects FinPeriod rows for the head-office copy using eDT, then sends them
					// with EntryEnum.New inside the same transaction.
					fillDSForHO(dataForHoDS,  "FinPeriod", eDT, tran);
					db.UpdateDataForHO(dataForHoDS, EntryEnum.New, tran, "FinPeriod", "FinPeriodId");
					// Commit comes last; returning from inside the using block still disposes the
					// connection.
					tran.Commit();
					return true;
				}
			}
			catch (Exception ex)
			{
				// Wraps any failure from the try block, keeping the message with ' [Update
				// failure] ' appended, the original exception as inner exception, and ds for the
				// caller.
				throw new DALException(ex.Message + " [Update failure] ", ex, ds);
			}
			finally
			{
				
			}
		}

		/// <summary>
		/// Passes the open transaction through, so the head-office rows are read within the same
		/// transaction as the FinPeriod insert.
		/// </summary>
		private void fillDSForHO(DataSet dataForHoDS, string strTable, string strEDt, IDbTransaction tran)
		{
			VPN_HelperDB vpnHoDb = new VPN_HelperDB();
			vpnHoDb.fillDSForHO(dataForHoDS, strTable, strEDt, tran);
		}

		/// <summary>
		/// Writes a number fetched from TranDB into TNo on the first locSec row; that row must
		/// exist.
		/// </summary>
		private void replanceTranNo(LocDS ds)
		{
			string strTNo = TranDB.getTranNo();
			DataRow locSecRow = ds.Tables["locSec"].Rows[0];
			locSecRow["TNo"] = strTNo;
		}

		/// <summary>
		/// Doubles each single quote so a value can sit between quotes in SQL text: a'b becomes
		/// a''b. A null stays null, and string concatenation then inserts nothing, which gives the
		/// empty literal ''.
		/// </summary>
		private static string sqlText(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Fills the typed dataset through the helper, matching on the locSecID column, on a
		/// connection that the using block disposes.
		/// </summary>
		public void fillByID(LocDS ds, string locSecID)
		{
			DataBase db = new DataBase();
			using(IDbConnection conn = db.GetConnection())
			{
				db.FillDatasetByID(ds, conn, "locSecID", locSecID);
			}
		}
		/// <summary>
		/// The left join keeps the LocSec row even when no locsecK row exists, in which case the K
		/// columns come back as DBNull. Results land in the table named tblName inside FillableDS.
		/// </summary>
		public void fillDSByID(string strLSID, DataSet FillableDS,  string tblName)
		{
			DataBase dbe = new DataBase();
			string strCommand = "SELECT LocSec.*,locseck.Namek,locseck.mailNameK,locsecK.add1K, locsecK.Add2K,locsecK.Add3K,locsecK.postK,locsecK.RptFoot1K, locsecK.RptFoot2K,locsecK.RptFoot3K,locsecK.RptFoot4K, locsecK.RptFoot5K FROM LocSec  "
			                + Settings.dbNoLockString + "  left join locsecK  " + Settings.dbNoLockString + "  on  locsec.locsecId = locsecK.locsecid WHERE (locsec.R = 0) AND (locsec.T = 0) AND locsec.LocSecId = '" + sqlText(strLSID) + "'";
			// The try/finally disposes the connection whether or not the fill throws, the same
			// guarantee the using blocks give elsewhere in the class.
			IDbConnection conn = dbe.GetConnection();
			try
			{
				dbe.FillDataset( conn,CommandType.Text,strCommand,FillableDS, new string[1]{tblName});
			}
			finally
			{
				if(conn!=null)
					conn.Dispose();
			}
			
		}

		/// <summary>
		/// With a null locSecID no ID clause is added, so every locSec row with R and T both 0 is
		/// returned; otherwise only rows with that ID are returned.
		/// </summary>
		public DataSet getentityproperty(string locSecID)
		{
		    DataBase dbe = new DataBase();
            string sqlString = "SELECT locSec.* FROM locSec  " + Settings.dbNoLockString + "   WHERE (locSec.T = 0) AND (locSec.R = 0) ";
		    if (locSecID != null)
		    {
		        sqlString = sqlString + " AND locSec.locSecId='" + sqlText(locSecID) + "'";
		    }
            DataSet entitypropertyDS;
            IDbConnection conn = dbe.GetConnection();
            try
            {
                entitypropertyDS=dbe.ExecuteDataset(conn, CommandType.Text, sqlString);

            }
            finally
            {
                if (conn != null)
                    conn.Dispose();
            }
            return entitypropertyDS;
		}
		
		/// <summary>
		/// Returns the prefix as text. When the helper yields null the result is the empty string,
		/// and a DBNull value also becomes empty because DBNull.ToString returns an empty string.
		/// </summary>
		public string getBrPfix(string locSecID)
		{
			DataBase dbe = new DataBase();
			string sqlString = "SELECT BrPfix FROM LocSec  " + Settings.dbNoLockString
				+" WHERE (T = 0) AND (R = 0)  AND LocSecId = '"+sqlText(locSecID)+"'";
			IDbConnection conn = dbe.GetConnection();
			object brPfix;
			try
			{
				brPfix=dbe.ExecuteScalar(conn, CommandType.Text, sqlString);
			}
			finally
			{
                if (conn != null) 
					conn.Dispose(); 
			}
			if(brPfix != null)
				return brPfix.ToString();
			else
				return string.Empty;
		}

		/// <summary>
		/// Follows the same pattern as getBrPfix, but for the ChkSumID column.
		/// </summary>
		public string getChkSumID(string locSecID)
		{
			DataBase dbe = new DataBase();
			string sqlString = "SELECT ChkSumID FROM LocSec  " + Settings.dbNoLockString
				+" WHERE (T = 0) AND (R = 0)  AND LocSecId = '"+sqlText(locSecID)+"'";
			IDbConnection conn = dbe.GetConnection();
			object chkSumID;
			try
			{
				chkSumID=dbe.ExecuteScalar(conn, CommandType.Text, sqlString);
			}
			finally
			{
                if (conn != null) 
					conn.Dispose(); 
			}
			if(chkSumID != null)
				return chkSumID.ToString();
			else
				return string.Empty;
		}

		/// <summary>
		/// Joins LocSec to LocView on SecId, so the areas listed belong to the sections linked in
		/// LocView to the given location. distinct removes repeats, and rows without an AreaId are
		/// dropped.
		/// </summary>
		public DataSet getArea(string locSecId)
		{
			DataBase dbe = new DataBase();
			string sqlString = 
				"SELECT distinct AreaId,AreaName AS Name from LOCSEC  " 
				+ Settings.dbNoLockString
				+" INNER JOIN LocView  "
				+ Settings.dbNoLockString
				+"  ON LocSec.LocSecId = LocView.SecId "
				+" WHERE LocView.LocSecId = '"+sqlText(locSecId)
				+"' and areaid is not null order by AreaName";
			DataSet areaDS;
			IDbConnection conn = dbe.GetConnection();
			try
			{
				areaDS = dbe.ExecuteDataset(conn, CommandType.Text, sqlString);
			}
			finally
			{
				if (conn!=null)
 					conn.Dispose();
			}
			return areaDS;
		}

		/// <summary>
		/// Uses the same join as getArea but returns distinct StateId values, with StateName
		/// renamed to Name and sorted by it.
		/// </summary>
		public DataSet getState(string locSecId)
		{
			DataBase dbe = new DataBase();
			string sqlString = 
				"SELECT distinct StateId ,StateName AS Name from LOCSEC  " 
				+ Settings.dbNoLockString
				+" INNER JOIN LocView  "
				+ Settings.dbNoLockString
				+"  ON LocSec.LocSecId = LocView.SecId "
				+" WHERE LocView.LocSecId = '"+sqlText(locSecId)
				+"' and StateId is not null order by stateName";
			DataSet stateDS;
			IDbConnection conn = dbe.GetConnection();
			try
			{
				stateDS = dbe.ExecuteDataset(conn, CommandType.Text, sqlString);
			}
			finally
			{
				if (conn!=null)
					conn.Dispose();
			}
			return stateDS;
		}

		/// <summary>
		/// Extends the fillDSByID query with more report footer columns and the village names. Both
		/// joins are outer, so a missing locsecK or Village row leaves those columns DBNull instead
		/// of dropping the LocSec row.
		/// </summary>
		public DataSet getByID(string strLSID)
		{
			DataBase dbe = new DataBase();
			string strCommand = "SELECT LocSec.*,locseck.Namek,locseck.mailNameK,locsecK.add1K, locsecK.Add2K,locsecK.Add3K,locsecK.postK,locsecK.RptFoot1K, locsecK.RptFoot2K,locsecK.RptFoot3K,locsecK.RptFoot4K, locsecK.RptFoot5K,locsecK.RptFoot6K, locsecK.RptFinFoot1K,locsecK.RptFinFoot2K, locsecK.RptFinFoot3K,locsecK.RptFinFoot4K, locsecK.RptFinFoot5K, Village.PlaceName, Village.Talukname, Village.DistrictName,  Village.PlaceNameK,Village.TaluknameK, Village.DistrictNameK  FROM LocSec  "
                + Settings.dbNoLockString + " left outer join locsecK  " + Settings.dbNoLockString + "  on  locsec.locsecId = locsecK.locsecid LEFT OUTER JOIN  Village ON LocSec.VillageId = Village.villageId  WHERE (locsec.R = 0) AND (locsec.T = 0) AND locsec.LocSecId = '" + sqlText(strLSID) + "'";
			DataSet dsEntityByID;
			IDbConnection conn = dbe.GetConnection();
			try
			{
				dsEntityByID = dbe.ExecuteDataset(conn, CommandType.Text, strCommand);
			}
			finally
			{
				if (conn!=null)
					conn.Dispose();
			}
			return dsEntityByID;
		}

        /// <summary>
        /// Unlike the other lookups, this one does not filter on R or T, so rows with those flags
        /// set are returned too.
        /// </summary>
        public DataSet getLocSecByLocSecID(string strLSID)
        {
            DataBase dbe = new DataBase();
            string strCommand = "SELECT LocSec.* FROM LocSec  "
                + Settings.dbNoLockString + " WHERE locsec.LocSecId = '" + sqlText(strLSID) + "'";
            DataSet dsEntityByID;
            IDbConnection conn = dbe.GetConnection();
            try
            {
                dsEntityByID = dbe.ExecuteDataset(conn, CommandType.Text, strCommand);
            }
            finally
            {
                if (conn != null)
                    conn.Dispose();
            }
            return dsEntityByID;
        }


		/// <summary>
		/// condiString is appended verbatim after AND, so it must be a complete SQL predicate; an
		/// empty string would leave a dangling AND. Any values inside it must already be quoted by
		/// the caller.
		/// </summary>
		public DataSet getLocSecListByCondi(string condiString)
		{
			DataBase db = new DataBase();
			DataSet locSecDS;
			string strSqlSelect = "SELECT LocSecID ,Name,IsLoc,IsSec,Brpfix,T,DayEndDt FROM locsec  " + Settings.dbNoLockString + "  where locSec.R=0 and locSec.T=0 AND "+condiString+" ORDER BY name";
			IDbConnection conn = db.GetConnection();
			try
			{
				locSecDS = db.ExecuteDataset(conn, CommandType.Text, strSqlSelect);
				return locSecDS;
			}
			finally
			{
				if (conn!=null)
					conn.Dispose();
			}
		}

		/// <summary>
		/// Lists only zonal rows of type 2 whose R and T are both 0.
		/// </summary>
		public DataSet getZone()
		{
			DataBase db = new DataBase();
			DataSet secDS;
			string strCommand = "select zonal.zonalId,zonal.name from zonal  " + Settings.dbNoLockString + " where t = 0 and r=0 and type = 2 ";
			IDbConnection conn = db.GetConnection();
			try
			{
				secDS = db.ExecuteDataset(conn, CommandType.Text, strCommand);
				return secDS;
			}
			finally
			{
				if (conn!=null)
					conn.Dispose();
			}
		}

		/// <summary>
		/// Uses the same type 2 and flag filter as getZone, but on the region table.
		/// </summary>
		public DataSet getRegion()
		{
			DataBase db = new DataBase();
			DataSet regionDS;
			string strCommand = "select region.regionId,region.name from region  " + Settings.dbNoLockString + " where t = 0 and r=0 and type = 2";
			IDbConnection conn = db.GetConnection();
			try
			{
				regionDS = db.ExecuteDataset(conn, CommandType.Text, strCommand);
				return regionDS;
			}
			finally
			{
				if (conn!=null)
					conn.Dispose();
			}
		}

		/// <summary>
		/// Uses the same type 2 and flag filter as getZone, but on the lockind table.
		/// </summary>
		public DataSet getKind()
		{
			DataBase db = new DataBase();
			DataSet kindDS;
			string strCommand = "select lockind.lockindId,lockind.name from lockind  " + Settings.dbNoLockString + " where t = 0 and r=0 and type = 2 ";
			IDbConnection conn = db.GetConnection();
			try
			{
				kindDS = db.ExecuteDataset(conn, CommandType.Text, strCommand);
				return kindDS;
			}
			finally
			{
				if (conn!=null)
					conn.Dispose();
			}
		}


		/// <summary>
		/// Columns are aliased to ID, IsLocation, IsHO and IsCorpOffice for the consumer; locSecID
		/// appears twice, once under its own name and once as ID. Only rows with isSec = 1 are
		/// included.
		/// </summary>
		public DataSet getSecListbyKindId(string strkindId)
		{
			DataBase db = new DataBase();
			DataSet secDS;
			string strCommand = "SELECT locSecID,LOCSecID AS ID ,Name,isLoc as IsLocation, isHo as IsHO,isCorpOff as IsCorpOffice  FROM locSec  " + Settings.dbNoLockString + " where locSec.isSec =1 and locSEc.R=0 and locSec.T=0 and LocKindid ='" + sqlText(strkindId) +"'";
			IDbConnection conn = db.GetConnection();
			try
			{
				secDS = db.ExecuteDataset(conn, CommandType.Text, strCommand);
				return secDS;
			}
			finally
			{
				if (conn!=null)
					conn.Dispose();
			}
		}

		public DataSet getHoLocations()
		{
			// Selects rows whose AcActId is '#HOAC'. Name joins the left-trimmed prefix, a hyphen
			// and the name, so prefix ' 12' and name North give '12-North'.
			string sqlString = "SELECT LocSecId,LTRIM(BrPfix) + '-' + name As Name  FROM LocSec " + Settings.dbNoLockString + " WHERE IsLoc = 1 AND AcActId ='#HOAC' AND R = 0 AND T = 0";
			DataSet locDS;
			DataBase dbe = new DataBase();
			using(IDbConnection conn = dbe.GetConnection())
			{
				locDS = dbe.ExecuteDataset(conn, CommandType.Text, sqlString);
			}
			return locDS;
		}

		public string getHoLocID()
		{
			// Uses the same filter as getHoLocations but returns a single value through the scalar
			// helper; a matching row must exist for ToString to have a value to convert.
			string sqlString = "SELECT LocSecId FROM LocSec " + Settings.dbNoLockString + " WHERE IsLoc = 1 AND AcActId ='#HOAC' AND R = 0 AND T = 0";
			object sec;
			DataBase dbe = new DataBase();
			using(IDbConnection conn = dbe.GetConnection())
			{
				sec= dbe.ExecuteScalar(conn, CommandType.Text, sqlString);
			}
			return sec.ToString();
		}

		public DataSet getBranchLocations()
		{
			// Has the same shape as getHoLocations but selects rows whose AcActId is '#BRDIV'.
			string sqlString = "SELECT LocSecId,LTRIM(BrPfix) + '-' + name AS Name  FROM LocSec  " + Settings.dbNoLockString + " WHERE AcActId ='#BRDIV' AND R = 0 AND T = 0 AND IsLoc = 1";
			DataSet locDS;
			DataBase dbe = new DataBase();
			using(IDbConnection conn = dbe.GetConnection())
			{
				locDS = dbe.ExecuteDataset(conn, CommandType.Text, sqlString);
			}
			return locDS;
		}

		public bool isHeadOffice(string locSecId)
		{
			// Returns true only when the stored AcActId equals '#HOAC' exactly; a null result,
			// DBNull or any other code gives false.
			string sqlString = "SELECT AcActId FROM LocSec  " +  Settings.dbNoLockString + " WHERE LocSecId ='" + sqlText(locSecId) + "' AND R = 0 AND T = 0";
			object accActID;
			DataBase dbe = new DataBase();
			using(IDbConnection conn = dbe.GetConnection())
			{
				accActID = dbe.ExecuteScalar(conn, CommandType.Text, sqlString);
			}
			if(accActID != null &&  accActID != DBNull.Value && accActID.ToString() == "#HOAC")
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		public DataSet getLocationsList()
		{
			// The inner join with LocSecK, filtered on the language in
			// Settings.generalSetting.lang, drops locations that have no LocSecK row in that
			// language. Rows with IsExtention = 1 are excluded.
			string sqlString = "SELECT LocSec.LocSecId,LTRIM(LocSec.BrPfix) + '-' + LocSec.name AS Name, "+ 
				" LocSecK.NameK FROM LocSec "+ Settings.dbNoLockString+
				" INNER JOIN LocSecK "+ Settings.dbNoLockString+ 
				" ON LocSec.LocSecId = LocSecK.LocSecID" +
				" AND LocSecK.Lang ='" + sqlText(Settings.generalSetting.lang) + "' WHERE LocSec.IsLoc = 1 and IsExtention = 0 AND LocSec.R = 0 AND LocSec.T = 0 AND LocSecK.R = 0";
			DataSet locDS;
			DataBase dbe = new DataBase();
			IDbConnection conn = dbe.GetConnection();
			try
			{
				locDS = dbe.ExecuteDataset(conn, CommandType.Text, sqlString);
			}
			finally
			{
				if (conn!=null)
 					conn.Dispose();
			}
			return locDS;
		}

		public DataSet getLocations(string filterString)
		{
			string sqlString = "SELECT LocSecId,LTRIM(BrPfix) + '-' + name AS Name  FROM LocSec " + Settings.dbNoLockString + " WHERE IsLoc = 1 and  IsExtention  = 0 AND R = 0 AND T = 0";
			DataSet locDS;
			DataBase dbe = new DataBase();
			// A null filterString adds nothing. A non-null one is appended after AND verbatim and
			// must be a full predicate, so an empty string leaves a dangling AND; getAllLocations
			// skips empty strings too.
			if(filterString !=null)
			{
				sqlString = sqlString + " AND " + filterString;
			}
			IDbConnection conn = dbe.GetConnection();
			try
			{
				locDS = dbe.ExecuteDataset(conn, CommandType.Text, sqlString);
			}
			finally
			{
				if (conn!=null)
					conn.Dispose();
			}
			return locDS;
		}

		public DataSet getCoreLocationsPfix()
		{
			// Returns only core locations, ordered by BrPfix, with the prefix and name as separate
			// columns.
			string sqlString = "SELECT LocSecId,BrPfix,name  FROM LocSec " + Settings.dbNoLockString + " WHERE IsLoc = 1 AND IsCore = 1 and  IsExtention  = 0 AND R = 0 AND T = 0 ORDER BY BrPfix";
			DataSet locDS;
			DataBase dbe = new DataBase();
			using(IDbConnection conn = dbe.GetConnection())
			{
				locDS = dbe.ExecuteDataset(conn, CommandType.Text, sqlString);
			}
			return locDS;
		}

		public int getIsCore(string locID)
		{
			string sqlString = "SELECT IsCore FROM LocSec " + Settings.dbNoLockString + " WHERE LocSecID ='" + sqlText(locID) + "'";
			object isCore;
			DataBase dbe = new DataBase();
			using(IDbConnection conn = dbe.GetConnection())
			{
				isCore = dbe.ExecuteScalar(conn, CommandType.Text, sqlString);
			}
			// int.Parse needs the stored value's text to be an integer; it throws on any other
			// text, including the empty text a DBNull gives.
			return int.Parse(isCore.ToString());
		}

		public DataSet getLocationAndSections()
		{
			// Uses no IsLoc or IsSec filter, so locations and sections are returned together.
			string sqlString = "SELECT LocSecId, LTRIM(BrPfix) + '-' + name AS Name  FROM LocSec " + Settings.dbNoLockString + " WHERE R = 0 AND T = 0";
			DataSet locDS;
			DataBase dbe = new DataBase();
			using(IDbConnection conn = dbe.GetConnection())
			{
				locDS = dbe.ExecuteDataset(conn, CommandType.Text, sqlString);
			}
			return locDS;
		}

		public DataSet getSections()
		{
			// Returns only rows with IsSec = 1, with Name in the same prefix-hyphen-name form.
			string sqlString = "SELECT LocSecId,LTRIM(BRPFIX) + '-' + name AS Name  FROM LocSec " + Settings.dbNoLockString + " WHERE IsSec = 1 AND R = 0 AND T = 0";
			DataSet locDS;
			DataBase dbe = new DataBase();
			using(IDbConnection conn = dbe.GetConnection())
			{
				locDS = dbe.ExecuteDataset(conn, CommandType.Text, sqlString);
			}
			return locDS;
		}

		public DataSet getLocSecRight(string filterCondiString)
		{
			// filterCondiString is appended verbatim after AND and must be a complete predicate;
			// the query returns SecId values from LocRight.
			string queryString = "SELECT SecId FROM LocRight " + Settings.dbNoLockString + " WHERE R = 0 AND T = 0 AND " + filterCondiString;
			DataSet dsTemp;
			DataBase dbe = new DataBase();
			using(IDbConnection conn = dbe.GetConnection())
			{
				dsTemp = dbe.ExecuteDataset(conn, CommandType.Text, queryString);
			}
			return dsTemp;
		}

		public DataSet getLocSecView(string filterCondiString)
		{
			// Works like getLocSecRight but reads SecId values from LocView.
			string queryString = "SELECT SecId FROM LocView " + Settings.dbNoLockString + " WHERE R = 0 AND T = 0 AND " + filterCondiString;
			DataSet dsTemp;
			DataBase dbe = new DataBase();
			using(IDbConnection conn = dbe.GetConnection())
			{
				dsTemp = dbe.ExecuteDataset(conn, CommandType.Text, queryString);
			}
			return dsTemp;
		}
		
		public string getNameByID(string strLSID)
		{
			DataBase dbe = new DataBase();
			// Filters only on R, so a row with T set is still found; a null result becomes the
			// empty string.
			string strCommand = "SELECT LocSec.Name From LocSec " + Settings.dbNoLockString + " WHERE R = 0 AND locSecId ='"+ sqlText(strLSID) +"'";
			IDbConnection conn = dbe.GetConnection();
			object name;
			try
			{
				name= dbe.ExecuteScalar(conn, CommandType.Text, strCommand);
			}
			finally
			{
				if (conn!=null)
					conn.Dispose();
			}
			return name==null?string.Empty:name.ToString();

		}


		public DataSet getLocSecByID(string locSecID)
		{
			DataBase dbe = new DataBase();
			// Returns the ID and the prefix-hyphen-name display text for one record whose R and T
			// are both 0.
			string strCommand = "SELECT LocSecId, LTRIM(BrPfix) + '-' + Name AS Name  FROM LocSec " + Settings.dbNoLockString + " WHERE (R = 0) AND (T = 0) AND LocSecId ='"+ sqlText(locSecID) +"'";
			DataSet locDS;
			IDbConnection conn = dbe.GetConnection();
			try
			{
				locDS = dbe.ExecuteDataset(conn, CommandType.Text, strCommand);
			}
			finally
			{
				if (conn!=null)
					conn.Dispose();
			}
			return locDS;
		}

		public string getByPfix(string Brpfix)
		{
			DataBase db = new DataBase();
			string sql;
			// Matches on the exact BrPfix text, so the value returned equals Brpfix whenever a
			// matching row is found.
			sql="SELECT locSec.Brpfix from locsec " +Settings.dbNoLockString+ " where locsec.R=0 and locsec.T=0  and locsec.Brpfix='"+sqlText(Brpfix)+"'";
            string BrPfix;
			IDbConnection conn = db.GetConnection();
			try
			{
                BrPfix = (string)db.ExecuteScalar(conn, CommandType.Text, sql);
			}
			finally
			{
				if(conn!=null)
					conn.Dispose();
			}
            return BrPfix;
		}

		#endregion
		
		#region Foreign Key Related Actions

		public DataSet getEntryLocationsByUserID(string userID)
		{
			// Uses the signed-in user's home location from Settings.userInfo.
			return getEntryLocationsByUserID(userID, Settings.userInfo.homeLocId);
		}
		

		public DataSet getEntryLocationsByUserID(string userID, string homeLocId)
		{
			string sqlString = "SELECT ";
			UserDB userDB = new UserDB();
			DataSet dsEntryLocs;
			// When getIsSelectedEntry returns 1, rows come from UserLS for that user; otherwise
			// they come from the LocRight grants for homeLocId. Both branches return the columns
			// EntryLocID and Name, so callers see the same shape either way. Only rows with IsLoc
			// = 1 and IsExtention = 0 qualify.
			if(userDB.getIsSelectedEntry(userID) == 1)
			{
				//Records shown only in the UserLS table
				sqlString = sqlString + "UserLS.LocSecID AS EntryLocID,LTRIM(LocSec.BrPfix) + '-' + LocSec.Name AS Name "+
					" FROM LocSec "+ Settings.dbNoLockString +
					" INNER JOIN UserLS "+ Settings.dbNoLockString+
					" ON LocSec.LocSecID = UserLS.LocSecId" +
					" WHERE LocSec.R = 0 AND LocSec.T = 0 "+
					" AND UserLS.R = 0 AND UserLS.T = 0 AND UserLS.AppUserID ='"+ sqlText(userID) +"'" +
					" AND LocSec.IsLoc = 1 and LocSec.IsExtention = 0";
			}
			else
			{
				//Records shown only in the LocRight table
				sqlString = sqlString + "LocRight.SecId As EntryLocID,LTRIM(LocSec.BrPfix) + '-' + LocSec.Name AS Name "+
					" FROM LocSec  "+ Settings.dbNoLockString+
					" INNER JOIN LocRight "+ Settings.dbNoLockString+ 
					" ON LocSec.LocSecId = LocRight.SecId "+
					" WHERE LocSec.R = 0 AND LocSec.T = 0 AND LocRight.R = 0 "+
					" AND LocSec.IsLoc = 1 and LocSec.IsExtention = 0 AND LocRight.LocSecID ='"+ sqlText(homeLocId) +"'";
			}
			DataBase dbe = new DataBase();
			IDbConnection conn = dbe.GetConnection();
			try
			{
				dsEntryLocs = dbe.ExecuteDataset(conn, CommandType.Text, sqlString);
			}
			finally
			{
				if (conn!=null)
					conn.Dispose();
			}
			return dsEntryLocs;
		}
		

		public DataSet getEntrySectionsByUserID(string userID)
		{
			// Uses the signed-in user's home location from Settings.userInfo.
			return getEntrySectionsByUserID(userID, Settings.userInfo.homeLocId);
		}

        public DataSet getEntrySectionsByUserID(string userID, string homeLocid)
		{
			string sqlString = "SELECT ";
			UserDB userDB = new UserDB();
			DataSet dsEntrySecs;
			// Uses the same branching as getEntryLocationsByUserID but restricts to IsSec = 1 and
			// returns the column EntrySecID.
			if(userDB.getIsSelectedEntry(userID) == 1)
			{
				//Records shown only in the UserLS table
				sqlString = sqlString + "UserLS.LocSecID As EntrySecID,LTRIM(LocSec.BrPfix) + '-' + LocSec.Name AS Name "+
					" FROM LocSec "+ Settings.dbNoLockString +
					" INNER JOIN UserLS "+ Settings.dbNoLockString+
					" ON LocSec.LocSecID = UserLS.LocSecId"+
					" WHERE LocSec.R = 0 AND LocSec.T = 0 "+
					" AND UserLS.R = 0 AND UserLS.T = 0 AND UserLS.AppUserID ='"+ sqlText(userID) +"'" +
					" AND LocSec.IsSec = 1";
			}
			else
			{
				//Records shown only in the LocRight table
				sqlString = sqlString + "LocRight.SecId As EntrySecID,LTRIM(LocSec.BrPfix) + '-' + LocSec.Name AS Name "+
					" FROM LocSec  "+ Settings.dbNoLockString+
					"  INNER JOIN LocRight  "+ Settings.dbNoLockString+ 
					" ON LocSec.LocSecId = LocRight.SecId "+
					" WHERE LocSec.R = 0 AND LocSec.T = 0 AND LocRight.R = 0 "+
					" AND LocSec.IsSec = 1 AND LocRight.LocSecID ='" +sqlText(homeLocid)+ "'";
			}
			DataBase dbe = new DataBase();
			IDbConnection conn = dbe.GetConnection();
			try
			{
				dsEntrySecs = dbe.ExecuteDataset(conn, CommandType.Text, sqlString);
			}
			finally
			{
				if (conn!=null)
					conn.Dispose();
			}
			return dsEntrySecs;
		}

		public DataSet getViewLocationsByUserID(string userID)
		{
			string sqlString = "SELECT ";
			UserDB userDB = new UserDB();
			DataSet dsViewLocs;
			// Chooses between UserLSView and LocView through getIsSelectedView. The LocView branch
			// always uses Settings.userInfo.homeLocId, because this method takes no home location
			// argument.
			if(userDB.getIsSelectedView(userID) == 1)
			{
				//Records shown only in the UserLSView table
				sqlString = sqlString + "UserLSView.LocSecID AS ViewLocID,LTRIM(LocSec.BrPfix) + '-' + LocSec.Name AS Name"+
					" FROM LocSec  "+ Settings.dbNoLockString+
					"  INNER JOIN UserLSView  "+ Settings.dbNoLockString+
					" ON LocSec.LocSecID = UserLSView.LocSecId" +
					" WHERE LocSec.R = 0 AND LocSec.T = 0 "+
					" AND UserLSView.R = 0 AND UserLSView.T = 0 AND UserLSView.AppUserID ='"+ sqlText(userID) +"'" +
					" AND LocSec.IsLoc = 1 and LocSec.IsExtention = 0";
			}
			else
			{
				//Records shown only in the LocView table
				sqlString = sqlString + "LocView.SecId As ViewLocID,LTRIM(LocSec.BrPfix) + '-' + LocSec.Name AS Name"+
					" FROM LocSec  "+ Settings.dbNoLockString+
					"  INNER JOIN LocView  "+ Settings.dbNoLockString+ 
					" ON LocSec.LocSecId = LocView.SecId "+
					" WHERE LocSec.R = 0 AND LocSec.T = 0 AND LocView.R = 0 "+
					" AND LocSec.IsLoc = 1 and LocSec.IsExtention = 0 AND LocView.LocSecID ='" +sqlText(Settings.userInfo.homeLocId)+"'";
			}
			DataBase dbe = new DataBase();
			IDbConnection conn = dbe.GetConnection();
			try
			{
				dsViewLocs = dbe.ExecuteDataset(conn, CommandType.Text, sqlString);
			}
			finally
			{
				if (conn!=null)
					conn.Dispose();
			}
			return dsViewLocs;
		}

		public DataSet getViewSectionsByUserID(string userID)
		{
			string sqlString = "SELECT ";
			UserDB userDB = new UserDB();
			DataSet dsViewSecs;
			// Works like getViewLocationsByUserID but for rows with IsSec = 1, ordered by BrPfix
			// in both branches.
			if(userDB.getIsSelectedView(userID) == 1)
			{
				//Records shown only in the UserLSView table
				sqlString = sqlString + "UserLSView.LocSecID AS ViewSecID,LTRIM(LocSec.BrPfix) + '-' + LocSec.Name AS Name" +
					" FROM LocSec  "+ Settings.dbNoLockString+ 
					"  INNER JOIN UserLSView  "+ Settings.dbNoLockString+
					" ON LocSec.LocSecID = UserLSView.LocSecId" +
					" WHERE LocSec.R = 0 AND LocSec.T = 0 "+
					" AND UserLSView.R = 0 AND UserLSView.T = 0 AND UserLSView.AppUserID ='"+ sqlText(userID) +"'" +
					" AND LocSec.IsSec = 1 order by LocSec.BrPfix ";
			}
			else
			{
				//Records shown only in the LocView table
				sqlString = sqlString + "LocView.SecId AS ViewSecID,LTRIM(LocSec.BrPfix) + '-' + LocSec.Name AS Name" +
					" FROM LocSec  "+ Settings.dbNoLockString+
					"  INNER JOIN LocView  "+ Settings.dbNoLockString+
					" ON LocSec.LocSecId = LocView.SecId " +
					" WHERE LocSec.R = 0 AND LocSec.T = 0 AND LocView.R = 0 "+
					" AND LocSec.IsSec = 1 AND LocView.LocSecID ='" +sqlText(Settings.userInfo.homeLocId)+"'  order by LocSec.BrPfix ";
			}
			DataBase dbe = new DataBase();
			IDbConnection conn = dbe.GetConnection();
			try
			{
				dsViewSecs = dbe.ExecuteDataset(conn, CommandType.Text, sqlString);
			}
			finally
			{
				if (conn!=null)
					conn.Dispose();
			}
			return dsViewSecs;
		}

		public string getBookBeginingDateByLocID(string locID)
		{
			// Applies no R or T filter. The value is converted with ToString, so a DBNull date
			// gives an empty string.
			string sqlString = "SELECT  BookBeginDT FROM LocSec " + Settings.dbNoLockString + " WHERE LocSecID ='" + sqlText(locID) + "'";
			DataBase dbe = new DataBase();
			object bookBeginDt;
			using(IDbConnection conn = dbe.GetConnection())
			{
				bookBeginDt = dbe.ExecuteScalar(conn, CommandType.Text, sqlString);
			}
			return bookBeginDt.ToString();
		}

		/// <summary>
		/// Function returns year start date
		/// </summary>
		/// <param name="locID">string locID</param>
		/// <returns>year start date</returns>
		public string getYearStartDate(string locID)
		{
			// Applies no R or T filter, and the value is returned in whatever text form ToString
			// gives the stored date.
			string sqlString = "SELECT  YearStartDt FROM LocSec " + Settings.dbNoLockString + " WHERE LocSecID ='" + sqlText(locID) + "'";
			DataBase dbe = new DataBase();
			object yearStartDt;
			using(IDbConnection conn = dbe.GetConnection())
			{
				yearStartDt = dbe.ExecuteScalar(conn, CommandType.Text, sqlString);
			}
			return yearStartDt.ToString();
		}

		/// <summary>
		/// Function returns year end date
		/// </summary>
		/// <param name="locID">string locID</param>
		/// <returns>year end date</returns>
		public string getYearEndDate(string locID)
		{
			// Uses the same lookup as getYearStartDate, but for the YearEndDt column.
			string sqlString = "SELECT  YearEndDt FROM LocSec " + Settings.dbNoLockString + " WHERE LocSecID ='" + sqlText(locID) + "'";
			DataBase dbe = new DataBase();
			object yearEndDt;
			using(IDbConnection conn = dbe.GetConnection())
			{
				yearEndDt = dbe.ExecuteScalar(conn, CommandType.Text, sqlString);
			}
			return yearEndDt.ToString();
		}

		public string getDayBeginDate(string locID)
		{
			string sqlString = "SELECT DayBeginDt FROM LocSec " + Settings.dbNoLockString + " WHERE LocSecID ='" + sqlText(locID) + "'";
			DataBase dbe = new DataBase();
			object dayBeginDt;
			using(IDbConnection conn = dbe.GetConnection())
			{
				dayBeginDt = dbe.ExecuteScalar(conn, CommandType.Text, sqlString);
			}
			// Returns the empty string for a null or DBNull result, so callers can test the result
			// for empty instead of handling a missing date.
			return (dayBeginDt != null && dayBeginDt != DBNull.Value) ? dayBeginDt.ToString() : string.Empty;
		}

		public string getDayEndDt(string locID)
		{
			string sqlString = "SELECT DayEndDt FROM LocSec " + Settings.dbNoLockString + " WHERE LocSecID ='" + sqlText(locID) + "'";
			DataBase dbe = new DataBase();
			object dayEndDt;
			using(IDbConnection conn = dbe.GetConnection())
			{
				dayEndDt = dbe.ExecuteScalar(conn, CommandType.Text, sqlString);
			}
			// Uses the same null and DBNull handling as getDayBeginDate, applied to DayEndDt.
			return (dayEndDt != null && dayEndDt != DBNull.Value) ? dayEndDt.ToString() : string.Empty;
		}

		public int isEntryLocSecRight(string strUserID, string strLocSecID)
		{
			string sqlString = "SELECT ";
			UserDB userDB = new UserDB();
			DataBase dbe = new DataBase();
			object outLSid;
			// The UserLS branch checks the user's own list, while the LocRight branch checks
			// rights granted to the current location from Settings.locationInfo.locationID rather
			// than to the user's home location.
			if(userDB.getIsSelectedEntry(strUserID) == 1)//- Records shown only in the UserLS table
			{
				sqlString = sqlString + " UserLS.LocSecID FROM UserLS "+
					Settings.dbNoLockString + " WHERE UserLS.R = 0 AND UserLS.T = 0 AND "+
					" UserLS.AppUserID ='"+ sqlText(strUserID)+"' AND "+
					"UserLS.LocSecID ='"+ sqlText(strLocSecID) +"'";
			}
			else //- Records shown only in the LocRight table
			{
				sqlString = sqlString + " LocSecId FROM LocRight "+ 
					Settings.dbNoLockString +" WHERE "+
					" (R = 0) AND (T = 0) AND "+
					" LocRight.SecId ='"+ sqlText(strLocSecID) +"' AND LocRight.LocSecId ='"+ sqlText(Settings.locationInfo.locationID) +"'";
			}
			using(IDbConnection conn = dbe.GetConnection())
			{
				outLSid = dbe.ExecuteScalar(conn, CommandType.Text, sqlString);
			}
			// Any returned value counts as a right, so the result is 1 for a found row and 0 for a
			// null or DBNull result.
			if(outLSid == null || outLSid == DBNull.Value)
			{
				return 0;
			}
			else
			{
				return 1;
			}
		}

		//Function added for getting BrPfix and Name combined fields in MasterDS.MBSecLoc
		public DataSet getLocPfixList()
		{
			// Returns only locations that are not extensions, ordered by BrPfix, with BrPfix kept
			// as the key column.
			string sqlString = "SELECT BrPfix, LTRIM(BrPfix) + '-' + name AS Name  FROM LocSec " + Settings.dbNoLockString + " WHERE  R= 0 AND T = 0 AND IsLoc = 1 and LocSec.IsExtention = 0  ORDER BY BrPfix";
			DataSet locDS;
			DataBase dbe = new DataBase();
			using(IDbConnection conn = dbe.GetConnection())
			{
				locDS = dbe.ExecuteDataset(conn, CommandType.Text, sqlString);
			}
			return locDS;
		}

		//Function added for getting BrPfix and Name combined fields in MasterDS.MBSec
		public DataSet getSecPfixList()
		{
			// Returns sections only, ordered by BrPfix, with the same key column as
			// getLocPfixList.
			string sqlString = "SELECT BrPfix, LTRIM(BrPfix) + '-' + name AS Name  FROM LocSec " + Settings.dbNoLockString + " WHERE  R= 0 AND T = 0 AND IsSec = 1 ORDER BY BrPfix";
			DataSet locDS;
			DataBase dbe = new DataBase();
			using(IDbConnection conn = dbe.GetConnection())
			{
				locDS = dbe.ExecuteDataset(conn, CommandType.Text, sqlString);
			}
			return locDS;
		}

		public string getLocAcBeginDtByAcMastIdandLocId(string strAcMastId, string strLocID)
		{
			string strSql;
			// Filters only on R, matching both the location and the account; a null or DBNull
			// result becomes the empty string.
			strSql="SELECT Dt FROM LocAcBegin " +Settings.dbNoLockString+ " WHERE LocSecID ='"+sqlText(strLocID)+"' and AcMastID = '" + sqlText(strAcMastId) + "' and R=0";
			DataBase dbe = new DataBase();
			object AcBeginDt;
			IDbConnection conn = dbe.GetConnection();
			try
			{
				AcBeginDt=dbe.ExecuteScalar(conn, CommandType.Text, strSql);
			}
			finally
			{
				if (conn!=null)
					conn.Dispose();
			}
			return (AcBeginDt != null && AcBeginDt != DBNull.Value) ? AcBeginDt.ToString() : string.Empty;
		}

		public string getMailNameByID(string strLSID)
		{
			DataBase dbe = new DataBase();
			// Like getNameByID, filters only on R and returns the empty string when the result is
			// null.
			string strCommand = "SELECT LocSec.MailName From LocSec " + Settings.dbNoLockString + " WHERE R = 0 AND locSecId ='"+ sqlText(strLSID) +"'";
			IDbConnection conn = dbe.GetConnection();
			object mailName;
			try
			{
				mailName= dbe.ExecuteScalar(conn, CommandType.Text, strCommand);
			}
			finally
			{
				if (conn!=null)
					conn.Dispose();
			}
			return mailName==null?string.Empty:mailName.ToString();

		}

		public DataSet getLocationsIncludeExtentionCounter()
		{
			// Either flag qualifies a row, so extension rows are listed alongside ordinary
			// locations.
			string sqlString = "SELECT LocSecId,LTRIM(BrPfix) + '-' + name AS Name  FROM LocSec " + Settings.dbNoLockString + " WHERE ( IsLoc = 1 OR  IsExtention = 1 )AND R = 0 AND T = 0";
			DataSet locDS;
			DataBase dbe = new DataBase();
			using(IDbConnection conn = dbe.GetConnection())
			{
				locDS = dbe.ExecuteDataset(conn, CommandType.Text, sqlString);
			}
			return locDS;
		}

		public int getIsOnline(string locID)
		{
			string sqlString = "SELECT IsOnline FROM LocSec " + Settings.dbNoLockString + " WHERE LocSecId ='" + sqlText(locID) + "'";
			object isOnline;
			DataBase dbe = new DataBase();
			using(IDbConnection conn = dbe.GetConnection())
			{
				isOnline = dbe.ExecuteScalar(conn, CommandType.Text, sqlString);
			}
			// Like getIsCore, requires integer text and throws when the value cannot be parsed.
			return int.Parse(isOnline.ToString());
		}

        public DataSet getAllLocations(string filterString)
        {
            string sqlString = "select LocSecId, BookBeginDT from LocSec " + Settings.dbNoLockString
                + " where LocSec.IsLoc = 1 and IsExtention = 0 AND LocSec.R = 0 AND LocSec.T = 0";

            DataSet locDS;
            DataBase dbe = new DataBase();

            // A null or empty filterString adds no clause; any other value is appended after AND
            // verbatim and must be a complete predicate.
            if (filterString != null && filterString != string.Empty)
            {
                sqlString = sqlString + " AND " + filterString;
            }
            IDbConnection conn = dbe.GetConnection();
            try
            {
                locDS = dbe.ExecuteDataset(conn, CommandType.Text, sqlString);
            }
            finally
            {
                if (conn != null)
                    conn.Dispose();
            }
            return locDS;
        }
        public DataSet getLocationDetail(string strLocSecID)
        {
            // Applies no table hint and no R or T filter. isnull turns missing village names into
            // empty strings, and the left join keeps locations that have no matching village.
            string sqlstr = "Select Name, MailName,BrPfix,MobileNo,Email,IsHO,MobileNo,PhoneCode,PhoneNo,DoorNo,Add1, Add2,Add3,Post,Pincode,BookBeginDt,ShortName, isnull(DistrictName,'') as DistrictName,isnull(StateName,'') as StateName,isnull(TalukName,'') as TalukName from locsec  left join village on locsec.villageid =  village.villageid where locsecid = '" + sqlText(strLocSecID) + "'";
            DataSet locDS;
            DataBase dbe = new DataBase();
            using (IDbConnection conn = dbe.GetConnection())
            {
                locDS = dbe.ExecuteDataset(conn, CommandType.Text, sqlstr);
            }
            return locDS;
        }
		#endregion
	}
}

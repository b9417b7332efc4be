/*
 * Reads and saves sub-account records. Two save methods write a SubAccountDS inside one
 * ReadCommitted transaction; the other methods build SQL text, or in one case a stored-procedure
 * command, and run it through a fresh DataBase helper and connection. When an entry is new, it
 * gets an account number and its Acmast key is copied into AcExtra.AcSubBaseId. The dataset rows
 * and head-office rows are then written and committed, and any failure is rethrown as
 * DALException. Queries read AcSub, AcMast, AcSubAll, AcSubSum, Voucher, Billmast and related
 * tables, and return a DataSet or a scalar converted to string, int, decimal or bool, mostly
 * mapping null and DBNull to an empty string or 0. Caller condition and order strings are spliced
 * into the SQL unchanged, while Settings supplies the table suffix, function-name prefix,
 * language, branch prefix and default year start date.
 */
using System;
using System.Data;
using System.Data.Common;
using Common;

namespace DataAccess
{
	/// <summary>
	/// Summary description for SubAccountDB.
	/// </summary>
	public class SubAccountDB
	{
		/// <summary>
		/// The class keeps no fields; each method creates its own DataBase helper and connection,
		/// so one instance can serve any number of calls.
		/// </summary>
		public SubAccountDB()
		{
		}

		/// <summary>
		/// Saves a SubAccountDS within one ReadCommitted transaction and returns true. There is no
		/// false path: every failure, including a missing row 0 in Acmast, AcExtra or LogMast,
		/// surfaces as a DALException that carries the dataset. For a new entry the account number
		/// and links are set first. TrackUpdate, the LogMast description, UpdateDataset and
		/// UpdateDataForHO then run in that order, all handed sqlTran.
		/// </summary>
		public bool post(SubAccountDS subAccountDS, EntryEnum entry)
		{
			DataBase dataBase = new DataBase();
			// Declared outside the try so the finally block can dispose it; it stays null when the
			// failure happens before BeginTransaction.
			IDbTransaction sqlTran = null;

			try
			{
				// Preparation runs before any connection or transaction exists, so a failure here
				// throws before anything is written.
				dataBase.prepareDsForUpdation(subAccountDS, "Acmast", entry);
				using (IDbConnection connection = dataBase.GetConnection())
				{
					// Every write below is handed this transaction, so the final commit covers the
					// account number, the tracked update, the dataset rows and the head-office
					// rows together.
					sqlTran = connection.BeginTransaction(IsolationLevel.ReadCommitted);
					// For other EntryEnum values the Acmast row is written with whatever AcmastId
					// it already carries.
					if (entry == EntryEnum.New)
					{
						NomastDB nomastDB = new NomastDB();
                        // Row 0 of Acmast is the record being saved; an empty Acmast table makes
                        // Rows[0] throw, which the catch turns into a DALException.
                        nomastDB.createNewAccountNumber(subAccountDS.Tables["Acmast"].Rows[0], sqlTran, dataBase);

						// FillLink gets the table, its key column and the entry date from
						// dataBase; it runs after the account number is created and before the
						// next line reads AcmastId from the same row.
						Common.Utility.FillLink(subAccountDS,"Acmast","AcmastId",dataBase.GetEntrydt());
                        // Copies the Acmast key into AcExtra.AcSubBaseId so the AcExtra row of the
                        // same dataset points at the new account; AcExtra must hold a row 0.
                        // getAcSubBaseId reads this column back later.
                        subAccountDS.Tables["AcExtra"].Rows[0]["AcSubBaseId"] = subAccountDS.Tables["Acmast"].Rows[0]["AcmastId"];                        
					}
                    // TrackUpdate runs before the rows are written, with the same table name and
                    // key column as UpdateDataset. The Tables lookup works for both "Acmast" and
                    // "AcMast" because DataTableCollection falls back to a case-insensitive match
                    // when only one table fits.
                    dataBase.TrackUpdate(subAccountDS, entry, sqlTran, "AcMast", "AcMastId");

                    // The log row's description is set to the account number before UpdateDataset,
                    // so for a new entry it holds the number just created; LogMast must contain a
                    // row 0.
                    subAccountDS.Tables["LogMast"].Rows[0]["LogDesc"] = subAccountDS.Tables["AcMast"].Rows[0]["Account"];

					// Writes the dataset's changes under sqlTran once all the in-memory changes
					// above are in place.
					dataBase.UpdateDataset(subAccountDS, entry, sqlTran, "AcMast", "AcMastId");

                    //POST NOMASKAC METADATA AD ACSUB TABLE TO HEAD OFFICE TABLE WHICH WILL BE SENT TO HEAD OFFICE
                    dataBase.UpdateDataForHO(subAccountDS, entry, sqlTran, "AcMast","AcMastId");                    
                    
					// Commit is reached only when every call above returned; an exception skips it
					// and the finally block disposes the uncommitted transaction.
					sqlTran.Commit();

					return true;
				}
			}
			catch (Exception ex)
			{
				// Every exception, from the dataset lookups to Commit, is wrapped with the dataset
				// attached, so callers see one exception type for this save.
				throw (new DALException("Updataion failure", ex, subAccountDS));
			}
			finally
			{
				if (sqlTran != null)
				{
					sqlTran.Dispose();
				}
			}
		}

        /// <summary>
        /// Variant of post that first stamps link values and an entry-mode flag derived from
        /// billTypeSecurity, then saves in one ReadCommitted transaction. Unlike post, it calls
        /// FillLink for every entry type and before prepareDsForUpdation, and it skips TrackUpdate
        /// and the LogMast description. It returns true or throws DALException.
        /// </summary>
        public bool postEntryMode(SubAccountDS subAccountDS, EntryEnum entry, int billTypeSecurity)
        {
            DataBase dataBase = new DataBase();            
            IDbTransaction sqlTran = null;

            try
            {
                // Link values are filled before preparation and before the connection is obtained,
                // so for a new entry the AcmastId copied into AcExtra further down is already in
                // the Acmast row.
                Common.Utility.FillLink(subAccountDS, "Acmast", "AcmastId", dataBase.GetEntrydt());
                // billTypeSecurity is handed to Utility.fillEntryModeFlag to set a flag in the
                // dataset before preparation, so the prepared rows already carry it.
                Common.Utility.fillEntryModeFlag(subAccountDS, billTypeSecurity);

                dataBase.prepareDsForUpdation(subAccountDS, "Acmast", entry);
                using (IDbConnection connection = dataBase.GetConnection())
                {                    
                    sqlTran = connection.BeginTransaction(IsolationLevel.ReadCommitted);
                    if (entry == EntryEnum.New)
                    {
                        NomastDB nomastDB = new NomastDB();
                        // Only new entries get an account number; this happens inside the
                        // transaction, after the link values were filled.
                        nomastDB.createNewAccountNumber(subAccountDS.Tables["Acmast"].Rows[0], sqlTran, dataBase);
                        // AcExtra must hold a row 0; its AcSubBaseId takes the Acmast key.
                        subAccountDS.Tables["AcExtra"].Rows[0]["AcSubBaseId"] = subAccountDS.Tables["Acmast"].Rows[0]["AcmastId"];                        
                    }

                    // Same write order as post: the dataset rows, then the head-office rows, both
                    // under sqlTran.
                    dataBase.UpdateDataset(subAccountDS, entry, sqlTran, "AcMast", "AcMastId");                    
                    dataBase.UpdateDataForHO(subAccountDS, entry, sqlTran, "AcMast", "AcMastId");                    

                    sqlTran.Commit();

                    return true;
                }
            }
            catch (Exception ex)
            {
                throw (new DALException("Updataion failure", ex, subAccountDS));
            }
            finally
            {
                // sqlTran is null when preparation or GetConnection failed, so only a started
                // transaction is disposed.
                if (sqlTran != null)
                {
                    sqlTran.Dispose();
                }
            }
        }

		/// <summary>
		/// Overwrites TNo on AcMast row 0 with the value TranDB.getTranNo returns; the dataset must
		/// hold at least one AcMast row.
		/// </summary>
		private void replanceTranNo(SubAccountDS subAccountDS)
		{
			string tranNo = TranDB.getTranNo();
			DataRow r = subAccountDS.Tables["AcMast"].Rows[0];
            r["TNo"] = tranNo;
		}

		/// <summary>
		/// Fills the caller's dataset with the rows keyed by acMastId through FillDatasetByID; the
		/// connection is disposed when the using block ends, after the fill has returned.
		/// </summary>
		public void fillByID(SubAccountDS subAccountDS,string acMastId)
		{
			DataBase dataBase = new DataBase();
			using (IDbConnection connection = dataBase.GetConnection())
			{
				dataBase.FillDatasetByID(subAccountDS,connection,"AcMastId",acMastId);
			}
		}

		/// <summary>
		/// Returns AcMastId, Account and AcParentId for Type 3 rows of AcSub. commonCondiString is
		/// appended after "and", so it must be a full condition ("1=1" for none). commonOrderString
		/// is appended as is, so it must contain its own ORDER BY keyword or be empty.
		/// </summary>
		public DataSet getSubACListByCondi(string commonCondiString, string commonOrderString)
		{
			DataBase dataBase = new DataBase();
			string strSQL = "SELECT AcMastId,Account,AcParentId FROM AcSub  "+
				Settings.dbNoLockString+" where Type=3 and "+ 
				commonCondiString+"  "+commonOrderString;

            using (IDbConnection connection = dataBase.GetConnection())
			{
                return dataBase.ExecuteDataset(connection, CommandType.Text, strSQL);
			}
		}

		/// <summary>
		/// Shortcut that passes 0 as T.
		/// </summary>
		public DataSet getByAcParentID(string acParentID)
		{
			return getByAcParentID(acParentID, 0);
		}

		/// <summary>
		/// Returns AcMastId, Account and Name of the Type 3 AcSub rows whose AcParentId equals
		/// acParentID; the id is placed between single quotes unchanged.
		/// </summary>
		public DataSet getByAcParentID(string acParentID, int T)
		{
			DataBase dataBase = new DataBase();
			string strSQL = "SELECT AcSub.AcMastId,AcSub.Account,AcSub.Name "+
				" FROM AcSub  "+
				Settings.dbNoLockString+" where AcSub.Type=3 and AcSub.AcParentId ='"+acParentID+"'";
            using (IDbConnection connection = dataBase.GetConnection())
			{
                return dataBase.ExecuteDataset(connection, CommandType.Text, strSQL);
			}
		}

		/// <summary>
		/// Uses "1=1" as the extra condition and an empty order string, which keeps the trailing
		/// AND valid and leaves the rows unordered.
		/// </summary>
		public DataSet getByAcParentIDDetail(string acParentID)
		{
			return getByAcParentIDDetail(acParentID, "1=1", string.Empty);
		}

		/// <summary>
		/// Returns contact and address columns of Type 3 or Type 9 AcSub rows under acParentID that
		/// have R = 0 and T = 0. The LEFT JOIN keeps rows without a matching village, with Taluk,
		/// District, State and Country then null. commonCondiString follows AND, and
		/// commonOrderString is appended raw, so it must carry ORDER BY itself.
		/// </summary>
		public DataSet getByAcParentIDDetail(string acParentID, string commonCondiString, string commonOrderString)
		{
			DataBase dataBase = new DataBase();
			string strSQL = "select acmastid,ACCOUNT,NAME,PRELATION,PNAME, "+
			" DOORNO,ADD1,ADD2,ADD3,POST,acsub.PINCODE,TINNO,CSTNO,ECCNO,CONTACTPERSON, "+ 
			" TAXNO,FAXNO,EMAIL,MOBILECODE,MOBILENO,RESPHONECODE,RESPHONENO,OFFICEPHONECODE, "+
			" OFFICEPHONENO,village.talukName as Taluk,village. Districtname as District, "+
			" village.statename as State,village.countryName as Country,acsub.Locid,acsub.SecID "+
			" FROM  acsub "+ Settings.dbNoLockString +
			"  left join village  "+ Settings.dbNoLockString +
			"  on acsub.villageid= village.villageid  "+
			" where dbo.acsub.R=0 and dbo.acsub.T=0 and (dbo.acsub.Type=3 or dbo.acsub.Type=9)  and dbo.acsub.AcParentId ='"+acParentID+"' AND "+
			commonCondiString+" "+commonOrderString;

            using (IDbConnection connection = dataBase.GetConnection())
			{
                return dataBase.ExecuteDataset(connection, CommandType.Text, strSQL);
			}
		}

		/// <summary>
		/// Returns the village id and place name for an account with T = 0; because the join is
		/// INNER, an account whose VillageId has no Village row yields an empty table.
		/// </summary>
		public DataSet getPlaceByAcMastId(string paraAcMastId)
		{
			DataBase dataBase = new DataBase();
			string strSQL = " SELECT AcSub.VillageId,Village.PlaceName "+
				" FROM AcSub  "+
				Settings.dbNoLockString+"  INNER JOIN Village  "+
				Settings.dbNoLockString+
				"  ON AcSub.VillageId = Village.VillageId " +
				" WHERE AcSub.T = 0 AND AcSub.AcMastId = '"+paraAcMastId+"'";
            using (IDbConnection connection = dataBase.GetConnection())
			{
                return dataBase.ExecuteDataset(connection, CommandType.Text, strSQL);
			}
		}

		/// <summary>
		/// Reads from the Account table, not AcSub, and matches only a row with Type 2 and HasSubAc
		/// = 1, so any other id returns an empty table.
		/// </summary>
		public DataSet getPAcMastDetByID(String acMastID)
		{
			DataBase dataBase = new DataBase();
			string strSQL = "SELECT AcParentId,Type,HasSubAc,Balsheet,AcSuperId,AcActId,HasSubAc,LinkSub "+
				" FROM Account "+
				Settings.dbNoLockString+" where Type=2 and HasSubAc=1 AND " + 
				" AcMastId='" + acMastID + "'";
            using (IDbConnection connection = dataBase.GetConnection())
			{
                return dataBase.ExecuteDataset(connection, CommandType.Text, strSQL);
			}
		}

		/// <summary>
		/// Finds the AcmastId of an R = 0 AcMast row by account number; the account text goes
		/// through escapeSqlText so a quote inside it stays part of the literal. The (string) cast
		/// turns a null result into null, and any non-string result would throw
		/// InvalidCastException.
		/// </summary>
		public string getByAccount(string paraAccount)
		{
			DataBase dataBase = new DataBase();
            string strSQL = "SELECT Acmast.AcmastId FROM AcMast  " + 
                Settings.dbNoLockString + "  WHERE AcMast.R=0 AND AcMast.Account ='" + escapeSqlText(paraAccount) + "'";
            object obj;
            using (IDbConnection connection = dataBase.GetConnection())
			{
				obj = dataBase.ExecuteScalar(connection, CommandType.Text, strSQL);
			}
			return (string) obj;
		}

        /// <summary>
        /// Same lookup, also matching AcMast.acparentid against paraAcParentId; the result is cast
        /// the same way.
        /// </summary>
        public string getByAccount(string paraAccount, string paraAcParentId)
        {
            DataBase dataBase = new DataBase();            
            string strSQL = "SELECT Acmast.AcmastId FROM AcMast  " +
                Settings.dbNoLockString + " WHERE AcMast.R=0 AND AcMast.Account ='" + escapeSqlText(paraAccount) + "' AND AcMast.acparentid ='" + paraAcParentId + "'";
            object obj;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                obj = dataBase.ExecuteScalar(connection, CommandType.Text, strSQL);
            }
            return (string)obj;            
        }

		/// <summary>
		/// Returns classification and numbering columns for one AcSub row. PARTYMASTID holds
		/// PriPartyMastId when that column is not NULL and PartyMastId otherwise; for example,
		/// PriPartyMastId NULL and PartyMastId P7 gives P7.
		/// </summary>
		public DataSet getEntityproperty (string acmastID)
		{
			DataBase dataBase = new DataBase();
			string strSQL = "SELECT BalSheet, AcSuperId, AcActId, AcParentId, "+
				" LinkSub, HasSubAc,mid,Account,Name, "+
				" Pfix,Vcno,Sfix,LocId,SecId,case when PriPartyMastId IS NULL THEN PartyMastId ELSE PriPartyMastId END AS PARTYMASTID FROM AcSub  "+
				Settings.dbNoLockString+
				"   WHERE AcMastId='" + acmastID + "'";
            using (IDbConnection connection = dataBase.GetConnection())
			{
                return dataBase.ExecuteDataset(connection, CommandType.Text, strSQL);
			}
		}


		/// <summary>
		/// Returns AcParentId as text. A null result and a database NULL both come back as an empty
		/// string, because DBNull.Value.ToString() yields an empty string.
		/// </summary>
		public string getAcParentID(string acmastID)
		{
			DataBase dataBase = new DataBase();
			string strSQL = "SELECT AcParentId FROM AcSub  "+
				Settings.dbNoLockString+" WHERE AcMastId ='" + acmastID + "'";
			object obj;
            using (IDbConnection connection = dataBase.GetConnection())
			{
                obj = dataBase.ExecuteScalar(connection, CommandType.Text, strSQL);
			}
			return (obj == null) ? string.Empty : obj.ToString();
		}

		/// <summary>
		/// Same pattern as getAcParentID, returning Account; null or NULL gives an empty string.
		/// </summary>
		public string getAccountNo(string acmastID)
		{
			DataBase dataBase = new DataBase();
			string strSQL = "SELECT Account FROM AcSub  "+
				Settings.dbNoLockString+" WHERE AcMastId ='" + acmastID + "'";
			object obj;
            using (IDbConnection connection = dataBase.GetConnection())
			{
                obj = dataBase.ExecuteScalar(connection, CommandType.Text, strSQL);
			}
			return (obj == null) ? string.Empty : obj.ToString();
		}

		/// <summary>
		/// Same pattern as getAcParentID, returning Name.
		/// </summary>
		public string getName(string acmastID)
		{
			DataBase dataBase = new DataBase();
			string strSQL = "SELECT Name FROM AcSub  "+
				Settings.dbNoLockString+" WHERE AcMastId ='" + acmastID + "'";
			object obj;
            using (IDbConnection connection = dataBase.GetConnection())
			{
                obj = dataBase.ExecuteScalar(connection, CommandType.Text, strSQL);
			}
			return (obj == null) ? string.Empty : obj.ToString();
		}

		/// <summary>
		/// Same pattern as getAcParentID, returning ECCNo.
		/// </summary>
		public string getEccNo(string acmastID)
		{
			DataBase dataBase = new DataBase();
			string strSQL = "SELECT ECCNo FROM AcSub  "+
				Settings.dbNoLockString+" WHERE AcMastId ='" + acmastID + "'";
			object obj;
            using (IDbConnection connection = dataBase.GetConnection())
			{
                obj = dataBase.ExecuteScalar(connection, CommandType.Text, strSQL);
			}
			return (obj == null) ? string.Empty : obj.ToString();
		}

		/// <summary>
		/// True when at least one Type 3 AcSub row with T = 0 has acmastID as its parent. TOP 1
		/// stops at the first such child, and both null and DBNull count as no child.
		/// </summary>
		public bool isSubAcFound(string acmastID)
		{
			DataBase dataBase = new DataBase();
            string strSQL = "SELECT TOP 1 AcMastId FROM AcSub  " + 
                Settings.dbNoLockString + " WHERE AcParentId='" + acmastID + "' AND T= 0 AND type = 3 ";
			object obj;
            using (IDbConnection connection = dataBase.GetConnection())
			{
                obj = dataBase.ExecuteScalar(connection, CommandType.Text, strSQL);
			}
			return (((obj != null) && (obj!=System.DBNull.Value)) ? true : false);
		}

		/// <summary>
		/// Returns account number, name, branch prefix and name, parent, location and ShortAc for
		/// one AcSub row; an unknown id yields an empty table.
		/// </summary>
		public DataSet getAcnoAndNameByID(string acmastID)
		{
			DataBase dataBase = new DataBase();
			string strSQL = "SELECT AcSub.Account,AcSub.Name,AcSub.BrPfix,AcSub.BrName,AcSub.AcParentId,AcSub.LocId,AcSub.ShortAc "+
				" FROM AcSub  "+
				Settings.dbNoLockString+" WHERE AcMastId = '" + acmastID + "'";
            using (IDbConnection connection = dataBase.GetConnection())
			{
                return dataBase.ExecuteDataset(connection, CommandType.Text, strSQL);
			}
		}

		
		/// <summary>
		/// Only rows with T = 0 and Type 3 are read, so any other account gives an empty string,
		/// the same as an unknown id.
		/// </summary>
		public string getSecID(string acmastID)
		{
			DataBase dataBase = new DataBase();
			string strSQL = "SELECT secid FROM AcSub  "+
				Settings.dbNoLockString+" WHERE T = 0 AND TYPE = 3 AND AcmastId ='"+acmastID+"'";
			object obj;
            using (IDbConnection connection = dataBase.GetConnection())
			{
                obj = dataBase.ExecuteScalar(connection, CommandType.Text, strSQL);
			}
			return (obj == null) ? string.Empty : obj.ToString();
		}

		/// <summary>
		/// Same filter as getSecID, returning LocId.
		/// </summary>
		public string getLocID(string acmastID)
		{
			DataBase dataBase = new DataBase();
			string strSQL = "SELECT LocId FROM AcSub  "+
				Settings.dbNoLockString+" WHERE T = 0 AND TYPE = 3 AND AcmastId ='"+acmastID+"'";
			object obj;
            using (IDbConnection connection = dataBase.GetConnection())
			{
                obj = dataBase.ExecuteScalar(connection, CommandType.Text, strSQL);
			}
			return (obj == null) ? string.Empty : obj.ToString();
		}

		/// <summary>
		/// condistring follows AND, so it must be a full condition. Rows come sorted by Pfix, Vcno,
		/// Sfix, and AcmastId and AcParentId are returned a second time as AcSubId and AcheadId for
		/// callers that read those names.
		/// </summary>
		public DataSet getSubAcList(string condistring)
		{
			DataBase dataBase = new DataBase();
			string strSQL = "SELECT AcMastId, Account, AcParentId,AcSuperID, Pfix, Vcno, Sfix, Name, AcmastId As AcSubId,AcParentId AS AcheadId  FROM AcSub  "+
				Settings.dbNoLockString+" WHERE T = 0 AND Type = 3 AND "+condistring+" ORDER BY Pfix,Vcno,Sfix ";
            using (IDbConnection connection = dataBase.GetConnection())
			{
                return dataBase.ExecuteDataset(connection, CommandType.Text, strSQL);
			}
		}

		/// <summary>
		/// acSubIDList is placed inside IN('...'), so the outer quotes come from here and several
		/// ids must be joined with ','. Example: A1','A2 becomes IN('A1','A2'), and a single id A1
		/// becomes IN('A1').
		/// </summary>
		public DataSet getAcNoAndNameList(string acSubIDList)
		{
			string strSQL="SELECT AcParentId AS AcHeadId,AcmastId AS AcSubId,Account, Name FROM AcSub  "+
				Settings.dbNoLockString+"  WHERE AcMastId IN('"+acSubIDList+"')";
			DataBase dataBase = new DataBase();
            using (IDbConnection connection = dataBase.GetConnection())
			{
                return dataBase.ExecuteDataset(connection, CommandType.Text, strSQL);
			}
		}


		/// <summary>
		/// Reads PartyMastId only, unlike getEntityproperty, which prefers PriPartyMastId.
		/// </summary>
		public string getPartyMastID(string acMastID)
		{
			string strSQL = "SELECT PartyMastId FROM AcSub  "+
				Settings.dbNoLockString+" WHERE AcmastId ='" + acMastID + "'";
			DataBase dataBase = new DataBase();
			object obj;
            using (IDbConnection connection = dataBase.GetConnection())
			{
                obj = dataBase.ExecuteScalar(connection, CommandType.Text, strSQL);
			}
			return (obj == null) ? string.Empty : obj.ToString();
		}

		/// <summary>
		/// Uses the active PHID from Settings.companyInfo.
		/// </summary>
		public string getLastAcMastID(string paraCondiString)
		{
			return getLastAcMastID(paraCondiString, Settings.companyInfo.ActivePHID);
		}

        /// <summary>
        /// Returns the AcmastId of the AcSub row with the highest VCNO among rows with the given
        /// Phid that meet paraCondiString; for Vcno values 4, 9 and 12 the row with 12 wins. No
        /// match, null or DBNull gives an empty string.
        /// </summary>
        public string getLastAcMastID(string paraCondiString, string strActivePhID)
		{
			string strSQL = "SELECT Top 1 AcmastId From AcSub  " +
				Settings.dbNoLockString+" WHERE Phid ='" + strActivePhID + "' AND " + paraCondiString + " ORDER BY VCNO DESC";

			object strResult = null;
			string strMaxNo = string.Empty;

			DataBase dataBase = new DataBase();

            using (IDbConnection connection = dataBase.GetConnection())
			{
                strResult = dataBase.ExecuteScalar(connection, CommandType.Text, strSQL);
			}

			if ((strResult == null) || (strResult == System.DBNull.Value))
			{
				strMaxNo = string.Empty;
			}
			else
			{
				strMaxNo = strResult.ToString();
			}

			return strMaxNo;
		}

		/// <summary>
		/// Returns the first AcMastId under acParentID at locId, converting inside the using block;
		/// null and DBNull both map to an empty string.
		/// </summary>
		public string getBranchSubAcByLocId(string locId, string acParentID)
		{
			string strSQL =	"SELECT AcMastId FROM AcSub  "+
				Settings.dbNoLockString+	" WHERE AcParentId ='" + acParentID + "' AND LocId ='" + locId + "'";

			DataBase dataBase = new DataBase();
            using (IDbConnection connection = dataBase.GetConnection())
			{
                object obj = dataBase.ExecuteScalar(connection, CommandType.Text, strSQL);
				return ((obj == null) || (obj == System.DBNull.Value)) ? string.Empty : obj.ToString();
			}
		}
		
		/// <summary>
		/// filterCondiString is the whole WHERE clause. MAX over no rows is NULL, which maps to 0;
		/// for Vcno 3, 7 and 12 the result is 12. int.Parse needs the maximum to be whole-number
		/// text.
		/// </summary>
		public int getLastAccountNumber(string filterCondiString)
		{
			string strSQL = "SELECT MAX(Vcno) AS LastNo FROM AcSub  " + 
				Settings.dbNoLockString + " WHERE " + filterCondiString;
			object objResult;

			DataBase dataBase = new DataBase();
            using (IDbConnection connection = dataBase.GetConnection())
			{
                objResult = dataBase.ExecuteScalar(connection, CommandType.Text, strSQL);
			}

            return ((objResult != null) && (objResult != System.DBNull.Value)) ? int.Parse(objResult.ToString()) : 0;
		}
		
		/// <summary>
		/// Returns IsClosed as an int by parsing the scalar's text, so the account row must exist
		/// and the column must hold an integer value.
		/// </summary>
		public int isClosed(string acmastID)
		{
			string strSQL = "SELECT IsClosed FROM AcSub  "+
				Settings.dbNoLockString+" WHERE AcmastId ='" + acmastID + "'";
			int iResult;
			DataBase dataBase = new DataBase();
            using (IDbConnection connection = dataBase.GetConnection())
			{
                iResult = int.Parse(dataBase.ExecuteScalar(connection, CommandType.Text, strSQL).ToString());
			}
			return iResult;
		}

        /// <summary>
        /// Reads from Acmast rather than AcSub, returning the opening date, IsClosed, T and UCID in
        /// one row so several conditions can be tested from one query.
        /// </summary>
        public DataSet getSubAcEligibleStatus(string acmastID)
        {
            string strSQL = "SELECT AcOpenDt,IsClosed,T,UCID FROM Acmast  " +
                Settings.dbNoLockString + " WHERE AcmastId ='" + acmastID + "'";
            DataBase dataBase = new DataBase();
            using (IDbConnection connection = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(connection, CommandType.Text, strSQL);                
            }
        }

        /// <summary>
        /// Returns the T column of ACMAST parsed as int; like isClosed, it needs the row to exist.
        /// </summary>
        public int isDisabled(string acmastID)
        {
            string strSQL = "SELECT T FROM ACMAST  " + Settings.dbNoLockString + " WHERE AcmastID = '" + acmastID + "'";
            int iResult;
            DataBase dataBase = new DataBase();
            using (IDbConnection connection = dataBase.GetConnection())
            {
                iResult = int.Parse(dataBase.ExecuteScalar(connection, CommandType.Text, strSQL).ToString());
            }
            return iResult;
        }

        /// <summary>
        /// A database NULL gives an empty string; any other value is converted with ToString.
        /// </summary>
        public string getUCID(string acmastID)
        {
            string strSQL = "SELECT UCID FROM ACMAST  " + Settings.dbNoLockString + " WHERE AcmastID = '" + acmastID + "'";
            DataBase dataBase = new DataBase();
            object objResult;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                objResult = dataBase.ExecuteScalar(connection, CommandType.Text, strSQL);
            }
            return (objResult == System.DBNull.Value) ? string.Empty : objResult.ToString();
        }

        /// <summary>
        /// Reads ActiveType from AcExtra, not AcSub; a null scalar gives 0, and a stored value is
        /// parsed as int.
        /// </summary>
        public int getActiveType(string acmastID)
        {
            string strSQL = "SELECT ActiveType FROM AcExtra  " + Settings.dbNoLockString + 
                " WHERE AcmastID = '" + acmastID + "'";
            DataBase dataBase = new DataBase();
            object obj;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                obj = dataBase.ExecuteScalar(connection, CommandType.Text, strSQL);
            }
            return (obj == null) ? 0 : int.Parse(obj.ToString());
        }
		
        /// <summary>
        /// With a null balance date the query leaves out the BAL column.
        /// </summary>
        public DataSet getSubAccountProperties(string acmastID)
        {
            return getSubAccountProperties(acmastID, null);
        }
        /// <summary>
        /// Uses the year start date from Settings.locationInfo.
        /// </summary>
        public DataSet getSubAccountProperties(string acmastID, string baldate)
        {
            return getSubAccountProperties(acmastID, baldate, Settings.locationInfo.yearStartDt);        
        }
        /// <summary>
        /// Returns one AcSub row with address, identity and classification columns. When baldate is
        /// given, a BAL column is added from SubAcClBal (named with Settings.dbFuncPfix), called
        /// with the row's own ids, baldate, strYrStartDt and '#ALL' for location and section.
        /// ISNULL turns a missing balance into 0.
        /// </summary>
        public DataSet getSubAccountProperties(string acmastID, string baldate, string strYrStartDt)
		{
			DataBase dataBase = new DataBase();
			string strSQL= "select AcParentId,AcSuperId,AcActId, AcParentName,AcPfix,AcmastId,Account, salute,name,prelation,Pname,doorNo,add1,add2,add3,post, pincode,OfficePhoneCode,OfficePhoneNo, ResPhoneCode,ResPhoneNo,TinNo,EccNo,CstNo,PartyNo,mobileno, PartymastId,LocId,BirthDt,IsClosed,FreezeType,ActiveType,AcBillToBill, CollectorSubId ,MemHdPfix,MemberNo,BrName,BrPfix,email,T,secid,ucid,panno,acopendt, AcSubParentId,AcSubBaseId,PriPartyMastId,ContactPerson,  aadharidno,voteridno,passportno,dlno,rationcrdno,GSTNO ";
			if (baldate != null)
			{
				strSQL = strSQL  +", ISNULL("+Settings.dbFuncPfix+"SubAcClBal(AcmastId,AcParentId,'"+baldate+"','"+strYrStartDt+"','#ALL','#ALL'),0) AS BAL ";
			}
			strSQL = strSQL +" FROM AcSub "+Settings.dbNoLockString+" WHERE AcMastId = '"+acmastID+"'";
            using (IDbConnection connection = dataBase.GetConnection())
			{
                return dataBase.ExecuteDataset(connection, CommandType.Text, strSQL);
			}
		}

        /// <summary>
        /// Resolves typed input to AcSub rows in up to three tries on one connection, stopping at
        /// the first try that returns rows. The first try matches the exact account number, or the
        /// acmastId when one is given. The next two match exact Name and then exact EccNo. Without
        /// acmastId, the search is limited to Type 3 rows under acParentID and, when acLocId is not
        /// null, to that location. With acmastId, the later tries add the Name or EccNo test to the
        /// id filter.
        /// </summary>
        public DataSet getIdAcNameDSByAccountOrTypedText(string acParentID, string acLocId, string account,string typedText, string acmastId)
        {
            DataBase dataBase = new DataBase();
            DataSet dsAcsub = new DataSet();
            string sqltxt = "SELECT Acsub.AcmastId,AcSub.Account,AcSub.Name,AcSub.EccNo,AcSub.Isclosed,AcSub.T, AcSub.LocID,AcSub.BrName,AcSub.BrPfix,AcSub.AcParentId,AcSub.ShortAc,AcSub.UcId " +
                "from AcSub " + Settings.dbNoLockString;

            // The same empty-id test is repeated inside the using block; both must agree, because
            // this branch decides whether the base query filters on parent or on id.
            if (acmastId == null || acmastId == string.Empty)
            {
                sqltxt = sqltxt + " WHERE AcSub.Type=3 AND AcSub.AcParentId ='" + acParentID + "'";
                if (acLocId != null)
                {
                    sqltxt = sqltxt + " AND AcSub.LocId ='" + acLocId + "'";
                }
            }
            else {
                sqltxt = sqltxt + "  WHERE AcSub.AcmastId ='" + acmastId + "'";
            }
            
            using (IDbConnection connection = dataBase.GetConnection())
            {
                if (acmastId == null || acmastId == string.Empty)
                {
                    // Example: account 1001 under parent P appends AND AcSub.Account ='1001' to
                    // the parent filter; a quote in the account text is doubled by escapeSqlText.
                    dsAcsub = dataBase.ExecuteDataset(connection, CommandType.Text, sqltxt + " AND AcSub.Account ='" + escapeSqlText(account) + "'");
                }
                else {
                    dsAcsub = dataBase.ExecuteDataset(connection, CommandType.Text, sqltxt);
                }
                //IdAcName DS will fill by account name,acmastid    
                if (dsAcsub.Tables[0].Rows.Count == 0)
                {
                    // IdAcName DS will fill by name
                    dsAcsub = dataBase.ExecuteDataset(connection, CommandType.Text, sqltxt + " AND AcSub.Name = '" + escapeSqlText(typedText) + "'");
                }
                // Last fallback, on EccNo; if it also finds nothing, its empty result is what gets
                // returned.
                if (dsAcsub.Tables[0].Rows.Count == 0)
                {
                    //IdAcName DS will fill by ECC NO                    
                    dsAcsub = dataBase.ExecuteDataset(connection, CommandType.Text, sqltxt + " AND AcSub.EccNo = '" + escapeSqlText(typedText) + "'");
                }
            }
            return dsAcsub;
        }
        
        /// <summary>
        /// Searches through the stored procedure GetAcsubidByTypedText, passing the four values as
        /// typed parameters rather than building SQL text. A null or empty locPfix is first
        /// replaced with the branch prefix from Settings.locationInfo.
        /// </summary>
        public DataSet getAcsubidByTypedTextSP(string typedText, string noMaskid, string locPfix, string acparentId)
        {
            if (locPfix == null || locPfix ==string.Empty)
            {
                locPfix = Settings.locationInfo.brPfix;
            }
            DataBase dataBase = new DataBase();
            System.Data.Common.DbCommand dbCommand = dataBase.getStoredProcCommand("GetAcsubidByTypedText");
            dbCommand.CommandType = System.Data.CommandType.StoredProcedure;
            dataBase.addInParameter(dbCommand, "@TypedText", DbType.String, typedText);
            dataBase.addInParameter(dbCommand, "@NoMaskid", DbType.String, noMaskid);
            dataBase.addInParameter(dbCommand, "@loc", DbType.String, locPfix);
            dataBase.addInParameter( dbCommand,"@AcParentId",DbType.String,acparentId);
            DataSet dsAcsub;
            using (IDbConnection connection = dataBase.GetConnection())
            {                
                dsAcsub = dataBase.ExecuteDataset(connection, dbCommand);
            }
            return dsAcsub;

        }

        /// <summary>
        /// Returns Type 3 AcSub rows under acParentId (and acLocId when not null) that match
        /// typedString. accountORname reports which column matched: "ACCOUNT" for an account-number
        /// prefix, "NAME" for a name match, or an empty string when nothing matched. For an empty
        /// typedString no query runs and the returned DataSet has no tables at all.
        /// </summary>
        public DataSet getListByAccountOrName(string acParentId, string acLocId, string typedString, out string accountORname, int defaultSeachCode)
        {
            DataBase dataBase = new DataBase();
            accountORname = string.Empty;
            DataSet ds = new DataSet();
            string filterString = getSubNoListSqlString();
            filterString = filterString + " AND AcSub.AcParentId = '" + acParentId + "'";
            if (acLocId != null)
            {
                filterString = filterString + " AND AcSub.LocId ='" + acLocId + "'";
            }

            using (IDbConnection connection = dataBase.GetConnection())
            {
                // A null typedString passes this test, and escapeSqlText returns null, so the
                // pattern becomes '%' and every row of the parent matches on Account.
                if (typedString != string.Empty)
                {
                    accountORname = "ACCOUNT";
                    // Account is matched as a prefix: typed 12 matches 12, 120 and 1234. Results
                    // sort by IsClosed first, then Pfix, Vcno, Sfix.
                    ds = dataBase.ExecuteDataset(connection, CommandType.Text, filterString + " AND AcSub.Account like '" + escapeSqlText(typedString) + "%' ORDER BY ISCLOSED,PFIX,VCNO,SFIX");
                    if (ds.Tables[0].Rows.Count == 0)
                    {
                        // defaultSeachCode 1 searches Name anywhere ('%ab%'); any other value
                        // searches Name as a prefix ('ab%').
                        if (defaultSeachCode == 1)
                        {
                            ds = dataBase.ExecuteDataset(connection, CommandType.Text, filterString + " AND AcSub.Name like '%" + escapeSqlText(typedString) + "%' ORDER BY ISCLOSED,PFIX,VCNO,SFIX");
                        }
                        else
                        {
                            ds = dataBase.ExecuteDataset(connection, CommandType.Text, filterString + " AND AcSub.Name like '" + escapeSqlText(typedString) + "%' ORDER BY ISCLOSED,PFIX,VCNO,SFIX");
                        }
                        accountORname = "NAME";
                    }
                    // This check also follows the account match, so accountORname stays non-empty
                    // only when the returned table has rows.
                    if (ds.Tables[0].Rows.Count == 0)
                    {
                        accountORname = string.Empty;
                    }
                }
            }
            return ds;
        }

        /// <summary>
        /// condiString follows AND on the base Type 3 query; rows sort by IsClosed, Pfix, Vcno,
        /// Sfix.
        /// </summary>
        public DataSet getSubNumberListByCondi(string condiString)
        {
            DataBase dataBase = new DataBase();
            string filterString = getSubNoListSqlString();
            filterString = filterString + " AND " + condiString + " ORDER BY AcSub.IsClosed,AcSub.Pfix,AcSub.Vcno,AcSub.Sfix";
            DataSet ds;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(connection, CommandType.Text, filterString);
            }
            return ds;
        }

		/// <summary>
		/// Base SELECT used by getListByAccountOrName and getSubNumberListByCondi. It already ends
		/// with a WHERE on type 3, so each caller appends conditions that begin with AND.
		/// ContactPerson is selected twice, the second time as MemName.
		/// </summary>
		private string getSubNoListSqlString()
		{
			string strAddQuery= "SELECT Acsub.AcmastId, Acsub.Account, Acsub.Name,Acsub.Pname,Acsub.DoorNo, Acsub.Add1,Acsub.Add2, Acsub.Add3,Acsub.Post,Acsub.PinCode,Acsub.IsClosed,Acsub.Eccno,Acsub.T,Acsub.PanNo, Acsub.Contactperson,Acsub.FreezeType,Acsub.ActiveType,AcSub.LocId,AcSub.BrName,AcSub.BrPfix, AcSub.AcParentId,AcSub.ShortAc,AcSub.ucid,AcSub.MobileNo,AcSub.resphoneno,AcSub.officephoneno,AcSub.ContactPerson as MemName " +
                " FROM Acsub where acsub.type = 3";
			
			return strAddQuery;
		}

		/// <summary>
		/// Doubles each single quote so the value can sit inside a single-quoted SQL literal: it's
		/// becomes it''s. Null comes back as null, which string concatenation then treats as empty.
		/// </summary>
		private static string escapeSqlText(string value)
		{
			return (value == null) ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Calls ToString on the scalar directly, so the id must match a row; a NULL ShortAc gives
		/// an empty string.
		/// </summary>
		public string getShortAc(string acmastID)
		{
			string strSQL = "SELECT ShortAc FROM AcSub "+
				Settings.dbNoLockString+" WHERE AcmastId ='" + acmastID + "'";
			DataBase dataBase = new DataBase();
            using (IDbConnection connection = dataBase.GetConnection())
			{
                return dataBase.ExecuteScalar(connection, CommandType.Text, strSQL).ToString();
			}
		}
		/// <summary>
		/// Reads the Note of the first R = 0 AcNote row for the account; no note gives an empty
		/// string.
		/// </summary>
		public string getSubAcNote(string acmastID)
		{
			string strSQL = "SELECT Note FROM AcNote "+
				Settings.dbNoLockString+" WHERE AcNote.R = 0 AND acmastID ='" + acmastID + "'";
			DataBase dataBase = new DataBase();
			object obj;
            using (IDbConnection connection = dataBase.GetConnection())
			{
                obj = dataBase.ExecuteScalar(connection, CommandType.Text, strSQL);
			}
			return (obj == null) ? string.Empty : obj.ToString();
		}

		/// <summary>
		/// Returns the account's own PanNo. Only when that is empty and PriPartymastId is set does
		/// it read the primary party's PanNo from partymast, on the same open connection. DataRow
		/// column lookups by name ignore case, so "PanNo" finds the selected panno column.
		/// </summary>
		public string getPanNo(string acmastID)
		{
			string strSQL = "SELECT pripartymastid,panno FROM AcSub WHERE AcmastId ='" + acmastID + "'";
			string strPanNo = string.Empty;
			DataBase dataBase = new DataBase();
            using (IDbConnection connection = dataBase.GetConnection())
			{
                DataSet ds = dataBase.ExecuteDataset(connection, CommandType.Text, strSQL);
				if (ds != null && ds.Tables[0].Rows.Count > 0)
				{
					strPanNo = ds.Tables[0].Rows[0]["PanNo"].ToString();
				}
				// An empty string here covers both a missing row and a NULL PanNo, since DBNull
				// converts to empty text.
				if (strPanNo == string.Empty && ds != null && ds.Tables[0].Rows.Count > 0 && !ds.Tables[0].Rows[0].IsNull("PriPartymastId"))
				{
                    object obj = dataBase.ExecuteScalar(connection, CommandType.Text, "Select PanNo from partymast where partymastid ='"+ds.Tables[0].Rows[0]["PriPartymastId"] +"'");
					strPanNo =( obj == null || obj ==System.DBNull.Value ) ? string.Empty : obj.ToString();
				}
			}
			return strPanNo;
		}

		/// <summary>
		/// Uses the year start date from Settings.locationInfo.
		/// </summary>
		public DataSet getSubAcBalStatus(string paraCondi, string paraClBalDate, string paraBalCondi, string paraOrderString)
		{
            return getSubAcBalStatus(paraCondi,paraClBalDate,paraBalCondi,paraOrderString, Settings.locationInfo.yearStartDt);
		}
        /// <summary>
        /// Returns AcSubAll rows matching paraCondi with a BAL column from SubAcClBal at
        /// paraClBalDate, plus the AcSubK columns for the current language. paraBalCondi is "#ALL"
        /// for no balance filter, or otherwise a condition that refers to LedgBalance.Bal. That
        /// name is rewritten into the balance function call, because this query has no LedgBalance
        /// table.
        /// </summary>
        public DataSet getSubAcBalStatus(string paraCondi, string paraClBalDate, string paraBalCondi, string paraOrderString, string strYrStartDt)
        {
            string strSQL;
            string strSQLNoLock = Settings.dbNoLockString;
            // An empty order or the placeholder "1=1" is replaced by the default PrintOrder, Pfix,
            // Vcno, Sfix ordering.
            if (paraOrderString == null || paraOrderString == string.Empty || paraOrderString == "" || paraOrderString == "1=1")
            {
                paraOrderString = "AcSubAll.PrintOrder,AcSubAll.Pfix,AcSubAll.Vcno,AcSubAll.Sfix";
            }
            // The AcSubK join keeps only rows for Settings.generalSetting.lang whose PartyLang is
            // NULL or equal to it. Because it is a LEFT OUTER join, accounts without such a row
            // still appear, with null K columns.
            strSQL = "SELECT AcSubAll.*, ISNULL(" + Settings.dbFuncPfix
                + "SubAcClBal(AcSubAll.AcmastId,AcSubAll.AcParentId,'" + paraClBalDate + "','" + strYrStartDt + "','#ALL','#ALL'),0) AS BAL, " +
                " AcSubK.SaluteK, AcSubK.NameK, AcSubK.PNameK, AcSubK.Add1K, AcSubK.Add2K, " + 
                " AcSubK.Add3K, AcSubK.PostK  FROM AcSubAll  " + strSQLNoLock +  
                "  LEFT OUTER JOIN AcSubK  " + strSQLNoLock +
                "  ON AcSubAll.AcMastId = AcSubK.AcMastId " + " AND AcSubK.Lang ='" + Settings.generalSetting.lang.Trim() + "' AND " +
                "(AcSubK.PartyLang IS NULL OR AcSubK.PartyLang ='" + Settings.generalSetting.lang.Trim() + "') " + 
                "WHERE " + paraCondi;
            if (paraBalCondi == "#ALL")
            {
                strSQL = strSQL + " ORDER BY " + paraOrderString;
            }
            else
            {                
                // paraBalCondi must not be null here. Uppercasing first lets the replacement below
                // match however the caller spelled LedgBalance.Bal, and it also uppercases any
                // literals in the condition. Example: "LedgBalance.Bal > 0" becomes
                // "ISNULL(<prefix>SubAcClBal(AcSubAll.AcmastId,...),0) > 0".
                paraBalCondi = paraBalCondi.ToUpper();
                paraBalCondi = paraBalCondi.Replace("LEDGBALANCE.BAL", "ISNULL(" + Settings.dbFuncPfix
                + "SubAcClBal(AcSubAll.AcmastId,AcSubAll.AcParentId,'" + paraClBalDate + "','" + strYrStartDt + "','#ALL','#ALL'),0)");
                strSQL = strSQL + " AND " + paraBalCondi + " ORDER BY " + paraOrderString;
            }
            
			DataBase dataBase = new DataBase();
			DataSet ds ;
            using (IDbConnection connection = dataBase.GetConnection())
			{
                ds= dataBase.ExecuteDataset(connection, CommandType.Text, strSQL);
			}
			return ds;
		}

		/// <summary>
		/// Returns AcSubAll rows with a Bal column summed from AcSubSum and the AcSubK columns for
		/// the current language. The derived table LedgBalance groups AcSubSum by AcMastId,
		/// AcHeadId and AcSubId under acCondiString, and also under dtCondiString unless that is
		/// "#ALL" or "1=1". It joins on AcSubId, so an account matched by several groups appears
		/// once per group, and one with no rows gets Bal 0 through ISNULL.
		/// </summary>
		public DataSet getSubAcStatusByCondi(string acCondiString, string balCondiString, string dtCondiString, string otherCondiString, string orderString)
		{
			if (orderString == null || orderString == string.Empty || orderString == "" || orderString == "1=1")
			{
				orderString = "AcSubAll.Pfix,AcSubAll.Vcno,AcSubAll.Sfix";
			}
            string strSQLNoLock = Settings.dbNoLockString;		
			DataBase dataBase = new DataBase();			
			string strSQLSubPart = "(SELECT AcSubSum.AcMastId, AcSubSum.AcHeadId, AcSubSum.AcSubId, " +
				" SUM(AcSubSum.bal) As Bal FROM AcSubSum  " + strSQLNoLock +
				"  WHERE " + acCondiString;
			if (dtCondiString != "#ALL" && dtCondiString != "1=1")
			{
				strSQLSubPart = strSQLSubPart + " AND " + dtCondiString;
			}
			strSQLSubPart = strSQLSubPart + " GROUP BY AcSubSum.AcMastId,AcSubSum.AcHeadId, AcSubSum.AcSubId) AS LedgBalance";
            // balCondiString sits in the outer WHERE, where it can use LedgBalance.Bal directly;
            // otherCondiString and balCondiString must both be full conditions, "1=1" when unused.
            string strSQL = "SELECT ISNULL(LedgBalance.Bal,0) AS Bal, " +
                "AcSubAll.*, AcSubK.SaluteK, AcSubK.NameK, AcSubK.PNameK, AcSubK.Add1K, AcSubK.Add2K, AcSubK.Add3K, AcSubK.PostK  FROM AcSubAll  " + strSQLNoLock +  
                "  LEFT OUTER JOIN " + strSQLSubPart +
                 " ON AcSubAll.AcmastId = LedgBalance.AcSubId " +
                 "LEFT OUTER JOIN AcSubK  " + strSQLNoLock + 
                 "  ON AcSubAll.AcMastId = AcSubK.AcMastId " + "AND AcSubK.Lang ='" + Settings.generalSetting.lang.Trim() + "' AND " +
                  "(AcSubK.PartyLang IS NULL OR AcSubK.PartyLang ='" + Settings.generalSetting.lang.Trim() + "') " +
                "WHERE " + otherCondiString +" AND " + balCondiString+ 
                " ORDER BY " + orderString;
			DataSet ds ;
            using (IDbConnection connection = dataBase.GetConnection())
			{
                ds = dataBase.ExecuteDataset(connection, CommandType.Text, strSQL);
			}			
			return ds;
		}

		/// <summary>
		/// Returns one row per voucher line of bills with R = 0 and T = 0, with descriptive columns
		/// from the linked tables. The location filter applies to Voucher.LocId and the
		/// sub-location filter to Billmast.SecId; each is skipped when "#ALL". condiString must be
		/// a full condition.
		/// </summary>
		public DataSet getAcSubLedger(string fromDate, string toDate,string strLocation,string strSubLocation, string condiString,string orderSting, string datePrdId)
		{
			DataBase dataBase = new DataBase();	
			string locSecCondi = "1=1";
			if(strLocation != "#ALL")
			{
				locSecCondi = locSecCondi +" AND Voucher.LocId = '"+strLocation+"'";
			}
			if(strSubLocation != "#ALL")
			{
				locSecCondi = locSecCondi +" AND Billmast.SecId = '"+strSubLocation+"'";
			}
			string datecondi ="1=1";
			// datePrdId "2" selects bills from fromDate to toDate inclusive; any other value keeps
			// every bill up to toDate and ignores fromDate.
			if (datePrdId == "2")
			{
				datecondi = "Billmast.dt >= '" + fromDate + "' AND Billmast.dt <= '" + toDate + "'";
			}
			else
			{
				datecondi = "Billmast.dt <= '" + toDate + "'";
			}
            string strSQLNoLock = Settings.dbNoLockString;
            // PARTICULARS falls back to the bill type name only when the described account, the
            // remark and the narration are all NULL or empty. Otherwise it joins the three with
            // single spaces and trims the left, so account X, no remark and narration N give "X
            // N" with two spaces. SHORTPARTICULARS prefers the remark and falls back to the
            // described account.
            string strSQL = "SELECT Billmast.BillNo,Billmast.RefNo,Billmast.Dt,Billmast.BillMastId, Billmast.MId,Billmast.TNO,Billmast.UN, " +
                " voucher.Dr,voucher.Cr,Voucher.Remark,Voucher.CqLeafNo,  ISNULL(DescACMast.Account,'') as DescAccount,"+
				"ISNULL(DescAccount.Pfix,'') As DescAcHeadPfix, ISNULL(DescAcSub.account,'') as DescAcsubno,ISNULL(DescAcSub.ShortAc,'') as DescShortAc, " +
				"VoucherBillType.Pfix as Vcpfix,VoucherBillType.Name AS VcName,Narration.Narration,"+ 
				"  CASE WHEN (DescACMast.Account IS NULL OR DescACMast.Account = '') AND (Voucher.Remark IS NULL OR Voucher.Remark = '')  AND (Narration.Narration IS NULL OR Narration.Narration = '') " +  
				"  THEN VoucherBillType.Name ELSE LTRIM(LTRIM(ISNULL(DescACMast.Account,'')) + ' ' + LTRIM(ISNULL(Voucher.Remark,'')) + ' ' + LTRIM(ISNULL(Narration.Narration,''))) END AS PARTICULARS, " +
				" CASE WHEN (Voucher.Remark IS NULL OR Voucher.Remark = '') THEN LTRIM(ISNULL(DescACMast.Account,'')) ELSE LTRIM(ISNULL(Voucher.Remark,'')) END AS SHORTPARTICULARS, Nomast.Abrv AS NoAbrv, " +
				" BillAdd.PartyBillNo,BillAdd.PartyDt " +
				" FROM Billmast  "+ strSQLNoLock +
				"  INNER JOIN voucher  " + strSQLNoLock +
				"  ON Billmast.BillmastId = voucher.BillMastId AND Voucher.R = 0 " + 
				"LEFT JOIN Narration  " + strSQLNoLock +
				"  ON Billmast.BillmastId = Narration.BillmastId AND Narration.R = 0 "+
				"LEFT JOIN DescACMast  " + strSQLNoLock +
				"  ON voucher.DescAcMastId = DescACMast.acmastid AND DescACMast.R = 0 "+
				"LEFT JOIN AcSub AS DescAcSub  " + strSQLNoLock +
				"  ON Voucher.DescAcSubId = DescAcSub.AcmastId AND DescAcSub.R = 0 "+
				"LEFT JOIN Account AS DescAccount  " + strSQLNoLock +
				"  ON DescAcSub.Acparentid = DescAccount.AcmastId AND DescAccount.R = 0 " +
                "INNER JOIN VoucherBillType  " + strSQLNoLock;
                // The string continues the INNER JOIN VoucherBillType started at the end of the
                // previous piece; this ON clause belongs to it. The INNER joins to VoucherBillType
                // and Nomast drop lines whose bill has no matching R = 0 row there.
                strSQL = strSQL + 
				"  ON Billmast.VcTypeSubId = VoucherBillType.VoucherbilltypeId AND VoucherBillType.R = 0 " +
				"LEFT JOIN BillAdd  " + strSQLNoLock +
				"  ON Billmast.BillmastId = BillAdd.BillmastId AND BillAdd.R = 0 " +
                "INNER JOIN Nomast  " + strSQLNoLock;
                // Rows sort by voucher account, then bill date, then TNo, so each account's lines
                // are grouped in date order.
                strSQL = strSQL +
				"  ON Billmast.NomastId = Nomast.NomastId AND Nomast.R = 0 "+			
				" WHERE Billmast.R = 0 AND Billmast.T = 0 AND " +
				datecondi +" AND " + locSecCondi +" AND "+ condiString+
				" ORDER BY Voucher.AcmastId,Billmast.Dt,Billmast.TNo";
			DataSet ds ;
            using (IDbConnection connection = dataBase.GetConnection())
			{
                ds= dataBase.ExecuteDataset(connection, CommandType.Text, strSQL);
			}
			return ds;
		}

		/// <summary>
		/// Uses the same bill and voucher filters as getAcSubLedger but returns only date, Dr, Cr,
		/// the account name from Account, and an Intrest column that is always 0. The LEFT JOIN on
		/// Account keeps vouchers whose AcmastId has no Account row, with Account then null.
		/// </summary>
		public DataSet getAcSubLedgerSummary(string fromDate, string toDate,string strLocation,string strSubLocation, string condiString,string orderSting, string datePrdId)
		{
			DataBase dataBase = new DataBase();	
			string locSecCondi = "1=1";
			if(strLocation != "#ALL")
			{
				locSecCondi = locSecCondi +" AND Voucher.LocId = '"+strLocation+"'";
			}
			if(strSubLocation != "#ALL")
			{
				locSecCondi = locSecCondi +" AND Billmast.SecId = '"+strSubLocation+"'";
			}
			string datecondi ="1=1";
			if (datePrdId == "2")
			{
				datecondi = "Billmast.dt >= '" + fromDate + "' AND Billmast.dt <= '" + toDate + "'";
			}
			else
			{
				datecondi = "Billmast.dt <= '" + toDate + "'";
			}
            string strSQLNoLock = Settings.dbNoLockString;
            string strSQL = "SELECT Billmast.Dt, voucher.Dr,voucher.Cr,account.Account,0000.00 as Intrest  " +
                "  FROM Billmast  " + strSQLNoLock +
				"  INNER JOIN voucher  " + strSQLNoLock +
				"  ON Billmast.BillmastId = voucher.BillMastId AND Voucher.R = 0 "+
				" LEFT JOIN Account  " + strSQLNoLock +
				"  ON voucher.Acmastid=Account.AcmastId" ;
			strSQL = strSQL +					
				"  WHERE Billmast.R = 0 AND Billmast.T = 0 AND " +
				datecondi +" AND " + locSecCondi +" AND "+ condiString+
				" ORDER BY Voucher.AcmastId,Billmast.Dt,Billmast.TNo";
			DataSet ds ;
            using (IDbConnection connection = dataBase.GetConnection())
			{
                ds= dataBase.ExecuteDataset(connection, CommandType.Text, strSQL);
			}
			return ds;
		}

		/// <summary>
		/// The WHERE 1 != 1 makes the query return no rows, so the result is an empty table whose
		/// column types come from the literals. Amounts are decimals, Account is 40-character text,
		/// DrCR is 3-character text and POrder is an int, ready to be filled in memory.
		/// </summary>
		public DataSet getMultiColPassBookStructure()
		{
            DataBase dataBase = new DataBase();
            string strFillInfo = "SELECT 00000.00 as Dr,00000.00 as Cr, space(40) as Account," +
                "0000.00 as Intrest ,0000000.00 as BAL ,'   ' as DrCR ,0 as POrder " +
                " FROM Billmast  where  1 != 1 ";
			DataSet ds;
            using (IDbConnection connection = dataBase.GetConnection())
			{
                ds = dataBase.ExecuteDataset(connection, CommandType.Text, strFillInfo);
			}
			return ds;
		}
        /// <summary>
        /// Empty table built the same way. It holds SlNo, a 10-character DT, and five numbered
        /// groups (1 to 5) of Dr, Cr, Intrest, BAL and DrCR columns, so one row can carry five sets
        /// side by side.
        /// </summary>
        public DataSet getMultiColPassBookPrintStructure()
        {
            DataBase dataBase = new DataBase();
            string strFillInfo = "SELECT 1 as SlNo, space(10) as DT , 00000.00 as '1Dr',00000.00 as '1Cr', 000000.00 as '1Intrest' ,0000000.00 as '1BAL' ,'   ' as '1DrCR' ,00000.00 as '2Dr',00000.00 as '2Cr', 000000.00 as '2Intrest' ,0000000.00 as '2BAL' ,'   ' as '2DrCR'  ,00000.00 as '3Dr',00000.00 as '3Cr', 000000.00 as '3Intrest' ,0000000.00 as '3BAL' ,'   ' as '3DrCR'  ,00000.00 as '4Dr',00000.00 as '4Cr', 000000.00 as '4Intrest' ,0000000.00 as '4BAL' ,'   ' as '4DrCR'  ,00000.00 as '5Dr',00000.00 as '5Cr', 000000.00 as '5Intrest' ,0000000.00 as '5BAL' ,'   ' as '5DrCR'   FROM Billmast  where  1 != 1 ";
            
            DataSet ds;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(connection, CommandType.Text, strFillInfo);
            }
            return ds;
        }

		/// <summary>
		/// Sums Dr and Cr per bill date over the same date and bill filters as getAcSubLedger,
		/// ordered by date; here the location filter uses Billmast.LocId instead of Voucher.LocId.
		/// Example: two lines on one date with Dr 100 and 50 give one row with Dr 150.
		/// </summary>
		public DataSet getAcSubTranEntryWise(string fromDate, string toDate,string strLocation,string strSubLocation, string condiString,string orderSting, string datePrdId)
		{
			DataBase dataBase = new DataBase();	
			string locSecCondi = "1=1";
			if(strLocation != "#ALL")
			{
				locSecCondi = locSecCondi +" AND Billmast.LocId = '"+strLocation+"'";
			}
			if(strSubLocation != "#ALL")
			{
				locSecCondi = locSecCondi +" AND Billmast.SecId = '"+strSubLocation+"'";
			}
			string datecondi ="1=1";
			if (datePrdId == "2")
			{
				datecondi = "Billmast.dt >= '" + fromDate + "' AND Billmast.dt <= '" + toDate + "'";
			}
			else
			{
				datecondi = "Billmast.dt <= '" + toDate + "'";
			}
            string strSQLNoLock = Settings.dbNoLockString;
            string strSQL = "SELECT Billmast.Dt, Sum(voucher.Dr) As Dr,Sum(voucher.Cr) As Cr " +
                " FROM Billmast  "+ strSQLNoLock +
				"  INNER JOIN voucher  " + strSQLNoLock +
				"  ON Billmast.BillmastId = voucher.BillMastId AND Voucher.R = 0 ";
			strSQL = strSQL +					
				" WHERE Billmast.R = 0 AND Billmast.T = 0 AND " +
				datecondi +" AND " + locSecCondi +" AND "+ condiString+				
				" GROUP BY Billmast.Dt ORDER BY Billmast.Dt";
			DataSet ds ;
            using (IDbConnection connection = dataBase.GetConnection())
			{
                ds= dataBase.ExecuteDataset(connection, CommandType.Text, strSQL);
			}
			return ds;
		}
		/// <summary>
		/// Uses the year start date from Settings.locationInfo.
		/// </summary>
		public DataSet getMultiAcSubLedger(string fromDate, string toDate,string strLocId,string strSecId,string condiString,string orderSting, string datePrdId)
		{
			return getMultiAcSubLedger(fromDate, toDate, strLocId,strSecId, condiString, orderSting, datePrdId, Settings.locationInfo.yearStartDt);
		}
        
		/// <summary>
		/// Returns every Type 3 AcSubAll row matching condiString with its opening balance at
		/// fromDate, left-joined to its voucher lines in the period. An account without lines still
		/// appears once, with null voucher columns. condiString is written against voucher columns
		/// and used in both halves; the AcSubAll half gets a renamed copy.
		/// </summary>
		public DataSet getMultiAcSubLedger(string fromDate, string toDate,string strLocId,string strSecId,string condiString,string orderSting, string datePrdId, string strYrStartDt)
		{
			DataBase dataBase = new DataBase();	
			string strAcSubCondiString = condiString;
			// The rename is textual and case-sensitive, and its order matters: acmastid must
			// become acparentid before acsubid becomes acmastid, or the sub ids would also turn
			// into parent ids. Example: voucher.acmastid='A' and voucher.acsubid='S' becomes
			// acsuball.acparentid='A' and acsuball.acmastid='S'.
			strAcSubCondiString = strAcSubCondiString.Replace("voucher","acsuball");
			strAcSubCondiString = strAcSubCondiString.Replace("acmastid","acparentid");
			strAcSubCondiString = strAcSubCondiString.Replace("acheadid","acparentid");
			strAcSubCondiString = strAcSubCondiString.Replace("acsubid","acmastid");
			
			string strSQLNoLock = Settings.dbNoLockString;
			// OPBAL comes from SubAcOpBal at fromDate for the given location and section, with
			// ISNULL turning a missing value into 0.
			string strSQLSubPart = "(SELECT AcMastId,AcParentId, Account,ShortAc, Salute, Name, Prelation , " +
                "Pname, DoorNo, Add1, Add2, Add3, Post, PinCode , ISNULL(" + Settings.dbFuncPfix+"SubAcOpBal(AcSubAll.AcmastId,AcSubAll.AcParentId,'" + fromDate+ "','" + strYrStartDt+"','" + strLocId + "','" + strSecId +"' ),0) AS OPBAL,"+
				"  Pfix, Vcno, Sfix " +				
				" FROM AcSubAll  "+strSQLNoLock+
				"   WHERE Type = 3 AND " + strAcSubCondiString +
				") AS TOTOPBAL";

			string locSecCondi = "1=1";
			if(strLocId != "#ALL")
			{
				locSecCondi = locSecCondi +" AND Billmast.LocId = '"+strLocId+"'";
			}
			if(strSecId != "#ALL")
			{
				locSecCondi = locSecCondi +" AND Billmast.SecId = '"+strSecId+"'";
			}
			string datecondi ="1=1";
			if (datePrdId == "2")
			{
				datecondi = "Billmast.dt >= '" + fromDate + "' AND Billmast.dt <= '" + toDate + "'";
			}
			else
			{
				datecondi = "Billmast.dt <= '" + toDate + "'";
			}
			
			// Voucher lines are filtered by the original condiString, the bill date rule and the
			// location and section; NULL Dr, Cr, Remark and CqLeafNo become 0 or empty text.
			string strSQLVoucherPart = "(SELECT Billmast.BillNo,Billmast.RefNo,Billmast.Dt,Billmast.BillMastId, Billmast.MId,Billmast.TNO, "+
				"Voucher.AcmastId,Voucher.AcSubId,ISNULL(voucher.Dr,0) AS Dr, ISNULL(voucher.Cr,0) AS Cr, " +
				"ISNULL(Voucher.Remark,'') AS Remark,ISNULL(Voucher.CqLeafNo,'') AS CqLeafNo, ISNULL(DescACMast.Account,'') as DescAccount,"+
				"ISNULL(DescAccount.Pfix,'') As DescAcHeadPfix, ISNULL(DescAcSub.account,'') as DescAcsubno,ISNULL(DescAcSub.ShortAc,'') as DescShortAc, " +
				" VoucherBillType.Pfix as VcPfix,VoucherBillType.Name AS VcName,Narration.Narration,Nomast.Abrv "+
				" FROM Billmast  "+ strSQLNoLock +
				"  INNER JOIN voucher  " + strSQLNoLock +
				"  ON Billmast.BillmastId = voucher.BillMastId AND Voucher.R = 0 " + 
				"LEFT JOIN Narration  " + strSQLNoLock +
				"  ON Billmast.BillmastId = Narration.BillmastId AND Narration.R = 0 "+
				"LEFT JOIN DescACMast  " + strSQLNoLock +
				"  ON voucher.DescAcMastId = DescACMast.acmastid AND DescACMast.R = 0 "+
				"LEFT JOIN AcSub AS DescAcSub  " + strSQLNoLock +
				"  ON Voucher.DescAcSubId = DescAcSub.AcmastId AND DescAcSub.R = 0 "+
				"LEFT JOIN Account AS DescAccount  " + strSQLNoLock +
				"  ON DescAcSub.Acparentid = DescAccount.AcmastId AND DescAccount.R = 0 " +
                "INNER JOIN VoucherBillType  " + strSQLNoLock +
				"  ON Billmast.VcTypeSubId = VoucherBillType.VoucherbilltypeId AND VoucherBillType.R = 0 " +
				"LEFT JOIN BillAdd  " + strSQLNoLock +
				"  ON Billmast.BillmastId = BillAdd.BillmastId AND BillAdd.R = 0 " +
                "INNER JOIN Nomast  " + strSQLNoLock +
				"  ON Billmast.NomastId = Nomast.NomastId AND Nomast.R = 0 "+			
				" WHERE Billmast.R = 0 AND Billmast.T = 0 AND " +
				datecondi +" AND " + locSecCondi +" AND "+ condiString+
				") AS TOTDRCR";				
			
			// Joined on both parent and sub id, so a line lands under the account whose AcParentId
			// equals the voucher's AcmastId and whose AcmastId equals its AcSubId. Rows sort by
			// Pfix, Vcno, Sfix, then sub id, date and TNO.
			string strSQL= "SELECT TOTOPBAL.*,  TOTDRCR.* FROM " + strSQLSubPart +
				" LEFT OUTER JOIN " + strSQLVoucherPart +
				" ON TOTOPBAL.AcParentId = TOTDRCR.AcmastId " +
				"AND TOTOPBAL.Acmastid = TOTDRCR.AcSubId " +
				" ORDER BY TOTOPBAL.Pfix,TOTOPBAL.Vcno,TOTOPBAL.Sfix,TOTDRCR.AcSubId,TOTDRCR.Dt,TOTDRCR.TNO";
			DataSet ds ;
            using (IDbConnection connection = dataBase.GetConnection())
			{
                ds= dataBase.ExecuteDataset(connection, CommandType.Text, strSQL);
			}
			return ds;
		}


		/// <summary>
		/// Uses the year start date from Settings.locationInfo.
		/// </summary>
		public decimal getAcSubOpbal(string strAcmastId, string strAcParentId, string strOpDate, string strLocId, string strSecId)
		{
			return getAcSubOpbal(strAcmastId, strAcParentId, strOpDate, strLocId, strSecId, Settings.locationInfo.yearStartDt);
		}
		/// <summary>
		/// Evaluates SubAcOpBal for one account inside a SELECT over its AcSub row. When the id has
		/// no AcSub row the scalar is null and 0 is returned; otherwise the result's text is parsed
		/// as decimal.
		/// </summary>
		public decimal getAcSubOpbal(string strAcmastId, string strAcParentId, string strOpDate, string strLocId, string strSecId, string strYrStartDt)
		{
			DataBase dataBase = new DataBase();			
			string strSQL = "SELECT ISNULL(" + Settings.dbFuncPfix
				+ "SubAcOpBal('" + strAcmastId + "','" + strAcParentId +"','" + strOpDate + "','" + 
				strYrStartDt +"','" + strLocId + "','" + strSecId +"'),0) AS OPBAL " +
				" FROM AcSub  " + Settings.dbNoLockString +
				"  WHERE AcSub.ACMASTID ='"+strAcmastId +"'";
			object strResult ;
            using (IDbConnection connection = dataBase.GetConnection())
			{
                strResult = dataBase.ExecuteScalar(connection, CommandType.Text, strSQL);
			}			
			return (strResult == null) ? 0 : decimal.Parse(strResult.ToString());
		}

		/// <summary>
		/// Uses the year start date from Settings.locationInfo.
		/// </summary>
		public decimal getAcSubClbal(string strAcmastId, string strAcParentId, string strClDate, string strLocId, string strSecId)
		{
			return getAcSubClbal(strAcmastId, strAcParentId, strClDate, strLocId, strSecId, Settings.locationInfo.yearStartDt);
		}
		/// <summary>
		/// Same shape as getAcSubOpbal, calling SubAcClBal with the closing date.
		/// </summary>
		public decimal getAcSubClbal(string strAcmastId, string strAcParentId, string strClDate, string strLocId, string strSecId,string strYrstartDt)
		{
			DataBase dataBase = new DataBase();			
			string strSQL = "SELECT ISNULL(" + Settings.dbFuncPfix
				+ "SubAcClBal('" + strAcmastId + "','" + strAcParentId+ "','" + strClDate + "','" +
				strYrstartDt+"','" + strLocId  + "','" + strSecId + "'),0) AS CLBAL " +
				" FROM AcSub  " + Settings.dbNoLockString +
				"  WHERE AcSub.ACMASTID ='"+strAcmastId+"'";
			object strResult;
            using (IDbConnection connection = dataBase.GetConnection())
			{
                strResult = dataBase.ExecuteScalar(connection, CommandType.Text, strSQL);
			}
			return (strResult == null) ? 0 : decimal.Parse(strResult.ToString());
		}
		/// <summary>
		/// Uses the year start date from Settings.locationInfo.
		/// </summary>
		public DataSet getAcSubClbalByCondi(string filterstring, string date)
		{
			return getAcSubClbalByCondi(filterstring, date, Settings.locationInfo.yearStartDt);
		}
        /// <summary>
        /// Returns one Bal row per AcSub row matching filterstring: the closing balance at date
        /// across all locations and sections ('#ALL'). The rows carry no account id.
        /// </summary>
        public DataSet getAcSubClbalByCondi(string filterstring, string date, string strYrStartDt)
        {
            DataBase dataBase = new DataBase();
            string strSQL;
            strSQL = "select  ISNULL(" + Settings.dbFuncPfix+"SubAcClBal(AcSub.AcmastId,Acsub.AcParentId,'" +
                date + "','" + strYrStartDt + "','#ALL','#ALL'),0) AS Bal FROM AcSub Where " + filterstring;

            DataSet ds;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(connection, CommandType.Text, strSQL);
            }
            return ds;
        }

		/// <summary>
		/// Returns voucher lines whose AcmastId and AcHeadId both equal paraAcmastId, dated
		/// fromDate to toDate inclusive, with voucher R = 0 and bill R = 0, T = 0. paraAcSubId
		/// narrows to one sub account when not null, and extraFilterString is ANDed when not null.
		/// The INNER JOIN on AcSub keeps only lines whose AcSubId has an AcSub row.
		/// </summary>
		public DataSet getSubAcTransaction(string paraAcmastId, string paraAcSubId, string fromDate, string toDate, string extraFilterString)
		{
			DataBase dataBase = new DataBase();
            string strSQL = "SELECT BillMast.Tno,Voucher.AcmastId,Voucher.AcHeadId,Voucher.AcsubId, " +
                " Voucher.Dt, Voucher.Dr,Voucher.Cr FROM BillMast  " + Settings.dbNoLockString +
				"  INNER JOIN voucher  " + Settings.dbNoLockString +
                "  ON Billmast.BillMastId = Voucher.BillmastId INNER JOIN  AcSub " + Settings.dbNoLockString +
                " ON Voucher.AcSubId = AcSub.AcmastId " +
				" WHERE Billmast.R = 0  AND Billmast.T = 0 AND Voucher.R = 0 " +
				" AND Voucher.AcmastId ='" + paraAcmastId + "' AND Voucher.AcHeadid ='" + paraAcmastId + "'"+
				" AND Voucher.Dt >='" + fromDate + "' AND Voucher.Dt <='" + toDate + "'";
			if (paraAcSubId != null)
			{
               strSQL = strSQL + " AND Voucher.AcSubId ='" + paraAcSubId + "'";
			}
			if(extraFilterString != null)
			{
				strSQL = strSQL +" AND "+ extraFilterString;
			}
			strSQL = strSQL +" ORDER BY Voucher.AcmastId,Billmast.Dt,Billmast.TNo ";

			DataSet ds ;
            using (IDbConnection connection = dataBase.GetConnection())
			{
                ds= dataBase.ExecuteDataset(connection, CommandType.Text, strSQL);
			}
			return ds;
		}

		/// <summary>
		/// Daily totals for the same selection, also requiring Voucher.T = 0. Lines of one sub
		/// account on one date collapse into one row; for example, Dr 40 and Dr 60 on the same day
		/// give Dr 100. Rows sort by date only, so several sub accounts interleave.
		/// </summary>
		public DataSet getSubAcDayWiseTransaction(string paraAcmastId, string paraAcSubId, string fromDate, string toDate, string extraFilterString)
		{
			DataBase dataBase = new DataBase();
            string strSQL = "SELECT Billmast.Dt,Voucher.AcmastId,Voucher.AcsubId, SUM(Voucher.Dr) AS Dr,SUM(Voucher.Cr) As Cr " +
                " FROM Billmast " + Settings.dbNoLockString +
				" INNER JOIN Voucher " + Settings.dbNoLockString +
                " ON Billmast.BillmastId = Voucher.BillMastId " +
				" INNER JOIN  AcSub " + Settings.dbNoLockString +
                " ON Voucher.AcSubId = AcSub.AcmastId " +
                " WHERE Billmast.R = 0 AND Billmast.T = 0 AND Voucher.R = 0 AND Voucher.T = 0 " +
				"AND  Voucher.AcmastId ='" + paraAcmastId + "' AND Voucher.AcHeadId ='" + paraAcmastId + "'" +
				" AND Voucher.Dt >='" + fromDate + "' AND Voucher.Dt <='" + toDate + "'";
			if (paraAcSubId != null)
			{
				strSQL = strSQL +" AND Voucher.AcSubId ='"+ paraAcSubId +"'";
			}
			if(extraFilterString != null)
			{
				strSQL = strSQL +" AND "+ extraFilterString;
			}
			strSQL = strSQL +" GROUP BY Voucher.AcmastId,Voucher.AcHeadId,Voucher.AcsubId,Billmast.Dt " +
				" ORDER BY Billmast.Dt";
			DataSet ds ;
            using (IDbConnection connection = dataBase.GetConnection())
			{
                ds= dataBase.ExecuteDataset(connection, CommandType.Text, strSQL);
			}
			return ds;
		}

		/// <summary>
		/// Monthly totals from Voucher alone, grouped by sub account, year and month; a null
		/// fromDate or toDate leaves that bound open. Example: lines on the 3rd and 20th of one
		/// month sum into one row with that YR and MN.
		/// </summary>
		public DataSet getSubAcMonthWiseTransaction(string paraAcmastId, string paraAcSubId, string fromDate, string toDate)
		{
			DataBase dataBase = new DataBase();
            string strSQL = "SELECT Voucher.AcmastId,Voucher.AcHeadId,Voucher.AcsubId, YEAR(Voucher.DT) AS YR , MONTH(Voucher.DT) AS MN, " +
                " SUM(Voucher.Dr) AS DR,SUM(Voucher.Cr) AS CR " +
                "FROM voucher  " + Settings.dbNoLockString +
                "  WHERE Voucher.R = 0 AND Voucher.T = 0 AND " +
				" Voucher.AcmastId ='" + paraAcmastId + "' AND Voucher.AcHeadId ='" + paraAcmastId + "'";
			if (fromDate != null)
			{
				strSQL = strSQL +" AND Voucher.Dt >='"+ fromDate +"'";
			}
			if (toDate != null)
			{
				strSQL = strSQL +" AND Voucher.Dt <='"+ toDate +"'";
			}

			if (paraAcSubId != null)
			{
				strSQL = strSQL +" AND Voucher.AcSubId ='"+ paraAcSubId +"'";
			}
			strSQL = strSQL +
				" GROUP BY Voucher.AcmastId,Voucher.AcHeadId,Voucher.AcsubId,YEAR(DT) , MONTH(DT) " +
				" ORDER BY Voucher.AcmastId,Voucher.AcHeadId,Voucher.AcsubId,YEAR(DT),MONTH(DT)";
			DataSet ds ;
            using (IDbConnection connection = dataBase.GetConnection())
			{
                ds= dataBase.ExecuteDataset(connection, CommandType.Text, strSQL);
			}
			return ds;
		}
		/// <summary>
		/// Uses the year start date from Settings.locationInfo.
		/// </summary>
		public DataSet getSubAcRandDWithOpBal(string mastViewName, string strAcParentIDINLIST, string strFromDt, string strToDt, string strLocID, string strSecID, string strCondiString, string strOrderString)
		{
			return getSubAcRandDWithOpBal(mastViewName,strAcParentIDINLIST,strFromDt,strToDt,strLocID,strSecID,strCondiString,strOrderString,Settings.locationInfo.yearStartDt);
		}
        /// <summary>
        /// Returns rows of the view named by mastViewName (written as ACSUBALL in the text) under
        /// the listed parents. Each row carries its opening balance at strFromDt, its Dr and Cr
        /// totals for the period from AcSubSum, and the AcSubK language columns. Rows whose opening
        /// balance, Dr and Cr are all zero are left out. mastViewName must not be null, since it is
        /// uppercased first.
        /// </summary>
        public DataSet getSubAcRandDWithOpBal(string mastViewName, string strAcParentIDINLIST, string strFromDt, string strToDt, string strLocID, string strSecID, string strCondiString, string strOrderString, string strYrStartDt)
		{
            mastViewName = mastViewName.ToUpper();
			if(strOrderString == null || strOrderString == string.Empty || strOrderString=="" || strOrderString == "1=1")
			{
				strOrderString = "ACSUBALL.PrintOrder,ACSUBALL.Pfix,ACSUBALL.Vcno,ACSUBALL.Sfix";
			}			
			// An empty condition becomes "1=1" so the AND after the parent list stays valid.
			if(strCondiString == null || strCondiString == string.Empty || strCondiString=="")
			{
				strCondiString = "1=1";
			}
			
            string strSQLNoLock = Settings.dbNoLockString;
			string strLocCondi = "ACSUBALL.LOCID = '"+strLocID+"'";
			string strSecCondi = "ACSUBALL.SECID ='"+strSecID+"'";
			
			// A null, empty or "#ALL" location or section drops that filter; the raw value is
			// still passed to SubAcOpBal below.
			if(strLocID == null || strLocID == string.Empty || strLocID == "#ALL")
			{
				 strLocCondi = "1=1";
			}
			
			if(strSecID == null || strSecID == string.Empty || strSecID == "#ALL")
			{
				strSecCondi = "1=1";
			}			
			// strAcParentIDINLIST goes straight into IN(...), so it must already carry its own
			// quotes, for example 'P1','P2'.
			string strSQLSubOp = "(SELECT AcSubAll.AcmastId," +
                " ISNULL(" + Settings.dbFuncPfix
				+ "SubAcOpBal(AcSubAll.AcmastId,AcSubAll.AcParentId,'"+
                 strFromDt +"','" + strYrStartDt+ "','" +strLocID+"','"+strSecID+"'),0) AS OPBAL "+
				" FROM AcSubAll   "+ strSQLNoLock + 
				"  WHERE AcSubAll.AcParentID IN(" + strAcParentIDINLIST +") AND " + strCondiString + ") AS SUBOPBAL";
			
			// The location and section filters are retargeted from ACSUBALL to ACSUBSUM so they
			// restrict the summed rows. This runs before the final view-name swap, which would
			// otherwise leave them pointing at the view.
			strLocCondi = strLocCondi.Replace("ACSUBALL","ACSUBSUM");
			strSecCondi = strSecCondi.Replace("ACSUBALL","ACSUBSUM");
			// Dr and Cr are summed per AcSubId for lines whose AcMastId and AcHeadId are in the
			// parent list and whose DT lies in the period.
			string strSQLSubRandD = "(SELECT AcSubId, SUM(Dr) AS Dr, SUM(Cr) AS Cr " +
				"FROM AcSubSum  "+ strSQLNoLock + 
				"   WHERE AcMastId IN(" + strAcParentIDINLIST +") AND AcHeadId IN(" + strAcParentIDINLIST +") AND " + 
				strLocCondi + " AND " + strSecCondi + " AND DT >='"+ strFromDt +"' AND DT <=' " +strToDt +"'"+
				" GROUP BY AcSubId) " +
				"AS SUBRANDD ";
			// The INNER join on SUBOPBAL keeps only rows matched by the parent list and condition;
			// the LEFT join on SUBRANDD keeps rows without movements, whose DR and CR become 0.
			string strSQL= "SELECT AcSubALL.*,SUBOPBAL.OPBAL,ISNULL(SUBRANDD.DR,0) AS DR,ISNULL(SUBRANDD.CR,0) AS CR, " +
                "AcSubK.SaluteK, AcSubK.NameK, AcSubK.PNameK, AcSubK.Add1K, AcSubK.Add2K, " + 
                "AcSubK.Add3K, AcSubK.PostK  FROM AcSubAll  " + strSQLNoLock +  
				"  INNER JOIN "+ strSQLSubOp +
				" ON AcSubAll.AcmastId = SUBOPBAL.AcmastId " +
				" LEFT OUTER JOIN "+ strSQLSubRandD +
				" ON AcSubAll.Acmastid = SUBRANDD.AcSubId " +
                "LEFT OUTER JOIN AcSubK  " + strSQLNoLock + 
                "  ON AcSubAll.AcMastId = AcSubK.AcMastId " + 
                " AND AcSubK.Lang ='" + Settings.generalSetting.lang.Trim() + "' AND " +
                "(AcSubK.PartyLang IS NULL OR AcSubK.PartyLang ='" + Settings.generalSetting.lang.Trim() + "') " + 
				"WHERE (SUBOPBAL.OPBAL <> 0 OR ISNULL(SUBRANDD.DR,0) <> 0 OR ISNULL(SUBRANDD.CR,0) <> 0) " + 
				" ORDER BY " + strOrderString ;
            // The whole statement is uppercased so every spelling of AcSubAll becomes ACSUBALL, in
            // table names, aliases and the caller's condition and order strings alike, and is then
            // replaced by the uppercased view name. Literals such as ids, dates and the language
            // code are uppercased too.
            strSQL = strSQL.ToUpper();
            strSQL = strSQL.Replace("ACSUBALL", mastViewName);
			DataBase dataBase = new DataBase();
			DataSet ds ;
            using (IDbConnection connection = dataBase.GetConnection())
			{
                ds= dataBase.ExecuteDataset(connection, CommandType.Text, strSQL);
			}
			return ds;
		}
        /// <summary>
        /// Same as getSubAcRandDWithOpBal without the opening balance. The INNER join on SUBRANDD
        /// keeps only accounts with AcSubSum lines in the period, and rows whose summed Dr and Cr
        /// are both zero are dropped.
        /// </summary>
        public DataSet getSubAcRandD(string mastViewName, string strAcParentIDINLIST, string strFromDt, string strToDt, string strLocID, string strSecID, string strCondiString, string strOrderString)
        {
            mastViewName = mastViewName.ToUpper();
            if (strOrderString == null || strOrderString == string.Empty || strOrderString == "" || strOrderString == "1=1")
            {
                strOrderString = "ACSUBALL.PrintOrder,ACSUBALL.Pfix,ACSUBALL.Vcno,ACSUBALL.Sfix";
            }			

            string strSQLNoLock = Settings.dbNoLockString;
            string strLocCondi = "ACSUBALL.LOCID = '" + strLocID + "'";
            string strSecCondi = "ACSUBALL.SECID ='" + strSecID + "'";

            if (strLocID == null || strLocID == string.Empty || strLocID == "#ALL")
            {
                strLocCondi = "1=1";
            }

            if (strSecID == null || strSecID == string.Empty || strSecID == "#ALL")
            {
                strSecCondi = "1=1";
            }

            // Retargeted to ACSUBSUM before the view-name swap, as in getSubAcRandDWithOpBal.
            strLocCondi = strLocCondi.Replace("ACSUBALL", "ACSUBSUM");
            strSecCondi = strSecCondi.Replace("ACSUBALL", "ACSUBSUM");
            string strSQLSubRandD = "(SELECT AcSubId, SUM(Dr) AS Dr, SUM(Cr) AS Cr " +
                "FROM AcSubSum  " + strSQLNoLock +
                "   WHERE AcMastId IN(" + strAcParentIDINLIST + ") AND AcHeadId IN(" + strAcParentIDINLIST + ") AND " +
                strLocCondi + " AND " + strSecCondi + " AND DT >='" + strFromDt + "' AND DT <=' " + strToDt + "'" +
                " GROUP BY AcSubId) " +
                "AS SUBRANDD ";
            string strSQL = "SELECT AcSubALL.*,ISNULL(SUBRANDD.DR,0) AS DR,ISNULL(SUBRANDD.CR,0) AS CR, " +
                "AcSubK.SaluteK, AcSubK.NameK, AcSubK.PNameK, AcSubK.Add1K, AcSubK.Add2K, " + 
                "AcSubK.Add3K, AcSubK.PostK  FROM AcSubAll  " + strSQLNoLock +
                " INNER JOIN " + strSQLSubRandD +
                " ON AcSubAll.Acmastid = SUBRANDD.AcSubId " +
                "LEFT OUTER JOIN AcSubK  " + strSQLNoLock + 
                "  ON AcSubAll.AcMastId = AcSubK.AcMastId  AND AcSubK.Lang ='" + Settings.generalSetting.lang.Trim() + "' AND " +
                "(AcSubK.PartyLang IS NULL OR AcSubK.PartyLang ='" + Settings.generalSetting.lang.Trim() + "') " + 
                "WHERE (ISNULL(SUBRANDD.DR,0) <> 0 OR ISNULL(SUBRANDD.CR,0) <> 0) " +
                " ORDER BY " + strOrderString;
            // Uppercase, then swap ACSUBALL for the view name, so caller strings written with
            // AcSubAll follow the chosen view.
            strSQL = strSQL.ToUpper();
            strSQL = strSQL.Replace("ACSUBALL", mastViewName);
            DataBase dataBase = new DataBase();
            DataSet ds;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(connection, CommandType.Text, strSQL);
            }
            return ds;
        }

		/// <summary>
		/// Returns the latest voucher date with Dr &gt; 0 for the account, head and sub account, on
		/// or before asonDate (after Utility.CleanDate) when one is given. A null or empty asonDate
		/// leaves the date open, and no row gives an empty string.
		/// </summary>
		public string getLastDrTranDate(string acmastId, string acHeadId, string acSubId, string asonDate)
		{
			string strSQLWhereCond = "1=1";

			if (!string.IsNullOrEmpty(asonDate))
			{
				strSQLWhereCond = "Voucher.Dt <='" + Utility.CleanDate(asonDate) + "'";
			}
            string strSQL = "SELECT " +
				" TOP 1 Dt FROM  voucher " + Settings.dbNoLockString + 
				" WHERE R = 0 AND T = 0 AND AcmastId ='" + acmastId + "' AND AcHeadId ='" + acHeadId +
				"' AND AcSubId ='" + acSubId + "' AND Dr > 0  AND " + strSQLWhereCond +
				" ORDER BY DT DESC";
			DataBase dataBase = new DataBase();
			object obj;
            using (IDbConnection connection = dataBase.GetConnection())
			{
                obj = dataBase.ExecuteScalar(connection, CommandType.Text, strSQL);
			}
			return (obj == null) ? string.Empty : obj.ToString();
		}

		/// <summary>
		/// Returns the earliest date with Cr &gt; 0 in the optional range. When only todate is
		/// given, the condition reads 1=1 AND Voucher.Dt &lt;= ..., which stays valid. MIN over no
		/// rows is NULL, which ToString turns into an empty string.
		/// </summary>
		public string getFirstCrTranDate(string acmastId, string acHeadId, string acSubId, string fromDate, string todate)
		{
			string strSQLWhereCond = "1=1";

			if (!string.IsNullOrEmpty(fromDate))
			{
				strSQLWhereCond = "Voucher.Dt >='" + Utility.CleanDate(fromDate) + "'";
			}
			if (!string.IsNullOrEmpty(todate))
			{
				strSQLWhereCond = strSQLWhereCond + " AND Voucher.Dt <='" + Utility.CleanDate(todate) + "'";
			}
            string strSQL = "SELECT " +
				" MIN(DT) AS Dt FROM  voucher " + Settings.dbNoLockString +
				" WHERE R = 0 AND T = 0 AND AcmastId ='" + acmastId + "' AND AcHeadId ='" + acHeadId +
				"' AND AcSubId ='" + acSubId + "' AND Cr > 0  AND " + strSQLWhereCond ;
			DataBase dataBase = new DataBase();
			object obj;
            using (IDbConnection connection = dataBase.GetConnection())
			{
                obj = dataBase.ExecuteScalar(connection, CommandType.Text, strSQL);
			}
			return (obj == null) ? string.Empty : obj.ToString();
		}
		
		/// <summary>
		/// Sums Dr from AcSubSum for one account and sub account, up to toDate when it is not null;
		/// a NULL sum (no rows) gives 0.
		/// </summary>
		public decimal getTotDr(string acmastID, string acSubID, string toDate)
		{
			string strSQL = "SELECT SUM(Dr) AS TOTDR FROM AcSubSum "+
				Settings.dbNoLockString+" WHERE AcMastId ='"+acmastID+"' AND AcSubId ='"+acSubID+"'";
			if(toDate != null)
			{
				strSQL = strSQL + " AND DT <='"+toDate+"'";
			}
			DataBase dataBase = new DataBase();
			object obj;
            using (IDbConnection connection = dataBase.GetConnection())
			{
                obj = dataBase.ExecuteScalar(connection, CommandType.Text, strSQL);
			}
			return (obj == null || obj == System.DBNull.Value) ? 0 : decimal.Parse(obj.ToString());
		}

		/// <summary>
		/// Mirror of getTotDr for Cr.
		/// </summary>
		public decimal getTotCr(string acmastID, string acSubID, string toDate)
		{
			string strSQL = "SELECT SUM(Cr) AS TOTCR FROM AcSubSum " +
				Settings.dbNoLockString + " WHERE AcMastId ='" + acmastID + "' AND AcSubId ='" + acSubID + "'";
			if(toDate != null)
			{
				strSQL = strSQL + " AND DT <='"+toDate+"'";
			}
			DataBase dataBase = new DataBase();
			object obj;
            using (IDbConnection connection = dataBase.GetConnection())
			{
                obj = dataBase.ExecuteScalar(connection, CommandType.Text, strSQL);
			}
			return (obj == null || obj == System.DBNull.Value) ? 0 : decimal.Parse(obj.ToString());
		}

		/// <summary>
		/// Sums voucher credits over every AcMast row belonging to partymastid, joining on the
		/// voucher's AcSubId and keeping only R = 0 lines with VcTypeId '#1'. filterString is ANDed
		/// and must be a full condition; a NULL sum gives 0.
		/// </summary>
		public decimal getTotCashCrOfParty(string partymastid , string filterString)
		{
			
			string strSQL = "SELECT SUM(voucher.Cr) AS Cr FROM AcMast " +
                "INNER JOIN  voucher " +
                "ON AcMast.AcMastId = voucher.AcSubId " +
				" where voucher.R = 0 AND acmast.PartyMastId ='"+partymastid+"' AND Voucher.VcTypeId ='#1' AND " + filterString;
			DataBase dataBase = new DataBase();
			object obj;
            using (IDbConnection connection = dataBase.GetConnection())
			{
                obj = dataBase.ExecuteScalar(connection, CommandType.Text, strSQL);
			}
			return (obj == null || obj == System.DBNull.Value) ? 0 : decimal.Parse(obj.ToString());
		}
		public DataSet getTotBalance(string filterCondiString, string date)
		{
			return getTotBalance(filterCondiString, date, Settings.locationInfo.yearStartDt);
		}
        /// <summary>
        /// Returns one Bal row per AcSub row matching filterCondiString at date, for all locations
        /// and sections; it is the same query as getAcSubClbalByCondi.
        /// </summary>
        public DataSet getTotBalance(string filterCondiString, string date, string strYrStartDt)
        {
            string strSQL;
            strSQL = "select  ISNULL(" + Settings.dbFuncPfix+"SubAcClBal(AcSub.AcmastId,Acsub.AcParentId,'" +
                date + "','" + strYrStartDt + "','#ALL','#ALL'),0) AS Bal FROM AcSub Where " + filterCondiString;

            DataBase dataBase = new DataBase();
            DataSet ds;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(connection, CommandType.Text, strSQL);
            }
            return ds;
        }
		/// <summary>
		/// Counts R = 0 voucher lines for the sub account. The (int) cast unboxes the scalar, so it
		/// must come back as a boxed Int32, which COUNT(*) returns; any count above zero gives
		/// true.
		/// </summary>
		public bool isTranFound(string acSubId)
		{
			string strSQL = "SELECT COUNT(*) AS TotRec FROM voucher " + Settings.dbNoLockString + 
                "WHERE R = 0 AND AcSubId ='"+acSubId+"'";

			DataBase dataBase = new DataBase();
			int i;
            using (IDbConnection connection = dataBase.GetConnection())
			{
                i=(int) dataBase.ExecuteScalar(connection, CommandType.Text, strSQL);
			}
            return (i == 0 ? false : true);
		}

        /// <summary>
        /// Returns the sum of Cr minus Dr from PmcDetSum for the sub account, with
        /// filterCondiString ANDed when not null; Cr 500 and Dr 200 give 300. A NULL sum gives 0.
        /// </summary>
        public decimal getPDAShadowBalance(string acSubID, string filterCondiString)
        {
            string strSQL = "SELECT SUM(Cr - Dr) AS ShadowBal FROM PmcDetSum " +
                 " WHERE AcSubId = '" + acSubID + "'";

            if (filterCondiString != null)
            {
                strSQL = strSQL + " AND " + filterCondiString;
            }
            DataBase dataBase = new DataBase();
            object obj;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                obj = dataBase.ExecuteScalar(connection, CommandType.Text, strSQL);
            }
            return (obj == System.DBNull.Value) ? 0 : decimal.Parse(obj.ToString());
        }

		/// <summary>
		/// Returns every AcExtra column for the account.
		/// </summary>
		public DataSet getAcExtaRowByAcMastID (string acMastId)
		{
			string strSQL = " SELECT  * from AcExtra " + 
				Settings.dbNoLockString+"  WHERE AcMastId  = '" + acMastId + "'";
			DataBase dataBase = new DataBase();
            using (IDbConnection connection = dataBase.GetConnection())
			{
                return dataBase.ExecuteDataset(connection, CommandType.Text, strSQL);
			}
		}

		/// <summary>
		/// Returns AcMast rows with R = 0 and T = 0 linked to the given bill id.
		/// </summary>
		public DataSet getAcMastRowByBillMastID(string strBillMastID)
		{
			string strSQL = " SELECT  * from AcMast " + 
				Settings.dbNoLockString +
				"  WHERE  r = 0 and t = 0 and BillmastID  = '" + strBillMastID + "'";
			DataBase dataBase = new DataBase();
            using (IDbConnection connection = dataBase.GetConnection())
			{
                return dataBase.ExecuteDataset(connection, CommandType.Text, strSQL);
			}
		}
		
		/// <summary>
		/// No R or T filter here, unlike getAcMastRowByBillMastID.
		/// </summary>
		public DataSet getAcMastRowByAcMastID(string strAcMastID)
		{
			string strSQL = " SELECT  * from AcMast " + 
				Settings.dbNoLockString +
				"  WHERE   AcMastId  = '" + strAcMastID + "'";
			DataBase dataBase = new DataBase();
            using (IDbConnection connection = dataBase.GetConnection())
			{
                return dataBase.ExecuteDataset(connection, CommandType.Text, strSQL);
			}
		}
		/// <summary>
		/// Returns the raw scalar without conversion, so the caller must handle both null and
		/// DBNull.Value for LicExpDt.
		/// </summary>
		public object getLicenceExpDate(string strAcmastId)
		{
			string strSQL = " SELECT  LicExpDt from AcExtra " + 
				Settings.dbNoLockString +
				"  WHERE r =0 and t = 0 and   AcMastId  = '" + strAcmastId + "'";
			DataBase dataBase = new DataBase();
            using (IDbConnection connection = dataBase.GetConnection())
			{
                return dataBase.ExecuteScalar(connection, CommandType.Text, strSQL);
			}
		}

		/// <summary>
		/// Sums AcSubSum.bal for sub accounts joined to AcSub under condiString and dtCondiString,
		/// both required as full conditions; the location and section filters drop out when null or
		/// "#ALL". The query already returns one summed row, and Compute sums that single Bal
		/// again, giving the same number or DBNull, which maps to 0.
		/// </summary>
		public decimal getSubAcLinkedAcClBalance(string condiString,string dtCondiString, string locID, string secID)
		{
			string locSecCondi = "1=1";
			
			if(locID != null && locID!= "#ALL")
			{
				locSecCondi = locSecCondi +" AND AcSubSum.LocId = '"+locID+"'";
			}
			if(secID != null && secID != "#ALL")
			{
				locSecCondi = locSecCondi +" AND AcSubSum.SecId = '"+secID+"'";
			}
			string strSQL = "SELECT SUM(AcSubSum.bal) As Bal FROM AcSubSum  " +
                Settings.dbNoLockString + " INNER JOIN AcSub ON ACSUBSUM.ACSUBID = ACSUB.ACMASTID " +
				" WHERE " + condiString +" AND "+ dtCondiString +" AND "+ locSecCondi;
			DataBase dataBase = new DataBase();
			DataSet ds;
            using (IDbConnection connection = dataBase.GetConnection())
			{
                ds = dataBase.ExecuteDataset(connection, CommandType.Text, strSQL);
			}
			object objResult = ds.Tables[0].Compute("SUM(Bal)","1=1");
			return (objResult != null && objResult != System.DBNull.Value) ? decimal.Parse(objResult.ToString()) : 0;
		}

		/// <summary>
		/// Returns Acmast.T as an int, or 0 when it is missing or NULL.
		/// </summary>
		public int getT(string acmastID)
		{
			string strSQL = "SELECT T FROM Acmast where acmastid ='" + acmastID + "'";
			DataBase dataBase = new DataBase();
			object result;
            using (IDbConnection connection = dataBase.GetConnection())
			{
                result=dataBase.ExecuteScalar(connection, CommandType.Text, strSQL);
			}
			return (result != null && result != System.DBNull.Value) ? int.Parse(result.ToString()) : 0;
		}

		/// <summary>
		/// Returns the first open account (IsClosed = 0) matching filterString, or an empty string.
		/// </summary>
		public string getAcmastID(string filterString)
		{
            string strSQL = "select acmastid  from acsub " + 
				Settings.dbNoLockString +" WHERE IsClosed = 0 AND " + filterString;
			DataBase dataBase = new DataBase();
			object objResult;
            using (IDbConnection connection = dataBase.GetConnection())
			{
                objResult= dataBase.ExecuteScalar(connection, CommandType.Text, strSQL);
			}
			return (objResult != null && objResult != System.DBNull.Value) ? objResult.ToString() : string.Empty;
		}

		/// <summary>
		/// Reads NAMEK from ACMASTK; empty when missing.
		/// </summary>
		public string getNameK(string acmastID)
		{
            string strSQL = "SELECT NAMEK FROM ACMASTK " +
                Settings.dbNoLockString + " WHERE AcmastId='" + acmastID + "'";
			DataBase dataBase = new DataBase();
			object obj;
            using (IDbConnection connection = dataBase.GetConnection())
			{
                obj= dataBase.ExecuteScalar(connection, CommandType.Text, strSQL);
			}
			return (obj != null && obj != System.DBNull.Value) ? obj.ToString() : string.Empty;
		}

		/// <summary>
		/// Returns the AcSubBaseId that post and postEntryMode copy into AcExtra for new accounts;
		/// empty when missing.
		/// </summary>
		public string getAcSubBaseId(string acmastid)
		{
			string strSQL = "SELECT AcSubBaseId FROM ACExtra " +
                Settings.dbNoLockString + " WHERE AcmastId='" + acmastid + "'";
			DataBase dataBase = new DataBase();
			object obj;
            using (IDbConnection connection = dataBase.GetConnection())
			{
                obj= dataBase.ExecuteScalar(connection, CommandType.Text, strSQL);
			}
			return (obj != null && obj != System.DBNull.Value) ? obj.ToString() : string.Empty;
		}

		/// <summary>
		/// True when any VoTDS row for the sub account has TdsCr &gt; 0. The filter excludes NULLs,
		/// so any returned value is positive and parses to a non-zero decimal; no row gives 0 and
		/// false.
		/// </summary>
		public bool isTDSDeductedAccount(string acmastId)
		{
			string strSQL = "SELECT TOP 1 TDSCR FROM VoTDS " + Settings.dbNoLockString + 
                " WHERE TdsCr > 0 AND AcSubId ='" + acmastId + "'";
			DataBase dataBase = new DataBase();
			object obj;
            using (IDbConnection connection = dataBase.GetConnection())
			{
                obj= dataBase.ExecuteScalar(connection, CommandType.Text, strSQL);
			}
			decimal dResult = (obj == null) ? 0 : decimal.Parse(obj.ToString());
			return (dResult == 0 ? false : true);
		}

		/// <summary>
		/// Returns open AcMast rows (R = 0, T = 0, isclosed = 0) with the given parent and party,
		/// each with acsuperid from the parent's Account row; the INNER join drops rows whose
		/// parent has no Account row.
		/// </summary>
		public DataSet getSubAccountByAcParentIDandPartyMastId (string strAcParentid,string strPArtyMastID)
		{
			string strSQL = "  SELECT ACCOUNT.acsuperid,ACMAST.AcParentid, ACMAST.AcMAstID from AcMast " + 
				Settings.dbNoLockString + " inner join ACCOUNT " + 
				Settings.dbNoLockString +
				" ON ACMAST.ACpARENTID = ACCOUNT.ACMASTID " +
				" WHERE   ACMAST.AcParentId  = '" + strAcParentid + "' and ACMAST.PartyMastID = '" + strPArtyMastID +
                "' and ACMAST.r= 0 and ACMAST.T = 0 and ACMAST.isclosed = 0 ";
			DataBase dataBase = new DataBase();
            using (IDbConnection connection = dataBase.GetConnection())
			{
                return dataBase.ExecuteDataset(connection, CommandType.Text, strSQL);
			}
		}
	}
}

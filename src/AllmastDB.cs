/*
 * Reads and writes AllMast records and the AllList rows that record each AllMast row's chain of
 * parent rows, all through the shared DataBase helper. A save in post runs in fixed order: on Add
 * it stamps a fresh TNo; it prepares the dataset and opens a ReadCommitted transaction; it rejects
 * a duplicate name; it rebuilds the AllList ancestor rows; then it writes AllList, AllMast and the
 * HO copy before committing. Every read method opens its own connection, runs SQL text built by
 * concatenation and disposes the connection in a finally block. Values placed inside quotes go
 * through escapeQuote, while condition and list arguments are spliced in as raw SQL text.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Common;
using SmUtils;
using System.Data.SqlClient;
namespace DataAccess
{
	public class AllmastDB
	{
		#region "Constructor"
		public AllmastDB()
		{
		}
		#endregion "Constructor"

		#region "Post And Delete"
		/// <summary>
		/// Saves with the default connection and wraps any failure in a DALException whose message
		/// ends in " [Updatefailure]" and which carries the dataset, so a duplicate name surfaces
		/// as "DUPLICATE NAME [Updatefailure]".
		/// </summary>
		public bool post(AllmastDS ds,EntryEnum entry)
			{
				try
				{					
					return post(ds,entry, string.Empty);
				}
				catch(Exception oe)
				{
				throw new DALException(oe.Message + " [Updatefailure]",oe,ds);
				}
			}

		/// <summary>
		/// Saves one AllMast record held in row 0 of ds's AllMast table, and requires ds to also
		/// hold a LogMast table with at least one row. A null or empty strConn keeps the default
		/// DataBase, and any other value builds one on the default provider with that connection
		/// string. Returns true only after Commit, and any failure propagates.
		/// </summary>
		public  bool post(AllmastDS ds, EntryEnum entry, string strConn)
		{
			DataBase dataBase = new DataBase();			
		    IDbTransaction tran   = null;
			if (strConn != null && strConn != string.Empty)
			{
				dataBase = new DataBase(DataBase.getDefaultProviderName(),  strConn );
			}
			IDbConnection conn = dataBase.GetConnection();
			try
			{
				try
				{			
					// Collects the AllList changes for this save so they are written in one
					// UpdateDataset call inside the same transaction as AllMast.
					AllListDS allListDS = new AllListDS();			
					if(entry==EntryEnum.Add)
					{
						// Runs before prepareDsForUpdation and before prepareAllList, so the new
						// TNo is in place when prepareAllList copies TNO into every AllList row.
						replanceTranNo(ds);
					}
					// Runs before the transaction starts. The duplicate-name check and TrackUpdate
					// that follow then run inside the transaction, so a failure from here on
					// leaves it uncommitted.
					dataBase.prepareDsForUpdation(ds,"AllMast",entry);
					// Begin transaction
					tran       = conn.BeginTransaction(IsolationLevel.ReadCommitted);

					//Validatin duplicate name
					if(!validateDuplicateName(ds.Tables["Allmast"].Rows[0], entry, tran, dataBase))
					{
						// Nothing has been committed at this point, and the inner finally disposes
						// the transaction without a commit.
						throw(new Exception("DUPLICATE NAME"));
					}

					dataBase.TrackUpdate(ds,entry,tran,"AllMast","AllMastId");
					// Add builds the ancestor rows. Modify loads the old AllList rows for this id,
					// passes them to TableHelper.deleteRows, then adds a freshly built chain into
					// the same allListDS. Delete only loads and removes. Any other entry value
					// leaves allListDS empty.
					switch(entry)
					{
						case EntryEnum.Add :		
							prepareAllList(ds.Tables["Allmast"],allListDS);
							break;
						case EntryEnum.Modify :
							deleteAllList(ds.Tables["Allmast"].Rows[0]["AllmastId"].ToString(),allListDS, strConn);  
							prepareAllList(ds.Tables["Allmast"],allListDS);
							break;
						case EntryEnum.Delete :
							deleteAllList(ds.Tables["Allmast"].Rows[0]["AllmastId"].ToString(),allListDS, strConn); 
							break;
					}			
					// Copies the record's Name into the log row, so row 0 of LogMast must already
					// exist.
					ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["Allmast"].Rows[0]["Name"];
			
					// Updating Allist
					allListDS.ExtendedProperties.Add("PrepareDSForUpdation", true);
				
					// AllList is written before AllMast, and both are followed by the HO update.
					// All three use the same transaction, so they commit together or not at all.
					dataBase.UpdateDataset(allListDS,entry,tran,"AllList","AllListId");
					dataBase.UpdateDataset(ds,entry,tran,"AllMast","AllMastId");
					dataBase.UpdateDataForHO(ds , entry , tran , "AllMast" , "AllMastId"); 
					tran.Commit();

					return true;
				}
				catch(Exception oe)
				{
					throw oe;
				}
		
				finally
				{
					// The transaction is disposed here, before the outer finally disposes its
					// connection. The connection must outlive the transaction it owns.
					if (tran != null) tran.Dispose();
				}
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
		}
		#endregion "Post And Delete"
		
		#region "FillBy ID"
		/// <summary>
		/// Fills ds from the default connection by matching the Allmastid column to allMastId.
		/// </summary>
		public void fillByID(AllmastDS ds, string allMastId)
		{
			fillByID(ds, allMastId, string.Empty);
		}

		/// <summary>
		/// Picks the DataBase the same way post does: a null or empty strConn means the default
		/// connection, and anything else means the default provider with that string.
		/// </summary>
		public void fillByID(AllmastDS ds, string allMastId, string strConn)
		{
			DataBase dataBase = null;
			if (strConn != null && strConn != string.Empty)
			{
				dataBase = new DataBase(DataBase.getDefaultProviderName(),  strConn );
			}
			else
			{
				dataBase = new DataBase();
			}
			IDbConnection conn = dataBase.GetConnection();
			try
			{
				dataBase.FillDatasetByID(ds,conn ,"Allmastid" ,allMastId );	
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
		}
	
		#endregion "FillBy ID"
		
		#region General
		/// <summary>
		/// Adds one AllList row for the AllMast record in row 0 of allmastTbl, then one more row
		/// for each ancestor found by walking getParentById upward. Slno counts from 1, and all
		/// rows share AllMastId, Edt, TNO and LocId, with T and R set to 0. Example: record X has
		/// parent P, P has parent G, and G has no parent. That gives Slno 1 with AllParentId P and
		/// Slno 2 with AllParentId G, and getParentById(G) then returns empty, so the loop stops.
		/// </summary>
		public void prepareAllList(DataTable allmastTbl, AllListDS allListDS)
		{
			DataRow myALLListRow;
			string strAllMastID;
			string strParentId;
			int  intSlNo = 1;
			ControlDB controlDB = new ControlDB();
			DataTable allListTbl = allListDS.Tables["AllList"];
			myALLListRow = allListTbl.NewRow();
			// Edt is parsed once from the text form of the edt column and reused for every row of
			// the chain, so the column must hold a value DateTime.Parse accepts.
			DateTime edt = System.DateTime.Parse(allmastTbl.Rows[0]["edt"].ToString());
			// Each row takes its own id from ControlDB.NewPrimaryId, which is called once per
			// ancestor.
			myALLListRow["AllListId"] = controlDB.NewPrimaryId("AllList");
			myALLListRow["AllParentId"] = allmastTbl.Rows[0]["AllParentId"];
			myALLListRow["AllMastId"] = allmastTbl.Rows[0]["AllmastId"];
			myALLListRow["Slno"] = intSlNo;
			myALLListRow["T"] = 0;
			myALLListRow["R"] = 0;
			myALLListRow["Edt"] = edt;
			myALLListRow["TNO"] = allmastTbl.Rows[0]["TNO"];
			myALLListRow["LocId"] = allmastTbl.Rows[0]["LocId"];
			allListTbl.Rows.Add(myALLListRow);
			// The walk starts from the record's parent, not the record itself, because the first
			// row above already covers the direct parent.
			strParentId = getParentById(allmastTbl.Rows[0]["AllParentId"].ToString());
			strAllMastID = allmastTbl.Rows[0]["AllmastId"].ToString();
			// The loop ends only when getParentById returns an empty string. That happens when no
			// live row (R=0) matches or when the parent column is null or empty, since DBNull
			// converts to an empty string. The parent chain therefore must end.
			while(strParentId != string.Empty)
			{
				intSlNo++;
				myALLListRow = allListTbl.NewRow();
				myALLListRow["AllListId"] = controlDB.NewPrimaryId("AllList");
				myALLListRow["AllParentId"] = strParentId;
				myALLListRow["AllMastId"] = strAllMastID;
				myALLListRow["Slno"] = intSlNo;
				myALLListRow["R"] = 0;
				myALLListRow["T"] = 0;
				myALLListRow["Edt"] = edt;
				myALLListRow["LocId"] = allmastTbl.Rows[0]["LocId"];
				myALLListRow["TNO"] = allmastTbl.Rows[0]["TNO"];
				allListTbl.Rows.Add(myALLListRow);
				strParentId = getParentById(strParentId);
			}
		}

		private void deleteAllList(string allmastId, AllListDS allListDS)
		{
			deleteAllList(allmastId,allListDS, string.Empty);
		}

		/// <summary>
		/// Loads every AllList row whose AllMastId matches into allListDS, then passes that table
		/// to TableHelper.deleteRows, so the later UpdateDataset call in post removes them. The
		/// load uses a connection of its own rather than post's transaction.
		/// </summary>
		private void deleteAllList(string allmastId, AllListDS allListDS, string strConn)
		{
			DataBase dataBase = null;
			if (strConn != null && strConn != string.Empty)
			{
				dataBase = new DataBase(DataBase.getDefaultProviderName(),  strConn );
			}
			else
			{
				dataBase = new DataBase();
			}
			IDbConnection conn = dataBase.GetConnection();
			try
			{
				dataBase.FillDatasetByID(allListDS,conn ,"AllMastId" ,allmastId );		
				TableHelper.deleteRows(allListDS.Tables["AllList"]);

			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
		}

		/// <summary>
		/// Stores the number from TranDB.getTranNo in the TNo column of the first AllMast row. post
		/// calls this only for Add.
		/// </summary>
		private void replanceTranNo(AllmastDS ds)
		{
			string strTranNo = TranDB.getTranNo();
			DataRow allmastRow = ds.Tables["AllMast"].Rows[0];
			// Replacing  TranNo
			allmastRow["TNo"] = strTranNo;
		}

		/// <summary>
		/// Returns false when another AllMast row already has the same cleaned Name and EntityID.
		/// An empty Name skips the check and returns true. On Add, any match fails. On Modify or
		/// Delete, a match fails only if its AllMastId differs from this row's id, so a record may
		/// keep its own name. Example: when editing id A11 where the lookup returns A11, the result
		/// is true, and if it returns A12 the result is false.
		/// </summary>
		public bool validateDuplicateName(DataRow myAllMastRow, EntryEnum entry, IDbTransaction tran, DataBase dataBase)
		{
			bool bValidate=true;
			string strExistAllMastId;
			// validating Duplicate Name
			if(myAllMastRow["Name"].ToString() != string.Empty)
			{
				// The name is passed through Common.Utility.CleanString before lookup, and the
				// query runs on post's transaction. getByName has no R filter, so it can match any
				// row with that name and entity.
				strExistAllMastId  =  getByName(Common.Utility.CleanString(myAllMastRow["Name"].ToString()),myAllMastRow["EntityID"].ToString(),tran,dataBase);
				if (strExistAllMastId != null && strExistAllMastId != string.Empty)
				{
					if (entry == EntryEnum.Add)
					{
						bValidate = false;
					}
					else if(strExistAllMastId != myAllMastRow["AllMastId"].ToString())
					{
							bValidate = false;
						
					}

				}
			}
			return bValidate;
		}

		/// <summary>
		/// Doubles each single quote so a value can sit inside a quoted SQL literal: a'b becomes
		/// a''b. A null value is returned as null.
		/// </summary>
		private static string escapeQuote(string value)
		{
			return value == null ? value : value.Replace("'", "''");
		}
		#endregion "General"
		
		#region "PostOrder"
		/// <summary>
		/// Saves an arbitrary dataset after prepareDsForUpdationWithoutEDT. Only Modify writes
		/// anything, through UpdateDataset and UpdateDataForHO. Any other entry value commits an
		/// empty transaction and still returns true. Failures are wrapped in a DALException
		/// carrying the dataset.
		/// </summary>
		public bool postOrder(DataSet ds, EntryEnum entry)
		{
			try
			{
				DataBase  dataBase = new DataBase();
				dataBase.prepareDsForUpdationWithoutEDT(ds);

				IDbConnection conn = dataBase.GetConnection();
				try
				{
					IDbTransaction tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
					if (entry == EntryEnum.Modify)
					{
						dataBase.UpdateDataset(ds,entry,tran);
						dataBase.UpdateDataForHO(ds , entry , tran , string.Empty , " "); 
					}
					tran.Commit();
				}
				finally
				{
					if (conn != null) conn.Dispose();
				}
				return true;
			
			}
			catch(Exception oe)
			{
				throw new DALException("Updataion failure",oe,ds);
			}
		}
		#endregion "PostOrder"

		#region "Other Methods"
		/// <summary>
		/// Returns the AllParentId of the live (R=0) AllMast row with this id. It returns an empty
		/// string when there is no row, and the conversion also gives empty for a null column.
		/// prepareAllList relies on this empty result to stop climbing.
		/// </summary>
		public string getParentById(string allmastID)
		{
			DataBase dataBase = new DataBase();
			string strSQL;
			object obj;
			IDbConnection conn ;
			strSQL = "SELECT Allmast.AllParentId FROM Allmast " + Settings.dbNoLockString + " where Allmast.R=0 AND Allmast.AllMastId='"+escapeQuote(allmastID)+"'";
			conn = dataBase.GetConnection();
			try
			{
				obj = dataBase.ExecuteScalar(conn,CommandType.Text,strSQL);
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return obj == null ? string.Empty : obj.ToString();	
		}
           
		/// <summary>
		/// Returns every column of the matching AllMast row without filtering on R, so rows with R
		/// other than 0 are returned too.
		/// </summary>
		public DataSet getByID(string allMastID)
		{
			DataBase dataBase = new DataBase();
			string strSQL = "SELECT Allmast.* from Allmast " + Settings.dbNoLockString + " where Allmast.AllMastId ='"+escapeQuote(allMastID)+"'";
			DataSet ds ;
			IDbConnection conn  ;
			conn = dataBase.GetConnection();
			try
			{
				ds = dataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return ds;
		}
		/// <summary>
		/// Same shape as getParentById, but returns AllActId for the live row, or an empty string.
		/// </summary>
		public string getActIdByID(string allmastID)
		{
			DataBase dataBase = new DataBase();
			string strSQL;
			object obj;
			IDbConnection conn ;
			strSQL = "SELECT Allmast.AllActId FROM Allmast " + Settings.dbNoLockString + " WHERE Allmast.R=0 and Allmast.AllMastId ='"+escapeQuote(allmastID)+"'";
			conn = dataBase.GetConnection();
			try
			{
				obj = dataBase.ExecuteScalar(conn,CommandType.Text,strSQL);
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return obj == null ? string.Empty : obj.ToString();	
		}
		
		/// <summary>
		/// Returns the first AllMastId with this exact Name and EntityID, run on the caller's
		/// transaction and DataBase. The result is cast to string.
		/// </summary>
		private string getByName(string name,string entityID,IDbTransaction tran, DataBase dataBase)
		{
			string strSQL;
			strSQL = "SELECT Allmast.AllMastId from Allmast " + Settings.dbNoLockString + " where Allmast.Name='"+ escapeQuote(name) +"' AND Allmast.EntityID ='"+escapeQuote(entityID)+"'";
			return (string)dataBase.ExecuteScalar(tran,CommandType.Text,strSQL);
		}
		/// <summary>
		/// Lists the live children of a parent (T=0, R=0), ordered by name, for callers that need
		/// one level of the tree.
		/// </summary>
		public DataSet getByParentID(string parentId)
		{
			DataBase dataBase = new DataBase();
			string strSQL = "SELECT AllMast.AllMastId,AllMast.Name   FROM AllMast " + Settings.dbNoLockString + "  WHERE Allmast.T=0 and Allmast.R=0 and  Allmast.AllParentId = '" + escapeQuote(parentId) + "' order by name";
			DataSet ds ;
			IDbConnection conn ;
			conn = dataBase.GetConnection();
			try
			{
				ds  = dataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return ds;
		}
		/// <summary>
		/// Lists every AllMast record whose AllList chain contains parentId, so it returns
		/// descendants at any depth, not just direct children, with names joined from AllMast.
		/// </summary>
		public DataSet getAllListByParentID(string parentId)
		{
			DataBase dataBase = new DataBase();
			string strSQL = "SELECT AllList.AllMastId,AllMast.Name FROM AllList " + Settings.dbNoLockString + " INNER JOIN AllMast " + Settings.dbNoLockString + "  ON AllList.AllMastId = AllMast.AllMastId WHERE AllList.R=0 and AllList.T=0 and dbo.AllList.AllParentId = '"+escapeQuote(parentId)+"'";		
			DataSet ds;
			IDbConnection conn;
			
			conn = dataBase.GetConnection();
			try
			{
				ds  = dataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return ds;
		}
		
		/// <summary>
		/// Returns NoMastId for the live row, or an empty string when no row matches.
		/// </summary>
		public string getNoID(string allMastID )
		{
			DataBase dataBase = new DataBase();
			string strSQL = " SELECT Allmast.NoMastId FROM allmast " + Settings.dbNoLockString + " WHERE Allmast.R=0 AND Allmast.AllmastId='"+escapeQuote(allMastID)+"'";
			object obj;
			IDbConnection conn ;
			conn = dataBase.GetConnection();
			try
			{
				obj = dataBase.ExecuteScalar(conn,CommandType.Text,strSQL);
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return obj == null ? string.Empty : obj.ToString();	
		}
		public DataSet getNoIDSecID(string allMastID )
		{
			DataBase dataBase = new DataBase();
			string strSQL = " SELECT Allmast.NoMastId,Allmast.SecId FROM allmast " + Settings.dbNoLockString + " WHERE Allmast.R=0 AND Allmast.AllmastId='"+escapeQuote(allMastID)+"'";
			DataSet ds ;
			IDbConnection conn  ;
			conn = dataBase.GetConnection();
			try
			{
				ds =dataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return ds;	
		}
		/// <summary>
		/// Returns the parent, act, super, entity and NoMast ids of one live row in a single query.
		/// </summary>
		public DataSet getentityproperty(string allmastID)
		{
			DataBase dataBase = new DataBase();
			string strSQL = "SELECT AllMast.AllParentId,AllMast.AllActId, AllMast.AllSuperId,AllMast.EntityId, AllMast.NoMastId FROM AllMast " + Settings.dbNoLockString + "  WHERE (R = 0) AND AllMast.AllMastId='"+escapeQuote(allmastID)+"'";
			DataSet ds;
			IDbConnection conn ;
			conn = dataBase.GetConnection();
			try
			{
				ds = dataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return ds;
		}
		/// <summary>
		/// Returns the live type 2 children (T=0) of the given AllMast id.
		/// </summary>
		public DataSet getGodCategory(string allMastID)
		{
			DataBase dataBase = new DataBase();
			DataSet dsGodRow;
			string strSQL =" SELECT Allmast.Allmastid,Allmast.name FROM allmast "+Settings.dbNoLockString+" WHERE Allmast.R=0 and Allmast.T=0 and type=2 and Allmast.AllparentId='"+escapeQuote(allMastID)+"'";			
			IDbConnection conn;
			conn = dataBase.GetConnection();
			try
			{
				dsGodRow = dataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return dsGodRow;	
		}
		/// <summary>
		/// Returns the Name of the live row with this id, or an empty string when there is no row.
		/// </summary>
		public string getNameByID(string allMastID)
		{
			DataBase dataBase = new DataBase();
			string strSQL;
			object obj;
			IDbConnection conn ;
			strSQL = "SELECT Allmast.Name from Allmast " + Settings.dbNoLockString + " where Allmast.R=0 and Allmast.AllMastId='" + escapeQuote(allMastID) + "'";
			conn = dataBase.GetConnection();
			try
			{
				obj  = dataBase.ExecuteScalar(conn,CommandType.Text,strSQL);
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return obj == null ? string.Empty : obj.ToString();	
		}
		public DataSet getByEntityID(string entityID)
		{
return getByEntityID(entityID, string.Empty);		
		}
		/// <summary>
		/// Uses T=0 by default.
		/// </summary>
		public DataSet getByEntityID(string entityID, string strConn)
		{
			return getByEntityID(entityID, 0, strConn);		
		}

		/// <summary>
		/// Lists type 2 rows of an entity with the given T value, ordered by name. T is an int
		/// spliced directly, and strConn picks the DataBase as in fillByID.
		/// </summary>
		public DataSet getByEntityID(string entityID, int T, string strConn)
		{
			DataBase dataBase = null;
			string strSQL = " SELECT Allmast.AllMastId,Allmast.Name from Allmast " + Settings.dbNoLockString + " WHERE Allmast.R=0 and Allmast.T=" + T + " AND Allmast.Type = 2 AND Allmast.EntityId ='"+escapeQuote(entityID)+"' Order By allmast.Name";	
			if (strConn != null && strConn != string.Empty)
			{
				dataBase = new DataBase(DataBase.getDefaultProviderName(),  strConn );
			}
			else
			{
				dataBase = new DataBase();
			}
			DataSet ds ;
			IDbConnection conn  ;
			conn = dataBase.GetConnection();
			try
			{
				ds = dataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return ds;
		}

		/// <summary>
		/// The left join keeps AllMast rows whose phid has no Locsec match, giving them a null
		/// brname.
		/// </summary>
		public DataSet getByEntityIDWithLoc(string entityID)
		{
			string strSQL = " SELECT Allmast.AllMastId,Allmast.Name,locsec.name as brname from Allmast " + Settings.dbNoLockString + " LEFT OUTER JOIN Locsec ON Allmast.phid = Locsec.locsecid " + " WHERE Allmast.R=0 and Allmast.T= 0 AND Allmast.Type = 2 AND Allmast.EntityId ='"+escapeQuote(entityID)+"' Order By allmast.Name";	
			DataBase dataBase = new DataBase();
			DataSet ds ;
			IDbConnection conn  ;
			conn = dataBase.GetConnection();
			try
			{
				ds = dataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return ds;
		}
		/// <summary>
		/// strCondi is appended after AND as raw SQL, so it must be a complete condition with any
		/// quoting done by the caller.
		/// </summary>
		public DataSet getVcTypeByCondi(string strCondi)
		{
			DataBase dataBase = new DataBase();
			string strSQL = " SELECT Allmast.AllMastId,Allmast.Name,Allmast.Pfix,Allmast.AllparentId, allmast.NomastId,Allmast.AllActId, Allmast.AllSuperId,Allmast.EntityId from Allmast " + Settings.dbNoLockString + " WHERE Allmast.R=0 and Allmast.T= 0 AND Allmast.Type = 2 AND "+strCondi+" Order By allmast.Name ";	
			DataSet ds ;
			IDbConnection conn  ;
			conn = dataBase.GetConnection();
			try
			{
				ds = dataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return ds;
		}
		/// <summary>
		/// Keeps type 2 rows that have a billtypeset row and either have IsSelectedRight=0 or have
		/// a live BillRight row for this location and section. A BillRight row with '#ALL' in a
		/// column matches any value for that column. The inner join drops AllMast rows that have no
		/// billtypeset row.
		/// </summary>
		public DataSet getRightVcTypeListByCondi(string strCondi, string strLocID, string strSecID)
		{
			DataBase dataBase = new DataBase();
			string strSQL = " SELECT Allmast.AllMastId,Allmast.Name,Allmast.Pfix,Allmast.AllparentId, allmast.NomastId,Allmast.AllActId, Allmast.AllSuperId,Allmast.EntityId from Allmast " + Settings.dbNoLockString + " inner join billtypeset on allmast.allmastid = billtypeset.AllmastID  where  (billtypeset.IsSelectedRight=0 or allmast.AllMastId in ( Select AllmastId from BillRight where (  BillRight.BillLocId = '#ALL' or Billright.BillLocId = '" + escapeQuote(strLocID) + "')  and (  BillRight.BillSecId = '#ALL' or Billright.BillSecId = '" + escapeQuote(strSecID) + "') and BillRight .r =0))  and Allmast.R=0 and Allmast.T= 0 AND Allmast.Type = 2AND "+strCondi+" Order By allmast.Name ";	
			DataSet ds ;
			IDbConnection conn  ;
			conn = dataBase.GetConnection();
			try
			{
				ds = dataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return ds;
		}

		public DataSet getPriceListAndStockValueMethod(string strCondi)
		{
			DataBase dataBase = new DataBase();
			string strSQL = " SELECT Allmast.AllMastId,Allmast.Name from Allmast " + Settings.dbNoLockString + " WHERE Allmast.R=0 and Allmast.T= 0 AND Allmast.Type = 2 AND "+strCondi+" Order By allmast.Name";	
			DataSet ds ;
			IDbConnection conn  ;
			conn = dataBase.GetConnection();
			try
			{
				ds = dataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return ds;
		}
		/// <summary>
		/// Unlike getByCondi's T=0 callers, this has no T filter and returns the T column, so
		/// callers see rows with either T value.
		/// </summary>
		public DataSet getListByCondi(string condition)
		{
			DataBase dataBase = new DataBase();
			string strSQL = " SELECT Allmast.AllMastId,Allmast.Name ,Allmast.T from Allmast " + Settings.dbNoLockString + " WHERE Allmast.R=0 AND Allmast.Type = 2 AND "+condition+" ORDER BY Allmast.Name";	
			
			DataSet ds ;
			IDbConnection conn ;
			conn = dataBase.GetConnection();
			try
			{
				ds = dataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return ds;
		}
		/// <summary>
		/// Matches rows of the given Type by AllGrpCode, with no T filter.
		/// </summary>
		public DataSet getByAllGrpCode(string strAllGrpCode, int intType)
		{
			DataBase dataBase = new DataBase();
			string strSQL = " SELECT Allmast.AllMastId,Allmast.Name from Allmast " + Settings.dbNoLockString + " WHERE Allmast.R=0 AND Allmast.Type = " + intType + " AND AllGrpCode ='"+ escapeQuote(strAllGrpCode) +"'";	
			DataSet ds ;
			IDbConnection conn  ;
			conn = dataBase.GetConnection();
			try
			{
				ds = dataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return ds;
		}
		/// <summary>
		/// Returns the wider column set, including T, for live type 2 rows that match the raw
		/// condition dCondi.
		/// </summary>
		public DataSet getByCondi(string dCondi)
		{
			DataBase dataBase = new DataBase();
			string strSQL = "SELECT Allmast.AllMastId,Allmast.Name,Allmast.Pfix,Allmast.AllparentId, allmast.NomastId,Allmast.AllActId, Allmast.AllSuperId,Allmast.EntityId,Allmast.T FROM  AllMast " + Settings.dbNoLockString + " WHERE  Allmast.R=0 and Allmast.type = 2  AND "+dCondi+" Order By allmast.Name";
			
			DataSet ds;
			IDbConnection conn  ;
			conn = dataBase.GetConnection();
			try
			{
				ds = dataBase.ExecuteDataset(conn,CommandType.Text,strSQL); 
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return ds; 
		}
		public DataSet getListByEntityID(string entityID)
		{
			DataBase dataBase = new DataBase();
			string strSQL = "SELECT Allmast.AllMastId,Allmast.Name,Allmast.AllparentId,Allmast.AllActId, Allmast.AllSuperId,Allmast.EntityId FROM  AllMast " + Settings.dbNoLockString + " WHERE  Allmast.R=0 and Allmast.T=0 and Allmast.type = 2 AND Allmast.EntityId ='"+escapeQuote(entityID)+"'  ORDER BY ALLMAST.NAME";
			DataSet ds ;
			IDbConnection conn ;
			conn = dataBase.GetConnection();
			try
			{
				ds = dataBase.ExecuteDataset(conn,CommandType.Text,strSQL); 
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return ds; 
		}
		/// <summary>
		/// Returns type 1 rows of an entity, as opposed to the type 2 rows returned by
		/// getListByEntityID.
		/// </summary>
		public DataSet getGrpListByEntityID(string entityID)
		{
			DataBase dataBase = new DataBase();
			string strSQL = "SELECT Allmast.AllMastId, Allmast.Name FROM  AllMast " + Settings.dbNoLockString + "WHERE  Allmast.R=0 and Allmast.T=0 and Allmast.type = 1 AND Allmast.EntityId ='"+escapeQuote(entityID)+"'";
			DataSet ds ;
			IDbConnection conn;
			conn = dataBase.GetConnection();
			try
			{
				ds = dataBase.ExecuteDataset(conn,CommandType.Text,strSQL); 
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return ds; 
		}

		/// <summary>
		/// Lists Entity rows of the given EntityType that apply to the running software. A row
		/// qualifies when SoftwareIdList is null or empty, or contains softwareId followed by a
		/// comma. Example: with softwareId 3, a list of "3,7," matches.
		/// </summary>
		public DataSet getEntityList(int genForm)
		{
			DataBase dataBase = new DataBase();
			string strSQL = "SELECT Entity.* FROM Entity " + Settings.dbNoLockString + " Where Entity.EntityType =" + genForm + "";
			strSQL = strSQL + " AND (SoftwareIdList LIKE '%" + Settings.softwareInfo.softwareId + ",%' OR SoftwareIdList IS NULL OR SoftwareIdList = '') " ; 
			strSQL = strSQL + "Order By Name ";
			DataSet ds ; 
			IDbConnection conn;
			conn = dataBase.GetConnection();
			try
			{
				ds = dataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return ds;
		}
		
		/// <summary>
		/// Same software filter as getEntityList, but filterString replaces the EntityType test and
		/// must be a valid SQL condition.
		/// </summary>
		public DataSet getEntityListByCondi(string filterString)
		{
			DataBase dataBase = new DataBase();
			string strSQL = "SELECT Entity.* FROM Entity " + Settings.dbNoLockString + " Where " + filterString;
			strSQL = strSQL + " AND (SoftwareIdList LIKE '%" + Settings.softwareInfo.softwareId + ",%' OR SoftwareIdList IS NULL OR SoftwareIdList = '') " ; 
			strSQL = strSQL + "Order By Name ";
			DataSet ds ;
			IDbConnection conn;
			conn = dataBase.GetConnection();
			try
			{
				ds = dataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return ds;
		}
		public DataSet getActList()
		{
			DataBase dataBase = new DataBase();
			string strSQL = " SELECT AllAct.AllActId, AllAct.Name FROM AllAct " + Settings.dbNoLockString + " WHERE AllAct.R=0 and AllAct.T=0 ";
			DataSet ds;
			IDbConnection conn ;
			conn = dataBase.GetConnection();
			try
			{
				ds = dataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return ds;
		}
		public DataSet getActListByEntityId(string EntityId)
		{
			DataBase dataBase = new DataBase();
			string strSQL = " SELECT AllAct.AllActId, AllAct.Name FROM AllAct " + Settings.dbNoLockString + " WHERE AllAct.R=0 and AllAct.T=0 and EntityId = '"+escapeQuote(EntityId)+"'";
			DataSet ds;
			IDbConnection conn ;
			conn = dataBase.GetConnection();
			try
			{
				ds = dataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return ds;
		}
		public DataSet getByActID(string allActID)
		{
			DataBase dataBase = new DataBase();
			string strSQL = " SELECT AllMast.AllMastId, AllMast.Name FROM AllMast " + Settings.dbNoLockString + " WHERE AllMast.R=0 and AllMast.T=0 and AllMast.AllActId = '"+escapeQuote(allActID)+"'";
			DataSet ds;
			IDbConnection conn ;
			conn = dataBase.GetConnection();
			try
			{
				ds = dataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return ds;
		}
		public DataSet getByVillageID(string VillageID)
		{
			DataBase dataBase = new DataBase();
			string strSQL = " select villageid,PlaceName,talukname,districtname,statename from village " + Settings.dbNoLockString + "  where r=0 and t=0  and  villageid= '" + escapeQuote(VillageID) + "'";

			DataSet ds  ;
			IDbConnection conn ;
			conn = dataBase.GetConnection();
			try
			{
				ds = dataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return ds;
		}
		/// <summary>
		/// allmastId goes inside IN('...') without escapeQuote, so a caller can pass several ids
		/// joined by quote-comma-quote. For a','b the clause becomes IN('a','b').
		/// </summary>
		public DataSet getByAllmastID(string allmastId)
		{
			DataBase dataBase = new DataBase();
			string strSQL = " SELECT Allmast.AllMastId,Allmast.Name from Allmast " + Settings.dbNoLockString + " WHERE Allmast.R=0 and Allmast.T= 0  AND Allmast.Type = 2 AND Allmast.allmastid in('"+allmastId+"')";	
			
			DataSet ds ;
			IDbConnection conn ;
			conn = dataBase.GetConnection();
			try
			{
				ds = dataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return ds;
		}
		
		/// <summary>
		/// condi is joined into the ON clause with AND, so it limits which allmast rows pair with
		/// each live nomast row. DISTINCT then leaves one row per NoMast id and name.
		/// </summary>
		public DataSet getDistinctNoSeriesBycondi(string condi)
		{
			DataBase dataBase = new DataBase();
			string strSQL = "SELECT  distinct allmast.NOMASTID,nomast.name  from nomast " + Settings.dbNoLockString + "  inner join allmast " + Settings.dbNoLockString + " on " +
				"  nomast.nomastid = allmast.nomastid " +
				" and  nomast.t=0 and  nomast.r=0 and "+condi+
				"order by nomast.name";
			
			DataSet ds;
			IDbConnection conn  ;
			conn = dataBase.GetConnection();
			try
			{
				ds = dataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return ds;
		}
		
		/// <summary>
		/// Same as the one-argument getByAllmastID, but with the Type value chosen by the caller.
		/// </summary>
		public DataSet getByAllmastID(string allmastId, int type)
		{
			DataBase dataBase = new DataBase();
			string strSQL = " SELECT Allmast.AllMastId,Allmast.Name from Allmast " + Settings.dbNoLockString + " WHERE Allmast.R=0 and Allmast.T= 0  AND Allmast.Type =" + type + " AND Allmast.allmastid in('"+allmastId+"')";	
			
			DataSet ds ;
			IDbConnection conn;
			conn = dataBase.GetConnection();
			try
			{
				ds = dataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return ds;
		}
		public DataSet getVoucherBillType()
		{
			DataBase dataBase = new DataBase();
			string strSQL = "SELECT VoucherbilltypeId, Name FROM VoucherBillType " + Settings.dbNoLockString + "";
			DataSet ds ;
			IDbConnection conn;
			conn = dataBase.GetConnection();
			try
			{
				ds = dataBase.ExecuteDataset(conn,CommandType.Text,strSQL);  
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return ds;
		}

		/// <summary>
		/// Unlike getByEntityID, this has no T filter and returns the T column. strConn picks the
		/// DataBase as in fillByID.
		/// </summary>
		public DataSet getByEntityIDWithT(string entityID, string strConn)
		{
			DataBase dataBase = null;
			string strSQL =" SELECT Allmast.AllMastId,Allmast.Name,Allmast.T from Allmast " + Settings.dbNoLockString + " WHERE Allmast.R=0 AND Allmast.Type = 2 AND Allmast.EntityId ='"+escapeQuote(entityID)+"' Order By allmast.Name";	
			if (strConn != null && strConn != string.Empty)
			{
				dataBase = new DataBase(DataBase.getDefaultProviderName(),  strConn );
			}
			else
			{
				dataBase = new DataBase();
			}
			DataSet ds ;
			IDbConnection conn  ;
			conn = dataBase.GetConnection();
			try
			{
				ds = dataBase.ExecuteDataset(conn,CommandType.Text,strSQL); 
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return ds;
		}
		public DataSet getByAllSuperID(string paraSuperID)
		{
			string strSQL =" SELECT Allmast.AllMastId,Allmast.Name from Allmast " + Settings.dbNoLockString + " WHERE Allmast.R = 0 AND Allmast.Type = 2 AND Allmast.AllSuperId ='"+escapeQuote(paraSuperID)+"' Order By allmast.Name";	
			DataSet ds;
			DataBase dataBase = new DataBase();
			IDbConnection conn ;
			conn = dataBase.GetConnection();
			try
			{
				ds = dataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return ds;
		}

		/// <summary>
		/// superIDINLIst is placed inside IN(...) as is, so it must already be a comma-separated
		/// list of quoted ids.
		/// </summary>
		public DataSet getByAllSuperIDINList(string superIDINLIst)
		{
			string strSQL =" SELECT Allmast.AllMastId,Allmast.Name from Allmast " + Settings.dbNoLockString + " WHERE Allmast.R = 0 AND Allmast.Type = 2 AND Allmast.AllSuperId IN (" + superIDINLIst + ") Order By allmast.Name";	
			DataSet ds;
			DataBase dataBase = new DataBase();
			IDbConnection conn ;
			conn = dataBase.GetConnection();
			try
			{
				ds = dataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return ds;
		}
		/// <summary>
		/// Returns NameK from the first row matching the raw condition. Both a missing row and a
		/// null column give an empty string.
		/// </summary>
		public string getNameKByCondi(string paraCondiString)
		{
			string strSQL;
			object obj;
			string strName = string.Empty;
			strSQL = "SELECT Allmast.NameK from Allmast " + Settings.dbNoLockString + " where Allmast.Type = 2 AND Allmast.R=0  AND " + paraCondiString;
			DataBase dataBase = new DataBase();
			IDbConnection conn ;

			conn = dataBase.GetConnection();
			try
			{
				obj = dataBase.ExecuteScalar(conn,CommandType.Text,strSQL);
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			if(obj == null || obj == DBNull.Value)
			{
				strName = string.Empty;
			}
			else
			{
				strName = obj.ToString();
			}
			return strName;
		}
		public DataSet getByInheritID(string strInheritId)
		{
			DataBase dataBase = new DataBase();
			string strSQL = "SELECT allmastID, Name FROM allmast " + Settings.dbNoLockString + " where r= 0 and t = 0 and InheritID = '"+ escapeQuote(strInheritId)+"'" ;
			DataSet ds ;
			IDbConnection conn ;
			conn = dataBase.GetConnection();
			try
			{
				ds = dataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return ds;
		}
		public DataSet getByAllLinkID(string strAllLinkId)
		{
			DataBase dataBase = new DataBase();
			string strSQL = "SELECT allmastID, Name FROM allmast " + Settings.dbNoLockString + " where r= 0 and t = 0 and AllLinkID = '"+ escapeQuote(strAllLinkId)+"'" ;
			DataSet ds ;
			IDbConnection conn ;
			conn = dataBase.GetConnection();
			try
			{
				ds = dataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return ds;
		}

		/// <summary>
		/// Returns the AllLinkID of the live row with this id, or an empty string.
		/// </summary>
		public string getReligionByCasteID(string strCasteID)
		{
			DataBase dataBase = new DataBase();
			string strSQL = "SELECT Allmast.AllLinkID from Allmast " + Settings.dbNoLockString + " where Allmast.R=0 and Allmast.AllMastId='" + escapeQuote(strCasteID) + "'";
			object obj;
			IDbConnection conn ;
			conn = dataBase.GetConnection();
			try
			{
				obj = dataBase.ExecuteScalar(conn,CommandType.Text,strSQL);
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return obj == null ? string.Empty : obj.ToString();	
		}
		
		/// <summary>
		/// Fills ds's "Allmast" table with live type 1 and type 2 rows, ordered by PNAME then
		/// PRINTORDER. A null or empty allmastID loads all of them, and otherwise the list is
		/// narrowed to that one id.
		/// </summary>
		public void getAllMastType(DataSet ds, string allmastID)
		{
			DataBase dataBase = new DataBase();
			string strSQL = "SELECT * from AllMast " + Settings.dbNoLockString + " where AllMast.R=0 and AllMast.T=0 and (AllMast.Type=1  or AllMast.Type=2) ";
			IDbConnection conn  ;

			if (allmastID != null && allmastID != string.Empty)
			{
				strSQL = strSQL + " AND AllMast.allmastID ='"+escapeQuote(allmastID)+"'";
			}
			strSQL = strSQL + " Order By PNAME,PRINTORDER";

			conn = dataBase.GetConnection();
			try
			{
				dataBase.FillDataset(conn,CommandType.Text,strSQL,ds,new string[]{"Allmast"});				
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
		}
		/// <summary>
		/// Returns Pname with surrounding spaces trimmed, or an empty string. There is no R filter.
		/// </summary>
		public string getPrintOrdName(string allmastID)
		{
			string strSQL;
			object obj;
			strSQL = "SELECT Pname FROM AllMast " + Settings.dbNoLockString + " WHERE AllmastId ='"+escapeQuote(allmastID)+"'";
			DataBase dataBase = new DataBase();
			IDbConnection conn ;

			conn = dataBase.GetConnection();
			try
			{
				obj = dataBase.ExecuteScalar(conn,CommandType.Text,strSQL);
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return obj == null ? string.Empty : obj.ToString().Trim();	
		}
		/// <summary>
		/// Lists the live children of the fixed parent id '#VFG' within one entity.
		/// </summary>
		public DataSet getVoucherFilterGroup( string strEntityID)
		{
			DataBase dataBase = new DataBase();
			string strSQL = "SELECT AllMast.AllMastId,AllMast.Name FROM AllMast " + Settings.dbNoLockString + " WHERE AllMast.R=0 and AllMast.T=0 and dbo.AllMast.AllParentId = '#VFG' and EntityID='" + escapeQuote(strEntityID) + "'";
			DataSet ds ;
			IDbConnection conn ;
			conn = dataBase.GetConnection();
			try
			{
				ds = dataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return ds;
		}
		
		public  DataSet  getAllMastList(string filterString)
		{
			string strSQL ="SELECT Allmast.AllMastId,Allmast.Name from Allmast " + Settings.dbNoLockString + " WHERE Allmast.R=0 and Allmast.T= 0 AND Allmast.Type = 2 AND "+filterString+" Order By allmast.Name";	
			DataSet ds ;
			DataBase dataBase = new DataBase();
			IDbConnection conn;
			conn = dataBase.GetConnection();
			try
			{
				ds = dataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return ds;
		}

		/// <summary>
		/// Left joins keep circles that have no centre or animator match, with null Center or
		/// Animator columns. Only live circles (R=0, T=0) are listed, ordered by Code.
		/// </summary>
		public DataSet getSHGCircles()
		{
			string dbNoLockString = Settings.dbNoLockString;
			string strSQL="SELECT ShgCircleID, Code,shgCentre.Name as Center,AcMast.Name as Animator  FROM ShgCircle " 
				+dbNoLockString+" left join  shgCentre " 
				+dbNoLockString+" on shgcircle.shgCentreId = shgCentre.shgCentreId " +
				"left join  AcMAst " 
				+dbNoLockString+" on  ShgCircle.AnimatorAcSubId = AcMast.acmastid " + 
				" WHERE (ShgCirCle.R = 0) AND (shgCircle.T = 0) ORDER BY Code";		
			DataSet ds ;
			DataBase dataBase = new DataBase();	
			IDbConnection conn;
			conn = dataBase.GetConnection();
			try
			{
				ds = dataBase.ExecuteDataset(conn,CommandType.Text,strSQL);  
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return ds;		
		}
		/// <summary>
		/// filterstring is the whole WHERE condition, so it must not be empty or the SQL ends in
		/// "WHERE  ORDER BY".
		/// </summary>
		public DataSet getAllBilltypes(string filterstring)
		{
			string strSQL = "SELECT VoucherBilltypeId,Name FROM VoucherBillType "
				+ Settings.dbNoLockString + " WHERE "+filterstring+" ORDER BY NAME";	
			DataSet ds ;
			DataBase dataBase = new DataBase();	
			IDbConnection conn;
			conn = dataBase.GetConnection();
			try
			{
				ds = dataBase.ExecuteDataset(conn,CommandType.Text,strSQL);  
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return ds;		
		}
		/// <summary>
		/// Type 1 counterpart of getAllMastList: live rows with T=0 that match the raw
		/// filterstring, ordered by name.
		/// </summary>
		public DataSet getAllMastType1List(string filterstring)
		{
			string strSQL = "SELECT Allmast.AllMastId,Allmast.Name from Allmast " 
				+ Settings.dbNoLockString + " WHERE Allmast.R=0 and Allmast.T= 0 AND Allmast.Type = 1 AND "+filterstring+" Order By allmast.Name";	
			
			DataSet ds ;
			DataBase dataBase = new DataBase();
			IDbConnection conn;
			conn = dataBase.GetConnection();
			try
			{
				ds = dataBase.ExecuteDataset(conn,CommandType.Text,strSQL); 
			}
			finally
			{
				if (conn != null) conn.Dispose();
			}
			return ds;
		}
		
		#endregion "Other Methods"
	}
}

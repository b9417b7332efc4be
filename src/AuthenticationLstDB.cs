/*
 * Builds read-only SQL queries over authentication logs, bill authentication and posting, undo
 * rules, cashier verification and photo/sign records. It runs them through the DataBase helper and
 * returns either a DataSet of rows or an integer count. Each public method stands alone: it
 * creates its own DataBase, runs one text command on a connection scoped to a using block, and
 * returns after that connection is disposed. No state is shared between calls, so they can be made
 * in any order. All but getAuthenDetlst splice a caller-supplied SQL condition into the WHERE
 * clause, often next to fixed R=0 and T=0 filters. Many add Settings.dbNoLockString after table
 * names, and the list queries join MenuItem, VoucherBillType or a master table to add menu, form
 * and voucher names to each row.
 */
using System;
using System.Data;

using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Windows.Forms;

using Common;
using VPNConnectionService;

namespace DataAccess
{
	/// <summary>
	/// Represents the Class For the query all the details of the Authentication Modules .
	/// </summary>
	public class AuthenticationLstDB
	{
		#region GeneratedDB_Implementation
		/// <summary>
		/// A new instance of the Database Layer class named <see cref="AuthenticationLstDB"/>
		/// </summary>
		public AuthenticationLstDB()
		{

		}
		#endregion

		#region getAuthenMastlst
		/// <summary>
		/// A method to get the Authentication Master list
		/// </summary>        
		/// <returns>An instance of class DataSet</returns>
        public DataSet getAuthenMastlst(string strCondi)
        {
            DataBase sysDB = new DataBase();
            
            System.Data.DataSet ds;
            // strCondi is appended after the fixed R=0 and T=0 filters without parentheses, so it
            // must be a complete SQL predicate. An empty string leaves a dangling AND, and an OR
            // inside it binds looser than those fixed filters. Rows come back newest edt first.
            string strSql = "SELECT LogMastId,FactTableId,edt,un,mid,MenuName,LogDesc, parentID,FormId,AuthenticationModule FROM  AuthenMast  "
                + Settings.dbNoLockString + "  Where R=0 and T=0 AND " + strCondi + " ORDER BY edt DESC";
            
            // The using block disposes the connection as soon as the query returns; the DataSet
            // filled from it stays usable afterwards because it holds its rows itself.
            using (IDbConnection conn = sysDB.GetConnection()) {
                ds = sysDB.ExecuteDataset(conn, CommandType.Text, strSql);
            }

            return ds;
        }
		#endregion

		#region getAcAuthenMastlst
		/// <summary>
		/// A method to get the Authentication Bill Master list
		/// </summary>        
		/// <returns>An instance of class DataSet</returns>
		public DataSet getAcAuthenMastlst(string strCondi) {
			DataBase sysDB = new DataBase();
			
			System.Data.DataSet ds;
			// UN shows AuthenBillMast.UN while AID is null and AP once AID is set; AUTHSTATUS is
			// 'POST/VERIFY' while UID is null and 'VERIFY' otherwise. For example, a row with UID
			// null and AID set gets UN = AP and AUTHSTATUS = 'POST/VERIFY'. The inner joins drop
			// bills with no active MenuItem or VoucherBillType match. strCondi stands alone in the
			// WHERE clause, so any R or T filter on AuthenBillMast itself has to come from the
			// caller.
			string strSql = "SELECT AuthenBillMast.BillmastId,AuthenBillMast.Dt,AuthenBillMast.edt, "
				+ "AuthenBillMast.BillNo,AuthenBillMast.VcTypeSubId,ISNULL(VoucherBillType.Name,' ') AS VcTypeSubName, "
                + "AuthenBillMast.mid,AuthenBillMast.TotCr,AuthenBillMast.UCID,AuthenBillMast.UC, "
				+ "AuthenBillMast.LocId,MenuItem.MenuName,MenuItem.parentID,MenuItem.FormID, "
				+ "MenuItem.AuthenticationModule,AuthenBillMast.uid,AuthenBillMast.aid,AuthenBillMast.ap, "
				+ "CASE WHEN AuthenBillMast.AID IS NULL THEN  AuthenBillMast.UN ELSE AuthenBillMast.AP END  AS UN , "
				+"CASE WHEN AuthenBillMast.UID IS NULL THEN  'POST/VERIFY' ELSE 'VERIFY' END  AS AUTHSTATUS  "
				+ "FROM AuthenBillMast  " + Settings.dbNoLockString +  "  INNER JOIN  MenuItem  " 
				+ Settings.dbNoLockString + "  ON AuthenBillMast.mid = MenuItem.MenuItemID AND MenuItem.T=0 "
				+ "AND MenuItem.R=0 INNER JOIN VoucherBillType  " + Settings.dbNoLockString 
				+ "  ON AuthenBillMast.VcTypeSubId = VoucherBillType.VoucherbilltypeId "
				+ "AND VoucherBillType.R=0 AND VoucherBillType.T=0 "
				+ "WHERE " + strCondi + " ORDER BY AuthenBillMast.edt DESC";
			
			using (IDbConnection conn = sysDB.GetConnection()) {
				ds = sysDB.ExecuteDataset(conn, CommandType.Text, strSql);
			}
			
			return ds;
		}
		#endregion

		#region getAcPostlist
		/// <summary>
        /// A method to get the AcPost List
		/// </summary>        
		/// <returns>An instance of class DataSet</returns>
		public DataSet getAcPostlist(string strCondi) {
			DataBase sysDB = new DataBase();
			
			System.Data.DataSet ds;
			// Same joins as getAcAuthenMastlst but over PostBillMast, with no computed UN or
			// status columns. Rows are sorted by BillNo ascending first, so edt DESC only orders
			// rows that share a BillNo.
			string strSql = "SELECT PostBillMast.BillmastId,PostBillMast.Dt,PostBillMast.edt, "
				+ "PostBillMast.BillNo,PostBillMast.VcTypeSubId,ISNULL(VoucherBillType.Name,' ') AS VcTypeSubName, "
                + "PostBillMast.un, PostBillMast.mid,PostBillMast.TotCr,PostBillMast.UCID,PostBillMast.uid, "
				+ "PostBillMast.LocId,MenuItem.MenuName,MenuItem.parentID,MenuItem.FormID, "
				+ "MenuItem.AuthenticationModule FROM PostBillMast  " 
                + Settings.dbNoLockString + "  INNER JOIN  MenuItem  " 
				+ Settings.dbNoLockString + "  ON PostBillMast.mid = MenuItem.MenuItemID AND MenuItem.T=0 "
				+ "AND MenuItem.R=0 INNER JOIN VoucherBillType  " + Settings.dbNoLockString+ "  ON PostBillMast.VcTypeSubId = VoucherBillType.VoucherbilltypeId "
				+ "AND VoucherBillType.R=0 AND VoucherBillType.T=0 "
				+ "WHERE " + strCondi + " ORDER BY PostBillMast.BillNo , PostBillMast.edt DESC";
			
			using (IDbConnection conn = sysDB.GetConnection()) {
				ds = sysDB.ExecuteDataset(conn, CommandType.Text, strSql);
			}
			
			return ds;
		}
		#endregion

		#region getAuthenDetlst
		/// <summary>
		/// A method to get the Authentication Detail list
		/// </summary>        
		/// <returns>An instance of class DataSet</returns>
		public DataSet getAuthenDetlst() {
			DataBase sysDB = new DataBase();
			
			System.Data.DataSet ds;
			// Takes no condition: every AuthenDet row with R=0 and T=0 is returned, so the result
			// grows with the whole table and any narrowing to one LogMastId has to happen on the
			// returned rows.
			string strSql = "SELECT LogDetId,LogMastId,FactTableId,ConfigMastId,Response, "
				+ "Remark,Name,ErrorMessage FROM AuthenDet  " + Settings.dbNoLockString
				+ "  Where R=0 and T=0";
			
			using (IDbConnection conn = sysDB.GetConnection()) {
				ds = sysDB.ExecuteDataset(conn, CommandType.Text, strSql);
			}
			
			return ds;
		}
		#endregion

		#region getTotAuthenMast
		/// <summary>
		/// A method to get the Total No of the AcAuthenMast for Approval
		/// </summary>        
		/// <returns>Total count</returns>
		public int getTotAcAuthenMast(string paraCondition) {
			DataBase sysDB = new DataBase();
			
			object obj;
			// Counts only bills whose UCID is null or an empty string, on top of paraCondition;
			// there is no built-in R or T filter, so the caller's condition must supply any it
			// needs.
			string strSql = "Select Count(BillmastId) FROM AuthenBillMast  "
				+ Settings.dbNoLockString + "  WHERE " + paraCondition + " AND (UCID IS NULL OR UCID ='')";
			
			using (IDbConnection conn = sysDB.GetConnection()) {
				obj = sysDB.ExecuteScalar(conn, CommandType.Text, strSql);
			}
			
			// COUNT yields a single value even when no row matches, and int.Parse reads it back
			// from its text, e.g. 12 becomes "12" and then 12; a null result maps to 0.
			return obj == null ? 0 : int.Parse(obj.ToString());
		}
		#endregion

		#region getTotAcAuthenAcMast
		/// <summary>
		/// A method to get the Total No of the AuthBalAcmast records
		/// </summary>        
		/// <returns>Total count</returns>
		public int getTotAcAuthenAcMast(string paraCondition) {
			DataBase sysDB = new DataBase();
			
			object obj;
			// paraCondition is the whole WHERE clause here, with no R, T or UCID filter added.
			string strSql = "Select Count(AcmastId) FROM AuthBalAcmast  "
				+ Settings.dbNoLockString + "  WHERE " + paraCondition ;
			
			using (IDbConnection conn = sysDB.GetConnection()) {
				obj = sysDB.ExecuteScalar(conn, CommandType.Text, strSql);
			}
			
			// Same null-to-zero conversion as getTotAcAuthenMast.
			return obj == null ? 0 : int.Parse(obj.ToString());
		}
		#endregion

		#region getTotAcAuthenPartyMast
		/// <summary>
		/// A method to get the Total No of the AuthBalPartyMast records
		/// </summary>        
		/// <returns>Total count</returns>
		public int getTotAcAuthenPartyMast(string paraCondition) {
			DataBase sysDB = new DataBase();
			
			object obj;
			// Mirrors getTotAcAuthenAcMast over AuthBalPartyMast, counting PartyMastId.
			string strSql = "Select Count(PartyMastId) FROM AuthBalPartyMast  "
				+ Settings.dbNoLockString + "  WHERE " + paraCondition ;
			
			using (IDbConnection conn = sysDB.GetConnection()) {
				obj = sysDB.ExecuteScalar(conn, CommandType.Text, strSql);
			}
			
			return obj == null ? 0 : int.Parse(obj.ToString());
		}
		#endregion

		#region getUndoRulelst
		/// <summary>
        /// A method to get the Undo Rule list
		/// </summary>        
		/// <returns>An instance of class DataSet</returns>
		public DataSet getUndoRulelst(string strCondi) {
			DataBase sysDB = new DataBase();
			
			System.Data.DataSet ds;
			// The MenuItem columns come from the row matching UndoRule.FactMid, not UndoRule.mid,
			// and rules whose FactMid has no active MenuItem are dropped.
			string strSql = "SELECT UndoRule.FactID,UndoRule.edt,UndoRule.mid,UndoRule.Reason, "
                + "UndoRule.FactMid,UndoRule.UN,UndoRule.xmlDS, MenuItem.MenuName,"
                + "MenuItem.parentID,MenuItem.FormID,MenuItem.AuthenticationModule  FROM UndoRule  " 
				+ Settings.dbNoLockString + "  INNER JOIN  MenuItem  " + Settings.dbNoLockString 
				+ "  ON UndoRule.FactMid = MenuItem.MenuItemID AND MenuItem.T=0 AND "
				+ "MenuItem.R=0  WHERE " + strCondi + " ORDER BY UndoRule.edt DESC";
			
			using (IDbConnection conn = sysDB.GetConnection()) {
				ds = sysDB.ExecuteDataset(conn, CommandType.Text, strSql);
			}
			
			return ds;
		}
		#endregion

		#region getAuthenMastlstByAcSuperId
		/// <summary>
		/// Get  Authentication  List
		/// </summary>        
		/// <returns>An instance of class DataSet</returns>
		public DataSet getAuthenMastlstByAcSuperId(string strCondi) {
			DataBase sysDB = new DataBase();
			
			System.Data.DataSet ds;
			// Matches each log row to its AcSub record by both FactTableId = AcMastId and TNo, and
			// keeps a row only when both sides have R=0 and T=0. Results are ordered by AcSub.edt
			// rather than by the log's own edt.
			string strSql = " select AuthenMast.LogMastId, AuthenMast.FactTableId, AuthenMast.MenuName, AcSub.AcParentId, AcSub.Account, "
				+ "AcSUB.AcParentName, AcSub.Name, AcSub.Pname, "
				+ "AcSub.vcno as ShortNo, AuthenMast.edt, AuthenMast.un,AuthenMast.mid,  AuthenMast.MenuName, AuthenMast.LogDesc, AuthenMast.parentID, AuthenMast.FormId"
				+ " from AuthenMast " + Settings.dbNoLockString + " inner join AcSub on AcSub.AcMastId=AuthenMast.FactTableId and AuthenMast.TNo = AcSub.TNo "
				+ " where AcSub.R=0 and AcSub.T=0 and AuthenMast.R=0 and AuthenMast.T=0 and " + strCondi + " ORDER BY AcSub.edt DESC";
			
			using (IDbConnection conn = sysDB.GetConnection()) {
				ds = sysDB.ExecuteDataset(conn, CommandType.Text, strSql);
			}
			
			return ds;
		}
		#endregion

		#region getAuthenMastlstForOtherMaster
		/// <summary>
		/// Get  Authentication  List
		/// </summary>        
		/// <returns>An instance of class DataSet</returns>
		public DataSet getAuthenMastlstForOtherMaster(string strCondi) {
			DataBase sysDB = new DataBase();
			
			System.Data.DataSet ds;
			// Finds log rows that belong to none of three master tables. The left joins try AcSub,
			// PartyMast and AllMast on FactTableId and TNo, and the IS NULL tests keep only rows
			// where all three missed. AcSub is matched only among rows with R=0 and T=0, so a log
			// row tied solely to an AcSub row with other R or T values still passes, while
			// PartyMast and AllMast matches exclude a row whatever their R and T.
			string strSql = " select AuthenMast.LogMastId, AuthenMast.FactTableId, AuthenMast.MenuName, AcSub.AcParentId, AcSub.Account, "
				+ "AcSub.Name, AcSub.Pname, "
				+ "AcSub.vcno as ShortNo, AuthenMast.edt,AuthenMast.un, AuthenMast.mid, AuthenMast.MenuName, AuthenMast.LogDesc, AuthenMast.parentID, AuthenMast.FormId "
				+ " from AuthenMast left join AcSub on AcSub.AcMastId=AuthenMast.FactTableId and AuthenMast.TNo = AcSub.TNo "
				+ " and AcSub.R=0 and AcSub.T=0 "
				+ " left join PartyMast on PartyMast.PartyMastId=AuthenMast.FactTableId and AuthenMast.TNo = PartyMast.TNo  "
				+ " left join AllMast on AllMast.AllMastId=AuthenMast.FactTableId and AuthenMast.TNo = AllMast.TNo  where "
				+ " AuthenMast.R=0 and AuthenMast.T=0 and AcSub.AcMastId is null and PartyMast.PartyMastId is null "
				+ " and allmastid is null and " + strCondi + " ORDER BY AuthenMast.edt DESC";
			
			using (IDbConnection conn = sysDB.GetConnection()) {
				ds = sysDB.ExecuteDataset(conn, CommandType.Text, strSql);
			}
			
			return ds;
		}
		#endregion

		#region getAuthenMastlstForAllMaster
		/// <summary>
		/// Get  Authentication  List
		/// </summary>        
		/// <returns>An instance of class DataSet</returns>
		public DataSet getAuthenMastlstForAllMaster(string strCondi) {
			DataBase sysDB = new DataBase();
			
			System.Data.DataSet ds;
			// Inner join to AllMast by id and TNo, both sides limited to R=0 and T=0, sorted by
			// AllMast.edt.
			string strSql = " select AuthenMast.LogMastId, AuthenMast.FactTableId, AuthenMast.MenuName, AllMast.Name, AllMast.Pname, "
				+ "AuthenMast.edt,AuthenMast.un,AuthenMast.mid,  AuthenMast.MenuName, "
				+ "AuthenMast.LogDesc, AuthenMast.parentID, AuthenMast.FormId "
				+ " from AuthenMast  inner join AllMast on AllMast.AllMastId=AuthenMast.FactTableId and AuthenMast.TNo = AllMast.TNo "
				+ " where AllMast.R=0 and AllMast.T=0 and AuthenMast.R=0 and AuthenMast.T=0 and " + strCondi + " ORDER BY AllMast.edt DESC ";
			
			using (IDbConnection conn = sysDB.GetConnection()) {
				ds = sysDB.ExecuteDataset(conn, CommandType.Text, strSql);
			}
			
			return ds;
		}
		#endregion

		#region getAuthenMastlstForPartyMaster
		/// <summary>
		/// Get  Authentication  List
		/// </summary>        
		/// <returns>An instance of class DataSet</returns>
		public DataSet getAuthenMastlstForPartyMaster(string strCondi) {
			DataBase sysDB = new DataBase();
			
			System.Data.DataSet ds;
			// PartyNo is returned twice, once under its own name and once as ShortNo, giving these
			// rows the same ShortNo column that the AcSub-based queries fill from vcno.
			string strSql = " select AuthenMast.LogMastId, AuthenMast.FactTableId, AuthenMast.MenuName, Partymast.PartyNo, Partymast.Name, "
				+ " Partymast.PartyNo as ShortNo, AuthenMast.edt,AuthenMast.un,AuthenMast.mid,  AuthenMast.MenuName, "
				+ "AuthenMast.LogDesc,AuthenMast.parentID,AuthenMast.FormId "
				+ " from AuthenMast inner join PartyMast on PartyMast.PartyMastId=AuthenMast.FactTableId and AuthenMast.TNo = PartyMast.TNo "
				+ " where AuthenMast.R=0 and AuthenMast.T=0 and PartyMast.R=0 and PartyMast.T=0 and " + strCondi + " ORDER BY AuthenMast.edt DESC ";
			
			using (IDbConnection conn = sysDB.GetConnection()) {
				ds = sysDB.ExecuteDataset(conn, CommandType.Text, strSql);
			}
			
			return ds;
		}
		#endregion

		#region getAuthenMastlstForQuotation
		/// <summary>
		/// Get All Record from AuthenMast For Quotation
		/// </summary>        
		/// <returns>Dataset </returns>
		public DataSet getAuthenMastlstForQuotation(string strCondi) {
			DataBase sysDB = new DataBase();
			
			System.Data.DataSet ds;
			// The join to VoucherBillType has no R or T filter, so a quotation whose voucher type
			// row has other R or T values still appears. One with no matching VoucherbilltypeId is
			// dropped.
			string strSql = "select AuthenMast.LogMastId, AuthenMast.FactTableId, AuthenMast.MenuName, "
				+ "AuthenMast.edt,AuthenMast.un,AuthenMast.mid,  AuthenMast.MenuName,"
				+ "AuthenMast.LogDesc, AuthenMast.parentID,AuthenMast.FormId, "
				+ " QuotMast.Dt,QuotMast.BillNo, VoucherBillType.Name "
				+ " from AuthenMast inner join QuotMast ON QuotMast.QuotMastId =AuthenMast.FactTableId "
				+ " and AuthenMast.TNo = QuotMast.TNo  INNER JOIN VoucherBillType ON QuotMast.VcTypeSubId = VoucherBillType.VoucherbilltypeId "
				+ " where " + "AuthenMast.R=0 and AuthenMast.T=0 and QuotMast.R=0  and QuotMast.T=0 and " + strCondi
				+ " ORDER BY AuthenMast.edt DESC ";
			
			using (IDbConnection conn = sysDB.GetConnection()) {
				ds = sysDB.ExecuteDataset(conn, CommandType.Text, strSql);
			}
			
			return ds;
		}
		#endregion

		#region getAuthenMastlstForGrnDCEtc
		/// <summary>
		/// Get All Record from AuthenMast For GRN,DC etc
		/// </summary>        
		/// <returns>Dataset </returns>
		public DataSet getAuthenMastlstForGrnDCEtc(string strCondi) {
			DataBase sysDB = new DataBase();
			
			System.Data.DataSet ds;
			// Same shape as getAuthenMastlstForQuotation, with GoodsMast as the document table and
			// the same unfiltered VoucherBillType join.
			string strSql = "select AuthenMast.LogMastId, AuthenMast.FactTableId, AuthenMast.MenuName, "
				+ "AuthenMast.edt,AuthenMast.un,AuthenMast.mid,  AuthenMast.MenuName,"
				+ "AuthenMast.LogDesc, AuthenMast.parentID,AuthenMast.FormId, "
				+ "Goodsmast.Dt,GoodsMast.BillNo, VoucherBillType.Name "
				+ " from AuthenMast inner join Goodsmast "
				+ "ON Goodsmast.Goodsmastid =AuthenMast.FactTableId and AuthenMast.TNo = Goodsmast.TNo  "
				+ "INNER JOIN VoucherBillType ON GoodsMast.VcTypeSubId = VoucherBillType.VoucherbilltypeId "
				+ "where " + "AuthenMast.R=0 and AuthenMast.T=0 and Goodsmast.R=0  and Goodsmast.T=0 and " 
				+ strCondi + " ORDER BY AuthenMast.edt DESC ";
			
			using (IDbConnection conn = sysDB.GetConnection()) {
				ds = sysDB.ExecuteDataset(conn, CommandType.Text, strSql);
			}
			
			return ds;
		}
		#endregion

		#region getAuthenMastlstForConsignment
		/// <summary>
		/// Get All Record from AuthenMast For ConsignSale
		/// </summary>        
		/// <returns>Dataset </returns>
		public DataSet getAuthenMastlstForConsignment(string strCondi) {
			DataBase sysDB = new DataBase();
			
			System.Data.DataSet ds;
			// Same shape as getAuthenMastlstForQuotation, with ConsABillM as the document table.
			string strSql = "select AuthenMast.LogMastId, AuthenMast.FactTableId, AuthenMast.MenuName, "
				+ "AuthenMast.edt,AuthenMast.un,AuthenMast.mid,  AuthenMast.MenuName,"
				+ "AuthenMast.LogDesc, AuthenMast.parentID,AuthenMast.FormId, "
				+ "ConsABillM.Dt,ConsABillM.BillNo, VoucherBillType.Name "
				+ " from AuthenMast inner join ConsABillM ON ConsABillM.ConsABillMID =AuthenMast.FactTableId "
				+ "and AuthenMast.TNo = ConsABillM.TNo  INNER JOIN VoucherBillType ON ConsABillM.VcTypeSubId = VoucherBillType.VoucherbilltypeId "
				+ "where AuthenMast.R=0 and AuthenMast.T=0 and ConsABillM.R=0  and ConsABillM.T=0 and " 
				+ strCondi + " ORDER BY AuthenMast.edt DESC ";
			
			using (IDbConnection conn = sysDB.GetConnection()) {
				ds = sysDB.ExecuteDataset(conn, CommandType.Text, strSql);
			}
			
			return ds;
		}
		#endregion

		#region getAuthenMastlstForOtherSubMaster
		/// <summary>
		/// Get  Authentication  List
		/// </summary>        
		/// <returns>An instance of class DataSet</returns>
		public DataSet getAuthenMastlstForOtherSubMaster(string strCondi) {
			DataBase sysDB = new DataBase();
			
			System.Data.DataSet ds;
			// Same rows as getAuthenMastlstByAcSuperId but without AcParentName and without
			// Settings.dbNoLockString after AuthenMast.
			string strSql = " select AuthenMast.LogMastId, AuthenMast.FactTableId, AuthenMast.MenuName, AcSub.AcParentId, AcSub.Account, "
				+ "AcSub.Name, AcSub.Pname, "
				+ "AcSub.vcno as ShortNo, AuthenMast.edt,AuthenMast.un,AuthenMast.mid,AuthenMast.MenuName, AuthenMast.LogDesc, AuthenMast.parentID, AuthenMast.FormId "
				+ " from AuthenMast  inner join AcSub on AcSub.AcMastId=AuthenMast.FactTableId and AuthenMast.TNo = AcSub.TNo "
				+ " where AcSub.R=0 and AcSub.T=0 and AuthenMast.R=0 and AuthenMast.T=0 and " + strCondi + " ORDER BY AcSub.edt DESC ";
			
			using (IDbConnection conn = sysDB.GetConnection()) {
				ds = sysDB.ExecuteDataset(conn, CommandType.Text, strSql);
			}
			
			return ds;
		}
		#endregion

		#region getAllAuthenMastlstForMaster
		/// <summary>
		/// Get  Authentication  List
		/// </summary>        
		/// <returns>An instance of class DataSet</returns>
		public DataSet getAllAuthenMastlstForMaster(string strCondi) {   
			DataBase sysDB = new DataBase();
			
			System.Data.DataSet ds;
			// All three joins are left joins with their R and T filters inside the ON clause, so
			// each active log row appears at least once, with nulls where a master is missing.
			// Name falls back to PartyMast.Name when AcSub.Name is null or a single space; for
			// example, a log row matching only a party shows the party's name. AllMast is joined
			// but contributes no columns.
			string strSql =" select AuthenMast.LogMastId, AuthenMast.FactTableId, AuthenMast.MenuName, AcSub.AcParentId, AcSub.Account, "
				+" (CASE WHEN Acsub.name IS NULL OR AcSub.Name = ' ' THEN PartyMast.Name ELSE Acsub.name END) AS Name, AcSub.Pname, "
				+" AcSub.vcno as ShortNo, "
				+" AuthenMast.edt,AuthenMast.un,AuthenMast.mid,AuthenMast.MenuName, AuthenMast.LogDesc, AuthenMast.parentID, "
				+" AuthenMast.FormId,PartyMast.PartyNo from AuthenMast " 
				+ " left join AcSub on AcSub.AcMastId=AuthenMast.FactTableId and AuthenMast.TNo = AcSub.TNo "
				+" and AcSub.R=0 and AcSub.T=0 "
				+" left join PartyMast on PartyMast.PartyMastId=AuthenMast.FactTableId and AuthenMast.TNo = PartyMast.TNo "
				+" and PartyMast.R=0 and PartyMast.T=0 "
				+" left join AllMast on AllMast.AllMastId=AuthenMast.FactTableId and AuthenMast.TNo = AllMast.TNo "
				+" and AllMast.R=0 and AllMast.T=0 "
				+" where AuthenMast.R=0 and AuthenMast.T=0 and " + strCondi + " ORDER BY AuthenMast.edt DESC ";
			
			using (IDbConnection conn = sysDB.GetConnection()) {
				ds = sysDB.ExecuteDataset(conn, CommandType.Text, strSql);
			}
			
			return ds;
		}
		#endregion

		#region getCashierVeifyList

		/// <summary>
		/// Returns List of Cashier Verify Pending
		/// </summary>
		/// <param name="strEDtCondi">String</param>
		/// <returns>Dataset</returns>
		public DataSet getCashierVeifyList(string strEDtCondi) {			
			DataBase sysDB = new DataBase();

			System.Data.DataSet ds;
			// Returns every CashierVerify column plus voucher, menu and AllMast names. Only rows
			// matching one of two VcTypeId and T pairs are kept, and these pairs are ORed inside
			// their own parentheses so they combine with strEDtCondi by AND. The AllMast join
			// tests only R, not T.
			string strSql = " select cashierverify.*, ISNULL(VoucherBillType.Name,' ') AS VcTypeSubName, MenuItem.MenuName, MenuItem.parentID, "
                + " MenuItem.FormID, allmast.name as VcTypeName from cashierverify INNER JOIN VoucherBillType "
                + Settings.dbNoLockString + " ON cashierverify.VcTypeSubId = VoucherBillType.VoucherbilltypeId "
				+ " INNER JOIN MenuItem  "
				+ Settings.dbNoLockString +  " ON cashierverify.mid = MenuItem.MenuItemID AND MenuItem.T=0 AND MenuItem.R=0 "
				+ " INNER JOIN AllMast on cashierverify.VctypeId = AllMast.AllMastId and allmast.r=0 "
				+ " where " + strEDtCondi + " and "
				+ "  VoucherBillType.R=0 AND VoucherBillType.T=0 and ((CashierVerify.VcTypeId='#1' "
				+ "and CashierVerify.T='-1') OR (CashierVerify.VcTypeId='#2' and CashierVerify.T=0))  ORDER BY cashierverify.edt DESC";
				
			using (IDbConnection conn = sysDB.GetConnection()) {
				ds = sysDB.ExecuteDataset(conn, CommandType.Text, strSql);
			}
			
			return ds;
		}
		#endregion

		#region getTotPendingCashierVerify

		/// <summary>
		/// Returns Total Records of Cashier Verify Pending
		/// </summary>
		/// <param name="filterString">string</param>
		/// <returns>Total count</returns>
        public int getTotPendingCashierVerify(string filterString)
        {
            DataBase sysDB = new DataBase();
            
            object obj;
            // Applies the same VcTypeId and T pairs as getCashierVeifyList but joins only
            // VoucherBillType. Rows lacking an active MenuItem, or an AllMast match with R=0, are
            // therefore counted here yet missing from the list.
            string strSql = "Select Count(cashierverify.BillmastId) FROM CashierVerify  " + Settings.dbNoLockString + " INNER JOIN VoucherBillType "
                + Settings.dbNoLockString + " ON cashierverify.VcTypeSubId = VoucherBillType.VoucherbilltypeId  WHERE " + filterString 
				+ " AND VoucherBillType.R=0 AND VoucherBillType.T=0 and ((CashierVerify.VcTypeId='#1' "
				+ "and CashierVerify.T='-1') OR (CashierVerify.VcTypeId='#2' and CashierVerify.T=0))";
            
            using (IDbConnection conn = sysDB.GetConnection()) {
                obj = sysDB.ExecuteScalar(conn, CommandType.Text, strSql);
            }
            
            return obj == null ? 0 : int.Parse(obj.ToString());
        }
		#endregion
		
		#region getPhotoSignAuthList

		/// <summary>
		/// Returns List of Photo Sign Authentication
		/// </summary>
		/// <param name="strCondi">String</param>
		/// <returns>Dataset</returns>
		public DataSet getPhotoSignAuthList(string strCondi) {
			               
            // ImageType is 'PHOTO' when ImageCode is 'P' and 'SIGN' for any other value, including
            // null; FormId is the same literal text on every row.
            string strSql = "SELECT PhotoMastID, LocID, EDt, MID, UN, UCID, UC, PartyMastId, PartyNo, Name, (CASE WHEN ImageCode = 'P' THEN 'PHOTO' ELSE 'SIGN' END) AS ImageType,'" + 
                "ShareUI.PhotoMastDetail" + "' AS FormId "+                                              
                " FROM PhotoMast WHERE PhotoMast.R = 0 AND PhotoMast.T = 0 AND "+
                strCondi + " ORDER BY PhotoMast.EDT DESC";


            DataSet ds;
            DataBase sysDB = new DataBase();
            using (IDbConnection conn = sysDB.GetConnection())
            {
                // When the setting is 0, PhotoMast is read from a second database named after the
                // current one plus _P, e.g. Sales becomes Sales_P. The switch must happen before
                // the query because it changes which database the unqualified table name resolves
                // to; for any other value the connection's own database is used.
                if (Settings.softwareInfo.IsPDataInSameDB == 0)
                {
                    conn.ChangeDatabase(conn.Database + "_P");
                }
                ds = sysDB.ExecuteDataset(conn, CommandType.Text, strSql);
            }

            return ds;
		}
		#endregion

	}
}

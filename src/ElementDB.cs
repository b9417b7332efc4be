/*
 * Queries Element and ElementAc to list elements, find the VoAcmastID tied to an element, and read
 * single Element fields. getElementAccount tries ElementAc by the given account, then by its
 * AcActId, then by its AcSuperID from AccountDB. It reuses one connection and stops at the first
 * hit. getAcElementListByVoAcmastID falls back to a fixed element when nothing is linked, and the
 * list queries default to ElementOrd DESC when no order is given.
 */
using System;
using System.Data;

namespace DataAccess
{
	public class ElementDB
	{
		#region Method getElementList

		public DataSet getElementList(string condition)
		{
			// Passing null makes the overload use its default ElementOrd DESC ordering.
			return this.getElementList(condition, null);
		}

		public DataSet getElementList(string condition, string orderString)
		{
			if (orderString == null || orderString == String.Empty)
			{
				orderString = "ElementOrd DESC";
			}
			// condition follows a fixed AND unescaped, so it must be a complete SQL predicate.
			string strSql = "SELECT ElementID,ElementName,ElementOrd FROM Element " + Common.Settings.dbNoLockString 
                + " WHERE R = 0 AND T = 0 AND " + condition + " Order by " + orderString;
			DataBase dataBase = new DataBase();
			DataSet ds;
			using (IDbConnection conn = dataBase.GetConnection())
			{
				ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
			}
			return ds;
		}

		#endregion

		#region Method getAcElementList

		public DataSet getAcElementList(string acmastID, string elementID, string elementFilterString)
		{
			return this.getAcElementList(acmastID, elementID, elementFilterString, null);
		}

		public DataSet getAcElementList(string acmastID, string elementID, string elementFilterString, string orderstring)
		{
			// IsExclude is computed for each row by the database function named
			// Common.Settings.dbFuncPfix plus getIsElementexclude, given the escaped account ID
			// and that row's ElementID.
			string strSql = " SELECT ElementID,ElementType,ElementOrd, ElementName ,"
                   +  Common.Settings.dbFuncPfix +  "getIsElementexclude('" + sqlEscape(acmastID) + "',ElementID) AS IsExclude " 
				+ " FROM Element " + Common.Settings.dbNoLockString  + " WHERE " + elementFilterString
				+ " AND R = 0 AND T = 0 ";

			// Filter. 
			if (elementID != null)
			{ 
				// A null elementID leaves the list unfiltered by ID; an empty string still adds
				// ElementID = '' and matches only rows with that value.
				strSql = strSql + " AND ElementID ='" + sqlEscape(elementID) + "'" ;
			}
			// Order String.		
			if (orderstring == null || orderstring == String.Empty)
			{
				orderstring = "ElementOrd DESC";
			}	
			
			// The order clause goes last, after any ElementID filter, because ORDER BY must follow
			// every WHERE condition.
			strSql = strSql + " Order by " + orderstring;

			DataBase dataBase = new DataBase();
			DataSet ds;
			using (IDbConnection conn = dataBase.GetConnection())
			{
				ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
			}
			return ds;
		}
		#endregion 

		#region Method getElementAccount

		public string getElementAccount(string acmastID, string elementID)
		{
			// The base query has no account condition yet; each attempt below appends a different
			// one, so the same text is reused for all three lookups.
			string sqlCmd = "SELECT VoAcmastID FROM ElementAc " + Common.Settings.dbNoLockString  + " WHERE R = 0 AND T = 0 AND " + " ElementID ='" + sqlEscape(elementID) + "'";
			DataBase dataBase = new DataBase();
			object objElementAc;
			using (IDbConnection conn = dataBase.GetConnection())
			{
				objElementAc = dataBase.ExecuteScalar(conn, CommandType.Text, 
					sqlCmd + " AND AcMastID ='" + sqlEscape(acmastID) + "'");

				//--**if match not found then match acActId

				if (objElementAc == null)
				{
					// Fallback example: account A1 has no direct row, so A1's AcActId is looked up
					// and tried; if that is empty or also misses, A1's AcSuperID is looked up and
					// tried.
					AccountDB accountDb = new AccountDB();

					//--get acActId ol supplied acMastID
					string acActId = accountDb.getAcActIdByID(acmastID);
				
					if (acActId != null && acActId != string.Empty)
					{
						objElementAc = dataBase.ExecuteScalar(conn, CommandType.Text, 
							sqlCmd + " AND AcActId ='" + sqlEscape(acActId) + "'");
					}

					//--**if match not found then match acSuperId********
					if (objElementAc == null)
					{
						string acSuperId = accountDb.getAcSuperIDByID(acmastID);
					
						if (acSuperId != null && acSuperId != string.Empty)
						{
							objElementAc = dataBase.ExecuteScalar(conn, CommandType.Text, 
								sqlCmd + " AND AcSuperID ='" + sqlEscape(acSuperId) + "'");
						}
					}
				}		
			}
			// If all attempts miss, the result is an empty string.
			return (objElementAc == null) ? string.Empty : objElementAc.ToString(); 
		}
		#endregion 

		#region Method getAcElementListByVoAcmastID

		public DataSet getAcElementListByVoAcmastID(string acmastID)
		{
			string strSql = "SELECT Element.ElementID, Element.ElementName FROM Element " + Common.Settings.dbNoLockString  
									+ " INNER JOIN ElementAc " + Common.Settings.dbNoLockString  + " ON Element.ElementID = ElementAc.ElementID "
									+ " WHERE Element.R = 0 AND Element.T = 0 AND ElementAc.R = 0 AND ElementAc.T = 0";

			DataBase dataBase = new DataBase();
			DataSet ds;
			using (IDbConnection conn = dataBase.GetConnection())
			{
				ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSql + " AND ElementAc.VoAcMastID ='" + sqlEscape(acmastID) + "'");
				if (ds.Tables[0].Rows.Count == 0)
				{
					//now check for cash .
					if (ds.Tables[0].Rows.Count == 0)
					{
						// With no element linked to the account, the fixed ElementID '#OTHER-CH'
						// is queried instead, and that result is returned even if it is also
						// empty.
						strSql = "SELECT ElementID, ElementName FROM Element WHERE R = 0 AND T = 0  "
									+ "AND ElementID = '#OTHER-CH'";
						ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
					}
				}
			}
			return ds;
		}
		#endregion
		#region Method getElementType

		public string getElementType(string elementID)
		{
			string strSql = "SELECT ElementType FROM Element " + Common.Settings.dbNoLockString  + " WHERE ElementID = '" + sqlEscape(elementID) + "' AND R = 0 AND T = 0";
			DataBase dataBase = new DataBase();
			object objElementType;
			using (IDbConnection conn = dataBase.GetConnection())
			{
				objElementType = dataBase.ExecuteScalar(conn, CommandType.Text, strSql);
			}
			return (objElementType == null) ? string.Empty : objElementType.ToString();
		}
		#endregion

		#region Method getElementOrd

		public int getElementOrd(string elementID)
		{
			string strSql = "SELECT ElementOrd FROM Element " + Common.Settings.dbNoLockString  + " WHERE ElementID = '" + sqlEscape(elementID) + "' AND R = 0 AND T = 0";
			DataBase dataBase = new DataBase();
			object objOrder;
			using (IDbConnection conn = dataBase.GetConnection())
			{
				objOrder = dataBase.ExecuteScalar(conn, CommandType.Text, strSql);
			}
			// A missing row gives 0; a DBNull ElementOrd would reach int.Parse as an empty string
			// and throw FormatException.
			return (objOrder == null) ? 0 : int.Parse(objOrder.ToString());
		}
		#endregion

		#region Method sqlEscape
		private static string sqlEscape(string value)
		{
			return (value == null) ? null : value.Replace("'", "''");
		}
		#endregion
	}
}

/*
 * Looks up records by a typed number or name, trying the number column first and the name column
 * only when the first query returns no rows. Both search methods take a caller-built SELECT and
 * append their own conditions. getIdAndNameByNoOrName matches exactly and adds a WHERE.
 * getListByOrgNoOrName matches by prefix, assumes a WHERE is already present, and reports through
 * an out parameter which column matched. getOrgNoByID runs the given command unchanged.
 */
using System;
using System.Data;

using Common;

namespace DataAccess
{
    public class SubOrgNoHelperDB
    {

        /// <summary>
        /// The text is cleaned by Utility.CleanString and then compared exactly, first with
        /// noFieldName and then with nameFieldName. paraCondiString is ANDed into both queries.
        /// commandString must not contain its own WHERE, since one is appended.
        /// </summary>
        public System.Data.DataSet getIdAndNameByNoOrName(string strTypedText, string commandString, string noFieldName, string nameFieldName,string paraCondiString)
        {
            strTypedText = Utility.CleanString(strTypedText);
            DataBase db = new DataBase();
            DataSet ds;

            using (System.Data.IDbConnection cn = db.GetConnection())
            {
                if (string.IsNullOrEmpty(paraCondiString))
                {
                    // 1=1 keeps the trailing AND valid when the caller gives no extra condition.
                    paraCondiString = "1=1";
                }
                
                var tmpString = noFieldName + "='" + strTypedText + "' AND "+paraCondiString+"";
                ds = db.ExecuteDataset(cn, CommandType.Text, commandString + " WHERE " + tmpString);
                if (ds.Tables[0].Rows.Count == 0)
                {

                    tmpString = nameFieldName + "='" + strTypedText + "' AND "+paraCondiString+"";
                    ds = db.ExecuteDataset(cn, CommandType.Text, commandString + " WHERE " + tmpString);

                }

            }

            return ds;
        }

        public DataSet getOrgNoByID(string commandString)
        {
            DataBase db = new DataBase();
            using (System.Data.IDbConnection cn = db.GetConnection())
            {
                return db.ExecuteDataset(cn, CommandType.Text, commandString);
            }
        }

        /// <summary>
        /// Three-step fallback. Example: typing "10" first runs commandString AND noField like
        /// '10%'. If that is empty, the name field is tried the same way. If that is also empty, or
        /// the text was empty, the unfiltered commandString runs and noOrName is set to empty.
        /// commandString must already contain a WHERE clause for the appended AND to be valid.
        /// </summary>
        public DataSet getListByOrgNoOrName(string typedString, string commandString, string nofieldname, string namefieldname, out string noOrName)
        {
            DataBase db = new DataBase();
            noOrName = String.Empty;
            DataSet ds = new DataSet();


          

            using(System.Data.IDbConnection cn = db.GetConnection())
            {
                // A null typedString passes this check and is turned into empty text, so the
                // prefix pattern becomes '%' and matches every non-null value.
                if (typedString != String.Empty)
                {
                    string safeTypedString = (typedString ?? String.Empty).Replace("'", "''");
                    noOrName = nofieldname;
                    ds = db.ExecuteDataset(cn, CommandType.Text, commandString + " AND " + nofieldname + " like '" + safeTypedString + "%'");
                    if (ds.Tables[0].Rows.Count == 0)
                    {
                        ds = db.ExecuteDataset(cn, CommandType.Text, commandString + " AND " + namefieldname + " like '" + safeTypedString + "%'");
                        noOrName = namefieldname;
                    }

                }

                // ds here holds whichever query ran last, so for non-empty text this fires only
                // when both prefix searches found nothing.
                if (typedString == String.Empty || (ds.Tables[0].Rows.Count == 0))
                {
                    ds = db.ExecuteDataset(cn, CommandType.Text, commandString);
                    noOrName = string.Empty;
                }
            }


            return ds;


        }

    }
}

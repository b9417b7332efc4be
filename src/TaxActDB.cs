/*
 * Saves and queries TaxAct records. post prepares the DataSet, records the change with TrackUpdate
 * and copies the act's Name into the log row's description. It then writes the TaxAct table and
 * calls UpdateDataForHO, all on one transaction that is committed at the end. The read methods
 * build SELECTs over TaxAct with filters that differ per method, and two of them accept
 * caller-supplied conditions.
 */
using System;
using System.Data;
using Common;

namespace DataAccess
{
    public class TaxActDB
    {
        public Boolean post(TaxActDS taxActDS, EntryEnum entry)
        {
            DataBase db = new DataBase();
            IDbTransaction transaction = null;

            try
            {
                db.prepareDsForUpdation(taxActDS, TaxActDS.TaxAct_TABLE, entry);
                using (IDbConnection cn = db.GetConnection())
                {
                    transaction = cn.BeginTransaction(IsolationLevel.ReadCommitted);
                    db.TrackUpdate(taxActDS, entry, transaction, TaxActDS.TaxAct_TABLE, TaxActDS.TaxActId_FLD);
                    // The LogMast table must already hold a row. The name is copied after
                    // TrackUpdate has run and before UpdateDataset writes the data.
                    taxActDS.Tables[TaxActDS.LogMast_TABLE].Rows[0]["LogDesc"] = taxActDS.Tables[TaxActDS.TaxAct_TABLE].Rows[0]["Name"];
                    db.UpdateDataset(taxActDS, entry, transaction, TaxActDS.TaxAct_TABLE, TaxActDS.TaxActId_FLD);
                    db.UpdateDataForHO(taxActDS, entry, transaction, TaxActDS.TaxAct_TABLE, TaxActDS.TaxActId_FLD);
                    transaction.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (transaction != null)
                    transaction.Dispose();
            }
        }

        public void fillByID(TaxActDS taxActDS, string taxActID)
        {
            DataBase db = new DataBase();
            using (IDbConnection cn = db.GetConnection())
            {
                db.FillDatasetByID(taxActDS, cn, TaxActDS.TaxActId_FLD, taxActID);
            }
        }

        public System.Data.DataSet getEntityProperty(string taxActID)
        {
            String strSQL = @" SELECT TaxAct.* " +
                            " FROM TaxAct " + Settings.dbNoLockString +
                           " WHERE TaxAct.R = 0";
            // An empty id drops the id filter and returns every TaxAct row with R = 0. A null id
            // is not equal to empty, so it adds a filter on an empty id.
            if (taxActID != string.Empty)
            {
                strSQL = strSQL + " AND TaxAct.TaxActID = '" + (taxActID ?? string.Empty).Replace("'", "''") + "'";
            }

            DataBase db = new DataBase();
            using (IDbConnection cn = db.GetConnection())
            {
                return db.ExecuteDataset(cn, CommandType.Text, strSQL);
            }
        }

        /// <summary>
        /// A non-empty filtercondistring is ANDed in verbatim, so it must be valid SQL against
        /// TaxAct.
        /// </summary>
        public System.Data.DataSet getTaxAcActList(string filtercondistring)
        {
            DataBase db = new DataBase();
            String strSQL = "SELECT TaxActID,TaxCode,Name,T FROM  TaxAct " + Settings.dbNoLockString + " WHERE  T = 0 AND R = 0 ";
            if (!string.IsNullOrEmpty(filtercondistring))
            {
                strSQL = strSQL + " AND " + filtercondistring;
            }

            strSQL += " ORDER BY TaxAct.name";
            using (IDbConnection cn = db.GetConnection())
            {
                return db.ExecuteDataset(cn, CommandType.Text, strSQL);
            }
        }

        /// <summary>
        /// Unlike getTaxAcActList, this includes rows with any T value and also returns Remarks.
        /// </summary>
        public System.Data.DataSet getTaxAcActListByCondi(string filtercondistring)
        {
            DataBase db = new DataBase();
            String strSQL = "SELECT TaxActId, TaxCode, Name, T, Remarks FROM  TaxAct " + Settings.dbNoLockString + " WHERE  R = 0 ";

            if (!string.IsNullOrEmpty(filtercondistring))
            {
                strSQL = strSQL + " AND " + filtercondistring;
            }

            strSQL += " ORDER BY TaxAct.Name";
            using (IDbConnection cn = db.GetConnection())
            {
                return db.ExecuteDataset(cn, CommandType.Text, strSQL);
            }
        }

        /// <summary>
        /// Returns only acts whose GS column is 'G', with every column, ordered by name.
        /// </summary>
        public System.Data.DataSet getHSNCodeList()
        {
            string strSQL = @" SELECT TaxAct.* " +
                            " FROM TaxAct " + Settings.dbNoLockString +
                           " WHERE TaxAct.R = 0 and TaxAct.GS='G'" + " " +
                           " ORDER BY TaxAct.name";

            DataBase db = new DataBase();
            using (IDbConnection cn = db.GetConnection())
            {
                return db.ExecuteDataset(cn, CommandType.Text, strSQL);
            }
        }
        /// <summary>
        /// Returns an empty string instead of null when no row with R and T 0 has this id.
        /// </summary>
        public string getTaxCodeByTaxActId(string strTaxActId)
        {
            string strSQL = " SELECT TaxCode FROM TaxAct " + Settings.dbNoLockString +
                            " WHERE R=0 AND T=0 AND TaxActID ='" + (strTaxActId ?? string.Empty).Replace("'", "''") + "'";

            DataBase db = new DataBase();
            using (IDbConnection cn = db.GetConnection())
            {
                object scalarObj = db.ExecuteScalar(cn, CommandType.Text, strSQL);
                return scalarObj == null ? string.Empty : scalarObj.ToString();
            }
        }


        public System.Data.DataSet getTaxAcAct()
        {
            DataBase db = new DataBase();
            string strSQL = " SELECT TaxActID,Name,TaxCode FROM  TaxAct " + Settings.dbNoLockString + " WHERE  T = 0 AND R = 0 ORDER BY TaxAct.name";

            using (IDbConnection cn = db.GetConnection())
            {
                return db.ExecuteDataset(cn, CommandType.Text, strSQL);
            }
        }

        /// <summary>
        /// Unlike the other lookups, this one has no R or T filter, so any TaxAct row with the id
        /// is read; no match gives an empty string.
        /// </summary>
        public string getTaxActName(string taxactid)
        {
            string strSQL = "select name from TaxAct " + Settings.dbNoLockString + " where TaxActID ='" + (taxactid ?? string.Empty).Replace("'", "''") + "'";

            DataBase db = new DataBase();
            using (IDbConnection cn = db.GetConnection())
            {
                object scalarObj = db.ExecuteScalar(cn, CommandType.Text, strSQL);
                return scalarObj == null ? string.Empty : scalarObj.ToString();
            }
        }
    }
}

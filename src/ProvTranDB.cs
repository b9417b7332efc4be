/*
 * Writes and reads provision transactions. post and postEntryMode pick the target table from
 * VcTypeId in the first ProvTrMast row: BillMast when it is "#403", ProvTrMast otherwise. They
 * prepare the dataset, then run numbering and dataset updates against one ReadCommitted
 * transaction on a single connection, committing only after every step succeeds. Any failure
 * inside the try surfaces as a DALException that carries the dataset. The read methods build SQL
 * text, quote-doubling single values through sqlValue and appending caller condition strings as
 * they stand, and return ExecuteDataset results from a connection that its using block disposes.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Common;

namespace DataAccess
{
	/// <summary>
	/// Provides database connectivity and data manipulation for ProvTranDB.
	/// </summary>
	public class ProvTranDB
	{
	
    
		public	bool	post(ProvTrDS provTrDS,EntryEnum entry)
		{

		   // This runs before the try, so a ProvTrMast table with no rows throws directly instead
		   // of being wrapped in DALException.
		   string vcTypeId = provTrDS.Tables["ProvTrMast"].Rows[0]["VcTypeId"].ToString();	   
			
		    
                // Every later DataBase call receives this table and key column; both switch
                // together, so the key always belongs to the chosen table.
                string	tableName="ProvTrMast";
                string	tableField="ProvTrMastId";
                if (vcTypeId == "#403")
                {
                    tableName = "BillMast";
                    tableField = "BillMastId";
                }

                try
                {
                    DataBase dataBase=new DataBase();
                    NomastDB	 nomastDB=new NomastDB();

                    // The dataset is prepared before any connection is opened, using the same
                    // table name that the update calls receive.
                    dataBase.prepareDsForUpdation(provTrDS,tableName,entry);

                    using(IDbConnection	connection = dataBase.GetConnection())
                    {
                        // Tracking, numbering, validation and both updates all receive this one
                        // transaction object, so they commit together or not at all.
                        IDbTransaction transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);
                        dataBase.TrackUpdate(provTrDS, entry, transaction, tableName, tableField);
                        // This is the first row of the chosen table, read after TrackUpdate and
                        // then used for numbering and the duplicate check.
                        DataRow row = provTrDS.Tables[tableName].Rows[0];

                        // A new number is requested only when adding; edits skip this call and go
                        // straight to the duplicate check.
                        if(entry==EntryEnum.Add)
                        { 
                            nomastDB.createNewTransactionNumber(row, "BillNO","Dt", transaction, dataBase);
                        }
				
						// The duplicate check runs for every entry mode; a false result throws,
						// the catch below wraps it, and Commit is never reached.
						if(!nomastDB.validateDuplicateTransactionManualNumber(row,provTrDS.Tables[tableName],"BillNo","Dt", transaction,dataBase))
							throw new Exception("Duplicate Number");
						
                        // This is the main write, followed by UpdateDataForHO; both must finish
                        // before Commit.
                        dataBase.UpdateDataset(provTrDS, entry, transaction, tableName, tableField);
						dataBase.UpdateDataForHO(provTrDS, entry, transaction, tableName, tableField);
						 transaction.Commit();
							return true;
                 
                    }
                }
                catch(Exception e)
                {
                    // Every failure, including the duplicate-number one, is rethrown with the
                    // original exception as inner exception and provTrDS attached.
                    throw new DALException("Updataion failure",e,provTrDS);
                }
			
		}
        /// <summary>
        /// Works like post, with these differences: it first calls Utility.fillEntryModeFlag with
        /// billTypeSecurity, it requests a new number whatever the entry mode (date column "dt"),
        /// it has no TrackUpdate or duplicate check, and it uses the UpdateDataset overload without
        /// table name and key.
        /// </summary>
        public bool postEntryMode(ProvTrDS provTrDS, EntryEnum entry, int billTypeSecurity)
        {
            // Declared outside the try so the finally block can dispose it; it stays null if
            // anything fails before BeginTransaction.
            IDbTransaction transaction = null;
            string vcTypeId = provTrDS.Tables["ProvTrMast"].Rows[0]["VcTypeId"].ToString();

            string tableName = "ProvTrMast";
            string tableField = "ProvTrMastId";

            if (vcTypeId == "#403")
            {
                tableName = "BillMast";
                tableField = "BillMastId";
            }

            try
            {
                // This call is inside the try, so its failures are also wrapped in DALException.
                Utility.fillEntryModeFlag(provTrDS, billTypeSecurity);

                DataBase dataBase = new DataBase();
                 dataBase.prepareDsForUpdation(provTrDS, tableName, entry);

                using (IDbConnection connection = dataBase.GetConnection())
                {
                    transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);
                    NomastDB nomastDB = new NomastDB();
                    // Not gated on entry, so edits also request a number.
                    nomastDB.createNewTransactionNumber(provTrDS.Tables[tableName].Rows[0], "BillNO", "dt", transaction, dataBase);
                    dataBase.UpdateDataset(provTrDS, entry, transaction);
                    dataBase.UpdateDataForHO(provTrDS, entry, transaction, tableName, tableField);
                    transaction.Commit();
                    return true;
                }
            }
            catch (Exception e)
            {
                throw new DALException("Updataion failure", e, provTrDS);
            }
            finally
            {
                if (transaction != null)
                    transaction.Dispose();
            }
        }
    
		/// <summary>
		/// Loads the dataset for one ProvTrMastId value, matched against the ProvTrMastId key
		/// column.
		/// </summary>
		public void fillByID(ProvTrDS provTrDS, string ProvTrMastId)
		{
			DataBase dataBase=new DataBase();

			using(IDbConnection cn = dataBase.GetConnection())
			{

				dataBase.FillDatasetByID(provTrDS,cn,"ProvTrMastId",ProvTrMastId);
			}
		}

		/// <summary>
		/// Same as above, but the caller names the key column: the value passed as ProvTrMastId is
		/// matched against strFactTableField.
		/// </summary>
		public void fillByID(ProvTrDS provTrDS, string ProvTrMastId,string strFactTableField)
		{
			DataBase dataBase=new DataBase();

			using(IDbConnection cn = dataBase.GetConnection())
			{

				dataBase.FillDatasetByID(provTrDS,cn,strFactTableField,ProvTrMastId);
			}
		}
		public System.Data.DataSet getentityproperty(string displayId)
		{
			
			DataBase dataBase=new DataBase();
			// Only rows with R = 0 match; an empty result table means no such BillMastID.
			string strSql="SELECT ProvTrMast.VcTypeId from ProvTrMast WHERE ProvTrMast.R = 0 and ProvTrMast.BillMastID='"+ sqlValue(displayId) +"'";
								 
		
			using(IDbConnection cn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(cn,CommandType.Text,strSql);
			}

		}

        /// <summary>
        /// When strEntityId is "#401", this lists ProvTrMast rows with T = 0, newest FromDt first;
        /// any other value lists BillMast rows joined to Narration, newest Dt first. dCondi is
        /// inserted as SQL text between AND and ORDER BY, so it must be a valid condition on the
        /// tables of the chosen branch.
        /// </summary>
        public System.Data.DataSet getByCondi(string dCondi, string strEntityId)
        {
            string stringSql;
			
            DataBase dataBase=new DataBase();
            if(strEntityId == "#401")
            {
                stringSql=@"SELECT ProvTrMast.ProvTrMastId, ProvTrMast.FromDt,ProvTrMast.ToDt  FROM ProvTrMast  " + Settings.dbNoLockString + @" WHERE ProvTrMast.R = 0 AND ProvTrMast.T = 0 AND "+ dCondi +" ORDER BY ProvTrMast.FromDt DESC ";
            }
            else
            {
                stringSql = @"SELECT BillMast.BillMastId, BillMast.Dt, Narration.Narration FROM BillMast  " + Settings.dbNoLockString + @" inner join Narration on BillMast.BillMastId = Narration.BillMastId WHERE BillMast.R = 0 AND " + dCondi + " ORDER BY BillMast.Dt DESC ";
            }


            using(IDbConnection cn = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cn,CommandType.Text, stringSql);
            }
        }

        /// <summary>
        /// Returns detail rows of masters with R = 0 and T = 0. dCondi is appended last and there
        /// is no ORDER BY, so row order is whatever the server returns.
        /// </summary>
        public System.Data.DataSet getByCondi(string dCondi)
        {
            string stringSql;
            DataBase dataBase=new DataBase();

            stringSql= @"SELECT ProvTrDet.* FROM ProvTrDet " + Settings.dbNoLockString + @" inner join  ProvTrMast on ProvTrMast.ProvTrMastId=ProvTrDet.ProvTrMastId  WHERE ProvTrMast.R = 0 AND ProvTrMast.T = 0 AND ProvTrDet.R = 0 AND " + dCondi ;
            using(IDbConnection cn = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cn,CommandType.Text, stringSql);
            }

        }

        /// <summary>
        /// Uses the same master filter as the "#401" branch of getByCondi, but adds TNo and has no
        /// ordering and no Settings.dbNoLockString.
        /// </summary>
        public System.Data.DataSet getProvisionMastList(string condi)
        {
            DataBase dataBase=new DataBase();
            string strselect= "SELECT ProvTrMast.ProvTrMastId, ProvTrMast.FromDt, ProvTrMast.ToDt, ProvTrMast.TNo FROM ProvTrMast  WHERE ProvTrMast.T = 0 and ProvTrMast.R = 0 and "+ condi; 

            using(IDbConnection cn = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cn,CommandType.Text, strselect);
            }
        }

        public System.Data.DataSet getSubNoValuelistByProvTrMastId(string provTrMastID)
        {
            DataBase	 dataBase =  new DataBase();
            // A UNION ALL of two selects over the same ProvTrDet rows. The first joins AcMast on
            // the balance-sheet sub id and the second on the income/expense sub id, so one detail
            // row can give two result rows, and duplicates are kept. In each half, AcMastId and
            // AcHeadId carry the same master id.
            string strSelect=" SELECT  AcMast.Account, AcMast.Name, ProvTrDet.BalsheetAcMastID as AcMastId, ProvTrDet.BalsheetAcMastID as AcHeadId,  ProvTrDet.BalsheetAcSubID as AcSubId FROM AcMast  INNER JOIN ProvTrDet ON AcMast.AcMastId = ProvTrDet.BalsheetAcSubID WHERE Acmast.R = 0 and (ProvTrDet.R = 0 )  and ProvTrDet.ProvTrMastId = '"+sqlValue(provTrMastID)+"'" 
                                 +"  union all  SELECT  AcMast.Account, AcMast.Name, ProvTrDet.IncomeExpAcMastID as AcMastId, ProvTrDet.IncomeExpAcMastID as AcHeadId,  ProvTrDet.IncomeExpAcSubID as AcSubId FROM AcMast  INNER JOIN ProvTrDet ON AcMast.AcMastId = ProvTrDet.IncomeExpAcSubID WHERE Acmast.R = 0 and (ProvTrDet.R = 0 )  and ProvTrDet.ProvTrMastId = '"+sqlValue(provTrMastID)+"'";

            using(IDbConnection	connection = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(connection,CommandType.Text, strSelect);
            }
        }


        /// <summary>
        /// Returns the voucher lines of one bill with account, sub-account and narration details.
        /// Voucher rows must have R = 0, T equal to 0, -1 or -2, and an AcmastID other than '#IS'.
        /// Account and Narration are inner joins, so lines without them are dropped. AcSub and
        /// AcSubK are outer joins, so lines without a sub-account or a 'KN' name still appear, with
        /// nulls.
        /// </summary>
        public DataSet getProvisionPrintData(string strBillMastID, string orderString)
        {
            DataBase dataBase=new DataBase();
            string stringSql=	" SELECT Billmast.BillmastId, Billmast.Dt, Billmast.Tm, Billmast.BillNo, Voucher.AcmastId,Voucher.AcHeadId,Voucher.AcSubId, voucher.Dr, voucher.Cr, "+
                " voucher.remark, voucher.CqLeafNo, AcSub.Account AS CtrlAccount, AcSub.Name, AcSub.AcPfix AS CtrlAcPfix, AcSub.AcParentName AS CtrlAcParentName, " +
                " AcSub.Prelation,AcSub.Pname,AcSub.DoorNo,AcSub.Add1,AcSub.Add2, AcSub.Add3, AcSub.PinCode, AcSub.post ,AcSub.EccNo,AcSub.ShortAc, AcSub.MemberNo, "+
                " AcSub.MemHdPfix,AcSub.MemShortAc, AcSub.Partymastid, AcSub.PartyNo,AcSub.AcSuperId, Narration.Narration,AcSubK.NameK, " +
                " Account.Account,Account.Accountk,Account.Pfix, AcSub.Account AS CtrlAccount FROM Billmast " +
                "  INNER JOIN  voucher  WITH (NOLOCK)"+
                " ON Billmast.BillmastId = voucher.BillMastId " +
                " LEFT OUTER JOIN  AcSub  WITH (NOLOCK)"+
                " ON voucher.AcSubId = AcSub.AcMastId " +
                "  INNER JOIN  Account  WITH (NOLOCK)"+
                " ON voucher.AcmastId = Account.AcMastId " +
                " INNER JOIN  Narration  WITH (NOLOCK)"+
                " ON Billmast.billmastid = Narration.Billmastid"+
                " LEFT OUTER JOIN  AcSubK  WITH (NOLOCK)"+
                " ON AcSub.AcmastId = AcSubK.AcmastId  AND AcSubK.Lang ='KN'"+
                " AND  (AcSubK.PartyLang IS NULL OR AcSubK.PartyLang ='KN') "+
                " WHERE Voucher.R = 0 AND (VOUCHER.T = 0 OR VOUCHER.T = -1 OR VOUCHER.T = -2) AND"+
                " Voucher.AcmastID NOT IN('#IS') AND Billmast.BillmastId ='"+sqlValue(strBillMastID)+"'";
            using(IDbConnection cn = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cn,CommandType.Text, stringSql);
            }
        }

        /// <summary>
        /// Doubles each single quote so the value fits inside a quoted SQL literal; for example,
        /// O'Neil becomes O''Neil. Null stays null and concatenates as nothing, giving ''.
        /// </summary>
        private static string sqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

	}

}

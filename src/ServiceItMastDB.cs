/*
 * Saves and queries service items held in ItMast, and answers name, type, rate and account lookups
 * for items and their ItRefMast references. post opens one ReadCommitted transaction and, inside
 * it, numbers a new item, rejects a name already used by another live type-2 item, and tracks the
 * change. It then copies the item name into the log row, writes the data set and, for a
 * head-office location, writes the head-office copy before committing. The numbering and the
 * duplicate check receive post's transaction and DataBase so their reads and writes run on it. The
 * other methods are standalone lookups, each opening a connection, most doubling quotes with
 * escapeSql and many inserting Settings.dbNoLockString after a table name.
 */
using System;
using System.Data;
using Common;
using Common.Model;
using SmUtils;
namespace DataAccess
{
	/// <summary>
	/// Summary description for ServiceItMastDB.
	/// </summary>
	public class ServiceItMastDB
	{
		/// <summary>
		/// strLocID only decides whether the head-office write runs and is not written into the
		/// data. The method returns true after the commit, and the finally block disposes the
		/// transaction whether the commit happened or an exception left the block.
		/// </summary>
		public bool post(Common.ServiceItMastDS serviceItMastDS, Common.EntryEnum entry,string strLocID)
		{
            bool isHOEntry = false;
			DataBase database = new DataBase();
			System.Data.IDbTransaction transaction = null;
			try
			{	
				
				// Preparation runs before the connection and transaction exist.
				database.prepareDsForUpdation(serviceItMastDS , "ItMast" , entry);
				using(System.Data.IDbConnection connection = database.GetConnection())
				{
					// transaction is declared outside the try so the finally block can dispose it.
					transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);
				    if(entry == EntryEnum.New)
				    {
				        NomastDB nomastDB = new NomastDB() ;
				        // For a new item, replanceNewNo may overwrite CitCode and ItMastId with a
				        // generated code before the duplicate check and the writes below read the
				        // row.
				        Common.Model.Number number = replanceNewNo(serviceItMastDS , transaction , database) ;	
				    }
					
				    // A false result aborts the save with the message DUPLICATE ITEM NAME before
				    // anything is written, because TrackUpdate and UpdateDataset come after it.
				    if(!tranValidate(serviceItMastDS , entry , transaction , database))
				    {
				        throw new Exception("DUPLICATE ITEM NAME");
				    }
					
				    database.TrackUpdate(serviceItMastDS, entry , transaction, "ItMast", "ItMastId");
                    (serviceItMastDS).Tables["LogMast"].Rows[0]["LogDesc"] = (serviceItMastDS).Tables["ItMast"].Rows[0]["ItName"];
				    database.UpdateDataset(serviceItMastDS, entry , transaction, "ItMast", "ItMastId");
                    LocDB locDB = new LocDB();
                    CompanyDB companyDB = new CompanyDB();

                    // The head-office check uses the strLocID argument, not the LOCID stored in
                    // the row. For other locations UpdateDataForHO is skipped, unlike the report
                    // classes where it always runs.
                    isHOEntry = locDB.isHeadOffice(strLocID);

                    if (isHOEntry)
                    {
                        database.UpdateDataForHO(serviceItMastDS, entry, transaction, "ItMast", "ItMastId");
                    }
				    transaction.Commit();
				    return true;
				}
			}
			catch(Exception exc)
			{
				throw exc;
			}
			finally
			{
				if (transaction != null)
				{
					transaction.Dispose();
				}
			}
		}

		#region fillByID 
        /// <summary>
        /// 根据唯一标识得到相应的serviceItMastDS
        /// </summary>
        /// <param name="serviceItMastDS"></param>
        /// <param name="itMastId"></param>
		public void fillByID(Common.ServiceItMastDS serviceItMastDS , string itMastId)
		{
            // Fills the data set in place with the rows whose ItMastId key matches itMastId.
            DataBase database = new DataBase();
			using(System.Data.IDbConnection connection = database.GetConnection())
			{
                database.FillDatasetByID(serviceItMastDS, connection, "ItMastId", itMastId);
			}
		}
		#endregion fillByID 
        #region TranValidate
        /// <summary>
        /// Looks up the first ItMast row's ItName among live type-2 items on the open transaction.
        /// With no match the check passes. A match fails a New entry, and fails any other entry
        /// unless the match is the row's own ItMastId. Example: renaming item A to a name held by
        /// item B returns false, while saving A under its own unchanged name returns true.
        /// </summary>
        private bool tranValidate(ServiceItMastDS serviceItMastDS , EntryEnum entry , System.Data.IDbTransaction tran, DataBase dataBase)
        {
            bool result = true;
            DataRow dr = serviceItMastDS.Tables["ItMast"].Rows[0];
            string itMasterID = getItMastIdTran(dr["ItName"].ToString(), tran, dataBase);
            if(!string.IsNullOrEmpty(itMasterID))
            {
                if(entry  == EntryEnum.New)
                {
                    result = false;
                }else
                {
                    if(!itMasterID.Equals(dr["ItMastId"].ToString()))
                    {
                        result = false ;
                    }
                }
            }
            return result ;
        }
        #endregion
        #region getItMastIdTran
        /// <summary>
        /// 根据商品名称获得该商品的唯一标识itMastId
        /// </summary>
        /// <param name="itname"></param>
        /// <returns></returns>
        private string getItMastIdTran(string itname, System.Data.IDbTransaction tran, DataBase dataBase)
        {
            // Runs on the caller's transaction instead of a new connection, and passes the name
            // through Utility.CleanString rather than escapeSql. A null or DBNull result becomes
            // an empty string, which tranValidate reads as no match.
            string cmdText = "SELECT ItMastId FROM ItMast" +
                             " WHERE ItName ='" + Utility.CleanString(itname) + "' AND TYPE = 2 AND R = 0 AND T = 0";
            object result = dataBase.ExecuteScalar(tran, CommandType.Text, cmdText);
            if (result == null || result == DBNull.Value)
            {
                return string.Empty;
            }
            return result.ToString();
        }
        #endregion
        #region getServiceItemList
        /// <summary>
        ///  取得服务商品列表
        /// </summary>
        /// <param name="filterCondiString"></param>
        /// <returns></returns>
        public System.Data.DataSet getServiceItemList(string filterCondiString)
        {
            // filterCondiString is appended after "ItMast.R = 0 AND" as raw SQL and must be a
            // complete condition. The left outer join keeps items without a matching tax group,
            // whose TaxGroup comes back null. Rows are ordered by TNO, highest first.
            string strSql = "SELECT ItMast.ItMastID,ItMast.CitCode,ItMast.ItName,ItVatGrp.Name as TaxGroup,ItMast.UN,ItMast.Locid,ItMast.Edt,ItMast.T" +
                      " FROM ItMast "+ Common.Settings.dbNoLockString +" left outer "+
                      " join ItVatGrp on ItMast.ItVatGrpId = ItVatGrp.ItVatGrpId " +
                      " WHERE ItMast.R = 0 AND " + filterCondiString + " ORDER BY ItMast.TNO DESC";
            DataBase database = new DataBase();
            System.Data.DataSet ds ;
            using(System.Data.IDbConnection connection = database.GetConnection())
            {
                ds = database.ExecuteDataset(connection , CommandType.Text , strSql);
            }
            return ds;
        }

        #endregion getServiceItemList
        #region getEntityProperty 

        /// <summary>
        /// 根据唯一标识得到当前记录信息
        /// </summary>
        /// <param name="itMastID"></param>
        /// <returns></returns>
        public System.Data.DataSet getEntityProperty(string itMastID)
        {
            // Returns every ItMast column for the id. Only R is filtered here, so unlike
            // getItVatGrpId the T column is not checked.
            string strSql = "SELECT ItMast.* FROM ItMast " + Common.Settings.dbNoLockString +" WHERE ItMast.R = 0  AND ItMast.ItMastId = '" + escapeSql(itMastID) + "'";
            DataBase database = new DataBase();
            System.Data.DataSet ds ;
            using(System.Data.IDbConnection connection = database.GetConnection())
            {
                ds = database.ExecuteDataset(connection , CommandType.Text , strSql);
            }
            return ds ;
        }

        /// <summary>
        /// 根据ItMastId得到ItAll相应数据
        /// </summary>
        /// <param name="itmastID"></param>
        /// <returns></returns>
        public System.Data.DataSet getByItMastID(string itmastID)
        {
            // Returns all ItAll rows for the item, with no R or T filter.
            string strSql = "SELECT ItAll.* FROM ItAll " + Common.Settings.dbNoLockString + " WHERE ItMastId = '" + escapeSql(itmastID) + "'";
            DataBase database = new DataBase();
            System.Data.DataSet ds;
            using(System.Data.IDbConnection connection = database.GetConnection())
            {
                ds = database.ExecuteDataset(connection , CommandType.Text , strSql);
            }
            return ds;
        }
        #endregion getEntityProperty 
        #region getItVatGrpId

        /// <summary>
        /// 根据商品ID得到该商品相应的税务组id
        /// </summary>
        /// <param name="itMastID"></param>
        /// <returns></returns>
        public string getItVatGrpId(string itMastID)
        {
            // A null scalar gives an empty string. A DBNull value also ends up empty, because
            // DBNull.ToString returns an empty string.
            string cmdText = "SELECT ItVatGrpId FROM ItMast WHERE R = 0 AND T = 0 AND ItMastId ='" + escapeSql(itMastID) + "'";
            DataBase database = new DataBase();
            object result ;
            using(IDbConnection connection = database.GetConnection())
            {
                result = database.ExecuteScalar(connection , CommandType.Text , cmdText);
            }
            return result == null ? string.Empty : result.ToString();
        }
        #endregion（根据商品ID得到该商品相应的税务组id） getItVatGrpId
        #region getItemName
        /// <summary>
        /// From ItMastid get itname for sales return lookup
        /// </summary>
        /// <param name="itmastID"></param>
        /// <returns></returns>
        public string getItemName(string itmastID)
        {
            // No R or T filter applies, so the name is returned whatever those columns hold.
            string cmdText = "SELECT ItName FROM ItMast  " + Common.Settings.dbNoLockString +
                                "  WHERE ItMastId ='" + escapeSql(itmastID) + "'";
            DataBase database = new DataBase();
            object result ;
            using(IDbConnection connection = database.GetConnection())
            {
                result = database.ExecuteScalar(connection , CommandType.Text , cmdText);
            }
            return result == null ? string.Empty : result.ToString();
        }

        #endregion
        #region getItMastIdByItName
        /// <summary>
        /// 根据ItName得到相应的ItMastId
        /// </summary>
        /// <param name="itname"></param>
        /// <returns></returns>
        public string getItMastIdByItName(string itname)
        {
            // If several ItMast rows share the name, the result is whichever ItMastId the query
            // returns first. Null and DBNull both give an empty string.
            string cmdText = "SELECT ItMastId FROM ItMast  " + Common.Settings.dbNoLockString +
                "  WHERE ItName = '" + escapeSql(itname) + "'";
            DataBase database = new DataBase() ;
            object result ;
            using(IDbConnection connection =database.GetConnection())
            {
                result = database.ExecuteScalar(connection , CommandType.Text , cmdText);
            }
            return result == null || result == DBNull.Value ? string.Empty : result.ToString() ;
            
        }
        #endregion
        #region getItemMasterSalesRate

        /// <summary>
        /// 根据ItRefMastId得到相应的SaleRate
        /// </summary>
        /// <param name="strItRefMastId"></param>
        /// <returns></returns>
        public decimal getItemMasterSalesRate(string strItRefMastId)
        {
            // A null scalar yields 0. Any other value is turned into text and parsed back with
            // decimal.Parse under the current culture; for example, a stored 12.50 returns 12.50m.
            DataBase db = new DataBase();
            object oj;
            using(IDbConnection conncetion = db.GetConnection())
            {
                string cmdText = @" SELECT ItRefMast.SaleRate " +
                                  " FROM  ItrefMast  " + Common.Settings.dbNoLockString + 
                                  " WHERE  ItRefMastId = '" + escapeSql(strItRefMastId) + "'";

                oj = db.ExecuteScalar(conncetion, CommandType.Text, cmdText);
            }
            return oj == null ? 0 : decimal.Parse(oj.ToString());

        }
        #endregion
        #region getItemMasterPurchaseRate

        /// <summary>
        /// 根据ItRefMastId得到相应的PurchRate
        /// </summary>
        /// <param name="strItRefMastId"></param>
        /// <returns></returns>
        public decimal getItemMasterPurchaseRate(string strItRefMastId)
        {
            // Works like the sales-rate lookup but reads PurchRate for the given ItRefMastId.
            DataBase db = new DataBase();
            object oj;
            using (System.Data.IDbConnection connection = db.GetConnection())
            {
                string cmdText = @" SELECT ItRefMast.PurchRate " +
                                  " FROM  ItrefMast  " + Common.Settings.dbNoLockString +  
                                  " WHERE  ItRefMastId = '" + escapeSql(strItRefMastId) + "'";

                oj = db.ExecuteScalar(connection, CommandType.Text, cmdText);
            }
            return oj == null ? 0 : decimal.Parse(oj.ToString());

        }
        #endregion
        #region replanceNewNo

        /// <summary>
        /// Asks NomastDB for the #ITCODE numbering settings for the user's current date and the
        /// session's location and section. Only when noEntryType is 0 and the company is not a core
        /// bank does it draw a new number on the caller's transaction. In that case CitCode and
        /// ItMastId become location prefix + series prefix + number; for example, "BR", "S" and
        /// "0042" give "BRS0042". Otherwise the row keeps the ids it already had, and the settings
        /// object is returned either way.
        /// </summary>
        private Common.Model.Number replanceNewNo(ServiceItMastDS serviceItMastDS, IDbTransaction tran, DataBase database)
        {
            DataRow dr = serviceItMastDS.Tables["ItMast" ].Rows[0];
            LocDB locDb = new LocDB();
            // The branch prefix comes from the row's own LOCID, while getNoConfig below uses the
            // session's location.
            string locationprefix = locDb.getBrPfix(dr["LOCID"].ToString());
            string itgroup = string.Empty;
            string vctype = "#ITCODE";
            NomastDB noDb = new NomastDB();
            DateTime dt = DateTime.Parse(Settings.userInfo.today);
            Number number = noDb.getNoConfig(vctype, dt, Settings.locationInfo.locationID, Settings.locationInfo.SecID);
            if (number.noEntryType.ToString() =="0" && !Settings.companyInfo.isCoreBank)
            {
                number = noDb.newAcNo(vctype, "", dr["LOCID"].ToString(),
                                    string.Empty, locationprefix, itgroup, tran, database);
                dr["CitCode"] = number.locPfix + number.sPfix + number.vcNo;
                dr["ItMastId"] = dr["CitCode"];

                // Runs only after ItMastId has been replaced, passing the ItMast table, the
                // ItMastID column and the DataBase entry date.
                Utility.FillLink(serviceItMastDS, "ItMast", "ItMastID", database.GetEntrydt());

            }
            return number;
        }
        #endregion
        #region getLandedRateByItMastID

        /// <summary>
        /// 根据商品主档id以及当前的新增或修改日期得到相应的landed rate
        /// </summary>
        /// <param name="strItMastId"></param>
        /// <param name="strDt"></param>
        /// <param name="strLocID"></param>
        /// <param name="strSecId"></param>
        /// <returns></returns>
        public decimal getLandedRateByItMastID(string strItMastId, string strDt, string strLocID, string strSecId)
        {
            // Calls the database function LandedItemRate with the item id, the date cleaned by
            // Utility.CleanDate, the location and the section. The function is evaluated for each
            // ItRefMast row of the item, and the scalar keeps the first row's value. A null or
            // DBNull result gives 0.
            DataBase Db = new DataBase();
            object oj;
            using (IDbConnection connection = Db.GetConnection())
            {
                string cmdText = "" +
                                 " SELECT  dbo.LandedItemRate('" + escapeSql(strItMastId) + "','" +
                                 Utility.CleanDate(strDt) + "','" + escapeSql(strLocID) +
                                 "','" + escapeSql(strSecId) + "') as Rate" +
                                 "   FROM  itrefmast  " + Common.Settings.dbNoLockString +
                                 " WHERE  ItMastId = '" + escapeSql(strItMastId) + "'";
                oj = Db.ExecuteScalar(connection, CommandType.Text, cmdText);
            }
            return (oj == null || oj == DBNull.Value)  ? 0 : decimal.Parse(oj.ToString());
        }
        #endregion
        #region getLandedRateByItRefMastID

        /// <summary>
        /// Gets the landed rate of the given item-reference (batch) id, ItRefMastId, for the given date, location and section.
        /// </summary>
        /// <param name="strItRefMastId"></param>
        /// <param name="strDt"></param>
        /// <param name="strLocID"></param>
        /// <param name="strSecId"></param>
        /// <returns></returns>
        public decimal getLandedRateByItRefMastID(string strItRefMastId, string strDt, string strLocID, string strSecId)
        {
            // Works like getLandedRateByItMastID but calls LandedItemRefRate and selects ItRefMast
            // rows by a single ItRefMastId instead of by item.
            DataBase Db = new DataBase();
            object oj;
            using (IDbConnection connection = Db.GetConnection())
            {
                string cmdText = "" +
                                 " SELECT  dbo.LandedItemRefRate('" + escapeSql(strItRefMastId) + "','" +
                                 Utility.CleanDate(strDt) + "','" + escapeSql(strLocID) +
                                 "','" + escapeSql(strSecId) + "') as Rate" +
                                 "   FROM  itrefmast  " + Common.Settings.dbNoLockString + 
                                 " WHERE  ItRefMAstId = '" + escapeSql(strItRefMastId) + "'";
                oj = Db.ExecuteScalar(connection, CommandType.Text, cmdText);
            }
            return (oj == null || oj == DBNull.Value) ? 0 : decimal.Parse(oj.ToString());
        }
        #endregion

        #region getPartysLastRate

        /// <summary>
        /// Returns the Rate on the latest live itrefdet row, by Dt, that matches the item,
        /// vctypesubid and acsubid. "top 1" with "Order by Dt desc" picks that row, and rows with
        /// equal Dt are not ordered further. Null or DBNull gives 0.
        /// </summary>
        public decimal getPartysLastRate(string strItMastId, string vctypesubID, string StrAcSubID)
        {
            DataBase Db = new DataBase();
            object oj;
            using (IDbConnection connection = Db.GetConnection())
            {
                string cmdText = "" +
                                 " SELECT top 1 itrefdet.Rate from itrefdet where " +
                                 " ItmastID = '" + escapeSql(strItMastId) + "'" +
                                 " and vctypesubid = '" + escapeSql(vctypesubID) + "'" +
                                 " and acsubid = '" + escapeSql(StrAcSubID) + "'" +
                                 " and itrefdet.r = 0 and itrefdet.t = 0 " +
                                 " Order by Dt desc ";

                oj = Db.ExecuteScalar(connection, CommandType.Text, cmdText);
            }
            return (oj == null || oj == DBNull.Value) ? 0 : decimal.Parse(oj.ToString());
        }


        #endregion

        #region getTypeByItMastID
        /// <summary>
        /// 取得该类的类型
        /// </summary>
        /// <returns></returns>
        public int getTypeByItMastID(string itmastID)
        {
            // The scalar is cast directly to int, so the Type column must come back as a 32-bit
            // integer.
            string strSql = "Select Type FROM Itmast " + Common.Settings.dbNoLockString +" WHERE ItmastId ='" + escapeSql(itmastID) + "'";
            int type = 0;
            DataBase da = new DataBase();
            using (System.Data.IDbConnection connection = da.GetConnection())
            {
                type = (int) da.ExecuteScalar(connection, CommandType.Text, strSql);
            }
            return type;
        }
       
        #endregion  (取得该类的类型)

        #region get ItParent
        /// <summary>
        /// 取得该商品的上级ID
        /// </summary>
        /// <returns></returns>
        public string getItParentId(string itmastID)
        {
            // The as cast yields null instead of throwing when the scalar is not a string, for
            // example DBNull or null.
            string strSql = "Select ItParentID FROM Itmast " + Common.Settings.dbNoLockString + " WHERE ItmastId ='" + escapeSql(itmastID) + "'";
            string parentID;
            DataBase da = new DataBase();
            using (System.Data.IDbConnection connection = da.GetConnection())
            {
                parentID = da.ExecuteScalar(connection, CommandType.Text, strSql) as string;
            }
            return parentID;
        }

        #endregion

        #region isInvTranFound

        public bool isInvTranFound(string itmastID)
        {
            // Counts live itrefdet rows for the item. count(1) comes back as an int, which the
            // cast below expects, and any count above zero means true.
            string strSql = "select count(1) from itrefdet " + Common.Settings.dbNoLockString +
                            " WHERE R =0  AND ItMastId ='" + escapeSql(itmastID) + "'";
            int trans = 0;
            DataBase da = new DataBase();
            using (System.Data.IDbConnection connection = da.GetConnection())
            {
                trans = (int)da.ExecuteScalar(connection, CommandType.Text, strSql);
            }
            return trans > 0 ? true : false;
        }

        #endregion
        #region getItemTaxAc

        /// <summary>
        /// get item tax ac id
        /// </summary>
        /// <param name="itmastid"></param>
        /// <returns></returns>
        public string getItemTaxActId(string itmastid)
        {
            // A null scalar gives an empty string, and DBNull also becomes empty through ToString.
            string cmdText = "Select TaxActId FROM ItMast " + Common.Settings.dbNoLockString + " WHERE ItMastId ='" + escapeSql(itmastid) + "'";
            DataBase database = new DataBase();
            object ojTaxActID;
            using (IDbConnection connection = database.GetConnection())
            {
                ojTaxActID = database.ExecuteScalar(connection, CommandType.Text, cmdText);
            }
            return ojTaxActID == null ? string.Empty : ojTaxActID.ToString();
        }

        #endregion
        //     Get AcMaster and AcSub from TradeItConfig by ItMastId
        #region getTItConfigSubNoListByItMastID
        public System.Data.DataSet getTItConfigSubNoListByItMastID(string itMastID)
        {
            // Joins each live TradeItConfig row of the item to AcSub where its AcSubId equals
            // AcSub.AcMastId, returning the sub-account id, its Account and the master account id.
            // The inner join drops config rows that have no matching AcSub row.
            string strSql = "SELECT TradeItConfig.AcSubId, AcSub.Account, TradeItConfig.AcmastId " +
                        " FROM TradeItConfig " + Common.Settings.dbNoLockString + " INNER JOIN " +
                        " AcSub " + Common.Settings.dbNoLockString + " ON TradeItConfig.AcSubId = AcSub.AcMastId " +
                        " WHERE TradeItConfig.R = 0 AND TradeItConfig.T = 0 AND TradeItConfig.ItmastID ='" + escapeSql(itMastID) + "'";
            DataBase database = new DataBase();
            System.Data.DataSet ds;
            using (IDbConnection connection = database.GetConnection())
            {
                ds = database.ExecuteDataset(connection, CommandType.Text, strSql);
            }
            return ds;
        }
        #endregion	//Get AcMaster and AcSub from TradeItConfig

        /// <summary>
        /// Doubles single quotes so the value fits inside a '...' literal; null stays null.
        /// </summary>
        private static string escapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
	}
}

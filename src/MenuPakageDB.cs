/*
 * Reads and saves menu package records in the PakageMast table and reads designer menu items.
 * Every call builds its own DataBase object: it uses the given connection string when there is
 * one, and the default settings when the string is null or empty. Each shorter overload passes
 * string.Empty to the longer one, so it runs on the default connection. Saving a new package first
 * stamps a transaction number into the tno column of the first PakageMast row. It then runs
 * preparation, tracking, dataset update and head-office update, in that order, on one
 * ReadCommitted transaction.
 */
using System;
using System.Data;
using Common;


namespace DataAccess
{
	/// <summary>
	/// Summary description for MenuPakageDB.
	/// </summary>
	public class MenuPakageDB
    {
        public MenuPakageDB()
        {
        }
        /// <summary>
        /// Any exception from the three-argument overload is wrapped again here, including the
        /// DALException that overload already raised, so the message gains a second "
        /// [Updatefailure]" suffix.
        /// </summary>
        public bool post(MenuPakageDS menuPakageDS, EntryEnum entry)
        {
            try
            {
                return post(menuPakageDS, entry, string.Empty);
            }
            catch (Exception err)
            {
                throw new DALException(err.Message + " [Updatefailure]", err, menuPakageDS);
            }
        }

        public bool post(MenuPakageDS menuPakageDS, EntryEnum entry, string strConn)
        {
            DataBase dataBase = null;
            try
            {
                // Null and empty connection strings both lead to the parameterless DataBase
                // constructor. replanceTranNo makes the same test, so TranDB is called with the
                // same provider name and connection string as the save.
                if (strConn != null && strConn != string.Empty)
                {
                    dataBase = new DataBase(DataBase.getDefaultProviderName(), strConn);
                }
                else
                {
                    dataBase = new DataBase();
                }

                // Only new entries get a fresh number, and other entry kinds keep the tno already
                // in the row. This runs before the connection opens and outside the transaction
                // below, so TranDB is called even when the save later fails.
                if (entry == EntryEnum.New)          /*  this replancing tranNo only for a New entry.*/
                {
                    this.replanceTranNo(menuPakageDS, strConn);
                }
                
                using (IDbConnection cnn = dataBase.GetConnection())
                {
                    
                    dataBase.prepareDsForUpdation(menuPakageDS, "PakageMast", entry);//To prepare the dataset for update							
                    // Tracking, the LogMast description, the dataset update and the head-office
                    // update all run on this one transaction. Commit is the last step, so an
                    // exception anywhere before it leaves the transaction uncommitted.
                    IDbTransaction tran =  cnn.BeginTransaction(IsolationLevel.ReadCommitted);
                    dataBase.TrackUpdate(menuPakageDS, entry, tran, "PakageMast", "PakageMastId");
                    // LogMast is checked after TrackUpdate, so the description is copied only when
                    // a LogMast row exists at that point. The first LogMast row then gets the Name
                    // of the first PakageMast row before UpdateDataset runs.
                    if (menuPakageDS.Tables["LogMast"].Rows.Count > 0)
                    {
                        menuPakageDS.Tables["LogMast"].Rows[0]["LogDesc"] = menuPakageDS.Tables["PakageMast"].Rows[0]["Name"];
                    }
                    dataBase.UpdateDataset(menuPakageDS, entry, tran, "PakageMast", "PakageMastId");
                    dataBase.UpdateDataForHO(menuPakageDS, entry, tran, "PakageMast", "PakageMastId");	
                    tran.Commit();
                }
                return true;
            }
            catch (Exception err)
            {
                throw new DALException(err.Message + " [Updatefailure]", err, menuPakageDS);
            }
        }
        public void fillByID(MenuPakageDS menuPakageDS, string packageMastId)
        {
            fillByID(menuPakageDS, packageMastId, string.Empty);
        }
        public void fillByID(MenuPakageDS menuPakageDS, string packageMastId, string strConn)
        {
            DataBase dataBase = null;
            if (strConn != null && strConn != string.Empty)
            {
                dataBase = new DataBase(DataBase.getDefaultProviderName(), strConn);
            }
            else
            {
                dataBase = new DataBase();
            }

            using (IDbConnection cnn = dataBase.GetConnection())
            {		        
                dataBase.FillDatasetByID(menuPakageDS, cnn, "PakageMastId", packageMastId);
            }		
        }

        /// <summary>
        /// The number goes into column tno of the first PakageMast row, so the dataset must hold at
        /// least one PakageMast row. An empty table makes Rows[0] throw, and post wraps that in a
        /// DALException.
        /// </summary>
        private void replanceTranNo(MenuPakageDS menuPakageDS,string strConn)
        {
            string tranNo = string.Empty;
            if (strConn != null && strConn != string.Empty)
            {
                tranNo = TranDB.getTranNo(DataBase.getDefaultProviderName(), strConn);    // get TranNo from the function				
            }
            else
            {
                tranNo = TranDB.getTranNo();    // get TranNo from the function				
            }
            DataRow menuPakageDSRow = menuPakageDS.Tables["PakageMast"].Rows[0];            
            menuPakageDSRow["tno"] = tranNo;
        }
        public DataSet getDesignerMenuItemByAppUserID(string appuserid, string softwareId)
        {
            return getDesignerMenuItemByAppUserID(appuserid, softwareId, string.Empty);
        }
        /// <summary>
        /// Returns menu items for one user and software id that have RightsFor 'M' and R and T both
        /// 0, sorted by PrintOrder, with MenuDesignerItemID renamed to MenuItemID. Single quotes in
        /// both ids are doubled so a value such as O'Neil stays inside its SQL literal, and a null
        /// softwareId matches an empty SoftwareId.
        /// </summary>
        public DataSet getDesignerMenuItemByAppUserID(string appuserid, string softwareId, string strConn)	
        {
            DataBase dataBase = null;
            DataSet menuitemDS; string cmdString = string.Empty;
            if (appuserid != null)
            {
                cmdString = "SELECT MenuDesignerItemID AS MenuItemID,MenuName,AppUserID,ParentID,Type,FormType,MISelect,MIDelete,MIInsert,MIModify,MIViewAdv,FormId,MethodName,Parameter,DesignedBy,TestBy FROM MenuDesignerItem WHERE AppUserID='" + appuserid.Replace("'", "''") + "' and  RightsFor='M' and SoftwareId='" + (softwareId ?? string.Empty).Replace("'", "''") + "' and R=0 and T=0 order by PrintOrder";
            }
            if (strConn != null && strConn != string.Empty)
            {
                dataBase = new DataBase(DataBase.getDefaultProviderName(), strConn);                
            }
            else
            {
                dataBase = new DataBase();
            }

            using (IDbConnection cnn = dataBase.GetConnection())
            {		        
                menuitemDS = dataBase.ExecuteDataset(cnn, CommandType.Text, cmdString);                
            }	

            return menuitemDS;
        }      

        public string getByPakageName(string pakageName)
        {
            return getByPakageName(pakageName, string.Empty);
        }

        /// <summary>
        /// Finds a package by exact Name among rows with R and T both 0. Only the single value from
        /// ExecuteScalar is kept. The cast gives null when that value is null and throws
        /// InvalidCastException when it is any other non-string type.
        /// </summary>
        public string getByPakageName(string pakageName,string strConn)
        {
            DataBase dataBase = null;
            string strCmd = "SELECT PakagemastId,Name "
                              + "FROM PakageMast where PakageMast.R=0 and PakageMast.T=0 "
                             
                              + "and PakageMast.Name='" + (pakageName ?? string.Empty).Replace("'", "''") + "' " ;
            string MenuPakageId;
            if (strConn != null && strConn != string.Empty)
            {
                dataBase = new DataBase(DataBase.getDefaultProviderName(), strConn);
            }
            else
            {
                dataBase = new DataBase();
            }

            using (IDbConnection cnn = dataBase.GetConnection())
            {		        
                MenuPakageId = (string)dataBase.ExecuteScalar(cnn, CommandType.Text, strCmd);
            }		
            return MenuPakageId;
        }

        public DataSet getPakageListByCondi(string commonCondiString, string commonOrderString)
        {
            return getPakageListByCondi(commonCondiString, commonOrderString,string.Empty);
        }

        /// <summary>
        /// Both strings go into the SQL as written, so the caller must pass a valid condition and
        /// ORDER BY list. For example, PakageMast.Name LIKE 'A%' with PakageMast.Name gives ...T=0
        /// and PakageMast.Name LIKE 'A%' ORDER BY PakageMast.Name, while an empty condition leaves
        /// a trailing "and" and the query fails.
        /// </summary>
        public DataSet getPakageListByCondi(string commonCondiString, string commonOrderString,string strConn)
        {
            DataBase dataBase=null;
            DataSet mydataSet;			
            string strCmd = "SELECT PakageMast.PakageMastId,PakageMast.Name "
                              + "FROM PakageMast where "
                              + "PakageMast.R=0 and PakageMast.T=0 and " + commonCondiString + " ORDER BY " + commonOrderString;

            if (strConn != null && strConn != string.Empty)
            {
                dataBase = new DataBase(DataBase.getDefaultProviderName(), strConn);
            }
            else
            {
                dataBase = new DataBase();
            }

            using (IDbConnection cnn = dataBase.GetConnection())
            {		        
                mydataSet=dataBase.ExecuteDataset(cnn, CommandType.Text, strCmd); 
            }		
            return mydataSet;

        }

        public DataSet getentityproperty(string pakageMastId)
        {
            return getentityproperty(pakageMastId,string.Empty);
        }

        /// <summary>
        /// Returns a dataset whose only column is mid, for the one package id given, limited to
        /// rows with R and T both 0.
        /// </summary>
        public DataSet getentityproperty(string pakageMastId,string strConn)
        {
            DataBase dataBase=null;
            string strCmd = "SELECT PakageMast.mid "
                          + "FROM PakageMast  WHERE ( PakageMast.R = 0) "
                          + "AND (PakageMast.T = 0) AND PakageMast.PakageMastId ='" + (pakageMastId ?? string.Empty).Replace("'", "''") + "'";
            DataSet ds;
            if (strConn != null && strConn != string.Empty)
            {
                dataBase = new DataBase(DataBase.getDefaultProviderName(), strConn);
            }
            else
            {
                dataBase = new DataBase();
            }

            using (IDbConnection cnn = dataBase.GetConnection())
            {		        
                ds=dataBase.ExecuteDataset(cnn, CommandType.Text, strCmd);
            }		
            return ds;
        }
        
	}
}

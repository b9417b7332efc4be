/*
 * Reads and saves meta table definitions held in the MetaTable and MetaField tables, and every
 * database call uses the parameterless DataBase constructor. post stamps a transaction number into
 * a new entry's first MetaTable row and prepares the dataset. It then runs tracking, update and
 * head-office update on one ReadCommitted transaction before committing. The read methods build
 * SQL text, run it on a short-lived connection and return DataSets or a single value.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Common;

namespace DataAccess
{
	/// <summary>
	/// Summary description for MetaDB.
	/// </summary>
	public class MetaDB
	{
		public MetaDB()
		{
		}
	
		public bool post(MetaTableDS ds, EntryEnum entry)	//complete
		{
		
			DataBase dataBase  = new DataBase();
			try
			{
				// Only new entries receive a new tno, and edits keep the existing one. The first
				// MetaTable row must exist or Rows[0] throws, which surfaces as a DALException.
				if (entry == EntryEnum.New)          /*  this replancing tranNo only for a New entry.*/
				{
					this.replanceTranNo(ds);
				}
				dataBase.prepareDsForUpdation(ds, "MetaTable", entry);
				using (IDbConnection cnn = dataBase.GetConnection())
				{
					System.Data.IDbTransaction transaction= cnn.BeginTransaction(IsolationLevel.ReadCommitted);//start the transaction
					dataBase.TrackUpdate(ds, entry, transaction, "MetaTable", "MetaTableID");
					dataBase.UpdateDataset(ds, entry, transaction, "MetaTable", "MetaTableID");//submit the operation					
					dataBase.UpdateDataForHO(ds, entry, transaction,  "MetaTable", "MetaTableID");	
					transaction.Commit();
				}
				return true;	
			}
			catch(Exception err)
			{
				throw new DALException(err.Message+" [Updatefailure]" , err,ds);
			}
		}
				
		private  void replanceTranNo(MetaTableDS ds)
		{			
			string tranNo=string.Empty;
			tranNo= TranDB.getTranNo();    // get TranNo from the function				
			
			DataRow myRow = ds.Tables["MetaTable"].Rows[0];  
			   
			myRow["tno"] = tranNo;
		}
				
		/// <summary>
		/// Both fills run on one connection into the caller's dataset, MetaTable first and
		/// MetaField second, and that same dataset instance is returned.
		/// </summary>
		public DataSet fillByID(MetaTableDS ds, string metaTableID)	//complete
		{
			DataBase dataBase  = new DataBase();
			string cmdString1  = "Select * from MetaTable Where R=0 and T=0 and MetaTableID='" + (metaTableID ?? string.Empty).Replace("'", "''") + "'" ;
			string cmdString2  = "Select * from MetaField Where R=0 and T=0 and MetaTableID='" + (metaTableID ?? string.Empty).Replace("'", "''") + "'" ;
			using (IDbConnection cnn = dataBase.GetConnection())
			{
				dataBase.FillDataset(cnn, System.Data.CommandType.Text, cmdString1, ds, new string [] {"MetaTable"});
				dataBase.FillDataset(cnn, System.Data.CommandType.Text, cmdString2, ds, new string [] {"MetaField"});
			}
			return ds;			
		}


        /// <summary>
        /// condiString is appended to both queries as written, so it may only name columns both
        /// tables share, such as MetaTableID = 'X'. A column that exists in only one of the tables
        /// makes that fill throw.
        /// </summary>
        public DataSet fillByCondi(MetaTableDS ds, string condiString)	//complete
        {
            DataBase dataBase = new DataBase();
            string cmdString1 = "Select * from MetaTable Where R=0 and T=0 and " + condiString;
            string cmdString2 = "Select * from MetaField Where R=0 and T=0 and " + condiString;
            using (IDbConnection cnn = dataBase.GetConnection())
            {
                dataBase.FillDataset(cnn, System.Data.CommandType.Text, cmdString1, ds, new string[] { "MetaTable" });
                dataBase.FillDataset(cnn, System.Data.CommandType.Text, cmdString2, ds, new string[] { "MetaField" });
            }
            return ds;
        }


		public DataSet getMetaTableList()
		{
            return getMetaTableList(0);
        }

        /// <summary>
        /// T goes into the SQL as a number, so T = 1 gives "where R=0 and T=1"; the parameterless
        /// overload passes 0.
        /// </summary>
        public DataSet getMetaTableList(int T)	//complete
		{
			DataBase dataBase  = new DataBase();
            string cmdString  = "SELECT MetaTableID,MetaTableName,FieldListType FROM MetaTable where R=0 and T=" + T;
			DataSet ds ;
			using (IDbConnection cnn = dataBase.GetConnection())
			{
				ds = dataBase.ExecuteDataset(cnn, CommandType.Text, cmdString);
			}
			return ds;			
		}
		/// <summary>
		/// The cast scalar replaces the initial string.Empty, so the result is null whenever
		/// ExecuteScalar returns null.
		/// </summary>
		public string getByName(string name)
		{
			DataBase dataBase  = new DataBase();
			string cmdString="SELECT MetaTableID,MetaTableName,FieldListType FROM MetaTable WHERE R=0 AND T=0 AND MetaTableName='"+(name ?? string.Empty).Replace("'", "''")+"'";
			string metaTableID = string.Empty; 
			using (IDbConnection cnn = dataBase.GetConnection())
			{
				metaTableID = (string)dataBase.ExecuteScalar(cnn, CommandType.Text, cmdString) ; ;
			}
			return metaTableID;			
		}

		public DataSet getentityproperty(string  metaTableID)
		{
			DataBase dataBase  = new DataBase();
			string cmdString="SELECT mid FROM MetaTable WHERE R=0 AND T=0 AND MetaTableID='"+(metaTableID ?? string.Empty).Replace("'", "''")+"'";
			DataSet ds;
			using (IDbConnection cnn = dataBase.GetConnection())
			{
				ds=dataBase.ExecuteDataset(cnn,CommandType.Text,cmdString);
			}
			return ds;
		}

		/// <summary>
		/// Builds a fixed four-row lookup table in memory without touching the database; the last
		/// row pairs an empty id with None.
		/// </summary>
		public DataTable builtFieldType()
		{
			DataTable fieldType= new DataTable("FieldType");
			fieldType.Columns.Add("FieldTypeID",typeof(string));
			fieldType.Columns.Add("FieldTypeName",typeof(string));
			fieldType.Rows.Add(new object []{"I","Inbuilt Account"});
			fieldType.Rows.Add(new object []{"U","UserField"});
			fieldType.Rows.Add(new object []{"P","Programmer"});
			fieldType.Rows.Add(new object []{string.Empty,"None"});
			return fieldType;
		}
		
	}
}

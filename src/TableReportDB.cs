/*
 * Maintains GQTblMast records and serves the lookup lists tied to them. post gives a new record a
 * transaction number and prepares the DataSet. It then runs TrackUpdate, UpdateDataset and
 * UpdateDataForHO on one transaction before committing. The other methods read GQTblMast and
 * GQField rows, run a query built from caller text against any table, or build small field-type
 * and control-type lists in memory.
 */
using System;
using System.Data;
using Common;

namespace DataAccess
{
    public class TableReportDB
    {
        public TableReportDB()
        {
        }

        /// <summary>
        /// Order matters: the transaction number is set before prepareDsForUpdation, and
        /// TrackUpdate runs before UpdateDataset on the same transaction. Any exception, including
        /// one from the number lookup, becomes a DALException whose message ends in
        /// [Updatefailure].
        /// </summary>
        public Boolean post(TableReportDS ds, EntryEnum entry)
        {


            DataBase db = new DataBase();
            try
            {
                if (entry == EntryEnum.New)
                {
                    replanceTranNo(ds);
                }
                db.prepareDsForUpdation(ds, TableReportDS.GQTblMast_TABLE, entry);
                using (IDbConnection cn = db.GetConnection())
                {
                    IDbTransaction transaction = cn.BeginTransaction(IsolationLevel.ReadCommitted);

                    db.TrackUpdate(ds, entry, transaction, TableReportDS.GQTblMast_TABLE, TableReportDS.GQTblMastId_FLD);
                    db.UpdateDataset(ds, entry, transaction, TableReportDS.GQTblMast_TABLE, TableReportDS.GQTblMastId_FLD);

                    db.UpdateDataForHO(ds, entry, transaction, TableReportDS.GQTblMast_TABLE, TableReportDS.GQTblMastId_FLD);
                    transaction.Commit();
                }
                return true;
            }
            catch (Exception ex)
            {
                throw new DALException(ex.Message+" [Updatefailure]", ex, ds);
            }

        }

        public void fillByID(TableReportDS ds, string tblmastId)
        {
            DataBase db = new DataBase();
            using (IDbConnection cn = db.GetConnection())
            {
                db.FillDatasetByID(ds, cn, TableReportDS.GQTblMastId_FLD, tblmastId);
            }
        }

        /// <summary>
        /// Writes a number from TranDB.getTranNo into the tno column of the first GQTblMast row, so
        /// that table must hold at least one row.
        /// </summary>
        private void replanceTranNo(TableReportDS ds)
        {
            string tranNo = TranDB.getTranNo();
            tranNo = TranDB.getTranNo();
            DataRow row = ds.Tables["GQTblMast"].Rows[0];
            row["tno"] = tranNo;
        }

        public System.Data.DataSet getTblMastList()
        {
            DataBase db = new DataBase();
            const string strSQL = "SELECT GQTblMastID,TableName,Alias FROM GQTblMast where GQTblMast.R=0 and GQTblMast.T=0";
            using (IDbConnection cn = db.GetConnection())
            {
                return db.ExecuteDataset(cn, CommandType.Text, strSQL);
            }
        }
        /// <summary>
        /// Same query as the overload above, with the T filter set to the given value instead of 0.
        /// </summary>
        public System.Data.DataSet getTblMastList(int T)
        {
            DataBase db = new DataBase();
            var strSQL = "SELECT GQTblMastID,TableName,Alias FROM GQTblMast where GQTblMast.R=0 and GQTblMast.T="+T;
            using (IDbConnection cn = db.GetConnection())
            {
                return db.ExecuteDataset(cn, CommandType.Text, strSQL);
            }
        }

        /// <summary>
        /// 获取报表项目表的类型
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable getRptTypeList()
        {
            // Built in memory with no database call; the codes N, S and D map to Numeric, String
            // and DateTime.
            DataTable dt = new DataTable("rptType");
            dt.Columns.Add("RptTypeID", System.Type.GetType("System.String"));
            dt.Columns.Add("RptTypeName", System.Type.GetType("System.String"));
          
            dt.Rows.Add(new object[] { "N", "Numeric" });
            dt.Rows.Add(new object[] { "S", "String" });
            dt.Rows.Add(new object[] { "D", "DateTime" });
            return dt;


        }

        /// <summary>
        /// In-memory list of control-type codes; the NULL entry uses a single space as its code,
        /// not an empty string, so a comparison with an empty string will not match it.
        /// </summary>
        public System.Data.DataTable getRptCrltTypeList()
        {
            DataTable dt = new DataTable("rptControlType");
            dt.Columns.Add("RptCrtlTypeID", System.Type.GetType("System.String"));
            dt.Columns.Add("RptCrtlTypeName", System.Type.GetType("System.String"));
            dt.Rows.Add(new object[] { "cb", "ComboBox" });
            dt.Rows.Add(new object[] { "dtp", "DateTimePicker" });
            dt.Rows.Add(new object[] { "cal", "Calculator" });
            dt.Rows.Add(new object[] { " ", "NULL" });
            return dt;


        }

        /// <summary>
        /// 根据表的名称返回主键
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string getByName(string name)
        {
            // The result is the GQTblMastID of the first matching row, the first column of the
            // SELECT, cast to string.
            DataBase db = new DataBase();
            string strSQL = "SELECT GQTblMastID,TableName,Alias FROM GQTblMast where GQTblMast.R=0 and GQTblMast.T=0 AND GQTblMast.TableName='" + (name ?? string.Empty).Replace("'", "''") + "'";

            using (IDbConnection cn = db.GetConnection())
            {
                return (string)db.ExecuteScalar(cn, CommandType.Text, strSQL);
            }

        }

       /// <summary>
        /// Get EntityProperty according the userReport ID
       /// </summary>
       /// <param name="gQTblMastId"></param>
        /// <returns></returns>
        public System.Data.DataSet getentityproperty(string gQTblMastId)
        {
            DataBase db = new DataBase();
            // Reads only the mid column for one GQTblMast id, with quotes doubled and null treated
            // as empty.
            string strSQL = "SELECT GQTblMast.mid FROM GQTblMast WHERE (GQTblMast.R = 0) AND (GQTblMast.T = 0) AND " + "GQTblMast.GQTblMastId='" + (gQTblMastId ?? string.Empty).Replace("'", "''") + "'";

            using (IDbConnection cn = db.GetConnection())
            {
                return db.ExecuteDataset(cn, CommandType.Text, strSQL);
            }
        }


        /// <summary>
        /// 根据传入的表名动态显示表的内容
        /// </summary>
        /// <param name="tableName">表的名称</param>
        /// <param name="condiStr">条件语句</param>
        /// <param name="orderStr">排序语句</param>
        /// <param name="columnStr">返回显示的列名</param>
        /// <returns></returns>
        public System.Data.DataSet getRecordByTableName(string tableName, string condiStr, string orderStr, string columnStr)
        {

            DataBase db = new DataBase();

            var cmdTxt = string.Empty;

            // A null or empty table name returns null rather than an empty DataSet, so callers
            // must check for null.
            if (tableName == null || tableName == string.Empty) return null;

            if (condiStr == null || condiStr == string.Empty) condiStr = "1=1";

            if (orderStr != null && orderStr != string.Empty)
            {
                // An orderStr that already starts with "order" after trimming, in any case, is
                // used as given; otherwise " Order By " is put in front, so "Name desc" becomes "
                // Order By Name desc". A null orderStr concatenates as nothing and gives no
                // ordering.
                if (!orderStr.ToLower().Trim().StartsWith("order"))
                {
                    orderStr = " Order By " + orderStr;
                }
            }
            
            if (columnStr == null || columnStr == string.Empty) columnStr = " * ";


            // Example: table GQField with empty condition and columns and orderStr FieldName gives
            // SELECT  *  FROM GQField WHERE 1=1  Order By FieldName.
            cmdTxt = "SELECT " + columnStr + " FROM " + tableName + " WHERE " + condiStr + " " + orderStr;
            using (IDbConnection cn = db.GetConnection())
            {
                return db.ExecuteDataset(cn, CommandType.Text, cmdTxt);
            }
        }



        /// <summary>
        /// For the given report (GQRptMastID), returns that report's auto-filled default fields (GQField.IsAutoFill = 1).
        /// </summary>
        public System.Data.DataSet getGqFieldDefautDataList(string strGqTblMastID)
        {
            // The argument is matched against GQRptTbl.GQRptMastID. GQRptTbl and GQTblMast rows
            // need R and T 0, while GQField rows are filtered on R = 0 and IsAutoFill = 1 only.
            string sqlText = "SELECT  GQRptTbl.GQTblMastID, GQRptTbl.GQRptMastID, GQRptTbl.GQRptTblID, " +
                        " GQField.FieldName, GQField.DisplayName, GQField.Type, GQField.ControlType, GQField.IsIdField, " +
                        "GQField.QueryString, GQField.IsAutoFill, GQField.GQOperatorID,GQTblMast.TableName " +
                 " FROM GQRptTbl INNER JOIN " +
                      " GQTblMast ON GQRptTbl.GQTblMastID = GQTblMast.GQTblMastID INNER JOIN " +
                      " GQField ON GQTblMast.GQTblMastID = GQField.GQTblMastID " +
                 " WHERE GQRptTbl.R = 0 AND GQRptTbl.T = 0 AND GQTblMast.R = 0 AND GQTblMast.T=0 AND GQField.R = 0 AND GQField.IsAutoFill = 1 AND GQRptTbl.GQRptMastID = '" + (strGqTblMastID ?? string.Empty).Replace("'", "''") + "'" ;

            DataSet ds;
            DataBase db = new DataBase();
            using (IDbConnection cn = db.GetConnection())
            {
                 ds=db.ExecuteDataset(cn, CommandType.Text, sqlText);
            }
            return ds;
        }

    }



}

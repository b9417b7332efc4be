/*
 * Reads report-building data into DataSets. Every method creates its own DataBase helper and
 * connection, runs one command inside a using block so the connection is disposed before
 * returning, and hands back the DataSet from ExecuteDataset. No state is kept between calls, so
 * the methods can be called in any order. The fixed queries filter on R=0 and T=0 for each table
 * they use. Values placed inside quoted literals first go through DALHelper.QuoteSqlLiteral, while
 * the methods taking a QueryString run that text exactly as given.
 */
using System;
using System.Data;

using Microsoft.Practices.EnterpriseLibrary.Data;

namespace DataAccess
{
    public class DACommand
    {
        public DACommand()
        {
        }

        /// <summary>
        /// Calls the stored procedure GetGQField with ReportId bound as a string parameter instead
        /// of spliced into text. The empty DataSet created first is replaced by the result, and if
        /// the call throws, the exception reaches the caller.
        /// </summary>
        public DataSet DSField(string ReportId)
        {
            DataBase db = new DataBase();
            DataSet ds = new DataSet();
            using (IDbConnection dbConnection = db.GetConnection())
            {
                System.Data.Common.DbCommand dbCommand;
                dbCommand = db.getStoredProcCommand("GetGQField");
                dbCommand.CommandType = CommandType.StoredProcedure;
                db.addInParameter(dbCommand, "@ReportId", DbType.String, ReportId);
                ds = db.ExecuteDataset(dbConnection, dbCommand);
            }
            return ds;
        }

        /// <summary>
        /// Runs the caller's SQL text unchanged, as DSReport does, so the statement must arrive
        /// complete and already escaped.
        /// </summary>
        public DataSet DSType(string QueryString) 
        {
            
            DataBase db = new DataBase();
            DataSet ds = new DataSet();
            using (IDbConnection dbConnection = db.GetConnection())
            {
                ds = db.ExecuteDataset(dbConnection, CommandType.Text, QueryString);
            }
            return ds;
        }

        public DataSet DSOperator() 
        {
            DataBase db = new DataBase();
            DataSet ds = new DataSet();
            using (IDbConnection dbConnection = db.GetConnection())
            {
                ds = db.ExecuteDataset(dbConnection, CommandType.Text, "Select GQOperatorId,OperatorSymbol,OperatorName from GQOperator where GQOperator.R=0 and GQOperator.T=0");
            }
            return ds;
        }

        public DataSet DSOperatorForId()
        {
            DataBase db = new DataBase();
            DataSet ds = new DataSet();
            using (IDbConnection dbConnection = db.GetConnection())
            {
                // Uses the same columns and filters as DSOperator, further limited to the two
                // fixed GQOperatorID values written in the text.
                ds = db.ExecuteDataset(dbConnection, CommandType.Text, "Select GQOperatorId,OperatorSymbol,OperatorName from GQOperator where GQOperator.R=0 and GQOperator.T=0 and (GQOperatorID='#Opt1' or GQOperatorID='#Opt2')  ");
            }
            return ds;
        }

        public DataSet DSReport(string QueryString) 
        {
            DataBase db = new DataBase();
            DataSet ds = new DataSet();
            using (IDbConnection dbConnection = db.GetConnection())
            {
                ds = db.ExecuteDataset(dbConnection, CommandType.Text, QueryString);
            }
            return ds;
        }

        public DataSet DSQuery(string QueryFilename,string reportType)  
        {
            DataBase db = new DataBase();
            DataSet ds = new DataSet();
            using (IDbConnection dbConnection = db.GetConnection())
            {
                // Both arguments are escaped by doubling single quotes, so a file name x'y becomes
                // x''y inside the literal. Rows come back sorted by GQDet.SlNo ascending, so code
                // walking the rows meets the detail lines in that sequence.
                ds = db.ExecuteDataset(dbConnection, CommandType.Text,"Select GQDetID,QJoin,QOpenBracket,QFields,QOperator,Qvalue,QCloseBracket from GQDet INNER JOIN GQMast ON GQMast.GQMastID=GQDet.GQMastID and GQMast.T=0 and GQMast.R=0 where GQMast.Queryfilename='" + DALHelper.QuoteSqlLiteral(QueryFilename) + "' and GQMast.GQRptMastID='" + DALHelper.QuoteSqlLiteral(reportType) + "'  and GQDet.R=0 and GQDet.T=0 order by GQDet.SlNo ASC ");
            }
            return ds;
        }

        public DataSet DSOrder(string QueryFilename,string reportType)  
        {
            DataBase db = new DataBase();
            DataSet ds = new DataSet();
            using (IDbConnection dbConnection = db.GetConnection())
            {
                // Matches GQMast the same way as DSQuery but reads GQOrderDet rows. No ORDER BY is
                // given, so the row order is whatever the server returns.
                ds = db.ExecuteDataset(dbConnection, CommandType.Text, "Select GQOrderDetID,GQFields,GQOrderBy from GQOrderDet INNER JOIN GQMast ON GQMast.GQMastID=GQOrderDet.GQMastID and GQMast.T=0 and GQMast.R=0 where GQMast.Queryfilename='" + DALHelper.QuoteSqlLiteral(QueryFilename) + "' and GQMast.GQRptMastID='" + DALHelper.QuoteSqlLiteral(reportType) + "'  and GQOrderDet.R=0 and GQOrderDet.T=0");
            }
            return ds;
        }
    }
}

/*
 * Builds a per-account balance list for vouchers whose AcSubID equals the given id, runs the query
 * on its own connection and returns the result as a DataSet.
 */
using System;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Common;

namespace DataAccess
{
    public class LinkListDB
    {
        public DataSet getLinkedListByAcMastID(string strAcMastId, string strFDt, string strTDt, string strYrStartDt, string strLocID, string strSecID)
        {
            DataBase dataBase = new DataBase();
            // The inner query totals Cr and Dr per AcMastId within the date range, location and
            // section, skipping vouchers whose AcMastId equals AcHeadId. The outer query takes
            // each closing balance, Cr minus Dr, up to the end date. The opening balance is the
            // closing balance minus period Cr plus period Dr, so 500 with Cr 200 and Dr 50 gives
            // 350. Rows with no Account joined under linksub = 1 are dropped by HAVING.
            string strSQL = " Select isnull(account.Account,'xxx') as Account ,Outersql.*,ISNULL(ClBal,0)-ISNULL(Cr,0)+ISNULL(Dr,0) as OpBal from " +
                            " (select Distinct(Voucher.AcMAstID)as AcMastId,   sum(voucher.Cr)-sum(voucher.Dr) as ClBal  ,innerquery.Cr,InnerQuery.Dr from Voucher" +
                            " Left Join  (  select acmast.AcMAstID, sum(voucher.Cr) as Cr, Sum(Voucher.Dr) as DR from acmast  inner join Voucher on Voucher.AcMastId= AcMast.AcMastId" +
                            "    where voucher.AcMastId <> Voucher.AcHeadId and voucher.r = 0 and voucher.t = 0 and" +
                            "   voucher.acsubid ='" + escapeSql(strAcMastId) + "' and Voucher.Dt >='" + escapeSql(strFDt) + "' and Voucher.Dt <= '" + escapeSql(strTDt) + "'" +
                            "  and voucher.LocID = '" + escapeSql(strLocID) + "' and Voucher.SecId ='" + escapeSql(strSecID) + "'" +
                            "  group by acmast.AcMastId ) as InnerQuery  on Voucher.Acmastid = innerquery.acMastId Where Voucher.AcSubID = '" + escapeSql(strAcMastId) + "' and voucher.Dt<='" + escapeSql(strTDt) + "'" +
                            " and Voucher.T= 0 and Voucher.R = 0 group by voucher.AcMastID,innerquery.Cr,InnerQuery.Dr" +
                            " ) as OuterSql  left join Account on Outersql.AcMastId = account.AcmastId and Account.linksub = 1 " +
                            "group by account,Outersql.acmastid,clbal,Outersql.Cr,Outersql.DR  having Account <>'xxx'";
                
            DataSet ds;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(connection, CommandType.Text, strSQL);
            }

            return ds;
        }

        /// <summary>
        /// Doubles single quotes so each date and id stays inside its quoted literal. A null value
        /// is returned unchanged.
        /// </summary>
        private static string escapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}

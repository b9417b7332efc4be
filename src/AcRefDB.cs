/*
 * Builds SQL text for account reference data (references, their detail postings, summary balances
 * and sub-ledgers) and runs it through DataBase, returning either a DataSet or a single balance or
 * count. Each method creates its own DataBase, opens a connection in a using block, runs one query
 * (or two, for the outstanding ledger) and lets the connection close before returning. Callers
 * pass either single ids, which go through QuoteSqlValue inside quoted literals, or ready-made
 * boolean SQL fragments, which are spliced in as they stand. Detail amounts are summed as Cr minus
 * Dr, and most queries keep only rows whose R and T flags are 0.
 */
#region

using System.Data;
using System.Data.SqlClient;
using Common;

#endregion

namespace DataAccess
{
  /// <summary>
  /// Stateless: no fields are kept, so any method can be called in any order, and each call uses
  /// its own connection.
  /// </summary>
  public class AcRefDB
  {
    #region Public Methods

    #region Get AcRef Details by Party

    //get AcRef Pending List by Party and acsubid
    public DataSet getAcRefPendingListByParty (string acMastId, string acSubId)
    {
      var db = new DataBase ();
      DataSet ds;
      string strCmd;

      // A null sub-account drops the sub-account filter, so every sub-account of the party is
      // included; any other value, even an empty string, becomes an equality filter that reuses
      // the parameter to hold the clause.
      if (acSubId == null)
        {
          acSubId = string.Empty;
        }
      else
        {
          acSubId = " And AcRefSum.AcSubId='" + QuoteSqlValue (acSubId) + "'";
        }

      // Pending means a summary row that is tied to a reference (AcRefMastId not null) and still
      // has a non-zero balance; the LEFT JOIN keeps the summary row even when its reference master
      // is missing or flagged, leaving RefNo and BillDt null.
      strCmd = "SELECT AcRefSum.AcRefMastId,AcRefMast.RefNo,AcRefMast.BillDt,AcRefSum.Bal  "
               + "FROM AcRefSum  " + Settings.dbNoLockString
               + " LEFT JOIN AcRefMast " + Settings.dbNoLockString
               + "   ON AcRefSum.AcRefMastId=AcRefMast.AcRefMastId  and AcRefMast.R=0 and AcRefMast.T=0  "
               + "Where AcRefSum.AcMastId='" + QuoteSqlValue (acMastId) + "' " + acSubId
               + " And AcRefSum.Bal<>0  And AcRefSum.AcRefMastId IS NOT NULL";
      using(var cn = db.GetConnection())
        {
          ds = db.ExecuteDataset (cn, CommandType.Text, strCmd);
        }

      return ds;
    }

    //get AcRef Balanced List by Party
    public DataSet getAcRefBalancedListByParty (string acMastId, string acSubId)
    {
      var db = new DataBase ();
      DataSet ds;
      string strCmd;

      if (acSubId == null)
        {
          acSubId = string.Empty;
        }
      else
        {
          acSubId = " And AcRefSum.AcSubId='" + QuoteSqlValue (acSubId) + "'";
        }
      // Same shape as the pending query, but it keeps only fully settled rows (Bal = 0) and does
      // not exclude summary rows that have no reference id.
      strCmd = "SELECT AcRefSum.AcRefMastId,AcRefMast.RefNo,AcRefMast.BillDt,AcRefSum.Bal  "
               + "FROM AcRefSum  " + Settings.dbNoLockString
               + " LEFT JOIN AcRefMast  " + Settings.dbNoLockString
               + " ON AcRefSum.AcRefMastId=AcRefMast.AcRefMastId  AND AcRefMast.R=0 and AcRefMast.T=0  "
               + "Where AcRefSum.AcMastId='" + QuoteSqlValue (acMastId) + "' " + acSubId + " And AcRefSum.Bal=0";

      using(var cn = db.GetConnection())
        {
          ds = db.ExecuteDataset (cn, CommandType.Text, strCmd);
        }

      return ds;
    }

    #endregion
    #region Outstanding Handling

    /// <summary>
    /// For Outsatanding handling
    /// Receive Condition and Return Reference Wise Records
    /// </summary>
    /// <param name="strCondi"></param>
    /// <returns></returns>
    public DataSet getOutStandingLedgerByPartyId (string strCondi)
    {
      var db = new DataBase ();
      DataSet ds = new DataSet ();
      string strCmd;

      // Bal is the absolute value of Cr minus Dr, so the sign is lost: credits 200 and debits 500
      // give -300, reported as 300. Detail rows with no matching reference master survive the
      // RIGHT OUTER JOIN and show RefNo as 'ON A/C'.
      strCmd = "SELECT  abs(SUM(AcRefDet.Cr - AcRefDet.Dr)) AS Bal, isnull(AcRefMast.RefNo,'ON A/C') as RefNo, AcRefMast.BillDt, AcRefMast.DueDt, AcRefDet.AcRefMastid,";
      strCmd += " AcRefDet.AcMastId, AcRefDet.AcSubId";
      strCmd = strCmd + " FROM   AcRefMast " + Settings.dbNoLockString + "   RIGHT OUTER JOIN";
      strCmd += " AcRefDet ON AcRefMast.AcRefMastId = AcRefDet.AcRefMastid AND AcRefMast.R = 0 AND AcRefMast.T = 0 AND ";
      strCmd += " AcRefDet.R = 0 AND AcRefDet.T = 0 ";
      strCmd += " WHERE     (AcRefDet.R = 0) AND (AcRefDet.T = 0) ";
      // strCondi is appended after AND with nothing around it, so it must be a complete non-empty
      // boolean expression using the table names of this query; the same text is reused in
      // strBillTable, so it must be valid there too.
      strCmd = strCmd + " AND  " + strCondi;
      strCmd += " GROUP BY AcRefMast.AcRefMastId, AcRefMast.AcSubId, AcRefMast.AcMastId, AcRefMast.RefNo, AcRefMast.BillDt, AcRefMast.DueDt,";
      strCmd += " AcRefDet.AcRefMastid, AcRefDet.AcMastId, AcRefDet.AcSubId ORDER BY AcRefMast.RefNo Asc";

      // The child query lists each detail row with its voucher sub-type name; unlike the parent, a
      // missing reference number shows as an empty string rather than 'ON A/C'.
      string strBillTable = "select AcRefMast.BillDt,AcRefMast.DueDt,isnull(AcRefMast.RefNo,'') as RefNo,AcRefDet.Dr,AcRefDet.AcMastid,AcRefDet.Cr,AllMast.Name as VoucherSubType,AcRefMast.AcRefMastId from AcRefDet  " + Settings.dbNoLockString;
      strBillTable = strBillTable + " left join AcRefMast  " + Settings.dbNoLockString + "  on AcRefDet.AcRefMastid=AcRefMast.AcRefMastId  and AcRefMast.R=0 and AcRefMast.T=0 and AcRefDet.R=0 and AcRefDet.T=0 ";
      strBillTable = strBillTable + " inner join Voucher  " + Settings.dbNoLockString + "  ON AcRefDet.voucherid=Voucher.VoucherId and Voucher.R=0 and voucher.T=0 ";
      strBillTable = strBillTable + " left join AllMast  " + Settings.dbNoLockString + "  ON voucher.vcTypeSubId=AllMast.AllMastId and AllMast.Type=2 and AllMast.R=0 and AllMast.T=0 where AcRefDet.R=0 and AcRefDet.T=0 ";
      strBillTable = strBillTable + " And  " + strCondi;

      using(var cn = db.GetConnection())
        {

          // Both queries fill the same DataSet over one open connection, giving tables named
          // AcRefParent (one row per reference) and AcRefChild (the individual postings); callers
          // look the tables up by these names.
          db.FillDataset(cn, CommandType.Text, strCmd, ds, new string[] { "AcRefParent" });
          db.FillDataset(cn, CommandType.Text, strBillTable, ds, new string[] { "AcRefChild" });
        }



      return ds;
    }
    /// <summary>
    /// For Outsatanding handling
    /// Return Account Wise Outstanding Records
    /// </summary>
    /// <returns></returns>
    public DataSet getOutStandingGroup ()
    {
      var db = new DataBase ();
      DataSet ds = new DataSet ();
      string strCmd;

      // One row per party and sub-account with the absolute sum of Cr minus Dr, filled into a
      // table named AcRefGroup and ordered by account name.
      strCmd = "SELECT  abs(SUM(AcRefDet.Cr - AcRefDet.Dr)) AS Bal, AcMast.Account,";
      strCmd += " AcRefDet.AcMastId, AcRefDet.AcSubId FROM   AcMast  "
                + Settings.dbNoLockString + "  RIGHT OUTER JOIN  AcRefDet "
                + Settings.dbNoLockString
                + "  ON AcMast.AcMastId = AcRefDet.AcMastid AND AcMast.R = 0 AND AcMast.T = 0 AND ";
      strCmd += " AcRefDet.R = 0 AND AcRefDet.T = 0  WHERE     (AcRefDet.R = 0) AND (AcRefDet.T = 0) GROUP BY AcMast.AcMastId, AcMast.Account,";
      strCmd += " AcRefDet.AcMastId, AcRefDet.AcSubId ORDER BY AcMast.Account Asc";

      using(var cn = db.GetConnection())
        {
          db.FillDataset(cn, CommandType.Text, strCmd, ds, new string[] { "AcRefGroup" });
        }

      return ds;
    }
    #endregion

    #region getOutstandingLists for Settlement

    //get List by booleanExpression for building  reference agaist billadjustment
    public DataSet getPendingList (string dt, string strCondi)
    {
      var db = new DataBase ();
      string strCmd, tmpStr;
      tmpStr = string.Empty;
      strCmd = string.Empty;

      // A non-empty dt only sets tmpStr to a single space; the date value itself never reaches the
      // SQL.
      if (dt != null && (dt != string.Empty))
        {
          tmpStr = " ";
        }

      // A non-empty condition is joined to the fixed R and T filters with AND; an empty one leaves
      // only those flags in the WHERE clause.
      if ((strCondi != string.Empty))
        {
          strCondi = " AND " + strCondi;
        }


      // Returns the distinct parties and sub-accounts that have matching detail rows, together
      // with the account, its parent group name and the sub-account name (as acno), by grouping on
      // every selected column.
      strCmd = "SELECT AcRefDet.AcMastId, Account.Account,AcRefDet.AcMastId, AcRefDet.AcSubId,  Account.AcParentId,  AccountGrp.Account AS AccountGrp,";
      strCmd += "\tAcMast.Account AS acno ";
      strCmd = strCmd + " FROM    AcRefDet  " + Settings.dbNoLockString + "   ";
      strCmd = strCmd + " LEFT OUTER JOIN   Account  " + Settings.dbNoLockString + "  ON  AcRefDet.AcMastId =  Account.AcMastId and Account.R=0 ";
      strCmd = strCmd + " LEFT OUTER JOIN   AccountGrp  " + Settings.dbNoLockString + "  ON  Account.AcParentId =  AccountGrp.AcMastId  and AccountGrp.R=0 ";
      strCmd = strCmd + " LEFT OUTER JOIN   AcMast  " + Settings.dbNoLockString + "  ON  AcRefDet.AcSubId =  AcMast.AcMastId and  AcMast.R=0 ";
      strCmd = strCmd + " LEFT OUTER JOIN   AcRefMast  " + Settings.dbNoLockString + "  ON  AcRefDet.AcRefMastid =  AcRefMast.AcRefMastId  and acrefmast.R=0 ";
      strCmd = strCmd + " WHERE AcRefDet.R=0 and AcRefDet.T=0 " + strCondi + tmpStr;
      strCmd += " GROUP BY AcRefDet.AcMastId,Account.Account,AcRefDet.AcMastId, AcRefDet.AcSubId,  Account.AcParentId,  AccountGrp.Account ,AcMast.Account";


      using(var cn = db.GetConnection())
        {
          return db.ExecuteDataset (cn, CommandType.Text, strCmd);
        }
    }



    //get AcRef pending list 
    public DataSet getPendingList (string strCondi)
    {
      var db = new DataBase ();
      string strCmd, tmpStr;
      tmpStr = string.Empty;
      strCmd = string.Empty;



      // Unlike the overload above, this query has no fixed filters, so the WHERE 1=1 below lets
      // the optional AND clause be appended without a special case.
      if ((strCondi != string.Empty))
        {
          strCondi = " AND " + strCondi;
        }


      strCmd = "SELECT     AcRefSum.AcMastId, AcRefSum.AcSubId, AcRefSum.AcRefMastid, AcRefSum.Bal,";
      strCmd += "  AcRefMast.RefNo, AcSub.Account AS SubAccount, Account.Account, AcRefMast.BillDt, AcRefMast.DueDt";
      // The nested joins first pair each Account with its AccountGrp, attach that pair to AcRefSum
      // by party, add the sub-account, and then keep every summary row while adding its reference
      // master, if there is one, through the outer RIGHT JOIN.
      strCmd = strCmd + " FROM   AcRefMast  " + Settings.dbNoLockString + "  RIGHT OUTER JOIN";
      strCmd = strCmd + " AcRefSum  " + Settings.dbNoLockString + "  LEFT OUTER JOIN";
      strCmd = strCmd + " AccountGrp  " + Settings.dbNoLockString + "  RIGHT OUTER JOIN";
      strCmd = strCmd + " Account  " + Settings.dbNoLockString + "  ON AccountGrp.AcMastId = Account.AcMastId ON AcRefSum.AcMastId = Account.AcMastId LEFT OUTER JOIN";
      strCmd = strCmd + " AcSub  " + Settings.dbNoLockString + "  ON AcRefSum.AcSubId = AcSub.AcMastId ON AcRefMast.AcRefMastId = AcRefSum.AcRefMastid";
      strCmd = strCmd + " WHERE 1=1 " + strCondi + " " + tmpStr;
      using(var cn = db.GetConnection())
        {
          return db.ExecuteDataset (cn, CommandType.Text, strCmd);
        }
    }



    //get record count by accountid that is already signed with reference
    public int getReccountByAcRefMastId (string acRefMastId)
    {
      var db = new DataBase ();

      string strCmd;
      object recCnt;

      // Counts the live detail rows that point at the given reference, so a result above 0 means
      // the reference is already in use.
      strCmd = "SELECT COUNT(AcRefDet.AcRefMastId) AS totcntRec "
               + " FROM AcRefDet  " + Settings.dbNoLockString + "  "
               + " WHERE AcRefDet.T = 0 AND AcRefDet.R = 0 AND "
               + " AcRefDet.AcRefMastId ='" + QuoteSqlValue (acRefMastId) + "'";

      using(var cn = db.GetConnection())
        {
          recCnt = db.ExecuteScalar (cn, CommandType.Text, strCmd);
        }

      // A null scalar returns 0; otherwise the count is converted through its string form, so a
      // count of 3 returns 3.
      if (recCnt == null)
        {
          return 0;
        }
      else
        {
          return int.Parse (recCnt.ToString ());
        }
    }
    #endregion

    #region AcRef Pending List by Party

    public DataSet getAcRefPendingOnAcListByParty (string acMastId, string acSubId)
    {
      var db = new DataBase ();
      DataSet ds;
      string strCmd;

      if (acSubId == null)
        {
          acSubId = string.Empty;
        }
      else
        {
          acSubId = " And AcRefSum.AcSubId='" + QuoteSqlValue (acSubId) + "'";
        }

      // On-account rows are summary rows with no reference id but a non-zero balance; the
      // sub-account filter works as in the pending list above.
      strCmd = "SELECT AcRefSum.AcMastId, AcRefSum.AcSubId, AcRefSum.AcRefMastid, AcRefSum.Bal FROM  AcRefSum "
               + Settings.dbNoLockString + " Where AcRefSum.AcMastId='"
               + QuoteSqlValue (acMastId) + "' " + acSubId + " And Bal<>0 and AcRefSum.AcRefMastid IS NULL";
      using(var cn = db.GetConnection())
        {
          ds = db.ExecuteDataset (cn, CommandType.Text, strCmd);
        }

      return ds;
    }

    //get the balance of a/c by Party
    public decimal getBalOnAcByParty (string acMastId, string acSubId)
    {
      var db = new DataBase ();
      decimal balance = 0;
      string strSql;

      if (acSubId == null)
        {
          acSubId = string.Empty;
        }
      else
        {
          acSubId = " And AcSubId='" + QuoteSqlValue (acSubId) + "'";
        }

      // ISNULL turns the SUM of no rows into 0, so the scalar is never DBNull and the cast always
      // receives a value; with two on-account rows of 150 and -50 the balance is 100.
      strSql = "SELECT ISNULL(SUM(Bal),0) as Bal  FROM AcRefSum  "
               + Settings.dbNoLockString + "  Where AcMastId='" + QuoteSqlValue (acMastId) + "'" + acSubId + " And Bal<>0 AND AcRefMastId IS NULL";
      using(var cn = db.GetConnection())
        {
          balance = (decimal) db.ExecuteScalar (cn, CommandType.Text, strSql);
        }
      return balance;
    }

    #endregion esettlement



    public DataSet getPendingAcRefList (string filterConditions)
    {
      string sql, sqlAcRefList;
      DataSet dsAcRefList;

      // The derived table AcRefWiseSum totals TDS, surcharge, cess and the main amount per
      // reference; filterConditions is ANDed in before GROUP BY, so it narrows the detail rows
      // that are summed. HAVING tests only the main balance, so a reference with zero Bal but a
      // non-zero TDS balance is dropped.
      sql = "(SELECT AcRefMast.AcRefMastId,  SUM(AcRefDet.TDSCr - AcRefDet.TDSDr) AS BalTds, SUM(AcRefDet.SurChargeCr - AcRefDet.SurChargeDr) AS BalSurcharge, SUM(AcRefDet.CessCr - AcRefDet.CessDr) AS BalCess, SUM(AcRefDet.Cr - AcRefDet.Dr) AS Bal  FROM AcRefMast  "
            + Settings.dbNoLockString + " INNER JOIN AcRefDet  " + Settings.dbNoLockString + "  ON  AcRefMast.AcRefMastId = AcRefDet.AcRefMastId  WHERE AcRefMast.R = 0 AND AcRefMast.T = 0 AND AcRefDet.R = 0 AND "
            + filterConditions + " GROUP BY AcRefMast.AcRefMastId HAVING SUM(AcRefDet.Cr - AcRefDet.Dr) <> 0) AS AcRefWiseSum";

      // Each remaining reference is enriched with its bill's voucher prefix and sub-account names
      // and sorted by bill date, then reference number; the inner join to BILLMAST drops
      // references whose bill is missing or flagged.
      sqlAcRefList =
      "SELECT AcRefWiseSum.AcRefmastId,AcREFMAST.RefNo,AcRefmast.BIllDt, AcRefMast.ConAcmastId,AcRefWiseSum.BalTds,AcRefWiseSum.BalSurcharge, AcRefWiseSum.BalCess,AcRefWiseSum.Bal,AcRefMast.AcMastId, AcRefMast.AcSubId, AcRefMast.AcHeadId,VoucherBillTypeGrp.Pfix AS VcPfix,  AcSub.Account,Acsub.Name  FROM ACREFMAST  "
      + Settings.dbNoLockString + "  INNER JOIN " + sql + " ON ACREFMAST.ACREFMASTID = AcRefWiseSum.ACREFMASTID  INNER JOIN BILLMAST  "
      + Settings.dbNoLockString + "  ON ACREFMAST.BillMastId = Billmast.BIllmastId AND Billmast.R = 0 AND Billmast.T = 0  INNER JOIN VoucherBillTypeGrp  "
      + Settings.dbNoLockString + "  ON BILLMAST.VcTypeId = VoucherBillTypeGrp.VoucherbilltypeId  LEFT OUTER JOIN AcSub  " + Settings.dbNoLockString + "  ON ACREFMAST.AcSubId = AcSub.AcmastId  AND ACREFMAST.R = 0 AND ACREFMAST.T = 0  ORDER BY ACREFMAST.BILLDT ,ACREFMAST.REFNO";

      var db = new DataBase ();
      using(var cn = db.GetConnection())
        {
          dsAcRefList = db.ExecuteDataset (cn, CommandType.Text, sqlAcRefList);
        }

      return dsAcRefList;
    }



    public decimal getPendingAcRefBalance (string filterConditions)
    {
      string sql;
      // The sum is grouped per reference, so the filter decides how many rows come back; the value
      // read is the scalar result of that query, and a null scalar gives 0.
      sql = "SELECT SUM(AcRefDet.Cr - AcRefDet.Dr) AS Bal  FROM AcRefMast  "
            + Settings.dbNoLockString + " INNER JOIN AcRefDet " + Settings.dbNoLockString + "  ON AcRefMast.AcRefMastId = AcRefDet.AcRefMastId  WHERE AcRefMast.R = 0 AND AcRefMast.T = 0 AND AcRefDet.R = 0  AND "
            + filterConditions + " GROUP BY AcRefMast.AcRefMastId";

      object balance;
      var db = new DataBase ();
      using(var cn = db.GetConnection())
        {
          balance = db.ExecuteScalar (cn, CommandType.Text, sql);
        }

      return (balance == null) ? 0 : decimal.Parse (balance.ToString ());
    }

    public DataSet getAcReferenceListByBillMastID (string billMastID, string voMastID)
    {
      string sqlAcRefList;
      DataSet dsAcRefList;

      // Lists the references that a given bill and voucher posted to, with the voucher prefix from
      // the bill's type group; both ids are quoted as literals.
      sqlAcRefList =
      "SELECT AcRefDet.AcRefMastid,AcRefMast.RefNo,AcRefmast.BillDt,  VoucherBillTypeGrp.Pfix AS VcPfix  FROM AcRefDet  "
      + Settings.dbNoLockString + "  INNER JOIN AcRefMast  " + Settings.dbNoLockString + "  ON AcRefDet.AcRefMastid = AcRefMast.AcRefMastid INNER JOIN  BILLMAST  "
      + Settings.dbNoLockString + "  ON AcRefMast.BillmastId = Billmast.BillmastId AND Billmast.R = 0 AND Billmast.T = 0  INNER JOIN VoucherBillTypeGrp  "
      + Settings.dbNoLockString + "  ON BILLMAST.VcTypeId = VoucherBillTypeGrp.VoucherbilltypeId  WHERE AcRefMast.R = 0 AND AcRefMast.T = 0  AND AcRefDet.R = 0 AND AcRefDet.T = 0  AND AcRefDet.BillMastId ='" + QuoteSqlValue (billMastID) + "' AND AcRefDet.VoMastId ='" + QuoteSqlValue (voMastID) + "'";

      var db = new DataBase ();
      using(var cn = db.GetConnection())
        {
          dsAcRefList = db.ExecuteDataset (cn, CommandType.Text, sqlAcRefList);
        }

      return dsAcRefList;
    }

    public DataSet getAcRefDetList (string filterConditions)
    {
      string sqlAcRefList;
      var db = new DataBase ();
      // Returns only the detail id and its reference id for live detail rows matching the caller's
      // condition.
      sqlAcRefList = "SELECT AcRefDetId,AcRefMastId  FROM AcRefDet  " + Settings.dbNoLockString + "  WHERE AcRefDet.R = 0 AND  AcRefDet.T = 0 AND "
                     + filterConditions;
      DataSet dsAcRefList;
      using(var cn = db.GetConnection())
        {
          dsAcRefList = db.ExecuteDataset (cn, CommandType.Text, sqlAcRefList);
        }

      return dsAcRefList;
    }

    public DataSet getAcRefMastList (string filterConditions)
    {
      string sqlAcRefList;
      DataSet dsAcRefList;

      // Reference masters matching the condition, with their bill's voucher prefix; the inner
      // joins drop references whose bill is missing or flagged or whose type group is absent.
      sqlAcRefList = "SELECT AcRefMast.AcRefMastId, AcRefMast.RefNo, AcRefMast.BillDt, VoucherBillTypeGrp.Pfix AS VcPfix FROM AcRefMast  "
                     + Settings.dbNoLockString + " INNER JOIN Billmast  " + Settings.dbNoLockString + " ON AcRefMast.Billmastid = Billmast.BillmastId AND Billmast.R = 0 and Billmast.T = 0  INNER JOIN VoucherBillTypeGrp  "
                     + Settings.dbNoLockString + "  ON Billmast.vCtYPEiD = VoucherBillTypeGrp.VoucherbilltypeId  WHERE AcRefMast.R = 0 AND AcRefMast.T = 0  AND " + filterConditions;

      var db = new DataBase ();
      using(var cn = db.GetConnection())
        {
          dsAcRefList = db.ExecuteDataset (cn, CommandType.Text, sqlAcRefList);
        }

      return dsAcRefList;
    }

    public DataSet getAcRefFeatureByAcRefmastID (string acRefMastID)
    {
      string sqlAcRefList;
      DataSet dsAcRefList;

      // Both inner joins are required, so a reference whose head account or sub-account has no
      // matching row returns an empty table.
      sqlAcRefList =
      "SELECT AcRefMast.RefNo, Account.Pfix As AcPfix, AcSub.Account,Acsub.Name  FROM AcRefMast  "
      + Settings.dbNoLockString + "  INNER JOIN  Account  "
      + Settings.dbNoLockString + "  ON AcRefMast.AcHeadId = Account.AcMastId INNER JOIN  AcSub  "
      + Settings.dbNoLockString + "  ON AcRefMast.AcSubId = AcSub.AcMastId  WHERE Acrefmast.R = 0 AND AcRefmast.T = 0 AND AcRefMast.AcRefMastId ='" + QuoteSqlValue (acRefMastID) + "'";

      var db = new DataBase ();
      using(var cn = db.GetConnection())
        {
          dsAcRefList = db.ExecuteDataset (cn, CommandType.Text, sqlAcRefList);
        }

      return dsAcRefList;
    }

    public DataSet getAcRefSubLedger (string filterExpr, string orderString)
    {
      DataSet dsLedger;
      string dbNoLockString = Settings.dbNoLockString;
      string sqlSing;
      // One row per bill posting to a reference, ordered by bill date, transaction number and
      // reference. Particulars joins the bill number with the narration, and ISNULL makes a
      // missing narration add nothing instead of nulling the column; the representative name comes
      // from the bill's collector through two left joins, so it may be null.
      sqlSing = "SELECT Billmast.BillmastId, Billmast.Dt, Billmast.BillNo,Billmast.MId,Billmast.TNO,AcRefMast.AcRefMastId, AcRefMast.RefNo, AcRefMast.BillDt, AcRefMast.BillAmt, AcRefMast.PartyBillNo, AcRefDet.AcRefDetId,AcRefDet.Dr, AcRefDet.Cr, Narration.Narration,VoucherBillType.Pfix as Vcpfix,VoucherBillType.Name AS VcName, Billmast.BillNo + ISNULL(Narration.Narration,'') AS Particulars , AcMast.Name as RepresentativeName FROM Billmast "
                + dbNoLockString
                + " INNER JOIN AcRefDet "
                + dbNoLockString
                + " ON Billmast.BillmastId = AcRefDet.BillmastId AND AcRefDet.R = 0 INNER JOIN AcRefMast "
                + dbNoLockString
                + " ON AcRefmast.AcRefMastId = AcRefDet.AcRefMastId AND AcRefMast.R = 0 LEFT OUTER JOIN Narration "
                + dbNoLockString
                + " ON Billmast.BillmastId = Narration.BillMastId AND Narration.R = 0 INNER JOIN  VoucherBillType  "
                + dbNoLockString
                + " ON Billmast.VcTypeSubId = VoucherBillType.VoucherbilltypeId  left join billextra on billmast.billmastid = billextra.BillMastId and billextra.R = 0  Left join AcMast on billExtra.CollectorsubId = acmast.acmastid WHERE Billmast.R = 0 AND Billmast.T = 0 AND " + filterExpr + " ORDER BY Billmast.Dt,Billmast.TNo,AcRefMast.AcRefMastId";

      var db = new DataBase ();
      using(var cn = db.GetConnection())
        {
          dsLedger = db.ExecuteDataset (cn, CommandType.Text, sqlSing);
        }

      return dsLedger;
    }

    public decimal getAcRefSubBal (string filterExpr)
    {
      string sqlSing;
      string dbNoLockString = Settings.dbNoLockString;
      // Sums Cr minus Dr over AcRefSubSum for the caller's expression, with the lock string placed
      // directly before WHERE.
      sqlSing = "SELECT   SUM(Cr-Dr) AS BAL FROM AcRefSubSum " + dbNoLockString + "WHERE " + filterExpr;
      object balance;
      var db = new DataBase ();
      using(var cn = db.GetConnection())
        {
          balance = db.ExecuteScalar (cn, CommandType.Text, sqlSing);
        }

      // SUM over no rows gives DBNull, and a null scalar is also possible, so both map to a
      // balance of 0.
      return (balance == null || balance == System.DBNull.Value) ? 0 : decimal.Parse (balance.ToString ());
    }

    public DataSet getAcRefSubWiseClBalList (string filterExpr)
    {
      string strCmd;

      DataSet ds;
      // Closing balances per reference: details are summed per reference, HAVING drops settled
      // ones, and rows are ordered by bill date, then transaction number.
      strCmd = "SELECT AcRefMast.AcRefMastId, AcRefMast.RefNo, AcRefMast.BillDt,AcRefMast.PartyBillNo ,AcRefMast.PartyBilldt,  AcRefMast.BillAmt,AcRefMast.TNO,sum(AcRefDet.Cr-AcRefDet.Dr) as Bal FROM AcRefMast "
               + Settings.dbNoLockString + " INNER JOIN AcRefDet "
               + Settings.dbNoLockString + " ON AcRefMast.AcRefMastId = AcRefDet.AcRefMastId AND AcRefDet.R = 0 WHERE acRefMast.R = 0 AND AcRefMast.T = 0 AND " +
               filterExpr + " GROUP BY AcRefMast.AcRefMastId, AcRefMast.RefNo, AcRefMast.BillDt,AcRefMast.PartyBillNo ,AcRefMast.PartyBilldt, AcRefMast.BillAmt,AcRefMast.TNO HAVING sum(AcRefDet.Cr-AcRefDet.Dr) <> 0 ORDER BY AcRefMast.BillDt,AcRefMast.TNO";

      var db = new DataBase ();
      using(var cn = db.GetConnection())
        {
          ds = db.ExecuteDataset (cn, CommandType.Text, strCmd);
        }

      return ds;
    }

    public DataSet getAcRefWiseBalList (string filterExpr, string clDate)
    {
      string strCmd;

      DataSet ds;

      // DiffDays is the number of days from the bill date to clDate, so a bill dated 45 days
      // before clDate gives 45; ISNULL makes it 0 when the bill date is null. clDate goes inside a
      // quoted literal, so it must be a date string the server can parse.
      strCmd = "SELECT AcRefMast.AcRefMastId, AcRefMast.RefNo, AcRefMast.BillDt,sum(AcRefDet.Cr-AcRefDet.Dr) as Bal,AcSub.AcActId, AcSub.AcPfix,AcSub.Pfix,AcSub.Vcno,AcSub.Sfix,AcSub.Account, AcSub.AcMastId, AcSub.Name, AcSub.AcParentName, AcSub.AcPfix, ISNULL(datediff(d,AcRefMast.BillDt,'" +
               QuoteSqlValue (clDate) +
               "'),0) as DiffDays FROM AcRefMast INNER JOIN AcRefDet ON AcRefMast.AcRefMastId = AcRefDet.AcRefMastId AND AcRefDet.R = 0 INNER JOIN AcSub ON AcRefMast.AcSubId = AcSub.AcmastId WHERE acRefMast.R = 0 AND AcRefMast.T = 0 AND " +
               filterExpr + " GROUP BY AcRefMast.AcRefMastId,AcSub.AcActId,AcSub.AcPfix,AcSub.Pfix,AcSub.Vcno,AcSub.Sfix,AcSub.Account, AcSub.AcMastId, AcSub.Name,AcSub.AcParentName,AcSub.AcPfix ,AcRefMast.RefNo, AcRefMast.BillDt HAVING sum(AcRefDet.Cr-AcRefDet.Dr) <> 0 ORDER BY AcSub.AcPfix,AcSub.Pfix,AcSub.Vcno,AcSub.Sfix,AcRefMast.BillDt";

      var db = new DataBase ();
      using(var cn = db.GetConnection())
        {
          ds = db.ExecuteDataset (cn, CommandType.Text, strCmd);
        }

      return ds;

    }
    #endregion

    //doubles single quotes so a value stays inside its SQL string literal
    private static string QuoteSqlValue (string value)
    {
      return value == null ? null : value.Replace ("'", "''");
    }
  }
}

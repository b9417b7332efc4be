/*
 * Saves and reads opening balances for sub-accounts. updateOpBal walks the first table of the
 * passed DataSet and rewrites each row's debit, credit and amount columns according to its
 * AcSuperId value. It then issues one AcOP update per row, plus an AcExtra update for
 * share-capital rows. All of this runs on a single transaction that is committed only after the
 * last row. getAcSubOpBalList returns joined AcSub, AcOp and DepoSitView rows whose columns carry
 * the names updateOpBal reads, filtered and ordered by caller-supplied SQL fragments.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Collections;

using Common;
namespace DataAccess
{
    public class SubAccountOPBalDB
    {
        /// <summary>
        /// Returns true only after every row is written and committed; a failure is rethrown
        /// instead of returning false. The rows of the passed DataSet are changed in place, so the
        /// caller sees the rewritten OpAmt, OpCr and OpDr afterwards.
        /// </summary>
        public bool updateOpBal(System.Data.DataSet tempOpBalDs)
        {
            DataBase db = new DataBase();
            // Declared outside both try blocks so the outer finally can dispose it even when the
            // failure happens before or during BeginTransaction.
            IDbTransaction transaction = null;
            String strSQL = string.Empty;

            try
            {
                // The inner finally disposes this connection first, then the outer finally
                // disposes the transaction.
                IDbConnection cn = db.GetConnection();
                try
                {
                    transaction = cn.BeginTransaction(IsolationLevel.ReadCommitted);

                    Decimal diffAmt;
                    // One entry timestamp is read once, before the loop, and is stamped into EDT
                    // of every AcOP and AcExtra row updated in this call.
                    DateTime dt = db.GetEntrydt();
                    string dtStr = Common.Utility.CleanDateTime(dt.ToString());
                   
                    IEnumerator i = tempOpBalDs.Tables[0].Rows.GetEnumerator();
                    
                    while (i.MoveNext())
                    {
                        DataRow currentRow = ((DataRow)(i.Current));
                        // OpAmt must parse as a decimal for every row, even for rows in the
                        // default case whose result ignores it; a DBNull renders as an empty
                        // string and throws, ending the batch before Commit.
                        diffAmt = Decimal.Parse(currentRow["OpAmt"].ToString());

                        currentRow.BeginEdit();
                 
                        // The AcSuperId value decides which column a signed OpAmt lands in; for
                        // the first two groups a positive amount is a credit, for the next three a
                        // positive amount is a debit, and any other group keeps its debit and
                        // credit.
                        switch (currentRow["AcSuperId"].ToString())
                        {
                            case "#ACMASSHARECAPITAL":
                            case "#ACMASDEPOSITLIABILITIES":
                                // Example: OpAmt 500 gives OpCr 500 and OpDr 0; OpAmt -500 gives
                                // OpCr 0, OpDr 500 and OpAmt rewritten to 500, so the stored
                                // amount is never negative. Zero takes the else branch and leaves
                                // both columns 0.
                                if (diffAmt > 0)
                                {
                                    currentRow["OpCr"] = currentRow["OpAmt"];
                                    currentRow["OpDr"] = 0;
                                }
                                else
                                {
                                    currentRow["OpCr"] = 0;
                                    currentRow["OpDr"] = Math.Abs(diffAmt);
                                    currentRow["OpAmt"] = Math.Abs(diffAmt);
                                }
                                break;
                            case "#ACMASINVINSHARES":
                            case "#ACMASINVESTMENTS":
                            case "#ACMASINVINDEPOSITS":
                                // Mirror of the case above: OpAmt 300 becomes OpDr 300 with OpCr
                                // 0, and -300 becomes OpCr 300 with OpAmt stored as 300.
                                if (diffAmt > 0)
                                {
                                    currentRow["OpDr"] = currentRow["OpAmt"];
                                    currentRow["OpCr"] = 0;
                                }
                                else
                                {
                                    currentRow["OpDr"] = 0;
                                    currentRow["OpCr"] = Math.Abs(diffAmt);
                                    currentRow["OpAmt"] = Math.Abs(diffAmt);
                                }
                                break;
                            default:
                                // Other groups only recompute the amount; example: OpDr 200 and
                                // OpCr 450 give 200 - 450 = -250, stored as OpAmt 250. Both
                                // columns must parse as decimals.
                                diffAmt = Decimal.Parse(currentRow["OpDr"].ToString()) - Decimal.Parse(currentRow["OpCr"].ToString());
                                currentRow["OpAmt"] = Math.Abs(diffAmt);
                                break;
                        }
                        currentRow.EndEdit();

                        // OpInt through OpPInt are written back exactly as the row holds them;
                        // only OpAmt, OpCr and OpDr were changed above.
                        strSQL = "Update AcOP Set OpAmt = " + currentRow["OpAmt"] +
                            ", OpCr =" + currentRow["OpCr"] +
                            ", OpDr =" + currentRow["OpDr"] +
                            ", OpInt=" + currentRow["OpInt"] +
                            ", OpProduct =" + currentRow["OpProduct"] +
                            ", OpActualInt =" + currentRow["OpActualInt"] +
                            ", OpPaidInt =" + currentRow["OpPaidInt"] +
                            ", OpIntDiff =" + currentRow["OpIntDiff"] +
                            ", DivDue =" + currentRow["DivDue"] +
                            ", OpPInt = " + currentRow["OpPint"] + 
                            ", EDT ='" + dtStr + "'";
                        // Each date is added only when the row holds a value, so a null or DBNull
                        // leaves the stored OpIntDt or LastTranDt as it was instead of clearing
                        // it.
                        if (currentRow["OpIntDt"] != null && currentRow["OpIntDt"] != System.DBNull.Value)
                        {
                            strSQL = strSQL + ",OpIntDt = '" + Common.Utility.CleanDate(currentRow["OpIntDt"].ToString()) + "'";
                        }
                        if (currentRow["LastTranDt"] != null && currentRow["LastTranDt"] != System.DBNull.Value)
                        {
                            strSQL = strSQL + ",LastTranDt = '" + Common.Utility.CleanDate(currentRow["LastTranDt"].ToString()) + "'";
                        }
                        // Quotes in AcmastId are doubled to keep it inside the literal; only AcOP
                        // rows with R = 0 and T = 0 for that id are touched.
                        strSQL = strSQL + " WHERE R = 0 AND T = 0 AND AcmastId ='" + Convert.ToString(currentRow["AcmastId"]).Replace("'", "''") + "'";

                        // Runs on the shared transaction, so a failure on any later row leaves
                        // this update uncommitted too.
                        db.ExecuteNonQuery(transaction, CommandType.Text, strSQL);
                                                 
                        //for editing bmrno and bmrdt
                        if (currentRow["AcSuperId"].ToString() == "#ACMASSHARECAPITAL")
                        {
                            // BMRNo is always written; Convert.ToString turns a null or DBNull
                            // into an empty string, so a missing number stores an empty value.
                            strSQL = "Update AcExtra Set  BMRNO ='" +
                                Convert.ToString(currentRow["BMRNo"]).Replace("'", "''") + "' , EDT ='" +
                                dtStr + "'";

                            // BMRDT follows the same rule as the AcOP dates and is set only when
                            // present.
                            if (currentRow["BMRDT"] != null && currentRow["BMRDT"] != System.DBNull.Value)
                            {
                                strSQL = strSQL + ",BMRDT = '" + Common.Utility.CleanDate(currentRow["BMRDT"].ToString()) + "'";
                            }
                            strSQL = strSQL + " WHERE R = 0 AND T = 0 AND AcmastId ='" + Convert.ToString(currentRow["AcmastId"]).Replace("'", "''") + "'";
                            db.ExecuteNonQuery(transaction, CommandType.Text, strSQL);
                        }
                    }

                    // Reached only when every row succeeded; an exception above skips it, and the
                    // outer finally disposes the uncommitted transaction.
                    transaction.Commit();
                    return true;
                }
                finally
                {
                    if (cn != null)
                        cn.Dispose();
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

        /// <summary>
        /// condiString and orderString go in verbatim after WHERE and ORDER BY. Both must be
        /// non-empty, valid SQL written against the table names used here.
        /// </summary>
        public System.Data.DataSet getAcSubOpBalList(string condiString, string orderString)
        {
            DataBase db = new DataBase();

            // The inner join keeps only AcOp rows with R = 0. The left join keeps accounts that
            // have no DepoSitView row, and for those accounts IntToPr and DpAmt come back empty.
            // Settings.dbNoLockString is inserted after AcSub and AcOp.
            string commandTextString = "SELECT AcSub.AcMastId, AcSub.Account, AcSub.Name, " +
                " AcSub.AcOpenDt,AcOp.OpAmt, AcOp.OpCr, AcOp.OpDr, AcOp.OpInt, AcOp.OpProduct, AcOp.OpIntDt,AcOp.OpTDS,AcOp.OpTDSInt, " +
                "AcOp.OpActualInt, AcOp.OpPaidInt, AcOp.OpIntDiff, AcOp.BookBeginDT, AcOp.DivDue, " +
                " AcOp.LastTranDt, Acop.OpPInt,Acop.OpDmd,AcOp.AcOpId,AcSub.AcParentId,AcSub.AcSuperID,AcSub.AcActID, " +
                " DepoSitView.IntToPr, DepoSitView.DpAmt ,AcSub.BmrNo,AcSub.BmrDt " +
                " FROM AcSub " + Settings.dbNoLockString + " INNER JOIN AcOp " + Settings.dbNoLockString +
                " ON AcSub.AcMastId = AcOp.AcMastId AND AcOp.R = 0 " +
                "LEFT OUTER JOIN  DepoSitView ON AcSub.AcmastId = DepoSitView.AcmastID " +
                " WHERE " + condiString + " ORDER BY " + orderString;

            using (IDbConnection cn = db.GetConnection())
            {
                return db.ExecuteDataset(cn, CommandType.Text, commandTextString);
            }
        }
    }
}

namespace Common
{
    // The DataSets of transactions and items (db/main/410_vouchers.sql, 420_inventory.sql).
    internal static class TransactionTables
    {
        internal const string LogMastColumns = "LogMastId FactTableId FactTblName LogDesc" + DataSetSchema.Posted;

        /// <summary>
        /// VoucherDS and ProvTrDS share this list, so their bill tables have the same columns.
        /// </summary>
        internal const string BillmastColumns = "BillmastId BillNo Pfix Vcno:int Sfix NoMastId NoEntryType:int Dt:date Tm VcTypeId VcTypeSubId"
            + " VoFormType:int AcMastId AcHeadId AcSubId RefNo TotDr:decimal TotCr:decimal FactTableId ProvTrMastId ShrinkType:int SecId"
            + " Un UcId Uc AID AP" + DataSetSchema.Posted;

        /// <summary>Amounts and quantities start at 0, as in the database, so that sums over the rows add up.</summary>
        internal static void ZeroAmounts(System.Data.DataSet ds)
        {
            // Only decimal columns get 0, so int, date and text columns still default to DBNull.
            // DefaultValue fills only rows created after it is set.
            foreach (System.Data.DataTable table in ds.Tables)
                foreach (System.Data.DataColumn column in table.Columns)
                    if (column.DataType == typeof(decimal))
                        column.DefaultValue = 0m;
        }
    }

    public partial class VoucherDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, "Billmast", TransactionTables.BillmastColumns);
            DataSetSchema.AddTable(this, "BillExtra", "BillExtraId BillmastId DayBeginDt:date TotInt:decimal CollectorSubId" + DataSetSchema.Posted);
            DataSetSchema.AddTable(this, "Narration", "NarrationId BillmastId Narration NarrationK" + DataSetSchema.Posted);
            DataSetSchema.AddTable(this, "BillAdd", "BillAddId BillmastId PartyBillNo Name Add1 Add2 Add3 Post PinCode" + DataSetSchema.Posted);
            DataSetSchema.AddTable(this, "Voucher", "VoucherId BillmastId Dt:date VcTypeId VcTypeSubId AcMastId AcHeadId AcSubId DescAcMastId DescAcSubId"
                + " PrefixId Dr:decimal Cr:decimal Remark CqLeafNo SecId" + DataSetSchema.Posted);
            // Every quantity and amount here is decimal, so ZeroAmounts gives each one a default
            // of 0.
            DataSetSchema.AddTable(this, "BillDet", "BillDetId BillmastId VoucherId ItMastId Dt:date VcTypeId Qty:decimal MQty:decimal TQty:decimal"
                + " PurchQty:decimal SalesQty:decimal MPurchQty:decimal MSalesQty:decimal TPurchQty:decimal TSalesQty:decimal Rate:decimal"
                + " Amount:decimal Dr:decimal Cr:decimal Remark" + DataSetSchema.Posted);
            DataSetSchema.AddTable(this, "AcRefMast", "AcRefMastId RefNo BillDt:date DueDt:date BillAmt:decimal PartyBillNo PartyBillDt:date AcMastId"
                + " AcHeadId AcSubId ConAcMastId BillmastId VoucherId" + DataSetSchema.Posted);
            DataSetSchema.AddTable(this, "AcRefDet", "AcRefDetId AcRefMastId RefType:int AcMastId AcSubId BillmastId VoMastId VoucherId Dt:date"
                + " Dr:decimal Cr:decimal" + DataSetSchema.Posted);
            DataSetSchema.AddTable(this, "ItRefMast", "ItRefMastId ItMastId BillmastId TrackNo Barcode Dt:date ExpDt:date PurchRate:decimal"
                + " SaleRate:decimal VcTypeId AcMastId AcSubId PartyBillNo StockBookId SecId" + DataSetSchema.Posted);
            DataSetSchema.AddTable(this, "ItRefDet", "ItRefDetId ItRefMastId ItRefBaseId ItMastId BillmastId VoucherId Dt:date VcTypeId VcTypeSubId"
                + " AcMastId AcSubId ItAcMastId Qty:decimal PurchQty:decimal SalesQty:decimal PhyPurchQty:decimal PhySalesQty:decimal"
                + " Rate:decimal Amount:decimal Dr:decimal Cr:decimal RackId StockBookId WorkId Flag:int SecId" + DataSetSchema.Posted);
            DataSetSchema.AddTable(this, "CancelRule", "CancelRuleID FactId BillmastId Reason ReasonId" + DataSetSchema.Posted);
            DataSetSchema.AddTable(this, LogMast.TABLE, TransactionTables.LogMastColumns);
            // This runs after all the tables are added, because a table added after it would keep
            // DBNull defaults.
            TransactionTables.ZeroAmounts(this);
        }
    }

    public partial class ProvTrDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, "ProvTrMast", "ProvTrMastId BillmastId BillNo Pfix Vcno:int Sfix NoMastId NoEntryType:int Dt:date"
                + " FromDt:date ToDt:date VcTypeId SecId" + DataSetSchema.Posted);
            DataSetSchema.AddTable(this, "ProvTrDet", "ProvTrDetId ProvTrMastId BillmastId EffectCode IncomeExpAcMastID IncomeExpAcSubID"
                + " BalsheetAcMastID BalsheetAcSubID Dr:decimal Cr:decimal" + DataSetSchema.Posted);
            // The same columns as the Billmast of VoucherDS, under the table name "BillMast".
            DataSetSchema.AddTable(this, "BillMast", TransactionTables.BillmastColumns);
            TransactionTables.ZeroAmounts(this);
        }
    }

    public partial class ItemLevelDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, "ItemLevelMast", "ItemLevelMastId Dt:date RefNo" + DataSetSchema.Posted);
            DataSetSchema.AddTable(this, "ItemLevelDet", "ItemLevelDetId ItemLevelMastId ItMastId Dt:date MinQty:decimal MinRatePer:decimal"
                + " MaxQty:decimal MaxRatePer:decimal" + DataSetSchema.Posted);
            DataSetSchema.AddTable(this, LogMast.TABLE, TransactionTables.LogMastColumns);
            // MinQty, MaxQty and the rate percentages start at 0 through this call.
            TransactionTables.ZeroAmounts(this);
        }
    }

    public partial class ServiceItMastDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, "ItMast", "ItMastId CitCode ItName ItNameK Pname ItParentId Type:int UnitId ItVatGrpId TaxActId"
                + " PurchRate:decimal SaleRate:decimal Un" + DataSetSchema.Posted);
            // ServiceItMastDS does not call ZeroAmounts, so PurchRate and SaleRate default to
            // DBNull.
            DataSetSchema.AddTable(this, LogMast.TABLE, TransactionTables.LogMastColumns);
        }
    }
}

namespace Common
{
    // The accounting masters: accounts and groups (AcMast), sub-accounts, numbering series and masks.
    internal static class AccountTables
    {
        /// <summary>
        /// AccountDS, AccountGroupDS and SubAccountDS all use this list, so their AcMast tables
        /// have the same columns. The Posted columns come last.
        /// </summary>
        internal const string AcMast = "AcMastId Account AccountK Name ShortAc Type:int AcParentId AcSuperId AcActId RefAcmastId"
            + " DrCR:int BalSheet:int HasSubAc:int LinkSub:int BillToBill:int Inveffect:int ApplyTDS:int ShrinkType:int"
            + " PartyRefType:int DpIntCalcType:int PrintOrder:int Pname IsClosed:int AcOpenDt:date NoMastId NoEntryType:int"
            + " IsfromCenter:int NoLocId SecId Pfix Vcno:int Sfix Pzero PartyMastId BillmastId vatClassId VatHeadId"
            + " LnsCalcTmpId PaySalDmdMastID UcId" + DataSetSchema.Posted;

        /// <summary>
        /// These are the same LogMast columns as MasterTables.AddLogMast and
        /// TransactionTables.LogMastColumns; a column added here has to be added there too.
        /// </summary>
        internal const string LogMast = "LogMastId FactTableId FactTblName LogDesc" + DataSetSchema.Posted;
    }

    public partial class AccountDS
    {
        /// <summary>
        /// Only tables are added and no DataRelation, so the DataSet does not tie AcHdExtra or
        /// P20AcHdExtra rows to AcMast rows through AcMastId.
        /// </summary>
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, "AcMast", AccountTables.AcMast);
            DataSetSchema.AddTable(this, "AcHdExtra", "AcHdExtraID AcMastId isExpandSubAc:int IsLnUsedMast:int" + DataSetSchema.Posted);
            DataSetSchema.AddTable(this, "P20AcHdExtra", "P20AcHdExtraID AcMastId" + DataSetSchema.Posted);
            DataSetSchema.AddTable(this, "LogMast", AccountTables.LogMast);
        }
    }

    public partial class AccountGroupDS
    {
        partial void AddTables()
        {
            // The same AcMast columns as AccountDS, without its extra tables.
            DataSetSchema.AddTable(this, "AcMast", AccountTables.AcMast);
            DataSetSchema.AddTable(this, "LogMast", AccountTables.LogMast);
        }
    }

    public partial class AclistDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, "AcList", "AcListId AcParentId AcMastId" + DataSetSchema.Posted);
        }
    }

    public partial class SubAccountDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, "AcMast", AccountTables.AcMast);
            // Phone, pin and identity numbers are text columns, so leading zeros are kept.
            DataSetSchema.AddTable(this, "AcExtra", "AcExtraId AcMastId Salute Prelation DoorNo Add1 Add2 Add3 Post PinCode villageId"
                + " OfficePhoneCode OfficePhoneNo ResPhoneCode ResPhoneNo MobileNo Email ContactPerson BirthDt:date PartyNo TinNo EccNo"
                + " CstNo GSTNO PanNo AadharIdNo VoterIdNo PassportNo DlNo RationCrdNo AddProofType AcSubBaseId AcSubParentId PriPartyMastId CollectorSubId"
                + " ActiveType:int FreezeType:int HomeLocId MemberNo MemHdPfix MemShortAc BmrNo BmrDt:date LicExpDt:date" + DataSetSchema.Posted);
            // SubAccountDS does not call ZeroAmounts, so an opening amount that is not set stays
            // DBNull instead of 0.
            DataSetSchema.AddTable(this, "AcOp", "AcOpId AcMastId BookBeginDT:date OpAmt:decimal OpCr:decimal OpDr:decimal OpInt:decimal"
                + " OpPInt:decimal OpPaidInt:decimal OpActualInt:decimal OpIntDiff:decimal OpProduct:decimal OpDmd:decimal OpTDS:decimal"
                + " OpTDSInt:decimal DivDue:decimal OpIntDt:date LastTranDt:date SecId" + DataSetSchema.Posted);
            DataSetSchema.AddTable(this, "LogMast", AccountTables.LogMast);
        }
    }

    public partial class NomastDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, "NoMast", "NoMastId Name Abrv NoGenCode NoMastType:int BrPrefixType:int SecId" + DataSetSchema.Posted);
            DataSetSchema.AddTable(this, "NoConfig", "NoConfigId NoMastId Dt:date PrdTypeId Pfix Sfix NoEntryType:int ChkDupli:int"
                + " SQFillType:int EnablePfix:int SQPosition:int SQSaparator" + DataSetSchema.Posted);
            DataSetSchema.AddTable(this, "NoMastMask", "NoMastMaskId NoMastId NoMastType:int NoMaskId" + DataSetSchema.Posted);
            DataSetSchema.AddTable(this, "LogMast", AccountTables.LogMast);
        }
    }

    public partial class NoMaskDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, "NoMask", "NoMaskId Name NoGenCode NoWidth:int" + DataSetSchema.Posted);
            DataSetSchema.AddTable(this, "NoMaskDet", "NoMaskDetId NoMaskId NoElementType:int NoElementOrd:int ElementWidth:int"
                + " PrefixChar SqFillType:int Saparator SaparatorPosition:int" + DataSetSchema.Posted);
            DataSetSchema.AddTable(this, "LogMast", AccountTables.LogMast);
        }
    }

    public partial class RepAcLinkDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, "RepAcLink", "RepAcLinkId AcMastId DispName DispNameK PrintOrder:int" + DataSetSchema.Posted);
            DataSetSchema.AddTable(this, "RepAcLinkDet", "RepAcLinkDetId RepAcLinkId AcMastId AcHeadId" + DataSetSchema.Posted);
        }
    }

    public partial class NarrationMastDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, "NarrationMast", "NarrationMastId NarrationU VcTypeId UN" + DataSetSchema.Posted);
        }
    }

    public partial class CalcTmpDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, "CalcTmpM", "CalcTmpMId Dt:date TmpName UN" + DataSetSchema.Posted);
            DataSetSchema.AddTable(this, "CalcTmpD", "CalcTmpDId CalcTmpMId CalcType:int PrcntRate:decimal Amount:decimal AmountType:int"
                + " PrdSlabTrId AcMastId PrintOrder:int" + DataSetSchema.Posted);
        }
    }

    public partial class PrdSlabTrDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, "PrdSlabTr", "PrdSlabTrId Name Dt:date PrdSlabTypeId GQOperatorID FLimit:decimal TLimit:decimal"
                + " IntwlPrd:int IntwlPrdtype" + DataSetSchema.Posted);
            DataSetSchema.AddTable(this, "PrdSlabTrDet", "PrdSlabTrDetId PrdSlabTrId Name FPrd:int TPrd:int FAmt:decimal TAmt:decimal"
                + " Rate:decimal PrdSlSubType Provision1:decimal Provision2:decimal PrintOrder:int" + DataSetSchema.Posted);
        }
    }

    public partial class TaxActDS
    {
        partial void AddTables()
        {
            // The table names come from the TaxActDS constants, so code that looks tables up by
            // TaxAct_TABLE or LogMast_TABLE finds these.
            DataSetSchema.AddTable(this, TaxAct_TABLE, "TaxActId Name TaxCode GS Remarks" + DataSetSchema.Posted);
            DataSetSchema.AddTable(this, LogMast_TABLE, AccountTables.LogMast);
        }
    }
}

namespace Common
{
    // The DataSets of the generic masters, codes, places, company and locations (db/main/2xx_*.sql; Company and LocSec in 010_core.sql).
    internal static class MasterTables
    {
        /// <summary>The description of the last change of the fact row (db table LogMast).</summary>
        internal static void AddLogMast(System.Data.DataSet ds)
        {
            // Each DataSet that records a change description gets its LogMast table from this one
            // method, so all of these tables share one set of columns.
            DataSetSchema.AddTable(ds, LogMast.TABLE, "LogMastId FactTableId FactTblName LogDesc" + DataSetSchema.Posted);
        }

        /// <summary>
        /// AllMast has no Posted columns, so each caller has to append DataSetSchema.Posted, as
        /// AllmastDS and BillSetDS do.
        /// </summary>
        internal const string AllMast = "AllMastId Name NameK Pname PrintOrder:int AllParentId AllSuperId AllActId AllGrpCode AllLinkId InheritId EntityId NoMastId Pfix SecId Type:int";
    }

    public partial class AllmastDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, "Allmast", MasterTables.AllMast + DataSetSchema.Posted);
            MasterTables.AddLogMast(this);
        }
    }

    public partial class AllListDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, "AllList", "AllListId AllParentId AllMastId" + DataSetSchema.Posted);
        }
    }

    public partial class BillSetDS
    {
        partial void AddTables()
        {
            // The same Allmast columns as AllmastDS, so rows of this table have the same shape in
            // both DataSets.
            DataSetSchema.AddTable(this, "Allmast", MasterTables.AllMast + DataSetSchema.Posted);
            // Each piece ends with a space. Without it, the last name of one piece and the first
            // name of the next run together into one column.
            DataSetSchema.AddTable(this, "BillTypeSet", "BillTypeSetId AllMastId AcMastId AcSubId AcHeadId IsFixedParty:int TradeId ToTradeId TradeHeadTypeId " +
                "RoundHeadId RoundoffType:int Cons2BillTypeId PriceListId GwnPriceLstId IsLineNar:int IsSelectedRight:int IsValidLicenece:int LayoutType:int " +
                "LockAfterPrint:int OverRide:int SaveType:int IsPrg:int MethodName Amount:decimal RepName RepTitle" + DataSetSchema.Posted);
            MasterTables.AddLogMast(this);
        }
    }

    public partial class PlCodeMastDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, "Plcodemast", "PlcodemastId PLCodeName NameK PLParentId PLEntityId PLCode IntCode:int StrCode DecValue:decimal IsAllow:int Remark Type:int" + DataSetSchema.Posted);
            MasterTables.AddLogMast(this);
        }
    }

    public partial class PlaceMastDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, PlaceMast.TABLE, "PlaceMastId PlaceName PlaceNameK PlaceParentId" + DataSetSchema.Posted);
            MasterTables.AddLogMast(this);
        }
    }

    public partial class VehicleMastDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, "VehicleMast", "VehicleMastId VehicleNo VehicleName MenuItemId" + DataSetSchema.Posted);
            MasterTables.AddLogMast(this);
        }
    }

    public partial class LangDictDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, "LangDict", "LangDictId EngWord LangWord Lang" + DataSetSchema.Posted);
        }
    }

    public partial class CommentMastDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, "CommentMast", "CommentMastId FactTableId Dt:date Note Un" + DataSetSchema.Posted);
        }
    }

    public partial class TemplePartyMastDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, PartyMastTemple_TABLE, "PartyMastTempleId PartyNo Name NameK GodCategoryId Star Remark" + DataSetSchema.Posted);
        }
    }

    public partial class CompanyDS
    {
        partial void AddTables()
        {
            // VersionDt, OldVersionDt, LastLogDt and the two lock dates are DateTime columns.
            // MajorVer and ScriptVer are text.
            DataSetSchema.AddTable(this, "Company", "CompanyId CompanyName ActivePhid SoftwareId AisCustomerId SupportTeamId MajorVer ScriptVer " +
                "VersionDt:date OldVersionDt:date LastLogDt:date sendTno LastSendTNo AddLockDt:date EditLockDt:date" + DataSetSchema.Posted);
        }
    }

    public partial class LocDS
    {
        partial void AddTables()
        {
            // The names must match across the whole concatenation; a lost space between pieces
            // silently merges two columns.
            DataSetSchema.AddTable(this, "locSec", "LocSecId Name MailName ShortName BrPfix AcActId locKindId villageId IsLoc:int IsSec:int IsHO:int IsCore:int " +
                "isCorpOff:int IsExtention:int IsOnline:int YearStartDt:date YearEndDt:date BookBeginDT:date DoorNo Add1 Add2 Add3 Post Pincode PhoneCode PhoneNo " +
                "MobileNo Email" + DataSetSchema.Posted);
            // LocSecK holds the language columns of a location, one row per LocSecId and Lang,
            // linked through LocSecId.
            DataSetSchema.AddTable(this, "LocSecK", "LocSecKId LocSecId Lang NameK MailNameK Add1K Add2K Add3K PostK RptFoot1K RptFoot2K RptFoot3K " +
                "RptFoot4K RptFoot5K RptFoot6K RptFinFoot1K RptFinFoot2K RptFinFoot3K RptFinFoot4K RptFinFoot5K" + DataSetSchema.Posted);
            MasterTables.AddLogMast(this);
        }
    }

    public partial class KindDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, "locKind", "locKindId Name Type:int" + DataSetSchema.Posted);
            MasterTables.AddLogMast(this);
        }
    }
}

using System.Data;

namespace Common
{
    // The typed DataSets that the front end posts; their tables and columns match the database (db/).
    public partial class AccountDS : DataSet
    {
        public AccountDS()
        {
            DataSetName = "AccountDS";
        }
    }

    public partial class AccountGroupDS : DataSet
    {
        public AccountGroupDS()
        {
            DataSetName = "AccountGroupDS";
        }
    }

    public partial class AclistDS : DataSet
    {
        public AclistDS()
        {
            DataSetName = "AclistDS";
        }
    }

    public partial class AllListDS : DataSet
    {
        public AllListDS()
        {
            DataSetName = "AllListDS";
        }
    }

    public partial class AllmastDS : DataSet
    {
        public AllmastDS()
        {
            DataSetName = "AllmastDS";
        }
    }

    public partial class BillSetDS : DataSet
    {
        public BillSetDS()
        {
            DataSetName = "BillSetDS";
        }
    }

    public partial class CalcTmpDS : DataSet
    {
        public CalcTmpDS()
        {
            DataSetName = "CalcTmpDS";
        }
    }

    public partial class CommentMastDS : DataSet
    {
        public CommentMastDS()
        {
            DataSetName = "CommentMastDS";
        }
    }

    public partial class CompanyDS : DataSet
    {
        public CompanyDS()
        {
            DataSetName = "CompanyDS";
        }
    }

    public partial class ConfigCategoryDS : DataSet
    {
        public ConfigCategoryDS()
        {
            DataSetName = "ConfigCategoryDS";
        }
    }

    public partial class ConfigMastDS : DataSet
    {
        public ConfigMastDS()
        {
            DataSetName = "ConfigMastDS";
        }
    }

    public partial class ConfigRuleDS : DataSet
    {
        public ConfigRuleDS()
        {
            DataSetName = "ConfigRuleDS";
        }
    }

    public partial class DataForBrDS : DataSet
    {
        public DataForBrDS()
        {
            DataSetName = "DataForBrDS";
        }
    }

    public partial class FormDS : DataSet
    {
        public FormDS()
        {
            DataSetName = "FormDS";
        }
    }

    public partial class InstallerNoteDS : DataSet
    {
        public InstallerNoteDS()
        {
            DataSetName = "InstallerNoteDS";
        }
    }

    public partial class InteropDataExportDS : DataSet
    {
        public InteropDataExportDS()
        {
            DataSetName = "InteropDataExportDS";
        }
    }

    public partial class ItemLevelDS : DataSet
    {
        public ItemLevelDS()
        {
            DataSetName = "ItemLevelDS";
        }
    }

    public partial class KindDS : DataSet
    {
        public KindDS()
        {
            DataSetName = "KindDS";
        }
    }

    public partial class LangDictDS : DataSet
    {
        public LangDictDS()
        {
            DataSetName = "LangDictDS";
        }
    }

    public partial class LocDS : DataSet
    {
        public LocDS()
        {
            DataSetName = "LocDS";
        }
    }

    public partial class MenuDesignerItemDS : DataSet
    {
        public MenuDesignerItemDS()
        {
            DataSetName = "MenuDesignerItemDS";
        }
    }

    public partial class MenuItemDS : DataSet
    {
        public MenuItemDS()
        {
            DataSetName = "MenuItemDS";
        }
    }

    public partial class MenuPakageDS : DataSet
    {
        public MenuPakageDS()
        {
            DataSetName = "MenuPakageDS";
        }
    }

    public partial class MetaTableDS : DataSet
    {
        public MetaTableDS()
        {
            DataSetName = "MetaTableDS";
        }
    }

    public partial class NarrationMastDS : DataSet
    {
        public NarrationMastDS()
        {
            DataSetName = "NarrationMastDS";
        }
    }

    public partial class NoMaskDS : DataSet
    {
        public NoMaskDS()
        {
            DataSetName = "NoMaskDS";
        }
    }

    public partial class NomastDS : DataSet
    {
        public NomastDS()
        {
            DataSetName = "NomastDS";
        }
    }

    public partial class PinMastDS : DataSet
    {
        public PinMastDS()
        {
            DataSetName = "PinMastDS";
        }
    }

    public partial class PlCodeMastDS : DataSet
    {
        public PlCodeMastDS()
        {
            DataSetName = "PlCodeMastDS";
        }
    }

    public partial class PlaceMastDS : DataSet
    {
        public PlaceMastDS()
        {
            DataSetName = "PlaceMastDS";
        }
    }

    public partial class PrdSlabTrDS : DataSet
    {
        public PrdSlabTrDS()
        {
            DataSetName = "PrdSlabTrDS";
        }
    }

    public partial class ProvTrDS : DataSet
    {
        public ProvTrDS()
        {
            DataSetName = "ProvTrDS";
        }
    }

    public partial class RelationData : DataSet
    {
        public RelationData()
        {
            DataSetName = "RelationData";
        }
    }

    public partial class RepAcLinkDS : DataSet
    {
        public RepAcLinkDS()
        {
            DataSetName = "RepAcLinkDS";
        }
    }

    public partial class ReportDS : DataSet
    {
        public ReportDS()
        {
            DataSetName = "ReportDS";
        }
    }

    public partial class ReportDetDS : DataSet
    {
        public ReportDetDS()
        {
            DataSetName = "ReportDetDS";
        }
    }

    public partial class ServiceItMastDS : DataSet
    {
        public ServiceItMastDS()
        {
            DataSetName = "ServiceItMastDS";
        }
    }

    public partial class SubAccountDS : DataSet
    {
        public SubAccountDS()
        {
            DataSetName = "SubAccountDS";
        }
    }

    public partial class SupportLogDS : DataSet
    {
        public const string SupportLog_TABLE = "SupportLog";
        public const string SupportLogId_FLD = "SupportLogId";
        public SupportLogDS()
        {
            DataSetName = "SupportLogDS";
        }
    }

    public partial class TableReportDS : DataSet
    {
        public const string GQTblMast_TABLE = "GQTblMast";
        public const string GQTblMastId_FLD = "GQTblMastId";
        public TableReportDS()
        {
            DataSetName = "TableReportDS";
        }
    }

    public partial class TaxActDS : DataSet
    {
        public const string TaxAct_TABLE = "TaxAct";
        public const string LogMast_TABLE = "LogMast";
        public const string TaxActId_FLD = "TaxActId";
        public TaxActDS()
        {
            DataSetName = "TaxActDS";
        }
    }

    public partial class TemplePartyMastDS : DataSet
    {
        public const string PartyMastTemple_TABLE = "PartyMastTemple";
        public const string PartyMastTempleId_FLD = "PartyMastTempleId";
        public TemplePartyMastDS()
        {
            DataSetName = "TemplePartyMastDS";
        }
    }

    public partial class UserDS : DataSet
    {
        public UserDS()
        {
            DataSetName = "UserDS";
        }
    }

    public partial class UserMenuItemDS : DataSet
    {
        public UserMenuItemDS()
        {
            DataSetName = "UserMenuItemDS";
        }
    }

    public partial class UserRoleDS : DataSet
    {
        public UserRoleDS()
        {
            DataSetName = "UserRoleDS";
        }
    }

    public partial class VehicleMastDS : DataSet
    {
        public VehicleMastDS()
        {
            DataSetName = "VehicleMastDS";
        }
    }

    public partial class VoucherDS : DataSet
    {
        public VoucherDS()
        {
            DataSetName = "VoucherDS";
        }
    }
}

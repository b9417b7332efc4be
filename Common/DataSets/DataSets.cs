using System.Data;

namespace Common
{
    // The typed DataSets that the front end posts. Each one's tables and columns, matching the database (db/),
    // are added by its AddTables in the file of its area.
    public partial class AccountDS : DataSet
    {
        /// <summary>
        /// Each constructor runs AddTables. The serialization constructors of PinMastDS and
        /// DataForBrDS do not, and get their tables from the stream.
        /// </summary>
        public AccountDS()
        {
            // DataSetName is the root element name when the DataSet is written as XML, and it is
            // set to the class name in every DataSet here.
            DataSetName = "AccountDS";
            // AddTables is a partial method: if no part of the class defines it, the compiler
            // drops this call and the DataSet is built with no tables.
            AddTables();
        }

        /// <summary>
        /// A partial void method with no access modifier can be defined in at most one other part
        /// of the class.
        /// </summary>
        partial void AddTables();
    }

    public partial class AccountGroupDS : DataSet
    {
        public AccountGroupDS()
        {
            DataSetName = "AccountGroupDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class AclistDS : DataSet
    {
        public AclistDS()
        {
            DataSetName = "AclistDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class AllListDS : DataSet
    {
        public AllListDS()
        {
            DataSetName = "AllListDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class AllmastDS : DataSet
    {
        public AllmastDS()
        {
            DataSetName = "AllmastDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class BillSetDS : DataSet
    {
        public BillSetDS()
        {
            DataSetName = "BillSetDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class CalcTmpDS : DataSet
    {
        public CalcTmpDS()
        {
            DataSetName = "CalcTmpDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class CommentMastDS : DataSet
    {
        public CommentMastDS()
        {
            DataSetName = "CommentMastDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class CompanyDS : DataSet
    {
        public CompanyDS()
        {
            DataSetName = "CompanyDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class ConfigCategoryDS : DataSet
    {
        public ConfigCategoryDS()
        {
            DataSetName = "ConfigCategoryDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class ConfigMastDS : DataSet
    {
        public ConfigMastDS()
        {
            DataSetName = "ConfigMastDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class ConfigRuleDS : DataSet
    {
        public ConfigRuleDS()
        {
            DataSetName = "ConfigRuleDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class DataForBrDS : DataSet
    {
        /// <summary>
        /// DataForBrDS also has a serialization constructor that skips AddTables, so a change to
        /// its tables applies only to instances built here.
        /// </summary>
        public DataForBrDS()
        {
            DataSetName = "DataForBrDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class FormDS : DataSet
    {
        public FormDS()
        {
            DataSetName = "FormDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class InstallerNoteDS : DataSet
    {
        public InstallerNoteDS()
        {
            DataSetName = "InstallerNoteDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class InteropDataExportDS : DataSet
    {
        public InteropDataExportDS()
        {
            DataSetName = "InteropDataExportDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class ItemLevelDS : DataSet
    {
        public ItemLevelDS()
        {
            DataSetName = "ItemLevelDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class KindDS : DataSet
    {
        public KindDS()
        {
            DataSetName = "KindDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class LangDictDS : DataSet
    {
        public LangDictDS()
        {
            DataSetName = "LangDictDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class LocDS : DataSet
    {
        public LocDS()
        {
            DataSetName = "LocDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class MenuDesignerItemDS : DataSet
    {
        public MenuDesignerItemDS()
        {
            DataSetName = "MenuDesignerItemDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class MenuItemDS : DataSet
    {
        public MenuItemDS()
        {
            DataSetName = "MenuItemDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class MenuPakageDS : DataSet
    {
        public MenuPakageDS()
        {
            DataSetName = "MenuPakageDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class MetaTableDS : DataSet
    {
        public MetaTableDS()
        {
            DataSetName = "MetaTableDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class NarrationMastDS : DataSet
    {
        public NarrationMastDS()
        {
            DataSetName = "NarrationMastDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class NoMaskDS : DataSet
    {
        public NoMaskDS()
        {
            DataSetName = "NoMaskDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class NomastDS : DataSet
    {
        public NomastDS()
        {
            DataSetName = "NomastDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class PinMastDS : DataSet
    {
        /// <summary>
        /// The same applies to PinMastDS: the serialization constructor takes its tables from the
        /// stream, not from AddTables.
        /// </summary>
        public PinMastDS()
        {
            DataSetName = "PinMastDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class PlCodeMastDS : DataSet
    {
        public PlCodeMastDS()
        {
            DataSetName = "PlCodeMastDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class PlaceMastDS : DataSet
    {
        public PlaceMastDS()
        {
            DataSetName = "PlaceMastDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class PrdSlabTrDS : DataSet
    {
        public PrdSlabTrDS()
        {
            DataSetName = "PrdSlabTrDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class ProvTrDS : DataSet
    {
        public ProvTrDS()
        {
            DataSetName = "ProvTrDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class RelationData : DataSet
    {
        public RelationData()
        {
            DataSetName = "RelationData";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class RepAcLinkDS : DataSet
    {
        public RepAcLinkDS()
        {
            DataSetName = "RepAcLinkDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class ReportDS : DataSet
    {
        public ReportDS()
        {
            DataSetName = "ReportDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class ReportDetDS : DataSet
    {
        public ReportDetDS()
        {
            DataSetName = "ReportDetDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class ServiceItMastDS : DataSet
    {
        public ServiceItMastDS()
        {
            DataSetName = "ServiceItMastDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class SubAccountDS : DataSet
    {
        public SubAccountDS()
        {
            DataSetName = "SubAccountDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class SupportLogDS : DataSet
    {
        /// <summary>
        /// The table and key names are constants, so AddTables and the code that reads the table
        /// use one spelling.
        /// </summary>
        public const string SupportLog_TABLE = "SupportLog";
        public const string SupportLogId_FLD = "SupportLogId";
        public SupportLogDS()
        {
            DataSetName = "SupportLogDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class TableReportDS : DataSet
    {
        /// <summary>
        /// GQTblMast_TABLE names the table created in AddTables; renaming it changes the table name
        /// for every caller.
        /// </summary>
        public const string GQTblMast_TABLE = "GQTblMast";
        public const string GQTblMastId_FLD = "GQTblMastId";
        public TableReportDS()
        {
            DataSetName = "TableReportDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class TaxActDS : DataSet
    {
        /// <summary>
        /// These names are used as the table names by AddTables, so they have to stay equal to the
        /// database table names.
        /// </summary>
        public const string TaxAct_TABLE = "TaxAct";
        public const string LogMast_TABLE = "LogMast";
        public const string TaxActId_FLD = "TaxActId";
        public TaxActDS()
        {
            DataSetName = "TaxActDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class TemplePartyMastDS : DataSet
    {
        /// <summary>
        /// PartyMastTemple_TABLE is also the name AddTables gives the table.
        /// </summary>
        public const string PartyMastTemple_TABLE = "PartyMastTemple";
        public const string PartyMastTempleId_FLD = "PartyMastTempleId";
        public TemplePartyMastDS()
        {
            DataSetName = "TemplePartyMastDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class UserDS : DataSet
    {
        public UserDS()
        {
            DataSetName = "UserDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class UserMenuItemDS : DataSet
    {
        public UserMenuItemDS()
        {
            DataSetName = "UserMenuItemDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class UserRoleDS : DataSet
    {
        public UserRoleDS()
        {
            DataSetName = "UserRoleDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class VehicleMastDS : DataSet
    {
        public VehicleMastDS()
        {
            DataSetName = "VehicleMastDS";
            AddTables();
        }

        partial void AddTables();
    }

    public partial class VoucherDS : DataSet
    {
        public VoucherDS()
        {
            DataSetName = "VoucherDS";
            AddTables();
        }

        partial void AddTables();
    }
}

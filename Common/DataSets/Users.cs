namespace Common
{
    // Users, roles, menus, forms and configuration (db/main/300_users.sql, 310_config.sql and 010_core.sql).
    internal static class UserTables
    {
        /// <summary>
        /// Each table is a space-separated list of column names, and a name may carry a type suffix
        /// such as ":int" or ":date". Posted is appended straight after the last name, with no
        /// space added here.
        /// </summary>
        internal const string AppUser = "AppUserID AppUserName fullname PassWord SecurePwd HomeLocId HOmeSecId RuleSetID PartyMastId"
            + " IsAllLoc:int IsAllSec:int IsOnlyView:int IsSelectedEntry:int IsSelectedView:int IsInActive:int LastLogDt:date"
            + " LastLogSystem PwdExpDt:date PwdExpDays:int PrintOrder:int" + DataSetSchema.Posted;

        internal const string LogMast = "LogMastId FactTableId FactTblName LogDesc" + DataSetSchema.Posted;

        /// <summary>
        /// Starts with a space so it can be appended right after another column name; without it
        /// the two names would run together. UserM and both menu tables share it, so their rights
        /// columns are always the same.
        /// </summary>
        internal const string Rights = " MISelect:int MIInsert:int MIModify:int MIDelete:int MIPrint:int MIViewAdv:int MIPost:int";

        /// <summary>
        /// UserMenuItemDS and UserRoleDS both use this list, so their UserM tables always have the
        /// same columns.
        /// </summary>
        internal const string UserM = "UserMID AppUserID RolemastID MenuItemID Type:int" + Rights + DataSetSchema.Posted;

        /// <summary>
        /// MenuDesignerItem and MenuItem get the same columns and differ only in the id column
        /// passed in, so a column added here reaches both tables.
        /// </summary>
        internal static string Menu(string idColumn)
        {
            return idColumn + " SoftwareId MenuName MenuDesc AppUserID ParentId MenuHeadId Type:int FormType:int FormId ReportId GQRptMastID"
                + " CrystalFileName MethodName Parameter Parameter1 Parameter2 Parameter3 ParamCount:int HasMdiParent:int" + Rights
                + " RightsFor AuthenticationModule ModuleName FromTable SelectCondi EnableOption:int ShortCut BreakBar:int DesignedBy"
                + " CreatedBy Qa TestBy PrintOrder:int" + DataSetSchema.Posted;
        }
    }

    public partial class UserDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, "AppUser", UserTables.AppUser);
            // LogMast is added to most of these DataSets with the same columns, all taken from the
            // one shared list.
            DataSetSchema.AddTable(this, "LogMast", UserTables.LogMast);
        }
    }

    public partial class UserMenuItemDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, "AppUser", UserTables.AppUser);
            DataSetSchema.AddTable(this, "UserRole", "UserRoleID AppUserID RolemastID" + DataSetSchema.Posted);
            DataSetSchema.AddTable(this, "UserM", UserTables.UserM);
            DataSetSchema.AddTable(this, "AcPermission", "AcPermissionId AppUserID UserMId MenuItemId FactTableId" + DataSetSchema.Posted);
            DataSetSchema.AddTable(this, "LogMast", UserTables.LogMast);
        }
    }

    public partial class UserRoleDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, "Rolemast", "RolemastID RoleName" + DataSetSchema.Posted);
            DataSetSchema.AddTable(this, "UserM", UserTables.UserM);
            DataSetSchema.AddTable(this, "LogMast", UserTables.LogMast);
        }
    }

    public partial class MenuDesignerItemDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, "Software", "SoftwareId SoftwareName" + DataSetSchema.Posted);
            DataSetSchema.AddTable(this, "MenuDesignerItem", UserTables.Menu("MenuDesignerItemID"));
            DataSetSchema.AddTable(this, "LogMast", UserTables.LogMast);
        }
    }

    public partial class MenuItemDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, "Software", "SoftwareId SoftwareName" + DataSetSchema.Posted);
            DataSetSchema.AddTable(this, "MenuItem", UserTables.Menu("MenuItemID"));
            DataSetSchema.AddTable(this, "LogMast", UserTables.LogMast);
        }
    }

    public partial class MenuPakageDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, "PakageMast", "PakageMastId Name" + DataSetSchema.Posted);
            DataSetSchema.AddTable(this, "LogMast", UserTables.LogMast);
        }
    }

    public partial class FormDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, "Form", "FormId Remark" + DataSetSchema.Posted);
        }
    }

    public partial class ReportDetDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, "Report", "ReportId FormId Remark" + DataSetSchema.Posted);
        }
    }

    public partial class ConfigMastDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, "ConfigMast", "ConfigMastID ConfigName ConfigNo:int ConfigCategoryId ConfigKind ConfigType Type:int"
                + " ValueType NumValue:decimal CharValue CharSubValue DtValue:date AnyValue ErrorMessage Remark ParentId RuleSetID Inbuilt:int"
                + " IsRisk:int SoftwareIdList" + DataSetSchema.Posted);
            DataSetSchema.AddTable(this, "LogMast", UserTables.LogMast);
        }
    }

    public partial class ConfigCategoryDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, "ConfigCategory", "ConfigCategoryId Name ParentId Type:int" + DataSetSchema.Posted);
        }
    }

    public partial class ConfigRuleDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, "RuleSet", "RuleSetID RuleSetName" + DataSetSchema.Posted);
            // UserConfig repeats the value columns of ConfigMast, ValueType through AnyValue, with
            // the same names and types.
            DataSetSchema.AddTable(this, "UserConfig", "UserConfigId ConfigMastID AppUserID RuleSetID RolemastID AcActId AcMastId AcSuperId"
                + " ConfigLocId ConfigSecId ConfigKindFieldName ConfigKindFieldValue ConfigDt:date ValueType NumValue:decimal CharValue"
                + " CharSubValue DtValue:date AnyValue ParentId" + DataSetSchema.Posted);
            DataSetSchema.AddTable(this, "LogMast", UserTables.LogMast);
        }
    }
}

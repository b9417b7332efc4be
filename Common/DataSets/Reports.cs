namespace Common
{
    public partial class ReportDS
    {
        partial void AddTables()
        {
            // GQRptTbl links a report to a table through GQTblMastId; the GQTblMast table itself
            // is in TableReportDS.
            DataSetSchema.AddTable(this, "GQRptMast", "GQRptMastId ReportName Remark" + DataSetSchema.Posted);
            DataSetSchema.AddTable(this, "GQRptTbl", "GQRptTblId GQRptMastId GQTblMastId" + DataSetSchema.Posted);
        }
    }

    public partial class TableReportDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, GQTblMast_TABLE, "GQTblMastId TableName Alias" + DataSetSchema.Posted);
            // Type and ControlType are text here, unlike the Type:int of the masters.
            DataSetSchema.AddTable(this, "GQField", "GQFieldId GQTblMastId FieldName DisplayName Type ControlType IsIdField:int QueryString IsAutoFill:int GQOperatorId" + DataSetSchema.Posted);
        }
    }

    public partial class MetaTableDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, "MetaTable", "MetaTableId MetaTableName FieldListType" + DataSetSchema.Posted);
            DataSetSchema.AddTable(this, "MetaField", "MetaFieldId MetaTableId FieldName DisplayName" + DataSetSchema.Posted);
        }
    }

    public partial class InteropDataExportDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, "IntExportMast", "IntExportMastId Name ExportFile" + DataSetSchema.Posted);
            DataSetSchema.AddTable(this, "IntExportDet", "IntExportDetId IntExportMastId FieldName ColName ColOrder:int" + DataSetSchema.Posted);
            // The same LogMast columns as MasterTables.AddLogMast, written out inline, so a change
            // to one has to be copied to the other.
            DataSetSchema.AddTable(this, LogMast.TABLE, "LogMastId FactTableId FactTblName LogDesc" + DataSetSchema.Posted);
        }
    }

    public partial class InstallerNoteDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, "InstallerNote", "InstallerNoteId ModuleId DevDesc" + DataSetSchema.Posted);
        }
    }

    public partial class SupportLogDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, SupportLog_TABLE, "SupportLogId SupportTeamId CallDt:date ContactName Subject Remark" + DataSetSchema.Posted);
        }
    }
}

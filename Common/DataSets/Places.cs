namespace Common
{
    public partial class PinMastDS
    {
        partial void AddTables()
        {
            DataSetSchema.AddTable(this, PinMast.TABLE, "PinMastId PinCode Post PostK DistrictId" + DataSetSchema.Posted);
        }
    }
}

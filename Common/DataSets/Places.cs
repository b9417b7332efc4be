using System;
using System.Runtime.Serialization;

namespace Common
{
    // Serializable: a branch sends it to the head office's methods (VPN_HelperDB.saveToBusiness, fillServerData).
    [Serializable]
    public partial class PinMastDS
    {
        protected PinMastDS(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        partial void AddTables()
        {
            DataSetSchema.AddTable(this, PinMast.TABLE, "PinMastId PinCode Post PostK DistrictId" + DataSetSchema.Posted);
        }
    }
}

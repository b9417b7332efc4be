using System;
using System.Runtime.Serialization;

namespace Common
{
    // Head office to branches (db/main/600_sync.sql): the data to distribute and one row per receiving location.
    // Serializable: VPN_HelperDB.sendDataForBR sends it to the head office.
    [Serializable]
    public partial class DataForBrDS
    {
        protected DataForBrDS(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        partial void AddTables()
        {
            DataSetSchema.AddTable(this, "DataForBR", "DataForBrId NotifyID FactTable FactTableId FactEdt:date ByteData:bytes SeqNo:long" + DataSetSchema.Posted);
            DataSetSchema.AddTable(this, "DataForBRDet", "DataForBRDetID DataForBrId DistLocId IsSync:int" + DataSetSchema.Posted);
        }
    }
}

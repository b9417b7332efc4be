using System;
using System.Data;
using VPNConnectionService;

namespace DataAccess
{
    /// <summary>
    /// The branch's side of the head-office service: sends queued data and runs DataAccess methods on the
    /// head office, at the URL that VPN_HelperDB.getVPN_URL() reads from the configuration.
    /// </summary>
    public class VPN_ServerHelperDB
    {
        private object call(string operation, string classWithNamespace, string methodName, ref object[] objParameters)
        {
            VPNServiceClient client = new VPNServiceClient(new VPN_HelperDB().getVPN_URL());
            return client.Call(operation, classWithNamespace, methodName, ref objParameters);
        }

        private object invoke(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            return call("Invoke", classWithNamespace, methodName, ref objParameters);
        }

        private object invoke(string classWithNamespace, string methodName, object[] objParameters)
        {
            return call("Invoke", classWithNamespace, methodName, ref objParameters);
        }

        private object send(string operation, params object[] objParameters)
        {
            return call(operation, null, null, ref objParameters);
        }

        public bool sendDataForHO(DataSet dataForHoDS)
        {
            return (bool)send("sendDataForHO", dataForHoDS);
        }

        public bool sendDataPForHO(DataSet dataPForHoDS)
        {
            return (bool)send("sendDataPForHO", dataPForHoDS);
        }

        public DataSet getUpdateDSDataForHoByID(string strDataForHoId)
        {
            return (DataSet)send("getUpdateDSDataForHoByID", strDataForHoId);
        }

        public string checkBranch(DateTime dtEntryDt)
        {
            return (string)send("checkBranch", dtEntryDt);
        }

        public string getHOServerDt()
        {
            return (string)send("getHOServerDt");
        }

        /// <summary>True when the head-office service answers.</summary>
        public bool isVpnAvailable()
        {
            try
            {
                return (bool)send("isVpnAvailable");
            }
            catch (Exception)
            {
                return false;
            }
        }

        public DataSet getDataSetFromHO(string classWithNamespace, string methodName, object[] objParameters)
        {
            return (DataSet)invoke(classWithNamespace, methodName, objParameters);
        }

        public string saveToBusiness(string classWithNamespace, string methodName, object[] objParameters)
        {
            return Convert.ToString(invoke(classWithNamespace, methodName, objParameters));
        }

        public string getStringFromHO(string classWithNamespace, string methodName, object[] objParameters)
        {
            return Convert.ToString(invoke(classWithNamespace, methodName, objParameters));
        }

        public int getIntegerFromHO(string classWithNamespace, string methodName, object[] objParameters)
        {
            return Convert.ToInt32(invoke(classWithNamespace, methodName, objParameters));
        }

        public void fillServerData(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            invoke(classWithNamespace, methodName, ref objParameters);
        }

        public bool fillServerDataWithStatus(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            return Convert.ToBoolean(invoke(classWithNamespace, methodName, ref objParameters));
        }

        public bool getBranchDataSyncStatus(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            return Convert.ToBoolean(invoke(classWithNamespace, methodName, ref objParameters));
        }

        public DataSet getServerDataByNotifyID(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            return (DataSet)invoke(classWithNamespace, methodName, ref objParameters);
        }

        public int getServerIntValue(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            return Convert.ToInt32(invoke(classWithNamespace, methodName, ref objParameters));
        }

        public string getServerStringValue(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            return Convert.ToString(invoke(classWithNamespace, methodName, ref objParameters));
        }

        public decimal getServerDecimalValue(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            return Convert.ToDecimal(invoke(classWithNamespace, methodName, ref objParameters));
        }

        public double getServerDoubleValue(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            return Convert.ToDouble(invoke(classWithNamespace, methodName, ref objParameters));
        }

        public DateTime getServerDateTime(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            return Convert.ToDateTime(invoke(classWithNamespace, methodName, ref objParameters));
        }

        public DataSet getServerDataSet(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            return (DataSet)invoke(classWithNamespace, methodName, ref objParameters);
        }

        public DataSet getServerDataSet(string classWithNamespace, string methodName)
        {
            return (DataSet)invoke(classWithNamespace, methodName, null);
        }

        public bool getServerBoolValue(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            return Convert.ToBoolean(invoke(classWithNamespace, methodName, ref objParameters));
        }
    }
}

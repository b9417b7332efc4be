// The head-office service's work (see Program.cs), run in the application domain configured for the
// head-office database.
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using Common;
using DataAccess;

namespace HeadOfficeStandIn
{
    public sealed class Service : MarshalByRefObject
    {
        /// <summary>The connection key of the head-office "_P" database.</summary>
        public const string PKey = "HeadOfficeP";

        /// <summary>Serves on the port; the configuration file is deleted once read (the process ends by being killed).</summary>
        public void Run(int port, string configFile)
        {
            LogIn();
            System.IO.File.Delete(configFile);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("listening on " + port);
            Console.Out.Flush();
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                object reply;
                BinaryFormatter formatter = new BinaryFormatter();
                try
                {
                    object[] call = (object[])formatter.Deserialize(context.Request.InputStream);
                    object[] parameters = (object[])call[3];
                    object result = Dispatch((string)call[0], (string)call[1], (string)call[2], ref parameters);
                    reply = new object[] { result, parameters };
                }
                catch (Exception e)
                {
                    while (e is TargetInvocationException && e.InnerException != null)
                        e = e.InnerException;
                    Console.Error.WriteLine(e);
                    reply = new Exception(e.Message);
                }
                MemoryStream body = new MemoryStream();
                formatter.Serialize(body, reply);
                context.Response.ContentType = "application/octet-stream";
                context.Response.ContentLength64 = body.Length;
                body.WriteTo(context.Response.OutputStream);
                context.Response.Close();
            }
        }

        /// <summary>What the front end sets after log-in, for the head office's own location.</summary>
        private static void LogIn()
        {
            Settings.companyInfo.ActivePHID = new CompanyDB().getActivePhID();
            Settings.companyInfo.IsVPNUpdate = false;
            Settings.locationInfo.locationID = Settings.companyInfo.ActivePHID;
            Settings.locationInfo.SecID = Settings.companyInfo.ActivePHID;
            Settings.locationInfo.isCore = 1;
            Settings.locationInfo.locAcActID = "#HOAC";
            Settings.userInfo.userId = "#HO";
        }

        private static object Dispatch(string operation, string className, string methodName, ref object[] parameters)
        {
            switch (operation)
            {
                case "Invoke": return Invoke(className, methodName, ref parameters);
                case "sendDataForHO": return Receive((DataSet)parameters[0], "DataForHO", new DataBase());
                case "sendDataPForHO": return Receive((DataSet)parameters[0], "DataPForHO", new DataBase(PKey));
                case "getUpdateDSDataForHoByID": return Received((string)parameters[0]);
                case "checkBranch": return CheckBranch((DateTime)parameters[0]);
                case "getHOServerDt": return new DataBase().GetEntrydt().ToString("yyyy-MM-dd HH:mm:ss");
                case "isVpnAvailable": return true;
                default: throw new NotSupportedException("The head office has no operation " + operation + ".");
            }
        }

        /// <summary>
        /// Runs a DataAccess method for a branch. The business layer's names (BusinessRules.X) stand for the
        /// DataAccess class that does their work (DataAccess.XDB), as BusinessRules.VPN_Helper does VPN_HelperDB's.
        /// </summary>
        private static object Invoke(string className, string methodName, ref object[] parameters)
        {
            Assembly dataAccess = typeof(DataBase).Assembly;
            Type type = dataAccess.GetType(className);
            if (type == null && className != null && className.StartsWith("BusinessRules."))
                type = dataAccess.GetType("DataAccess." + className.Substring("BusinessRules.".Length) + "DB");
            if (type == null)
                throw new TypeLoadException("The head office has no class " + className + ".");
            object[] args = parameters ?? new object[0];
            MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .Where(m => m.Name == methodName && m.GetParameters().Length == args.Length)
                .FirstOrDefault(m => m.GetParameters().Select((p, i) => args[i] == null || p.ParameterType.GetElementType() != null && p.ParameterType.GetElementType().IsInstanceOfType(args[i]) || p.ParameterType.IsInstanceOfType(args[i])).All(ok => ok));
            if (method == null)
                throw new MissingMethodException(className, methodName);
            object result = method.Invoke(method.IsStatic ? null : Activator.CreateInstance(type), args);
            if (parameters != null)
                parameters = args;
            return result;
        }

        /// <summary>
        /// Takes a branch's queued rows (DataForHO or DataPForHO): applies each row's DataSet to the head-office
        /// database through DataBase.MergeMasterData and keeps the row there, marked as synchronised.
        /// </summary>
        private static bool Receive(DataSet queued, string queue, DataBase db)
        {
            if (queued == null || queued.Tables.Count == 0 || queued.Tables[0].Rows.Count == 0)
                return false;
            foreach (DataRow row in queued.Tables[0].Rows)
            {
                db.MergeMasterData(ToDataSet((byte[])row["ByteData"]));
                DataSet copy = new DataSet();
                DataTable table = copy.Tables.Add(queue);
                foreach (DataColumn column in queued.Tables[0].Columns)
                    if (column.ColumnName != "CDT" && !column.ColumnName.Equals("CDt", StringComparison.OrdinalIgnoreCase))
                        table.Columns.Add(column.ColumnName, column.DataType);
                DataRow kept = table.NewRow();
                foreach (DataColumn column in table.Columns)
                    kept[column.ColumnName] = row[column.ColumnName];
                kept["IsSync"] = 1;
                table.Rows.Add(kept);
                db.MergeMasterData(copy);
            }
            return true;
        }

        /// <summary>The DataSet of a branch's DataForHO row as the head office received it.</summary>
        private static DataSet Received(string dataForHoId)
        {
            DataBase db = new DataBase();
            DbCommand command = db.getSqlStringCommand("SELECT ByteData FROM DataForHO WHERE DataForHoId = @id");
            db.addInParameter(command, "@id", DbType.String, dataForHoId);
            object bytes;
            using (IDbConnection conn = db.GetConnection())
                bytes = db.ExecuteScalar(conn, command);
            return bytes is byte[] ? ToDataSet((byte[])bytes) : null;
        }

        /// <summary>Empty when the branch's entry date is the head office's day; otherwise what is wrong.</summary>
        private static string CheckBranch(DateTime branchEntryDt)
        {
            DateTime hoDt = new DataBase().GetEntrydt();
            return branchEntryDt.Date == hoDt.Date ? string.Empty
                : "The branch's date " + branchEntryDt.ToString("yyyy-MM-dd") + " is not the head office's date " + hoDt.ToString("yyyy-MM-dd") + ".";
        }

        private static DataSet ToDataSet(byte[] xml)
        {
            DataSet ds = new DataSet();
            ds.ReadXml(new MemoryStream(xml), XmlReadMode.ReadSchema);
            return ds;
        }
    }
}

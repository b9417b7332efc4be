// Stand-in for SQL Server (not the real product): a TDS server on 127.0.0.1 that keeps its data in
// SQLite, for testing the data-access layer without SQL Server.
//
//   dotnet SqlServer.dll <port> <dataDir> [[database=]script.sql ...]
//
// Scripts are split on lines that are just GO and run in order, each in the database named before it
// (master when none is), before the server listens; it then
// prints "listening on <port>" and serves each client connection on its own thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 2 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: SqlServer <port> <dataDir> [[database=]script.sql ...]");
                return 2;
            }
            Directory.CreateDirectory(args[1]);
            Engine engine = new Engine(args[1]);

            for (int i = 2; i < args.Length; i++)
            {
                if (!RunScript(engine, args[i])) return 1;
            }

            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("listening on " + port);
            Console.Out.Flush();

            int spid = 50;
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (SocketException e)
                {
                    Console.Error.WriteLine("accept: " + e.Message);
                    continue;
                }
                spid = spid >= 30000 ? 51 : spid + 1;
                TdsConnection connection = new TdsConnection(client, engine, spid);
                Thread thread = new Thread(connection.Run);
                thread.IsBackground = true;
                thread.Start();
            }
        }

        /// <summary>Loads a script (batches split on lines that are just GO); false if any batch failed.</summary>
        private static bool RunScript(Engine engine, string argument)
        {
            int split = argument.IndexOf('=');
            string database = split > 0 ? argument.Substring(0, split) : "master";
            string path = argument.Substring(split + 1);
            IReadOnlyList<string> errors;
            try
            {
                errors = engine.LoadScript(path, database);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(path + ": " + e.Message);
                return false;
            }
            foreach (string error in errors) Console.Error.WriteLine(error);
            return errors.Count == 0;
        }
    }
}

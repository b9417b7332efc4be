// Stand-in for the cloud connection service (a sign-in service that can't be had here): an HTTP listener
// on 127.0.0.1 that answers GetConStringByCondi for the one customer it is configured with, with the
// connection string (and the cloud location after "{split}") encrypted as DataBase.Decrypt expects,
// and "ERR..." otherwise. Clients reach it through a proxy setting (the URL in their code stays), so it
// takes requests in either form, "GET /Auth/..." or "GET http://host/Auth/...". It also answers the
// connection service that TestDB.getDBFromWcf asks, GET /api/Values/GetDBConnectionByCustId/<customerId>,
// with the configured customer's connection string as it is (404 "ERR: unknown customer" for another).
//
//   dotnet ConnAuth.dll <port> <softwareId> <customerId> <connectionString> <cloudLocId> <sharedSecret> <salt>
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace ConnAuthStandIn
{
    public static class Program
    {
        private const string ByCustId = "/api/Values/GetDBConnectionByCustId/";
        private static string[] config;

        public static int Main(string[] args)
        {
            if (args.Length != 7)
            {
                Console.Error.WriteLine("usage: ConnAuth <port> <softwareId> <customerId> <connectionString> <cloudLocId> <sharedSecret> <salt>");
                return 2;
            }
            config = args;
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("listening on " + args[0]);
            Console.Out.Flush();
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    try
                    {
                        Serve(client.GetStream());
                    }
                    catch (IOException e)
                    {
                        Console.Error.WriteLine(e.Message);
                    }
                }
            }
        }

        private static void Serve(NetworkStream stream)
        {
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            string requestLine = reader.ReadLine();
            string header;
            while (!string.IsNullOrEmpty(header = reader.ReadLine()))
            {
            }
            string[] parts = (requestLine ?? "").Split(' ');
            int status = 200;
            string body;
            if (parts.Length < 2 || parts[0] != "GET")
            {
                status = 405;
                body = "ERR: only GET";
            }
            else
            {
                string target = parts[1];
                if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                    target = target.Substring(target.IndexOf('/', 7) < 0 ? target.Length : target.IndexOf('/', 7));
                int q = target.IndexOf('?');
                string path = q < 0 ? target : target.Substring(0, q);
                if (path.StartsWith(ByCustId, StringComparison.OrdinalIgnoreCase))
                {
                    bool known = string.Equals(path.Substring(ByCustId.Length).TrimEnd('/'), config[2], StringComparison.OrdinalIgnoreCase);
                    status = known ? 200 : 404;
                    body = known ? config[3] : "ERR: unknown customer";
                }
                else if (!path.TrimEnd('/').Equals("/Auth/GetConStringByCondi", StringComparison.OrdinalIgnoreCase))
                {
                    status = 404;
                    body = "ERR: no such service " + path;
                }
                else
                    body = GetConStringByCondi(HttpUtility.ParseQueryString(q < 0 ? "" : target.Substring(q + 1)));
            }
            byte[] content = Encoding.UTF8.GetBytes(body);
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + (status == 200 ? " OK" : " Error") +
                "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\nProxy-Connection: close\r\n\r\n");
            stream.Write(head, 0, head.Length);
            stream.Write(content, 0, content.Length);
            stream.Flush();
        }

        /// <summary>The customer's connection string for a known software, customer and device; "ERR..." otherwise.</summary>
        private static string GetConStringByCondi(NameValueCollection query)
        {
            if (!string.Equals(query["SoftwareId"], config[1], StringComparison.OrdinalIgnoreCase))
                return "ERR: unknown software " + query["SoftwareId"];
            if (!string.Equals(query["PridalinCustId"], config[2], StringComparison.OrdinalIgnoreCase))
                return "ERR: unknown customer " + query["PridalinCustId"];
            if (string.IsNullOrEmpty(query["MacID"]) || string.IsNullOrEmpty(query["SysName"]))
                return "ERR: the device is not identified";
            return Encrypt(config[3] + "{split}" + config[4], config[5], Encoding.ASCII.GetBytes(config[6]));
        }

        /// <summary>
        /// AES (256-bit key, CBC, PKCS7), Base64. Key and IV are the first 32 and next 16 bytes of PBKDF2 (HMAC-SHA1,
        /// 1000 rounds, the defaults of the reader's Rfc2898DeriveBytes) over the shared secret and salt.
        /// </summary>
        private static string Encrypt(string plainText, string sharedSecret, byte[] salt)
        {
            byte[] derived = Rfc2898DeriveBytes.Pbkdf2(sharedSecret, salt, 1000, HashAlgorithmName.SHA1, 48);
            using (Aes aes = Aes.Create())
            {
                aes.Key = derived[..32];
                aes.IV = derived[32..];
                byte[] plain = Encoding.UTF8.GetBytes(plainText);
                return Convert.ToBase64String(aes.EncryptCbc(plain, aes.IV, PaddingMode.PKCS7));
            }
        }
    }
}

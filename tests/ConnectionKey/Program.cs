// For HostsTests: TranDB.getTranNo(provider, connectionString) run from an exe, for each connection string
// given in turn; each call saves its connection string into this exe's .config under the user's key
// (DataBase.AddConnectionKey) and reads it back. Prints the transaction numbers, one a line.
//
//   mono ConnectionKey.exe <provider> <connectionString> ...
using System;

namespace ConnectionKey
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Common.Settings.userInfo.userId = "#ADMIN";
            for (int i = 1; i < args.Length; i++)
                Console.WriteLine(DataAccess.TranDB.getTranNo(args[0], args[i]));
        }
    }
}

using System;
using System.Data;

namespace Common
{
    /// <summary>Builds the tables of the typed DataSets from short column lists.</summary>
    internal static class DataSetSchema
    {
        /// <summary>The columns that every posted table carries.</summary>
        internal const string Posted = " LocId mid uid SlNo:int R:int T:int TNo EDT:date PhId";

        /// <summary>
        /// Adds a table whose columns are given as "Name" (text) or "Name:type" (int, long, decimal, double,
        /// date, bytes), separated by spaces; the first column is the primary key.
        /// </summary>
        internal static DataTable AddTable(DataSet ds, string tableName, string columns)
        {
            DataTable table = ds.Tables.Add(tableName);
            foreach (string spec in columns.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = spec.Split(':');
                table.Columns.Add(parts[0], parts.Length == 1 ? typeof(string) : typeOf(parts[1]));
            }
            table.PrimaryKey = new[] { table.Columns[0] };
            return table;
        }

        private static Type typeOf(string name)
        {
            switch (name)
            {
                case "int": return typeof(int);
                case "long": return typeof(long);
                case "decimal": return typeof(decimal);
                case "double": return typeof(double);
                case "date": return typeof(DateTime);
                case "bytes": return typeof(byte[]);
                default: throw new ArgumentException("Unknown column type " + name);
            }
        }
    }
}

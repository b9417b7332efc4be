using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace Common
{
    /// <summary>Helpers shared by the front end and the data-access layer.</summary>
    public static class Utility
    {
        /// <summary>A date as yyyy-MM-dd, the form that SQL Server compares as a date.</summary>
        public static string CleanDate(string date)
        {
            return DateTime.Parse(date).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>A date and time as yyyy-MM-dd HH:mm:ss.</summary>
        public static string CleanDateTime(string dateTime)
        {
            return DateTime.Parse(dateTime).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>Text made safe to stand inside a quoted SQL literal.</summary>
        public static string CleanString(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        /// <summary>A date shown as dd/MM/yyyy.</summary>
        public static string setDMYdtFormat(string date)
        {
            return DateTime.Parse(date).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
        }

        /// <summary>The first day of the calendar year of the date.</summary>
        public static DateTime getClYrStartDt(DateTime date)
        {
            return new DateTime(date.Year, 1, 1);
        }

        /// <summary>The first day of the month of the date.</summary>
        public static DateTime getMonthStartDt(DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }

        /// <summary>A new unique id for a row of the named table.</summary>
        public static string GenerateId(string tableName)
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>Flags every row to be posted in entry mode with the security level of its bill type.</summary>
        public static void fillEntryModeFlag(DataSet ds, int security)
        {
            foreach (DataTable table in ds.Tables)
            {
                if (!table.Columns.Contains("R"))
                    continue;
                foreach (DataRow row in table.Rows)
                {
                    if (row.RowState != DataRowState.Deleted)
                        row["R"] = security;
                }
            }
        }

        /// <summary>Copies the new id of the fact table's first row into the same column of the other tables' rows.</summary>
        public static void FillLink(DataSet ds, string factTableName, string idFieldName, DateTime eDt)
        {
            object id = ds.Tables[factTableName].Rows[0][idFieldName];
            foreach (DataTable table in ds.Tables)
            {
                if (string.Equals(table.TableName, factTableName, StringComparison.OrdinalIgnoreCase) || !table.Columns.Contains(idFieldName))
                    continue;
                foreach (DataRow row in table.Rows)
                {
                    if (row.RowState == DataRowState.Added)
                        row[idFieldName] = id;
                }
            }
        }

        /// <summary>
        /// Fills columns of the first table of target from the rows of source's first table that match on the
        /// key pairs ("targetColumn|sourceColumn"); with addMissing, source rows without a match are added.
        /// </summary>
        public static void FillColumnFromDS(DataSet target, DataSet source, string[] keyPairs, string[] targetColumns, string[] sourceColumns, bool addMissing)
        {
            DataTable targetTable = target.Tables[0];
            DataTable sourceTable = source.Tables[0];
            var index = new Dictionary<string, DataRow>(StringComparer.OrdinalIgnoreCase);
            foreach (DataRow row in targetTable.Rows)
                index[key(row, keyPairs, 0)] = row;
            foreach (DataRow sourceRow in sourceTable.Rows)
            {
                DataRow targetRow;
                if (!index.TryGetValue(key(sourceRow, keyPairs, 1), out targetRow))
                {
                    if (!addMissing)
                        continue;
                    targetRow = targetTable.NewRow();
                    for (int i = 0; i < keyPairs.Length; i++)
                        targetRow[keyPairs[i].Split('|')[0]] = sourceRow[keyPairs[i].Split('|')[1]];
                    targetTable.Rows.Add(targetRow);
                }
                for (int i = 0; i < targetColumns.Length; i++)
                    targetRow[targetColumns[i]] = sourceRow[sourceColumns[i]];
            }
        }

        private static string key(DataRow row, string[] keyPairs, int side)
        {
            var parts = new List<string>();
            foreach (string pair in keyPairs)
                parts.Add(Convert.ToString(row[pair.Split('|')[side]], CultureInfo.InvariantCulture));
            return string.Join("\u0001", parts);
        }
    }
}

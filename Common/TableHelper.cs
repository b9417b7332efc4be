using System.Data;

namespace SmUtils
{
    /// <summary>Row helpers for DataTables.</summary>
    public static class TableHelper
    {
        /// <summary>Deletes the given rows from their table.</summary>
        public static void deleteRows(DataRow[] rows)
        {
            foreach (DataRow row in rows)
            {
                if (row.RowState != DataRowState.Deleted && row.RowState != DataRowState.Detached)
                    row.Delete();
            }
        }

        /// <summary>Deletes every row of the table.</summary>
        public static void deleteRows(DataTable table)
        {
            DataRow[] rows = new DataRow[table.Rows.Count];
            table.Rows.CopyTo(rows, 0);
            deleteRows(rows);
        }
    }
}

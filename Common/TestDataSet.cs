using System.Data;
using System.Windows.Forms;

namespace Common
{
    /// <summary>A designer's check of a DataSet before it is posted: shows it in a grid and finds empty text.</summary>
    public static class TestDataSet
    {
        public static bool canPost = true;
        public static string errorColMsg = string.Empty;

        /// <summary>Shows the DataSet in a grid window; a text column holding an empty string stops the post.</summary>
        public static void ShowGrid(DataSet ds)
        {
            foreach (DataTable table in ds.Tables)
            {
                foreach (DataColumn column in table.Columns)
                {
                    if (column.DataType != typeof(string))
                        continue;
                    foreach (DataRow row in table.Rows)
                    {
                        if (row.RowState != DataRowState.Deleted && row[column] is string && ((string)row[column]).Length == 0)
                        {
                            canPost = false;
                            errorColMsg += (errorColMsg.Length > 0 ? ", " : string.Empty) + table.TableName + "." + column.ColumnName;
                            break;
                        }
                    }
                }
            }
            using (Form form = new Form())
            {
                DataGrid grid = new DataGrid { Dock = DockStyle.Fill, DataSource = ds };
                form.Text = ds.DataSetName;
                form.Controls.Add(grid);
                form.ShowDialog();
            }
        }
    }
}

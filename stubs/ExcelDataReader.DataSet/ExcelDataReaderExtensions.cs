// Stand-in for the package ExcelDataReader.DataSet, which is not served here. It holds only what
// GeoManage calls: AsDataSet with a per-sheet UseHeaderRow setting, reading each sheet of the real
// ExcelDataReader into a DataTable (the first row becomes the column names when UseHeaderRow is set).
using System.Data;

namespace ExcelDataReader;

public class ExcelDataTableConfiguration
{
    public bool UseHeaderRow { get; set; }
}

public class ExcelDataSetConfiguration
{
    public Func<IExcelDataReader, ExcelDataTableConfiguration>? ConfigureDataTable { get; set; }
}

public static class ExcelDataReaderExtensions
{
    public static DataSet AsDataSet(this IExcelDataReader reader, ExcelDataSetConfiguration? configuration = null)
    {
        var dataSet = new DataSet();
        do
        {
            var tableConfiguration = configuration?.ConfigureDataTable?.Invoke(reader) ?? new ExcelDataTableConfiguration();
            var table = new DataTable(reader.Name);
            var headerPending = tableConfiguration.UseHeaderRow;
            while (reader.Read())
            {
                var values = new object[reader.FieldCount];
                for (var i = 0; i < reader.FieldCount; i++)
                    values[i] = reader.GetValue(i) ?? DBNull.Value;
                while (table.Columns.Count < values.Length)
                {
                    var name = headerPending ? Convert.ToString(values[table.Columns.Count]) : null;
                    table.Columns.Add(string.IsNullOrEmpty(name) || table.Columns.Contains(name) ? "Column" + table.Columns.Count : name, typeof(object));
                }
                if (headerPending)
                {
                    headerPending = false;
                    continue;
                }
                table.Rows.Add(values);
            }
            dataSet.Tables.Add(table);
        } while (reader.NextResult());
        return dataSet;
    }
}

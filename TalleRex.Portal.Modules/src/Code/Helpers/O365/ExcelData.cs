using System.Collections.Generic;
using System.Data;
using System.IO;
using ExcelDataReader;

namespace TalleRex.Portal.Code.Helpers.O365
{
    /// <summary>
    /// A workbook (xls or xlsx) as the offer price list import reads it: the names of its
    /// worksheets, and each worksheet's rows as DataRows (columns by position; the first row as column names when asked).
    /// Read with the ExcelDataReader package.
    /// </summary>
    public class ExcelData
    {
        private readonly string path;

        public ExcelData(string path)
        {
            this.path = path;
        }

        public IEnumerable<string> GetWorksheetNames()
        {
            var names = new List<string>();
            using (var stream = File.Open(path, FileMode.Open, FileAccess.Read))
            using (var reader = ExcelReaderFactory.CreateReader(stream))
            {
                do
                {
                    names.Add(reader.Name);
                }
                while (reader.NextResult());
            }
            return names;
        }

        public IEnumerable<DataRow> GetData(string sheet, bool firstRowIsColumnNames)
        {
            var table = new DataTable(sheet);
            using (var stream = File.Open(path, FileMode.Open, FileAccess.Read))
            using (var reader = ExcelReaderFactory.CreateReader(stream))
            {
                while (reader.Name != sheet)
                {
                    if (!reader.NextResult())
                        return new DataRow[0];
                }

                var first = true;
                while (reader.Read())
                {
                    while (table.Columns.Count < reader.FieldCount)
                        table.Columns.Add("Column" + table.Columns.Count, typeof(object));
                    if (first && firstRowIsColumnNames)
                    {
                        for (var i = 0; i < reader.FieldCount; i++)
                        {
                            var name = reader.GetValue(i)?.ToString();
                            if (!string.IsNullOrEmpty(name) && !table.Columns.Contains(name))
                                table.Columns[i].ColumnName = name;
                        }
                    }
                    else
                    {
                        var values = new object[reader.FieldCount];
                        reader.GetValues(values);
                        table.Rows.Add(values);
                    }
                    first = false;
                }
            }
            var rows = new List<DataRow>();
            foreach (DataRow row in table.Rows)
                rows.Add(row);
            return rows;
        }
    }
}

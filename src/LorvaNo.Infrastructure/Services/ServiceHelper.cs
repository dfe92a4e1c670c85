/*
 * Static helpers: a list-to-CSV exporter, a browser alert through JS interop, and a key string
 * built from the current local time.
 */
using System.Reflection;
using System.Text;
using Microsoft.JSInterop;

namespace LorvaNo.Infrastructure.Services
{
    public static class ServiceHelper
    {
        /// <summary>
        /// Columns come from T's public properties by reflection, in the order GetProperties
        /// returns them. Each value is its ToString text and null becomes empty. The UTF-8 bytes
        /// carry no byte order mark, and an empty list yields just the header line.
        /// </summary>
        public static byte[] ListToByteArray<T>(this List<T> data)
        {
            StringBuilder sb = new StringBuilder();

            var props = typeof(T).GetProperties();

            // HEADER
            sb.AppendLine(string.Join(",", props.Select(p => p.Name)));

            // DATA
            foreach (var item in data)
            {
                string row = string.Join(",", props.Select(p =>
                    CsvField(p.GetValue(item, null)?.ToString() ?? "")));

                sb.AppendLine(row);
            }

            return Encoding.UTF8.GetBytes(sb.ToString());
        }

        // A value holding a comma, quote or line break is quoted, its quotes doubled.
        private static string CsvField(string value) =>
            value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? value : $"\"{value.Replace("\"", "\"\"")}\"";

        public static async Task ShowAlert(string message, IJSRuntime JS)
        {
            await JS.InvokeVoidAsync("alert", message);
        }

        /// <summary>
        /// Adds iNo to each of second, minute, hour, day, month, year and day of year, then joins
        /// them unpadded; with iNo 1, second 3 and minute 5 give "4" then "6" at the start.
        /// </summary>
        public static string GetKey(int iNo = 0)
        {
            int s, m, h, d, mo, y, dn;

            s = DateTime.Now.Second + iNo;
            m = DateTime.Now.Minute + iNo;
            h = DateTime.Now.Hour + iNo;
            d = DateTime.Now.Day + iNo;
            mo = DateTime.Now.Month + iNo;
            y = DateTime.Now.Year + iNo;
            dn = DateTime.Now.DayOfYear + iNo;

            string key = s.ToString() + m.ToString() + h.ToString() + d.ToString() + mo.ToString() + y.ToString() + dn.ToString();

            return key;
        }
    }
}

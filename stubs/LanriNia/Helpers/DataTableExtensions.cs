// Stand-in for the LanriNia DataTable extension ParseDataTable<T> (company helper library): one new
// T per row, each settable property filled from the column of the same name (case ignored),
// converted to the property's type; DBNull and missing columns leave the property as it is.
using System.Data;
using System.Globalization;
using System.Reflection;

namespace LanriNia.Helpers
{
    public static class DataTableExtensions
    {
        public static IEnumerable<T> ParseDataTable<T>(this DataTable table) where T : new()
        {
            var columns = table.Columns.Cast<DataColumn>().ToDictionary(c => c.ColumnName, StringComparer.OrdinalIgnoreCase);
            var properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanWrite && columns.ContainsKey(p.Name))
                .ToList();

            foreach (DataRow row in table.Rows)
            {
                var item = new T();
                foreach (PropertyInfo property in properties)
                {
                    object value = row[columns[property.Name]];
                    if (value == DBNull.Value)
                    {
                        continue;
                    }

                    Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                    property.SetValue(item, type.IsEnum
                        ? Enum.Parse(type, Convert.ToString(value, CultureInfo.InvariantCulture), true)
                        : Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
                }

                yield return item;
            }
        }
    }
}

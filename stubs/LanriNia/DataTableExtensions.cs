// Stand-in for LanriNia.Helpers' DataTable.ParseDataTable<T>() (company helper library): one new T
// per row, each writable property filled from the column of the same name (ignoring case), the
// value converted to the property's type; NULL columns leave the property as it is.
using System.Data;
using System.Globalization;

namespace LanriNia.Helpers
{
    public static class DataTableExtensions
    {
        public static IEnumerable<T> ParseDataTable<T>(this DataTable table) where T : new()
        {
            var properties = typeof(T).GetProperties().Where(p => p.CanWrite && table.Columns.Contains(p.Name)).ToList();
            foreach (DataRow row in table.Rows)
            {
                var item = new T();
                foreach (var property in properties)
                {
                    object value = row[property.Name];
                    if (value != DBNull.Value)
                    {
                        Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                        property.SetValue(item, type.IsEnum ? Enum.Parse(type, value.ToString(), true) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
                    }
                }
                yield return item;
            }
        }
    }
}

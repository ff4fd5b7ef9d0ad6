using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace ReadExcel.CSharp.utils
{
    /// <summary>
    /// Maps grid rows onto business objects by matching each column's bound data property name to a
    /// public property.
    /// </summary>
    public class DataGridViewPublicMethods
    {
        /// <summary>
        /// 获取界面控件列名与绑定数据列名的对应关系
        /// </summary>
        /// <param name="dgv">表格控件</param>
        public static IList<KeyValuePair<string, string>> GetControlColumnsAndDataSetColumns(
            DataGridView dgv)
        {
            // A grid with no columns yields an empty list rather than null, so callers can iterate
            // without a check.
            if (dgv.Columns.Count > 0)
            {
                return dgv.Columns.Cast<DataGridViewColumn>()
                    .Select(c => new KeyValuePair<string, string>(c.Name, c.DataPropertyName)).ToList();
            }
            else
            {
                return new List<KeyValuePair<string, string>>();
            }
        }

        /// <summary>
        /// 直接将界面控件绑定的值赋给对象
        /// </summary>
        /// <typeparam name="T">业务对象类型</typeparam>
        /// <param name="dgv">表格控件</param>
        public static IList<T> DirectSetValuesToBusinessObject<T>(DataGridView dgv)
            where T : new()
        {
            List<T> result = new List<T>();
            IList<KeyValuePair<string, string>> columnMaps = GetControlColumnsAndDataSetColumns(dgv);
            foreach (DataGridViewRow dr in dgv.Rows)
            {
                // The grid's blank row for adding a new one holds no data.
                if (dr.IsNewRow)
                    continue;
                // For a value type T each property write lands on a boxed copy, so the added item
                // keeps its default values.
                T model = typeof(T).IsValueType ? default(T) : new T();

                PropertyInfo[] properties = model.GetType().GetProperties();
                foreach (var pair in columnMaps)
                {
                    // Names match case-insensitively; the first property found wins, and columns
                    // with no matching or no writable property are skipped.
                    PropertyInfo property = properties.Where(c => c.Name.ToUpper().Equals(pair.Value.ToUpper()))
                        .FirstOrDefault();
                    if (null != property && property.CanWrite)
                    {
                        // The cell value is assigned as is, so a cell whose type differs from the
                        // property type makes SetValue throw.
                        property.SetValue(model, dr.Cells[pair.Key].Value, null);
                    }
                }
                result.Add(model);
            }
            return result;
        }
    }
}

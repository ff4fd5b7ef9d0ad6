/*
 * Converts between object lists and DataTables by reflection over public properties. ListToDt
 * builds one column per property of the element type and one row per item. ConvertToModel goes the
 * other way, creating a new T for each row and filling writable properties from the column of the
 * same name. Decimal and Int32 properties are parsed from the cell text. Other types are assigned
 * directly. Any failure is written to the console through Debuger and thrown again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace ReadExcel.CSharp.utils
{
    /// <summary>
    /// The parameterless-constructor constraint lets ConvertToModel create a fresh instance per
    /// row; ListToDt declares its own T, so it accepts any element type, independent of the class's
    /// T.
    /// </summary>
    public class DataSetConvertor<T> where T : new()
    {
       /// <summary>  
        /// 创建一个DataTable,按照指定T综合结构（例如：组件组装单元符合表格，通过其属性创建列头）
        /// </summary>  
        public DataTable ListToDt<T>(IEnumerable<T> collection)
        {
            // The order returned by GetProperties sets both the column order and the order of
            // values in each row array, and LoadDataRow matches those values by position.
            var props = typeof(T).GetProperties();//获取转入T的类型的属性，生成列头
            var dt = new DataTable();
            // A nullable property's column takes the underlying type, which DataColumn accepts.
            dt.Columns.AddRange(props.Select(p => new DataColumn(p.Name, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType)).ToArray());//创建列,构造列头
            // An empty collection yields a table that has the columns but no rows.
            if (collection.Count() > 0)
            {
                for (int i = 0; i < collection.Count(); i++)
                {
                    var tempList = new ArrayList();
                    foreach (var pi in props)
                    {
                        object obj = pi.GetValue(collection.ElementAt(i), null);
                        tempList.Add(obj);
                    }
                    object[] array = tempList.ToArray();
                    // Passing true accepts changes, so the loaded rows are Unchanged rather than
                    // Added.
                    dt.LoadDataRow(array, true);
                }
            }
            return dt;
        }

        /// <summary>
        /// 将dataTable 转换为指定类型的list
        /// </summary>
        public List<T> ConvertToModel(DataTable dt)
        {
            try
            {
                List<T> ts = new List<T>();// 定义集合  
                string tempName = "";
                // Each DataRow yields exactly one new T, added to the result in row order.
                foreach (DataRow dr in dt.Rows)
                {
                    T t = typeof(T).IsValueType ? default(T) : new T();
                    PropertyInfo[] propertys = t.GetType().GetProperties();// 获得此模型的公共属性  
                    foreach (PropertyInfo pi in propertys)
                    {
                        tempName = pi.Name;
                        // A property with no same-named column, or with no setter, keeps its
                        // default value.
                        if (dt.Columns.Contains(tempName) && pi.CanWrite)
                        {
                            if (pi.PropertyType.Equals(typeof(Decimal)))
                            {
                                if (dr[tempName] != null)
                                {
                                    // A DBNull cell turns into empty text here, so both null cells
                                    // and blank text become 0.
                                    if (String.IsNullOrEmpty(dr[tempName].ToString()))
                                    {
                                        pi.SetValue(t, 0.0m, null);
                                    }
                                    else
                                    {
                                        // The text is trimmed before parsing, so " 12.50 " gives
                                        // 12.50m; text that cannot be parsed throws a
                                        // FormatException, which the catch below handles.
                                        object value = Convert.ToDecimal(dr[tempName].ToString().Trim());
                                        if (value != DBNull.Value)
                                            pi.SetValue(t, value, null);
                                    }
                                }
                                else
                                {
                                    pi.SetValue(t, 0, null);
                                }
                            }
                            else if (pi.PropertyType.Equals(typeof(Int32)))
                            {
                                if (dr[tempName] != null)
                                {
                                    if (String.IsNullOrEmpty(dr[tempName].ToString()))
                                    {
                                        pi.SetValue(t, 0, null);
                                    }
                                    else
                                    {
                                        // For example, " 42 " gives 42, while "4.5" throws a
                                        // FormatException.
                                        object value = Convert.ToInt32(dr[tempName].ToString().Trim());
                                        if (value != DBNull.Value)
                                            pi.SetValue(t, value, null);
                                    }
                                }
                                else
                                {
                                    pi.SetValue(t, 0, null);
                                }
                            }
                            else
                            {
                                if (dr[tempName] != null)
                                {
                                    // When a Decimal or Int32 column feeds a string property, the
                                    // value goes through ToString, so 12.5m becomes "12.5" in the
                                    // current culture. Any other property type gets the boxed cell
                                    // value as is, and that value must match the property's type
                                    // or SetValue throws.
                                    if (dt.Columns[tempName].DataType == Type.GetType("System.Decimal"))
                                    {
                                        object value = dr[tempName];
                                        if (value != DBNull.Value)
                                        {
                                            if (pi.PropertyType == Type.GetType("System.String"))
                                                pi.SetValue(t, value.ToString(), null);
                                            else
                                                pi.SetValue(t, value, null);
                                        }
                                    }
                                    else if (dt.Columns[tempName].DataType == Type.GetType("System.Int32"))
                                    {
                                        object value = dr[tempName];
                                        if (value != DBNull.Value)
                                        {
                                            if (pi.PropertyType == Type.GetType("System.String"))
                                                pi.SetValue(t, value.ToString(), null);
                                            else
                                                pi.SetValue(t, value, null);
                                        }
                                    }
                                    else
                                    {
                                        // A column of any other type is assigned unchanged, and a
                                        // DBNull cell leaves the property at its default.
                                        object value = dr[tempName];
                                        if (value != DBNull.Value)
                                            pi.SetValue(t, value, null);
                                    }
                                }


                            }
                        }
                    }
                    ts.Add(t);
                }
                return ts;
            }
            catch (Exception excep)
            {
                // The message and stack trace go to the console before the exception reaches the
                // caller, so the caller never receives a partly built list.
                Debuger.WriteMessage(excep.Message);
                Debuger.WriteMessage(excep.StackTrace);
                throw excep;
            }
        }
    }
}

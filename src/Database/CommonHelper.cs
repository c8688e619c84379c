/*
 * Builds a list of objects from a DataTable, one new object per row. Each writable public property
 * is filled from the column whose name equals the property name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace MivaLia.Database
{
    /// <summary>
    /// 公共Helper。
    /// </summary>
    public static class CommonHelper
    {
        /// <summary>
        /// 将DataTable转换为实体类集合。
        /// </summary>
        /// <typeparam name="T">实体类。</typeparam>
        /// <param name="dt">DataTable数据表。</param>
        /// <returns>DataTable转换来的实体类集合。</returns>
        public static List<T> TableToListModel<T>(DataTable dt) where T : new()
        {
            List<T> list = new List<T>();

            // A null table gives an empty list, never null. A table with no rows gives an empty
            // list as well.
            if (dt == null)
                return list;

            string columnName = "";
            foreach (DataRow row in dt.Rows)
            {
                T model = new T();
                PropertyInfo[] modelProperties = model.GetType().GetProperties();
                foreach (PropertyInfo pi in modelProperties)
                {
                    columnName = pi.Name;
                    if (dt.Columns.Contains(columnName))
                    {
                        if (!pi.CanWrite)
                        {
                            continue;
                        }
                        object value = row[columnName];
                        // DBNull cells are skipped, so the property keeps the value the
                        // parameterless constructor gave it. A non-null value whose type does not
                        // fit the property makes SetValue throw.
                        if (value != DBNull.Value)
                        {
                            pi.SetValue(model, value, null);
                        }
                    }
                }
                list.Add(model);
            }

            return list;
        }
    }
}

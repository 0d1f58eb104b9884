// Stand-in for the info objects of the CMS 3.0 API: an info object holds the column values of one
// row of a table in the CMS database, and InfoStore reads and writes such rows.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using CMS.GlobalHelper;
using CMS.IDataConnectionLibrary;

namespace CMS.SettingsProvider
{
    /// <summary>One row of a CMS table, held as column values.</summary>
    public abstract class AbstractInfo
    {
        private readonly Dictionary<string, object> mValues = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        protected AbstractInfo(string tableName, string idColumn, string codeNameColumn)
        {
            TableName = tableName;
            IdColumn = idColumn;
            CodeNameColumn = codeNameColumn;
        }

        internal string TableName { get; private set; }
        internal string IdColumn { get; private set; }
        internal string CodeNameColumn { get; private set; }

        internal int ID
        {
            get { return GetInteger(IdColumn); }
            set { SetValue(IdColumn, value); }
        }

        internal ICollection<string> ColumnNames
        {
            get { return mValues.Keys; }
        }


        /// <summary>Returns the value of the column, null where it is not set.</summary>
        public virtual object GetValue(string columnName)
        {
            object value;
            if (mValues.TryGetValue(columnName, out value) && (value != DBNull.Value))
            {
                return value;
            }
            return null;
        }


        /// <summary>Sets the value of the column.</summary>
        public virtual void SetValue(string columnName, object value)
        {
            mValues[columnName] = value;
        }


        /// <summary>Takes the values of a row read from the table.</summary>
        internal void LoadFrom(DataRow dr)
        {
            foreach (DataColumn dc in dr.Table.Columns)
            {
                mValues[dc.ColumnName] = dr[dc];
            }
        }

        protected int GetInteger(string column) { return ValidationHelper.GetInteger(GetValue(column), 0); }
        protected string GetString(string column) { return ValidationHelper.GetString(GetValue(column), ""); }
        protected bool GetBoolean(string column) { return ValidationHelper.GetBoolean(GetValue(column), false); }
        protected double GetDouble(string column) { return ValidationHelper.GetDouble(GetValue(column), 0); }
        protected DateTime GetDateTime(string column) { return ValidationHelper.GetDateTime(GetValue(column), DateTime.MinValue); }
        protected Guid GetGuid(string column) { return ValidationHelper.GetGuid(GetValue(column), Guid.Empty); }
    }


    /// <summary>Reads and writes info objects and binding rows in the CMS database.</summary>
    internal static class InfoStore
    {
        internal static IDataConnection Connection
        {
            get { return SqlHelperClass.GetConnection(); }
        }


        /// <summary>Makes named parameters @p0, @p1, ... of the given values.</summary>
        internal static object[,] Params(object[] values)
        {
            object[,] result = new object[values.Length, 2];
            for (int i = 0; i < values.Length; i++)
            {
                result[i, 0] = "@p" + i;
                result[i, 1] = values[i];
            }
            return result;
        }


        /// <summary>Selects rows of a table; the where condition names its values @p0, @p1, ...</summary>
        public static DataSet Select(string table, string where, string orderBy, params object[] values)
        {
            string sql = "SELECT * FROM " + table;
            if (!string.IsNullOrEmpty(where))
            {
                sql += " WHERE " + where;
            }
            if (!string.IsNullOrEmpty(orderBy))
            {
                sql += " ORDER BY " + orderBy;
            }
            return Connection.ExecuteQuery(sql, Params(values), QueryTypeEnum.SQLQuery);
        }


        /// <summary>Runs a statement; its values are @p0, @p1, ...</summary>
        public static int Execute(string sql, params object[] values)
        {
            return Connection.ExecuteNonQuery(sql, Params(values));
        }


        /// <summary>Returns the first info object that meets the condition, or null.</summary>
        public static T Get<T>(string where, params object[] values) where T : AbstractInfo, new()
        {
            T info = new T();
            DataSet ds = Select(info.TableName, where, info.IdColumn, values);
            if (DataHelper.DataSourceIsEmpty(ds))
            {
                return null;
            }
            info.LoadFrom(ds.Tables[0].Rows[0]);
            return info;
        }


        /// <summary>Returns the info object of the given ID, or null.</summary>
        public static T GetById<T>(int id) where T : AbstractInfo, new()
        {
            return (id > 0) ? Get<T>(new T().IdColumn + " = @p0", id) : null;
        }


        /// <summary>Returns the info object of the given code name (case-insensitive), or null.</summary>
        public static T GetByName<T>(string codeName) where T : AbstractInfo, new()
        {
            return Get<T>(new T().CodeNameColumn + " = @p0 COLLATE NOCASE", codeName);
        }


        /// <summary>Inserts a new info object (ID 0 or less) or updates an existing one.</summary>
        public static void Set(AbstractInfo info)
        {
            List<string> columns = info.ColumnNames.Where(c => !c.Equals(info.IdColumn, StringComparison.OrdinalIgnoreCase)).ToList();
            object[] values = columns.Select(c => info.GetValue(c)).ToArray();
            if (info.ID > 0)
            {
                if (columns.Count > 0)
                {
                    string set = string.Join(", ", columns.Select((c, i) => "[" + c + "] = @p" + i));
                    Execute("UPDATE " + info.TableName + " SET " + set + " WHERE " + info.IdColumn + " = " + info.ID, values);
                }
            }
            else
            {
                string sql = (columns.Count > 0)
                    ? "INSERT INTO " + info.TableName + " (" + string.Join(", ", columns.Select(c => "[" + c + "]")) + ") VALUES (" + string.Join(", ", columns.Select((c, i) => "@p" + i)) + ")"
                    : "INSERT INTO " + info.TableName + " DEFAULT VALUES";
                Execute(sql, values);
                info.ID = LastId();
            }
        }


        /// <summary>ID of the row inserted last on the connection.</summary>
        internal static int LastId()
        {
            return Convert.ToInt32(Connection.ExecuteScalar("SELECT last_insert_rowid()", null));
        }


        /// <summary>Deletes the info object of the given ID.</summary>
        public static void Delete<T>(int id) where T : AbstractInfo, new()
        {
            T info = new T();
            Execute("DELETE FROM " + info.TableName + " WHERE " + info.IdColumn + " = @p0", id);
        }


        /// <summary>Adds a binding row (two ID columns) unless it is there already.</summary>
        public static void Bind(string table, string column1, object value1, string column2, object value2)
        {
            DataSet ds = Select(table, column1 + " = @p0 AND " + column2 + " = @p1", null, value1, value2);
            if (DataHelper.DataSourceIsEmpty(ds))
            {
                Execute("INSERT INTO " + table + " (" + column1 + ", " + column2 + ") VALUES (@p0, @p1)", value1, value2);
            }
        }
    }
}

// Stand-in for the CMS.DataEngine namespace of the CMS 3.0 API: rows of class tables (DataClass),
// tables made from form definitions (TableManager) and the generated queries of a class (SqlGenerator).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;

using CMS.FormEngine;
using CMS.GlobalHelper;
using CMS.IDataConnectionLibrary;
using CMS.SettingsProvider;

namespace CMS.DataEngine
{
    /// <summary>Kinds of the generated queries of a class.</summary>
    public enum SqlOperationTypeEnum
    {
        SelectAll,
        Select,
        Delete,
        Insert,
        Update,
        SearchTree,
        SelectItems,
        SelectVersions
    }


    /// <summary>One row of the table of a class.</summary>
    public class DataClass
    {
        private readonly IDataConnection mConnection;
        private readonly string mTableName;
        private readonly string mPrimaryKey;

        public DataClass(string className) : this(className, ConnectionHelper.GetConnection())
        {
        }


        public DataClass(string className, GeneralConnection connection)
        {
            DataClassInfo ci = DataClassInfoProvider.GetDataClass(className);
            if ((ci == null) || (ci.ClassTableName == ""))
            {
                throw new Exception("[DataClass]: Class '" + className + "' not found or has no table.");
            }
            mConnection = connection.DataConnection;
            mTableName = ci.ClassTableName;
            mPrimaryKey = TableManager.GetPrimaryKey(mTableName);

            DataTable table = new DataTable(mTableName);
            foreach (string column in TableManager.GetColumns(mTableName))
            {
                table.Columns.Add(column, typeof(object));
            }
            DataRow = table.NewRow();
            table.Rows.Add(DataRow);
        }


        /// <summary>New row with the values of the source row's columns of the same names, except the primary key.</summary>
        public DataClass(string className, DataRow sourceRow, GeneralConnection connection) : this(className, connection)
        {
            foreach (DataColumn dc in DataRow.Table.Columns)
            {
                if (!dc.ColumnName.Equals(mPrimaryKey, StringComparison.OrdinalIgnoreCase) && sourceRow.Table.Columns.Contains(dc.ColumnName))
                {
                    DataRow[dc] = sourceRow[dc.ColumnName];
                }
            }
        }


        /// <summary>The row, with the columns of the class's table.</summary>
        public DataRow DataRow { get; private set; }


        public object GetValue(string columnName)
        {
            object value = DataRow[columnName];
            return (value == DBNull.Value) ? null : value;
        }


        public void SetValue(string columnName, object value)
        {
            if (!DataRow.Table.Columns.Contains(columnName))
            {
                throw new ArgumentException("[DataClass.SetValue]: Table '" + mTableName + "' has no column '" + columnName + "'.");
            }
            DataRow[columnName] = value ?? DBNull.Value;
        }


        /// <summary>Inserts the row on the connection of the object and sets its primary key.</summary>
        public void Insert()
        {
            List<DataColumn> columns = DataRow.Table.Columns.Cast<DataColumn>()
                .Where(dc => !dc.ColumnName.Equals(mPrimaryKey, StringComparison.OrdinalIgnoreCase) && (DataRow[dc] != DBNull.Value)).ToList();
            object[,] parameters = InfoStore.Params(columns.Select(dc => DataRow[dc]).ToArray());
            string sql = (columns.Count > 0)
                ? "INSERT INTO [" + mTableName + "] (" + string.Join(", ", columns.Select(dc => "[" + dc.ColumnName + "]")) + ") VALUES (" + string.Join(", ", columns.Select((dc, i) => "@p" + i)) + ")"
                : "INSERT INTO [" + mTableName + "] DEFAULT VALUES";
            mConnection.ExecuteNonQuery(sql, parameters);
            if (mPrimaryKey != null)
            {
                // The new key comes from SQLite's last_insert_rowid, read on this object's own
                // connection. The real class writes to SQL Server, so it does not get the key this
                // way.
                DataRow[mPrimaryKey] = Convert.ToInt32(mConnection.ExecuteScalar("SELECT last_insert_rowid()", null));
            }
        }
    }


    /// <summary>Makes and changes the tables of classes.</summary>
    public static class TableManager
    {
        private static DataTable TableInfo(string tableName)
        {
            return InfoStore.Connection.ExecuteQuery("PRAGMA table_info([" + tableName + "])", null, QueryTypeEnum.SQLQuery).Tables[0];
        }


        /// <summary>Column names of the table, in their order.</summary>
        internal static List<string> GetColumns(string tableName)
        {
            return TableInfo(tableName).Rows.Cast<DataRow>().Select(dr => Convert.ToString(dr["name"])).ToList();
        }


        /// <summary>Primary key column of the table, or null.</summary>
        internal static string GetPrimaryKey(string tableName)
        {
            DataRow dr = TableInfo(tableName).Rows.Cast<DataRow>().FirstOrDefault(r => Convert.ToInt32(r["pk"]) > 0);
            return (dr == null) ? null : Convert.ToString(dr["name"]);
        }


        public static bool TableExists(string tableName)
        {
            return !DataHelper.DataSourceIsEmpty(InfoStore.Select("sqlite_master", "type = 'table' AND name = @p0 COLLATE NOCASE", null, tableName));
        }


        /// <summary>The given name where no table has it, else the name with the first free number "_1", "_2", ...</summary>
        public static string GetUniqueTableName(string tableName)
        {
            string name = tableName;
            for (int i = 1; TableExists(name); i++)
            {
                name = tableName + "_" + i;
            }
            return name;
        }


        /// <summary>Creates a table with just its primary key (an auto-numbered integer).</summary>
        public static void CreateTable(string tableName, string primaryKeyName)
        {
            InfoStore.Execute("CREATE TABLE [" + tableName + "] ([" + primaryKeyName + "] INTEGER PRIMARY KEY AUTOINCREMENT)");
        }


        /// <summary>Adds a column; a column that does not allow NULL gets the default value.</summary>
        public static void AddTableColumn(string tableName, string columnName, string sqlType, bool allowNull, string defaultValue)
        {
            // SQLite takes no parameters in a column definition, so the default is a quoted literal.
            string sql = "ALTER TABLE [" + tableName + "] ADD COLUMN [" + columnName + "] " + sqlType.ToUpper();
            if (defaultValue != null)
            {
                sql += " DEFAULT '" + defaultValue.Replace("'", "''") + "'";
            }
            if (!allowNull)
            {
                sql += " NOT NULL";
            }
            InfoStore.Execute(sql);
        }


        /// <summary>SQL column definition of a form field.</summary>
        private static string GetColumnDefinition(XmlElement field, bool create)
        {
            string column = "[" + field.GetAttribute("column") + "] ";
            if (FormInfo.IsPrimaryKey(field))
            {
                return column + "INTEGER PRIMARY KEY AUTOINCREMENT";
            }
            string type;
            switch (field.GetAttribute("columntype").ToLower())
            {
                case "integer": type = "INTEGER"; break;
                case "text": type = "NVARCHAR(" + ValidationHelper.GetInteger(field.GetAttribute("columnsize"), 200) + ")"; break;
                case "longtext": type = "NTEXT"; break;
                case "boolean": type = "BIT"; break;
                case "datetime": type = "DATETIME"; break;
                case "double": type = "FLOAT"; break;
                case "guid": type = "UNIQUEIDENTIFIER"; break;
                case "binary": type = "IMAGE"; break;
                default:
                    throw new Exception("[TableManager]: Unknown column type '" + field.GetAttribute("columntype") + "' of field '" + field.GetAttribute("column") + "'.");
            }
            // SQLite adds a NOT NULL column to a table only with a default, so added columns allow NULL.
            if (create && !ValidationHelper.GetBoolean(field.GetAttribute("allowempty"), true))
            {
                type += " NOT NULL";
            }
            return column + type;
        }


        /// <summary>Creates the table of a form definition, its primary key field first.</summary>
        public static void CreateTableBySchema(string tableName, string formDefinition)
        {
            List<XmlElement> fields = new FormInfo(formDefinition).Fields.OrderBy(f => FormInfo.IsPrimaryKey(f) ? 0 : 1).ToList();
            if ((fields.Count == 0) || !FormInfo.IsPrimaryKey(fields[0]))
            {
                throw new Exception("[TableManager.CreateTableBySchema]: The form definition of table '" + tableName + "' has no primary key field.");
            }
            InfoStore.Execute("CREATE TABLE [" + tableName + "] (" + string.Join(", ", fields.Select(f => GetColumnDefinition(f, true))) + ")");
        }


        /// <summary>Adds the fields of the form definition that the table lacks, except the excluded columns (";A;B;").</summary>
        public static void UpdateTableBySchema(string tableName, string formDefinition, string excludeColumns)
        {
            string exclude = (excludeColumns ?? "").ToLower();
            HashSet<string> columns = new HashSet<string>(GetColumns(tableName), StringComparer.OrdinalIgnoreCase);
            foreach (XmlElement field in new FormInfo(formDefinition).Fields)
            {
                string column = field.GetAttribute("column");
                if (!columns.Contains(column) && !FormInfo.IsPrimaryKey(field) && !exclude.Contains(";" + column.ToLower() + ";"))
                {
                    InfoStore.Execute("ALTER TABLE [" + tableName + "] ADD COLUMN " + GetColumnDefinition(field, false));
                }
            }
        }


        /// <summary>XML schema (DataSet XSD) of the table, its primary key marked.</summary>
        public static string GetXmlSchema(string tableName)
        {
            DataSet ds = InfoStore.Connection.ExecuteQuery("SELECT * FROM [" + tableName + "] WHERE 0", null, QueryTypeEnum.SQLQuery);
            DataTable table = ds.Tables[0];
            table.TableName = tableName;
            string pk = GetPrimaryKey(tableName);
            if (pk != null)
            {
                table.PrimaryKey = new DataColumn[] { table.Columns[pk] };
            }
            return ds.GetXmlSchema();
        }
    }


    /// <summary>Reads class schemas and generates the default queries of classes.</summary>
    public static class SqlGenerator
    {
        /// <summary>Primary key column named by a class's XML schema (DataSet XSD), or null.</summary>
        public static string GetPKName(string xmlSchema)
        {
            if (string.IsNullOrEmpty(xmlSchema))
            {
                return null;
            }
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xmlSchema);
            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("xs", "http://www.w3.org/2001/XMLSchema");
            ns.AddNamespace("msdata", "urn:schemas-microsoft-com:xml-msdata");
            XmlElement field = (XmlElement)doc.SelectSingleNode("//xs:unique[@msdata:PrimaryKey='true']/xs:field", ns);
            if (field == null)
            {
                return null;
            }
            string xpath = field.GetAttribute("xpath");
            return xpath.Substring(xpath.IndexOf(':') + 1);
        }


        /// <summary>SQL text of the given default query of a class.</summary>
        public static string GetSqlQuery(string className, SqlOperationTypeEnum operation)
        {
            DataClassInfo ci = DataClassInfoProvider.GetDataClass(className);
            if (ci == null)
            {
                throw new Exception("[SqlGenerator.GetSqlQuery]: Class '" + className + "' not found.");
            }
            string table = "[" + ci.ClassTableName + "]";
            string pk = (ci.ClassTableName != "") ? TableManager.GetPrimaryKey(ci.ClassTableName) : null;
            List<string> columns = (ci.ClassTableName != "") ? GetColumns(ci.ClassTableName, pk) : new List<string>();

            string documents = "SELECT * FROM CMS_Tree INNER JOIN CMS_Document ON CMS_Tree.NodeID = CMS_Document.DocumentNodeID";
            if (ci.ClassIsCoupledClass)
            {
                documents += " INNER JOIN " + table + " ON CMS_Document.DocumentForeignKeyValue = " + table + ".[" + pk + "]";
            }
            documents += " WHERE CMS_Tree.NodeClassID = " + ci.ClassID;

            switch (operation)
            {
                case SqlOperationTypeEnum.SelectAll:
                    return "SELECT * FROM " + table;
                case SqlOperationTypeEnum.Select:
                    return "SELECT * FROM " + table + " WHERE [" + pk + "] = @" + pk;
                case SqlOperationTypeEnum.Delete:
                    return "DELETE FROM " + table + " WHERE [" + pk + "] = @" + pk;
                case SqlOperationTypeEnum.Insert:
                    // The generated Insert query returns the new key through SQLite's
                    // last_insert_rowid. The real class generates its queries for SQL Server.
                    return "INSERT INTO " + table + " (" + string.Join(", ", columns.Select(c => "[" + c + "]")) + ") VALUES (" + string.Join(", ", columns.Select(c => "@" + c)) + "); SELECT last_insert_rowid() AS [" + pk + "]";
                case SqlOperationTypeEnum.Update:
                    return "UPDATE " + table + " SET " + string.Join(", ", columns.Select(c => "[" + c + "] = @" + c)) + " WHERE [" + pk + "] = @" + pk;
                case SqlOperationTypeEnum.SearchTree:
                    return documents + " ORDER BY CMS_Tree.NodeAliasPath";
                case SqlOperationTypeEnum.SelectItems:
                    return documents + " AND CMS_Tree.NodeSiteID = @SiteID ORDER BY CMS_Tree.NodeLevel, CMS_Tree.NodeOrder";
                default:
                    DataClassInfo history = DataClassInfoProvider.GetDataClass("CMS.VersionHistory");
                    if (history == null)
                    {
                        throw new Exception("[SqlGenerator.GetSqlQuery]: Class 'CMS.VersionHistory' not found.");
                    }
                    string versions = "[" + history.ClassTableName + "]";
                    return "SELECT " + versions + ".* FROM " + versions + " INNER JOIN CMS_Document ON " + versions + ".DocumentID = CMS_Document.DocumentID"
                        + " INNER JOIN CMS_Tree ON CMS_Document.DocumentNodeID = CMS_Tree.NodeID WHERE CMS_Tree.NodeClassID = " + ci.ClassID
                        + " ORDER BY " + versions + ".[" + TableManager.GetPrimaryKey(history.ClassTableName) + "] DESC";
            }
        }


        private static List<string> GetColumns(string tableName, string pk)
        {
            return TableManager.GetColumns(tableName).Where(c => !c.Equals(pk, StringComparison.OrdinalIgnoreCase)).ToList();
        }
    }
}

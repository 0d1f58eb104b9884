// Stand-in for the CMS.TreeEngine namespace of the CMS 3.0 API: the content tree of the target
// database. A node is a CMS_Tree row, each of its culture versions a CMS_Document row, and a
// document of a coupled type has its own row in its type's table (CMS_Class.ClassTableName,
// found by CMS_Document.DocumentForeignKeyValue).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

using CMS.DataEngine;
using CMS.GlobalHelper;
using CMS.SettingsProvider;
using CMS.SiteProvider;

namespace CMS.TreeEngine
{
    /// <summary>Reads the content tree of the target database.</summary>
    public class TreeProvider
    {
        public TreeProvider()
        {
        }


        /// <summary>Tree operations made in the name of the given user.</summary>
        public TreeProvider(UserInfo user)
        {
            UserInfo = user;
        }


        internal UserInfo UserInfo { get; private set; }


        /// <summary>The shared connection to the target database.</summary>
        public GeneralConnection Connection
        {
            get { return new GeneralConnection(SqlHelperClass.GetConnection()); }
        }


        /// <summary>ID of the site of the given name, 0 where there is none.</summary>
        internal static int GetSiteId(string siteName)
        {
            DataSet ds = InfoStore.Select("CMS_Site", "SiteName = @p0 COLLATE NOCASE", null, siteName);
            return DataHelper.DataSourceIsEmpty(ds) ? 0 : ValidationHelper.GetInteger(ds.Tables[0].Rows[0]["SiteID"], 0);
        }


        /// <summary>
        /// Returns the document of the site at the alias path, in the given culture ("##ALL##": any
        /// culture, the oldest document first) and of the given type (null: any), or null. The
        /// document always comes with its coupled data, whatever selectCoupledData says, since
        /// an update writes it back; combineWithDefaultCulture is not supported (the program
        /// always passes false).
        /// </summary>
        public TreeNode SelectSingleNode(string siteName, string aliasPath, string cultureCode, bool combineWithDefaultCulture, string className, bool selectCoupledData)
        {
            if (combineWithDefaultCulture)
            {
                throw new NotSupportedException("[TreeProvider.SelectSingleNode]: Combining with the default culture is not supported.");
            }
            string where = "NodeSiteID = @p0 AND NodeAliasPath = @p1 COLLATE NOCASE";
            if (cultureCode != "##ALL##")
            {
                where += " AND DocumentCulture = @p2 COLLATE NOCASE";
            }
            if (className != null)
            {
                where += " AND ClassName = @p3 COLLATE NOCASE";
            }
            DataSet ds = InfoStore.Select("CMS_Tree INNER JOIN CMS_Document ON DocumentNodeID = NodeID INNER JOIN CMS_Class ON ClassID = NodeClassID",
                where, "DocumentID", GetSiteId(siteName), aliasPath, cultureCode, className);
            if (DataHelper.DataSourceIsEmpty(ds))
            {
                return null;
            }
            DataRow dr = ds.Tables[0].Rows[0];
            TreeNode node = new TreeNode(ValidationHelper.GetString(dr["ClassName"], ""), this);
            node.Load(ValidationHelper.GetInteger(dr["DocumentID"], 0));
            return node;
        }


        /// <summary>Moves the site's documents of the old culture to the new culture.</summary>
        public void ChangeCulture(string siteName, string oldCulture, string newCulture)
        {
            InfoStore.Execute("UPDATE CMS_Document SET DocumentCulture = @p0 WHERE DocumentCulture = @p1 COLLATE NOCASE AND DocumentNodeID IN (SELECT NodeID FROM CMS_Tree WHERE NodeSiteID = @p2)",
                newCulture, oldCulture, GetSiteId(siteName));
        }
    }


    /// <summary>
    /// One document: its node, document and coupled columns in one row of a data set (the table
    /// is named after the document type).
    /// </summary>
    public class TreeNode
    {
        private const string JOIN = "CMS_Tree INNER JOIN CMS_Document ON DocumentNodeID = NodeID";

        private readonly TreeProvider mTree;
        private readonly int mClassId;
        private readonly string mCoupledTable;
        private string mCoupledKey;
        private DataSet mData;


        /// <summary>A new document of the given type.</summary>
        public TreeNode(string className, TreeProvider tree)
        {
            mTree = tree;
            DataSet ds = InfoStore.Select("CMS_Class", "ClassName = @p0 COLLATE NOCASE", null, className);
            if (DataHelper.DataSourceIsEmpty(ds))
            {
                throw new Exception("[TreeNode]: Class '" + className + "' not found.");
            }
            DataRow dr = ds.Tables[0].Rows[0];
            mClassId = ValidationHelper.GetInteger(dr["ClassID"], 0);
            NodeClassName = ValidationHelper.GetString(dr["ClassName"], "");
            string table = ValidationHelper.GetString(dr["ClassTableName"], "");
            if (ValidationHelper.GetBoolean(dr["ClassIsCoupledClass"], false) && (table != ""))
            {
                mCoupledTable = table;
            }
            Load(0);
        }


        private TreeNode(TreeNode source)
        {
            mTree = source.mTree;
            mClassId = source.mClassId;
            NodeClassName = source.NodeClassName;
            mCoupledTable = source.mCoupledTable;
            mCoupledKey = source.mCoupledKey;
            mData = source.mData.Copy();
        }


        /// <summary>Loads the document of the given ID (0: an empty new document).</summary>
        internal void Load(int documentId)
        {
            string from = JOIN;
            if (mCoupledTable != null)
            {
                mCoupledKey = mCoupledKey ?? TableManager.GetPrimaryKey(mCoupledTable);
                from += " LEFT OUTER JOIN " + mCoupledTable + " ON " + mCoupledTable + "." + mCoupledKey + " = DocumentForeignKeyValue";
            }
            mData = InfoStore.Select(from, "DocumentID = @p0", null, documentId);
            mData.DataSetName = "NewDataSet";
            DataTable table = mData.Tables[0];
            table.TableName = NodeClassName;
            if (table.Rows.Count == 0)
            {
                table.Rows.Add(table.NewRow());
            }
        }


        /// <summary>Row holding all the columns of the document.</summary>
        public DataRow DataRow
        {
            get { return mData.Tables[0].Rows[0]; }
        }


        /// <summary>Value of a node, document or coupled column, null where it is empty or unknown.</summary>
        public object GetValue(string columnName)
        {
            if (!DataRow.Table.Columns.Contains(columnName) || (DataRow[columnName] == DBNull.Value))
            {
                return null;
            }
            return DataRow[columnName];
        }


        /// <summary>Sets a node, document or coupled column; the value is converted to the column's type.</summary>
        public void SetValue(string columnName, object value)
        {
            DataColumn dc = DataRow.Table.Columns[columnName];
            if (dc == null)
            {
                throw new ArgumentException("[TreeNode.SetValue]: Document of type '" + NodeClassName + "' has no column '" + columnName + "'.");
            }
            if ((value == null) || (value == DBNull.Value) || ((dc.DataType != typeof(string)) && (value is string) && ((string)value == "")))
            {
                DataRow[dc] = DBNull.Value;
            }
            else if (dc.DataType == typeof(string))
            {
                DataRow[dc] = ValidationHelper.GetString(value, "");
            }
            else if (dc.DataType == typeof(Guid))
            {
                DataRow[dc] = ValidationHelper.GetGuid(value, Guid.Empty);
            }
            else if (dc.DataType == typeof(bool))
            {
                DataRow[dc] = ValidationHelper.GetBoolean(value, false);
            }
            else if (dc.DataType == typeof(byte[]))
            {
                DataRow[dc] = value;
            }
            else
            {
                DataRow[dc] = Convert.ChangeType(value, dc.DataType, System.Globalization.CultureInfo.InvariantCulture);
            }
        }


        private int GetInteger(string column)
        {
            return ValidationHelper.GetInteger(GetValue(column), 0);
        }


        private string GetString(string column)
        {
            return ValidationHelper.GetString(GetValue(column), "");
        }


        public int NodeID
        {
            get { return GetInteger("NodeID"); }
        }

        public Guid NodeGUID
        {
            get { return ValidationHelper.GetGuid(GetValue("NodeGUID"), Guid.Empty); }
            set { SetValue("NodeGUID", value); }
        }

        public string NodeClassName { get; private set; }

        public string NodeAliasPath
        {
            get { return GetString("NodeAliasPath"); }
        }

        public int NodeSiteID
        {
            get { return GetInteger("NodeSiteID"); }
        }

        public int DocumentID
        {
            get { return GetInteger("DocumentID"); }
        }

        public string DocumentUrlPath
        {
            get { return GetString("DocumentUrlPath"); }
        }

        public string DocumentCulture
        {
            get { return GetString("DocumentCulture"); }
        }

        public string DocumentNamePath
        {
            get { return GetString("DocumentNamePath"); }
        }

        public int DocumentPageTemplateID
        {
            get { return GetInteger("DocumentPageTemplateID"); }
            set { SetValue("DocumentPageTemplateID", DataHelper.GetNotZero(value, null)); }
        }

        /// <summary>True where the document type has its own table.</summary>
        public bool IsCoupled
        {
            get { return mCoupledTable != null; }
        }


        /// <summary>A copy of the document, not bound to this object.</summary>
        public TreeNode Clone()
        {
            return new TreeNode(this);
        }


        /// <summary>
        /// Inserts the node under the parent node: its alias (from NodeAlias, else the name, made
        /// safe and unique among its siblings), alias path, level and site come from the parent;
        /// then the document and its coupled row.
        /// </summary>
        public void Insert(int parentNodeId)
        {
            DataSet ds = InfoStore.Select("CMS_Tree", "NodeID = @p0", null, parentNodeId);
            if (DataHelper.DataSourceIsEmpty(ds))
            {
                throw new Exception("[TreeNode.Insert]: Parent node " + parentNodeId + " not found.");
            }
            DataRow parent = ds.Tables[0].Rows[0];
            int siteId = ValidationHelper.GetInteger(parent["NodeSiteID"], 0);
            string parentPath = ValidationHelper.GetString(parent["NodeAliasPath"], "/").TrimEnd('/');

            if (GetValue("NodeName") == null)
            {
                SetValue("NodeName", GetValue("DocumentName"));
            }
            string alias = TreePathUtils.GetSafeNodeAlias(DataHelper.GetNotEmpty(GetValue("NodeAlias"), GetString("NodeName")), null);
            if (alias == "")
            {
                throw new Exception("[TreeNode.Insert]: The document has no alias nor name.");
            }
            string unique = alias;
            for (int i = 1; !DataHelper.DataSourceIsEmpty(InfoStore.Select("CMS_Tree", "NodeSiteID = @p0 AND NodeAliasPath = @p1 COLLATE NOCASE", null, siteId, parentPath + "/" + unique)); i++)
            {
                unique = alias + "-" + i;
            }

            SetValue("NodeAlias", unique);
            SetValue("NodeAliasPath", parentPath + "/" + unique);
            SetValue("NodeParentID", parentNodeId);
            SetValue("NodeLevel", ValidationHelper.GetInteger(parent["NodeLevel"], 0) + 1);
            if (GetValue("NodeOrder") == null)
            {
                SetValue("NodeOrder", InfoStore.Connection.ExecuteScalar("SELECT IFNULL(MAX(NodeOrder), 0) + 1 FROM CMS_Tree WHERE NodeParentID = @p0", InfoStore.Params(new object[] { parentNodeId })));
            }
            InsertNode(siteId);
        }


        /// <summary>Inserts the node row (alias path and parent already set), then its document.</summary>
        internal void InsertNode(int siteId)
        {
            SetValue("NodeSiteID", siteId);
            SetValue("NodeClassID", mClassId);
            if (NodeGUID == Guid.Empty)
            {
                NodeGUID = Guid.NewGuid();
            }
            SetValue("NodeID", Write("CMS_Tree", "NodeID", true));
            InsertAsNewCultureVersion();
        }


        /// <summary>Inserts the document (and its coupled row) as a new culture version of the node.</summary>
        public void InsertAsNewCultureVersion()
        {
            if (NodeID <= 0)
            {
                throw new Exception("[TreeNode.InsertAsNewCultureVersion]: The node does not exist.");
            }
            Write("CMS_Tree", "NodeID", false);
            if (GetValue("DocumentName") == null)
            {
                SetValue("DocumentName", GetValue("NodeName"));
            }
            if (GetValue("DocumentCulture") == null)
            {
                throw new Exception("[TreeNode.InsertAsNewCultureVersion]: The document has no culture.");
            }
            if (GetValue("DocumentCreatedWhen") == null)
            {
                SetValue("DocumentCreatedWhen", DateTime.Now);
            }
            if (GetValue("DocumentModifiedWhen") == null)
            {
                SetValue("DocumentModifiedWhen", DateTime.Now);
            }
            if (mTree.UserInfo != null)
            {
                SetValue("DocumentCreatedByUserID", mTree.UserInfo.UserID);
                SetValue("DocumentModifiedByUserID", mTree.UserInfo.UserID);
            }
            SetNamePath();
            SetValue("DocumentNodeID", NodeID);
            if (IsCoupled)
            {
                SetValue(mCoupledKey, null);
                SetValue("DocumentForeignKeyValue", Write(mCoupledTable, mCoupledKey, true));
            }
            SetValue("DocumentID", Write("CMS_Document", "DocumentID", true));
        }


        /// <summary>Writes the node, the document and the coupled row back.</summary>
        public void Update()
        {
            if (DocumentID <= 0)
            {
                throw new Exception("[TreeNode.Update]: The document does not exist.");
            }
            SetNamePath();
            Write("CMS_Tree", "NodeID", false);
            Write("CMS_Document", "DocumentID", false);
            if (IsCoupled)
            {
                SetValue(mCoupledKey, GetValue("DocumentForeignKeyValue"));
                Write(mCoupledTable, mCoupledKey, false);
            }
        }


        /// <summary>DocumentNamePath: the parent's name path (in the culture, else any) and the name; "/" for the root.</summary>
        private void SetNamePath()
        {
            int parentId = GetInteger("NodeParentID");
            if (parentId <= 0)
            {
                SetValue("DocumentNamePath", "/");
                return;
            }
            DataSet ds = InfoStore.Select("CMS_Document", "DocumentNodeID = @p0", "DocumentCulture = @p1 COLLATE NOCASE DESC, DocumentID", parentId, DocumentCulture);
            string path = DataHelper.DataSourceIsEmpty(ds) ? "" : ValidationHelper.GetString(ds.Tables[0].Rows[0]["DocumentNamePath"], "").TrimEnd('/');
            SetValue("DocumentNamePath", path + "/" + GetString("DocumentName").Replace("/", "-"));
        }


        /// <summary>Inserts (returns the new ID) or updates the row of the table from the columns the table has.</summary>
        private int Write(string table, string idColumn, bool insert)
        {
            DataSet schema = InfoStore.Select(table, "0", null);
            List<string> columns = schema.Tables[0].Columns.Cast<DataColumn>().Select(c => c.ColumnName)
                .Where(c => !c.Equals(idColumn, StringComparison.OrdinalIgnoreCase) && DataRow.Table.Columns.Contains(c)).ToList();
            object[] values = columns.Select(c => GetValue(c)).ToArray();
            if (insert)
            {
                InfoStore.Execute("INSERT INTO " + table + " (" + string.Join(", ", columns.Select(c => "[" + c + "]")) + ") VALUES (" + string.Join(", ", columns.Select((c, i) => "@p" + i)) + ")", values);
                return InfoStore.LastId();
            }
            InfoStore.Execute("UPDATE " + table + " SET " + string.Join(", ", columns.Select((c, i) => "[" + c + "] = @p" + i)) + " WHERE " + idColumn + " = " + GetInteger(idColumn), values);
            return GetInteger(idColumn);
        }
    }


    /// <summary>Alias paths and aliases.</summary>
    public static class TreePathUtils
    {
        /// <summary>Keeps letters, digits, '-', '_' and '.'; any other character becomes '-'.</summary>
        public static string GetSafeNodeAlias(string alias, string siteName)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in ValidationHelper.GetString(alias, "").Trim())
            {
                sb.Append((char.IsLetterOrDigit(c) || (c == '-') || (c == '_') || (c == '.')) ? c : '-');
            }
            return sb.ToString();
        }


        /// <summary>Each part of the path made safe; the path starts with "/" and has no empty part.</summary>
        public static string GetSafeNodeAliasPath(string aliasPath, string siteName)
        {
            IEnumerable<string> parts = ValidationHelper.GetString(aliasPath, "").Split('/').Select(p => GetSafeNodeAlias(p, siteName)).Where(p => p != "");
            return "/" + string.Join("/", parts);
        }


        /// <summary>Path of the parent: "/a/b" gives "/a", "/a" and "/" give "/".</summary>
        public static string GetParentPath(string aliasPath)
        {
            int i = aliasPath.TrimEnd('/').LastIndexOf('/');
            return (i <= 0) ? "/" : aliasPath.Substring(0, i);
        }


        /// <summary>Last part of the path: "/a/b.png" gives "b.png".</summary>
        public static string GetAlias(string aliasPath)
        {
            string path = aliasPath.TrimEnd('/');
            return path.Substring(path.LastIndexOf('/') + 1);
        }
    }


    /// <summary>Relationships between nodes (CMS_Relationship).</summary>
    public static class RelationshipProvider
    {
        /// <summary>Adds the relationship unless it is there already.</summary>
        public static void AddRelationship(int leftNodeId, int rightNodeId, int relationshipNameId)
        {
            DataSet ds = InfoStore.Select("CMS_Relationship", "LeftNodeID = @p0 AND RightNodeID = @p1 AND RelationshipNameID = @p2", null, leftNodeId, rightNodeId, relationshipNameId);
            if (DataHelper.DataSourceIsEmpty(ds))
            {
                InfoStore.Execute("INSERT INTO CMS_Relationship (LeftNodeID, RightNodeID, RelationshipNameID) VALUES (@p0, @p1, @p2)", leftNodeId, rightNodeId, relationshipNameId);
            }
        }
    }


    /// <summary>Access control lists of the tree (the program writes them as CMS.ACL rows itself).</summary>
    public class AclProvider
    {
        public AclProvider(TreeProvider tree)
        {
            Tree = tree;
        }

        internal TreeProvider Tree { get; private set; }
    }
}

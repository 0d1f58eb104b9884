// Stand-in for the CMS.SettingsProvider namespace of the CMS 3.0 API: queries (CMS_Query) and classes
// (CMS_Class) with their site bindings (CMS_ClassSite) and allowed child classes (CMS_AllowedChildClass).
using System;

using CMS.IDataConnectionLibrary;

namespace CMS.SettingsProvider
{
    /// <summary>A query of a class: one row of CMS_Query.</summary>
    public class Query : AbstractInfo
    {
        public Query() : base("CMS_Query", "QueryID", "QueryName") { }

        public string QueryName { get { return GetString("QueryName"); } set { SetValue("QueryName", value); } }
        public int QueryClassId { get { return GetInteger("QueryClassID"); } set { SetValue("QueryClassID", value); } }
        public QueryTypeEnum QueryType { get { return (QueryTypeEnum)GetInteger("QueryTypeID"); } set { SetValue("QueryTypeID", (int)value); } }
        public string QueryText { get { return GetString("QueryText"); } set { SetValue("QueryText", value); } }
        public bool RequiresTransaction { get { return GetBoolean("QueryRequiresTransaction"); } set { SetValue("QueryRequiresTransaction", value); } }
    }


    /// <summary>Reads and writes queries.</summary>
    public static class QueryProvider
    {
        /// <summary>Nothing is cached, so there is nothing to clear.</summary>
        public static void Clear()
        {
        }


        /// <summary>Returns the query of the full name "&lt;class name&gt;.&lt;query name&gt;", or null.</summary>
        public static Query GetQuery(string fullName)
        {
            int dot = fullName.LastIndexOf('.');
            if (dot <= 0)
            {
                throw new ArgumentException("[QueryProvider.GetQuery]: '" + fullName + "' is not a full query name.");
            }
            // COLLATE NOCASE is SQLite syntax, so this stub looks up queries in a SQLite database,
            // where class and query names match in any ASCII letter case; the CMS API it imitates
            // keeps its data in SQL Server.
            return InfoStore.Get<Query>("QueryName = @p0 COLLATE NOCASE AND QueryClassID IN (SELECT ClassID FROM CMS_Class WHERE ClassName = @p1 COLLATE NOCASE)",
                fullName.Substring(dot + 1), fullName.Substring(0, dot));
        }


        public static void SetQuery(Query query)
        {
            InfoStore.Set(query);
        }
    }


    /// <summary>A class (document type, system or form class): one row of CMS_Class.</summary>
    public class DataClassInfo : AbstractInfo
    {
        public DataClassInfo() : base("CMS_Class", "ClassID", "ClassName") { }

        public int ClassID { get { return GetInteger("ClassID"); } set { SetValue("ClassID", value); } }
        public string ClassName { get { return GetString("ClassName"); } set { SetValue("ClassName", value); } }
        public string ClassDisplayName { get { return GetString("ClassDisplayName"); } set { SetValue("ClassDisplayName", value); } }
        public string ClassTableName { get { return GetString("ClassTableName"); } set { SetValue("ClassTableName", value); } }
        public bool ClassIsCoupledClass { get { return GetBoolean("ClassIsCoupledClass"); } set { SetValue("ClassIsCoupledClass", value); } }
        public bool ClassIsDocumentType { get { return GetBoolean("ClassIsDocumentType"); } set { SetValue("ClassIsDocumentType", value); } }
        public string ClassFormDefinition { get { return GetString("ClassFormDefinition"); } set { SetValue("ClassFormDefinition", value); } }
        public string ClassXmlSchema { get { return GetString("ClassXmlSchema"); } set { SetValue("ClassXmlSchema", value); } }
        public string ClassNodeNameSource { get { return GetString("ClassNodeNameSource"); } set { SetValue("ClassNodeNameSource", value); } }
        public bool ClassShowAsSystemTable { get { return GetBoolean("ClassShowAsSystemTable"); } set { SetValue("ClassShowAsSystemTable", value); } }
        public bool ClassShowTemplateSelection { get { return GetBoolean("ClassShowTemplateSelection"); } set { SetValue("ClassShowTemplateSelection", value); } }
        public bool ClassUsePublishFromTo { get { return GetBoolean("ClassUsePublishFromTo"); } set { SetValue("ClassUsePublishFromTo", value); } }
        public bool ClassUsesVersioning { get { return GetBoolean("ClassUsesVersioning"); } set { SetValue("ClassUsesVersioning", value); } }
        public string ClassEditingPageURL { get { return GetString("ClassEditingPageURL"); } set { SetValue("ClassEditingPageURL", value); } }
        public string ClassViewPageUrl { get { return GetString("ClassViewPageUrl"); } set { SetValue("ClassViewPageUrl", value); } }
        public string ClassListPageURL { get { return GetString("ClassListPageURL"); } set { SetValue("ClassListPageURL", value); } }
    }


    /// <summary>Reads and writes classes and their bindings.</summary>
    public static class DataClassInfoProvider
    {
        /// <summary>Nothing is cached, so there is nothing to clear.</summary>
        public static void Clear()
        {
        }


        /// <summary>Returns the class of the given name (any letter case), or null.</summary>
        public static DataClassInfo GetDataClass(string className)
        {
            return InfoStore.GetByName<DataClassInfo>(className);
        }


        public static void SetDataClass(DataClassInfo classInfo)
        {
            InfoStore.Set(classInfo);
        }


        /// <summary>Deletes the class with its bindings, queries and transformations, and drops its table.</summary>
        public static void DeleteDataClass(int classId)
        {
            DataClassInfo ci = InfoStore.GetById<DataClassInfo>(classId);
            if (ci == null)
            {
                return;
            }
            InfoStore.Execute("DELETE FROM CMS_Query WHERE QueryClassID = @p0", classId);
            InfoStore.Execute("DELETE FROM CMS_Transformation WHERE TransformationClassID = @p0", classId);
            InfoStore.Execute("DELETE FROM CMS_ClassSite WHERE ClassID = @p0", classId);
            InfoStore.Execute("DELETE FROM CMS_AllowedChildClass WHERE ParentClassID = @p0 OR ChildClassID = @p0", classId);
            InfoStore.Delete<DataClassInfo>(classId);
            if (ci.ClassIsCoupledClass && (ci.ClassTableName != ""))
            {
                InfoStore.Execute("DROP TABLE IF EXISTS [" + ci.ClassTableName + "]");
            }
        }


        public static void AddClassToSite(int classId, int siteId)
        {
            InfoStore.Bind("CMS_ClassSite", "ClassID", classId, "SiteID", siteId);
        }


        public static void AllowChildClass(int parentClassId, int childClassId)
        {
            InfoStore.Bind("CMS_AllowedChildClass", "ParentClassID", parentClassId, "ChildClassID", childClassId);
        }
    }
}

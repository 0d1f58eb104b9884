// Stand-in for the CMS.WorkflowEngine namespace of the CMS 3.0 API: workflows and their steps
// (CMS_Workflow, CMS_WorkflowStep, CMS_WorkflowStepRoles, CMS_WorkflowScope), document versions
// (CMS_VersionHistory, CMS_VersionAttachment) and the deletion of documents.
using System;
using System.Data;

using CMS.DataEngine;
using CMS.GlobalHelper;
using CMS.SettingsProvider;
using CMS.TreeEngine;

namespace CMS.WorkflowEngine
{
    public class WorkflowInfo : AbstractInfo
    {
        public WorkflowInfo() : base("CMS_Workflow", "WorkflowID", "WorkflowName") { }
        public int WorkflowID { get { return GetInteger("WorkflowID"); } set { SetValue("WorkflowID", value); } }
        public string WorkflowName { get { return GetString("WorkflowName"); } set { SetValue("WorkflowName", value); } }
        public string WorkflowDisplayName { get { return GetString("WorkflowDisplayName"); } set { SetValue("WorkflowDisplayName", value); } }
    }


    public class WorkflowStepInfo : AbstractInfo
    {
        public WorkflowStepInfo() : base("CMS_WorkflowStep", "StepID", "StepName") { }
        public int StepID { get { return GetInteger("StepID"); } set { SetValue("StepID", value); } }
        public string StepName { get { return GetString("StepName"); } set { SetValue("StepName", value); } }
        public string StepDisplayName { get { return GetString("StepDisplayName"); } set { SetValue("StepDisplayName", value); } }
        public int StepOrder { get { return GetInteger("StepOrder"); } set { SetValue("StepOrder", value); } }
        public int StepWorkflowID { get { return GetInteger("StepWorkflowID"); } set { SetValue("StepWorkflowID", value); } }
    }


    /// <summary>The documents a workflow covers: of a class (none: any) on a site, under a starting path.</summary>
    public class WorkflowScopeInfo : AbstractInfo
    {
        public WorkflowScopeInfo() : base("CMS_WorkflowScope", "ScopeID", "ScopeID") { }
        public int ScopeWorkflowID { get { return GetInteger("ScopeWorkflowID"); } set { SetValue("ScopeWorkflowID", value); } }
        public string ScopeStartingPath { get { return GetString("ScopeStartingPath"); } set { SetValue("ScopeStartingPath", value); } }
        public int ScopeSiteID { get { return GetInteger("ScopeSiteID"); } set { SetValue("ScopeSiteID", value); } }
        public int ScopeClassID { get { return GetInteger("ScopeClassID"); } set { SetValue("ScopeClassID", value); } }
    }


    public static class WorkflowInfoProvider
    {
        public static WorkflowInfo GetWorkflowInfo(string workflowName)
        {
            return InfoStore.GetByName<WorkflowInfo>(workflowName);
        }


        public static void SetWorkflowInfo(WorkflowInfo workflow)
        {
            InfoStore.Set(workflow);
        }


        /// <summary>Adds the steps edit, published and archived, in this order.</summary>
        public static void CreateDefaultWorkflowSteps(int workflowId)
        {
            string[] names = { "edit", "published", "archived" };
            string[] displayNames = { "Edit", "Published", "Archived" };
            for (int i = 0; i < names.Length; i++)
            {
                WorkflowStepInfo step = new WorkflowStepInfo();
                step.StepName = names[i];
                step.StepDisplayName = displayNames[i];
                step.StepOrder = i + 1;
                step.StepWorkflowID = workflowId;
                SetWorkflowStepInfo(step);
            }
        }


        /// <summary>The steps of the workflow in their order.</summary>
        public static DataSet GetWorkflowSteps(int workflowId)
        {
            return InfoStore.Select("CMS_WorkflowStep", "StepWorkflowID = @p0", "StepOrder, StepID", workflowId);
        }


        public static WorkflowStepInfo GetWorkflowStepInfo(string stepName, int workflowId)
        {
            return InfoStore.Get<WorkflowStepInfo>("StepName = @p0 COLLATE NOCASE AND StepWorkflowID = @p1", stepName, workflowId);
        }


        public static WorkflowStepInfo GetArchivedStep(int workflowId)
        {
            return GetWorkflowStepInfo("archived", workflowId);
        }


        public static WorkflowStepInfo GetPublishedStep(int workflowId)
        {
            return GetWorkflowStepInfo("published", workflowId);
        }


        public static void SetWorkflowStepInfo(WorkflowStepInfo step)
        {
            InfoStore.Set(step);
        }


        /// <summary>Deletes the step and its role bindings.</summary>
        public static void DeleteWorkflowStepInfo(int stepId)
        {
            InfoStore.Execute("DELETE FROM CMS_WorkflowStepRoles WHERE StepID = @p0", stepId);
            InfoStore.Delete<WorkflowStepInfo>(stepId);
        }


        public static void AddRoleToStep(int stepId, int roleId)
        {
            InfoStore.Bind("CMS_WorkflowStepRoles", "StepID", stepId, "RoleID", roleId);
        }


        public static void SetWorkflowScopeInfo(WorkflowScopeInfo scope)
        {
            InfoStore.Set(scope);
        }
    }


    public class WorkflowManager
    {
        public WorkflowManager(TreeProvider tree)
        {
            Tree = tree;
        }

        internal TreeProvider Tree { get; private set; }


        /// <summary>
        /// The workflow of the scope that covers the document (its site, its class or any class,
        /// a starting path that the alias path is or lies under; the longest starting path wins), or null.
        /// </summary>
        public WorkflowInfo GetNodeWorkflow(TreeNode node)
        {
            string path = node.NodeAliasPath.TrimEnd('/') + "/";
            DataSet ds = InfoStore.Select("CMS_WorkflowScope",
                "ScopeSiteID = @p0 AND (IFNULL(ScopeClassID, 0) = 0 OR ScopeClassID = (SELECT NodeClassID FROM CMS_Tree WHERE NodeID = @p1)) AND substr(@p2, 1, length(RTRIM(ScopeStartingPath, '/') || '/')) = RTRIM(ScopeStartingPath, '/') || '/' COLLATE NOCASE",
                "length(ScopeStartingPath) DESC, ScopeID", node.NodeSiteID, node.NodeID, path);
            if (DataHelper.DataSourceIsEmpty(ds))
            {
                return null;
            }
            return InfoStore.GetById<WorkflowInfo>(ValidationHelper.GetInteger(ds.Tables[0].Rows[0]["ScopeWorkflowID"], 0));
        }
    }


    public class VersionManager
    {
        public VersionManager(TreeProvider tree)
        {
            Tree = tree;
        }

        internal TreeProvider Tree { get; private set; }


        /// <summary>
        /// A document without a version gets one (a CMS_VersionHistory row with the document's
        /// data as XML) that becomes its checked-out and published version.
        /// </summary>
        public void EnsureVersion(TreeNode node)
        {
            if (ValidationHelper.GetInteger(node.GetValue("DocumentCheckedOutVersionHistoryID"), 0) > 0)
            {
                return;
            }
            InfoStore.Execute("INSERT INTO CMS_VersionHistory (DocumentID, NodeSiteID, DocumentNamePath, NodeXML, ModifiedWhen, ModifiedByUserID, ToBePublished) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, 0)",
                node.DocumentID, node.NodeSiteID, node.DocumentNamePath, node.DataRow.Table.DataSet.GetXml(), DateTime.Now, (Tree.UserInfo != null) ? (object)Tree.UserInfo.UserID : null);
            int id = InfoStore.LastId();
            node.SetValue("DocumentCheckedOutVersionHistoryID", id);
            node.SetValue("DocumentPublishedVersionHistoryID", id);
            node.Update();
        }


        /// <summary>Binds an attachment history row to a version.</summary>
        public static void AddAttachmentToVersion(int versionHistoryId, int attachmentHistoryId, GeneralConnection connection)
        {
            // The connection argument is ignored in this stub, and the binding goes through the
            // shared store; the library runs the insert on the connection it is given.
            InfoStore.Bind("CMS_VersionAttachment", "VersionHistoryID", versionHistoryId, "AttachmentHistoryID", attachmentHistoryId);
        }
    }


    public static class DocumentHelper
    {
        /// <summary>
        /// Deletes the document with all its cultures and everything under it; the root node
        /// itself stays (only what is under it goes). destroyHistory also deletes the versions.
        /// </summary>
        public static void DeleteDocument(TreeNode node, TreeProvider tree, bool allCultures, bool destroyHistory)
        {
            // This stub throws when allCultures is false, whereas the library's DeleteDocument
            // with allCultures false removes only the document in the node's culture and keeps the
            // other culture versions.
            if (!allCultures)
            {
                throw new NotSupportedException("[DocumentHelper.DeleteDocument]: Deleting one culture is not supported.");
            }
            string where = "NodeSiteID = @p0 AND (NodeID = @p2 OR substr(NodeAliasPath, 1, length(@p1)) = @p1)";
            if (node.NodeAliasPath == "/")
            {
                where = "NodeSiteID = @p0 AND NodeID <> @p2";
            }
            DeleteNodes(where, destroyHistory, node.NodeSiteID, node.NodeAliasPath.TrimEnd('/') + "/", node.NodeID);
        }


        /// <summary>Deletes all documents of the site, its root too.</summary>
        public static void DeleteSiteTree(string siteName, TreeProvider tree)
        {
            DeleteNodes("NodeSiteID = @p0", true, TreeProvider.GetSiteId(siteName));
        }


        /// <summary>Deletes the nodes that meet the condition with their documents, coupled rows, attachments, relationships and ACLs.</summary>
        private static void DeleteNodes(string where, bool destroyHistory, params object[] values)
        {
            string nodes = "SELECT NodeID FROM CMS_Tree WHERE " + where;
            string docs = "SELECT DocumentID FROM CMS_Document WHERE DocumentNodeID IN (" + nodes + ")";

            object[] classValues = new object[values.Length + 1];
            values.CopyTo(classValues, 0);
            string classParam = "@p" + values.Length;
            DataSet classes = InfoStore.Select("CMS_Class", "ClassIsCoupledClass = 1 AND IFNULL(ClassTableName, '') <> '' AND ClassID IN (SELECT NodeClassID FROM CMS_Tree WHERE " + where + ")", null, values);
            foreach (DataRow dr in classes.Tables[0].Rows)
            {
                string table = (string)dr["ClassTableName"];
                classValues[values.Length] = dr["ClassID"];
                InfoStore.Execute("DELETE FROM " + table + " WHERE " + TableManager.GetPrimaryKey(table) + " IN (SELECT DocumentForeignKeyValue FROM CMS_Document INNER JOIN CMS_Tree ON NodeID = DocumentNodeID WHERE NodeClassID = " + classParam + " AND " + where + ")", classValues);
            }

            InfoStore.Execute("DELETE FROM CMS_Attachment WHERE AttachmentDocumentID IN (" + docs + ")", values);
            if (destroyHistory)
            {
                InfoStore.Execute("DELETE FROM CMS_VersionAttachment WHERE VersionHistoryID IN (SELECT VersionHistoryID FROM CMS_VersionHistory WHERE DocumentID IN (" + docs + "))", values);
                InfoStore.Execute("DELETE FROM CMS_AttachmentHistory WHERE AttachmentDocumentID IN (" + docs + ")", values);
                InfoStore.Execute("DELETE FROM CMS_VersionHistory WHERE DocumentID IN (" + docs + ")", values);
            }
            InfoStore.Execute("DELETE FROM CMS_Document WHERE DocumentID IN (" + docs + ")", values);
            InfoStore.Execute("DELETE FROM CMS_Relationship WHERE LeftNodeID IN (" + nodes + ") OR RightNodeID IN (" + nodes + ")", values);
            InfoStore.Execute("DELETE FROM CMS_ACLItem WHERE ACLID IN (SELECT ACLID FROM CMS_ACL WHERE ACLOwnerNodeID IN (" + nodes + "))", values);
            InfoStore.Execute("DELETE FROM CMS_ACL WHERE ACLOwnerNodeID IN (" + nodes + ")", values);
            InfoStore.Execute("DELETE FROM CMS_Tree WHERE " + where, values);
        }
    }
}

using System;
using System.Data;
using System.Text;
using System.Web;

using CMS.SettingsProvider;
using CMS.CMSHelper;
using CMS.GlobalHelper;
using XmlHelper = CMS.GlobalHelper.XmlHelper;
using CMS.TreeEngine;
using CMS.IDataConnectionLibrary;

namespace MigrationToolkit
{
    /// <summary>
    /// Data provider for the source website
    /// </summary>
    public class CMS1DataProvider
    {
        #region "Variables, properties"

        /// <summary>
        /// Connection string to the source database
        /// </summary>
        private string mConnectionString = null;

        /// <summary>
        /// Last physical path of ASCX controls (property ASCXControlsDirectory)
        /// </summary>
        private static string mASCXControlsDirectory = null;

        /// <summary>
        /// Connection string to the source database
        /// </summary>
        public string ConnectionString
        {
            get
            {
                return this.mConnectionString;
            }
            set
            {
                this.mConnectionString = value;
            }
        }


        /// <summary>
        /// Directory, which holds the ASCX controls
        /// </summary>
        public static string ASCXControlsDirectory
        {
            get
            {
                // The value is computed once and cached in a static field, so it is shared by all
                // instances and later requests.
                if (mASCXControlsDirectory == null)
                {
                    if ((HttpContext.Current != null) && (HttpContext.Current.Server != null))
                    {
                        // MapPath("~/") yields the physical application root, ending with a
                        // backslash, which is trimmed as in the setter.
                        mASCXControlsDirectory = HttpContext.Current.Server.MapPath("~/").TrimEnd('\\');
                    }
                    else
                    {
                        // If webroot not found take the application root
                        mASCXControlsDirectory = "";
                    }
                }
                return mASCXControlsDirectory;
            }
            set
            {
                // The trailing backslash is trimmed so callers can append "\\name" without
                // doubling it. A null value throws here.
                mASCXControlsDirectory = value.TrimEnd('\\');
            }
        }

        #endregion


        #region "Connection"

        /// <summary>
        /// Creates the database connection
        /// </summary>
        public IDataConnection GetConnection()
        {
            // A new connection object is requested from the helper on each call.
            return SqlHelperClass.GetConnection(ConnectionString);
        }

        #endregion

        #region "General queries"

        /// <summary>
        /// Gets the tableName table.
        /// </summary>
        public DataSet GetTableContent(string tableName)
        {
            return this.GetTableContent(tableName, null, null);
        }


        /// <summary>
        /// Gets the tableName table filtered by the WHERE clause.
        /// </summary>
        /// <param name="tableName">Table name (may contain joins)</param>
        /// <param name="where">WHERE clause (without 'where' word)</param>
        /// <param name="orderBy">ORDER BY clause (without 'order by' words)</param>
        public DataSet GetTableContent(string tableName, string where, string orderBy)
        {
            // Table name, where and orderBy are concatenated into the SQL unescaped, so callers
            // must pass ready SQL fragments.
            IDataConnection connection = this.GetConnection();

            // Get the data directly from the database
            string selectQuery = "SELECT * FROM " + tableName;
            // Null and empty clauses are both skipped so that no bare "WHERE" is emitted.
            if ((where != null) && (where != ""))
            {
                selectQuery += " WHERE " + where;
            }
            if ((orderBy != null) && (orderBy != ""))
            {
                selectQuery += " ORDER BY " + orderBy;
            }
            return SqlHelperClass.ExecuteQuery(selectQuery, null, QueryTypeEnum.SQLQuery, connection);            
        }

        #endregion


        #region "Security and users"

        /// <summary>
        /// Gets the CMS Users
        /// </summary>
        public DataSet GetUsers()
        {
            return this.GetTableContent("CMS_User");
        }


        /// <summary>
        /// Gets the CMS Roles
        /// </summary>
        public DataSet GetRoles()
        {
            return this.GetTableContent("CMS_Role");
        }


        /// <summary>
        /// Gets the CMS User roles
        /// </summary>
        public DataSet GetUserRoles()
        {
            // SELECT * over the join returns the columns of all three tables, and any column name
            // they share appears more than once in the result.
            return this.GetTableContent("CMS_UserRole INNER JOIN CMS_Role ON CMS_UserRole.RoleID = CMS_Role.RoleID INNER JOIN CMS_User ON CMS_UserRole.UserID = CMS_User.UserID");
        }


        /// <summary>
        /// Gets the CMS Resources
        /// </summary>
        public DataSet GetResources()
        {
            return this.GetTableContent("CMS_Resource");
        }

        #endregion



        #region "Document types"

        /// <summary>
        /// Gets the class (document type) data from the database.
        /// </summary>
        public DataSet GetClasses()
        {
            return this.GetTableContent("CMS_Class");
        }


        /// <summary>
        /// Gets the CMS_AllowedChildClasses content (only specified columns)
        /// </summary>
        public DataSet GetAllowedChildClasses()
        {
            IDataConnection connection = this.GetConnection();

            // The same class table is joined twice under two aliases so both the parent and the
            // child class names can be returned in one row.
            string selectQuery = @"SELECT  CMS_AllowedChildClasses.*, ParentClass.ClassName AS ParentClassName, ChildClass.ClassName AS ChildClassName
                                   FROM CMS_AllowedChildClasses
                                        INNER JOIN CMS_Class ParentClass
                                            ON CMS_AllowedChildClasses.ParentClassID = ParentClass.ClassID
                                        INNER JOIN CMS_Class ChildClass
                                            ON CMS_AllowedChildClasses.ChildClassID = ChildClass.ClassID";
            return SqlHelperClass.ExecuteQuery(selectQuery, null, QueryTypeEnum.SQLQuery, connection);
        }

        #endregion


        #region "Applications"
        /// <summary>
        /// Gets the Applications.
        /// </summary>
        public DataSet GetApplications()
        {
            return this.GetTableContent("CMS_Application");
        }
        #endregion


        #region "Workflow"

        /// <summary>
        /// Gets the CMS Workflows
        /// </summary>
        public DataSet GetWorkflows()
        {
            return this.GetTableContent("CMS_Workflow");
        }


        /// <summary>
        /// Gets the CMS Workflow steps
        /// </summary>
        public DataSet GetWorkflowSteps()
        {
            return this.GetTableContent("CMS_WorkflowStep");
        }


        /// <summary>
        /// Gets the CMS Workflow step roles
        /// </summary>
        public DataSet GetWorkflowStepRoles()
        {
            return this.GetTableContent("CMS_WorkflowStepRoles INNER JOIN CMS_Role ON CMS_WorkflowStepRoles.RoleID = CMS_Role.RoleID INNER JOIN CMS_WorkflowStep ON CMS_WorkflowStepRoles.StepID = CMS_WorkflowStep.StepID");
        }

        #endregion


        #region "Relationships, relationship names and cultures"

        /// <summary>
        /// Gets the relationship names.
        /// </summary>
        public DataSet GetRelationshipNames()
        {
            return this.GetTableContent("CMS_RelationshipName");
        }


        /// <summary>
        /// Gets the cultures.
        /// </summary>
        public DataSet GetCultures()
        {
            return this.GetTableContent("CMS_Culture");
        }

        #endregion


        #region "Permissions"

        public DataSet GetRolePermissions()
        {
            // Outer joins keep permission rows whose permission, role, class or resource is
            // missing, with null columns in their place.
            return this.GetTableContent("CMS_RolePermission LEFT OUTER JOIN CMS_Permission ON CMS_RolePermission.PermissionID = CMS_Permission.PermissionID LEFT OUTER JOIN CMS_Role ON CMS_RolePermission.RoleID = CMS_Role.RoleID LEFT OUTER JOIN CMS_Class ON CMS_Permission.ClassID = CMS_Class.ClassID LEFT OUTER JOIN CMS_Resource ON CMS_Permission.ResourceID = CMS_Resource.ResourceID");
        }
        #endregion


        #region "Documents"

        /// <summary>
        /// Gets the CMS tree data joined with all information neccessary for migration.
        /// </summary>
        public DataSet GetDocuments()
        {
            // Ordering by level first returns parents before their children, so a parent can be
            // created before anything is placed under it.
            return this.GetTableContent("View_CMS_Tree_Joined", null, "NodeLevel ASC, AliasPath ASC");
        }


        /// <summary>
        /// Gets the DataSet containing the coupled data query joined with the document information
        /// </summary>
        /// <param name="coupledTable">Table with the coupled data</param>
        /// <param name="primaryKeyColumn">Primary key column of the query</param>
        /// <param name="where">WHERE clause (without 'WHERE' word)</param>
        public DataSet GetDocuments(string coupledTable, string primaryKeyColumn, string where)
        {
            return GetDocuments(coupledTable, primaryKeyColumn, where, null);
        }


        /// <summary>
        /// Gets the DataSet containing the coupled data query joined with the document information
        /// </summary>
        /// <param name="coupledTable">Table with the coupled data</param>
        /// <param name="primaryKeyColumn">Primary key column of the query</param>
        /// <param name="where">WHERE clause (without 'WHERE' word)</param>
        /// <param name="orderBy">ORDER BY clause (without 'ORDER BY' words)</param>
        public DataSet GetDocuments(string coupledTable, string primaryKeyColumn, string where, string orderBy)
        {
            // Every document query starts from the joined tree view, and the optional coupled
            // table adds the document-type specific columns.
            string selectQuery = "SELECT * FROM View_CMS_Tree_Joined";

            // Add coupled table
            if ((coupledTable != null) && (coupledTable != ""))
            {
                // Without a key column the join condition would end in "table." and the query
                // would fail, so this case throws first with a clearer message.
                if (primaryKeyColumn == null)
                {
                    throw new Exception("[CMS1DataProvider.GetDocuments]: Primary key column for table '" + coupledTable + "' not specified, please check the metadata settings.");
                }
                // Rows are kept only when the view's ForeignKeyValue matches a coupled row.
                // Documents without coupled data are dropped.
                selectQuery += " INNER JOIN " + coupledTable + " ON View_CMS_Tree_Joined.ForeignKeyValue = " + coupledTable + "." + primaryKeyColumn;
            }

            // Append the where parameters if specified
            if ((where != null) && (where != ""))
            {
                selectQuery += " WHERE " + where;
            }

            // Unlike where, only null is skipped here, so an empty string produces a trailing
            // "ORDER BY" that fails.
            if (orderBy != null)
            {
                selectQuery += " ORDER BY " + orderBy;
            }

            // Get the data directly from the database
            IDataConnection connection = this.GetConnection();
            return SqlHelperClass.ExecuteQuery(selectQuery, null, QueryTypeEnum.SQLQuery, connection);
        }


        /// <summary>
        /// Returns the DataSet containing the selected document and its coupled data
        /// </summary>
        /// <param name="nodeId">ID of the node</param>
        /// <param name="coupledTable">Coupled data table</param>
        /// <param name="primaryKeyColumn">Coupled dara table primary key</param>
        public DataSet GetDocument(int nodeId, string coupledTable, string primaryKeyColumn)
        {
            // Returns a DataSet, not a single row, and it may be empty when the node does not
            // exist or has no coupled row.
            return this.GetDocuments(coupledTable, primaryKeyColumn, "NodeID = " + nodeId.ToString());
        }


        /// <summary>
        /// Gets the CMS version history with the specified nodeId
        /// </summary>
        /// <param name="nodeId">Node ID</param>
        public DataSet GetDocumentVersions(int nodeId)
        {
            // Versions are returned oldest first by ID so they can be replayed in order.
            return this.GetTableContent("CMS_VersionHistory", "NodeID = " + nodeId.ToString(), "VersionHistoryID ASC");
        }

        #endregion


        #region "Media files"

        /// <summary>
        /// Returns the document set containing the file
        /// </summary>
        /// <param name="filePath">File path</param>
        public DataSet GetFile(string filePath)
        {
            // A path is split into its parent folder and the file name, e.g. "/Images/logo.gif"
            // gives "/Images" and "logo.gif".
            string parentPath = TreePathUtils.GetParentPath(filePath);
            string alias = TreePathUtils.GetAlias(filePath);

            // Get the query table
            string path = parentPath.TrimEnd('/') + "/%";
            // Single quotes are doubled so a path or name containing ' stays inside the SQL string
            // literal.
            return this.GetDocuments("CMS_File", "FileID", "AliasPath LIKE '" + path.Replace("'", "''") + "' AND FileName = '" + alias.Replace("'", "''") + "'", "NodeLevel ASC");
        }


        /// <summary>
        /// Returns the file alias path
        /// </summary>
        /// <param name="filePath">File path</param>
        public string GetFileAliasPath(string filePath)
        {
            DataSet ds = this.GetFile(filePath);
            if (!DataHelper.DataSourceIsEmpty(ds))
            {
                // With several matches, only the first row, the one nearest the root, is used.
                DataRow dr = ds.Tables[0].Rows[0];
                string path = ValidationHelper.GetString(dr["AliasPath"], "");

                // Returns "" when the row has a null AliasPath, which is not the same as null
                // meaning that no file was found.
                return path;
            }
            // Return null, because calling function may want to know if the file was found or not
            return null;
        }

        #endregion


        #region "ACLs"

        /// <summary>
        /// Gets the CMS ACLs
        /// </summary>
        public DataSet GetACLs()
        {
            return this.GetTableContent("CMS_ACL");
        }


        /// <summary>
        /// Gets the CMS ACL items
        /// </summary>
        public DataSet GetACLItems()
        {
            return this.GetTableContent("CMS_ACLItem");
        }

        #endregion


        #region "Relationships"

        /// <summary>
        /// Gets the relationships between documents joined with alias paths.
        /// </summary>
        public DataSet GetRelationships()
        {
            // Left joins keep relationships whose node or relationship name no longer exists, with
            // null alias paths in their place.
            string selectQuery = @"SELECT LeftTree.AliasPath AS LeftAliasPath, RightTree.AliasPath AS RightAliasPath, CMS_Relationship.*, CMS_RelationshipName.*
                                   FROM CMS_Relationship 
                                        LEFT OUTER JOIN CMS_Tree LeftTree ON LeftTree.NodeID = CMS_Relationship.LeftNodeID
                                        LEFT OUTER JOIN CMS_Tree RightTree ON RightTree.NodeID = CMS_Relationship.RightNodeID 
                                        LEFT OUTER JOIN CMS_RelationshipName ON CMS_RelationshipName.RelationshipNameID = CMS_Relationship.RelationshipNameID";

            // Get the data directly from the database
            IDataConnection connection = this.GetConnection();
            return SqlHelperClass.ExecuteQuery(selectQuery, null, QueryTypeEnum.SQLQuery, connection);      
        }
        #endregion

        #region "BizForms"
        /// <summary>
        /// Gets the BizForms.
        /// </summary>
        public DataSet GetBizForms()
        {
            return this.GetTableContent("CMS_Form");
        }
        #endregion


        #region "Forums"

        /// <summary>
        /// Gets the forum groups.
        /// </summary>
        public DataSet GetForumGroups()
        {
            return this.GetTableContent("CMSForum_ForumGroup");
        }


        /// <summary>
        /// Gets the forums.
        /// </summary>
        public DataSet GetForums()
        {
            return this.GetTableContent("CMSForum_Forum");
        }


        /// <summary>
        /// Gets the selected forum's (forumId) posts.
        /// </summary>
        /// <param name="forumId">Forum ID</param>
        public DataSet GetForumPosts(int forumId)
        {
            // forumId is an int, so the concatenated text can only be a number. PostID order
            // returns posts in ID order.
            string selectQuery = "SELECT * FROM CMSForum_ForumPost WHERE PostForumID = " + forumId.ToString() + " ORDER BY PostID ASC";

            // Get the data directly from the database
            IDataConnection connection = this.GetConnection();
            return SqlHelperClass.ExecuteQuery(selectQuery, null, QueryTypeEnum.SQLQuery, connection);  
        }

        #endregion


        #region "Ecommerce"

        /// <summary>
        /// Gets the products data from database.
        /// </summary>
        public DataSet GetProducts()
        {
            return this.GetTableContent("COM_Product");
        }


        /// <summary>
        /// Gets the customers data from database.
        /// </summary>
        public DataSet GetCustomers()
        {
            return this.GetTableContent("COM_Customer");
        }


        /// <summary>
        /// Gets the addresses data from database.
        /// </summary>
        public DataSet GetAddresses()
        {
            return this.GetTableContent("COM_Address");
        }


        /// <summary>
        /// Gets the countries data from database.
        /// </summary>
        public DataSet GetCountries()
        {
            return this.GetTableContent("COM_Country");
        }


        /// <summary>
        /// Gets the orders data from database.
        /// </summary>
        public DataSet GetOrders()
        {
            return this.GetTableContent("COM_Order");
        }


        /// <summary>
        /// Gets the order statuses data from database.
        /// </summary>
        public DataSet GetOrderStatuses()
        {
            // The order is the column's default ascending sort on StatusOrderIsClosed.
            return this.GetTableContent("COM_OrderStatus", null, "StatusOrderIsClosed");
        }


        /// <summary>
        /// Gets the order items data of the order specified by its ID.
        /// </summary>
        /// <param name="orderId">ID of the order</param>
        public DataSet GetOrderItems(int orderId)
        {
            return this.GetTableContent("COM_OrderItem", "OrderID = " + orderId.ToString(), null);
        }
        #endregion


        #region "Simple Newsletter module"
        /// <summary>
        /// Returns collection of All Newsletters in table Newsletter_Newsletter that have field 'ClassName' = 'CMS.Newsletter'.
        /// </summary>
        public DataSet GetNewsletters()
        {
            // Only documents of the class "CMS.Newsletter" that have a matching coupled newsletter
            // row are returned.
            return this.GetDocuments("Newsletter_Newsletter", "NewsletterID", "ClassName = 'CMS.Newsletter'");
        }


        /// <summary>
        /// Returns collection of All NewsletterIssues in table Newsletter_NewsletterIssue that have field 'ClassName' = 'CMS.NewsletterIssue' and have the specified parent node.
        /// </summary>
        /// <param name="aliasPath">Alias Path of the parent newsletter</param>
        public DataSet GetNewsletterIssues(string aliasPath)
        {
            // The trailing slash is trimmed before "/%" is appended, so "/News" and "/News/" both
            // become the pattern "/News/%". A null aliasPath throws.
            return this.GetDocuments("Newsletter_NewsletterIssue", "NewsletterIssueID", "ClassName = 'CMS.NewsletterIssue' AND AliasPath LIKE '" + aliasPath.TrimEnd('/').Replace("'", "''") + "/%'");
        }


        /// <summary>
        /// Returns collection of All NewsletterSubscribers in table Newsletter_Subscriber.
        /// </summary>
        public DataSet GetNewsletterSubscribers()
        {
            return this.GetTableContent("Newsletter_Subscriber");
        }


        /// <summary>
        /// Returns collection of all data in table Newsletter_Subscriptions.
        /// </summary>
        public DataSet GetNewsletterSubscriptions()
        {
            return this.GetTableContent("Newsletter_Subscriptions");
        }
        #endregion
    }
}

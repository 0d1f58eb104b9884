/*
 * Looks up the document at the aliasPath query value on the current site and redirects the
 * request. For a document whose class is cms.file, it builds a URL to ~/CMSPages/GetFile.aspx
 * carrying the node GUID plus any positive width, height or maxSideSize and a non-empty
 * disposition. Any other document is sent to its normal page URL.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using CMS.CMSHelper;
using CMS.GlobalHelper;
using CMS.TreeEngine;
using CMS.ExtendedControls;
using TreeNode = CMS.TreeEngine.TreeNode;

public partial class GetFile : System.Web.UI.Page
{
    protected string disposition = "";
    protected string aliasPath = "";
    protected string nodeGuid = "";

    protected int width, height, maxSideSize;
    private int mParamCount = 0;

    /// <summary>
    /// Returns "?" until mParamCount is incremented and "&amp;" afterwards, so each append must
    /// increment the count right after using it; e.g. nodeGuid then width gives
    /// "?nodeGuid=...&amp;width=...".
    /// </summary>
    private string FirstCharacter
    {
        get
        {
            return (mParamCount != 0) ? "&" : "?";
        }
    }


    protected void Page_Load(object sender, EventArgs e)
    {
        string fileUrl = "";

         // Get values from the query string
        width = ValidationHelper.GetInteger(this.Request.QueryString["width"], 0);
        height = ValidationHelper.GetInteger(this.Request.QueryString["height"], 0);
        maxSideSize = ValidationHelper.GetInteger(this.Request.QueryString["maxSideSize"], 0);

        disposition = ValidationHelper.GetString(this.Request.QueryString["disposition"], ""); 
        aliasPath = ValidationHelper.GetString(this.Request.QueryString["aliasPath"], ""); 

        // Get current node data
        TreeNode treeNode = null;
        if ((aliasPath != "") && (CMSContext.CurrentSite != null))
        {
            TreeProvider tree = new TreeProvider();
            treeNode = tree.SelectSingleNode(CMSContext.CurrentSite.SiteName, aliasPath, "##ALL##", false, null, false);
        }

        if (treeNode != null)
        {
            // The class name is lowercased first, so the comparison ignores case.
            if (treeNode.NodeClassName.ToLower() == "cms.file")
            {
                nodeGuid = treeNode.NodeGUID.ToString();

                fileUrl = "~/CMSPages/GetFile.aspx";
                
                // NodeGUID
                if (nodeGuid != "")
                {
                    fileUrl += FirstCharacter + "nodeGuid=" + nodeGuid;
                    mParamCount++;
                }
                // URL parameters
                if (width > 0)
                {
                    fileUrl += FirstCharacter + "width=" + width;
                    mParamCount++;
                }
                if (height > 0)
                {
                    fileUrl += FirstCharacter + "height=" + height;
                    mParamCount++;
                }
                if (maxSideSize > 0)
                {
                    fileUrl += FirstCharacter + "maxSideSize=" + maxSideSize;
                    mParamCount++;
                }
                if (disposition != "")
                {
                    // Only disposition is URL-encoded, since it is free text; the GUID and the
                    // integers need no encoding.
                    fileUrl += FirstCharacter + "disposition=" + Server.UrlEncode(disposition);
                    mParamCount++;
                }
            }
            else
            {
                fileUrl = CMSContext.GetUrl(treeNode.NodeAliasPath, treeNode.DocumentUrlPath);
            }
        }

        // If aliasPath is empty, there is no current site, or no node is found, fileUrl is still
        // "" here.
        Response.Redirect(fileUrl);
    }
}

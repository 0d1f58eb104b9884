// Stand-in for the BizForm part of the CMS.FormEngine namespace of the CMS 3.0 API: a BizForm is a row
// of CMS_Form that points at the data class (CMS_Class) whose table holds the form's submitted rows.
using System;
using System.Security;

using CMS.SettingsProvider;

namespace CMS.FormEngine
{
    /// <summary>Row of CMS_Form.</summary>
    public class BizFormInfo : AbstractInfo
    {
        public BizFormInfo() : base("CMS_Form", "FormID", "FormName") { }
        public int FormID { get { return GetInteger("FormID"); } set { SetValue("FormID", value); } }
        public string FormName { get { return GetString("FormName"); } set { SetValue("FormName", value); } }
        public string FormDisplayName { get { return GetString("FormDisplayName"); } set { SetValue("FormDisplayName", value); } }
        public int FormClassID { get { return GetInteger("FormClassID"); } set { SetValue("FormClassID", value); } }
        public int FormSiteID { get { return GetInteger("FormSiteID"); } set { SetValue("FormSiteID", value); } }
        public string FormSendToEmail { get { return GetString("FormSendToEmail"); } set { SetValue("FormSendToEmail", value); } }
        public string FormSendFromEmail { get { return GetString("FormSendFromEmail"); } set { SetValue("FormSendFromEmail", value); } }
        public int FormItems { get { return GetInteger("FormItems"); } set { SetValue("FormItems", value); } }
        public string FormReportFields { get { return GetString("FormReportFields"); } set { SetValue("FormReportFields", value); } }
        public string FormRedirectToUrl { get { return GetString("FormRedirectToUrl"); } set { SetValue("FormRedirectToUrl", value); } }
        public string FormDisplayText { get { return GetString("FormDisplayText"); } set { SetValue("FormDisplayText", value); } }
        public bool FormClearAfterSave { get { return GetBoolean("FormClearAfterSave"); } set { SetValue("FormClearAfterSave", value); } }
    }

    public static class BizFormInfoProvider
    {
        /// <summary>Returns the form of the given name on the given site, or null.</summary>
        public static BizFormInfo GetBizFormInfo(string formName, string siteName)
        {
            return InfoStore.Get<BizFormInfo>("FormName = @p0 COLLATE NOCASE AND FormSiteID IN (SELECT SiteID FROM CMS_Site WHERE SiteName = @p1 COLLATE NOCASE)", formName, siteName);
        }

        public static void SetBizFormInfo(BizFormInfo info) { InfoStore.Set(info); }

        public static void DeleteBizFormInfo(int formId) { InfoStore.Delete<BizFormInfo>(formId); }


        /// <summary>
        /// Makes the (not yet saved) data class of a form over the given table: its form definition
        /// holds the primary key field and the FormInserted and FormUpdated fields.
        /// </summary>
        public static DataClassInfo CreateBizFormDataClass(string className, string displayName, string tableName, string primaryKey)
        {
            DataClassInfo ci = new DataClassInfo();
            ci.ClassName = className;
            ci.ClassDisplayName = displayName;
            ci.ClassTableName = tableName;
            ci.ClassIsCoupledClass = true;
            ci.ClassIsDocumentType = false;
            ci.ClassFormDefinition = "<form>"
                + "<field column=\"" + SecurityElement.Escape(primaryKey) + "\" columntype=\"integer\" allowempty=\"false\" isPK=\"true\" controltype=\"textbox\" />"
                + "<field column=\"FormInserted\" columntype=\"datetime\" allowempty=\"false\" isPK=\"false\" controltype=\"calendarcontrol\" />"
                + "<field column=\"FormUpdated\" columntype=\"datetime\" allowempty=\"false\" isPK=\"false\" controltype=\"calendarcontrol\" />"
                + "</form>";
            return ci;
        }
    }
}

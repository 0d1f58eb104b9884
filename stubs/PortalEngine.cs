// Stand-in for the CMS.PortalEngine namespace of the CMS 3.0 API: page templates (CMS_PageTemplate,
// CMS_PageTemplateSite), their categories (CMS_PageTemplateCategory), transformations (CMS_Transformation)
// and stylesheets (CMS_CssStylesheet, CMS_CssStylesheetSite).
using System;

using CMS.SettingsProvider;

namespace CMS.PortalEngine
{
    /// <summary>A page template: one row of CMS_PageTemplate.</summary>
    public class PageTemplateInfo : AbstractInfo
    {
        public PageTemplateInfo() : base("CMS_PageTemplate", "PageTemplateID", "PageTemplateCodeName") { }

        public int PageTemplateId { get { return GetInteger("PageTemplateID"); } set { SetValue("PageTemplateID", value); } }
        public string CodeName { get { return GetString("PageTemplateCodeName"); } set { SetValue("PageTemplateCodeName", value); } }
        public string DisplayName { get { return GetString("PageTemplateDisplayName"); } set { SetValue("PageTemplateDisplayName", value); } }
        public string Description { get { return GetString("PageTemplateDescription"); } set { SetValue("PageTemplateDescription", value); } }
        public string FileName { get { return GetString("PageTemplateFileName"); } set { SetValue("PageTemplateFileName", value); } }
        public int CategoryID { get { return GetInteger("PageTemplateCategoryID"); } set { SetValue("PageTemplateCategoryID", value); } }
        public int LayoutID { get { return GetInteger("PageTemplateLayoutID"); } set { SetValue("PageTemplateLayoutID", value); } }
        public bool IsPortal { get { return GetBoolean("PageTemplateIsPortal"); } set { SetValue("PageTemplateIsPortal", value); } }
        public bool IsReusable { get { return GetBoolean("PageTemplateIsReusable"); } set { SetValue("PageTemplateIsReusable", value); } }
        public bool ShowAsMasterTemplate { get { return GetBoolean("PageTemplateShowAsMasterTemplate"); } set { SetValue("PageTemplateShowAsMasterTemplate", value); } }
        public string InheritPageLevels { get { return GetString("PageTemplateInheritPageLevels"); } set { SetValue("PageTemplateInheritPageLevels", value); } }
    }


    public static class PageTemplateInfoProvider
    {
        /// <summary>Nothing is cached, so there is nothing to clear.</summary>
        public static void Clear()
        {
        }


        public static PageTemplateInfo GetPageTemplateInfo(string codeName)
        {
            return InfoStore.GetByName<PageTemplateInfo>(codeName);
        }


        public static void SetPageTemplateInfo(PageTemplateInfo template)
        {
            InfoStore.Set(template);
        }


        public static void AddPageTemplateToSite(int pageTemplateId, int siteId)
        {
            InfoStore.Bind("CMS_PageTemplateSite", "PageTemplateID", pageTemplateId, "SiteID", siteId);
        }
    }


    /// <summary>A page template category: one row of CMS_PageTemplateCategory.</summary>
    public class PageTemplateCategoryInfo : AbstractInfo
    {
        public PageTemplateCategoryInfo() : base("CMS_PageTemplateCategory", "CategoryID", "CategoryName") { }

        public int CategoryId { get { return GetInteger("CategoryID"); } set { SetValue("CategoryID", value); } }
        public string DisplayName { get { return GetString("CategoryDisplayName"); } set { SetValue("CategoryDisplayName", value); } }
    }


    public static class PageTemplateCategoryInfoProvider
    {
        public static PageTemplateCategoryInfo GetPageTemplateCategoryInfo(string categoryName)
        {
            return InfoStore.GetByName<PageTemplateCategoryInfo>(categoryName);
        }


        /// <summary>Saves the category; a new category is named by its display name.</summary>
        public static void SetPageTemplateCategoryInfo(PageTemplateCategoryInfo category)
        {
            if (category.GetValue("CategoryName") == null)
            {
                category.SetValue("CategoryName", category.DisplayName);
            }
            InfoStore.Set(category);
        }
    }


    /// <summary>Kind of a transformation.</summary>
    public enum TransformationTypeEnum
    {
        ASCX,
        Xslt
    }


    /// <summary>A transformation of a class: one row of CMS_Transformation.</summary>
    public class TransformationInfo : AbstractInfo
    {
        public TransformationInfo() : base("CMS_Transformation", "TransformationID", "TransformationName") { }

        public int TransformationID { get { return GetInteger("TransformationID"); } set { SetValue("TransformationID", value); } }
        public string TransformationName { get { return GetString("TransformationName"); } set { SetValue("TransformationName", value); } }
        public string TransformationCode { get { return GetString("TransformationCode"); } set { SetValue("TransformationCode", value); } }
        public int TransformationClassID { get { return GetInteger("TransformationClassID"); } set { SetValue("TransformationClassID", value); } }

        /// <summary>Kept as "ascx" or "xslt".</summary>
        public TransformationTypeEnum TransformationType
        {
            get { return GetString("TransformationType") == "xslt" ? TransformationTypeEnum.Xslt : TransformationTypeEnum.ASCX; }
            set { SetValue("TransformationType", value.ToString().ToLower()); }
        }

        /// <summary>"&lt;class name&gt;.&lt;transformation name&gt;" as the metadata names it; not a column.</summary>
        public string TransformationFullName { get; set; }
    }


    public static class TransformationInfoProvider
    {
        /// <summary>Nothing is cached, so there is nothing to clear.</summary>
        public static void Clear()
        {
        }


        /// <summary>Returns the transformation of the full name "&lt;class name&gt;.&lt;name&gt;", or null.</summary>
        public static TransformationInfo GetTransformation(string fullName)
        {
            int dot = fullName.LastIndexOf('.');
            if (dot <= 0)
            {
                return null;
            }
            return InfoStore.Get<TransformationInfo>("TransformationName = @p0 COLLATE NOCASE AND TransformationClassID IN (SELECT ClassID FROM CMS_Class WHERE ClassName = @p1 COLLATE NOCASE)",
                fullName.Substring(dot + 1), fullName.Substring(0, dot));
        }


        public static void SetTransformation(TransformationInfo transformation)
        {
            InfoStore.Set(transformation);
        }
    }


    /// <summary>A CSS stylesheet: one row of CMS_CssStylesheet.</summary>
    public class CssStylesheetInfo : AbstractInfo
    {
        public CssStylesheetInfo() : base("CMS_CssStylesheet", "StylesheetID", "StylesheetName") { }

        public int StylesheetID { get { return GetInteger("StylesheetID"); } set { SetValue("StylesheetID", value); } }
        public string StylesheetName { get { return GetString("StylesheetName"); } set { SetValue("StylesheetName", value); } }
        public string StylesheetDisplayName { get { return GetString("StylesheetDisplayName"); } set { SetValue("StylesheetDisplayName", value); } }
        public string StylesheetText { get { return GetString("StylesheetText"); } set { SetValue("StylesheetText", value); } }
    }


    public static class CssStylesheetInfoProvider
    {
        /// <summary>Nothing is cached, so there is nothing to clear.</summary>
        public static void Clear()
        {
        }


        public static CssStylesheetInfo GetCssStylesheetInfo(string stylesheetName)
        {
            return InfoStore.GetByName<CssStylesheetInfo>(stylesheetName);
        }


        public static void SetCssStylesheetInfo(CssStylesheetInfo stylesheet)
        {
            InfoStore.Set(stylesheet);
        }


        public static void AddCssStylesheetToSite(int stylesheetId, int siteId)
        {
            InfoStore.Bind("CMS_CssStylesheetSite", "StylesheetID", stylesheetId, "SiteID", siteId);
        }
    }
}

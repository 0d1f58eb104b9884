// Stand-in for the CMS.PortalEngine namespace of the CMS 3.0 API.
using System;
using System.Collections;
using System.Data;

namespace CMS.PortalEngine
{
    public class PageTemplateInfo { }

    public class PageTemplateInfoProvider { }

    public class PageTemplateCategoryInfo { }

    public class PageTemplateCategoryInfoProvider { }

    public class TransformationInfo { }

    public class TransformationInfoProvider { }

    public enum TransformationTypeEnum { }

    public class CssStylesheetInfo { }

    public class CssStylesheetInfoProvider { }

}

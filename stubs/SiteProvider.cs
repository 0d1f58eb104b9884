// Stand-in for the CMS.SiteProvider namespace of the CMS 3.0 API.
using System;
using System.Collections;
using System.Data;

namespace CMS.SiteProvider
{
    public class SiteInfo { }

    public class SiteInfoProvider { }

    public class UserInfo { }

    public class UserInfoProvider { }

    public class RoleInfo { }

    public class RoleInfoProvider { }

    public class CultureInfo { }

    public class CultureInfoProvider { }

    public class ResourceInfo { }

    public class ResourceInfoProvider { }

    public class RelationshipNameInfo { }

    public class RelationshipNameInfoProvider { }

    public class PermissionNameInfo { }

    public class PermissionNameInfoProvider { }

    public class GlobalPermissionProvider { }

    public class InlineControlInfo { }

    public class InlineControlInfoProvider { }

    public class TranslationHelper { }

}

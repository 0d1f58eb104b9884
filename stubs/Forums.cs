// Stand-in for the CMS.Forums namespace of the CMS 3.0 API.
using System;
using System.Collections;
using System.Data;

namespace CMS.Forums
{
    public class ForumGroupInfo { }

    public class ForumGroupInfoProvider { }

    public class ForumInfo { }

    public class ForumInfoProvider { }

    public class ForumPostInfo { }

    public class ForumPostInfoProvider { }

}

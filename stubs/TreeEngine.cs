// Stand-in for the CMS.TreeEngine namespace of the CMS 3.0 API.
using System;
using System.Collections;
using System.Data;

namespace CMS.TreeEngine
{
    public class TreeProvider { }

    public class TreeNode { }

    public class TreePathUtils { }

    public class RelationshipProvider { }

    public class AclProvider { }

}

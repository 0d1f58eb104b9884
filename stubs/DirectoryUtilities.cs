// Stand-in for the CMS.DirectoryUtilities namespace of the CMS 3.0 API.
using System;
using System.Collections;
using System.Data;

namespace CMS.DirectoryUtilities
{
    public class DirectoryHelper { }

}

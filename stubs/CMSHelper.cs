// Stand-in for the CMS.CMSHelper namespace of the CMS 3.0 API.
using System;
using System.Collections;
using System.Data;

namespace CMS.CMSHelper
{
    public class CMSContext { }

}

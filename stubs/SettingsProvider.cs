// Stand-in for the CMS.SettingsProvider namespace of the CMS 3.0 API.
using System;
using System.Collections;
using System.Data;

namespace CMS.SettingsProvider
{
    public class Query { }

    public class QueryProvider { }

    public class DataClassInfo { }

    public class DataClassInfoProvider { }

}

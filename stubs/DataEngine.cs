// Stand-in for the CMS.DataEngine namespace of the CMS 3.0 API.
using System;
using System.Collections;
using System.Data;

namespace CMS.DataEngine
{
    public class DataClass { }

    public class TableManager { }

    public class SqlGenerator { }

    public enum SqlOperationTypeEnum { }

}

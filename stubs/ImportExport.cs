// Stand-in for the CMS.ImportExport namespace of the CMS 3.0 API.
using System;
using System.Collections;
using System.Data;

namespace CMS.ImportExport
{
    public class ImportProvider { }

    public class SiteImportSettings { }

    public enum ImportObjectTypeEnum { }

}

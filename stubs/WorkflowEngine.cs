// Stand-in for the CMS.WorkflowEngine namespace of the CMS 3.0 API.
using System;
using System.Collections;
using System.Data;

namespace CMS.WorkflowEngine
{
    public class WorkflowInfo { }

    public class WorkflowStepInfo { }

    public class WorkflowScopeInfo { }

    public class WorkflowInfoProvider { }

    public class WorkflowManager { }

    public class VersionManager { }

    public class DocumentHelper { }

}

// Stand-in for the CMS.FormEngine namespace of the CMS 3.0 API.
using System;
using System.Collections;
using System.Data;

namespace CMS.FormEngine
{
    public class FormInfo { }

    public class FormFieldInfo { }

    public class FormHelper { }

    public enum FormFieldControlTypeEnum { }

}

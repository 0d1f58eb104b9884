// Stand-in for the CMS.ExtendedControls namespace of the CMS 3.0 API.
using System;
using System.Collections;
using System.Data;

namespace CMS.ExtendedControls
{
    public class DateTimePicker { }

}

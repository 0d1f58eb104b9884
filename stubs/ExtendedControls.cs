// Stand-in for the CMS.ExtendedControls namespace of the CMS 3.0 API (only the date picker's
// "no date" value).
using System;

namespace CMS.ExtendedControls
{
    public class DateTimePicker
    {
        /// <summary>The value of a date that is not set.</summary>
        public static readonly DateTime NOT_SELECTED = DateTime.MinValue;
    }
}

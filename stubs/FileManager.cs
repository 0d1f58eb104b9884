// Stand-in for the CMS.FileManager namespace of the CMS 3.0 API.
using System;
using System.Collections;
using System.Data;

namespace CMS.FileManager
{
    public class AttachmentManager { }

    public class AttachmentInfo { }

}

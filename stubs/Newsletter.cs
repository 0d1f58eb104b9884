// Stand-in for the CMS.Newsletter namespace of the CMS 3.0 API.
using System;
using System.Collections;
using System.Data;

namespace CMS.Newsletter
{
    public class EmailTemplate { }

    public class EmailTemplateProvider { }

    public class Newsletter { }

    public class NewsletterProvider { }

    public class Issue { }

    public class IssueProvider { }

    public class Subscriber { }

    public class SubscriberProvider { }

}

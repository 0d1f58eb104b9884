// Stand-in for the CMS.Newsletter namespace of the CMS 3.0 API: e-mail templates, newsletters, issues
// and subscribers as rows of the Newsletter_* tables of the CMS database; a subscription is a row of
// Newsletter_SubscriberNewsletter.
using System;

using CMS.SettingsProvider;

namespace CMS.Newsletter
{
    /// <summary>Row of Newsletter_EmailTemplate.</summary>
    public class EmailTemplate : AbstractInfo
    {
        public EmailTemplate() : base("Newsletter_EmailTemplate", "TemplateID", "TemplateName") { }
        public int TemplateID { get { return GetInteger("TemplateID"); } set { SetValue("TemplateID", value); } }
        public string TemplateName { get { return GetString("TemplateName"); } set { SetValue("TemplateName", value); } }
        public string TemplateDisplayName { get { return GetString("TemplateDisplayName"); } set { SetValue("TemplateDisplayName", value); } }
        public int TemplateSiteID { get { return GetInteger("TemplateSiteID"); } set { SetValue("TemplateSiteID", value); } }
        public string TemplateType { get { return GetString("TemplateType"); } set { SetValue("TemplateType", value); } }
        public string TemplateHeader { get { return GetString("TemplateHeader"); } set { SetValue("TemplateHeader", value); } }
        public string TemplateBody { get { return GetString("TemplateBody"); } set { SetValue("TemplateBody", value); } }
        public string TemplateFooter { get { return GetString("TemplateFooter"); } set { SetValue("TemplateFooter", value); } }
    }

    /// <summary>Row of Newsletter_Newsletter.</summary>
    public class Newsletter : AbstractInfo
    {
        public Newsletter() : base("Newsletter_Newsletter", "NewsletterID", "NewsletterName") { }
        public int NewsletterID { get { return GetInteger("NewsletterID"); } set { SetValue("NewsletterID", value); } }
        public string NewsletterName { get { return GetString("NewsletterName"); } set { SetValue("NewsletterName", value); } }
        public string NewsletterDisplayName { get { return GetString("NewsletterDisplayName"); } set { SetValue("NewsletterDisplayName", value); } }
        public Guid NewsletterGUID { get { return GetGuid("NewsletterGUID"); } set { SetValue("NewsletterGUID", value); } }
        public int NewsletterSiteID { get { return GetInteger("NewsletterSiteID"); } set { SetValue("NewsletterSiteID", value); } }
        public string NewsletterType { get { return GetString("NewsletterType"); } set { SetValue("NewsletterType", value); } }
        public int NewsletterSubscriptionTemplateID { get { return GetInteger("NewsletterSubscriptionTemplateID"); } set { SetValue("NewsletterSubscriptionTemplateID", value); } }
        public int NewsletterUnsubscriptionTemplateID { get { return GetInteger("NewsletterUnsubscriptionTemplateID"); } set { SetValue("NewsletterUnsubscriptionTemplateID", value); } }
        public int NewsletterTemplateID { get { return GetInteger("NewsletterTemplateID"); } set { SetValue("NewsletterTemplateID", value); } }
        public string NewsletterSenderName { get { return GetString("NewsletterSenderName"); } set { SetValue("NewsletterSenderName", value); } }
        public string NewsletterSenderEmail { get { return GetString("NewsletterSenderEmail"); } set { SetValue("NewsletterSenderEmail", value); } }
    }

    /// <summary>Row of Newsletter_NewsletterIssue.</summary>
    public class Issue : AbstractInfo
    {
        public Issue() : base("Newsletter_NewsletterIssue", "IssueID", null) { }
        public int IssueNewsletterID { get { return GetInteger("IssueNewsletterID"); } set { SetValue("IssueNewsletterID", value); } }
        public int IssueTemplateID { get { return GetInteger("IssueTemplateID"); } set { SetValue("IssueTemplateID", value); } }
        public string IssueSubject { get { return GetString("IssueSubject"); } set { SetValue("IssueSubject", value); } }
        public string IssueText { get { return GetString("IssueText"); } set { SetValue("IssueText", value); } }
        public int IssueSentEmails { get { return GetInteger("IssueSentEmails"); } set { SetValue("IssueSentEmails", value); } }
        public int IssueUnsubscribed { get { return GetInteger("IssueUnsubscribed"); } set { SetValue("IssueUnsubscribed", value); } }
        public DateTime IssueMailoutTime { get { return GetDateTime("IssueMailoutTime"); } set { SetValue("IssueMailoutTime", value); } }
    }

    /// <summary>Row of Newsletter_Subscriber.</summary>
    public class Subscriber : AbstractInfo
    {
        public Subscriber() : base("Newsletter_Subscriber", "SubscriberID", null) { }
        public int SubscriberID { get { return GetInteger("SubscriberID"); } set { SetValue("SubscriberID", value); } }
        public string SubscriberEmail { get { return GetString("SubscriberEmail"); } set { SetValue("SubscriberEmail", value); } }
        public string SubscriberFirstName { get { return GetString("SubscriberFirstName"); } set { SetValue("SubscriberFirstName", value); } }
        public string SubscriberLastName { get { return GetString("SubscriberLastName"); } set { SetValue("SubscriberLastName", value); } }
        public Guid SubscriberGUID { get { return GetGuid("SubscriberGUID"); } set { SetValue("SubscriberGUID", value); } }
        public int SubscriberSiteID { get { return GetInteger("SubscriberSiteID"); } set { SetValue("SubscriberSiteID", value); } }
    }

    public static class EmailTemplateProvider
    {
        public static void SetEmailTemplate(EmailTemplate template) { InfoStore.Set(template); }
    }

    public static class NewsletterProvider
    {
        public static void SetNewsletter(Newsletter newsletter) { InfoStore.Set(newsletter); }
    }

    public static class IssueProvider
    {
        public static void SetIssue(Issue issue) { InfoStore.Set(issue); }
    }

    public static class SubscriberProvider
    {
        public static void SetSubscriber(Subscriber subscriber) { InfoStore.Set(subscriber); }

        /// <summary>Subscribes the subscriber to the newsletter unless already subscribed.</summary>
        public static void AddSubscription(int subscriberId, int newsletterId, DateTime when)
        {
            if (InfoStore.Select("Newsletter_SubscriberNewsletter", "SubscriberID = @p0 AND NewsletterID = @p1", null, subscriberId, newsletterId).Tables[0].Rows.Count == 0)
            {
                InfoStore.Execute("INSERT INTO Newsletter_SubscriberNewsletter (SubscriberID, NewsletterID, SubscribedWhen) VALUES (@p0, @p1, @p2)", subscriberId, newsletterId, when);
            }
        }
    }
}

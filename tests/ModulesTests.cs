/*
 * Checks the module steps by reading the target after a migration of the sample source. The areas
 * covered are biz forms with their class, table, rows and queries, forum groups and threaded
 * posts, e-commerce settings, products, customers and orders, and newsletters with their
 * templates, issues and subscribers. Each fact gets a fresh TestEnvironment: the constructor
 * clears the source newsletter's confirmation text, migrates, then looks up the site's target ID,
 * and Dispose removes the environment afterwards. A fact may therefore change its target, as
 * SecondRunReplacesTheBizForm does by migrating again. Row and Id require exactly one matching
 * row, so a lookup whose result is ignored still checks that the object exists exactly once.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace MigrationToolkit.Tests
{
    /// <summary>The module steps, read back from the target after a migration of the sample source.</summary>
    public class ModulesTests : IDisposable
    {
        private readonly TestEnvironment env = new TestEnvironment();
        /// <summary>
        /// The migrated site's target ID, read once after Migrate and used to scope later lookups
        /// to that site.
        /// </summary>
        private readonly long site;

        public ModulesTests()
        {
            // Must run before Migrate; NewsletterTemplatesIssuesAndSubscriptions expects the
            // subscription template body produced for a newsletter that has no confirmation text.
            env.ExecuteSource("UPDATE Newsletter_Newsletter SET NewsletterConfirmationText = NULL");
            env.Migrate();
            site = Id("SELECT SiteID FROM CMS_Site WHERE SiteName = 'testsite'");
        }

        public void Dispose()
        {
            env.Dispose();
        }

        private DataRow Row(string sql, params object[] values)
        {
            // Single throws when there are zero rows or more than one, so a missing or duplicated
            // object fails the fact.
            return env.Target(sql, values).Rows.Cast<DataRow>().Single();
        }

        private long Id(string sql, params object[] values)
        {
            // Reads column 0 as a long; Convert.ToInt64 throws on DBNull.
            return Convert.ToInt64(Row(sql, values)[0]);
        }

        [Fact]
        public void BizFormGetsClassTableRowsAndQueries()
        {
            DataRow form = Row("SELECT * FROM CMS_Form WHERE FormName = 'ContactUs' AND FormSiteID = @p0", site);
            DataRow cls = Row("SELECT * FROM CMS_Class WHERE ClassID = @p0 AND ClassName = 'BizForm.ContactUs'", form["FormClassID"]);
            // The generated form definition must contain the primary key named after the form, the
            // two timestamp columns and the source field.
            Assert.All(new[] { "ContactUsID", "FormInserted", "FormUpdated", "FullName" }, c => Assert.Contains("column=\"" + c + "\"", (string)cls["ClassFormDefinition"]));
            // The table name is taken from the class row and bracketed because it is concatenated
            // into the SQL; only rows with FormInserted set are counted.
            DataTable rows = env.Target("SELECT FullName FROM [" + cls["ClassTableName"] + "] WHERE FormInserted IS NOT NULL ORDER BY 1");
            Assert.Equal(new[] { "Ann Lee", "Bob Ray" }, rows.Rows.Cast<DataRow>().Select(r => r[0]));
            // Serves only as an existence check: it fails if selectbyemail is missing or appears
            // twice for the class.
            Row("SELECT * FROM CMS_Query WHERE QueryClassID = @p0 AND QueryName = 'selectbyemail'", cls["ClassID"]);
        }


        [Fact]
        public void SecondRunReplacesTheBizForm()
        {
            // Migrates the same sample a second time into the already migrated target.
            env.Migrate();
            // Single with LIKE 'BizForm.%' requires that the second run leaves exactly one biz
            // form class, not two.
            DataRow cls = Row("SELECT * FROM CMS_Class WHERE ClassName LIKE 'BizForm.%'");
            Assert.Equal(cls["ClassID"], Row("SELECT FormClassID FROM CMS_Form")[0]);
            // The form table still holds two rows; a second run that appended instead of replacing
            // would leave four.
            Assert.Equal(2, env.Target("SELECT * FROM [" + cls["ClassTableName"] + "]").Rows.Count);
        }


        [Fact]
        public void ForumPostsReplyUnderTranslatedParent()
        {
            long group = Id("SELECT GroupID FROM Forums_ForumGroup WHERE GroupName = 'support' AND GroupSiteID = @p0", site);
            long forum = Id("SELECT ForumID FROM Forums_Forum WHERE ForumName = 'general' AND ForumGroupID = @p0", group);
            // Finds the top-level post by its PostParentID of 0 inside the migrated forum.
            DataRow first = Row("SELECT * FROM Forums_ForumPost WHERE PostSubject = 'Hello' AND PostForumID = @p0 AND PostParentID = 0", forum);
            // The approver must be the administrator's target UserID, which shows that the user
            // reference was translated.
            Assert.Equal(Id("SELECT UserID FROM CMS_User WHERE UserName = 'administrator'"), first["PostApprovedByUserID"]);
            // The reply's PostParentID must equal the parent's new target PostID.
            Row("SELECT * FROM Forums_ForumPost WHERE PostSubject = 'Re: Hello' AND PostForumID = @p0 AND PostParentID = @p1", forum, first["PostID"]);
        }


        [Fact]
        public void ECommerceObjectsPointAtTheRightRows()
        {
            Row("SELECT * FROM CMS_Site WHERE SiteID = @p0 AND SiteSendOrderNotificationTo = 'sales@localhost' AND SiteSendStoreEmailsFrom = 'shop@localhost'", site);
            // Each product is reached through its tax class and its department; in the expected
            // names, both carry the site name.
            string sku = "SELECT SKUID FROM COM_SKU JOIN COM_SKUTaxClasses USING (SKUID) JOIN COM_TaxClass USING (TaxClassID) JOIN COM_Department ON SKUDepartmentID = DepartmentID"
                + " WHERE SKUName = @p0 AND TaxClassName = @p1 AND DepartmentName = 'testsite'";
            // Each Id call fails unless exactly one product matches, so duplicated tax class links
            // would also fail here.
            long coffee = Id(sku, "Coffee", "testsite.19"), tea = Id(sku, "Tea", "testsite.5");
            Id("SELECT AddressID FROM COM_Address JOIN COM_Customer ON AddressCustomerID = CustomerID JOIN COM_Country ON AddressCountryID = CountryID"
                + " WHERE AddressCity = 'Berlin' AND CountryName = 'Germany' AND CustomerUserID = (SELECT UserID FROM CMS_User WHERE UserName = 'jsmith')");

            // The joins require one address used for both billing and shipping, belonging to the
            // order's customer, and payment and shipping options belonging to the order's site.
            // Any broken link drops the row, and Single then fails.
            DataRow order = Row("SELECT * FROM COM_Order JOIN COM_Address ON OrderBillingAddressID = AddressID AND OrderShippingAddressID = AddressID AND OrderCustomerID = AddressCustomerID"
                + " JOIN COM_Customer ON CustomerID = OrderCustomerID JOIN COM_Currency ON CurrencyID = OrderCurrencyID JOIN COM_OrderStatus ON StatusID = OrderStatusID"
                + " JOIN COM_PaymentOption ON PaymentOptionID = OrderPaymentOptionID AND PaymentOptionSiteID = OrderSiteID"
                + " JOIN COM_ShippingOption ON ShippingOptionID = OrderShippingOptionID AND ShippingOptionSiteID = OrderSiteID");
            // The values line up with the column names below in order. The literal types must
            // match the values read back, such as 0L and 2L as long and 5.5 as double, because
            // Assert.Equal on objects compares type as well as value.
            Assert.Equal(new object[] { site, "Acme Ltd", 0L, "EUR", true, 2L, "shipped", "https://pay.localhost/pay.aspx?amount={%amount%}", 5.5 },
                new[] { "OrderSiteID", "AddressPersonalName", "CustomerUserID", "CurrencyCode", "CurrencyIsMain", "CurrencyRoundTo", "StatusName", "PaymentOptionPaymentGateUrl", "ShippingOptionCharge" }.Select(c => order[c]));
            DataTable items = env.Target("SELECT OrderItemSKUID, OrderItemUnitCount FROM COM_OrderItem WHERE OrderItemOrderID = @p0 ORDER BY OrderItemSKUName", order["OrderID"]);
            // Flattens each item row into its SKU and unit count as longs; sorted by SKU name,
            // coffee comes before tea, each with 2 units. The int literals widen into the long[]
            // array.
            Assert.Equal(new[] { coffee, 2, tea, 2 }, items.Rows.Cast<DataRow>().SelectMany(r => r.ItemArray.Select(Convert.ToInt64)));
        }


        [Fact]
        public void NewsletterTemplatesIssuesAndSubscriptions()
        {
            DataRow nl = Row("SELECT * FROM Newsletter_Newsletter WHERE NewsletterSiteID = @p0 AND NewsletterName = 'news.weekly' AND NewsletterDisplayName = 'Weekly news'", site);
            string type = "SELECT TemplateType FROM Newsletter_EmailTemplate WHERE TemplateID = @p0";
            // Each of the three template references must point to a template of the matching type,
            // in the order subscription, unsubscription, issue.
            Assert.Equal(new object[] { "S", "U", "I" }, new[] { "NewsletterSubscriptionTemplateID", "NewsletterUnsubscriptionTemplateID", "NewsletterTemplateID" }.Select(c => Row(type, nl[c])[0]));
            // The source newsletter has no confirmation text
            string body = "SELECT TemplateBody FROM Newsletter_EmailTemplate WHERE TemplateID = @p0";
            Assert.Equal(new object[] { "<br />{%UnsubscribeLink%}", "You are unsubscribed." }, new[] { "NewsletterSubscriptionTemplateID", "NewsletterUnsubscriptionTemplateID" }.Select(c => Row(body, nl[c])[0]));
            // The issue must be attached to the newsletter and use its issue template.
            DataRow issue = Row("SELECT * FROM Newsletter_NewsletterIssue WHERE IssueNewsletterID = @p0 AND IssueTemplateID = @p1", nl["NewsletterID"], nl["NewsletterTemplateID"]);
            Assert.Contains("<p>Hello readers</p>", (string)issue["IssueText"]);

            // Subscribers must be bound both to the newsletter and to the site.
            DataTable subs = env.Target("SELECT SubscriberEmail FROM Newsletter_SubscriberNewsletter JOIN Newsletter_Subscriber USING (SubscriberID)"
                + " WHERE NewsletterID = @p0 AND SubscriberSiteID = @p1 ORDER BY 1", nl["NewsletterID"], site);
            Assert.Equal(new[] { "ann@example.com", "bob@example.com" }, subs.Rows.Cast<DataRow>().Select(r => r[0]));
        }
    }
}

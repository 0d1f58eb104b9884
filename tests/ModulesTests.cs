using System;
using System.Data;
using System.Linq;
using Xunit;

namespace MigrationToolkit.Tests
{
    /// <summary>One migration of the sample source, read back by the module tests.</summary>
    public class MigratedSite : IDisposable
    {
        public readonly TestEnvironment Env = new TestEnvironment();

        public MigratedSite()
        {
            Env.Migrate();
        }

        public void Dispose()
        {
            Env.Dispose();
        }
    }


    public class ModulesTests : IClassFixture<MigratedSite>
    {
        private readonly TestEnvironment env;

        public ModulesTests(MigratedSite site)
        {
            env = site.Env;
        }

        private DataRow Row(string sql, params object[] values)
        {
            DataTable dt = env.Target(sql, values);
            Assert.Equal(1, dt.Rows.Count);
            return dt.Rows[0];
        }

        private int Id(string sql, params object[] values)
        {
            return Convert.ToInt32(Row(sql, values)[0]);
        }

        private int SiteId
        {
            get { return Id("SELECT SiteID FROM CMS_Site WHERE SiteName = 'testsite'"); }
        }


        [Fact]
        public void BizFormGetsClassTableRowsAndQueries()
        {
            DataRow form = Row("SELECT * FROM CMS_Form WHERE FormName = 'ContactUs'");
            Assert.Equal(SiteId, Convert.ToInt32(form["FormSiteID"]));
            Assert.Equal("sales@example.com", form["FormSendToEmail"]);
            DataRow cls = Row("SELECT * FROM CMS_Class WHERE ClassID = @p0", form["FormClassID"]);
            Assert.Equal("BizForm.ContactUs", cls["ClassName"]);
            string def = (string)cls["ClassFormDefinition"];
            foreach (string column in new[] { "ContactUsID", "FormInserted", "FormUpdated", "FullName", "Message" })
            {
                Assert.Contains("column=\"" + column + "\"", def);
            }
            DataTable rows = env.Target("SELECT * FROM [" + cls["ClassTableName"] + "] ORDER BY FullName");
            Assert.Equal(new[] { "Ann Lee", "Bob Ray" }, rows.Rows.Cast<DataRow>().Select(r => (string)r["FullName"]));
            Assert.Equal("Price list?", rows.Rows[1]["Message"]);
            Assert.NotEqual(DBNull.Value, rows.Rows[0]["FormInserted"]);
            DataTable queries = env.Target("SELECT QueryName FROM CMS_Query WHERE QueryClassID = @p0", cls["ClassID"]);
            Assert.Contains("selectbyemail", queries.Rows.Cast<DataRow>().Select(r => (string)r[0]));
        }


        [Fact]
        public void ForumPostsReplyUnderTranslatedParent()
        {
            int group = Id("SELECT GroupID FROM Forums_ForumGroup WHERE GroupName = 'support' AND GroupSiteID = @p0", SiteId);
            DataRow forum = Row("SELECT * FROM Forums_Forum WHERE ForumName = 'general'");
            Assert.Equal(group, Convert.ToInt32(forum["ForumGroupID"]));
            Assert.Equal(2, Convert.ToInt32(forum["ForumPosts"]));
            DataRow first = Row("SELECT * FROM Forums_ForumPost WHERE PostSubject = 'Hello'");
            DataRow reply = Row("SELECT * FROM Forums_ForumPost WHERE PostSubject = 'Re: Hello'");
            Assert.Equal(forum["ForumID"], first["PostForumID"]);
            Assert.Equal(forum["ForumID"], reply["PostForumID"]);
            Assert.Equal(0, Convert.ToInt32(first["PostParentID"]));
            Assert.Equal(first["PostID"], reply["PostParentID"]);
            Assert.Equal(Id("SELECT UserID FROM CMS_User WHERE UserName = 'administrator'"), Convert.ToInt32(first["PostApprovedByUserID"]));
        }


        [Fact]
        public void ECommerceObjectsPointAtTheRightRows()
        {
            DataRow site = Row("SELECT * FROM CMS_Site WHERE SiteName = 'testsite'");
            Assert.Equal("sales@localhost", site["SiteSendOrderNotificationTo"]);
            Assert.Equal("shop@localhost", site["SiteSendStoreEmailsFrom"]);

            DataRow currency = Row("SELECT * FROM COM_Currency WHERE CurrencyIsMain = 1");
            Assert.Equal("EUR", currency["CurrencyCode"]);
            Assert.Equal(2, Convert.ToInt32(currency["CurrencyRoundTo"]));
            DataRow payment = Row("SELECT * FROM COM_PaymentOption WHERE PaymentOptionSiteID = @p0", SiteId);
            Assert.Equal("https://pay.localhost/pay.aspx?amount={%amount%}", payment["PaymentOptionPaymentGateUrl"]);
            DataRow shipping = Row("SELECT * FROM COM_ShippingOption WHERE ShippingOptionSiteID = @p0", SiteId);
            Assert.Equal(5.5, Convert.ToDouble(shipping["ShippingOptionCharge"]));

            int coffee = Id("SELECT SKUID FROM COM_SKU WHERE SKUName = 'Coffee' AND SKUDepartmentID = (SELECT DepartmentID FROM COM_Department WHERE DepartmentName = 'testsite')");
            int tea = Id("SELECT SKUID FROM COM_SKU WHERE SKUName = 'Tea'");
            Assert.Equal(coffee, Id("SELECT SKUID FROM COM_SKUTaxClasses JOIN COM_TaxClass USING (TaxClassID) WHERE TaxClassName = 'testsite.19'"));
            Assert.Equal(tea, Id("SELECT SKUID FROM COM_SKUTaxClasses JOIN COM_TaxClass USING (TaxClassID) WHERE TaxClassName = 'testsite.5'"));

            int john = Id("SELECT CustomerID FROM COM_Customer WHERE CustomerUserID = (SELECT UserID FROM CMS_User WHERE UserName = 'jsmith')");
            int mary = Id("SELECT CustomerID FROM COM_Customer WHERE CustomerLastName = 'Major' AND CustomerUserID = 0");
            Assert.Equal(john, Id("SELECT AddressCustomerID FROM COM_Address WHERE AddressCity = 'Berlin' AND AddressPersonalName = 'John Smith' AND AddressCountryID = (SELECT CountryID FROM COM_Country WHERE CountryName = 'Germany')"));
            int vienna = Id("SELECT AddressID FROM COM_Address WHERE AddressCustomerID = @p0 AND AddressPersonalName = 'Acme Ltd'", mary);

            DataRow order = Row("SELECT * FROM COM_Order");
            Assert.Equal(mary, Convert.ToInt32(order["OrderCustomerID"]));
            Assert.Equal(vienna, Convert.ToInt32(order["OrderBillingAddressID"]));
            Assert.Equal(vienna, Convert.ToInt32(order["OrderShippingAddressID"]));
            Assert.Equal(Id("SELECT StatusID FROM COM_OrderStatus WHERE StatusName = 'shipped'"), Convert.ToInt32(order["OrderStatusID"]));
            Assert.Equal(currency["CurrencyID"], order["OrderCurrencyID"]);
            Assert.Equal(payment["PaymentOptionID"], order["OrderPaymentOptionID"]);
            Assert.Equal(shipping["ShippingOptionID"], order["OrderShippingOptionID"]);
            Assert.Equal(SiteId, Convert.ToInt32(order["OrderSiteID"]));
            DataTable items = env.Target("SELECT OrderItemSKUID, OrderItemUnitCount FROM COM_OrderItem WHERE OrderItemOrderID = @p0 ORDER BY OrderItemSKUName", order["OrderID"]);
            Assert.Equal(new[] { coffee, 2, tea, 2 }, items.Rows.Cast<DataRow>().SelectMany(r => new[] { Convert.ToInt32(r[0]), Convert.ToInt32(r[1]) }));
        }


        [Fact]
        public void NewsletterTemplatesIssuesAndSubscriptions()
        {
            DataRow nl = Row("SELECT * FROM Newsletter_Newsletter WHERE NewsletterSiteID = @p0", SiteId);
            Assert.Equal("news.weekly", nl["NewsletterName"]);
            Assert.Equal("Weekly news", nl["NewsletterDisplayName"]);
            Assert.Equal("news@localhost", nl["NewsletterSenderEmail"]);
            Assert.Equal("S", Row("SELECT TemplateType FROM Newsletter_EmailTemplate WHERE TemplateID = @p0", nl["NewsletterSubscriptionTemplateID"])[0]);
            Assert.Equal("U", Row("SELECT TemplateType FROM Newsletter_EmailTemplate WHERE TemplateID = @p0", nl["NewsletterUnsubscriptionTemplateID"])[0]);
            DataRow issue = Row("SELECT * FROM Newsletter_NewsletterIssue");
            Assert.Equal(nl["NewsletterID"], issue["IssueNewsletterID"]);
            Assert.Equal(nl["NewsletterTemplateID"], issue["IssueTemplateID"]);
            Assert.Equal("I", Row("SELECT TemplateType FROM Newsletter_EmailTemplate WHERE TemplateID = @p0", issue["IssueTemplateID"])[0]);
            Assert.Contains("<p>Hello readers</p>", (string)issue["IssueText"]);

            DataTable subs = env.Target("SELECT SubscriberEmail FROM Newsletter_SubscriberNewsletter JOIN Newsletter_Subscriber USING (SubscriberID) WHERE NewsletterID = @p0 AND SubscriberSiteID = @p1 ORDER BY SubscriberEmail", nl["NewsletterID"], SiteId);
            Assert.Equal(new[] { "ann@example.com", "bob@example.com" }, subs.Rows.Cast<DataRow>().Select(r => (string)r[0]));
        }
    }
}

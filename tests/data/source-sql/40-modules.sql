-- Sample CMS 1.9a source database, part 40: a BizForm and its data, forums, e-commerce, newsletters.
-- The newsletter and its issue are documents (CMS_Tree, part 30) of classes without coupled data here.
CREATE TABLE CMS_Form (FormID INTEGER PRIMARY KEY, FormName NVARCHAR NOT NULL, FormDisplayName NVARCHAR,
  FormTableName NVARCHAR, FormSendToEmail NVARCHAR, FormSendFromEmail NVARCHAR, FormItems INTEGER,
  FormReportFields NVARCHAR, FormRedirectToUrl NVARCHAR, FormDisplayText NVARCHAR, FormClearAfterSave BIT);
CREATE TABLE Form_ContactUs (ContactUsID INTEGER PRIMARY KEY, FullName NVARCHAR, Email NVARCHAR, Message NTEXT);
CREATE TABLE CMSForum_ForumGroup (GroupID INTEGER PRIMARY KEY, GroupCodeName NVARCHAR, GroupDisplayName NVARCHAR, GroupDescription NTEXT);
CREATE TABLE CMSForum_Forum (ForumID INTEGER PRIMARY KEY, ForumGroupID INTEGER, ForumCodeName NVARCHAR, ForumDisplayName NVARCHAR,
  ForumDescription NTEXT, ForumOpen BIT, ForumModerated BIT, ForumDisplayEmails BIT, ForumRequireEmail BIT, ForumThreads INTEGER,
  ForumPosts INTEGER, ForumLastPostTime DATETIME, ForumLastPostUsername NVARCHAR);
CREATE TABLE CMSForum_ForumPost (PostID INTEGER PRIMARY KEY, PostForumID INTEGER, ParentPostID INTEGER, PostSubject NVARCHAR,
  PostText NTEXT, PostTime DATETIME, PostUserName NVARCHAR, PostUserEmail NVARCHAR, PostApprovedByUserID INTEGER);
CREATE TABLE COM_Product (ProductID INTEGER PRIMARY KEY, ProductName NVARCHAR, ProductCode NVARCHAR, ProductPrice FLOAT,
  ProductIsActive BIT, ProductVATRate FLOAT);
CREATE TABLE COM_Customer (CustomerID INTEGER PRIMARY KEY, CustomerUserID INTEGER, CustomerCompany NVARCHAR, CustomerCompanyID NVARCHAR,
  CustomerFirstName NVARCHAR, CustomerLastName NVARCHAR, CustomerEmail NVARCHAR, CustomerPhone NVARCHAR,
  CustomerFax NVARCHAR, CustomerVATID NVARCHAR);
CREATE TABLE COM_Address (AddressID INTEGER PRIMARY KEY, CustomerID INTEGER, AddressName NVARCHAR, AddressLine1 NVARCHAR,
  AddressLine2 NVARCHAR, AddressCity NVARCHAR, AddressZip NVARCHAR, DeliveryPhone NVARCHAR, AddressCountryID INTEGER);
CREATE TABLE COM_Country (CountryID INTEGER PRIMARY KEY, CountryName NVARCHAR);
CREATE TABLE COM_OrderStatus (StatusOrderID INTEGER PRIMARY KEY, StatusOrderCodeName NVARCHAR, StatusOrderDisplayName NVARCHAR,
  StatusOrderIsClosed BIT);
CREATE TABLE COM_Order (OrderID INTEGER PRIMARY KEY, CustomerID INTEGER, OrderCustomerAddressID INTEGER, OrderShippingAddressID INTEGER,
  OrderStatusID INTEGER, OrderDate DATETIME, TotalShipping FLOAT, TotalPrice FLOAT, TotalVAT FLOAT, CompletedByUserID INTEGER);
CREATE TABLE COM_OrderItem (OrderItemID INTEGER PRIMARY KEY, OrderID INTEGER, ProductID INTEGER, ProductName NVARCHAR, Units FLOAT,
  UnitPrice FLOAT);
CREATE TABLE Newsletter_Newsletter (NewsletterID INTEGER PRIMARY KEY, NewsletterName NVARCHAR,
  NewsletterConfirmationText NTEXT, NewsletterUnsubscriptionText NTEXT);
CREATE TABLE Newsletter_NewsletterIssue (NewsletterIssueID INTEGER PRIMARY KEY, NewsletterSubject NVARCHAR, NewsletterBody NTEXT,
  NewsletterSentEmails INTEGER, NewsletterUnsubscriptions INTEGER, NewsletterReleaseDate DATETIME);
CREATE TABLE Newsletter_Subscriber (SubscriberID INTEGER PRIMARY KEY, SubscriberEmail NVARCHAR, SubscriberFirstName NVARCHAR,
  SubscriberLastName NVARCHAR);
CREATE TABLE Newsletter_Subscriptions (SubscriberID INTEGER NOT NULL, NewsletterID INTEGER NOT NULL);

INSERT INTO CMS_Form VALUES (1, 'ContactUs', 'Contact us', 'Form_ContactUs', 'sales@example.com', 'web@example.com', 2,
  'FullName;Email', '', 'Thank you.', 1);
INSERT INTO Form_ContactUs VALUES (1, 'Ann Lee', 'ann@example.com', 'Call me'), (2, 'Bob Ray', 'bob@example.com', 'Price list?');
INSERT INTO CMSForum_ForumGroup VALUES (1, 'support', 'Support', 'Help forums');
INSERT INTO CMSForum_Forum VALUES (1, 1, 'general', 'General', 'Anything', 1, 0, 1, 0, 1, 2, '2007-03-02 10:00:00', 'jsmith');
INSERT INTO CMSForum_ForumPost VALUES (1, 1, NULL, 'Hello', 'First post', '2007-03-01 09:00:00', 'jsmith', 'john@example.com', 1),
  (2, 1, 1, 'Re: Hello', 'A reply', '2007-03-02 10:00:00', 'Guest', 'guest@example.com', NULL);
INSERT INTO COM_Product VALUES (1, 'Coffee', 'CF-1', 10.5, 1, 19), (2, 'Tea', 'TE-1', 4, 1, 5);
INSERT INTO COM_Country VALUES (1, 'Germany'), (2, 'Austria');
INSERT INTO COM_Customer VALUES (1, 3, '', '', 'John', 'Smith', 'john@example.com', '111', '', 'DE1'),
  (2, NULL, 'Acme Ltd', 'AC-9', 'Mary', 'Major', 'mary@acme.example', '222', '333', 'AT2');
INSERT INTO COM_Address VALUES (1, 1, 'Home', 'Main St 1', '', 'Berlin', '10115', '111', 1),
  (2, 2, 'Office', 'Ring 5', 'Floor 2', 'Vienna', '1010', '222', 2);
INSERT INTO COM_OrderStatus VALUES (1, 'shipped', 'Shipped', 1), (2, 'new', 'New', 0);
INSERT INTO COM_Order VALUES (1, 2, 2, 2, 1, '2007-04-01 12:00:00', 5.5, 30.5, 4.25, 1);
INSERT INTO COM_OrderItem VALUES (1, 1, 1, 'Coffee', 2, 10.5), (2, 1, 2, 'Tea', 2.5, 4);
INSERT INTO CMS_Class VALUES (20, 'CMS.Newsletter', 'Newsletter', 0, 0, NULL), (21, 'CMS.NewsletterIssue', 'Newsletter issue', 0, 0, NULL);
INSERT INTO CMS_Tree (NodeID, AliasPath, NodeLevel, ParentNodeID, ClassID, ForeignKeyValue, NodeAlias, NodeName, ModifiedWhen, CreatedWhen) VALUES
  (20, '/news', 1, NULL, 5, NULL, 'news', 'News', '2007-05-01', '2007-05-01'),
  (21, '/news/weekly', 2, 20, 20, 1, 'weekly', 'Weekly', '2007-05-01', '2007-05-01'),
  (22, '/news/weekly/issue-1', 3, 21, 21, 1, 'issue-1', 'Issue 1', '2007-05-01', '2007-05-01');
INSERT INTO Newsletter_Newsletter VALUES (1, 'Weekly news', 'You are subscribed.', 'You are unsubscribed.');
INSERT INTO Newsletter_NewsletterIssue VALUES (1, 'Issue 1', '<p>Hello readers</p>', 2, 1, '2007-05-01 08:00:00');
INSERT INTO Newsletter_Subscriber VALUES (1, 'ann@example.com', 'Ann', 'Lee'), (2, 'bob@example.com', 'Bob', 'Ray');
INSERT INTO Newsletter_Subscriptions VALUES (1, 1), (2, 1);

-- Target tables of the module stand-ins (CMS.FormEngine BizForms, CMS.Forums, CMS.Ecommerce, CMS.Newsletter).
-- A fresh install holds no rows in them.

CREATE TABLE CMS_Form (
    FormID INTEGER PRIMARY KEY AUTOINCREMENT,
    FormName NVARCHAR(200),
    FormDisplayName NVARCHAR(200),
    FormClassID INTEGER,
    FormSiteID INTEGER,
    FormSendToEmail NVARCHAR(200),
    FormSendFromEmail NVARCHAR(200),
    FormItems INTEGER,
    FormReportFields NVARCHAR(200),
    FormRedirectToUrl NVARCHAR(200),
    FormDisplayText NTEXT,
    FormClearAfterSave BIT
);
CREATE TABLE Forums_ForumGroup (
    GroupID INTEGER PRIMARY KEY AUTOINCREMENT,
    GroupName NVARCHAR(200),
    GroupDisplayName NVARCHAR(200),
    GroupDescription NTEXT,
    GroupSiteID INTEGER
);
CREATE TABLE Forums_Forum (
    ForumID INTEGER PRIMARY KEY AUTOINCREMENT,
    ForumGroupID INTEGER,
    ForumName NVARCHAR(200),
    ForumDisplayName NVARCHAR(200),
    ForumDescription NTEXT,
    ForumOpen BIT,
    ForumModerated BIT,
    ForumDisplayEmails BIT,
    ForumRequireEmail BIT,
    ForumThreads INTEGER,
    ForumPosts INTEGER,
    ForumLastPostTime DATETIME,
    ForumLastPostUserName NVARCHAR(200),
    ForumAccess INTEGER
);
CREATE TABLE Forums_ForumPost (
    PostID INTEGER PRIMARY KEY AUTOINCREMENT,
    PostForumID INTEGER,
    PostParentID INTEGER,
    PostSubject NVARCHAR(200),
    PostText NTEXT,
    PostTime DATETIME,
    PostUserName NVARCHAR(200),
    PostUserMail NVARCHAR(200),
    PostApprovedByUserID INTEGER
);
CREATE TABLE COM_SKU (
    SKUID INTEGER PRIMARY KEY AUTOINCREMENT,
    SKUName NVARCHAR(200),
    SKUNumber NVARCHAR(200),
    SKUPrice FLOAT,
    SKUEnabled BIT,
    SKUDepartmentID INTEGER,
    SKUGUID UNIQUEIDENTIFIER
);
CREATE TABLE COM_TaxClass (
    TaxClassID INTEGER PRIMARY KEY AUTOINCREMENT,
    TaxClassName NVARCHAR(200),
    TaxClassDisplayName NVARCHAR(200)
);
CREATE TABLE COM_Department (
    DepartmentID INTEGER PRIMARY KEY AUTOINCREMENT,
    DepartmentName NVARCHAR(200),
    DepartmentDisplayName NVARCHAR(200)
);
CREATE TABLE COM_Currency (
    CurrencyID INTEGER PRIMARY KEY AUTOINCREMENT,
    CurrencyName NVARCHAR(200),
    CurrencyDisplayName NVARCHAR(200),
    CurrencyCode NVARCHAR(200),
    CurrencyFormatString NVARCHAR(200),
    CurrencyEnabled BIT,
    CurrencyIsMain BIT,
    CurrencyRoundTo INTEGER
);
CREATE TABLE COM_PaymentOption (
    PaymentOptionID INTEGER PRIMARY KEY AUTOINCREMENT,
    PaymentOptionName NVARCHAR(200),
    PaymentOptionDisplayName NVARCHAR(200),
    PaymentOptionEnabled BIT,
    PaymentOptionSiteID INTEGER,
    PaymentOptionPaymentGateUrl NVARCHAR(200)
);
CREATE TABLE COM_ShippingOption (
    ShippingOptionID INTEGER PRIMARY KEY AUTOINCREMENT,
    ShippingOptionName NVARCHAR(200),
    ShippingOptionDisplayName NVARCHAR(200),
    ShippingOptionEnabled BIT,
    ShippingOptionSiteID INTEGER,
    ShippingOptionCharge FLOAT
);
CREATE TABLE COM_Country (
    CountryID INTEGER PRIMARY KEY AUTOINCREMENT,
    CountryName NVARCHAR(200),
    CountryDisplayName NVARCHAR(200)
);
CREATE TABLE COM_Customer (
    CustomerID INTEGER PRIMARY KEY AUTOINCREMENT,
    CustomerUserID INTEGER,
    CustomerEnabled BIT,
    CustomerGUID UNIQUEIDENTIFIER,
    CustomerCompany NVARCHAR(200),
    CustomerOrganizationID NVARCHAR(200),
    CustomerFirstName NVARCHAR(200),
    CustomerLastName NVARCHAR(200),
    CustomerEmail NVARCHAR(200),
    CustomerPhone NVARCHAR(200),
    CustomerFax NVARCHAR(200),
    CustomerTaxRegistrationID NVARCHAR(200)
);
CREATE TABLE COM_Address (
    AddressID INTEGER PRIMARY KEY AUTOINCREMENT,
    AddressName NVARCHAR(200),
    AddressPersonalName NVARCHAR(200),
    AddressLine1 NVARCHAR(200),
    AddressLine2 NVARCHAR(200),
    AddressCity NVARCHAR(200),
    AddressZip NVARCHAR(200),
    AddressPhone NVARCHAR(200),
    AddressIsShipping BIT,
    AddressIsBilling BIT,
    AddressCountryID INTEGER,
    AddressCustomerID INTEGER
);
CREATE TABLE COM_OrderStatus (
    StatusID INTEGER PRIMARY KEY AUTOINCREMENT,
    StatusName NVARCHAR(200),
    StatusDisplayName NVARCHAR(200),
    StatusEnabled BIT
);
CREATE TABLE COM_Order (
    OrderID INTEGER PRIMARY KEY AUTOINCREMENT,
    OrderBillingAddressID INTEGER,
    OrderShippingAddressID INTEGER,
    OrderCurrencyID INTEGER,
    OrderCustomerID INTEGER,
    OrderTotalShipping FLOAT,
    OrderTotalPrice FLOAT,
    OrderTotalTax FLOAT,
    OrderStatusID INTEGER,
    OrderDate DATETIME,
    OrderCompletedByUserID INTEGER,
    OrderSiteID INTEGER,
    OrderPaymentOptionID INTEGER,
    OrderShippingOptionID INTEGER
);
CREATE TABLE COM_OrderItem (
    OrderItemID INTEGER PRIMARY KEY AUTOINCREMENT,
    OrderItemOrderID INTEGER,
    OrderItemSKUID INTEGER,
    OrderItemSKUName NVARCHAR(200),
    OrderItemUnitCount INTEGER,
    OrderItemUnitPrice FLOAT
);
CREATE TABLE COM_SKUTaxClasses (
    SKUID INTEGER NOT NULL,
    TaxClassID INTEGER NOT NULL,
    PRIMARY KEY (SKUID, TaxClassID)
);
CREATE TABLE Newsletter_EmailTemplate (
    TemplateID INTEGER PRIMARY KEY AUTOINCREMENT,
    TemplateName NVARCHAR(200),
    TemplateDisplayName NVARCHAR(200),
    TemplateSiteID INTEGER,
    TemplateType NVARCHAR(200),
    TemplateHeader NTEXT,
    TemplateBody NTEXT,
    TemplateFooter NTEXT
);
CREATE TABLE Newsletter_Newsletter (
    NewsletterID INTEGER PRIMARY KEY AUTOINCREMENT,
    NewsletterName NVARCHAR(200),
    NewsletterDisplayName NVARCHAR(200),
    NewsletterGUID UNIQUEIDENTIFIER,
    NewsletterSiteID INTEGER,
    NewsletterType NVARCHAR(200),
    NewsletterSubscriptionTemplateID INTEGER,
    NewsletterUnsubscriptionTemplateID INTEGER,
    NewsletterTemplateID INTEGER,
    NewsletterSenderName NVARCHAR(200),
    NewsletterSenderEmail NVARCHAR(200)
);
CREATE TABLE Newsletter_NewsletterIssue (
    IssueID INTEGER PRIMARY KEY AUTOINCREMENT,
    IssueNewsletterID INTEGER,
    IssueTemplateID INTEGER,
    IssueSubject NVARCHAR(200),
    IssueText NTEXT,
    IssueSentEmails INTEGER,
    IssueUnsubscribed INTEGER,
    IssueMailoutTime DATETIME
);
CREATE TABLE Newsletter_Subscriber (
    SubscriberID INTEGER PRIMARY KEY AUTOINCREMENT,
    SubscriberEmail NVARCHAR(200),
    SubscriberFirstName NVARCHAR(200),
    SubscriberLastName NVARCHAR(200),
    SubscriberGUID UNIQUEIDENTIFIER,
    SubscriberSiteID INTEGER
);
CREATE TABLE Newsletter_SubscriberNewsletter (
    SubscriberID INTEGER NOT NULL,
    NewsletterID INTEGER NOT NULL,
    SubscribedWhen DATETIME,
    PRIMARY KEY (SubscriberID, NewsletterID)
);

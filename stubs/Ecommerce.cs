// Stand-in for the CMS.Ecommerce namespace of the CMS 3.0 API: the store objects (SKUs, tax classes,
// department, currency, payment and shipping options, countries, customers, addresses, order statuses,
// orders and their items) as rows of the COM_* tables of the CMS database.
using System;

using CMS.SettingsProvider;

namespace CMS.Ecommerce
{
    /// <summary>Row of COM_SKU.</summary>
    public class SKUInfo : AbstractInfo
    {
        public SKUInfo() : base("COM_SKU", "SKUID", "SKUName") { }
        public int SKUID { get { return GetInteger("SKUID"); } set { SetValue("SKUID", value); } }
        public string SKUName { get { return GetString("SKUName"); } set { SetValue("SKUName", value); } }
        public string SKUNumber { get { return GetString("SKUNumber"); } set { SetValue("SKUNumber", value); } }
        public double SKUPrice { get { return GetDouble("SKUPrice"); } set { SetValue("SKUPrice", value); } }
        public bool SKUEnabled { get { return GetBoolean("SKUEnabled"); } set { SetValue("SKUEnabled", value); } }
        public int SKUDepartmentID { get { return GetInteger("SKUDepartmentID"); } set { SetValue("SKUDepartmentID", value); } }
        public Guid SKUGUID { get { return GetGuid("SKUGUID"); } set { SetValue("SKUGUID", value); } }
    }

    /// <summary>Row of COM_TaxClass.</summary>
    public class TaxClassInfo : AbstractInfo
    {
        public TaxClassInfo() : base("COM_TaxClass", "TaxClassID", "TaxClassName") { }
        public int TaxClassID { get { return GetInteger("TaxClassID"); } set { SetValue("TaxClassID", value); } }
        public string TaxClassName { get { return GetString("TaxClassName"); } set { SetValue("TaxClassName", value); } }
        public string TaxClassDisplayName { get { return GetString("TaxClassDisplayName"); } set { SetValue("TaxClassDisplayName", value); } }
    }

    /// <summary>Row of COM_Department.</summary>
    public class DepartmentInfo : AbstractInfo
    {
        public DepartmentInfo() : base("COM_Department", "DepartmentID", "DepartmentName") { }
        public int DepartmentID { get { return GetInteger("DepartmentID"); } set { SetValue("DepartmentID", value); } }
        public string DepartmentName { get { return GetString("DepartmentName"); } set { SetValue("DepartmentName", value); } }
        public string DepartmentDisplayName { get { return GetString("DepartmentDisplayName"); } set { SetValue("DepartmentDisplayName", value); } }
    }

    /// <summary>Row of COM_Currency.</summary>
    public class CurrencyInfo : AbstractInfo
    {
        public CurrencyInfo() : base("COM_Currency", "CurrencyID", "CurrencyName") { }
        public int CurrencyID { get { return GetInteger("CurrencyID"); } set { SetValue("CurrencyID", value); } }
        public string CurrencyName { get { return GetString("CurrencyName"); } set { SetValue("CurrencyName", value); } }
        public string CurrencyDisplayName { get { return GetString("CurrencyDisplayName"); } set { SetValue("CurrencyDisplayName", value); } }
        public string CurrencyCode { get { return GetString("CurrencyCode"); } set { SetValue("CurrencyCode", value); } }
        public string CurrencyFormatString { get { return GetString("CurrencyFormatString"); } set { SetValue("CurrencyFormatString", value); } }
        public bool CurrencyEnabled { get { return GetBoolean("CurrencyEnabled"); } set { SetValue("CurrencyEnabled", value); } }
        public bool CurrencyIsMain { get { return GetBoolean("CurrencyIsMain"); } set { SetValue("CurrencyIsMain", value); } }
        public int CurrencyRoundTo { get { return GetInteger("CurrencyRoundTo"); } set { SetValue("CurrencyRoundTo", value); } }
    }

    /// <summary>Row of COM_PaymentOption.</summary>
    public class PaymentOptionInfo : AbstractInfo
    {
        public PaymentOptionInfo() : base("COM_PaymentOption", "PaymentOptionID", "PaymentOptionName") { }
        public int PaymentOptionID { get { return GetInteger("PaymentOptionID"); } set { SetValue("PaymentOptionID", value); } }
        public string PaymentOptionName { get { return GetString("PaymentOptionName"); } set { SetValue("PaymentOptionName", value); } }
        public string PaymentOptionDisplayName { get { return GetString("PaymentOptionDisplayName"); } set { SetValue("PaymentOptionDisplayName", value); } }
        public bool PaymentOptionEnabled { get { return GetBoolean("PaymentOptionEnabled"); } set { SetValue("PaymentOptionEnabled", value); } }
        public int PaymentOptionSiteID { get { return GetInteger("PaymentOptionSiteID"); } set { SetValue("PaymentOptionSiteID", value); } }
        public string PaymentOptionPaymentGateUrl { get { return GetString("PaymentOptionPaymentGateUrl"); } set { SetValue("PaymentOptionPaymentGateUrl", value); } }
    }

    /// <summary>Row of COM_ShippingOption.</summary>
    public class ShippingOptionInfo : AbstractInfo
    {
        public ShippingOptionInfo() : base("COM_ShippingOption", "ShippingOptionID", "ShippingOptionName") { }
        public int ShippingOptionID { get { return GetInteger("ShippingOptionID"); } set { SetValue("ShippingOptionID", value); } }
        public string ShippingOptionName { get { return GetString("ShippingOptionName"); } set { SetValue("ShippingOptionName", value); } }
        public string ShippingOptionDisplayName { get { return GetString("ShippingOptionDisplayName"); } set { SetValue("ShippingOptionDisplayName", value); } }
        public bool ShippingOptionEnabled { get { return GetBoolean("ShippingOptionEnabled"); } set { SetValue("ShippingOptionEnabled", value); } }
        public int ShippingOptionSiteID { get { return GetInteger("ShippingOptionSiteID"); } set { SetValue("ShippingOptionSiteID", value); } }
        public double ShippingOptionCharge { get { return GetDouble("ShippingOptionCharge"); } set { SetValue("ShippingOptionCharge", value); } }
    }

    /// <summary>Row of COM_Country.</summary>
    public class CountryInfo : AbstractInfo
    {
        public CountryInfo() : base("COM_Country", "CountryID", "CountryName") { }
        public int CountryID { get { return GetInteger("CountryID"); } set { SetValue("CountryID", value); } }
        public string CountryName { get { return GetString("CountryName"); } set { SetValue("CountryName", value); } }
        public string CountryDisplayName { get { return GetString("CountryDisplayName"); } set { SetValue("CountryDisplayName", value); } }
    }

    /// <summary>Row of COM_Customer.</summary>
    public class CustomerInfo : AbstractInfo
    {
        public CustomerInfo() : base("COM_Customer", "CustomerID", null) { }
        public int CustomerID { get { return GetInteger("CustomerID"); } set { SetValue("CustomerID", value); } }
        public int CustomerUserID { get { return GetInteger("CustomerUserID"); } set { SetValue("CustomerUserID", value); } }
        public bool CustomerEnabled { get { return GetBoolean("CustomerEnabled"); } set { SetValue("CustomerEnabled", value); } }
        public Guid CustomerGUID { get { return GetGuid("CustomerGUID"); } set { SetValue("CustomerGUID", value); } }
        public string CustomerCompany { get { return GetString("CustomerCompany"); } set { SetValue("CustomerCompany", value); } }
        public string CustomerOrganizationID { get { return GetString("CustomerOrganizationID"); } set { SetValue("CustomerOrganizationID", value); } }
        public string CustomerFirstName { get { return GetString("CustomerFirstName"); } set { SetValue("CustomerFirstName", value); } }
        public string CustomerLastName { get { return GetString("CustomerLastName"); } set { SetValue("CustomerLastName", value); } }
        public string CustomerEmail { get { return GetString("CustomerEmail"); } set { SetValue("CustomerEmail", value); } }
        public string CustomerPhone { get { return GetString("CustomerPhone"); } set { SetValue("CustomerPhone", value); } }
        public string CustomerFax { get { return GetString("CustomerFax"); } set { SetValue("CustomerFax", value); } }
        public string CustomerTaxRegistrationID { get { return GetString("CustomerTaxRegistrationID"); } set { SetValue("CustomerTaxRegistrationID", value); } }
    }

    /// <summary>Row of COM_Address.</summary>
    public class AddressInfo : AbstractInfo
    {
        public AddressInfo() : base("COM_Address", "AddressID", null) { }
        public int AddressID { get { return GetInteger("AddressID"); } set { SetValue("AddressID", value); } }
        public string AddressName { get { return GetString("AddressName"); } set { SetValue("AddressName", value); } }
        public string AddressPersonalName { get { return GetString("AddressPersonalName"); } set { SetValue("AddressPersonalName", value); } }
        public string AddressLine1 { get { return GetString("AddressLine1"); } set { SetValue("AddressLine1", value); } }
        public string AddressLine2 { get { return GetString("AddressLine2"); } set { SetValue("AddressLine2", value); } }
        public string AddressCity { get { return GetString("AddressCity"); } set { SetValue("AddressCity", value); } }
        public string AddressZip { get { return GetString("AddressZip"); } set { SetValue("AddressZip", value); } }
        public string AddressPhone { get { return GetString("AddressPhone"); } set { SetValue("AddressPhone", value); } }
        public bool AddressIsShipping { get { return GetBoolean("AddressIsShipping"); } set { SetValue("AddressIsShipping", value); } }
        public bool AddressIsBilling { get { return GetBoolean("AddressIsBilling"); } set { SetValue("AddressIsBilling", value); } }
        public int AddressCountryID { get { return GetInteger("AddressCountryID"); } set { SetValue("AddressCountryID", value); } }
        public int AddressCustomerID { get { return GetInteger("AddressCustomerID"); } set { SetValue("AddressCustomerID", value); } }
    }

    /// <summary>Row of COM_OrderStatus.</summary>
    public class OrderStatusInfo : AbstractInfo
    {
        public OrderStatusInfo() : base("COM_OrderStatus", "StatusID", "StatusName") { }
        public int StatusID { get { return GetInteger("StatusID"); } set { SetValue("StatusID", value); } }
        public string StatusName { get { return GetString("StatusName"); } set { SetValue("StatusName", value); } }
        public string StatusDisplayName { get { return GetString("StatusDisplayName"); } set { SetValue("StatusDisplayName", value); } }
        public bool StatusEnabled { get { return GetBoolean("StatusEnabled"); } set { SetValue("StatusEnabled", value); } }
    }

    /// <summary>Row of COM_Order.</summary>
    public class OrderInfo : AbstractInfo
    {
        public OrderInfo() : base("COM_Order", "OrderID", null) { }
        public int OrderID { get { return GetInteger("OrderID"); } set { SetValue("OrderID", value); } }
        public int OrderBillingAddressID { get { return GetInteger("OrderBillingAddressID"); } set { SetValue("OrderBillingAddressID", value); } }
        public int OrderShippingAddressID { get { return GetInteger("OrderShippingAddressID"); } set { SetValue("OrderShippingAddressID", value); } }
        public int OrderCurrencyID { get { return GetInteger("OrderCurrencyID"); } set { SetValue("OrderCurrencyID", value); } }
        public int OrderCustomerID { get { return GetInteger("OrderCustomerID"); } set { SetValue("OrderCustomerID", value); } }
        public double OrderTotalShipping { get { return GetDouble("OrderTotalShipping"); } set { SetValue("OrderTotalShipping", value); } }
        public double OrderTotalPrice { get { return GetDouble("OrderTotalPrice"); } set { SetValue("OrderTotalPrice", value); } }
        public double OrderTotalTax { get { return GetDouble("OrderTotalTax"); } set { SetValue("OrderTotalTax", value); } }
        public int OrderStatusID { get { return GetInteger("OrderStatusID"); } set { SetValue("OrderStatusID", value); } }
        public DateTime OrderDate { get { return GetDateTime("OrderDate"); } set { SetValue("OrderDate", value); } }
        public int OrderCompletedByUserID { get { return GetInteger("OrderCompletedByUserID"); } set { SetValue("OrderCompletedByUserID", value); } }
        public int OrderSiteID { get { return GetInteger("OrderSiteID"); } set { SetValue("OrderSiteID", value); } }
        public int OrderPaymentOptionID { get { return GetInteger("OrderPaymentOptionID"); } set { SetValue("OrderPaymentOptionID", value); } }
        public int OrderShippingOptionID { get { return GetInteger("OrderShippingOptionID"); } set { SetValue("OrderShippingOptionID", value); } }
    }

    /// <summary>Row of COM_OrderItem.</summary>
    public class OrderItemInfo : AbstractInfo
    {
        public OrderItemInfo() : base("COM_OrderItem", "OrderItemID", null) { }
        public int OrderItemOrderID { get { return GetInteger("OrderItemOrderID"); } set { SetValue("OrderItemOrderID", value); } }
        public int OrderItemSKUID { get { return GetInteger("OrderItemSKUID"); } set { SetValue("OrderItemSKUID", value); } }
        public string OrderItemSKUName { get { return GetString("OrderItemSKUName"); } set { SetValue("OrderItemSKUName", value); } }
        public int OrderItemUnitCount { get { return GetInteger("OrderItemUnitCount"); } set { SetValue("OrderItemUnitCount", value); } }
        public double OrderItemUnitPrice { get { return GetDouble("OrderItemUnitPrice"); } set { SetValue("OrderItemUnitPrice", value); } }
    }

    public static class SKUInfoProvider
    {
        public static void SetSKUInfo(SKUInfo info) { InfoStore.Set(info); }
    }

    public static class TaxClassInfoProvider
    {
        public static void SetTaxClassInfo(TaxClassInfo info) { InfoStore.Set(info); }

        /// <summary>Binds the tax class to the SKU (COM_SKUTaxClasses).</summary>
        public static void AddTaxClassToSKU(int taxClassId, int skuId)
        {
            InfoStore.Bind("COM_SKUTaxClasses", "TaxClassID", taxClassId, "SKUID", skuId);
        }
    }

    public static class DepartmentInfoProvider
    {
        public static DepartmentInfo GetDepartmentInfo(string departmentName) { return InfoStore.GetByName<DepartmentInfo>(departmentName); }
        public static void SetDepartmentInfo(DepartmentInfo info) { InfoStore.Set(info); }
    }

    public static class CurrencyInfoProvider
    {
        public static CurrencyInfo GetCurrencyInfo(string currencyName) { return InfoStore.GetByName<CurrencyInfo>(currencyName); }
        public static void SetCurrencyInfo(CurrencyInfo info) { InfoStore.Set(info); }

        /// <summary>Clears the main flag of every currency.</summary>
        public static void RemoveMainCurrency()
        {
            InfoStore.Execute("UPDATE COM_Currency SET CurrencyIsMain = @p0", false);
        }
    }

    public static class PaymentOptionInfoProvider
    {
        /// <summary>Returns the payment option of the given name on the given site, or null.</summary>
        public static PaymentOptionInfo GetPaymentOptionInfo(string optionName, string siteName)
        {
            return InfoStore.Get<PaymentOptionInfo>("PaymentOptionName = @p0 COLLATE NOCASE AND PaymentOptionSiteID IN (SELECT SiteID FROM CMS_Site WHERE SiteName = @p1 COLLATE NOCASE)", optionName, siteName);
        }

        public static void SetPaymentOptionInfo(PaymentOptionInfo info) { InfoStore.Set(info); }
    }

    public static class ShippingOptionInfoProvider
    {
        /// <summary>Returns the shipping option of the given name on the given site, or null.</summary>
        public static ShippingOptionInfo GetShippingOptionInfo(string optionName, string siteName)
        {
            return InfoStore.Get<ShippingOptionInfo>("ShippingOptionName = @p0 COLLATE NOCASE AND ShippingOptionSiteID IN (SELECT SiteID FROM CMS_Site WHERE SiteName = @p1 COLLATE NOCASE)", optionName, siteName);
        }

        public static void SetShippingOptionInfo(ShippingOptionInfo info) { InfoStore.Set(info); }
    }

    public static class CountryInfoProvider
    {
        public static CountryInfo GetCountryInfo(string countryName) { return InfoStore.GetByName<CountryInfo>(countryName); }
        public static void SetCountryInfo(CountryInfo info) { InfoStore.Set(info); }
    }

    public static class CustomerInfoProvider
    {
        /// <summary>Returns the customer of the given user, or null.</summary>
        public static CustomerInfo GetCustomerInfoByUserId(int userId) { return InfoStore.Get<CustomerInfo>("CustomerUserID = @p0", userId); }
        public static void SetCustomerInfo(CustomerInfo info) { InfoStore.Set(info); }
    }

    public static class AddressInfoProvider
    {
        public static void SetAddressInfo(AddressInfo info) { InfoStore.Set(info); }
    }

    public static class OrderStatusInfoProvider
    {
        public static OrderStatusInfo GetOrderStatusInfo(string statusName) { return InfoStore.GetByName<OrderStatusInfo>(statusName); }
        public static void SetOrderStatusInfo(OrderStatusInfo info) { InfoStore.Set(info); }
    }

    public static class OrderInfoProvider
    {
        public static void SetOrderInfo(OrderInfo info) { InfoStore.Set(info); }
    }

    public static class OrderItemInfoProvider
    {
        public static void SetOrderItemInfo(OrderItemInfo info) { InfoStore.Set(info); }
    }
}

// Stand-in for the CMS.Ecommerce namespace of the CMS 3.0 API.
using System;
using System.Collections;
using System.Data;

namespace CMS.Ecommerce
{
    public class SKUInfo { }

    public class SKUInfoProvider { }

    public class TaxClassInfo { }

    public class TaxClassInfoProvider { }

    public class DepartmentInfo { }

    public class DepartmentInfoProvider { }

    public class CurrencyInfo { }

    public class CurrencyInfoProvider { }

    public class PaymentOptionInfo { }

    public class PaymentOptionInfoProvider { }

    public class ShippingOptionInfo { }

    public class ShippingOptionInfoProvider { }

    public class CountryInfo { }

    public class CountryInfoProvider { }

    public class CustomerInfo { }

    public class CustomerInfoProvider { }

    public class AddressInfo { }

    public class AddressInfoProvider { }

    public class OrderStatusInfo { }

    public class OrderStatusInfoProvider { }

    public class OrderInfo { }

    public class OrderInfoProvider { }

    public class OrderItemInfo { }

    public class OrderItemInfoProvider { }

}

// Stand-in for Stan's Assets Android Native billing (SA.Android.Vending.Billing), Google Play's in-app
// billing. It answers unpaid: Connect succeeds with the products declared in AN_Settings and no purchases,
// every Purchase fails, and only a test's own call to AN_Billing.AddOwnedPurchaseForTest puts an owned
// product into the inventory. Callbacks run at once.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using SA.Android;
using SA.Foundation.Templates;
using UnityEngine;

namespace SA.Android.Vending.Billing
{
    public enum AN_ProductType
    {
        inapp,
        subs
    }

    /// <summary>A store product. The game declares it with an id and a type; the store fills in the rest on connection.</summary>
    public class AN_Product
    {
        readonly string m_ProductId;
        readonly AN_ProductType m_Type;
        string m_Title;
        string m_Description = "";
        string m_Price = "";
        long m_PriceAmountMicros;
        string m_PriceCurrencyCode = "";
        string m_SubscriptionPeriod = "";

        public AN_Product(string productId, AN_ProductType type)
        {
            m_ProductId = productId;
            m_Type = type;
            m_Title = productId;
        }

        public string ProductId { get { return m_ProductId; } }
        public AN_ProductType Type { get { return m_Type; } }
        public string Title { get { return m_Title; } set { m_Title = value; } }
        public string Description { get { return m_Description; } }
        public string Price { get { return m_Price; } }
        public long PriceAmountMicros { get { return m_PriceAmountMicros; } }
        public string PriceCurrencyCode { get { return m_PriceCurrencyCode; } }
        public string SubscriptionPeriod { get { return m_SubscriptionPeriod; } }
        public string FreeTrialPeriod { get { return ""; } }
        public string IntroductoryPrice { get { return ""; } }
        public long IntroductoryPriceAmountMicros { get { return 0L; } }
        public string IntroductoryPricePeriod { get { return ""; } }
        public int IntroductoryPriceCycles { get { return 0; } }

        /// <summary>The store's JSON for the product.</summary>
        public string OriginalJson
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("{\"productId\":").Append(AN_Billing.Quote(m_ProductId));
                sb.Append(",\"type\":").Append(AN_Billing.Quote(m_Type.ToString()));
                sb.Append(",\"price\":").Append(AN_Billing.Quote(m_Price));
                sb.Append(",\"price_amount_micros\":").Append(m_PriceAmountMicros.ToString(CultureInfo.InvariantCulture));
                sb.Append(",\"price_currency_code\":").Append(AN_Billing.Quote(m_PriceCurrencyCode));
                sb.Append(",\"title\":").Append(AN_Billing.Quote(m_Title));
                sb.Append(",\"description\":").Append(AN_Billing.Quote(m_Description));
                if (m_Type == AN_ProductType.subs)
                {
                    sb.Append(",\"subscriptionPeriod\":").Append(AN_Billing.Quote(m_SubscriptionPeriod));
                }
                sb.Append('}');
                return sb.ToString();
            }
        }

        /// <summary>The product as the store lists it: the declared id, type and title, with the store's price.</summary>
        internal AN_Product ListedInStore()
        {
            AN_Product p = new AN_Product(m_ProductId, m_Type);
            p.m_Title = string.IsNullOrEmpty(m_Title) ? m_ProductId : m_Title;
            p.m_Description = p.m_Title;
            if (m_Type == AN_ProductType.subs)
            {
                p.m_PriceAmountMicros = 4990000L;
                p.m_SubscriptionPeriod = "P1M";
            }
            else
            {
                p.m_PriceAmountMicros = 2990000L;
            }
            p.m_PriceCurrencyCode = "EUR";
            p.m_Price = "€" + (p.m_PriceAmountMicros / 1000000.0).ToString("0.00", CultureInfo.InvariantCulture);
            return p;
        }

        public override string ToString() { return "AN_Product(" + m_ProductId + ", " + m_Type + ")"; }
    }

    /// <summary>A product that the player owns.</summary>
    public class AN_Purchase
    {
        readonly string m_ProductId;
        readonly AN_ProductType m_Type;
        readonly string m_OrderId;
        readonly long m_PurchaseTime;

        internal AN_Purchase(string productId, AN_ProductType type, string orderId, long purchaseTime)
        {
            m_ProductId = productId;
            m_Type = type;
            m_OrderId = orderId;
            m_PurchaseTime = purchaseTime;
        }

        public string ProductId { get { return m_ProductId; } }
        public AN_ProductType Type { get { return m_Type; } }
        public string OrderId { get { return m_OrderId; } }
        public string PackageName { get { return AN_Billing.PackageName; } }
        /// <summary>0: purchased.</summary>
        public int PurchaseState { get { return 0; } }
        /// <summary>Milliseconds since 1970-01-01 UTC.</summary>
        public long PurchaseTime { get { return m_PurchaseTime; } }
        public string DeveloperPayload { get { return ""; } }
        public bool AutoRenewing { get { return m_Type == AN_ProductType.subs; } }

        public override string ToString() { return "AN_Purchase(" + m_ProductId + ", order " + m_OrderId + ")"; }
    }

    /// <summary>The store's products and the player's purchases.</summary>
    public class AN_Inventory
    {
        readonly List<AN_Product> m_Products = new List<AN_Product>();
        readonly List<AN_Purchase> m_Purchases = new List<AN_Purchase>();

        internal AN_Inventory()
        {
        }

        public List<AN_Product> Products { get { return m_Products; } }
        public List<AN_Purchase> Purchases { get { return m_Purchases; } }

        /// <summary>The product, or null if the store does not list it.</summary>
        public AN_Product GetProductById(string productId)
        {
            foreach (AN_Product p in m_Products)
            {
                if (p.ProductId == productId)
                {
                    return p;
                }
            }
            return null;
        }

        /// <summary>The player's purchase of the product, or null if the player does not own it.</summary>
        public AN_Purchase GetPurchaseByProductId(string productId)
        {
            foreach (AN_Purchase p in m_Purchases)
            {
                if (p.ProductId == productId)
                {
                    return p;
                }
            }
            return null;
        }

        /// <summary>Whether the player owns the product (the name's typo is the plugin's).</summary>
        public bool IsProdcutPurchased(string productId)
        {
            return GetPurchaseByProductId(productId) != null;
        }
    }

    public class AN_BillingConnectionResult : SA_Result
    {
        internal AN_BillingConnectionResult()
        {
        }

        internal AN_BillingConnectionResult(SA_Error error) : base(error)
        {
        }
    }

    public class AN_BillingPurchaseResult : SA_Result
    {
        internal AN_BillingPurchaseResult(SA_Error error) : base(error)
        {
        }
    }

    /// <summary>Google Play billing, answering unpaid (see the file's header).</summary>
    public static class AN_Billing
    {
        // The game's package, as its store page (MenuControl's rate link) names it.
        internal const string PackageName = "com.tordalor.arcade.running";

        static AN_Inventory s_Inventory = new AN_Inventory();
        static bool s_Connected;
        static int s_NextOrder = 1;

        static AN_Billing()
        {
            Engine.AddResetHook(ResetState);
        }

        static void ResetState()
        {
            s_Inventory = new AN_Inventory();
            s_Connected = false;
            s_NextOrder = 1;
        }

        /// <summary>The store's products (empty until Connect) and the player's purchases.</summary>
        public static AN_Inventory Inventory { get { return s_Inventory; } }

        /// <summary>Connects to the store: succeeds, listing the products declared in AN_Settings with the store's prices.</summary>
        public static void Connect(Action<AN_BillingConnectionResult> callback)
        {
            s_Inventory.Products.Clear();
            foreach (AN_Product declared in AN_Settings.Instance.InAppProducts)
            {
                if (declared != null && s_Inventory.GetProductById(declared.ProductId) == null)
                {
                    s_Inventory.Products.Add(declared.ListedInStore());
                }
            }
            s_Connected = true;
            Debug.Log("AN_Billing: connected to the store (stand-in): " + s_Inventory.Products.Count + " products, "
                + s_Inventory.Purchases.Count + " owned" + OwnedList());
            if (callback != null)
            {
                callback(new AN_BillingConnectionResult());
            }
        }

        /// <summary>Always fails: the stand-in takes no payment, so nothing is bought.</summary>
        public static void Purchase(AN_Product product, Action<AN_BillingPurchaseResult> callback)
        {
            string message;
            if (product == null)
            {
                message = "Purchase failed: the store lists no such product";
            }
            else if (!s_Connected)
            {
                message = "Purchase failed: billing is not connected";
            }
            else
            {
                message = "Purchase of " + product.ProductId + " refused: the billing stand-in takes no payment, nothing was bought";
            }
            Debug.Log("AN_Billing: " + message);
            if (callback != null)
            {
                callback(new AN_BillingPurchaseResult(new SA_Error(message)));
            }
        }

        /// <summary>Consumes an owned purchase (it leaves the inventory); fails for anything the player does not own.</summary>
        public static void Consume(AN_Purchase purchase, Action<SA_Result> callback)
        {
            SA_Result result;
            if (purchase == null || !s_Inventory.Purchases.Contains(purchase))
            {
                string what = purchase == null ? "a product" : purchase.ProductId;
                result = new SA_Result(new SA_Error("Consume failed: the player does not own " + what));
                Debug.Log("AN_Billing: " + result.Error.FullMessage);
            }
            else if (purchase.Type == AN_ProductType.subs)
            {
                result = new SA_Result(new SA_Error("Consume failed: " + purchase.ProductId + " is a subscription, which cannot be consumed"));
                Debug.Log("AN_Billing: " + result.Error.FullMessage);
            }
            else
            {
                s_Inventory.Purchases.Remove(purchase);
                result = new SA_Result();
                Debug.Log("AN_Billing: consumed " + purchase.ProductId + " (order " + purchase.OrderId + "), no longer owned");
            }
            if (callback != null)
            {
                callback(result);
            }
        }

        /// <summary>
        /// Stand-in only, for tests: the player owns the product from now on (until consumed or the next
        /// Engine.Reset), as if bought earlier. Nothing else puts a purchase into the inventory.
        /// </summary>
        public static AN_Purchase AddOwnedPurchaseForTest(string productId, AN_ProductType type)
        {
            AN_Purchase existing = s_Inventory.GetPurchaseByProductId(productId);
            if (existing != null)
            {
                return existing;
            }
            string orderId = "GPA.STANDIN-" + s_NextOrder.ToString("0000", CultureInfo.InvariantCulture);
            s_NextOrder++;
            long now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
            AN_Purchase purchase = new AN_Purchase(productId, type, orderId, now);
            s_Inventory.Purchases.Add(purchase);
            Debug.Log("AN_Billing: test added owned purchase " + productId + " (" + type + ", order " + orderId + ")");
            return purchase;
        }

        static string OwnedList()
        {
            if (s_Inventory.Purchases.Count == 0)
            {
                return "";
            }
            List<string> ids = new List<string>();
            foreach (AN_Purchase p in s_Inventory.Purchases)
            {
                ids.Add(p.ProductId);
            }
            return " (" + string.Join(", ", ids.ToArray()) + ")";
        }

        internal static string Quote(string s)
        {
            StringBuilder sb = new StringBuilder("\"");
            foreach (char c in s ?? "")
            {
                if (c == '"' || c == '\\')
                {
                    sb.Append('\\').Append(c);
                }
                else if (c < 0x20)
                {
                    sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.Append('"').ToString();
        }
    }
}

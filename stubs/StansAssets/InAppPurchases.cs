// Stand-in for Stan's Assets Ultimate Mobile in-app purchases: a billing service that answers unpaid (only a test may make it pay).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public class GoogleProductTemplate
{
    public string SKU { get; set; }
    public float Price { get; set; }
    public string PriceCurrencyCode { get; set; }
    public string LocalizedPrice { get; set; }
}

public class GooglePurchaseTemplate
{
    public string SKU { get; set; }
    public string OriginalJson { get; set; }
    public string Signature { get; set; }
}

// The store's catalogue comes from <Resources>/InAppProducts.json: [{ "id", "price", "currencyCode", "localizedPrice" }].
public class UM_InAppProduct
{
    public string id { get; set; }
    public string AndroidId { get; set; }
    public float ActualPriceValue { get; set; }
    public string CurrencyCode { get; set; }
    public string LocalizedPrice { get; set; }
    public GoogleProductTemplate AndroidTemplate { get; set; }
}

public class UM_BillingConnectionResult
{
    public bool isSuccess { get; set; }
    public string message { get; set; }
}

public class UM_PurchaseResult
{
    public bool isSuccess { get; set; }
    public UM_InAppProduct product { get; set; }
    public string TransactionId { get; set; }
    public GooglePurchaseTemplate Google_PurchaseInfo { get; set; }
}

public class UM_InAppPurchaseManager
{
    private static UM_InAppPurchaseManager _client;
    private static Dictionary<string, UM_InAppProduct> _products;
    private static string _productsPath;

    // For tests only: when true a purchase is paid; otherwise every purchase ends unpaid (cancelled).
    public static bool TestPurchaseSucceeds = false;

    private readonly HashSet<string> _owned = new HashSet<string>();
    private int _transactions;

    public static UM_InAppPurchaseManager Client
    {
        get { return _client ??= new UM_InAppPurchaseManager(); }
    }

    public bool IsConnected { get; private set; }

    public event Action<UM_BillingConnectionResult> OnServiceConnected;
    public event Action<UM_PurchaseResult> OnPurchaseFinished;

    // A product missing from the catalogue is known by its id only, without a price.
    public static UM_InAppProduct GetProductById(string id)
    {
        LoadProducts();
        if (!_products.TryGetValue(id ?? string.Empty, out UM_InAppProduct product))
        {
            product = MakeProduct(id ?? string.Empty, 0f, string.Empty, string.Empty);
            _products[product.id] = product;
        }
        return product;
    }

    public void Connect()
    {
        // Connecting always succeeds and raises OnServiceConnected before Connect returns; the
        // real billing service connects asynchronously and may fail.
        IsConnected = true;
        OnServiceConnected?.Invoke(new UM_BillingConnectionResult { isSuccess = true, message = "Connected" });
    }

    public void Purchase(string productId)
    {
        UM_PurchaseResult result = new UM_PurchaseResult { product = GetProductById(productId), TransactionId = string.Empty };
        // The result is raised before Purchase returns, and it is unpaid unless
        // TestPurchaseSucceeds is set and Connect was called; the real store opens its purchase
        // dialog and answers later.
        if (TestPurchaseSucceeds && IsConnected)
        {
            _transactions++;
            result.isSuccess = true;
            result.TransactionId = "TEST." + _transactions;
            // Signature is left empty here, whereas Google Play supplies a signature for the
            // purchase data.
            result.Google_PurchaseInfo = new GooglePurchaseTemplate
            {
                SKU = result.product.AndroidId,
                OriginalJson = JsonSerializer.Serialize(new { orderId = result.TransactionId, productId = result.product.AndroidId }),
                Signature = string.Empty
            };
            _owned.Add(productId);
        }
        OnPurchaseFinished?.Invoke(result);
    }

    public bool IsProductPurchased(string productId)
    {
        return _owned.Contains(productId);
    }

    public void Consume(string productId)
    {
        _owned.Remove(productId);
    }

    public void Consume(UM_InAppProduct product)
    {
        Consume(product.id);
    }

    private static void LoadProducts()
    {
        string path = Engine.ResourcesPath == null ? null : Path.Combine(Engine.ResourcesPath, "InAppProducts.json");
        if (_products != null && path == _productsPath)
        {
            return;
        }
        _productsPath = path;
        _products = new Dictionary<string, UM_InAppProduct>();
        if (path == null || !File.Exists(path))
        {
            return;
        }
        using JsonDocument document = JsonDocument.Parse(File.ReadAllText(path));
        foreach (JsonElement item in document.RootElement.EnumerateArray())
        {
            string id = item.GetProperty("id").GetString();
            float price = item.TryGetProperty("price", out JsonElement p) ? p.GetSingle() : 0f;
            string currency = item.TryGetProperty("currencyCode", out JsonElement c) ? c.GetString() : string.Empty;
            string localized = item.TryGetProperty("localizedPrice", out JsonElement l) ? l.GetString() : string.Empty;
            _products[id] = MakeProduct(id, price, currency, localized);
        }
    }

    private static UM_InAppProduct MakeProduct(string id, float price, string currency, string localizedPrice)
    {
        return new UM_InAppProduct
        {
            id = id,
            AndroidId = id,
            ActualPriceValue = price,
            CurrencyCode = currency,
            LocalizedPrice = localizedPrice,
            AndroidTemplate = new GoogleProductTemplate { SKU = id, Price = price, PriceCurrencyCode = currency, LocalizedPrice = localizedPrice }
        };
    }
}

// Stand-in for the DeltaDNA analytics SDK: records the events it is given in a public list and writes each, with its
// parameters, as one line on standard error (as Debug.Log does); sends nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DeltaDNA
{
    public static class Logger
    {
        public enum Level
        {
            DEBUG,
            INFO,
            WARNING,
            ERROR
        }
    }

    /// <summary>
    /// In this stub DDNA is a plain class created on first access to Instance; the SDK's DDNA is a
    /// Unity MonoBehaviour singleton that lives on its own GameObject.
    /// </summary>
    public class DDNA
    {
        private static DDNA _instance;

        public static DDNA Instance
        {
            get { return _instance ??= new DDNA(); }
        }

        // Not SDK API: every event recorded, in order.
        public readonly List<EventBase> RecordedEvents = new List<EventBase>();

        public bool HasStarted { get; private set; }
        public string ClientVersion { get; set; }
        public string EnvironmentKey { get; private set; }
        /// <summary>
        /// In this stub the level is only stored, and nothing here reads it: RecordEvent writes
        /// every event to standard error at any level. The SDK uses this level to filter its own
        /// log output.
        /// </summary>
        public Logger.Level LoggingLevel { get; private set; }

        public void SetLoggingLevel(Logger.Level level)
        {
            LoggingLevel = level;
        }

        /// <summary>
        /// In this stub collectUrl and engageUrl are ignored and nothing is sent. The SDK uploads
        /// events to the collect URL and makes Engage requests against the engage URL.
        /// </summary>
        public void StartSDK(string environmentKey, string collectUrl, string engageUrl)
        {
            EnvironmentKey = environmentKey;
            HasStarted = true;
        }

        public void RecordEvent<T>(T gameEvent) where T : GameEvent<T>
        {
            RecordedEvents.Add(gameEvent);
            Console.Error.WriteLine("[DDNA] " + gameEvent.Name + string.Concat(gameEvent.Parameters.Select(p => $" {p.Key}={Text(p.Value)}")));
        }

        private static string Text(object value)
        {
            if (value is Product product)
            {
                IEnumerable<string> parts = product.VirtualCurrencies.Select(c => $"{c.Name} {c.Amount}").Concat(product.Items.Select(i => $"{i.Name} {i.Amount}"));
                return "{" + string.Join(", ", product.RealCurrencyType == null ? parts : parts.Prepend($"{product.RealCurrencyType} {product.RealCurrencyAmount}")) + "}";
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    // Not SDK API: the name and parameters every recorded event shares.
    public abstract class EventBase
    {
        public string Name { get; protected set; }
        public Dictionary<string, object> Parameters { get; } = new Dictionary<string, object>();
    }

    public class GameEvent<T> : EventBase where T : GameEvent<T>
    {
        public GameEvent(string name)
        {
            Name = name;
        }

        public T AddParam(string key, object value)
        {
            Parameters[key] = value;
            return (T)this;
        }
    }

    public class GameEvent : GameEvent<GameEvent>
    {
        public GameEvent(string name) : base(name)
        {
        }
    }

    public class Transaction : GameEvent<Transaction>
    {
        public Transaction(string name, string type, Product productsReceived, Product productsSpent) : base("transaction")
        {
            AddParam("transactionName", name);
            AddParam("transactionType", type);
            AddParam("productsReceived", productsReceived);
            AddParam("productsSpent", productsSpent);
        }

        public Transaction SetTransactionId(string transactionId)
        {
            return AddParam("transactionID", transactionId);
        }

        public Transaction SetServer(string server)
        {
            return AddParam("transactionServer", server);
        }

        public Transaction SetReceipt(string receipt)
        {
            return AddParam("transactionReceipt", receipt);
        }

        public Transaction SetReceiptSignature(string receiptSignature)
        {
            return AddParam("transactionReceiptSignature", receiptSignature);
        }

        public Transaction SetTransactorId(string transactorId)
        {
            return AddParam("transactorID", transactorId);
        }

        public Transaction SetProductId(string productId)
        {
            return AddParam("productID", productId);
        }
    }

    public class Product
    {
        public string RealCurrencyType { get; private set; }
        public int RealCurrencyAmount { get; private set; }
        public List<(string Name, string Type, long Amount)> VirtualCurrencies { get; } = new List<(string Name, string Type, long Amount)>();
        public List<(string Name, string Type, int Amount)> Items { get; } = new List<(string Name, string Type, int Amount)>();

        // Currencies without minor units; every other ISO 4217 code is taken to have two decimals.
        private static readonly HashSet<string> _zeroDecimalCurrencies = new HashSet<string>
        {
            "BIF", "CLP", "DJF", "GNF", "ISK", "JPY", "KMF", "KRW", "PYG", "RWF", "UGX", "VND", "VUV", "XAF", "XOF", "XPF"
        };

        // The amount in the currency's smallest unit, e.g. 4.99 EUR -> 499.
        public static int ConvertCurrency(string code, decimal value)
        {
            decimal factor = code != null && _zeroDecimalCurrencies.Contains(code.ToUpperInvariant()) ? 1m : 100m;
            return (int)decimal.Round(value * factor);
        }

        public Product SetRealCurrency(string type, int amount)
        {
            RealCurrencyType = type;
            RealCurrencyAmount = amount;
            return this;
        }

        public Product AddVirtualCurrency(string name, string type, long amount)
        {
            VirtualCurrencies.Add((name, type, amount));
            return this;
        }

        public Product AddVirtualCurrency(string name, string type, double amount)
        {
            return AddVirtualCurrency(name, type, (long)amount);
        }

        public Product AddItem(string name, string type, int amount)
        {
            Items.Add((name, type, amount));
            return this;
        }
    }
}

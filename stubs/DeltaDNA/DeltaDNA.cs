// Stand-in for the deltaDNA analytics SDK, not deltaDNA's code: written from the game's calls.
// It records what it is asked; it sends nothing.
using System;
using System.Collections.Generic;

namespace DeltaDNA
{
    public class DDNA
    {
        static DDNA instance;
        public static DDNA Instance { get { return instance ?? (instance = new DDNA()); } }

        /// <summary>Every event recorded, in order.</summary>
        public readonly List<GameEvent> events = new List<GameEvent>();
        public Logger.Level loggingLevel = Logger.Level.WARNING;
        public string ClientVersion { get; set; }
        public string EnvironmentKey { get; private set; }
        public bool HasStarted { get; private set; }
        public string SessionID { get; private set; }

        public void SetLoggingLevel(Logger.Level level) { loggingLevel = level; }
        /// <summary>
        /// The collect and engage URLs are ignored here; the real SDK sends its events to them.
        /// </summary>
        public void StartSDK(string envKey, string collectURL, string engageURL) { EnvironmentKey = envKey; HasStarted = true; NewSession(); }
        public void NewSession() { SessionID = Guid.NewGuid().ToString(); }
        public void RecordEvent(GameEvent gameEvent) { events.Add(gameEvent); }
    }

    public class Logger
    {
        public enum Level { DEBUG, INFO, WARNING, ERROR }
    }

    public class GameEvent
    {
        public string Name { get; }
        public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public GameEvent(string name) { Name = name; }
        public GameEvent AddParam(string key, object value) { parameters[key] = value; return this; }
        public override string ToString() { return Name; }
    }

    /// <summary>A product (items, virtual and real currency) given as an event parameter.</summary>
    public class Product
    {
        public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public Product AddParam(string key, object value) { parameters[key] = value; return this; }
        public Product AddItem(string name, string type, int amount)
        {
            return Add("items", new Dictionary<string, object> { { "itemName", name }, { "itemType", type }, { "itemAmount", amount } });
        }
        public Product AddVirtualCurrency(string name, string type, int amount)
        {
            return Add("virtualCurrencies", new Dictionary<string, object> { { "virtualCurrencyName", name }, { "virtualCurrencyType", type }, { "virtualCurrencyAmount", amount } });
        }
        public Product SetRealCurrency(string type, int amount)
        {
            return AddParam("realCurrency", new Dictionary<string, object> { { "realCurrencyType", type }, { "realCurrencyAmount", amount } });
        }

        Product Add(string key, Dictionary<string, object> entry)
        {
            object list;
            if (!parameters.TryGetValue(key, out list)) parameters[key] = list = new List<Dictionary<string, object>>();
            ((List<Dictionary<string, object>>)list).Add(entry);
            return this;
        }
    }
}

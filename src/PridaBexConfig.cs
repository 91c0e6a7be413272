/*
 * Reads pool definitions from pridabex.xml beside the executable into a lazily created singleton,
 * and answers lookups between coins and pool server URLs. Each Pool element names one or more
 * coins separated by '/' and up to three URLs. Loading builds a coin-to-URLs map and a
 * URL-to-coins map. A pool URL can also be parsed into a host and port setting. A per-install test
 * ID is created once and kept in the settings.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace BriteNo
{
    /// <summary>
    /// Host and port of one pool server plus its coin. ToString gives host:port, e.g. host:3333.
    /// </summary>
    public class PoolSetting : Bean.IPoolSetting
    {
        public string HostName { get; set; }
        public int PortNum { get; set; }
        public override string ToString()
        {
            return string.Format("{0}:{1}", HostName, PortNum);
        }
        public string Coin { get; set; } = "";
    }
    public class PridaBexConfig
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static readonly string ConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pridabex.xml");
        /// <summary>
        /// The instance, and so the file read, is created on the first access to Instance.
        /// </summary>
        private static readonly Lazy<PridaBexConfig> lazy = new Lazy<PridaBexConfig>(() => new PridaBexConfig(ConfigPath));
        public static PridaBexConfig Instance { get { return lazy.Value; } }
        /// <summary>
        /// Mapping from coin name to pool server url
        /// </summary>
        private IDictionary<string, IEnumerable<string>> Pools;

        /// <summary>
        /// Mapping from pool url to coin name
        /// </summary>
        private IDictionary<string, IEnumerable<string>> poolToCoin;
        /// <summary>
        /// Each coin attribute is kept as written, e.g. "ETH/ETC", one entry per Pool element,
        /// duplicates included.
        /// </summary>
        public IList<string> CoinList { get; } = new List<string>();

        private PridaBexConfig(string Path)
        {

            Pools = new Dictionary<string, IEnumerable<string>>();
            poolToCoin = new Dictionary<string, IEnumerable<string>>();
            ReloadPools(Path);
        }

        void ReloadPools(string Path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path);

            foreach (XmlNode pool in doc.GetElementsByTagName("Pool"))
            {
                var element = ((XmlElement)pool);
                string coins = element.GetAttribute("coin");
                CoinList.Add(coins);
                // Coin names are upper-cased. Select is lazy, so the closing ToList is what
                // actually runs the map updates.
                coins.Split('/').Select(coin => coin.ToUpper()).Select(coin =>
                {
                    List<string> urls = new List<string>();
                    string[] urlAttrs = new string[] { element.GetAttribute("pool1"), element.GetAttribute("pool2"), element.GetAttribute("pool3") };
                    foreach (var url in urlAttrs)
                    {
                        if (!string.IsNullOrWhiteSpace(url))
                        {
                            urls.Add(url);
                        }
                    }
                    // A coin listed in a later Pool element replaces the URLs of an earlier one.
                    Pools[coin] = urls;
                    foreach (var url in urls)
                    {
                        var coinVal = new string[] { coin };
                        // A URL shared by several coins collects all of them, e.g. two coins on
                        // one URL give that URL both names.
                        if (poolToCoin.ContainsKey(url))
                        {
                            coinVal = poolToCoin[url].Concat(coinVal).ToArray();
                        }
                        poolToCoin[url] = coinVal;
                    }
                    return urls;
                }).ToList();
            }
        }

        /// <summary>
        /// get POOL servers by given coin name
        /// </summary>
        /// <param name="coinName"></param>
        /// <returns></returns>
        public IEnumerable<string> GetPoolsByCoinName(string coinName)
        {
            // Only the part before the first '/' is looked up, e.g. "etc/eth" finds ETC. An
            // unknown coin gives an empty list.
            string coin = coinName.Split('/')[0].ToUpper();
            IEnumerable<string> list = Enumerable.Empty<string>();
            if (!Instance.Pools.TryGetValue(coin, out list))
            {
                list = Enumerable.Empty<string>();
            }
            return list;
        }

        public IEnumerable<string> GetCoinList()
        {
            // Returns upper-cased single coin names, unlike CoinList, which keeps the raw
            // attributes.
            return Instance.Pools.Keys;
        }

        public IEnumerable<string> GetCoinsByPool(string poolHost)
        {
            // Prefix match: every URL that starts with poolHost adds its coins, so the result can
            // hold duplicates.
            return Instance.poolToCoin.Where(kv => kv.Key.StartsWith(poolHost)).Select(kv => kv.Value).SelectMany(o => o).ToList();
        }

        /// <summary>
        /// get PoolSettngs by given coin name
        /// </summary>
        /// <param name="coin">give coin</param>
        /// <returns></returns>
        public IEnumerable<Bean.IPoolSetting> GetPoolSettings(string coin)
        {
            // The coin string as passed in, not the upper-cased key, goes into each setting.
            return GetPoolsByCoinName(coin).Select(x => CreatePoolSetting(x, coin));
        }
        /// <summary>
        /// parse a given pool url to PoolSettings object
        /// </summary>
        /// <param name="serverUrl">pool url</param>
        /// <param name="coin">coin</param>
        /// <returns></returns>
        public static Bean.IPoolSetting CreatePoolSetting(string serverUrl, string coin)
        {
            var hostName = serverUrl.Replace("stratum+", "").Replace("http://", "").Replace("tcp://", "").Split(':')[0].Replace("-o", "").Trim();
            var port = 0;
            try
            {
                // The port is the text after the first ':', e.g. 3333. A URL without a port, or
                // with a non-numeric one, leaves 0.
                port = Convert.ToInt32(serverUrl.Replace("http://", "").Replace("tcp://", "").Split(':')[1].Trim());
            }
            catch (Exception)
            { }
            return new PoolSetting() { HostName = hostName, PortNum = port, Coin = coin };
        }

        public static string GetUniqueTestID()
        {
            Guid tid = Properties.Settings.Default.TestGuid;

            // An empty GUID means none has been made yet. A new one is generated and saved, so
            // later calls return the same ID.
            if (Guid.Empty.Equals(tid))
            {
                Properties.Settings.Default.TestGuid = Guid.NewGuid();
                Properties.Settings.Default.Save();
            }

            return Properties.Settings.Default.TestGuid.ToString();
        }
    }
}

using System.Linq;
using Xunit;

namespace BriteNo.Tests
{
    public class PoolConfigTests
    {
        [Fact]
        public void PoolsComeFromTheConfigByCoin()
        {
            var config = PridaBexConfig.Instance;

            // "btc/bch" gives both coins the same pools, in order, and the blank pool2 is skipped.
            var btc = new[] { "stratum+tcp://127.0.0.1:39333", "stratum+tcp://127.0.0.1:39334" };
            Assert.Equal(btc, config.GetPoolsByCoinName("btc"));
            Assert.Equal(btc, config.GetPoolsByCoinName("BCH"));
            Assert.Empty(config.GetPoolsByCoinName("XMR"));

            var pool = config.GetPoolSettings("BTC").Last();
            Assert.Equal(("127.0.0.1", 39334, "BTC"), (pool.HostName, pool.PortNum, pool.Coin));
            // A URL without a port gives port 0.
            Assert.Equal(0, config.GetPoolSettings("DASH").Single().PortNum);
        }
    }
}

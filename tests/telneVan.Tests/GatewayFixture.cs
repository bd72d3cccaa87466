/*
 * Picks a free loopback port, starts the gateway there, and points every channel's URL and key
 * settings at it, all through process environment variables. Merchant reads the test merchant from
 * the output folder on each call and aims its proxy URL at the same listener. Tests that change a
 * setting must restore it to Url, because the settings are process-wide and last for the whole
 * collection.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json;
using PayGateway;
using telneVan.PayUtils.MobilePayConfig;
using Xunit;

namespace telneVan.Tests
{
    /// <summary>
    /// Starts the gateway stand-in in-process on a free loopback port and points every setting at
    /// it, once, before any test of the collection runs.
    /// </summary>
    public class GatewayFixture : IDisposable
    {
        private readonly HttpListener listener;

        public string Url { get; }

        public GatewayFixture()
        {
            // Port 0 makes the system assign a free port, read back from LocalEndpoint; the probe
            // is then stopped so the listener can bind it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // HttpListener prefixes must end in "/".
            listener = Gateway.Start(Url + "/");
            // All channels share one base URL; the gateway tells them apart by request path.
            foreach (string name in new[] { "KWYPAY_URL", "UNIONPAY_URL", "CCBPAY_URL", "CCBPAY_REFUND_URL", "GZNXPAY_URL", "ICBCPAY_URL", "UPHICOO_URL" })
            {
                Environment.SetEnvironmentVariable(name, Url);
            }
            // Keys come from the gateway so request and reply signatures match what it checks and
            // signs.
            Environment.SetEnvironmentVariable("GZNXPAY_PRIVATE_KEY", Gateway.Key("gznx_private"));
            Environment.SetEnvironmentVariable("ICBCPAY_PRIVATE_KEY", Gateway.Key("icbc_app_private"));
            Environment.SetEnvironmentVariable("ICBCPAY_PUBLIC_KEY", Gateway.Key("icbc_gateway_public"));
        }

        /// <summary>The test merchant of stubs/test-merchant.json, its proxy at the stand-in.</summary>
        public PayMerchant Merchant()
        {
            // Deserialized anew on each call, so a test may change its copy (as UphicooTests does
            // with the key) without affecting others.
            PayMerchant merchant = JsonConvert.DeserializeObject<PayMerchant>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "test-merchant.json")));
            merchant.MobilePayProxyURL = Url + "/MobilePayProxy.asmx";
            return merchant;
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }

    /// <summary>
    /// xUnit builds one GatewayFixture for every class in this collection and does not run them in
    /// parallel with each other.
    /// </summary>
    [CollectionDefinition("Gateway")]
    public class GatewayCollection : ICollectionFixture<GatewayFixture>
    {
    }
}

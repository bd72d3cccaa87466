// Stand-in for the six payment gateways and the merchant's MobilePayProxy web service: one
// HttpListener on a loopback address only, routing each request by its path to the file of the
// gateway it belongs to. Orders and refunds are kept in memory; the test merchant comes from
// stubs/test-merchant.json and the test keys from stubs/keys/ (both copied beside the program).
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace PayGateway
{
    public static class Gateway
    {
        /// <summary>The stand-in's default address.</summary>
        public const string DefaultPrefix = "http://127.0.0.1:18080/";

        /// <summary>The test merchant: MerchantCode, MerchantKey, MerchantPosCode, MerchantShopCode, MerchantAPPID.</summary>
        public static readonly Dictionary<string, string> Merchant =
            JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "test-merchant.json")));

        private static readonly Dictionary<string, Func<string, string>> Routes = new Dictionary<string, Func<string, string>>();
        private static readonly object Sync = new object();
        private static long sequence;

        static Gateway()
        {
            KwyPay.Register(Routes);
            UnionPay.Register(Routes);
            CCBPay.Register(Routes);
            GZNXPay.Register(Routes);
            ICBCPay.Register(Routes);
            Uphicoo.Register(Routes);
        }

        public static void Main(string[] args)
        {
            Start(args.Length > 0 ? args[0] : DefaultPrefix);
            Console.WriteLine("PayGateway stand-in listening on " + (args.Length > 0 ? args[0] : DefaultPrefix));
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Starts listening on prefix (a loopback http address ending in '/').</summary>
        public static HttpListener Start(string prefix)
        {
            if (!new Uri(prefix).IsLoopback) throw new ArgumentException("the stand-in listens on a loopback address only: " + prefix);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context = await listener.GetContextAsync();
                    _ = Task.Run(() => Serve(context));
                }
            });
            return listener;
        }

        private static void Serve(HttpListenerContext context)
        {
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            string path = context.Request.Url.AbsolutePath;
            string reply;
            try
            {
                if (path == Proxy.Path)
                {
                    reply = Proxy.Handle(body);
                }
                else if (Routes.TryGetValue(path, out Func<string, string> handler))
                {
                    lock (Sync) reply = handler(body);
                }
                else
                {
                    context.Response.StatusCode = 404;
                    reply = "not found: " + path;
                }
            }
            catch (Exception e)
            {
                context.Response.StatusCode = 500;
                reply = "bad request: " + e.Message;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            context.Response.ContentType = (reply.StartsWith("<") ? "text/xml" : "application/json") + "; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>A test key from keys/, one line of Base64.</summary>
        public static string Key(string name) => File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "keys", name + ".txt")).Trim();

        /// <summary>A new platform number: prefix, time and a running count.</summary>
        public static string NewNo(string prefix) => prefix + DateTime.Now.ToString("yyyyMMddHHmmss") + Interlocked.Increment(ref sequence).ToString("D6");

        /// <summary>Upper-case hex MD5 of the UTF-8 text.</summary>
        public static string Md5(string text) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text)));

        /// <summary>k=v pairs joined with '&amp;'.</summary>
        public static string Join(IEnumerable<KeyValuePair<string, string>> pairs) => string.Join("&", pairs.Select(p => p.Key + "=" + p.Value));

        public static byte[] RsaSign(string text, string privateKeyName)
        {
            using RSA rsa = RSA.Create();
            rsa.ImportPkcs8PrivateKey(Convert.FromBase64String(Key(privateKeyName)), out _);
            return rsa.SignData(Encoding.UTF8.GetBytes(text), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        }

        public static bool RsaVerify(string text, string signature, string publicKeyName)
        {
            using RSA rsa = RSA.Create();
            rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(Key(publicKeyName)), out _);
            try
            {
                return rsa.VerifyData(Encoding.UTF8.GetBytes(text), Convert.FromBase64String(signature ?? ""), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }

    /// <summary>An order a gateway took, known by the merchant's number and its platform numbers.</summary>
    public class Order
    {
        public string OrderNo, PlatformNo, PayNo, State;
        public decimal Amount;
        public readonly List<Refund> Refunds = new List<Refund>();

        public decimal Left => Amount - Refunds.Sum(r => r.Amount);

        public bool Is(string number) => !string.IsNullOrEmpty(number) && (number == OrderNo || number == PlatformNo || number == PayNo);

        /// <summary>Records a refund, or answers null when amount is beyond what is left unrefunded.</summary>
        public Refund Refund(string refundNo, decimal amount, string prefix)
        {
            if (amount > Left) return null;
            Refund refund = new Refund { RefundNo = refundNo, PlatformRefundNo = Gateway.NewNo(prefix), Amount = amount, Order = this };
            Refunds.Add(refund);
            return refund;
        }
    }

    public class Refund
    {
        public string RefundNo, PlatformRefundNo;
        public decimal Amount;
        public Order Order;
    }

    /// <summary>One gateway's orders.</summary>
    public class OrderBook
    {
        private readonly List<Order> orders = new List<Order>();

        public Order Find(params string[] numbers) => orders.FirstOrDefault(o => numbers.Any(o.Is));

        public Order Add(string orderNo, decimal amount, string prefix)
        {
            Order order = new Order { OrderNo = orderNo, PlatformNo = Gateway.NewNo(prefix), Amount = amount };
            orders.Add(order);
            return order;
        }

        public IEnumerable<Refund> Refunds => orders.SelectMany(o => o.Refunds);

        public Refund FindRefund(string refundNo) => Refunds.FirstOrDefault(r => !string.IsNullOrEmpty(refundNo) && r.RefundNo == refundNo);
    }
}

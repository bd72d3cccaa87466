// Runs the four calls of NorvoRioService for one operator with the test merchant
// (stubs/test-merchant.json) and new order numbers, printing each JSON result:
//   dotnet run --project example -- <operator> [proxy]
// Start the stand-in (dotnet run --project stubs/PayGateway) and load stubs/settings.sh first.
using System;
using System.IO;
using Newtonsoft.Json;
using telneVan;
using telneVan.PayModel;
using telneVan.PayUtils;
using telneVan.PayUtils.MobilePayConfig;

class Program
{
    static void Main(string[] args)
    {
        // without the settings the library would call the real gateways
        foreach (string setting in new[] { "KWYPAY_URL", "UNIONPAY_URL", "CCBPAY_URL", "CCBPAY_REFUND_URL", "GZNXPAY_URL", "ICBCPAY_URL", "UPHICOO_URL" })
        {
            if (Environment.GetEnvironmentVariable(setting) == null)
            {
                Console.Error.WriteLine(setting + " is not set: load the settings first (. stubs/settings.sh)");
                Environment.Exit(1);
            }
        }
        MobilePayOperators payOperator = Enum.Parse<MobilePayOperators>(args[0]);
        bool isProxy = args.Length > 1 && args[1] == "proxy";
        PayMerchant merchant = JsonConvert.DeserializeObject<PayMerchant>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "test-merchant.json")));
        merchant.MobilePayProxyURL = "http://127.0.0.1:18080/MobilePayProxy.asmx";

        string stamp = DateTime.Now.ToString("yyyyMMddHHmmssfff");
        string orderCode = "E" + stamp, refundCode = "R" + stamp, amount = "0.01";

        string pay = Print("ESTScanPay", NorvoRioService.ESTScanPay(payOperator, merchant, "134567890123456789", orderCode, amount, "", isProxy));
        string tradeNo = JsonConvert.DeserializeObject<PayResultModel>(pay).trade_no;
        Print("ObveBexQuery", NorvoRioService.ObveBexQuery(payOperator, merchant, orderCode, tradeNo, amount, "WECHAT", 1, isProxy));
        Print("ObveBexRefund", NorvoRioService.ObveBexRefund(payOperator, merchant, refundCode, tradeNo, amount, isProxy));
        Print("ObveBexRefundQuery", NorvoRioService.ObveBexRefundQuery(payOperator, merchant, refundCode, tradeNo, amount, isProxy));
    }

    static string Print(string call, string result)
    {
        Console.WriteLine(call + ": " + result);
        return result;
    }
}

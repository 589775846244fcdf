// The host's part, in short: creates the plug-in, drives it from one command a line on standard
// input, hands its intents to the terminal stand-in and prints what comes back. See README.md.
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using MelveDex.Core;
using MelveDex.Domain;
using MelveDex.Domain.EFT;
using MelveDex.Domain.ExternalAccessoryManagement;
using MelveDex.Plugin.Nets.SmartPOS;
using SmartPosTerminal;

namespace Example
{
    /// <summary>
    /// Writes the plug-in's log lines to standard error, so they stay apart from the command output
    /// that goes to standard output.
    /// </summary>
    class ConsoleLogService : ILogService
    {
        public void Log(LoggingLevel loggingLevel, string message)
        {
            Console.Error.WriteLine($"[{loggingLevel}] {message}");
        }
    }

    static class Program
    {
        /// <summary>
        /// Created once for the whole run and used by every transaction command.
        /// </summary>
        static readonly PaymentTerminal terminal = new PaymentTerminal();

        static async Task Main()
        {
            var plugin = new EAManagement("example");
            plugin.SetLogService(new ConsoleLogService());
            plugin.ConnectionStatusChanged += status => Console.WriteLine("ConnectionStatusChanged: " + status);

            string line;
            // The loop ends at the end of input, when ReadLine returns null; each non-blank line
            // is echoed with "> " before it runs.
            while ((line = Console.ReadLine()) != null)
            {
                // RemoveEmptyEntries drops doubled spaces, so "purchase  10" gives ["purchase",
                // "10"], and a line of only spaces gives no arguments and is skipped.
                string[] args = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (args.Length == 0)
                    continue;
                Console.WriteLine("> " + line);
                // A failing command is printed and the loop goes on to the next line. An
                // EFTArgumentException also shows its ParamName, as in "EFTException
                // InvalidArgument AMOUNT: message"; any other exception prints as "Error:
                // message".
                try
                {
                    await Run(plugin, args);
                }
                catch (EFTException e)
                {
                    Console.WriteLine($"EFTException {e.ErrorCode}{(e is EFTArgumentException a ? " " + a.ParamName : "")}: {e.Message}");
                }
                catch (Exception e)
                {
                    Console.WriteLine("Error: " + e.Message);
                }
            }
        }

        static async Task Run(EAManagement plugin, string[] args)
        {
            IEFT eft = plugin.GetEFT();
            // args[0] is the command. A command that is missing arguments reads past the end of
            // args, and the IndexOutOfRangeException prints as "Error: ..." in Main; "set" alone
            // is one example.
            switch (args[0])
            {
                case "init": await plugin.InitAsync(); break;
                case "terminate": await plugin.TerminateAsync(); break;
                case "status": Console.WriteLine("ConnectionStatus: " + await plugin.GetConnectionStatusAsync()); break;
                case "features":
                    Console.WriteLine("Features: " + string.Join(", ", await plugin.GetPluginFeaturesAsync()));
                    // Reads each property declared on IPayFeatureFlag from eft by reflection and
                    // names only those that are true. For GetValue to work, eft must implement
                    // IPayFeatureFlag.
                    Console.WriteLine("Flags on: " + string.Join(", ", typeof(IPayFeatureFlag).GetProperties()
                        .Where(p => (bool)p.GetValue(eft)).Select(p => p.Name)));
                    break;
                case "settings":
                    // A setting whose Value is null shows its DefaultValue instead.
                    foreach (Setting s in plugin.GetSettingsService().GetSettings())
                        Console.WriteLine($"{s.Key}: {s.Description} = {s.Value ?? s.DefaultValue}{(s.IsReadOnly ? " (read-only)" : "")}");
                    break;
                case "set":
                    // The key is parsed ignoring case, so "autoprint" gives AutoPrint, and an
                    // unknown key throws. The value is the rest of the line joined with single
                    // spaces.
                    plugin.GetSettingsService().SetValue(Enum.Parse<SettingType>(args[1], true), string.Join(" ", args.Skip(2)));
                    break;
                case "purchase":
                    // Each transaction command builds its request from args[1..4]. It asks the
                    // plug-in for the intent, with "Example" as the application name and a null
                    // schema, and plays that intent through the terminal.
                    Send(eft, TransactionType.Purchase, eft.GetPurchaseInitiationService(Request<PurchaseRequest>(args), "Example", null), args);
                    break;
                case "refund":
                    Send(eft, TransactionType.Refund, eft.GetRefundInitiationService(Request<RefundRequest>(args), "Example", null), args);
                    break;
                case "void":
                    Send(eft, TransactionType.Void, eft.GetVoidInitiationService(Request<VoidRequest>(args), "Example", null), args);
                    break;
                case "last":
                    // This command has no request. It still reads args[5..] as the card holder's
                    // action and the card, so "last" alone gives action None and an empty card.
                    Send(eft, TransactionType.LastTransaction, eft.GetLastTransaction("Example", null), args);
                    break;
                default: Console.WriteLine("Commands: init, status, terminate, features, settings, set KEY VALUE, last, "
                    + "purchase|refund|void TOTAL TAX CURRENCY POS_ID approve|decline|cancel|crash|none [LABEL PAN EXPIRY contactless,onlinepin,offlinepin,signature]");
                    break;
            }
        }

        /// <summary>
        /// TOTAL TAX CURRENCY POS_ID, after the command.
        /// </summary>
        static T Request<T>(string[] args) where T : BaseRequest, new()
        {
            // POS_ID becomes the TransactionId. The amounts parse with the invariant culture, so
            // "12.50" is 12.50 on any machine, while "12,50" reads the comma as a thousands
            // separator and gives 1250.
            var request = new T { TransactionId = args[4] };
            request.AmountBreakdown.TotalAmount = decimal.Parse(args[1], CultureInfo.InvariantCulture);
            request.AmountBreakdown.TaxAmount = decimal.Parse(args[2], CultureInfo.InvariantCulture);
            // Accepts a letter or number code, so "NOK" and "578" both give NOK. An unknown code
            // gives CurrencyCode.Invalid here rather than an exception.
            request.AmountBreakdown.CurrencyCode = CurrencyCodeService.Instance.GetCurrencyCode(args[3]);
            return request;
        }

        /// <summary>
        /// Hands the intent to the terminal, with what the card holder does and the card from
        /// args[5..], and passes its answer to ProcessResponse under the job's request code.
        /// </summary>
        static void Send(IEFT eft, TransactionType type, object intent, string[] args)
        {
            // Returns "" past the end of args, which makes every card holder argument optional.
            string Arg(int i) => i < args.Length ? args[i] : "";
            // A missing action gives None. Otherwise the word is parsed ignoring case, so
            // "Decline" works, and an unknown word throws.
            var action = Arg(5) == "" ? CardholderAction.None : Enum.Parse<CardholderAction>(Arg(5), true);
            var card = new Card { ApplicationLabel = Arg(6), Pan = Arg(7), Expiry = Arg(8) };
            // The flags are matched as substrings, so their order and separator do not matter:
            // "signature,contactless" sets both of them.
            string flags = Arg(9);
            card.Contactless = flags.Contains("contactless");
            card.OnlinePin = flags.Contains("onlinepin");
            card.OfflinePin = flags.Contains("offlinepin");
            card.Signature = flags.Contains("signature");

            var answer = terminal.Handle((Intent)intent, action, card);
            // The request code is the TransactionType number, for example Purchase 1 and
            // LastTransaction 0. The plug-in reads the same code back from the AndroidResponse.
            var androidResponse = new AndroidResponse { RequestCode = (int)type, ResultCode = answer.ResultCode, Intent = answer.Data };
            Console.WriteLine("GetTransactionType: " + eft.GetTransactionType(androidResponse));
            Print(eft.ProcessResponse(androidResponse));
        }

        static void Print(TransactionResponse r)
        {
            Console.WriteLine($"TransactionType: {r.TransactionType}  AuthorizationStatus: {r.AuthorizationStatus}  ResultCode: {r.ResultCode}");
            Console.WriteLine($"Total: {r.AmountBreakdown.TotalAmount}  Tax: {r.AmountBreakdown.TaxAmount}  Currency: {r.AmountBreakdown.CurrencyCode}");
            Console.WriteLine($"EFTTransactionId: {r.Ids.EFTTransactionId}  TransactionId: {r.Ids.TransactionId}  Date: {r.Ids.TransactionDateTime}");
            // CardDetails can be null; the null-conditional operators then print empty fields.
            Console.WriteLine($"Card: {r.CardDetails?.CardIssuer} {r.CardDetails?.CardNumber} {r.CardDetails?.CardExpiryDate}  VerificationMethod: {r.VerificationMethod}");
            Console.WriteLine($"EftMessage: {r.EftMessage}");
            // Both receipts print the same way, and one whose Lines is null shows as "none".
            foreach (var (name, receipt) in new[] { ("CustomerReceipt", r.CustomerReceipt), ("MerchantReceipt", r.MerchantReceipt) })
            {
                Console.WriteLine(receipt.Lines == null ? name + ": none" : $"{name} ({receipt.ReceiptType}):");
                foreach (string receiptLine in receipt.Lines ?? Enumerable.Empty<string>())
                    Console.WriteLine("  | " + receiptLine);
            }
        }
    }
}

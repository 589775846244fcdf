using System;
using System.IO;
using Android.Content;
using MelveDex.Domain.EFT;
using SmartPosTerminal;
using Xunit;

// The plug-in keeps static state and its printer writes to standard output.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MelveDex.Plugin.Nets.SmartPOS.Tests
{
    /// <summary>
    /// Does the host's part: builds requests, hands intents to the terminal and its answer to
    /// ProcessResponse.
    /// </summary>
    static class Host
    {
        internal static readonly Card Visa = new Card { ApplicationLabel = "VISA", Pan = "************1234", Expiry = "12/29", Contactless = true };

        internal static T Request<T>(decimal total, decimal tax = 0M, CurrencyCode currency = CurrencyCode.EUR) where T : BaseRequest, new()
        {
            var request = new T { TransactionId = "POS-1" };
            request.AmountBreakdown.TotalAmount = total;
            request.AmountBreakdown.TaxAmount = tax;
            request.AmountBreakdown.CurrencyCode = currency;
            return request;
        }

        internal static TransactionResponse Answer(IEFT eft, PaymentTerminal terminal, TransactionType type, object intent,
            CardholderAction action = CardholderAction.Approve, Card card = null)
        {
            var answer = terminal.Handle((Intent)intent, action, card ?? Visa);
            return eft.ProcessResponse(new AndroidResponse { RequestCode = (int)type, ResultCode = answer.ResultCode, Intent = answer.Data });
        }

        internal static TransactionResponse Purchase(IEFT eft, PaymentTerminal terminal, CardholderAction action = CardholderAction.Approve, Card card = null)
        {
            return Answer(eft, terminal, TransactionType.Purchase, eft.GetPurchaseInitiationService(Request<PurchaseRequest>(12.34M, 2.00M), "app", null), action, card);
        }

        /// <summary>
        /// What the terminal's printer printed while the action ran.
        /// </summary>
        internal static string Printed(Action action)
        {
            TextWriter original = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(original);
            }
            return printed.ToString();
        }
    }
}

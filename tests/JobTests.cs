using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using EU.Nets.Lab.Smartpos.Sdk.Client;
using MelveDex.Domain;
using MelveDex.Domain.EFT;
using MelveDex.Domain.ExternalAccessoryManagement;
using SmartPosTerminal;
using Xunit;

namespace MelveDex.Plugin.Nets.SmartPOS.Tests
{
    /// <summary>
    /// One test a job, through EAManagement and EFT as a host joins them.
    /// </summary>
    public class JobTests
    {
        class ListLogService : ILogService
        {
            internal readonly List<string> Lines = new List<string>();
            public void Log(LoggingLevel loggingLevel, string message) { lock (Lines) Lines.Add(loggingLevel + " " + message); }
        }

        [Fact]
        public async Task InitConnectsOnceAndTerminateDisconnects()
        {
            var plugin = new EAManagement("lifecycle");
            var raised = new List<ConnectionStatus>();
            plugin.ConnectionStatusChanged += status => raised.Add(status);

            Assert.Equal(ConnectionStatus.NotConnected, await plugin.GetConnectionStatusAsync());
            await plugin.InitAsync();
            await plugin.InitAsync();
            Assert.Equal(ConnectionStatus.Connected, await plugin.GetConnectionStatusAsync());
            await plugin.TerminateAsync();

            Assert.Equal(new[] { ConnectionStatus.Connected, ConnectionStatus.Disconnected }, raised);
            Assert.Equal(ConnectionStatus.Disconnected, await plugin.GetConnectionStatusAsync());
        }

        [Fact]
        public void SettingsHaveTheirDefaultsAndEditsTakeEffectOnTheNextSlip()
        {
            var plugin = new EAManagement("settings");
            ISettingsService settings = plugin.GetSettingsService();
            var terminal = new PaymentTerminal();

            Assert.Equal(new[] { SettingType.PluginDescription, SettingType.ReleaseDate, SettingType.AutoPrint, SettingType.RequireSignature },
                settings.GetSettings().Select(s => s.Key));
            Assert.True(settings.GetValueBool(SettingType.AutoPrint));
            Assert.False(settings.GetValueBool(SettingType.RequireSignature));
            Assert.ThrowsAny<System.Exception>(() => settings.SetValue(SettingType.ReleaseDate, "2030-01-01"));

            IEFT eft = plugin.GetEFT();
            string printed = Host.Printed(() => Host.Purchase(eft, terminal));
            Assert.Contains("Amount: 12.34 EUR", printed);

            settings.SetValue(SettingType.AutoPrint, false);
            Assert.Equal("", Host.Printed(() => Host.Purchase(eft, terminal)));

            settings.SetValue(SettingType.AutoPrint, true);
            var refund = Host.Request<RefundRequest>(5M);
            printed = Host.Printed(() => Host.Answer(eft, terminal, TransactionType.Refund, eft.GetRefundInitiationService(refund, "app", null)));
            Assert.DoesNotContain("Signature", printed);

            settings.SetValue(SettingType.RequireSignature, true);
            printed = Host.Printed(() => Host.Answer(eft, terminal, TransactionType.Refund, eft.GetRefundInitiationService(refund, "app", null)));
            Assert.Contains("Signature", printed.Substring(0, printed.IndexOf("Customer receipt")));
        }

        [Fact]
        public async Task FeaturesAreEft()
        {
            Assert.Equal(new[] { InterfaceTypes.EFT }, await new EAManagement("features").GetPluginFeaturesAsync());
        }

        [Fact]
        public async Task LogServiceReceivesThePluginsLines()
        {
            var plugin = new EAManagement("log");
            var logService = new ListLogService();
            plugin.SetLogService(logService);
            try
            {
                await plugin.InitAsync();
            }
            finally
            {
                plugin.SetLogService(null);
            }
            Assert.Contains("Verbose InitAsync()", logService.Lines);
            Assert.Contains("Information Connection status updated to:Connected", logService.Lines);
        }

        [Fact]
        public void ApprovedPurchaseComesBackAuthorizedWithAmountsIdsCardAndReceipts()
        {
            IEFT eft = new EAManagement("purchase").GetEFT();
            var request = Host.Request<PurchaseRequest>(12.34M, 2.00M);

            var intent = (Intent)eft.GetPurchaseInitiationService(request, "app", null);
            var answer = new PaymentTerminal().Handle(intent, CardholderAction.Approve, Host.Visa);
            var response = eft.ProcessResponse(new AndroidResponse { RequestCode = 1, ResultCode = answer.ResultCode, Intent = answer.Data });

            Assert.Equal(AuthorizationStatus.Authorized, response.AuthorizationStatus);
            Assert.Equal(ResultCode.Ok, response.ResultCode);
            Assert.Equal(TransactionType.Purchase, response.TransactionType);
            Assert.Equal(12.34M, response.AmountBreakdown.TotalAmount);
            Assert.Equal(2.00M, response.AmountBreakdown.TaxAmount);
            Assert.Equal(CurrencyCode.EUR, response.AmountBreakdown.CurrencyCode);
            Assert.Equal("POS-1", response.Ids.TransactionId);
            Assert.Equal(answer.Data.GetExtra(LegacyClient.ExtraUuid).ToString(), response.Ids.EFTTransactionId);
            Assert.Equal("VISA", response.CardDetails.CardIssuer);
            Assert.Equal("************1234", response.CardDetails.CardNumber);
            Assert.Equal("12/29", response.CardDetails.CardExpiryDate);
            Assert.Equal(ReceiptType.Customer, response.CustomerReceipt.ReceiptType);
            Assert.Equal(ReceiptType.Merchant, response.MerchantReceipt.ReceiptType);
            Assert.Contains("Amount: 12.34 EUR", response.CustomerReceipt.Lines);
            Assert.Equal(response.CustomerReceipt.Lines, response.MerchantReceipt.Lines);
        }

        [Fact]
        public void ApprovedRefundComesBackAuthorizedWithCustomerAndMerchantSlips()
        {
            IEFT eft = new EAManagement("refund").GetEFT();
            var intent = eft.GetRefundInitiationService(Host.Request<RefundRequest>(5M, 1M, CurrencyCode.SEK), "app", null);
            var response = Host.Answer(eft, new PaymentTerminal(), TransactionType.Refund, intent);

            Assert.Equal(AuthorizationStatus.Authorized, response.AuthorizationStatus);
            Assert.Equal(ResultCode.Ok, response.ResultCode);
            Assert.Equal(TransactionType.Refund, response.TransactionType);
            Assert.Equal(5M, response.AmountBreakdown.TotalAmount);
            Assert.Equal(0M, response.AmountBreakdown.TaxAmount);
            Assert.Equal(CurrencyCode.SEK, response.AmountBreakdown.CurrencyCode);
            Assert.Equal("POS-1", response.Ids.TransactionId);
            Assert.Contains("Customer receipt", response.CustomerReceipt.Lines);
            Assert.Contains("Merchant receipt", response.MerchantReceipt.Lines);
            Assert.Equal(ReceiptType.Merchant, response.MerchantReceipt.ReceiptType);
        }

        [Fact]
        public void VoidIsSentAsARefundIntentAndProcessedAsARefund()
        {
            IEFT eft = new EAManagement("void").GetEFT();
            var intent = (Intent)eft.GetVoidInitiationService(Host.Request<VoidRequest>(12.34M, 2M), "app", null);
            Assert.Equal(LegacyClient.ActionRefund, intent.Action);

            var response = Host.Answer(eft, new PaymentTerminal(), TransactionType.Void, intent);

            Assert.Equal(TransactionType.Refund, response.TransactionType);
            Assert.Equal(AuthorizationStatus.Authorized, response.AuthorizationStatus);
            Assert.Equal(12.34M, response.AmountBreakdown.TotalAmount);
            Assert.Contains("Merchant receipt", response.MerchantReceipt.Lines);
        }

        [Fact]
        public void LastTransactionComesBackAsACopyAndPrintsTheCopy()
        {
            IEFT eft = new EAManagement("last").GetEFT();
            var terminal = new PaymentTerminal();
            var purchase = Host.Purchase(eft, terminal);

            TransactionResponse last = null;
            string printed = Host.Printed(() => last = Host.Answer(eft, terminal, TransactionType.LastTransaction, eft.GetLastTransaction("app", null)));

            Assert.Equal(purchase.Ids.EFTTransactionId, last.Ids.EFTTransactionId);
            Assert.Equal("POS-1", last.Ids.TransactionId);
            Assert.Equal(AuthorizationStatus.Authorized, last.AuthorizationStatus);
            Assert.Equal(12.34M, last.AmountBreakdown.TotalAmount);
            Assert.Equal("*** COPY ***", last.CustomerReceipt.Lines[0]);
            Assert.Equal("*** COPY ***", last.MerchantReceipt.Lines[0]);
            Assert.StartsWith("*** COPY ***", printed);
        }

        [Fact]
        public void TransactionTypeIsTheRequestCode()
        {
            IEFT eft = new EAManagement("type").GetEFT();
            Assert.Equal(TransactionType.LastTransaction, eft.GetTransactionType(new AndroidResponse { RequestCode = 0 }));
            Assert.Equal(TransactionType.Void, eft.GetTransactionType(new AndroidResponse { RequestCode = 3 }));
        }
    }
}

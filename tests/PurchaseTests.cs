using Android.Content;
using MelveDex.Domain.EFT;
using SmartPosTerminal;
using Xunit;

namespace MelveDex.Plugin.Nets.SmartPOS.Tests
{
    public class PurchaseTests
    {
        [Fact]
        public void ApprovedPurchaseComesBackAuthorizedWithAmountsIdsCardAndReceipts()
        {
            IEFT eft = new EAManagement("test").GetEFT();
            var request = new PurchaseRequest { TransactionId = "POS-1" };
            request.AmountBreakdown.TotalAmount = 12.34M;
            request.AmountBreakdown.TaxAmount = 2.00M;
            request.AmountBreakdown.CurrencyCode = CurrencyCode.EUR;
            var card = new Card { ApplicationLabel = "VISA", Pan = "************1234", Expiry = "12/29", Contactless = true };

            var intent = (Intent)eft.GetPurchaseInitiationService(request, "app", "schema");
            var answer = new PaymentTerminal().Handle(intent, CardholderAction.Approve, card);
            var response = eft.ProcessResponse(new AndroidResponse { RequestCode = 1, ResultCode = answer.ResultCode, Intent = answer.Data });

            Assert.Equal(AuthorizationStatus.Authorized, response.AuthorizationStatus);
            Assert.Equal(ResultCode.Ok, response.ResultCode);
            Assert.Equal(12.34M, response.AmountBreakdown.TotalAmount);
            Assert.Equal(2.00M, response.AmountBreakdown.TaxAmount);
            Assert.Equal(CurrencyCode.EUR, response.AmountBreakdown.CurrencyCode);
            Assert.Equal("POS-1", response.Ids.TransactionId);
            Assert.Equal(answer.Data.GetExtra("uuid").ToString(), response.Ids.EFTTransactionId);
            Assert.Equal("VISA", response.CardDetails.CardIssuer);
            Assert.Equal("************1234", response.CardDetails.CardNumber);
            Assert.Equal("12/29", response.CardDetails.CardExpiryDate);
            Assert.Equal(ReceiptType.Customer, response.CustomerReceipt.ReceiptType);
            Assert.Equal(ReceiptType.Merchant, response.MerchantReceipt.ReceiptType);
            Assert.Contains("Amount: 12.34 EUR", response.CustomerReceipt.Lines);
            Assert.Equal(response.CustomerReceipt.Lines, response.MerchantReceipt.Lines);
        }
    }
}

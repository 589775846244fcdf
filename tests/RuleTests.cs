using MelveDex.Domain.EFT;
using SmartPosTerminal;
using Xunit;

namespace MelveDex.Plugin.Nets.SmartPOS.Tests
{
    /// <summary>
    /// The rules, branches and error paths that the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        private readonly IEFT eft = new EAManagement("rules").GetEFT();
        private readonly PaymentTerminal terminal = new PaymentTerminal();

        [Fact]
        public void ZeroTotalAndInvalidCurrencyAreRejectedBeforeAnyIntent()
        {
            var zero = Assert.Throws<EFTArgumentException>(() => eft.GetPurchaseInitiationService(Host.Request<PurchaseRequest>(0M), "app", null));
            Assert.Equal(EFTException.EFTErrorCode.InvalidArgument, zero.ErrorCode);
            Assert.Equal(ParamName.AMOUNT, zero.ParamName);

            var currency = Assert.Throws<EFTArgumentException>(() => eft.GetRefundInitiationService(Host.Request<RefundRequest>(1M, 0M, CurrencyCode.Invalid), "app", null));
            Assert.Equal(EFTException.EFTErrorCode.InvalidArgument, currency.ErrorCode);
            Assert.Equal(ParamName.CURRENCY, currency.ParamName);
        }

        [Fact]
        public void UnknownRequestCodeFailsAsUnpackingError()
        {
            var e = Assert.Throws<EFTException>(() => eft.ProcessResponse(new AndroidResponse { RequestCode = 7 }));
            Assert.Equal(EFTException.EFTErrorCode.UnpackingError, e.ErrorCode);
        }

        [Theory]
        [InlineData(CardholderAction.Decline, AuthorizationStatus.Declined, ResultCode.Ok, "Declined on the terminal", true)]
        [InlineData(CardholderAction.Cancel, AuthorizationStatus.Cancelled, ResultCode.Ok, "Cancelled on the terminal", true)]
        [InlineData(CardholderAction.Crash, AuthorizationStatus.Unknown, ResultCode.End, "Terminal application stopped during the sale", false)]
        [InlineData(CardholderAction.None, AuthorizationStatus.Unknown, ResultCode.End, null, false)]
        public void TerminalOutcomesGiveTheirStatusResultCodeMessageAndReceipts(
            CardholderAction action, AuthorizationStatus status, ResultCode resultCode, string eftMessage, bool hasReceipts)
        {
            var response = Host.Purchase(eft, terminal, action);

            Assert.Equal(status, response.AuthorizationStatus);
            Assert.Equal(resultCode, response.ResultCode);
            Assert.Equal(eftMessage, response.EftMessage);
            Assert.Equal(hasReceipts, response.CustomerReceipt.Lines != null);
            Assert.Equal(hasReceipts, response.MerchantReceipt.Lines != null);
            Assert.Equal("POS-1", response.Ids.TransactionId);
        }

        [Theory]
        [InlineData(true, true, false, true, EFTVerificationMethod.OnlinePIN_And_Signature)]
        [InlineData(true, true, true, false, EFTVerificationMethod.OnlinePIN)]
        [InlineData(false, false, true, true, EFTVerificationMethod.OfflinePIN_And_Signature)]
        [InlineData(true, false, true, false, EFTVerificationMethod.OfflinePIN)]
        [InlineData(true, false, false, true, EFTVerificationMethod.Signature)]
        [InlineData(true, false, false, false, EFTVerificationMethod.Passed)]
        [InlineData(false, false, false, false, EFTVerificationMethod.None)]
        public void VerificationMethodComesFromTheRawFlags(bool contactless, bool onlinePin, bool offlinePin, bool signature, EFTVerificationMethod method)
        {
            var card = new Card { Contactless = contactless, OnlinePin = onlinePin, OfflinePin = offlinePin, Signature = signature };
            Assert.Equal(method, Host.Purchase(eft, terminal, CardholderAction.Approve, card).VerificationMethod);
        }

        [Fact]
        public void AmountsAreTruncatedToMinorUnitsAndComeBackAsDecimals()
        {
            var intent = eft.GetPurchaseInitiationService(Host.Request<PurchaseRequest>(19.999M, 0.505M), "app", null);
            var response = Host.Answer(eft, terminal, TransactionType.Purchase, intent);

            Assert.Equal(19.99M, response.AmountBreakdown.TotalAmount);
            Assert.Equal(0.50M, response.AmountBreakdown.TaxAmount);
        }

        [Fact]
        public void LastTransactionWhenTheTerminalHasNoneIsEmpty()
        {
            var response = Host.Answer(eft, terminal, TransactionType.LastTransaction, eft.GetLastTransaction("app", null));

            Assert.Null(response.Ids.EFTTransactionId);
            Assert.Equal(AuthorizationStatus.Unknown, response.AuthorizationStatus);
            Assert.Null(response.CustomerReceipt.Lines);
        }
    }
}

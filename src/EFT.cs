/*
 * Connects the host's EFT interface to a payment SDK that works through Android intents. Each
 * Get...InitiationService method checks its request, builds an SDK payload through RequestHandler,
 * stores it in originalTransactionData and returns an intent from LegacyClient. When the activity
 * result arrives, ProcessResponse picks an extraction routine by request code and passes the
 * stored payload back in. It then builds a TransactionResponse through ResponseHandler and may
 * print a receipt. Voids are sent as refunds, and every failure is logged and rethrown through
 * HandledException.
 */
using System;
using Android.Content;
using MelveDex.Domain;
using MelveDex.Domain.EFT;
using MelveDex.Domain.ExternalAccessoryManagement;

using EU.Nets.Lab.Smartpos.Sdk.Client;
using EU.Nets.Lab.Smartpos.Sdk.Payload;

namespace MelveDex.Plugin.Nets.SmartPOS
{
    public class EFT : IEFT, IPayFeatureFlag, IPIS
    {
        /// <summary>
        /// Provides the app context, the signature flag, the settings service and receipt printing.
        /// </summary>
        private EAManagement eam;

        // The sdk does not include the original transaction data when returning the response.
        // Normally, we would get the transaction data here: PaymentResult.TransactionData/RefundResult.TransactionData,
        // but this is not available here. Therefore, store them when a purchase/refund request is performed,
        // and manually retrieve transaction data in receiptPayload when requested.
        private ITransactionPayload originalTransactionData;
        /// <summary>
        /// Set only after a payment or refund result has been extracted; the void path reads it
        /// just to log it.
        /// </summary>
        private IResultPayload lastResultPayload;

        /// <summary>
        /// Read from the AutoPrint setting on every access, so a changed setting applies to the
        /// next response processed.
        /// </summary>
        private bool printReceipt
        {
            get
            {
                return eam.GetSettingsService().GetValueBool(SettingType.AutoPrint);
            }
        }

        /// <summary>
        /// These are fixed capability answers for the host, and some must match the code below:
        /// IsVoidHandledAsRefund is true because GetVoidInitiationService builds a refund, and
        /// IsStandaloneRefund is true while IsReferencedRefund is false.
        /// </summary>
        public bool IsCashbackFromPOS { get { return false; } }
        public bool IsCashbackOnTerminal { get { return false; } }
        public bool IsTipFromPOS { get { return false; } }
        public bool IsTipOnTerminal { get { return false; } }
        public bool IsSurchargeFromPOS { get { return false; } }
        public bool IsTaxFromPOS { get { return true; } }
        public bool IsManualEntryFromPOS { get { return false; } }
        public bool IsMOTOFromPOS { get { return false; } }
        public bool IsTokenInResponse { get { return false; } }
        public bool IsTokenEFT { get { return false; } }
        public bool IsReferencedRefund { get { return false; } }
        public bool IsStandaloneRefund { get { return true; } }
        public bool IsVoidAny { get { return false; } }
        public bool IsProductLevelBlocking { get { return false; } }
        public bool IsVoucher { get { return false; } }
        public bool IsReceiptInResponse { get { return true; } }
        public bool IsVoidHandledAsRefund { get { return true; } }
        public bool IsForceFlagPossible { get { return false; } }

        /// <summary>
        /// ResponseHandler is configured through static setters here, so an EFT must be constructed
        /// before any response is processed.
        /// </summary>
        public EFT(EAManagement eam)
        {
            this.eam = eam;
            ResponseHandler.SetAppContext(eam.AppContext);
            ResponseHandler.SetSignatureRequired(eam.SignatureRequired);
        }

        public object GetLastTransaction(string applicationName, string schema)
        {
            try
            {
                PluginLogger.Log(LoggingLevel.Verbose, $"GetLastTransactionAsync()");

                // ProcessResponse handles the status result under request code 0, and that path
                // needs no stored payload.
                return LegacyClient.StatusIntent(RequestHandler.ConstructGetLastTransactionRequest());
            }
            catch (Exception e)
            {
                // HandledException only logs and returns an exception; the throw happens here, so
                // an EngineException propagates unchanged and anything else is wrapped.
                throw HandledException(e, $"GetLastTransactionAsync()");
            }
        }

        public object GetPurchaseInitiationService(PurchaseRequest request, string applicationName, string schema)
        {
            try
            {
                PluginLogger.Log(LoggingLevel.Verbose, $"GetPurchaseInitiationService()");
                PluginLogger.Log(LoggingLevel.Debug, request.ToString());

                // Validation runs first, so an invalid request throws before
                // originalTransactionData is overwritten.
                DataValidation.ValidateRequest(request);
                var paymentData = RequestHandler.ConstructPurchaseRequest(request);
                // The response does not carry this data, so it is stored for
                // TryGetOriginalPaymentData to hand back when request code 1 returns.
                originalTransactionData = paymentData;

                PluginLogger.Log(LoggingLevel.Debug, $"PaymentData: " + paymentData.ToString());

                return LegacyClient.PaymentIntent(paymentData);
            }
            catch (Exception e)
            {
                throw HandledException(e, $"GetPurchaseInitiationService()");
            }
        }

        public object GetRefundInitiationService(RefundRequest request, string applicationName, string schema)
        {
            try
            {
                PluginLogger.Log(LoggingLevel.Verbose, $"GetRefundInitiationService()");
                PluginLogger.Log(LoggingLevel.Debug, request.ToString());

                DataValidation.ValidateRequest(request);
                var refundData = RequestHandler.ConstructRefundRequest(request);
                // Replaces any stored purchase data, and request codes 2 and 3 read it back as
                // RefundData.
                originalTransactionData = refundData;

                PluginLogger.Log(LoggingLevel.Debug, $"RefundData: " + refundData.ToString());

                return LegacyClient.RefundIntent(refundData);
            }
            catch (Exception e)
            {
                throw HandledException(e, $"GetRefundInitiationService()");
            }
        }

        public object GetVoidInitiationService(VoidRequest request, string applicationName, string schema)
        {
            try
            {
                PluginLogger.Log(LoggingLevel.Verbose, $"GetVoidInitiationService()");
                PluginLogger.Log(LoggingLevel.Debug, request.ToString());

                DataValidation.ValidateRequest(request);
                PluginLogger.Log(LoggingLevel.Debug, $"LastResultPayload: " + lastResultPayload?.ToString());

                PluginLogger.Log(LoggingLevel.Debug, $"Void not supported, performing refund instead.");
                // The VoidRequest is turned into refund data, so the result comes back through the
                // refund branch of ProcessResponse instead of a void branch.
                var refundData = RequestHandler.ConstructRefundRequest(request);
                originalTransactionData = refundData;

                PluginLogger.Log(LoggingLevel.Debug, $"RefundData: " + refundData.ToString());

                return LegacyClient.RefundIntent(refundData);
            }
            catch (Exception e)
            {
                throw HandledException(e, $"GetVoidInitiationService()");
            }
        }

        public TransactionType GetTransactionType(AndroidResponse androidResponse)
        {
            // Parses the request code's decimal string into TransactionType. Enum.TryParse accepts
            // numeric strings, so code 1 becomes the member whose value is 1, and a number with no
            // named member still parses. Only text that fails to parse gives Undefined.
            if (System.Enum.TryParse(androidResponse.RequestCode.ToString(), out TransactionType transactionType))
            {
                return transactionType;
            }
            return TransactionType.Undefined;
        }

        public TransactionResponse ProcessResponse(AndroidResponse response)
        {
            try
            {
                PluginLogger.Log(LoggingLevel.Verbose, $"ProcessResponse()");
                PluginLogger.Log(LoggingLevel.Debug, response.ToString());

                var intent = (Intent)response.Intent;
                var transactionResponse = new TransactionResponse();

                // Request code 0 means status, 1 means payment, and 2 or 3 means refund. Any other
                // code throws inside this try, so it also passes through HandledException.
                switch (response.RequestCode)
                {
                    case 0:
                        var transactionPayload = LegacyClient.ExtractStatusResult(intent, response.ResultCode);
                        PluginLogger.Log(LoggingLevel.Debug, $"ITransactionPayload: " + transactionPayload?.ToString());

                        // When extraction gives null, the blank TransactionResponse created above
                        // is returned.
                        if (transactionPayload != null)
                        {
                            transactionResponse = ResponseHandler.ConstructLastTransactionResponse(transactionPayload);
                        }
                        // A status result can be a payment or a refund, so the type is checked
                        // before printing. Status receipts pass true, while fresh payment and
                        // refund receipts pass false.
                        if (printReceipt)
                        {
                            var lastPaymentResult = transactionPayload as PaymentResult;
                            if (lastPaymentResult != null)
                            {
                                eam.PrintReceipt(lastPaymentResult, true);
                            }
                            else
                            {
                                var lastRefundResult = transactionPayload as RefundResult;
                                if (lastRefundResult != null)
                                {
                                    eam.PrintReceipt(lastRefundResult, true);
                                }
                            }
                        }
                        break;

                    case 1:
                        // The stored payload is passed as PaymentData; it is null if the last
                        // request was a refund or nothing was stored.
                        var paymentResult = LegacyClient.ExtractPaymentResult(intent, response.ResultCode, TryGetOriginalPaymentData());
                        PluginLogger.Log(LoggingLevel.Debug, $"PaymentResult: " + paymentResult?.ToString());

                        if (paymentResult != null)
                        {
                            transactionResponse = ResponseHandler.ConstructPurchaseResponse(paymentResult, false);
                            lastResultPayload = paymentResult;
                        }
                        if (printReceipt)
                        {
                            eam.PrintReceipt(paymentResult, false);
                        }
                        break;

                    case 2:
                    case 3:
                        // Codes 2 and 3 share this branch, which covers refunds and voids sent as
                        // refunds.
                        var refundResult = LegacyClient.ExtractRefundResult(intent, response.ResultCode, TryGetOriginalRefundData());
                        PluginLogger.Log(LoggingLevel.Debug, $"RefundResult: " + refundResult?.ToString());

                        if (refundResult != null)
                        {
                            transactionResponse = ResponseHandler.ConstructRefundResponse(refundResult, false);
                            lastResultPayload = refundResult;
                        }
                        if (printReceipt)
                        {
                            eam.PrintReceipt(refundResult, false);
                        }
                        break;

                    default:
                        throw new EFTException(EFTException.EFTErrorCode.UnpackingError, "Could not parse response.");
                }

                PluginLogger.Log(LoggingLevel.Debug, transactionResponse.ToString());
                return transactionResponse;
            }
            catch (Exception e)
            {
                throw HandledException(e, $"ProcessResponse()");
            }
        }

        /// <summary>
        /// The as cast gives null instead of throwing when the stored payload has the other type or
        /// is unset.
        /// </summary>
        private PaymentData TryGetOriginalPaymentData()
        {
            return originalTransactionData as PaymentData;
        }

        private RefundData TryGetOriginalRefundData()
        {
            return originalTransactionData as RefundData;
        }

        /// <summary>
        /// For an EngineException, both its message and any inner message are logged and it is
        /// returned as is. Any other exception gets one log line and is wrapped in an EFTException
        /// that names the calling method and keeps the original as its inner exception.
        /// </summary>
        private Exception HandledException(Exception e, string logString)
        {
            var engineException = e as EngineException;
            if (engineException != null)
            {
                PluginLogger.Log(LoggingLevel.Error, $"{logString} Error: {engineException.Message}");
                PluginLogger.Log(LoggingLevel.Error, $"{logString} InnerException: {engineException.InnerException?.Message}");
                return engineException;
            }

            PluginLogger.Log(LoggingLevel.Error, $"{logString} Error: {e.Message}");
            return new EFTException($"Exception in {logString}", e);
        }
    }
}

using MelveDex.Domain.EFT;

using System.Collections.Generic;

namespace MelveDex.Plugin.Nets.SmartPOS
{
    /// <summary>
    /// processor for Validating Data
    /// </summary>
    internal static class DataValidation
    {
        /// <summary>
        /// validates the incoming request for amount values and currency type
        /// </summary>
        /// <param name="request">the request</param>
        internal static void ValidateRequest(BaseRequest request)
        {
            // TotalAmount must be strictly positive, so zero and negative totals are rejected
            // before any SDK object is built.
            if (request.AmountBreakdown.TotalAmount <= 0.0M || request.AmountBreakdown.TotalAmount > decimal.MaxValue)
                throw new EFTArgumentException(EFTException.EFTErrorCode.InvalidArgument, ParamName.AMOUNT, "Invalid TotalAmount");
            if (request.AmountBreakdown.TaxAmount > decimal.MaxValue)
                throw new EFTArgumentException(EFTException.EFTErrorCode.InvalidArgument, ParamName.TAX, "Invalid TaxAmount");
            if (request.AmountBreakdown.CurrencyCode == CurrencyCode.Invalid)
                throw new EFTArgumentException(EFTException.EFTErrorCode.InvalidArgument, ParamName.CURRENCY, "Invalid Currency");
        }
    }

    /// <summary>
    /// processor for Handling requests
    /// </summary>
    internal static class RequestHandler
    {
        /// <summary>
        /// prepares the TransactionStatusRequest object for fetching the last transaction
        /// </summary>
        /// <returns>the TransactionStatusRequest object of SDK</returns>
        internal static EU.Nets.Lab.Smartpos.Sdk.Payload.TransactionStatusRequest ConstructGetLastTransactionRequest()
        {
            EU.Nets.Lab.Smartpos.Sdk.Payload.TransactionStatusRequest.Builder transactionStatusRequestBuilder
                = new EU.Nets.Lab.Smartpos.Sdk.Payload.TransactionStatusRequest.Builder();

            // Requests the result of the most recent transaction of either kind.
            // ConstructLastTransactionResponse accepts both PaymentResult and RefundResult.
            EU.Nets.Lab.Smartpos.Sdk.Payload.TransactionStatusRequest statusRequest = transactionStatusRequestBuilder.InvokeType(EU.Nets.Lab.Smartpos.Sdk.Payload.TransactionStatusRequest.TransactionStatusRequestType.Both)
                .InvokeInfo(EU.Nets.Lab.Smartpos.Sdk.Payload.TransactionStatusRequest.TransactionStatusRequestInfo.Result)
                .Build();

            return statusRequest;
        }

        /// <summary>
        /// prepares the PaymentData object from the request object
        /// </summary>
        /// <param name="request">the purchase request</param>
        /// <returns>the PaymentData object of SDK</returns>
        internal static EU.Nets.Lab.Smartpos.Sdk.Payload.PaymentData ConstructPurchaseRequest(PurchaseRequest request)
        {
            // The total and the VAT are converted separately, so each is truncated to whole minor
            // units on its own.
            long amount = RequestHandler.FormatRequestAmount(request.AmountBreakdown.TotalAmount);
            long vat = RequestHandler.FormatRequestAmount(request.AmountBreakdown.TaxAmount);

            // The POS transaction id travels in aux under "LSTransactionID". The response handlers
            // read the same key back to fill Ids.TransactionId, so both sides must use the same
            // key.
            Dictionary<string, EU.Nets.Lab.Smartpos.Sdk.Payload.AuxValue> auxData = RequestHandler.CreateAuxDict(AuxKeys.LSTransactionID, request.TransactionId);

            EU.Nets.Lab.Smartpos.Sdk.Payload.PaymentData.Builder builder = new EU.Nets.Lab.Smartpos.Sdk.Payload.PaymentData.Builder();
            // A fresh random UUID is made on every call, so sending the same request again creates
            // a separate terminal transaction.
            EU.Nets.Lab.Smartpos.Sdk.Payload.PaymentData paymentData = builder.InvokeUuid(Java.Util.UUID.RandomUUID()) // UUID
        .InvokeAmount(amount) // miminal volue required
        .InvokeVat(vat) // miminal volue required
        .InvokeCurrency(request.AmountBreakdown.CurrencyCode.ToString()) // currency required
        .InvokeAux(auxData) // custom data
        .Build();

            return paymentData;
        }
        /// <summary>
        /// prepares the RefundData object from the request object
        /// </summary>
        /// <param name="request">the refund request</param>
        /// <returns>the RefundData object of SDK</returns>
        internal static EU.Nets.Lab.Smartpos.Sdk.Payload.RefundData ConstructRefundRequest(RefundRequest request)
        {
            long amount = RequestHandler.FormatRequestAmount(request.AmountBreakdown.TotalAmount);

            Dictionary<string, EU.Nets.Lab.Smartpos.Sdk.Payload.AuxValue> auxData = RequestHandler.CreateAuxDict(AuxKeys.LSTransactionID, request.TransactionId);

            // refund uses a custom data object
            EU.Nets.Lab.Smartpos.Sdk.Payload.RefundData.Builder builder = new EU.Nets.Lab.Smartpos.Sdk.Payload.RefundData.Builder();
            // Refunds carry only a total and no VAT, and are always sent with the Card method.
            EU.Nets.Lab.Smartpos.Sdk.Payload.RefundData refundData = builder.InvokeUuid(Java.Util.UUID.RandomUUID()) // UUID required
        .InvokeTotalAmount(amount) // amount required
        .InvokeCurrency(request.AmountBreakdown.CurrencyCode.ToString()) // currency required
        .InvokeAux(auxData) // custom data
        .InvokeMethod(EU.Nets.Lab.Smartpos.Sdk.Payload.TargetMethod.Card) // method required
        .Build();

            return refundData;
        }

        /// <summary>
        /// prepares the RefundData object from the void request object
        /// </summary>
        /// <param name="request">the void request</param>
        /// <returns>the RefundData object of SDK</returns>
        internal static EU.Nets.Lab.Smartpos.Sdk.Payload.RefundData ConstructRefundRequest(VoidRequest request)
        {
            long amount = RequestHandler.FormatRequestAmount(request.AmountBreakdown.TotalAmount);

            Dictionary<string, EU.Nets.Lab.Smartpos.Sdk.Payload.AuxValue> auxData = RequestHandler.CreateAuxDict(AuxKeys.LSTransactionID, request.TransactionId);

            // refund uses a custom data object
            EU.Nets.Lab.Smartpos.Sdk.Payload.RefundData.Builder builder = new EU.Nets.Lab.Smartpos.Sdk.Payload.RefundData.Builder();
            // A void is sent as exactly the same card refund as a RefundRequest; only the input
            // type differs.
            EU.Nets.Lab.Smartpos.Sdk.Payload.RefundData refundData = builder.InvokeUuid(Java.Util.UUID.RandomUUID()) // UUID required
        .InvokeTotalAmount(amount) // amount required
        .InvokeCurrency(request.AmountBreakdown.CurrencyCode.ToString()) // currency required
        .InvokeAux(auxData) // custom data
        .InvokeMethod(EU.Nets.Lab.Smartpos.Sdk.Payload.TargetMethod.Card) // method required
        .Build();

            return refundData;
        }
        #region Private Methods
        /// <summary>
        /// creates the custom data dictionary holding a single string value
        /// </summary>
        /// <param name="key">the key of the value</param>
        /// <param name="value">the string value</param>
        /// <returns>the custom data dictionary</returns>
        private static Dictionary<string, EU.Nets.Lab.Smartpos.Sdk.Payload.AuxValue> CreateAuxDict(string key, string value)
        {
            Dictionary<string, EU.Nets.Lab.Smartpos.Sdk.Payload.AuxValue> auxData = new Dictionary<string, EU.Nets.Lab.Smartpos.Sdk.Payload.AuxValue>();
            // Dictionary.Add throws on a duplicate key, but the dictionary is new and holds this
            // single entry.
            auxData.Add(key, new EU.Nets.Lab.Smartpos.Sdk.Payload.AuxString(value));

            return auxData;
        }
        /// <summary>
        /// converts the decimal amount into the minor-unit long value that sdk follows
        /// </summary>
        /// <param name="amount">the amount request</param>
        /// <returns>the amount in requested format</returns>
        private static long FormatRequestAmount(decimal amount)
        {
            // The amount is scaled to minor units and truncated toward zero: 12.34 gives 1234,
            // 12.345 gives 1234, and -0.5 gives -50. A result outside the long range throws
            // OverflowException.
            return (long)(amount * 100);
        }
        #endregion
    }

    /// <summary>
    /// processor for Handling responses
    /// </summary>
    internal static class ResponseHandler
    {
        /// <summary>
        /// These statics are shared by every caller of ResponseHandler. Whatever was set last is
        /// used by SetReceipt, so set them before building any response.
        /// </summary>
        private static Android.Content.Context appContext = null;
        private static bool isSignatureRequired;
        /// <summary>
        /// sets the App context
        /// </summary>
        /// <param name="context">the app context</param>
        internal static void SetAppContext(Android.Content.Context context)
        {
            appContext = context;
        }
        /// <summary>
        /// sets the flag of SignatureRequired
        /// </summary>
        /// <param name="signatureRequired">the flag</param>
        internal static void SetSignatureRequired(bool signatureRequired)
        {
            isSignatureRequired = signatureRequired;
        }
        /// <summary>
        /// Create TransactionResponse after success or failure result
        /// </summary>
        /// <param name="result">the results payload</param>
        /// <param name="isCopy">whether return receipts as a copy of the original or otherwise</param>
        /// <returns>the TransactionResponse</returns>
        internal static TransactionResponse ConstructPurchaseResponse(
            EU.Nets.Lab.Smartpos.Sdk.Payload.PaymentResult result, bool isCopy = false)
        {
            TransactionResponse response = null;
            try
            {
                PluginLogger.Log(MelveDex.Domain.LoggingLevel.Verbose, "ConstructPurchaseResponse()");

                response = new TransactionResponse();

                response.AmountBreakdown.TotalAmount = ResponseHandler.FormatResponseAmount(result.Data.Amount);
                response.AmountBreakdown.TaxAmount = ResponseHandler.FormatResponseAmount(result.Data.Vat);
                response.AmountBreakdown.CurrencyCode = MelveDex.Core.CurrencyCodeService.Instance.GetCurrencyCode(result.Data.Currency);

                // The terminal's UUID goes into EFTTransactionId, while TransactionId comes back
                // from the aux data sent with the request.
                response.Ids.EFTTransactionId = result.Uuid.ToString(); // this is the ID of the payment in Paymentterminal (not the ID received at tapping)
                response.Ids.TransactionId = ResponseHandler.GetStringByKey(result.Data.Aux, AuxKeys.LSTransactionID);
                response.Ids.TransactionDateTime = ResponseHandler.GetDateTime(result.EpochTimestamp);

                response.AuthorizationStatus = ResponseHandler.GetAuthorizationStatus(result.Status, result.Method);
                response.ResultCode = ResponseHandler.GetResultCode(result.Status, result.Method);

                // NoResult skips receipts and details. A Crash method still gets them, which lets
                // SetDetailsAndReceipts pick up "cause" for the End result code.
                if (result.Status != EU.Nets.Lab.Smartpos.Sdk.Payload.PaymentStatus.NoResult)
                    ResponseHandler.SetDetailsAndReceipts(ref response, result, isCopy);
            }
            catch (System.Exception ex)
            {
                PluginLogger.Log(MelveDex.Domain.LoggingLevel.Error, "Error while processing Purchase Response: " + ex.Message);
                // Any failure, including a null payload field, reaches the caller as a Fail
                // EFTException. The original message is only logged.
                throw new EFTException(EFTException.EFTErrorCode.Fail, "Failed to process purchase");
            }

            return response;
        }

        /// <summary>
        /// Create TransactionResponse after success or failure result
        /// </summary>
        /// <param name="result">the results payload</param>
        /// <param name="isCopy">whether return receipts as a copy of the original or otherwise</param>
        /// <returns>the TransactionResponse</returns>
        internal static TransactionResponse ConstructRefundResponse(
            EU.Nets.Lab.Smartpos.Sdk.Payload.RefundResult result, bool isCopy = false)
        {
            TransactionResponse response = null;
            try
            {
                PluginLogger.Log(MelveDex.Domain.LoggingLevel.Verbose, "ConstructRefundResponse()");

                response = new TransactionResponse();

                response.AmountBreakdown.TotalAmount = ResponseHandler.FormatResponseAmount(result.Data.TotalAmount);
                response.AmountBreakdown.CurrencyCode = MelveDex.Core.CurrencyCodeService.Instance.GetCurrencyCode(result.Data.Currency);

                response.Ids.EFTTransactionId = result.Uuid.ToString(); // this is the ID of the payment in Paymentterminal (not the ID received at tapping)
                response.Ids.TransactionId = ResponseHandler.GetStringByKey(result.Data.Aux, AuxKeys.LSTransactionID);
                response.Ids.TransactionDateTime = ResponseHandler.GetDateTime(result.EpochTimestamp);

                response.AuthorizationStatus = ResponseHandler.GetAuthorizationStatus(result.Status, result.Method);
                response.ResultCode = ResponseHandler.GetResultCode(result.Status, result.Method);

                // As with payments, NoResult skips receipts and details.
                if (result.Status != EU.Nets.Lab.Smartpos.Sdk.Payload.RefundStatus.NoResult)
                    ResponseHandler.SetDetailsAndReceipts(ref response, result, isCopy);
            }
            catch (System.Exception ex)
            {
                PluginLogger.Log(MelveDex.Domain.LoggingLevel.Error, "Error while processing Refund Response: " + ex.Message);
                throw new EFTException(EFTException.EFTErrorCode.Fail, "Failed to process refund");
            }

            return response;
        }

        /// <summary>
        /// fetch the last transaction of any type
        /// </summary>
        /// <param name="result">the results last transaction payload</param>
        /// <returns>the TransactionResponse</returns>
        /// <exception cref="EFTException">EFTException when end result is not of type PaymentResult or RefundResult</exception>
        internal static TransactionResponse ConstructLastTransactionResponse(
            EU.Nets.Lab.Smartpos.Sdk.Payload.ITransactionPayload result)
        {
            TransactionResponse response = null;
            try
            {
                PluginLogger.Log(MelveDex.Domain.LoggingLevel.Verbose, "ConstructLastTransactionResponse()");

                if (result is EU.Nets.Lab.Smartpos.Sdk.Payload.PaymentResult)
                {
                    // isCopy is true here, so receipts rebuilt from the last transaction are
                    // marked as copies.
                    response = ConstructPurchaseResponse((EU.Nets.Lab.Smartpos.Sdk.Payload.PaymentResult)result, isCopy: true);
                }
                else if (result is EU.Nets.Lab.Smartpos.Sdk.Payload.RefundResult)
                {
                    response = ConstructRefundResponse((EU.Nets.Lab.Smartpos.Sdk.Payload.RefundResult)result, isCopy: true);
                }
                else
                {
                    // This is caught by the handler below, so callers see Fail rather than
                    // EFTUnavailable.
                    throw new EFTException(EFTException.EFTErrorCode.EFTUnavailable, ErrorMessages.LastTransactionFail);
                }
            }
            catch (System.Exception ex)
            {
                PluginLogger.Log(MelveDex.Domain.LoggingLevel.Error, "Error while processing Last Transaction Response: " + ex.Message);
                throw new EFTException(EFTException.EFTErrorCode.Fail, "Failed to process transaction response");
            }

            return response;
        }
        #region Private Methods
        /// <summary>
        /// sets Receipts, CardDetails, TransactionType, VerificationMethod
        /// </summary>
        /// <param name="response">the EFT response object</param>
        /// <param name="resultPayload">the result payload</param>
        /// <param name="isCopy">the flag to print only a copy of the actual receipt</param>
        private static void SetDetailsAndReceipts(
            ref TransactionResponse response,
            EU.Nets.Lab.Smartpos.Sdk.Payload.IResultPayload resultPayload,
            bool isCopy = false)
        {
            PluginLogger.Log(MelveDex.Domain.LoggingLevel.Verbose, "SetDetailsAndReceipts()");

            // Receipts are built first and do not depend on aux, so they are set even when aux is
            // missing.
            SetReceipt(ref response, resultPayload, isCopy);

            IDictionary<string, EU.Nets.Lab.Smartpos.Sdk.Payload.AuxValue> rawReceiptDictionary = null,
                receiptDictionary = null;

            if (resultPayload.Aux != null)
            {
                rawReceiptDictionary = ResponseHandler.GetAuxDictionaryByKey(resultPayload.Aux, AuxKeys.Raw);
                receiptDictionary = ResponseHandler.GetAuxDictionaryByKey(resultPayload.Aux, AuxKeys.Receipt);

                // "cause" is taken only for the End result code. It takes priority, because
                // "status_details" below is used only when EftMessage is still empty.
                if (response.ResultCode == ResultCode.End)
                    response.EftMessage = ResponseHandler.GetStringByKey(resultPayload.Aux, AuxKeys.Cause);
            }

            // Card details come only from the "receipt" sub-map. Transaction type and verification
            // method come only from the "raw" sub-map. A missing sub-map leaves those fields at
            // their defaults.
            if (receiptDictionary != null)
                response.CardDetails = GetCardDetails(receiptDictionary);

            if (rawReceiptDictionary != null)
            {

                if (string.IsNullOrEmpty(response.EftMessage))
                    response.EftMessage = GetStringByKey(rawReceiptDictionary, AuxKeys.StatusDetails);

                response.TransactionType = ResponseHandler.GetTransactionType(rawReceiptDictionary);
                response.VerificationMethod = ResponseHandler.GetVerificationMethod(rawReceiptDictionary);
            }
        }
        /// <summary>
        /// fetches the EFT receipts from the SDK and sets in the EFT response 
        /// </summary>
        /// <param name="response">the EFT response object</param>
        /// <param name="resultPayload">the result payload</param>
        /// <param name="isCopy">the flag to print only a copy of the actual receipt</param>
        private static void SetReceipt(ref TransactionResponse response,
            EU.Nets.Lab.Smartpos.Sdk.Payload.IResultPayload resultPayload, bool isCopy)
        {

            PluginLogger.Log(MelveDex.Domain.LoggingLevel.Verbose, "SetReceipt()");

            // This uses the static context and signature flag, not the instance settings. If no
            // printer is returned, the receipts stay unset.
            EU.Nets.Lab.Smartpos.Sdk.Utility.Printer.ISlipPrinter printer = EU.Nets.Lab.Smartpos.Sdk.Utility.Printer.CsharpSlipPrinter.GetInstance(resultPayload, appContext, isCopy, Java.Util.Locale.Us);

            if (null != printer)
            {
                if (resultPayload is EU.Nets.Lab.Smartpos.Sdk.Payload.RefundResult)
                {
                    string customerReceipt = printer.GetCustomerRefundSlip();

                    response.CustomerReceipt = GetStringAsReceipt(customerReceipt);
                    response.CustomerReceipt.ReceiptType = ReceiptType.Customer;

                    // The signature flag decides whether the merchant refund slip carries a
                    // signature line.
                    string merchantReceipt = printer.GetMerchantRefundSlip(isSignatureRequired);

                    response.MerchantReceipt = GetStringAsReceipt(merchantReceipt);
                    response.MerchantReceipt.ReceiptType = ReceiptType.Merchant;
                }
                else if (resultPayload is EU.Nets.Lab.Smartpos.Sdk.Payload.PaymentResult)
                {
                    // using customer receipt - not combined
                    string paymentReceipt = printer.GetPaymentSlip();

                    response.CustomerReceipt = GetStringAsReceipt(paymentReceipt);
                    response.CustomerReceipt.ReceiptType = ReceiptType.Customer;

                    response.MerchantReceipt = GetStringAsReceipt(paymentReceipt);
                    response.MerchantReceipt.ReceiptType = ReceiptType.Merchant;
                }

                printer.Free();
            }
        }
        /// <summary>
        /// fetches authorization status by EFT's refund results
        /// </summary>
        /// <param name="status">the refund status</param>
        /// <param name="method">the target method</param>
        /// <returns>authorization status</returns>
        private static AuthorizationStatus GetAuthorizationStatus(
            EU.Nets.Lab.Smartpos.Sdk.Payload.RefundStatus status,
            EU.Nets.Lab.Smartpos.Sdk.Payload.TargetMethod method)
        {
            if (status == null)
                return AuthorizationStatus.Unknown;

            // Status is checked before method, so an authorised status wins even when the method
            // is Cancelled. A null status gives Unknown.
            if (status == EU.Nets.Lab.Smartpos.Sdk.Payload.RefundStatus.Refunded)
                return AuthorizationStatus.Authorized;
            else if (status == EU.Nets.Lab.Smartpos.Sdk.Payload.RefundStatus.Cancelled || method == EU.Nets.Lab.Smartpos.Sdk.Payload.TargetMethod.Cancelled)
                return AuthorizationStatus.Cancelled;
            else if (status == EU.Nets.Lab.Smartpos.Sdk.Payload.RefundStatus.Declined)
                return AuthorizationStatus.Declined;
            else
                return AuthorizationStatus.Unknown;
        }
        /// <summary>
        /// fetches authorization status by EFT's payment results
        /// </summary>
        /// <param name="status">the payment status</param>
        /// <param name="method">the target method</param>
        /// <returns>authorization status</returns>
        private static AuthorizationStatus GetAuthorizationStatus(
            EU.Nets.Lab.Smartpos.Sdk.Payload.PaymentStatus status,
            EU.Nets.Lab.Smartpos.Sdk.Payload.TargetMethod method)
        {
            if (status == null)
                return AuthorizationStatus.Unknown;
            // Both Authorised and Payed count as Authorized.
            if (status == EU.Nets.Lab.Smartpos.Sdk.Payload.PaymentStatus.Authorised ||
                status == EU.Nets.Lab.Smartpos.Sdk.Payload.PaymentStatus.Payed)
                return AuthorizationStatus.Authorized;
            else if (status == EU.Nets.Lab.Smartpos.Sdk.Payload.PaymentStatus.Cancelled || method == EU.Nets.Lab.Smartpos.Sdk.Payload.TargetMethod.Cancelled)
                return AuthorizationStatus.Cancelled;
            else if (status == EU.Nets.Lab.Smartpos.Sdk.Payload.PaymentStatus.Declined)
                return AuthorizationStatus.Declined;
            else
                return AuthorizationStatus.Unknown;
        }
        /// <summary>
        /// fetches result code by EFT's payment results
        /// </summary>
        /// <param name="status">the payment status</param>
        /// <param name="method">the target method</param>
        /// <returns>the result code</returns>
        private static ResultCode GetResultCode(EU.Nets.Lab.Smartpos.Sdk.Payload.PaymentStatus status, EU.Nets.Lab.Smartpos.Sdk.Payload.TargetMethod method)
        {
            // End marks a missing or crashed outcome. Every other status, including Declined and
            // Cancelled, gives Ok, because the terminal returned a definite answer.
            return (status == EU.Nets.Lab.Smartpos.Sdk.Payload.PaymentStatus.NoResult || method == EU.Nets.Lab.Smartpos.Sdk.Payload.TargetMethod.Crash) ? ResultCode.End : ResultCode.Ok;
        }
        /// <summary>
        /// fetches result code by EFT's refund results
        /// </summary>
        /// <param name="status">the refund status</param>
        /// <param name="method">the target method</param>
        /// <returns>the result code</returns>
        private static ResultCode GetResultCode(EU.Nets.Lab.Smartpos.Sdk.Payload.RefundStatus status, EU.Nets.Lab.Smartpos.Sdk.Payload.TargetMethod method)
        {
            // For refunds, MethodUnavailable also counts as End.
            return (status == EU.Nets.Lab.Smartpos.Sdk.Payload.RefundStatus.NoResult ||
                status == EU.Nets.Lab.Smartpos.Sdk.Payload.RefundStatus.MethodUnavailable || method == EU.Nets.Lab.Smartpos.Sdk.Payload.TargetMethod.Crash) ? ResultCode.End : ResultCode.Ok;
        }
        /// <summary>
        /// fetches transaction type by the nested object of EFT's raw receipts
        /// </summary>
        /// <param name="rawReceiptDictionary">the nested object consisting of raw receipt consisting of various key value pairs</param>
        /// <returns>the transaction type</returns>
        private static TransactionType GetTransactionType(IDictionary<string, EU.Nets.Lab.Smartpos.Sdk.Payload.AuxValue> rawReceiptDictionary)
        {
            // A missing key yields an empty string, so the lowercasing is safe and the result is
            // Unknown.
            switch (ResponseHandler.GetStringByKey(rawReceiptDictionary, AuxKeys.Type).ToLower())
            {
                case NetsStrings.SALE: return TransactionType.Purchase;
                case NetsStrings.REFUND: return TransactionType.Refund;
                default: return TransactionType.Unknown;
            }
        }
        /// <summary>
        /// fetches verification method by the nested object of EFT's raw receipts
        /// </summary>
        /// <param name="rawReceiptDictionary">the nested object consisting of raw receipt consisting of various key value pairs</param>
        /// <returns>verification method</returns>
        private static EFTVerificationMethod GetVerificationMethod(
            IDictionary<string, EU.Nets.Lab.Smartpos.Sdk.Payload.AuxValue> rawReceiptDictionary)
        {
            // A missing key, or a value that is not AuxBoolean, reads as false.
            bool isOnlinePinRequired = ResponseHandler.GetBoolByKey(rawReceiptDictionary, AuxKeys.IsOnlinePIN);
            bool isOfflinePinRequired = ResponseHandler.GetBoolByKey(rawReceiptDictionary, AuxKeys.IsOfflinePIN);
            bool isSignatureRequired = ResponseHandler.GetBoolByKey(rawReceiptDictionary, AuxKeys.IsSignature);
            bool isContactless = ResponseHandler.GetBoolByKey(rawReceiptDictionary, AuxKeys.IsContactless);

            // Online PIN is checked before offline PIN, and each is checked together with
            // signature first. Contactless without any other flag maps to Passed, and no flags at
            // all map to None.
            if (isOnlinePinRequired && isSignatureRequired)
                return EFTVerificationMethod.OnlinePIN_And_Signature;
            else if (isOnlinePinRequired)
                return EFTVerificationMethod.OnlinePIN;
            else if (isOfflinePinRequired && isSignatureRequired)
                return EFTVerificationMethod.OfflinePIN_And_Signature;
            else if (isOfflinePinRequired)
                return EFTVerificationMethod.OfflinePIN;
            else if (isSignatureRequired)
                return EFTVerificationMethod.Signature;
            else if (isContactless)
                return EFTVerificationMethod.Passed;

            return EFTVerificationMethod.None;
        }
        /// <summary>
        /// fetches card details by the nested object of EFT's raw receipts
        /// </summary>
        /// <param name="receiptDictionary">the nested object consisting of receipt consisting of various key value pairs</param>
        /// <returns>card details</returns>
        private static CardDetails GetCardDetails(IDictionary<string, EU.Nets.Lab.Smartpos.Sdk.Payload.AuxValue> receiptDictionary)
        {
            // Any missing key leaves that field as an empty string rather than null.
            CardDetails cardDetails = new CardDetails
            {
                CardNumber = ResponseHandler.GetStringByKey(receiptDictionary, AuxKeys.PAN),
                CardExpiryDate = ResponseHandler.GetStringByKey(receiptDictionary, AuxKeys.Expiry),
                CardIssuer = ResponseHandler.GetStringByKey(receiptDictionary, AuxKeys.ApplicationLabel),
            };

            return cardDetails;
        }
        /// <summary>
        /// fetches receipt by the string value
        /// </summary>
        /// <param name="receiptText">the string value of receipt</param>
        /// <returns>receipt</returns>
        private static Receipt GetStringAsReceipt(string receiptText)
        {
            // Android's NewLine is "\n". A null slip gives an empty Receipt instead of throwing.
            string[] receiptLines = receiptText?.Split(System.Environment.NewLine);

            Receipt receipt = new Receipt();

            foreach (string receiptLine in receiptLines ?? new string[0])
            {
                MelveDex.Core.ReceiptService.CreateLine(receiptLine, ref receipt);
            }

            return receipt;
        }
        /// <summary>
        /// fetches formatted date and time from epoch in unix timestamp
        /// </summary>
        /// <param name="epochTimestamp">the transaction time in epoch</param>
        /// <returns>formatted date and time of transaction</returns>
        private static string GetDateTime(long epochTimestamp)
        {
            // The epoch is in milliseconds, and the time is formatted in UTC using the current
            // culture's format. For example, 0 gives the culture's form of 1970-01-01 00:00:00.
            return System.DateTimeOffset
                .FromUnixTimeMilliseconds(epochTimestamp)
                .UtcDateTime
                .ToString();
        }
        /// <summary>
        /// converts the minor-unit value of the SDK into a decimal amount
        /// </summary>
        /// <param name="amount">the amount response</param>
        /// <returns>the amount as decimal</returns>
        private static decimal FormatResponseAmount(long amount)
        {
            // Minor units go through double: 1999 gives 19.99. The conversion from double to
            // decimal keeps at most 15 significant digits.
            return (decimal)(amount / 100.0);
        }
        /// <summary>
        /// returns the string value of the object against the specified key
        /// </summary>
        /// <param name="map">the dictionary containing the object</param>
        /// <param name="key">the key to fetch object by</param>
        /// <returns>string value of object from respective key of dictionary else empty string</returns>
        private static string GetStringByKey(IDictionary<string, EU.Nets.Lab.Smartpos.Sdk.Payload.AuxValue> map, string key)
        {
            // A missing key gives string.Empty, and non-string values fall back to ToString. A
            // null map throws.
            if (map.TryGetValue(key, out EU.Nets.Lab.Smartpos.Sdk.Payload.AuxValue value))
            {
                if (value is EU.Nets.Lab.Smartpos.Sdk.Payload.AuxString)
                {
                    return ((EU.Nets.Lab.Smartpos.Sdk.Payload.AuxString)value).Value;
                }
                else
                {
                    return value.ToString();
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// returns the long value of the object against the specified key
        /// </summary>
        /// <param name="map">the dictionary containing the object</param>
        /// <param name="key">the key to fetch object by</param>
        /// <returns>long value of object from respective key of dictionary</returns>
        /// <exception cref="EFTException">EFTException if can't parse value to long value</exception>
        private static long GetLongByKey(IDictionary<string, EU.Nets.Lab.Smartpos.Sdk.Payload.AuxValue> map, string key)
        {
            if (long.TryParse(GetStringByKey(map, key), out long value))
            {
                return value;
            }
            else
            {
                throw new EFTException(EFTException.EFTErrorCode.InvalidData, "Could not parse amount.");
            }
        }
        /// <summary>
        /// returns the bool value of the object against the specified key
        /// </summary>
        /// <param name="map">the dictionary containing the object</param>
        /// <param name="key">the key to fetch object by</param>
        /// <returns>bool value of object from respective key of dictionary else false</returns>
        private static bool GetBoolByKey(IDictionary<string, EU.Nets.Lab.Smartpos.Sdk.Payload.AuxValue> map, string key)
        {
            // Only AuxBoolean values count. A string such as "true" reads as false.
            return (map.TryGetValue(key, out EU.Nets.Lab.Smartpos.Sdk.Payload.AuxValue value) &&
                value is EU.Nets.Lab.Smartpos.Sdk.Payload.AuxBoolean) ?
                ((EU.Nets.Lab.Smartpos.Sdk.Payload.AuxBoolean)value).Value : false;
        }
        /// <summary>
        /// returns the dictionary casted to AuxValue object inside a dictionary against the specified key
        /// </summary>
        /// <param name="map">the dictionary containing the dictionary type value</param>
        /// <param name="key">the key to fetch nested dictionary from the outer dictionary</param>
        /// <returns>nested dictionary types from respective key of dictionary else null</returns>
        private static IDictionary<string, EU.Nets.Lab.Smartpos.Sdk.Payload.AuxValue> GetAuxDictionaryByKey(
            IDictionary<string, EU.Nets.Lab.Smartpos.Sdk.Payload.AuxValue> map, string key)
        {
            // Returns null when the key is missing or not a map, and callers check for null.
            if (map.TryGetValue(key, out EU.Nets.Lab.Smartpos.Sdk.Payload.AuxValue value) &&
                value is EU.Nets.Lab.Smartpos.Sdk.Payload.AuxMap)
            {
                return ((EU.Nets.Lab.Smartpos.Sdk.Payload.AuxMap)value).Value;
            }
            else
            {
                return null;
            }
        }
        #endregion
    }
}

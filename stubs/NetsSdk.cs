// Stand-in for the Nets SmartPOS SDK, which no registry serves: the payloads, the client that
// builds the intents for the terminal app and reads its answers, and the slip printer, whose
// printer is standard output here. Only the members that the plug-in calls, and what the terminal
// stand-in needs to answer.
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Content;
using Java.Util;

namespace EU.Nets.Lab.Smartpos.Sdk.Payload
{
    public abstract class AuxValue { }

    public sealed class AuxString : AuxValue
    {
        public string Value { get; }
        public AuxString(string value) { Value = value; }
        public override string ToString() { return Value; }
    }

    public sealed class AuxBoolean : AuxValue
    {
        public bool Value { get; }
        public AuxBoolean(bool value) { Value = value; }
        public override string ToString() { return Value.ToString(); }
    }

    public sealed class AuxMap : AuxValue
    {
        public IDictionary<string, AuxValue> Value { get; }
        public AuxMap(IDictionary<string, AuxValue> value) { Value = value; }
    }

    /// <summary>
    /// Request data or a result.
    /// </summary>
    public interface ITransactionPayload { }

    public interface IResultPayload
    {
        IDictionary<string, AuxValue> Aux { get; }
    }

    /// <summary>
    /// A Java-style enum: a class with static instances, so a missing value is null.
    /// </summary>
    public abstract class JavaEnum
    {
        private readonly string name;
        protected JavaEnum(string name) { this.name = name; }
        public override string ToString() { return name; }
    }

    public sealed class PaymentStatus : JavaEnum
    {
        public static readonly PaymentStatus NoResult = new PaymentStatus("No result"), Authorised = new PaymentStatus("Authorised"),
            Payed = new PaymentStatus("Payed"), Cancelled = new PaymentStatus("Cancelled"), Declined = new PaymentStatus("Declined");
        private PaymentStatus(string name) : base(name) { }
    }

    public sealed class RefundStatus : JavaEnum
    {
        public static readonly RefundStatus NoResult = new RefundStatus("No result"), Refunded = new RefundStatus("Refunded"),
            Cancelled = new RefundStatus("Cancelled"), Declined = new RefundStatus("Declined"), MethodUnavailable = new RefundStatus("Method unavailable");
        private RefundStatus(string name) : base(name) { }
    }

    public sealed class TargetMethod : JavaEnum
    {
        public static readonly TargetMethod Card = new TargetMethod("Card"), Cancelled = new TargetMethod("Cancelled"), Crash = new TargetMethod("Crash");
        private TargetMethod(string name) : base(name) { }
    }

    public sealed class PaymentData : ITransactionPayload
    {
        public UUID Uuid { get; private set; }
        public long Amount { get; private set; }
        public long Vat { get; private set; }
        public string Currency { get; private set; }
        public IDictionary<string, AuxValue> Aux { get; private set; }

        public sealed class Builder
        {
            private readonly PaymentData data = new PaymentData();
            public Builder InvokeUuid(UUID uuid) { data.Uuid = uuid; return this; }
            public Builder InvokeAmount(long amount) { data.Amount = amount; return this; }
            public Builder InvokeVat(long vat) { data.Vat = vat; return this; }
            public Builder InvokeCurrency(string currency) { data.Currency = currency; return this; }
            public Builder InvokeAux(IDictionary<string, AuxValue> aux) { data.Aux = aux; return this; }
            public PaymentData Build() { return data; }
        }
    }

    public sealed class RefundData : ITransactionPayload
    {
        public UUID Uuid { get; private set; }
        public long TotalAmount { get; private set; }
        public string Currency { get; private set; }
        public IDictionary<string, AuxValue> Aux { get; private set; }
        public TargetMethod Method { get; private set; }

        public sealed class Builder
        {
            private readonly RefundData data = new RefundData();
            public Builder InvokeUuid(UUID uuid) { data.Uuid = uuid; return this; }
            public Builder InvokeTotalAmount(long totalAmount) { data.TotalAmount = totalAmount; return this; }
            public Builder InvokeCurrency(string currency) { data.Currency = currency; return this; }
            public Builder InvokeAux(IDictionary<string, AuxValue> aux) { data.Aux = aux; return this; }
            public Builder InvokeMethod(TargetMethod method) { data.Method = method; return this; }
            public RefundData Build() { return data; }
        }
    }

    public sealed class TransactionStatusRequest
    {
        public enum TransactionStatusRequestType { Both }
        public enum TransactionStatusRequestInfo { Result }

        public TransactionStatusRequestType Type { get; private set; }
        public TransactionStatusRequestInfo Info { get; private set; }

        public sealed class Builder
        {
            private readonly TransactionStatusRequest request = new TransactionStatusRequest();
            public Builder InvokeType(TransactionStatusRequestType type) { request.Type = type; return this; }
            public Builder InvokeInfo(TransactionStatusRequestInfo info) { request.Info = info; return this; }
            public TransactionStatusRequest Build() { return request; }
        }
    }

    /// <summary>
    /// What payment and refund results share.
    /// </summary>
    public abstract class ResultPayload : ITransactionPayload, IResultPayload
    {
        public UUID Uuid { get; internal set; }
        /// <summary>Milliseconds since the Unix epoch.</summary>
        public long EpochTimestamp { get; internal set; }
        public TargetMethod Method { get; internal set; }
        public IDictionary<string, AuxValue> Aux { get; internal set; }
    }

    public sealed class PaymentResult : ResultPayload
    {
        public PaymentStatus Status { get; internal set; }
        public PaymentData Data { get; internal set; }
    }

    public sealed class RefundResult : ResultPayload
    {
        public RefundStatus Status { get; internal set; }
        public RefundData Data { get; internal set; }
    }
}

namespace EU.Nets.Lab.Smartpos.Sdk.Client
{
    using EU.Nets.Lab.Smartpos.Sdk.Payload;

    /// <summary>
    /// Builds the intents for the terminal app and reads its result intents.
    /// </summary>
    public static class LegacyClient
    {
        public const string ActionPayment = "smartpos.intent.action.PAYMENT", ActionRefund = "smartpos.intent.action.REFUND",
            ActionStatus = "smartpos.intent.action.STATUS";
        public const string ExtraRequest = "request", ExtraData = "data", ExtraUuid = "uuid", ExtraTimestamp = "timestamp",
            ExtraStatus = "status", ExtraMethod = "method", ExtraAux = "aux";

        public static Intent PaymentIntent(PaymentData data)
        {
            return new Intent(ActionPayment).PutExtra(ExtraRequest, data);
        }

        public static Intent RefundIntent(RefundData data)
        {
            return new Intent(ActionRefund).PutExtra(ExtraRequest, data);
        }

        public static Intent StatusIntent(TransactionStatusRequest request)
        {
            return new Intent(ActionStatus).PutExtra(ExtraRequest, request);
        }

        /// <summary>
        /// The terminal's answer with the request data attached; null without that data, status
        /// NoResult when no result intent came back.
        /// </summary>
        public static PaymentResult ExtractPaymentResult(Intent intent, int resultCode, PaymentData data)
        {
            if (data == null)
                return null;
            var result = new PaymentResult { Data = data, Status = intent == null ? PaymentStatus.NoResult : intent.GetExtra(ExtraStatus) as PaymentStatus };
            Fill(result, intent, data.Uuid);
            return result;
        }

        public static RefundResult ExtractRefundResult(Intent intent, int resultCode, RefundData data)
        {
            if (data == null)
                return null;
            var result = new RefundResult { Data = data, Status = intent == null ? RefundStatus.NoResult : intent.GetExtra(ExtraStatus) as RefundStatus };
            Fill(result, intent, data.Uuid);
            return result;
        }

        /// <summary>
        /// The terminal's last result, rebuilt with the data it was made for; null when it has none.
        /// </summary>
        public static ITransactionPayload ExtractStatusResult(Intent intent, int resultCode)
        {
            switch (intent?.GetExtra(ExtraData))
            {
                case PaymentData paymentData: return ExtractPaymentResult(intent, resultCode, paymentData);
                case RefundData refundData: return ExtractRefundResult(intent, resultCode, refundData);
                default: return null;
            }
        }

        private static void Fill(ResultPayload result, Intent intent, UUID requestUuid)
        {
            result.Uuid = intent?.GetExtra(ExtraUuid) as UUID ?? requestUuid;
            result.EpochTimestamp = intent?.GetExtra(ExtraTimestamp) as long? ?? 0;
            result.Method = intent?.GetExtra(ExtraMethod) as TargetMethod;
            result.Aux = intent?.GetExtra(ExtraAux) as IDictionary<string, AuxValue> ?? new Dictionary<string, AuxValue>();
        }
    }
}

namespace EU.Nets.Lab.Smartpos.Sdk.Utility.Printer
{
    using EU.Nets.Lab.Smartpos.Sdk.Payload;

    public interface ISlipPrinter
    {
        string GetPaymentSlip();
        string GetCustomerRefundSlip();
        string GetMerchantRefundSlip(bool signatureRequired);
        void PrintPaymentSlip();
        void PrintCustomerRefundSlip();
        void PrintMerchantRefundSlip(bool signatureRequired);
        void Free();
    }

    /// <summary>
    /// Slip text computed from a result. The terminal's printer is standard output here.
    /// </summary>
    public sealed class CsharpSlipPrinter : ISlipPrinter
    {
        private ResultPayload payload;
        private readonly object status;
        private readonly bool isCopy;
        private readonly CultureInfo culture;

        private CsharpSlipPrinter(ResultPayload payload, object status, bool isCopy, Locale locale)
        {
            this.payload = payload;
            this.status = status;
            this.isCopy = isCopy;
            this.culture = CultureInfo.GetCultureInfo(locale.ToLanguageTag());
        }

        /// <summary>
        /// Null when there is nothing to print: no payload, or no status (none, or NoResult).
        /// </summary>
        public static ISlipPrinter GetInstance(IResultPayload payload, Context context, bool isCopy, Locale locale)
        {
            object status = (payload as PaymentResult)?.Status ?? (object)(payload as RefundResult)?.Status;
            return status == null || status == PaymentStatus.NoResult || status == RefundStatus.NoResult
                ? null : new CsharpSlipPrinter((ResultPayload)payload, status, isCopy, locale);
        }

        public string GetPaymentSlip() { return Slip(null, false); }
        public string GetCustomerRefundSlip() { return Slip("Customer", false); }
        public string GetMerchantRefundSlip(bool signatureRequired) { return Slip("Merchant", signatureRequired); }
        public void PrintPaymentSlip() { Console.WriteLine(GetPaymentSlip()); }
        public void PrintCustomerRefundSlip() { Console.WriteLine(GetCustomerRefundSlip()); }
        public void PrintMerchantRefundSlip(bool signatureRequired) { Console.WriteLine(GetMerchantRefundSlip(signatureRequired)); }

        /// <summary>
        /// Releases the payload; the printer prints nothing more.
        /// </summary>
        public void Free() { payload = null; }

        private string Slip(string copyFor, bool signatureRequired)
        {
            var lines = new List<string>();
            if (isCopy)
                lines.Add("*** COPY ***");
            var refund = payload as RefundResult;
            var payment = payload as PaymentResult;
            lines.Add(refund != null ? "REFUND" : "SALE");
            if (copyFor != null)
                lines.Add(copyFor + " receipt");
            long amount = refund != null ? refund.Data.TotalAmount : payment.Data.Amount;
            string currency = refund != null ? refund.Data.Currency : payment.Data.Currency;
            lines.Add("Amount: " + (amount / 100m).ToString("N2", culture) + " " + currency);
            lines.Add("Status: " + status);
            if (payload.Aux.TryGetValue("receipt", out AuxValue card) && card is AuxMap cardMap)
            {
                foreach (string key in new[] { "applicationLabel", "PAN", "expiry" })
                    if (cardMap.Value.TryGetValue(key, out AuxValue value))
                        lines.Add(key + ": " + value);
            }
            lines.Add("Ref: " + payload.Uuid);
            lines.Add("Time: " + DateTimeOffset.FromUnixTimeMilliseconds(payload.EpochTimestamp).UtcDateTime.ToString("g", culture));
            if (signatureRequired)
                lines.Add("Signature: ______________________");
            return string.Join(Environment.NewLine, lines);
        }
    }
}

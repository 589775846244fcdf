// Stand-in for the host's MelveDex.Domain library, which no registry serves: only the types and
// members that the plug-in and its host example use.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MelveDex.Domain
{
    public enum LoggingLevel { Verbose, Debug, Information, Warning, Error, Fatal }

    public enum DataType { String, Bool, DateTime }

    public interface ILogService
    {
        void Log(LoggingLevel loggingLevel, string message);
    }

    /// <summary>
    /// One setting of a plug-in. Value stays null until the host sets it.
    /// </summary>
    public class Setting
    {
        public ExternalAccessoryManagement.SettingType Key { get; set; }
        public string Description { get; set; }
        public object DefaultValue { get; set; }
        public object Value { get; set; }
        public DataType Type { get; set; }
        public Func<object, bool> VerifyValue { get; set; }
        public bool Required { get; set; }
        public bool SensitiveData { get; set; }
        public bool IsReadOnly { get; set; }
    }

    public interface ISettingsService
    {
        void AddSetting(Setting setting);
        IList<Setting> GetSettings();
        bool GetValueBool(ExternalAccessoryManagement.SettingType key);
        void SetValue(ExternalAccessoryManagement.SettingType key, object value);
    }

    public class EngineException : Exception
    {
        public EngineException(string message, Exception innerException = null) : base(message, innerException) { }
    }
}

namespace MelveDex.Domain.ExternalAccessoryManagement
{
    public enum ConnectionStatus { NotConnected, Connected, Disconnected }

    public delegate void ConnectionStatusChanged(ConnectionStatus status);

    public enum SettingType { PluginDescription, ReleaseDate, AutoPrint, RequireSignature }

    public enum InterfaceTypes { EFT }

    public interface IEAManagement
    {
        event ConnectionStatusChanged ConnectionStatusChanged;
        Task<ConnectionStatus> GetConnectionStatusAsync();
        EFT.IEFT GetEFT();
        Task<List<InterfaceTypes>> GetPluginFeaturesAsync();
        ISettingsService GetSettingsService();
        Task InitAsync();
        void SetLogService(ILogService logService);
        Task TerminateAsync();
    }
}

namespace MelveDex.Domain.EFT
{
    /// <summary>
    /// The numbers are the request codes of the host's activity results.
    /// </summary>
    public enum TransactionType { LastTransaction = 0, Purchase = 1, Refund = 2, Void = 3, Unknown = 4, Undefined = 5 }

    public enum AuthorizationStatus { Unknown, Authorized, Declined, Cancelled }

    public enum ResultCode { Ok, End }

    public enum ReceiptType { Customer, Merchant }

    public enum EFTVerificationMethod { None, Passed, Signature, OnlinePIN, OfflinePIN, OnlinePIN_And_Signature, OfflinePIN_And_Signature }

    public enum ParamName { AMOUNT, TAX, CURRENCY }

    /// <summary>
    /// ISO 4217 numbers.
    /// </summary>
    public enum CurrencyCode { Invalid = 0, DKK = 208, NOK = 578, SEK = 752, GBP = 826, USD = 840, EUR = 978 }

    public class AmountBreakdown
    {
        public decimal TotalAmount { get; set; }
        public decimal TaxAmount { get; set; }
        public CurrencyCode CurrencyCode { get; set; }
    }

    public class BaseRequest
    {
        public AmountBreakdown AmountBreakdown { get; set; } = new AmountBreakdown();
        public string TransactionId { get; set; }
    }

    public class PurchaseRequest : BaseRequest { }

    public class RefundRequest : BaseRequest { }

    public class VoidRequest : BaseRequest { }

    public class TransactionIds
    {
        public string EFTTransactionId { get; set; }
        public string TransactionId { get; set; }
        public string TransactionDateTime { get; set; }
    }

    public class CardDetails
    {
        public string CardNumber { get; set; }
        public string CardExpiryDate { get; set; }
        public string CardIssuer { get; set; }
    }

    public class Receipt
    {
        public ReceiptType ReceiptType { get; set; }
        public List<string> Lines { get; set; }
    }

    public class TransactionResponse
    {
        public TransactionType TransactionType { get; set; } = TransactionType.Undefined;
        public AuthorizationStatus AuthorizationStatus { get; set; }
        public ResultCode ResultCode { get; set; }
        public AmountBreakdown AmountBreakdown { get; } = new AmountBreakdown();
        public TransactionIds Ids { get; } = new TransactionIds();
        public CardDetails CardDetails { get; set; }
        public EFTVerificationMethod VerificationMethod { get; set; }
        public string EftMessage { get; set; }
        public Receipt CustomerReceipt { get; set; } = new Receipt();
        public Receipt MerchantReceipt { get; set; } = new Receipt();
    }

    /// <summary>
    /// What the host's activity received back for a request it started.
    /// </summary>
    public class AndroidResponse
    {
        public int RequestCode { get; set; }
        public int ResultCode { get; set; }
        public object Intent { get; set; }
    }

    public class EFTException : EngineException
    {
        public enum EFTErrorCode { Fail, InvalidArgument, InvalidData, UnpackingError, EFTUnavailable }

        public EFTErrorCode ErrorCode { get; }

        public EFTException(EFTErrorCode errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public EFTException(string message, Exception innerException) : base(message, innerException)
        {
            ErrorCode = EFTErrorCode.Fail;
        }
    }

    public class EFTArgumentException : EFTException
    {
        public ParamName ParamName { get; }

        public EFTArgumentException(EFTErrorCode errorCode, ParamName paramName, string message) : base(errorCode, message)
        {
            ParamName = paramName;
        }
    }

    public interface IEFT
    {
        object GetLastTransaction(string applicationName, string schema);
        object GetPurchaseInitiationService(PurchaseRequest request, string applicationName, string schema);
        object GetRefundInitiationService(RefundRequest request, string applicationName, string schema);
        object GetVoidInitiationService(VoidRequest request, string applicationName, string schema);
        TransactionType GetTransactionType(AndroidResponse androidResponse);
        TransactionResponse ProcessResponse(AndroidResponse response);
    }

    public interface IPayFeatureFlag
    {
        bool IsCashbackFromPOS { get; }
        bool IsCashbackOnTerminal { get; }
        bool IsTipFromPOS { get; }
        bool IsTipOnTerminal { get; }
        bool IsSurchargeFromPOS { get; }
        bool IsTaxFromPOS { get; }
        bool IsManualEntryFromPOS { get; }
        bool IsMOTOFromPOS { get; }
        bool IsTokenInResponse { get; }
        bool IsTokenEFT { get; }
        bool IsReferencedRefund { get; }
        bool IsStandaloneRefund { get; }
        bool IsVoidAny { get; }
        bool IsProductLevelBlocking { get; }
        bool IsVoucher { get; }
        bool IsReceiptInResponse { get; }
        bool IsVoidHandledAsRefund { get; }
        bool IsForceFlagPossible { get; }
    }

    /// <summary>
    /// A marker: it has no members.
    /// </summary>
    public interface IPIS { }
}

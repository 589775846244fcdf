/*
 * Defines constant string keys that name auxiliary values such as raw data, receipt, cause, card
 * entry flags, response details and transaction identifiers.
 */
namespace MelveDex.Plugin.Nets.SmartPOS
{
    static class AuxKeys
    {
        internal const string Raw = "raw";
        internal const string Receipt = "receipt";
        internal const string Cause = "cause";
        internal const string StatusDetails = "status_details";
        internal const string Type = "type";
        internal const string IsContactless = "is_contactless";
        internal const string IsKeyed = "is_keyed";
        internal const string IsOnlinePIN = "is_online_pin";
        internal const string IsOfflinePIN = "is_offline_pin";
        internal const string IsSignature = "is_signature_required";
        internal const string ResponseCodeHuman = "response_code_human";
        /// <summary>
        /// Unlike most keys here, PAN, applicationLabel, LSTransactionID and LSVoidTransactionID
        /// are not lower snake case, so lookups must use this exact casing.
        /// </summary>
        internal const string PAN = "PAN";
        internal const string Expiry = "expiry";
        internal const string ApplicationLabel = "applicationLabel";
        internal const string Result = "result";
        internal const string LSTransactionID = "LSTransactionID";
        internal const string LSVoidTransactionID = "LSVoidTransactionID";
    }
}

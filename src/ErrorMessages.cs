/*
 * Holds fixed error texts for failing to fetch the last transaction, or to find it for a void.
 */
namespace MelveDex.Plugin.Nets.SmartPOS
{
    static class ErrorMessages
    {
        internal const string LastTransactionFail = "Unable to fetch last transaction.";
        internal const string VoidMissingTransaction = "Could not find last transaction for void.";
    }
}

/*
 * Holds the lowercase transaction type strings for sale and refund.
 */
namespace MelveDex.Plugin.Nets.SmartPOS
{
    static class NetsStrings
    {
        internal const string SALE = "sale";
        internal const string REFUND = "refund";
    }
}

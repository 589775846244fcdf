// Stand-in for the Nets SmartPOS terminal app, the other app that the plug-in's intents go to.
// Given a request intent, what the card holder does and the card presented, it answers with a
// result code and a result intent, as the terminal's activity would. It keeps its last
// transaction for a status request.
using System;
using System.Collections.Generic;
using Android.Content;
using EU.Nets.Lab.Smartpos.Sdk.Client;
using EU.Nets.Lab.Smartpos.Sdk.Payload;

namespace SmartPosTerminal
{
    /// <summary>
    /// What the card holder does on the terminal; None gives no answer.
    /// </summary>
    public enum CardholderAction { Approve, Decline, Cancel, Crash, None }

    /// <summary>
    /// The card presented, and the verifications used with it.
    /// </summary>
    public class Card
    {
        public string ApplicationLabel { get; set; }
        public string Pan { get; set; }
        public string Expiry { get; set; }
        public bool Contactless { get; set; }
        public bool OnlinePin { get; set; }
        public bool OfflinePin { get; set; }
        public bool Signature { get; set; }
    }

    public class PaymentTerminal
    {
        /// <summary>Android's RESULT_OK and RESULT_CANCELED.</summary>
        public const int ResultOk = -1, ResultCanceled = 0;

        private Intent lastResult;

        public (int ResultCode, Intent Data) Handle(Intent request, CardholderAction action = CardholderAction.None, Card card = null)
        {
            if (request.Action == LegacyClient.ActionStatus)
                return (ResultOk, lastResult == null ? new Intent(LegacyClient.ActionStatus) : new Intent(lastResult));
            if (action == CardholderAction.None)
                return (ResultCanceled, null);

            object data = request.GetExtra(LegacyClient.ExtraRequest);
            var payment = data as PaymentData;
            var result = new Intent(request.Action)
                .PutExtra(LegacyClient.ExtraData, data)
                .PutExtra(LegacyClient.ExtraUuid, payment != null ? payment.Uuid : ((RefundData)data).Uuid)
                .PutExtra(LegacyClient.ExtraTimestamp, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
            var aux = new Dictionary<string, AuxValue>();

            if (action == CardholderAction.Crash)
            {
                result.PutExtra(LegacyClient.ExtraMethod, TargetMethod.Crash);
                aux["cause"] = new AuxString("Terminal application stopped during the " + (payment != null ? "sale" : "refund"));
            }
            else
            {
                object status = payment != null
                    ? (object)(action == CardholderAction.Approve ? PaymentStatus.Authorised : action == CardholderAction.Decline ? PaymentStatus.Declined : PaymentStatus.Cancelled)
                    : (action == CardholderAction.Approve ? RefundStatus.Refunded : action == CardholderAction.Decline ? RefundStatus.Declined : RefundStatus.Cancelled);
                result.PutExtra(LegacyClient.ExtraStatus, status)
                    .PutExtra(LegacyClient.ExtraMethod, action == CardholderAction.Cancel ? TargetMethod.Cancelled : TargetMethod.Card);
                card = card ?? new Card();
                aux["raw"] = new AuxMap(new Dictionary<string, AuxValue>
                {
                    ["type"] = new AuxString(payment != null ? "sale" : "refund"),
                    ["is_contactless"] = new AuxBoolean(card.Contactless),
                    ["is_online_pin"] = new AuxBoolean(card.OnlinePin),
                    ["is_offline_pin"] = new AuxBoolean(card.OfflinePin),
                    ["is_signature_required"] = new AuxBoolean(card.Signature),
                    ["status_details"] = new AuxString(status + " on the terminal"),
                });
                aux["receipt"] = new AuxMap(new Dictionary<string, AuxValue>
                {
                    ["PAN"] = new AuxString(card.Pan ?? ""),
                    ["expiry"] = new AuxString(card.Expiry ?? ""),
                    ["applicationLabel"] = new AuxString(card.ApplicationLabel ?? ""),
                });
            }
            result.PutExtra(LegacyClient.ExtraAux, aux);
            lastResult = result;
            return (ResultOk, result);
        }
    }
}

/*
 * Plugin entry point for the SmartPOS terminal: it keeps a per-instance settings store and a
 * connection status, and hands out EFT objects that receive this instance. InitAsync and
 * TerminateAsync move the status to Connected or Disconnected through OnConnectionStatusChanged,
 * which raises ConnectionStatusChanged only on a real change. PrintReceipt turns an SDK result
 * payload into printed slips and reads SignatureRequired from settings for refunds. SetLogService
 * feeds the shared PluginLogger that every other method writes to.
 */
using MelveDex.Domain.ExternalAccessoryManagement;

using System.Collections.Generic;
using System.Threading.Tasks;

namespace MelveDex.Plugin.Nets.SmartPOS
{
    public class EAManagement : IEAManagement
    {
        #region Settings Properties
        /// <summary>
        /// Read from the settings service on every access, so a changed setting takes effect on the
        /// next refund slip.
        /// </summary>
        internal bool SignatureRequired
        {
            get
            {
                return this.settingsService.GetValueBool(SettingType.RequireSignature);
            }
        }
        #endregion

        #region Context
        /// <summary>
        /// The application-wide Android context, which the SDK slip printer needs to be created.
        /// </summary>
        internal Android.Content.Context AppContext
        {
            get
            {
                return Android.App.Application.Context;
            }
        }
        #endregion

        #region Members
        private MelveDex.Domain.ISettingsService settingsService;
        /// <summary>
        /// Starts as NotConnected and is changed only by OnConnectionStatusChanged.
        /// </summary>
        private ConnectionStatus connectionStatus;
        #endregion

        #region Events
        public event ConnectionStatusChanged ConnectionStatusChanged;
        #endregion

        #region Constructor
        public EAManagement(string id)
        {
            // The store name joins a fixed prefix and the id, so an id of "A" gives
            // "MelveDex.Plugin.Nets.SmartPOS-A" and each id gets its own name.
            this.settingsService = Settings.CreateSettings(new MelveDex.Core.SettingsService("MelveDex.Plugin.Nets.SmartPOS-" + id));
            this.connectionStatus = ConnectionStatus.NotConnected;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// fetches connection status
        /// </summary>
        public Task<ConnectionStatus> GetConnectionStatusAsync()
        {
            return Task.Run(() =>
            {
                return this.connectionStatus;
            });
        }

        /// <summary>
        /// fetches EFT 
        /// </summary>
        public MelveDex.Domain.EFT.IEFT GetEFT()
        {
            // A new EFT is built on every call, each holding a reference back to this instance.
            return new EFT(this);
        }

        /// <summary>
        /// fetches plugin features
        /// </summary>
        public async Task<List<InterfaceTypes>> GetPluginFeaturesAsync()
        {
            PluginLogger.Log(MelveDex.Domain.LoggingLevel.Verbose, "GetPluginFeaturesAsync()");

            return await MelveDex.Core.InterfaceService.GetTypesAsync(this);
        }

        /// <summary>
        /// fetches settings service
        /// </summary>
        public MelveDex.Domain.ISettingsService GetSettingsService()
        {
            return this.settingsService;
        }

        /// <summary>
        /// initialization for plugin
        /// </summary>
        public Task InitAsync()
        {
            return Task.Run(() => {
                PluginLogger.Log(MelveDex.Domain.LoggingLevel.Verbose, "InitAsync()");

                // Calling InitAsync twice raises the event only once, because an unchanged status
                // is ignored.
                OnConnectionStatusChanged(ConnectionStatus.Connected);

                return;
            });
        }

        /// <summary>
        /// intializes log service for plugin
        /// </summary>
        public void SetLogService(MelveDex.Domain.ILogService logService)
        {
            PluginLogger.SetLogService(logService);
        }

        /// <summary>
        /// termination for plugin
        /// </summary>
        public Task TerminateAsync()
        {
            return Task.Run(() => {
                PluginLogger.Log(MelveDex.Domain.LoggingLevel.Verbose, "TerminateAsync()");

                OnConnectionStatusChanged(ConnectionStatus.Disconnected);

                return;
            });
        }
        /// <summary>
        /// prints the payment receipt
        /// </summary>
        /// <param name="resultPayload">the result returned in response of purchase or last transaction</param>
        /// <param name="isCopy">when true, marks the receipt(print) as a copy of the original print</param>
        internal void PrintReceipt(EU.Nets.Lab.Smartpos.Sdk.Payload.IResultPayload resultPayload, bool isCopy = false)
        {
            EU.Nets.Lab.Smartpos.Sdk.Utility.Printer.ISlipPrinter printer = null;

            try
            {
                PluginLogger.Log(MelveDex.Domain.LoggingLevel.Verbose, "PrintReceipt()");

                // The printer is created with the US locale whatever the device locale is.
                printer = EU.Nets.Lab.Smartpos.Sdk.Utility.Printer.CsharpSlipPrinter.GetInstance(resultPayload, AppContext, isCopy, Java.Util.Locale.Us);

                if (null != printer)
                {
                    // Refunds print a merchant slip, with a signature line per the setting, then a
                    // customer slip. Payments print a single slip, and any other payload type
                    // prints nothing.
                    if (resultPayload is EU.Nets.Lab.Smartpos.Sdk.Payload.RefundResult)
                    {
                        printer.PrintMerchantRefundSlip(SignatureRequired);
                        printer.PrintCustomerRefundSlip();
                    }
                    else if (resultPayload is EU.Nets.Lab.Smartpos.Sdk.Payload.PaymentResult)
                    {
                        printer.PrintPaymentSlip();
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Print failures are only logged and are not passed on to the caller.
                PluginLogger.Log(MelveDex.Domain.LoggingLevel.Error, "Could not print receipts: " + ex.Message);
            }
            finally
            {
                // Freed in finally so the printer is released even after an error. The null check
                // covers GetInstance throwing or returning null.
                printer?.Free();
            }
        }
        #endregion

        #region Private methods
        private void OnConnectionStatusChanged(ConnectionStatus status)
        {
            if (this.connectionStatus != status)
            {
                this.connectionStatus = status;
                // The field is updated before handlers run, so a throwing handler leaves the new
                // status set and skips the log line.
                this.ConnectionStatusChanged?.Invoke(status);
                PluginLogger.Log(MelveDex.Domain.LoggingLevel.Information, "Connection status updated to:" + status.ToString());
            }
        }
        #endregion
    }
}

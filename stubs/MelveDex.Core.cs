// Stand-in for the host's MelveDex.Core library, which no registry serves: only the services
// that the plug-in and its host example call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using MelveDex.Domain;
using MelveDex.Domain.EFT;
using MelveDex.Domain.ExternalAccessoryManagement;

namespace MelveDex.Core
{
    /// <summary>
    /// A named, in-memory store of settings.
    /// </summary>
    public class SettingsService : ISettingsService
    {
        private readonly List<Setting> settings = new List<Setting>();

        public string Name { get; }

        public SettingsService(string name)
        {
            Name = name;
        }

        public void AddSetting(Setting setting)
        {
            settings.Add(setting);
        }

        public IList<Setting> GetSettings()
        {
            return settings.AsReadOnly();
        }

        public bool GetValueBool(SettingType key)
        {
            Setting setting = Find(key);
            return Convert.ToBoolean(setting.Value ?? setting.DefaultValue, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Converts the value to the setting's type, then lets the setting verify it.
        /// </summary>
        public void SetValue(SettingType key, object value)
        {
            Setting setting = Find(key);
            if (setting.IsReadOnly)
                throw new InvalidOperationException($"Setting {key} is read-only.");

            object typed;
            switch (setting.Type)
            {
                case DataType.Bool: typed = Convert.ToBoolean(value, CultureInfo.InvariantCulture); break;
                case DataType.DateTime: typed = Convert.ToDateTime(value, CultureInfo.InvariantCulture); break;
                default: typed = Convert.ToString(value, CultureInfo.InvariantCulture); break;
            }
            if (setting.VerifyValue != null && !setting.VerifyValue(typed))
                throw new ArgumentException($"Value {value} is not valid for setting {key}.");
            setting.Value = typed;
        }

        /// <summary>
        /// Accepts a DateTime, or a value whose text parses as a date.
        /// </summary>
        public static bool ValidateDate(object value)
        {
            return value is DateTime || DateTime.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, DateTimeStyles.None, out _);
        }

        private Setting Find(SettingType key)
        {
            Setting setting = settings.Find(s => s.Key == key);
            if (setting == null)
                throw new KeyNotFoundException($"No setting {key} in {Name}.");
            return setting;
        }
    }

    /// <summary>
    /// Passes each line to the log service set, if any.
    /// </summary>
    public class Logger
    {
        private ILogService logService;

        public void SetLogService(ILogService logService)
        {
            this.logService = logService;
        }

        public void Log(LoggingLevel loggingLevel, string message)
        {
            logService?.Log(loggingLevel, message);
        }
    }

    public static class InterfaceService
    {
        /// <summary>
        /// The interface types that a plug-in serves, found from what it hands out.
        /// </summary>
        public static Task<List<InterfaceTypes>> GetTypesAsync(IEAManagement plugin)
        {
            return Task.Run(() =>
            {
                var types = new List<InterfaceTypes>();
                if (plugin.GetEFT() != null)
                    types.Add(InterfaceTypes.EFT);
                return types;
            });
        }
    }

    public class CurrencyCodeService
    {
        public static CurrencyCodeService Instance { get; } = new CurrencyCodeService();

        /// <summary>
        /// Maps an ISO 4217 letter or number code to CurrencyCode; Invalid when it is unknown.
        /// </summary>
        public CurrencyCode GetCurrencyCode(string isoCode)
        {
            return Enum.TryParse(isoCode, true, out CurrencyCode code) && Enum.IsDefined(code) ? code : CurrencyCode.Invalid;
        }
    }

    public static class ReceiptService
    {
        public static void CreateLine(string line, ref Receipt receipt)
        {
            if (receipt.Lines == null)
                receipt.Lines = new List<string>();
            receipt.Lines.Add(line);
        }
    }
}

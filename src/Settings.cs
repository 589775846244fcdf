/*
 * Registers four settings on the settings service it is given and returns that same instance. Two
 * read-only entries carry a description and a release date. Two editable booleans control
 * automatic receipt printing on the terminal and whether a card holder signature is required. A
 * separate line-width check signals bad input by throwing rather than by returning false.
 */
namespace MelveDex.Plugin.Nets.SmartPOS
{
    using System;
    using MelveDex.Core;
    using MelveDex.Domain;
    using MelveDex.Domain.ExternalAccessoryManagement;
    using SettingType = MelveDex.Domain.ExternalAccessoryManagement.SettingType;

    static class Settings
    {
        internal static ISettingsService CreateSettings(ISettingsService settingsService)
        {
            settingsService.AddSetting(new Setting
            {
                Key = SettingType.PluginDescription,
                Description = "Plugin Description",
                DefaultValue = "The Nets SmartPOS plugin uses app to app communication",
                Type = DataType.String,
                VerifyValue = value => { return true; },
                Required = true,
                SensitiveData = false,
                IsReadOnly = true
            });

            settingsService.AddSetting(new Setting
            {
                Key = SettingType.ReleaseDate,
                Description = "Release date",
                DefaultValue = new DateTime(2021, 6, 8),
                Type = DataType.DateTime,
                VerifyValue = SettingsService.ValidateDate,
                Required = true,
                SensitiveData = false,
                IsReadOnly = true
            });

            // Editable and on by default, and its validator returns true for any input.
            settingsService.AddSetting(new Setting
            {
                Key = SettingType.AutoPrint,
                Description = "Automatically print receipts on terminal",
                DefaultValue = true,
                Type = DataType.Bool,
                VerifyValue = value => { return true; },
                Required = true,
                SensitiveData = false,
                IsReadOnly = false
            });

            // Editable and off by default, so signatures are not required unless changed.
            settingsService.AddSetting(new Setting
            {
                Key = SettingType.RequireSignature,
                Description = "Require card holder signature on receipts",
                DefaultValue = false,
                Type = DataType.Bool,
                VerifyValue = value => { return true; },
                Required = true,
                SensitiveData = false,
                IsReadOnly = false
            });

            // This is the same object passed in, now holding the four additions.
            return settingsService;
        }

        /// <summary>
        /// Accepts a value only if its string form parses as an integer above 10, so "12" returns
        /// true, while "10" and "abc" each throw ArgumentException.
        /// </summary>
        static bool ValidateReceiptLineWidth(object value)
        {
            var parseSuccess = Int32.TryParse(value.ToString(), out var result);

            if (!parseSuccess) {
                throw new ArgumentException("Line width must be an integer value.");
            }

            if (result <= 10) {
                throw new ArgumentException("Line width must be larger than 10");
            }

            if (result > Int32.MaxValue) {
                throw new ArgumentException("Line width can't be bigger than " + Int32.MaxValue + ".");
            }

            return true;
        }
    }
}

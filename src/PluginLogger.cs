/*
 * Sends plugin log messages to two places: a Logger held by one static instance, whose output can
 * be redirected with SetLogService, and the Android log under a fixed tag. The Android priority is
 * chosen from the message's level.
 */
using MelveDex.Core;
using MelveDex.Domain;
using Android.Util;

namespace MelveDex.Plugin.Nets.SmartPOS
{
    internal class PluginLogger
    {
        /*
         * To redirect logging output from native EngineLibrary logging methods, use a LogService such as the one included in MelveDex.Android to implement ILogService.
         */
        private Logger logger;
        /// <summary>
        /// Created when the type is initialised, so the static Log and SetLogService work without
        /// any setup call.
        /// </summary>
        private static PluginLogger pluginLogger = new PluginLogger();
        public PluginLogger()
        {
            logger = new Logger();
        }

        public static void SetLogService(ILogService logService)
        {
            pluginLogger.logger.SetLogService(logService);
        }

        public static void Log(LoggingLevel loggingLevel, string message)
        {
            pluginLogger.logger.Log(loggingLevel, message);

            // The level is prefixed to the text, so a Debug message "x" is written as "Debug - x".
            var logString = $"{loggingLevel} - {message}";
            switch (loggingLevel)
            {
                case LoggingLevel.Debug:
                    Android.Util.Log.Debug("MelveDex_Android", logString);
                    break;
                case LoggingLevel.Error:
                // Error and Fatal both map to Android's error priority, so the prefix is what
                // tells them apart.
                case LoggingLevel.Fatal:
                    Android.Util.Log.Error("MelveDex_Android", logString);
                    break;
                case LoggingLevel.Verbose:
                    Android.Util.Log.Verbose("MelveDex_Android", logString);
                    break;
                case LoggingLevel.Warning:
                    Android.Util.Log.Warn("MelveDex_Android", logString);
                    break;
                // Info and any level without its own case are written at Android's info priority.
                default:
                    Android.Util.Log.Info("MelveDex_Android", logString);
                    break;
            }
        }
    }
}

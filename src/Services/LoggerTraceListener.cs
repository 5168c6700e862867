/*
 * Trace listener that forwards log entries to a logging service. It acts only on LogInfo objects
 * passed to Write(object), and writes an entry only when the configuration's LogVerbosity flag is
 * set, is not "OFF", and is at or above the entry's verbosity.
 */
namespace Agilent.CalTest.Common.Services
{
    using System;
    using System.Diagnostics;
    using Agilent.Apa.MfgTools.MfgUtils;
    using Agilent.CalTest.ModuleCommon;
    
    public class LoggerTraceListener : TraceListener
    {
        ILoggingService mLogger;
        IConfigurationService mConfig;

        public LoggerTraceListener(ILoggingService logger, IConfigurationService config)
        {
            mLogger = logger;
            mConfig = config;
        }

        /// <summary>
        /// Plain string writes are discarded; only LogInfo objects reach the logger.
        /// </summary>
        public override void Write(string message)
        {
        }

        public override void WriteLine(string message)
        {
        }

        public override void Write(object o)
        {
            if (o is LogInfo)
            {
                LogInfo info = (LogInfo)o;

                //insure that the level of logging is currently enabled in the UI
                LogVerbosityEnum currentVerbosity = LogVerbosityEnum.OFF;
                try
                {
                    string verbosityStr = mConfig.GetFlag("LogVerbosity");
                    // A missing flag or "OFF" suppresses every entry. A value that fails to parse
                    // leaves the level at OFF for the comparison below.
                    if (verbosityStr != null && verbosityStr.Equals("OFF", StringComparison.InvariantCultureIgnoreCase) == false)
                    {
                        try
                        {
                            currentVerbosity = (LogVerbosityEnum)Enum.Parse(typeof(LogVerbosityEnum), mConfig.GetFlag("LogVerbosity"), true);
                        }
                        catch { }
                        //if the current logging is lower than, continue, else don't log it
                        if (currentVerbosity >= info.Verbosity)
                        {
                            // Any exception from the configuration or logging service is caught
                            // below, so tracing never stops the caller.
                            mLogger.WriteLog(String.Format("{0}\n", info.Text));
                        }
                    }
                }
                catch
                {
                //logger service not available, so don't break the program over this
                }
            }
        }
    }
}

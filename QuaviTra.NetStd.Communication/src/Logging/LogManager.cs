/*
 * Hands out named loggers from one shared factory that starts as an NLog factory and can be
 * swapped at run time. Loggers created earlier, such as those held in static readonly fields, keep
 * the factory they were made from.
 */
using Microsoft.Extensions.Logging;
using NLog.Extensions.Logging;
using System;

namespace QuaviTra.NetStd.Communication.Logging
{
    /// <summary>
    /// Default instance of <see cref="ILoggerFactory" />.
    /// </summary>
    public static class LogManager
    {
        private static ILoggerFactory _loggerFactory = new NLogLoggerFactory();

        public static void SetLoggerFactory(ILoggerFactory factory)
        {
            _loggerFactory = factory ?? throw new ArgumentNullException(nameof(factory));
        }

        public static ILogger GetLogger(string name)
        {
            return _loggerFactory.CreateLogger(name);
        }
    }
}

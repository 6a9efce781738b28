/*
 * Adapts a log4net ILog to the application's ILogger. Debug, Error and Warn messages go unchanged
 * to the wrapped instance.
 */
using log4net;

namespace ComputerGuard.Common.Logging
{
    public class LoggerOnLog4Net : ILogger
    {
        private ILog log;

        public LoggerOnLog4Net(ILog log)
        {
            this.log = log;
        }

        public void Debug(string message)
        {
            log.Debug(message);
        }

        public void Error(string message)
        {
            log.Error(message);
        }

        public void Warn(string message)
        {
            log.Warn(message);
        }
    }
}

/*
 * ILogger that discards every message, for places where no log output is wanted.
 */
namespace ComputerGuard.Common.Logging
{
    public class NullLogger : ILogger
    {
        public void Debug(string message)
        {
        }

        public void Error(string message)
        {
        }

        public void Warn(string message)
        {
        }
    }
}

/*
 * Declares a logging contract with debug, error and warning methods.
 */
namespace ComputerGuard.Common.Logging
{
    public interface ILogger
    {
        void Debug(string message);
        void Error(string message);
        void Warn(string message);
    }
}

/*
 * Declares one contract that turns a relative file name into a path.
 */
namespace ComputerGuard.Common
{
    public interface IHostingApp
    {
        string MapPath(string relativeFileName);
    }
}

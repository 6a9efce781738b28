/*
 * Declares login, logout and role authorization operations plus properties exposing the current
 * login state.
 */
namespace ComputerGuard.Common.Services
{
    public interface IAuthService
    {
        LoginDetails CurrentLogin { get; }
        LoginDetails CurrentLoginUnsafe { get; }
        bool IsLoggedIn { get; }

        bool Login(string userName, string password, bool rememberMe);
        
        void Logout();

        void Authorize(string roles);
    }
}

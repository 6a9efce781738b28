/*
 * Named error codes with explicit integer values running from 1 to 15.
 */
namespace ComputerGuard.Common
{
    public enum ErrorCode
    {
        /// <summary>
        /// Values start at 1, so default(ErrorCode), which is 0, matches no member.
        /// </summary>
        InternalServerError = 1,
        ServerNotAvailable = 2,
        InvalidHttpRequest = 3,
        InvalidUserNameOrPassword = 4,
        SSNNotFound = 5,
        NoDefaultProject = 6,
        DBError = 7,
        ReportWasNotFound = 8,
        SSNAlreadyExists = 9,
        CardNumberAlreadyExists = 10,
        PrintServerNotAvailable = 11,
        UserIsNotLoggedIn = 12,
        HttpError = 13,
        NavigationFailed = 14,
        NotAuthorized = 15
    }
}

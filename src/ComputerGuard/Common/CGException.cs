/*
 * Exception that carries an ErrorCode next to its message, so callers can branch on the code
 * instead of the text.
 */
using System;

namespace ComputerGuard.Common
{
    public class CGException : Exception
    {
        private ErrorCode errCode;

        public CGException(ErrorCode errCode, string message) : base(message)
        {
            this.errCode = errCode;
        }

        public ErrorCode ErrorCode
        {
            get { return errCode; }
        }
    }
}

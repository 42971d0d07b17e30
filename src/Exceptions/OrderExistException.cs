/*
 * Public exception with no extra members; the single-string constructor hands its text to
 * Exception as the message.
 */
using System;

namespace ValsaTor.Exceptions
{
    public class OrderExistException : Exception
    {
        public OrderExistException()
        {
        }

        public OrderExistException(string key, string value)
        {
        }

        public OrderExistException(string message)
            : base(message)
        {
        }
    }
}

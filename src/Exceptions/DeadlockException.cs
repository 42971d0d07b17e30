/*
 * Internal exception that can carry a RestfulResponse next to its message. Only the (message,
 * response) constructor fills that property; the other constructors leave it null.
 */
using ValsaTor.Helpers;
using System;

namespace ValsaTor.Exceptions
{
    class DeadlockException : Exception
    {
        public DeadlockException()
        {
        }

        public DeadlockException(string key, string value)
        {
        }

        public DeadlockException(string message)
            : base(message)
        {
        }

        public DeadlockException(string message, RestfulResponse response)
        : base(message)
        {
            restfulResponse = response;
        }

        public RestfulResponse restfulResponse { get; set; }
    }
}

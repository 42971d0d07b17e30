/*
 * Internal exception that can hold a RestfulResponse along with its message. The (message,
 * response) constructor sets both; the other constructors leave the response null, so a catcher
 * should check it before use.
 */
using ValsaTor.Helpers;
using System;

namespace ValsaTor.Exceptions
{
    class OrderLinesNotPostedException : Exception
    {
        public OrderLinesNotPostedException()
        {
        }

        public OrderLinesNotPostedException(string key, string value)
        {
        }

        public OrderLinesNotPostedException(string message)
            : base(message)
        {
        }
        public OrderLinesNotPostedException(string message, RestfulResponse response)
        : base(message)
        {
            restfulResponse = response;
        }

        public RestfulResponse restfulResponse { get; set; }

    }
}

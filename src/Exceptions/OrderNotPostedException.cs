/*
 * Internal exception pairing a message with an optional RestfulResponse. Only the (message,
 * response) constructor sets restfulResponse; every other constructor leaves it null, so check it
 * before reading.
 */
using ValsaTor.Helpers;
using System;

namespace ValsaTor.Exceptions
{
    class OrderNotPostedException : Exception
    {
        public OrderNotPostedException()
        {
        }

        public OrderNotPostedException(string key, string value)
        {
        }

        public OrderNotPostedException(string message)
            : base(message)
        {
        }
        public OrderNotPostedException(string message, RestfulResponse response)
        : base(message)
        {
            restfulResponse = response;
        }

        public RestfulResponse restfulResponse { get; set; }
    }
}

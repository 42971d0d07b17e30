/*
 * Internal exception type with no members of its own; the single-string constructor forwards its
 * text to Exception as the message.
 */
using System;

namespace ValsaTor.Exceptions
{
    class OrderNumberNotFoundInMapping : Exception
    {

        public OrderNumberNotFoundInMapping()
        {
        }

        public OrderNumberNotFoundInMapping(string key, string value)
        {
        }

        public OrderNumberNotFoundInMapping(string message)
            : base(message)
        {
        }
    }
}

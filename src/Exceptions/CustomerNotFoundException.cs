/*
 * Internal exception type with no extra state; the single-string constructor hands its text
 * straight to Exception.
 */
using System;

namespace ValsaTor.Exceptions
{
    class CustomerNotFoundException : Exception
    {
        public CustomerNotFoundException()
        {
        }

        public CustomerNotFoundException(string key, string value)
        {
        }

        public CustomerNotFoundException(string message)
            : base(message)
        {
        }
    }
}

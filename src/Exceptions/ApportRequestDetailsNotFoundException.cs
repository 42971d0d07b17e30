/*
 * Internal exception type adding nothing beyond Exception; a message given to the single-string
 * constructor is forwarded to the base class.
 */
using System;

namespace ValsaTor.Exceptions
{
    class ApportRequestDetailsNotFoundException : Exception
    {
        public ApportRequestDetailsNotFoundException()
        {
        }

        public ApportRequestDetailsNotFoundException(string key, string value)
        {
        }

        public ApportRequestDetailsNotFoundException(string message)
            : base(message)
        {
        }
    }
}

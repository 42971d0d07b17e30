/*
 * Internal exception type with no members of its own; the single-string constructor passes its
 * text to Exception as the message.
 */
using System;

namespace ValsaTor.Exceptions
{
    class ApportRequestCouldBeMapped : Exception
    {

        public ApportRequestCouldBeMapped()
        {
        }

        public ApportRequestCouldBeMapped(string key, string value)
        {
        }

        public ApportRequestCouldBeMapped(string message)
            : base(message)
        {
        }
    }
}

/*
 * Internal exception type adding no state; the single-string constructor sets the base message.
 */
using System;

namespace ValsaTor.Exceptions
{
    class UnknownDocumentType : Exception
    {
        public UnknownDocumentType()
        {
        }

        public UnknownDocumentType(string key, string value)
        {
        }

        public UnknownDocumentType(string message)
            : base(message)
        {
        }
    }
}

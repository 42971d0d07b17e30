/*
 * Internal exception type holding only a message, which the single-string constructor passes to
 * Exception.
 */
using System;

namespace ValsaTor.Exceptions
{
    class WarehouseDocumentNotFound : Exception
    {
        public WarehouseDocumentNotFound()
        {
        }

        public WarehouseDocumentNotFound(string key, string value)
        {
        }

        public WarehouseDocumentNotFound(string message)
            : base(message)
        {
        }
    }
}

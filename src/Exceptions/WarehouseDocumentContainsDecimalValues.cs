/*
 * Internal exception type with no extra members; a message passed to the single-string constructor
 * is forwarded to the base Exception.
 */
using System;

namespace ValsaTor.Exceptions
{
    class WarehouseDocumentContainsDecimalValues : Exception
    {
        public WarehouseDocumentContainsDecimalValues()
        {
        }

        public WarehouseDocumentContainsDecimalValues(string key, string value)
        {
        }

        public WarehouseDocumentContainsDecimalValues(string message)
            : base(message)
        {
        }
    }
}

/*
 * Public exception type, usable outside this assembly; the single-string constructor sets the
 * message.
 */
using System;

namespace ValsaTor.Exceptions
{
    public class ItemNotFoundException : Exception
    {
        public ItemNotFoundException()
        {
        }

        public ItemNotFoundException(string key, string value)
        {
        }

        public ItemNotFoundException(string message)
            : base(message)
        {
        }
    }
}

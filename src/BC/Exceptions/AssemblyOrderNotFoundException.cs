/*
 * Exception raised when an assembly order cannot be found; only the message-taking constructor
 * passes text on to the base Exception.
 */
using System;

namespace ValsaTor.BC.Exceptions
{
    public class AssemblyOrderNotFoundException : Exception
    {

        public AssemblyOrderNotFoundException()
        {
        }

        public AssemblyOrderNotFoundException(string key, string value)
        {
        }


        public AssemblyOrderNotFoundException(string message) : base(message)
        {
        }
    }
}

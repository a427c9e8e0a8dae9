// Replaces the Renlerio.Core package for this library: only the members that Renlerio.CalcEngine calls.
using System;

namespace Renlerio.Core.Exceptions
{
    /// <summary>
    /// Thrown when something looked up is not there.
    /// </summary>
    public class NotFoundException : Exception
    {
        public NotFoundException(string message) : base(message)
        {
        }
    }
}

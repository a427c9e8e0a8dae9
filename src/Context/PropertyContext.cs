/*
 * Records the .NET type of a property, as returned by ConfigContext.TryGetProperty.
 */
using System;

namespace Renlerio.CalcEngine.Context
{
    public class PropertyContext
    {
        public Type Type { get; set; }
    }
}

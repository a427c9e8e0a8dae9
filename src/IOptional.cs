/*
 * Exposes whether a value is present and that value as an untyped object.
 */
using Newtonsoft.Json;

namespace Renlerio.CalcEngine
{
    public interface IOptional
    {
        bool HasValue { get; }
        object ValueAsObject { get; }
    }
}

// Replaces the Renlerio.Core package for this library: only the members that Renlerio.CalcEngine calls.
using System;

namespace Renlerio.Core
{
    /// <summary>
    /// A named indexer whose reads and writes go to the getter and setter it is built from.
    /// </summary>
    public class IndexedProperty<TKey, TValue>
    {
        private readonly Func<TKey, TValue> _getter;
        private readonly Action<TKey, TValue> _setter;

        public IndexedProperty(Func<TKey, TValue> getter, Action<TKey, TValue> setter)
        {
            _getter = getter;
            _setter = setter;
        }

        public TValue this[TKey key]
        {
            get => _getter(key);
            set => _setter(key, value);
        }
    }
}

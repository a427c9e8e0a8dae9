using Newtonsoft.Json;
using System;
using System.Diagnostics;

namespace Renlerio.CalcEngine
{
    /// <summary>
    /// Represent a null, empty, or unspecified (missing) value
    /// </summary>
    [DebuggerDisplay("{ToString()}")]
    public class Optional : Optional<object>
    {
        /// <summary>
        /// Creates an instance for a given value
        /// </summary>
        /// <param name="value"></param>
        public Optional(object value)
            : base(value)
        { }

        /// <summary>
        /// Creates an optional that does not have a value
        /// </summary>
        private Optional()
            : base()
        { }

        /// <summary>
        /// Returns an optional that does not have a value
        /// </summary>
        public static Optional Empty { get; } = new Optional();

        /// <summary>
        /// Convenience routine to quickly check if something is an optional
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static bool IsOptional(object obj) => Optional<object>.IsOptional(obj);
    }

    /// <summary>
    /// Represent a null, empty, or unspecified (missing) value
    /// </summary>
    [DebuggerDisplay("{ToString()}")]
    public class Optional<T> : IOptional
    {
        /// <summary>
        /// This field keeps the default of T when there is no value. The Value property is the
        /// guard that stops that default from being read as real data.
        /// </summary>
        private readonly T _value;

        /// <summary>
        /// Creates an instance with a value
        /// </summary>
        /// <param name="value"></param>
        public Optional(T value)
        {
            _value = value;
            // HasValue is true even when the value given is null. So a value that was set to null
            // stays different from an empty optional.
            HasValue = true;
        }

        /// <summary>
        /// Creates an optional that does not have a value
        /// </summary>
        protected Optional()
        {
            HasValue = false;
        }

        /// <summary>
        /// Indicates if a value was defined
        /// </summary>
        public bool HasValue { get; }

        /// <summary>
        /// Returns an optional that does not have a value
        /// </summary>
        public static Optional<T> Empty { get; } = new Optional<T>();

        /// <summary>
        /// This goes through Value, so it also throws when HasValue is false.
        /// </summary>
        public object ValueAsObject => Value;

        /// <summary>
        /// Raw value if defined
        /// </summary>
        public T Value
        {
            get
            {
                if (!HasValue)
                {
                    throw new InvalidOperationException("Value is not defined when HasValue is false.");
                }

                return _value;
            }
        }

        /// <summary>
        /// Convenience routine to quickly check if something is an optional
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static bool IsOptional(object obj)
        {
            // This walks the base types, so subclasses such as the non-generic Optional count as
            // optionals. A null input returns false.
            var isOptional = IsInstanceOfGenericType(typeof(Optional<>), obj);

            Diagnostics.Spew.WriteLine(() => $"=== IsOptional() => {isOptional}");

            return isOptional;
        }

        /// <summary>
        /// Convenience routine to quickly turn a value into an optional with value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Optional<T> ToOptional(T value) => new Optional<T>(value);

        /// <summary>
        /// Readable value
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Example output: "Optional<Int32>/HasValue(5)". A value that was set to null shows as
            // "HasValue()".
            return "Optional<" + typeof(T).Name + ">" + (HasValue == false ? "/NoValue" : "/HasValue(" + _value?.ToString() + ")");
        }

        private static bool IsInstanceOfGenericType(Type genericType, object instance)
        {
            Type type = instance?.GetType();
            while (type != null)
            {
                if (type.IsGenericType &&
                    type.GetGenericTypeDefinition() == genericType)
                    return true;
                type = type.BaseType;
            }
            return false;
        }
    }
}

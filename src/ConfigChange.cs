namespace Renlerio.CalcEngine
{
    /// <summary>
    /// Represents a change in data to be applied to a configuration, either value as the result of a property reference, or as a definition
    /// </summary>
    public class ConfigChange
    {
        /// <summary>
        /// Default constructor, meant for deserialization
        /// </summary>
        public ConfigChange()
        { }

        /// <summary>
        /// Initializes a new instance with specified references to change
        /// </summary>
        /// <param name="selectionPath"></param>
        /// <param name="value"></param>
        public ConfigChange(string selectionPath, object value)
            : this(new SelectionPath(selectionPath), value)
        { }

        /// <summary>
        /// Initializes a new instance with specified references to change
        /// </summary>
        /// <param name="selectionPath"></param>
        /// <param name="value"></param>
        public ConfigChange(SelectionPath selectionPath, object value)
        {
            // The path is stored as given, so nothing here checks it. A path built from a string
            // has already passed parsing, but one passed in directly may be invalid or null.
            this.SelectionPath = selectionPath;
            // Value is kept as an object and not converted. Whatever reads the change decides what
            // type it must be.
            this.Value = value;
        }

        /// <summary>
        /// Selection path for change, including a property reference if applicable
        /// </summary>
        public SelectionPath SelectionPath { get; set; }

        /// <summary>
        /// Value to set on the selection path's corresponding property or selection, if applicable
        /// </summary>
        public object Value { get; set; }
    }
}

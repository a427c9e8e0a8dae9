/*
 * Holds a configuration as a sorted map of category keys to categories. Each category maps
 * selection keys to selections, and each selection maps property keys to values. Reads and writes
 * go through SelectionPath values, which are either full category/selection/property paths or
 * selectionless category/property paths. The private SetSelectionPathValue and delete helpers do
 * the container work: writes create missing categories and selections, and live deletes remove
 * emptied ones. Special marker values share the property slots, so tracked deletes store a
 * pending-delete marker and recalculation marks store a needs-recalculation marker that
 * GetProperty turns into exceptions. Merge applies another ConfigData onto this one and mirrors
 * each change into extra containers.
 */
using Renlerio.CalcEngine.Diagnostics;
using Renlerio.CalcEngine.Exceptions;
using Renlerio.CalcEngine.SpecialValues;
using Renlerio.Core;
using Renlerio.Core.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renlerio.CalcEngine.Data
{
    /// <summary>
    /// A dictionary of categories for a configuration, which in turn
    /// are dictionaries of selections, each selection having
    /// its own dictionary of properties.
    /// </summary>
    public class ConfigData : SortedDictionary<string, CategoryData>
    {
        /// <summary>
        /// Consulted by GetProperty only when the resolved value is null. It is never null after
        /// construction, because the constructor supplies a default handler.
        /// </summary>
        private readonly ISpecialDataHandler _specialDataHandler;
        /// <summary>
        /// Chooses how DeleteProperty works. False removes the property, and the single-path
        /// overload cascades; true overwrites it with the pending-delete marker so the deletion can
        /// be merged later. Log lines show it as "tracked" or "live".
        /// </summary>
        private bool _trackChanges;

        public ConfigData() : this(false, null) { }
        public ConfigData(ISpecialDataHandler specialDataHandler) : this(false, specialDataHandler) { }
        /// <summary>
        /// Both shorter constructors land here, so tracking starts off unless requested.
        /// </summary>
        public ConfigData(bool trackChanges, ISpecialDataHandler specialDataHandler = null)
        {
            _trackChanges = trackChanges;
            _specialDataHandler = specialDataHandler ?? new DefaultSpecialDataHandler();
            // Gives string-keyed access by parsing each key into a SelectionPath and routing it
            // through the path indexer. Reads therefore follow GetProperty rules, including
            // throwing when a full path is missing, and writes follow SetProperty rules, including
            // DataChanged.
            Properties = new IndexedProperty<string, object>(
                key => this[new SelectionPath(key)],
                (key, value) => { this[new SelectionPath(key)] = value; }
                );
        }

        /// <summary>
        /// Raised only by SetProperty, and only when the stored value actually changed. Writes made
        /// by SetRuleFormula, InitProperty and the in-place marker writes of MarkForRecalculate and
        /// tracked deletes don't raise it.
        /// </summary>
        public event EventHandler<DataChangedEventArgs> DataChanged;

        public IndexedProperty<string, object> Properties { get; }

        /// <summary>
        /// Reference by path to get a property value or to set its value.
        /// </summary>
        public object this[SelectionPath selectionPath]
        {
            // Reading as object means any marker other than needs-recalculation raises
            // SpecialValueException, and a missing full path throws NotFoundException.
            get => GetProperty<object>(selectionPath);
            set => SetProperty(selectionPath, value);
        }

        /// <summary>
        /// Turns tracking of changes on or off.
        /// </summary>
        public void SetTrackChanges(bool trackChanges)
        {
            // Only affects deletes made after the call; markers already stored stay as they are.
            this._trackChanges = trackChanges;
        }

        /// <summary>
        /// A simple convenience when setting multiple values
        /// </summary>
        /// <param name="selectionPathValues">A dictionary of selection paths and property data values</param>
        public ConfigData SetProperties(Dictionary<string, object> selectionPathValues)
        {
            // Each entry goes through SetProperty, so every changed value raises its own
            // DataChanged. Returning this allows chained calls.
            foreach (var k in selectionPathValues)
                this[new SelectionPath(k.Key)] = k.Value;
            return this;
        }

        /// <summary>
        /// Simply tell if such a property exists.
        /// </summary>
        public bool HasProperty(SelectionPath selectionPath)
        {
            // A property holding the pending-delete marker counts as absent, so after a tracked
            // delete this returns false even though the slot still exists.
            return selectionPath.IsValidFor(ConfigLevel.SelectionProperty)
                && TryGetProperty(selectionPath, out var value)
                && !SpecialValueUtility.Is(value, SpecialValue.PendingDelete);
        }

        /// <summary>
        /// Besides the result, hands back whichever containers were found. If only the category
        /// exists, category is set and selection is null. If the category is missing or the path is
        /// not a full property path, both are null. InitSelectionPathValue relies on these to reuse
        /// existing containers.
        /// </summary>
        public bool HasProperty(SelectionPath selectionPath, out CategoryData category,out SelectionData selection)
        {
            var result = false;
            category = null;
            selection = null;
            if (selectionPath.IsValidFor(ConfigLevel.SelectionProperty))
            {
                if (TryGetValue(selectionPath.CategoryKey, out category))
                {

                    if(category.TryGetValue(selectionPath.SelectionKey, out selection))
                    {
                        result = selection.TryGetValue(selectionPath.PropertyKey, out var value)
                     && !SpecialValueUtility.Is(value, SpecialValue.PendingDelete);
                    }
                  
                }
               
            }
            else
                return false;

            return result;
        }

        /// <summary>
        /// There is no level check here, so a selectionless path is answered from the selection
        /// that TryGetProperty settles on.
        /// </summary>
        public bool PropertyIsDeleted(SelectionPath selectionPath)
        {
            return TryGetProperty(selectionPath, out var v)
                && SpecialValueUtility.Is(v, SpecialValue.PendingDelete);
        }
        public bool PropertyIsRecalc(SelectionPath selectionPath)
        {
            return TryGetProperty(selectionPath, out var v)
                && SpecialValueUtility.Is(v, SpecialValue.NeedsRecalculation);
        }

        /// <summary>
        /// Simply tell if such a selection exists.
        /// </summary>
        public bool HasSelection(SelectionPath selectionPath)
        {
            // The selection must exist, but it may hold no properties or only marker values.
            return selectionPath.IsValidFor(ConfigLevel.Selection)
                && TryGetValue(selectionPath.CategoryKey, out var category)
                && category.ContainsKey(selectionPath.SelectionKey);
        }

        /// <summary>
        /// Returns null instead of throwing when the path is not at selection level or any
        /// container is missing.
        /// </summary>
        public SelectionData TryGetSelection(SelectionPath selectionPath)
        {
            if (selectionPath.IsValidFor(ConfigLevel.Selection) 
                && TryGetValue(selectionPath.CategoryKey, out var category) 
                && category.TryGetValue(selectionPath.SelectionKey,out var selectionData))
                return selectionData;
            return null;
        }

        /// <summary>
        /// Simply tell if the category contains selections.
        /// </summary>
        public bool HasCategory(SelectionPath selectionPath)
        {
            return selectionPath.IsValidFor(ConfigLevel.Category)
                && ContainsKey(selectionPath.CategoryKey);
        }

        /// <summary>
        /// Simply tell if the category contains selections.
        /// </summary>
        public bool HasCategory(string categoryKey)
        {
            // Blank or whitespace keys are rejected before the lookup, so they never match a
            // category.
            return !string.IsNullOrWhiteSpace(categoryKey)
                && ContainsKey(categoryKey);
        }

        /// <summary>
        /// Get the count of selections for the category.
        /// </summary>
        public int GetSelectionCount(string categoryKey)
        {
            // A missing category gives 0 rather than an error.
            if (!TryGetValue(categoryKey, out var category))
                return 0;
            return category.Count;
        }

        /// <summary>
        /// A deeper property existence check returning the value of the first found.
        /// </summary>
        public bool TryGetProperty(SelectionPath selectionPath, out object value)
        {
            // Both branches leave value null and return false when nothing matches.
            value = null;
            var result = false;
            // For a selectionless path, the selections are searched in sorted key order. The first
            // selection holding the property sets result, but the search only stops at a non-null
            // value. For example, if selection 1 holds null and selection 2 holds 5, the result is
            // true with value 5. If both hold null, the result is true with value null.
            if (selectionPath.IsSelectionless)
            {
                if (TryGetValue(selectionPath.CategoryKey, out var category))
                {
                    foreach (var selectionKey in category.Keys.OrderBy(k => k))
                    {
                        var selection = category[selectionKey];
                        if (selection != null && selection.TryGetValue(selectionPath.PropertyKey, out value))
                        {
                            result = true;
                            if (value != null)
                                break;
                        }
                    }
                }
            }
            else if (selectionPath.IsValidFor(ConfigLevel.SelectionProperty)
                && TryGetValue(selectionPath.CategoryKey, out var category)
                && category.TryGetValue(selectionPath.SelectionKey, out var selection)
                && selection.TryGetValue(selectionPath.PropertyKey, out value))
            {
                result = true;
            }
            return result;
        }

        public T GetProperty<T>(SelectionPath selectionPath, bool useDefaultIfMissing = false)
        {
            // The log text is built here and reused as the prefix of the result line below.
            var logStr = $"++ GetProperty<{typeof(T).Name}>(selectionPath:{selectionPath}, useDefaultIfMissing:{useDefaultIfMissing})";
            Spew.WriteLine(() => logStr);
            // A missing full path throws unless useDefaultIfMissing is set, in which case
            // default(T) is used. A selectionless path that matches nothing never throws and
            // carries on with a null value.
            if (!TryGetProperty(selectionPath, out var value) && !selectionPath.IsSelectionless)
            {
                if (!useDefaultIfMissing)
                    throw new NotFoundException(string.Format(CalcEngineAbstrationsStrings.PropertyNotFoundForPath, selectionPath));
                value = default(T);
            }

            // Markers act as errors. Needs-recalculation always throws RecalcNeededException, and
            // any other marker throws SpecialValueException unless T is string, in which case the
            // marker string itself is returned.
            if (SpecialValueUtility.TryGetSpecial(value, out var specialValue))
            {
                if (specialValue == SpecialValue.NeedsRecalculation)
                    throw new RecalcNeededException(selectionPath);
                else if (typeof(T) != typeof(string))
                    throw new SpecialValueException(selectionPath, specialValue);
            }

            // A stored bool read as double becomes 1.0 or 0.0, so a true flag can be used in
            // arithmetic.
            if(value is bool b)
            {
                if( typeof(T) == typeof(double))
                {
                    value = b ? 1.0 : 0.0;
                }
            }

            T result;
            // Only a null value is offered to the special data handler. If the handler reports one
            // for this path and T, that handler's result replaces the cast.
            if (value == null && _specialDataHandler.PropertyHasSpecialNullHandler<T>(selectionPath, out var specialNullHandler))
            {
                Spew.WriteLine(() => $"{logStr} [special null handling found for path '{selectionPath}']");
                result = specialNullHandler.Invoke(selectionPath);
            }
            else
                result = (T)(value ?? default(T));

            // Strings are logged through DescribeString so that null, empty and ordinary text can
            // be told apart.
            Spew.WriteLine(() => $"{logStr} ==> {(result == null ? "(null)" : result is string s ? DescribeString<T>(s) : result.ToString())}");
            return result;
        }

        /// <summary>
        /// Return all the properties from the matching selections in the category.
        /// </summary>
        public T[] GetPropertySet<T>(SelectionPath selectionPath, bool useDefaultIfMissing = false)
        {
            var logStr = $"++ GetPropertySet<{typeof(T).Name}>(selectionPath:{selectionPath}, useDefaultIfMissing:{useDefaultIfMissing})";
            Spew.WriteLine(() => logStr);
            // A null path, a path not valid at selectionless category level, or a missing category
            // gives an empty array rather than an error.
            if (selectionPath == null
                || !selectionPath.IsValidFor(ConfigLevel.CategorySelectionless) 
                || !TryGetValue(selectionPath.CategoryKey, out var category))
            {
                Spew.WriteLine(() => $"{logStr} ==> {nameof(Array)}.{nameof(Array.Empty)}()");
                return System.Array.Empty<T>();
            }

            // Produces one element per selection, in the category's own enumeration order. A
            // selection lacking the property throws NotFoundException unless useDefaultIfMissing
            // is set, and markers are handled as in GetProperty. Unlike GetProperty, there is no
            // bool-to-double conversion and no special null handler.
            var resultArray = category.Values.Select(selection =>
            {
                if (!selection.TryGetValue(selectionPath.PropertyKey, out var value))
                {
                    if (!useDefaultIfMissing)
                        throw new NotFoundException(string.Format(CalcEngineAbstrationsStrings.PropertyNotFoundForPath, selectionPath));
                    value = default(T);
                }
                if (SpecialValueUtility.TryGetSpecial(value, out var specialValue))
                {
                    if (specialValue == SpecialValue.NeedsRecalculation)
                        throw new RecalcNeededException(selectionPath);
                    else if (typeof(T) != typeof(string))
                        throw new SpecialValueException(selectionPath, specialValue);
                }
                return (T)(value ?? default(T));
            }).ToArray();
            // Writes one log line per element, indexed from 0 and padded to two characters.
            Spew.WriteLine(resultArray.Select((v, i) => $"{logStr} ==> [{ i,2}] {v}"));
            return resultArray;
        }

        /// <summary>
        /// Return the component parts of a selection path.
        /// </summary>
        public PropertyReference GetPropertyReference(SelectionPath selectionPath)
        {
            // The splitting is done by the path itself; this wrapper only adds logging.
            var result = selectionPath.GetPropertyReference();
            Spew.WriteLine(() => $"++ GetPropertyReference(selectionPath:{selectionPath}) ==> {result}");
            return result;
        }

        /// <summary>
        /// Update or add an individual property and its level of parent selections and categories.
        /// </summary>
        /// <param name="value">any value, including null, or a special string</param>
        public bool SetProperty<T>(SelectionPath selectionPath, T value)
        {
            // Accepts a full property path or a selectionless category path. Any other path throws
            // FormatException before any container is created.
            if(!selectionPath.IsValidFor(ConfigLevel.SelectionProperty) && !selectionPath.IsValidFor(ConfigLevel.CategorySelectionless))
                throw new FormatException(string.Format(CalcEngineAbstrationsStrings.SelectionPathInvalidForProperty, selectionPath));
            // Only a real change raises DataChanged. Writing an equal value, even as a different
            // convertible type, is silent and returns false.
            var wasChanged = SetSelectionPathValue(selectionPath, value);
            if (wasChanged)
                DataChanged?.Invoke(this, new DataChangedEventArgs {SelectionPath = new SelectionPath(selectionPath)});
            return wasChanged;
        }

        /// <summary>
        /// Update or add an individual property and its level of parent selections and categories.
        /// </summary>
        /// <param name="value">any value, including null, or a special string</param>
        public void InitProperty<T>(SelectionPath selectionPath, T value)
        {
            // Uses the same path rule as SetProperty, but the value is written without a change
            // check and without raising DataChanged.
            if (!selectionPath.IsValidFor(ConfigLevel.SelectionProperty) && !selectionPath.IsValidFor(ConfigLevel.CategorySelectionless))
                throw new FormatException(string.Format(CalcEngineAbstrationsStrings.SelectionPathInvalidForProperty, selectionPath));
            InitSelectionPathValue(selectionPath, value);
        }

        /// <summary>
        /// Writes go straight to SetSelectionPathValue, so rule formula updates never raise
        /// DataChanged.
        /// </summary>
        public bool SetRuleFormula(SelectionPath selectionPath, object value)
        {
            if (!selectionPath.IsRuleFormula())
                throw new FormatException(string.Format(CalcEngineAbstrationsStrings.SelectionPathInvalidForRuleFormula, selectionPath));
            // Only a bool or a value the special-value utility recognises is accepted; anything
            // else throws ArgumentException naming its type.
            if (!(value is bool) && !SpecialValueUtility.IsSpecial(value))
                throw new ArgumentException(
                    string.Format(CalcEngineAbstrationsStrings.ValueTypeInvalidForRuleFormula, value?.GetType()), nameof(value));
            return SetSelectionPathValue(selectionPath, value);
        }

        /// <summary>
        /// Delete an individual selection and any properties.
        /// </summary>
        public bool DeleteSelection(SelectionPath selectionPath)
        {
            // Selection deletes always remove immediately and cascade to the category, whatever
            // the tracking setting.
            if(!selectionPath.IsValidFor(ConfigLevel.Selection))
                throw new FormatException(string.Format(CalcEngineAbstrationsStrings.SelectionPathInvalidForSelection, selectionPath));
            return DeleteSelectionActualWithCascade(selectionPath);
        }

        /// <summary>
        /// Delete an individual property and its level of parent selections and categories.
        /// </summary>
        public bool DeleteProperty(SelectionPath selectionPath)
        {
            if(!selectionPath.IsValidFor(ConfigLevel.SelectionProperty))
                throw new FormatException(string.Format(CalcEngineAbstrationsStrings.SelectionPathInvalidForProperty, selectionPath));
            // With tracking off, the property is removed and emptied selections and categories go
            // with it. With tracking on, only the marker is written.
            if (!_trackChanges)
                return DeletePropertyActualWithCascade(selectionPath);
            return DeletePropertyTracked(selectionPath);
        }

        /// <summary>
        /// Delete an individual property and its level of parent selections and categories.
        /// ALSO return if the selection itself is now empty one there nothing was deleted.
        /// </summary>
        public bool DeleteProperty(SelectionPath selectionPath, out bool selectionEmptied)
        {
            // The out flag starts false and is only set on the live branch. The tracked branch
            // leaves it false because nothing is removed.
            selectionEmptied = false;
            if(!selectionPath.IsValidFor(ConfigLevel.SelectionProperty))
                throw new FormatException(string.Format(CalcEngineAbstrationsStrings.SelectionPathInvalidForProperty, selectionPath));
            // Live deletes here don't cascade, so an emptied selection stays in place and the
            // caller decides what to do with it, as Merge does.
            if (!_trackChanges)
                return DeletePropertyActual(selectionPath, out selectionEmptied);
            return DeletePropertyTracked(selectionPath);
        }

        /// <summary>
        /// Delete an individual property and its level of parent selections and categories.
        /// </summary>
        public bool DeleteProperties(params string[] selectionPaths)
        {
            // Each string is parsed into a SelectionPath before deleting.
            return DeleteProperties(selectionPaths.Select(s => new SelectionPath(s)));
        }

        /// <summary>
        /// Delete an individual property and its level of parent selections and categories.
        /// </summary>
        public bool DeleteProperties(params SelectionPath[] selectionPaths)
        {
            // The cast selects the IEnumerable overload instead of calling this params overload
            // again.
            return DeleteProperties((IEnumerable<SelectionPath>)selectionPaths);
        }

        /// <summary>
        /// Delete an individual property and its level of parent selections and categories.
        /// </summary>
        public bool DeleteProperties(IEnumerable<SelectionPath> selectionPaths)
        {
            var wasDeleted = false;
            // Every path is processed even after one succeeds. The result is true if any single
            // delete changed the data.
            foreach (var selectionPath in selectionPaths)
            {
                if (DeleteProperty(selectionPath))
                    wasDeleted = true;
            }
            return wasDeleted;
        }

        /// <summary>
        /// Set a property to indicate it needs to be recalculated
        /// before it's accessed.
        /// Return true if the data was actually changed.
        /// </summary>
        public bool MarkForRecalculate(SelectionPath selectionPath)
        {
            var wasChanged = false;
            // There is no level check up front. An existing property is overwritten in place with
            // the marker, which doesn't raise DataChanged, and one already marked counts as
            // unchanged.
            if (TryGetValue(selectionPath.CategoryKey, out var category)
                && category.TryGetValue(selectionPath.SelectionKey, out var selection)
                && selection.TryGetValue(selectionPath.PropertyKey, out var value))
            {
                if (!SpecialValueUtility.Is(value, SpecialValue.NeedsRecalculation))
                {
                    wasChanged = true;
                    selection[selectionPath.PropertyKey] = SpecialValueStrings.NeedsRecalculation;
                }
            }
            else
            {
                // A missing property is created holding the marker through SetProperty, which
                // validates the path and raises DataChanged.
                wasChanged = true;
                SetProperty(selectionPath, SpecialValueStrings.NeedsRecalculation);
            }

            return wasChanged;
        }

        /// <summary>
        /// Merges the changes at the selection property level only.
        /// </summary>
        public List<SelectionPath> Merge(ConfigData changes, 
            out List<SelectionPath> deletedSelections, params ConfigData[] syncData)
        {
            Spew.WriteLine(() => $"** [{(_trackChanges ? "tracked" : "live"),-7}] vvv---MERGE---vvv");

            deletedSelections = new List<SelectionPath>();
            var affectedPaths = new List<SelectionPath>();

            // Each incoming property is applied on its own. A pending-delete marker becomes a
            // DeleteProperty and any other value a SetProperty. Only changes that took effect are
            // mirrored into syncData and returned in affectedPaths.
            foreach (var changedCategory in changes)
            {
                foreach (var selection in changedCategory.Value)
                {
                    foreach (var property in selection.Value)
                    {
                        var selectionPath = new SelectionPath(changedCategory.Key, selection.Key, property.Key);
                        if (SpecialValueUtility.Is(property.Value, SpecialValue.PendingDelete))
                        {
                            // Uses the non-cascading overload so an emptied selection can be
                            // reported. With tracking on, this only writes the marker and never
                            // reports an emptied selection.
                            if (DeleteProperty(selectionPath, out var selectionIsEmpty))
                            {
                                foreach (var container in syncData)
                                    container.DeleteProperty(selectionPath);
                                affectedPaths.Add(selectionPath);
                                if (selectionIsEmpty)
                                {
                                    // The parent of a property path is its selection path. That
                                    // selection is left in this data and listed for the caller to
                                    // remove.
                                    var deletedSelection = selectionPath.GetParent();
                                    deletedSelections.Add(deletedSelection);
                                    Spew.WriteLine(() => $"** [{(_trackChanges ? "tracked" : "live"),-7}] (Pending) Deleting selection (adding to list): {deletedSelection}");
                                }
                            }
                        }
                        else if (SetProperty(selectionPath, property.Value))
                        {
                            foreach (var container in syncData)
                                container.SetProperty(selectionPath, property.Value);
                            affectedPaths.Add(selectionPath);
                        }
                    }
                }
            }

            Spew.WriteLine(() => $"** [{(_trackChanges ? "tracked" : "live"),-7}] ^^^---MERGE---^^^");
            Spew.WriteLine(() => $"** [{(_trackChanges ? "tracked" : "live"),-7}] affectedPaths ({affectedPaths.Count}): {string.Join(", ", affectedPaths.Select(p => p.ToString()).OrderBy(p => p))}");

            return affectedPaths;
        }

        public SelectionPath ResolvePath(SelectionPath selectionPath, PropertyReference propertyReference)
        {
            SelectionPath resolvedPath = null;
            // Relative and aggregate references are resolved against the current path by the path
            // itself.
            if (propertyReference.IsRelative || propertyReference.IsInAggregateContext)
            {
                resolvedPath = selectionPath.For(propertyReference);
            }
            else if (TryGetValue(propertyReference.CategoryKey, out var category))
            {
                // A reference into the current path's category, matched ignoring case, keeps the
                // current selection. A reference into another category takes that category's first
                // enumerated selection key. For example, from category A selection 2, a property
                // in A resolves to A selection 2, and a property in B resolves to B's first
                // selection.
                if (string.Equals(selectionPath.CategoryKey, propertyReference.CategoryKey, StringComparison.OrdinalIgnoreCase))
                    resolvedPath = new SelectionPath(selectionPath.CategoryKey, selectionPath.SelectionKey, propertyReference.PropertyKey);
                else
                {
                    var selectionKey = category.Keys.FirstOrDefault();
                    resolvedPath = new SelectionPath(propertyReference.CategoryKey, selectionKey, propertyReference.PropertyKey);
                }
            }
            // Null when the reference is absolute and its category is missing.
            return resolvedPath;
        }

        public List<SelectionPath> GetAllSelectionPaths()
        {
            // Every stored property becomes one full path, including properties holding null or
            // markers.
            return this.SelectMany(
                category => category.Value.SelectMany(
                    selection => selection.Value.Keys.Select(
                        propertyKey =>
                            new SelectionPath(category.Key, selection.Key, propertyKey)
                        ))).ToList();
        }

        public IEnumerable<(SelectionPath, object)> GetAllSelectionPathValues(
            Func<(SelectionPath, object), bool> filter)
        {
            // The query is lazy, so the filter runs during enumeration against the live
            // dictionaries. Adding or removing categories while enumerating throws, as with any
            // SortedDictionary.
            return this.SelectMany(
                category => category.Value.SelectMany(
                    selection => selection.Value.Select(
                        kvp =>
                            (selectionPath: new SelectionPath(category.Key, selection.Key, kvp.Key), value: kvp.Value)
                        ))).Where(filter);
        }

        /// <summary>
        /// Return all selection paths existing for the <see cref="PropertyReference"/>.
        /// </summary>
        public List<SelectionPath> GetSelectionPaths(IEnumerable<string> categories,
            PropertyReference propertyReference)
        {
            // Categories unrelated to the reference are dropped, and each remaining one expands to
            // one path per selection.
            return categories.Where(propertyReference.IsRelatedTo)
                .SelectMany(c => GetSelectionPaths(c, propertyReference.PropertyKey)).ToList();
        }

        /// <summary>
        /// Convert selection-less paths to a list of relevant full selection paths, if any exist.
        /// </summary>
        public List<SelectionPath> GetSelectionPaths(string categoryKey, string propertyKey)
        {
            List<SelectionPath> paths = null;
            if (TryGetValue(categoryKey, out var category))
            {
                // Builds one path per existing selection, whether or not that selection holds the
                // property, so reads on these paths can still throw NotFoundException.
                paths = category
                    .Select(selectionEntry => new SelectionPath(categoryKey, selectionEntry.Key, propertyKey)).ToList();
            }

            // A missing category yields an empty list, never null.
            return paths ?? new List<SelectionPath>();
        }

        /// <summary>
        /// Convert selection-less paths to a list of relevant full selection paths, if any exist.
        /// If the path already references a selection, then it is returned directly if it has such a property.
        /// </summary>
        public List<SelectionPath> ExpandSelectionPaths(SelectionPath selectionPath)
        {
            List<SelectionPath> paths = null;
            // Any other level, including selectionless paths, expands through the category's
            // selections.
            if (selectionPath.ConfigLevel == ConfigLevel.SelectionProperty)
            {
                // We test for selection property existence in case the path is to a pending-delete property
                // in which case we expand to nothing, otherwise we'd toss a recalc exception.
                if (HasProperty(selectionPath))
                    paths = new List<SelectionPath> {selectionPath};
            }
            else
                paths = GetSelectionPaths(selectionPath.CategoryKey, selectionPath.PropertyKey);
            return paths ?? new List<SelectionPath>();
        }

        public void InitRuleFormula(string formulaId)
        {
            // The rule formula category is created on demand with a single selection keyed 1,
            // which the formula methods here all use.
            if (!TryGetValue(SelectionPath.RuleFormulaCategoryKey, out var category))
            {
                category = new CategoryData {[1] = new SelectionData()};
                Add(SelectionPath.RuleFormulaCategoryKey, category);
            }
            // Sets the entry to null, overwriting any existing value. The write is direct, so no
            // DataChanged is raised.
            category[1][formulaId] = null;
        }

        public void InitRuleFlagFormula(string optionId)
        {
            if (!TryGetValue(SelectionPath.RuleFormulaCategoryKey, out var category))
            {
                category = new CategoryData {[1] = new SelectionData()};
                Add(SelectionPath.RuleFormulaCategoryKey, category);
            }
            // Flag formulas live in the same selection as formulas. They are keyed by the option
            // id with a fixed prefix to keep them apart from plain formula ids.
            category[1]["_RF_" + optionId] = null;
        }

        public void InitializeRuleFlagProperty(string optionId, string propertyId)
        {
            // Goes through SetProperty, so the built path must be a valid property path and a
            // newly created entry raises DataChanged.
            SetProperty<object>(SelectionPath.MakeForRuleFlagPropertyValue(optionId, propertyId), null);
        }

        public void InitProperties(IEnumerable<SelectionPath> selectionPaths)
        {
            // Uses the path indexer, so existing values are overwritten with null and each change
            // raises DataChanged.
            foreach (var path in selectionPaths)
                this[path] = null;
        }

        public bool TryGetRuleFormulaValue(string formulaId, out object value)
        {
            value = null;
            // Returns false when the category, selection 1 or the formula id is missing. A stored
            // null still returns true.
            return TryGetValue(SelectionPath.RuleFormulaCategoryKey, out var category)
                   && category.TryGetValue(1, out var selection)
                   && selection.TryGetValue(formulaId, out value);
        }

        public string ToDebugString()
        {
            // The lines are joined with CRLF.
            return string.Join("\r\n", GetDebugLines());
        }

        internal IEnumerable<string> GetDebugLines()
        {
            // Categories come out in sorted key order. A null category prints as (null); otherwise
            // its own debug lines follow, indented three spaces.
            foreach (var c in this)
            {
                if(c.Value == null)
                    yield return $"\"{c.Key}\" -> (null)";
                else
                {
                    yield return $"\"{c.Key}\" ->";
                    foreach (var s in c.Value.GetDebugLines())
                        yield return $"   {s}";
                }
            }
        }

        private bool AreDifferent<T>(object currentValue, T newValue)
        {
            // A convertible current value is converted to T before comparing, so equal numbers of
            // different types count as unchanged. For example, a stored int 1 against a new double
            // 1.0 gives false. A non-convertible value is cast to T directly. A value that can't be
            // converted or cast to T, such as a marker string read as a number, is different.
            try
            {
                // A null current value counts as unchanged only when the new value is also null.
                return currentValue == null ? newValue != null
                    : (currentValue is IConvertible ?
                        !EqualityComparer<T>.Default.Equals((T)Convert.ChangeType(currentValue, typeof(T)), newValue) :
                        !EqualityComparer<T>.Default.Equals((T)currentValue, newValue));
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                return true;
            }
        }

        private bool DeleteSelectionActualWithCascade(SelectionPath selectionPath)
        {
            // The removal is logged even when the selection was absent. The category is removed as
            // soon as it has no selections left.
            var deleted = false;
            var categoryKey = selectionPath.CategoryKey;
            if (TryGetValue(selectionPath.CategoryKey, out var category))
            {
                deleted = category.Remove(selectionPath.SelectionKey);
                Spew.WriteLine(() => $"** [{(_trackChanges ? "tracked" : "live"),-7}] Deleted selection: {categoryKey}/{selectionPath.SelectionKey}  ({category.Count} remain)");
                if (!category.Any())
                {
                    Remove(categoryKey);
                    Spew.WriteLine(() => $"** [{(_trackChanges ? "tracked" : "live"),-7}] Deleted category {categoryKey}  ({Count} remain)");
                }
            }
            return deleted;
        }

        private bool DeletePropertyActualWithCascade(SelectionPath selectionPath)
        {
            var wasDeleted = false;
            if (TryGetValue(selectionPath.CategoryKey, out var category)
                && category.TryGetValue(selectionPath.SelectionKey, out var selection))
            {
                // Removing the last property removes the selection, which in turn can remove the
                // category. The result reflects only the property removal.
                wasDeleted = selection.Remove(selectionPath.PropertyKey);
                Spew.WriteLine(() => $"** [{(_trackChanges ? "tracked" : "live"),-7}] Deleted property {selectionPath}? {wasDeleted}  ({selection.Count} remain)");
                if (!selection.Any())
                {
                    DeleteSelectionActualWithCascade(selectionPath.GetParent());
                }
            }
            return wasDeleted;
        }

        private bool DeletePropertyActual(SelectionPath selectionPath, out bool selectionEmptied)
        {
            selectionEmptied = false;

            var wasDeleted = false;
            if (TryGetValue(selectionPath.CategoryKey, out var category) 
                && category.TryGetValue(selectionPath.SelectionKey, out var selection))
            {
                wasDeleted = selection.Remove(selectionPath.PropertyKey);
                Spew.WriteLine(() => $"** [{(_trackChanges ? "tracked" : "live"),-7}] Deleted property {selectionPath}? {wasDeleted}  ({selection.Count} remain)");
                // Reports emptiness without removing anything, leaving the empty selection in
                // place.
                selectionEmptied = !selection.Any();
            }
            return wasDeleted;
        }

        private bool DeletePropertyTracked(SelectionPath selectionPath)
        {
            bool wasChanged = false;
            if (TryGetValue(selectionPath.CategoryKey, out var category) 
                && category.TryGetValue(selectionPath.SelectionKey, out var selection)
                && selection.TryGetValue(selectionPath.PropertyKey, out var value))
            {
                // An existing property gets the marker in place without raising DataChanged. One
                // that is already marked counts as unchanged.
                if (!SpecialValueUtility.Is(value, SpecialValue.PendingDelete))
                {
                    wasChanged = true;
                    selection[selectionPath.PropertyKey] = SpecialValueStrings.PendingDelete;
                }
            }
            else
            {
                // A missing property is created holding the marker, so the delete still shows up
                // when this data is merged elsewhere. SetProperty validates the path and raises
                // DataChanged.
                wasChanged = true;
                SetProperty(selectionPath, SpecialValueStrings.PendingDelete);
            }

            return wasChanged;
        }

        private bool SetSelectionPathValue<T>(SelectionPath selectionPath, T value)
        {
            bool wasChanged = false;
            if (!TryGetValue(selectionPath.CategoryKey, out var category))
            {
                category = new CategoryData();
                // The base indexer writes the inherited string-keyed dictionary directly.
                base[selectionPath.CategoryKey] = category;
                Spew.WriteLine(() => $"** [{(_trackChanges ? "tracked" : "live"),-7}] Added category: {selectionPath.CategoryKey}");
            }
            if (!category.TryGetValue(selectionPath.SelectionKey, out var selection))
            {
                selection = new SelectionData();
                category[selectionPath.SelectionKey] = selection;
                Spew.WriteLine(() => $"** [{(_trackChanges ? "tracked" : "live"),-7}] Added selection: {selectionPath.CategoryKey}/{selectionPath.SelectionKey}");
            }
            // An existing value is only replaced when AreDifferent says so. A new property always
            // counts as a change, even when its value is null.
            if (selection.TryGetValue(selectionPath.PropertyKey, out var existingValue))
            {
                if (AreDifferent(existingValue, value))
                {
                    selection[selectionPath.PropertyKey] = value;
                    wasChanged = true;
                }
            }
            else
            {
                selection[selectionPath.PropertyKey] = value;
                wasChanged = true;
            }

            return wasChanged;
        }

        private void InitSelectionPathValue<T>(SelectionPath selectionPath, T value)
        {
            // Testing just to make sure it doesn't exist, but this isn't the most
            // effecient scenario for initializing many properties.
            if(HasProperty(selectionPath, out var category, out var selection))
                throw new InvalidOperationException($"Cannot initialize property that already exists:  {selectionPath}");
            // A property holding the pending-delete marker isn't reported by HasProperty, so
            // initializing overwrites the marker instead of throwing. A category found by
            // HasProperty is reused; otherwise a new one is stored under the category key.
            if (category == null)
            {
                category = new CategoryData();
                base[selectionPath.CategoryKey] = category;
                Spew.WriteLine(() => $"** [{(_trackChanges ? "tracked" : "live"),-7}] Added category: {selectionPath.CategoryKey}");
            }

            // The selection is reused the same way when HasProperty found it.
            if (selection == null)
            {
                selection = new SelectionData();
                category[selectionPath.SelectionKey] = selection;
                Spew.WriteLine(() => $"** [{(_trackChanges ? "tracked" : "live"),-7}] Added selection: {selectionPath.CategoryKey}/{selectionPath.SelectionKey}");
            }

            // We assume the property doesn't exist already...
            selection[selectionPath.PropertyKey] = value;

            Spew.WriteLine(() => $"** [{(_trackChanges ? "tracked" : "live"),-7}] Initialized property value: {selectionPath} = {value?.ToString() ?? "(null)"}");
        }

        internal static string DescribeString<T>(string s)
        {
            // Produces log text that tells a null string, an empty string and ordinary text apart,
            // wrapping ordinary text in double quotes.
            return s == null ? "(null string)" : s == string.Empty ? "(empty string)" : '"' + s + '"';
        }
    }
}

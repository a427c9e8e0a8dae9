using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Renlerio.CalcEngine.Data
{
    /// <summary>
    /// The data associated with a category in the calculation model.
    ///
    /// A category can have multiple selections, held within a dictionary
    /// indexed by the selection's ID.
    ///
    /// </summary>
    public class CategoryData : IDictionary<int, SelectionData>, ICollection<KeyValuePair<int, SelectionData>>, IEnumerable<KeyValuePair<int, SelectionData>>, IEnumerable
    {
        /// <summary>
        /// The keys are kept sorted so Add can take the highest key from the end, and the shifting
        /// in Remove moves values in key order.
        /// </summary>
        readonly SortedDictionary<int, SelectionData> _dictionary;

        public CategoryData()
        {
            _dictionary = new SortedDictionary<int, SelectionData>();
        }

        /// <summary>
        /// Returns a collection of the selection IDs for this category.
        /// </summary>
        public ICollection<int> Keys => _dictionary.Keys;

        /// <summary>
        /// Returns a collection of the selections associated with this category.
        /// </summary>
        public ICollection<SelectionData> Values => _dictionary.Values;

        /// <summary>
        /// Returns the number of selections in this category.
        /// </summary>
        public int Count => _dictionary.Count;

        /// <summary>
        /// Indicates whether on not this category is read only.
        /// </summary>
        public bool IsReadOnly => false;

        /// <summary>
        /// Returns the last key (i.e., selection ID) in this collection.
        /// This is a special provision as this is the index of a
        /// select last choice / last occurrence selections
        /// </summary>
        internal int LastKey => _dictionary.Keys.LastOrDefault();

        public SelectionData this[int key]
        {
            get
            {
                return _dictionary[key];
            }
            set
            {
                // Keys start at 1. Only this indexer rejects zero and negative keys; the Add
                // overloads pass the key straight to the dictionary without this check.
                if (key <= 0) throw new ArgumentOutOfRangeException($"Key [{key}] is not permitted.");
                _dictionary[key] = value;
            }
        }

        public SelectionData this[string key]
        {
            // int.Parse throws on text that is not an integer.
            get => this[int.Parse(key)];
            set => this[int.Parse(key)] = value;
        }

        /// <summary>
        /// Adds a selection will a selection ID that is the next unused
        /// key.  That is, if there are three selections with IDs 1, 2, and
        /// 3, then the next ID will be 4 and the selection will be added
        /// with the next ID and will be returned.
        /// </summary>
        public int Add(SelectionData selection)
        {
            // LastKey gives 0 when the category is empty, so the first selection gets ID 1;
            // with keys 1, 2 and 5 the next ID is 6. This walks every key to reach the last one.
            var id = LastKey + 1;
            this[id] = selection;
            return id;
        }

        /// <summary>
        /// Adds a selection to the category using the specified
        /// ID / key.
        /// </summary>
        public void Add(int key, SelectionData value)
        {
            // A duplicate key throws, unlike the indexer, which overwrites.
            _dictionary.Add(key, value);
        }

        public bool ContainsKey(int key)
        {
            return _dictionary.ContainsKey(key);
        }

        /// <summary>
        /// Removes the selection using the specified ID.  This ID must
        /// be in the collection, of course.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool Remove(int key)
        {
            // remember the last key before removal as we have to
            // shift the values if we actually remove an item
            var lastKeyBeforeRemoval = LastKey;
            // The value of LastKey is saved before the removal, because removing the last key
            // changes it.
            var hasValueBeenRemoved = _dictionary.Remove(key);

            if (hasValueBeenRemoved)
            {
                // The IDs after the removed one are shifted down to close the gap; for example,
                // removing 2 from 1, 2, 3, 4 leaves 1, 2, 3, holding the old 1, 3, 4.
                ShiftValuesAfter(key, lastKeyBeforeRemoval);
            }

            return hasValueBeenRemoved;
        }

        public bool TryGetValue(int key, out SelectionData value)
        {
            return _dictionary.TryGetValue(key, out value);
        }

        public IEnumerator<KeyValuePair<int, SelectionData>> GetEnumerator()
        {
            return _dictionary.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(KeyValuePair<int, SelectionData> item)
        {
            _dictionary.Add(item.Key, item.Value);
        }

        public void Clear()
        {
            _dictionary.Clear();
        }

        public bool Remove(KeyValuePair<int, SelectionData> item)
        {
            // Only the key is used, so whatever value is stored under that key is removed even if
            // it differs from item.Value.
            return Remove(item.Key);
        }

        public bool Contains(KeyValuePair<int, SelectionData> item)
        {
            // This compares both the key and the value, using the value's equality.
            return _dictionary.Contains(item);
        }

        public void CopyTo(KeyValuePair<int, SelectionData>[] array, int arrayIndex)
        {
            _dictionary.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Internal method for generating a deep-generated debug output
        /// in TestAll's module level tests.
        /// </summary>
        internal IEnumerable<string> GetDebugLines()
        {
            foreach (var entry in _dictionary)
            {
                // A null selection prints as a marker instead of throwing on GetDebugLines.
                if (entry.Value == null)
                {
                    yield return $"\"{entry.Key}\" -> (null)";
                    continue;
                }
                else
                {
                    yield return $"\"{entry.Key}\" ->";
                    foreach (var selectionLines in entry.Value.GetDebugLines())
                    {
                        // Nested selection lines are indented three spaces under their key.
                        yield return $"   {selectionLines}";
                    }
                }
            }
        }

        /// <summary>
        /// When a selection is removed from the middle of this category, the IDs
        /// afterward need to be decremented to ensure that the IDs proceed 1, 2, 3, ...
        /// </summary>
        void ShiftValuesAfter(int key, int lastKeyBeforeRemoval)
        {
            // if the remove key is the last key there is no shifting
            if (key == lastKeyBeforeRemoval) return;

            // move each value after the removed key into its new key,
            // i.e., the value currently in key [k+1] gets transferred
            // to key [k] until we cover the end of the array
            for (var idx = key; idx < lastKeyBeforeRemoval; idx++)
            {
                // Each value moves down one key in ascending order, so no value is overwritten
                // before it has been copied; a gap in the keys moves down with them.
                if (_dictionary.TryGetValue(idx + 1, out var next))
                    _dictionary[idx] = next;
                else
                    _dictionary.Remove(idx);
            }

            // then, remove it as it's now covered by the value in key + 1
            // (or, the second to last key [n-1]).  Although this code
            // really only works for sorted dictionaries
            _dictionary.Remove(lastKeyBeforeRemoval);
        }
    }
}

/*
 * Provides a dictionary that Unity can save: at runtime all reads and writes go to an in-memory
 * Dictionary, and Unity's serialization callbacks copy it to and from an array of key-value pair
 * objects. Loading rebuilds the dictionary from the array; saving rebuilds the array from the
 * dictionary and pads it back to the length last loaded. Null checks on the inner dictionary make
 * each member act as empty when it is missing, and the writing members create it first. The pair
 * type is a third type parameter that must derive from SerializableKeyValuePair and have a
 * parameterless constructor, since saving creates pairs with new.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace com.RalleVel
{
    /// <summary>
    /// Non-generic base with no members, shared by every SerializableDictionary whatever its type
    /// arguments.
    /// </summary>
    public abstract class DrawableDictionary
    {
    }

    [Serializable]
    public class SerializableDictionary<TKey, TValue, TKeyValuePair>
            : DrawableDictionary, IDictionary<TKey, TValue>, ISerializationCallbackReceiver
                  where TKeyValuePair : SerializableKeyValuePair<TKey, TValue>, new()
    {

        /// <summary>
        /// The stored form; it may hold blank or duplicate-key entries that the dictionary does
        /// not.
        /// </summary>
        [SerializeField] private TKeyValuePair[] _elements;
        /// <summary>
        /// Array length seen at the last load, including blanks and duplicates, used to pad the
        /// array on save.
        /// </summary>
        private int _count;
        /// <summary>
        /// Live contents; not serialized itself and refilled from _elements after each load.
        /// </summary>
        [NonSerialized] private Dictionary<TKey, TValue> _dict = new Dictionary<TKey, TValue>();

        #region ICollection

        public int Count { get { return _dict != null ? _dict.Count : 0; } }

        public void Add(TKey key, TValue value)
        {
            if (_dict == null) _dict = new Dictionary<TKey, TValue>();
            // Dictionary.Add throws on a key already present; the indexer setter overwrites
            // instead.
            _dict.Add(key, value);
        }

        public bool ContainsKey(TKey key)
        {
            if (_dict == null) return false;
            return _dict.ContainsKey(key);
        }

        #endregion
        #region IDictionary

        public ICollection<TKey> Keys
        {
            get
            {
                if (_dict == null) _dict = new Dictionary<TKey, TValue>();
                return _dict.Keys;
            }
        }

        public bool Remove(TKey key)
        {
            if (_dict == null) return false;
            return _dict.Remove(key);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            if (_dict == null)
            {
                value = default(TValue);
                return false;
            }
            return _dict.TryGetValue(key, out value);
        }

        public ICollection<TValue> Values
        {
            get
            {
                if (_dict == null) _dict = new Dictionary<TKey, TValue>();
                return _dict.Values;
            }
        }

        public TValue this[TKey key]
        {
            get
            {
                // A missing dictionary throws the same exception as a missing key.
                if (_dict == null) throw new KeyNotFoundException();
                return _dict[key];
            }
            set
            {
                if (_dict == null) _dict = new Dictionary<TKey, TValue>();
                _dict[key] = value;
            }
        }

        #endregion
        #region ICollection<KeyValuePair>

        public void Clear()
        {
            if (_dict != null) _dict.Clear();
        }

        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item)
        {
            if (_dict == null) _dict = new Dictionary<TKey, TValue>();
            ((ICollection<KeyValuePair<TKey, TValue>>)_dict).Add(item);
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
        {
            if (_dict == null) return false;
            return ((ICollection<KeyValuePair<TKey, TValue>>)_dict).Contains(item);
        }

        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            if (_dict == null) return;
            ((ICollection<KeyValuePair<TKey, TValue>>)_dict).CopyTo(array, arrayIndex);
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            if (_dict == null) return false;
            return ((ICollection<KeyValuePair<TKey, TValue>>)_dict).Remove(item);
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly { get { return false; } }

        #endregion
        #region IEnumerable

        /// <summary>
        /// Returning the struct enumerator lets foreach over this type run without a boxed
        /// enumerator; the interface versions below return it boxed.
        /// </summary>
        public Dictionary<TKey, TValue>.Enumerator GetEnumerator()
        {
            if (_dict == null) return new Dictionary<TKey, TValue>.Enumerator();
            return _dict.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            if (_dict == null) return Enumerable.Empty<KeyValuePair<TKey, TValue>>().GetEnumerator();
            return _dict.GetEnumerator();
        }

        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator()
        {
            if (_dict == null) return Enumerable.Empty<KeyValuePair<TKey, TValue>>().GetEnumerator();
            return _dict.GetEnumerator();
        }

        #endregion
        #region ISerializationCallbackReceiver

        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            if (_elements != null)
            {
                // Creates _dict when deserialization left it null.
                if (_dict == null) _dict = new Dictionary<TKey, TValue>();
                _dict.Clear();
                for (var i = 0; i < _elements.Length; i++)
                {
                    // Pairs with a null key are skipped and a repeated key keeps its last value,
                    // so the dictionary can be smaller than the array. For example, keys a, null,
                    // a load as one entry holding the third value.
                    if (_elements[i].Key != null) _dict[_elements[i].Key] = _elements[i].Value;
                }
                // Counts every array slot, not just the loaded entries, so the save below can keep
                // the array length.
                _count = _elements.Length;
            }
        }

        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            // The array is rebuilt from the dictionary even when it is empty, so removing the last
            // entry in code is written back.
            if (_dict != null)
            {
                var enumerator = _dict.GetEnumerator();
                var list = new List<TKeyValuePair>();
                var i = 0;
                while (enumerator.MoveNext())
                {
                    // The parameterless constructor required of TKeyValuePair lets each entry get
                    // a fresh pair object.
                    var item = new TKeyValuePair();
                    item.Key = enumerator.Current.Key;
                    item.Value = enumerator.Current.Value;
                    list.Add(item);
                    i++;
                }

                // Pads the array with blank pairs back toward the last deserialized length. For
                // example, with 2 entries and a _count of 4, two blanks are appended, giving 4.
                // With 2 entries and a _count of 3, one blank is appended, giving 3.
                if (i < _count)
                {
                    for (var e = i; e < _count; e++)
                    {
                        // Blank pairs carry default keys; when the key type is a reference type
                        // they are null and the load above skips them.
                        list.Add(new TKeyValuePair());
                    }
                }
                // Replaces the stored array in dictionary enumeration order, followed by any
                // blanks.
                _elements = list.ToArray();
            }
        }
        #endregion
    }

    /// <summary>
    /// One stored entry; Unity writes its private fields through SerializeField.
    /// </summary>
    [Serializable]
    public class SerializableKeyValuePair<TKey, TValue>
    {
        [SerializeField] TKey _key;
        [SerializeField] TValue _value;

        public SerializableKeyValuePair()
        {
        }

        public SerializableKeyValuePair(TKey key, TValue value)
        {
            _key = key;
            _value = value;
        }

        public TKey Key
        {
            get { return _key; }
            set { _key = value; }
        }

        public TValue Value
        {
            get { return _value; }
            set { _value = value; }
        }

    }
}

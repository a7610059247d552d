using LibData;
using System.Collections.Generic;

namespace LibData
{
    /// <summary>
    /// Container-Klasse für einen Schlüssel und einer Liste mit Objekte vom Typ T
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class KeyValueContainer<T>
        where T : class, new()
    {
        /// <summary>
        /// Schlüssel
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Liste mit Objekten
        /// </summary>
        public List<T> Value { get; set; }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="key">Schlüssel</param>
        /// <param name="value">Liste mit Objekten</param>
        public KeyValueContainer(string key, List<T> value)
        {
            // The list is stored by reference without a copy; null is accepted for either
            // argument.
            Key = key;
            Value = value;
        }
    }
}

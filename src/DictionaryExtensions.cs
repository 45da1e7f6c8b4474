using System.Collections.Generic;

namespace QuaraNo.Cms.Testing.Host
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// True for a null dictionary or one without entries.
        /// </summary>
        public static bool IsEmpty<TKey, TValue>(this IDictionary<TKey, TValue> dictionary)
        {
            return dictionary == null || dictionary.Count == 0;
        }
    }
}

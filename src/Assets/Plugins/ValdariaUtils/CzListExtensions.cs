using System.Collections.Generic;

namespace Assets.Plugins.ValdariaUtils
{
    public static class CzListExtensions
    {
        /// <summary>
        /// A uniformly chosen element; throws on an empty list.
        /// </summary>
        public static T GetRandomElement<T>(this IList<T> list)
        {
            return list[UnityEngine.Random.Range(0, list.Count)];
        }
    }
}

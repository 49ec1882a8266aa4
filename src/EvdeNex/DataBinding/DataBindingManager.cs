/*
 * Keeps a static registry of one-way bindings from a named property of an IBindableObject to
 * setter callbacks. The first binding for a source subscribes to its OnPropertyChanged event, and
 * later changes are pushed to every setter bound to the changed property name. A new binding
 * receives the property's current value at once, read by reflection. Removing a source's last
 * binding unsubscribes from it and drops it from both collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Reflection;

namespace EvdeNex.DataBinding
{
	public static class DataBindingManager
	{
        #region types

        /// <summary>
        /// One binding: a source property name and the setter that receives its values; default
        /// struct equality compares these fields when RemoveBinding removes an entry.
        /// </summary>
        private struct SourceDestinationPair
        {
            public SourceDestinationPair(IBindableObject source, string sourcePropertyName, Action<object> destinationPropertySetter)
            {
                Source = source;
                SourcePropertyName = sourcePropertyName;
                DestinationPropertySetter = destinationPropertySetter;
            }

            public IBindableObject Source { get; set; }
            public string SourcePropertyName { get; set; }
            public Action<object> DestinationPropertySetter { get; set; }

            public void SetDestinationValue(object value)
            {
                if (DestinationPropertySetter != null)
                {
                    DestinationPropertySetter(value);
                }
            }
        }
        #endregion

        #region fields

        /// <summary>
        /// Mirrors the dictionary's keys and decides whether a source is already subscribed.
        /// </summary>
        private static HashSet<IBindableObject> _sources;
        private static Dictionary<IBindableObject, List<SourceDestinationPair>> _sourceDestinationPairs;
        #endregion

        #region constructors

        static DataBindingManager()
        {
            _sources = new HashSet<IBindableObject>();
            _sourceDestinationPairs = new Dictionary<IBindableObject, List<SourceDestinationPair>>();
        }
        #endregion

        #region fuctions

        // method handling OnPropertyChanged event
        private static void PropertyChangedHandler(IBindableObject sender, string propertyName, object value)
        {
            // Every setter bound to this property name gets the value.
            _sourceDestinationPairs[sender].FindAll(p => p.SourcePropertyName == propertyName).ForEach(pair => pair.SetDestinationValue(value));
        }

        // method that gets current value of source property
        private static object GetCurrentValue(object source, string sourcePropertyName)
        {
            // sourcePropertyName must name a public instance property of the source's runtime
            // type; otherwise GetProperty gives null and the next line throws.
            PropertyInfo propertyInfo = source.GetType().GetProperty(sourcePropertyName);
            return propertyInfo.GetValue(source, null);
        }

        // method that creates new binding
        public static void CreateNewBinding(IBindableObject source, string sourcePropertyName,
                                            Action<object> destinationPropertySetter)
        {
            if (!_sources.Contains(source))
            {
                _sources.Add(source);
                _sourceDestinationPairs.Add(source, new List<SourceDestinationPair>());
                source.OnPropertyChanged += PropertyChangedHandler;
            }
            _sourceDestinationPairs[source].Add(new SourceDestinationPair(source, sourcePropertyName, destinationPropertySetter));
            // Pushes the current value to every setter bound to this property on the source, not
            // only to the new one.
            PropertyChangedHandler(source, sourcePropertyName, GetCurrentValue(source, sourcePropertyName));
        }

        //method that removes binding
        public static void RemoveBinding(IBindableObject source, string sourcePropertyName,
                                            Action<object> destinationPropertySetter)
        {
            // The source must have at least one binding, or the indexer throws.
            var pairs = _sourceDestinationPairs[source];
            // The setter must be the same delegate (same method and target) as the bound one; a
            // new lambda does not match, Find then returns a default pair and nothing is removed.
            var pair = pairs.Find(p => p.SourcePropertyName == sourcePropertyName && p.DestinationPropertySetter == destinationPropertySetter);
            pairs.Remove(pair);
            if (pairs.Count == 0)
            {
                source.OnPropertyChanged -= PropertyChangedHandler;
                _sources.Remove(source);
                _sourceDestinationPairs.Remove(source);
            }
        }
        #endregion
    }
}

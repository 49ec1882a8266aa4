/*
 * Contract for objects that raise a change event with the sender, a property name and a value.
 */
using System;

namespace EvdeNex.DataBinding
{
	public interface IBindableObject
	{
		event Action<IBindableObject, string, object> OnPropertyChanged;
	}
}

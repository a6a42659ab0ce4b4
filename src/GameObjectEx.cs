/*
 * Extension methods that find components on a GameObject by an interface type. Both first check
 * that T really is an interface, logging an error and returning an empty result otherwise, then
 * filter every component on the object to those that implement T.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

/// <summary>
/// Doc: http://stackoverflow.com/questions/10295366/selecting-all-the-components-within-a-gameobject-by-a-generic-component
/// </summary>
public static class GameObjectEx
{
	/// <summary>
	/// Example: GameObject.GetInterface<ISpawnable>(); Replaces the ugly: (ISpawnable)GameObject.GetComponent(typeof(ISpawnable))
	///	Doc: http://stackoverflow.com/questions/5486954/closing-off-the-as-operator
	/// </summary>
	public static T GetInterface<T>(this GameObject inObj) where T : class
	{
		// Class types are rejected even though they satisfy the class constraint, so only
		// interfaces get through.
		if (!typeof(T).IsInterface) {
			Debug.LogError(typeof (T).ToString() + ": is not an actual interface!");
			return null;
		}
		
		// OfType keeps, in component order, each component that can be cast to T.
		var components = inObj.GetComponents<Component>().OfType<T>();
		// With no match, the caller gets null rather than an exception.
		if (components.Count() == 0) {
			return null;
		}

		return components.First();
	}
	
	public static IEnumerable<T> GetInterfaces<T>(this GameObject inObj) where T : class
	{
		if (!typeof(T).IsInterface) {
			Debug.LogError(typeof (T).ToString() + ": is not an actual interface!");
			return Enumerable.Empty<T>();
		}
		
		return inObj.GetComponents<Component>().OfType<T>();
	}
}

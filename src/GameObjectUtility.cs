/*
 * Extension helpers that walk a GameObject hierarchy depth-first, collect components from an
 * object and its descendants, build a slash-separated path name, and get or add components. The
 * enumerating methods use yield, so no object is visited until the result is iterated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GameObjectUtility
{
	public static IEnumerable<T> FindComponentsInChildren<T> (this Transform transform) where T : Component
	{
		// Enumerating a Transform yields its direct children, and the recursion reaches deeper
		// levels, each child before its own descendants. The starting transform itself is never
		// checked.
		foreach (Transform t in transform)
		{
			var childComponent = t.GetComponent<T>();
			// Unity's bool conversion on a Component is false when the component is missing or
			// destroyed.
			if (childComponent) 
				yield return childComponent;

			foreach (T c in t.FindComponentsInChildren<T>()) 
				yield return c;
		}
	}

	public static RectTransform GetOrAddRectTransform(this GameObject go)
	{
		var rectTransform = go.GetOrAddComponent<RectTransform>();
		// Stretches the rect to fill its parent: anchors at the parent's corners and a zero size
		// delta. This is applied even when the component already existed.
		rectTransform.anchorMax = Vector2.one;
		rectTransform.anchorMin = Vector2.zero;
		rectTransform.sizeDelta = Vector2.zero;
		return rectTransform;
	}

	public static IEnumerable<Component> GetAllComponents(this GameObject go, Type type)
	{
		foreach (var element in go.GetComponents(type))
		{
			if (element != null)
				yield return element;
		}

		// Components come from this object first, then from every descendant in the depth-first
		// order of GetAllChildren.
		foreach (var child in go.GetAllChildren())
		{
			foreach (var element in child.GetComponents(type))
			{
				if (element != null)
					yield return element;
			}
		}
	}

	public static IEnumerable<Component> GetAllComponents(this MonoBehaviour mono, Type type)
	{
		return mono.gameObject.GetAllComponents(type);
	}

	public static IEnumerable<T> GetAllComponents<T>(this GameObject go) where T : Component
	{
		foreach(var component in go.GetAllComponents(typeof(T)))
		{
			yield return component as T;
		}
	}

	public static IEnumerable<T> GetAllComponents<T>(this MonoBehaviour mono) where T : Component
	{
		return mono.gameObject.GetAllComponents<T>();
	}

	public static IEnumerable<GameObject> GetAllChildren(this MonoBehaviour mono)
	{
		return mono.gameObject.GetAllChildren();
	}

	public static IEnumerable<GameObject> GetAllChildren(this GameObject go)
	{
		for (int i = 0; i < go.transform.childCount; ++i)
		{
			var child = go.transform.GetChild(i).gameObject;
			yield return child;
			foreach (var c in child.GetAllChildren())
			{
				yield return c;
			}
		}
	}
	
	public static string GetGameObjectName(this GameObject go)
	{
		var name = go.name;
		while(go.transform.parent != null)
		{
			go = go.transform.parent.gameObject;
			// Example: "Hand" under "Arm" under the root "Body" gives "Body/Arm/Hand".
			name = go.name + "/" + name;
		}
		return name;
	}

	public static TComponentType GetOrAddComponent<TComponentType>(this GameObject go) where TComponentType : Component
	{
		TComponentType componentType = go.GetComponent<TComponentType>();
		if (!componentType)
			componentType = go.gameObject.AddComponent<TComponentType>();
		return componentType;
	}
}

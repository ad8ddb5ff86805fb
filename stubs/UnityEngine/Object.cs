// Stand-in for the Unity engine (UnityEngine.Object, ScriptableObject): destroyed objects compare equal to null,
// Destroy at the end of the frame, Instantiate as a deep copy of the object's hierarchy as Unity does for a prefab.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		internal string m_Name = "";
		internal bool m_Destroyed;

		public string name
		{
			get { return Owner.m_Name; }
			set { Owner.m_Name = value; }
		}

		Object Owner => this is Component c && (object)c.m_GameObject != null ? c.m_GameObject : this;

		public override string ToString() => name + " (" + GetType().FullName + ")";

		public override bool Equals(object other) => other is Object o ? this == o : other == null && this == null;

		public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.m_Destroyed, bNull = (object)b == null || b.m_Destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);

		public static implicit operator bool(Object o) => o != null;

		public static void Destroy(Object obj)
		{
			if (obj != null && !EngineLoop.pendingDestroy.Contains(obj))
				EngineLoop.pendingDestroy.Add(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (obj == null)
				return;
			if (obj is GameObject go)
				go.DestroyNow();
			else if (obj is Component c)
			{
				// Destroying a Transform does nothing here, while Unity refuses it with a logged
				// error that tells you to destroy the game object instead.
				if (!(c is Transform))
					c.m_GameObject.RemoveComponent(c);
			}
			else
				obj.m_Destroyed = true;
		}

		public static T Instantiate<T>(T original, Transform parent = null) where T : Object
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			var source = original as GameObject ?? (original as Component)?.m_GameObject;
			if (source == null)
			{
				// Other Objects, such as a ScriptableObject, are copied shallowly here, so their
				// lists and nested class fields stay shared with the original; Unity copies their
				// serialized data.
				var copy = (Object)original.MemberwiseClone();
				copy.m_Name += "(Clone)";
				return (T)copy;
			}
			var map = new Dictionary<Object, Object>();
			var root = CloneTree(source, parent, map);
			root.m_Name = source.m_Name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component)
					CopyFields(pair.Key, pair.Value, map, 0);
			foreach (var value in map.Values)
				if (value is GameObject go)
					go.building = false;
			EngineLoop.Changed();
			root.RefreshTree();
			return (T)(original is GameObject ? root : map[original]);
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.m_Name, (Transform)Activator.CreateInstance(source.transform.GetType(), true));
			go.m_Active = source.m_Active;
			map[source] = go;
			map[source.transform] = go.transform;
			if (parent != null)
				go.transform.Link(parent, parent.children.Count);
			foreach (var c in source.components)
				if (!(c is Transform))
					map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
			foreach (var child in source.transform.children)
				CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		// Serialized fields as Unity copies them: public or [SerializeField], not [NonSerialized], of a serializable type.
		static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
		{
			for (var t = source.GetType(); t != null && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType))
						f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray)
				return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return Serializable(t.GetGenericArguments()[0]);
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
					&& !(t.Namespace ?? "").StartsWith("System");
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null || value is string || value.GetType().IsValueType)
				return value;
			if (value is Object o)
				return map.TryGetValue(o, out var mapped) ? mapped : o;
			if (value is Array array)
			{
				var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
				return copy;
			}
			if (value is IList list)
			{
				var copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (var item in list)
					copy.Add(CopyValue(item, map, depth));
				return copy;
			}
			if (depth >= 10)
				return null;
			var type = value.GetType();
			var result = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
			CopyFields(value, result, map, depth + 1);
			return result;
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

		/// <summary>
		/// Awake and OnEnable are not called on the new instance here, unlike Unity's
		/// CreateInstance.
		/// </summary>
		public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
	}
}

// Stand-in for the Unity engine (UnityEngine.GameObject, Component, Behaviour, MonoBehaviour): components with
// Unity's lifecycle (Awake, OnEnable/OnDisable, Start, Update, OnDestroy found by name over the class hierarchy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool m_Active = true, building, dying;
		Transform m_Transform;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, Type.EmptyTypes)
		{
		}

		public GameObject(string name, params Type[] components)
			: this(name, components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform())
		{
			building = false;
			foreach (var type in components)
				if (type != typeof(Transform) && type != typeof(RectTransform))
					AddComponent(type);
		}

		internal GameObject(string name, Transform transform)
		{
			m_Name = name;
			building = true;
			Attach(transform);
			EngineLoop.objects.Add(this);
		}

		public Transform transform => m_Transform;
		public GameObject gameObject => this;
		public bool activeSelf => m_Active;
		public bool activeInHierarchy => m_Active && !dying && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (m_Active == value)
				return;
			m_Active = value;
			EngineLoop.Changed();
			RefreshTree();
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null)
					AddComponent(r.m_Type0);
			if (type == typeof(RectTransform))
			{
				if (!(transform is RectTransform))
					ReplaceTransform();
				return transform;
			}
			var c = Attach((Component)Activator.CreateInstance(type, true));
			EngineLoop.Changed();
			(c as Behaviour)?.Refresh();
			return c;
		}

		internal Component Attach(Component c)
		{
			c.m_GameObject = this;
			if (c is Transform t)
			{
				m_Transform = t;
				components.Insert(0, t);
			}
			else
				components.Add(c);
			if (c is MonoBehaviour mb)
				EngineLoop.behaviours.Add(mb);
			return c;
		}

		void ReplaceTransform()
		{
			var old = transform;
			var rt = new RectTransform { m_GameObject = this, m_LocalScale = old.m_LocalScale, parentTransform = old.parentTransform };
			rt.localPosition = old.localPosition;
			if (old.parentTransform != null)
				old.parentTransform.children[old.parentTransform.children.IndexOf(old)] = rt;
			rt.children.AddRange(old.children);
			foreach (var child in rt.children)
				child.parentTransform = rt;
			components[0] = m_Transform = rt;
			old.m_Destroyed = true;
		}

		internal void RemoveComponent(Component c)
		{
			if (c is Behaviour b)
			{
				b.Disable();
				if (b is MonoBehaviour mb && mb.awoken)
					mb.Send("OnDestroy");
			}
			components.Remove(c);
			c.m_Destroyed = true;
			EngineLoop.Changed();
		}

		public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public Component[] GetComponents(Type type) => components.Where(type.IsInstanceOfType).ToArray();
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
			Tree().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

		// This object and its descendants, depth first, parents before children.
		internal List<GameObject> Tree(List<GameObject> list = null)
		{
			list = list ?? new List<GameObject>();
			list.Add(this);
			foreach (var child in transform.children)
				child.gameObject.Tree(list);
			return list;
		}

		// Brings Awake/OnEnable/OnDisable up to date after a change of activation in this subtree.
		internal void RefreshTree()
		{
			foreach (var go in Tree())
				foreach (var b in go.components.OfType<Behaviour>().ToList())
					b.Refresh();
		}

		internal void DestroyNow()
		{
			if (m_Destroyed || dying)
				return;
			var tree = Tree();
			foreach (var go in tree)
				go.dying = true;
			foreach (var go in tree)
				foreach (var b in go.components.OfType<Behaviour>().ToList())
					b.Disable();
			foreach (var go in tree)
				foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
					if (mb.awoken)
						mb.Send("OnDestroy");
			transform.Unlink();
			foreach (var go in tree)
			{
				go.m_Destroyed = true;
				foreach (var c in go.components)
					c.m_Destroyed = true;
			}
			EngineLoop.Changed();
		}
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject => m_GameObject;
		public Transform transform => m_GameObject?.transform;

		public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
		public T GetComponent<T>() => m_GameObject.GetComponent<T>();
		public Component[] GetComponents(Type type) => m_GameObject.GetComponents(type);
		public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;
		internal bool awoken, isOn;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				m_Enabled = value;
				Refresh();
			}
		}

		public bool isActiveAndEnabled => isOn;

		internal void Refresh()
		{
			var go = m_GameObject;
			if (go == null || go.building || go.dying || m_Destroyed)
				return;
			bool active = go.activeInHierarchy;
			if (active && !awoken)
			{
				awoken = true;
				Send("Awake");
			}
			if (!active)
				(this as MonoBehaviour)?.StopAllCoroutines();
			bool on = go.activeInHierarchy && m_Enabled && !m_Destroyed;
			if (on == isOn)
				return;
			isOn = on;
			Send(on ? "OnEnable" : "OnDisable");
		}

		internal void Disable()
		{
			(this as MonoBehaviour)?.StopAllCoroutines();
			if (!isOn)
				return;
			isOn = false;
			Send("OnDisable");
		}

		internal virtual void Send(string message, params object[] args)
		{
		}
	}

	public class MonoBehaviour : Behaviour
	{
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		internal bool started;

		public MonoBehaviour()
		{
		}

		// Calls the message method by name (any access, declared anywhere in the class hierarchy), as the engine does.
		internal override void Send(string message, params object[] args)
		{
			var type = GetType();
			if (!messages.TryGetValue((type, message), out var method))
			{
				var types = args.Select(a => a.GetType()).ToArray();
				for (var t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
					method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, types, null);
				messages[(type, message)] = method;
			}
			if (method == null)
				return;
			try
			{
				var result = method.Invoke(this, args);
				if (result is IEnumerator routine && message == "Start")
					StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (m_GameObject == null || !m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = this, routine = routine };
			EngineLoop.coroutines.Add(c);
			c.Advance();
			return c;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
				routine.done = true;
		}

		public void StopAllCoroutines()
		{
			foreach (var c in EngineLoop.coroutines)
				if (c.owner == (object)this)
					c.done = true;
		}
	}
}

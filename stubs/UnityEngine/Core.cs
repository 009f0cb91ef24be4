// Part of the Unity engine stand-in: objects, components, game objects and transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

	public class Object
	{
		internal bool m_destroyed;
		string m_name = string.Empty;

		public virtual string name { get { return m_name; } set { m_name = value; } }

		internal static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.m_destroyed;

		public static implicit operator bool(Object o) => Alive(o);
		public static bool operator ==(Object a, Object b)
		{
			bool aliveA = Alive(a), aliveB = Alive(b);
			if (!aliveA || !aliveB) return aliveA == aliveB;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object other ? this == other : (o == null && !Alive(this));
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name;

		/// <summary>Destroys at the end of the frame, as the engine does.</summary>
		public static void Destroy(Object obj, float t = 0f)
		{
			// The delay t is ignored here: the object goes at the end of the current frame, where
			// Unity first waits t seconds.
			if (Alive(obj)) World.s_pendingDestroy.Add(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (Alive(obj)) World.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.m_dontDestroy = true;
		}

		public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			// Only a GameObject or a Component is copied in this stub; Unity's Instantiate also
			// copies other objects, such as materials or ScriptableObjects.
			if (source == null) throw new ArgumentException("Instantiate needs a GameObject or a Component");
			var map = new Dictionary<Object, Object>();
			GameObject copy = World.Clone(source, parent, map);
			World.AwakeNew();
			return (T)map[original];
		}
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;
		internal bool m_awoken, m_started;

		public GameObject gameObject => m_gameObject;
		public Transform transform => m_gameObject.transform;
		public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
		public T GetComponent<T>() => m_gameObject.GetComponent<T>();
		public Component GetComponent(Type type) => m_gameObject.GetComponent(type);
		public T GetComponentInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentInChildren<T>(includeInactive);

		/// <summary>Called on each copy that Instantiate makes, after its fields were copied.</summary>
		protected internal virtual void OnCloned() { }
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain field here: setting it calls no OnEnable or OnDisable, which Unity calls when
		/// the property changes.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_dontDestroy;
		internal bool m_isAsset;
		internal string m_sceneName;
		Transform m_transform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_isAsset = World.s_buildingAsset;
			m_sceneName = World.s_buildingScene ?? World.s_activeScene;
			bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
			m_transform = rect ? new RectTransform() : new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			if (!m_isAsset) World.s_objects.Add(this);
			foreach (Type t in components)
			{
				if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
			}
		}

		public Transform transform => m_transform;
		public GameObject gameObject => this;
		public bool activeSelf => m_activeSelf;
		public bool activeInHierarchy => m_activeSelf && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			// Activating only sends Awake to components not yet awoken, and deactivating sends
			// nothing; unlike Unity, no OnEnable or OnDisable is sent either way.
			m_activeSelf = value;
			if (value && !World.s_building) World.AwakeNew();
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_components)
			{
				if (c is T t && Alive(c)) return t;
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
			{
				if (type.IsInstanceOfType(c) && Alive(c)) return c;
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in m_components)
			{
				if (c is T t && Alive(c)) list.Add(t);
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			if (!includeInactive && !activeInHierarchy) return default(T);
			T own = GetComponent<T>();
			if (own != null) return own;
			foreach (Transform child in m_transform.m_children)
			{
				T found = child.gameObject.GetComponentInChildren<T>(includeInactive);
				if (found != null) return found;
			}
			return default(T);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			m_components.Add(c);
			if (!m_isAsset)
			{
				World.s_components.Add(c);
				if (!World.s_building) World.AwakeNew();
			}
			return c;
		}

		/// <summary>By name among active objects, or by an "A/B" path matched from the end.</summary>
		public static GameObject Find(string name)
		{
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in World.ActiveObjects())
			{
				Transform t = go.transform;
				int i = parts.Length - 1;
				while (i >= 0 && t != null && t.gameObject.name == parts[i])
				{
					t = t.parent;
					i--;
				}
				if (i < 0 && (!name.StartsWith("/") || t == null)) return go;
			}
			return null;
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();

		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
		public Transform root => m_parent == null ? this : m_parent.root;
		public int childCount => m_children.Count;
		public Transform GetChild(int index) => m_children[index];
		public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();

		public void SetParent(Transform newParent, bool worldPositionStays = true)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			m_parent?.m_children.Remove(this);
			m_parent = newParent;
			newParent?.m_children.Add(this);
			// Only the world position and rotation are kept; Unity's worldPositionStays also keeps
			// the world scale, so lossyScale can change here where it would not in the engine.
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
			}
		}

		public Vector3 position
		{
			get { return m_parent == null ? localPosition : m_parent.TransformPoint(localPosition); }
			set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; }
			set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		public Vector3 lossyScale => m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale);

		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 inParent = localPosition + localRotation * Vector3.Scale(localScale, p);
			return m_parent == null ? inParent : m_parent.TransformPoint(inParent);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 inParent = m_parent == null ? p : m_parent.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRotation) * (inParent - localPosition);
			return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
		}

		public Vector3 TransformDirection(Vector3 d) => rotation * d;
		public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

		static float Div(float a, float b) => b == 0 ? 0 : a / b;

		/// <summary>A direct child by name, or a path of child names.</summary>
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.m_children)
				{
					if (c.gameObject.name == part && Alive(c.gameObject)) { next = c; break; }
				}
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		internal virtual void CopyFrom(Transform other)
		{
			localPosition = other.localPosition;
			localRotation = other.localRotation;
			localScale = other.localScale;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
		public Vector2 anchoredPosition;

		internal override void CopyFrom(Transform other)
		{
			base.CopyFrom(other);
			if (other is RectTransform r)
			{
				sizeDelta = r.sizeDelta;
				anchoredPosition = r.anchoredPosition;
			}
		}
	}

	/// <summary>The one world of the stand-in: every live object, the life cycle and the frame.</summary>
	internal static class World
	{
		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		internal static readonly List<Component> s_components = new List<Component>();
		internal static readonly List<Object> s_pendingDestroy = new List<Object>();
		internal static bool s_building, s_buildingAsset;
		internal static string s_buildingScene;
		internal static string s_activeScene = string.Empty;
		static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

		internal static IEnumerable<GameObject> ActiveObjects()
		{
			foreach (GameObject go in s_objects.ToArray())
			{
				if (Object.Alive(go) && go.activeInHierarchy) yield return go;
			}
		}

		static MethodInfo Method(Type type, string name)
		{
			if (s_methods.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
			{
				m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			}
			s_methods[(type, name)] = m;
			return m;
		}

		/// <summary>Runs a message on a behaviour; an exception is logged and the frame goes on, as in the engine.</summary>
		internal static void Send(Component c, string message)
		{
			if (!(c is MonoBehaviour)) return;
			MethodInfo m = Method(c.GetType(), message);
			if (m == null) return;
			try
			{
				// A Start or Update that returns IEnumerator is invoked and its result dropped, so
				// it stops at its first yield; Unity runs such a Start as a coroutine.
				m.Invoke(c, null);
			}
			catch (TargetInvocationException e)
			{
				Host.s_exceptions++;
				Debug.LogError(e.InnerException);
			}
		}

		static bool Runnable(Component c) => Object.Alive(c) && c.m_gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);

		/// <summary>Awake for every component not yet awoken whose object is active.</summary>
		internal static void AwakeNew()
		{
			foreach (Component c in s_components.ToArray())
			{
				if (!c.m_awoken && Object.Alive(c) && c.m_gameObject.activeInHierarchy)
				{
					c.m_awoken = true;
					Send(c, "Awake");
				}
			}
		}

		/// <summary>
		/// Each frame sends only Start and Update; FixedUpdate, LateUpdate, OnEnable and the
		/// engine's other messages never come in this stub.
		/// </summary>
		internal static void Frame()
		{
			Component[] snapshot = s_components.ToArray();
			foreach (Component c in snapshot)
			{
				if (!c.m_started && c.m_awoken && Runnable(c))
				{
					c.m_started = true;
					Send(c, "Start");
				}
			}
			foreach (Component c in snapshot)
			{
				if (c.m_started && Runnable(c)) Send(c, "Update");
			}
			EndOfFrame();
		}

		internal static void EndOfFrame()
		{
			while (s_pendingDestroy.Count > 0)
			{
				Object[] pending = s_pendingDestroy.ToArray();
				s_pendingDestroy.Clear();
				foreach (Object o in pending)
				{
					if (Object.Alive(o)) DestroyNow(o);
				}
			}
			SceneManagement.SceneManager.ProcessLoads();
		}

		internal static void DestroyNow(Object o)
		{
			if (o is GameObject go)
			{
				foreach (Transform child in go.transform.m_children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.m_components.ToArray()) DestroyComponent(c);
				go.transform.m_parent?.m_children.Remove(go.transform);
				go.m_destroyed = true;
				s_objects.Remove(go);
			}
			else if (o is Transform t)
			{
				DestroyNow(t.gameObject);
			}
			else if (o is Component c)
			{
				DestroyComponent(c);
				c.m_gameObject.m_components.Remove(c);
			}
			else if (o != null)
			{
				o.m_destroyed = true;
			}
		}

		static void DestroyComponent(Component c)
		{
			if (c.m_destroyed) return;
			if (c.m_awoken) Send(c, "OnDestroy");
			c.m_destroyed = true;
			s_components.Remove(c);
		}

		internal static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			bool wasBuilding = s_building;
			s_building = true;
			GameObject copy = CloneTree(source, parent, map, parent == null ? source.name + "(Clone)" : source.name + "(Clone)");
			s_building = wasBuilding;
			foreach (Object o in map.Values)
			{
				if (!(o is Component c) || c is Transform) continue;
				foreach (FieldInfo f in AllFields(c.GetType()))
				{
					if (f.GetValue(c) is Object target && map.TryGetValue(target, out Object mapped)) f.SetValue(c, mapped);
				}
				c.OnCloned();
			}
			return copy;
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, string name)
		{
			var copy = new GameObject(name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
			copy.m_activeSelf = source.m_activeSelf;
			copy.transform.CopyFrom(source.transform);
			if (parent != null) copy.transform.SetParent(parent, false);
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (Component c in source.m_components)
			{
				if (c is Transform) continue;
				// MemberwiseClone copies every field, private and non-serialized ones too, and the
				// copy shares lists and arrays with the source; Unity's Instantiate copies only
				// serialized fields and gives collections their own copies.
				var clone = (Component)s_memberwiseClone.Invoke(c, null);
				clone.m_gameObject = copy;
				clone.m_awoken = clone.m_started = false;
				copy.m_components.Add(clone);
				if (!copy.m_isAsset) s_components.Add(clone);
				map[c] = clone;
			}
			foreach (Transform child in source.transform.m_children) CloneTree(child.gameObject, copy.transform, map, child.gameObject.name);
			return copy;
		}

		static readonly MethodInfo s_memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		static IEnumerable<FieldInfo> AllFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) yield return f;
			}
		}

		internal static void Clear()
		{
			s_objects.Clear();
			s_components.Clear();
			s_pendingDestroy.Clear();
			s_building = s_buildingAsset = false;
			s_buildingScene = null;
			s_activeScene = string.Empty;
		}
	}
}

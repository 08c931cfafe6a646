// Stand-in for the Unity engine's object model: Object, GameObject, Component, Transform,
// Behaviour, MonoBehaviour and coroutines, with the lifecycle the game's scripts rely on (Awake,
// OnEnable, Start, FixedUpdate, Update, OnDisable, OnDestroy). Nothing runs by itself: the host
// calls Engine.Frame for each frame. There is no physics and no rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string Name;
		internal bool Destroyed;

		public virtual string name { get { return Name; } set { Name = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.Destroyed; }

		/// <summary>
		/// A destroyed object compares equal to null and tests false, as in the engine.
		/// </summary>
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b) { return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && Destroyed); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }

		/// <summary>
		/// Copies the whole hierarchy of the original with its components and their fields (but
		/// those marked NonSerialized); references to parts of the original point at the copy's own
		/// parts, and lists are copied. The copy has no parent and wakes if it is active.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject src = original as GameObject ?? ((Component)(Object)original).gameObject;
			GameObject copy = Engine.CloneTree(src, null, map);
			copy.name = src.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component)
					Engine.CopyFields(pair.Key, pair.Value, map);
			}
			copy.SetActive(src.activeSelf);
			return (T)map[original];
		}

		/// <summary>
		/// The components of type T on active objects.
		/// </summary>
		public static T[] FindObjectsOfType<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (GameObject go in Engine.Objects)
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (Component c in go.Components)
				{
					if (c is T t && !c.Destroyed)
						found.Add(t);
				}
			}
			return found.ToArray();
		}

		public static void Destroy(Object obj)
		{
			if (obj is GameObject go)
				Engine.DestroyTree(go);
			else if (obj is Component c)
				Engine.DestroyComponent(c);
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> Components = new List<Component>();
		public string tag = "Untagged";
		public bool activeSelf { get; internal set; }
		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }

		public GameObject(string name = "GameObject")
		{
			this.name = name;
			activeSelf = true;
			transform = new Transform();
			Attach(transform);
			Engine.Objects.Add(this);
		}

		public bool activeInHierarchy
		{
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		internal void Attach(Component c)
		{
			c.gameObject = this;
			Components.Add(c);
		}

		public void SetActive(bool value)
		{
			if (value == activeSelf)
				return;
			bool was = activeInHierarchy;
			activeSelf = value;
			Engine.ActivityChanged(this, was);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			Attach(c);
			if (c is MonoBehaviour mb && activeInHierarchy)
				Engine.Wake(mb);
			return c;
		}

		/// <summary>
		/// The first component that is a T, base types included; null when there is none.
		/// </summary>
		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in Components)
			{
				if (c is T t && !c.Destroyed)
					return t;
			}
			return null;
		}

		/// <summary>
		/// Calls the method on every script of an active object, with the value when the method
		/// takes one.
		/// </summary>
		public void SendMessage(string methodName, object value = null)
		{
			if (!activeInHierarchy)
				return;
			foreach (Component c in Components.ToArray())
			{
				if (c is MonoBehaviour mb && !mb.Destroyed && Engine.FindMethod(mb.GetType(), methodName) != null)
					Engine.Call(mb, methodName, value);
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
	}

	/// <summary>
	/// World position goes through the parents' positions and scales; rotation does not move
	/// children.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] Transform Parent;
		[NonSerialized] internal readonly List<Transform> Children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Vector3 lossyScale
		{
			get { return Parent == null ? localScale : Vector3.Scale(Parent.lossyScale, localScale); }
		}

		public Vector3 position
		{
			get { return Parent == null ? localPosition : Parent.position + Vector3.Scale(Parent.lossyScale, localPosition); }
			set
			{
				if (Parent == null)
				{
					localPosition = value;
					return;
				}
				Vector3 d = value - Parent.position, s = Parent.lossyScale;
				localPosition = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
			}
		}

		/// <summary>
		/// Keeps the world position; the object's activity follows its new parent's.
		/// </summary>
		public Transform parent
		{
			get { return Parent; }
			set
			{
				bool was = gameObject.activeInHierarchy;
				Vector3 world = position;
				SetParentRaw(value);
				position = world;
				Engine.ActivityChanged(gameObject, was);
			}
		}

		internal void SetParentRaw(Transform value)
		{
			if (Parent != null)
				Parent.Children.Remove(this);
			Parent = value;
			if (value != null)
				value.Children.Add(this);
		}

		public int childCount { get { return Children.Count; } }

		/// <summary>
		/// A direct child by name, or null.
		/// </summary>
		public Transform FindChild(string childName)
		{
			return Children.Find(c => c.name == childName);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			localRotation = Quaternion.Euler(localRotation.eulerAngles + new Vector3(xAngle, yAngle, zAngle));
		}

		public IEnumerator GetEnumerator() { return Children.ToArray().GetEnumerator(); }
	}

	public class Behaviour : Component
	{
		bool Enabled = true;

		public bool enabled
		{
			get { return Enabled; }
			set
			{
				if (Enabled == value)
					return;
				Enabled = value;
				if (this is MonoBehaviour mb && mb.Awoken && gameObject.activeInHierarchy)
					Engine.Call(mb, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float Seconds;

		public WaitForSeconds(float seconds) { Seconds = seconds; }
	}

	/// <summary>
	/// Runs at once to its first yield; then null resumes it the next frame, WaitForSeconds after
	/// that much game time, and another Coroutine when that one ends.
	/// </summary>
	public sealed class Coroutine : YieldInstruction
	{
		readonly IEnumerator Routine;
		internal readonly string Name;
		internal bool Done;
		double ResumeAt;
		Coroutine WaitFor;
		int LastFrame = -1;

		internal Coroutine(IEnumerator routine, string name) { Routine = routine; Name = name; }

		internal bool Ready
		{
			get { return !Done && LastFrame != Engine.FrameCount && Time.Now + 1e-5 >= ResumeAt && (WaitFor == null || WaitFor.Done); }
		}

		internal void Step()
		{
			LastFrame = Engine.FrameCount;
			if (!Routine.MoveNext())
			{
				Done = true;
				return;
			}
			WaitForSeconds wait = Routine.Current as WaitForSeconds;
			ResumeAt = wait != null ? Time.Now + wait.Seconds : 0;
			WaitFor = Routine.Current as Coroutine;
		}
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool Awoken, Started;
		[NonSerialized] internal readonly List<Coroutine> Routines = new List<Coroutine>();
		[NonSerialized] internal readonly List<KeyValuePair<double, string>> Invokes = new List<KeyValuePair<double, string>>();

		public Coroutine StartCoroutine(IEnumerator routine) { return Run(routine, null); }

		public Coroutine StartCoroutine(string methodName)
		{
			return Run((IEnumerator)Engine.Call(this, methodName), methodName);
		}

		/// <summary>
		/// As in the engine, an inactive object starts no coroutine.
		/// </summary>
		Coroutine Run(IEnumerator routine, string name)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.Log("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(routine, name);
			Routines.Add(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in Routines)
			{
				if (c.Name == methodName)
					c.Done = true;
			}
			Routines.RemoveAll(c => c.Done);
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in Routines)
				c.Done = true;
			Routines.Clear();
		}

		public void Invoke(string methodName, float time)
		{
			Invokes.Add(new KeyValuePair<double, string>(Time.Now + time, methodName));
		}
	}

	/// <summary>
	/// The frame loop and the lifecycle; the host builds objects and calls Frame.
	/// </summary>
	public static class Engine
	{
		internal static readonly List<GameObject> Objects = new List<GameObject>();
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> Methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

		public static int FrameCount { get; private set; }

		/// <summary>
		/// One frame: Start for scripts not started yet, FixedUpdate, Update, due Invokes, then the
		/// coroutines that are due.
		/// </summary>
		public static void Frame(float deltaTime)
		{
			FrameCount++;
			Time.Advance(deltaTime);
			List<MonoBehaviour> live = new List<MonoBehaviour>();
			foreach (GameObject go in Objects.ToArray())
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (Component c in go.Components)
				{
					if (c is MonoBehaviour mb)
						live.Add(mb);
				}
			}
			foreach (MonoBehaviour mb in live)
			{
				if (!mb.Started && IsLive(mb))
				{
					mb.Started = true;
					if (Call(mb, "Start") is IEnumerator routine)
						mb.StartCoroutine(routine);
				}
			}
			foreach (string step in new[] { "FixedUpdate", "Update" })
			{
				foreach (MonoBehaviour mb in live)
				{
					if (IsLive(mb))
						Call(mb, step, null);
				}
			}
			foreach (MonoBehaviour mb in live)
			{
				foreach (KeyValuePair<double, string> inv in mb.Invokes.ToArray())
				{
					if (inv.Key <= Time.Now + 1e-5 && mb.Invokes.Remove(inv))
						Call(mb, inv.Value);
				}
				foreach (Coroutine c in mb.Routines.ToArray())
				{
					if (c.Ready && mb.gameObject.activeInHierarchy)
						c.Step();
				}
				mb.Routines.RemoveAll(c => c.Done);
			}
			Input.EndFrame();
		}

		/// <summary>
		/// Destroys every object and sets the clock, the input and the frame count back, for a new
		/// scene.
		/// </summary>
		public static void Reset()
		{
			foreach (GameObject go in Objects.ToArray())
			{
				if (!go.Destroyed && go.transform.parent == null)
					DestroyTree(go);
			}
			Objects.Clear();
			FrameCount = 0;
			Time.Reset();
			Input.Reset();
		}

		static bool IsLive(MonoBehaviour mb)
		{
			return !mb.Destroyed && mb.enabled && mb.gameObject.activeInHierarchy;
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			MethodInfo m;
			if (!Methods.TryGetValue(key, out m))
			{
				for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
					m = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				Methods[key] = m;
			}
			return m;
		}

		/// <summary>
		/// Calls a script's method by name when it has one; the value is passed to a method that
		/// takes a parameter.
		/// </summary>
		internal static object Call(MonoBehaviour mb, string name, object value = null)
		{
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null)
				return null;
			object[] args = m.GetParameters().Length == 1 ? new[] { value } : null;
			return m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
		}

		internal static void Wake(MonoBehaviour mb)
		{
			if (!mb.Awoken)
			{
				mb.Awoken = true;
				Call(mb, "Awake");
			}
			if (mb.enabled && mb.gameObject.activeInHierarchy && !mb.Destroyed)
				Call(mb, "OnEnable");
		}

		internal static void ActivityChanged(GameObject go, bool was)
		{
			if (go.activeInHierarchy == was)
				return;
			if (was)
				Deactivate(go);
			else
				Activate(go);
		}

		static void Activate(GameObject go)
		{
			foreach (Component c in go.Components.ToArray())
			{
				if (!go.activeInHierarchy)
					return;
				if (c is MonoBehaviour mb && !mb.Destroyed)
					Wake(mb);
			}
			foreach (Transform child in go.transform.Children.ToArray())
			{
				if (child.gameObject.activeInHierarchy)
					Activate(child.gameObject);
			}
		}

		static void Deactivate(GameObject go)
		{
			foreach (Component c in go.Components.ToArray())
			{
				if (c is MonoBehaviour mb && mb.Awoken && !mb.Destroyed)
				{
					if (mb.enabled)
						Call(mb, "OnDisable");
					mb.StopAllCoroutines();
				}
			}
			foreach (Transform child in go.transform.Children.ToArray())
			{
				if (child.gameObject.activeSelf)
					Deactivate(child.gameObject);
			}
		}

		internal static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(src.name);
			copy.tag = src.tag;
			copy.activeSelf = parent != null && src.activeSelf;
			copy.transform.SetParentRaw(parent);
			map[src] = copy;
			map[src.transform] = copy.transform;
			foreach (Component c in src.Components)
			{
				if (c is Transform)
					continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType());
				copy.Attach(cc);
				map[c] = cc;
			}
			foreach (Transform child in src.transform.Children)
				CloneTree(child.gameObject, copy.transform, map);
			return copy;
		}

		internal static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (!f.IsDefined(typeof(NonSerializedAttribute), false))
						f.SetValue(to, MapValue(f.GetValue(from), map));
				}
			}
		}

		static object MapValue(object v, Dictionary<Object, Object> map)
		{
			Object o = v as Object;
			Object mapped;
			if (!ReferenceEquals(o, null))
				return map.TryGetValue(o, out mapped) ? mapped : o;
			if (v is IList list && v.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in list)
					copy.Add(MapValue(e, map));
				return copy;
			}
			return v;
		}

		internal static void DestroyTree(GameObject go)
		{
			if (go.Destroyed)
				return;
			go.SetActive(false);
			foreach (Transform child in go.transform.Children.ToArray())
				DestroyTree(child.gameObject);
			foreach (Component c in go.Components.ToArray())
				DestroyComponent(c);
			go.transform.SetParentRaw(null);
			go.Destroyed = true;
			Objects.Remove(go);
		}

		internal static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour mb && mb.Awoken && !mb.Destroyed)
			{
				if (mb.enabled && mb.gameObject.activeInHierarchy)
					Call(mb, "OnDisable");
				mb.StopAllCoroutines();
				Call(mb, "OnDestroy");
			}
			c.Destroyed = true;
		}
	}
}

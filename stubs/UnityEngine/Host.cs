// Stand-in for the Unity engine: the host side (Host, which the example and the tests drive) and the
// player loop behind it (scenes, Awake/Start/updates, messages, coroutines, Destroy, Instantiate).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Host
	{
		public static readonly List<string> Lines = new List<string>();
		public static readonly List<string> PageCalls = new List<string>();
		public static Vector3 Acceleration;
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static Vector2? touch;

		public static void RegisterScene(string name, Action build) => Engine.scenes[name] = build;
		public static void LoadScene(string name) => Engine.Load(name);
		public static void Step(int frames = 1) { for (int i = 0; i < frames; i++) Engine.Frame(); }
		public static void Run(float seconds) => Step((int)Math.Round(seconds / Time.deltaTime));
		public static GameObject Prefab(GameObject go) { go.transform.parent = null; go.prefab = true; return go; }
		public static void Print(string line) { Console.WriteLine(line); Lines.Add(line); }
		public static void SetAxis(string name, float v) => axes[name] = v;
		public static void Touch(Vector2? screenPos) => touch = screenPos;

		public static void Reset()
		{
			foreach (GameObject g in Engine.objects.ToList()) Engine.DestroyNow(g);
			Engine.pendingLevel = null;
			Engine.routines.Clear();
			Engine.destroys.Clear();
			Engine.contacts.Clear();
			Engine.frame = 0;
			axes.Clear();
			touch = null;
			Acceleration = Vector3.zero;
			Lines.Clear();
			PageCalls.Clear();
			Application.loadedLevelName = "";
			Random.rng = new System.Random(0);
			PlayerPrefs.store = null;
		}
	}

	internal static class Engine
	{
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
		internal static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
		internal static bool loading;
		internal static string pendingLevel;
		internal static int frame;

		internal static IEnumerable<GameObject> SceneObjects(bool activeOnly) =>
			objects.Where(g => !g.dead && g.inScene && (!activeOnly || g.activeInHierarchy)).ToList();

		static IEnumerable<MonoBehaviour> Behaviours() =>
			SceneObjects(true).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

		static bool Live(MonoBehaviour b) => !b.dead && b.enabled && b.awoken && b.gameObject.activeInHierarchy && b.gameObject.inScene;

		internal static void Load(string name)
		{
			if (!scenes.TryGetValue(name, out Action build)) throw new InvalidOperationException("Scene not registered: " + name);
			foreach (GameObject g in SceneObjects(false)) DestroyNow(g);
			contacts.Clear();
			loading = true;
			try { build(); } finally { loading = false; }
			Application.loadedLevelName = name;
			Host.Print("[scene] " + name);
			foreach (GameObject g in SceneObjects(true)) if (!g.dead) Wake(g);
		}

		internal static void Frame()
		{
			frame++;
			foreach (MonoBehaviour b in Behaviours()) EnsureStarted(b);
			// FixedUpdate runs exactly once per frame here, before Update, whereas Unity runs it
			// on its own fixed timestep, which can mean zero or several calls in one frame.
			Dispatch("FixedUpdate");
			Physics.Triggers();
			Dispatch("Update");
			Dispatch("LateUpdate");
			RunRoutines();
			foreach (var d in destroys.ToList())
				if (d.at <= Time.time + 1e-4f) { destroys.Remove(d); DestroyNow(d.obj); }
			if (pendingLevel != null) { string level = pendingLevel; pendingLevel = null; Load(level); }
		}

		static void Dispatch(string method)
		{
			foreach (MonoBehaviour b in Behaviours())
			{
				if (!Live(b)) continue;
				EnsureStarted(b);
				MethodInfo m = Method(b.GetType(), method);
				if (m != null && Live(b)) Call(b, m, false, null);
			}
		}

		static void EnsureStarted(MonoBehaviour b)
		{
			if (b.started || !Live(b)) return;
			b.started = true;
			MethodInfo m = Method(b.GetType(), "Start");
			if (m == null) return;
			object r = Call(b, m, false, null);
			if (r is IEnumerator e) StartRoutine(b, e);
		}

		// Awake for the behaviours of an active scene object and its active children (once each).
		internal static void Wake(GameObject g)
		{
			if (loading || !g.activeInHierarchy || !g.inScene) return;
			foreach (MonoBehaviour b in g.GetComponentsInChildren<MonoBehaviour>()) Awake(b);
		}

		internal static void Awake(MonoBehaviour b)
		{
			if (b.awoken || b.dead) return;
			b.awoken = true;
			MethodInfo m = Method(b.GetType(), "Awake");
			// Only Awake is sent here, whereas Unity also sends OnEnable to an enabled behaviour
			// right after Awake; nothing in this engine ever sends OnEnable or OnDisable.
			if (m != null) Call(b, m, false, null);
		}

		internal static void DestroyNow(Object o)
		{
			// Objects and components are only marked dead here, with no OnDisable or OnDestroy
			// message, which Unity sends to the behaviours it destroys.
			if (o.dead) return;
			if (o is GameObject g)
			{
				foreach (Transform child in g.transform.children.ToList()) DestroyNow(child.gameObject);
				foreach (Component c in g.components) c.dead = true;
				g.transform.SetParentLocal(null);
				objects.Remove(g);
				g.dead = true;
			}
			else if (o is Component c && !(c is Transform))
			{
				c.gameObject.components.Remove(c);
				c.dead = true;
			}
			else if (!(o is Component)) o.dead = true;
		}

		// ---- reflection: messages are found whatever their access, on the class or a base class
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		internal static MethodInfo Method(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1).OrderByDescending(m => m.GetParameters().Length).FirstOrDefault();
			return methods[(type, name)] = found;
		}

		internal static Type FindType(string name)
		{
			if (types.TryGetValue(name, out Type found)) return found;
			found = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
				.FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
			return types[name] = found ?? throw new ArgumentException("No component class named " + name);
		}

		internal static object Call(object target, MethodInfo m, bool hasArg, object arg)
		{
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { Convert(arg, ps[0].ParameterType) };
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e)
			{
				Host.Print("[error] " + m.DeclaringType.Name + "." + m.Name + ": " + e.InnerException.GetType().Name + ": " + e.InnerException.Message);
				Console.Error.WriteLine(e.InnerException);
				return null;
			}
		}

		static object Convert(object v, Type t)
		{
			if (v == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (!t.IsInstanceOfType(v) && v is IConvertible && typeof(IConvertible).IsAssignableFrom(t)) return System.Convert.ChangeType(v, t);
			return v;
		}

		internal static void Send(GameObject g, string name, bool hasArg, object arg)
		{
			bool any = false;
			foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
			{
				MethodInfo m = Method(b.GetType(), name);
				if (m == null) continue;
				any = true;
				Call(b, m, hasArg, arg);
			}
			if (!any) Host.Print("[log] SendMessage " + name + " has no receiver!");
		}

		// Engine events (triggers) go to the object's live behaviours that have the method.
		internal static void Message(GameObject g, string name, object arg)
		{
			foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
			{
				MethodInfo m = Method(b.GetType(), name);
				if (m != null && Live(b)) Call(b, m, true, arg);
			}
		}

		// ---- coroutines
		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { owner = owner, routine = routine };
			routines.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e)
			{
				Host.Print("[error] coroutine of " + c.owner.GetType().Name + ": " + e.GetType().Name + ": " + e.Message);
				Console.Error.WriteLine(e);
				more = false;
			}
			if (!more)
			{
				c.done = true;
				routines.Remove(c);
				foreach (Coroutine waiter in routines.Where(r => r.waitFor == c).ToList()) Advance(waiter);
				return;
			}
			object y = c.routine.Current;
			c.readyFrame = frame + 1;
			c.readyTime = y is WaitForSeconds w ? Time.time + w.seconds : 0f;
			c.waitFor = y as Coroutine;
		}

		static void RunRoutines()
		{
			foreach (Coroutine c in routines.ToList())
			{
				if (c.done) continue;
				if (c.owner.dead) { c.done = true; routines.Remove(c); continue; }
				// A routine whose object is inactive is only skipped and carries on once the
				// object is active again, whereas Unity stops every coroutine of an object when
				// that object is deactivated.
				if (!c.owner.gameObject.activeInHierarchy || frame < c.readyFrame || Time.time + 1e-4f < c.readyTime) continue;
				if (c.waitFor != null && !c.waitFor.done) continue;
				Advance(c);
			}
		}

		// ---- Instantiate: copy the hierarchy and its components, then point references inside it at the copies
		internal static Object Clone(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyObject(source, map);
			copy.name = source.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			foreach (var pair in map)
				if (pair.Key is Component c && !(c is Transform))
					CopyFields(c, pair.Value, c.GetType(), map);
			Wake(copy);
			return map[original];
		}

		static GameObject CopyObject(GameObject source, Dictionary<Object, Object> map)
		{
			var g = new GameObject(source.name) { tag = source.tag, layer = source.layer, activeSelf = source.activeSelf };
			map[source] = g;
			map[source.transform] = g.transform;
			g.transform.localPosition = source.transform.localPosition;
			g.transform.localRotation = source.transform.localRotation;
			g.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour b) ((Behaviour)n).enabled = b.enabled;
				g.Attach(n);
				map[c] = n;
			}
			foreach (Transform child in source.transform.children)
				CopyObject(child.gameObject, map).transform.SetParentLocal(g.transform);
			return g;
		}

		static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
		{
			for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out Object c) ? c : o;
				case string _: return v;
				case Array a:
					var r = (Array)a.Clone();
					for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map), i);
					return r;
				case IList l when v.GetType().IsGenericType:
					var list = (IList)Activator.CreateInstance(v.GetType());
					foreach (object e in l) list.Add(CopyValue(e, map));
					return list;
			}
			Type t = v.GetType();
			if (t.IsValueType || !t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(object).Assembly) return v;
			object n = RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(v, n, t, map);
			return n;
		}
	}
}

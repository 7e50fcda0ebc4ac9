// Stands in for the Unity engine (UnityEngine): only the members that src/ calls.
// The runtime behind the stand-in: object lists, lifecycle messages, the frame loop, coroutines, destroy, clone and level loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static readonly List<GameObject> live = new List<GameObject>(), assets = new List<GameObject>();
		internal static readonly List<MonoBehaviour> mbs = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<MonoBehaviour> toWake = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, double>> doomed = new List<KeyValuePair<Object, double>>();
		static readonly List<Tuple<MonoBehaviour, string, double>> invokes = new List<Tuple<MonoBehaviour, string, double>>();
		static readonly List<Tuple<string, bool, AsyncOperation>> loads = new List<Tuple<string, bool, AsyncOperation>>();
		static int defer;
		internal static bool inFrame, inFixed, quit;
		static readonly Assembly engineAsm = typeof(Object).Assembly;
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// ---- messages: found by name, public or private, the most-derived declaration first ----
		static readonly Dictionary<Tuple<Type, string, Type>, MethodInfo> msgCache = new Dictionary<Tuple<Type, string, Type>, MethodInfo>();
		static MethodInfo Msg(Type type, string name, Type argType)
		{
			var key = Tuple.Create(type, name, argType);
			MethodInfo found;
			if (msgCache.TryGetValue(key, out found)) return found;
			for (var k = type; found == null && k != null && k.Assembly != engineAsm; k = k.BaseType)
			{
				MethodInfo none = null, one = null;
				foreach (var m in k.GetMethods(Declared))
				{
					if (m.Name != name) continue;
					var ps = m.GetParameters();
					if (ps.Length == 0) none = m;
					else if (ps.Length == 1 && argType != null && ps[0].ParameterType.IsAssignableFrom(argType)) one = m;
				}
				found = one ?? none;
			}
			return msgCache[key] = found;
		}
		internal static object Send(object target, string name, object arg)
		{
			var m = Msg(target.GetType(), name, arg == null ? null : arg.GetType());
			if (m == null) return null;
			return Call(target, m, m.GetParameters().Length == 1 ? new[] { arg } : null);
		}
		static object Call(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Fail(e.InnerException); return null; }
		}
		// a script's exception is logged and the frame goes on, as in Unity
		internal static void Fail(Exception e)
		{
			var lines = new List<string>(e.ToString().Split('\n'));
			lines.RemoveAll(l => l.Contains(" System.Reflection.") || l.Contains(" System.RuntimeMethodHandle."));
			Debug.Write("Error: ", string.Join("\n", lines));
		}
		static Action Bind(MonoBehaviour mb, string name)
		{
			var m = Msg(mb.GetType(), name, null);
			// Only a method that returns void is bound, so an Update, LateUpdate or FixedUpdate
			// written as a coroutine is never called and no message is logged; Unity reports an
			// error for an Update that is a coroutine.
			return m == null || m.ReturnType != typeof(void) ? null : (Action)Delegate.CreateDelegate(typeof(Action), mb, m);
		}

		// ---- components and activation ----
		internal static Type TypeByName(string name)
		{
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] ts;
				try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types; }
				foreach (var t in ts) if (t != null && t.Name == name && typeof(Component).IsAssignableFrom(t)) return t;
			}
			Debug.LogError("AddComponent: no component class named '" + name + "'");
			return null;
		}
		internal static object New(Type t)
		{
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
		}
		internal static Component AddComponent(GameObject go, Type t)
		{
			// This stub adds only m_Type0 of each RequireComponent, while Unity's attribute can
			// name up to three required types and adds every one of them.
			foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
				if (go.GetComponent(r.m_Type0) == null) AddComponent(go, r.m_Type0);
			var c = (Component)New(t);
			c.go = go;
			go.comps.Add(c);
			if (c is MonoBehaviour && !go.asset) Register((MonoBehaviour)c);
			return c;
		}
		static void Register(MonoBehaviour mb)
		{
			mb.update = Bind(mb, "Update");
			mb.lateUpdate = Bind(mb, "LateUpdate");
			mb.fixedUpdate = Bind(mb, "FixedUpdate");
			mbs.Add(mb);
			Wake(mb);
		}
		static void Wake(MonoBehaviour mb)
		{
			if (defer > 0) { toWake.Add(mb); return; }
			if (mb.awoken || mb.destroyed || mb.go.asset || !mb.go.activeInHierarchy) return;
			mb.awoken = true;
			Send(mb, "Awake", null);
			if (mb.on && !mb.destroyed && mb.go.activeInHierarchy) Send(mb, "OnEnable", null);
		}
		// runs build with Awake/OnEnable held back until it returns, as when a scene or a prefab is loaded
		internal static void Build(Action build)
		{
			defer++;
			try { build(); }
			finally { EndDefer(); }
		}
		static void EndDefer()
		{
			if (--defer > 0) return;
			var l = toWake.ToArray();
			toWake.Clear();
			foreach (var mb in l) Wake(mb);
		}
		internal static void SetEnabled(Behaviour b, bool v)
		{
			if (b.on == v) return;
			b.on = v;
			var mb = b as MonoBehaviour;
			if (mb != null && mb.awoken && !mb.destroyed && mb.go.activeInHierarchy) Send(mb, v ? "OnEnable" : "OnDisable", null);
		}
		internal static void SetActive(GameObject go, bool v)
		{
			if (go.self == v) return;
			bool was = go.activeInHierarchy;
			go.self = v;
			if (!go.asset && was != go.activeInHierarchy) Activation(go, !was);
		}
		// Awake/OnEnable or OnDisable (and coroutines stopped) through a subtree whose activeInHierarchy changed
		static void Activation(GameObject go, bool on)
		{
			foreach (var c in go.comps.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed) continue;
				if (on) { if (!mb.awoken) Wake(mb); else if (mb.on && go.activeInHierarchy) Send(mb, "OnEnable", null); }
				else { if (mb.awoken && mb.on) Send(mb, "OnDisable", null); Stop(mb); }
			}
			foreach (var k in go.tr.kids.ToArray()) if (k.go.self) Activation(k.go, on);
		}
		internal static void SetParent(Transform t, Transform p)
		{
			if (t.par == p) return;
			for (var a = p; a != null; a = a.par) if (a == t) return;
			var pos = t.position; var rot = t.rotation; var sc = t.lossyScale;
			bool was = t.go.activeInHierarchy;
			if (t.par != null) t.par.kids.Remove(t);
			t.par = p;
			if (p != null) p.kids.Add(t);
			t.position = pos;
			t.rotation = rot;
			if (p != null) { var ps = p.lossyScale; sc = new Vector3(ps.x != 0 ? sc.x / ps.x : sc.x, ps.y != 0 ? sc.y / ps.y : sc.y, ps.z != 0 ? sc.z / ps.z : sc.z); }
			t.ls = sc;
			if (t.go.asset) return;
			if (p != null && p.go.asset) MakeAsset(t.go);
			else if (was != t.go.activeInHierarchy) Activation(t.go, !was);
		}
		internal static void MakeAsset(GameObject go)
		{
			if (go.asset) return;
			go.asset = true;
			live.Remove(go);
			assets.Add(go);
			foreach (var c in go.comps) if (c is MonoBehaviour) mbs.Remove((MonoBehaviour)c);
			foreach (var k in go.tr.kids) MakeAsset(k.go);
		}
		internal static T[] Typed<T>(List<T> l, Type type) where T : class
		{
			var a = (T[])Array.CreateInstance(type, l.Count);
			for (int i = 0; i < a.Length; i++) a[i] = l[i];
			return a;
		}
		// objects of a type: live ones in active objects, or (all) every one, prefabs and registered resources included
		internal static Object[] FindAll(Type type, bool all, bool first)
		{
			var l = new List<Object>();
			foreach (var src in all ? new[] { live, assets } : new[] { live })
				foreach (var g in src)
				{
					if (g.destroyed || (!all && !g.activeInHierarchy)) continue;
					if (type.IsInstanceOfType(g)) l.Add(g);
					foreach (var c in g.comps) if (type.IsInstanceOfType(c)) l.Add(c);
					if (first && l.Count > 0) return l.ToArray();
				}
			if (all) foreach (var o in Resources.reg.Values) if (type.IsInstanceOfType(o) && !(o is GameObject) && !l.Contains(o)) l.Add(o);
			return Typed(l, type);
		}

		// ---- destroy ----
		internal static void Destroy(Object o, float t)
		{
			if ((object)o != null) doomed.Add(new KeyValuePair<Object, double>(o, Time.t + t));
		}
		internal static void DestroyNow(Object o)
		{
			if ((object)o == null || o.destroyed) return;
			if (o is GameObject) Kill((GameObject)o);
			else if (o is Transform) Debug.LogError("Can't destroy Transform component of '" + o.name + "'.");
			else if (o is Component && (object)((Component)o).go != null) Kill((Component)o);
			else o.destroyed = true;
		}
		static void Kill(Component c)
		{
			var mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (mb.awoken && mb.on && mb.go.activeInHierarchy) Send(mb, "OnDisable", null);
				if (mb.awoken) Send(mb, "OnDestroy", null);
				Stop(mb);
			}
			c.go.comps.Remove(c);
			c.destroyed = true;
		}
		static void Kill(GameObject go)
		{
			var all = new List<GameObject>();
			Subtree(go, all);
			var act = all.ConvertAll(g => g.activeInHierarchy && !g.asset);
			for (int i = 0; i < all.Count; i++)
				foreach (var c in all[i].comps.ToArray())
				{
					var mb = c as MonoBehaviour;
					if (mb != null && act[i] && mb.awoken && mb.on && !mb.destroyed) Send(mb, "OnDisable", null);
				}
			foreach (var g in all)
				foreach (var c in g.comps.ToArray())
				{
					var mb = c as MonoBehaviour;
					if (mb != null && mb.awoken && !mb.destroyed) Send(mb, "OnDestroy", null);
				}
			foreach (var g in all)
			{
				foreach (var c in g.comps) { c.destroyed = true; if (c is MonoBehaviour) Stop((MonoBehaviour)c); }
				g.destroyed = true;
			}
			if (go.tr.par != null) { go.tr.par.kids.Remove(go.tr); go.tr.par = null; }
		}
		static void Subtree(GameObject g, List<GameObject> l) { l.Add(g); foreach (var k in g.tr.kids) Subtree(k.go, l); }

		// ---- Instantiate: clones the hierarchy and copies fields as Unity's serializer would ----
		internal static Object Clone(Object orig, bool place, Vector3 pos, Quaternion rot)
		{
			if (!(orig is GameObject || orig is Component))
			{
				Object o;
				if (orig is ScriptableObject) { o = (Object)New(orig.GetType()); CopyFields(orig, o, new Dictionary<Object, Object>(), 0); }
				else o = orig.RawClone();
				o.objName = orig.name + "(Clone)";
				o.destroyed = false;
				o.AfterClone();
				return o;
			}
			var src = orig as GameObject ?? ((Component)orig).go;
			var map = new Dictionary<Object, Object>();
			var pairs = new List<Component>();
			defer++;
			try
			{
				var root = CloneGo(src, null, map, pairs);
				root.objName = src.objName + "(Clone)";
				root.tr.lp = place ? pos : src.tr.position;
				root.tr.lr = place ? rot : src.tr.rotation;
				for (int i = 0; i < pairs.Count; i += 2)
				{
					CopyFields(pairs[i], pairs[i + 1], map, 0);
					if (pairs[i] is Behaviour) ((Behaviour)pairs[i + 1]).on = ((Behaviour)pairs[i]).on;
					pairs[i + 1].AfterClone();
				}
				for (int i = 1; i < pairs.Count; i += 2) if (pairs[i] is MonoBehaviour) Register((MonoBehaviour)pairs[i]);
			}
			finally { EndDefer(); }
			return map[orig];
		}
		static GameObject CloneGo(GameObject s, Transform parent, Dictionary<Object, Object> map, List<Component> pairs)
		{
			var g = new GameObject(s.objName, false) { tag = s.tag, layer = s.layer, hideFlags = s.hideFlags };
			g.self = s.self;
			map[s] = g;
			map[s.tr] = g.tr;
			if (parent != null) { g.tr.par = parent; parent.kids.Add(g.tr); }
			g.tr.lp = s.tr.lp; g.tr.lr = s.tr.lr; g.tr.ls = s.tr.ls;
			foreach (var c in s.comps)
			{
				if (c is Transform) continue;
				var n = (Component)New(c.GetType());
				n.go = g;
				g.comps.Add(n);
				map[c] = n;
				pairs.Add(c); pairs.Add(n);
			}
			foreach (var k in s.tr.kids) CloneGo(k.go, g.tr, map, pairs);
			return g;
		}
		static readonly object Skip = new object();
		static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();
		static bool IsCore(Type k) { return k == typeof(Object) || k == typeof(Component) || k == typeof(Behaviour) || k == typeof(MonoBehaviour) || k == typeof(ScriptableObject) || k == typeof(Transform); }
		static bool IsSystem(Type t) { var n = t.Assembly.GetName().Name; return n.StartsWith("System") || n == "mscorlib" || n == "netstandard"; }
		// engine types: every field; game types: the fields Unity serializes (public or [SerializeField], not [NonSerialized] nor readonly)
		static List<FieldInfo> Fields(Type t)
		{
			List<FieldInfo> l;
			if (fieldCache.TryGetValue(t, out l)) return l;
			l = new List<FieldInfo>();
			for (var k = t; k != null && k != typeof(object) && !IsCore(k); k = k.BaseType)
				foreach (var f in k.GetFields(Declared))
				{
					if (f.IsLiteral) continue;
					if (k.Assembly != engineAsm)
					{
						var ft = f.FieldType;
						if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0 || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
						if (ft.IsInterface || ft == typeof(object) || typeof(Delegate).IsAssignableFrom(ft)) continue;
					}
					l.Add(f);
				}
			return fieldCache[t] = l;
		}
		static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
		{
			foreach (var f in Fields(from.GetType()))
			{
				var v = f.GetValue(from);
				var x = Copy(v, f.DeclaringType.Assembly == engineAsm, map, depth);
				if (x != Skip) f.SetValue(to, x);
			}
		}
		static object Copy(object v, bool eng, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			var o = v as Object;
			if ((object)o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			var t = v.GetType();
			if (t.IsValueType || v is string) return v;
			var a = v as Array;
			if (a != null)
			{
				var n = (Array)a.Clone();
				if (a.Rank == 1 && !t.GetElementType().IsValueType)
					for (int i = 0; i < n.Length; i++) { var x = Copy(a.GetValue(i), eng, map, depth + 1); if (x != Skip) n.SetValue(x, i); }
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var n = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) { var x = Copy(e, eng, map, depth + 1); n.Add(x == Skip ? e : x); }
				return n;
			}
			// This stub copies nested serializable objects only to depth 7. Past that, game fields
			// keep the defaults the clone was built with, and engine fields share the original
			// reference; Unity's serialization depth limit is 10.
			if (depth < 7 && !IsSystem(t) && (t.Assembly == engineAsm || (t.Attributes & TypeAttributes.Serializable) != 0))
			{
				var n = New(t);
				CopyFields(v, n, map, depth + 1);
				return n;
			}
			return eng ? v : Skip;
		}

		// ---- coroutines and invokes ----
		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator e)
		{
			if (!mb.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = mb, e = e };
			routines.Add(co);
			Step(co);
			return co;
		}
		static void Step(Coroutine co)
		{
			while (!co.done)
			{
				bool more;
				try { more = co.e.MoveNext(); }
				catch (Exception ex) { Fail(ex); more = false; }
				if (co.done) return;
				if (!more) { Finish(co); return; }
				var y = co.e.Current;
				if (y is IEnumerator) y = StartCoroutine(co.owner, (IEnumerator)y);
				var c = y as Coroutine;
				if (c != null) { if (c.done) continue; c.waiter = co; }
				co.wait = y;
				co.frame = Time.frames;
				if (y is WaitForSeconds) co.until = Time.t + ((WaitForSeconds)y).seconds;
				return;
			}
		}
		static void Finish(Coroutine co)
		{
			co.done = true;
			var w = co.waiter;
			co.waiter = null;
			if (w != null && !w.done && w.wait == co) { w.wait = null; Step(w); }
		}
		// coroutines end when their object is deactivated or destroyed; invokes of a destroyed script are skipped when due
		internal static void Stop(MonoBehaviour mb)
		{
			foreach (var co in routines) if (co.owner == mb) co.done = true;
		}
		static readonly Dictionary<Type, PropertyInfo> isDoneCache = new Dictionary<Type, PropertyInfo>();
		static bool Ready(Coroutine co)
		{
			var w = co.wait;
			if (w is WaitForEndOfFrame || w is WaitForFixedUpdate || w is Coroutine || co.frame >= Time.frames) return false;
			if (w is WaitForSeconds) return Time.t >= co.until;
			if (w == null) return true;
			PropertyInfo p;
			var t = w.GetType();
			if (!isDoneCache.TryGetValue(t, out p)) isDoneCache[t] = p = t.GetProperty("isDone", typeof(bool));
			return p == null || (bool)p.GetValue(w);
		}
		static void Resume(Func<Coroutine, bool> ready)
		{
			foreach (var co in routines.FindAll(c => !c.done && ready(c))) if (!co.done) { co.wait = null; Step(co); }
		}
		internal static void Invoke(MonoBehaviour mb, string name, float t)
		{
			invokes.Add(Tuple.Create(mb, name, Time.t + t));
		}
		internal static void CancelInvoke(MonoBehaviour mb, string name)
		{
			invokes.RemoveAll(i => i.Item1 == (object)mb && i.Item2 == name);
		}

		// ---- the frame ----
		internal static void Frame()
		{
			inFrame = true;
			try { FrameBody(); }
			finally { inFrame = inFixed = false; }
		}
		static void FrameBody()
		{
			// Each frame moves Time.t forward by a fixed step of 1/targetFrameRate seconds, or
			// 1/30 when no positive rate is set, times timeScale; Unity measures the real time
			// that has passed. At timeScale 1 with no target rate, 30 frames add 1 second.
			float step = Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 30f;
			Time.frames++;
			Time.dt = step * Time.timeScale;
			Time.t += Time.dt;
			Time.real += step;
			for (int i = 0; i < mbs.Count; i++)
			{
				var mb = mbs[i];
				if (mb.started || !mb.awoken || mb.destroyed || !mb.on || !mb.go.activeInHierarchy) continue;
				mb.started = true;
				var e = Send(mb, "Start", null) as IEnumerator;
				if (e != null) StartCoroutine(mb, e);
			}
			while (Time.fixedDeltaTime > 0 && Time.fixedT + Time.fixedDeltaTime <= Time.t)
			{
				Time.fixedT += Time.fixedDeltaTime;
				inFixed = true;
				Run(0);
				inFixed = false;
				Resume(c => c.wait is WaitForFixedUpdate);
			}
			Run(1);
			foreach (var inv in invokes.FindAll(i => i.Item3 <= Time.t))
			{
				if (!invokes.Remove(inv) || inv.Item1.destroyed) continue;
				var m = Msg(inv.Item1.GetType(), inv.Item2, null);
				if (m == null) Debug.LogError("Trying to Invoke method: " + inv.Item1.GetType().Name + "." + inv.Item2 + " couldn't be called.");
				else Call(inv.Item1, m, null);
			}
			Resume(Ready);
			// Physics.Step is called once per frame, after Update, invokes and coroutine resumes,
			// while Unity simulates physics inside each fixed step, right after FixedUpdate.
			try { Physics.Step(); }
			catch (Exception e) { Fail(e); }
			Run(2);
			Resume(c => c.wait is WaitForEndOfFrame);
			// Due destroys run here after LateUpdate and after end-of-frame coroutines resume;
			// Unity destroys before rendering, so its WaitForEndOfFrame coroutines already find
			// those objects gone.
			for (var due = doomed.FindAll(d => d.Value <= Time.t); due.Count > 0; due = doomed.FindAll(d => d.Value <= Time.t))
			{
				doomed.RemoveAll(d => d.Value <= Time.t);
				foreach (var d in due) DestroyNow(d.Key);
			}
			var pending = loads.ToArray();
			loads.Clear();
			foreach (var l in pending) { Load(l.Item1, l.Item2); if (l.Item3 != null) l.Item3.done = true; }
			Input.EndFrame();
			mbs.RemoveAll(m => m.destroyed);
			live.RemoveAll(g => g.destroyed);
			routines.RemoveAll(c => c.done);
		}
		static void Run(int phase)
		{
			int n = mbs.Count;
			for (int i = 0; i < n; i++)
			{
				var mb = mbs[i];
				if (!mb.started || mb.destroyed || !mb.on || !mb.go.activeInHierarchy) continue;
				var a = phase == 0 ? mb.fixedUpdate : phase == 1 ? mb.update : mb.lateUpdate;
				if (a == null) continue;
				try { a(); }
				catch (Exception e) { Fail(e); }
			}
		}

		// ---- levels ----
		internal static void RequestLoad(string name, bool additive, AsyncOperation op)
		{
			if (inFrame || op != null) loads.Add(Tuple.Create(name, additive, op));
			else Load(name, additive);
		}
		static void Load(string name, bool additive)
		{
			if (!additive)
			{
				foreach (var g in live.ToArray()) if (!g.destroyed && g.tr.par == null && !g.keep) Kill(g);
				Application.level = name;
			}
			Action build;
			// When no scene is registered under the name, nothing is built, yet a non-additive
			// load has already destroyed the current objects and changed Application.level; Unity
			// instead logs an error and keeps the current level.
			if (scenes.TryGetValue(name, out build)) Build(build);
		}

		internal static void Broadcast(string name, object arg)
		{
			foreach (var mb in mbs.ToArray()) if (mb.awoken && !mb.destroyed && mb.go.activeInHierarchy) Send(mb, name, arg);
		}
		internal static void Reset()
		{
			foreach (var g in live.ToArray()) if (!g.destroyed && g.tr.par == null) Kill(g);
			foreach (var g in assets.ToArray()) if (!g.destroyed && g.tr.par == null) Kill(g);
			live.Clear(); assets.Clear(); mbs.Clear(); routines.Clear(); invokes.Clear(); doomed.Clear(); loads.Clear(); toWake.Clear();
			scenes.Clear();
			defer = 0;
			inFrame = inFixed = quit = false;
		}
	}
}

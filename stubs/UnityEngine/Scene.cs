// Stand-in for Unity's player: the loaded objects, the lifecycle messages (Awake, OnEnable, Start, FixedUpdate,
// OnTrigger*, Update, coroutines, LateUpdate, OnGUI, OnDisable, OnDestroy) and the frame loop that the host runs.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>The host's handle on the player: run frames, reset between tests, see whether the game quit.</summary>
	public static class PlayerLoop
	{
		/// <summary>Set by Application.Quit: the host ends.</summary>
		public static bool quitRequested;

		/// <summary>Runs one frame of Time.deltaTime game time.</summary>
		public static void RunFrame() { Scene.RunFrame(); }

		public static void RunSeconds(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds / Time.deltaTime));
			for (int i = 0; i < frames && !quitRequested; i++) Scene.RunFrame();
		}

		/// <summary>Sends OnApplicationPause(paused) to every active behaviour, as the player does on leaving or resuming.</summary>
		public static void SendApplicationPause(bool paused)
		{
			foreach (MonoBehaviour mb in new List<MonoBehaviour>(Scene.s_Behaviours))
				if (Scene.IsLive(mb)) Messages.Invoke(mb, "OnApplicationPause", paused, true);
		}

		/// <summary>Destroys every object and clears time, input, schedules and the quit flag.</summary>
		public static void Reset()
		{
			foreach (GameObject go in new List<GameObject>(Scene.s_Objects))
				if (go.transform.parent == null) Scene.DestroyNow(go);
			Scene.s_Objects.Clear();
			Scene.s_Behaviours.Clear();
			Scene.s_Coroutines.Clear();
			Scene.s_Destroys.Clear();
			Scene.s_DelayedDestroys.Clear();
			Scene.s_Later.Clear();
			Physics.s_Touching.Clear();
			Audio.s_Sources.Clear();
			Time.time = 0f;
			Time.frameCount = 0;
			Input.Reset();
			quitRequested = false;
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
		/// <summary>
		/// deltaTime is always 1/60 s in this stub, so each frame adds exactly that to Time.time.
		/// In Unity it is the measured length of the last frame and varies.
		/// </summary>
		public static float deltaTime { get { return 1f / 60f; } }
		/// <summary>
		/// fixedDeltaTime is fixed at 1/60 s here and cannot be assigned. Unity's default is 0.02
		/// s, and scripts may set it.
		/// </summary>
		public static float fixedDeltaTime { get { return 1f / 60f; } }
	}

	static class Scene
	{
		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static readonly List<Object> s_Destroys = new List<Object>();
		internal static readonly List<Delayed> s_DelayedDestroys = new List<Delayed>();
		static int s_Sequence;

		/// <summary>A delayed call (a coroutine's yield, a delayed destroy): due at a time, in the order it was scheduled.</summary>
		internal struct Delayed
		{
			internal float due;
			internal int sequence;
			internal Action call;
		}

		internal static int NextSequence() { return ++s_Sequence; }
		internal static readonly List<Action> s_Later = new List<Action>();

		/// <summary>Runs the action at the start of the next frame: how the plug-ins' callbacks arrive.</summary>
		internal static void Later(Action action) { s_Later.Add(action); }

		internal static IEnumerable<GameObject> AllGameObjects() { return new List<GameObject>(s_Objects); }

		internal static List<GameObject> Tree(GameObject root)
		{
			List<GameObject> list = new List<GameObject> { root };
			for (int i = 0; i < list.Count; i++)
				foreach (Transform c in list[i].transform.m_Children) list.Add(c.gameObject);
			return list;
		}

		internal static bool IsLive(MonoBehaviour mb)
		{
			return !mb.m_Destroyed && mb.enabled && mb.gameObject.activeInHierarchy;
		}

		internal static void RegisterTree(GameObject root)
		{
			foreach (GameObject go in Tree(root))
			{
				s_Objects.Add(go);
				foreach (Component c in go.m_Components)
					if (c is MonoBehaviour) Register((MonoBehaviour)c);
			}
		}

		static void Register(MonoBehaviour mb)
		{
			mb.m_Update = Messages.Bind(mb, "Update");
			mb.m_LateUpdate = Messages.Bind(mb, "LateUpdate");
			mb.m_FixedUpdate = Messages.Bind(mb, "FixedUpdate");
			mb.m_OnGUI = Messages.Bind(mb, "OnGUI");
			s_Behaviours.Add(mb);
		}

		internal static void ComponentAdded(Component c)
		{
			if (!(c is MonoBehaviour)) return;
			MonoBehaviour mb = (MonoBehaviour)c;
			Register(mb);
			if (mb.gameObject.activeInHierarchy) Wake(mb);
		}

		static void Wake(MonoBehaviour mb)
		{
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Messages.Invoke(mb, "Awake", null, false);
			}
			if (mb.enabled && !mb.m_IsEnabled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
			{
				mb.m_IsEnabled = true;
				Messages.Invoke(mb, "OnEnable", null, false);
			}
		}

		static void Disable(MonoBehaviour mb)
		{
			if (mb.m_IsEnabled)
			{
				mb.m_IsEnabled = false;
				Messages.Invoke(mb, "OnDisable", null, false);
			}
		}

		/// <summary>Awake and OnEnable for the behaviours of a tree that has just become active.</summary>
		internal static void Activate(GameObject root)
		{
			foreach (GameObject go in Tree(root))
				if (go.activeInHierarchy)
					foreach (Component c in new List<Component>(go.m_Components))
						if (c is MonoBehaviour) Wake((MonoBehaviour)c);
		}

		/// <summary>Applies a change of active state or parent, then sends OnEnable/OnDisable where it changed.</summary>
		internal static void ChangeActive(GameObject root, Action change)
		{
			List<GameObject> tree = Tree(root);
			List<bool> before = tree.ConvertAll(g => g.activeInHierarchy);
			change();
			if (!s_Objects.Contains(root)) return;
			for (int i = 0; i < tree.Count; i++)
			{
				bool now = tree[i].activeInHierarchy;
				if (before[i] && !now)
					foreach (Component c in new List<Component>(tree[i].m_Components))
						if (c is MonoBehaviour)
						{
							Disable((MonoBehaviour)c);
							StopCoroutines((MonoBehaviour)c);
						}
				if (!before[i] && now)
					foreach (Component c in new List<Component>(tree[i].m_Components))
						if (c is MonoBehaviour) Wake((MonoBehaviour)c);
			}
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (!mb.gameObject.activeInHierarchy || !mb.m_Awoken) return;
			if (mb.enabled) Wake(mb);
			else Disable(mb);
		}

		static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine c in s_Coroutines)
				if (c.m_Owner == mb) c.m_Done = true;
		}

		internal static IEnumerable<Object> FindActive(Type type)
		{
			foreach (GameObject go in new List<GameObject>(s_Objects))
			{
				if (!go.activeInHierarchy) continue;
				if (type == typeof(GameObject)) { yield return go; continue; }
				foreach (Component c in new List<Component>(go.m_Components))
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			if (delay > 0f) s_DelayedDestroys.Add(new Delayed { due = Time.time + delay, sequence = NextSequence(), call = () => Messages.Guard(() => DestroyNow(obj)) });
			else s_Destroys.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			if (obj is GameObject)
			{
				GameObject go = (GameObject)obj;
				List<GameObject> tree = Tree(go);
				foreach (GameObject g in tree)
					foreach (Component c in new List<Component>(g.m_Components))
						if (c is MonoBehaviour) { Disable((MonoBehaviour)c); StopCoroutines((MonoBehaviour)c); }
				foreach (GameObject g in tree)
					foreach (Component c in new List<Component>(g.m_Components))
						if (c is MonoBehaviour && ((MonoBehaviour)c).m_Awoken) Messages.Invoke((MonoBehaviour)c, "OnDestroy", null, false);
				Transform parent = go.transform.m_Parent;
				if (parent != null) parent.m_Children.Remove(go.transform);
				foreach (GameObject g in tree)
				{
					g.m_Destroyed = true;
					foreach (Component c in g.m_Components) c.m_Destroyed = true;
					s_Objects.Remove(g);
				}
			}
			else if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
			}
			else if (obj is Component)
			{
				Component c = (Component)obj;
				if (c is MonoBehaviour)
				{
					MonoBehaviour mb = (MonoBehaviour)c;
					Disable(mb);
					StopCoroutines(mb);
					if (mb.m_Awoken) Messages.Invoke(mb, "OnDestroy", null, false);
				}
				c.m_Destroyed = true;
				c.gameObject.m_Components.Remove(c);
			}
			else obj.m_Destroyed = true;
		}

		static void RunStarts()
		{
			for (bool any = true; any; )
			{
				any = false;
				foreach (MonoBehaviour mb in new List<MonoBehaviour>(s_Behaviours))
				{
					if (mb.m_Started || !mb.m_IsEnabled || !IsLive(mb)) continue;
					mb.m_Started = true;
					any = true;
					object result = Messages.Invoke(mb, "Start", null, false);
					if (result is System.Collections.IEnumerator) mb.StartCoroutine((System.Collections.IEnumerator)result);
				}
			}
		}

		static void Call(List<MonoBehaviour> behaviours, Func<MonoBehaviour, Action> message)
		{
			foreach (MonoBehaviour mb in behaviours)
			{
				Action a = message(mb);
				if (a != null && mb.m_Started && IsLive(mb)) Messages.Guard(a);
			}
		}

		internal static void RunFrame()
		{
			Time.frameCount++;
			Time.time += Time.deltaTime;
			List<Action> later = new List<Action>(s_Later);
			s_Later.Clear();
			foreach (Action a in later) Messages.Guard(a);

			RunStarts();
			// FixedUpdate runs exactly once per frame in this stub, before the physics step. Unity
			// runs it once for each fixed step that fits into the elapsed time, which can be zero
			// or several times in one frame.
			Call(new List<MonoBehaviour>(s_Behaviours), mb => mb.m_FixedUpdate);
			Physics.Simulate();
			RunStarts();
			Call(new List<MonoBehaviour>(s_Behaviours), mb => mb.m_Update);
			RunDelayedCalls();
			s_Coroutines.RemoveAll(c => c.m_Done);
			Audio.Advance();
			RunStarts();
			Call(new List<MonoBehaviour>(s_Behaviours), mb => mb.m_LateUpdate);
			// OnGUI is called once per frame here. Unity calls it once for each GUI event, usually
			// at least twice a frame (layout and repaint).
			Call(new List<MonoBehaviour>(s_Behaviours), mb => mb.m_OnGUI);

			for (int guard = 0; guard < 100 && s_Destroys.Count > 0; guard++)
			{
				List<Object> due = new List<Object>(s_Destroys);
				s_Destroys.Clear();
				foreach (Object d in due) Messages.Guard(() => DestroyNow(d));
			}
			s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
			Input.EndFrame();
		}

		/// <summary>
		/// Coroutines' yields and delayed destroys are one queue of delayed calls, as in Unity: each that has fallen
		/// due runs in the order of its due time, the earlier scheduled first on a tie.
		/// </summary>
		static void RunDelayedCalls()
		{
			List<Delayed> due = s_DelayedDestroys.FindAll(d => d.due <= Time.time);
			s_DelayedDestroys.RemoveAll(d => d.due <= Time.time);
			foreach (Coroutine c in s_Coroutines)
				if (!c.m_Done && (c.Ready || c.m_WaitingFor != null))
					due.Add(new Delayed { due = c.m_Due, sequence = c.m_Sequence, call = () => { if (!c.m_Done && c.Ready) Messages.Guard(c.Step, () => c.m_Done = true); } });
			due.Sort((a, b) => a.due != b.due ? a.due.CompareTo(b.due) : a.sequence.CompareTo(b.sequence));
			foreach (Delayed d in due) d.call();
		}
	}

	/// <summary>Messages by method name, found as Unity finds them: the most derived declaration, any visibility.</summary>
	static class Messages
	{
		static readonly Dictionary<string, MethodInfo[]> s_Declared = new Dictionary<string, MethodInfo[]>();

		internal static MethodInfo Find(Type type, string name, int argCount, object arg)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				MethodInfo[] declared;
				string key = t.AssemblyQualifiedName + ":" + name;
				if (!s_Declared.TryGetValue(key, out declared))
				{
					declared = Array.FindAll(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly), m => m.Name == name);
					s_Declared[key] = declared;
				}
				if (declared.Length == 0) continue;
				MethodInfo none = null, one = null;
				foreach (MethodInfo m in declared)
				{
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0 && none == null) none = m;
					if (ps.Length == 1 && one == null && (arg == null ? (ps[0].HasDefaultValue || !ps[0].ParameterType.IsValueType) : ps[0].ParameterType.IsInstanceOfType(arg)))
						one = m;
				}
				MethodInfo chosen = argCount == 1 ? (one ?? none) : (none ?? one);
				if (chosen != null) return chosen;
			}
			return null;
		}

		internal static Action Bind(MonoBehaviour mb, string name)
		{
			MethodInfo m = Find(mb.GetType(), name, 0, null);
			if (m == null || m.GetParameters().Length != 0 || m.ReturnType != typeof(void)) return null;
			return (Action)Delegate.CreateDelegate(typeof(Action), mb, m);
		}

		/// <summary>Calls the message on one behaviour if it has it; returns what the method returned.</summary>
		internal static object Invoke(MonoBehaviour mb, string name, object arg, bool hasArg)
		{
			MethodInfo m = Find(mb.GetType(), name, hasArg ? 1 : 0, arg);
			if (m == null) return null;
			object result = null;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new object[] { hasArg ? arg : (ps[0].HasDefaultValue ? ps[0].DefaultValue : null) };
			Guard(() => result = m.Invoke(mb, args));
			return result;
		}

		internal static bool Has(MonoBehaviour mb, string name, object arg, bool hasArg)
		{
			return Find(mb.GetType(), name, hasArg ? 1 : 0, arg) != null;
		}

		internal static void Send(GameObject go, string name, object value, SendMessageOptions options, bool broadcast)
		{
			bool received = false;
			foreach (GameObject g in broadcast ? Scene.Tree(go) : new List<GameObject> { go })
			{
				if (!g.activeInHierarchy) continue;
				foreach (Component c in new List<Component>(g.m_Components))
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.m_Destroyed || !Has(mb, name, value, value != null)) continue;
					received = true;
					Invoke(mb, name, value, value != null);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		/// <summary>Runs game code, logging an exception and going on, as Unity does.</summary>
		internal static void Guard(Action a, Action onError = null)
		{
			try { a(); }
			catch (Exception e)
			{
				if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
				Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
				if (onError != null) onError();
			}
		}
	}
}

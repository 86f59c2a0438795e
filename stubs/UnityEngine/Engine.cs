// Stand-in for the Unity player's core (UnityEngine): the frame loop, life cycle calls, coroutines,
// Instantiate/Destroy. Engine is the small host-facing entry: Step() runs one frame, BuildingAssets marks
// objects made as prefabs, Reset() empties the scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static bool BuildingAssets;
		public static bool QuitRequested;
		internal static List<GameObject> SceneObjects = new List<GameObject>();
		static List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
		static List<MonoBehaviour> PendingStart = new List<MonoBehaviour>();
		static List<Coroutine> Coroutines = new List<Coroutine>();
		static List<KeyValuePair<Object, float>> DestroyQueue = new List<KeyValuePair<Object, float>>();
		static Dictionary<string, MethodInfo> Methods = new Dictionary<string, MethodInfo>();
		public static event Action BeforeUpdate;

		public static void Reset()
		{
			foreach (GameObject go in SceneObjects.ToArray()) if (!go.m_Destroyed && go.transform.parent == null) DestroyNow(go);
			SceneObjects.Clear(); Behaviours.Clear(); PendingStart.Clear(); Coroutines.Clear(); DestroyQueue.Clear();
			QuitRequested = false;
			Time.Reset();
		}

		// One frame: Start, Update, coroutines, LateUpdate, OnGUI, end of frame, deferred destroys.
		public static void Step(float deltaTime)
		{
			Time.Advance(deltaTime);
			if (BeforeUpdate != null) BeforeUpdate();
			foreach (MonoBehaviour mb in PendingStart.ToArray())
				if (Live(mb) && mb.isActiveAndEnabled) { PendingStart.Remove(mb); mb.m_Started = true; Call(mb, "Start"); }
			// No FixedUpdate is called, since the frame has no fixed-step or physics phase; Unity
			// calls FixedUpdate on its own fixed time step before Update.
			ForEachLive("Update");
			ResumeCoroutines(false);
			ForEachLive("LateUpdate");
			GUI.BeginFrame();
			ForEachLive("OnGUI");
			ResumeCoroutines(true);
			foreach (var d in DestroyQueue.ToArray())
				if (d.Value <= Time.time) { DestroyQueue.Remove(d); DestroyNow(d.Key); }
			Input.EndFrame();
		}

		static bool Live(MonoBehaviour mb) { return !mb.m_Destroyed && !mb.m_GameObject.m_Destroyed; }
		static void ForEachLive(string method)
		{
			foreach (MonoBehaviour mb in Behaviours.ToArray())
				if (Live(mb) && mb.m_Started && mb.isActiveAndEnabled) Call(mb, method);
		}

		static MethodInfo Find(Type type, string name, int argCount)
		{
			string key = type.FullName + "." + name + "/" + argCount;
			MethodInfo m;
			if (!Methods.TryGetValue(key, out m))
			{
				for (Type t = type; t != null && m == null; t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount);
				Methods[key] = m;
			}
			return m;
		}

		// Calls a message on one behaviour (with the arguments if the method takes them); IEnumerator results run as
		// coroutines. An exception is logged and the frame goes on, as in Unity.
		public static bool Call(MonoBehaviour mb, string name, params object[] args)
		{
			MethodInfo m = Find(mb.GetType(), name, args.Length);
			object[] use = args;
			if (m == null && args.Length > 0) { m = Find(mb.GetType(), name, 0); use = new object[0]; }
			if (m == null) return false;
			object r;
			try { r = m.Invoke(mb, use); }
			catch (TargetInvocationException e) { Debug.LogError("Exception: " + e.InnerException); return true; }
			IEnumerator routine = r as IEnumerator;
			if (routine != null) StartCoroutine(mb, routine);
			return true;
		}

		// Sends a message to every active behaviour in the scene (as Photon's callbacks reach every MonoBehaviour).
		public static void Broadcast(string name, params object[] args)
		{
			foreach (MonoBehaviour mb in Behaviours.ToArray())
				if (Live(mb) && mb.isActiveAndEnabled) Call(mb, name, args);
		}

		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || c.m_GameObject.m_IsAsset) return;
			Behaviours.Add(mb);
			if (c.m_GameObject.activeInHierarchy) Awaken(mb);
		}

		static void Awaken(MonoBehaviour mb)
		{
			if (!mb.m_Awoken) { mb.m_Awoken = true; Call(mb, "Awake"); }
			if (Live(mb) && mb.isActiveAndEnabled) Enable(mb);
		}

		internal static void Enable(MonoBehaviour mb)
		{
			Call(mb, "OnEnable");
			if (!mb.m_Started && !PendingStart.Contains(mb)) PendingStart.Add(mb);
		}

		internal static void SetHierarchyActive(GameObject go, bool active, bool wasActive)
		{
			if (go.m_IsAsset) return;
			if (active && !wasActive && go.activeInHierarchy)
				foreach (MonoBehaviour mb in go.transform.GetComponentsInChildren<MonoBehaviour>(false)) Awaken(mb);
			if (!active && wasActive)
				foreach (MonoBehaviour mb in go.transform.GetComponentsInChildren<MonoBehaviour>(false))
					if (mb.m_Enabled) { Call(mb, "OnDisable"); mb.StopAllCoroutines(); }
		}

		public static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { m_Owner = owner };
			c.m_Stack.Push(routine);
			owner.m_Coroutines.Add(c);
			Coroutines.Add(c);
			Advance(c);
			return c;
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in Coroutines.ToArray())
			{
				if (c.m_Done || !Live(c.m_Owner) || !c.m_Owner.gameObject.activeInHierarchy) { Finish(c); continue; }
				if (c.m_Waiting != null) { if (!c.m_Waiting.m_Done) continue; c.m_Waiting = null; }
				if (c.m_EndOfFrame != endOfFrame || c.m_WakeTime > Time.time) continue;
				Advance(c);
			}
		}

		static void Finish(Coroutine c) { c.m_Done = true; Coroutines.Remove(c); c.m_Owner.m_Coroutines.Remove(c); }

		static void Advance(Coroutine c)
		{
			c.m_EndOfFrame = false; c.m_WakeTime = 0;
			while (c.m_Stack.Count > 0 && !c.m_Done)
			{
				IEnumerator top = c.m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogError("Exception: " + e); Finish(c); return; }
				if (!more) { c.m_Stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator) { c.m_Stack.Push((IEnumerator)y); continue; }
				if (y is WaitForSeconds) c.m_WakeTime = Time.time + ((WaitForSeconds)y).m_Seconds;
				else if (y is WaitForEndOfFrame) c.m_EndOfFrame = true;
				else if (y is Coroutine) c.m_Waiting = (Coroutine)y;
				return;
			}
			Finish(c);
		}

		internal static void DestroyLater(Object o, float t) { DestroyQueue.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }

		internal static void DestroyNow(Object o)
		{
			if (o.m_Destroyed) return;
			GameObject go = o as GameObject;
			Component comp = o as Component;
			if (go != null)
			{
				foreach (Transform child in go.transform.m_Children.ToArray()) DestroyNow(child.gameObject);
				bool active = go.activeInHierarchy;
				foreach (Component c in go.m_Components.ToArray()) DestroyComponent(c, active);
				if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
				go.m_Destroyed = true;
				SceneObjects.Remove(go);
			}
			else if (comp is Transform) DestroyNow(comp.gameObject);
			else if (comp != null) { DestroyComponent(comp, comp.gameObject.activeInHierarchy); comp.gameObject.m_Components.Remove(comp); }
			else o.m_Destroyed = true;
		}

		static void DestroyComponent(Component c, bool active)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !c.m_GameObject.m_IsAsset)
			{
				if (active && mb.m_Enabled && mb.m_Awoken) Call(mb, "OnDisable");
				if (mb.m_Awoken) Call(mb, "OnDestroy");
				foreach (Coroutine co in mb.m_Coroutines.ToArray()) co.m_Done = true;
				Behaviours.Remove(mb); PendingStart.Remove(mb);
			}
			c.m_Destroyed = true;
		}

		public static void Quit()
		{
			Broadcast("OnApplicationQuit");
			PlayerPrefs.Save();
			QuitRequested = true;
		}

		// Instantiate: clones the hierarchy, re-points references inside it, runs 'beforeAwake', then Awake/OnEnable.
		public static Object Instantiate(Object original, Vector3? position, Quaternion? rotation, Action<GameObject> beforeAwake)
		{
			GameObject srcGo = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (srcGo == null) return original.CloneAsset();
			bool wasBuilding = BuildingAssets;
			BuildingAssets = false;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(new RefEq());
			GameObject clone = CloneHierarchy(srcGo, null, map);
			BuildingAssets = wasBuilding;
			clone.name = srcGo.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map.ToArray()) if (pair.Value is Component) Remap(pair.Value, map);
			if (position.HasValue) clone.transform.localPosition = position.Value;
			if (rotation.HasValue) clone.transform.localRotation = rotation.Value;
			if (beforeAwake != null) beforeAwake(clone);
			if (!clone.m_IsAsset)
			{
				foreach (MonoBehaviour mb in clone.transform.GetComponentsInChildren<MonoBehaviour>(true)) Behaviours.Add(mb);
				if (clone.activeInHierarchy)
					foreach (MonoBehaviour mb in clone.transform.GetComponentsInChildren<MonoBehaviour>(false)) if (Live(mb)) Awaken(mb);
			}
			return original is Component ? map[original] : clone;
		}

		static GameObject CloneHierarchy(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name, false);
			go.layer = src.layer; go.tag = src.tag; go.m_ActiveSelf = src.m_ActiveSelf;
			map[src] = go;
			foreach (Component c in src.m_Components)
			{
				Component copy;
				if (c is Transform)
				{
					Transform t = (Transform)c, n = new Transform();
					n.localPosition = t.localPosition; n.localRotation = t.localRotation; n.localScale = t.localScale;
					n.m_Parent = parent;
					if (parent != null) parent.m_Children.Add(n);
					copy = n;
				}
				else if (c.GetType().Assembly == typeof(Engine).Assembly) copy = (Component)c.ShallowCopy();
				else
				{
					copy = (Component)Activator.CreateInstance(c.GetType(), true);
					for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
						foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
							if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType)) f.SetValue(copy, f.GetValue(c));
					((Behaviour)copy).m_Enabled = ((Behaviour)c).m_Enabled;
				}
				copy.m_GameObject = go;
				copy.m_Destroyed = false;
				MonoBehaviour mb = copy as MonoBehaviour;
				if (mb != null) { mb.m_Awoken = false; mb.m_Started = false; mb.m_Coroutines = new List<Coroutine>(); }
				go.m_Components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.transform.m_Children) CloneHierarchy(child.gameObject, go.transform, map);
			return go;
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			// Custom [Serializable] classes, and structs outside UnityEngine, count as not
			// serializable here, so such fields keep their constructor values on the clone. Unity
			// serializes those types and copies them field by field.
			return t.IsValueType && t.Namespace == "UnityEngine";
		}

		static void Remap(Object target, Dictionary<Object, Object> map)
		{
			for (Type t = target.GetType(); t != null && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(target);
					Object o = v as Object;
					Object mapped;
					if (!ReferenceEquals(o, null) && map.TryGetValue(o, out mapped)) f.SetValue(target, mapped);
					else if (v is Object[])
					{
						Array a = (Array)((Array)v).Clone();
						for (int i = 0; i < a.Length; i++) { Object e = a.GetValue(i) as Object; if (!ReferenceEquals(e, null) && map.TryGetValue(e, out mapped)) a.SetValue(mapped, i); }
						f.SetValue(target, a);
					}
					else if (v is IList && v.GetType().IsGenericType && typeof(Object).IsAssignableFrom(v.GetType().GetGenericArguments()[0]))
					{
						IList l = (IList)Activator.CreateInstance(v.GetType());
						foreach (object e in (IList)v) l.Add(e is Object && map.ContainsKey((Object)e) ? map[(Object)e] : e);
						f.SetValue(target, l);
					}
				}
		}

		class RefEq : IEqualityComparer<Object>
		{
			public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(Object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
		}
	}
}

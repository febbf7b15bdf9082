// The stand-in engine's core (not a Unity class): the player loop that Unity runs for a game, the message
// calls (Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate and the physics after it, OnDisable, OnDestroy), coroutines, Invoke,
// Destroy at the end of the frame and Instantiate's copy of a hierarchy. The public members are host hooks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float at, float repeat)> invokes = new List<(MonoBehaviour, string, float, float)>();
        static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        static SceneData building;
        static int batchDepth;
        static readonly List<Component> batched = new List<Component>();

        // ----- host hooks -----

        /// <summary>Host hook: a fresh start of the program, with its own folder for saves and PlayerPrefs.</summary>
        public static void Reset(string persistentDataPath)
        {
            foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null) DestroyGameObject(go);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
            batched.Clear(); batchDepth = 0; building = null;
            Time.time = Time.unscaledTime = Time.fixedTime = Time.levelLoadTime = 0f;
            Time.deltaTime = Time.unscaledDeltaTime = 0f;
            Time.timeScale = 1f;
            Time.frameCount = 0;
            Debug.errors.Clear();
            SceneManager.Reset();
            Physics.Reset();
            Rewired.ReInput.ResetInput();
            Assets.SimpleLocalization.LocalizationManager.Reset();
            Input.ResetInputAxes();
            Resources.Clear();
            Application.quitRequested = false;
            Screen.Reset();
            if (persistentDataPath != null) Application.SetPersistentDataPath(persistentDataPath);
        }

        /// <summary>Host hook: runs one frame of the player loop, dt seconds of real time long.</summary>
        public static void Step(float dt = 1f / 60f)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            // Time.deltaTime is not capped here, whereas Unity limits it to Time.maximumDeltaTime.
            Time.deltaTime = dt * Time.timeScale;
            Time.unscaledTime += dt;
            Time.time += Time.deltaTime;
            SceneManager.ProcessPending();

            // Unlike Unity, nothing caps the number of fixed steps. A long dt runs every fixed
            // step that fits into it, all in this one frame. For example, dt 1 s with a fixed step
            // of 0.02 s runs 50 FixedUpdate and physics passes before Update.
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                float dtSaved = Time.deltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                StartPending();
                Call("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                Time.deltaTime = dtSaved;
                Resume(c => c.waitingOn is WaitForFixedUpdate);
            }
            StartPending();
            Call("Update");
            RunInvokes();
            Resume(c => c.waitingOn == null
                || (c.waitingOn is WaitForSeconds && Time.time >= c.resumeAt)
                || (c.waitingOn is Coroutine other && (other.finished || other.stopped))
                || (c.waitingOn is AsyncOperation op && op.isDone));
            Call("LateUpdate");
            // No frame is rendered, so WaitForEndOfFrame resumes right after LateUpdate; Unity
            // resumes it only after the frame has been rendered.
            Resume(c => c.waitingOn is WaitForEndOfFrame);
            foreach (var d in destroyQueue.ToArray())
                if (d.at <= Time.time) { destroyQueue.Remove(d); if (d.obj) d.obj.DestroyNow(); }
            coroutines.RemoveAll(c => c.finished || c.stopped);
        }

        /// <summary>Host hook: runs frames of dt seconds until the given span of real time has gone by.</summary>
        public static void Run(float seconds, float dt = 1f / 60f)
        {
            for (float t = 0f; t < seconds - 1e-6f; t += dt) Step(dt);
        }

        /// <summary>Host hook: runs frames until the condition holds, or fails after maxSeconds of real time.</summary>
        public static void RunUntil(Func<bool> condition, float maxSeconds = 60f, float dt = 1f / 60f)
        {
            for (float t = 0f; !condition(); t += dt)
            {
                if (t > maxSeconds) throw new TimeoutException("condition not met in " + maxSeconds + " s");
                Step(dt);
            }
        }

        /// <summary>Host hook: builds objects as a scene file would hold them: Awake and OnEnable come only after
        /// build() has created and wired every object, as when Unity loads them.</summary>
        public static void Batch(Action build)
        {
            batchDepth++;
            try { build(); }
            finally
            {
                if (--batchDepth == 0)
                {
                    Component[] list = batched.ToArray();
                    batched.Clear();
                    var gos = new HashSet<GameObject>(list.Select(c => c.go));
                    foreach (GameObject go in gos.ToArray())
                        if (go.transform.parent == null || !gos.Contains(go.transform.parent.gameObject)) Activate(go, false);
                }
            }
        }

        /// <summary>Host hook: makes a root object a prefab, an asset in no scene that gets no messages.</summary>
        public static T MakePrefab<T>(T root) where T : Object
        {
            GameObject go = root as GameObject ?? (root as Component).gameObject;
            bool wasActive = go.activeInHierarchy;
            go.sceneRef = default;
            ActiveChanged(go, wasActive);
            return root;
        }

        // ----- objects -----

        internal static IEnumerable<GameObject> SceneObjects()
            => objects.Where(g => !g.destroyed && g.transform.root.gameObject.sceneRef.isLoaded).ToArray();

        internal static Scene SceneForNewObjects() => new Scene(building ?? SceneManager.active);

        internal static void BuildScene(SceneData data, Action build)
        {
            SceneData saved = building;
            building = data;
            try { Batch(build); }
            finally { building = saved; }
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.go = go;
            go.components.Add(c);
            if (c is Transform && !objects.Contains(go)) objects.Add(go);
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            if (!(c is Transform)) FillSerializedFields(c, 0);
        }

        /// <summary>Unity's serializer leaves no serializable field of the project's types null: lists, arrays,
        /// strings, events and [Serializable] classes come as empty values.</summary>
        internal static void FillSerializedFields(object target, int depth)
        {
            // Nested classes are filled only down to depth 6 (seven levels counting the
            // component's own fields), and anything deeper stays null. Unity's serializer goes ten
            // levels deep.
            if (depth > 6) return;
            for (Type t = target.GetType(); t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Serialized(f) || f.GetValue(target) != null) continue;
                    Type ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(target, "");
                    else if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (typeof(Object).IsAssignableFrom(ft) || ft.IsAbstract || ft.IsInterface || typeof(Delegate).IsAssignableFrom(ft)) continue;
                    else if (ft.IsClass && ft.GetConstructor(Type.EmptyTypes) != null)
                    {
                        object value = Activator.CreateInstance(ft);
                        f.SetValue(target, value);
                        if (ft.Assembly != typeof(Engine).Assembly && !(value is IList)) FillSerializedFields(value, depth + 1);
                    }
                }
        }

        internal static void ComponentAdded(Component c)
        {
            if (batchDepth > 0) { batched.Add(c); return; }
            if (c.go.activeInHierarchy) Wake(c);
        }

        static void Wake(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.awoken || mb.destroyed) return;
                mb.awoken = true;
                Call(mb, "Awake");
                if (mb.enabled && mb.go.activeInHierarchy && !mb.destroyed) Call(mb, "OnEnable");
            }
            else
            {
                if (!c.awokenComponent) { c.awokenComponent = true; c.Awoken(); }
                c.Activated();
            }
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (batchDepth > 0) { batched.AddRange(go.GetComponentsInChildren<Component>(true)); return; }
            bool now = go.activeInHierarchy;
            if (now != wasActive) Activate(go, !now);
        }

        static void Activate(GameObject go, bool deactivate)
        {
            if (go.destroyed) return;
            if (!deactivate)
            {
                if (!go.activeInHierarchy) return;
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.awoken) { if (mb.enabled && !mb.destroyed) Call(mb, "OnEnable"); }
                    else Wake(c);
                }
            }
            else
            {
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && mb.awoken)
                    {
                        StopCoroutines(mb);
                        if (mb.enabled) Call(mb, "OnDisable");
                    }
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Activate(child.gameObject, deactivate);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !mb.awoken || !mb.go.activeInHierarchy || batchDepth > 0) return;
            Call(mb, mb.enabled ? "OnEnable" : "OnDisable");
        }

        internal static void ScheduleDestroy(Object obj, float t) => destroyQueue.Add((obj, Time.time + t));

        internal static void DestroyGameObject(GameObject go)
        {
            if (go.destroyed) return;
            bool wasActive = go.activeInHierarchy;
            foreach (Transform child in go.transform.children.ToArray()) DestroyGameObject(child.gameObject);
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken)
                {
                    StopCoroutines(mb);
                    if (wasActive && mb.enabled) Call(mb, "OnDisable");
                    Call(mb, "OnDestroy");
                }
            foreach (Component c in go.components) { c.destroyed = true; if (c is MonoBehaviour mb) behaviours.Remove(mb); }
            invokes.RemoveAll(i => i.owner.go == go);
            if (go.transform.parentRef != null) go.transform.parentRef.children.Remove(go.transform);
            go.destroyed = true;
            objects.Remove(go);
        }

        internal static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is Transform) { DestroyGameObject(c.go); return; }
            if (c is MonoBehaviour mb)
            {
                if (mb.awoken)
                {
                    StopCoroutines(mb);
                    if (mb.enabled && mb.go.activeInHierarchy) Call(mb, "OnDisable");
                    Call(mb, "OnDestroy");
                }
                behaviours.Remove(mb);
                invokes.RemoveAll(i => i.owner == mb);
            }
            c.destroyed = true;
            c.go.components.Remove(c);
        }

        internal static void SendAssetMessages(ScriptableObject so)
        {
            Call(so, "Awake");
            Call(so, "OnEnable");
        }

        // ----- messages -----

        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (messageCache.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition);
                if (m != null) break;
            }
            return messageCache[(type, name)] = m;
        }

        static void Call(Object target, string message)
        {
            MethodInfo m = FindMessage(target.GetType(), message);
            if (m == null || m.GetParameters().Length != 0) return;
            object result = Invoke(target, m, null);
            if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine);
        }

        static void Call(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && mb.isActiveAndEnabled) Call(mb, message);
        }

        static void StartPending()
        {
            for (bool any = true; any;)
            {
                any = false;
                foreach (MonoBehaviour mb in behaviours.ToArray())
                    if (!mb.started && mb.awoken && mb.isActiveAndEnabled)
                    {
                        mb.started = true;
                        any = true;
                        Call(mb, "Start");
                    }
            }
        }

        internal static object Invoke(Object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        // ----- Invoke -----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
            => invokes.Add((owner, method, Time.time + time, repeat));
        internal static void CancelInvoke(MonoBehaviour owner, string method)
            => invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
        internal static bool IsInvoking(MonoBehaviour owner, string method)
            => invokes.Any(i => i.owner == owner && (method == null || i.method == method));

        static void RunInvokes()
        {
            foreach (var i in invokes.OrderBy(x => x.at).ToArray())
            {
                if (i.at > Time.time || !invokes.Contains(i)) continue;
                invokes.Remove(i);
                if (!i.owner) continue;
                if (i.repeat >= 0f) invokes.Add((i.owner, i.method, i.at + Math.Max(i.repeat, 1e-4f), i.repeat));
                MethodInfo m = FindMessage(i.owner.GetType(), i.method);
                if (m == null) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                else Invoke(i.owner, m, null);
            }
        }

        // ----- coroutines -----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, Routine = routine };
            c.stack.Push(routine);
            owner.coroutines.Add(c);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine c in mb.coroutines) c.stopped = true;
            mb.coroutines.Clear();
        }

        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.finished && !c.stopped && c.lastFrame != Time.frameCount && ready(c)) Advance(c);
        }

        static void Advance(Coroutine c)
        {
            c.lastFrame = Time.frameCount;
            while (!c.stopped && c.stack.Count > 0)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.stack.Clear(); break; }
                if (c.stopped) return;
                if (!moved) { c.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.waitingOn = y;
                if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                return;
            }
            c.finished = true;
            c.owner.coroutines.Remove(c);
        }

        // ----- Instantiate -----

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object asset = (Object)Activator.CreateInstance(original.GetType(), true);
                var assetMap = new Dictionary<Object, Object> { [original] = asset };
                CopyFields(original, asset, assetMap);
                asset.name = original.name + "(Clone)";
                return asset;
            }
            var map = new Dictionary<Object, Object>();
            GameObject copy = null;
            Batch(() =>
            {
                copy = CopyHierarchy(source, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map);
                    else if (pair.Key is Transform tf) CopyTransform(tf, (Transform)pair.Value);
                copy.name = source.name + "(Clone)";
                copy.sceneRef = SceneForNewObjects();
                if (parent != null) copy.transform.SetParent(parent, false);
                if (position.HasValue) { copy.transform.position = position.Value; copy.transform.rotation = rotation.Value; }
                else if (parent != null && worldSpace)
                {
                    copy.transform.position = source.transform.position;
                    copy.transform.rotation = source.transform.rotation;
                }
            });
            return original is GameObject ? copy : map[original];
        }

        static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer, isStatic = source.isStatic };
            if (!source.activeSelf) go.SetActive(false);
            map[source] = go;
            foreach (Component c in source.components)
            {
                if (c.destroyed) continue;
                Component copy;
                if (c is Transform)
                {
                    if (c.GetType() != typeof(Transform)) go.AddComponent(c.GetType());
                    copy = go.transform;
                }
                else
                {
                    copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    Attach(go, copy);
                    batched.Add(copy);
                }
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CopyHierarchy(child.gameObject, map);
                childCopy.transform.parentRef = go.transform;
                go.transform.children.Add(childCopy.transform);
            }
            return go;
        }

        static void CopyTransform(Transform from, Transform to)
        {
            if (from.GetType() != typeof(Transform)) CopyFields(from, to, new Dictionary<Object, Object>());
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
        }

        /// <summary>Copies what Unity serializes: for the project's types, public and [SerializeField] fields;
        /// for the stand-in's own types every field not marked [NonSerialized].</summary>
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f)) f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map));
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsNotSerialized || f.IsInitOnly || f.IsLiteral) return false;
            if (f.DeclaringType == typeof(Object)) return f.Name == "objectName";
            if (f.DeclaringType.Assembly == typeof(Engine).Assembly) return f.DeclaringType != typeof(Component) && f.DeclaringType != typeof(MonoBehaviour);
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return SerializableType(f.FieldType);
        }

        static bool SerializableType(Type type)
        {
            if (type.IsArray) return SerializableType(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(type.GetGenericArguments()[0]);
            if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return true;
            if (type.Namespace != null && type.Namespace.StartsWith("System")) return false;
            return typeof(Object).IsAssignableFrom(type) || type.Assembly == typeof(Engine).Assembly || type.IsSerializable;
        }

        static object CopyValue(object value, Type declared, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _: return value;
                case Delegate d:
                    return d.Target is Object target && map.TryGetValue(target, out Object newTarget)
                        ? Delegate.CreateDelegate(d.GetType(), newTarget, d.Method) : d;
                case Array a:
                    Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), a.GetType().GetElementType(), map), i);
                    return arr;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    Type element = value.GetType().GetGenericArguments()[0];
                    foreach (object item in list) copy.Add(CopyValue(item, element, map));
                    return copy;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || !SerializableType(type)) return value;
            // A copied class instance is created without running its constructor. Fields that are
            // not copied therefore keep their type defaults, not their initializer values. Unity
            // does run the constructor for a serializable class when it creates the copy.
            object clone = type.IsValueType ? value : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, clone, map);
            return clone;
        }
    }
}

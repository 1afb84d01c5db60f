/*
 * The part of the engine that Unity's native player plays, for the stand-in: the loaded scenes,
 * the player loop (Awake and OnEnable when a component comes into being on an active object;
 * Start before the first Update; then Update, coroutines, animations, end of frame and destroys,
 * one frame being 1/60 s), the copying behind Instantiate, and the placeholders for the missing
 * scenes, prefabs, clips and art: the one table of scene roots, the one table of clip steps, the
 * field-filling rules and the growing of placeholder objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        internal readonly string name;
        internal readonly List<Transform> roots = new List<Transform>();
        internal bool loaded = true;

        internal SceneData(string name)
        {
            this.name = name;
        }
    }

    internal static class World
    {
        /// <summary>
        /// Step adds this fixed amount to Now on every frame, whereas Unity's frame durations vary
        /// from frame to frame with the real frame rate.
        /// </summary>
        internal const float FrameTime = 1f / 60f;

        /// <summary>The scenes' root objects, each named after the one component it carries.</summary>
        internal static readonly Dictionary<string, string[]> SceneRoots = new Dictionary<string, string[]>
        {
            ["Boot"] = new[] { "BootSceneMaker", "SyncManager" },
            ["Title"] = new[] { "TitleSceneMaker" },
            ["Home"] = new[] { "HomeSceneMaker" },
            ["Baito"] = new[] { "BaitoSceneMaker" },
            ["TeamSelect"] = new[] { "TeamSelectSceneMaker", "CustomButtonUI" },
            ["PowerUp"] = new[] { "PowerUpSceneMaker", "CustomButtonUI" },
            ["Mission"] = new[] { "MissionSceneMaker", "CustomButtonUI" },
            ["Gacha"] = new[] { "GachaSceneMaker", "CustomButtonUI" },
            ["Load"] = new[] { "LoadCanvas" },
        };

        /// <summary>The clips that have steps; every other clip has none.</summary>
        internal static readonly Dictionary<string, string[]> ClipSteps = new Dictionary<string, string[]>
        {
            ["FadeIn"] = new[] { "AnimFadeInComp" },
            ["FadeOut"] = new[] { "AnimFadeOutComp" },
            ["CautionOut"] = new[] { "AnimCautionOutCmpEvent" },
            ["TitleIn"] = new[] { "AnimFallingStartEvent", "AnimTitleCollideEvent", "AnimFallingCmpEvent", "AnimTitleInCmp" },
            ["YesClickButton"] = new[] { "AnimDialogOutCmpEvent" },
            ["NoClickButton"] = new[] { "AnimDialogOutCmpEvent" },
            ["DialogFadeOut"] = new[] { "AnimDialogFadeOutCmp" },
            ["UIOut"] = new[] { "AnimUIOutCmpEvent" },
            ["ReadyStart"] = new[] { "AnimCountText3", "AnimCountText2", "AnimCountText1", "AnimCountTextStart", "AnimCountUpCmp" },
            ["FailureIn"] = new[] { "AnimFailurInCmpEvent" },
            ["ClickResultSuccessOKButton"] = new[] { "AnimClickOKButtonCmp" },
            ["FeverIn"] = new[] { "FeverFlareInEvent" },
            ["FeverOut"] = new[] { "FeverFadeOutCmpEvent" },
            // The balloon's end event comes after the lane has marked the runner over the screen: a blank first step.
            ["MeterBalloonIn"] = new[] { "", "AnimMeterBalloonInCmpEvent" },
            ["DropAngry"] = new[] { "AnimAngryCmp" },
            ["DropBounce"] = new[] { "AnimBounceCmp" },
            ["DropDance"] = new[] { "AnimDanceCmpEvent" },
            ["DropReplace"] = new[] { "AnimReplaceDropEvent" },
            ["GachaDoorOpen"] = new[] { "AnimCharaChangeEvent", "AnimGachaDooreOpenCompEvent" },
            ["StoreListShow"] = new[] { "show selectStoreScrollViewUI" },
            ["PlayButtonShow"] = new[] { "show playButton" },
        };

        /// <summary>Fields that the code treats as the object's own (it tags, hides and shows the drop through them).</summary>
        private static readonly HashSet<string> OwnFields = new HashSet<string>
        {
            "BaitoDropUI.rectTf", "BaitoDropUI.charaImage", "SplitDropUI.rectTf", "SplitDropUI.charaImage",
        };

        /// <summary>A list's base node that the code finds again through its parent, which holds the list alone as in the scene.</summary>
        private static readonly HashSet<string> ListBaseFields = new HashSet<string> { "GachaDetailCharasUI.charaBaseNodeObj" };

        /// <summary>Components that sit in the scene on the object of a field, where no code adds them (they take its clip's steps).</summary>
        private static readonly Dictionary<string, string> SceneComponents = new Dictionary<string, string>
        {
            ["BaitoLaneUI.meterBalloonUIAnim"] = "BaitoMeterBalloonUI",
        };

        internal static Assembly GameAssembly;
        internal static int Generation;
        internal static int FrameCount;
        internal static float Now;
        internal static bool InEndOfFrame;
        internal static readonly List<SceneData> Scenes = new List<SceneData>();
        internal static SceneData DontDestroy = new SceneData("DontDestroyOnLoad");
        internal static SceneData ActiveScene;
        internal static readonly List<string> Errors = new List<string>();
        internal static readonly List<Object> PendingDestroy = new List<Object>();
        internal static readonly List<Animation> PlayingAnimations = new List<Animation>();
        private static readonly List<Component> Live = new List<Component>();
        private static readonly List<Component> Pending = new List<Component>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<Action> NextFrameActions = new List<Action>();
        private static readonly Dictionary<(Type, string), Object> Assets = new Dictionary<(Type, string), Object>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> Methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static int batchDepth;
        private static int serialCounter;

        /// <summary>Drops the world and starts an empty one for the game in the given assembly.</summary>
        internal static void Reset(Assembly game)
        {
            foreach (SceneData scene in Scenes.Append(DontDestroy))
            {
                foreach (Transform root in scene.roots) foreach (GameObject go in Subtree(root.go)) MarkDestroyed(go);
            }
            Generation++;
            GameAssembly = game;
            Scenes.Clear();
            DontDestroy = new SceneData("DontDestroyOnLoad");
            ActiveScene = null;
            FrameCount = 0;
            Now = 0f;
            InEndOfFrame = false;
            batchDepth = 0;
            foreach (var list in new IList[] { Errors, PendingDestroy, PlayingAnimations, Live, Pending, Coroutines, NextFrameActions }) list.Clear();
            Assets.Clear();
            PlayerPrefs.Reset();
            Input.down = Input.up = false;
            Application.reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Handheld.indicatorOn = false;
            Random.rng = new System.Random();
        }

        internal static void NextFrame(Action action)
        {
            NextFrameActions.Add(action);
        }

        #region Player loop

        /// <summary>
        /// Step sends no FixedUpdate or LateUpdate, which Unity's player loop calls, so any such
        /// method in a game component never runs here.
        /// </summary>
        internal static void Step()
        {
            FrameCount++;
            Now += FrameTime;
            Live.RemoveAll(c => c.destroyed);
            foreach (Action action in NextFrameActions.ToList())
            {
                NextFrameActions.Remove(action);
                try { action(); } catch (Exception e) { Debug.LogException(e); }
            }
            foreach (Component c in Live.ToList())
            {
                if (!c.started && Runnable(c))
                {
                    c.started = true;
                    if (SendMessage(c, "Start") is IEnumerator routine) StartCoroutine((MonoBehaviour)c, routine);
                }
            }
            foreach (Component c in Live.ToList())
            {
                if (c.started && Runnable(c)) SendMessage(c, "Update");
            }
            RunCoroutines(false);
            foreach (Animation animation in PlayingAnimations.ToList())
            {
                if (!animation.Tick()) PlayingAnimations.Remove(animation);
            }
            InEndOfFrame = true;
            RunCoroutines(true);
            InEndOfFrame = false;
            // Deferred destroys are carried out only after the end-of-frame coroutines have run.
            // Unity completes deferred destroys after the Update loop and before rendering, so
            // code resuming from WaitForEndOfFrame there no longer sees objects destroyed earlier
            // in that frame; here it still does.
            foreach (Object obj in PendingDestroy.ToList())
            {
                PendingDestroy.Remove(obj);
                DestroyNow(obj);
            }
        }

        private static bool Runnable(Component c)
        {
            return !c.destroyed && c.awoken && ((Behaviour)c).enabled && c.go.activeInHierarchy && InWorld(c.go);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            coroutine.Step();
            if (!coroutine.done) Coroutines.Add(coroutine);
            return coroutine;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine coroutine in Coroutines.ToList())
            {
                GameObject owner = coroutine.owner.go;
                if (coroutine.done || coroutine.owner.destroyed || !owner.activeInHierarchy || !InWorld(owner))
                {
                    Coroutines.Remove(coroutine);
                }
                else if (coroutine.Ready(endOfFrame))
                {
                    coroutine.Step();
                    if (coroutine.done) Coroutines.Remove(coroutine);
                }
            }
        }

        /// <summary>Calls a message method of that name (private ones too) and returns what it returns.</summary>
        internal static object SendMessage(Component c, string name, params object[] args)
        {
            if (!(c is MonoBehaviour)) return null;
            Type type = c.GetType();
            if (!Methods.TryGetValue((type, name, args.Length), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
                }
                Methods[(type, name, args.Length)] = method;
            }
            if (method == null) return null;
            try
            {
                return method.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        #endregion

        #region Objects and activation

        internal static GameObject Root(GameObject go)
        {
            Transform t = go.rect;
            while (t.parentT != null) t = t.parentT;
            return t.go;
        }

        internal static bool InWorld(GameObject go)
        {
            SceneData scene = SceneOf(go);
            return !go.destroyed && scene != null && scene.loaded;
        }

        internal static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.rect.children.ToList())
            {
                foreach (GameObject descendant in Subtree(child.go)) yield return descendant;
            }
        }

        internal static IEnumerable<GameObject> AllObjectsInWorld()
        {
            foreach (SceneData scene in Scenes.Append(DontDestroy).ToList())
            {
                foreach (Transform root in scene.roots.ToList())
                {
                    foreach (GameObject go in Subtree(root.go)) yield return go;
                }
            }
        }

        internal static IEnumerable<Component> ComponentsInChildren(GameObject go, Type type)
        {
            return Subtree(go).Where(g => g == go || g.activeInHierarchy)
                .SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToList();
        }

        internal static Transform FindDescendant(Transform t, string name)
        {
            var queue = new Queue<Transform>(t.children);
            while (queue.Count > 0)
            {
                Transform next = queue.Dequeue();
                if (next.go.name == name) return next;
                foreach (Transform child in next.children) queue.Enqueue(child);
            }
            return null;
        }

        private static void BeginBatch()
        {
            batchDepth++;
        }

        /// <summary>Components that came into being in a batch wake once the whole batch is built.</summary>
        private static void EndBatch()
        {
            if (--batchDepth > 0) return;
            while (Pending.Count > 0)
            {
                List<Component> batch = Pending.ToList();
                Pending.Clear();
                foreach (Component c in batch)
                {
                    if (InWorld(c.go) && c.go.activeInHierarchy) Activate(c);
                }
            }
        }

        private static void Activate(Component c)
        {
            if (c.destroyed) return;
            if (!c.awoken)
            {
                c.awoken = true;
                SendMessage(c, "Awake");
            }
            if (!c.destroyed && c is Behaviour b && b.enabled && !c.enabledState && c.go.activeInHierarchy)
            {
                c.enabledState = true;
                SendMessage(c, "OnEnable");
            }
        }

        private static void Deactivate(Component c)
        {
            if (!c.enabledState) return;
            c.enabledState = false;
            SendMessage(c, "OnDisable");
        }

        internal static void OnActiveChanged(GameObject go, bool wasActive)
        {
            if (!InWorld(go) || go.activeInHierarchy == wasActive) return;
            foreach (GameObject g in Subtree(go).ToList())
            {
                foreach (Component c in g.components.ToList())
                {
                    if (wasActive) Deactivate(c);
                    else if (g.activeInHierarchy) Activate(c);
                }
            }
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (!b.awoken || !InWorld(b.go) || !b.go.activeInHierarchy) return;
            if (b.enabled) Activate(b);
            else Deactivate(b);
        }

        internal static Component AddComponent(GameObject go, Type type, bool fill)
        {
            BeginBatch();
            try
            {
                foreach (RequireComponent required in type.GetCustomAttributes<RequireComponent>(true))
                {
                    foreach (Type t in required.types.Where(t => !go.components.Any(t.IsInstanceOfType)))
                    {
                        AddComponent(go, t, fill);
                    }
                }
                var c = (Component)Activator.CreateInstance(type, true);
                Register(go, c);
                if (fill) Fill(c);
                return c;
            }
            finally
            {
                EndBatch();
            }
        }

        private static void Register(GameObject go, Component c)
        {
            c.go = go;
            c.serial = ++serialCounter;
            go.components.Add(c);
            if (c is MonoBehaviour) Live.Add(c);
            Pending.Add(c);
        }

        internal static List<Transform> SiblingList(Transform t)
        {
            return t.parentT != null ? t.parentT.children : t.go.sceneData.roots;
        }

        internal static SceneData SceneOf(GameObject go)
        {
            return Root(go).sceneData;
        }

        internal static void Reparent(Transform t, Transform parent)
        {
            bool wasInWorld = InWorld(t.go);
            bool wasActive = t.go.activeInHierarchy;
            SceneData scene = SceneOf(t.go);
            if (t.parentT != null) t.parentT.children.Remove(t);
            else scene?.roots.Remove(t);
            t.parentT = parent;
            t.go.sceneData = null;
            if (parent != null)
            {
                parent.children.Add(t);
            }
            else if (scene != null)
            {
                t.go.sceneData = scene;
                scene.roots.Add(t);
            }
            if (InWorld(t.go) && (!wasInWorld || wasActive != t.go.activeInHierarchy)) OnActiveChanged(t.go, wasInWorld && wasActive);
        }

        internal static void MoveRootToScene(GameObject root, SceneData scene)
        {
            root.sceneData?.roots.Remove(root.rect);
            root.sceneData = scene;
            scene.roots.Add(root.rect);
        }

        internal static GameObject NewChild(GameObject parent, string name)
        {
            var child = new GameObject(name, null) { placeholder = true };
            Reparent(child.rect, parent.rect);
            return child;
        }

        private static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                List<GameObject> all = Subtree(go).ToList();
                if (InWorld(go))
                {
                    foreach (Component c in all.SelectMany(g => g.components).ToList()) Deactivate(c);
                    foreach (Component c in all.SelectMany(g => g.components).ToList())
                    {
                        if (c.awoken) SendMessage(c, "OnDestroy");
                    }
                }
                SceneData scene = SceneOf(go);
                if (go.rect.parentT != null) go.rect.parentT.children.Remove(go.rect);
                else scene?.roots.Remove(go.rect);
                all.ForEach(MarkDestroyed);
            }
            else if (obj is Component c && !(c is Transform))
            {
                Deactivate(c);
                if (c.awoken) SendMessage(c, "OnDestroy");
                c.destroyed = true;
                c.go.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        #endregion

        #region Scenes

        internal static SceneData LoadScene(string name, bool activate)
        {
            var scene = new SceneData(name);
            Scenes.Add(scene);
            if (activate || ActiveScene == null) ActiveScene = scene;
            BeginBatch();
            try
            {
                foreach (string rootType in SceneRoots[name])
                {
                    Type type = FindComponentType(rootType);
                    var go = new GameObject(rootType, scene) { placeholder = true };
                    if (type.Namespace != null && type.Namespace.StartsWith("Brimelin.Manager")) go.tag = "Manager";
                    AddComponent(go, type, true);
                }
            }
            finally
            {
                EndBatch();
            }
            return scene;
        }

        internal static void UnloadScene(SceneData scene)
        {
            foreach (Transform root in scene.roots.ToList()) DestroyNow(root.go);
            scene.loaded = false;
            Scenes.Remove(scene);
            if (ActiveScene == scene) ActiveScene = Scenes.FirstOrDefault();
        }

        #endregion

        #region Placeholders

        /// <summary>The game's component type of that name, else the stand-in's.</summary>
        internal static Type FindComponentType(string name)
        {
            return GameComponentType(name) ?? typeof(World).Assembly.GetTypes()
                .FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
        }

        private static Type GameComponentType(string name)
        {
            return GameAssembly.GetTypes().FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
        }

        private static bool IsGameType(Type t)
        {
            return t.Assembly == GameAssembly;
        }

        /// <summary>GetComponent of a type a placeholder lacks adds that component.</summary>
        internal static Component Grow(GameObject go, Type type)
        {
            // Objects that are not placeholders, and abstract, interface or non-component types,
            // get null, as Unity's GetComponent gives for any component the object lacks; only a
            // placeholder grows the missing component instead.
            if (!go.placeholder || type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type)) return null;
            return AddComponent(go, type, true);
        }

        /// <summary>
        /// Unity's Resources.Load gives null when nothing is stored at the path. Here only a
        /// TextAsset can come back null, when no matching json file sits under the Resources folder
        /// beside the program. Any other type or path always yields a made-up prefab or blank
        /// asset, cached per type and path, so repeated loads return the same object.
        /// </summary>
        internal static Object LoadResource(Type type, string path)
        {
            string last = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(TextAsset))
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
                return File.Exists(file) ? new TextAsset { name = last, text = File.ReadAllText(file) } : null;
            }
            if (!Assets.TryGetValue((type, path), out Object asset))
            {
                asset = type == typeof(GameObject) ? MakePrefab(last) : BlankAsset(type, last);
                Assets[(type, path)] = asset;
            }
            return asset;
        }

        /// <summary>A prefab is a placeholder named after its path, carrying the component of that name where the game has one.</summary>
        private static GameObject MakePrefab(string name)
        {
            var prefab = new GameObject(name, null) { placeholder = true };
            Type type = GameComponentType(name);
            if (type != null) AddComponent(prefab, type, true);
            return prefab;
        }

        private static Object BlankAsset(Type type, string name)
        {
            Object asset;
            if (type == typeof(Sprite)) asset = new Sprite { texture = new Texture2D(64, 64) };
            else if (typeof(Texture).IsAssignableFrom(type)) asset = new Texture2D(64, 64);
            else asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        private static bool IsFillable(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute))) return false;
            if (f.IsDefined(typeof(SerializeField))) return true;
            return f.IsPublic && !f.IsDefined(typeof(HideInInspector));
        }

        /// <summary>Fills each serialized field that is still null, as the missing scene or prefab would have.</summary>
        private static void Fill(Component c)
        {
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!IsFillable(f) || f.GetValue(c) != null) continue;
                    Type ft = f.FieldType;
                    object value = null;
                    if (ft.IsArray && typeof(Object).IsAssignableFrom(ft.GetElementType()))
                    {
                        Array array = Array.CreateInstance(ft.GetElementType(), 6);
                        for (int i = 0; i < array.Length; i++) array.SetValue(NewFor(c, ft.GetElementType(), f.Name + "[" + i + "]"), i);
                        value = array;
                    }
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        value = Activator.CreateInstance(ft);
                    }
                    else if (ft == typeof(AnimationCurve))
                    {
                        value = new AnimationCurve();
                    }
                    else if (typeof(Object).IsAssignableFrom(ft))
                    {
                        value = ValueFor(c, f, ft);
                    }
                    if (value != null) f.SetValue(c, value);
                    if (SceneComponents.TryGetValue(TableKey(f), out string componentName)) AddComponent(((Component)value).go, GameComponentType(componentName), true);
                    // A scroll view's content holds its first entry, which the lists copy.
                    if (c is UI.ScrollRect && f.Name == "content") NewChild(((Transform)value).go, "0");
                }
            }
        }

        /// <summary>A field as the tables above name it: "Type.field".</summary>
        private static string TableKey(FieldInfo f)
        {
            return f.DeclaringType.Name + "." + f.Name;
        }

        private static object ValueFor(Component owner, FieldInfo f, Type ft)
        {
            if (OwnFields.Contains(TableKey(f)) || ft == typeof(Animation))
            {
                if (ft == typeof(RectTransform) || ft == typeof(Transform)) return owner.transform;
                return owner.go.components.FirstOrDefault(ft.IsInstanceOfType) ?? AddComponent(owner.go, ft, true);
            }
            if (IsGameType(ft))
            {
                for (Transform t = owner.transform; t != null; t = t.parentT)
                {
                    Component found = t.go.components.FirstOrDefault(ft.IsInstanceOfType);
                    if (found != null) return found;
                }
                // One scene object serves two fields of one name: the one already made below.
                Component made = FindDescendant(owner.transform, f.Name)?.go.components.FirstOrDefault(ft.IsInstanceOfType);
                if (made != null) return made;
            }
            if (ListBaseFields.Contains(TableKey(f))) return NewChild(NewChild(owner.go, f.Name + "List"), f.Name);
            return NewFor(owner, ft, f.Name);
        }

        private static object NewFor(Component owner, Type ft, string name)
        {
            if (ft == typeof(GameObject)) return NewChild(owner.go, name);
            if (typeof(Component).IsAssignableFrom(ft))
            {
                GameObject child = NewChild(owner.go, name);
                if (ft == typeof(Transform) || ft == typeof(RectTransform)) return child.transform;
                return AddComponent(child, ft, true);
            }
            if (ft == typeof(Sprite) || typeof(Texture).IsAssignableFrom(ft) || ft == typeof(Material) || ft == typeof(AudioClip))
            {
                return BlankAsset(ft, name);
            }
            return null;
        }

        #endregion

        #region Instantiate

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            BeginBatch();
            try
            {
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                GameObject clone = CloneTree(source, map);
                foreach (KeyValuePair<object, object> pair in map.ToList())
                {
                    if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
                }
                clone.name = source.name + "(Clone)";
                if (parent != null)
                {
                    Reparent(clone.rect, parent);
                }
                else
                {
                    clone.sceneData = ActiveScene;
                    ActiveScene.roots.Add(clone.rect);
                }
                if (position.HasValue) clone.rect.position = position.Value;
                else if (worldPositionStays) clone.rect.position = source.rect.position;
                return original is GameObject ? clone : (Object)map[original];
            }
            finally
            {
                EndBatch();
            }
        }

        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, null) { placeholder = source.placeholder, tag = source.tag, layer = source.layer };
            go.m_ActiveSelf = source.m_ActiveSelf;
            map[source] = go;
            map[source.rect] = go.rect;
            foreach (Component c in source.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                Register(go, copy);
                map[c] = copy;
            }
            foreach (Transform child in source.rect.children)
            {
                GameObject childCopy = CloneTree(child.go, map);
                childCopy.rect.parentT = go.rect;
                go.rect.children.Add(childCopy.rect);
            }
            return go;
        }

        /// <summary>Copies what Unity serializes; references inside the copied tree point at the copies.</summary>
        private static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(World).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsLiteral || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!engine && !((f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSerializable(f.FieldType))) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        private static bool IsSerializable(Type t)
        {
            if (t.IsArray) return IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute));
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object obj:
                    return map.TryGetValue(obj, out object copy) ? copy : obj;
                // A UnityEvent field comes out of the copy with no listeners at all. Unity copies
                // the listeners wired in the event's serialized data into the clone; listeners
                // added at runtime are left behind in both cases.
                case Events.UnityEvent _:
                    return new Events.UnityEvent();
                case Array array:
                    Array arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) arrayCopy.SetValue(CopyValue(array.GetValue(i), map), i);
                    return arrayCopy;
                case IList list when value.GetType().IsGenericType:
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) listCopy.Add(CopyValue(item, map));
                    return listCopy;
                // Any other value is passed on unchanged. An instance of a serializable class is
                // therefore shared between original and clone, where Unity's Instantiate gives the
                // clone its own copy of such an object.
                default:
                    return value;
            }
        }

        #endregion
    }
}

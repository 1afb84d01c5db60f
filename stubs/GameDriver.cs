/*
 * The host's part of the engine stand-in, shared by the start (host/) and the tests: it boots the
 * game's Boot scene, runs frames and carries out the start's commands: wait, show, click, tap,
 * drag, call, pause, resume, network and quit. Wait runs its own frames, a tap two (button down,
 * then up), quit none, every other command one (show after it prints).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace StandIn
{
    public sealed class GameDriver
    {
        public GameDriver(Assembly game)
        {
            World.Reset(game);
            SceneManager.LoadSceneAsync("Boot", LoadSceneMode.Single);
            Frame();
        }

        /// <summary>Exceptions and errors the game logged since the start.</summary>
        public IReadOnlyList<string> Errors => World.Errors;

        /// <summary>Carries out one command line; false after quit.</summary>
        public bool Execute(string line, TextWriter output)
        {
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return true;
            string arg1 = words.Length > 1 ? words[1] : null;
            switch (words[0])
            {
                case "wait":
                    Wait(float.Parse(arg1, CultureInfo.InvariantCulture));
                    break;
                case "show":
                    output.Write(Show(arg1));
                    break;
                case "click":
                    Report(output, Click(arg1), "click: no active interactable button at " + arg1);
                    break;
                case "tap":
                    Report(output, Tap(arg1), "tap: nothing to hit at " + arg1);
                    break;
                case "drag":
                    Report(output, Drag(arg1, float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture)), "drag: no scroll view at " + arg1);
                    break;
                case "call":
                    try
                    {
                        Report(output, Call(arg1, words[2], words.Length > 3 ? words[3] : null), "call: no active " + arg1 + " with " + words[2]);
                    }
                    catch (Exception e) when (e is FormatException || e is InvalidCastException || e is ArgumentException || e is OverflowException)
                    {
                        output.WriteLine("call: " + words[3] + " is no argument " + words[2] + " takes");
                    }
                    break;
                case "pause":
                    Pause(true);
                    break;
                case "resume":
                    Pause(false);
                    break;
                case "network":
                    Network(arg1 != "off");
                    break;
                case "quit":
                    Quit();
                    return false;
                default:
                    output.WriteLine("unknown command: " + words[0]);
                    break;
            }
            return true;
        }

        private static void Report(TextWriter output, bool done, string message)
        {
            if (!done) output.WriteLine(message);
        }

        public void Frame()
        {
            World.Step();
        }

        public void Wait(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / World.FrameTime));
            for (int i = 0; i < frames; i++) Frame();
        }

        /// <summary>The object at a path of object names from a scene root, active ones first.</summary>
        public GameObject Find(string path)
        {
            IEnumerable<Transform> level = World.Scenes.Append(World.DontDestroy).SelectMany(s => s.roots).ToList();
            Transform found = null;
            foreach (string part in path.Split('/'))
            {
                // "name#k" is the k-th active object of that name among its siblings, as show prints it.
                int mark = part.LastIndexOf('#');
                string name = mark < 0 ? part : part.Substring(0, mark);
                int ordinal = mark < 0 ? 1 : int.Parse(part.Substring(mark + 1));
                List<Transform> named = level.Where(t => t.go.name == name && !t.go.destroyed).ToList();
                found = named.Where(t => t.go.activeInHierarchy).Skip(ordinal - 1).FirstOrDefault() ?? (mark < 0 ? named.FirstOrDefault() : null);
                if (found == null) return null;
                level = found.children;
            }
            return found.go;
        }

        /// <summary>The screen: the active objects under the path (all loaded scenes without it), one a line.</summary>
        public string Show(string path = null)
        {
            var text = new StringBuilder();
            if (path == null)
            {
                foreach (SceneData scene in World.Scenes.Append(World.DontDestroy))
                {
                    text.AppendLine("[" + scene.name + "]");
                    PrintAll(text, scene.roots, 1);
                }
            }
            else
            {
                GameObject go = Find(path);
                if (go == null) text.AppendLine("show: no object at " + path);
                else Print(text, go, 0);
            }
            Frame();
            return text.ToString();
        }

        private static void Print(StringBuilder text, GameObject go, int depth, int ordinal = 1)
        {
            if (!go.activeSelf) return;
            text.Append(' ', depth * 2).Append(go.name).Append(ordinal > 1 ? "#" + ordinal : "");
            foreach (Component c in go.components)
            {
                switch (c)
                {
                    case Text t:
                        text.Append(" \"").Append(t.text.Replace("\n", "\\n")).Append('"').Append(t.enabled ? "" : " (off)");
                        break;
                    case Image i:
                        text.Append(" [image ").Append(i.sprite != null ? i.sprite.name : "none");
                        if (i.fillAmount < 1f) text.Append(" fill=").Append(i.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
                        text.Append(i.enabled ? "]" : " (off)]");
                        break;
                    case Button b:
                        text.Append(b.enabled && b.interactable ? " [button]" : " [button (off)]");
                        break;
                    case Animation anim when anim.isPlaying:
                        text.Append(" [playing ").Append(string.Join(", ", anim.PlayingClips)).Append(']');
                        break;
                    case AudioSource a when a.isPlaying:
                        text.Append(" [sound ").Append(a.clip != null ? a.clip.name : "none")
                            .Append(" volume=").Append(a.volume.ToString("0.00", CultureInfo.InvariantCulture)).Append(']');
                        break;
                }
            }
            text.AppendLine();
            PrintAll(text, go.rect.children, depth + 1);
        }

        private static void PrintAll(StringBuilder text, List<Transform> siblings, int depth)
        {
            var seen = new Dictionary<string, int>();
            foreach (Transform t in siblings.Where(t => t.go.activeSelf).ToList())
            {
                seen[t.go.name] = seen.TryGetValue(t.go.name, out int count) ? count + 1 : 1;
                Print(text, t.go, depth, seen[t.go.name]);
            }
        }

        /// <summary>Presses the Button at the path, if it is active and interactable.</summary>
        public bool Click(string path)
        {
            Button button = Find(path)?.components.OfType<Button>().FirstOrDefault();
            bool pressed = button != null && button.isActiveAndInteractable;
            if (pressed) button.onClick.Invoke();
            Frame();
            return pressed;
        }

        /// <summary>A touch: mouse button 0 down this frame and up the next; the object at the path is the raycast hit.</summary>
        public bool Tap(string path = null)
        {
            GameObject hit = path == null ? null : Find(path);
            if (hit != null && !IsHit(hit)) hit = null;
            var eventData = new PointerEventData { pointerCurrentRaycast = new RaycastResult { gameObject = hit } };
            Input.down = true;
            if (hit != null) Send<IPointerDownHandler>(hit, h => h.OnPointerDown(eventData));
            Frame();
            Input.down = false;
            Input.up = true;
            if (hit != null)
            {
                Send<IPointerUpHandler>(hit, h => h.OnPointerUp(eventData));
                Send<IPointerClickHandler>(hit, h => h.OnPointerClick(eventData));
            }
            Frame();
            Input.up = false;
            return path == null || hit != null;
        }

        /// <summary>As in Unity, an object whose Graphic is disabled or not a raycast target is not hit.</summary>
        private static bool IsHit(GameObject go)
        {
            return go.activeInHierarchy && go.components.OfType<Graphic>().All(g => g.enabled && g.raycastTarget);
        }

        /// <summary>Sends a pointer event to its handlers on the object or the nearest ancestor that has them.</summary>
        private static void Send<T>(GameObject go, Action<T> action)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                List<T> handlers = t.gameObject.components.Where(c => !c.destroyed && (!(c is Behaviour b) || b.enabled)).OfType<T>().ToList();
                if (handlers.Count == 0) continue;
                handlers.ForEach(action);
                return;
            }
        }

        /// <summary>Drags the ScrollRect at the path: OnBeginDrag, content moved by dx dy, OnEndDrag.</summary>
        public bool Drag(string path, float dx, float dy)
        {
            ScrollRect scrollRect = Find(path)?.components.OfType<ScrollRect>().FirstOrDefault();
            if (scrollRect != null)
            {
                var eventData = new PointerEventData();
                scrollRect.OnBeginDrag(eventData);
                scrollRect.content.anchoredPosition += new Vector2(dx, dy);
                scrollRect.OnEndDrag(eventData);
            }
            Frame();
            return scrollRect != null;
        }

        /// <summary>Calls a public method of the newest active component of that type, as a button wired in the missing scene would.</summary>
        public bool Call(string type, string method, string arg = null)
        {
            Component target = World.AllObjectsInWorld().Where(go => go.activeInHierarchy).SelectMany(go => go.components)
                .Where(c => c.GetType().Name == type && !c.destroyed).OrderBy(c => c.serial).LastOrDefault();
            MethodInfo info = target?.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == (arg == null ? 0 : 1));
            if (info != null)
            {
                object[] args = arg == null ? new object[0] : new[] { Convert(arg, info.GetParameters()[0].ParameterType) };
                try
                {
                    info.Invoke(target, args);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            }
            Frame();
            return info != null;
        }

        private static object Convert(string value, Type type)
        {
            return type.IsEnum ? Enum.Parse(type, value, true) : System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>OnApplicationPause(true or false) to every component.</summary>
        public void Pause(bool isPause)
        {
            Broadcast("OnApplicationPause", isPause);
            Frame();
        }

        /// <summary>What takes the screen from the game (a full-screen ad, the share sheet) runs between OnApplicationPause(true) and (false), as on the phone.</summary>
        internal static void OverTheGame(Action shown)
        {
            Broadcast("OnApplicationPause", true);
            shown();
            Broadcast("OnApplicationPause", false);
        }

        private static void Broadcast(string message, params object[] args)
        {
            foreach (Component c in World.AllObjectsInWorld().SelectMany(go => go.components).ToList()) World.SendMessage(c, message, args);
        }

        public void Network(bool on)
        {
            Application.reachability = on ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
            Frame();
        }

        /// <summary>OnApplicationQuit to every component; the prefs are written on quit.</summary>
        public void Quit()
        {
            Broadcast("OnApplicationQuit");
            PlayerPrefs.Save();
        }
    }
}

// One run of the game, as the player runs it: the host's commands (frames, wait, click, drag, touch, key, slider,
// type, screen, quit) drive the frame loop and the input; the log goes to a writer and is kept for reading back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public class GameHost
    {
        /// <summary>
        /// Optional writer (null is allowed) that gets each log line as it arrives, besides the log
        /// kept here.
        /// </summary>
        private readonly TextWriter echo;
        /// <summary>
        /// Every log line received from construction until Quit, each ending in a newline; Log
        /// returns it as one string.
        /// </summary>
        private readonly StringBuilder log = new StringBuilder();

        public string DataPath { get; }
        public string Log => log.ToString();
        public bool HasQuit { get; private set; }

        public GameHost(string dataPath, TextWriter echo = null)
        {
            this.echo = echo;
            DataPath = System.IO.Path.GetFullPath(dataPath);
            // The loop is reset and the data paths are set before scenes are registered and splash
            // is loaded. The log handler is attached before the load too, so messages raised while
            // splash loads are already captured.
            PlayerLoop.Reset();
            Application.SetPaths(System.IO.Path.Combine(AppContext.BaseDirectory, "Data"), DataPath);
            Application.logMessageReceived += OnLog;
            Scenes.RegisterAll();
            SceneManager.LoadScene("splash");
        }

        private void OnLog(string message, string stackTrace, LogType type)
        {
            // Plain Log messages get no prefix and other types are prefixed with their name. Only
            // exceptions carry their stack trace, on the following lines. For example, a warning
            // "x" becomes "Warning: x".
            var line = (type == LogType.Log ? "" : type + ": ") + message + (type == LogType.Exception ? "\n" + stackTrace : "");
            log.AppendLine(line);
            echo?.WriteLine(line);
        }

        /// <summary>Runs one command line and returns what it prints.</summary>
        public string Run(string command)
        {
            // Splits into at most two parts, the command word and the rest, so an argument keeps
            // its inner spaces. A blank line yields no parts and prints nothing.
            var parts = command.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return "";
            var arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "frames": Frames(int.Parse(arg)); return "";
                // Seconds become whole frames, rounded up: with a frame time of 0.02, "wait 0.05"
                // gives ceil(2.5) = 3 frames. An unparseable number here or in "frames" throws
                // rather than returning a message.
                case "wait": Frames((int)Math.Ceiling(float.Parse(arg, CultureInfo.InvariantCulture) / PlayerLoop.FrameTime)); return "";
                case "click": return Click(arg);
                case "drag": var names = TwoNames(arg); return Drag(names.Item1, names.Item2);
                case "touch": return Touch(arg);
                // The key name is matched to KeyCode ignoring case, so "key escape" presses
                // Escape. The one frame after it lets the game see the press.
                case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); Frames(1); return "";
                case "slider": return Slide(arg);
                case "type": return Type(arg);
                case "screen": return Screen();
                case "quit": Quit(); return "";
                // The reply echoes the whole line, not just its first word.
                default: return "unknown command: " + command + "\n";
            }
        }

        public void Frames(int count)
        {
            // Stops early once HasQuit is set, either before this call or by the game asking to
            // quit during a step, so no frame runs after Quit.
            for (var i = 0; i < count && !HasQuit; i++)
            {
                PlayerLoop.Step();
                if (PlayerLoop.QuitRequested) Quit();
            }
        }

        /// <summary>Sends OnApplicationQuit, as the player does when it closes, and saves PlayerPrefs.</summary>
        public void Quit()
        {
            // A second call does nothing, so the frame loop and the caller may both call Quit.
            if (HasQuit) return;
            HasQuit = true;
            // Every MonoBehaviour found gets the message before PlayerPrefs are saved, so values
            // set while quitting are stored.
            foreach (var mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()) Messages.Send(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
            // Detached last, so messages logged by the quit handlers still reach the log and the
            // writer.
            Application.logMessageReceived -= OnLog;
        }

        /// <summary>
        /// The active objects of the loaded scenes with that name, or "parent/child" path; "NAME#N" is the Nth of them
        /// (from 1), for objects that share a name.
        /// </summary>
        public static List<GameObject> FindAll(string name)
        {
            // A '#' at position 0, or one followed by a non-numeric or non-positive suffix, leaves
            // the name whole. "Cell#2" looks for "Cell" and keeps its second match.
            var hash = name.LastIndexOf('#');
            var nth = hash > 0 && int.TryParse(name.Substring(hash + 1), out var n) ? n : 0;
            if (nth > 0) name = name.Substring(0, hash);
            // A plain name must equal the object's name. A name with a '/' also matches by path
            // suffix on a separator boundary: "a/b" matches "root/a/b" but not "root/xa/b".
            var all = SceneManager.LoadedScenes.SelectMany(s => s.GetRootGameObjects())
                .SelectMany(r => r.GetComponentsInChildren<Transform>())
                .Where(t => t.name == name || (name.Contains('/') && ($"/{PathOf(t)}").EndsWith("/" + name)))
                .Select(t => t.gameObject).ToList();
            // Counting starts at 1 over the matches in hierarchy order; an N beyond the number of
            // matches gives an empty list.
            return nth == 0 ? all : all.Skip(nth - 1).Take(1).ToList();
        }

        private static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

        private static GameObject Find(string name)
        {
            var all = FindAll(name);
            // Among several matches, the first with an interactable Selectable wins. Otherwise the
            // first match is used, or null when there is none.
            return all.FirstOrDefault(g => g.GetComponent<Selectable>() is Selectable s && s.IsInteractable()) ?? all.FirstOrDefault();
        }

        private string Click(string name)
        {
            var go = Find(name);
            if (go == null) return "not found: " + name + "\n";
            var result = "";
            // Buttons and toggles are clicked through their own Click, which returns false when
            // they are not interactable. Anything else gets the raw mouse and pointer sequence.
            if (go.GetComponent<Button>() is Button button)
            {
                if (!button.Click()) result = "not interactable: " + name + "\n";
            }
            else if (go.GetComponent<Toggle>() is Toggle toggle)
            {
                if (!toggle.Click()) result = "not interactable: " + name + "\n";
            }
            else
            {
                var at = ScreenPoint(go);
                Input.SetMouseButton(0, true, at);
                Send(go, "OnMouseDown");
                Pointer<IPointerDownHandler>(go, h => h.OnPointerDown(Event(at)));
                // The frame between press and release lets the game see the button held down
                // before it goes up.
                Frames(1);
                Input.SetMouseButton(0, false, at);
                Send(go, "OnMouseUp");
                Send(go, "OnMouseUpAsButton");
                Pointer<IPointerUpHandler>(go, h => h.OnPointerUp(Event(at)));
                Pointer<IPointerClickHandler>(go, h => h.OnPointerClick(Event(at)));
            }
            // One frame after every click, so its effects show to the next command.
            Frames(1);
            return result;
        }

        /// <summary>The two names of "A B"; names may hold spaces (e.g. "R0 C1"): split where both halves name objects.</summary>
        private static (string, string) TwoNames(string arg)
        {
            var words = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Tries split points from the left and takes the first where both halves are found.
            // For "R0 C1 R0 C2" it tries "R0" | "C1 R0 C2" and then "R0 C1" | "R0 C2". If none
            // fits, the first word is the source and the rest is the target.
            for (var i = 1; i < words.Length - 1; i++)
            {
                string from = string.Join(" ", words.Take(i)), to = string.Join(" ", words.Skip(i));
                if (Find(from) != null && Find(to) != null) return (from, to);
            }
            return (words[0], string.Join(" ", words.Skip(1)));
        }

        /// <summary>A drag's way when it names no object: 100 screen units up, down, left or right.</summary>
        private static readonly Dictionary<string, Vector3> Ways = new Dictionary<string, Vector3>
        {
            { "up", new Vector3(0, 100, 0) }, { "down", new Vector3(0, -100, 0) },
            { "left", new Vector3(-100, 0, 0) }, { "right", new Vector3(100, 0, 0) },
        };

        private string Drag(string from, string to)
        {
            var a = Find(from);
            var b = Find(to);
            // An object named like a way ("up") is found first and wins over the way. The reply
            // names the source when it is missing, otherwise the target.
            if (a == null || (b == null && !Ways.ContainsKey(to))) return "not found: " + (a == null ? from : to) + "\n";
            // Both ends are screen points; with a way, the end lies 100 units from the start.
            Vector3 start = ScreenPoint(a), end = b != null ? ScreenPoint(b) : start + Ways[to];
            Input.SetMouseButton(0, true, start);
            Send(a, "OnMouseDown");
            Pointer<IPointerDownHandler>(a, h => h.OnPointerDown(Event(start)));
            Pointer<IBeginDragHandler>(a, h => h.OnBeginDrag(Event(start)));
            Frames(1);
            // Five steps move the mouse in fifths of the way, one frame each. Dragging right from
            // (0,0) passes (20,0), (40,0) and so on up to (100,0).
            const int steps = 5;
            for (var i = 1; i <= steps; i++)
            {
                Input.mousePosition = Vector3.Lerp(start, end, i / (float)steps);
                Send(a, "OnMouseDrag");
                Pointer<IDragHandler>(a, h => h.OnDrag(Event(Input.mousePosition)));
                Frames(1);
            }
            Input.SetMouseButton(0, false, end);
            Send(a, "OnMouseUp");
            Pointer<IEndDragHandler>(a, h => h.OnEndDrag(Event(end)));
            Pointer<IPointerUpHandler>(a, h => h.OnPointerUp(Event(end)));
            Frames(1);
            return "";
        }

        /// <summary>
        /// One or two fingers, each "X,Y X,Y" (screen pixels, from and to): down together, moved over 5 frames, lifted.
        /// </summary>
        private string Touch(string arg)
        {
            // Each token "X,Y" is parsed in the invariant culture, so "1.5,2" reads as 1.5 and 2.
            var points = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(','))
                .Select(p => new Vector2(float.Parse(p[0], CultureInfo.InvariantCulture), float.Parse(p[1], CultureInfo.InvariantCulture))).ToArray();
            // Only one finger (two points) or two fingers (four points) are accepted; other counts
            // reply as an unknown command.
            if (points.Length != 2 && points.Length != 4) return "unknown command: touch " + arg + "\n";
            // Finger f starts at point 2f and ends at point 2f+1. So "0,0 100,0 0,50 0,150" moves
            // finger 0 right and finger 1 up.
            var fingers = Enumerable.Range(0, points.Length / 2)
                .Select(f => new UnityEngine.Touch { position = points[2 * f], phase = TouchPhase.Began }).ToArray();
            Input.SetTouches(fingers);
            Frames(1);
            const int steps = 5;
            for (var i = 1; i <= steps; i++)
            {
                for (var f = 0; f < fingers.Length; f++)
                {
                    Vector2 at = Vector3.Lerp(points[2 * f], points[2 * f + 1], i / (float)steps);
                    // deltaPosition is the move since the previous frame's position, a fifth of
                    // the whole way each time.
                    fingers[f] = new UnityEngine.Touch { position = at, deltaPosition = at - fingers[f].position, phase = TouchPhase.Moved };
                }
                Input.SetTouches(fingers);
                Frames(1);
            }
            // The fingers lift where the last step left them. The whole touch spans seven frames:
            // began, five moves, ended.
            for (var f = 0; f < fingers.Length; f++) fingers[f].phase = TouchPhase.Ended;
            Input.SetTouches(fingers);
            Frames(1);
            return "";
        }

        private string Slide(string arg)
        {
            // The value is the text after the last space, so the name before it may hold spaces:
            // "Music Slider 0.5" sets "Music Slider" to 0.5.
            var i = arg.LastIndexOf(' ');
            var go = Find(arg.Substring(0, i));
            var slider = go?.GetComponent<Slider>();
            if (slider == null) return "not found: " + arg + "\n";
            if (!slider.Slide(float.Parse(arg.Substring(i + 1), CultureInfo.InvariantCulture))) return "not interactable: " + arg + "\n";
            Frames(1);
            return "";
        }

        private string Type(string arg)
        {
            // Here the name is only the first word, and the rest, possibly empty, is the text
            // typed. The field is the first match holding a TMP_InputField, whether it is
            // interactable or not.
            var i = arg.IndexOf(' ');
            var name = i < 0 ? arg : arg.Substring(0, i);
            var field = FindAll(name).Select(g => g.GetComponent<TMP_InputField>()).FirstOrDefault(f => f != null);
            if (field == null) return "not found: " + name + "\n";
            if (!field.SimulateType(i < 0 ? "" : arg.Substring(i + 1))) return "not interactable: " + name + "\n";
            Frames(1);
            return "";
        }

        private static Vector3 ScreenPoint(GameObject go)
        {
            var camera = Camera.main;
            // Objects under a Canvas use their transform position as the screen point. Others are
            // projected through the main camera; with no main camera, the raw position is used.
            return camera == null || go.GetComponentInParent<Canvas>() != null ? go.transform.position : camera.WorldToScreenPoint(go.transform.position);
        }

        private static PointerEventData Event(Vector3 at) => new PointerEventData(EventSystem.current) { position = at };

        /// <summary>Mouse messages, as Unity sends them: only to an object with an enabled collider.</summary>
        private static void Send(GameObject go, string message)
        {
            // Only a 2D collider counts here; an object without one, or with it disabled, gets
            // none of the mouse messages.
            if (!(go.GetComponent<Collider2D>() is Collider2D collider) || !collider.enabled) return;
            foreach (var mb in go.GetComponents<MonoBehaviour>()) Messages.Send(mb, message);
        }

        private static void Pointer<T>(GameObject go, Action<T> handle) where T : class
        {
            // Handlers are looked for only on the object itself, not on its parents or children,
            // and each one found is called.
            foreach (var h in go.GetComponents<T>()) handle(h);
        }

        /// <summary>Each loaded scene's active objects, with their texts, images' fill, toggles, sliders, buttons and the main camera.</summary>
        public string Screen()
        {
            var sb = new StringBuilder();
            foreach (var scene in SceneManager.LoadedScenes)
            {
                sb.AppendLine("[" + scene.name + "]");
                foreach (var root in scene.GetRootGameObjects()) Describe(root.transform, 1, sb);
            }
            return sb.ToString();
        }

        private static void Describe(Transform t, int depth, StringBuilder sb)
        {
            // An inactive object is skipped together with its whole subtree.
            if (!t.gameObject.activeInHierarchy) return;
            var parts = new List<string> { t.name };
            foreach (var c in t.GetComponents<Component>())
            {
                switch (c)
                {
                    case TMP_Text text: parts.Add("\"" + text.text + "\""); break;
                    case Text text: parts.Add("\"" + text.text + "\""); break;
                    case TMP_InputField input: parts.Add("input \"" + input.text + "\""); break;
                    // Only filled images show. Numbers have at most two decimals in the invariant
                    // culture: 0.333 shows as 0.33 and 1 shows as 1.
                    case Image image when image.type == Image.Type.Filled: parts.Add("fill " + image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture)); break;
                    case Button button: parts.Add(button.IsInteractable() ? "[button]" : "[button, not interactable]"); break;
                    case Toggle toggle: parts.Add(toggle.isOn ? "[on]" : "[off]"); break;
                    case Slider slider: parts.Add("slider " + slider.value.ToString("0.##", CultureInfo.InvariantCulture)); break;
                    case Camera camera when camera == Camera.main:
                        var p = camera.transform.position;
                        parts.Add(string.Format(CultureInfo.InvariantCulture, "size {0:0.##} at ({1:0.##}, {2:0.##}, {3:0.##})", camera.orthographicSize, p.x, p.y, p.z));
                        break;
                }
            }
            // Two spaces of indent per level of depth. Roots start at depth 1, under the scene's
            // bracketed name.
            sb.Append(new string(' ', depth * 2)).AppendLine(string.Join(" ", parts));
            foreach (Transform child in t) Describe(child, depth + 1, sb);
        }
    }
}

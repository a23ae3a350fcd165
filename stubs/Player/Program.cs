// Stand-in for the Unity player: boots Assembly-CSharp, runs the frame loop about 30 times a second and takes typed touches from stdin.
//
// Commands, one a line (PATH is a GameObject path such as `UI Root/NavBar/Guild`; quote it with "..." if a
// word after it could be read as part of it):
//   tap PATH                 NGUI click (UIButton, UIEventListener, UIEventTrigger, UIToggle, OnClick message, UI.Button)
//   call PATH METHOD [ARG ...] invoke METHOD on the first component that has it (each ARG a word, "quoted" if it holds
//                            spaces: string, number, bool, enum, object path)
//   type PATH TEXT           UIInput.value = TEXT then Submit() (or UI.InputField.text, then its submit)
//   press PATH               the pointer pressed over the object, and an NGUI press held on it (OnPress(true), the touch at the pointer)
//   drag PATH                the pointer moved over another object while pressed, and the pressed object dragged (OnDrag(delta))
//   release [PATH]           the pointer let go; a drag dropped on the object under it (OnDrop, OnDragEnd), the press released
//                            (OnPress(false) on the pressed object, else on PATH)
//   wait SECONDS             keep stepping frames that long before the next command
//   screen [PATH]            every active object by full path, with label texts and sprite names
//   scene NAME               loads the scene NAME, as a build that starts with that scene would (the replay viewer's PVP_ReplayMatch)
//   quit                     (also at end of input, once the pending wait is over)
// Lines starting with # are echoed as comments.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Game.Tests")]

public static class Player
{
    static readonly ConcurrentQueue<string> input = new ConcurrentQueue<string>();
    static volatile bool inputEnded;
    static readonly Stopwatch clock = Stopwatch.StartNew();
    static double waitUntil;
    static string lastFrameError;

    public static int Main(string[] args)
    {
        Assembly game = Assembly.Load("Assembly-CSharp");
        try { EngineLoop.Boot(game); }
        catch (Exception e) { Console.WriteLine("boot error: " + Unwrap(e)); }

        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) input.Enqueue(line);
            inputEnded = true;
        }) { IsBackground = true, Name = "stdin" };
        reader.Start();

        const double frame = 1.0 / 30;
        while (true)
        {
            double start = clock.Elapsed.TotalSeconds;
            try
            {
                EngineLoop.Step();
                lastFrameError = null;
            }
            catch (Exception e)
            {
                string msg = Unwrap(e).ToString();
                if (msg != lastFrameError) Console.WriteLine("frame error: " + msg);
                lastFrameError = msg;
            }
            if (EngineLoop.QuitRequested) break;
            if (clock.Elapsed.TotalSeconds >= waitUntil)
            {
                if (input.TryDequeue(out string line))
                {
                    if (!Run(line)) break;
                }
                else if (inputEnded && input.IsEmpty) break;
            }
            double left = frame - (clock.Elapsed.TotalSeconds - start);
            if (left > 0) Thread.Sleep(TimeSpan.FromSeconds(left));
        }
        Console.Out.Flush();
        Environment.Exit(0);
        return 0;
    }

    static Exception Unwrap(Exception e)
    {
        while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
        return e;
    }

    // Runs one command line; false means quit.
    internal static bool Run(string line)
    {
        line = line.Trim();
        if (line.Length == 0) return true;
        if (line.StartsWith("#")) { Console.WriteLine(line); return true; }
        Console.WriteLine("> " + line);
        int sp = line.IndexOf(' ');
        string cmd = sp < 0 ? line : line.Substring(0, sp);
        string rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
        try
        {
            switch (cmd)
            {
                case "quit": return false;
                case "wait":
                    if (double.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out double secs))
                        waitUntil = clock.Elapsed.TotalSeconds + secs;
                    else Console.WriteLine("usage: wait SECONDS");
                    break;
                case "scene": UnityEngine.SceneManagement.SceneManager.LoadScene(rest); break;
                case "tap": Tap(rest); break;
                case "call": Call(rest); break;
                case "type": TypeText(rest); break;
                case "press": Point(rest, true); Press(rest, true); break;
                case "drag": Point(rest, true); Drag(rest); break;
                case "release": Input.SetPointer(Input.mousePosition, false); Release(rest); break;
                case "screen": Screen(rest); break;
                default: Console.WriteLine("unknown command: " + cmd + " (tap, call, type, press, drag, release, wait, screen, quit)"); break;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("error: " + Unwrap(e));
        }
        return true;
    }

    // ---- finding objects ----

    static IEnumerable<GameObject> Children(GameObject go)
    {
        var t = go.transform;
        for (int i = 0; i < t.childCount; i++) yield return t.GetChild(i).gameObject;
    }

    static IEnumerable<GameObject> All(GameObject go)
    {
        yield return go;
        foreach (var c in Children(go))
            foreach (var d in All(c)) yield return d;
    }

    static string PathOf(GameObject go)
    {
        var t = go.transform;
        string p = go.name;
        while (t.parent != null) { t = t.parent; p = t.name + "/" + p; }
        return p;
    }

    // The object at PATH, active or not (the last active match, the one on top, first); null if none.
    // It only looks: a placeholder's lookup, which makes the children asked for, is not used.
    static GameObject Resolve(string path)
    {
        path = path.Trim().Trim('/');
        if (path.Length == 0) return null;
        string[] parts = path.Split('/');
        var roots = EngineLoop.Roots.Where(r => r != null).ToList();
        var matches = new List<GameObject>();
        foreach (var root in roots)
            if (root.name == parts[0]) Walk(root, parts, 1, matches);
        if (matches.Count == 0)
            foreach (var g in roots.SelectMany(r => All(r).Skip(1)).ToList())
                if (g.name == parts[0]) Walk(g, parts, 1, matches);
        return matches.LastOrDefault(g => g.activeInHierarchy) ?? matches.LastOrDefault();
    }

    static void Walk(GameObject go, string[] parts, int i, List<GameObject> matches)
    {
        if (i == parts.Length) { matches.Add(go); return; }
        foreach (var c in Children(go))
            if (c.name == parts[i]) Walk(c, parts, i + 1, matches);
    }

    // The object at PATH, or null after printing why it can't be touched.
    static GameObject Target(string path, bool mustBeActive)
    {
        var go = Resolve(path);
        if (go == null) { Console.WriteLine("not found: " + path); return null; }
        if (!go.activeInHierarchy)
        {
            Console.WriteLine("inactive: " + PathOf(go) + " (" + FirstInactive(go) + " is inactive)");
            if (mustBeActive) return null;
        }
        return go;
    }

    static string FirstInactive(GameObject go)
    {
        string result = null;
        for (var t = go.transform; t != null; t = t.parent)
            if (!t.gameObject.activeSelf) result = PathOf(t.gameObject);
        return result ?? PathOf(go);
    }

    static readonly Regex Word = new Regex("\\S+");

    // Splits "PATH REST" where PATH may hold spaces: a quoted path, else the longest run of leading words
    // that names an object while leaving at least minRest words.
    static bool SplitPath(string s, int minRest, out string path, out string rest)
    {
        s = s.Trim();
        if (s.StartsWith("\""))
        {
            int end = s.IndexOf('"', 1);
            if (end > 0)
            {
                path = s.Substring(1, end - 1);
                rest = s.Substring(end + 1).Trim();
                return true;
            }
        }
        var words = Word.Matches(s);
        for (int n = words.Count - minRest; n >= 1; n--)
        {
            var last = words[n - 1];
            string p = s.Substring(0, last.Index + last.Length);
            if (Resolve(p) != null)
            {
                path = p;
                rest = n < words.Count ? s.Substring(words[n].Index) : "";
                return true;
            }
        }
        path = words.Count > 0 ? words[0].Value : "";
        rest = "";
        return false;
    }

    // ---- commands ----

    static bool HasOnClick(Component c)
    {
        for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            if (t.GetMethod("OnClick", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null)
                return true;
        return false;
    }

    // An NGUI click; a handler that NGUI runs from the OnClick message is left to that message.
    static void Tap(string path)
    {
        if (path.StartsWith("\"") && path.EndsWith("\"") && path.Length > 1) path = path.Substring(1, path.Length - 2);
        var go = Target(path, true);
        if (go == null) return;
        var button = go.GetComponent<UIButton>();
        if (button != null && !button.isEnabled) { Console.WriteLine("disabled: " + PathOf(go)); return; }
        if (button != null && !HasOnClick(button)) EventDelegate.Execute(button.onClick);
        var listener = go.GetComponent<UIEventListener>();
        if (listener != null && !HasOnClick(listener) && listener.onClick != null) listener.onClick(go);
        var trigger = go.GetComponent<UIEventTrigger>();
        if (trigger != null && !HasOnClick(trigger)) EventDelegate.Execute(trigger.onClick);
        var toggle = go.GetComponent<UIToggle>();
        if (toggle != null && !HasOnClick(toggle)) toggle.value = !toggle.value;
        go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        var uiButton = go.GetComponent<UnityEngine.UI.Button>();
        if (uiButton != null)
        {
            if (uiButton.IsInteractable()) uiButton.onClick.Invoke();
            else Console.WriteLine("not interactable: " + PathOf(go));
        }
    }

    // The pointer over the object's world position (through the main camera when there is one), pressed or not.
    internal static void Point(string path, bool down)
    {
        var go = Target(path.Trim('"'), true);
        if (go == null) return;
        Vector3 p = go.transform.position;
        Input.SetPointer(Camera.main != null ? Camera.main.WorldToScreenPoint(p) : p, down);
    }

    // The screen point where NGUI's camera sees the object (the pointer's, without one): an NGUI touch's position.
    static Vector2 TouchAt(GameObject go)
    {
        Camera camera = UICamera.currentCamera;
        return camera != null ? (Vector2)camera.WorldToScreenPoint(go.transform.position) : (Vector2)Input.mousePosition;
    }

    // An NGUI press held on the object (the pointer stays down, as for a long press) until its release.
    static void Press(string path, bool pressed)
    {
        if (path.StartsWith("\"") && path.EndsWith("\"") && path.Length > 1) path = path.Substring(1, path.Length - 2);
        var go = Target(path, true);
        if (go == null) return;
        UICamera ui = go.transform.root.GetComponentInChildren<UICamera>();
        UICamera.currentCamera = ui != null ? ui.GetComponent<Camera>() : null;
        UICamera.currentTouch = new UICamera.MouseOrTouch { pos = TouchAt(go), current = go, pressed = pressed ? go : null };
        go.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
    }

    // The held press moved onto the object: NGUI drags the pressed object by the pointer's move.
    static void Drag(string path)
    {
        var touch = UICamera.currentTouch;
        var go = Target(path.Trim('"'), true);
        if (touch == null || touch.pressed == null || go == null) return;
        Vector2 at = TouchAt(go), delta = at - touch.pos;
        touch.pos = at;
        touch.current = go;
        if (touch.dragged == null) touch.dragged = touch.pressed;
        touch.dragged.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
    }

    // The press let go: a drag ends on the object under the pointer (OnDrop there, OnDragEnd on the dragged one), then
    // the pressed object is released (or PATH's, without a held press).
    static void Release(string path)
    {
        var touch = UICamera.currentTouch;
        if (touch == null || touch.pressed == null) { if (path.Length > 0) Press(path, false); return; }
        if (touch.dragged != null)
        {
            if (touch.current != null) touch.current.SendMessage("OnDrop", touch.dragged, SendMessageOptions.DontRequireReceiver);
            touch.dragged.SendMessage("OnDragEnd", SendMessageOptions.DontRequireReceiver);
        }
        GameObject pressed = touch.pressed;
        touch.pressed = touch.dragged = null;
        pressed.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
    }

    static void Call(string args)
    {
        if (!SplitPath(args, 1, out string path, out string rest)) { Console.WriteLine("not found: " + path); return; }
        var go = Target(path, false);
        if (go == null) return;
        var words = Words.Matches(rest).Select(m => m.Value.Trim('"')).ToList();
        string name = words.Count > 0 ? words[0] : "";
        var argv = words.Skip(1).ToArray();
        if (name.Length == 0) { Console.WriteLine("usage: call PATH METHOD [ARG ...]"); return; }
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        foreach (var c in go.GetComponents<Component>())
        {
            if (c == null) continue;
            for (var t = c.GetType(); t != null; t = t.BaseType)
            {
                foreach (var m in t.GetMethods(flags).Where(m => m.Name == name))
                {
                    var ps = m.GetParameters();
                    if (argv.Length > ps.Length || ps.Skip(argv.Length).Any(p => !p.HasDefaultValue)) continue;
                    var values = new object[ps.Length];
                    bool ok = true;
                    for (int i = 0; i < ps.Length && ok; i++)
                    {
                        if (i >= argv.Length) values[i] = ps[i].DefaultValue;
                        else ok = TryConvert(argv[i], ps[i].ParameterType, out values[i]);
                    }
                    if (!ok) continue;
                    object result = m.Invoke(m.IsStatic ? null : c, values);
                    if (result is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
                    else if (m.ReturnType != typeof(void)) Console.WriteLine("= " + (result ?? "null"));
                    return;
                }
            }
        }
        Console.WriteLine("no method " + name + "(" + string.Join(", ", argv) + ") on " + PathOf(go) + " [" +
            string.Join(", ", go.GetComponents<Component>().Where(c => c != null).Select(c => c.GetType().Name)) + "]");
    }

    static readonly Regex Words = new Regex("\"[^\"]*\"|\\S+");

    static bool TryConvert(string s, Type type, out object value)
    {
        value = null;
        var inv = CultureInfo.InvariantCulture;
        try
        {
            if (type == typeof(string) || type == typeof(object)) value = s;
            else if (type == typeof(bool)) value = bool.Parse(s);
            else if (type.IsEnum) value = Enum.Parse(type, s, true);
            else if (type == typeof(GameObject)) value = Resolve(s);
            else if (typeof(Component).IsAssignableFrom(type)) value = Resolve(s)?.GetComponent(type);
            else if (type.IsPrimitive || type == typeof(decimal)) value = Convert.ChangeType(s, type, inv);
            else return false;
            return value != null;
        }
        catch (Exception) { return false; }
    }

    static void TypeText(string args)
    {
        if (!SplitPath(args, 1, out string path, out string text)) { Console.WriteLine("not found: " + path); return; }
        var go = Target(path, true);
        if (go == null) return;
        var input = go.GetComponent<UIInput>();
        if (input != null)
        {
            input.value = text;
            input.Submit();
            return;
        }
        var field = go.GetComponent<UnityEngine.UI.InputField>();
        if (field != null)
        {
            field.text = text;
            field.OnSubmit(null);
            return;
        }
        Console.WriteLine("no UIInput on " + PathOf(go));
    }

    static void Screen(string path)
    {
        IEnumerable<GameObject> tops;
        if (path.Length > 0)
        {
            var go = Target(path.Trim('"'), true);
            if (go == null) return;
            tops = new[] { go };
        }
        else tops = EngineLoop.Roots.ToList();
        var sb = new StringBuilder();
        foreach (var top in tops)
            if (top != null && top.activeInHierarchy) Print(top, PathOf(top), sb);
        Console.Write(sb.ToString());
    }

    static void Print(GameObject go, string path, StringBuilder sb)
    {
        sb.Append(path);
        foreach (var c in go.GetComponents<Component>())
        {
            switch (c)
            {
                case UILabel l: sb.Append(" [UILabel ").Append(Quote(l.text)).Append(']'); break;
                case UISprite s: sb.Append(" [UISprite ").Append(Quote(s.spriteName)).Append(']'); break;
                case UIButton b: sb.Append(b.isEnabled ? " [UIButton]" : " [UIButton disabled]"); break;
                case UIInput i: sb.Append(" [UIInput ").Append(Quote(i.value)).Append(']'); break;
                case UIToggle t: sb.Append(t.value ? " [UIToggle on]" : " [UIToggle off]"); break;
                case UnityEngine.UI.Text x: sb.Append(" [Text ").Append(Quote(x.text)).Append(']'); break;
                case UnityEngine.UI.Button: sb.Append(" [Button]"); break;
            }
        }
        sb.Append('\n');
        foreach (var c in Children(go))
            if (c != null && c.activeSelf) Print(c, path + "/" + c.name, sb);
    }

    static string Quote(string s) =>
        s == null ? "null" : "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "") + "\"";
}

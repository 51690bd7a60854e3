// The start: does Unity's part for the game (builds the scenes, runs the frames, delivers taps and buttons)
// and reads typed commands from standard input between frames. See README.md for the commands.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

public static class Host
{
    public const float FrameTime = 1f / 60;
    static float waitUntil;
    static bool releaseNext;

    /// <summary>
    /// Runs the game on a fixed 1/60 s step and paces it to wall-clock time. Exits when the game
    /// quits, or once standard input has ended and the last command has settled.
    /// </summary>
    public static int Main(string[] args)
    {
        string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        string data = Path.Combine(home, ".sailorcats", "save"), cloud = Path.Combine(home, ".sailorcats", "cloud.json");
        // Only a flag with a value after it counts. A trailing "--data" with nothing after it is
        // ignored, and unknown words are skipped one at a time.
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--data") data = args[++i];
            else if (args[i] == "--cloud") cloud = args[++i];
        }
        Boot(data, cloud);
        var input = new BlockingCollection<string>();
        // Reading happens on a background thread so a blocked ReadLine never stops frames or keeps
        // the process alive. CompleteAdding at end of input lets the loop end.
        new Thread(() => { string line; while ((line = Console.ReadLine()) != null) input.Add(line); input.CompleteAdding(); }) { IsBackground = true }.Start();
        var clock = System.Diagnostics.Stopwatch.StartNew();
        long frames = 0;
        while (!Application.quitting)
        {
            string command;
            while (Ready && input.TryTake(out command)) Console.Write(Do(command));
            // End of input exits only when Ready, so the last command's frames still run first.
            if (Ready && input.IsCompleted) break;
            Frame();
            frames++;
            // Real-time pacing. After 60 frames the target is 1000 ms; if 900 ms have passed it
            // sleeps 100 ms. When behind, no sleep happens and frames run back to back until
            // caught up.
            int ahead = (int)(frames * FrameTime * 1000 - clock.ElapsedMilliseconds);
            if (ahead > 0) Thread.Sleep(ahead);
        }
        // The prefs are written on both ways out: quit, or end of input.
        PlayerPrefs.Save();
        return 0;
    }

    /// <summary>Points the save and the cloud store at their places and loads scene "init", as the app's launch.</summary>
    public static void Boot(string dataDir, string cloudFile)
    {
        Application.persistentDataPath = dataDir;
        Firebase.Database.FirebaseDatabase.path = cloudFile;
        // Cleared so a new boot never inherits a wait from an earlier one.
        waitUntil = 0;
        Scenes.Start();
    }

    /// <summary>One frame of the game.</summary>
    public static void Frame()
    {
        EngineLoop.Frame(FrameTime);
        // The press made by a command is held for exactly one frame and released after it. Ready
        // stays false until then.
        if (releaseNext) { Input.Release(); releaseNext = false; }
    }

    /// <summary>True when the last command's frames have run (a tap's frame, a wait's seconds).</summary>
    public static bool Ready { get { return Time.time >= waitUntil && !releaseNext; } }

    /// <summary>Runs frames until the last command is done.</summary>
    public static void Settle() { while (!Ready) Frame(); }

    /// <summary>One typed command; returns what it prints.</summary>
    public static string Do(string line)
    {
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        try
        {
            switch (words[0])
            {
                case "tap":
                    Input.Press(new Vector3(F(words[1]), F(words[2]), 0));
                    releaseNext = true;
                    // The click goes to the first live click handler, wherever the tap lands. It
                    // carries the current mouse position.
                    if (Live(typeof(IPointerClickHandler)) is IPointerClickHandler clicked) clicked.OnPointerClick(new PointerEventData(EventSystem.current) { position = Input.mousePosition, pressPosition = Input.mousePosition });
                    return "";
                case "click": return Click(words[1], words.Skip(2).ToArray());
                case "drag": return Drag(words[1], F(words[2]), F(words[3]), words.Length > 5 ? new Vector2(F(words[4]), F(words[5])) : new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f));
                // Half a frame makes Ready false until the next frame, so the key-up is seen by
                // exactly one frame before the next command.
                case "back": Input.KeyUp("escape"); waitUntil = Time.time + FrameTime / 2; return "";
                case "focus": EngineLoop.ApplicationFocus(bool.Parse(words[1])); return "";
                case "type":
                    var field = (UnityEngine.UI.InputField)Live(typeof(UnityEngine.UI.InputField));
                    if (field == null) return "no live InputField\n";
                    // The raw line minus its first five characters ("type "), so inner spaces are
                    // kept. Extra spaces after "type" stay in the text.
                    field.text = string.Concat(line.TrimStart().Skip(5));
                    return "";
                // Everything after "gui" is the button label, spaces included.
                case "gui": GUI.press = line.Trim().Substring(3).Trim(); return "";
                // Seconds of game time, which passes 1/60 s per frame.
                case "wait": waitUntil = Time.time + F(words[1]); return "";
                case "show": return words.Length > 1 ? Show(words[1]) : Screen();
                case "quit": Application.Quit(); return "";
                default: return "unknown command: " + words[0] + "\n";
            }
        }
        catch (Exception e)
        {
            // Reflection wraps what the invoked method throws; unwrapping reports the game's own
            // exception.
            if (e is TargetInvocationException) e = e.InnerException;
            // Any failure, including a missing argument word, becomes one "error:" line and the
            // loop goes on.
            return "error: " + e.GetType().Name + ": " + e.Message + "\n";
        }
    }

    /// <summary>
    /// Invariant culture, so "0.5" parses the same on every machine locale.
    /// </summary>
    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    // A game type, or a stand-in's by its full name (e.g. Area730.Notifications.AndroidNotifications).
    static Type GameType(string name) { return typeof(Director).Assembly.GetType(name) ?? typeof(GameObject).Assembly.GetType(name, true); }

    /// <summary>The live (active) component of a game type, as the scene's button would reach it.</summary>
    public static Component Live(Type type)
    {
        // Inactive objects and disabled Behaviours are skipped. Components that are not Behaviours
        // always count. The first match in EngineLoop.Live order wins.
        foreach (var go in EngineLoop.Live())
            if (go.activeInHierarchy)
            {
                var c = go.GetComponent(type);
                if (c != null && (!(c is Behaviour b) || b.enabled)) return c;
            }
        return null;
    }

    // What a scene button does: calls a public method on the live component of that type, or presses its Button field
    // (the listeners that the game adds in code).
    static string Click(string target, string[] args)
    {
        // The last dot splits the type from the member, so namespaced types keep their dots. With
        // no dot at all, Substring throws and the command reports an error.
        int dot = target.LastIndexOf('.');
        var type = GameType(target.Substring(0, dot));
        string name = target.Substring(dot + 1);
        // Overloads are told apart only by argument count; the first with that count wins.
        var method = type.GetMethods().FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
        // A public Button field is tried only when no method matches.
        if (method == null && type.GetField(name)?.GetValue(Live(type)) is UnityEngine.UI.Button button) { button.onClick.Invoke(); return ""; }
        if (method == null) return "no method " + name + " with " + args.Length + " arguments nor button " + name + " on " + type.Name + "\n";
        object instance = null;
        // Static methods need no live component.
        if (!method.IsStatic && (instance = Live(type)) == null) return "no live " + type.Name + "\n";
        var ps = method.GetParameters();
        var values = new object[ps.Length];
        for (int i = 0; i < ps.Length; i++)
            values[i] = ps[i].ParameterType.IsEnum ? Enum.Parse(ps[i].ParameterType, args[i]) : Convert.ChangeType(args[i], ps[i].ParameterType, CultureInfo.InvariantCulture);
        method.Invoke(instance, values);
        return "";
    }

    // A finger dragged over a component: begin, drag and end events to its handlers.
    static string Drag(string typeName, float dx, float dy, Vector2 start)
    {
        var c = Live(GameType(typeName));
        if (c == null) return "no live " + typeName + "\n";
        var e = new PointerEventData(EventSystem.current) { position = start, pressPosition = start };
        Input.Press(new Vector3(start.x, start.y, 0));
        if (c is IInitializePotentialDragHandler press) press.OnInitializePotentialDrag(e);
        // Five even steps. With dx 100, each delta is 20 and the positions run start+20, +40, …
        // +100.
        const int steps = 5;
        for (int i = 1; i <= steps; i++)
        {
            e.delta = new Vector2(dx / steps, dy / steps);
            e.position = start + new Vector2(dx * i / steps, dy * i / steps);
            Input.mousePosition = new Vector3(e.position.x, e.position.y, 0);
            // A frame runs with the moved mouse before the handlers see the step. Begin-drag comes
            // after the first frame.
            Frame();
            if (i == 1 && c is IBeginDragHandler begin) begin.OnBeginDrag(e);
            if (c is IDragHandler drag) drag.OnDrag(e);
        }
        if (c is IEndDragHandler end) end.OnEndDrag(e);
        // The finger lifts after one more frame, as with a tap.
        releaseNext = true;
        return "";
    }

    /// <summary>The texts on screen and the state.</summary>
    public static string Screen()
    {
        var sb = new StringBuilder();
        sb.Append("state: ").Append(UIController.uiState);
        // Coins are null until the save is loaded; then only the state is shown.
        if (GeneralStats.coins != null)
            sb.Append("  coins: ").Append(GeneralStats.coins.content).Append("  shells: ").Append(GeneralStats.hardCoins.content)
              .Append("  wood: ").Append(GeneralStats.wood.content).Append("  level: ").Append(GeneralStats.GetCurrentLevel().index + 1);
        sb.Append('\n');
        foreach (var b in GUI.buttons) sb.Append("  (button) ").Append(b.Key.Replace("\n", " / ")).Append(b.Value == Color.green ? " Passed" : b.Value == Color.red ? " Failed" : "").Append('\n');
        foreach (var go in EngineLoop.Live())
            foreach (var t in go.GetComponents<UnityEngine.UI.Text>())
                if (go.activeInHierarchy && t.enabled && !string.IsNullOrEmpty(t.text) && Visible(go.transform)) sb.Append("  [").Append(go.name).Append("] ").Append(t.text.Replace("\n", " / ")).Append('\n');
        return sb.ToString();
    }

    // A text under a faded-out canvas group is not on screen (below one step of the screen's 8-bit colour).
    static bool Visible(Transform t)
    {
        for (; t != null; t = t.parent)
        {
            var group = t.GetComponent<CanvasGroup>();
            // Each group's alpha is checked alone, not multiplied. Two nested groups at 0.05
            // (0.0025 together) still count as visible.
            if (group != null && group.alpha < 1f / 255) return false;
        }
        return true;
    }

    /// <summary>One value: a static member, or a member of the live component; a save value shows its content.</summary>
    public static string Show(string target)
    {
        // Takes the shortest dotted prefix that names a type. "A.B.C.d" tries "A", "A.B", then
        // "A.B.C". If no prefix is a type, IndexOf gives -1 and Substring throws.
        int dot = target.IndexOf('.');
        while (typeof(Director).Assembly.GetType(target.Substring(0, dot)) == null && typeof(GameObject).Assembly.GetType(target.Substring(0, dot)) == null)
            dot = target.IndexOf('.', dot + 1);
        var type = GameType(target.Substring(0, dot));
        object value = type;
        foreach (var name in target.Substring(dot + 1).Split('.'))
        {
            // Members are looked up on the type first, then on each value's runtime type.
            var t = value as Type ?? value.GetType();
            var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
            // Fields are tried before properties, and private ones count.
            var member = (MemberInfo)t.GetField(name, flags) ?? t.GetProperty(name, flags);
            bool isStatic = member is FieldInfo fi ? fi.IsStatic : ((PropertyInfo)member).GetGetMethod(true).IsStatic;
            // An instance member named straight on the type is read from the live component.
            object owner = isStatic ? null : value is Type ? Live(type) : value;
            value = member is FieldInfo f ? f.GetValue(owner) : ((PropertyInfo)member).GetValue(owner);
            // A null part ends the walk and prints "null".
            if (value == null) break;
        }
        var content = value?.GetType().GetProperty("content") ?? (MemberInfo)value?.GetType().GetField("content") as MemberInfo;
        if (content is PropertyInfo cp) value = cp.GetValue(value);
        else if (content is FieldInfo cf) value = cf.GetValue(value);
        // Strings are left out because they would list as characters.
        if (value is System.Collections.IEnumerable list && !(value is string))
            value = "[" + string.Join(", ", list.Cast<object>()) + "]";
        return target + " = " + (value ?? "null") + "\n";
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using com.RalleVel.DeathTycoon;
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Economy;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Button = com.RalleVel.DeathTycoon.Button;
using Object = UnityEngine.Object;

// The engine's part: builds the game's scenes, runs frames, hands on the player's taps and prints what the screen shows.
public static class GameHost
{
    private static List<KeyValuePair<FieldInfo, object>> _statics;
    private static float _lastTap;

    public static void Start(string dataPath)
    {
        Engine.Reset();
        FreshStatics();
        _lastTap = float.MinValue;
        Engine.DataPath = Path.GetFullPath(dataPath);
        Engine.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        Engine.SceneNames = new[] { "LoadingScene", "GameScene" };
        Engine.LoadScene(0);
    }

    public static string Execute(string commandLine)
    {
        if (Engine.IsQuitting)
        {
            return "the game has quit";
        }
        string[] words = commandLine.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words.FirstOrDefault())
            {
                case "wait":
                    Wait(double.Parse(words[1], CultureInfo.InvariantCulture));
                    return "";
                case "tap":
                    return Tap(words[1], words[2], words.Length > 3 ? words[3] : null);
                case "show":
                    return Show();
                case "touch":
                    return Touch(words.Length > 1 ? words[1] : null);
                case "drag":
                    return Drag(new Vector2(Number(words[1]), Number(words[2])), new Vector2(Number(words[3]), Number(words[4])), Number(words[5]));
                case "pinch":
                    return Pinch(Number(words[1]), Number(words[2]), Number(words[3]));
                case "key":
                    return Key(Enum.Parse<KeyCode>(words[1], true));
                case "quit":
                    Engine.Pause(true);
                    Engine.Quit();
                    return "quit";
            }
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e);
            return "error: " + e.Message;
        }
        return "commands: wait SECONDS | tap OBJECT METHOD [ARG] | touch [OBJECT] | drag X1 Y1 X2 Y2 SECONDS | pinch FROM TO SECONDS | key escape | show | quit";
    }

    // Frames at 30 a second, paced on the real clock: the game measures time with DateTime too.
    private static void Wait(double seconds)
    {
        var clock = Stopwatch.StartNew();
        for (double done = 0; done < seconds - 1e-6; done += 1.0 / 30)
        {
            Frame(clock, done, Math.Min(1.0 / 30, seconds - done));
        }
    }

    // One frame of that length, then sleep until the real clock is a 30th of a second past DONE.
    private static void Frame(Stopwatch clock, double done, double length)
    {
        Engine.Frame((float)length);
        Thread.Sleep(Math.Max(0, (int)((done + 1.0 / 30) * 1000 - clock.ElapsedMilliseconds)));
    }

    // Fingers down for SECONDS at the points AT gives for the share of the time gone (0 on the first frame, 1 on the last),
    // then lifted for a frame: the game sees Began, Moved or Stationary, then Ended.
    private static void Fingers(double seconds, Func<float, Vector2[]> at)
    {
        var clock = Stopwatch.StartNew();
        int frames = (int)Math.Round(seconds * 30);
        for (int i = 0; i <= frames + 1; i++)
        {
            Engine.Fingers = i > frames ? new Vector2[0] : at(frames == 0 ? 1f : (float)i / frames);
            Frame(clock, i / 30.0, 1.0 / 30);
        }
    }

    // One finger down then up, at the first live object of that name (or path) seen through the main camera, or the screen's middle.
    private static string Touch(string path)
    {
        Vector2 point = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
        if (path != null)
        {
            Transform target = Object.FindObjectsOfType<Transform>().FirstOrDefault(t => ("/" + PathOf(t)).EndsWith("/" + path));
            if (target == null)
            {
                return $"no live object '{path}'";
            }
            point = Camera.main.WorldToScreenPoint(target.position);
        }
        Fingers(0, _ => new[] { point });
        return $"touch {point.x:0} {point.y:0}";
    }

    // One finger from one screen point to another.
    private static string Drag(Vector2 from, Vector2 to, float seconds)
    {
        Fingers(seconds, share => new[] { Vector2.Lerp(from, to, share) });
        return "";
    }

    // Two fingers level across the screen's middle, the distance between them going from FROM to TO pixels.
    private static string Pinch(float from, float to, float seconds)
    {
        Vector2 middle = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
        Fingers(seconds, share =>
        {
            Vector2 half = new Vector2(Mathf.Lerp(from, to, share) / 2f, 0f);
            return new[] { middle - half, middle + half };
        });
        return "";
    }

    // The key down on a frame and up on the next (escape: Android's back key).
    private static string Key(KeyCode key)
    {
        var clock = Stopwatch.StartNew();
        Engine.Keys = new[] { key };
        Frame(clock, 0, 1.0 / 30);
        Engine.Keys = new KeyCode[0];
        Frame(clock, 1.0 / 30, 1.0 / 30);
        return "";
    }

    private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    // The first live object named so (or ending in the path "A/B"; "NAME#2" is the third of that name) with a public
    // method of that name on a component; a one-parameter method tapped without ARG gets the parameter's default.
    // A game button, hidden ones counted too, is tapped as a finger would: refused while hidden or not interactable,
    // only its disabled handler (...Warning) while disabled; its method is on it or on a parent, then on the parents
    // it was placed under. So is an event trigger (the tap event's start): refused while hidden or not enabled.
    // The tap lands in a frame, and no sooner than a finger can lift and land again (0.4 s).
    private static string Tap(string path, string method, string arg)
    {
        Wait(Math.Max(0, 0.4 - (Time.time - _lastTap)));
        _lastTap = Time.time;
        int hash = path.LastIndexOf('#');
        int skip = hash > 0 ? int.Parse(path.Substring(hash + 1)) : 0;
        path = hash > 0 ? path.Substring(0, hash) : path;
        IEnumerable<Transform> all = Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).SelectMany(t => t.GetComponentsInChildren<Transform>(true));
        foreach (Transform t in all.Where(t => (t.gameObject.activeInHierarchy || t.GetComponent<Button>() != null || t.GetComponent<EventTrigger>() != null) && ("/" + PathOf(t)).EndsWith("/" + path)).Skip(skip))
        {
            Button button = t.GetComponent<Button>();
            EventTrigger trigger = t.GetComponent<EventTrigger>();
            if (trigger != null && (!trigger.gameObject.activeInHierarchy || !trigger.enabled))
            {
                return $"refused: the trigger {PathOf(t)} is " + (trigger.gameObject.activeInHierarchy ? "not enabled" : "hidden");
            }
            if (button != null && (!button.gameObject.activeInHierarchy || !button.Interactable))
            {
                return $"refused: the button {PathOf(t)} is " + (button.gameObject.activeInHierarchy ? "not interactable" : "hidden");
            }
            if (button != null && button.Enabled == method.EndsWith("Warning"))
            {
                return $"refused: the button {PathOf(t)} is " + (button.Enabled ? "enabled: its disabled handler doesn't run" : "disabled: only its ...Warning handler runs");
            }
            // A button that the game moved (a tutorial lifts it above its overlay) is still wired to where it was placed.
            foreach (Transform owner in button == null && trigger == null ? new[] { t } : Chain(t).Concat(Chain(Engine.HomeOf(t))))
            {
                foreach (Component c in owner.gameObject.GetComponents<Component>())
                {
                    MethodInfo m = c.GetType().GetMethods().Where(x => x.Name == method && x.GetParameters().Length <= 1)
                        .OrderBy(x => x.GetParameters().Length != (arg == null ? 0 : 1)).FirstOrDefault();
                    if (m != null)
                    {
                        Type type = m.GetParameters().FirstOrDefault()?.ParameterType;
                        object value = type == null ? null : arg == null ? (type.IsValueType ? Activator.CreateInstance(type) : null)
                            : type.IsEnum ? Enum.Parse(type, arg, true) : Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
                        object result = m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, type == null ? null : new[] { value }, null);
                        Wait(1.0 / 30);
                        return $"{PathOf(owner)}: {c.GetType().Name}.{method}" + (m.ReturnType == typeof(void) ? "" : " = " + result);
                    }
                }
            }
        }
        return $"no live object '{path}' with a method {method}";
    }

    private static string Show()
    {
        var lines = new List<string> { "scene " + SceneManager.GetActiveScene().name };
        foreach (ModulesManager manager in Object.FindObjectsOfType<ModulesManager>())
        {
            lines.Add(manager.IsLoaded ? "loaded" : $"loading {manager.CurrentLoadingStep}/{manager.TotalLoadingSteps}");
        }
        foreach (ScreenBehaviour screen in ViewManager.CurrentScreens.Where(s => s != null))
        {
            lines.Add($"[{screen.name}] " + Texts(screen));
            lines.AddRange(Buttons(screen));
        }
        foreach (GeneratorPanel panel in Object.FindObjectsOfType<GeneratorPanel>())
        {
            lines.Add($"[{panel.name}] {panel.Generator?.Model?.Key}");
            lines.AddRange(Buttons(panel));
        }
        // The warnings, the intro, the tutorials' stories and prompts and the card packs' opening are not screens.
        foreach (Component overlay in Object.FindObjectsOfType<Warning>().Concat<Component>(Object.FindObjectsOfType<IntroScreen>())
            .Concat(Object.FindObjectsOfType<TutorialView>()).Concat(Object.FindObjectsOfType<OpenCardsPacksScreen>()))
        {
            string texts = Texts(overlay);
            if (texts.Length > 0)
            {
                lines.Add($"[{overlay.name}] " + texts);
            }
        }
        // Notices and menu badges are not screens either: a notice's texts while it is out, a badge's name while it is on.
        foreach (MonoBehaviour mark in Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.GetType().Name.EndsWith("NoticePanel") || b.GetType().Name.EndsWith("Notification")))
        {
            string texts = Texts(mark);
            if (texts.Length > 0 || mark.GetType().Name.EndsWith("Notification"))
            {
                lines.Add($"[{mark.name}] " + texts);
            }
        }
        // The flying elements (until a touch blows their graphic up): their name and point on the screen, to touch them.
        foreach (DynamicInteractiveElement element in Object.FindObjectsOfType<DynamicInteractiveElement>().Where(e => e.GetComponentInChildren<Collider2D>() != null))
        {
            Vector3 point = Camera.main.WorldToScreenPoint(element.Transform.position);
            lines.Add($"({element.name}) {element.Name} at {point.x:0} {point.y:0}");
        }
        EconomyModule economy = Object.FindObjectOfType<EconomyModule>();
        if (economy != null && economy.IsInitialized)
        {
            lines.Add(string.Join(" ", economy.Currencies.Select(c => $"{c.Key}={c.Value.ToString("0.##", CultureInfo.InvariantCulture)}")));
        }
        return string.Join(Environment.NewLine, lines);
    }

    private static string Texts(Component root) => string.Join(" | ", root.GetComponentsInChildren<Graphic>()
        .Select(g => (g as TMP_Text)?.text ?? (g as Text)?.text).Where(s => !string.IsNullOrWhiteSpace(s)));

    // What can be pressed: the live game buttons under the object, by their path from it; a disabled one is marked.
    private static IEnumerable<string> Buttons(Component root)
    {
        string[] buttons = root.GetComponentsInChildren<Button>()
            .Select(b => PathOf(b.transform).Substring(PathOf(root.transform).Length + 1) + (b.Enabled ? "" : " (disabled)")).ToArray();
        return buttons.Length == 0 ? new string[0] : new[] { "  buttons: " + string.Join(", ", buttons) };
    }

    private static IEnumerable<Transform> Chain(Transform t)
    {
        for (; t != null; t = t.parent)
        {
            yield return t;
        }
    }

    private static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

    // The game's static fields as a new process has them (tests start the game many times in one process).
    // The persistence provider's set-up flag stays: it stands for MessagePack's resolver, registered once a process.
    private static void FreshStatics()
    {
        if (_statics == null)
        {
            _statics = typeof(ScreenBehaviour).Assembly.GetTypes()
                .SelectMany(t => Bases(t)).Distinct().Where(t => !t.ContainsGenericParameters && t != typeof(DeathTycoonPersistenceProvider))
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsLiteral && !f.IsInitOnly)
                .Select(f => new KeyValuePair<FieldInfo, object>(f, f.GetValue(null))).ToList();
        }
        _statics.ForEach(s => s.Key.SetValue(null, s.Value));
    }

    private static IEnumerable<Type> Bases(Type type)
    {
        for (Type t = type; t != null && t.Assembly == type.Assembly; t = t.BaseType)
        {
            yield return t;
        }
    }
}

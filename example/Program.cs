// The host's part of the game: loads scene 0, then runs one command a line from standard input
// (wait S, click OBJECT METHOD [ARG], key NAME, pause, resume, quit) and after each prints what the
// player would see: the open panels, the label texts that changed, what OnGUI drew, and the log.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
    /// <summary>
    /// Last text seen for each UILabel or TextMesh, so that Report prints a label only when its
    /// text differs from what it printed or recorded before.
    /// </summary>
    static readonly Dictionary<Component, string> texts = new Dictionary<Component, string>();
    static readonly Dictionary<UIProgressBar, float> bars = new Dictionary<UIProgressBar, float>();
    /// <summary>
    /// The open panels as last printed, joined by ", ", so the panels line appears only when this
    /// set changes.
    /// </summary>
    static string panels = "";
    /// <summary>
    /// How many entries of Engine.Log have already been printed; Report prints only the entries
    /// past this count.
    /// </summary>
    static int logged;

    static void Main()
    {
        Environment.SetEnvironmentVariable("GAME_QUIET", "1");
        SceneManager.LoadScene(0);
        Engine.Frame();
        Report("start");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # are skipped without a report, which lets a
            // command script carry comments.
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            switch (words[0])
            {
                // The invariant culture makes "wait 0.5" parse as half a second whatever the
                // machine's locale is.
                case "wait": Engine.Step(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture)); break;
                case "click":
                    GameObject target = GameObject.Find(words[1]);
                    if (target == null) Console.WriteLine("(no active object named " + words[1] + ")");
                    else target.SendMessage(words[2], words.Length > 3 ? string.Join(" ", words.Skip(3)) : null, SendMessageOptions.RequireReceiver);
                    Engine.Frame();
                    break;
                case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1])); Engine.Frame(); break;
                case "pause": Engine.RaiseEvent("OnApplicationPause", true); break;
                case "resume": Engine.RaiseEvent("OnApplicationPause", false); Engine.Frame(); break;
                case "quit": Application.Quit(); break;
                // continue skips the Report below, so an unknown command prints only the error
                // line.
                default: Console.WriteLine("(unknown command: " + words[0] + ")"); continue;
            }
            Report(line.Trim());
            // The quit command still gets its report before the loop ends; other commands run
            // until input runs out.
            if (Application.isQuitting) return;
        }
        Application.Quit();
    }

    static void Report(string command)
    {
        Console.WriteLine("> " + command);
        string open = string.Join(", ", OpenPanels());
        // With no open panel the joined string is empty and "(none)" is printed instead.
        if (open != panels) Console.WriteLine("  panels: " + (open == "" ? "(none)" : open));
        panels = open;
        // Inactive children are included, so a hidden label's text is still recorded even though
        // it is not printed; when it becomes visible with the same text, nothing is printed.
        foreach (Component text in Engine.Objects.SelectMany(o => o.GetComponentsInChildren<Component>(true)).Where(c => c is UILabel || c is TextMesh).Distinct())
        {
            string old, now = text is UILabel ? ((UILabel)text).text : ((TextMesh)text).text;
            if (!texts.TryGetValue(text, out old) || old != now)
            {
                // Every text is recorded as seen, but only active, non-empty ones are printed,
                // with line breaks flattened so each label stays on one line.
                if (text.gameObject.activeInHierarchy && !string.IsNullOrEmpty(now)) Console.WriteLine("  label " + text.name + ": " + now.Replace("\n", " "));
                texts[text] = now;
            }
        }
        // Unlike the labels, only bars on active objects are found here, so a hidden bar's value
        // is neither printed nor recorded.
        foreach (UIProgressBar bar in Engine.Objects.SelectMany(o => o.GetComponentsInChildren<UIProgressBar>()).Distinct())
        {
            float old;
            if (!bars.TryGetValue(bar, out old) || old != bar.value) Console.WriteLine("  bar " + bar.name + ": " + bar.value.ToString("0.00"));
            bars[bar] = bar.value;
        }
        // Everything drawn in GUI.Drawn is printed on every report, not only the changes.
        foreach (GUI.Drawing d in GUI.Drawn) Console.WriteLine("  drawn: " + d.text);
        foreach (string l in Engine.Log.Skip(logged)) Console.WriteLine("  log: " + l);
        logged = Engine.Log.Count;
    }

    /// <summary>The GUI's panels (GUIController's fields named panel...) that are open.</summary>
    static IEnumerable<string> OpenPanels()
    {
        // If no GUIController type exists, OpenPanels yields nothing, and the panels line then
        // stays empty.
        Type gui = SceneLoader.FindType("GUIController");
        if (gui == null) yield break;
        foreach (Component c in Engine.Objects.SelectMany(o => o.GetComponentsInChildren<Component>(true)).Where(c => gui.IsInstanceOfType(c)))
            foreach (FieldInfo f in gui.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // A field counts as a panel only if it is typed GameObject and its name starts
                // with "panel" in any case, such as panelReward; a null field or a panel that is
                // inactive in the hierarchy is skipped.
                GameObject panel = f.FieldType == typeof(GameObject) && f.Name.StartsWith("panel", StringComparison.OrdinalIgnoreCase) ? (GameObject)f.GetValue(c) : null;
                if (panel != null && panel.activeInHierarchy) yield return f.Name;
            }
    }
}

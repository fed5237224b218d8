using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does Unity's part: registers the scenes, loads the first one, runs the frame loop and reads
/// the player's actions from standard input, one a line.
/// </summary>
public static class Program
{
    /// <summary>Actions beside the common ones, added by the scenes that offer them.</summary>
    public static readonly Dictionary<string, Action<string>> Actions = new Dictionary<string, Action<string>>();

    /// <summary>
    /// The scripts whose methods the scenes' animation events and UnityEvents call; `call` reaches
    /// only the methods these declare and GameObject.SetActive, nothing that a purchase or a check guards.
    /// </summary>
    public static readonly HashSet<Type> EventTargets = new HashSet<Type>() { typeof(GameObject) };

    /// <summary>
    /// The first argument, if any, names the scene to start in; otherwise Scenes.First is loaded.
    /// Returns 0 once input ends or the game asks to quit.
    /// </summary>
    public static int Main(string[] args)
    {
        Scenes.RegisterAll();
        SceneManager.LoadScene(args.Length > 0 ? args[0] : Scenes.First);
        // Runs the scene for 0.1 before the first action is read, as "wait 0.1" would.
        Engine.Run(0.1f);
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are not echoed and do not run a frame.
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            Do(line);
        }
        return 0;
    }

    /// <summary>
    /// Runs one action, then one frame, except after wait and show.
    /// </summary>
    public static void Do(string line)
    {
        // Splits at the first space only, so the rest keeps its spaces: "type Name hello world"
        // types "hello world".
        string[] parts = line.Split(new[] { ' ' }, 2);
        string rest = parts.Length > 1 ? parts[1] : "";
        switch (parts[0])
        {
            case "click":
                if (!Engine.Click(rest)) Console.WriteLine("no active button " + rest);
                break;
            case "key":
                // Matches KeyCode names in any case; an unknown name throws.
                Engine.Key((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
                break;
            case "type":
                string[] field = rest.Split(new[] { ' ' }, 2);
                // GameObject.Find sees only active objects, so a hidden field is reported as
                // missing.
                GameObject go = GameObject.Find(field[0]);
                InputField input = go == null ? null : go.GetComponent<InputField>();
                if (input == null) Console.WriteLine("no active input field " + field[0]);
                else input.text = field.Length > 1 ? field[1] : "";
                break;
            case "wait":
                // Invariant culture, so "0.5" is half a second under any locale. It returns before
                // Engine.Frame because the wait runs its own frames.
                Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture));
                return;
            case "call":
                Engine.Catch(() => Console.WriteLine(Call(rest)));
                break;
            case "add":
                string[] names = rest.Split(' ');
                // Needs two words, the object's name first; with fewer, names[1] throws.
                SceneFile.Make(names[1], GameObject.Find(names[0]));
                break;
            case "show":
                // Returns before Engine.Frame, so looking never advances the game.
                Console.Write(Show());
                return;
            default:
                if (Actions.TryGetValue(parts[0], out Action<string> action)) action(rest);
                else Console.WriteLine("unknown action " + parts[0]);
                break;
        }
        // Unknown and failed actions still advance one frame.
        Engine.Frame();
    }

    /// <summary>
    /// Calls OBJECT's METHOD with its arguments, as an animation event or a UnityEvent does:
    /// numbers, true/false, text, a vector x,y,z or vectors joined by ';'. Gives what it returns.
    /// </summary>
    public static string Call(string rest)
    {
        // Arguments are split at single spaces, so a text argument cannot hold one.
        string[] a = rest.Split(' ');
        GameObject go = SceneFile.Named(a[0]);
        if (go == null) return "no object " + a[0];
        // Only exact types pass: a subclass of a listed script is not reached.
        foreach (object target in new object[] { go }.Concat(go.GetComponents<Component>()).Where(t => EventTargets.Contains(t.GetType())))
            foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                // Overloads are told apart only by argument count, and the first declared match is
                // used. On the GameObject itself only SetActive passes.
                if (m.Name != a[1] || m.GetParameters().Length != a.Length - 2 || target is GameObject && m.Name != "SetActive") continue;
                object[] args = m.GetParameters().Select((p, i) => Parse(a[i + 2], p.ParameterType)).ToArray();
                object result = m.Invoke(m.IsStatic ? null : target, args);
                // Arrays print as their items joined by spaces; void methods and null results
                // print "done".
                return result is Array list ? string.Join(" ", list.Cast<object>()) : result == null ? "done" : result.ToString();
            }
        return "no method " + a[1] + " on " + a[0];
    }

    static object Parse(string text, Type type)
    {
        // "1,2.5,0" gives (1, 2.5, 0); fewer than three numbers throws.
        if (type == typeof(Vector3)) { float[] f = text.Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray(); return new Vector3(f[0], f[1], f[2]); }
        // Vectors are joined by ';', as in "0,0,0;1,2,3".
        if (type == typeof(Vector3[])) return text.Split(';').Select(v => (Vector3)Parse(v, typeof(Vector3))).ToArray();
        return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    /// <summary>The active objects, a line each, with their texts, fills, sprites, materials, sizes, positions and scales.</summary>
    public static string Show()
    {
        StringBuilder sb = new StringBuilder("scene " + SceneManager.GetActiveScene().name + "\n");
        foreach (GameObject go in Engine.Objects.Where(o => o.transform.parent == null)) Show(go, 1, sb);
        return sb.ToString();
    }

    static void Show(GameObject go, int depth, StringBuilder sb)
    {
        // An inactive object hides its whole subtree from the listing.
        if (!go.activeSelf) return;
        sb.Append(new string(' ', depth * 2)).Append(go.name);
        Text text = go.GetComponent<Text>();
        if (text != null) sb.Append(" \"").Append(text.text).Append('"');
        InputField input = go.GetComponent<InputField>();
        if (input != null) sb.Append(" [").Append(input.text).Append(']');
        Image image = go.GetComponent<Image>();
        if (image != null && image.sprite != null) sb.Append(" sprite=").Append(image.sprite.name);
        // Listed only below 1, so a full image adds nothing; two decimals, as in 0.25.
        if (image != null && image.fillAmount < 1) sb.Append(" fill=").Append(image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
        RawImage raw = go.GetComponent<RawImage>();
        if (raw != null && raw.texture != null) sb.Append(" texture=").Append(raw.texture.ToString());
        Renderer renderer = go.GetComponent<Renderer>();
        if (renderer != null && renderer.materials.Length > 0) sb.Append(" [").Append(string.Join("; ", renderer.materials.Select(m => m.ToString()))).Append(']');
        if (go.transform is RectTransform rect && rect.sizeDelta != Vector2.zero) sb.Append(" size=").Append(rect.sizeDelta);
        if (go.transform.position != Vector3.zero) sb.Append(" at ").Append(go.transform.position);
        if (go.transform.localScale != Vector3.one) sb.Append(" scale=").Append(go.transform.localScale);
        sb.Append('\n');
        foreach (Transform child in go.transform) Show(child.gameObject, depth + 1, sb);
    }
}

using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    // Reads one command a line (see README), runs the game loop and prints the game's log.
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length > 0)
            {
                Host.PersistentDataPath = args[0];
            }
            StartScenes.Register();
            SceneManager.LoadScene("MainEntrance");
            Host.Step();
            string line;
            while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
            {
                string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (w.Length == 0 || w[0].StartsWith("#"))
                {
                    continue;
                }
                Console.WriteLine("> " + line.Trim());
                if (!Run(w))
                {
                    Console.WriteLine("unknown command: " + line);
                }
            }
        }

        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        static bool Run(string[] w)
        {
            switch (w[0])
            {
                case "key":     // key Escape [down|up]: without down/up, pressed for one frame
                    return Press(w, down => Host.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true), down));
                case "button":  // button Interact [down|up]
                    return Press(w, down => Host.SetButton(w[1], down));
                case "mouse":   // mouse 0 [down|up]
                    return Press(w, down => Host.SetMouseButton(int.Parse(w[1]), down));
                case "axis":    // axis Horizontal 1
                    Host.SetAxis(w[1], F(w[2]));
                    Host.Step();
                    return true;
                case "move":    // move x y: mouse position in screen pixels
                    Host.SetMousePosition(new Vector3(F(w[1]), F(w[2]), 0f));
                    Host.Step();
                    return true;
                case "click":   // click Name: a UI object by name
                    var go = UI(w);
                    if (go == null)
                    {
                        Console.WriteLine("no active UI object named " + string.Join(" ", w.Skip(1)));
                        return true;
                    }
                    Host.Click(go);
                    Host.Step();
                    return true;
                case "hover":   // hover Name: the pointer onto a UI object by name (enter events)
                    Host.PointerEnter(UI(w));
                    Host.Step();
                    return true;
                case "pad":     // pad [Name]: a gamepad plugged in (with a name) or unplugged (none)
                    Host.SetJoystickNames(w.Skip(1).ToArray());
                    Host.Step();
                    return true;
                case "clickat": // clickat x y: a screen point with the left mouse button
                    Host.SetMousePosition(new Vector3(F(w[1]), F(w[2]), 0f));
                    return Press(new[] { "mouse", "0" }, down => Host.SetMouseButton(0, down));
                case "wait":    // wait seconds
                    Host.Run(F(w[1]));
                    return true;
                case "screen":
                    Screen();
                    return true;
                case "quit":
                    Host.QuitRequested = true;
                    return true;
            }
            return false;
        }

        // The named UI object's part that takes pointer events (a raycast hits the graphic drawn over the named object).
        static GameObject UI(string[] w)
        {
            var go = Host.FindUI(string.Join(" ", w.Skip(1)));
            return go == null ? null : go.GetComponentsInChildren<MonoBehaviour>().FirstOrDefault(m => m is UnityEngine.EventSystems.IEventSystemHandler)?.gameObject ?? go;
        }

        static bool Press(string[] w, Action<bool> set)
        {
            if (w.Length > 2)
            {
                set(w[2] == "down");
                Host.Step();
                return true;
            }
            set(true);
            Host.Step();
            set(false);
            Host.Step();
            return true;
        }

        // The screen as text: the scene, the active texts and the names of the active UI objects.
        static void Screen()
        {
            Console.WriteLine("scene: " + SceneManager.GetActiveScene().name);
            foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.enabled && t.text.Length > 0))
            {
                Console.WriteLine("  text " + text.name + ": " + text.text.Replace("\n", " / "));
            }
            var names = UnityEngine.Object.FindObjectsOfType<RectTransform>().Select(r => r.name).Distinct();
            Console.WriteLine("  ui: " + string.Join(", ", names));
        }
    }
}

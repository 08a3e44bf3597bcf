// Starts the game as the engine would: loads Main_Menu and runs frames; the game waits there until StartButton is clicked.
// Each line of standard input is one step: "click NAME" clicks the active button or toggle of that name, else seconds,
// then input names with values held for that time, e.g. "2 Action=1 Vertical=0.5". With no input at all it clicks
// StartButton and runs idle. Once a second it prints the open menu and the bird's state.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    static readonly string[] s_buttons = { "Action", "Brake", "Interact", "Option", "Submit", "CenterCam", "MoveCamToLeft", "MoveCamToRight" };

    public static void Main()
    {
        Scenes.Register();
        SceneManager.LoadScene("Main_Menu");
        Application.RunFrame();
        bool read = false;
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            read = true;
            if (line.StartsWith("click "))
            {
                Click(line.Substring(6).Trim());
                continue;
            }
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || !float.TryParse(words[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
            {
                continue;
            }
            var inputs = words.Skip(1).Select(w => w.Split('=')).ToArray();
            foreach (string[] input in inputs)
            {
                float value = input.Length > 1 ? float.Parse(input[1], CultureInfo.InvariantCulture) : 1f;
                if (s_buttons.Contains(input[0]))
                {
                    Input.SetButton(input[0], value != 0);
                }
                else
                {
                    Input.SetAxis(input[0], value);
                }
            }
            Run(seconds);
            Input.ResetInput();
        }
        if (!read)
        {
            Click("StartButton");
            Run(3f);
        }
    }

    /// <summary>Clicks the active object of that name as the event system would, and prints whether it took.</summary>
    static void Click(string name)
    {
        Selectable selectable = GameObject.Find(name)?.GetComponent<Selectable>();
        if (selectable != null && selectable.Click())
        {
            Console.WriteLine("clicked " + name + (selectable is Toggle toggle ? (toggle.isOn ? " (on)" : " (off)") : ""));
        }
        else
        {
            Console.WriteLine(name + " could not be clicked");
        }
    }

    static void Run(float seconds)
    {
        int frames = Mathf.CeilToInt(seconds * Application.targetFrameRate);
        for (int i = 0; i < frames; i++)
        {
            Application.RunFrame();
            if (Time.frameCount % Application.targetFrameRate == 0)
            {
                Bird bird = GameManager.Instance != null ? GameManager.Instance.Player : null;
                UIMenu open = UnityEngine.Object.FindObjectsOfType<UIMenu>().FirstOrDefault(m => m.IsOpen);
                Mission mission = MissionSystem.Instance != null ? MissionSystem.Instance.CurrentMission : null;
                string state = bird == null ? "" : string.Format(CultureInfo.InvariantCulture, " bird at {0} speed {1:F2} {2} stomach {3:F1}/{4} money {5} carrying {6} mission {7}",
                    bird.Position, bird.Speed, bird.IsOnGround ? "on ground" : "in the air", bird.FoodEaten, bird.StomachCapacity, bird.CurrentMoney,
                    bird.CarriedObject != null ? bird.CarriedObject.name : "nothing", mission != null ? mission.Name + " " + mission.CurrentStatus : "none");
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "t={0:F1}s menu {1}{2}", Time.time, open != null ? open.name : bird == null ? "Main_Menu" : "none", state));
            }
        }
    }
}

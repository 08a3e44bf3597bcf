// Starts the game as the engine would: loads Main_Menu, presses its start button (LoadingManager.LoadLevel), then runs
// frames. Each line of standard input is one step: seconds, then input names with values held for that time,
// e.g. "2 Action=1 Vertical=0.5". Once a second it prints the bird's state.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    static readonly string[] s_buttons = { "Action", "Brake", "Interact", "Option", "CenterCam", "MoveCamToLeft", "MoveCamToRight" };

    public static void Main()
    {
        Scenes.Register();
        SceneManager.LoadScene("Main_Menu");
        Application.RunFrame();
        LoadingManager.Instance.LoadLevel(Scenes.Level);
        Run(1f);
        bool stepped = false;
        string line;
        while ((line = Console.ReadLine()) != null)
        {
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
            stepped = true;
        }
        if (!stepped)
        {
            Run(3f);
        }
    }

    static void Run(float seconds)
    {
        int frames = Mathf.CeilToInt(seconds * Application.targetFrameRate);
        for (int i = 0; i < frames; i++)
        {
            Application.RunFrame();
            Bird bird = GameManager.Instance != null ? GameManager.Instance.Player : null;
            if (Time.frameCount % Application.targetFrameRate == 0 && bird != null)
            {
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "t={0:F1}s bird at {1} speed {2:F2} {3} stomach {4:F1}/{5} money {6}",
                    Time.time, bird.Position, bird.Speed, bird.IsOnGround ? "on ground" : "in the air", bird.FoodEaten, bird.StomachCapacity, bird.CurrentMoney));
            }
        }
    }
}

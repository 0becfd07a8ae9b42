// The start: a console host that does the engine's part. It builds the scenes and prefabs (Scenes.cs),
// runs the frames at 50 a second, takes a step of input a line from stdin and prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
    static long frames;

    public static void Main()
    {
        Scenes.Register();
        SceneManager.LoadScene("Launcher");
        Run(Console.In);
    }

    public static void Run(TextReader input)
    {
        Application.quitRequested = false;
        frames = clock.ElapsedMilliseconds / 20;
        Frame();
        for (string line; !Application.quitRequested && (line = input.ReadLine()) != null;)
        {
            try { Step(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)); }
            catch (Exception e) { Debug.LogError(line + ": " + e.Message); }
        }
    }

    static void Frame(List<KeyCode> keys = null, float mouseX = 0, float mouseY = 0)
    {
        Input.Set(keys ?? new List<KeyCode>(), mouseX, mouseY);
        Engine.Frame();
        var ahead = ++frames * 20 - clock.ElapsedMilliseconds;
        if (ahead > 0) Thread.Sleep((int)ahead);
    }

    static int Frames(string seconds) => (int)Math.Round(float.Parse(seconds, CultureInfo.InvariantCulture) * 50);

    static GameObject Find(string name) => GameObject.FindAll(name).LastOrDefault() ?? throw new ArgumentException("no active object " + name);

    static void Step(string[] words)
    {
        if (words.Length == 0) return;
        switch (words[0])
        {
            case "wait":
                for (int i = Frames(words[1]); i > 0 && !Application.quitRequested; i--) Frame();
                return;
            case "click":
                Find(words[1]).GetComponent<Button>().onClick.Invoke();
                Frame();
                return;
            case "set":
                SetValue(Find(words[1]), string.Join(" ", words.Skip(2)));
                Frame();
                return;
            case "aim":
                Aim(Find(words[1]).transform);
                return;
        }
        var count = 1;
        if (words.Length > 2 && words[^2] == "for")
        {
            count = Frames(words[^1]);
            words = words[..^2];
        }
        float mouseX = 0, mouseY = 0;
        var keys = new List<KeyCode>();
        foreach (var word in words)
        {
            if (word.StartsWith("MouseX=")) mouseX = float.Parse(word[7..], CultureInfo.InvariantCulture);
            else if (word.StartsWith("MouseY=")) mouseY = float.Parse(word[7..], CultureInfo.InvariantCulture);
            else keys.Add(Enum.Parse<KeyCode>(word));
        }
        for (int i = 0; i < count && !Application.quitRequested; i++) Frame(keys, mouseX, mouseY);
        Frame();
    }

    static void SetValue(GameObject control, string value)
    {
        if (control.GetComponent<Slider>() is Slider slider) slider.value = float.Parse(value, CultureInfo.InvariantCulture);
        else if (control.GetComponent<Toggle>() is Toggle toggle) toggle.isOn = bool.Parse(value);
        else if (control.GetComponent<TMP_Dropdown>() is TMP_Dropdown dropdown) dropdown.value = int.Parse(value);
        else control.GetComponent<TMP_InputField>().text = value;
    }

    /// <summary>Turns the local player's view onto the target through the mouse axes, for one frame.</summary>
    static void Aim(Transform target)
    {
        var player = GameObject.FindGameObjectsWithTag("FindPlayer").Select(p => p.GetComponent<PlayerMovement>()).First(p => p.photonView.IsMine);
        var sensitivity = (float)typeof(PlayerMovement).GetField("mouseSens", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(player);
        Vector3 now = player.playerCamera.forward, wanted = (target.position - player.playerCamera.position).normalized;
        var yaw = (MathF.Atan2(wanted.x, wanted.z) - MathF.Atan2(now.x, now.z)) * Mathf.Rad2Deg;
        yaw = ((yaw % 360) + 540) % 360 - 180;
        var pitch = (MathF.Asin(wanted.y) - MathF.Asin(now.y)) * Mathf.Rad2Deg;
        Frame(null, yaw / sensitivity, pitch / sensitivity);
    }
}

// The start program: builds the scene and runs it with keys typed on standard input.
// Each line is "KEYS FRAMES": the keys held (Unity KeyCode names joined with '+', or '-' for none) for that many
// frames of 0.02 s. After each line it prints a status line. It ends at the end of input or on Application.Quit.
using System;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        GameScene.Build();
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            var parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0].StartsWith("#")) continue;
            int frames;
            if (parts.Length != 2 || !int.TryParse(parts[1], out frames))
            {
                Console.WriteLine("expected: KEYS FRAMES, e.g. D+Space 10");
                continue;
            }
            KeyCode[] keys;
            try
            {
                keys = parts[0] == "-" ? new KeyCode[0] : parts[0].Split('+').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k, true)).ToArray();
            }
            catch (ArgumentException)
            {
                Console.WriteLine("unknown key in: " + parts[0]);
                continue;
            }
            Engine.SetKeys(keys);
            Engine.Run(frames);
            Console.WriteLine(GameScene.Status());
        }
    }
}

using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

// The start: does Unity's part for the Main scene. Usage: dotnet run --project example -- [seconds]
public static class Program
{
    public static int Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 10f;
        MainScene.Register();
        SceneManager.LoadScene("Main");
        StubRuntime.Run(seconds);
        Application.Quit();
        Console.WriteLine("Ran " + seconds + " s; save folder: " + Application.persistentDataPath);
        return 0;
    }
}

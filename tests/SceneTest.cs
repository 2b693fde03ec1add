using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Builds the Main scene through the example's builder in its own folders and drives it as a player would.
public abstract class SceneTest : IDisposable
{
    protected const float Step = 1f / 30f;
    protected readonly string Folder = Path.Combine(Path.GetTempPath(), "aquarium-test-" + Guid.NewGuid().ToString("N"));

    protected SceneTest()
    {
        StubRuntime.Reset();
        // Fish start at random places: the same ones every run.
        UnityEngine.Random.InitState(8);
        Application.StubSetPaths(Path.Combine(Folder, "persistent"));
        MainScene.Register();
    }

    public void Dispose()
    {
        StubRuntime.Reset();
        if (Directory.Exists(Folder))
        {
            Directory.Delete(Folder, true);
        }
    }

    protected static void Run(float seconds) => StubRuntime.Run(seconds, Step);

    protected static void Start() => SceneManager.LoadScene("Main");

    // Starts the game and skips the logo with a key, then waits for Food mode.
    protected static void StartToFood()
    {
        Start();
        Run(2.1f);
        Press(KeyCode.Space);
        Run(4.2f);
    }

    protected static void Press(KeyCode key)
    {
        Input.StubSetKey(key, true);
        StubRuntime.Step(Step);
        Input.StubSetKey(key, false);
        StubRuntime.Step(Step);
    }

    protected static void Click(Vector3 screen, int button = 0)
    {
        Input.StubSetMousePosition(screen);
        Input.StubSetMouseButton(button, true);
        StubRuntime.Step(Step);
        Input.StubSetMouseButton(button, false);
        StubRuntime.Step(Step);
    }

    protected static Vector3 ScreenOf(Vector3 world) => Camera.main.WorldToScreenPoint(world);

    protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>(true);

    protected static void NoErrors() => Assert.Empty(StubRuntime.Errors);
}

// Boots the game the way the host does, in this process: a data folder of the test's own, then the
// first scene and frames driven by host commands. Each test runs its body through Isolated.Run, which
// loads the game, the stand-ins and the host afresh, so every test starts from fresh static state.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Game : IDisposable
{
    public readonly Session session;
    public readonly string dataPath;
    readonly StringWriter m_log = new StringWriter();
    readonly TextWriter m_console = System.Console.Out;

    Game(string scene, string dataPath)
    {
        this.dataPath = dataPath;
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
        Environment.SetEnvironmentVariable("UNITY_RANDOM_SEED", "1");
        System.Console.SetOut(m_log);
        session = new Session(scene, m_log);
    }

    /// <summary>A new empty data folder.</summary>
    public static string NewDataPath()
    {
        string dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dataPath);
        return dataPath;
    }

    /// <summary>A new game on an empty data folder, or on the given one (a restart over its saves, in
    /// a test body of its own).</summary>
    public static Game Start(string dataPath = null, string scene = "Splash")
    {
        return new Game(scene, dataPath ?? NewDataPath());
    }

    /// <summary>Starts and waits until the main menu is shown.</summary>
    public static Game ToMainMenu(string dataPath = null)
    {
        Game game = Start(dataPath);
        game.Do("wait 8");
        return game;
    }

    public string log { get { return m_log.ToString(); } }

    /// <summary>Runs host commands, one a line.</summary>
    public Game Do(string commands)
    {
        foreach (string line in commands.Split('\n'))
            session.Command(line);
        return this;
    }

    public string Screen() { return session.Screen(); }

    public void Dispose()
    {
        if (!Engine.quitRequested)
            Engine.Quit();
        System.Console.SetOut(m_console);
    }
}

/// <summary>Runs a test body in its own load context: the game, the stand-ins, the host and this test
/// assembly are loaded anew for it, and unloaded after.</summary>
public static class Isolated
{
    public static void Run(Action body) { Invoke(body, new object[0]); }

    public static void Run<T>(Action<T> body, T argument) { Invoke(body, new object[] { argument }); }

    static void Invoke(Delegate body, object[] arguments)
    {
        Context context = new Context();
        try
        {
            Assembly tests = context.LoadFromAssemblyPath(typeof(Isolated).Assembly.Location);
            MethodBase method = tests.ManifestModule.ResolveMethod(body.Method.MetadataToken);
            object target = method.IsStatic ? null : Activator.CreateInstance(method.DeclaringType, true);
            method.Invoke(target, arguments);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
        finally
        {
            context.Unload();
        }
    }

    sealed class Context : AssemblyLoadContext
    {
        static readonly string[] s_fresh = { "Game", "Stubs", "Host", "Tests" };

        public Context() : base(true) { }

        protected override Assembly Load(AssemblyName name)
        {
            if (Array.IndexOf(s_fresh, name.Name) < 0)
                return null;
            return LoadFromAssemblyPath(Path.Combine(Path.GetDirectoryName(typeof(Isolated).Assembly.Location), name.Name + ".dll"));
        }
    }
}

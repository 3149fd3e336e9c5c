// Boots the game the way the host does, in this process: fresh static state in the game and the
// stand-ins, a data folder of the test's own, then the first scene and frames driven by host commands.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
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
        ResetStatics(typeof(Engine).Assembly);
        ResetStatics(Assembly.Load("Game"));
        System.Console.SetOut(m_log);
        session = new Session(scene, m_log);
    }

    /// <summary>A new game on an empty data folder (or on the given one, to restart over its saves).</summary>
    public static Game Start(string dataPath = null, string scene = "Splash")
    {
        if (dataPath == null)
        {
            dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataPath);
        }
        return new Game(scene, dataPath);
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

    /// <summary>Every static field back to its first value: zeroed, then the static constructors run again.</summary>
    static void ResetStatics(Assembly assembly)
    {
        const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        foreach (Type type in assembly.GetTypes())
        {
            if (type.IsGenericTypeDefinition || type.IsDefined(typeof(CompilerGeneratedAttribute), false))
                continue;
            foreach (FieldInfo field in type.GetFields(flags))
                if (!field.IsLiteral && !field.IsInitOnly)
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
        }
        foreach (Type type in assembly.GetTypes())
            if (!type.IsGenericTypeDefinition && !type.IsDefined(typeof(CompilerGeneratedAttribute), false) && type.TypeInitializer != null)
                type.TypeInitializer.Invoke(null, null);
    }
}

using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in holds one world at a time: tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on an empty engine with its own save folder.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string DataPath;

	protected GameTest()
	{
		DataPath = Path.Combine(Path.GetTempPath(), "magi-tests", Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("MAGI_DATA_PATH", DataPath);
		Host.Reset();
		LevelRig.Reset();
	}

	public void Dispose()
	{
		Host.Reset();
		try { Directory.Delete(DataPath, true); } catch (IOException) { }
	}

	/// <summary>Registers a scene built by <paramref name="build"/> and loads it as the first scene.</summary>
	protected static void LoadScene(string name, Action build)
	{
		Host.RegisterScene(name, build);
		Host.LoadFirstScene(name);
	}

	protected static void Frames(int count) { Host.RunFrames(count); }

	protected static string Active { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }
}

using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on an empty engine with its own persistent data folder; the log is kept.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	protected readonly List<string> Log = new List<string>();

	protected GameTest()
	{
		EngineLoop.Reset();
		Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", DataPath);
		Application.logMessageReceived += OnLog;
	}

	void OnLog(string message, string stackTrace, LogType type)
	{
		Log.Add(type + ": " + message);
	}

	public void Dispose()
	{
		EngineLoop.Reset();
		Application.logMessageReceived -= OnLog;
		if (Directory.Exists(DataPath))
			Directory.Delete(DataPath, true);
	}
}

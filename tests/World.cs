using System;
using System.IO;
using StatsServerStandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a clean world (the engine stand-in is one static world), a save folder of its own and
/// the stats server stand-in, then a level built as host/ builds it.
/// </summary>
public abstract class World : IDisposable
{
	static readonly StatsServer s_server = new StatsServer();
	protected static readonly string ServerUrl = s_server.Start(0);
	protected static StatsServer Server { get { return s_server; } }
	protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

	protected World()
	{
		Host.LogOut = null;
		Directory.CreateDirectory(DataPath);
	}

	/// <summary>Starts a clean world at a level, as the game reaches it from the main menu.</summary>
	protected void Start(string level)
	{
		Levels.StartAt(level, DataPath, ServerUrl);
		Host.Step();
	}

	/// <summary>Holds a button for a frame and releases it.</summary>
	protected static void Press(string button)
	{
		Host.SetButton(button, true);
		Host.Step();
		Host.SetButton(button, false);
		Host.Step();
	}

	public void Dispose()
	{
		Host.Reset();
		Directory.Delete(DataPath, true);
	}
}

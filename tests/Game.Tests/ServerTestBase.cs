using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NorneRel;
using StubServer;
using UnityEngine;
using Xunit;

// A fresh world with its own data folder and the server stand-in on a free port (so that test runs
// side by side don't meet).
public abstract class ServerTestBase : IDisposable
{
	protected string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
	protected GameServer server;

	protected ServerTestBase(bool debugBuild)
	{
		Engine.Reset(dataPath, debugBuild);
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		ServicesConfig.inst.Port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		server = new GameServer(ServicesConfig.inst.Port);
		server.Start();
	}

	public virtual void Dispose()
	{
		server.Stop();
		Directory.Delete(dataPath, true);
	}

	// BackendHandler times requests out by frame time, so frames must not outrun the network.
	protected static void RunUntil(Func<bool> done)
	{
		Assert.True(Engine.StepUntil(() => { Thread.Sleep(2); return done(); }, 5000));
	}
}

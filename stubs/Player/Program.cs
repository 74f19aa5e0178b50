// Stand-in for the Unity player: starts the server stand-in, loads the first scene, steps frames and takes typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NorneRel;
using StubServer;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		const int FramesPerSecond = 60;
		const int DragFrames = 10;

		public static int Frame;
		static bool quit;

		public static int Main(string[] args)
		{
			string dataDir = Path.Combine(Directory.GetCurrentDirectory(), "PlayerData");
			bool debug = false;
			string script = null;
			string serverDir = null;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--data" && i + 1 < args.Length)
					dataDir = Path.GetFullPath(args[++i]);
				else if (args[i] == "--debug")
					debug = true;
				else if (args[i] == "--script" && i + 1 < args.Length)
					script = args[++i];
				else if (args[i] == "--user" && i + 1 < args.Length)
				{
					FB.LocalUserId = FB.LocalUserName = args[++i];
					FB.LocalUserProfile["first_name"] = FB.LocalUserName;
				}
				else if (args[i] == "--server" && i + 1 < args.Length)
					serverDir = Path.GetFullPath(args[++i]);
				else
				{
					Console.Error.WriteLine("usage: Player [--data DIR] [--debug] [--script FILE] [--user NAME] [--server DIR]");
					return 2;
				}
			}
			if (script != null && !File.Exists(script))
			{
				Console.Error.WriteLine("[Player] no script " + script);
				return 2;
			}

			Engine.Reset(dataDir, debug);
			GameServer server = StartServer(serverDir);
			Scenes.Register();
			Console.WriteLine("[Player] data " + dataDir + (debug ? ", debug build" : ", release build") + "; first scene " + Scenes.First);
			Engine.LoadFirstScene(Scenes.First);

			TextReader input = script == null ? Console.In : new StreamReader(script);
			bool echo = script != null || Console.IsInputRedirected;
			try
			{
				string line;
				while (!quit && (line = input.ReadLine()) != null)
				{
					line = line.Trim();
					if (line.Length == 0 || line.StartsWith("#"))
						continue;
					if (echo)
						Console.WriteLine("> " + line);
					try
					{
						Run(line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries), line);
					}
					catch (Exception e)
					{
						Console.WriteLine("[Player] error in '" + line + "': " + e.Message);
					}
				}
			}
			finally
			{
				// end of input is a quit
				Engine.Quit();
				server.Stop();
				if (script != null)
					input.Dispose();
			}
			return 0;
		}

		// The port from ServicesConfig; if another program holds it, the servers move to a free one.
		// With a folder, their users, friends and requests are kept there for the next run.
		static GameServer StartServer(string folder)
		{
			ServicesConfig config = ServicesConfig.inst;
			GameServer server = new GameServer(config.Port, folder);
			try
			{
				server.Start();
			}
			catch (Exception e)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				Console.WriteLine("[Player] port " + config.Port + " is not free (" + e.Message + "): the servers move to " + port);
				config.Port = port;
				server = new GameServer(port, folder);
				server.Start();
			}
			FB.GraphUrl = "http://127.0.0.1:" + config.Port + "/graph/";
			Console.WriteLine("[Player] server stand-in on 127.0.0.1:" + config.Port + (folder == null ? "" : ", kept in " + folder) + "; signed-in user " + FB.LocalUserId);
			return server;
		}

		static void Run(string[] words, string line)
		{
			string command = words[0].ToLowerInvariant();
			int count = words.Length - 1;
			// a path may hold spaces ("Main Camera")
			string rest = line.Substring(words[0].Length).Trim();
			float x, y;
			if (command == "wait" && count == 1)
				Frames((int)Math.Round(Number(words[1]) * FramesPerSecond));
			else if (command == "frames" && count == 1)
				Frames((int)Number(words[1]));
			else if (command == "tap" && count == 2 && IsNumber(words[1], out x) && IsNumber(words[2], out y))
				Tap(new Vector2(x, y));
			else if (command == "tap" && count >= 1)
				TapObject(rest);
			else if (command == "drag" && count >= 4)
			{
				// an odd count ends with the frames a leg
				List<Vector2> points = new List<Vector2>();
				for (int i = 1; i < count; i += 2)
					points.Add(new Vector2(Number(words[i]), Number(words[i + 1])));
				Drag(points[0], points[1], count % 2 == 1 ? (int)Number(words[count]) : DragFrames, points.GetRange(2, points.Count - 2).ToArray());
			}
			else if (command == "key" && count == 1)
				Key(words[1]);
			else if (command == "pause" && count == 0)
				Engine.Pause(true);
			else if (command == "resume" && count == 0)
				Engine.Pause(false);
			else if (command == "quit" && count == 0)
				quit = true;
			else if (command == "tree")
				Tree.Print(count == 0 ? null : rest);
			else
				Console.WriteLine("[Player] unknown command: " + string.Join(" ", words) + " (wait S, frames N, tap X Y, tap PATH, drag X1 Y1 X2 Y2 [X3 Y3 ...] [FRAMES], key NAME, pause, resume, tree [PATH], quit)");
		}

		static float Number(string word)
		{
			return float.Parse(word, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		static bool IsNumber(string word, out float value)
		{
			return float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
		}

		// The framework times its requests out by frame time: a short real sleep a frame lets the
		// server stand-in answer within it (Engine.Step itself waits for WWW requests).
		static void Frames(int frames)
		{
			for (int i = 0; i < frames; i++)
			{
				Engine.Step();
				Frame++;
				Thread.Sleep(2);
			}
		}

		public static void SetTouch(Vector2 position, TouchPhase phase)
		{
			Touch touch = new Touch();
			touch.fingerId = 0;
			touch.position = position;
			touch.phase = phase;
			Input.SetTouches(new Touch[] { touch });
		}

		static void Tap(Vector2 position)
		{
			// A real device's touch lasts as long as the finger stays down and can span many
			// frames. Here a tap is exactly one frame in the Began phase and one in the Ended
			// phase, with no Stationary frames in between.
			SetTouch(position, TouchPhase.Began);
			Frames(1);
			SetTouch(position, TouchPhase.Ended);
			Frames(1);
		}

		static void TapObject(string path)
		{
			GameObject target = Tree.Find(path);
			Camera camera = Camera.main;
			if (target == null)
				Console.WriteLine("[Player] no active object at " + path);
			else if (camera == null)
				Console.WriteLine("[Player] no main camera to find " + path + " on screen");
			else
			{
				Vector3 point = camera.WorldToScreenPoint(target.transform.position);
				Console.WriteLine("[Player] tap " + path + " at " + point.x.ToString("F0", CultureInfo.InvariantCulture) + " " + point.y.ToString("F0", CultureInfo.InvariantCulture));
				Tap(new Vector2(point.x, point.y));
			}
		}

		// pressed at from, carried to to and on through any further points, frames a leg; released at the last
		public static void Drag(Vector2 from, Vector2 to, int frames, params Vector2[] further)
		{
			List<Vector2> points = new List<Vector2>(further);
			points.Insert(0, to);
			SetTouch(from, TouchPhase.Began);
			Frames(1);
			foreach (Vector2 point in points)
			{
				for (int i = 1; i <= frames; i++)
				{
					float t = (float)i / frames;
					SetTouch(new Vector2(from.x + (point.x - from.x) * t, from.y + (point.y - from.y) * t), TouchPhase.Moved);
					Frames(1);
				}
				from = point;
			}
			SetTouch(from, TouchPhase.Ended);
			Frames(1);
		}

		static void Key(string name)
		{
			KeyCode key;
			int number;
			if (int.TryParse(name, out number) || !Enum.TryParse<KeyCode>(name, true, out key))
			{
				Console.WriteLine("[Player] unknown key: " + name + " (" + string.Join(", ", Enum.GetNames(typeof(KeyCode))) + ")");
				return;
			}
			Input.PressKey(key);
			Frames(1);
		}
	}
}

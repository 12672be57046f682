// The start: plays the engine's part. Registers the scene builders, loads "Main Menu", runs
// 60 frames a second and turns the commands read from standard input into a player's presses.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program {
	public static int Main(string[] args) {
		string data = "data", server = "http://127.0.0.1:8085/";
		// Arguments come in pairs: a last flag without a value is ignored, and an unknown flag
		// skips the word after it.
		for (int i = 0; i + 1 < args.Length; i += 2) {
			if (args[i] == "--data") data = args[i + 1];
			else if (args[i] == "--server") server = args[i + 1];
		}
		System.IO.Directory.CreateDirectory(data);
		Application.persistentDataPath = System.IO.Path.GetFullPath(data);
		Settings.host = server;
		Scenes.Register();
		Engine.LoadScene("Main Menu");
		Engine.Frame();

		var lines = new BlockingCollection<string>();
		// Standard input is read on a background thread so frames never wait for it; once input
		// has ended and the queue is empty, the loop stops between commands.
		new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
		var clock = Stopwatch.StartNew();
		long frame = 0;
		IEnumerator<bool> command = null;
		while (true) {
			if (command == null) {
				if (lines.TryTake(out string line)) command = Commands.Run(line).GetEnumerator();
				else if (lines.IsCompleted) break;
			}
			try {
				// A command advances one step per frame, so each yield costs one frame; a throw
				// prints the innermost message and drops the command.
				if (command != null && !command.MoveNext()) command = null;
			} catch (Exception e) {
				Console.WriteLine("error: " + (e.InnerException ?? e).Message);
				command = null;
			}
			Engine.Frame();
			Console.Out.Flush();
			frame++;
			// Frame n is due at n*1000/60 ms: after frame 60 with 950 ms gone it sleeps 50 ms, and
			// when behind it runs frames back to back.
			int ahead = (int)(frame * 1000 / 60 - clock.ElapsedMilliseconds);
			if (ahead > 0) Thread.Sleep(ahead);
		}
		return 0;
	}
}

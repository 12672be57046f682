using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test: a fresh data folder, the game's static state as at start, Settings.host on
/// loopback (the in-process server when started), scenes built by the host's builders.</summary>
public abstract class GameTest : IDisposable {
	protected readonly string Data = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
	protected LevelServer.Server Server;

	protected GameTest() {
		Directory.CreateDirectory(Data);
		Application.persistentDataPath = Data;
		Engine.Reset();
		foreach (Type t in typeof(Settings).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters).Append(typeof(Analytics.MonoSingleton<Flurry>))) {
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly)) {
				f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			}
			if (t.TypeInitializer == null) continue;
			var init = new System.Reflection.Emit.DynamicMethod("init", null, Type.EmptyTypes, t.Module, true);
			var il = init.GetILGenerator();
			il.Emit(System.Reflection.Emit.OpCodes.Call, t.TypeInitializer);
			il.Emit(System.Reflection.Emit.OpCodes.Ret);
			init.Invoke(null, null);
		}
		Settings.host = "http://127.0.0.1:9/";
		Scenes.Register();
	}

	protected void StartServer(int latestVersion = 14, string notice = null) {
		Server = new LevelServer.Server(LevelServer.Server.FreePort(), latestVersion, notice);
		Server.Start();
		Settings.host = Server.BaseUrl;
	}

	protected void Load(string scene) {
		Engine.LoadScene(scene);
		Engine.Frame();
	}

	protected static object Press(string target, params string[] args) {
		object result = Commands.Press(target, args);
		Engine.Frame();
		return result;
	}

	// Host command lines, each with its frames and the one after it, as the start program runs them.
	protected static void Do(params string[] lines) {
		foreach (string line in lines) {
			foreach (bool _ in Commands.Run(line)) Engine.Frame();
			Engine.Frame();
		}
	}

	protected static object Show(string path) => Commands.Resolve(path);

	// A device whose locale writes one and a half as 1,5 and groups thousands with dots.
	protected static void CommaDecimals() {
		var culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		culture.NumberFormat.NumberDecimalSeparator = ",";
		culture.NumberFormat.NumberGroupSeparator = ".";
		CultureInfo.CurrentCulture = culture;
	}

	protected static void Run(float seconds) => Engine.Run(seconds);

	public void Dispose() {
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Engine.Reset();
		Server?.Dispose();
		try { Directory.Delete(Data, true); } catch (IOException) { }
	}
}

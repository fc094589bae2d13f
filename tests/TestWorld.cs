using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using UnityEngine;
using Valbezo.Game;

namespace Valbezo.Tests
{
	/// <summary>What several tests build alike outside a level: objects and prefabs, data assets, a local server.</summary>
	public static class TestWorld
	{
		static GameObject s_Prefabs;

		/// <summary>A prefab: an object under an inactive holder outside the scene (a copy wakes up), with those components.</summary>
		public static GameObject Prefab(string name, params Type[] components)
		{
			if (s_Prefabs == null)
			{
				s_Prefabs = new GameObject("(prefabs)");
				s_Prefabs.SetActive(false);
			}
			return Child(s_Prefabs, name, components);
		}

		/// <summary>A child object of that name, with those components.</summary>
		public static GameObject Child(GameObject parent, string name, params Type[] components)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			foreach (Type type in components)
			{
				go.AddComponent(type);
			}
			return go;
		}

		/// <summary>What the engine's logger writes to the standard output (and the error output with <paramref name="errorsToo"/>) while the action runs.</summary>
		public static string Captured(Action action, bool errorsToo)
		{
			TextWriter output = Console.Out;
			TextWriter error = Console.Error;
			StringWriter writer = new StringWriter();
			Console.SetOut(writer);
			if (errorsToo)
			{
				Console.SetError(writer);
			}
			try
			{
				action();
			}
			finally
			{
				Console.SetOut(output);
				Console.SetError(error);
			}
			return writer.ToString();
		}

		/// <summary>A generator asset: its serialized stat names and Guids, loaded as the engine does on enable.</summary>
		public static T Gen<T>(params string[] namesAndGuids) where T : StatItemGen, new()
		{
			T gen = new T();
			for (int i = 0; i < namesAndGuids.Length; i += 2)
			{
				gen.Names.Add(namesAndGuids[i]);
				gen.Guids.Add(namesAndGuids[i + 1]);
			}
			gen.LoadAllStats();
			return gen;
		}

		/// <summary>A card asset: a power card generator with fixed stats, that damage and strength 1.</summary>
		public static PowerCardGen CardGen(int damage)
		{
			PowerCardGen gen = new PowerCardGen();
			gen.CreateAllStats();
			((FixedStat<int>)gen.GetStat("damage")).Value = damage;
			((FixedStat<int>)gen.GetStat("strength")).Value = 1;
			return gen;
		}

		/// <summary>A web server on this machine: answers each request with the next status (the last one repeats) and that body, and records the paths asked for.</summary>
		public sealed class LocalServer : IDisposable
		{
			readonly HttpListener _listener = new HttpListener();
			readonly HttpStatusCode[] _answers;
			readonly byte[] _body;
			public readonly List<string> Requests = new List<string>();
			public readonly string BaseUrl;

			public LocalServer(byte[] body, params HttpStatusCode[] answers)
			{
				_body = body;
				_answers = answers;
				int port = FreePort();
				BaseUrl = "http://127.0.0.1:" + port + "/";
				_listener.Prefixes.Add(BaseUrl);
				_listener.Start();
				new Thread(Serve) { IsBackground = true }.Start();
			}

			static int FreePort()
			{
				System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				return port;
			}

			void Serve()
			{
				try
				{
					while (_listener.IsListening)
					{
						HttpListenerContext context = _listener.GetContext();
						int index;
						lock (Requests)
						{
							Requests.Add(context.Request.RawUrl);
							index = Math.Min(Requests.Count, _answers.Length) - 1;
						}
						context.Response.StatusCode = (int)_answers[index];
						context.Response.OutputStream.Write(_body, 0, _body.Length);
						context.Response.Close();
					}
				}
				catch (HttpListenerException)
				{
				}
				catch (ObjectDisposedException)
				{
				}
			}

			/// <summary>No more requests are answered.</summary>
			public void Stop()
			{
				_listener.Stop();
			}

			public void Dispose()
			{
				_listener.Close();
			}
		}
	}
}

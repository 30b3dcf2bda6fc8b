// Stand-in for the game's server: a plain HTTP server on 127.0.0.1 that answers the routes the
// client calls (ServerPath) with JSON of the shapes the client parses (InitData, PlayerJSONProfile,
// BalconomyData, MapData, ErrorDataJSON …), keeping one profile per user in memory and applying to
// it what the client posts. The economy data is balconomy.json beside the program; the new
// player's profile, the opponents and the room ids are serverData.json.
// Usage: GameServer <port>   (or GameServer --port <port>)
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port;
			if (args.Length == 0 || !int.TryParse(args[args.Length - 1], out port) || port <= 0 || port > 65535)
			{
				Console.Error.WriteLine("usage: GameServer <port>");
				return 2;
			}

			Start(port);
			Console.WriteLine("Game server stand-in listening on http://127.0.0.1:" + port + "/");
			System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
			return 0;
		}

		/// <summary>
		/// Starts serving on 127.0.0.1:port on a background thread and returns the game it serves
		/// (the tests start it in their own process and read what reached it).
		/// </summary>
		public static Game Start(int port)
		{
			string dir = AppContext.BaseDirectory;
			Game game = new Game(
				JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "balconomy.json"))).AsObject(),
				JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "serverData.json"))).AsObject());

			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			game.Listener = listener;

			// One request at a time: the client sends its requests one after another anyway.
			// While the server is down (Game.Down) the listener is stopped and the loop waits.
			System.Threading.Thread thread = new System.Threading.Thread(() =>
			{
				while (true)
				{
					try
					{
						Serve(game, listener.GetContext());
					}
					catch (Exception e)
					{
						// A connection dropped while answering (or the listener stopped under it)
						// ends that request only.
						if (listener.IsListening)
							Console.Error.WriteLine("GameServer: " + e.Message);
						else
							System.Threading.Thread.Sleep(10);
					}
				}
			});
			thread.IsBackground = true;
			thread.Start();
			return game;
		}

		private static void Serve(Game game, HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			string path = request.Url.AbsolutePath;
			Reply reply;
			try
			{
				string body;
				using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
				{
					body = reader.ReadToEnd();
				}
				reply = game.Handle(request.HttpMethod, path, request.QueryString, request.Headers["Authorization"], body);
			}
			catch (JsonException e)
			{
				reply = Reply.Error(400, "JSON_PARSING_EXCEPTION", e.Message, path);
			}
			catch (Exception e) when (e is InvalidOperationException || e is NullReferenceException || e is FormatException || e is ArgumentException)
			{
				reply = Reply.Error(400, "BAD_INPUT_PARAMS", e.Message, path);
			}

			Console.WriteLine(request.HttpMethod + " " + request.Url.PathAndQuery + " -> " + reply.Status);

			byte[] bytes = Encoding.UTF8.GetBytes(reply.Body);
			context.Response.StatusCode = reply.Status;
			context.Response.ContentType = "application/json";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}

	/// <summary>
	/// A status and a JSON body; errors use the client's envelope (ErrorDataJSON).
	/// </summary>
	public class Reply
	{
		public int Status;
		public string Body;

		public static Reply Json(JsonNode body)
		{
			return new Reply { Status = 200, Body = body.ToJsonString() };
		}

		public static Reply Ok()
		{
			return Json(new JsonObject { ["status"] = "OK" });
		}

		public static Reply Error(int status, string type, string description, string uri)
		{
			JsonObject data = new JsonObject { ["hours"] = 0, ["lockit"] = "", ["reason"] = "" };
			JsonObject error = new JsonObject { ["description"] = description, ["type"] = type, ["uri"] = uri, ["data"] = data };
			return new Reply { Status = status, Body = new JsonObject { ["error"] = error }.ToJsonString() };
		}
	}
}

// Stand-in for Telegram's Bot API server, which can't be reached from here.
// It listens on TELEGRAM_API_URL, owns the token TELEGRAM_BOT_TOKEN and serves sendMessage only:
// it keeps each message it accepts and prints it as one line "<chat_id>: <text>".
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace TelegramBotApi
{
	public class BotApiServer
	{
		public static async Task Main()
		{
			BotApiServer server = new BotApiServer(Environment.GetEnvironmentVariable("TELEGRAM_API_URL"), Environment.GetEnvironmentVariable("TELEGRAM_BOT_TOKEN"));
			server.Start();
			await Task.Delay(Timeout.Infinite);
		}

		private readonly HttpListener listener = new HttpListener();
		private readonly string token;
		private readonly Dictionary<string, long> chatIds = new Dictionary<string, long>();

		/// <summary>
		/// The messages accepted so far, in order.
		/// </summary>
		public List<(string Chat, string Text)> Messages { get; } = new List<(string Chat, string Text)>();

		public BotApiServer(string url, string token)
		{
			this.token = token;
			listener.Prefixes.Add(url.TrimEnd('/') + "/");
		}

		public void Start()
		{
			listener.Start();
			_ = ServeAsync();
		}

		public void Stop()
		{
			listener.Close();
		}

		private async Task ServeAsync()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await listener.GetContextAsync();
				}
				catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException)
				{
					return; //stopped
				}
				using (HttpListenerResponse response = context.Response)
				{
					response.StatusCode = Handle(context.Request, out object body);
					response.ContentType = "application/json";
					byte[] bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(body));
					await response.OutputStream.WriteAsync(bytes);
				}
			}
		}

		private int Handle(HttpListenerRequest request, out object body)
		{
			// The path is /bot<token>/<method>
			string[] path = request.Url.AbsolutePath.Split('/');
			if (path.Length != 3 || path[1] != "bot" + token)
				return Error(401, "Unauthorized", out body);
			// Only POST with a JSON body is served, while Telegram also takes GET and form
			// parameters.
			if (request.HttpMethod != "POST" || path[2] != "sendMessage")
				return Error(404, "Not Found", out body);

			JsonElement json = JsonDocument.Parse(request.InputStream).RootElement;
			JsonElement chatId = json.GetProperty("chat_id");
			string chat = chatId.ValueKind == JsonValueKind.String ? chatId.GetString() : chatId.GetRawText();
			string text = json.TryGetProperty("text", out JsonElement textElement) ? textElement.GetString() : null;
			if (string.IsNullOrEmpty(text))
				return Error(400, "Bad Request: message text is empty", out body);

			lock (Messages)
			{
				// A numeric chat_id is the chat's id; a named channel gets the next free id.
				if (!long.TryParse(chat, out long id) && !chatIds.TryGetValue(chat, out id))
					chatIds[chat] = id = -1000000000001 - chatIds.Count;
				Messages.Add((chat, text));
				Console.WriteLine(chat + ": " + text.Replace("\n", "\\n"));
				// Every chat is typed channel here, unlike Telegram, which reports the chat's real
				// type.
				body = new
				{
					ok = true,
					result = new
					{
						message_id = Messages.Count,
						date = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
						chat = new { id, type = "channel", username = chat.StartsWith("@") ? chat.Substring(1) : null },
						text
					}
				};
			}
			return 200;
		}

		private static int Error(int code, string description, out object body)
		{
			body = new { ok = false, error_code = code, description };
			return code;
		}
	}
}

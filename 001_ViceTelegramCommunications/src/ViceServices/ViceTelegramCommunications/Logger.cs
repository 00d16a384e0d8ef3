using System;
using System.Threading.Tasks;
using ViceDefinitions;

using Telegram.Bot;
using Telegram.Bot.Types.ReplyMarkups;

namespace ViceTelegramCommunications
{
	public class Logger
	{
		private Logger() //singleton
		{
			try
			{
				Bot = new TelegramBotClient(new TelegramBotClientOptions(Environment.GetEnvironmentVariable("TELEGRAM_BOT_TOKEN"), Environment.GetEnvironmentVariable("TELEGRAM_API_URL")));
				// Set after the client, so if the client constructor throws, this delegate stays
				// unset and Bot stays null.
				GetLogOptions = GetDefaultLogOptions;
			}
			catch (Exception ex)
			{
				Bot = null;
			}
		}
		private static Logger logger;
		/// <summary>
		/// Chooses the test channel over the production channel for every message this class sends.
		/// </summary>
		public bool IsDevelopment = false;
		/// <summary>
		/// Created on the first call; later calls return the same instance and client.
		/// </summary>
		public static Logger GetLogger()
		{
			if (logger == null)
			{
				logger = new Logger();
			}
			return logger;
		}

		#region log handles
		//In order to minimize the amount of requests, we store log options locally and occasionally update them via a callback
		public delegate LogOptions GetLogOptionsDelegate();
		public GetLogOptionsDelegate GetLogOptions { get; set; }
		public LogOptions logOptions;

		public async Task UpdateLogOptionsAsync()
		{
			// This runs on every LogInfo, LogWarning and LogError call, so the callback is invoked
			// once per message.
			logOptions = GetLogOptions();
			// A null result falls back to all-on defaults. The alert send below is not guarded
			// here, so its failure reaches the caller's catch.
			if (logOptions == null)
			{
				logOptions = GetDefaultLogOptions();
				//If we cant get options, we will send a message to channel directly
				if (IsDevelopment)
					await Bot.SendMessage("@service_alerts_test", ServiceName + " >>\n\U0001F534 Error: Can`t UpdateLogOptionsAsync");
				else
					await Bot.SendMessage("@service_alerts", ServiceName + " >>\n\U0001F534 Error: Can`t UpdateLogOptionsAsync");
			}
		}

		private LogOptions GetDefaultLogOptions()
		{
			return new LogOptions
			{
				ShouldLogInfo = true,
				ShouldLogWarning = true,
				ShouldLogError = true
			};
		}
		#endregion log handles

		#region message handles
		public async Task SayHelloAsync()
		{
			try
			{
				if (IsDevelopment)
					await Bot.SendMessage("@service_alerts_test", ServiceName + " >>\nHello, world!");
				else
					await Bot.SendMessage("@service_alerts", ServiceName + " >>\nHello, world!\nNew release started!");
			}
			catch (Exception ex)
			{
				//sink
			}
		}

		public async Task SendMessage(string forWho, string message)
		{
			try
			{
				// Any failure, including a null Bot, is swallowed, so logging never throws to the
				// caller.
				await Bot.SendMessage(forWho, message);
			}
			catch (Exception ex)
			{
				//sink
			}
		}

		/// <summary>
		/// Log info message in game chanel
		/// </summary>
		/// <param name="message"></param>
		/// <returns></returns>
		public async Task LogInfo(string message)
		{
			try
			{
				await UpdateLogOptionsAsync();
				if (logOptions.ShouldLogInfo)
				{
					//If we cant get options, we will send everything
					if (IsDevelopment)
						await Bot.SendMessage("@service_alerts_test", ServiceName + " >>\n\U0001F7E2 Info: " + message);
					else
						await Bot.SendMessage("@service_alerts", ServiceName + " >>\n\U0001F7E2 Info: " + message);
				}
			}
			catch (Exception ex)
			{
				//sink
			}
		}

		/// <summary>
		/// Log warning in game chanel
		/// </summary>
		/// <param name="message"></param>
		/// <returns></returns>
		public async Task LogWarning(string message)
		{
			try
			{
				await UpdateLogOptionsAsync();
				if (logOptions.ShouldLogWarning)
				{
					//If we cant get options, we will send everything
					if (IsDevelopment)
						await Bot.SendMessage("@service_alerts_test", ServiceName + " >>\n\U0001F7E1 Warning: " + message);
					else
						await Bot.SendMessage("@service_alerts", ServiceName + " >>\n\U0001F7E1 Warning: " + message);
				}
			}
			catch (Exception ex)
			{
				//sink
			}
		}

		public bool ShouldLogDebug = true;
		/// <summary>
		/// Prefixes every message, so set it before the first log call.
		/// </summary>
		public string ServiceName = "ServiceName";

		/// <summary>
		/// Log debug in Dev chanel
		/// </summary>
		/// <param name="message"></param>
		/// <returns></returns>
		public async Task LogDebug(string message)
		{
			try
			{
				// Debug skips UpdateLogOptionsAsync and the callback; only the ShouldLogDebug
				// field, which starts true, decides whether it is sent.
				if (ShouldLogDebug)
				{
					if (IsDevelopment)
						await Bot.SendMessage("@service_alerts_test", ServiceName + " >>\nDebug: " + message);
					else
						await Bot.SendMessage("@service_alerts", ServiceName + " >>\nDebug: " + message);
				}

			}
			catch (Exception ex)
			{
				//sink
			}
		}

		/// <summary>
		/// Log error in game chanel
		/// </summary>
		/// <param name="message"></param>
		/// <returns></returns>
		public async Task LogError(string message)
		{
			try
			{
				await UpdateLogOptionsAsync();
				if (logOptions.ShouldLogError)
				{
					//If we cant get options, we will send everything
					if (IsDevelopment)
						await Bot.SendMessage("@service_alerts_test", ServiceName + " >>\n\U0001F534 Error: " + message);
					else
						await Bot.SendMessage("@service_alerts", ServiceName + " >>\n\U0001F534 Error: " + message);
				}
			}
			catch (Exception ex)
			{
				//sink
			}
		}

		#endregion message handles

		#region Bot
		TelegramBotClient bot;

		TelegramBotClient Bot
        {
            get { return bot; }
            set { bot = value; }
		}

		#endregion;
		}

	/// <summary>
	/// Each flag gates one level; debug is not among them.
	/// </summary>
	public class LogOptions : ConfigStructBase
	{
		public bool ShouldLogInfo { get; set; }
		public bool ShouldLogWarning { get; set; }
		public bool ShouldLogError { get; set; }
	}
}

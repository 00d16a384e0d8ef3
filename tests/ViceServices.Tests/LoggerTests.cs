/*
 * Tests Logger by pointing it at a BotApiServer on a free loopback port and checking which chat
 * and text pairs that server accepts. The fixture is shared by the whole class, so its Messages
 * list grows across tests. Sent therefore takes the count before the calls and returns only the
 * entries added after it. Logger.GetLogger hands each test the logger whose settings the tests
 * change, so the constructor resets IsDevelopment and the log options before each test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using TelegramBotApi;
using ViceTelegramCommunications;
using Xunit;

namespace ViceServices.Tests
{
	// The stand-in Bot API server on a free loopback port, and the one Logger of the process pointed at it.
	public class LoggerFixture : IDisposable
	{
		public BotApiServer Server { get; }

		public LoggerFixture()
		{
			// Port 0 asks the system for a free port. The listener is stopped again so that
			// BotApiServer can bind that port.
			TcpListener freePort = new TcpListener(IPAddress.Loopback, 0);
			freePort.Start();
			string url = "http://127.0.0.1:" + ((IPEndPoint)freePort.LocalEndpoint).Port;
			freePort.Stop();
			// These are the variable names that BotApiServer.Main reads.
			Environment.SetEnvironmentVariable("TELEGRAM_API_URL", url);
			Environment.SetEnvironmentVariable("TELEGRAM_BOT_TOKEN", "123456:TEST-TOKEN");
			// The token must match the /bot<token>/ segment of each request path, or the server
			// answers 401 and stores nothing.
			Server = new BotApiServer(url, "123456:TEST-TOKEN");
			Server.Start();
		}

		public void Dispose()
		{
			// Closing the listener makes ServeAsync's pending GetContextAsync throw, which ends
			// its loop.
			Server.Stop();
		}
	}

	public class LoggerTests : IClassFixture<LoggerFixture>
	{
		private readonly LoggerFixture fixture;
		private readonly Logger logger = Logger.GetLogger();

		public LoggerTests(LoggerFixture fixture)
		{
			this.fixture = fixture;
			// Earlier tests set IsDevelopment and the option source, so each test starts from
			// production mode with all three levels enabled.
			logger.IsDevelopment = false;
			logger.GetLogOptions = () => new LogOptions { ShouldLogInfo = true, ShouldLogWarning = true, ShouldLogError = true };
		}

		// What the server accepted while the calls ran.
		private async Task<List<(string Chat, string Text)>> Sent(Func<Task> calls)
		{
			int before = fixture.Server.Messages.Count;
			await calls();
			return fixture.Server.Messages.Skip(before).ToList();
		}

		private string Alert(string text)
		{
			// The expected text is the service name, " >>", a newline, then the body.
			return logger.ServiceName + " >>\n" + text;
		}

		[Fact]
		public async Task SayHelloGoesToTheChannelOfTheEnvironment()
		{
			// In production the hello goes to @service_alerts and adds a release line. In
			// development it goes to the _test channel without that line.
			Assert.Equal(new[] { ("@service_alerts", Alert("Hello, world!\nNew release started!")) }, await Sent(logger.SayHelloAsync));
			logger.IsDevelopment = true;
			Assert.Equal(new[] { ("@service_alerts_test", Alert("Hello, world!")) }, await Sent(logger.SayHelloAsync));
		}

		[Fact]
		public async Task SendMessageReachesItsChatAndAnEmptyOneIsSunk()
		{
			Assert.Equal(new[] { ("@someone", "text as it is") }, await Sent(() => logger.SendMessage("@someone", "text as it is")));
			// An empty text adds nothing to Messages. The server would reject one with 400, so
			// this only checks that nothing was accepted.
			Assert.Empty(await Sent(() => logger.SendMessage("@someone", "")));
		}

		[Fact]
		public async Task EachLevelIsSentOnlyWhenItsOptionAllowsIt()
		{
			(string Prefix, Func<string, Task> Log, LogOptions Options)[] levels =
			{
				("\U0001F7E2 Info: ", logger.LogInfo, new LogOptions { ShouldLogInfo = true }),
				("\U0001F7E1 Warning: ", logger.LogWarning, new LogOptions { ShouldLogWarning = true }),
				("\U0001F534 Error: ", logger.LogError, new LogOptions { ShouldLogError = true }),
			};
			// Each pass enables a single level and then calls all three loggers. With only
			// ShouldLogWarning set, for example, just the warning line arrives.
			foreach (var level in levels)
			{
				logger.GetLogOptions = () => level.Options;
				var sent = await Sent(async () =>
				{
					foreach (var each in levels)
						await each.Log("message");
				});
				Assert.Equal(new[] { ("@service_alerts", Alert(level.Prefix + "message")) }, sent);
			}
		}

		[Fact]
		public async Task MissingLogOptionsAreReportedAndEveryLevelIsSent()
		{
			// With null options, the logger first sends an error about the missing options and
			// then still sends the warning.
			logger.IsDevelopment = true;
			logger.GetLogOptions = () => null;

			Assert.Equal(new[]
			{
				("@service_alerts_test", Alert("\U0001F534 Error: Can`t UpdateLogOptionsAsync")),
				("@service_alerts_test", Alert("\U0001F7E1 Warning: message")),
			}, await Sent(() => logger.LogWarning("message")));
		}

		[Fact]
		public async Task DebugIsSentWhileShouldLogDebug()
		{
			// Debug output follows ShouldLogDebug rather than LogOptions and carries a plain
			// "Debug: " prefix.
			logger.ShouldLogDebug = true;
			Assert.Equal(new[] { ("@service_alerts", Alert("Debug: message")) }, await Sent(() => logger.LogDebug("message")));
			logger.ShouldLogDebug = false;
			Assert.Empty(await Sent(() => logger.LogDebug("message")));
		}
	}
}

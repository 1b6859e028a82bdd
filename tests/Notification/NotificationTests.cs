/*
 * Checks the notification library: the trace line format of Logger and its XML checks,
 * ConsoleLogger writing to a file or to the console, Notifier sending each call to its callback
 * with indenting, and EventId counting. Loggers write to files in a TempFolder, which are read
 * back and searched for the expected lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Elysium.Notification;
using Elysium.Tests.Helpers;
using Xunit;

namespace Elysium.Tests.Notification
{
	public class NotificationTests
	{
		[Fact]
		public void LoggerTracesEachLevelWithTheEventIdToItsLogFile()
		{
			using (var temp = new TempFolder())
			{
				var path = temp.File("trace.log");
				// One increment makes the id 1, which shows up as the number in each "Level: 1 :
				// message" line.
				var eventId = new EventId();
				eventId.Increment();
				// A Guid suffix keeps each logger's source name apart from the others; the file is
				// read only after the using block has ended.
				using (var logger = new Logger(path, "LoggerTest" + Guid.NewGuid()))
				{
					logger.LogInfo("info line", eventId);
					logger.LogDebug("debug line", eventId);
					logger.LogError("error line", new InvalidOperationException("inner failure"), eventId);
					logger.LogInfoXml("<a><b>1</b></a>", eventId);
					logger.GetNotifier(eventId).NotifyError("from notifier", null);
				}
				var text = File.ReadAllText(path);
				Assert.Contains("Information: 1 : info line", text);
				Assert.Contains("Verbose: 1 : debug line", text);
				Assert.Contains("Error: 1 : error line", text);
				// The exception's message is logged as its own error line after the message given.
				Assert.Contains("Error: 1 : inner failure", text);
				// The XML is logged with a utf-8 declaration along with its elements.
				Assert.Contains("encoding=\"utf-8\"", text);
				Assert.Contains("<b>1</b>", text);
				Assert.Contains("Error: 1 : from notifier", text);
			}
		}

		[Fact]
		public void LoggerRefusesMalformedXmlBeforeLogging()
		{
			using (var temp = new TempFolder())
			using (var logger = new Logger(temp.File("x.log"), "LoggerXml" + Guid.NewGuid()))
			{
				// "<a>" has no closing tag, and the logger throws XmlException for it.
				Assert.Throws<XmlException>(() => logger.LogDebugXml("<a>", new EventId()));
			}
		}

		[Fact]
		public void ConsoleLoggerWritesDatedLinesToItsFileAndItsNotifierConfirms()
		{
			using (var temp = new TempFolder())
			{
				// Setting LogFilePath sends the lines to the file instead of the console.
				var logger = new ConsoleLogger("StatusApp") { LogFilePath = temp.File("console.log") };
				var notifier = logger.GetNotifier();
				notifier.NotifyInfo("started", 1);
				notifier.Warn("disk low");
				notifier.NotifyError("failed", new Exception("why"));
				Assert.True(notifier.Confirm("continue?"));
				var lines = File.ReadAllLines(logger.LogFilePath);
				// NotifyInfo with level 1 indents by two spaces, so the line reads "(INFO)", a
				// separator space, then two spaces before "started".
				Assert.Contains(lines, l => l.EndsWith("StatusApp (INFO)   started"));
				Assert.Contains(lines, l => l.EndsWith("StatusApp (WARN) disk low"));
				Assert.Contains(lines, l => l.EndsWith("StatusApp (ERROR) failed"));
				// The exception's message follows as a second ERROR line.
				Assert.Contains(lines, l => l.EndsWith("StatusApp (ERROR) why"));
			}
		}

		[Fact]
		public void ConsoleLoggerWithoutFileWritesToTheConsole()
		{
			// Console.Out is swapped for a StringWriter and put back in finally, even when
			// LogDebug throws.
			var previous = Console.Out;
			var output = new StringWriter();
			Console.SetOut(output);
			try
			{
				new ConsoleLogger("ConsoleApp").LogDebug("to console");
			}
			finally
			{
				Console.SetOut(previous);
			}
			Assert.Contains("ConsoleApp (DEBUG) to console", output.ToString());
		}

		[Fact]
		public void NotifierCallsEachCallbackAndIndentsMessages()
		{
			var seen = new List<string>();
			var notifier = new Notifier();
			notifier.SetNotifyingInfoAction(m => seen.Add("info:" + m));
			notifier.SetNotifyingDebugAction(m => seen.Add("debug:" + m));
			notifier.SetNotifyingErrorAction((m, ex) => seen.Add("error:" + m + "/" + ex?.Message));
			notifier.SetNotifyingProgressAction(p => seen.Add("progress:" + p));
			notifier.SetWarnAction(m => seen.Add("warn:" + m));
			notifier.NotifyingTimeAction = m => seen.Add("time:" + m);
			notifier.SetConfirmFunc(m => m == "yes?");

			notifier.NotifyInfo("a", 2);
			notifier.NotifyDebug("b");
			notifier.NotifyError("c", new Exception("d"));
			notifier.NotifyProgress(50);
			notifier.Warn("e");
			notifier.NotifyTime("f", 1);

			// Indenting is two spaces per level: info at level 2 gives four spaces before "a", and
			// time at level 1 gives two spaces before "f"; debug, error, progress and warn get no
			// indent.
			Assert.Equal(new[] { "info:    a", "debug:b", "error:c/d", "progress:50", "warn:e", "time:  f" }, seen);
			Assert.True(notifier.Confirm("yes?"));
			Assert.False(notifier.Confirm("no?"));
			// With the confirm function cleared, Confirm answers true for any message.
			notifier.SetConfirmFunc(null);
			Assert.True(notifier.Confirm("no?"));
		}

		[Fact]
		public void EventIdCountsFromOneAndCopiesIndependently()
		{
			var first = new EventId();
			Assert.Equal(1, first.Increment());
			Assert.Equal(2, first.Increment());
			// The copy starts from first's current value 2 and counts on by itself to 3, while
			// first stays at 2.
			var copy = new EventId(first);
			Assert.Equal(3, copy.Increment());
			Assert.Equal(2, first.Id);
		}
	}
}

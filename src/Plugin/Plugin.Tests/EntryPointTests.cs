/*
 * These tests run the plugin's EntryPoint against the test class itself, which stands in for
 * iikoFront's log, operation service, terminal and restaurant. The constructor puts the instance
 * into PluginContext, so every line the plugin writes to the host log lands in the list log. xUnit
 * builds a new instance for each test, so log starts empty and terminal points back at the
 * instance. The tests cover start and stop messages, Serilog warnings reaching Sentry with host
 * tags, a failed start being reported, and how IikoSink maps levels onto ILog methods.
 */
using System;
using System.Collections.Generic;
using Plugin.LogEventSinks;
using Resto.Front.Api;
using Sentry;
using Serilog;
using Serilog.Events;
using Serilog.Parsing;
using Xunit;

namespace Plugin.Tests
{
    // One class: Log.Logger, PluginContext and SentrySdk are static, so these tests run one at a time.
    public sealed class EntryPointTests : ILog, IOperationService, ITerminal, IRestaurant
    {
        private readonly List<string> log = new List<string>();
        private readonly Guid terminalId = Guid.NewGuid();
        /// <summary>
        /// Set to the instance in the constructor. FailedStartReachesHostLog sets it to null, so
        /// GetHostTerminal returns null during startup.
        /// </summary>
        private ITerminal terminal;

        public EntryPointTests()
        {
            terminal = this;
            PluginContext.Log = this;
            PluginContext.Operations = this;
        }

        void ILog.Info(string message) => log.Add("Info: " + message);
        void ILog.Warn(string message) => log.Add("Warn: " + message);
        void ILog.Error(string message) => log.Add("Error: " + message);
        /// <summary>
        /// Only the exception's type name is recorded, so the expected strings do not depend on
        /// stack traces.
        /// </summary>
        void ILog.Error(string message, Exception exception) => log.Add($"Error: {message} ({exception.GetType().Name})");
        ITerminal IOperationService.GetHostTerminal() => terminal;
        IRestaurant IOperationService.GetHostRestaurant() => this;
        Guid ITerminal.Id => terminalId;
        string ITerminal.Name => "Bar 1";
        string IRestaurant.Name => "Cafe Sail";
        string IRestaurant.DepartmentCode => "D-7";

        [Fact]
        public void StartsAndStops()
        {
            var plugin = new EntryPoint();
            // Constructing the plugin must write exactly these two host-log lines, in this order.
            Assert.Equal(new[]
            {
                "Info: SailPlay iiko-sailplay 10.11.9 (dev) started.",
                "Warn: Start project:\"iiko-sailplay\", version:\"10.11.9\", env:\"dev\""
            }, log);

            plugin.Dispose();
            // Serilog is still called after Dispose. The range check below proves that this
            // warning never reaches the host log.
            Log.Warning("after stop");
            Assert.Equal(new[] { "Info: SailPlay iiko-sailplay 10.11.9 (dev) stopped.", "Info: Plugin stopped." },
                log.GetRange(2, log.Count - 2));
        }

        [Fact]
        public void ReportsWarningsToSentryWithHostTags()
        {
            using (new EntryPoint())
            {
                SentryEvent sent = null;
                // The processor records the event and returns null, which drops it instead of
                // sending it. The assertions right after Log.Warning rely on the processor having
                // run synchronously.
                SentrySdk.ConfigureScope(scope => scope.AddEventProcessor(e => { sent = e; return null; }));
                Log.Warning("Card {Number} not found", 42);

                // The template is rendered with its property, so {Number} becomes 42.
                Assert.Equal("Card 42 not found", sent.Message.Message);
                // A Warning must become a Sentry event rather than a breadcrumb. The plugin's
                // Sentry setup therefore has to let Warning through as an event.
                Assert.Equal(SentryLevel.Warning, sent.Level);
                Assert.Equal(terminalId.ToString(), sent.Tags["TerminalId"]);
                Assert.Equal("Bar 1", sent.Tags["TerminalName"]);
                Assert.Equal("Cafe Sail", sent.Tags["RestaurantName"]);
                Assert.Equal("D-7", sent.Tags["DepartmentCode"]);
            }
        }

        [Fact]
        public void FailedStartReachesHostLog()
        {
            terminal = null;
            // The constructor must not throw. The startup failure is expected to arrive only as
            // one Error line carrying the NullReferenceException.
            new EntryPoint();
            Assert.Equal(new[] { "Error: Object reference not set to an instance of an object. (NullReferenceException)" }, log);
        }

        /// <summary>
        /// The cases are: Error with an exception goes to Error(message, exception), Error without
        /// one goes to Error(message), Information goes to Info, and Debug goes to Warn.
        /// </summary>
        [Theory]
        [InlineData(LogEventLevel.Error, true, "Error: m (InvalidOperationException)")]
        [InlineData(LogEventLevel.Error, false, "Error: m")]
        [InlineData(LogEventLevel.Information, false, "Info: m")]
        [InlineData(LogEventLevel.Debug, false, "Warn: m")]
        public void IikoSinkWritesByLevel(LogEventLevel level, bool withException, string expected)
        {
            var exception = withException ? new InvalidOperationException() : null;
            new IikoSink(null).Emit(new LogEvent(DateTimeOffset.Now, level, exception,
                new MessageTemplateParser().Parse("m"), new LogEventProperty[0]));
            Assert.Equal(new[] { expected }, log);
        }
    }
}

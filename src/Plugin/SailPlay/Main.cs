/*
 * Run builds a release label and logs a start line, and Stop logs a stop line with the same label.
 * SailPlay.PluginContext.Initialize must run before either of them, because its Log is null until
 * then.
 */
using System;
using System.Collections.Generic;

namespace SailPlay
{
    public static class Main
    {
        private static string release;

        public static void Run(Stack<IDisposable> subscriptions, string projectName, string releaseType, string releaseVersion)
        {
            // For example, project "iiko-sailplay", type "dev" and version "10.11.9" give
            // "iiko-sailplay 10.11.9 (dev)". If Stop runs before Run, the label is empty.
            release = $"{projectName} {releaseVersion} ({releaseType})";
            PluginContext.Log.Info($"SailPlay {release} started.");
        }

        public static void Stop()
        {
            PluginContext.Log.Info($"SailPlay {release} stopped.");
        }
    }
}

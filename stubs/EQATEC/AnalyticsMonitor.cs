// Stand-in for the EQATEC analytics monitor the PDN Analyzer reports usage to. It sends nothing:
// the monitor only keeps, in memory, whether it was started and the features it was told about.
using System;
using System.Collections.Generic;

namespace EQATEC.Analytics.Monitor
{
    public interface IAnalyticsMonitorStatus
    {
        bool IsStarted { get; }
    }

    public interface IAnalyticsMonitor
    {
        IAnalyticsMonitorStatus Status { get; }
        void Start();
        void Stop();
        void TrackFeature(string featureName);
        void TrackFeatureValue(string featureName, long trackedValue);
        void TrackException(Exception exception, string contextMessage);
        void TrackFeatureStart(string featureName);
        void TrackFeatureStop(string featureName);
        void TrackFeatureCancel(string featureName);
    }

    public static class AnalyticsMonitorFactory
    {
        /// <summary>Every monitor created, so a run can see that one was (or was not) made.</summary>
        public static List<IAnalyticsMonitor> Created { get; } = new List<IAnalyticsMonitor>();

        public static IAnalyticsMonitor CreateMonitor(string productId)
        {
            var monitor = new LocalMonitor();
            Created.Add(monitor);
            return monitor;
        }

        private class LocalMonitor : IAnalyticsMonitor, IAnalyticsMonitorStatus
        {
            public readonly List<string> Tracked = new List<string>();
            public bool IsStarted { get; private set; }
            public IAnalyticsMonitorStatus Status { get { return this; } }
            public void Start() { IsStarted = true; }
            public void Stop() { IsStarted = false; }
            public void TrackFeature(string featureName) { Tracked.Add(featureName); }
            public void TrackFeatureValue(string featureName, long trackedValue) { Tracked.Add(featureName + "=" + trackedValue); }
            public void TrackException(Exception exception, string contextMessage) { Tracked.Add(contextMessage + ": " + exception.Message); }
            public void TrackFeatureStart(string featureName) { Tracked.Add(featureName + " start"); }
            public void TrackFeatureStop(string featureName) { Tracked.Add(featureName + " stop"); }
            public void TrackFeatureCancel(string featureName) { Tracked.Add(featureName + " cancel"); }
        }
    }
}

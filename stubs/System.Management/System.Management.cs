// Stand-in for WMI (System.Management), which throws NotImplementedException under Mono. It has the
// framework assembly's identity (System.Management 4.0.0.0, delay-signed with the framework's public
// key, msfinal.pub) and is copied beside the assemblies on non-Windows builds only: Mono loads it from
// there before its own GAC copy, so the project's WMI code runs unchanged. It answers from the
// simulated probe (stubs/probe_stub.c): the Win32_PnPEntity query lists the probe while it is
// plugged in, and event watchers raise EventArrived when it is plugged in (queries naming
// EventType = 2 or __InstanceCreationEvent) or unplugged (EventType = 3 or __InstanceDeletionEvent).
// Only the members the project's WMI calls use are here.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Management
{
    internal static class SimProbe
    {
        internal const string PnpDeviceId = @"USB\VID_1921&PID_00A0\SIM00001";

        [DllImport("libprobe_stub.so")]
        private static extern int simprobe_is_present();

        internal static bool Present { get { return simprobe_is_present() != 0; } }
    }

    public class ManagementBaseObject : Component
    {
        internal readonly Dictionary<string, object> props = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal ManagementBaseObject() { }

        public object this[string propertyName]
        {
            get { return props[propertyName]; }
            set { props[propertyName] = value; }
        }

        public object GetPropertyValue(string propertyName) { return this[propertyName]; }
    }

    public class ManagementObject : ManagementBaseObject
    {
        public ManagementObject() { }
    }

    public abstract class ManagementQuery
    {
        public virtual string QueryString { get; set; }
    }

    public class ObjectQuery : ManagementQuery
    {
        public ObjectQuery() { }
        public ObjectQuery(string query) { QueryString = query; }
    }

    public class EventQuery : ManagementQuery
    {
        public EventQuery() { }
        public EventQuery(string query) { QueryString = query; }
    }

    public class WqlEventQuery : EventQuery
    {
        public WqlEventQuery() { }
        public WqlEventQuery(string queryOrEventClassName)
        {
            QueryString = queryOrEventClassName.TrimStart().StartsWith("select", StringComparison.OrdinalIgnoreCase)
                ? queryOrEventClassName : "select * from " + queryOrEventClassName;
        }
        public WqlEventQuery(string eventClassName, string condition) : this(eventClassName, TimeSpan.Zero, condition) { }
        public WqlEventQuery(string eventClassName, TimeSpan withinInterval) : this(eventClassName, withinInterval, null) { }
        public WqlEventQuery(string eventClassName, TimeSpan withinInterval, string condition)
        {
            QueryString = "select * from " + eventClassName
                + (withinInterval > TimeSpan.Zero ? " within " + withinInterval.TotalSeconds : "")
                + (string.IsNullOrEmpty(condition) ? "" : " where " + condition);
        }
    }

    public class ManagementObjectSearcher : Component
    {
        private readonly string query;

        public ManagementObjectSearcher(string queryString) { query = queryString; }
        public ManagementObjectSearcher(string scope, string queryString) { query = queryString; }

        public ManagementObjectCollection Get()
        {
            var list = new List<ManagementBaseObject>();
            if (query.IndexOf("Win32_PnPEntity", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                list.Add(Entity(@"USB\ROOT_HUB20\4&1A2B3C4D&0", "USB Root Hub"));
                if (SimProbe.Present)
                    list.Add(Entity(SimProbe.PnpDeviceId, "Fenvario USB2 Probe"));
            }
            return new ManagementObjectCollection(list);
        }

        internal static ManagementObject Entity(string id, string name)
        {
            var o = new ManagementObject();
            o["PNPDeviceID"] = id;
            o["DeviceID"] = id;
            o["Name"] = name;
            o["Description"] = name;
            return o;
        }
    }

    public class ManagementObjectCollection : ICollection, IEnumerable, IDisposable
    {
        private readonly List<ManagementBaseObject> items;

        internal ManagementObjectCollection(List<ManagementBaseObject> list) { items = list; }

        public int Count { get { return items.Count; } }
        public bool IsSynchronized { get { return false; } }
        public object SyncRoot { get { return this; } }
        public void CopyTo(Array array, int index) { ((ICollection)items).CopyTo(array, index); }
        public ManagementObjectEnumerator GetEnumerator() { return new ManagementObjectEnumerator(items); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        public void Dispose() { }

        public class ManagementObjectEnumerator : IEnumerator, IDisposable
        {
            private readonly List<ManagementBaseObject> items;
            private int index = -1;

            internal ManagementObjectEnumerator(List<ManagementBaseObject> list) { items = list; }

            public ManagementBaseObject Current { get { return items[index]; } }
            object IEnumerator.Current { get { return Current; } }
            public bool MoveNext() { return ++index < items.Count; }
            public void Reset() { index = -1; }
            public void Dispose() { }
        }
    }

    public class ManagementEventArgs : EventArgs
    {
        internal ManagementEventArgs() { }
    }

    public class EventArrivedEventArgs : ManagementEventArgs
    {
        internal EventArrivedEventArgs(ManagementBaseObject e) { NewEvent = e; }
        public ManagementBaseObject NewEvent { get; }
    }

    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    public class ManagementEventWatcher : Component
    {
        private Timer timer;
        private bool wasPresent;

        public ManagementEventWatcher() : this((EventQuery)null) { }
        public ManagementEventWatcher(string query) : this(new EventQuery(query)) { }
        public ManagementEventWatcher(EventQuery query) { Query = query ?? new EventQuery(); }

        public EventQuery Query { get; set; }

        public event EventArrivedEventHandler EventArrived;

        public void Start()
        {
            wasPresent = SimProbe.Present;
            if (timer == null)
                timer = new Timer(Poll, null, 200, 200);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }

        private void Poll(object state)
        {
            bool present = SimProbe.Present;
            if (present == wasPresent)
                return;
            wasPresent = present;
            string q = (Query.QueryString ?? "").Replace(" ", "").ToLowerInvariant();
            bool wantArrival = q.Contains("eventtype=2") || q.Contains("__instancecreationevent");
            bool wantRemoval = q.Contains("eventtype=3") || q.Contains("__instancedeletionevent");
            if (!wantArrival && !wantRemoval)
                wantArrival = wantRemoval = true;
            if (present ? !wantArrival : !wantRemoval)
                return;
            var e = new ManagementBaseObject();
            e["EventType"] = (ushort)(present ? 2 : 3);
            e["TargetInstance"] = ManagementObjectSearcher.Entity(SimProbe.PnpDeviceId, "Fenvario USB2 Probe");
            EventArrived?.Invoke(this, new EventArrivedEventArgs(e));
        }

        protected override void Dispose(bool disposing)
        {
            Stop();
            base.Dispose(disposing);
        }
    }
}

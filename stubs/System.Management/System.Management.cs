// Stand-in for WMI (System.Management), which throws NotImplementedException under Mono. It has the
// framework assembly's identity (System.Management 4.0.0.0, delay-signed with the framework's public
// key, msfinal.pub) and is copied beside the assemblies on non-Windows builds only: Mono loads it from
// there before its own GAC copy, so the project's WMI code runs unchanged. It answers from the
// simulated probe (stubs/probe_stub.c): the Win32_PnPEntity query lists the probe while it is
// plugged in. Only the members the project's WMI calls use are here; ManagementEventWatcher is only
// declared by the project (its fields are never made), so it is an empty type.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;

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
    }

    public class ManagementObject : ManagementBaseObject
    {
        public ManagementObject() { }
    }

    public class ManagementObjectSearcher : Component
    {
        private readonly string query;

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
            o["Name"] = name;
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

    public class ManagementEventWatcher : Component
    {
    }
}

// Stand-in for System.Management (WMI), Windows' management service, which this machine does not
// have; Mono's own System.Management throws from its constructors and finalizer. Only the members
// the parts call: watchers raise no events, searchers find no instances, and a ManagementObject
// bound to a path answers as WMI does for an instance that is not found.
using System.Collections;
using System.ComponentModel;

namespace System.Management
{
    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    public class EventArrivedEventArgs : EventArgs
    {
        internal EventArrivedEventArgs(ManagementBaseObject newEvent)
        {
            NewEvent = newEvent;
        }

        public ManagementBaseObject NewEvent { get; }
    }

    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message)
        {
        }
    }

    public class ManagementPath
    {
        internal ManagementPath(string path)
        {
            RelativePath = path;
            // 'Win32_LogicalDisk.DeviceID="E:"' names the class Win32_LogicalDisk.
            ClassName = path.Split('.')[0];
        }

        public string RelativePath { get; }
        public string ClassName { get; }
    }

    public class PropertyData
    {
        internal PropertyData()
        {
        }

        public object Value { get; }
    }

    public class PropertyDataCollection
    {
        internal PropertyDataCollection()
        {
        }

        /// <summary>
        /// No instance exists behind any object here, so every property answers as WMI does for
        /// an instance that is not found.
        /// </summary>
        public PropertyData this[string propertyName] => throw new ManagementException("Not found");
    }

    public class ManagementBaseObject : Component
    {
        internal ManagementBaseObject(ManagementPath classPath)
        {
            ClassPath = classPath;
        }

        public ManagementPath ClassPath { get; }

        public PropertyDataCollection Properties { get; } = new PropertyDataCollection();

        public object this[string propertyName] => Properties[propertyName].Value;
    }

    public class ManagementObject : ManagementBaseObject
    {
        public ManagementObject(string path) : base(new ManagementPath(path))
        {
            Path = ClassPath;
        }

        public ManagementPath Path { get; }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        internal ManagementObjectCollection()
        {
        }

        /// <summary>
        /// No management service runs here, so no query finds an instance.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            yield break;
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectSearcher : Component
    {
        public ManagementObjectSearcher(string queryString)
        {
        }

        public ManagementObjectCollection Get() => new ManagementObjectCollection();
    }

    public class ManagementEventWatcher : IDisposable
    {
        public ManagementEventWatcher(string query)
        {
        }

        /// <summary>
        /// Never raised: no management service reports events here, so no handler is kept.
        /// </summary>
        public event EventArrivedEventHandler EventArrived
        {
            add { }
            remove { }
        }

        /// <summary>
        /// There is nothing to subscribe to, so starting and stopping change nothing.
        /// </summary>
        public void Start()
        {
        }

        public void Stop()
        {
        }

        public void Dispose()
        {
            Stop();
        }
    }
}

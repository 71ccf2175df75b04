// Stand-in for System.Management (WMI), Windows' management service, which this machine does not
// have; Mono's own System.Management throws from its constructors and finalizer. Only the members
// the parts call: watchers raise no events, searchers find no instances, and a ManagementObject
// bound to a path answers as WMI does for an instance that is not found.
using System.Collections;
using System.Collections.Generic;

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
        internal PropertyData(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }

    public class PropertyDataCollection
    {
        private readonly Dictionary<string, object> m_Values;

        internal PropertyDataCollection(Dictionary<string, object> values)
        {
            m_Values = values;
        }

        public PropertyData this[string propertyName]
        {
            get
            {
                if (!m_Values.TryGetValue(propertyName, out var value))
                    throw new ManagementException("Not found");

                return new PropertyData(value);
            }
        }
    }

    public class ManagementBaseObject
    {
        private readonly Dictionary<string, object> m_Values;

        internal ManagementBaseObject(string className, Dictionary<string, object> values)
        {
            ClassPath = new ManagementPath(className);
            m_Values = values;
        }

        public ManagementPath ClassPath { get; }

        public virtual PropertyDataCollection Properties => new PropertyDataCollection(m_Values);

        public object this[string propertyName] => Properties[propertyName].Value;
    }

    public class ManagementObject : ManagementBaseObject
    {
        public ManagementObject(string path) : base(path, new Dictionary<string, object>())
        {
            Path = new ManagementPath(path);
        }

        public ManagementPath Path { get; }

        /// <summary>
        /// There is no instance behind the path, so reading it fails as WMI's does.
        /// </summary>
        public override PropertyDataCollection Properties => throw new ManagementException("Not found");
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementBaseObject> m_Objects;

        internal ManagementObjectCollection(List<ManagementBaseObject> objects)
        {
            m_Objects = objects;
        }

        public IEnumerator GetEnumerator() => m_Objects.GetEnumerator();
    }

    public class ManagementObjectSearcher
    {
        public ManagementObjectSearcher(string queryString)
        {
        }

        /// <summary>
        /// No management service runs here, so no query finds an instance.
        /// </summary>
        public ManagementObjectCollection Get() => new ManagementObjectCollection(new List<ManagementBaseObject>());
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

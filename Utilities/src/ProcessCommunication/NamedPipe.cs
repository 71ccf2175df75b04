/*
 * Passes XML-serialized T values between processes over a named pipe whose name is a base name
 * plus "_ArgumentsPipe". Send connects as a client and writes one value; static Recieve serves a
 * single connection. A started instance runs a background STA thread that loops: it opens a new
 * server instance, waits for a client through BeginWaitForConnection and a ManualResetEvent, reads
 * one value and raises OnRequest. Stop breaks that wait by closing the current server and setting
 * the event; Dispose also blocks further starts.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

namespace Utilities.ProcessCommunication
{
    public class NamedPipe<T> : IDisposable
    {
        #region Member variables

        private static readonly log4net.ILog m_Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private string m_PipeName;
        private NamedPipeServerStream m_PipeServer;
        private bool m_Disposed;
        private Thread m_Thread;
        private bool m_Started;
        /// <summary>
        /// Either the connection callback or Stop sets this event, and Recieve blocks on it, so a
        /// client or a stop can release the worker thread.
        /// </summary>
        private ManualResetEvent m_ConnectionWaitHandle;

        #endregion Member variables

        #region Events

        public delegate void Request(T t);
        public event Request OnRequest;

        #endregion Events

        #region Constructors

        public NamedPipe(string pipeName)
        {
            m_Disposed = false;
            m_Started = false;
            // Send and the static Recieve append the same suffix, so both sides pass only the base
            // name.
            m_PipeName = pipeName + "_ArgumentsPipe";
            m_ConnectionWaitHandle = new ManualResetEvent(false);
            m_Thread = new Thread(new ThreadStart(Main));
            m_Thread.SetApartmentState(ApartmentState.STA);
            m_Thread.Name = pipeName + "_ArgumentsPipeThread";
            m_Thread.IsBackground = true;
        }

        ~NamedPipe()
        {
            Dispose();
        }

        #endregion Constructors

        #region Static Methods

        public static void Send(string pipeName, T t)
        {
            // For a reference type, a null t throws here before any connection is made.
            m_Logger.Info("Sending '" + t.ToString() + "'");
            using (NamedPipeClientStream pipeClient =
                new NamedPipeClientStream(".", pipeName + "_ArgumentsPipe", PipeDirection.Out))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));

                pipeClient.Connect();
                // Disposing the client after writing ends the stream, which lets the server's
                // deserializer finish.
                serializer.Serialize(pipeClient, t);
            }
        }

        public static T Recieve(string pipeName)
        {
            using (NamedPipeServerStream pipeServer =
                new NamedPipeServerStream(pipeName + "_ArgumentsPipe", PipeDirection.In))
            {
                return Recieve(pipeServer);
            }
        }

        private static T Recieve(NamedPipeServerStream pipeServer)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                pipeServer.WaitForConnection();
                // A document containing a DTD makes the reader throw, and like every other failure
                // here it ends in default(T).
                object obj = serializer.Deserialize(XmlReader.Create(pipeServer, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }));
                if (obj is T)
                    return (T)obj;
            }
            catch (IOException)
            {
            }
            catch (Exception)
            {
            }

            return default(T);
        }

        #endregion Static Methods

        #region Public Methods

        public void Start()
        {
            if (!m_Disposed && !m_Started)
            {
                m_Started = true;
                m_Thread.Start();
            }
        }

        public void Stop()
        {
            // Cleared first so that Main leaves its loop and does not raise OnRequest for a read
            // cut short by the close below.
            m_Started = false;

            // Before the first connection attempt there is no server, so nothing needs to be
            // released.
            if (m_PipeServer != null)
            {
                // Closing completes the pending wait, and the callback's EndWaitForConnection
                // throw is caught. Set then releases Recieve, whose read on the closed pipe fails
                // and returns default.
                m_PipeServer.Close();
                m_ConnectionWaitHandle.Set();
            }
        }

        public void Dispose()
        {
            // Set before Stop so that Start cannot launch the thread again.
            m_Disposed = true;

            Stop();

            // Dropping the subscribers keeps a late read from reaching handlers and releases the
            // references to them.
            if (OnRequest != null)
                OnRequest = null;
        }

        #endregion Public Methods

        #region Methods

        private void Main()
        {
            while (m_Started && !m_Disposed)
            {
                // A ThreadAbortException caught below is raised again by the runtime at the end of
                // its handler, so the thread still ends.
                try
                {
                    // Stored in m_PipeServer so that Stop and the callback act on the current
                    // instance; using disposes it at the end of each pass.
                    using (NamedPipeServerStream pipeServer = m_PipeServer =
                        new NamedPipeServerStream(m_PipeName, PipeDirection.In, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                    {
                        T t = Recieve();

                        // Also reached when Recieve failed, so handlers can receive default(T).
                        if (OnRequest != null && m_Started)
                            OnRequest(t);
                    }
                }
                catch (ThreadAbortException)
                {
                }
                catch (IOException exception)
                {
                   m_Logger.Error("IOException occured on NamedPipe: " + exception.Message);

                    // The event is never set, so this is a 10-second pause before the next pass,
                    // and Stop cannot cut it short.
                    new ManualResetEvent(false).WaitOne(10000);
                }
                catch (Exception exception)
                {
                    m_Logger.Error("Exception occured on NamedPipe: " + exception.Message);
                }
            }
        }

        private T Recieve()
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                // The one event is reset for each connection, so a signal left over from an earlier
                // cycle cannot release this wait.
                m_ConnectionWaitHandle.Reset();
                m_PipeServer.BeginWaitForConnection(new AsyncCallback(WaitForConnectionAsyncCallback), null);

                m_ConnectionWaitHandle.WaitOne();

                object obj = serializer.Deserialize(XmlReader.Create(m_PipeServer, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }));
                if (obj is T)
                    return (T)obj;
            }
            catch (IOException exception)
            {
                m_Logger.Error("IOException occured on NamedPipe: " + exception.Message);
            }
            catch (ObjectDisposedException exception)
            {
                // A Stop during the wait ends this way, which is why it is logged only at Debug
                // level.
                m_Logger.Debug("ObjectDisposedException occured on NamedPipe: " + exception.Message);
            }
            catch (Exception exception)
            {
                m_Logger.Error("Exception occured on NamedPipe: " + exception.Message);
            }

            return default(T);
        }

        /// <summary>
        /// If Stop closed the pipe, EndWaitForConnection throws; that is caught here, since an
        /// exception on the callback thread would end the process. Stop sets the event itself.
        /// </summary>
        private void WaitForConnectionAsyncCallback(IAsyncResult result)
        {
            try
            {
                m_PipeServer.EndWaitForConnection(result);
            }
            catch (Exception exception)
            {
                m_Logger.Debug("Waiting for a connection ended on NamedPipe: " + exception.Message);
            }
            // Set whether or not the connection completed, so Recieve is released even after a
            // failed wait.
            m_ConnectionWaitHandle.Set();
        }

        #endregion Methods
    }
}

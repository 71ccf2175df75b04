/*
 * Lazily resolves one assembly and caches it, so the version and file location come from the same
 * assembly. It takes the entry assembly when there is one, otherwise the executing or calling
 * assembly. Both properties share the cached field, so whichever is read first does the lookup and
 * writes its debug log line.
 */
using log4net;
using System;
using System.Reflection;

namespace Settings
{
    internal static class ApplicationInfo
    {
        public static Version ApplicationVersion
        {
            get
            {
                // Null only before the first read of either property; later reads reuse the cache.
                if (m_Assembly == null)
                {
                    m_Assembly = GetAssembly();
                }

                return m_Assembly.GetName().Version;
            }
        }

        public static string ApplicationLocation
        {
            get
            {
                if (m_Assembly == null)
                {
                    m_Assembly = GetAssembly();
                }

                return m_Assembly.Location;
            }
        }


        private static Assembly GetAssembly()
        {
            Assembly assembly = null;

            if (Assembly.GetEntryAssembly() != null)
            {
                assembly = Assembly.GetEntryAssembly();
            }
            else if (Assembly.GetExecutingAssembly() != null)
            {
                assembly = Assembly.GetExecutingAssembly();
            }
            else
            {
                assembly = Assembly.GetCallingAssembly();
            }

            m_Logger.DebugFormat("Using Assembly: {0} for version information", assembly.GetName());

            return assembly;
        }

        private static readonly ILog m_Logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        private static Assembly m_Assembly = null;
    }
}

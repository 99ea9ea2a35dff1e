// Stands in for Windows DDE (the tzDDE library's context): runs DDE callbacks on a chosen thread; finds services' port files.
using System;
using System.ComponentModel;
using System.IO;
using System.Text;

namespace tzDDE.Proof
{
    /// <summary>Makes a server's callbacks run on the thread of the given object.</summary>
    public class DdeContext
    {
        private readonly ISynchronizeInvoke sync;

        public DdeContext(ISynchronizeInvoke sync)
        {
            this.sync = sync;
        }

        internal object Run(Func<object> f)
        {
            return sync != null && sync.InvokeRequired ? sync.Invoke(f, null) : f();
        }

        /// <summary>The file holding a service's port: named after the service, in TZDDE_DIR (default the temp folder).</summary>
        internal static string PortFile(string service)
        {
            return Path.Combine(Environment.GetEnvironmentVariable("TZDDE_DIR") ?? Path.GetTempPath(), service);
        }

        /// <summary>CF_TEXT data as text, without the closing NUL.</summary>
        internal static string Text(byte[] data)
        {
            return data == null ? "" : Encoding.Default.GetString(data).TrimEnd('\0');
        }
    }
}

// Stand-in for the Windows event-tracing provider (System.Diagnostics.Eventing.EventProvider and
// EventDescriptor), which Mono lacks. The provider is enabled only when the environment variable
// EVENTLOG_STANDIN_FILE names a log file when it is created; each written event then appends one
// line there: provider id, event id, channel, level and the payload values, tab-separated, with
// tabs and line breaks in the payload turned into spaces.
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace System.Diagnostics.Eventing
{
    public class EventProvider
    {
        /// <summary>
        /// Why the last WriteEvent on this thread failed.
        /// </summary>
        public enum WriteEventErrorCode
        {
            NoError,
            DirectoryNotFound,
            AccessDenied,
            FileLocked,
            IOError
        }

        // Serializes writers in this process; the file lock below serializes processes.
        private static readonly object fileLock = new object();

        [ThreadStatic]
        private static WriteEventErrorCode lastError;

        private readonly Guid providerId;
        private string logFile;

        public EventProvider(Guid providerGuid)
        {
            providerId = providerGuid;
            logFile = Environment.GetEnvironmentVariable("EVENTLOG_STANDIN_FILE");
            if (logFile == "")
            {
                logFile = null;
            }
        }

        public bool IsEnabled()
        {
            return logFile != null;
        }

        public static WriteEventErrorCode GetLastWriteEventError()
        {
            return lastError;
        }

        public void Close()
        {
            logFile = null;
        }

        /// <summary>
        /// Appends the event as one line to the log file. Returns true when written or when the
        /// provider is not enabled; false when the file cannot be written (see
        /// GetLastWriteEventError).
        /// </summary>
        public bool WriteEvent(ref EventDescriptor eventDescriptor, params object[] eventPayload)
        {
            string file = logFile;
            if (file == null)
            {
                return true;
            }
            StringBuilder line = new StringBuilder();
            line.Append(providerId.ToString("D")).Append('\t').Append(eventDescriptor.EventId)
                .Append('\t').Append(eventDescriptor.Channel).Append('\t').Append(eventDescriptor.Level);
            foreach (object value in eventPayload ?? new object[0])
            {
                string text = Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
                line.Append('\t').Append(text.Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ').Replace('\t', ' '));
            }
            byte[] bytes = Encoding.UTF8.GetBytes(line.Append('\n').ToString());
            try
            {
                lock (fileLock)
                {
                    using (FileStream fs = new FileStream(file, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite))
                    {
                        LockFile(fs);
                        try
                        {
                            fs.Seek(0, SeekOrigin.End);
                            fs.Write(bytes, 0, bytes.Length);
                            fs.Flush();
                        }
                        finally
                        {
                            fs.Unlock(0, 1);
                        }
                    }
                }
                lastError = WriteEventErrorCode.NoError;
                return true;
            }
            catch (DirectoryNotFoundException)
            {
                lastError = WriteEventErrorCode.DirectoryNotFound;
            }
            catch (UnauthorizedAccessException)
            {
                lastError = WriteEventErrorCode.AccessDenied;
            }
            catch (TimeoutException)
            {
                lastError = WriteEventErrorCode.FileLocked;
            }
            catch (IOException)
            {
                lastError = WriteEventErrorCode.IOError;
            }
            return false;
        }

        // Takes the first byte's lock, which every writing process asks for, waiting up to 5 s.
        private static void LockFile(FileStream fs)
        {
            for (int i = 0; ; i++)
            {
                try
                {
                    fs.Lock(0, 1);
                    return;
                }
                catch (IOException)
                {
                    if (i >= 500)
                    {
                        throw new TimeoutException();
                    }
                    Thread.Sleep(10);
                }
            }
        }
    }
}

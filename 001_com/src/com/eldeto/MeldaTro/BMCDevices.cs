/*
 * Keeps a list of devices and queries them in parallel, one thread per device per call. init runs
 * a forced reachability check on every device. FetchData starts the requested query only for
 * devices whose last check succeeded, so init must run first or no device takes part. Both methods
 * wait on their threads with bounded joins and log exceptions from thread setup to the meldatro
 * log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using com.Eldeto.Log;
using com.Eldeto.Utilities;
namespace com.Eldeto.MeldaTro
{
    public class BMCDevices
    {
        private List<BMCDevice> bmcs;
        /// <summary>
        /// Created empty on first access, and assigning null is ignored, so the getter never
        /// returns null.
        /// </summary>
        public List<BMCDevice> BMCs
        {
            get
            {
                if (null == bmcs)
                {
                    bmcs = new List<BMCDevice>();
                }
                return bmcs;
            }
            set
            {
                if (null != value)
                {
                    bmcs = value;
                }
            }
        }
        /// <summary>
        /// The comparison is exact and untrimmed, and the loop runs to the end, so with duplicate
        /// addresses the last match is returned; null when none matches.
        /// </summary>
        public BMCDevice item(String ip)
        {
            BMCDevice result = null;
            foreach (BMCDevice bmc in BMCs)
            {
                if (bmc.data.IP.Equals(ip))
                {
                    result = bmc;
                }
            }
            return result;
        }

        /// <summary>
        /// Removes only the first match; returning straight after Remove stops the foreach from
        /// going on over a list that has just changed, which would throw.
        /// </summary>
        public void Remove(String ip)
        {
            foreach (BMCDevice bmc in BMCs)
            {
                if (bmc.data.IP.Equals(ip))
                {
                    this.BMCs.Remove(bmc);
                    return;
                }
            }
        }

        public void init()
        {
            try
            {
                List<Thread> threads = new List<Thread>();
                foreach (BMCDevice dev in BMCs)
                {
                    Thread thread = new Thread(delegate()
                    {
                        dev.Active(true);
                    });
                    thread.Start();
                    threads.Add(thread);
                };
                foreach (var thread in threads)
                {
                    // Joins run in turn and each waits up to 60 seconds, so when every device
                    // hangs the call can wait 60 seconds per device; a thread still running after
                    // its join goes on and may update its device later.
                    thread.Join(60000);
                }

            }
            catch (Exception ex)
            {
                // Logged at Error level, so it passes the module filter whenever DebugLevel is at
                // least 1; an exception inside a device query is raised on its worker thread and
                // does not reach this catch.
                MyLog.writeLog("meldatro", "Exception " + System.Environment.NewLine + ex.StackTrace + " " + System.Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error, true);
            }
        }
        /// <summary>
        /// force defaults to true, so unless a caller passes false, every call re-runs the commands
        /// instead of using cached results.
        /// </summary>
        public void FetchData(String datatype, bool force = true)
        {
            try
            {
                List<Thread> threads = new List<Thread>();
                foreach (BMCDevice dev in BMCs)
                {
                    // Uses the stored result without force, so no query is sent here.
                    if (dev.Active())
                    {
                        // datatype is compared exactly and case-sensitively; an unknown value
                        // starts no threads, and the call returns once the loop ends.
                        if (datatype.Equals("sensor"))
                        {
                            Thread thread = new Thread(delegate()
                            {
                                dev.Sensors(force);
                            });
                            thread.Start();
                            threads.Add(thread);
                        }
                        if (datatype.Equals("acpipower"))
                        {
                            Thread thread = new Thread(delegate()
                            {
                                dev.ACPIPowerState(force);

                            });
                            thread.Start();
                            threads.Add(thread);
                        }
                        if (datatype.Equals("fru"))
                        {
                            Thread thread = new Thread(delegate()
                            {
                                dev.FRUs(force);

                            });
                            thread.Start();
                            threads.Add(thread);
                        }
                        if (datatype.Equals("lan"))
                        {
                            Thread thread = new Thread(delegate()
                            {
                                dev.BMCLan(force);
                            });
                            thread.Start();
                            threads.Add(thread);
                        }
                        if (datatype.Equals("version"))
                        {
                            Thread thread = new Thread(delegate()
                            {
                                dev.VERs(force);
                            });
                            thread.Start();
                            threads.Add(thread);
                        }
                        if (datatype.Equals("fan"))
                        {
                            Thread thread = new Thread(delegate()
                            {
                                dev.Fan(force);
                            });
                            thread.Start();
                            threads.Add(thread);
                        }
                        if (datatype.Equals("nodekey"))
                        {
                            Thread thread = new Thread(delegate()
                            {
                                dev.NODEKEYs(force);
                            });
                            thread.Start();
                            threads.Add(thread);
                        }
                    }
                };
                foreach (var thread in threads)
                {
                    // Same bounded, sequential waiting as in init: up to 60 seconds per started
                    // thread.
                    thread.Join(60000);
                }

            }
            catch (Exception ex)
            {
                MyLog.writeLog("meldatro", "Exception " + System.Environment.NewLine + ex.StackTrace + " " + System.Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error, true);
            }
        }
    }
}

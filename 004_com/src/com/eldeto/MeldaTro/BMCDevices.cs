/*
 * Keeps a list of BMCDevice objects and spreads work over them, one thread per device. init runs a
 * forced Active check on every device. FetchData then starts one chosen query on each device the
 * last check found active, so init, or a forced Active on each device, must run first or FetchData
 * starts nothing. Both methods wait for their threads with a timeout and log exceptions instead of
 * throwing them.
 */
using com.Eldeto.Log; 
using com.eldeto.scom.SOLNETORClass;
using System;
using System.Collections.Generic;
using System.Threading;

namespace com.Eldeto.MeldaTro
{
    public class BMCDevices
    {
        private List<BMCDevice> bmcs; 
        /// <summary>
        /// Never returns null: an empty list is created on first read, and assigning null is
        /// ignored.
        /// </summary>
        public List<BMCDevice> BMCs
        {
            get
            {
                if (bmcs == null)
                {
                    bmcs = new List<BMCDevice>();
                }
                return bmcs;
            }
            set
            {
                if (value != null)
                {
                    bmcs = value;
                }
            }
        }
        /// <summary>
        /// Compares addresses exactly, without trimming. The loop does not stop early, so with
        /// duplicates the last match is returned; null is returned when nothing matches.
        /// </summary>
        public BMCDevice item(string ip)
        {
            BMCDevice rt = null;
            foreach (BMCDevice b in BMCs)
            {
                if (b.data.IP.Equals(ip))
                {
                    rt = b;
                }
            }
            return rt;
        }
        public void Remove(string ip)
        {
            foreach (BMCDevice b in BMCs)
            {
                if (b.data.IP.Equals(ip))
                {
                    // The break right after removing is needed, because continuing a foreach over
                    // a List after changing it throws; only the first device with the address is
                    // removed.
                    BMCs.Remove(b);
                    break;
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
                    // A foreach loop variable is captured per iteration, so each thread works on
                    // its own device rather than the last one.
                    Thread thread = new Thread(() => { dev.Active(true); });
                    thread.Start();
                    threads.Add(thread);
                }
                foreach (Thread thread in threads)
                {
                    // Joins run one after another, each waiting up to 60 seconds, so hung devices
                    // can delay the return by up to a minute per thread; a thread still running
                    // after its timeout carries on and may set its result later.
                    thread.Join(60000);
                }
            }
            catch (Exception ex)
            {
                MyLog.writeLog("meldatro", "Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error, true);

            }

        }
        /// <summary>
        /// datatype picks the query by exact name: sensor, acpipower, fru, lan, version, fan or
        /// nodekey; any other value starts no threads. force defaults to true here, so each call
        /// refetches unless the caller passes false.
        /// </summary>
        public void FetchData(string datatype, bool force = true)
        {
            try {
                List<Thread> threads = new List<Thread>();
                foreach (BMCDevice dev in BMCs)
                {
                    // Active(false) only reads the flag from the last forced check, so it runs no
                    // command of its own.
                    if (dev.Active(false) == true)
                    {
                        if (datatype.Equals("sensor"))
                        {
                            Thread thread = new Thread(() =>
                            {
                                dev.Sensors(force);
                            });
                            thread.Start();
                            threads.Add(thread);
                        }
                        if (datatype.Equals("acpipower"))
                        {
                            Thread thread = new Thread(() =>
                            {
                                dev.ACPIPowerState(force);
                            });
                            thread.Start();
                            threads.Add(thread);
                        }
                        if (datatype.Equals("fru"))
                        {
                            Thread thread = new Thread(() =>
                            {
                                dev.FRUs(force);
                            });
                            thread.Start();
                            threads.Add(thread);
                        }
                        if (datatype.Equals("lan"))
                        {
                            Thread thread = new Thread(() =>
                            {
                                dev.BMCLan(force);
                            });
                            thread.Start();
                            threads.Add(thread);
                        }
                        if (datatype.Equals("version"))
                        {
                            Thread thread = new Thread(() =>
                            {
                                dev.VERs(force);
                            });
                            thread.Start();
                            threads.Add(thread);
                        }
                        if (datatype.Equals("fan"))
                        {
                            Thread thread = new Thread(() =>
                            {
                                dev.Fan(force);
                            });
                            thread.Start();
                            threads.Add(thread);
                        }
                        if (datatype.Equals("nodekey"))
                        {
                            Thread thread = new Thread(() =>
                            {
                                dev.NODEKEYs(force);
                            });
                            thread.Start();
                            threads.Add(thread);
                        }
                    }
                }
                // Same waiting as in init: up to 60 seconds per thread, in turn.
                foreach (Thread thread in threads)
                {
                    thread.Join(60000);
                }
            }
            catch (Exception ex)
            {
                MyLog.writeLog("meldatro", "Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error, true);

            }




        }
    }
}

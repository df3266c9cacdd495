/*
 * Serves monitoring objects to the presentation layer as lists of strings, one string per object,
 * each built by OMCF.ManagementObjectData2Json from a MonitoringObject. Both data commands take
 * the same static lock, so calls run one at a time across every instance. Both log failures
 * through MyLog and return whatever list they have instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Microsoft.EnterpriseManagement.Presentation.DataAccess;
using com.Eldeto.Log;
using com.eldeto.scom.SELLEZOSerialization;
using com.eldeto.scom.SOLNETORClass;
using com.eldeto.scom.SMCOMAPI;
using Microsoft.EnterpriseManagement.Monitoring;
using Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement.Configuration;

namespace Eldeto.Core.Controls.Data
{
    [DataProvider()]
    class DataProvider
    {
        /// <summary>
        /// Static, so it is shared by every instance and by both commands. A second caller waits
        /// until the first has built and returned its list.
        /// </summary>
        static object thisLock = new object();

        [DataCommand()]
        public IEnumerable<String> GetDataObject(String ClassString, String GUID)
        {
            lock (thisLock)
            {
                List<String> list = new List<String>();
                try
                {
                    MonitoringObject mo = OMCF.GetMonitoringObject(GUID);
                    list.Add(OMCF.ManagementObjectData2Json(ClassString, mo));
                    return list;
                }
                catch (Exception e)
                {
                    // After any failure the empty list below is returned, so the caller cannot
                    // tell from the result whether the object was missing or failed to load.
                    MyLog.writeLog("smcdp", "Exception " + Environment.NewLine + e.StackTrace + " " + Environment.NewLine + "[" + e.Message + "]", MyLog.LogLevel.Error, true);
                }
                return list;
            }
        }
        [DataCommand()]
        public IEnumerable<String> GetDataObjects(String ClassString, String QueryString)
        {
            lock (thisLock)
            {
                List<String> list = new List<String>();
                try
                {
                    IObjectReader<MonitoringObject> obj = OMCF.GetMonitoringObjects(ClassString, QueryString);
                    MyLog.writeLog("smcdp", ClassString + " count " + obj.Count.ToString(), MyLog.LogLevel.Debug, true);
                    foreach (MonitoringObject MObj in obj)
                    {
                        list.Add(OMCF.ManagementObjectData2Json(ClassString, MObj));
                    }
                }
                catch (Exception e)
                {
                    // Strings added before the failure stay in the list. If the third object's
                    // conversion throws, the first two are still returned.
                    MyLog.writeLog("smcdp", "GetDataObjects exception"+e.Message, MyLog.LogLevel.Error, true);
                }
                return list;
            }
        }
    }
}

/*
 * Runs SMCSSCS as a Windows service; ServiceBase.Run blocks until the service stops.
 */
using System.ServiceProcess;

namespace SSM_SCOM_Connector_Service
{
    static class Program
    {
        /// <summary>
        /// 應用程式的主要進入點。
        /// </summary>
        static void Main()
        {
            ServiceBase.Run(new SMCSSCS());
        }
    }
}

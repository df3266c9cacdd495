/*
 * Rebuilds the in-memory SSM list from an encrypted config file. The file is decrypted into a
 * memory stream, and every shared buffer is emptied. Each semicolon-separated line then becomes an
 * SSMItem, which is passed to Get_Hosts and added to lvSSMBuffer.
 */
using System;
using System.Runtime;
using System.Net.Sockets;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;

using System.IO;

using com.Eldeto.Log;
using com.Eldeto.Utilities;

using com.eldeto.scom;
using SOLNETORClass = com.eldeto.scom.SOLNETORClass;



namespace com.Eldeto.TELBERIAApi
{
    public partial class TELBERIAApi
    {
        #region SSM Public Method

        public static void InitSSMData()
        {
            // When the file is absent, nothing is cleared, so earlier buffer contents stay in
            // place.
            if (File.Exists(MyLog.SSMCfgFile))
            {
                MemoryStream _buffStream;
                AEScrypto.LoadFileAndDecrypt(MyLog.SSMCfgFile, out _buffStream);
                StreamReader _sr = new StreamReader(_buffStream);
                try
                {
                    // Emptying every buffer first stops entries from an earlier load from mixing
                    // with this one.
                    lvSSMBuffer.Clear();
                    lvHostBuffer.Clear();
                    lvServiceBuffer.Clear();
                    lvEventBuffer.Clear();
                    lvNodePKBuffer.Clear();
                    lvComputerSystemsBuffer.Clear();
                    lvOSBuffer.Clear();
                    lvProcessorsBuffer.Clear();
                    lvMemoryBuffer.Clear();
                    lvDiskDrivesBuffer.Clear();
                    lvNetworksBuffer.Clear();
                    lvBIOSBuffer.Clear();
                    lvIPMIBuffer.Clear();
                    lvBaseboardsBuffer.Clear();
                    while(_sr.Peek() >= 0)
                    {
                        string[] sArray = _sr.ReadLine().Split(';');         
                        SOLNETORClass.SSMItem objSSM = new SOLNETORClass.SSMItem();                    
                        objSSM.Name = sArray[0];                            
                        objSSM.IP = sArray[0];                              
                        objSSM._Username = sArray[1];                      
                        objSSM._Encrypted = sArray[2];                     
                        // The counts hold the text "NA" until something sets them.
                        objSSM.HostCount = "NA";                           
                        objSSM.ServiceCount = "NA";                        
                        // The item goes to Get_Hosts by ref before it is stored, so any changes
                        // Get_Hosts makes to it are kept in the buffer.
                        Get_Hosts(ref objSSM);                              
                        lvSSMBuffer.Add(objSSM);                            
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged at Error level and not rethrown, so callers cannot tell
                    // that the load stopped partway.
                    MyLog.writeLog("ssmapi", "Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error, true);
                }
                finally
                {
                    // Closing the StreamReader also closes the decrypted memory stream, and this
                    // runs even after an exception.
                    _sr.Close();
                }
            }
        }
        #endregion
    }
}

/*
 * Get-BMC_Reset is a PowerShell cmdlet that passes the given address and the text "ipmi reset" to
 * MeldaTro.runTELRAVOCommand, then writes the returned lines to the pipeline as one string. The
 * same joined text is written whether the reply has one line or several, and whether or not a
 * single line contains "done".
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Net;
using com.Eldeto.MeldaTro;

namespace Eldeto.BIN.PSLibrary
{
    [Cmdlet(VerbsCommon.Get, "BMC_Reset")]
    public class Get_BMC_Reset : PSCmdlet
    {
        [Parameter(Position = 0, Mandatory = true)]
        public string ip;
        
        protected override void ProcessRecord()
        {
            try
            {
                MeldaTro sc = new MeldaTro();
                List<string> response = null;
                
                response = sc.runTELRAVOCommand(ip, "ipmi reset");
                string result = "";
                foreach (string s in response)
                {
                    // Every line gets a newline, the last one too, so a reply of "a" and "b"
                    // becomes "a", newline, "b", newline.
                    result += s + System.Environment.NewLine;
                }

                if (response.Count == 1)
                {
                    if (response[0].Trim().ToLower().Contains("done"))
                    {
                        this.WriteObject(result, true);
                    }
                    else
                    {
                        this.WriteObject(result, true);
                    }
                }
                else //response.Count > 1
                {
                    this.WriteObject(result, true);
                }
            }
            catch (WebException ex)
            {
                // Only a WebException becomes the plain string "NG"; any other exception
                // propagates out of ProcessRecord.
                WriteObject("NG", true);
            }
        }
    }
}

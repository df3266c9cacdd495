/*
 * Get-PowerControl is a PowerShell cmdlet that passes the given address and "ipmi power " plus the
 * action to MeldaTro.runTELRAVOCommand. It writes the returned lines to the pipeline as one
 * string, with a newline after each line. The written text is the same whatever the reply's line
 * count or content.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Net;
using com.Eldeto.MeldaTro;

namespace Eldeto.BIN.PSLibrary
{
    [Cmdlet(VerbsCommon.Get, "PowerControl")]
    public class Get_PowerControl : PSCmdlet
    {
        [Parameter(Position = 0, Mandatory = true)]
        public string ip;
        [Parameter(Position = 1, Mandatory = true)]
        public string action;

        protected override void ProcessRecord()
        {
            try
            {
                MeldaTro sc = new MeldaTro();
                List<string> response = null;
                
                // The action is appended unchanged, so an action of "on" sends "ipmi power on"; no
                // value is checked here.
                response = sc.runTELRAVOCommand(ip, "ipmi power " + action);
                string result = "";
                foreach (string s in response)
                {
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
                // Only a WebException turns into "NG"; other exceptions propagate out of
                // ProcessRecord.
                WriteObject("NG", true);
            }
        }
    }
}

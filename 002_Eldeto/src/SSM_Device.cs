/*
 * Serializable holder for one device's address in the public IP field, which stays null after the
 * parameterless constructor until it is assigned.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Script.Serialization;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

[Serializable]
public class SSM_Device
{
	public string IP;
		
	public SSM_Device()
	{
		
	}
}

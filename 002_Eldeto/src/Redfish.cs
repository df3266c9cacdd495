/*
 * Declares two serializable data holders: oauth2, whose public fields are named like an OAuth 2.0
 * token response, and ResultData, which pairs a dictionary with status and response strings.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Script.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

[Serializable]
public class oauth2
{
	public string access_token;
	public string token_type;
	public int expires_in;
	public string scope;

	public oauth2()
	{
	}
}

[Serializable]
public class ResultData
{
	/// <summary>
	/// Has no initializer, so it stays null until assigned, unlike status and response, which start
	/// empty.
	/// </summary>
	public Dictionary<string, object> dict;
	public string status = "";
	public string response = "";

	public ResultData()
	{
	}
}

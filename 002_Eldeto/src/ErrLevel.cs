/*
 * Defines four message levels, none through debug, numbered zero to three in order.
 */
using System.Management.Automation.Runspaces;

using System.Security;
using System.Security.Cryptography;
using System.Web.Script.Serialization;
using System.Windows.Forms;

public enum ErrLevel
{
	none,
	error,
	warning,
	debug
}

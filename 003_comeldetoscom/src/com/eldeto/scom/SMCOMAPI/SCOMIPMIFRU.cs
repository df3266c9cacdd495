/*
 * Mirrors one IPMI board's FRU inventory into SCOM as an instance of the Eldeto.Server.IPMI.FRU
 * class. CreateObject looks the instance up by the BMC's IP. If it exists, UpdateObject overwrites
 * and commits its FRU fields and that object is returned; otherwise a new, uncommitted object is
 * filled in, including the properties that link it to the IPMI device, connector service and
 * computer. The management pack class is fetched from OMCF on first use and kept in a static
 * field. Failures are logged through MyLog under module "smcomapi" at Error level, which writeLog
 * lets through regardless of the module filter.
 */
using System;
using com.Eldeto.Log;
using Microsoft.EnterpriseManagement.Configuration;
using Microsoft.EnterpriseManagement.Common;

namespace com.eldeto.scom.SMCOMAPI
{
    public class SCOMIPMIFRU
    {
        private static ManagementPackClass _class;

        public static ManagementPackClass Class
        {
            get
            {
                // Looked up by name on first access and cached; a null result leaves the field
                // null, so the lookup is repeated on the next access.
                if (_class == null)
                {
                    _class = OMCF.GetManagementPackClass("Eldeto.Server.IPMI.FRU");
                }
                return _class;
            }
        }

        /// <summary>
        /// Doubles single quotes so the value stays inside the quoted literal of the criteria
        /// string: a'b becomes a''b. A null input gives null, which concatenates as empty text.
        /// </summary>
        private static string EscapeCriteriaValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public static EnterpriseManagementObject CreateObject(string dmsName, string bmcIP, SOLNETORClass.FRUItem item)
        {
            try
            {
                // Only the device IP is matched, and the first result is taken when several
                // objects match.
                string WhereQuery = @"[Eldeto.Server.IPMI.Device].[IP]='" + EscapeCriteriaValue(bmcIP) + @"'";

                IObjectReader<EnterpriseManagementObject> reader = OMCF.GetManagementObjects(Class, WhereQuery);
                EnterpriseManagementObject mo;
                if (reader.Count > 0)
                {
                    mo = reader.GetData(0);
                    UpdateObject(mo, item);
                    return mo;
                }

                // The new object is returned without Commit; if any step above throws, the caller
                // gets null instead.
                CreatableEnterpriseManagementObject emo = new CreatableEnterpriseManagementObject(OMCF.connector.ManagementGroup, Class);
                emo[Class, "ChassisType"].Value = StringExt.Truncate(item.ChassisType, 255);
                emo[Class, "ChassisPartNumber"].Value = StringExt.Truncate(item.ChassisPartNumber, 255);
                emo[Class, "ChassisSerialNumber"].Value = StringExt.Truncate(item.ChassisSerialNumber, 255);
                emo[Class, "BoardMfgDatetime"].Value = StringExt.Truncate(item.BoardMfgDatetime, 255);
                emo[Class, "BoardManufacturerName"].Value = StringExt.Truncate(item.BoardManufacturerName, 255);
                emo[Class, "BoardProductName"].Value = StringExt.Truncate(item.BoardProductName, 255);
                emo[Class, "BoardSerialNumber"].Value = StringExt.Truncate(item.BoardSerialNumber, 255);
                emo[Class, "BoardPartNumber"].Value = StringExt.Truncate(item.BoardPartNumber, 255);
                emo[Class, "ProductManufacturerName"].Value = StringExt.Truncate(item.ProductManufacturerName, 255);
                emo[Class, "ProductName"].Value = StringExt.Truncate(item.ProductName, 255);
                emo[Class, "ProductPartModelNumber"].Value = StringExt.Truncate(item.ProductPartModelNumber, 255);
                emo[Class, "ProductVersion"].Value = StringExt.Truncate(item.ProductVersion, 255);
                emo[Class, "ProductSerialNumber"].Value = StringExt.Truncate(item.ProductSerialNumber, 255);
                emo[Class, "ProductAssetTag"].Value = StringExt.Truncate(item.ProductAssetTag, 255);
                // These four values belong to the device, connector service, computer and
                // system-entity classes rather than the FRU class; the IP set here is the value
                // the lookup above searches on.
                emo[SCOMIPMIDevice.Class, "IP"].Value = StringExt.Truncate(bmcIP, 255);
                emo[TELRAVOService.Class, "ServiceName"].Value = StringExt.Truncate("Eldeto.IPMI.Connector", 255);
                emo[SCOMWinComp.Class, "PrincipalName"].Value = StringExt.Truncate(dmsName, 255);
                emo[SCOMSysEntity.Class, "DisplayName"].Value = StringExt.Truncate("FRU Information", 255);
                return emo;
            }
            catch (Exception ex)
            {
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error);
                return null;
            }
        }

        /// <summary>
        /// Rewrites all fourteen FRU fields but leaves the IP and the other linked properties
        /// alone, then commits. Exceptions are logged and swallowed, so CreateObject still returns
        /// an existing object whose update failed.
        /// </summary>
        public static void UpdateObject(EnterpriseManagementObject ManagementObject, SOLNETORClass.FRUItem item)
        {

            try
            {
                ManagementObject[Class, "ChassisType"].Value = StringExt.Truncate(item.ChassisType, 255);
                ManagementObject[Class, "ChassisPartNumber"].Value = StringExt.Truncate(item.ChassisPartNumber, 255);
                ManagementObject[Class, "ChassisSerialNumber"].Value = StringExt.Truncate(item.ChassisSerialNumber, 255);
                ManagementObject[Class, "BoardMfgDatetime"].Value = StringExt.Truncate(item.BoardMfgDatetime, 255);
                ManagementObject[Class, "BoardManufacturerName"].Value = StringExt.Truncate(item.BoardManufacturerName, 255);
                ManagementObject[Class, "BoardProductName"].Value = StringExt.Truncate(item.BoardProductName, 255);
                ManagementObject[Class, "BoardSerialNumber"].Value = StringExt.Truncate(item.BoardSerialNumber, 255);
                ManagementObject[Class, "BoardPartNumber"].Value = StringExt.Truncate(item.BoardPartNumber, 255);
                ManagementObject[Class, "ProductManufacturerName"].Value = StringExt.Truncate(item.ProductManufacturerName, 255);
                ManagementObject[Class, "ProductName"].Value = StringExt.Truncate(item.ProductName, 255);
                ManagementObject[Class, "ProductPartModelNumber"].Value = StringExt.Truncate(item.ProductPartModelNumber, 255);
                ManagementObject[Class, "ProductVersion"].Value = StringExt.Truncate(item.ProductVersion, 255);
                ManagementObject[Class, "ProductSerialNumber"].Value = StringExt.Truncate(item.ProductSerialNumber, 255);
                ManagementObject[Class, "ProductAssetTag"].Value = StringExt.Truncate(item.ProductAssetTag, 255);
                ManagementObject.Commit();
            }
            catch (Exception ex)
            {
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error);
            }
        }
    }
}

/*
 * Creates or refreshes the Operations Manager object that holds one device's FRU inventory.
 * CreateObject looks for an existing FRU object by BMC IP alone, so each IP maps to at most one
 * such object. A match is updated and committed through UpdateObject and returned; otherwise a new
 * uncommitted object is filled and returned for the caller to commit. Both methods write the same
 * fourteen fields, each cut to 255 characters, and both log and swallow exceptions.
 */
using System;
using com.Eldeto.SMIP;
using com.eldeto.scom.SOLNETORClass;
using Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement.Configuration;
using Microsoft.EnterpriseManagement;
using com.Eldeto.Log;

namespace com.eldeto.scom.SMCOMAPI
{
    public class SCOMIPMIFRU
    {
        /// <summary>
        /// Resolved on first access to Class and reused afterwards. A null result is looked up
        /// again on the next access.
        /// </summary>
        private static ManagementPackClass _class;

        public static ManagementPackClass Class
        {
            get
            {
                if (_class == null)
                {
                    _class = OMCF.GetManagementPackClass("Eldeto.Server.IPMI.FRU");
                }
                return _class;
            }
        }

        public static EnterpriseManagementObject CreateObject(string dmsName, string bmcIP, FRUItem item)
        {
            try
            {
                // Single quotes in the IP are doubled so the value stays inside the quoted
                // criteria literal, e.g. a'b is written as 'a''b'. A null IP is searched as an
                // empty string.
                string searchCriteria = "[Eldeto.Server.IPMI.Device].[IP]='" + (bmcIP ?? "").Replace("'", "''") + "'";
                IObjectReader<EnterpriseManagementObject> scomFRUs = OMCF.GetManagementObjects(Class, searchCriteria);
                if (scomFRUs.Count > 0)
                {
                    // When several objects match, only the first one read is updated and returned.
                    EnterpriseManagementObject mo = scomFRUs.GetData(0);
                    // UpdateObject swallows its own errors, so the existing object is returned
                    // even if its commit failed.
                    UpdateObject(mo, item);
                    return mo;
                }
                // The new object is built but not committed here, so it stays out of the
                // management group until the caller commits or inserts it.
                CreatableEnterpriseManagementObject obj = new CreatableEnterpriseManagementObject(OMCF.connector.ManagementGroup, Class);

                obj[Class, "ChassisType"].Value = StringExt.Truncate(item.ChassisType, 255);
                obj[Class, "ChassisPartNumber"].Value = StringExt.Truncate(item.ChassisPartNumber, 255);
                obj[Class, "ChassisSerialNumber"].Value = StringExt.Truncate(item.ChassisSerialNumber, 255);
                obj[Class, "BoardMfgDatetime"].Value = StringExt.Truncate(item.BoardMfgDatetime, 255);
                obj[Class, "BoardManufacturerName"].Value = StringExt.Truncate(item.BoardManufacturerName, 255);
                obj[Class, "BoardProductName"].Value = StringExt.Truncate(item.BoardProductName, 255);
                obj[Class, "BoardSerialNumber"].Value = StringExt.Truncate(item.BoardSerialNumber, 255);
                obj[Class, "BoardPartNumber"].Value = StringExt.Truncate(item.BoardPartNumber, 255);
                obj[Class, "ProductManufacturerName"].Value = StringExt.Truncate(item.ProductManufacturerName, 255);
                obj[Class, "ProductName"].Value = StringExt.Truncate(item.ProductName, 255);
                obj[Class, "ProductPartModelNumber"].Value = StringExt.Truncate(item.ProductPartModelNumber, 255);
                obj[Class, "ProductVersion"].Value = StringExt.Truncate(item.ProductVersion, 255);
                obj[Class, "ProductSerialNumber"].Value = StringExt.Truncate(item.ProductSerialNumber, 255);
                obj[Class, "ProductAssetTag"].Value = StringExt.Truncate(item.ProductAssetTag, 255);

                // These values fill properties defined by the other classes, which the new object
                // carries besides its own. The IP written here is the one CreateObject searches
                // on, so a later call finds this object.
                obj[SCOMIPMIDevice.Class, "IP"].Value = StringExt.Truncate(bmcIP, 255);
                obj[TELRAVOService.Class, "ServiceName"].Value = StringExt.Truncate("Eldeto.IPMI.Connector", 255);
                obj[SCOMWinComp.Class, "PrincipalName"].Value = StringExt.Truncate(dmsName, 255);
                obj[SCOMSysEntity.Class, "DisplayName"].Value = StringExt.Truncate("FRU Information", 255);

                return obj;
            }
            catch (Exception e)
            {
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + e.StackTrace + " " + Environment.NewLine + "[" + e.Message + "]", MyLog.LogLevel.Error, true);
                // Null tells the caller that nothing was found or built, including when the search
                // itself failed.
                return null;
            }
        }

        /// <summary>
        /// Overwrites every FRU field with the item's current values and commits at once. The
        /// device IP and the other inherited values are left as they were.
        /// </summary>
        public static void UpdateObject(EnterpriseManagementObject ManagementObject, FRUItem item)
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
            catch (Exception e)
            {
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + e.StackTrace + " " + Environment.NewLine + "[" + e.Message + "]", MyLog.LogLevel.Error, true);
            }
        }
    }
}

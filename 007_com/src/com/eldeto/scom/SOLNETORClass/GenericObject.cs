/*
 * Holds an object's identifier, name, health state and last-modified value as settable properties,
 * and its text properties start as empty strings instead of null.
 */
using System;
using Microsoft.EnterpriseManagement.Common;
using System.ServiceProcess;

namespace com.eldeto.scom.SOLNETORClass
{
    public class GenericObject
    {
        /// <summary>
        /// Id has no initializer, so it stays Guid.Empty until it is set.
        /// </summary>
        public Guid Id
        {
            get;
            set;
        }
        public string Name
        {
            get;
            set;
        } = "";
        public string HealthState
        {
            get;
            set;
        } = "";
        public string LastModified
        {
            get;
            set;
        } = "";
    }
}

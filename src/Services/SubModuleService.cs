/*
 * Serves as a base for component services that hand out driver objects by module name from a
 * dictionary the derived class fills. The name-only and requestor overloads look names up and
 * throw when a name is missing. The Type overload defers to the derived class without throwing,
 * and disposing the service disposes every stored driver that implements IDisposable.
 */
using System;
using System.Collections.Generic;
using Agilent.CalTest.ModuleCommon;
using Agilent.TMDeveloper.ComponentModel;
using Agilent.TMDeveloper.ComponentModel.Common;

namespace Agilent.CalTest.Common.Services
{
    [System.ComponentModel.DesignerCategory("Code")]
    public abstract class SubModuleService : System.ComponentModel.Component, ISubmoduleService
    {
        protected IConfigurationService ConfigurationService
        {
            get
            {
                // Resolved through the component's Site on every access, so the service must be
                // sited in a container before this is used.
                return (IConfigurationService)Site.GetService(typeof(IConfigurationService));
            }
        }

        protected IEquipmentService mEquipmentService;
        protected Dictionary<string, object> mDriverDictionary = new Dictionary<string, object>();



        public SubModuleService(IEquipmentService eqService)
        {
            mEquipmentService = eqService;
        }

        #region ISubmoduleService Members

        /// <summary>
        /// Passes a null requestor, and a missing name throws.
        /// </summary>
        public object GetSubmodule(string moduleName)
        {
            return GetSubmodule(null, moduleName);
        }
        public abstract object GetSubmodule(object requestor, string moduleName, Type type, bool throwException);

        /// <summary>
        /// The requestor is ignored here; a missing name either throws or, when throwException is
        /// false, returns null.
        /// </summary>
        public object GetSubmodule(object requestor, string moduleName, bool throwException)
        {
            object foundDriver = null;

            if (!mDriverDictionary.TryGetValue(moduleName, out foundDriver))
            {
                if (throwException)
                {
                    throw new Exception(string.Format("SubModuleService could not find a match for {0}.", moduleName));
                }
            }
            return foundDriver;
        }

        public object GetSubmodule(object requestor, string moduleName)
        {
            return GetSubmodule(requestor, moduleName, true);
        }

        /// <summary>
        /// Delegates to the derived class's typed lookup with throwException false.
        /// </summary>
        public object GetSubmodule(object requestor, string moduleName, Type type)
        {
            return GetSubmodule(requestor, moduleName, type, false);
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Drivers are disposed when the service is, so the service owns every driver placed in
            // the dictionary; the finalizer (disposing false) leaves them to their own.
            if (disposing)
            {
                foreach (object o in mDriverDictionary.Values)
                {
                    if (o is IDisposable)
                    {
                        ((IDisposable) o).Dispose();
                    }
                }
            }
        }
    }
}

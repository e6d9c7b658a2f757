/*
 * Runs registered cleanup handlers when the application domain unloads or the process exits. The
 * static constructor builds a single instance, and its private constructor hooks
 * SingletonDomainUnload to both events. AddHandler pushes each handler onto the inherited Stack
 * under a shared lock. The unload method takes the same lock and calls the handlers, last pushed
 * first.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Security;                 // SecurityCriticalAttribute
using System.Security.Permissions;     // SecurityPermission
using System.Runtime.ConstrainedExecution;
using System.Runtime.CompilerServices;
using System.Threading;                // Monitor

namespace DocXFilter
{
    #region class ModuleUninitializer

    /// <summary>
    /// Encapsulation of the functionality around the AppDomain closing events.
    /// </summary>
    internal class ModuleUninitializer : System.Collections.Stack
    {
        /// <summary>
        /// Prepares the delegate ahead of time so it can run inside the constrained region at
        /// unload; isLockTaken makes the finally release the lock only if Enter got it.
        /// </summary>
        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            bool isLockTaken = false;
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
                System.Threading.Monitor.Enter(@lock, ref isLockTaken);
                System.Runtime.CompilerServices.RuntimeHelpers.PrepareDelegate(handler);
                Push(handler);
            }
            finally
            {
                if (isLockTaken)
                {
                    System.Threading.Monitor.Exit(@lock);
                }
            }
        }

        #region Singleton

        /// <summary>
        /// Static, so AddHandler and the unload method serialise on the same object.
        /// </summary>
        private static Object @lock = new Object();  // internal only for ModuleUninitializer to use.
        internal static ModuleUninitializer _ModuleUninitializer;

        /// <summary>
        /// The runtime runs a static constructor once per domain, before _ModuleUninitializer is
        /// first used.
        /// </summary>
        [SecurityCritical]
        static ModuleUninitializer()
        {
            // Do at static ModuleUninitializer() so its only called once for the AppDomain.
            _ModuleUninitializer = new ModuleUninitializer();
        }

        /// <summary>
        /// The same delegate handles both events, and handlers stay on the stack after running, so
        /// each event that fires calls all of them again.
        /// </summary>
        [SecuritySafeCritical]
        private ModuleUninitializer()
        {
            EventHandler appDomainEvent = new EventHandler(SingletonDomainUnload);
            AppDomain.CurrentDomain.DomainUnload += appDomainEvent;
            AppDomain.CurrentDomain.ProcessExit += appDomainEvent;
        }
       
        #endregion

        [SecurityCritical]
        [PrePrepareMethod]
        private void SingletonDomainUnload(Object source, EventArgs arguments)
        {
            IEnumerator iterator;
            bool isLockTaken = false;
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
                System.Threading.Monitor.Enter(@lock, ref isLockTaken);
                iterator = this.GetEnumerator();
                try
                {
                    // Stack enumerates from the top, so the handler pushed last runs first. An
                    // exception from a handler ends the loop, and the finally blocks still dispose
                    // the enumerator and release the lock.
                    while (iterator.MoveNext())
                    {
                        ((EventHandler)iterator.Current)(source, arguments);
                    }
                }
                finally
                {
                    IEnumerator tempEnum = iterator;
                    System.IDisposable d = tempEnum as System.IDisposable;
                    if (d != null)
                    {
                        d.Dispose();
                    }
                }
            }
            finally
            {
                if (isLockTaken)
                {
                    System.Threading.Monitor.Exit(@lock);
                }
            }
        }
    }
    #endregion // class ModuleUninitializer
}

using System;
using System.Runtime.CompilerServices;

namespace PptxDocumentFormat.Util
{
    internal class ModuleUninitializer : System.Collections.Stack
    {
        // A lock used to synchronize the Push(...) method and the SingletonDomainUnload(...) method...
        private static object @lock = new Object();

        // Never actually used. We just need our private constructor to run before the _ModuleUninitializer field is initialized...
        internal static ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer() ;

        // A private constructor to force us to be a singleton...
        [System.Security.SecuritySafeCritical]
        private ModuleUninitializer()
        {
            // Hook up the unload event handler to the current app-domain...
            EventHandler unloadHandler = new EventHandler(SingletonDomainUnload) ;

            System.AppDomain.CurrentDomain.DomainUnload += unloadHandler ;
            // ProcessExit is hooked too, so handlers also run when the process exits. Nothing pops
            // the stack, so each event that fires runs every handler again.
            System.AppDomain.CurrentDomain.ProcessExit += unloadHandler ;
        }

        // A method to add a cleanup handler for which we prepare the delegate...
        [System.Security.SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            bool lockAcquired = false;

            // Called before the try so that the finally block is prepared ahead of time and the
            // lock release cannot fail there.
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                // Acquire the lock...
                System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
                // This overload sets lockAcquired only once the lock is held, so the finally exits
                // the monitor only when it was entered.
                System.Threading.Monitor.Enter(@lock, ref lockAcquired) ;

                // Prepare the method...
                System.Runtime.CompilerServices.RuntimeHelpers.PrepareDelegate(handler);

                // Add the new handler...
                Push(handler) ;
            }
            finally
            {
                // Release the lock...
                if (lockAcquired)
                {
                    System.Threading.Monitor.Exit(@lock) ;
                }
            }
        }

        // The event-handler...
        [System.Security.SecurityCritical]
        [System.Runtime.ConstrainedExecution.PrePrepareMethod]
        private void SingletonDomainUnload(Object source, EventArgs arguments)
        {
            bool lockAcquired = false;

            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                // Acquire the lock...
                System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
                System.Threading.Monitor.Enter(@lock, ref lockAcquired);

                // Call the handlers in reverse order...
                System.Collections.IEnumerator iterator = GetEnumerator();

                try
                {
                    // A Stack enumerates from the last item pushed, so the last handler added runs
                    // first. If one handler throws, the rest are skipped, and the lock is still
                    // released.
                    while (iterator.MoveNext())
                    {
                        ((EventHandler)iterator.Current).Invoke(source, arguments);
                    }
                }
                finally
                {
                    // The non-generic enumerator need not implement IDisposable, so it is disposed
                    // only when the cast succeeds.
                    System.IDisposable disposable = (iterator as System.IDisposable);

                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
            finally
            {
                // Release the lock...
                if (lockAcquired)
                {
                    System.Threading.Monitor.Exit(@lock);
                }
            }
        }
    }
}

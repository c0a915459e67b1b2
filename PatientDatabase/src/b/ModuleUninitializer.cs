using System;
using System.Runtime.CompilerServices;
using System.Security;
using System.Runtime.ConstrainedExecution;
using System.Collections;

namespace b
{
    /// <summary>
    /// Manages the execution of uninitialization functions that need to be run when the module is unloaded.
    /// </summary>
    internal class ModuleUninitializer : Stack
    {
        /// <summary>
        /// Adds an uninitializer handler to the list of uninitializers to call when the C++ module is unloaded.
        /// </summary>
        /// <param name="handler">Handler to add as an uninitializer.</param>
        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            lock (@lock)
            {
                RuntimeHelpers.PrepareDelegate(handler);

                this.Push(handler);
            }
        }

        /// <summary>
        /// Static constructor is what allows us to initialize this class before any other execution point.
        /// </summary>
        [SecurityCritical]
        static ModuleUninitializer()
        {
            _ModuleUninitializer = new ModuleUninitializer();
        }

        [SecuritySafeCritical]
        ModuleUninitializer()
        {
            EventHandler handler = new EventHandler(SingletonDomainUnload);

            AppDomain.CurrentDomain.DomainUnload += handler;
            AppDomain.CurrentDomain.ProcessExit += handler;
        }
            
        /// <summary>
        /// Event handler for the DomainUnload and ProcessExit events. We hook this up inside singleton to make sure that it's called exactly
        /// once.
        /// </summary>
        /// <param name="source">Unused.</param>
        /// <param name="arguments">Unused.</param>
        [SecurityCritical, PrePrepareMethod]
        void SingletonDomainUnload(Object source, EventArgs arguments)
        {
            lock (@lock)
            {
                foreach (EventHandler handler in this)
                {
                    handler(source, arguments);
                }
            }
        }

        // We want the static uninitializer to occur only once per process. 
        // It may be called twice because our code may be loaded in different AppDomains in the process,
        // and because we multicast to both the AppDomain unload and process unload events.
        internal static ModuleUninitializer _ModuleUninitializer;
        
        // For thread safety
        static object @lock = new Object();
    }
}

/*
 * Defines two exception types for a module that fails to load, and a process-wide registry of
 * cleanup callbacks. ModuleLoadExceptionHandlerException extends ModuleLoadException with a
 * second, nested exception. It serializes that exception under its own key and prints it alongside
 * the primary one. ModuleUninitializer is a Stack of EventHandler delegates, created once by its
 * static constructor. That single instance hooks AppDomain.DomainUnload and AppDomain.ProcessExit,
 * and callers add handlers through AddHandler. Adding and running handlers take the same static
 * lock, so another thread cannot push a handler while the stack is being walked.
 */
using System;
using System.Collections;
using System.Threading;
using System.Security;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;

namespace ModuleLoading
    {
    #region ModuleLoadException

    [Serializable]
    internal class ModuleLoadException : Exception
        {
        /// <summary>
        /// Fixed text a caller can use as the message when a second failure follows the primary
        /// one; nothing in these classes inserts it automatically.
        /// </summary>
        public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

        #region Constructors

        /// <summary>
        /// Serialization constructor, needed by a [Serializable] exception so that a deserializer
        /// can rebuild the instance from stored data.
        /// </summary>
        protected ModuleLoadException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public ModuleLoadException(string message, Exception innerException) : base(message, innerException) { }

        public ModuleLoadException(string message) : base(message) { }

        #endregion
    }

    [Serializable]
    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
        {
        private const string formatString =
            "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n" +
            "\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";
        /// <summary>
        /// The secondary exception; it goes through GetObjectData and the serialization constructor
        /// under the key "NestedException".
        /// </summary>
        private Exception nestedException;

        /// <summary>
        /// Reads the nested exception back under the same key that GetObjectData writes; if the two
        /// keys ever differ, GetValue throws during deserialization. GC.KeepAlive keeps this
        /// instance reachable until the field has been set.
        /// </summary>
        protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context) : base(info, context)
            {
            string name = "NestedException";
            Type typeFromHandle = typeof(Exception);
            this.nestedException = (Exception)info.GetValue(name, typeFromHandle);
            GC.KeepAlive(this);
            }

        public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) : base(message, innerException)
            {
            this.NestedException = nestedException;
            }

        public Exception NestedException
            {
            get
                {
                return this.nestedException;
                }
            set
                {
                this.nestedException = value;
                }
            }

        /// <summary>
        /// Fills formatString with {0} the runtime type, {1} the message, {2} the inner (primary)
        /// exception's text and {3} the nested one's text. A missing inner or nested exception
        /// becomes an empty string, so with no nested exception its section still prints, with an
        /// empty body, and no exception is thrown.
        /// </summary>
        public override string ToString()
            {
            object[] args = new object[4];
            string str = (this.InnerException != null) ? this.InnerException.ToString() : string.Empty;
            string str2 = (this.NestedException != null) ? this.NestedException.ToString() : string.Empty;
            Type type = base.GetType();
            args[0] = type;
            args[1] = (this.Message != null) ? this.Message : string.Empty;
            args[2] = (str != null) ? str : string.Empty;
            args[3] = (str2 != null) ? str2 : string.Empty;
            string result = string.Format(formatString, args);
            GC.KeepAlive(this);
            return result;
            }

        /// <summary>
        /// Calls the base first so that the message and inner exception are stored, then adds the
        /// nested exception typed as Exception under the key the serialization constructor reads.
        /// </summary>
        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
            {
            base.GetObjectData(info, context);
            string name = "NestedException";
            Exception value = this.NestedException;
            Type typeFromHandle = typeof(Exception);
            info.AddValue(name, value, typeFromHandle);
            GC.KeepAlive(this);
            }
        }

    #endregion


    #region Module Uninitializer

    /// <summary>
    /// Stack enumeration starts at the top, so the handlers run in reverse order of AddHandler
    /// calls, the last one added first.
    /// </summary>
    internal class ModuleUninitializer : Stack
        {
        private static object @lock = new object();
        internal static ModuleUninitializer _ModuleUninitializer;

        /// <summary>
        /// Uses the lockTaken form of Monitor.Enter so that the finally block releases the lock
        /// only if Enter actually acquired it. PrepareDelegate prepares the handler ahead of time,
        /// before it is pushed, so it is ready when the unload events fire.
        /// </summary>
        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
            {
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
                {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(ModuleLoading.ModuleUninitializer.@lock, ref lockTaken);
                RuntimeHelpers.PrepareDelegate(handler);
                this.Push(handler);
                }
            finally
                {
                if (lockTaken)
                    {
                    Monitor.Exit(ModuleLoading.ModuleUninitializer.@lock);
                    }
                }
            }

        /// <summary>
        /// Creates the single instance the first time the type is used; the private constructor
        /// does the event wiring.
        /// </summary>
        [SecurityCritical]
        static ModuleUninitializer()
            {
            _ModuleUninitializer = new ModuleUninitializer();
            }

        /// <summary>
        /// Subscribes the same delegate to DomainUnload and to ProcessExit, so the stored handlers
        /// run on whichever of the two events is raised.
        /// </summary>
        [SecuritySafeCritical]
        private ModuleUninitializer()
            {
            EventHandler handler = new EventHandler(this.SingletonDomainUnload);
            AppDomain currentDomain = AppDomain.CurrentDomain;
            currentDomain.DomainUnload += handler;
            AppDomain domain2 = AppDomain.CurrentDomain;
            domain2.ProcessExit += handler;
            }

        /// <summary>
        /// Walks the stack under the lock and calls each handler with the event's source and
        /// arguments. Handlers are enumerated, not popped, so the stack keeps its contents after a
        /// run. If a handler throws, the remaining handlers are skipped; the finally blocks dispose
        /// the enumerator and release the lock before the exception leaves.
        /// </summary>
        [SecurityCritical]
        [PrePrepareMethod]
        private void SingletonDomainUnload(object source, EventArgs arguments)
            {
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
                {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(ModuleLoading.ModuleUninitializer.@lock, ref lockTaken);
                IEnumerator enumerator = this.GetEnumerator();
                try
                    {
                    while (enumerator.MoveNext())
                        {
                        ((EventHandler)enumerator.Current)(source, arguments);
                        }
                    }
                finally
                    {
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                        {
                        disposable.Dispose();
                        }
                    }
                }
            finally
                {
                if (lockTaken)
                    {
                    Monitor.Exit(ModuleLoading.ModuleUninitializer.@lock);
                    }
                }
            }
        }

    #endregion
    }

/*
 * Provides disposal and flushing for FileHandleStream and LegacyFileHandleStream, two Stream
 * subclasses that hold a native file handle as a raw pointer. Both classes follow the same
 * pattern. Dispose releases the handle through ReleaseHandle, then calls the base Stream.Dispose
 * from a finally block, so the base cleanup runs even if releasing the handle throws.
 */
using System.IO;
using System.Runtime.ExceptionServices;
using System.Windows;

using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml.Drawing.Charts ;

namespace RalreRio
    {
    internal partial class FileHandleStream : Stream
        {
        /// <summary>
        /// Native handle held by the stream; both branches of Dispose pass it to ReleaseHandle.
        /// </summary>
        private unsafe L_HFILE__* m_hFile;

        private bool m_bCanWrite;

        private static long LARGE_OFFSET_THRESHOLD = 1879048192L;   // 1.75GB


        private void Destroy()
            {
            ReleaseHandle() ;
            }

        /// <summary>
        /// Overrides the abstract Stream.Flush with an empty body, so calling it has no effect.
        /// </summary>
        public override void Flush()
            {
            return ;
            }

        /// <summary>
        /// The attribute lets corrupted-state exceptions, such as access violations, reach handlers
        /// in this method's frame. Both branches release the handle: the disposing branch goes
        /// through Destroy, the other calls ReleaseHandle directly. In each branch base.Dispose
        /// runs in a finally block with the same flag.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
            {
            if (disposing)
                {
                try
                    {
                    this.Destroy() ;
                    }
                finally
                    {
                    base.Dispose(true) ;
                    }
                }
            else
                {
                try
                    {
                    this.ReleaseHandle() ;
                    }
                finally
                    {
                    base.Dispose(false) ;
                    }
                }
            return ;
            }
        }

    internal partial class LegacyFileHandleStream : Stream
        {
        private unsafe L_HFILE__* m_hFile;

        private bool m_bCanWrite;

        private static long LARGE_OFFSET_THRESHOLD = 1879048192L;   // 1.75GB


        /// <summary>
        /// Same as FileHandleStream.Destroy: releasing the handle is the only teardown step.
        /// </summary>
        private void Destroy() 
            {
            ReleaseHandle() ;
            }

        public override void Flush()
            {
            return ;
            }

        /// <summary>
        /// Mirrors FileHandleStream.Dispose, so any change to the disposal order in one class needs
        /// the same change in the other.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
            {
            if (disposing)
                {
                try
                    {
                    this.Destroy() ;
                    }
                finally
                    {
                    base.Dispose(true) ;
                    }
                }
            else
                {
                try
                    {
                    this.ReleaseHandle() ;
                    }
                finally
                    {
                    base.Dispose(false) ;
                    }
                }
            return ;
            }
        }
    }

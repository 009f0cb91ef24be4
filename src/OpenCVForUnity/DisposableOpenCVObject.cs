/*
 * Adds a native pointer, nativeObj, to DisposableObject's dispose tracking. Every constructor
 * chains to the one that stores the pointer, with IntPtr.Zero and dispose enabled as defaults.
 */
using System;

namespace OpenCVForUnity
{
    public abstract class DisposableOpenCVObject : DisposableObject
    {
        // internal addr
        internal IntPtr nativeObj;

        protected DisposableOpenCVObject()
            : this(true)
        {
        }

        protected DisposableOpenCVObject(IntPtr ptr)
            : this(ptr, true)
        {
        }

        protected DisposableOpenCVObject(bool isEnabledDispose)
            : this(IntPtr.Zero, isEnabledDispose)
        {
        }

        protected DisposableOpenCVObject(IntPtr ptr, bool isEnabledDispose)
            :base(isEnabledDispose)
        {
            nativeObj = ptr;
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    //release managed resources
                }

                //release unmanaged resources
                nativeObj = IntPtr.Zero;
            }
            finally
            {
                // Placed in finally so IsDisposed is set after nativeObj is cleared, even if the
                // steps above throw.
                base.Dispose(disposing);
            }
        }
    }
}

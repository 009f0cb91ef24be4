/*
 * Returns IntPtr.Zero for null, the wrapped pointer for an INativeWrapper, and throws
 * ArgumentException for any other object.
 */
using System;

namespace Helper
{
    public static class NativeWrapper
    {
        public static IntPtr GetNativePtr(object obj)
        {
            if (null == obj) {
                return IntPtr.Zero;
            }

            var native = obj as INativeWrapper;
            if (null != native)
            {
                return native.nativePtr;
            }

            throw new ArgumentException("Object must wrap native type");
        }
    }
}

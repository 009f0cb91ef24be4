using System;

namespace Helper
{
    /// <summary>
    /// A managed object that wraps a native pointer; NativeWrapper.GetNativePtr reads it.
    /// </summary>
    public interface INativeWrapper
    {
        IntPtr nativePtr { get; }
    }
}

using System;

namespace OpenCVForUnity
{
    /// <summary>
    /// Base class for handling object to be properly disposed.
    /// </summary>
    public abstract class DisposableObject : IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DisposableObject"/> class.
        /// </summary>
        protected DisposableObject()
            : this(true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DisposableObject"/> class.
        /// </summary>
        /// <param name="isEnabledDispose">If <c>true</c> is enabled dispose.</param>
        protected DisposableObject(bool isEnabledDispose)
        {
            // IsDisposed starts false and only the Dispose path sets it true.
            IsEnabledDispose = isEnabledDispose;
            IsDisposed = false;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is dose.
        /// </summary>
        /// <value><c>true</c> if this instance is disposed; otherwise, <c>false</c>.</value>
        public bool IsDisposed
        {
            get;
            protected set;
        }

        /// <summary>
        /// IsEnabledDispose
        /// </summary>
        public bool IsEnabledDispose
        {
            get;
            set;
        }

        /// <summary>
        /// Dispose this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // The finalizer is suppressed because explicit disposal already released everything.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases all unmanaged and optionally managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> for disposing, <c>false</c> for finalizing.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The guard makes repeated Dispose calls harmless; the work runs only once.
            if (!IsDisposed)
            {
                if (disposing)
                {
                    //release managed resources
                }

                //release unmanaged resources

                IsDisposed = true;
            }
        }

        /// <Summary>
        /// Finalizer.
        /// </Summary>
        ~DisposableObject()
        {
            // Finalizer path: disposing is false, so managed objects must not be touched from
            // overrides.
            Dispose(false);
        }

        /// <summary>
        /// Throws if disposed exception.
        /// </summary>
        public void ThrowIfDisposed()
        {
            // Callers use this before touching native state to fail early on a disposed object.
            if (IsDisposed)
                throw new ObjectDisposedException(GetType().FullName);
        }

    }
}

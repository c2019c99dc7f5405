/*
 * Wraps a native handle that a caller-supplied delegate frees; zero and minus one count as invalid
 * handles.
 */
using System;
using Microsoft.Win32.SafeHandles;

using GalriTo.DataStructures.Interfaces;

namespace GalriTo.DataStructures
{
    public delegate void ReleaseCslHandle(IntPtr handle);

    /// <summary>
    /// Has the same parameters and return type as ICslRestRepository.SendRequest, so that method
    /// fits this callback.
    /// </summary>
    public delegate string UploaderCallbackDelegate(string path, string method, string contentType, string data);

    public class SharpCslSafeHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public ReleaseCslHandle Release { get; set; }

        public SharpCslSafeHandle() : base(true)
        {

        }

        /// <summary>
        /// Reports success even with no Release delegate, so the handle is then dropped without
        /// native cleanup.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            if(this.Release != null)
                this.Release(handle);

            return true;
        }
    }
}

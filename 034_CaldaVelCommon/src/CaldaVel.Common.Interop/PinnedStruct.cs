/*
 * Copies a struct into a block of unmanaged memory from AllocHGlobal so native code can use a
 * fixed pointer to it. ManagedObject marshals the value across on every get and set, so changes
 * made by native code are seen only on the next get. Dispose frees the block and suppresses
 * finalization; if Dispose is never called, the finalizer frees the block instead.
 */
using System;
using System.Runtime.InteropServices;

namespace CaldaVel.Common.Interop
{
    public class PinnedStruct<T> : IDisposable where T : struct
    {
        IntPtr m_Ptr;

        /// <summary>
        /// gets or sets the managed object at the pinned pointer
        /// </summary>
        public T ManagedObject
        {
            get { return (T)Marshal.PtrToStructure(m_Ptr, typeof(T)); }
            set { Marshal.StructureToPtr(value, m_Ptr, false); }
        }

        /// <summary>
        /// the unmanaged pointer underlying the structure
        /// </summary>
        public IntPtr Pointer
        {
            get { return m_Ptr; }
        }

        public PinnedStruct() :
            this(new T()) { }

        public PinnedStruct(T managedObject)
        {
            // The size is Marshal.SizeOf of the marshalled layout, not the managed size.
            m_Ptr = Marshal.AllocHGlobal(Marshal.SizeOf(managedObject));
            ManagedObject = managedObject;
        }

        ~PinnedStruct()
        {
            Marshal.FreeHGlobal(m_Ptr);
            m_Ptr = IntPtr.Zero;
        }

        #region IDisposable Members

        public void Dispose()
        {
            Marshal.FreeHGlobal(m_Ptr);
            m_Ptr = IntPtr.Zero;
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}

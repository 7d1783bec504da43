using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;

namespace CrtSupport
{
    /// <summary>
    /// Process-wide registry of cleanup handlers, run when the domain unloads or the process exits.
    /// Because it is a Stack and is enumerated from the top, the most recently added handler runs
    /// first.
    /// </summary>
    internal class ModuleUninitializer : Stack
    {
        // Fields
        private static object @lock;
        /// <summary>
        /// The sole instance. It is created in the static constructor, so the unload and exit hooks
        /// are attached exactly once.
        /// </summary>
        internal static ModuleUninitializer _ModuleUninitializer;

        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            bool flag = false;
            // PrepareConstrainedRegions must come directly before the try it marks. The lock is
            // taken inside that try so the finally can always undo it.
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                // flag becomes true only once the lock is actually held, so the finally never
                // exits a lock this thread does not own.
                Monitor.Enter(@lock, ref flag);
                // Preparing the delegate now means that invoking it during unload needs no further
                // preparation.
                RuntimeHelpers.PrepareDelegate(handler);
                this.Push(handler);
            }
            finally
            {
                if (flag)
                {
                    Monitor.Exit(@lock);
                }
            }
        }

        [SecurityCritical]
        static ModuleUninitializer()
        {
            // The lock must exist before the instance is built, because the constructor hooks the
            // events whose handler takes this lock.
            @lock = new object();
            _ModuleUninitializer = new ModuleUninitializer();
        }

        [SecuritySafeCritical]
        private ModuleUninitializer()
        {
            // A single delegate serves both events, so whichever is raised runs the whole stack.
            EventHandler handler = new EventHandler(this.SingletonDomainUnload);
            AppDomain.CurrentDomain.DomainUnload += handler;
            AppDomain.CurrentDomain.ProcessExit += handler;
        }

        /// <summary>
        /// PrePrepareMethod lets this method be prepared ahead of time, since it runs inside a
        /// constrained region while the domain is going away.
        /// </summary>
        [PrePrepareMethod, SecurityCritical]
        private void SingletonDomainUnload(object source, EventArgs arguments)
        {
            bool flag = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(@lock, ref flag);
                // Handlers are not popped, so each raise of either event runs all of them again.
                // Calling AddHandler from a handler re-enters the lock on the same thread and
                // pushes during enumeration, and MoveNext then throws.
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
                    // A non-generic IEnumerator need not implement IDisposable, hence the as-cast
                    // before disposing.
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
            finally
            {
                if (flag)
                {
                    Monitor.Exit(@lock);
                }
            }
        }
    }
}

/// <summary>
/// These are opaque native layouts. Size fixes the byte count the native side expects, and the
/// single declared field only sets alignment. For example, CvBox2D declares one 4-byte float yet
/// occupies 20 bytes. Changing a Size shifts every layout that embeds the type.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 4), NativeCppClass]
internal struct Cv32suf
{
    [FieldOffset(0)]
    private int value;
}

[StructLayout(LayoutKind.Explicit, Size = 8), NativeCppClass]
internal struct Cv64suf
{
    [FieldOffset(0)]
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 0x10), NativeCppClass]
internal struct CvAttrList
{
    private long data;
}

/// <summary>
/// UnsafeValueType marks the type as holding an unmanaged buffer, so the runtime adds overrun
/// checks around it.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 0xe8), UnsafeValueType, NativeCppClass]
internal struct CvBaseImageFilter
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 20), NativeCppClass, UnsafeValueType]
internal struct CvBox2D
{
    private float data;
}

[StructLayout(LayoutKind.Sequential, Size = 0x100), UnsafeValueType, NativeCppClass]
internal struct CvBoxFilter
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 0x20), NativeCppClass]
internal struct CvFileNode
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 0x38), NativeCppClass]
internal struct CvFont
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 120), NativeCppClass]
internal struct CvGraph
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 0x30), NativeCppClass]
internal struct CvGraphScanner
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 0x10), NativeCppClass]
internal struct CvGraphVtx
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 0x238), NativeCppClass, UnsafeValueType]
internal struct CvHistogram
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 0x10), NativeCppClass]
internal struct CvImage
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 0x108), NativeCppClass, UnsafeValueType]
internal struct CvLaplaceFilter
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 0x100), NativeCppClass, UnsafeValueType]
internal struct CvLinearFilter
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 40), NativeCppClass]
internal struct CvMat
{
    private long data;
    /// <summary>
    /// Nested 4-byte unions sized to match the native layout of CvMat.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 4), NativeCppClass]
    internal struct FirstUnion
    {
        [FieldOffset(0)]
        private int value;
    }
    [StructLayout(LayoutKind.Explicit, Size = 4), NativeCppClass]
    internal struct SecondUnion
    {
        [FieldOffset(0)]
        private int value;
    }
}

[StructLayout(LayoutKind.Sequential, Size = 0x120), NativeCppClass, UnsafeValueType]
internal struct CvMatND
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
internal struct CvMatrix
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 40), NativeCppClass]
internal struct CvMemStorage
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 0x108), NativeCppClass, UnsafeValueType]
internal struct CvMorphology
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
internal struct CvPoint
{
    private int data;
}

[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
internal struct CvPoint2D32f
{
    private float data;
}

[StructLayout(LayoutKind.Sequential, Size = 0x10), NativeCppClass, UnsafeValueType]
internal struct CvPoint2D64f
{
    private double data;
}

[StructLayout(LayoutKind.Sequential, Size = 12), NativeCppClass, UnsafeValueType]
internal struct CvPoint3D32f
{
    private float data;
}

[StructLayout(LayoutKind.Sequential, Size = 0x18), NativeCppClass, UnsafeValueType]
internal struct CvPoint3D64f
{
    private double data;
}

[StructLayout(LayoutKind.Sequential, Size = 0x48), NativeCppClass, UnsafeValueType]
internal struct CvQuadEdge2D
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 80), NativeCppClass, UnsafeValueType]
internal struct CvRandState
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 0x10), NativeCppClass, UnsafeValueType]
internal struct CvRect
{
    private int data;
}

[StructLayout(LayoutKind.Sequential, Size = 0x20), NativeCppClass, UnsafeValueType]
internal struct CvScalar
{
    private double data;
}

namespace CaldaVel.EnterpriseServices {
    using System;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Defines values for <see cref="CustomerExperienceClient"/>
    /// </summary>
    public enum CustomerExperienceType {
        /// <summary>
        /// Specifies logging audit information
        /// </summary>
        DocumentAudit,
        /// <summary>
        /// Specifies logging sample package information
        /// </summary>
        DocumentSample,
        /// <summary>
        /// Specifies the sample packages the Reveal ID application collects
        /// </summary>
        RevealIDApplication
    }

    /// <summary>
    /// Defines the interface requirements for <see cref="CustomerExperienceClient"/>
    /// </summary>
    [Obfuscation(Exclude = true)]
    public interface ICustomerExperienceClient {

        /// <summary>
        /// Gets a value indicating whether or not customer experience is enabled
        /// </summary>
        bool IsEnabled {
            get;
        }
        
        /// <summary>
        /// Gets a value indicating the customer experience type
        /// </summary>
        CustomerExperienceType Type {
            get;
        }
        
        /// <summary>
        /// Gets the working directory
        /// </summary>
        string WorkingDirectory {
            get;
        }
    }

    /// <summary>
    /// Client for interacting with the customer experience tools.
    /// </summary>
    public sealed class CustomerExperienceClient : IDisposable, ICustomerExperienceClient {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool _disposed;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Object _instance;
        
        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="assemblyFile">The file of the assembly to load the client instance from</param>
        public CustomerExperienceClient(string assemblyFile) {
            // Single throws if the assembly holds no matching type or more than one. This class is
            // excluded by full name in case the loaded assembly also contains it. GetTypes throws
            // ReflectionTypeLoadException if any type in the file fails to load.
            var type = Assembly.LoadFrom(assemblyFile)
                .GetTypes()
                .Single(it => it.FullName != typeof(CustomerExperienceClient).FullName && it.GetInterfaces().Contains(typeof(ICustomerExperienceClient), TypeComparer.Default));
            // The chosen type needs a public parameterless constructor.
            _instance = Activator.CreateInstance(type);
        }
        
        /// <summary>
        /// Finalizes an instance of the class
        /// </summary>
        ~CustomerExperienceClient() {
            // An exception escaping a finalizer ends the process, so any failure during cleanup is
            // dropped here.
            try { this.Dispose(false); }
            catch { }
        }
        
        /// <summary>
        /// Disposes the instance of this class
        /// </summary>
        public void Dispose() {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// Gets a value indicating whether or not customer experience is enabled
        /// </summary>
        public bool IsEnabled {
            get {
                lock(this) {
                    if(this._disposed)
                        throw new ObjectDisposedException("CustomerExperienceClient");
                    // Members are reached by accessor name through reflection rather than by
                    // casting to ICustomerExperienceClient. The loaded type therefore only needs a
                    // public getter with this name returning bool. A missing getter surfaces as
                    // NullReferenceException, and a different return type as InvalidCastException.
                    return (bool)this._instance.GetType().GetMethod("get_IsEnabled").Invoke(_instance, null);
                } // lock
            }
        }

        /// <summary>
        /// Gets a value indicating the customer experience type
        /// </summary>
        public CustomerExperienceType Type {
            get {
                lock(this) {
                    if(this._disposed)
                        throw new ObjectDisposedException("CustomerExperienceClient");
                    var result = this._instance.GetType().GetMethod("get_Type").Invoke(_instance, null);
                    // The returned enum can belong to another assembly, so it is mapped by member
                    // name, not by value. A name not defined in CustomerExperienceType makes
                    // Enum.Parse throw ArgumentException.
                    return (CustomerExperienceType)Enum.Parse(typeof(CustomerExperienceType), result.ToString());
                } // lock
            }
        }

        /// <summary>
        /// Gets the working directory
        /// </summary>
        public string WorkingDirectory {
            get {
                lock(this) {
                    if(this._disposed)
                        throw new ObjectDisposedException("CustomerExperienceClient");
                    return (string)this._instance.GetType().GetMethod("get_WorkingDirectory").Invoke(this._instance, null);
                } // lock
            }
        }
        
        /// <summary>
        /// Gets the assembly in which the instance was derrived
        /// </summary>
        public Assembly Assembly {
            // Not guarded by the lock or the disposed flag. Dispose sets _instance to null, so
            // this only works before disposal.
            get { return this._instance.GetType().Assembly; }
        }
        
        /// <summary>
        /// Disposes the instance of this class
        /// </summary>
        private void Dispose(bool disposing) {
            // Safe to call repeatedly: only the first call disposes the loaded instance and sets
            // the flag. Later getters then throw ObjectDisposedException.
            lock(this) {
                if(!this._disposed) {
                    if(this._instance != null) {
                        if(this._instance is IDisposable) {
                            ((IDisposable)this._instance).Dispose();
                        } // if
                        this._instance = null;
                    } // if
                    this._disposed = true;
                } // if
            } // lock
        }
    } // CustomerExperienceClient
}

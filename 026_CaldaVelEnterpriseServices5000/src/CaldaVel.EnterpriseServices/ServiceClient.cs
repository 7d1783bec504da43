namespace CaldaVel.EnterpriseServices {
    using System;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.Threading;

    /// <summary>
    /// Represents a service client
    /// </summary>
    /// <typeparam name="T">The type for service definition</typeparam>
    public abstract class ServiceClient<T> : ICommunicationObject, IDisposable where T : class {
        /// <summary>
        /// Replaced whenever the channel closes or faults, so it must not be cached outside this
        /// class.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ChannelFactory<T> _channelFactory;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private T _channel;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool _disposed;
        /// <summary>
        /// Guards _channel and _disposed. Monitor is reentrant, which the event handlers rely on:
        /// they hold this lock and then call Abort and CreateChannel, which take it again.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private object _syncObject = new object();
        /// <summary>
        /// Starts signaled so calls pass until a Closed or Faulted handler resets it while it swaps
        /// in a new channel.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ManualResetEvent _faultLock = new ManualResetEvent(true);

        /// <summary>
        /// Initializes a new instance of this class
        /// </summary>
        /// <param name="endpointConfigurationName">The name of the endpoint for the service client</param>
        /// <exception cref="ArgumentNullException">ArgumentException</exception>
        protected internal ServiceClient(string endpointConfigurationName) {
            // The channel is created but not opened; the first InvokeOperation or Open opens it.
            this._channelFactory = new ChannelFactory<T>(endpointConfigurationName);
            this.CreateChannel();
        }

        /// <summary>
        /// Initializes a new instance of this class
        /// </summary>
        /// <param name="endpointConfigurationName">The name of the endpoint for the service client</param>
        /// <param name="remoteAddress">The address for the remote endpoint</param>
        /// <exception cref="ArgumentNullException">ArgumentException</exception>
        protected internal ServiceClient(string endpointConfigurationName, string remoteAddress) {
            // The EndpointAddress constructor throws on a null or malformed address before any
            // factory is used.
            this._channelFactory = new ChannelFactory<T>(endpointConfigurationName, new EndpointAddress(remoteAddress));
            this.CreateChannel();
        }

        /// <summary>
        /// Initializes a new instance of this class
        /// </summary>
        /// <param name="binding">The binding to use for the service proxy</param>
        /// <param name="remoteAddress">The address for the remote endpoint</param>
        protected internal ServiceClient(Binding binding, string remoteAddress) {
            this._channelFactory = new ChannelFactory<T>(binding, remoteAddress);
            // WebGet and UriTemplate mapping only work with WebHttpClientBehavior. It must be
            // added before CreateChannel, because creating the first channel opens the factory,
            // and later behavior changes are not applied.
            if(binding is WebHttpBinding)
                this.Endpoint.Behaviors.Add(new WebHttpClientBehavior());
            this.CreateChannel();
        }

        /// <summary>
        /// Event fired when the client is closed
        /// </summary>
        public event EventHandler Closed;

        /// <summary>
        /// Event fired when the client is closing
        /// </summary>
        public event EventHandler Closing;

        /// <summary>
        /// Event fired when the client is faulted
        /// </summary>
        public event EventHandler Faulted;

        /// <summary>
        /// Event fired when the client is opened
        /// </summary>
        public event EventHandler Opened;

        /// <summary>
        /// Event fired when the client is opening
        /// </summary>
        public event EventHandler Opening;

        /// <summary>
        /// Aborts communication with the service
        /// </summary>
        /// <exception cref="ObjectDisposedException">ObjectDisposedException</exception>
        public void Abort() {
            // Handlers are detached before aborting so the Closed event raised by Abort does not
            // re-enter Channel_Closed. _channel keeps the aborted instance; only the Closed and
            // Faulted handlers follow Abort with CreateChannel.
            lock(_syncObject) {
                if(this._disposed)
                    throw new ObjectDisposedException("ServiceClient");
                if(this._channel != null) {
                    var channel = (ICommunicationObject)_channel;
                    channel.Closed -= Channel_Closed;
                    channel.Closing -= Channel_Closing;
                    channel.Faulted -= Channel_Faulted;
                    channel.Opened -= Channel_Opened;
                    channel.Opening -= Channel_Opening;
                    channel.Abort();
                } // if
            } // lock
        }

        /// <summary>
        /// Closes the communication with the service
        /// </summary>
        /// <exception cref="ObjectDisposedException">ObjectDisposedException</exception>
        public void Close() {
            // Handlers stay attached here, so a successful close raises Channel_Closed on this
            // thread. That handler aborts and recreates the channel, and the client ends up
            // holding a new, unopened channel.
            lock(_syncObject) {
                if(this._disposed)
                    throw new ObjectDisposedException("ServiceClient");
                ((ICommunicationObject)this._channel).Close();
            } // lock
        }

        /// <summary>
        /// Closes the communication with the service
        /// </summary>
        /// <param name="timeout">The time to let a connection remain open before closing</param>
        /// <exception cref="ObjectDisposedException">ObjectDisposedException</exception>
        public void Close(TimeSpan timeout) {
            lock(_syncObject) {
                if(this._disposed)
                    throw new ObjectDisposedException("ServiceClient");
                ((ICommunicationObject)this._channel).Close(timeout);
            } // lock
        }
        
        /// <summary>
        /// Closes the communication with the service
        /// </summary>
        /// <param name="timeout">The time to let a connection remain open before closing</param>
        /// <param name="callback">The callback to execute on closing</param>
        /// <param name="state">The state for the callback</param>
        /// <exception cref="ObjectDisposedException">ObjectDisposedException</exception>
        public IAsyncResult BeginClose(TimeSpan timeout, AsyncCallback callback, object state) {
            lock(_syncObject) {
                if(this._disposed)
                    throw new ObjectDisposedException("ServiceClient");
                return ((ICommunicationObject)this._channel).BeginClose(timeout, callback, state);
            } // lock
        }
        
        /// <summary>
        /// Closes the communication with the service
        /// </summary>
        /// <param name="callback">The callback to execute on closing</param>
        /// <param name="state">The state for the callback</param>
        /// <exception cref="ObjectDisposedException">ObjectDisposedException</exception>
        public IAsyncResult BeginClose(AsyncCallback callback, object state) {
            lock(_syncObject) {
                if(this._disposed)
                    throw new ObjectDisposedException("ServiceClient");
                return ((ICommunicationObject)this._channel).BeginClose(callback, state);
            } // lock
        }
        
        /// <summary>
        /// begins opening communication with the service
        /// </summary>
        /// <param name="timeout">The time to let a connection remain open before closing</param>
        /// <param name="callback">The callback to execute on closing</param>
        /// <param name="state">The state for the callback</param>
        /// <exception cref="ObjectDisposedException">ObjectDisposedException</exception>
        public IAsyncResult BeginOpen(TimeSpan timeout, AsyncCallback callback, object state) {
            lock(_syncObject) {
                if(this._disposed)
                    throw new ObjectDisposedException("ServiceClient");
                return ((ICommunicationObject)this._channel).BeginOpen(timeout, callback, state);
            } // lock
        }
        
        /// <summary>
        /// begins opening communication with the service
        /// </summary>
        /// <param name="callback">The callback to execute on closing</param>
        /// <param name="state">The state for the callback</param>
        /// <exception cref="ObjectDisposedException">ObjectDisposedException</exception>
        public IAsyncResult BeginOpen(AsyncCallback callback, object state) {
            lock(_syncObject) {
                if(this._disposed)
                    throw new ObjectDisposedException("ServiceClient");
                return ((ICommunicationObject)this._channel).BeginOpen(callback, state);
            } // lock
        }
        
        /// <summary>
        /// Ends closing the communication channel with the service
        /// </summary>
        /// <param name="result">The object that defines the state</param>
        /// <exception cref="ObjectDisposedException">ObjectDisposedException</exception>
        public void EndClose(IAsyncResult result) {
            lock(_syncObject) {
                if(this._disposed)
                    throw new ObjectDisposedException("ServiceClient");
                ((ICommunicationObject)this._channel).EndClose(result);
            } // lock
        }

        /// <summary>
        /// Ends opening the communication channel with the service
        /// </summary>
        /// <param name="result">The object that defines the state</param>
        /// <exception cref="ObjectDisposedException">ObjectDisposedException</exception>
        public void EndOpen(IAsyncResult result) {
            lock(_syncObject) {
                if(this._disposed)
                    throw new ObjectDisposedException("ServiceClient");
                ((ICommunicationObject)this._channel).EndOpen(result);
            } // lock
        }

        /// <summary>
        /// Opens communication between the client and a service
        /// </summary>
        /// <exception cref="ObjectDisposedException">ObjectDisposedException</exception>
        public void Open() {
            lock(_syncObject) {
                if(this._disposed)
                    throw new ObjectDisposedException("ServiceClient");
                // An existing channel in the Closed or Faulted state is not replaced here, and
                // Open on it throws.
                if(this._channel == null)
                    this.CreateChannel();
                ((ICommunicationObject)this._channel).Open();
            } // lock
        }

        /// <summary>
        /// Opens communication between the client and a service
        /// </summary>
        /// <exception cref="ObjectDisposedException">ObjectDisposedException</exception>
        public void Open(TimeSpan timeout) {
            lock(_syncObject) {
                if(this._disposed)
                    throw new ObjectDisposedException("ServiceClient");
                if(this._channel == null)
                    this.CreateChannel();
                ((ICommunicationObject)this._channel).Open(timeout);
            } // lock
        }

        /// <summary>
        /// Gets the current state of the communication object
        /// </summary>
        /// <exception cref="ObjectDisposedException">ObjectDisposedException</exception>
        public CommunicationState State {
            // Not locked: it reads whichever channel is current, and a handler may replace that
            // channel at any moment.
            get {
                if(this._disposed)
                    throw new ObjectDisposedException("ServiceClient");
                return ((ICommunicationObject)this._channel).State;
            }
        }

        /// <summary>
        /// Disposes the instance of this class
        /// </summary>
        public void Dispose() {
            // There is no disposed check, so repeated calls run the cleanup again. Every error is
            // swallowed so Dispose never throws.
            lock(_syncObject) {
                var channel = (ICommunicationObject)this._channel;
                try {
                    // Detached first so closing cannot trigger Channel_Closed, which would create
                    // a fresh channel during disposal.
                    channel.Closed -= Channel_Closed;
                    channel.Closing -= Channel_Closing;
                    channel.Faulted -= Channel_Faulted;
                    channel.Opened -= Channel_Opened;
                    channel.Opening -= Channel_Opening;
                    channel.Close();
                }
                catch {
                    // Close throws on a faulted channel; Abort releases it without the close
                    // handshake.
                    try { channel.Abort(); }
                    catch { }
                } // try
                // The factory is closed after its channel.
                try { this._channelFactory.Close(); }
                catch {
                    try { this._channelFactory.Abort(); }
                    catch { }
                } // try
                // Set last and set regardless of whether the cleanup succeeded; members checked
                // afterwards throw ObjectDisposedException.
                this._disposed = true;
            } // lock
        }

        /// <summary>
        /// Gets the open channel between the service proxy and the service
        /// </summary>
        /// <exception cref="ObjectDisposedException">ObjectDisposedException</exception>
        public IClientChannel Channel {
            get {
                if(this._disposed)
                    throw new ObjectDisposedException("ServiceClient");
                // The object returned can be swapped after a close or fault, so read it per use.
                return (IClientChannel)this._channel;
            }
        }

        /// <summary>
        /// Gets the credential information for the client endpoint
        /// </summary>
        /// <exception cref="ObjectDisposedException">ObjectDisposedException</exception>
        public ClientCredentials ClientCredentials {
            get {
                if(this._disposed)
                    throw new ObjectDisposedException("ServiceClient");
                return this._channelFactory.Credentials;
            }
        }

        /// <summary>
        /// Gets the endpoint from which the channel originated.
        /// </summary>
        /// <exception cref="ObjectDisposedException">ObjectDisposedException</exception>
        public ServiceEndpoint Endpoint {
            get {
                if(this._disposed)
                    throw new ObjectDisposedException("ServiceClient");
                return this._channelFactory.Endpoint;
            }
        }

        /// <summary>
        /// Gets a value indicating whether or not the proxy is disposed
        /// </summary>
        public bool IsDisposed {
            get { return this._disposed; }
        }

        /// <summary>
        /// Invokes an operation on the service
        /// </summary>
        /// <typeparam name="TResult">The type for the result</typeparam>
        /// <param name="name">The name of the operation</param>
        /// <param name="parameters">The array of parameters to pass to the operation</param>
        /// <exception cref="ObjectDisposedException">ObjectDisposedException</exception>
        /// <returns>The result of the call</returns>
        protected TResult InvokeOperation<TResult>(string name, params object[] parameters) {
            lock(this._syncObject) {
                if(this._disposed)
                    throw new ObjectDisposedException("ServiceClient");
                var ci = (ICommunicationObject)this._channel;
                // Only a newly created channel is opened here. Opening raises Opening and Opened
                // on this thread while the lock is held, and the handlers re-enter the lock.
                if(ci.State == CommunicationState.Created) {
                    ci.Open();
                } // if
            } // lock
            // Matches the contract operation name, which can differ from the method name. Single
            // throws InvalidOperationException if there is no match or more than one. SyncMethod
            // is null for an operation that has only an async form.
            var method = this.Endpoint.Contract.Operations.Single(it => it.Name == name).SyncMethod;
            var result = default(TResult);
            // Captured so the caller's context is restored in finally.
            var context = SynchronizationContext.Current;
            try {
                // Blocks while a Closed or Faulted handler is replacing the channel. The wait and
                // the call below run outside the lock, so concurrent calls share one channel, and
                // _channel is read only after the wait.
                this._faultLock.WaitOne();
                // Mono's WCF client posts the reply to the caller's context: a UI thread would wait on itself
                SynchronizationContext.SetSynchronizationContext(null);
                // Reflection wraps any exception from the proxy in TargetInvocationException and
                // copies out arguments back into the parameters array.
                result = (TResult)method.Invoke(this._channel, parameters);
            }
            catch(System.Reflection.TargetInvocationException tex) {
                // Non-communication errors and FaultException, which carries the service's reply,
                // are rethrown unwrapped. Other CommunicationExceptions are replaced by their
                // inner exception when one exists, so callers see the transport error itself.
                var ce = tex.InnerException as CommunicationException;
                if((ce == null) || (ce is FaultException))
                    throw tex.InnerException;
                if(ce.InnerException != null)
                    throw ce.InnerException;
                else
                    throw ce;
            }
            finally {
                // Runs on success and failure alike, so the caller's context is never left
                // cleared.
                SynchronizationContext.SetSynchronizationContext(context);
            } // try
            return result;
        }

        /// <summary>
        /// Invokes an operation on the service
        /// </summary>
        /// <param name="name">The name of the operation</param>
        /// <param name="parameters">The array of parameters to pass to the operation</param>
        /// <exception cref="ObjectDisposedException">ObjectDisposedException</exception>
        protected void InvokeOperation(string name, params object[] parameters) {
            lock(this._syncObject) {
                if(this._disposed)
                    throw new ObjectDisposedException("ServiceClient");
                var ci = (ICommunicationObject)this._channel;
                if(ci.State == CommunicationState.Created) {
                    ci.Open();
                } // if
            } // lock
            // Same lookup, wait and unwrapping as the generic overload, with no result.
            var method = this.Endpoint.Contract.Operations.Single(it => it.Name == name).SyncMethod;
            var context = SynchronizationContext.Current;
            try {
                this._faultLock.WaitOne();
                // Mono's WCF client posts the reply to the caller's context: a UI thread would wait on itself
                SynchronizationContext.SetSynchronizationContext(null);
                method.Invoke(this._channel, parameters);
            }
            catch(System.Reflection.TargetInvocationException tex) {
                var ce = tex.InnerException as CommunicationException;
                if((ce == null) || (ce is FaultException))
                    throw tex.InnerException;
                if(ce.InnerException != null)
                    throw ce.InnerException;
                else
                    throw ce;
            }
            finally {
                SynchronizationContext.SetSynchronizationContext(context);
            } // try
        }

        /// <summary>
        /// Event handler for when the communication channel is closed
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The event arguments</param>
        /// <exception cref="ObjectDisposedException">ObjectDisposedException</exception>
        void Channel_Closed(object sender, EventArgs e) {
            // Runs on the thread that closed the channel, with the lock held. Resetting _faultLock
            // holds new calls at WaitOne until the replacement exists.
            lock(this._syncObject) {
                if(this._disposed)
                    throw new ObjectDisposedException("ServiceClient");
                try {
                    // The set in finally reopens the gate even when a subscriber or CreateChannel
                    // throws.
                    this._faultLock.Reset();
                    if(this.Closed != null)
                        Closed(sender, e);
                    // Abort detaches the handlers from the old channel before aborting it, so this
                    // handler is not raised again for that channel.
                    this.Abort();
                    this.CreateChannel();
                }
                finally {
                    this._faultLock.Set();
                } // try
            } // lock
        }

        /// <summary>
        /// Event handler for when the communication channel is closing
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The event arguments</param>
        void Channel_Closing(object sender, EventArgs e) {
            lock(this._syncObject) {
                if(this._disposed)
                    throw new ObjectDisposedException("ServiceClient");
                // Subscribers run under the lock. A subscriber that waits on another thread using
                // this client would deadlock.
                if(this.Closing != null)
                    this.Closing(sender, e);
            } // lock
        }

        /// <summary>
        /// Event handler when the communication channel is faulted
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The event arguments</param>
        void Channel_Faulted(object sender, EventArgs e) {
            // Can be raised on the thread inside method.Invoke, which holds no lock at that point,
            // so taking the lock here does not block on itself.
            lock(this._syncObject) {
                if(this._disposed)
                    throw new ObjectDisposedException("ServiceClient");
                try {
                    this._faultLock.Reset();
                    if(this.Faulted != null)
                        Faulted(sender, e);
                    // The faulted channel is aborted rather than closed, then replaced, so later
                    // calls get a usable channel.
                    this.Abort();
                    this.CreateChannel();
                }
                finally {
                    this._faultLock.Set();
                } // try
            } // lock
        }

        /// <summary>
        /// Event handler for the communication channel is opened
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The event arguments</param>
        void Channel_Opened(object sender, EventArgs e) {
            lock(this._syncObject) {
                if(this._disposed)
                    throw new ObjectDisposedException("ServiceClient");
                if(this.Opened != null)
                    Opened(sender, e);
            } // lock
        }

        /// <summary>
        /// Event handler for when the communication channel is opening
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The event arguments</param>
        void Channel_Opening(object sender, EventArgs e) {
            lock(this._syncObject) {
                if(this._disposed)
                    throw new ObjectDisposedException("ServiceClient");
                if(this.Opening != null)
                    Opening(sender, e);
            } // lock
        }

        /// <summary>
        /// Creates the communication channel for the service proxy and associates events handlers
        /// </summary>
        void CreateChannel() {
            // Does not detach handlers from the previous channel; callers do that first, as Abort
            // does. Inside the handlers this runs while _faultLock is reset.
            lock(this._syncObject) {
                this._channel = this._channelFactory.CreateChannel();
                var comm = (ICommunicationObject)_channel;
                comm.Opening += this.Channel_Opening;
                comm.Opened += this.Channel_Opened;
                comm.Closing += this.Channel_Closing;
                comm.Closed += this.Channel_Closed;
                comm.Faulted += this.Channel_Faulted;
            } // lock
        }
    } // ServiceClient<T>
}

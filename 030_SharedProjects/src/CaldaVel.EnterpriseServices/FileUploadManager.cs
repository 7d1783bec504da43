/*
 * Finds files waiting in local working directories, uploads each one as a background copy job, and
 * afterwards archives or deletes the file. The constructor loads the customer experience clients
 * from installed product assemblies, adopts upload jobs that already exist, sets the proxy, and
 * starts a 15-second timer. Refresh fills UploadInfo, the list of (type, upload address, working
 * directory) targets; until it succeeds, the timer finds no directories to scan. On each tick,
 * OnTimer finalizes finished jobs, removes files past retention, applies the document sample
 * transfer limit and starts new jobs. Refresh, Dispose(bool) and OnTimer all lock the instance, so
 * a tick never runs alongside them.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using CaldaVel.Common;
using CaldaVel.EnterpriseServices.Data;
using CaldaVel.EnterpriseServices.Properties;
using Microsoft.Win32;

namespace CaldaVel.EnterpriseServices
{
    /// <summary>
    /// Owns the background copy manager, the job wrappers and the loaded clients, and releases them
    /// all on dispose.
    /// </summary>
    internal sealed class FileUploadManager : IDisposable
    {
        /// <summary>
        /// Wrappers for upload jobs this instance tracks. FinalizeJobs removes them, and their
        /// count is capped at MaxActiveJobs when new jobs are started.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<ActiveBackgroundCopyJob> ActiveJobs { get; set; }

        /// <summary>
        /// Creates and enumerates the background copy jobs. It is disposed last in Dispose(bool),
        /// after the jobs it produced.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private BackgroundCopyManager BackgroundCopyManager { get; set; }

        /// <summary>
        /// Clients loaded once in the constructor. Refresh uses the enabled ones to build upload
        /// targets, and DeleteOldFiles uses them to find directories to prune.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<CustomerExperienceClient> Clients { get; set; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool IsDisposed { get; set; }

        /// <summary>
        /// Drives OnTimer. It is set to null on dispose so a second Dispose(bool) call does nothing
        /// with it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Timer Timer { get; set; }

        /// <summary>
        /// Upload targets, rebuilt from scratch by each Refresh. The constructor leaves it empty,
        /// so nothing is uploaded until Refresh succeeds.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<FileUploadInfo> UploadInfo { get; set; }

        public FileUploadManager()
        {
            // The lists and manager must exist before LoadClients and LoadActiveJobs fill them,
            // and the timer is created last because its first callback fires at once.
            this.ActiveJobs = new List<ActiveBackgroundCopyJob>();
            this.BackgroundCopyManager = new BackgroundCopyManager();
            this.Clients = new List<CustomerExperienceClient>();
            this.UploadInfo = new List<FileUploadInfo>();
            this.LoadClients();
            this.LoadActiveJobs();
            try
            {
                // A bad proxy setting, for example credentials that cannot be decoded, only logs a
                // warning, so the manager still starts without a default proxy.
                SetDefaultWebProxy();
            }
            catch (Exception ex)
            {
                Log.Warning("Failed to set default web proxy, reason={0}", ex.Message);
            }
            // A due time of zero runs the first tick right away, then once every 15 seconds.
            this.Timer = new Timer(OnTimer, null, TimeSpan.Zero, TimeSpan.FromSeconds(15.0));
        }

        ~FileUploadManager()
        {
            try
            {
                // Failures during finalization are swallowed, because an exception escaping a
                // finalizer would end the process.
                Dispose(false);
            }
            catch
            {
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Synchronized takes a lock on this instance, the same object OnTimer tries with
        /// Monitor.TryEnter, so a tick that overlaps a refresh is skipped and never sees a
        /// half-built list.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Refresh()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException("FileUploadManager");
            }
            // The list is cleared first, so after a failed refresh no stale targets remain; the
            // catch below clears it again for anything added before the failure.
            UploadInfo.Clear();
            try
            {
                using (var serviceClient = CreateServiceClient(false))
                {
                    Log.Debug("Connected to remote customer experience service, version={0}", serviceClient.GetVersion());
                    // With clients loaded, there is one target per enabled client, all sharing the
                    // single remote address chosen by UseSandbox. Without clients, targets come
                    // from the local service for every type.
                    if (Clients.Count > 0)
                    {
                        var uploadAddress = serviceClient.GetUploadAddress(UseSandbox);
                        foreach (var customerExperienceClient in Clients.Where(it => it.IsEnabled))
                        {
                            var client = customerExperienceClient;
                            // Skips a client whose type and working directory (compared without
                            // case) are already listed, so two clients that share a directory and
                            // a type give one target.
                            if (UploadInfo.FirstOrDefault(it => it.Type == client.Type && string.Compare(it.WorkingDirectory, client.WorkingDirectory, StringComparison.InvariantCultureIgnoreCase) == 0) == null)
                            {
                                Log.Debug("Adding upload information, type={0}, uploadAddress={1}, workingDirectory={2}", client.Type, uploadAddress, client.WorkingDirectory);
                                UploadInfo.Add(new FileUploadInfo(client.Type, uploadAddress, client.WorkingDirectory));
                            }
                        }
                    }
                    else
                    {
                        // Production targets are always added. When UseSandbox is true, a second
                        // set is added with sandbox addresses and directories, so each type then
                        // has two entries.
                        var productionUploadAddress = serviceClient.GetUploadAddress(false);
                        string sandboxUploadAddress = null;
                        if (UseSandbox)
                        {
                            sandboxUploadAddress = serviceClient.GetUploadAddress(true);
                        }
                        using (var localServiceClient = CreateServiceClient(true))
                        {
                            Log.Debug("Connected to local customer experience service, version={0}", localServiceClient.GetVersion());
                            var workingDirectory = localServiceClient.GetWorkingDirectory(false);
                            string sandboxWorkingDirectory = null;
                            if (UseSandbox)
                            {
                                sandboxWorkingDirectory = localServiceClient.GetWorkingDirectory(true);
                            }
                            foreach (CustomerExperienceType customerExperienceType in Enum.GetValues(typeof(CustomerExperienceType)))
                            {
                                Log.Debug("Adding production upload information, type={0}, uploadAddress={1}, workingDirectory={2}", customerExperienceType, productionUploadAddress, workingDirectory);
                                UploadInfo.Add(new FileUploadInfo(customerExperienceType, productionUploadAddress, workingDirectory));
                                if (UseSandbox)
                                {
                                    Log.Debug("Adding sandbox upload information, type={0}, uploadAddress={1}, workingDirectory={2}", customerExperienceType, sandboxUploadAddress, sandboxWorkingDirectory);
                                    UploadInfo.Add(new FileUploadInfo(customerExperienceType, sandboxUploadAddress, sandboxWorkingDirectory));
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // Leaves the list empty on any failure, so the timer uploads nothing until a later
                // Refresh succeeds, and the exception goes back to the caller.
                UploadInfo.Clear();
                throw;
            }
        }

        /// <summary>
        /// Returns null when the assembly file is not installed, which LoadClients skips. It throws
        /// when the loaded client reports a different type than the one requested.
        /// </summary>
        private static CustomerExperienceClient CreateCustomerExperienceClient(CustomerExperienceType type, string filename)
        {
            CustomerExperienceClient customerExperienceClient = null;
            try
            {
                Log.Debug("Creating customer experience client, type={0}, filename={1}", type, filename);
                if (File.Exists(filename))
                {
                    customerExperienceClient = new CustomerExperienceClient(filename);
                    if (customerExperienceClient.Type != type)
                    {
                        throw new ArgumentException("Requested type mismatch");
                    }
                    Log.Debug("Customer experience client created, assembly={0}, type={1}, enabled={2}", customerExperienceClient.Assembly.FullName, type, customerExperienceClient.IsEnabled);
                }
                else
                {
                    Log.Info("Customer experience client not installed, type={0}, filename={1}", type, filename);
                }
            }
            catch
            {
                // Disposes a client that was created but then rejected, so a type mismatch does
                // not leak it before the exception is rethrown.
                if (customerExperienceClient != null)
                {
                    customerExperienceClient.Dispose();
                }
                throw;
            }
            return customerExperienceClient;
        }

        /// <summary>
        /// Builds a web HTTP client for either the local install, whose address is read from the
        /// registry, or the remote server, which is the intermediary address when that setting is
        /// on. In both cases the service name is resolved against that base address.
        /// </summary>
        private static CustomerExperienceServiceClient CreateServiceClient(bool localMachine)
        {
            Log.Debug("Connecting to {0} customer experience service", localMachine ? "local" : "remote");
            var webHttpBinding = new WebHttpBinding();
            webHttpBinding.UseDefaultWebProxy = CustomerExperience.Settings.Default.UseProxyServer;
            Uri uri;
            if (localMachine)
            {
                string installAddress = null;
                using (var registryKey = Registry.LocalMachine.OpenSubKey(Resources.EnterpriseServices_RegistryKey))
                {
                    if (registryKey != null)
                    {
                        installAddress = (registryKey.GetValue(Resources.EnterpriseServices_InstallAddress) as string);
                    }
                }
                // A missing registry key or an empty value both end here, so Refresh fails when it
                // falls back to the local service and no install address is recorded.
                if (string.IsNullOrEmpty(installAddress))
                {
                    throw new ArgumentException("Server install address not found");
                }
                uri = new Uri(installAddress);
            }
            else
            {
                uri = new Uri(CustomerExperience.Settings.Default.UseIntermediaryServer ? CustomerExperience.Settings.Default.IntermediaryAddress : Resources.ServerAddress);
            }
            // Only https addresses get transport security, and plain http keeps the binding's
            // default mode.
            if (uri.Scheme == Uri.UriSchemeHttps)
            {
                webHttpBinding.Security.Mode = WebHttpSecurityMode.Transport;
            }
            // Uri(base, relative) follows normal URI resolution, so without a trailing slash on
            // the base the last path segment of the base is replaced by the service name.
            return new CustomerExperienceServiceClient(webHttpBinding, new Uri(uri, Resources.ServiceName).ToString());
        }

        /// <summary>
        /// Maps each type to an assembly path for one product, using that product's install
        /// directory from the registry. It returns an empty dictionary when the product is not
        /// installed or the name is not recognized.
        /// </summary>
        private static Dictionary<CustomerExperienceType, string> GetCustomerExperienceAssemblies(string productName)
        {
            var dictionary = new Dictionary<CustomerExperienceType, string>();
            var productInstallPath = GetProductInstallPath(productName);
            if (!string.IsNullOrEmpty(productInstallPath))
            {
                // Release builds look in a bin subfolder of the install directory, and other
                // builds look in the directory itself.
                if (Program.IsReleaseBuild)
                {
                    productInstallPath = Path.Combine(productInstallPath, "bin");
                }
                // The first of the three names in LoadClients gives only a DocumentSample
                // assembly, the second gives both DocumentAudit and DocumentSample, and the third
                // gives only DocumentSample. Types with no path are left out of the result.
                var values = Enum.GetValues(typeof(CustomerExperienceType));
                foreach (CustomerExperienceType customerExperienceType in values)
                {
                    string assemblyPath = null;
                    if (productName != null)
                    {
                        if (productName != "Assure-Alert")
                        {
                            if (productName != "MiteTia")
                            {
                                if (productName == "AutomaticSampleCollection")
                                {
                                    if (customerExperienceType == CustomerExperienceType.DocumentSample)
                                    {
                                        assemblyPath = Path.Combine(productInstallPath, Resources.AutomaticSampleCollection_Assembly);
                                    }
                                }
                            }
                            else
                            {
                                switch (customerExperienceType)
                                {
                                    case CustomerExperienceType.DocumentAudit:
                                    {
                                        assemblyPath = Path.Combine(productInstallPath, Resources.MiteTia_DocumentAudit_Assembly);
                                        break;
                                    }
                                    case CustomerExperienceType.DocumentSample:
                                    {
                                        assemblyPath = Path.Combine(productInstallPath, Resources.MiteTia_DocumentSample_Assembly);
                                        break;
                                    }
                                }
                            }
                        }
                        else if (customerExperienceType == CustomerExperienceType.DocumentSample)
                        {
                            assemblyPath = Path.Combine(productInstallPath, Resources.AssureAlert_Assembly);
                        }
                    }
                    if (!string.IsNullOrEmpty(assemblyPath))
                    {
                        dictionary.Add(customerExperienceType, assemblyPath);
                    }
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Returns the local name of the first file in the job that has a non-empty name, or null
        /// for a job with no files. Every file object is disposed, including the ones after the
        /// first.
        /// </summary>
        private static string GetJobFilename(BackgroundCopyJob job)
        {
            string filename = null;
            var files = job.GetFiles();
            foreach (var file in files)
            {
                using (file)
                {
                    if (string.IsNullOrEmpty(filename))
                    {
                        filename = file.LocalName;
                    }
                }
            }
            return filename;
        }

        /// <summary>
        /// Picks the registry key for one of the three product names and reads its install
        /// directory value. It returns null for an unknown name, a missing key, or a value that is
        /// not a string.
        /// </summary>
        private static string GetProductInstallPath(string productName)
        {
            var registryKeyName = default(string);
            if (productName != null)
            {
                if (productName != "Assure-Alert")
                {
                    if (productName != "MiteTia")
                    {
                        if (productName == "AutomaticSampleCollection")
                        {
                            registryKeyName = Resources.AutomaticSampleCollection_RegistryKey;
                        }
                    }
                    else
                    {
                        registryKeyName = Resources.MiteTia_RegistryKey;
                    }
                }
                else
                {
                    registryKeyName = Resources.AssureAlert_RegistryKey;
                }
            }
            string installPath = null;
            if (registryKeyName != null)
            {
                using (var registryKey = Registry.LocalMachine.OpenSubKey(registryKeyName))
                {
                    if (registryKey != null)
                    {
                        installPath = (registryKey.GetValue(Resources.Product_InstallDir) as string);
                    }
                }
            }
            return installPath;
        }

        /// <summary>
        /// Sets the process-wide default proxy, which web requests made without their own proxy
        /// use. Nothing changes when the proxy setting is off or the address is empty.
        /// </summary>
        private static void SetDefaultWebProxy()
        {
            if (CustomerExperience.Settings.Default.UseProxyServer)
            {
                var proxyAddress = CustomerExperience.Settings.Default.ProxyAddress;
                if (!string.IsNullOrEmpty(proxyAddress))
                {
                    var webProxy = new WebProxy(proxyAddress);
                    var proxyCredentials = CustomerExperience.Settings.Default.ProxyCredentials;
                    if (!string.IsNullOrEmpty(proxyCredentials))
                    {
                        // Stored credentials are base64 text that is decoded into an XML document
                        // whose root carries username and password attributes; a missing attribute
                        // throws, and the constructor logs that throw.
                        using (var memoryStream = new MemoryStream(Convert.FromBase64String(proxyCredentials)))
                        {
                            using (var stream = new EnDeCoder().DecodeStream(memoryStream))
                            {
                                using (var xmlReader = XmlReader.Create(stream))
                                {
                                    var xdocument = XDocument.Load(xmlReader);
                                    webProxy.Credentials = new NetworkCredential(xdocument.Root.Attribute("username").Value, xdocument.Root.Attribute("password").Value);
                                }
                            }
                        }
                    }
                    WebRequest.DefaultWebProxy = webProxy;
                }
            }
        }

        /// <summary>
        /// Identifies a file by comparing its leading bytes with each entry in FileHeaders,
        /// returning false when none matches. On false, type is left as DocumentAudit and must not
        /// be used.
        /// </summary>
        private static bool TryGetCustomerExperienceFileType(string filename, out CustomerExperienceType type)
        {
            type = CustomerExperienceType.DocumentAudit;
            // FileShare.None makes the open throw IOException while another process still has the
            // file open. OnTimer catches that, which stops the scan of that directory for this
            // tick.
            using (var fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                foreach (var keyValuePair in FileHeaders)
                {
                    var header = new byte[keyValuePair.Value.Length];
                    // A file shorter than the header fails the length check, so it is never
                    // matched.
                    if (fileStream.Read(header, 0, header.Length) == header.Length && keyValuePair.Value.SequenceEqual(header))
                    {
                        type = keyValuePair.Key;
                        return true;
                    }
                    // Rewinds so the next header is compared from byte zero.
                    fileStream.Position = 0L;
                }
            }
            return false;
        }

        /// <summary>
        /// Document samples are moved to the archive folder when archiving is enabled, and every
        /// other file is deleted. Delete runs in all cases: after a successful move the source path
        /// no longer exists and File.Delete does nothing, and after a failed move the file is
        /// deleted anyway.
        /// </summary>
        private void ArchiveOrDeleteFile(string filename)
        {
            CustomerExperienceType customerExperienceType;
            if (CustomerExperience.Settings.Default.ArchiveDocumentSamples && TryGetCustomerExperienceFileType(filename, out customerExperienceType) && customerExperienceType == CustomerExperienceType.DocumentSample)
            {
                var archivePath = Path.Combine(CustomerExperience.Settings.Default.ArchiveDocumentSamplesFolder, Path.GetFileName(filename));
                try
                {
                    File.Move(filename, archivePath);
                }
                catch (Exception ex)
                {
                    Log.Warning("Failed to archive document sample file, filename={0}, destination={1}, reason={2}", Path.GetFileName(filename), Path.GetDirectoryName(archivePath), ex.Message);
                }
            }
            File.Delete(filename);
        }

        /// <summary>
        /// Removes files older than DataRetentionDays from each enabled client's working directory.
        /// For example, with 30 days a file created 30.2 days ago is archived or deleted.
        /// </summary>
        private void DeleteOldFiles()
        {
            var customerExperienceClients = Clients.Where(it => it.IsEnabled);
            // Grouping by full path scans a directory shared by several clients only once.
            var enumerable = from it in customerExperienceClients
                group it by Path.GetFullPath(it.WorkingDirectory);
            foreach (var group in enumerable)
            {
                var directoryInfo = new DirectoryInfo(group.Key);
                if (directoryInfo.Exists)
                {
                    var files = directoryInfo.GetFiles();
                    foreach (var fileInfo in files)
                    {
                        var timeSpan = DateTime.Now - fileInfo.CreationTime;
                        if (timeSpan.TotalDays >= CustomerExperience.Settings.Default.DataRetentionDays)
                        {
                            Log.Debug("Deleting old file, filename={0}, age={1:F1} days", fileInfo.FullName, timeSpan.TotalDays);
                            // A single file that cannot be removed, for example one still locked,
                            // is skipped silently and tried again on a later tick.
                            try
                            {
                                ArchiveOrDeleteFile(fileInfo.FullName);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shares the instance lock with Refresh and OnTimer, so disposal waits for a running
        /// refresh and blocks later ticks. IsDisposed makes repeated calls do nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (Timer != null)
                {
                    // The timer is stopped before the jobs and clients are released, so new ticks
                    // stop first.
                    Timer.Dispose();
                    Timer = null;
                }
                if (ActiveJobs != null)
                {
                    foreach (var activeBackgroundCopyJob in ActiveJobs)
                    {
                        activeBackgroundCopyJob.Dispose();
                    }
                    ActiveJobs = null;
                }
                UploadInfo = null;
                if (Clients != null)
                {
                    foreach (var customerExperienceClient in Clients)
                    {
                        customerExperienceClient.Dispose();
                    }
                    Clients = null;
                }
                if (BackgroundCopyManager != null)
                {
                    BackgroundCopyManager.Dispose();
                    BackgroundCopyManager = null;
                }
                IsDisposed = true;
            }
        }

        /// <summary>
        /// Walks ActiveJobs from the end so RemoveAt does not shift entries that have not been
        /// visited yet. Each job is handled according to its state, and any exception for one job
        /// is swallowed so the others are still processed.
        /// </summary>
        private void FinalizeJobs()
        {
            for (var i = ActiveJobs.Count; i > 0; i--)
            {
                var activeBackgroundCopyJob = ActiveJobs[i - 1];
                try
                {
                    var jobFilename = GetJobFilename(activeBackgroundCopyJob.Instance);
                    switch (activeBackgroundCopyJob.Instance.State)
                    {
                        case JobState.Transferred:
                        {
                            Log.Info("File uploaded, filename={0}, id={1}", Path.GetFileName(jobFilename), activeBackgroundCopyJob.Instance.Id.ToString("B"));
                            // The order matters: Complete finishes the transfer, the byte count is
                            // recorded while the job can still report its progress, and the local
                            // file is only archived or deleted after the wrapper is removed.
                            activeBackgroundCopyJob.Instance.Complete();
                            RecordFileTransfer(activeBackgroundCopyJob);
                            ActiveJobs.RemoveAt(i - 1);
                            activeBackgroundCopyJob.Dispose();
                            ArchiveOrDeleteFile(jobFilename);
                            break;
                        }
                        case JobState.Suspended:
                        {
                            activeBackgroundCopyJob.Instance.Resume();
                            break;
                        }
                        case JobState.Error:
                        {
                            // With MaxJobErrors at 10, the job is cancelled and its file removed
                            // once it reports 11 errors; until then it is resumed and retried.
                            if (activeBackgroundCopyJob.Instance.ErrorCount > MaxJobErrors)
                            {
                                try
                                {
                                    // Logging the error reason is best effort, and a failure to
                                    // read it must not stop the cancel that follows.
                                    using (var error = activeBackgroundCopyJob.Instance.Error)
                                    {
                                        Log.Warning("Failed to upload file, filename={0}, reason={1}", Path.GetFileName(jobFilename), error.Exception.Message);
                                    }
                                }
                                catch
                                {
                                }
                                activeBackgroundCopyJob.Instance.Cancel();
                                ActiveJobs.RemoveAt(i - 1);
                                activeBackgroundCopyJob.Dispose();
                                ArchiveOrDeleteFile(jobFilename);
                            }
                            else
                            {
                                activeBackgroundCopyJob.Instance.Resume();
                            }
                            break;
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Compares without case against the first file of each active job, so a file already being
        /// uploaded is not queued a second time.
        /// </summary>
        private bool GetIsFileInActiveJob(string filename)
        {
            return ActiveJobs.Exists(it => string.Compare(filename, GetJobFilename(it.Instance), StringComparison.InvariantCultureIgnoreCase) == 0);
        }

        /// <summary>
        /// Adopts upload jobs that already exist from an earlier run, identified by the display
        /// name prefix that UploadFile uses. Jobs that do not match are disposed at once.
        /// </summary>
        private void LoadActiveJobs()
        {
            try
            {
                Log.Debug("Retrieving active upload jobs");
                var jobs = BackgroundCopyManager.GetJobs(true);
                foreach (var backgroundCopyJob in jobs)
                {
                    if (backgroundCopyJob.Type == JobType.Upload && backgroundCopyJob.DisplayName.StartsWith("CaldaVel.CustomerExperience.", StringComparison.InvariantCulture))
                    {
                        GetJobFilename(backgroundCopyJob);
                        // The type is the text after the last dot of the display name, for example
                        // a name ending in DocumentSample gives DocumentSample. A suffix that does
                        // not parse throws, and the catch below logs it, keeping the jobs already
                        // added.
                        var type = (CustomerExperienceType)Enum.Parse(typeof(CustomerExperienceType), backgroundCopyJob.DisplayName.Split('.').Last());
                        ActiveJobs.Add(new ActiveBackgroundCopyJob(type, backgroundCopyJob));
                    }
                    else
                    {
                        backgroundCopyJob.Dispose();
                    }
                }
                Log.Debug("Retrieved active upload jobs, count={0}", ActiveJobs.Count);
            }
            catch (Exception ex)
            {
                Log.Warning("Failed to retrieve active upload jobs, reason={0}", ex.Message);
            }
        }

        /// <summary>
        /// Loads a client for every assembly path found for the three product names, skipping
        /// products that are not installed.
        /// </summary>
        private void LoadClients()
        {
            var productNames = new[]
            {
                "Assure-Alert",
                "MiteTia",
                "AutomaticSampleCollection"
            };
            foreach (var productName in productNames)
            {
                var customerExperienceAssemblies = GetCustomerExperienceAssemblies(productName);
                foreach (var keyValuePair in customerExperienceAssemblies)
                {
                    try
                    {
                        var customerExperienceClient = CreateCustomerExperienceClient(keyValuePair.Key, keyValuePair.Value);
                        if (customerExperienceClient != null)
                        {
                            Clients.Add(customerExperienceClient);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logs the inner exception's message when there is one, since a failure
                        // while loading the client may be wrapped.
                        Log.Warning("Failed to create customer experience client, type={0}, reason={1}", keyValuePair.Key, (ex.InnerException == null) ? ex.Message : ex.InnerException.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Skips the tick when Refresh, Dispose or a previous tick still holds the lock, so ticks
        /// never overlap. Any exception is logged and the lock is always released.
        /// </summary>
        private void OnTimer(object state)
        {
            if (Monitor.TryEnter(this))
            {
                try
                {
                    // Finishing and removing old jobs first frees slots under MaxActiveJobs and
                    // brings the transfer totals up to date before new files are queued.
                    FinalizeJobs();
                    DeleteOldFiles();
                    var transferLimit = 0L;
                    var transferredBytes = 0L;
                    if (CustomerExperience.Settings.Default.EnableDocumentSampleTransferLimit)
                    {
                        var today = DateTime.Today;
                        var monthBegin = new DateTime(today.Year, today.Month, 1);
                        var days = DateTime.DaysInMonth(today.Year, today.Month);
                        var monthEnd = new DateTime(today.Year, today.Month, days);
                        // Picks this month's DocumentSample records, from day 1 through the last
                        // day of the month, for example day 1 to day 30 in a 30-day month.
                        var source = CustomerExperience.TransientSettings.Default.FileTransfers.Where(it => it.Date >= monthBegin && it.Date <= monthEnd && it.Type == CustomerExperienceType.DocumentSample);
                        // The limit setting is in megabytes. For example, 50 gives 50 × 1048576 =
                        // 52,428,800 bytes.
                        transferLimit = CustomerExperience.Settings.Default.DocumentSampleTransferLimit * 1048576L;
                        switch (CustomerExperience.Settings.Default.DocumentSampleTransferLimitInterval)
                        {
                            case TransferLimitInterval.Day:
                            {
                                // The Day interval counts only today's record. The Month interval
                                // sums all of this month's records, and any other interval value
                                // leaves the count at zero.
                                var fileTransferInfo = source.FirstOrDefault(it => it.Date == today);
                                if (fileTransferInfo != null)
                                {
                                    transferredBytes = fileTransferInfo.TotalBytes;
                                }
                                break;
                            }
                            case TransferLimitInterval.Month:
                            {
                                transferredBytes = source.Sum(it => it.TotalBytes);
                                break;
                            }
                        }
                        // Adds the full size of DocumentSample uploads still in progress, so files
                        // already queued count against the limit before they finish.
                        transferredBytes += ActiveJobs.Where(it => it.Type == CustomerExperienceType.DocumentSample).Sum(it => it.Instance.Progress.BytesTotal);
                    }
                    // Each working directory is scanned once, even when production and sandbox
                    // targets or several types share it. Grouping is by exact string, while the
                    // per-file lookup below ignores case.
                    var directories = from it in UploadInfo
                        group it by it.WorkingDirectory into it
                        select it.First().WorkingDirectory;
                    foreach (var directory in directories)
                    {
                        if (ActiveJobs.Count >= MaxActiveJobs)
                        {
                            break;
                        }
                        var directoryInfo = new DirectoryInfo(directory);
                        if (directoryInfo.Exists)
                        {
                            Log.Debug("Searching for files to upload, directory={0}", directory);
                            try
                            {
                                foreach (var file in directoryInfo.EnumerateFiles())
                                {
                                    // A file with no matching header is deleted outright, and one
                                    // whose type has no target in this directory is left in place
                                    // for a later tick.
                                    if (!GetIsFileInActiveJob(file.FullName))
                                    {
                                        if (TryGetCustomerExperienceFileType(file.FullName, out var type))
                                        {
                                            var uploadInfo = UploadInfo.Where(it => it.Type == type && string.Compare(it.WorkingDirectory, file.Directory.FullName, StringComparison.InvariantCultureIgnoreCase) == 0).FirstOrDefault();
                                            if (uploadInfo == null)
                                            {
                                                continue;
                                            }
                                            if (CustomerExperience.Settings.Default.EnableDocumentSampleTransferLimit && type == CustomerExperienceType.DocumentSample)
                                            {
                                                // For example, with a 52,428,800-byte limit and
                                                // 50,000,000 bytes already counted, a 3,000,000-byte
                                                // sample would exceed the limit, so it is deleted
                                                // instead of uploaded.
                                                if (transferredBytes + file.Length <= transferLimit)
                                                {
                                                    UploadFile(uploadInfo, file.FullName);
                                                    // The running total grows within this tick, so later
                                                    // files in the same scan see the bytes just queued.
                                                    transferredBytes += file.Length;
                                                }
                                                else
                                                {
                                                    Log.Debug("Deleting file because document sample transfer limit will be exceeded, filename={0}, size={1} bytes, transferred={2} bytes, limit={3} bytes", file.Name, file.Length, transferredBytes, transferLimit);
                                                    file.Delete();
                                                }
                                            }
                                            else
                                            {
                                                UploadFile(uploadInfo, file.FullName);
                                            }
                                            // Stops queuing once 100 jobs are active, and the
                                            // outer loop then stops before scanning the next
                                            // directory.
                                            if (ActiveJobs.Count >= MaxActiveJobs)
                                            {
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            Log.Debug("Deleting invalid file, filename={0}", file.FullName);
                                            File.Delete(file.FullName);
                                        }
                                    }
                                }
                            }
                            catch (IOException)
                            {
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
                finally
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Adds the job's transferred bytes to the record for its creation date and type, creating
        /// that record if needed, then saves the settings.
        /// </summary>
        public static void RecordFileTransfer(ActiveBackgroundCopyJob activeJob)
        {
            var date = activeJob.Instance.Times.CreationTime.Date;
            var monthBegin = new DateTime(date.Year, date.Month, 1);
            var days = DateTime.DaysInMonth(date.Year, date.Month);
            var monthEnd = new DateTime(date.Year, date.Month, days);
            // Only records from the job's own month are kept, so the save drops records from other
            // months.
            var list = CustomerExperience.TransientSettings.Default.FileTransfers.Where(it => it.Date >= monthBegin && it.Date <= monthEnd).ToList();
            var fileTransferInfo = list.FirstOrDefault(it => it.Date == date && it.Type == activeJob.Type);
            if (fileTransferInfo == null)
            {
                fileTransferInfo = new FileTransferInfo(date, activeJob.Type);
                list.Add(fileTransferInfo);
            }
            fileTransferInfo.TotalBytes += activeJob.Instance.Progress.BytesTransferred;
            // Sorting by date and then type keeps the saved array in a stable order, which makes
            // each day-and-type record easy to find.
            CustomerExperience.TransientSettings.Default.FileTransfers = list.OrderBy(it => it.Date).ThenBy(it => it.Type).ToArray();
            CustomerExperience.TransientSettings.Default.Save();
        }

        /// <summary>
        /// Creates an upload job named after the type, which LoadActiveJobs parses when it adopts
        /// jobs again later. The job is added to ActiveJobs before it is configured.
        /// </summary>
        private void UploadFile(FileUploadInfo uploadInfo, string filename)
        {
            var name = $"CaldaVel.CustomerExperience.{uploadInfo.Type}";
            var backgroundCopyJob = BackgroundCopyManager.CreateJob(name, JobType.Upload);
            var activeJob = new ActiveBackgroundCopyJob(uploadInfo.Type, backgroundCopyJob);
            ActiveJobs.Add(activeJob);
            try
            {
                backgroundCopyJob.Priority = JobPriority.Normal;
                // A failed attempt waits at least five minutes before a retry, and the job gives
                // up after an hour with no progress.
                backgroundCopyJob.MinimumRetryDelay = TimeSpan.FromMinutes(5.0);
                backgroundCopyJob.NoProgressTimeout = TimeSpan.FromHours(1.0);
                if (CustomerExperience.Settings.Default.UseProxyServer)
                {
                    // The job carries its own proxy settings, because the process default set by
                    // SetDefaultWebProxy does not apply to these jobs. Credentials are decoded the
                    // same way and sent as basic proxy authentication.
                    backgroundCopyJob.ProxySettings = new JobProxySettings(JobProxyUsage.Override, new[]
                    {
                        CustomerExperience.Settings.Default.ProxyAddress
                    }, null);
                    var proxyCredentials = CustomerExperience.Settings.Default.ProxyCredentials;
                    if (!string.IsNullOrEmpty(proxyCredentials))
                    {
                        using (var memoryStream = new MemoryStream(Convert.FromBase64String(proxyCredentials)))
                        {
                            using (var stream = new EnDeCoder().DecodeStream(memoryStream))
                            {
                                using (var xmlReader = XmlReader.Create(stream))
                                {
                                    var xdocument = XDocument.Load(xmlReader);
                                    backgroundCopyJob.SetCredentials(AuthenticationTarget.Proxy, AuthenticationScheme.Basic, xdocument.Root.Attribute("username").Value, xdocument.Root.Attribute("password").Value);
                                }
                            }
                        }
                    }
                }
                else
                {
                    backgroundCopyJob.ProxySettings = new JobProxySettings(JobProxyUsage.NoProxy, null, null);
                }
                Log.Info("Uploading file, type={0}, filename={1}, id={2}", uploadInfo.Type, Path.GetFileName(filename), backgroundCopyJob.Id.ToString("B"));
                // The remote name is the upload address, a slash, and the local file name without
                // its directory.
                var remoteName = $"{uploadInfo.UploadAddress}/{Path.GetFileName(filename)}";
                backgroundCopyJob.AddFile(remoteName, filename);
                // The job does not transfer until it is resumed, and it is resumed only after its
                // file is added.
                backgroundCopyJob.Resume();
            }
            catch
            {
                // A failed setup cancels the job and removes and disposes its wrapper, so it does
                // not take one of the MaxActiveJobs slots. The exception is then logged by
                // OnTimer.
                backgroundCopyJob.Cancel();
                ActiveJobs.Remove(activeJob);
                activeJob.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Header bytes that identify each file type. Both entries are compared from the start of
        /// the file, and the first match wins.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly Dictionary<CustomerExperienceType, byte[]> FileHeaders = new Dictionary<CustomerExperienceType, byte[]>
        {
            {
                CustomerExperienceType.DocumentAudit,
                new byte[]
                {
                    132,
                    188,
                    0,
                    0,
                    34,
                    74,
                    210,
                    113
                }
            },
            {
                CustomerExperienceType.DocumentSample,
                new byte[]
                {
                    132,
                    188,
                    0,
                    0,
                    128,
                    196,
                    123,
                    158
                }
            }
        };

        /// <summary>
        /// Caps the number of jobs tracked at once. OnTimer stops starting uploads once the count
        /// is reached.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly int MaxActiveJobs = 100;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly int MaxJobErrors = 10;

        /// <summary>
        /// Always true in builds that are not release builds. Otherwise it follows the "sandbox"
        /// app setting, where a missing key gives false.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly bool UseSandbox = !Program.IsReleaseBuild || Convert.ToBoolean(ConfigurationManager.AppSettings["sandbox"]);
    }
}

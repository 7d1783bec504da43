/*
 * Pairs a BackgroundCopyJob with its CustomerExperienceType and owns that job: calling Dispose, or
 * finalization if Dispose was never called, disposes the job and clears the reference.
 */
using System;
using CaldaVel.EnterpriseServices.Data;
namespace CaldaVel.EnterpriseServices
{
    internal sealed class ActiveBackgroundCopyJob : IDisposable
    {
        public ActiveBackgroundCopyJob(CustomerExperienceType type, BackgroundCopyJob instance)
        {
            // The type argument is not checked; only a missing job is rejected.
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }
            Type = type;
            Instance = instance;
        }
        ~ActiveBackgroundCopyJob()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        public BackgroundCopyJob Instance { get; private set; }
        public CustomerExperienceType Type { get; private set; }
        private void Dispose(bool disposing)
        {
            // Setting Instance to null after disposing it means a second call finds nothing to
            // dispose.
            if (Instance != null)
            {
                Instance.Dispose();
                Instance = null;
            }
        }
    }
}

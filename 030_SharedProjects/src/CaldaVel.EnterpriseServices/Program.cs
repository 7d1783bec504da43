using System.ServiceProcess;

namespace CaldaVel.EnterpriseServices
{
    internal static class Program
    {
        /// <summary>
        /// Gets a value indicating whether this is a release build; a release build runs against the production server
        /// unless the sandbox app setting is set, and finds the products' files in the bin folder of their install folder.
        /// </summary>
        public static bool IsReleaseBuild
        {
            get
            {
#if DEBUG
                return false;
#else
                return true;
#endif
            }
        }

        /// <summary>
        /// The main entry point of the service.
        /// </summary>
        private static void Main()
        {
            ServiceBase.Run(new CustomerExperienceService());
        }
    }
}

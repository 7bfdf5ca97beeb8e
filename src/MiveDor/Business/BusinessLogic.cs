using System;
using System.Windows.Forms;
using MiveDor.License;

namespace MiveDor.Business
{
    /// <summary>
    /// Holds common helper functions
    /// </summary>
    internal static class BusinessLogic
    {
        /// <summary>
        /// return the "path" to the ALL Users (public) directory
        /// </summary>
        /// <returns>path</returns>
        public static string GetAllUsersPublicFolder()
        {
            // Major version 6 and later (Windows Vista onward) define %PUBLIC%. Earlier versions
            // expose the shared folder through %ALLUSERSPROFILE%.
            if (Environment.OSVersion.Version.Major > 5) // Windows Vista case
                return Environment.ExpandEnvironmentVariables("%PUBLIC%");
            else
                return Environment.ExpandEnvironmentVariables("%ALLUSERSPROFILE%");
        }
    }
}

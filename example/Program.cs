using System;
using UpdateVersion;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Checks url for a newer version than args[1] of the application at args[2]
        /// </summary>
        public static void Main(string[] args)
        {
            string exeNameNew;
            Console.WriteLine(CheckForUpdates.updateRequired(args[0], new Version(args[1]), args[2], out exeNameNew));
            Console.WriteLine(exeNameNew);
            Console.WriteLine(CheckForUpdates.CheckSum(exeNameNew));
        }
    }
}

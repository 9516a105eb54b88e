using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;

namespace UpdateVersion
{
    public static class CheckForUpdates
    {
        /// <summary>
        /// Check for a new update of an application
        /// </summary>
        /// <param name="url">Full path of the directory that contains the version files</param>
        /// <param name="versionExisting">Version of the currently running application</param>
        /// <param name="path">Full path of the currently running application</param>
        /// <param name="exeNameNew">Returned clickonce file name</param>
        /// <returns>1=failed to check, 2=newer update found but not verified, 3=newer update downloaded and verified, 0=no updates required</returns>
        public static int updateRequired(string url, Version versionExisting, string path, out string exeNameNew)
        {
            exeNameNew = "";
            int UpdateRequired = 0;
            try
            {
                using WebClient webClient = new WebClient();
                using Stream strm = webClient.OpenRead(url + "/build.txt");
                StreamReader sr = new StreamReader(strm);
                Version versionAvailable = new Version(sr.ReadLine());
                string sChksmOnServer = sr.ReadLine();
                strm.Close();
                // A build.txt with no second line leaves the result at 0, even when its version is
                // newer.
                if (versionAvailable > versionExisting && sChksmOnServer != null)
                {
                    UpdateRequired = 2;
                    
                    // get just the name of the application ~ "Viewport3d.exe" === path == "C:\\Viewport3d.exe"
                    string sApplicationName = path.Substring(path.LastIndexOf("\\") + 1); 
                    // "Viewport3d.exe.1.0.0.18"
                    exeNameNew = Path.GetTempPath() + sApplicationName + "." + versionAvailable.ToString();

                    // only download new file if last download does not match the checksum available online
                    if (!CheckSum(exeNameNew).Equals(sChksmOnServer)) // check if a previous download has succeeded
                    {
                        // url + "/Viewport3d.exe.1.0.0.17"
                        WebClient client = new WebClient();
                        // This overwrites any earlier temp file of the same name. A checksum that
                        // still differs leaves the result at 2.
                        client.DownloadFile(url + "/" + sApplicationName + "." + versionAvailable.ToString(), exeNameNew);

                        // test once again after download
                        if (CheckSum(exeNameNew).Equals(sChksmOnServer)) 
                        {
                            UpdateRequired = 3;
                        }
                    }
                    else
                    {
                        UpdateRequired = 3;
                    }
                }
            }
            catch (Exception err)
            {
                Console.WriteLine(err.Message);
                // Any failure, including a failed download after the result was set to 2, reports
                // 1.
                UpdateRequired = 1;
            }

            return UpdateRequired;
        }

        public static string CheckSum(string fullPath)
        {
            try
            {
                // check for file existance
                if (File.Exists(fullPath))
                {
                    FileStream fs = new FileStream(fullPath, FileMode.Open);
                    MD5 md5Hash = new MD5CryptoServiceProvider();
                    byte[] hash = md5Hash.ComputeHash(fs);
                    fs.Close();
                    // Lowercase hex with no dashes, for example bytes 0xAB, 0x01 give "ab01". The
                    // server line must use this same form because Equals compares
                    // case-sensitively.
                    return BitConverter.ToString(hash).Replace("-", "").ToLower();
                }
                else
                {
                    // Neither this nor the exception text below can equal a hex checksum, so
                    // either one forces a download.
                    return "filenotfound";
                }
            }
            catch (Exception err)
            {
                return "exception : " + err.Message;
            }
        }
    }
}

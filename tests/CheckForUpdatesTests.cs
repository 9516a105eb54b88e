using System;
using System.IO;
using Xunit;

namespace UpdateVersion.Tests
{
    public class CheckForUpdatesTests
    {
        /// <summary>
        /// CheckSumIsLowercaseMd5OrFileNotFound asserts that this is CheckSum of a file holding
        /// "abc"; other tests serve it as the second line of build.txt.
        /// </summary>
        const string Abc = "900150983cd24fb0d6963f7d28e17f72";

        /// <summary>
        /// Writes an update folder holding build.txt and, when named, one served file
        /// </summary>
        /// <returns>file:// URL of the folder</returns>
        static string Serve(string build, string fileName = null, string content = null)
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(dir, "build.txt"), build);
            if (fileName != null)
            {
                File.WriteAllText(Path.Combine(dir, fileName), content);
            }
            return new Uri(dir).AbsoluteUri;
        }

        [Fact]
        public void NewerVersionIsDownloadedAndVerified()
        {
            string name = Guid.NewGuid() + ".exe";
            string exeNameNew;
            // The served file is named after the app's file name plus "." and the new version, and
            // the download is expected in the temp folder under that same name.
            Assert.Equal(3, CheckForUpdates.updateRequired(Serve("2.0\n" + Abc, name + ".2.0", "abc"), new Version("1.0"), @"C:\Apps\" + name, out exeNameNew));
            Assert.Equal(Path.GetTempPath() + name + ".2.0", exeNameNew);
            Assert.Equal("abc", File.ReadAllText(exeNameNew));
        }

        [Fact]
        public void DownloadNotMatchingChecksumIsNotVerified()
        {
            string name = Guid.NewGuid().ToString();
            Assert.Equal(2, CheckForUpdates.updateRequired(Serve("2.0\n" + Abc, name + ".2.0", "abd"), new Version("1.0"), @"C:\Apps\" + name, out _));
        }

        [Fact]
        public void EarlierMatchingDownloadIsNotFetchedAgain()
        {
            string name = Guid.NewGuid().ToString();
            // A matching copy already in the temp folder still yields 3, even though Serve offers
            // no file to download.
            File.WriteAllText(Path.GetTempPath() + name + ".2.0", "abc");
            Assert.Equal(3, CheckForUpdates.updateRequired(Serve("2.0\n" + Abc), new Version("1.0"), @"C:\Apps\" + name, out _));
        }

        [Theory]
        [InlineData("2.0\n" + Abc, "2.0")]
        [InlineData("2.0", "1.0")]
        public void NoUpdateWhenNotNewerOrNoChecksum(string build, string versionExisting)
        {
            string exeNameNew;
            Assert.Equal(0, CheckForUpdates.updateRequired(Serve(build), new Version(versionExisting), @"C:\Apps\" + Guid.NewGuid(), out exeNameNew));
            Assert.Equal("", exeNameNew);
        }

        [Fact]
        public void MissingBuildFileFailsToCheck()
        {
            string url = new Uri(Directory.CreateTempSubdirectory().FullName).AbsoluteUri;
            Assert.Equal(1, CheckForUpdates.updateRequired(url, new Version("1.0"), @"C:\Apps\" + Guid.NewGuid(), out _));
        }

        [Fact]
        public void CheckSumIsLowercaseMd5OrFileNotFound()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "abc");
            Assert.Equal(Abc, CheckForUpdates.CheckSum(file));
            Assert.Equal("filenotfound", CheckForUpdates.CheckSum(file + ".missing"));
        }
    }
}

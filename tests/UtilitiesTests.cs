/*
 * Tests the Utilities library, each test in a folder of its own: the constructor makes a temp
 * folder named with a new GUID, Dispose deletes it with all it holds, and CreateFile puts
 * zero-filled files of a given size under it. The tests cover the observable collection's change
 * events, search patterns, folder listings and counts, the numeric name order, path and stream
 * helpers, size, name, time and version formatting, URL building, a PATCH request sent to a local
 * listener, JSON null handling, PushValue, number checks, the OS version and named pipes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Utilities.Comparers;
using Utilities.ExtendedClasses;
using Utilities.FileSystem;
using Utilities.Formatting;
using Utilities.Guids;
using Utilities.Hardware;
using Utilities.Http;
using Utilities.Json;
using Utilities.Numbers;
using Utilities.OperatingSystem;
using Utilities.ProcessCommunication;
using Xunit;

namespace Tests
{
    public class UtilitiesTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets a new GUID and a folder no
        /// other test touches.
        /// </summary>
        private readonly string m_Root = Path.Combine(Path.GetTempPath(), "UtilitiesTests" + Guid.NewGuid().ToString("N"));

        public UtilitiesTests()
        {
            Directory.CreateDirectory(m_Root);
        }

        public void Dispose()
        {
            Directory.Delete(m_Root, true);
        }

        /// <summary>
        /// Creates missing parent folders, so relative paths with subfolders work, and returns the
        /// full path.
        /// </summary>
        private string CreateFile(string relativePath, int size)
        {
            string path = Path.Combine(m_Root, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, new byte[size]);
            return path;
        }

        [Fact]
        public void AddRangeAndInsertRangeRaiseOneAddEach()
        {
            var collection = new ObservableSmartCollection<int>(new List<int> { 1, 2, 3 });
            var events = new List<NotifyCollectionChangedEventArgs>();
            // The handler keeps the events in order, so events[0] belongs to the first call.
            collection.CollectionChanged += (sender, e) => events.Add(e);

            // Each range call must raise a single Add event for all its items rather than one per
            // item.
            collection.AddRange(new[] { 4, 5 });
            collection.InsertRange(1, new[] { 8, 9 });

            Assert.Equal(new[] { 1, 8, 9, 2, 3, 4, 5 }, collection);
            Assert.Equal(2, events.Count);
            Assert.All(events, e => Assert.Equal(NotifyCollectionChangedAction.Add, e.Action));
            Assert.Equal(new[] { 4, 5 }, events[0].NewItems.Cast<int>());
            // AddRange appended 4 and 5 at index 3, after the three starting items; InsertRange's
            // event carries index 1, where 8 and 9 went in.
            Assert.Equal(3, events[0].NewStartingIndex);
            Assert.Equal(new[] { 8, 9 }, events[1].NewItems.Cast<int>());
            Assert.Equal(1, events[1].NewStartingIndex);
        }

        [Fact]
        public void ReplaceRangeAndReplaceAllRaiseReplaceAndReset()
        {
            var collection = new ObservableSmartCollection<int>(new[] { 1, 2, 3, 4 });
            var events = new List<NotifyCollectionChangedEventArgs>();
            collection.CollectionChanged += (sender, e) => events.Add(e);

            // Replacing from index 1 overwrites 2 and 3 with 7 and 8, and the Replace event
            // carries the old items 2 and 3.
            collection.ReplaceRange(1, new[] { 7, 8 });

            Assert.Equal(new[] { 1, 7, 8, 4 }, collection);
            Assert.Equal(NotifyCollectionChangedAction.Replace, events[0].Action);
            Assert.Equal(new[] { 2, 3 }, events[0].OldItems.Cast<int>());

            // ReplaceAll swaps the whole content, so it raises Reset, which tells listeners to
            // read everything again.
            collection.ReplaceAll(new[] { 5 });

            Assert.Equal(new[] { 5 }, collection);
            Assert.Equal(NotifyCollectionChangedAction.Reset, events[1].Action);
        }

        [Fact]
        public void MatchesSearchPatternComparesTheWholePathUnderTheVolumeName()
        {
            // Patterns are split at semicolons; in the second one, backup matches the volume name
            // Backup without regard to case, and Data\Proj*.avb matches what follows C:, with * as
            // a wildcard.
            Assert.True(@"C:\Data\Proj 1.avb".MatchesSearchPattern("C:", "Backup", @"Other;backup\Data\Proj*.avb"));
            // The match starts right under the volume, so XData does not match Data*, although it
            // ends in Data.
            Assert.False(@"C:\XData".MatchesSearchPattern("C:", "Backup", @"Backup\Data*"));
            // An empty pattern matches nothing.
            Assert.False(@"C:\Data".MatchesSearchPattern("C:", "Backup", ""));
        }

        [Fact]
        public void SearchPatternExistsOnDriveFindsAChildFolderByPrefix()
        {
            // The root stands for the drive; only Data and its child Project 1 exist under it.
            Directory.CreateDirectory(Path.Combine(m_Root, "Data", "Project 1"));

            // proj has no wildcard, yet finds Project 1: the last part matches a child folder by
            // the start of its name, without regard to case, and the match is passed out.
            Assert.True(FileFolderHelper.SearchPatternExistsOnDrive(m_Root, "Backup", @"Back*\Data\proj", out var matchedPath));
            Assert.Equal("Project 1", Path.GetFileName(matchedPath));

            // Back, a start of the volume name, names the drive root itself, which comes back as
            // the match.
            Assert.True(FileFolderHelper.SearchPatternExistsOnDrive(m_Root, "Backup", "Back", out matchedPath));
            Assert.Equal(m_Root, matchedPath);

            // No Media folder exists under Data, and Other does not match the volume name, so
            // nothing matches and matchedPath is empty rather than null.
            Assert.False(FileFolderHelper.SearchPatternExistsOnDrive(m_Root, "Backup", @"Backup\Data\Media;Other", out matchedPath));
            Assert.Equal(string.Empty, matchedPath);
        }

        [Fact]
        public void IndexFolderSizeSumsFilesInTheFolderAndItsSubfolders()
        {
            CreateFile("a.bin", 100);
            CreateFile(Path.Combine("sub", "b.bin"), 50);

            // 160 is the 100 and 50 bytes of both files, the one in sub included, added to the
            // starting value 10; with a cancelled token the starting value comes back unchanged.
            Assert.Equal(160, FileFolderHelper.IndexFolderSize(m_Root, 10, CancellationToken.None));
            Assert.Equal(10, FileFolderHelper.IndexFolderSize(m_Root, 10, new CancellationToken(true)));
        }

        [Fact]
        public void ClearFolderDeletesFilesAndOnlyOptionallyThoseOfSubfolders()
        {
            CreateFile("a.bin", 1);
            string nested = CreateFile(Path.Combine("sub", "b.bin"), 1);

            // Without the flag only the files in the root go; sub and its file stay.
            FileFolderHelper.ClearFolder(m_Root);

            Assert.Equal(new[] { "sub" }, Directory.GetFileSystemEntries(m_Root).Select(Path.GetFileName));
            Assert.True(File.Exists(nested));

            // With true the files in subfolders go as well, while the folders themselves remain.
            FileFolderHelper.ClearFolder(m_Root, true);

            Assert.False(File.Exists(nested));
            Assert.True(Directory.Exists(Path.GetDirectoryName(nested)));
        }

        [Fact]
        public void ListingsSortNumbersByTheirValue()
        {
            // Each name becomes both a file and a folder; reel 1 in lower case shows that letters
            // sort without regard to case.
            foreach (var name in new[] { "Reel 10", "Reel 2", "reel 1" })
            {
                CreateFile(name + ".mxf", 1);
                Directory.CreateDirectory(Path.Combine(m_Root, name));
            }

            Assert.True(FileFolderHelper.GetFilesFromDirectory(m_Root, out var files, out _, out _, true));
            Assert.True(FileFolderHelper.GetDirectoriesFromDirectory(m_Root, out var directories, out _, out _, true));
            Assert.True(FileFolderHelper.GetFilesFromDirectory(m_Root, out var mxfFiles, out _, out _, false, "*2.mxf"));

            // The expected order is numeric, reel 1, Reel 2, Reel 10, where a plain ordinal sort
            // would give Reel 10, Reel 2, reel 1.
            Assert.Equal(new[] { "reel 1.mxf", "Reel 2.mxf", "Reel 10.mxf" }, files.Select(Path.GetFileName));
            Assert.Equal(new[] { "reel 1", "Reel 2", "Reel 10" }, directories.Select(Path.GetFileName));
            // The pattern *2.mxf leaves just the one file whose name ends in 2.
            Assert.Equal(new[] { "Reel 2.mxf" }, mxfFiles.Select(Path.GetFileName));
        }

        [Fact]
        public void StringCompareNumericalComparesDigitRunsByValueAndLettersWithoutCase()
        {
            var comparer = new StringCompareNumerical();

            // After the equal Reel and space, the digit runs 9 and 10 meet, and the longer run 10
            // is the larger number.
            Assert.True(comparer.Compare("Reel 9", "Reel 10") < 0);
            // The equal runs 10 are passed over; then b and A compare upper-cased, and B comes
            // after A.
            Assert.True(comparer.Compare("Reel 10b", "Reel 10A") > 0);
            // Leading zeros are trimmed before the runs compare, so 02 equals 2, and REEL equals
            // reel.
            Assert.Equal(0, comparer.Compare("REEL 02", "reel 2"));
            // The loop ends with Reel used up; the remaining lengths 0 and 2 put the shorter name
            // first.
            Assert.True(comparer.Compare("Reel", "Reel 1") < 0);
            // A null name goes to string.Compare, which orders null before any string.
            Assert.True(comparer.Compare(null, "Reel") < 0);
        }

        [Fact]
        public void MissingFoldersListNothingAndCountNothing()
        {
            string missing = Path.Combine(m_Root, "missing");

            // A missing folder answers false with an empty list rather than null, and with an
            // error text.
            Assert.False(FileFolderHelper.GetFilesFromDirectory(missing, out var files, out _, out var errorMessage));
            Assert.Empty(files);
            Assert.NotEmpty(errorMessage);
            Assert.False(FileFolderHelper.GetDirectoriesFromDirectory(missing, out var directories, out _, out _));
            Assert.Empty(directories);
            // Counting a path that does not exist gives 0 rather than throwing.
            Assert.Equal(0, FileFolderHelper.GetItemCountFromPath(missing));
        }

        [Fact]
        public void FilesAndFoldersAreCountedCreatedAndTold()
        {
            string file = CreateFile("clip.mxf", 1);
            string folder = Path.Combine(m_Root, "new", "folder");

            Assert.True(FileFolderHelper.CreateFolderIfNotExists(folder));
            // Creating a folder that already exists still answers true.
            Assert.True(FileFolderHelper.CreateFolderIfNotExists(folder));
            // The root holds clip.mxf and new, so two items; folder, inside new, is not counted.
            Assert.Equal(2, FileFolderHelper.GetItemCountFromPath(m_Root));
            Assert.Equal(1, FileFolderHelper.GetItemCountFromPath(m_Root, "*.mxf"));
            // For a file path the pattern is checked against that file alone: 1 for *.mxf, 0 for
            // *.wav.
            Assert.Equal(1, FileFolderHelper.GetItemCountFromPath(file, "*.mxf"));
            Assert.Equal(0, FileFolderHelper.GetItemCountFromPath(file, "*.wav"));

            Assert.True(FileFolderHelper.FileOrFolderExists(file));
            Assert.False(FileFolderHelper.FileOrFolderExists(Path.Combine(m_Root, "none")));
            Assert.True(FileFolderHelper.IsFile(file));
            Assert.False(FileFolderHelper.IsFile(folder));
            Assert.True(FileFolderHelper.IsFolder(folder));
            Assert.False(FileFolderHelper.IsFolder(Path.Combine(m_Root, "none")));
            // Of the folder and the file only the file counts, so fileCount is 1.
            Assert.True(FileFolderHelper.ContainsFiles(new[] { folder, file }, out int fileCount));
            Assert.Equal(1, fileCount);
            Assert.False(FileFolderHelper.ContainsFolders(new[] { file }));
        }

        [Fact]
        public void PathsAreJoinedCutAndConvertedToUris()
        {
            string file = CreateFile("clip.mxf", 1);

            // The common path is the run of folders both paths share, compared without regard to
            // case; it is written as in the first path, so /a/b.
            Assert.Equal("/a/b", FileFolderHelper.GetCommonPath(new[] { "/a/b/c", "/A/b/d/e" }));
            // A single file gives the folder that holds it.
            Assert.Equal(m_Root, FileFolderHelper.GetCommonPath(new[] { file }));
            // FindFolder cuts the path just before the folder named bin, matched without regard to
            // case, and answers null when no such folder is on the path.
            Assert.Equal("/x/y", FileFolderHelper.FindFolder("/x/y/BIN/z", "bin"));
            Assert.Null(FileFolderHelper.FindFolder("/x/y", "bin"));
            // The space and both brackets are percent-escaped as %20, %5B and %5D.
            Assert.Equal("file:///media/a%20%5B1%5D.mxf", FileFolderHelper.ConvertToFileUriString("/media/a [1].mxf"));
        }

        [Fact]
        public void DriveLettersAreFreeWhereNoDriveIsMapped()
        {
            // With no drive mapped on this machine, Z: is free, A: is the first free letter, and
            // Z: has no network path, which shows as an empty string.
            Assert.False(NetworkPathHelper.IsDriveMapped("Z:"));
            Assert.Equal("A:", NetworkPathHelper.GetFirstFreeDriveLetter());
            Assert.Equal(string.Empty, NetworkPathHelper.GetNetworkPath(@"Z:\"));
        }

        [Fact]
        public void StreamsWriteAndReadBackAFile()
        {
            string file = Path.Combine(m_Root, "copy.bin");

            // The output stream creates copy.bin with three bytes, and the Append stream adds a
            // fourth, so reading back gives all four.
            using (var output = StreamHelper.GetOutputStream(file, false, true, false, 4096, false))
                output.Write(new byte[] { 1, 2, 3 }, 0, 3);
            using (var append = StreamHelper.GetGeneralFileStream(file, FileMode.Append, FileAccess.Write))
                append.WriteByte(4);

            using (var input = StreamHelper.GetInputStream(file, false, false, true, true, 4096))
            {
                var buffer = new byte[8];
                Assert.Equal(4, input.Read(buffer, 0, buffer.Length));
                Assert.Equal(new byte[] { 1, 2, 3, 4 }, buffer.Take(4));
            }

            // The same file with other flags and a buffer of 1000 bytes is refused with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => StreamHelper.GetInputStream(file, false, true, false, true, 1000));
        }

        [Fact]
        public void ByteSizesShowAsExplorerShowsThem()
        {
            var culture = CultureInfo.CurrentUICulture;
            // The invariant culture makes decimals print with a point; the finally block restores
            // the caller's culture.
            CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
            try
            {
                // A size moves to the next unit only above 1000: 1000 stays in bytes, while 1001 /
                // 1024 = 0.977 KB shows cut, not rounded, as 0.97.
                Assert.Equal("1000 B", 1000L.FormatAsExplorerFileSize());
                Assert.Equal("999 B", 999L.FormatAsExplorerFileSize());
                Assert.Equal("0.97 KB", 1001L.FormatAsExplorerFileSize());
                // 1500000 / 1048576 = 1.4305, shown as 1.43.
                Assert.Equal("1.43 MB", 1500000L.FormatAsExplorerFileSize());
                // 123.9 MB shows as 123, cut rather than rounded; 2147483648 bytes is exactly 2 GB
                // and shows without decimals.
                Assert.Equal("123 MB", ((long)(123.9 * 1048576)).FormatAsExplorerFileSize());
                Assert.Equal("2 GB", 2147483648L.FormatAsExplorerFileSize());
                // 1000000000000 / 1024^4 = 0.909, shown as 0.90 TB; a negative size shows as a
                // dash.
                Assert.Equal("0.90 TB", 1000000000000L.FormatAsExplorerFileSize());
                Assert.Equal("-", (-1L).FormatAsExplorerFileSize());
            }
            finally
            {
                CultureInfo.CurrentUICulture = culture;
            }
        }

        [Fact]
        public void ForbiddenCharactersAndDoubleSeparatorsAreRemoved()
        {
            // Forbidden characters, / among them, are removed, and the outer spaces are trimmed.
            Assert.Equal("Reel 1.mxf", @" Re:el*/ 1?.mxf ".RemoveForbiddenFileCharacters());
            // For folders / turns into \ and the trailing dots and space are dropped.
            Assert.Equal(@"Bin\Reel 1", "Bin/Re<el> 1.. ".RemoveForbiddenFolderCharacters());
            // The wildcard variant keeps * and drops |.
            Assert.Equal(@"Bin\Reel*", @"Bin/Reel*|".RemoveForbiddenFolderCharactersExceptWildCard());
            // Replacing puts _ where each forbidden character was instead of dropping it.
            Assert.Equal("a_b_c", "a:b?c".ReplaceForbiddenFileCharacters("_"));
            Assert.Equal(@"a\b_", "a/b*.".ReplaceForbiddenFolderCharacters("_"));
            // Here * stays, ? becomes _, and with false the trailing space stays.
            Assert.Equal(@"a\b*_ ", "a/b*? ".ReplaceForbiddenFolderCharactersExceptWildCard("_", false));
            // Each run of backslashes, the leading pair and the triple one included, collapses to
            // one.
            Assert.Equal(@"\server\share\Bin", @"\\server\\share\\\Bin".RemoveDoublePathSeparators());
        }

        [Fact]
        public void DurationsFilenamesHashesAndVersionsAreFormatted()
        {
            // The 4 seconds are left out after days, hours and minutes, and units stay plural, as
            // 1 days shows.
            Assert.Equal("1 days, 2 hours, 3 minutes", new TimeSpan(1, 2, 3, 4).ToFormattedString());
            Assert.Equal("3 minutes, 4 seconds", new TimeSpan(0, 3, 4).ToFormattedString());
            Assert.Equal("5 milliseconds", TimeSpan.FromMilliseconds(5).ToFormattedString());
            // A zero span gives an empty string.
            Assert.Equal(string.Empty, TimeSpan.Zero.ToFormattedString());

            // A single digit gets a leading zero; two digits stay as they are.
            Assert.Equal("07", 7.EnsureTwoDigits());
            Assert.Equal("12", 12.EnsureTwoDigits());
            CreateFile("clip.mxf", 1);
            CreateFile("clip (2).mxf", 1);
            // clip.mxf and clip (2).mxf exist, so the next free name is clip (3).mxf; a free name
            // comes back as it is, joined to the folder.
            Assert.Equal(Path.Combine(m_Root, "clip (3).mxf"), FilenameFormatting.EnsureValidFileName(m_Root, "clip.mxf"));
            Assert.Equal(Path.Combine(m_Root, "other.mxf"), FilenameFormatting.EnsureValidFileName(m_Root, "other.mxf"));

            // The byte pairs are reversed: A1 B2 C3 becomes C3 B2 A1.
            Assert.Equal("C3B2A1", HashFormatting.ConvertEndianess("A1B2C3"));
            // Truncate keeps the first 4 characters.
            Assert.Equal("Reel", "Reel 1".Truncate(4));
            Assert.Equal("1.2.0", new Version(1, 2).ToFriendlyString(true));
            Assert.Equal("1.2", new Version(1, 2).ToFriendlyString());
            Assert.Equal("1.2.3", new Version(1, 2, 3, 4).ToFriendlyString());
        }

        [Fact]
        public void CombinedGuidsKeepTheOrderOfTheirParts()
        {
            Guid first = Guid.NewGuid(), second = Guid.NewGuid();

            // Combining a list gives the same as combining the pair in that order, while swapping
            // the two changes the result.
            Assert.Equal(GuidHelper.CombineGuids(first, second), GuidHelper.CombineGuids(new[] { first, second }));
            Assert.NotEqual(GuidHelper.CombineGuids(first, second), GuidHelper.CombineGuids(second, first));
        }

        [Fact]
        public void DiskAndSystemInformationFindNothingWithoutWmi()
        {
            // When WMI finds no instances, the drive list is empty, a drive's model is empty and
            // the hardware information is null; a blank path throws ArgumentNullException.
            Assert.Empty(HardDiskInformation.GetExtendedDriveInfos());
            Assert.Equal(string.Empty, HardDiskInformation.GetExtendedDriveInfo(@"C:\", false).DiskModel);
            Assert.Null(SystemInformation.GetHardWareInformation());
            Assert.Throws<ArgumentNullException>(() => HardDiskInformation.GetExtendedDriveInfo(" ", false));
        }

        [Fact]
        public async Task GetRequestsAndPostContentCarryTheirParameters()
        {
            // With both flags true the port 8080 is dropped and the space in x y is encoded as +;
            // with both false the port stays.
            Assert.Equal("http://host/path?a=1&b=x+y", HttpHelper.BuildGetRequest("http://host:8080/path", true, true, "a", "1", "b", "x y"));
            Assert.Equal("http://host:8080/path?a=1", HttpHelper.BuildGetRequest("http://host:8080/path", false, false, "a", "1"));
            // A name without a value adds no parameter.
            Assert.Equal("http://host/path", HttpHelper.BuildGetRequest("http://host/path", false, true, "a"));
            // A URL that already has a query gets the new pair after an ampersand.
            Assert.Equal("http://host/path?a=1&b=2", HttpHelper.BuildGetRequest("http://host/path?a=1", false, false, "b", "2"));
            // Post content is form-encoded the same way, with + for the space.
            Assert.Equal("a=1&b=x+y", await HttpHelper.BuildPostContent("a", "1", "b", "x y").ReadAsStringAsync());
            Assert.Equal("2", HttpHelper.GetUrlParameter("http://host/path?a=1&b=2", "b"));
            // A string that is no URL gives an empty string rather than null.
            Assert.Equal(string.Empty, HttpHelper.GetUrlParameter("not a url", "b"));
        }

        [Fact]
        public async Task PatchAsyncSendsAPatchRequest()
        {
            // Port 0 makes the system choose a free port; the TCP listener is stopped again so
            // that HttpListener can take that port.
            var tcpListener = new TcpListener(IPAddress.Loopback, 0);
            tcpListener.Start();
            int port = ((IPEndPoint)tcpListener.LocalEndpoint).Port;
            tcpListener.Stop();

            using (var listener = new HttpListener())
            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
            {
                listener.Prefixes.Add($"http://127.0.0.1:{port}/");
                listener.Start();
                // GetContextAsync is started before the request goes out, so the listener is
                // waiting when it arrives.
                var contextTask = listener.GetContextAsync();

                var responseTask = client.PatchAsync($"http://127.0.0.1:{port}/item", new StringContent("name=new"));

                // Waits at most 10 seconds for the request, so a request that never arrives fails
                // the test rather than hanging it.
                Assert.Same(contextTask, await Task.WhenAny(contextTask, Task.Delay(10000)));
                var context = await contextTask;
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                // 204 answers without a body; Close sends the answer, which lets responseTask
                // complete.
                context.Response.StatusCode = 204;
                context.Response.Close();

                Assert.Equal("PATCH", context.Request.HttpMethod);
                Assert.Equal("name=new", body);
                Assert.Equal(HttpStatusCode.NoContent, (await responseTask).StatusCode);
            }
        }

        /// <summary>
        /// Clip has a string and a nullable int, so the test can show that only the string is
        /// changed.
        /// </summary>
        public class Clip
        {
            public string Name { get; set; }
            public int? Length { get; set; }
        }

        [Fact]
        public void NullStringsAreWrittenAsEmptyStrings()
        {
            var settings = new JsonSerializerSettings { ContractResolver = new NullToEmptyStringResolver() };

            // The null Name is written as an empty string while the null Length stays null;
            // reading a null Name back still gives null.
            Assert.Equal("{\"Name\":\"\",\"Length\":null}", JsonConvert.SerializeObject(new Clip(), settings));
            Assert.Null(JsonConvert.DeserializeObject<Clip>("{\"Name\":null}", settings).Name);
        }

        [Fact]
        public void PushValueRestoresTheEarlierValue()
        {
            int value = 1;

            // Inside the using block the setter has set 5; disposing writes back the earlier
            // value, 1.
            using (new PushValue<int>(5, () => value, newValue => value = newValue))
                Assert.Equal(5, value);

            Assert.Equal(1, value);
            // A null getter is refused when the object is built.
            Assert.Throws<ArgumentNullException>(() => new PushValue<int>(5, null, newValue => value = newValue));
        }

        [Fact]
        public void NumbersAreCheckedAndDrawn()
        {
            // IsWithin counts both bounds: 5 lies within 5 to 6, and 7 does not.
            Assert.True(5.IsWithin(5, 6));
            Assert.False(7.IsWithin(5, 6));
            // IsNumeric takes digits only: leading zeros pass, while a sign or a point fails.
            Assert.True("0123".IsNumeric());
            Assert.False("-1.5".IsNumeric());
            // With the range 3 to 4 the only number drawn is 3, so the upper bound is left out.
            Assert.Equal(3, NumbersHelper.GetRandomNumber(3, 4));
        }

        [Fact]
        public void OSVersionIsUnknownOnLinux()
        {
            // This machine's version is not in OSVersionInfo's table, so the answer is UNKNOWN,
            // while the build number still comes from Environment.
            Assert.Equal(OSVersion.UNKNOWN, OSVersionInfo.GetOSVersion());
            Assert.Equal(Environment.OSVersion.Version.Build, OSVersionInfo.GetOSVersionBuild());
        }

        [Fact]
        public async Task NamedPipePassesValuesBetweenProcesses()
        {
            // A new GUID in the pipe name keeps this pipe apart from any other run's pipe.
            string pipeName = "UtilitiesTests" + Guid.NewGuid().ToString("N");
            string received = null;
            var arrived = new ManualResetEventSlim();

            using (var pipe = new NamedPipe<string>(pipeName))
            {
                // The handler keeps the value and sets the event, so the test can wait for it to
                // arrive.
                pipe.OnRequest += value => { received = value; arrived.Set(); };
                pipe.Start();

                NamedPipe<string>.Send(pipeName, "first");

                // Waits up to 10 seconds for the first value.
                Assert.True(arrived.Wait(10000));
                // Gives the listener time to wait for the next connection, then stops it there.
                Thread.Sleep(300);
                pipe.Stop();
            }

            // The value is checked only after the pipe is stopped and disposed.
            Assert.Equal("first", received);

            // Recieve runs on a pool thread and waits for one value by itself, without a started
            // NamedPipe; the awaited task gives back the value Send passed.
            var recieveTask = Task.Run(() => NamedPipe<string>.Recieve(pipeName));
            NamedPipe<string>.Send(pipeName, "second");

            Assert.Equal("second", await recieveTask);
        }
    }
}

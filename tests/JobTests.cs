/*
 * Drives the BatteryPercent app through PhoneStandIn.Device.Run with scripted input lines. It
 * checks the printed screens and boxes, the exit code, and the files left in a temporary device
 * folder. Each test first lays out that folder with the rooted marker, registry.txt and files
 * under windows, then launches once or twice. A second launch uses the same folder, so it sees
 * what the first one wrote. Expected strings follow the exact formats that Device, MessageBox and
 * IsolatedStorageSettings print and write.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace BatteryPercent.Tests
{
    /// <summary>
    /// Drives App on the stand-in phone as a user does, each test on a new device folder. The phone
    /// is one per process (Application.Current, the settings), so the tests stay in this one class
    /// and run one at a time.
    /// </summary>
    public class JobTests : IDisposable
    {
        /// <summary>
        /// The OK/Cancel box as MessageBox.Show prints it; tests look for it to tell whether a
        /// write got as far as asking to reboot.
        /// </summary>
        const string Prompt = "== MessageBox: 设置成功\n按确定关机生效\n[ok] [cancel]\n";
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own empty temporary
        /// folder, which Dispose deletes again.
        /// </summary>
        readonly string device = Directory.CreateTempSubdirectory("device").FullName;

        public JobTests()
        {
            // Run reads PHONE_DEVICE at every launch, so both Phone calls in a test use this
            // folder.
            System.Environment.SetEnvironmentVariable("PHONE_DEVICE", device);
            Directory.CreateDirectory(Path.Combine(device, "windows"));
        }

        public void Dispose()
        {
            Directory.Delete(device, true);
        }

        void Put(string file, string text = "")
        {
            File.WriteAllText(Path.Combine(device, file), text);
        }

        /// <summary>A rooted phone whose UI language is zh-CN.</summary>
        void Rooted(string registry = "LocalMachine\\MUI\\sysLang=0x00000804\n")
        {
            Put("rooted");
            Put("registry.txt", registry);
        }

        string Phone(string lines, int exit = 0)
        {
            // A fixed \n line end keeps the expected strings the same on every OS; the exit code
            // is asserted before the output is returned.
            var output = new StringWriter { NewLine = "\n" };
            Assert.Equal(exit, PhoneStandIn.Device.Run(typeof(App).Assembly, new StringReader(lines), output));
            return output.ToString();
        }

        static string LastScreen(string output)
        {
            // Screen headers start with "---- /" because page sources are rooted paths; with no
            // screen in the output LastIndexOf gives -1 and Substring throws.
            return output.Substring(output.LastIndexOf("---- /"));
        }

        string[] Windows => Directory.GetFiles(Path.Combine(device, "windows")).Select(Path.GetFileName).Order().ToArray();

        /// <summary>
        /// The file that IsolatedStorageSettings.Save writes under the app's product id; reading it
        /// throws when nothing was ever saved.
        /// </summary>
        string Settings => File.ReadAllText(Path.Combine(device, "Applications", "Data",
            "475e2474-f5c9-4b45-b5d7-3b33c1029592", "Data", "IsolatedStore", "__ApplicationSettings"));

        [Fact]
        public void FirstLaunchShowsTitleMorenMarkerBannerAndAppBar()
        {
            Rooted();
            // With empty input the first screen is printed, ReadLine gives null, and the app
            // closes with exit 0.
            string output = Phone("");
            Assert.StartsWith("---- /MainPage.xaml\n电池百分比\n[image outMoren]\n水滴式\n", output);
            Assert.Contains("电池百分比\n[image imgBanner]\n", output);
            Assert.Contains("[button 1] 写入\n[menu 1] 结点\n[menu 2] 关于\n", output);
            Assert.DoesNotContain("outHeng", output);
            Assert.EndsWith("The app closes.\n", output);
            Assert.Equal("first\tSystem.Int32\t1\nstate\tBatteryPercent.shape\tMoren\n", Settings);
        }

        [Fact]
        public void TappingAStyleMovesTheMarker()
        {
            Rooted();
            string screen = LastScreen(Phone("tap c3\n"));
            Assert.Contains("[image outShu]", screen);
            Assert.DoesNotContain("[image outMoren]", screen);
        }

        [Fact]
        public void WritingAStyleCopiesItsFileForTheLanguageAndOkReboots()
        {
            Rooted();
            Put("windows/tshres.262.dll.0409.mui", "old");
            string output = Phone("tap c2\nbutton 1\nok\n");
            // EndsWith shows that nothing runs after the reboot: Step returns 0 once Rebooted is
            // set, so no screen follows.
            Assert.EndsWith(Prompt + "> ok\nThe phone reboots.\n", output);
            Assert.Equal(["tshres.262.dll.0804.mui"], Windows);
            Assert.Equal(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "tshres.262.dll.h")),
                File.ReadAllText(Path.Combine(device, "windows", "tshres.262.dll.0804.mui")));
            Assert.Contains("state\tBatteryPercent.shape\tHeng", Settings);
        }

        [Fact]
        public void WritingMorenRemovesTheFilesOfEachLanguageAndCancelDoesNotReboot()
        {
            Rooted("LocalMachine\\MUI\\sysLang=0x00000C04\n");
            foreach (string lang in new[] { "0C04", "0C04.1", "0804", "0409", "0404", "0411" })
                Put($"windows/tshres.262.dll.{lang}.mui");
            string output = Phone("tap c1\nbutton 1\ncancel\n");
            Assert.Contains(Prompt + "> cancel\n---- /MainPage.xaml\n", output);
            Assert.DoesNotContain("reboots", output);
            Assert.Equal(["tshres.262.dll.0411.mui"], Windows);
        }

        [Fact]
        public void ARelaunchShowsTheStoredStyleAndNoBannerToTap()
        {
            Rooted();
            Phone("tap c4\nbutton 1\nok\n");
            // A second launch on the same folder; Run resets the settings, so the stored state is
            // read back from the file.
            string output = Phone("tap tbBanner\n");
            Assert.Contains("[image outYuan]", output);
            Assert.DoesNotContain("[image outMoren]", output);
            Assert.DoesNotContain("imgBanner", output);
            Assert.Contains("> tap tbBanner\ntbBanner is not on the screen.\n---- /MainPage.xaml\n", output);
        }

        [Fact]
        public void WithoutRootTheNoticeShowsAndWritingShowsTheErrorAndChangesNothing()
        {
            Put("registry.txt", "LocalMachine\\MUI\\sysLang=0x00000804\n");
            // The first ok answers the notice box shown before the first screen, and the last ok
            // answers the error box.
            string output = Phone("ok\ntap c3\nbutton 1\nok\n");
            Assert.StartsWith("== MessageBox: \n" + AppResources.tRoot + "\n[ok]\n> ok\n---- /MainPage.xaml", output);
            Assert.Contains("> button 1\n== MessageBox: \nNo root access for registry.txt\n[ok]\n> ok\n---- /MainPage.xaml", output);
            Assert.DoesNotContain(Prompt, output);
            Assert.Empty(Windows);
            Assert.Contains("state\tBatteryPercent.shape\tMoren", Settings);
        }

        [Fact]
        public void AFailedFileWriteShowsTheErrorAndKeepsTheStoredStyle()
        {
            Rooted();
            // A directory at the target path makes the copy onto it fail.
            Directory.CreateDirectory(Path.Combine(device, "windows", "tshres.262.dll.0804.mui"));
            string output = Phone("tap c3\nbutton 1\nok\n");
            Assert.DoesNotContain(Prompt, output);
            Assert.Contains("state\tBatteryPercent.shape\tMoren", Settings);
        }

        [Fact]
        public void JiedianStartsTheSplashThroughTheRootShellAndFailsWithoutIt()
        {
            Rooted();
            // The FileNotFoundException goes unhandled, so Run prints it and returns 1; the later
            // tap c2 is never read.
            Assert.EndsWith("The app ended with an error: FileNotFoundException: Not on the device: \\windows\\BatteryUXSplash.exe\n",
                Phone("menu 1\ntap c2\n", exit: 1));
            Put("windows/BatteryUXSplash.exe");
            Assert.Contains("> menu 1\nShell starts \\windows\\BatteryUXSplash.exe\n---- /MainPage.xaml", Phone("menu 1\n"));
        }

        [Fact]
        public void AboutOpensFromTheMenuAndTheBannerAndBackReturns()
        {
            Rooted();
            // Trace: menu 2 opens about, back returns, tap tbBanner opens about again, back
            // returns, and back on the first page closes the app, leaving tap c2 unread.
            string output = Phone("menu 2\nback\ntap tbBanner\nback\nback\ntap c2\n");
            string about = "---- /about.xaml\n帮助\n" + AppResources.tTxtHelp + "\n关于\n" + AppResources.tTxtAbout + "\n当前版本v0.4\n----\n";
            Assert.Contains("> menu 2\n" + about + "> back\n---- /MainPage.xaml", output);
            Assert.Contains("> tap tbBanner\n" + about + "> back\n---- /MainPage.xaml", output);
            Assert.EndsWith("> back\nThe app closes.\n", output);
        }
    }
}

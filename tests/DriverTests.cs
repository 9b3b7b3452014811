/*
 * Exercises the driver through files alone: Station writes a weather line and a daily.txt into a
 * folder of its own, SaveSetup stores that path in the profile as the setup dialog would, and
 * connecting a new driver reads both. Poll makes the driver read again by reconnecting, so only
 * the polling test waits on the driver's timer. The expected values are the line's fields after
 * unit conversion (km/h and mph to m/s, Fahrenheit to Celsius, inches of mercury to hPa) or after
 * the condition-code mapping. The profile is always written before the driver is connected, since
 * connecting opens the path the profile holds.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ASCOM.DeviceInterface;
using ASCOM.Utilities;
using Xunit;

// The driver keeps its settings and logger in static fields, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ASCOM.SkyAlert.Tests
{
    public class DriverTests
    {
        // A Celsius, km/h line with the cloud, rain and daylight condition codes to be filled in.
        const string CodesLine = "2026-12-13 20:15:02.00 C K -28.5 3.2 4.1 18.0 85 1.0 0 0 0 00012 046000.84420 {0} 1 {1} {2} 0 0";
        /// <summary>
        /// Codes 3, 2 and 3 give CloudCover 100, RainRate 1 and SkyBrightness 10081; the fixed
        /// fields read as sky -28.5, ambient 3.2, wind 18 km/h, humidity 85, dew point 1.0 and 12
        /// seconds since the last update.
        /// </summary>
        static readonly string CelsiusLine = string.Format(CodesLine, 3, 2, 3);

        /// <summary>
        /// Writes a weather line and daily.txt in a folder of their own and returns the weather file's
        /// path with backslashes, as the driver splits it (run under MONO_IOMAP=all).
        /// </summary>
        internal static string Station(string name, string line, string daily)
        {
            // A folder per test name keeps tests from overwriting each other's files; a folder
            // left from an earlier run is reused and its files are rewritten.
            string dir = Path.Combine(Path.GetTempPath(), "skyalert-tests", name);
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "weather.txt"), line + "\n");
            File.WriteAllText(Path.Combine(dir, "daily.txt"), daily);
            // Callers that write the file again turn the backslashes back with Replace('\\', '/')
            // to get a native path.
            return Path.Combine(dir, "weather.txt").Replace('/', '\\');
        }

        /// <summary>Saves the setup as SetupDialog leaves it in the profile.</summary>
        internal static void SaveSetup(string path, bool trace)
        {
            using (Profile profile = new Profile { DeviceType = "ObservingConditions" })
            {
                // These are the two keys a connect reads: the trace flag as the text of a bool,
                // and the weather file path under bwf.
                profile.WriteValue(ObservingConditions.driverID, "Trace Level", trace.ToString());
                profile.WriteValue(ObservingConditions.driverID, "bwf", path);
            }
        }

        /// <summary>Saves the path as the setup, then connects a new driver as a client does.</summary>
        static ObservingConditions Connect(string path)
        {
            SaveSetup(path, false);
            ObservingConditions driver = new ObservingConditions();
            driver.Connected = true;
            return driver;
        }

        /// <summary>Rewrites the weather line and connects again, which reads the file as one poll.</summary>
        static void Poll(ObservingConditions driver, string path, string line)
        {
            // Disconnecting first makes the following set to true a fresh connect, so the new line
            // is read at once instead of on a timer poll.
            driver.Connected = false;
            File.WriteAllText(path.Replace('\\', '/'), line);
            driver.Connected = true;
        }

        [Fact]
        public void ConnectReadsTheSavedWeatherFile()
        {
            // The file's values are dotted whatever the culture the driver runs in.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma, so 3.2 and 1013.2 come out right only if the
            // driver parses the file without the current culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            // The pressure line need not be the first of daily.txt; a heading line comes before it
            // here.
            IObservingConditions driver = Connect(Station("read", CelsiusLine, "Today\nPressure: 1013.2 hPa\n"));
            Assert.True(driver.Connected);
            Assert.Equal(100, driver.CloudCover);
            Assert.Equal(1.0, driver.DewPoint);
            Assert.Equal(85, driver.Humidity);
            Assert.Equal(1013.2, driver.Pressure);
            Assert.Equal(1, driver.RainRate);
            Assert.Equal(10081, driver.SkyBrightness);
            Assert.Equal(-28.5, driver.SkyTemperature);
            Assert.Equal(3.2, driver.Temperature);
            // 18 km/h divided by 3.6 gives 5 m/s; with one reading so far the gust equals the
            // speed.
            Assert.Equal(5, driver.WindSpeed);
            Assert.Equal(5, driver.WindGust);
            // 12 is the line's seconds-since-update field 00012, given as it stands for a named
            // sensor.
            Assert.Equal(12, driver.TimeSinceLastUpdate("Temperature"));
            driver.Connected = false;
            driver.Dispose();
            CultureInfo.CurrentCulture = culture;
        }

        [Fact]
        public void PollsWhileConnectedAndStopsOnDisconnect()
        {
            string path = Station("poll", CelsiusLine, "Pressure: 1013.2 hPa");
            ObservingConditions driver = Connect(path);
            // Only the ambient field changes, from 3.2 to 7.5; the spaces around it keep the
            // replace off other fields.
            File.WriteAllText(path.Replace('\\', '/'), CelsiusLine.Replace(" 3.2 ", " 7.5 "));
            // There is no reconnect here, so only the driver's own poll while connected can bring
            // in 7.5 during this wait.
            System.Threading.Thread.Sleep(16000);
            Assert.Equal(7.5, driver.Temperature);
            driver.Connected = false;
            // A tick already on its way when Connected is set to false reads, but connects nothing.
            driver.timerPoll_Elapsed(null, EventArgs.Empty);
            Assert.False(driver.Connected);

            // Neither the disconnected driver nor one disposed while connected reads the file again.
            ObservingConditions disposed = Connect(path);
            // Disposed while still connected; Connected is never set to false on this driver.
            disposed.Dispose();
            // 9.0 is written after both drivers have stopped, so a driver that still polled would
            // hold 9.0 after the wait.
            File.WriteAllText(path.Replace('\\', '/'), CelsiusLine.Replace(" 3.2 ", " 9.0 "));
            System.Threading.Thread.Sleep(16000);
            // c_amb holds the ambient field as the text read, so strings are compared, not
            // converted numbers.
            Assert.Equal(new[] { "7.5", "7.5" }, new[] { driver.c_amb, disposed.c_amb });
        }

        [Fact]
        public void FahrenheitMphAndInchesOfMercuryAreConverted()
        {
            // Fahrenheit converts by (F - 32) × 5/9: sky 14 gives -10, ambient 50 gives 10, dew
            // point 41 gives 5; 10 mph × 0.44704 is 4.4704 m/s, expected as 4.47; 29.92 inHg ×
            // 33.8639 is about 1013.21 hPa.
            ObservingConditions driver = Connect(Station("imperial",
                "2026-12-13 20:15:02.00 F M 14 50 52 10 80 41 0 0 0 00007 046000.84420 1 1 1 1 0 0", "Pressure: 29.92 in Hg"));
            Assert.Equal(-10, driver.SkyTemperature);
            Assert.Equal(10, driver.Temperature);
            Assert.Equal(5, driver.DewPoint);
            Assert.Equal(4.47, driver.WindSpeed);
            Assert.Equal(1013.21, driver.Pressure);
            driver.Connected = false;
            driver.Dispose();
        }

        [Fact]
        public void ConditionCodesMapToReadings()
        {
            string path = Station("codes", CelsiusLine, "Pressure: 1013.2 hPa");
            ObservingConditions driver = Connect(path);
            // cloud, rain and daylight codes, then the CloudCover, RainRate and SkyBrightness they give
            foreach (double[] c in new[] { new double[] { 3, 1, 1, 100, 0, 0.020 }, new double[] { 2, 2, 2, 50, 1, 150 }, new double[] { 1, 3, 3, 0, 2, 10081 } })
            {
                // Only the three code fields of CodesLine change between cases, so the readings
                // follow the codes alone: codes 2, 2, 2 give cloud 50, rain rate 1 and brightness
                // 150.
                Poll(driver, path, string.Format(CodesLine, c[0], c[1], c[2]));
                Assert.Equal(new[] { c[3], c[4], c[5] }, new[] { driver.CloudCover, driver.RainRate, driver.SkyBrightness });
            }
            driver.Connected = false;
            driver.Dispose();
        }

        [Fact]
        public void BrokenInputKeepsWhatWasReadBefore()
        {
            string path = Station("broken", CelsiusLine, "Pressure: 1013.2 hPa");
            ObservingConditions driver = Connect(path);
            Assert.Equal(1013.2, driver.Pressure);

            // The line breaks off after the heater field: the fields before it are new, the rest stay.
            Poll(driver, path, "2026-12-13 20:30:00.00 C K -20.0 7.5 8.0 36.0 60 2.0 0");
            Assert.Equal(7.5, driver.Temperature);
            Assert.Equal(60, driver.Humidity);
            // 100 comes from cloud code 3 of the line read at connect.
            Assert.Equal(100, driver.CloudCover);
            // The since-update field is missing as well, so the age stays the 12 of the earlier
            // line.
            Assert.Equal(12, driver.TimeSinceLastUpdate(""));

            // The weather line is rewritten whole, but the pressure becomes text that is no
            // number.
            File.WriteAllText(path.Replace("weather.txt", "daily.txt").Replace('\\', '/'), "Pressure: n/a");
            Poll(driver, path, CelsiusLine);
            Assert.Equal(1013.2, driver.Pressure);
            driver.Connected = false;
            driver.Dispose();
        }

        [Fact]
        public void WindGustIsTheHighestSpeedOfEightPolls()
        {
            string path = Station("gust", CelsiusLine, "Pressure: 1013.2 hPa");
            ObservingConditions driver = Connect(path);
            Assert.Equal(5, driver.WindSpeed);
            string calmer = CelsiusLine.Replace(" 18.0 ", " 9.0 ");
            // Polls 2 to 7 are six calmer readings, during which the 5 from the connect is still
            // the highest kept.
            for (int poll = 2; poll < 8; poll++)
            {
                Poll(driver, path, calmer);
                Assert.Equal(2.5, driver.WindSpeed);
                Assert.Equal(5, driver.WindGust);
            }
            // The seventh calmer poll is the first after which the 5 no longer counts, so the gust
            // falls to 2.5.
            Poll(driver, path, calmer);
            Assert.Equal(2.5, driver.WindSpeed);
            Assert.Equal(2.5, driver.WindGust);
            driver.Connected = false;
            driver.Dispose();
        }

        [Fact]
        public void NamesAndRefusals()
        {
            // The three command methods are called on a driver that never connected, and each must
            // throw NotConnectedException.
            ObservingConditions driver = new ObservingConditions();
            Assert.Throws<NotConnectedException>(() => driver.CommandBlind("x", false));
            Assert.Throws<NotConnectedException>(() => driver.CommandBool("x", false));
            Assert.Throws<NotConnectedException>(() => driver.CommandString("x", false));
            driver.Dispose();

            driver = Connect(Station("names", CelsiusLine, "Pressure: 1013.2 hPa"));
            // Surrounding spaces and lower case are accepted: the name is matched after trimming
            // and regardless of case.
            Assert.Equal("Temperature", driver.SensorDescription(" temperature "));
            foreach (string name in new[] { "StarFWHM", "SkyQuality" })
            {
                Assert.Throws<MethodNotImplementedException>(() => driver.SensorDescription(name));
                Assert.Throws<MethodNotImplementedException>(() => driver.TimeSinceLastUpdate(name));
            }
            // An unknown name is refused by SensorDescription, yet TimeSinceLastUpdate answers it
            // with the same 12 seconds as for any sensor.
            Assert.Throws<InvalidValueException>(() => driver.SensorDescription("Seeing"));
            Assert.Equal(12, driver.TimeSinceLastUpdate("Seeing"));
            Assert.Throws<InvalidValueException>(() => driver.AveragePeriod = 1);
            driver.Connected = false;
            driver.Dispose();
        }

        [Fact]
        public void RegisterKeepsTheDescriptionAndUnregisterRemovesIt()
        {
            using (Profile profile = new Profile { DeviceType = "ObservingConditions" })
            {
                ObservingConditions.RegisterASCOM(typeof(ObservingConditions));
                Assert.Equal("SkyAlert Observing Conditions", profile.GetValue(ObservingConditions.driverID, "", "", null));
                ObservingConditions.UnregisterASCOM(typeof(ObservingConditions));
                // Unregister deletes the driver's profile file, so the same lookup falls back to
                // the null default.
                Assert.Null(profile.GetValue(ObservingConditions.driverID, "", "", null));
            }
        }

        /// <summary>Opens SetupDialog, fills it in and presses the named button.</summary>
        static void AnswerSetup(IObservingConditions driver, string path, bool trace, string button)
        {
            // A Windows Forms timer ticks on this thread's message loop, so it can reach the
            // dialog while SetupDialog is still running.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                Form form = Application.OpenForms.OfType<SetupDialogForm>().FirstOrDefault();
                // On early ticks the form may not exist or not be shown yet; those ticks just wait
                // for the next.
                if (form == null || !form.Visible) return;
                timer.Stop();
                ((TextBox)form.Controls.Find("textBoxFile", true)[0]).Text = path;
                ((CheckBox)form.Controls.Find("chkTrace", true)[0]).Checked = trace;
                ((Button)form.Controls.Find(button, true)[0]).PerformClick();
            };
            timer.Start();
            driver.SetupDialog();
            timer.Dispose();
        }

        [Fact]
        public void SetupDialogSavesOnOkOnly()
        {
            string saved = Station("setup-ok", CelsiusLine, "Pressure: 1013.2 hPa");
            string cancelled = Station("setup-cancel", CelsiusLine, "Pressure: 900 hPa");
            // Pressure 990 comes only from this station, 1013.2 only from setup-ok and 900 only
            // from setup-cancel, so the pressure read shows which path the profile holds.
            SaveSetup(Station("setup-old", CelsiusLine, "Pressure: 990 hPa"), false);

            // OK saves the trace flag and the path; Cancel then leaves them as OK saved them.
            foreach (var (path, trace, button) in new[] { (saved, true, "cmdOK"), (cancelled, false, "cmdCancel") })
            {
                ObservingConditions driver = new ObservingConditions();
                AnswerSetup(driver, path, trace, button);
                driver.Dispose();
                driver = new ObservingConditions();
                // After Cancel the flag stays true from the OK pass, although the dialog was given
                // false.
                Assert.True(ObservingConditions.tl.Enabled);
                driver.Connected = true;
                // 1013.2 on both passes: the OK pass saved setup-ok's path and the Cancel pass
                // saved nothing.
                Assert.Equal(1013.2, driver.Pressure);
                driver.Connected = false;
                driver.Dispose();
            }
        }
    }
}

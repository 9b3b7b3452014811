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
        const string CelsiusLine = "2026-12-13 20:15:02.00 C K -28.5 3.2 4.1 18.0 85 1.0 0 0 0 00012 046000.84420 3 1 2 3 0 0";

        /// <summary>
        /// Writes a weather line and daily.txt in a folder of their own and returns the weather file's
        /// path with backslashes, as the driver splits it (run under MONO_IOMAP=all).
        /// </summary>
        internal static string Station(string name, string line, string daily)
        {
            string dir = Path.Combine(Path.GetTempPath(), "skyalert-tests", name);
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "weather.txt"), line + "\n");
            File.WriteAllText(Path.Combine(dir, "daily.txt"), daily);
            return Path.Combine(dir, "weather.txt").Replace('/', '\\');
        }

        /// <summary>Saves the setup as SetupDialog leaves it in the profile.</summary>
        internal static void SaveSetup(string path, bool trace)
        {
            using (Profile profile = new Profile { DeviceType = "ObservingConditions" })
            {
                profile.WriteValue(ObservingConditions.driverID, "Trace Level", trace.ToString());
                profile.WriteValue(ObservingConditions.driverID, "bwf", path);
            }
        }

        [Fact]
        public void ConnectReadsTheSavedWeatherFile()
        {
            SaveSetup(Station("read", CelsiusLine, "Today\nPressure: 1013.2 hPa\n"), false);
            IObservingConditions driver = new ObservingConditions();
            driver.Connected = true;
            Assert.True(driver.Connected);
            Assert.Equal(100, driver.CloudCover);
            Assert.Equal(1.0, driver.DewPoint);
            Assert.Equal(85, driver.Humidity);
            Assert.Equal(1013.2, driver.Pressure);
            Assert.Equal(1, driver.RainRate);
            Assert.Equal(10081, driver.SkyBrightness);
            Assert.Equal(-28.5, driver.SkyTemperature);
            Assert.Equal(3.2, driver.Temperature);
            Assert.Equal(5, driver.WindSpeed);
            Assert.Equal(5, driver.WindGust);
            Assert.Equal(12, driver.TimeSinceLastUpdate("Temperature"));
            driver.Connected = false;
            driver.Dispose();
        }

        [Fact]
        public void PollsWhileConnectedAndStopsOnDisconnect()
        {
            string path = Station("poll", CelsiusLine, "Pressure: 1013.2 hPa");
            SaveSetup(path, false);
            ObservingConditions driver = new ObservingConditions();
            driver.Connected = true;
            File.WriteAllText(path.Replace('\\', '/'), CelsiusLine.Replace(" 3.2 ", " 7.5 "));
            System.Threading.Thread.Sleep(16000);
            Assert.Equal(7.5, driver.Temperature);
            driver.Connected = false;
            System.Threading.Thread.Sleep(16000);
            Assert.False(driver.Connected);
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
                Assert.Null(profile.GetValue(ObservingConditions.driverID, "", "", null));
            }
        }

        /// <summary>Opens SetupDialog, fills it in and presses the named button.</summary>
        static void AnswerSetup(IObservingConditions driver, string path, bool trace, string button)
        {
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                Form form = Application.OpenForms.OfType<SetupDialogForm>().FirstOrDefault();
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
            SaveSetup(Station("setup-old", CelsiusLine, "Pressure: 990 hPa"), false);

            ObservingConditions driver = new ObservingConditions();
            AnswerSetup(driver, saved, true, "cmdOK");
            driver.Dispose();
            driver = new ObservingConditions();
            Assert.True(ObservingConditions.tl.Enabled);
            driver.Connected = true;
            Assert.Equal(1013.2, driver.Pressure);
            driver.Connected = false;

            AnswerSetup(driver, Station("setup-cancel", CelsiusLine, "Pressure: 900 hPa"), false, "cmdCancel");
            driver.Dispose();
            driver = new ObservingConditions();
            Assert.True(ObservingConditions.tl.Enabled);
            driver.Connected = true;
            Assert.Equal(1013.2, driver.Pressure);
            driver.Connected = false;
            driver.Dispose();
        }
    }
}

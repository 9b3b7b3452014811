// Does an ASCOM client's part with no COM: registers the driver, opens its setup dialog, or connects
// and reads every sensor.
using System;
using ASCOM.DeviceInterface;
using ASCOM.SkyAlert;

static class Program
{
    /// <summary>
    /// SetupDialog shows a Windows Forms dialog, and that needs the main thread in a
    /// single-threaded apartment.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
        // No argument gives an empty command, which matches none of the names below, so the
        // program connects and reads every sensor.
        string command = args.Length > 0 ? args[0] : "";
        if (command == "register")
        {
            // Registering and unregistering are static calls on the driver type; they return
            // before any driver is created.
            ObservingConditions.RegisterASCOM(typeof(ObservingConditions));
            return;
        }
        if (command == "unregister")
        {
            ObservingConditions.UnregisterASCOM(typeof(ObservingConditions));
            return;
        }

        IObservingConditions driver = new ObservingConditions();
        if (command == "setup")
        {
            driver.SetupDialog();
        }
        else
        {
            // Connected is set before any sensor is read and cleared again before Dispose.
            driver.Connected = true;
            Console.WriteLine("{0} {1}", driver.Name, driver.DriverVersion);
            Console.WriteLine("CloudCover     {0}", driver.CloudCover);
            Console.WriteLine("DewPoint       {0}", driver.DewPoint);
            Console.WriteLine("Humidity       {0}", driver.Humidity);
            Console.WriteLine("Pressure       {0}", driver.Pressure);
            Console.WriteLine("RainRate       {0}", driver.RainRate);
            Console.WriteLine("SkyBrightness  {0}", driver.SkyBrightness);
            Console.WriteLine("SkyTemperature {0}", driver.SkyTemperature);
            Console.WriteLine("Temperature    {0}", driver.Temperature);
            Console.WriteLine("WindDirection  {0}", driver.WindDirection);
            Console.WriteLine("WindSpeed      {0}", driver.WindSpeed);
            Console.WriteLine("WindGust       {0}", driver.WindGust);
            // An empty name asks, by the ASCOM convention, for the age of the latest update of any
            // sensor.
            Console.WriteLine("TimeSinceLastUpdate {0}", driver.TimeSinceLastUpdate(""));
            driver.Connected = false;
        }
        driver.Dispose();
    }
}

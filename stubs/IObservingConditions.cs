// Stand-in for the ASCOM Platform's IObservingConditions: the members a client calls on the device.
using System.Collections;

namespace ASCOM.DeviceInterface
{
    /// <summary>
    /// Lacks the platform interface's COM attributes and GUID, so here it is callable only from
    /// .NET.
    /// </summary>
    public interface IObservingConditions
    {
        bool Connected { get; set; }
        string Description { get; }
        string DriverInfo { get; }
        string DriverVersion { get; }
        short InterfaceVersion { get; }
        string Name { get; }
        ArrayList SupportedActions { get; }
        string Action(string actionName, string actionParameters);
        void CommandBlind(string command, bool raw);
        bool CommandBool(string command, bool raw);
        string CommandString(string command, bool raw);
        void Dispose();
        void SetupDialog();
        double AveragePeriod { get; set; }
        double CloudCover { get; }
        double DewPoint { get; }
        double Humidity { get; }
        double Pressure { get; }
        double RainRate { get; }
        double SkyBrightness { get; }
        double SkyQuality { get; }
        double SkyTemperature { get; }
        double StarFWHM { get; }
        double Temperature { get; }
        double WindDirection { get; }
        double WindGust { get; }
        double WindSpeed { get; }
        void Refresh();
        string SensorDescription(string PropertyName);
        double TimeSinceLastUpdate(string PropertyName);
    }
}

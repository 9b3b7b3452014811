/*
 * Exposes an ASCOM ObservingConditions COM driver that reads weather values from text files rather
 * than from hardware. Setting Connected to true calls start, which parses once and then again
 * every 15 seconds on a timer. parseData keeps each space-separated token of the first line of the
 * configured file in string fields, and reads pressure text from a daily.txt beside it. The
 * property getters convert those stored strings on every call, into Celsius, metres per second and
 * hectopascals where the file uses other units. The file path and trace flag come from the ASCOM
 * Profile store, read in the constructor and written after the setup dialog closes with OK.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ASCOM;
using ASCOM.Astrometry;
using ASCOM.Astrometry.AstroUtils;
using ASCOM.DeviceInterface;
using ASCOM.Utilities;
using System.IO;
using System.Timers;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Diagnostics;

namespace ASCOM.SkyAlert
{
   /// <summary>
   /// The Guid is the COM class id, and ClassInterfaceType.None means COM clients reach the object
   /// only through IObservingConditions.
   /// </summary>
   [Guid("cf7b95b9-9888-4df9-927b-ea674e898869")]
   [ClassInterface(ClassInterfaceType.None)]
    public class ObservingConditions : IObservingConditions
   {
      /// <summary>
      /// Field initialisers run before the constructor body, so this takes the static bwf's value
      /// from before ReadProfile runs; it is null for the first instance.
      /// </summary>
      public string wxFilename = bwf;
      private bool connectedState;
      private Util utilities;
      private AstroUtils astroUtilities;
      private System.Timers.Timer tmrPoll;
      /// <summary>
      /// driverID is the Profile key under which the registration and all settings are stored.
      /// </summary>
      internal static string driverID = "ASCOM.SkyAlert.ObservingConditions";
      private static string driverDescription = "SkyAlert Observing Conditions";
      internal static string traceStateProfileName = "Trace Level";
      internal static string traceStateDefault = "false";
      internal static string bwfProfileName = "bwf";
      internal static string bwfDefault = "";
      /// <summary>
      /// bwf and wFile are static and shared by every instance; both are loaded from the same
      /// Profile value, and wFile is the path parseData opens.
      /// </summary>
      internal static string bwf;
      internal static string wFile;
      /// <summary>
      /// One logger is shared by all instances; each constructor replaces it and Dispose sets it to
      /// null, after which LogMessage cannot log.
      /// </summary>
      internal static TraceLogger tl;
         
      /// <summary>
      /// gustStrength and winds are written only by UpdateGusts.
      /// </summary>
      private double gustStrength = 0;
      /// <summary>
      /// Gust state: gust is the running maximum of WindSpeed readings since the last reset,
      /// currentGust is what WindGust reports, prevGust is the latest WindSpeed reading, and
      /// gustCount counts parseData calls since the reset.
      /// </summary>
      public double gust = 0;
      /// <summary>
      /// prevHp keeps the last pressure that converted, so Pressure can fall back to it.
      /// </summary>
      public double prevHp = 0;
      public double hp = 0;
      public double prevGust = 0;
      public double currentGust = 0;
      private Dictionary<DateTime, double> winds = new Dictionary<DateTime, double>();
      public int gustCount = 0;
      /// <summary>
      /// Set when the daily file's pressure text contains "Hg", which makes Pressure convert from
      /// inches of mercury.
      /// </summary>
      public bool inches = false;

      /// <summary>
      /// wxcontent is the raw first line of the data file; hpa is the pressure text left after
      /// units and letters are stripped.
      /// </summary>
      public string wxcontent;
      public string pathname;
      public string fileContents;
      public string hpa;
      public string parentPath;
      public string dailyPath;

      /// <summary>
      /// Raw text tokens from the data line, filled by parseData and converted by the getters on
      /// each read; they are null until the first successful parse.
      /// </summary>
      public string c_tempscale;
      public string c_windscale;
      public string c_humidity;
      public string c_dewPoint;
      public string c_sky;
      public string c_amb;
      public string c_sen;
      public string c_wind;
      public string c_heater;
      public string c_cloud;
      public string c_elapsedTime;
      public string c_elapsedDays;
      public string c_cloudClear;
      public string c_windWindy;
      public string c_rainVeryrainy;
      public string c_dimDark;
      public string c_roofClose;
      public string c_alert;
      public DateTime dt;
      
      /// <summary>
        /// Initializes a new instance of the <see cref="ObservingConditions"/> class.
        /// Must be public for COM registration.
      /// </summary>
      public ObservingConditions()
      {

          // The logger must exist before ReadProfile, which sets tl.Enabled from the stored trace
          // setting.
          tl = new TraceLogger("", "SkyAlert");
          ReadProfile(); // Read device configuration from the ASCOM Profile store
          tl.LogMessage("ObservingConditions", "Starting initialisation");
        
         connectedState = false; // Initialise connected to false
         utilities = new ASCOM.Utilities.Util(); //Initialise util object
         astroUtilities = new ASCOM.Astrometry.AstroUtils.AstroUtils(); // Initialise astro utilities object

         tl.LogMessage("ObservingConditions", "Completed initialisation");
      }

      public void SetupDialog()
      {
         // The dialog still opens when connected; the message only warns.
         if (IsConnected)
            System.Windows.Forms.MessageBox.Show("Already connected, just press OK");

         using (SetupDialogForm F = new SetupDialogForm())
         {
             System.Windows.Forms.DialogResult result = F.ShowDialog();
             if (result == System.Windows.Forms.DialogResult.OK)
             {
                 // Settings are saved only on OK; cancelling leaves the Profile unchanged.
                 WriteProfile(); // Persist device configuration values to the ASCOM Profile store
             }
         }
      }

      public ArrayList SupportedActions
      {
        get
        {
          tl.LogMessage("SupportedActions Get", "Returning empty arraylist");
          // A new empty list on each call, so no custom actions are advertised and Action always
          // throws.
          return new ArrayList();
        }
      }

      public string Action(string actionName, string actionParameters)
      {
        LogMessage("", "Action {0}, parameters {1} not implemented", actionName, actionParameters);
        throw new ASCOM.ActionNotImplementedException("Action " + actionName + " is not implemented by this driver");
      }

      public void CommandBlind(string command, bool raw)
      {
        CheckConnected("CommandBlind");
        // CommandString throws for every call that passes the connection check, so its exception
        // reaches the caller before the one on the next line.
        this.CommandString(command, raw);
        throw new ASCOM.MethodNotImplementedException("CommandBlind");
      }

      public bool CommandBool(string command, bool raw)
      {
        CheckConnected("CommandBool");
        CommandString(command, raw);
        throw new ASCOM.MethodNotImplementedException("CommandBool");
      }

      public string CommandString(string command, bool raw)
      {
        CheckConnected("CommandString");
        throw new ASCOM.MethodNotImplementedException("CommandString");
      }

      public void Dispose()
      {
        // Clean up the poll timer, the tracelogger and util objects
        if (tmrPoll != null) tmrPoll.Dispose();
        // Tracing is turned off before disposal, and nulling the static tl affects every instance
        // that shares it.
        tl.Enabled = false;
        tl.Dispose();
        tl = null;
        utilities.Dispose();
        utilities = null;
        astroUtilities.Dispose();
        astroUtilities = null;
      }

      public bool Connected
      {
        get
        {
          LogMessage("Connected", "Get {0}", IsConnected);
          return IsConnected;
        }
        set
        {
          tl.LogMessage("Connected", "Set {0}", value);
          // Setting the current state again returns early, so connecting twice does not create a
          // second timer.
          if (value == IsConnected)
            return;

          if (value)
          {
              // connectedState is set before start, so IsConnected is already true while the first
              // parse runs.
              connectedState = true;
              LogMessage("Connected Set", "Connecting to file {0}", bwf);
              
              this.start();
          }
          else
          {
            connectedState = false;
            // The timer is stopped but the string fields keep their last values, so getters still
            // return them after disconnecting.
            tmrPoll.Stop();
              LogMessage("Connected Set", "Disconnecting from file {0}", bwf);
          }
        }
      }

      public string Description
      {
        get
        {
          tl.LogMessage("Description Get", driverDescription);
          return driverDescription;
        }
      }

      public string DriverInfo
      {
        get
        {
          Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
          string driverInfo = "Information about the driver itself. Version: " + String.Format(CultureInfo.InvariantCulture, "{0}.{1}", version.Major, version.Minor);
          tl.LogMessage("DriverInfo Get", driverInfo);
          return driverInfo;
        }
      }

      public string DriverVersion
      {
        get
        {
            Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            string driverVersion = String.Format(CultureInfo.InvariantCulture, "{0}.{1}", version.Major, version.Minor);
            tl.LogMessage("DriverVersion Get", driverVersion);
            return driverVersion;
        }
      }

      public short InterfaceVersion
      {
        get
        {
          LogMessage("InterfaceVersion Get", "1");
          return Convert.ToInt16("1");
        }
      }

      public string Name
      {
        get
        {
            string name = "SkyAlert Observing Conditions";
          tl.LogMessage("Name Get", name);
          return name;
        }
      }

      /// <summary>
      /// Reads once, then polls every 15000 ms (15 s) until Connected is set to false.
      /// </summary>
      public void start()
      {
          // The first parse runs synchronously, so values exist as soon as Connected returns true.
          this.parseData();
          tmrPoll = new System.Timers.Timer();
          // System.Timers.Timer raises Elapsed on a thread-pool thread, so parseData runs
          // alongside client calls to the getters.
          tmrPoll.Elapsed += new ElapsedEventHandler(timerPoll_Elapsed);
          tmrPoll.Interval = 15000;
          tmrPoll.Enabled = true;
      }
      /// <summary>
      /// Each tick re-reads both files.
      /// </summary>
      public void timerPoll_Elapsed(object sender, EventArgs e)
      {
          parseData();
      }
      public void parseData()
          {
              // Any failure here, such as a missing file or a short line, is swallowed by the
              // empty catch: fields assigned before the failing index take new values and the rest
              // keep their earlier ones.
              try 
              {
                  // Counted before the read, so even a failed read moves the gust reset counter
                  // that WindSpeed checks.
                  gustCount++;

                  // Only the first line of the file is read.
                  FileStream fw = new FileStream(wFile, FileMode.Open, FileAccess.Read);
                      StreamReader srw = new StreamReader(fw);
                      wxcontent = srw.ReadLine();
                      srw.Close();

                      // Empty entries are removed, so a run of spaces separates fields the same
                      // way as one space.
                      string[] pieces = wxcontent.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                      DateTime timestamp;
                      // Tokens 0 and 1 form the date and time; the parsed timestamp is not stored.
                      DateTime.TryParse(pieces[0] + " " + pieces[1], out timestamp);
                      // Fixed positions: 2 temperature scale, 3 wind scale, 4 sky, 5 ambient, 6
                      // sensor, 7 wind, 8 humidity, 9 dew point, 10 heater, then 13 to 20 for
                      // elapsed time, elapsed days and the condition codes; tokens 11 and 12 are
                      // not read.
                      c_tempscale = pieces[2];
                      c_windscale = pieces[3];
                      c_sky = pieces[4];
                      c_amb = pieces[5];
                      c_sen = pieces[6];
                      c_wind = pieces[7];
                      c_humidity = pieces[8];
                      c_dewPoint = pieces[9];
                      c_heater = pieces[10];
                      c_elapsedTime = pieces[13];
                      c_elapsedDays = pieces[14];
                      c_cloudClear = pieces[15];
                      c_windWindy = pieces[16];
                      c_rainVeryrainy = pieces[17];
                      c_dimDark = pieces[18];
                      c_roofClose = pieces[19];
                      c_alert = pieces[20];
              }
              catch { }
              try
              {
                 
                  // parentPath is everything up to and including the last backslash; with no
                  // backslash, LastIndexOf gives -1 and parentPath is empty.
                  int i = wFile.LastIndexOf("\\");
                  parentPath = wFile.Substring(0, i + 1);
                  dailyPath = parentPath + @"\daily.txt";
                  StreamReader sr = new StreamReader(dailyPath);
                  fileContents = sr.ReadToEnd();
                  sr.Close();
                  sr.Dispose();
                  // The pressure value is all text after the last colon in the whole daily file.
                  hpa = fileContents.Substring(fileContents.LastIndexOf(":") + 1);
                  // Checked before the unit text is removed, because this flag decides the
                  // conversion in Pressure.
                  if (hpa.Contains("Hg"))
                  {
                      inches = true;
                  }
                  else inches = false;
                  if (hpa.Contains("in Hg"))
                  {
                      hpa = hpa.Replace("in Hg", "");
                  }
                  if (hpa.Contains("hPa"))
                  {
                      hpa = hpa.Replace("hPa", "");
                  }
                  
                      // Remaining letters of either case are removed; for example " 29.92 in Hg"
                      // ends as "29.92" with inches true, and " 1013.2 hPa" ends as "1013.2".
                      hpa = Regex.Replace(hpa, "[a-z]+", "");
                      hpa = Regex.Replace(hpa, "[A-Z]+", "");
                  if (hpa.Contains("_"))
                  {
                      hpa = hpa.Replace("_", "");

                  }
                  hpa = hpa.Trim();
              }
              catch { }
          }
      
      /// <summary>
      /// Only immediate values are offered: the getter reports 0 and the setter rejects any other
      /// value.
      /// </summary>
      public double AveragePeriod
      {
        get
        {
          LogMessage("AveragePeriod", "get - 0");
          return 0;
        }
        set
        {
          LogMessage("AveragePeriod", "set - {0}", value);
          if (value != 0) throw new ASCOM.InvalidValueException("AveragePeriod", value.ToString(), "0 only");
        }
      }

      public double CloudCover
      {
          get
          {
              // Uses the current culture; a null token converts to 0. Code 3 maps to 100 %, 2 to
              // 50 %, and any other code, including 1, to 0 %.
              double cc = Convert.ToDouble(c_cloudClear);
              if (cc == 3.0)
              {
                  cc = 100.0;
              }
              else if (cc == 2.0)
              {
                  cc = 50.0;
              }
              else cc = 0;
              LogMessage("CloudCover", "get {0}", cc);
              return cc;
          }
          
      }

    public double DewPoint
      {
        get
          {
              // A null token converts to 0, so this reads 0 before the first parse.
              double dp = Convert.ToDouble(c_dewPoint, CultureInfo.InvariantCulture);
              
              // Only the exact token "F" triggers conversion; any other scale token is taken as
              // Celsius.
              if (c_tempscale == "F")
              {
                  // Fahrenheit to Celsius, rounded to 3 places. For example, (50 − 32) × 5 / 9 = 10.
                  dp = (dp - 32.0) * 5.0 / 9.0;
                  
              }
              dp = Math.Round(dp,3);
                  LogMessage("DewPoint", "get {0}", dp);
                  
                                 
              return dp;
          }
      }

      public double Humidity
      {
        get
          {
              // Returned as read, with no unit conversion.
              double hu = Convert.ToDouble(c_humidity, CultureInfo.InvariantCulture);
              LogMessage("Humidity", "get {0}", hu);
              return hu;
          }
      }

      public double Pressure
      {
        get
          {
              
              // Any conversion failure, such as an empty hpa, falls back to prevHp, which starts
              // at 0.
              try
              {
                  hp = Convert.ToDouble(hpa, CultureInfo.InvariantCulture);
                  if (inches == true)
                  {
                      // Inches of mercury to pascals, then to hectopascals rounded to 2 places:
                      // 29.92 × 3386.39 = 101320.79 Pa, / 100 = 1013.21 hPa.
                      hp *= 3386.39;
                      hp = Math.Round(hp / 100.0, 2);
                  }

                  // Only a successful conversion updates the fallback.
                  prevHp = hp;
                  LogMessage("Pressure", "get {0}", hp);

              }
              catch
              {
                  hp = prevHp;
              }
              return hp;
              
          }
      }

      public double RainRate
      {
          get
          {
              // Uses the current culture; for example code 3 gives 2.
              double rainRate = Convert.ToDouble(c_rainVeryrainy);
              rainRate = rainRate - 1; // make values 0, 1, 2 for no rain, sprinkling, actual rain.
              LogMessage("RainRate", "get{0}", rainRate);
              return rainRate;
          }
      }

      public void Refresh()
      {
          // No on-demand read; values change only when the timer fires.
          throw new ASCOM.MethodNotImplementedException();
      }

      public string SensorDescription(string PropertyName)
      {
        // Matching ignores case and surrounding spaces; a null name throws from Trim before any
        // case is checked.
        switch (PropertyName.Trim().ToLowerInvariant())
        {
          // This case returns without logging.
          case "averageperiod": return "Average period in hours, immediate values are only available";
          case "cloudcover": LogMessage("SensorDescription", "{0}", "CloudCover"); return "CloudCover";
          case "dewpoint": LogMessage("SensorDescription", "{0}", "DewPoint"); return "DewPoint";
          case "humidity": LogMessage("SensorDescription", "{0}", "Humidity"); return "Humidity";
          case "pressure": LogMessage("SensorDescription", "{0}", "Pressure"); return "Pressure";
          case "rainrate": LogMessage("SensorDescription", "{0}", "RainRate"); return "RainRate";
          case "skybrightness": LogMessage("SensorDescription", "{0}", "SkyBrightness"); return "SkyBrightness";
          case "skytemperature": LogMessage("SensorDescription", "{0}", "Skytemperature"); return "SkyTemperature";
          case "temperature": LogMessage("SensorDescription", "{0}", "Temperature"); return "Temperature";
          case "windgust": LogMessage("SensorDescription", "{0}", "Windgust"); return "WindGust";
          case "windspeed": LogMessage("SensorDescription", "{0}", "Windspeed"); return "WindSpeed";
          case "winddirection": LogMessage("SensorDescription", "{0}", "WindDirection"); return "WindDirection";
          // These two are recognised but unsupported, so they throw MethodNotImplementedException
          // instead of InvalidValueException.
          case "starfwhm":
          case "skyquality":
            LogMessage("SensorDescription", "{0} - not implemented", PropertyName);
            throw new ASCOM.MethodNotImplementedException("SensorDescription(" + PropertyName + ")");
          default:
            LogMessage("SensorDescription", "{0} - unrecognised", PropertyName);
            throw new ASCOM.InvalidValueException("SensorDescription(" + PropertyName + ")");
        }
      }

      public double SkyBrightness
      {
          get
          {
              // Codes map 1 to 0.020, 2 to 150 and 3 to 10081; no mapped value equals a later
              // code, so none is remapped, and any other code is returned unchanged.
              double sb = Convert.ToDouble(c_dimDark);

              if (sb == 1)
              {
                  sb = 0.020;
              }
              if (sb == 2)
              {
                  sb = 150;
              }
              if (sb == 3)
              {
                  sb = 10081;
              }
              LogMessage("SkyBrightness", "get {0}", sb);
              return sb;
          }
      }

      public double SkyQuality
      {
        get
        {
            LogMessage("SkyQuality", "get - not implemented");
            // The false argument marks the getter, not a setter, as unimplemented.
            throw new ASCOM.PropertyNotImplementedException("SkyQuality", false);
        }
      }

      public double StarFWHM
      {
        get
        {
            LogMessage("StarFWHM", "get - not implemented");
            throw new ASCOM.PropertyNotImplementedException("StarFWHM", false);
        }
      }

      public double SkyTemperature
      {
          get
          {
              // The same "F" check as DewPoint; other scale tokens are taken as Celsius.
              double st = Convert.ToDouble(c_sky, CultureInfo.InvariantCulture);
              
              if ( c_tempscale == "F")
              {
                  // Same Fahrenheit conversion as DewPoint. For example, 14 °F gives (14 − 32) ×
                  // 5 / 9 = −10.
                  st = (st - 32.0)*5.0/9.0;
                  
              }
              st = Math.Round(st, 3);
              LogMessage("SkyTemperature", "get {0}", st);
              return st;
          }
      }
      public double Temperature
      {
          get
          {
              // For example 68 °F gives (68 − 32) × 5 / 9 = 20.
              double temp = Convert.ToDouble(c_amb, CultureInfo.InvariantCulture);
              if (c_tempscale == "F")
              {
                  temp = (temp - 32.0) * 5.0 / 9.0;
              }
              temp = Math.Round(temp, 3);
              LogMessage("Temperature", "get {0}", temp);
              return temp;
          }
      }

      public double TimeSinceLastUpdate(string PropertyName)
      {

        // Null or empty names skip the switch and get the overall elapsed time.
        if (!String.IsNullOrEmpty(PropertyName))
        {
          switch (PropertyName.Trim().ToLowerInvariant())
          {
            // Every supported sensor shares the one elapsed-time token, so all return the same
            // value, converted with the current culture.
            case "cloudcover": LogMessage("TimeSinceLastUpdate", "{0}", "cloudcover"); return Convert.ToDouble(c_elapsedTime);
            case "dewpoint": LogMessage("TimeSinceLastUpdate", "{0}", "dewpoint"); return Convert.ToDouble(c_elapsedTime);
            case "humidity": LogMessage("TimeSinceLastUpdate", "{0}", "humidity"); return Convert.ToDouble(c_elapsedTime);
            case "pressure": LogMessage("TimeSinceLastUpdate", "{0}", "pressure"); return Convert.ToDouble(c_elapsedTime);
            case "rainrate": LogMessage("TimeSinceLastUpdate", "{0}", "rainrate"); return Convert.ToDouble(c_elapsedTime);
            case "skybrightness": LogMessage("TimeSinceLastUpdate", "{0}", "skybrightness"); return Convert.ToDouble(c_elapsedTime);
            case "skytemperature": LogMessage("TimeSinceLastUpdate", "{0}", "skytemperature"); return Convert.ToDouble(c_elapsedTime);
            case "temperature": LogMessage("TimeSinceLastUpdate", "{0}", "temperature"); return Convert.ToDouble(c_elapsedTime);
            case "windgust": LogMessage("TimeSinceLastUpdate", "{0}", "windgust"); return Convert.ToDouble(c_elapsedTime);
            case "windspeed": LogMessage("TimeSinceLastUpdate", "{0}", "windspeed"); return Convert.ToDouble(c_elapsedTime);
            case "winddirection": LogMessage("TimeSinceLastUpdate", "{0}", "wind direction"); return Convert.ToDouble(c_elapsedTime);
            case "averageperiod": LogMessage("TimeSinceLastUpdate", "{0}", "averageperiod"); return Convert.ToDouble(c_elapsedTime);
            // Names not listed here fall through to the final return instead of throwing.
            case "starfwhm": LogMessage("TimeSinceLastUpdate", "{0} - not implemented", PropertyName);
              throw new ASCOM.MethodNotImplementedException("SensorDescription(" + PropertyName + ")");
            case "skyquality": LogMessage("TimeSinceLastUpdate", "{0} - not implemented", PropertyName);
              throw new ASCOM.MethodNotImplementedException("SensorDescription(" + PropertyName + ")");
          }
          
        }
        return Convert.ToDouble(c_elapsedTime); // This is the overall time so do not throw property not found.
      }

      public double WindDirection
      {
        get
        {
            LogMessage("WindDirection", "get - not implemented");
            // Returns 0 instead of throwing, so clients always get a value.
            return 0;
        }
      }

      public double WindGust
      {
          get
          {
              // gustCount is 0 only between WindSpeed's reset and the next poll; in that window
              // the latest speed reading, prevGust, is reported.
              double wGspeed = currentGust;
              LogMessage("WindGust", "get{0}", wGspeed);
              if (gustCount == 0)
              {
                  wGspeed = prevGust;
              }
              return wGspeed;
          }
      }
      public double WindSpeed
      {
          get
          {
              double speed = Convert.ToDouble(c_wind, CultureInfo.InvariantCulture);
              
              // The divisor 2.237 converts miles per hour and 3.6 converts km/h; for example 22.37
              // mph and 36 km/h both give 10.00.
              if (c_windscale == "M") 
                  {
                      speed /= 2.237;
                  }
              else   // converts to m/s
                  {
                      speed /= 3.6;
                  }
              speed = Math.Round(speed, 2);
              LogMessage("WindSpeed", "get {0}", speed);
              
              // Each read feeds the gust tracker: a reading above the running maximum raises both
              // gust and currentGust.
              prevGust = speed;
              if (prevGust > gust)
              {
                  gust = prevGust;
                  currentGust = gust;
              }
              // After 8 or more polls since the last reset (about 2 minutes at 15 s each), this
              // read restarts tracking, with currentGust set to this reading and the maximum
              // cleared; the reset happens only when a client reads WindSpeed.
              if (this.gustCount >= 8)
              {
                  gustCount = 0;
                  currentGust = speed;
                  gust = 0;
              }

              return speed;
          }
      }

      /// <summary>
      /// Keeps a two-minute window of speed samples in winds and stores their maximum in
      /// gustStrength.
      /// </summary>
      void UpdateGusts(double speed)
      {
          Dictionary<DateTime, double> _winds
      = new Dictionary<DateTime, double>();

          // Samples at or before the limit are dropped; with 5.1 one minute ago, 3.0 three minutes
          // ago and a new 4.2, the kept samples are 5.1 and 4.2 and gustStrength becomes 5.1.
          DateTime limit = DateTime.Now - TimeSpan.FromMinutes(2);
          // Keyed by DateTime.Now, so two calls within the same clock tick make Add throw
          // ArgumentException on the duplicate key.
          winds.Add(DateTime.Now, speed);

          double maxSpeed = 0;
          foreach (KeyValuePair<DateTime, double> item in winds)
          {

              if (item.Key > limit)
              {
                  _winds.Add(item.Key, item.Value);
                  if (item.Value > maxSpeed)
                  {
                      maxSpeed = item.Value;
                  }
              }
          }
          this.gustStrength = maxSpeed;
          // The filtered copy replaces the dictionary, so old samples do not build up.
          this.winds = _winds;
      }
      
      

      /// <summary>
      /// Registers or removes the driver's entry in the ASCOM Profile under the ObservingConditions
      /// device type, keyed by driverID.
      /// </summary>
      private static void RegUnregASCOM(bool bRegister)
        {
            using (Profile P = new Profile())
            {
                P.DeviceType = "ObservingConditions";
                if (bRegister)
                {
                    P.Register(driverID, driverDescription);
                }
                else
                {
                    P.Unregister(driverID);
                }
            }
        }

        /// <summary>
        /// COM registration calls this; the type argument is ignored.
        /// </summary>
        [ComRegisterFunction]
        public static void RegisterASCOM(Type t)
        {
            RegUnregASCOM(true);
        }

        [ComUnregisterFunction]
        public static void UnregisterASCOM(Type t)
        {
            RegUnregASCOM(false);
        }

      #region Private properties and methods
        private bool IsConnected
        {
          get
          {
            return this.connectedState;
          }
        }

        /// <summary>
        /// Use this function to throw an exception if we aren't connected to the hardware
        /// </summary>
        /// <param name="message"></param>
        private void CheckConnected(string message)
        {
          // Only the Command methods call this; the sensor getters read the stored strings whether
          // connected or not.
          if (!IsConnected)
          {
            throw new ASCOM.NotConnectedException(message);
          }
        }


        /// <summary>
        /// Read the device configuration from the ASCOM Profile store
        /// </summary>
        internal void ReadProfile()
        {
            using (Profile driverProfile = new Profile())
            {
                driverProfile.DeviceType = "ObservingConditions";
                // The flag is stored as text; the default "false" leaves tracing off.
                tl.Enabled = Convert.ToBoolean(driverProfile.GetValue(driverID, traceStateProfileName, string.Empty, traceStateDefault));
                bwf = driverProfile.GetValue(driverID, bwfProfileName, string.Empty, bwfDefault);
                // Reads the same Profile value as bwf, using wFile's current value only as the
                // default when nothing is stored.
                wFile = driverProfile.GetValue(driverID, bwfProfileName, string.Empty, wFile);
            }
        }

        /// <summary>
        /// Write the device configuration to the  ASCOM  Profile store
        /// </summary>
        internal void WriteProfile()
        {
            using (Profile driverProfile = new Profile())
            {
                driverProfile.DeviceType = "ObservingConditions";
                driverProfile.WriteValue(driverID, traceStateProfileName, tl.Enabled.ToString());
                // Both writes use the same key, so the value stored afterwards is wFile.
                driverProfile.WriteValue(driverID, bwfProfileName, bwf);
                driverProfile.WriteValue(driverID, bwfProfileName, wFile);
                
            }
        }

        /// <summary>
        /// Log helper function that takes formatted strings and arguments
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name="message"></param>
        /// <param name="args"></param>
        internal static void LogMessage(string identifier, string message, params object[] args)
        {
            // Formats with {0}-style placeholders and logs through the static tl, which must still
            // exist.
            var msg = string.Format(message, args);
            tl.LogMessage(identifier, msg);
        }
        #endregion

   }
}

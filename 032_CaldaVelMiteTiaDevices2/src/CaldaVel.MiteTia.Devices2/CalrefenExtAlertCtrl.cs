/*
 * Watches a shared application-data folder for a file named AlertControl.txt that another program
 * drops there, turns each "AlertType" line in it into an ExtAlertCommand, and hands each command
 * to the callback given to the constructor. The constructor stores the callback and watcher in
 * static fields and clears any leftover file. The static Created handler then retries opening the
 * file, parses it, and always queues its deletion on a background task. Deleting the file after
 * each read lets the next write be seen, since only creation events are handled.
 */
using Calrefen.FullPage;
using System;
using System.IO;
using System.Threading;
using CaldaVel.Common;
using System.Threading.Tasks;


namespace CaldaVel.MiteTia.Devices2
{
    /// <summary>
    /// Picked by the AlertType key. Led is the zero value, so a command whose type was never set
    /// reads as Led.
    /// </summary>
    public enum ExtAlertType 
    {
        Led,
        Buzzer,
        ExtLed,
        IntAuthIndicators,
    };
    /// <summary>
    /// Set by the Constant or Disable key. On is the zero value, so a command with neither key
    /// carries On.
    /// </summary>
    public enum AlertConstant 
    {
        On,
        Off,
        Blink
    };

    /// <summary>
    /// Receives the LED and buzzer commands an external program writes to the alert control file.
    /// </summary>
    public delegate void CalrefenExtCtrlDelegate(ExtAlertCommand extAlertCommand);

    /// <summary>
    /// Filled field by field by ParseControlFile. A key missing from a line leaves its field at
    /// whatever value it already held, which is zero for a fresh command.
    /// </summary>
    public struct ExtAlertCommand
    {
        public ExtAlertType alertType;
        public AlertConstant constant;
        public LedColor color;
        public UInt32 onPeriod;
        public UInt32 offPeriod;
        public UInt32 repeat;
        public UInt32 volume;
    }
    public class CalrefenExtAlertCtrl
    {
        
        /// <summary>
        /// The callback goes into a static field, so each new instance replaces the callback used
        /// by the shared static handler. If the folder does not exist, the FileSystemWatcher
        /// constructor throws, and the outer catch only logs it, so no file is watched.
        /// </summary>
        public CalrefenExtAlertCtrl(ref CalrefenExtCtrlDelegate calrefenAlertDelegate) 
        {
            try 
            {
                ControlFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Valridex";
                // The watcher has no filter, so it reports every file created in the folder.
                // ControlFile_created does the filtering by name.
                _ledControlwatcher = new FileSystemWatcher(ControlFilesPath);
                _ledControlwatcher.Created += ControlFile_created;
                _ledControlwatcher.EnableRaisingEvents = true;
                _extCtrlDelegeate = calrefenAlertDelegate;
                Log.Debug("CalrefenReader, External alert control file watcher attached to file {0}", ControlFilesPath + "\\" + ControlFileName);
                
                // As this is internal module create: alway delete the control file (if exist) when object is instantiated.
                try
                {
                    // A file left over from an earlier run would turn the next write into an
                    // overwrite, which raises no Created event, so it is removed here. A deletion
                    // raises no Created event, so this does not trigger a parse.
                    File.Delete(ControlFilesPath + "\\" + ControlFileName);
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, @"Failed to set watcher to the external alert control file");
            }
        }

        /// <summary>
        /// Runs for every file created in the folder and makes up to five attempts, one second
        /// apart: iTry starts at 5, and the post-decrement test passes for 5, 4, 3, 2 and 1. A
        /// retry happens only when ParseControlFile throws, which is when opening the file fails.
        /// Errors after opening are caught inside ParseControlFile and returned as false, and this
        /// loop does not check that value.
        /// </summary>
        private static void ControlFile_created(object sender, FileSystemEventArgs e)
        {
            bool parse_success = false;
            int iTry = 5;
            while (!parse_success && iTry-- > 0)
            {
                try
                {
                    // Marking success and returning for another file name skips both the error log
                    // and the deletion, so files with other names are left in place.
                    if (Path.GetFileName(e.FullPath) != ControlFileName)
                    {
                        parse_success = true;
                        return;
                    }
                    ParseControlFile(e.FullPath);
                    Log.Debug("CalrefenReader, External alert control file {0} is parsed", e.FullPath);
                    parse_success = true;
                }
                catch (Exception ex)
                {
                    Log.Debug(ex, @"CalrefenReader, Failed to parse the External alert control file {0} - retrying", e.FullPath);
                    Thread.Sleep(1000);
                }
            }
            if (!parse_success)
            {
                Log.Error(@"CalrefenReader, Failed to parse the External alert control file {0}", e.FullPath);
            }
            // Deletion runs whether or not parsing succeeded, so a bad file is not read again, and
            // the next write of the same name raises a new Created event.
            DeleteContorlFile(e.FullPath);
        }

        /// <summary>
        /// Returns at once. The deletion runs on a task-pool task with up to five attempts,
        /// sleeping two seconds after each failure, so a file that stays locked is given up on
        /// after about ten seconds and an error is logged.
        /// </summary>
        public static void DeleteContorlFile(string fullPath) 
        {
            
            Task.Factory.StartNew(() => 
            {
                bool delete_success = false;
                int iTry = 5;
                while (!delete_success && iTry-- > 0)
                {
                    try
                    {
                        File.Delete(fullPath);
                        delete_success = true;
                    }
                    catch (Exception ex)
                    {
                        Log.Debug(ex, @"CalrefenReader, Failed to delete the External alert control file {0} - retrying", fullPath);
                        Thread.Sleep(2000);
                    }
                }
                if (!delete_success)
                {
                    Log.Error(@"CalrefenReader, Failed to delete the ExtAlertControl file {0}", fullPath);
                }
            });
        }
        
        /// <summary>
        /// Parses the file line by line and invokes the stored callback once per AlertType line,
        /// synchronously on the caller's thread. Returns true after reading to the end. Returns
        /// false when anything inside the loop throws, including an exception from the callback,
        /// and any lines after the failing one are skipped.
        /// </summary>
        private static bool ParseControlFile(string file)
        {
            // The reader is opened outside the try below, so a failure to open propagates to
            // ControlFile_created, and that is what drives its retries.
            StreamReader myReader = new StreamReader(file);
            if (myReader == null) 
            {
                return false;
            }
            // One command is reused for every line of the file, so values set by an earlier
            // AlertType line carry into later ones unless overwritten. For example, a Color on
            // line one still applies to a second line that names none.
            ExtAlertCommand btnCmd = new ExtAlertCommand();
            string alertCmd;
            int delimiterIndex = 0;
            try
            {
                while ((alertCmd = myReader.ReadLine()) != null)
                {
                    Log.Debug("CalrefenReader: External alert control application control line: {0})", alertCmd);
                    //application=<appname>
                    if (alertCmd.StartsWith(prefApplication)) 
                    {
                        string applicationName = alertCmd.Substring(prefApplication.Length);
                    }
                    //AlertType = Buzzer / Led/ExtLed[,Constant=On][,Color=White]
                    else if (alertCmd.StartsWith(prefAlertType))
                    {
                        // Skips the key and the one character after it, whatever that character
                        // is, so "AlertType=Led" and "AlertType:Led" both yield "Led". A line that
                        // is exactly "AlertType" makes Substring throw, and the catch below turns
                        // that into a false return.
                        alertCmd = alertCmd.Substring(prefAlertType.Length + 1);
                        string cmdValue;
                        // Example: "Led,Constant=Blink,Color=Red,OnPeriod=500" gives
                        // delimiterIndex 3 and value "Led", and the Substring below then leaves
                        // "Constant=Blink,Color=Red,OnPeriod=500". A delimiter at index 0 (an
                        // empty value) fails the > 0 test, so the whole remainder becomes the
                        // value.
                        if ((delimiterIndex = alertCmd.IndexOf(delimiter)) > 0)
                        {
                            cmdValue = alertCmd.Substring(0, delimiterIndex);
                        }
                        else
                        {
                            cmdValue = alertCmd;
                            // With no comma, the value is the rest of the text. Length - 1 makes
                            // the later Substring(delimiterIndex + 1) equal Substring(Length),
                            // which leaves an empty string and ends the parameter loop.
                            delimiterIndex = cmdValue.Length - 1;
                        }

                        switch (cmdValue)
                        {
                            case "Led":
                                btnCmd.alertType = ExtAlertType.Led;
                                break;
                            case "ExtLed":
                                btnCmd.alertType = ExtAlertType.ExtLed;
                                break;
                            case "Buzzer":
                                btnCmd.alertType = ExtAlertType.Buzzer;
                                break;
                            case "IntAuthIndicators":
                                btnCmd.alertType = ExtAlertType.IntAuthIndicators;
                                break;
                            // An unknown type is only logged. alertType keeps its previous value,
                            // and the callback still runs.
                            default:
                                Log.Warning("CalrefenReader: External alert control application: Non valid allert type {0}", cmdValue);
                                break;
                        }
                        alertCmd = alertCmd.Substring(delimiterIndex + 1);

                        // Each pass consumes one key=value pair from the front. Continuing the
                        // example: "Constant=Blink,..." sets Blink and trims the text to
                        // "Color=Red,OnPeriod=500". Color then sets Red. "OnPeriod=500" has no
                        // comma, so onPeriod becomes 500 and the text becomes empty.
                        while (alertCmd.Length > 0) 
                        {
                            if (alertCmd.StartsWith(prefAlertParamConstant))
                            {
                                alertCmd = alertCmd.Substring(prefAlertParamConstant.Length + 1);

                                if ((delimiterIndex = alertCmd.IndexOf(delimiter)) > 0)
                                {
                                    cmdValue = alertCmd.Substring(0, delimiterIndex);
                                }
                                else
                                {
                                    cmdValue = alertCmd;
                                    delimiterIndex = cmdValue.Length - 1;
                                }
                                
                                switch (cmdValue)
                                {
                                    case "On":
                                        btnCmd.constant = AlertConstant.On;
                                        break;
                                    case "Off":
                                        btnCmd.constant = AlertConstant.Off;
                                        break;
                                    case "Blink":
                                        btnCmd.constant = AlertConstant.Blink;
                                        break;
                                    default:
                                        Log.Warning("CalrefenReader: External alert control application: Non valid command value {0}", cmdValue);
                                        break;
                                }
                            }
                            else if (alertCmd.StartsWith(prefAlertParamColor))
                            {
                                alertCmd = alertCmd.Substring(prefAlertParamColor.Length + 1);
                                
                                if ((delimiterIndex = alertCmd.IndexOf(delimiter)) > 0)
                                {
                                    cmdValue = alertCmd.Substring(0, delimiterIndex);
                                }
                                else
                                {
                                    cmdValue = alertCmd;
                                    delimiterIndex = cmdValue.Length - 1;
                                }
                                
                                switch (cmdValue)
                                {
                                    case "Black":
                                        btnCmd.color = LedColor.Black;
                                        break;
                                    case "Blue":
                                        btnCmd.color = LedColor.Blue;
                                        break;
                                    case "Green":
                                        btnCmd.color = LedColor.Green;
                                        break;
                                    case "Purple":
                                        btnCmd.color = LedColor.Purple;
                                        break;
                                    case "Red":
                                        btnCmd.color = LedColor.Red;
                                        break;
                                    // The input must use the spelling "Turquise" to select
                                    // LedColor.Turquoise.
                                    case "Turquise":
                                        btnCmd.color = LedColor.Turquoise;
                                        break;
                                    case "White":
                                        btnCmd.color = LedColor.White;
                                        break;
                                    case "Yellow":
                                        btnCmd.color = LedColor.Yellow;
                                        break;
                                    // "NA" is treated the same as "Black".
                                    case "NA":
                                        btnCmd.color = LedColor.Black;
                                        break;
                                    default:
                                        Log.Warning("CalrefenReader: External alert control application: Non valid color value {0}", cmdValue);
                                        break;
                                }
                            }
                            else if (alertCmd.StartsWith(prefAlertParamOnPeriod))
                            {
                                alertCmd = alertCmd.Substring(prefAlertParamOnPeriod.Length + 1);
                                if ((delimiterIndex = alertCmd.IndexOf(delimiter)) > 0)
                                {
                                    cmdValue = alertCmd.Substring(0, delimiterIndex);
                                }
                                else
                                {
                                    cmdValue = alertCmd;
                                    delimiterIndex = cmdValue.Length - 1;
                                }
                                // A negative number, non-numeric text or a value above 4294967295
                                // fails TryParse, so the field stores 0 and a warning is logged.
                                // The same holds for the other numeric keys below.
                                if (!UInt32.TryParse(cmdValue, out btnCmd.onPeriod))
                                {
                                    btnCmd.onPeriod = 0;
                                    Log.Warning("CalrefenReader: External alert control application: Non valid OnPeriod value {0}", cmdValue);
                                }
                            }
                            else if (alertCmd.StartsWith(prefAlertParamOffPeriod))
                            {
                                alertCmd = alertCmd.Substring(prefAlertParamOffPeriod.Length + 1);
                                if ((delimiterIndex = alertCmd.IndexOf(delimiter)) > 0)
                                {
                                    cmdValue = alertCmd.Substring(0, delimiterIndex);
                                }
                                else
                                {
                                    cmdValue = alertCmd;
                                    delimiterIndex = cmdValue.Length - 1;
                                }

                                if (!UInt32.TryParse(cmdValue, out btnCmd.offPeriod))
                                {
                                    btnCmd.offPeriod = 0;
                                    Log.Warning("CalrefenReader: External alert control application: Non valid offPeriodValue value {0}", cmdValue);
                                }
                            }
                            else if (alertCmd.StartsWith(prefAlertParamRepeat))
                            {
                                alertCmd = alertCmd.Substring(prefAlertParamRepeat.Length + 1);
                                
                                if ((delimiterIndex = alertCmd.IndexOf(delimiter)) > 0)
                                {
                                    cmdValue = alertCmd.Substring(0, delimiterIndex);
                                }
                                else
                                {
                                    cmdValue = alertCmd;
                                    delimiterIndex = cmdValue.Length - 1;
                                }

                                if (!UInt32.TryParse(cmdValue, out btnCmd.repeat))
                                {
                                    btnCmd.repeat = 0;
                                    Log.Warning("CalrefenReader: External alert control application: Non valid repeatValue value {0}", cmdValue);
                                }
                            }
                            else if (alertCmd.StartsWith(prefAlertParamVolume))
                            {
                                alertCmd = alertCmd.Substring(prefAlertParamVolume.Length + 1);
                                if ((delimiterIndex = alertCmd.IndexOf(delimiter)) > 0)
                                {
                                    cmdValue = alertCmd.Substring(0, delimiterIndex);
                                }
                                else
                                {
                                    cmdValue = alertCmd;
                                    delimiterIndex = cmdValue.Length - 1;
                                }

                                if (!UInt32.TryParse(cmdValue, out btnCmd.volume))
                                {
                                    btnCmd.volume = 0;
                                    Log.Warning("CalrefenReader: External alert control application: Non valid volumeValue value {0}", cmdValue);
                                }
                            }
                            else if (alertCmd.StartsWith(prefAlertParamDisable))
                            {
                                // Disable takes everything after its key as the value and then
                                // clears the text, so it must come last. "Disable=On" sets On,
                                // while "Disable=On,Color=Red" compares "On,Color=Red", sets Off
                                // and drops the Color. It writes the same field as the Constant
                                // key.
                                alertCmd = alertCmd.Substring(prefAlertParamDisable.Length + 1);
                                if (alertCmd == "On")
                                {
                                    btnCmd.constant = AlertConstant.On;
                                }
                                else 
                                { 
                                    btnCmd.constant = AlertConstant.Off;
                                }
                                delimiterIndex = 0;
                                alertCmd = "";
                            }
                            else
                            {
                                Log.Warning("CalrefenReader: External alert control application: error pasing the command line {0}", alertCmd);
                            }
                            
                            // Skips past the comma that ended the value just handled. After a
                            // Disable key the text is already empty.
                            if (alertCmd.Length > 0)
                            {
                                alertCmd = alertCmd.Substring(delimiterIndex + 1);
                            }
                        }
                        
                        // Receives a copy of the struct, since it is a value type. An exception
                        // thrown by the callback is caught below and stops parsing of this file.
                        _extCtrlDelegeate(btnCmd);
                    }
                }
            }
            catch (Exception e)
            {
                // Both the error path and the normal path dispose the reader. This path also ends
                // reading, so the remaining lines are not processed.
                Log.Error(e, "CalrefenReader: External alert control application: error pasing {0} file", file);
                myReader.Dispose(); 
                return false;
            }
            myReader.Dispose();
            return true;
        }

        /// <summary>
        /// Compared against Path.GetFileName with a case-sensitive string comparison, so only this
        /// exact name is parsed or deleted by the handler.
        /// </summary>
        private const string ControlFileName = @"AlertControl.txt";
        private const string prefApplication = @"Application=";
        /// <summary>
        /// These keys are matched with StartsWith at the front of the remaining text and are
        /// followed by one separator character that is skipped, so unlike prefApplication they
        /// carry no "=".
        /// </summary>
        private const string prefAlertType = @"AlertType";
        private const string prefAlertParamConstant = @"Constant";
        private const string prefAlertParamDisable = @"Disable";
        private const string prefAlertParamColor = @"Color";
        private const string prefAlertParamOnPeriod = @"OnPeriod";
        private const string prefAlertParamOffPeriod = @"OffPeriod";
        private const string prefAlertParamRepeat = @"Repeat";
        private const string prefAlertParamVolume = @"Volume";
        /// <summary>
        /// Separates key=value pairs on an AlertType line. Only a comma ends a value.
        /// </summary>
        static private char delimiter = ',';
        /// <summary>
        /// Set by the constructor. Shared by all instances, as are the two fields below.
        /// </summary>
        private static string ControlFilesPath;
        private static FileSystemWatcher _ledControlwatcher;
        private static CalrefenExtCtrlDelegate _extCtrlDelegeate;
    }
}

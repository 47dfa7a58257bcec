/*
 * Stores each car's settings as indented JSON, one file per CarSettings value, in a per-address
 * folder under the user's application data folder. A path is CarDataFolder plus a FileName with
 * every "#" replaced by the address, so address 3 with ACC gives ...\Cars\[3]\CarSystem_Car_3.acc.
 * ReadSettingsFile repairs missing, null or unparsable files by writing GetEmptySettings defaults
 * and reading again. ReadCarSettings and WriteCarSettings apply this to all nine settings.
 * SetupFolderStructure creates the shared folders that GetSavedCars and Icons enumerate. Also
 * imports and exports whole settings objects and manages icons.
 */
using IxveTor.Data.Car.Settings;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace IxveTor.Data.Car
{
    public static class StorageManager
    {
        /// <summary>
        /// Each folder is its parent plus one segment. CarDataFolder keeps the literal "[#]", and
        /// only "#" is replaced later, so the brackets stay in the folder name: address 12 gives
        /// "[12]".
        /// </summary>
        public static string AppDataFolder { get; }     = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        /// <summary>
        /// Basispfad
        /// </summary>
        public static string RootFolder { get; }        = AppDataFolder + Path.DirectorySeparatorChar + "Elvovex-Modell CarSystem";
        /// <summary>
        /// Weiterer Unterordner des Basispfades
        /// </summary>
        public static string DataFolder { get; }        = RootFolder + Path.DirectorySeparatorChar + "Data";
        /// <summary>
        /// Enthält die Autodaten
        /// </summary>
        public static string CarFolder { get; }         = DataFolder + Path.DirectorySeparatorChar + "Cars";
        /// <summary>
        /// Enthält die Icons
        /// </summary>
        public static string IconFolder { get; }        = DataFolder + Path.DirectorySeparatorChar + "Icons";
        /// <summary>
        /// Ordner der Autodaten
        /// [#] = Platzhalter für DCC Adresse des Autos
        /// </summary>
        public static string CarDataFolder { get; }     = CarFolder + Path.DirectorySeparatorChar + "[#]";

        /// <summary>
        /// Reads the nine settings in a fixed order into car.Settings and stops at the first null.
        /// On false, the earlier parts already hold new objects while the rest keep their old
        /// values. Reading can create default files on disk as a side effect. car and car.Settings
        /// must not be null.
        /// </summary>
        public static bool ReadCarSettings(CarData car)
        {
            // Each cast matches the runtime type that ReadSettingsFile deserializes for that
            // value; a mismatch would throw InvalidCastException.
            car.Settings.General            = (CarData_Settings_General)ReadSettingsFile(car.Address, CarSettings.General);
            if (car.Settings.General == null)               return false;

            car.Settings.PortMapping        = (CarData_Settings_PortMapping[])ReadSettingsFile(car.Address, CarSettings.PortMapping);
            if (car.Settings.PortMapping == null)           return false;

            car.Settings.PortMappingE       = (CarData_Settings_PortMappingE[])ReadSettingsFile(car.Address, CarSettings.PortMappingE);
            if (car.Settings.PortMappingE == null)          return false;

            car.Settings.MotorCharacteristics = (CarData_Settings_MotorCharacteristics)ReadSettingsFile(car.Address, CarSettings.MotorCharacteristics);
            if (car.Settings.MotorCharacteristics == null)  return false;

            car.Settings.MotorMapping       = (CarData_Settings_MotorMapping)ReadSettingsFile(car.Address, CarSettings.MotorMapping);
            if (car.Settings.MotorMapping == null)          return false;

            car.Settings.MotorProfile       = (CarData_Settings_MotorProfile)ReadSettingsFile(car.Address, CarSettings.MotorProfile);
            if (car.Settings.MotorProfile == null)          return false;

            car.Settings.ACC                = (CarData_Settings_ACC)ReadSettingsFile(car.Address, CarSettings.ACC);
            if (car.Settings.ACC == null)                   return false;

            car.Settings.CarLights          = (CarData_Settings_CarLight[])ReadSettingsFile(car.Address, CarSettings.CarLights);
            if (car.Settings.CarLights == null)             return false;

            car.Settings.FxxConfig          = (CarData_Settings_FxxConfig[])ReadSettingsFile(car.Address, CarSettings.FxxConfig);
            if (car.Settings.FxxConfig == null)             return false;

            return true;
        }

        /// <summary>
        /// The results of CreateSettingsFolder and of each WriteSettingsFile are ignored, so true
        /// comes back even when a file could not be written.
        /// </summary>
        public static bool WriteCarSettings(CarData car)
        {
            CreateSettingsFolder(car.Address);

            WriteSettingsFile(car.Address, CarSettings.General,             car.Settings.General);
            WriteSettingsFile(car.Address, CarSettings.PortMapping,         car.Settings.PortMapping);
            WriteSettingsFile(car.Address, CarSettings.PortMappingE,        car.Settings.PortMappingE);
            WriteSettingsFile(car.Address, CarSettings.MotorCharacteristics,car.Settings.MotorCharacteristics);
            WriteSettingsFile(car.Address, CarSettings.MotorMapping,        car.Settings.MotorMapping);
            WriteSettingsFile(car.Address, CarSettings.MotorProfile,        car.Settings.MotorProfile);
            WriteSettingsFile(car.Address, CarSettings.ACC,                 car.Settings.ACC);
            WriteSettingsFile(car.Address, CarSettings.CarLights,           car.Settings.CarLights);
            WriteSettingsFile(car.Address, CarSettings.FxxConfig,           car.Settings.FxxConfig);

            return true;
        }

        /// <summary>
        /// Writes only the file for the selected setting; a value outside the listed cases writes
        /// nothing and still returns true.
        /// </summary>
        public static bool WriteCarSettings(CarData car, CarSettings settings)
        {
            CreateSettingsFolder(car.Address);

            switch (settings)
            {
                case CarSettings.General:
                    WriteSettingsFile(car.Address, CarSettings.General, car.Settings.General);
                    break;
                case CarSettings.PortMapping:
                    WriteSettingsFile(car.Address, CarSettings.PortMapping, car.Settings.PortMapping);
                    break;
                case CarSettings.PortMappingE:
                    WriteSettingsFile(car.Address, CarSettings.PortMappingE, car.Settings.PortMappingE);
                    break;
                case CarSettings.MotorCharacteristics:
                    WriteSettingsFile(car.Address, CarSettings.MotorCharacteristics, car.Settings.MotorCharacteristics);
                    break;
                case CarSettings.MotorMapping:
                    WriteSettingsFile(car.Address, CarSettings.MotorMapping, car.Settings.MotorMapping);
                    break;
                case CarSettings.MotorProfile:
                    WriteSettingsFile(car.Address, CarSettings.MotorProfile, car.Settings.MotorProfile);
                    break;
                case CarSettings.ACC:
                    WriteSettingsFile(car.Address, CarSettings.ACC, car.Settings.ACC);
                    break;
                case CarSettings.CarLights:
                    WriteSettingsFile(car.Address, CarSettings.CarLights, car.Settings.CarLights);
                    break;
                case CarSettings.FxxConfig:
                    WriteSettingsFile(car.Address, CarSettings.FxxConfig, car.Settings.FxxConfig);
                    break;
            }

            return true;
        }

        /// <summary>
        /// Turns folder names such as "[12]" back into addresses: the CarFolder prefix is cut off,
        /// the brackets are trimmed and "12" is converted to 12. There is no catch, so a missing
        /// CarFolder or a folder whose name is not a number raises an exception to the caller.
        /// </summary>
        public static int[] GetSavedCars()
        {
            string[] dirs = Directory.GetDirectories(CarFolder);
            int[] addresses = new int[dirs.Length];

            for (int i = 0; i < dirs.Length; i++)
                dirs[i] = dirs[i].Replace(CarFolder + Path.DirectorySeparatorChar, "");

            // Trim removes only leading and trailing brackets, and "[0012]" still converts to 12.
            for (int i = 0; i < addresses.Length; i++)
                addresses[i] = Convert.ToInt32(dirs[i].Trim(new char[] { '[', ']' }));

            return addresses;
        }

        /// <summary>
        /// Each folder is checked before it is created, so repeated calls are harmless; any
        /// failure, such as missing rights, gives false instead of an exception.
        /// </summary>
        public static bool SetupFolderStructure()
        {
            try
            {
                if(!Directory.Exists(RootFolder))
                    Directory.CreateDirectory(RootFolder);

                if (!Directory.Exists(DataFolder))
                    Directory.CreateDirectory(DataFolder);

                if (!Directory.Exists(CarFolder))
                    Directory.CreateDirectory(CarFolder);

                if (!Directory.Exists(IconFolder))
                    Directory.CreateDirectory(IconFolder);

                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool CreateSettingsFolder(int address)
        {
            // Address 5, for example, gives ...\Cars\[5].
            string savePath = CarDataFolder.Replace("#", address.ToString());

            // Wenn Ordner bereits existiert, hier abbrechen
            if (Directory.Exists(savePath))
                return true;

            try
            {
                Directory.CreateDirectory(savePath);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool DeleteSettingsFolder(int address)
        {
            string savePath = CarDataFolder.Replace("#", address.ToString());

            // Wenn Ordner nicht existiert, hier abbrechen
            if (!Directory.Exists(savePath))
                return true;

            try
            {
                // The second argument deletes recursively, so every settings file of the car goes
                // together with the folder.
                Directory.Delete(savePath, true);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool CleanSettingsFolder(int address)
        {
            string savePath = CarDataFolder.Replace("#", address.ToString());

            // Wenn Ordner nicht existiert, Ordner anlegen
            if (!Directory.Exists(savePath))
            {
                if (!CreateSettingsFolder(address))
                    return false;
            }

            try
            {
                // Only files directly in the car folder are deleted; subfolders and their content
                // remain.
                foreach (string filePath in Directory.GetFiles(savePath))
                    File.Delete(filePath);

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The car folder is not created here, so writing into a missing folder fails and returns
        /// false. Serialization runs before the try, so only file-system errors become false. An
        /// existing file is overwritten completely.
        /// </summary>
        public static bool WriteSettingsFile(int address, CarSettings settings, object data)
        {
            string savePathFile = GetSettingsFilePath(address, settings);
            string serializedSettings = JsonConvert.SerializeObject(data, Formatting.Indented);

            try
            {
                File.WriteAllText(savePathFile, serializedSettings);

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the deserialized object as the type that the caller's cast expects, or null when
        /// even the default file cannot be written or read. A missing file gets defaults first.
        /// JSON that deserializes to null, such as the text "null", is rewritten with defaults and
        /// read by a recursive call. Malformed content or a read error is rewritten with defaults
        /// and read once more inside the catch.
        /// </summary>
        public static object ReadSettingsFile(int address, CarSettings settings)
        {
            string savePathFile = GetSettingsFilePath(address, settings);

            // Wenn Datei nicht existiert, Datei als standard erstellen
            if (!File.Exists(savePathFile))
            {
                // If the defaults cannot be written, for example because the car folder does not
                // exist, null is returned at once.
                if (!WriteSettingsFile(address, settings, GetEmptySettings(settings)))
                    return null;
            }

            object data = null;

            // Versuch Datei einzulesen
            try
            {
                string serializedData = File.ReadAllText(savePathFile);

                // Each case names the runtime type that ReadCarSettings casts to, so a type
                // changed here must also change there.
                switch (settings)
                {
                    case CarSettings.General:
                        data = JsonConvert.DeserializeObject(serializedData, typeof(CarData_Settings_General));
                        break;

                    case CarSettings.PortMapping:
                        data = JsonConvert.DeserializeObject(serializedData, typeof(CarData_Settings_PortMapping[]));
                        break;

                    case CarSettings.PortMappingE:
                        data = JsonConvert.DeserializeObject(serializedData, typeof(CarData_Settings_PortMappingE[]));
                        break;

                    case CarSettings.MotorCharacteristics:
                        data = JsonConvert.DeserializeObject(serializedData, typeof(CarData_Settings_MotorCharacteristics));
                        break;

                    case CarSettings.MotorMapping:
                        data = JsonConvert.DeserializeObject(serializedData, typeof(CarData_Settings_MotorMapping));
                        break;

                    case CarSettings.MotorProfile:
                        data = JsonConvert.DeserializeObject(serializedData, typeof(CarData_Settings_MotorProfile));
                        break;

                    case CarSettings.ACC:
                        data = JsonConvert.DeserializeObject(serializedData, typeof(CarData_Settings_ACC));
                        break;

                    case CarSettings.CarLights:
                        data = JsonConvert.DeserializeObject(serializedData, typeof(CarData_Settings_CarLight[]));
                        break;

                    case CarSettings.FxxConfig:
                        data = JsonConvert.DeserializeObject(serializedData, typeof(CarData_Settings_FxxConfig[]));
                        break;
                }


                // Wenn serialisierte Daten = null
                if (data == null)
                {
                    // After the overwrite, the recursive call reads the default content that was
                    // just written.
                    if (!WriteSettingsFile(address, settings, GetEmptySettings(settings)))
                        return null;

                    return ReadSettingsFile(address, settings);
                }


                return data;
            }
            // Fängt die Dateien ab, die Mist enthalten / fehlerhaft sind
            catch
            {
                // The unreadable file is replaced by defaults, so its previous content is lost;
                // this second read is not recursive, and any further failure gives null.
                if (!WriteSettingsFile(address, settings, GetEmptySettings(settings)))
                    return null;

                // Erneuter Versuch, diesmal mit funktionierender Datei
                try
                {
                    string serializedData = File.ReadAllText(savePathFile);

                    switch (settings)
                    {
                        // Einstellungsdatei A: Hauptprogramm
                        case CarSettings.General:
                            return JsonConvert.DeserializeObject(serializedData, typeof(CarData_Settings_General));

                        // Einstellungsdatei B: Ausgänge
                        case CarSettings.PortMapping:
                            return JsonConvert.DeserializeObject(serializedData, typeof(CarData_Settings_PortMapping[]));

                        // Einstellungsdatei B.E: Ausgänge-Erweiterung
                        case CarSettings.PortMappingE:
                            return JsonConvert.DeserializeObject(serializedData, typeof(CarData_Settings_PortMappingE[]));

                        // Einstellungsdatei C: Motoreinstellung
                        case CarSettings.MotorCharacteristics:
                            return JsonConvert.DeserializeObject(serializedData, typeof(CarData_Settings_MotorCharacteristics));

                        // Einstellungsdatei D: Motorverteilung
                        case CarSettings.MotorMapping:
                            return JsonConvert.DeserializeObject(serializedData, typeof(CarData_Settings_MotorMapping));

                        // Einstellungsdatei E: Geschwindigkeitskurve
                        case CarSettings.MotorProfile:
                            return JsonConvert.DeserializeObject(serializedData, typeof(CarData_Settings_MotorProfile));

                        // Einstellungsdatei F: Geschwindigkeitsregelung
                        case CarSettings.ACC:
                            return JsonConvert.DeserializeObject(serializedData, typeof(CarData_Settings_ACC));

                        // Einstellungsdatei G: Fahrzeugbeleuchtung
                        case CarSettings.CarLights:
                            return JsonConvert.DeserializeObject(serializedData, typeof(CarData_Settings_CarLight[]));

                        // Einstellungsdatei H: Fxx-Funktionen
                        case CarSettings.FxxConfig:
                            return JsonConvert.DeserializeObject(serializedData, typeof(CarData_Settings_FxxConfig[]));

                        // A CarSettings value without a case returns null here.
                        default:
                            return null;
                    }
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// A missing file counts as success.
        /// </summary>
        public static bool DeleteSettingsFile(int address, CarSettings settings)
        {
            string savePathFile = GetSettingsFilePath(address, settings);

            // Wenn Datei nicht existiert, hier abbrechen
            if (!File.Exists(savePathFile))
                return true;

            try
            {
                File.Delete(savePathFile);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Address 3, for example, gives a path ending in \Cars\[3]\.
        /// </summary>
        public static string GetSettingsFolderPath(int address)
        {
            // Same address substitution as CarDataFolder, with a trailing separator added for
            // joining file names.
            return (CarDataFolder + Path.DirectorySeparatorChar).Replace("#", address.ToString());
        }

        /// <summary>
        /// Builds the full path first and then replaces every "#" in it, which fills both the
        /// folder placeholder and the one in the file name. Address 7 with CarLights gives
        /// ...\Cars\[7]\CarSystem_Car_7.carlights. A value without a case leaves the path ending at
        /// the separator.
        /// </summary>
        private static string GetSettingsFilePath(int address, CarSettings settings)
        {
            string savePathFile = CarDataFolder + Path.DirectorySeparatorChar;

            switch (settings)
            {
                // Allgemeine Einstellungen
                case CarSettings.General:
                    savePathFile += CarData_Settings_General.FileName;
                    break;

                // Ausgangszuordnung
                case CarSettings.PortMapping:
                    savePathFile += CarData_Settings_PortMapping.FileName;
                    break;

                // Ausgangszuordnungserweiterung
                case CarSettings.PortMappingE:
                    savePathFile += CarData_Settings_PortMappingE.FileName;
                    break;

                // Motoreinstellungen
                case CarSettings.MotorCharacteristics:
                    savePathFile += CarData_Settings_MotorCharacteristics.FileName;
                    break;

                // Motorzugänge
                case CarSettings.MotorMapping:
                    savePathFile += CarData_Settings_MotorMapping.FileName;
                    break;

                // Geschwindigkeitsprofil
                case CarSettings.MotorProfile:
                    savePathFile += CarData_Settings_MotorProfile.FileName;
                    break;

                // Geschwindigkeitsautomatik
                case CarSettings.ACC:
                    savePathFile += CarData_Settings_ACC.FileName;
                    break;

                // Lichteinstellungen
                case CarSettings.CarLights:
                    savePathFile += CarData_Settings_CarLight.FileName;
                    break;

                // Fxx-Funktionen
                case CarSettings.FxxConfig:
                    savePathFile += CarData_Settings_FxxConfig.FileName;
                    break;
            }


            savePathFile = savePathFile.Replace("#", address.ToString());
            return savePathFile;
        }

        /// <summary>
        /// Builds the defaults written for missing or broken files. Single-object settings use
        /// their parameterless constructors, and array settings get a fixed number of fresh
        /// entries. A value without a case yields null.
        /// </summary>
        private static object GetEmptySettings(CarSettings settings)
        {
            object emptySettings = null;

            switch (settings)
            {
                case CarSettings.General:
                    emptySettings = new CarData_Settings_General();
                    break;

                case CarSettings.PortMapping:
                    emptySettings = new CarData_Settings_PortMapping[16];

                    // Entries are numbered 0 to 15, with captions "Ausgang [0]" to "Ausgang [15]".
                    for (int i = 0; i < 16; i++)
                    {
                        ((CarData_Settings_PortMapping[])emptySettings)[i] = new CarData_Settings_PortMapping()
                        {
                            PortNumber = i,
                            Caption = "Ausgang [" + i + "]"
                        };
                    }
                    break;

                case CarSettings.PortMappingE:
                    emptySettings = new CarData_Settings_PortMappingE[8];

                    // PortNumber restarts at 0, but the captions continue after the 16 main
                    // outputs: i = 2 gives PortNumber 2 and "Ausgang [18]".
                    for (int i = 0; i < 8; i++)
                    {
                        ((CarData_Settings_PortMappingE[])emptySettings)[i] = new CarData_Settings_PortMappingE()
                        {
                            PortNumber = i,
                            Caption = "Ausgang [" + (16 + i) + "]"
                        };
                    }
                    break;

                case CarSettings.MotorCharacteristics:
                    emptySettings = new CarData_Settings_MotorCharacteristics();
                    break;

                case CarSettings.MotorMapping:
                    emptySettings = new CarData_Settings_MotorMapping();
                    break;

                case CarSettings.MotorProfile:
                    emptySettings = new CarData_Settings_MotorProfile();
                    break;

                case CarSettings.ACC:
                    emptySettings = new CarData_Settings_ACC();
                    break;

                case CarSettings.CarLights:
                    // Seven lighting groups, each of which gets four LEDs from its constructor.
                    emptySettings = new CarData_Settings_CarLight[7];

                    for (int i = 0; i < 7; i++)
                        ((CarData_Settings_CarLight[])emptySettings)[i] = new CarData_Settings_CarLight();

                    break;

                case CarSettings.FxxConfig:
                    emptySettings = new CarData_Settings_FxxConfig[24];

                    for (int i = 0; i < 24; i++)
                        ((CarData_Settings_FxxConfig[])emptySettings)[i] = new CarData_Settings_FxxConfig();

                    break;
            }

            return emptySettings;
        }

        /// <summary>
        /// Reads a complete CarData_Settings from any path. A missing file, read error or invalid
        /// JSON gives null, and unlike ReadSettingsFile nothing is rewritten with defaults.
        /// </summary>
        public static CarData_Settings ImportCarSettings(string filePath)
        {
            try
            {
                if (!File.Exists(filePath))
                    return null;

                string serializedData = File.ReadAllText(filePath);
                return (CarData_Settings)JsonConvert.DeserializeObject(serializedData, typeof(CarData_Settings));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Writes the whole object as indented JSON to the given path and overwrites an existing
        /// file; any failure, serialization included, gives false.
        /// </summary>
        public static bool ExportCarSettings(string filePath, CarData_Settings settings)
        {
            try
            {
                string serializedData = JsonConvert.SerializeObject(settings, Formatting.Indented);
                File.WriteAllText(filePath, serializedData);

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Keeps user icons in IconFolder, addressed by file name, alongside built-in application
        /// resources whose keys start with "CarIcon_".
        /// </summary>
        public static class Icons
        {
            public static BitmapImage Get(string name)
            {
                if (name == "")
                    return null;

                // Names with this prefix are looked up only among the application resources, never
                // on disk, and a missing resource gives null.
                if (name.StartsWith("CarIcon_"))
                    return (BitmapImage)System.Windows.Application.Current.TryFindResource(name);

                try
                {
                    string[] files = Directory.GetFiles(IconFolder);

                    foreach (string file in files)
                    {
                        // The match is a substring test on the full path, but the load below uses
                        // the exact name. If only a partial match exists, the read throws and the
                        // catch returns null.
                        if (file.Contains(name))
                        {
                            // The bytes are read fully into memory, so the image does not keep the
                            // file open; no match at all ends at the final null.
                            MemoryStream memStream = new MemoryStream(File.ReadAllBytes(IconFolder + Path.DirectorySeparatorChar + name));

                            BitmapImage bitmapImage = new BitmapImage();
                            bitmapImage.BeginInit();
                            bitmapImage.CacheOption = BitmapCacheOption.None;
                            bitmapImage.StreamSource = memStream;
                            bitmapImage.EndInit();

                            return bitmapImage;
                        }
                    }
                }
                catch
                {
                    return null;
                }


                return null;
            }

            /// <summary>
            /// Copies the file into IconFolder and returns its stored name, or "" on failure or
            /// when the path contains no separator.
            /// </summary>
            public static string Add(string path)
            {
                try
                {
                    // The folder is listed first, so a missing IconFolder raises an exception that
                    // the catch turns into "".
                    string[] files = Directory.GetFiles(IconFolder);

                    if (path.IndexOf(Path.DirectorySeparatorChar) < 0)
                        return "";

                    // Keeps the part after the last separator: C:\pics\car.png gives car.png.
                    string iconName = path.Substring(path.LastIndexOf(Path.DirectorySeparatorChar) + 1);

                    foreach (string file in files)
                    {
                        // When an existing file path contains the name, a random non-negative
                        // number is prefixed, so car.png becomes for example 123car.png, and later
                        // files are tested against the new name.
                        if (file.Contains(iconName))
                            iconName = new Random().Next() + iconName;
                    }

                    // File.Copy does not overwrite, so a name that still collides throws and the
                    // method returns "".
                    File.Copy(path, IconFolder + Path.DirectorySeparatorChar + iconName);

                    return iconName;
                }
                catch
                {
                    return "";
                }
            }
        }
    }
}

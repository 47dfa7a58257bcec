/*
 * Round-trips car data through Garage and StorageManager on disk, inside the temporary AppData
 * folder that TempAppData sets. The tests save a garage and load it into a new Garage, and replace
 * a settings file that cannot be parsed with defaults. They also follow one car's folder through
 * add, address change and delete, and export and import one settings object as a file.
 */
using System.IO;
using IxveTor.Data.Car;
using IxveTor.Data.Car.Settings;
using IxveTor.Data.Garage;
using Xunit;

namespace IxveTor.Tests
{
    public class StorageTests
    {
        [Fact]
        public void GarageSavedIsLoadedAgain()
        {
            // If CarFolder were not under the temporary folder, the tests below would write into
            // the user's real data.
            Assert.StartsWith(TempAppData.Folder, StorageManager.CarFolder);

            Garage garage = new Garage();
            Assert.True(garage.AddCar(3));
            CarData car = garage.Cars[3];
            car.Settings.General.Name = "Unimog";
            car.Settings.PortMapping[4].Caption = "Blinker links";
            car.Settings.MotorMapping.F[2] = 17;
            car.Settings.ACC.Profile[1] = 42;
            car.Settings.FxxConfig[5].Name = "Rundumleuchte";
            // Save stores the garage with the changes made so far. The extension-port caption is
            // set afterwards and stored only by SaveCarSettings for the selected address 3, so the
            // load below covers both paths.
            Assert.True(garage.Save());
            garage.SelectedAddress = 3;
            car.Settings.PortMappingE[2].Caption = "Kran";
            Assert.True(garage.SaveCarSettings());

            Garage loaded = new Garage();
            Assert.True(loaded.Load());
            CarData again = loaded.GetCarData(3);
            Assert.NotNull(again);
            Assert.True(CarData_Settings_General.Compare(car.Settings.General, again.Settings.General));
            Assert.Equal("Blinker links", again.Settings.PortMapping[4].Caption);
            Assert.Equal(17, again.Settings.MotorMapping.F[2]);
            Assert.Equal(42, again.Settings.ACC.Profile[1]);
            Assert.Equal("Rundumleuchte", again.Settings.FxxConfig[5].Name);
            Assert.Equal("Kran", again.Settings.PortMappingE[2].Caption);
        }

        [Fact]
        public void BrokenSettingsFileIsReplacedByDefaults()
        {
            Garage garage = new Garage();
            Assert.True(garage.AddCar(9));
            garage.Cars[9].Settings.General.Name = "Kipper";
            // The General file is written first so that it exists, then overwritten with text that
            // cannot be parsed.
            garage.SaveCarSettings(9, CarSettings.General);
            // The file name is the class's FileName with '#' replaced by the car address, here 9.
            string file = Path.Combine(StorageManager.GetSettingsFolderPath(9), CarData_Settings_General.FileName.Replace("#", "9"));
            File.WriteAllText(file, "{ kaputt");

            CarData car = new CarData() { Address = 9 };
            // Reading still reports success. The broken group comes back with a new General's
            // default name, and the other groups are still filled.
            Assert.True(StorageManager.ReadCarSettings(car));
            Assert.Equal(new CarData_Settings_General().Name, car.Settings.General.Name);
            Assert.NotNull(car.Settings.FxxConfig);
        }

        [Fact]
        public void GarageAddsMovesAndDeletesACarWithItsFolder()
        {
            // As the add car wizard hands its car to the garage.
            Garage garage = new Garage();
            CarData car = new CarData() { Address = 4, Settings = new CarData_Settings(true) };
            car.Settings.General.Name = "Bagger";
            Assert.True(garage.AddCar(car));
            // A second car at address 4 is refused while the first is there.
            Assert.False(garage.AddCar(new CarData() { Address = 4 }));

            // The same object must then sit at address 6 with its Address updated and the folder
            // for 4 gone. Settings read from disk for 6 must still hold the name saved under 4.
            garage.ChangeAddress(4, 6);
            Assert.Same(car, garage.GetCarData(6));
            Assert.Equal(6, car.Address);
            Assert.False(Directory.Exists(StorageManager.GetSettingsFolderPath(4)));
            CarData moved = new CarData() { Address = 6 };
            Assert.True(StorageManager.ReadCarSettings(moved));
            Assert.Equal("Bagger", moved.Settings.General.Name);

            // Deleting removes the car from the garage and its folder from disk.
            Assert.True(garage.DeleteCar(6));
            Assert.False(garage.Contains(6));
            Assert.False(Directory.Exists(StorageManager.GetSettingsFolderPath(6)));
        }

        [Fact]
        public void ExportedSettingsAreImportedAgain()
        {
            CarData_Settings settings = new CarData_Settings(true);
            settings.General.Description = "Feuerwehr";
            settings.CarLights[2].LED[0].PWM[1] = 77;
            string file = Path.Combine(TempAppData.Folder, "export.json");

            Assert.True(StorageManager.ExportCarSettings(file, settings));
            CarData_Settings imported = StorageManager.ImportCarSettings(file);

            Assert.Equal("Feuerwehr", imported.General.Description);
            Assert.True(CarData_Settings_CarLight.Compare(settings.CarLights, imported.CarLights));
            // A missing file yields null rather than an exception.
            Assert.Null(StorageManager.ImportCarSettings(Path.Combine(TempAppData.Folder, "missing.json")));
        }
    }
}

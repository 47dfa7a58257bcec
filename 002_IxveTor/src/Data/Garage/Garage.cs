/*
 * Keeps the known cars in a dictionary keyed by address, with an optional selected address, and
 * mirrors adds, deletes, address changes and saves to storage through StorageManager. Load first
 * prepares the storage folders, then creates a CarData for each saved address and reads its
 * settings; it expects those addresses to be absent, since Dictionary.Add throws on a key already
 * present. The per-category save methods act on the selected car or on a given address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxveTor.Data.Car;

namespace IxveTor.Data.Garage
{
	public class Garage
	{
		public Dictionary<int, CarData>	Cars { get; set; }
		public int?						SelectedAddress { get; set; }
		/// <summary>
		/// A selected address missing from Cars makes the getter throw KeyNotFoundException; with
		/// no selection the setter silently does nothing.
		/// </summary>
		public CarData					SelectedCar
		{
			get
			{
				if (!SelectedAddress.HasValue)
				{
					return null;
				}
				return Cars[SelectedAddress.Value];
			}
			set
			{
				if (!SelectedAddress.HasValue)
				{
					return;
				}
				Cars[SelectedAddress.Value] = value;
			}
		}

		public Garage()
		{
			Cars = new Dictionary<int, CarData>();
		}


		public CarData		GetCarData(string carAddress)
		{
			// Convert.ToInt32 throws FormatException for non-numeric text and maps a null string
			// to address 0.
			if (Cars.ContainsKey(Convert.ToInt32(carAddress)))
			{
				return Cars[Convert.ToInt32(carAddress)];
			}
			return null;
		}
		public CarData		GetCarData(int carAddress)
		{
			if (Cars.ContainsKey(carAddress))
			{
				return Cars[carAddress];
			}
			return null;
		}
		public bool			Contains(int carAddress)
		{
			return Cars.ContainsKey(carAddress);
		}
		public bool			AddCar(int carAddress)
		{
			if (Cars.ContainsKey(carAddress))
			{
				return false;
			}
			// A new car gets full default settings, which are written to storage and immediately
			// read back, so the in-memory copy matches what storage holds.
			Cars.Add(carAddress, new CarData());
			Cars[carAddress].Address = carAddress;
			Cars[carAddress].Settings = new CarData_Settings(true);

			Data.Car.StorageManager.WriteCarSettings(Cars[carAddress]);
			Data.Car.StorageManager.ReadCarSettings(Cars[carAddress]);

			return true;
		}
		public bool			AddCar(CarData carData)
		{
			if (Cars.ContainsKey(carData.Address))
			{
				return false;
			}
			Cars.Add(carData.Address, carData);

			Data.Car.StorageManager.WriteCarSettings(Cars[carData.Address]);
			Data.Car.StorageManager.ReadCarSettings(Cars[carData.Address]);

			return true;
		}

		public bool			DeleteCar(int carAddress)
		{
			if (!Cars.ContainsKey(carAddress))
			{
				return false;
			}
			Cars.Remove(carAddress);
			StorageManager.DeleteSettingsFolder(carAddress);

			return true;
		}
		public bool			RemoveCar(int carAddress)
		{
			if (!Cars.ContainsKey(carAddress))
			{
				return false;
			}
			Cars.Remove(carAddress);
			StorageManager.DeleteSettingsFolder(carAddress);
			return true;
		}

		public bool			Save()
		{
			int[] addresses = Cars.Keys.ToArray();

			for (int i = 0; i < addresses.Length; i++)
			{
				Data.Car.StorageManager.WriteCarSettings(Cars[addresses[i]]);
			}
			return true;
		}

		public bool			SaveCarSettings()
		{
			bool ret = true;

			if (SelectedCar == null)
			{
				return false;
			}

			// &= evaluates every call, so all nine categories are written even after one reports
			// failure; the result is true only if all of them succeeded.
			ret &= SaveCarSettings(CarSettings.General);
			ret &= SaveCarSettings(CarSettings.PortMapping);
			ret &= SaveCarSettings(CarSettings.PortMappingE);
			ret &= SaveCarSettings(CarSettings.CarLights);
			ret &= SaveCarSettings(CarSettings.FxxConfig);
			ret &= SaveCarSettings(CarSettings.MotorCharacteristics);
			ret &= SaveCarSettings(CarSettings.MotorMapping);
			ret &= SaveCarSettings(CarSettings.MotorProfile);
			ret &= SaveCarSettings(CarSettings.ACC);

			return ret;
		}
		public bool			SaveCarSettings(CarSettings settings)
		{
			if (SelectedCar == null)
			{
				return false;
			}
			StorageManager.WriteCarSettings(SelectedCar, settings);
			return true;
		}
		public bool			SaveCarSettings(int address, CarSettings settings)
		{
			if (!Contains(address))
			{
				return false;
			}
			StorageManager.WriteCarSettings(Cars[address], settings);
			return true;
		}

		public bool			Load()
		{
			if (!StorageManager.SetupFolderStructure())
			{
				return false;
			}

			int[] carAddresses = Data.Car.StorageManager.GetSavedCars();

			for (int i = 0; i < carAddresses.Length; i++)
			{
				Cars.Add(carAddresses[i], new Data.Car.CarData());
				Cars[carAddresses[i]].Address = carAddresses[i];
				Data.Car.StorageManager.ReadCarSettings(Cars[carAddresses[i]]);
			}
			return true;
		}

		public void			ChangeAddress(int carAddress, int newAddress)
		{
			// Does nothing when the old address is unknown or the new one is taken, so an existing
			// car is never overwritten.
			if (!Contains(carAddress) || Contains(newAddress))
			{
				return;
			}

			CarData			data	= Cars[carAddress];
			data.Address			= newAddress;
			Cars.Remove(carAddress);
			Cars.Add(newAddress, data);

			StorageManager.WriteCarSettings(Cars[newAddress]);
			StorageManager.DeleteSettingsFolder(carAddress);
		}
	}
}

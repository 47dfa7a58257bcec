/*
 * Holds everything the program tracks for one car: its address, stored settings, status flags,
 * live and saved DCC values, ACC range and telemetry. The constructor fills every member with a
 * fresh default object, so none of them starts null. Settings can be written to or read from a
 * JSON file under a lock on the car object.
 */
using Newtonsoft.Json;
using IxveTor.Data.Car.Settings;

namespace IxveTor.Data.Car
{
	public class CarData
	{
		public int					Address { get; set; }
		public CarData_Settings		Settings { get; set; }
		public bool					Online { get; set; }
		public bool					UpdatePending { get; set; }						// car updated & restart pending
		public bool					FlashValid { get; set; }						// flash data validated (checked for corruptions)
		public CarData_DCC			DCC { get; set; }								// current dcc values
		public CarData_DCC_Control	DCC_M { get; set; }								// dcc values saved by car
		public CarData_DCC_Control	DCC_P { get; set; }								// dcc values saved by app
		public CarData_ACC			ACC { get; set; }
		public CarData_Telemetry	Telemetry { get; set; }


		public CarData()
		{
			Address			= 0;
			Settings		= new CarData_Settings();
			Online			= false;
			UpdatePending	= false;
			FlashValid		= false;
			DCC				= new CarData_DCC();
			DCC_M			= new CarData_DCC_Control();
			DCC_P			= new CarData_DCC_Control();
			ACC				= new CarData_ACC();
			Telemetry		= new CarData_Telemetry();
		}

		/// <summary>
		/// Serializes only Settings to JSON at targetPath and overwrites any existing file; any
		/// exception, such as a bad path, yields false instead of propagating.
		/// </summary>
		public bool		ExportSettings(string targetPath)
		{
			try
			{
				lock (this)
				{
					System.IO.File.WriteAllText(targetPath, JsonConvert.SerializeObject(Settings));
				}
			}
			catch
			{
				return false;
			}
			return true;
		}

		public bool		ImportSettings(string targetPath)
		{
			try
			{
				lock (this)
				{
					// Replaces the whole Settings object rather than merging; a failed read or
					// parse leaves the previous Settings untouched and returns false.
					Settings	= (CarData_Settings) JsonConvert.DeserializeObject(System.IO.File.ReadAllText(targetPath), typeof(CarData_Settings));
				}
			}
			catch
			{
				return false;
			}
			return true;
		}
	}
}

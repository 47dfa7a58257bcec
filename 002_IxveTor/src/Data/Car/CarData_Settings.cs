/*
 * Aggregates all configurable settings of a car. Without init every member stays null, so a JSON
 * deserializer or a later Reset must fill it; with init, Reset builds the defaults.
 */
using IxveTor.Data.Car.Settings;

namespace IxveTor.Data.Car
{
	public class CarData_Settings
	{
		public CarData_Settings_General				General { get; set; }
		public CarData_Settings_PortMapping[]		PortMapping { get; set; }
		public CarData_Settings_PortMappingE[]		PortMappingE { get; set; }
		public CarData_Settings_MotorCharacteristics MotorCharacteristics { get; set; }
		public CarData_Settings_MotorMapping		MotorMapping { get; set; }
		public CarData_Settings_MotorProfile		MotorProfile { get; set; }
		public CarData_Settings_ACC					ACC { get; set; }
		public CarData_Settings_CarLight[]			CarLights { get; set; }
		public CarData_Settings_FxxConfig[]			FxxConfig { get; set; }



		public CarData_Settings(bool init = false)
		{
			if(init)
			{
				Reset();
			}
		}

		/// <summary>
		/// Discards the current settings and rebuilds defaults: 16 port mappings numbered 0 to 15,
		/// 8 extended ones numbered 16 to 23, 7 car lights and 24 Fxx configurations.
		/// </summary>
		public void	Reset()
		{
			General				= new CarData_Settings_General();
			PortMapping			= new CarData_Settings_PortMapping[16];
			for (int i = 0; i < 16; i++)
			{
				PortMapping[i] = new CarData_Settings_PortMapping()
				{
					PortNumber	= i,
					Caption		= "Ausgang [" + i + "]"
				};
			}
			PortMappingE		= new CarData_Settings_PortMappingE[8];
			for (int i = 0; i < 8; i++)
			{
				// Extended ports continue the numbering after the 16 standard ones, so i = 3
				// yields PortNumber 19 and caption "Ausgang [19]".
				PortMappingE[i] = new CarData_Settings_PortMappingE()
				{
					PortNumber	= 16 + i,
					Caption		= "Ausgang [" + (16 + i) + "]"
				};
			}
			MotorCharacteristics	= new CarData_Settings_MotorCharacteristics();
			MotorMapping			= new CarData_Settings_MotorMapping();
			MotorProfile			= new CarData_Settings_MotorProfile();
			ACC						= new CarData_Settings_ACC();
			CarLights				= new CarData_Settings_CarLight[7];
			for (int i = 0; i < 7; i++)
			{
				CarLights[i]		= new CarData_Settings_CarLight();
			}
			FxxConfig				= new CarData_Settings_FxxConfig[24];
			for (int i = 0; i < 24; i++)
			{
				FxxConfig[i]		= new CarData_Settings_FxxConfig();
			}
		}
	}
}

/*
 * Current DCC state of a car: speed and direction for two channels, plus a 32-bit function word
 * whose bit 31 is the light and whose bits 24 to 27 are read as status flags.
 */
using System;

namespace IxveTor.Data.Car
{
	public class CarData_DCC
	{
		public bool					LightState
		{
			get
			{
				return ((Functions & 0x80000000) != 0);
			}
			set
			{
				Functions &= 0x7FFFFFFF;
				Functions |= (UInt32) ((value ? 1 : 0) << 31);
			}
		}
		public byte					SpeedDirC
		{
			get
			{
				// Speed fills the low bits and direction is shifted to bit 5, e.g. SpeedC 10 and
				// DirC 1 give 10 | 32 = 42; Convert.ToByte throws if either is outside 0 to 255.
				return (byte) (Convert.ToByte(SpeedC) | (Convert.ToByte(DirC) << 5));
			}
		}
		public byte					SpeedDirT
		{
			get
			{
				return (byte)(Convert.ToByte(SpeedT) | (Convert.ToByte(DirT) << 5));
			}
		}
		public int					SpeedC { get; set; }
		public int					SpeedT { get; set; }
		public int					DirC { get; set; }
		public int					DirT { get; set; }
		public UInt32				Functions { get; set; }
		public bool					Override { get; set; }
		public bool					LED_OK
		{
			get
			{
				return (((Functions >> 24) & 0x01) != 0);
			}
		}
		public bool					MOT_OK
		{
			get
			{
				return (((Functions >> 25) & 0x01) != 0);
			}
		}
		public bool					ACC_OK
		{
			get
			{
				return (((Functions >> 26) & 0x01) != 0);
			}
		}
		public bool					EXT_OK
		{
			get
			{
				return (((Functions >> 27) & 0x01) != 0);
			}
		}

		public CarData_DCC()
		{
			SpeedC		= 0;
			SpeedT		= 0;
			DirC		= 1;
			DirT		= 1;
			Functions	= 0;
			LightState	= false;
			Override	= false;
		}
	}
}

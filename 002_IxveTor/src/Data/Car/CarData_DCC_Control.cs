/*
 * Saved DCC control values: one speed, a direction defaulting to 1 and a function word whose bit
 * 31 holds the light state.
 */
using System;

namespace IxveTor.Data.Car
{
	public class CarData_DCC_Control
	{
		public bool				LightState
		{
			get
			{
				return ((Functions & 0x80000000) != 0);
			}
			set
			{
				Functions &= 0x7FFFFFFF;
				Functions |= (UInt32)((value ? 1 : 0) << 31);
			}
		}
		public int				Speed { get; set; }
		public int				Dir { get; set; }
		public UInt32			Functions { get; set; }

		public CarData_DCC_Control()
		{
			Speed		= 0;
			Dir			= 1;
			Functions	= 0;
			LightState	= false;
		}
	}
}

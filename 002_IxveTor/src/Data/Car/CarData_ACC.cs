/*
 * Stores an ACC range reading; RelativeRange inverts it to percent, 255 giving 0 and 0 giving 100.
 */
using System;

namespace IxveTor.Data.Car
{
	public class CarData_ACC
	{
		public int		Range { get; set; }
		public double	RelativeRange
		{
			get
			{
				return ((255 - Range) / 255d * 100d);
			}
		}

		public CarData_ACC()
		{
			Range	= 255;
		}
	}
}

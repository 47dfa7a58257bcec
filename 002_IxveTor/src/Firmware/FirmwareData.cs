/*
 * Describes one firmware image as read from JSON; Size and Data are filled afterwards from the
 * matching embedded byte array.
 */
using System;

namespace IxveTor.Firmware
{
	public class FirmwareData
	{
		public int		ID			{ get; set; }
		public string 	Year		{ get; set; }
		public string	Version		{ get; set; }
		public string	Description	{ get; set; }

		public string	MD5			{ get; set; }
		public string	CRC16_10kB	{ get; set; }
		public string	CRC16_20kB	{ get; set; }
		public long		Size		{ get; set; }

		public byte[]	Data		{ get; set; }

		public FirmwareData()
		{
		}
	}
}

/*
 * Keeps a rolling, median-filtered history of three car readings: voltage, CPU temperature and
 * speed step. Each reading has its own fixed-length raw and history buffers, and every new raw
 * sample shifts both by one and appends the median of the newest samples to the history.
 * CarData_Telemetry routes a sample to the matching buffer under a lock on that buffer object,
 * then raises PropertyChanged for the matching value property, so bound views can read Value or a
 * Points copy afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace IxveTor.Data.Car
{
	/// <summary>
	/// After Reset, Raw and History each hold exactly HistoryLength entries prefilled with
	/// DefaultValue, so the filter works from the first sample.
	/// </summary>
	public class CarData_Telemetry_Property
	{
		public int				HistoryLength { get; set; }
		public int				MedianSize { get; set; }
		public int				DefaultValue { get; set; }
		public List<int>		History { get; set; }
		public List<int>		Raw { get; set; }
		public List<int>		MedianBuffer { get; set; }
		public int				Value
		{
            get
            {
				// Locks on this property object, the same object CarData_Telemetry locks while
				// adding, so a read waits for an add in progress; with HistoryLength 0 History is
				// empty and Last throws.
				lock (this) return History.Last();
            }
		}
		public List<int>		Points
		{
			get
			{
				lock (this) return new List<int>(History);
			}
		}

		public CarData_Telemetry_Property(int historyLength, int medianSize, int defaultValue)
		{
			HistoryLength	= historyLength;
			MedianSize		= medianSize;
			DefaultValue	= defaultValue;
			History			= new List<int>(HistoryLength);
			Raw				= new List<int>(HistoryLength);
			MedianBuffer	= new List<int>(MedianSize);
			Reset();
		}

		public void		Reset()
		{
			History.Clear();
			Raw.Clear();
			MedianBuffer.Clear();
			for (int i = 0; i < HistoryLength; i++)
			{
				History.Add(DefaultValue);
				Raw.Add(DefaultValue);
			}
			for (int i = 0; i < MedianSize; i++)
			{
				MedianBuffer.Add(DefaultValue);
			}
		}

		/// <summary>
		/// Needs MedianSize between 1 and HistoryLength, else indexing fails. With MedianSize 5,
		/// newest raw samples 10, 12, 99, 11, 13 sort to 10, 11, 12, 13, 99, and index 5 / 2 = 2
		/// appends 12, so the spike 99 is dropped.
		/// </summary>
		public void		Add(int value)
		{
			Raw.RemoveAt(0);
			Raw.Add(value);
			MedianBuffer.Clear();
			for (int i = 0; i < MedianSize; i++)
			{
				MedianBuffer.Add(Raw[HistoryLength - 1 - i]);
			}
			MedianBuffer.Sort();
			History.RemoveAt(0);
			History.Add(MedianBuffer[MedianSize / 2]);
		}
	}

	public class CarData_Telemetry : INotifyPropertyChanged
	{
		#region Properties
		private CarData_Telemetry_Property	VoltageHistory		{ get; set; }
		private CarData_Telemetry_Property	TempHistory			{ get; set; }
		private CarData_Telemetry_Property	SpeedStepHistory	{ get; set; }

		public event PropertyChangedEventHandler	PropertyChanged;
		private void								NotifyPropertyChanged([CallerMemberName] string propertyName = "")
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		public int					Voltage
		{
			get
			{
				return (VoltageHistory.Value);
			}
		}
		public int					CPUTemp
		{
			get
			{
				return (TempHistory.Value);
			}
		}
		public int					SpeedStep
		{
			get
			{
				return (SpeedStepHistory.Value);
			}
		}

		public List<int>			VoltagePoints
		{
			get
			{
				return (VoltageHistory.Points);
			}
		}
		public List<int>			TempPoints
		{
			get
			{
				return (TempHistory.Points);
			}
		}
		public List<int>			SpeedStepPoints
		{
			get
			{
				return (SpeedStepHistory.Points);
			}
		}

		public int					BufferSize { get; private set; }
		#endregion Properties

		#region Constructor
		/// <summary>
		/// Speed step history starts at 28 while voltage and temperature start at 0, so Value
		/// reports those defaults before any sample arrives.
		/// </summary>
		public CarData_Telemetry(int bufferSize = 120, int medianSize = 5)
		{
			BufferSize			= bufferSize;
			VoltageHistory		= new CarData_Telemetry_Property(bufferSize, medianSize, 0);
			TempHistory			= new CarData_Telemetry_Property(bufferSize, medianSize, 0);
			SpeedStepHistory	= new CarData_Telemetry_Property(bufferSize, medianSize, 28);
		}
		#endregion Constructor
		#region Methods
		public void		Reset()
		{
			lock (VoltageHistory) VoltageHistory.Reset();
			lock (TempHistory) TempHistory.Reset();
			lock (SpeedStepHistory) SpeedStepHistory.Reset();
		}

		/// <summary>
		/// Unknown groups are ignored without notification; the event is raised after the lock is
		/// released, so handlers reading the property do not contend with this add.
		/// </summary>
		public void		Add(CarDataTelemetry group, int value)
		{
			switch (group)
			{
				case CarDataTelemetry.Voltage:
					lock (VoltageHistory)
					{
						VoltageHistory.Add(value);
					}
					NotifyPropertyChanged(nameof(Voltage));
					break;
				case CarDataTelemetry.CPUTemp:
					lock (TempHistory)
					{
						TempHistory.Add(value);
					}
					NotifyPropertyChanged(nameof(CPUTemp));
					break;
				case CarDataTelemetry.SpeedStep:
					lock (SpeedStepHistory)
					{
						SpeedStepHistory.Add(value);
					}
					NotifyPropertyChanged(nameof(SpeedStep));
					break;

				default:
					break;
			}
		}
		#endregion Methods
	}
}

/*
 * Builds a two-level icon table once, at type initialization: group name, then index, then bitmap.
 * Names are derived from the image URIs in a XAML resource dictionary and then used as keys to
 * fetch each bitmap from the application's resources, so both must agree. When a group and index
 * repeat, only the first icon is kept.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;

namespace IxveTor.Resources.Graphics.CarIcons
{
	public class CarIcons
	{
		#region Properties

		public static Dictionary<string, Dictionary<string, BitmapImage>>		Standard { get; set; }	= LoadIcons();

		#endregion

		#region Methods

		public static string			GetIndex(string iconName)
		{
			string str = iconName.Replace("CarIcon_", "");
			// The index keeps its leading '#', and a name without '#' makes IndexOf return -1 and
			// Substring throw.
			return str.Substring(str.IndexOf('#'));
		}
		public static string			GetGroup(string iconName)
		{
			string str = iconName.Replace("CarIcon_", "");
			str = str.Substring(0, str.IndexOf('#'));
			return str;
		}

		private static Dictionary<string, Dictionary<string, BitmapImage>>	LoadIcons()
		{
			Dictionary<string, Dictionary<string, BitmapImage>> ret = new Dictionary<string, Dictionary<string, BitmapImage>>();
			foreach (var str in GetIconNames())
			{
				string			group	= GetGroup(str);
				string			index	= GetIndex(str);
				
				if (!ret.ContainsKey(group))
				{
					ret.Add(group, new Dictionary<string, BitmapImage>());
				}
				if (!ret[group].ContainsKey(index))
				{
					ret[group].Add(index, GetIcon(str));
				}
			}
			return ret;
		}

		private static List<string>	GetIconNames()
		{
			List<string>					ret			= new List<string>();
			ResourceDictionary				resources	= new ResourceDictionary();
			resources.Source							= new Uri("pack://application:,,,/IxveTor;component/Resources/Graphics/CarIcons/CarIcons.xaml", UriKind.Absolute);
			foreach (var resource in resources.Values)
			{
				ret.Add((resource as BitmapImage).UriSource.ToString());
			}

			for (int i = 0; i < ret.Count; i++)
			{
				int					indexStart	= ret[i].IndexOf(@"CarIcon_");
				int					indexEnd	= ret[i].LastIndexOf('.');
				// Cuts the URI from "CarIcon_" up to the last dot and turns ';' into '#':
				// ".../CarIcon_Sedan;2.png" becomes "CarIcon_Sedan#2", giving group "Sedan" and
				// index "#2".
				string				name		= ret[i].Substring(indexStart, indexEnd - indexStart);
				name							= name.Replace(';', '#');
				ret[i]							= name;
			}
			return ret;
		}
		private static List<BitmapImage>	GetIcons()
		{
			List<BitmapImage>	ret = new List<BitmapImage>();
			foreach (var name in GetIconNames())
			{
				ret.Add(GetIcon(name));
			}
			return ret;
		}

		public static BitmapImage		GetIcon(string resourceKey)
		{
			return (BitmapImage)Application.Current.FindResource(resourceKey);
		}

		#endregion
	}
}

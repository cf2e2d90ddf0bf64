/*
 * Builds a list cell template that shows each pilot's image and name, and declares the shape that
 * pilot JSON is read into.
 */
using Newtonsoft.Json;
using DalneRia.Models;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalneRia.Pages
{
	public partial class Schedule : ContentPage
	{
		private DataTemplate CreatePilotTemplate()
		{
			return new DataTemplate(() =>
			{
				var cell = new ImageCell();
				// Bindings resolve against each item, so items need PilotImage and PilotName
				// properties.
				cell.SetBinding(ImageCell.ImageSourceProperty, "PilotImage");
				cell.SetBinding(TextCell.TextProperty, "PilotName");
				cell.TextColor = Color.Blue;
				return cell;
			});
		}

		public class RootObject
		{
			/// <summary>
			/// Maps the JSON key Table onto this list.
			/// </summary>
			[JsonProperty("Table")]
			public List<Models.Pilot> pilots { get; set; }
		}
	}
}

/*
 * Contract for one data-entry row: it builds its view, holds a key and value, raises ItemChanged,
 * and tracks mandatory and filled state.
 */
using System;
using Android.Views;

namespace Torvotor.App.Android.Adapters.DataInput
{
    public interface IDataInput
	{
		View GetView (View convertView, out View actionableView);
		String Key{ get; }
		Object Value{ get; set; }
		event EventHandler ItemChanged;

		Boolean IsMandatory{ get; set; }
		Boolean IsFilled{ get; set; }
		Boolean HasAnActionableView{ get; }
	}
}

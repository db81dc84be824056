/*
 * Binds a list of consumed materials to rows of a label and an editable quantity, and writes each
 * edit back into its MaterialData. Recycled rows keep one TextChanged handler. The row's EditText
 * tag always points at the item it currently shows, so edits reach the right entry, and listeners
 * learn of them through ItemChanged.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using Torvotor.App.Android.Model;
using Torvotor.App.Android.Model.Materials;

namespace Torvotor.App.Android.Adapters
{
	public class ConsumedAssetAdapter : BaseAdapter<MaterialData>
	{
		private readonly Context context;
		private readonly List<MaterialData> items;
		
		public event EventHandler ItemChanged;
	
		public ConsumedAssetAdapter(Context context, List<MaterialData> items) {
			this.context = context;
			this.items = items;
		}
		
		public override long GetItemId(int position) {
			return position;
		}
		
		public override View GetView(int position, View convertView, ViewGroup parent) {
			MaterialData item = this[position];
			bool isNewView = convertView == null;
			if (convertView == null) {
				LayoutInflater inflater = LayoutInflater.From(context);
				convertView = inflater.Inflate(Resource.Layout.ConsumedAssetInstallationForm, null);
			}
				
			TextView typeTextView = convertView.FindViewById<TextView>(Resource.Id.textViewLabel);
			typeTextView.Text = item.AssetType.Caption;
				
			EditText valueEditText = convertView.FindViewById<EditText>(Resource.Id.ConsumedValue);
			// The tag is replaced before Text is set. The TextChanged raised by that assignment
			// then writes into the newly bound item, not the row's previous one.
			valueEditText.Tag = new Holder<MaterialData>(item);
			
			if(item.Value != null)
			{
				valueEditText.Text = item.Value.ToString();
			}
			else
			{
				valueEditText.Text = string.Empty;
			}

			if(item.AssetType.DynamicProperties.ContainsKey("UNIT"))
			{
				// The UNIT property is shown as the hint, so the unit stays visible while the
				// field is empty.
				valueEditText.Hint = item.AssetType.DynamicProperties["UNIT"].Value;
			}

			// The handler is attached only when the view is first inflated. Attaching it on every
			// rebind would stack handlers on recycled rows.
			if(isNewView)
				valueEditText.TextChanged+=quantityChanged;
			return convertView;
		}

		public override int Count {
			get {
				if(items != null){
					return items.Count;
				}
				return 0;
			}
		}
		
		public override MaterialData this[int position] {
			get {
				return items[position];
			}
		}
		
		private void quantityChanged(object sender, TextChangedEventArgs textChangedEventArgs) {
			EditText editText = (EditText) sender;
			MaterialData materialData = ((Holder<MaterialData>) editText.Tag).Value;
			
			if(!string.IsNullOrEmpty(editText.Text))
			{
				// The value is stored as the raw text. An empty field sets it back to null,
				// matching the empty text that GetView shows for a null value.
				materialData.Value = editText.Text;
			}
			else
			{
				materialData.Value = null;
			}
			
			if(ItemChanged != null)
				ItemChanged(this, new EventArgs());
		}
	}
}

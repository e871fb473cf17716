using System;
using System.Collections;
using System.ComponentModel;

namespace CyveDex.Controls
{
	/// <summary>
	/// A collection of sub objects that passes their property changes and object searches on as
	/// its own, and raises PropertyChanged when an item is added or removed.
	/// </summary>
	public class SubObjectCollection : CollectionBase
	{
		public event PropertyChangedEventHandler PropertyChanged;
		public event ObjectSearchEventHandler ObjectSearch;

		#region Item events

		private void Hook(object item)
		{
			((SubObject)item).PropertyChanged	+= new PropertyChangedEventHandler(OnItemPropertyChanged);
			((SubObject)item).ObjectSearch		+= new ObjectSearchEventHandler(OnItemObjectSearch);
		}

		private void Unhook(object item)
		{
			((SubObject)item).PropertyChanged	-= new PropertyChangedEventHandler(OnItemPropertyChanged);
			((SubObject)item).ObjectSearch		-= new ObjectSearchEventHandler(OnItemObjectSearch);
		}

		private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if(PropertyChanged!=null) PropertyChanged(sender, e);
		}

		private void OnItemObjectSearch(object sender, ObjectSearchEventArgs e)
		{
			if(ObjectSearch!=null) ObjectSearch(sender, e);
		}

		protected void OnPropertyChanged(string name)
		{
			if(PropertyChanged!=null) PropertyChanged(this, new PropertyChangedEventArgs(name));
		}

		protected override void OnInsertComplete(int index, object value)
		{
			Hook(value);
			OnPropertyChanged("Items");
		}

		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			Unhook(oldValue);
			Hook(newValue);
			OnPropertyChanged("Items");
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			Unhook(value);
			OnPropertyChanged("Items");
		}

		protected override void OnClear()
		{
			foreach(object item in List) Unhook(item);
		}

		protected override void OnClearComplete()
		{
			OnPropertyChanged("Items");
		}

		#endregion

		public void Connect()
		{
			foreach(SubObject item in List) item.Connect();
		}

		public void Disconnect()
		{
			foreach(SubObject item in List) item.Disconnect();
		}

		/// <summary>
		/// True when the collection holds as many items as a new collection of its type, each in
		/// its default state.
		/// </summary>
		public bool IsDefaultState()
		{
			SubObjectCollection newCollection = (SubObjectCollection)Activator.CreateInstance(GetType());
			if(Count!=newCollection.Count) return(false);
			foreach(SubObject item in List)
				if(!item.IsDefaultState()) return(false);
			return(true);
		}
	}
}

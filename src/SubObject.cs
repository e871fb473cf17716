using System.ComponentModel;

namespace CyveDex.Controls
{
	/// <summary>
	/// Base of the objects a control is made of, such as its scale and needles. They raise their
	/// property changes and object searches through the control.
	/// </summary>
	[TypeConverter(typeof(ObjectTypeConverter))]
	public class SubObject
	{
		public event PropertyChangedEventHandler PropertyChanged;
		public event ObjectSearchEventHandler ObjectSearch;

		protected void OnPropertyChanged(string name)
		{
			if(PropertyChanged!=null) PropertyChanged(this, new PropertyChangedEventArgs(name));
		}

		protected void OnObjectSearch(ObjectSearchEventArgs e)
		{
			if(ObjectSearch!=null) ObjectSearch(this, e);
		}

		public virtual void Connect()
		{
		}

		public virtual void Disconnect()
		{
		}

		/// <summary>
		/// True when no public property differs from its default value.
		/// </summary>
		public bool IsDefaultState()
		{
			foreach(PropertyDescriptor property in TypeDescriptor.GetProperties(this))
			{
				DefaultValueAttribute defaultValue = (DefaultValueAttribute)property.Attributes[typeof(DefaultValueAttribute)];
				if(defaultValue!=null && !object.Equals(defaultValue.Value, property.GetValue(this))) return(false);
			}
			return(true);
		}
	}
}

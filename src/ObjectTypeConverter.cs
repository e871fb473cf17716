using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;

namespace CyveDex.Controls
{
	/// <summary>
	/// Lets the designer write a sub object as a call to its parameterless constructor, followed by
	/// its properties.
	/// </summary>
	public class ObjectTypeConverter : ExpandableObjectConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if(destinationType==typeof(InstanceDescriptor)) return(true);
			return(base.CanConvertTo(context, destinationType));
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// Not complete, so the designer then writes the properties that are not at their
			// default values.
			if(destinationType==typeof(InstanceDescriptor))
			{
				ConstructorInfo ctor = value.GetType().GetConstructor(Type.EmptyTypes);
				return(new InstanceDescriptor(ctor, null, false));
			}
			return(base.ConvertTo(context, culture, value, destinationType));
		}
	}
}

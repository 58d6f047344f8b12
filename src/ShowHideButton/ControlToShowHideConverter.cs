using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.Design;

namespace Solvovik.HTMLControls.Design
{
	/// <summary>
	/// This converter provides the list of controls on the current container of the control that
	/// is passed to the constructor of the class.
	/// </summary>
	public class ControlListConverter : TypeConverter
	{
		public ControlListConverter()
		{
		}

		// Check for string conversion
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			// Only strings are accepted, so the property grid can pass the typed ID or the one
			// picked from the list.
			if (sourceType == typeof(string))
			{
				return true;
			}

			return false;
		}

		// Converts a string value to value (if it is valid !)
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			// Null becomes an empty string, which the button treats as having no target.
			if (value == null)
			{
				return string.Empty;
			}
			if (value.GetType() == typeof(string))
			{
				return value;
			}

			throw base.GetConvertFromException(value);
		}
		
		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) 
		{
			string[] values = null;
			
			if (context != null)
			{
				// Get the current control and container
				IComponent ctl = context.Instance as IComponent;
				if (ctl != null)
				{
					// The options are the IDs of controls under the button's Parent, so the
					// context instance must be a ShowHideButton.
					ControlCollection ctlCollection = ((ShowHideButton)ctl).Parent.Controls;

					ArrayList names = new ArrayList();

					// Get all the names of the controls into an array list that will be returned as option values
					if (ctlCollection.Count != 0)
					{
						string name = ((ShowHideButton)ctl).ID;
					
						IEnumerator controls = ctlCollection.GetEnumerator();
						while (controls.MoveNext())
						{
							Control sibling = (Control)controls.Current;
							// Controls shouldn't contain themselves in the first place.
							if (sibling.ID != name)
							{
								names.Add(sibling.ID);
							}
						}

						values = (string[])names.ToArray(Type.GetType("System.String"));
					}
				}
				// No options ?
				if (values == null)
				{
					// With no siblings an empty array is used, so Sort gets an array and the
					// dropdown is empty.
					values = new string[] {};
				}
				// Sorting gives the dropdown an alphabetical list of IDs.
				Array.Sort(values);
			}
			return new TypeConverter.StandardValuesCollection(values);
		}

		// Returning false means the list is not exclusive, so other values may be typed in as well.
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) 
		{
			return false;
		}

		// List of values is selected from the variety of controls, thus it is supported.
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			if (context != null)
			{
				if (context.Instance is IComponent)
				{
					return true;
				}
			}
			return false;
		}
	}

}

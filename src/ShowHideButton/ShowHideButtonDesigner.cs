using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;

[assembly: TagPrefix("Solvovik.HTMLControls", "Solvovik.HTMLControls")]

namespace Solvovik.HTMLControls.Design
{
	/// <summary>
	/// This class type converts a control into DesignTime HTML. It also filters the properties
	/// that the user gets to see.
	/// </summary>
	public class ShowHideButtonDesigner : System.Web.UI.Design.ControlDesigner
	{
		private ShowHideButton ctl;
		
		/// <summary>
		/// Initializes the designer by setting the control that is being designed.
		/// </summary>
		/// <param name="component">The component that is being designed.</param>
		public override void Initialize(IComponent component)
		{
			// The Designer attribute attaches this designer only to ShowHideButton, and any other
			// component fails this cast.
			this.ctl = (ShowHideButton)component;
			
			base.Initialize(component);
		}
		
		/// <summary>
		/// Gets/ sets the ControlToShowHide property.
		/// </summary>
		public string ControlToShowHide
		{
			get
			{
				return this.ctl.ControlToShowHide;
			}
			set
			{
				this.ctl.ControlToShowHide = value;
			}
		}
		
		protected override void PreFilterProperties(IDictionary properties)
		{
		
			// Base runs first so the ControlToShowHide descriptor exists before it is replaced.
			base.PreFilterProperties(properties);

			PropertyDescriptor oldProperty = (PropertyDescriptor)properties["ControlToShowHide"];
			if (oldProperty != null)
			{
				Attribute[] attributes = new Attribute[1];
				attributes[0] = new TypeConverterAttribute(typeof(ControlListConverter));

				// The copy is created on the designer type with ControlListConverter added. The
				// property grid then shows a dropdown of sibling IDs and reads and writes through
				// the designer's ControlToShowHide, which forwards to the control.
				PropertyDescriptor newProp = TypeDescriptor.CreateProperty(GetType(), oldProperty, attributes);
				properties["ControlToShowHide"] = newProp;
			}
		}
		
		/// <summary>
		/// Draws itself, instead of drawing the control so the user can pinpoint the control with ease.
		/// </summary>
		/// <returns>The HTML code representing the design time presentation of the control.</returns>
		public override string GetDesignTimeHtml()
		{
			ShowHideButton ctl = (ShowHideButton)Component;
			if (ctl.Text != "" && ctl.Text != null)
			{
				// At design time this shows a plain Button with the same text, without the hidden
				// field or the scripts.
				System.Web.UI.WebControls.Button btn = new Button();
				System.IO.StringWriter sw = new System.IO.StringWriter();
				System.Web.UI.HtmlTextWriter htw = new HtmlTextWriter(sw);
				btn.Text = ctl.Text;
				btn.RenderControl(htw);
				return sw.ToString();
			} 
			else 
			{
				// With no text, the designer's empty placeholder is shown.
				return GetEmptyDesignTimeHtml();
			}
		}
		
	}
}

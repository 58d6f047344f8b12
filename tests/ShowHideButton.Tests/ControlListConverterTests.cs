/*
 * Tests the design-time converter that offers a ShowHideButton the IDs of its sibling controls. A
 * minimal type descriptor context carries the button as Instance. The converter reads the button's
 * parent's controls, leaves the button out and returns the other IDs sorted. ConvertFrom accepts
 * only strings.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Web.UI.WebControls;
using Solvovik.HTMLControls.Design;
using Xunit;

namespace Solvovik.HTMLControls.Tests
{
	public class ControlListConverterTests
	{
		/// <summary>
		/// The context a property grid hands to the converter: only its Instance is read.
		/// </summary>
		private class Context : ITypeDescriptorContext
		{
			public Context(object instance)
			{
				Instance = instance;
			}

			/// <summary>
			/// The converter reads the button from here. A string Instance or a null context gets
			/// no standard values.
			/// </summary>
			public object Instance { get; }
			public IContainer Container => null;
			public PropertyDescriptor PropertyDescriptor => null;
			public void OnComponentChanged() { }
			public bool OnComponentChanging() => true;
			public object GetService(Type serviceType) => null;
		}

		private readonly ControlListConverter converter = new ControlListConverter();

		[Fact]
		public void StandardValuesAreTheSiblingIdsSortedWithoutTheButton()
		{
			Panel parent = new Panel();
			ShowHideButton button = new ShowHideButton();
			button.ID = "Toggle";
			parent.Controls.Add(new Label { ID = "Notes" });
			parent.Controls.Add(button);
			parent.Controls.Add(new Panel { ID = "Details" });

			// Notes is added before Details, so this expected order shows the IDs are sorted
			// rather than kept in child order.
			Assert.Equal(new[] { "Details", "Notes" }, converter.GetStandardValues(new Context(button)).Cast<string>());
			Assert.True(converter.GetStandardValuesSupported(new Context(button)));
			Assert.False(converter.GetStandardValuesSupported(new Context("Toggle")));
			Assert.False(converter.GetStandardValuesSupported(null));
		}

		[Fact]
		public void ConvertFromTakesStringsOnly()
		{
			Assert.Equal("Details", converter.ConvertFrom("Details"));
			Assert.Throws<NotSupportedException>(() => converter.ConvertFrom(42));
		}
	}
}

using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using System.Drawing;

namespace Solvovik.HTMLControls
{
	/// <summary>
	/// This control shows a show/hide button. When the button is selected by the user, the Control specified 
	/// in the ControlToShowHide property is shown or hidden. It is derived from the Button class.
	/// </summary>
	[ToolboxData("<{0}:ShowHideButton runat=server></{0}:ShowHideButton>")]
	[System.Drawing.ToolboxBitmap(typeof(System.Drawing.Bitmap)), System.ComponentModel.Designer(typeof(Solvovik.HTMLControls.Design.ShowHideButtonDesigner))]
	
	public class ShowHideButton : Button
	{
		/// <summary>
		/// Creates a new instance of the show hide button class and sets the initial state as Visible by default.
		/// </summary>
		public ShowHideButton()
		{
			// This matches both the getter's fallback and the DefaultValue attribute.
			InitialState = states.Visible;
		}
		/// <summary>
		/// The name of the control to show or hide.
		/// </summary>
		[DefaultValue(""), Bindable(true), Category("Attributes"),
		Description("The name of the control to show or hide.")]
		public string ControlToShowHide
		{
			get
			{
				object name = ViewState["ControlToShowHide"];
				// An empty string means no target, and OnPreRender then registers nothing for this
				// button.
				if (name != null) 
				{
					return((string)name);
				} 
				else 
				{
					return("");
				}
			}
			set
			{
				ViewState["ControlToShowHide"] = value;
			}
		}
		
		/// <summary>
		/// Alternative text to be displayed when the button is in Hidden state
		/// </summary>
		[DefaultValue(""), Bindable(true), Category("Attributes"),
		Description("Alternative text to be displayed when the button is in Hidden state.")]
		public string AlternativeText
		{
			get
			{
				object name = ViewState["AlternativeText"];
				// An empty string makes OnPreRender reuse Text as the hidden-state caption.
				if (name != null) 
				{
					return((string)name);
				} 
				else 
				{
					return("");
				}
			}
			set
			{
				ViewState["AlternativeText"] = value;
			}
		}
		
		/// <summary>
		/// Gets / sets the starting state of the element that the button controls.
		/// </summary>
		[DefaultValue(states.Visible), Category("Attributes"), Bindable(true),
		Description("Starting state of the element that the button controls.")]
		public states InitialState
		{
			get
			{
				object initialState = ViewState["InitialState"];
				if (initialState != null)
				{
					return((states)initialState);
				}
				else
				{
					return(ShowHideButton.states.Visible);
				}
			}
			set
			{
				ViewState["InitialState"] = value;
			}
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether the control retains it's state after the postback.
		/// </summary>
		[DefaultValue(false), Category("Attributes"), Bindable(true),
		Description("Gets or sets a value indicating whether the control retains it's state after the postback.")]
		public bool PersistState
		{
			get
			{
				object setting = ViewState["PersistState"];
				if (setting != null)
				{
					// When this is unset, the posted-back state is ignored and InitialState is
					// used on every request.
					return((bool)setting);
				}
				else
				{
					return false;
				}
			}
			set
			{
				ViewState["PersistState"] = value;
			}
		}
		/// <summary>
		/// Add the attributes to be rendered as seen below :
		/// <input name="valami" type="button" id="valami" value="Button" onclick="javascript:showHideButton(this);return false">
		/// </summary>
		/// <param name="writer">The writer that will be used to add the attributes to</param>
		protected override void AddAttributesToRender(HtmlTextWriter writer) 
		{
			// Add javascript events first
			writer.AddAttribute(HtmlTextWriterAttribute.Onclick.ToString(), GetAttributes(), true);
			// Set the input type to a plain button
			writer.AddAttribute(HtmlTextWriterAttribute.Type.ToString(), "button", true);
			// Type "button" and an onclick that returns false keep a click from submitting the
			// form. Base then adds the remaining button attributes.
			base.AddAttributesToRender(writer);
		}
		/// <summary>
		/// Adds a hidden input field where the state will persist. This field is added always. If
		/// PersistState is false, the value of this field will always be default.
		/// </summary>
		/// <param name="output"></param>
		protected override void Render(HtmlTextWriter output) 
		{
			object state;
			// The hidden field is written just before the button. The client script writes
			// 'Hidden' or 'Visible' into it, and a postback sends that value back under ClientID +
			// "_CState".
			if (Page.IsPostBack) 
			{
				if (PersistState)
				{
					// This is null when the request carried no such field, and InitialState is
					// used instead.
					state = Page.Request.Params.Get(this.ClientID + "_CState");
					if (state != null) 
					{
						// The posted value comes from the request, so it is attribute-encoded
						// before being echoed.
						output.Write("<input type=\"hidden\" name=\"" + this.ClientID + "_CState\" id=\"" + this.ClientID + "_CState\" value=\"" + HttpUtility.HtmlAttributeEncode(state.ToString()) + "\">");
					} 
					else
					{
						output.Write("<input type=\"hidden\" name=\"" + this.ClientID + "_CState\" id=\"" + this.ClientID + "_CState\" value=\"" + InitialState.ToString() + "\">");
					}
				}
				else
				{
					output.Write("<input type=\"hidden\" name=\"" + this.ClientID + "_CState\" id=\"" + this.ClientID + "_CState\" value=\"" + InitialState.ToString() + "\">");
				}
			} 
            else 
			{
				output.Write("<input type=\"hidden\" name=\"" + this.ClientID + "_CState\" id=\"" + this.ClientID + "_CState\" value=\"" + InitialState.ToString() + "\">");
			}
			base.Render(output);
		}

		/// <summary>
		/// Event fired before the control is rendered.
		/// </summary>
		/// <param name="e">A standard EventArgs</param>
		protected override void OnPreRender(EventArgs e)
		{
			// Only write this once.
			if(!this.Page.IsStartupScriptRegistered("ShowHideButton_Startup"))
			{
				// This startup script is registered once per page and serves every button. It runs
				// after load. Any button whose state is not 'Visible' gets toggled once with
				// isStart set to true, which hides its target.
				StringBuilder sb = new StringBuilder(1000);
				
				sb.Append("\n<script language=JavaScript>\n");
				sb.Append("\tvar i;\n");
				sb.Append("\tfor (i = 0; i < ShowHideButtons_State.length; i++) {\n");
				sb.Append("\t\tif (ShowHideButtons_State[i] != 'Visible') {\n");
				sb.Append("\t\t\tif (document.all) {\n");
				sb.Append("\t\t\t\tshowHideButton(document.all[ShowHideButtons[i]], true);\n");
				sb.Append("\t\t\t}\n");
				sb.Append("\t\t\telse if (document.getElementById) {\n");
				sb.Append("\t\t\t\tshowHideButton(document.getElementById(ShowHideButtons[i]), true);\n");
				sb.Append("\t\t\t}\n");
				sb.Append("\t\t}\n");
				sb.Append("\t}\n");
				sb.Append("</script>\n");
		
				// Regiter the startup script. This will run after the page is loaded.
				this.Page.RegisterStartupScript("ShowHideButton_Startup", sb.ToString());
			}
			// Only write this once
			if(!this.Page.IsClientScriptBlockRegistered("ShowHideButton_Script"))
			{
				// The shared click handler is also registered only once. It finds the clicked
				// button by comparing elements against ShowHideButtons[i] and uses index i in
				// every array. This means all five arrays must hold exactly one entry per button,
				// in the same order.
				StringBuilder sb = new StringBuilder(1000);
				
				sb.Append("\n<script language=JavaScript>\nfunction showHideButton(sourceCtl, isStart) {\n");
				// If no button on the page had a target, the arrays are never declared and the
				// handler does nothing.
				sb.Append("\tif (typeof(ShowHideButtons) == 'undefined') return;\n");
				sb.Append("\tif (typeof(ShowHideButtons_Ctl) == 'undefined') return;\n");
				sb.Append("\tif (typeof(ShowHideButtons_Text) == 'undefined') return;\n");
				sb.Append("\tif (typeof(ShowHideButtons_AText) == 'undefined') return;\n");
				sb.Append("\tvar i, bType;\n");
				sb.Append("\tif (document.all) {\n");
				sb.Append("\t\tfor (i = 0; i < ShowHideButtons.length; i++) {\n");
				sb.Append("\t\t\tif (typeof(document.all[ShowHideButtons_Ctl[i]]) != 'undefined') {\n");
				sb.Append("\t\t\t\tif (document.all[ShowHideButtons[i]] == sourceCtl) {\n");
				// An empty display counts as visible, so a target with no inline style is hidden
				// on the first click.
				sb.Append("\t\t\t\t\tif (document.all[ShowHideButtons_Ctl[i]].style.display == 'inline' || document.all[ShowHideButtons_Ctl[i]].style.display == '') {\n");
				sb.Append("\t\t\t\t\t\tdocument.all[ShowHideButtons_Ctl[i]].style.display = 'none';\n");
				sb.Append("\t\t\t\t\t\tsourceCtl.value = ShowHideButtons_AText[i];\n");
				sb.Append("\t\t\t\t\t\tdocument.all[ShowHideButtons[i] + '_CState'].value = 'Hidden';\n");
				sb.Append("\t\t\t\t\t} else {\n");
				sb.Append("\t\t\t\t\t\tdocument.all[ShowHideButtons_Ctl[i]].style.display = 'inline';\n");
				sb.Append("\t\t\t\t\t\tsourceCtl.value = ShowHideButtons_Text[i];\n");
				sb.Append("\t\t\t\t\t\tdocument.all[ShowHideButtons[i] + '_CState'].value = 'Visible';\n");
				sb.Append("\t\t\t\t\t}\n");
				sb.Append("\t\t\t\t}\n");
				sb.Append("\t\t\t}\n");
				sb.Append("\t\t}\n");
				sb.Append("\t}\n");
				sb.Append("\telse if (document.getElementById) {\n");
				sb.Append("\t\tfor (i = 0; i < ShowHideButtons.length; i++) {\n");
				sb.Append("\t\t\tif (typeof(document.getElementById(ShowHideButtons_Ctl[i])) != 'undefined') {\n");
				sb.Append("\t\t\t\tif (document.getElementById(ShowHideButtons[i]) == sourceCtl) {\n");
				sb.Append("\t\t\t\t\tif (document.getElementById(ShowHideButtons_Ctl[i]).style.display == 'inline') {\n");
				sb.Append("\t\t\t\t\t\tdocument.getElementById(ShowHideButtons_Ctl[i]).style.display = 'none';\n");
				sb.Append("\t\t\t\t\t\tsourceCtl.value = ShowHideButtons_AText[i];\n");
				sb.Append("\t\t\t\t\t\tdocument.getElementById(ShowHideButtons[i] + '_CState').value = 'Hidden';\n");
				// Any display other than 'inline' or 'none' also counts as visible and is hidden,
				// which matches the document.all branch.
				sb.Append("\t\t\t\t\t} else if (document.getElementById(ShowHideButtons_Ctl[i]).style.display == 'none') {\n");
				sb.Append("\t\t\t\t\t\tdocument.getElementById(ShowHideButtons_Ctl[i]).style.display = 'inline';\n");
				sb.Append("\t\t\t\t\t\tsourceCtl.value = ShowHideButtons_Text[i];\n");
				sb.Append("\t\t\t\t\t\tdocument.getElementById(ShowHideButtons[i] + '_CState').value = 'Visible';\n");
				sb.Append("\t\t\t\t\t} else {\n");
				sb.Append("\t\t\t\t\t\tdocument.getElementById(ShowHideButtons_Ctl[i]).style.display = 'none';\n");
				sb.Append("\t\t\t\t\t\tsourceCtl.value = ShowHideButtons_AText[i];\n");
				sb.Append("\t\t\t\t\t\tdocument.getElementById(ShowHideButtons[i] + '_CState').value = 'Hidden';\n");
				sb.Append("\t\t\t\t\t}\n");
				sb.Append("\t\t\t\t}\n");
				sb.Append("\t\t\t}\n");
				sb.Append("\t\t}\n");
				sb.Append("\t}\n");
				// Startup calls pass isStart because there is no click event to cancel then.
				sb.Append("\tif (!isStart) {\n");
				sb.Append("\t\twindow.event.cancelBubble = true;\n");
				sb.Append("\t\twindow.event.returnValue = false;\n");
				sb.Append("\t}\n");
				sb.Append("}\n");
				sb.Append("</script>\n");
		
				// Register the client side script.
				this.Page.RegisterClientScriptBlock("ShowHideButton_Script", sb.ToString());
			}
			
			// Every path below registers one entry in each of the five arrays, which keeps the
			// indices aligned. A conditional registration would shift every later button's
			// entries.
			if(ControlToShowHide != "") 
			{
				// Find the control that needs showing and hiding
				Control targetCtl = this.NamingContainer.FindControl(ControlToShowHide);
				if(targetCtl == null) 
				{
					throw new InvalidOperationException("ControlToShowHide: '" + ControlToShowHide + "' is not found in the NamingContainer.");
				}
				
				// Register the name of the button, as seen on the client side.
				this.Page.RegisterArrayDeclaration("ShowHideButtons", "'" + this.ClientID +"'");
				
				// Register the target control, as seen on the client side
				this.Page.RegisterArrayDeclaration("ShowHideButtons_Ctl", "'" + targetCtl.ClientID + "'");
				
				// Register the text of the button, as seen on the client side.
				this.Page.RegisterArrayDeclaration("ShowHideButtons_Text", "'" + EscapeScript(this.Text) + "'");
				
				// If an alternative text is specified, use it...
				if (AlternativeText != "")
				{
						this.Page.RegisterArrayDeclaration("ShowHideButtons_AText", "'" + EscapeScript(AlternativeText) + "'");
				} 
				else 
				{
					// ..else use the default text.
					this.Page.RegisterArrayDeclaration("ShowHideButtons_AText", "'" + EscapeScript(this.Text) + "'");
				}
				
				// Check if the page is posted back
				if(this.Page.IsPostBack)
				{
					// If the PersistState is true, registrer the previously returned value.
					if(PersistState) 
					{
						object state = this.Page.Request.Params.Get(this.ClientID + "_CState");
						
						// If this is the first time the page is loaded, there is no returned value, so register
						// the initial state as set by the user.
						if(state != null) 
						{
							// The posted value is escaped because it comes from the request and
							// not from the control.
							this.Page.RegisterArrayDeclaration("ShowHideButtons_State", "'" + EscapeScript(state.ToString()) + "'");
						} 
						else 
						{
							this.Page.RegisterArrayDeclaration("ShowHideButtons_State", "'" + InitialState.ToString() + "'");
						}
					} 
					else 
					{
						this.Page.RegisterArrayDeclaration("ShowHideButtons_State", "'" + InitialState.ToString() + "'");
					}
				} 
				else 
				{
					// Or if the page is not posted back, register the initial state as set by the user.
					this.Page.RegisterArrayDeclaration("ShowHideButtons_State", "'" + InitialState.ToString() + "'");
				}
			}
			base.OnPreRender(e);
		}

		/// <summary>
		/// Escapes a value so it can be placed inside a single quoted javascript string.
		/// </summary>
		private static string EscapeScript(string value)
		{
			if (value == null)
			{
				return "";
			}
			// Backslashes are doubled first so the backslashes added for quotes are not doubled
			// again. For example, It's becomes It\'s. Turning "<" into \x3C keeps a "</script>" in
			// the text from closing the script block.
			return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("<", "\\x3C");
		}
		
		/// <summary>
		/// Gets the complete attributes that will be placed into each javascript attributes.
		/// </summary>
		internal string GetAttributes()
		{
			StringBuilder sb = new StringBuilder();

			// Add the javascript function
			sb.Append("javascript:showHideButton(this);return false");
			// The trailing return false cancels the button's default action, so a click never
			// posts back.
			return sb.ToString();
		}
		
		/// <summary>
		/// The possible states of the element that the button controls.
		/// </summary>
		public enum states
		{
			/// <summary>
			/// Member names go through ToString into the hidden field and the script arrays. The
			/// script compares them with 'Visible' and 'Hidden', so renaming a member breaks the
			/// client side.
			/// </summary>
			Hidden,
			Visible
		}
	}
}

<%@ Page Language="C#" %>
<%@ Register TagPrefix="solvovik" Namespace="Solvovik.HTMLControls" Assembly="ShowHideButton" %>
<!DOCTYPE html>
<html>
<head><title>ShowHideButton example</title></head>
<body>
	<form id="Form" runat="server">
		<solvovik:ShowHideButton ID="Toggle" runat="server" Text="Hide details" AlternativeText="Show details" PersistState="true" ControlToShowHide="Details" />
		<asp:Panel ID="Details" runat="server">These are the details.</asp:Panel>
		<solvovik:ShowHideButton ID="Toggle2" runat="server" Text="Hide notes" InitialState="Hidden" ControlToShowHide="Notes" />
		<asp:Panel ID="Notes" runat="server">These are the notes.</asp:Panel>
		<asp:Button ID="Post" runat="server" Text="Post back" />
	</form>
</body>
</html>

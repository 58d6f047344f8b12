/*
 * Runs the example site as a separate process and drives it over HTTP to check what ShowHideButton
 * renders and how its state survives postbacks. ExampleSite is shared by every test of the class
 * through xUnit's class fixture. It finds the example/serve script by walking up from the test
 * output folder, picks a free loopback port, starts the script and polls until the page answers.
 * Dispose stops it with SIGTERM. Field and Array pull hidden input values and script arrays out of
 * the returned HTML with regexes. One test runs PreRender directly instead.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.UI;
using Xunit;

namespace Solvovik.HTMLControls.Tests
{
	/// <summary>
	/// Starts example/serve on a free port for the tests and stops it after them.
	/// </summary>
	public class ExampleSite : IDisposable
	{
		private readonly Process serve;
		public readonly string Url;

		public ExampleSite()
		{
			string root = AppDomain.CurrentDomain.BaseDirectory;
			// Each pass moves one directory up from the output folder until an ancestor contains
			// example/serve.
			while (!File.Exists(Path.Combine(root, "example", "serve")))
			{
				root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
			}
			// Binding to port 0 lets the operating system choose a free port. The listener is
			// stopped at once so that serve can bind the same port.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			Url = "http://127.0.0.1:" + port + "/Default.aspx";
			serve = Process.Start(new ProcessStartInfo("bash", "\"" + Path.Combine(root, "example", "serve") + "\" " + port) { UseShellExecute = false });
			// Polls once a second. The filter catches the WebException only while i is below 120
			// and serve is still running. After 121 failed attempts, or once serve exits, the
			// exception escapes and the fixture fails.
			for (int i = 0; ; i++)
			{
				try
				{
					Get();
					return;
				}
				catch (WebException) when (i < 120 && !serve.HasExited)
				{
					Thread.Sleep(1000);
				}
			}
		}

		public string Get()
		{
			return new WebClient().DownloadString(Url);
		}

		public string Post(NameValueCollection form)
		{
			return System.Text.Encoding.UTF8.GetString(new WebClient().UploadValues(Url, form));
		}

		public void Dispose()
		{
			// Sends SIGTERM through the kill command, then waits for that command and for serve
			// itself to finish.
			Process.Start("kill", "-TERM " + serve.Id).WaitForExit();
			serve.WaitForExit();
		}
	}

	public class ShowHideButtonTests : IClassFixture<ExampleSite>
	{
		private readonly ExampleSite site;

		public ShowHideButtonTests(ExampleSite site)
		{
			this.site = site;
		}

		private static string Field(string page, string name)
		{
			// Expects the name, id, value attribute order of hidden fields. If the field is
			// missing, the failed match yields an empty string.
			return Regex.Match(page, "name=\"" + name + "\" id=\"" + name + "\" value=\"([^\"]*)\"").Groups[1].Value;
		}

		private static string Array(string page, string name)
		{
			// Captures the arguments of a line such as var ShowHideButtons_Ctl = new
			// Array('Details', 'Notes'). The " +" allows padding spaces before the equals sign.
			return Regex.Match(page, "var " + name + " = +new Array\\(([^)]*)\\)").Groups[1].Value;
		}

		[Fact]
		public void FirstRequestRendersButtonsStateFieldsAndScripts()
		{
			string page = site.Get();

			foreach (string[] button in new[] { new[] { "Toggle", "Visible" }, new[] { "Toggle2", "Hidden" } })
			{
				// Each button's hidden _CState field, holding its state, must come immediately
				// before the button input whose onclick calls showHideButton.
				Assert.Matches(new Regex("<input type=\"hidden\" name=\"" + button[0] + "_CState\" id=\"" + button[0] + "_CState\" value=\"" + button[1] + "\">"
					+ "<input onclick=\"javascript:showHideButton\\(this\\);return false\" type=\"button\"[^>]* id=\"" + button[0] + "\"", RegexOptions.IgnoreCase), page);
			}
			// The script and its state loop appear once, even with two buttons. The arrays hold
			// one entry per button, in page order.
			Assert.Single(Regex.Matches(page, "function showHideButton\\("));
			Assert.Single(Regex.Matches(page, "for \\(i = 0; i < ShowHideButtons_State.length; i\\+\\+\\)"));
			Assert.Equal("'Toggle', 'Toggle2'", Array(page, "ShowHideButtons"));
			Assert.Equal("'Details', 'Notes'", Array(page, "ShowHideButtons_Ctl"));
			Assert.Equal("'Hide details', 'Hide notes'", Array(page, "ShowHideButtons_Text"));
			Assert.Equal("'Show details', 'Hide notes'", Array(page, "ShowHideButtons_AText"));
			Assert.Equal("'Visible', 'Hidden'", Array(page, "ShowHideButtons_State"));
		}

		[Fact]
		public void PostbackKeepsThePersistedStateAndResetsTheOther()
		{
			string page = site.Get();
			NameValueCollection form = new NameValueCollection();
			form["__VIEWSTATE"] = Field(page, "__VIEWSTATE");
			form["__EVENTVALIDATION"] = Field(page, "__EVENTVALIDATION");
			// Returning the view state and event validation with the Post button's value makes the
			// server handle this as a postback from that button.
			form["Post"] = "Post back";

			// Without a returned state, the persisting button falls back to its InitialState.
			page = site.Post(form);
			Assert.Equal("Visible", Field(page, "Toggle_CState"));
			Assert.Equal("'Visible', 'Hidden'", Array(page, "ShowHideButtons_State"));

			form["Toggle_CState"] = "Hidden";
			// Toggle keeps the posted Hidden. Toggle2 returns to Hidden despite the posted
			// Visible, because it does not take its state back.
			form["Toggle2_CState"] = "Visible";
			page = site.Post(form);
			Assert.Equal("Hidden", Field(page, "Toggle_CState"));
			Assert.Equal("Hidden", Field(page, "Toggle2_CState"));
			Assert.Equal("'Hidden', 'Hidden'", Array(page, "ShowHideButtons_State"));
		}

		/// <summary>
		/// Exposes the protected OnPreRender so that the ControlToShowHide lookup can run without a
		/// page lifecycle.
		/// </summary>
		private class PreRenderedButton : ShowHideButton
		{
			public void RunPreRender()
			{
				OnPreRender(EventArgs.Empty);
			}
		}

		[Fact]
		public void ControlToShowHideNotInTheNamingContainerFails()
		{
			PreRenderedButton button = new PreRenderedButton();
			button.ControlToShowHide = "X";
			// The Page is the button's naming container and has no control with ID X, so PreRender
			// throws.
			new Page().Controls.Add(button);

			InvalidOperationException e = Assert.Throws<InvalidOperationException>(() => button.RunPreRender());
			Assert.Equal("ControlToShowHide: 'X' is not found in the NamingContainer.", e.Message);
		}
	}
}

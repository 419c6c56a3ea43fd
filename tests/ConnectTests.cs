using System;
using EnvDTE;
using Extensibility;
using VisualStudio;
using Xunit;

namespace Garbeno.RephraseRTLComment.Tests
{
	public class ConnectTests
	{
		/// <summary>
		/// Matches what the host records for AddNamedCommand: the add-in's ProgID, a dot, then the
		/// command's own name.
		/// </summary>
		private const string COMMAND_NAME = "Garbeno.RephraseRTLComment.Connect.Rephraser";

		private static Connect Load(VisualStudioHost p_host)
		{
			Connect connect = new Connect();
			Array custom = new object[0];
			connect.OnConnection(p_host.DTE, ext_ConnectMode.ext_cm_UISetup, p_host.AddIn, ref custom);
			return connect;
		}

		private static bool Exec(VisualStudioHost p_host)
		{
			object varIn = null;
			object varOut = null;
			bool blnHandled = false;
			// A fresh Connect is loaded on each call, so Exec reads and writes this host's
			// selection.
			Load(p_host).Exec(COMMAND_NAME, vsCommandExecOption.vsCommandExecOptionDoDefault, ref varIn, ref varOut, ref blnHandled);
			return blnHandled;
		}

		[Fact]
		public void OnConnection_AtUISetup_RegistersTheCommand()
		{
			VisualStudioHost host = new VisualStudioHost(new string[] { "// שלום world" }, 1, 1);
			Load(host);
			Assert.Equal(new string[] { COMMAND_NAME }, host.CommandNames);
		}

		[Fact]
		public void QueryStatus_ReportsTheCommandEnabledAndLeavesOtherNamesAlone()
		{
			Connect connect = Load(new VisualStudioHost(new string[] { "// שלום world" }, 1, 1));
			vsCommandStatus status = vsCommandStatus.vsCommandStatusUnsupported;
			object commandText = null;
			connect.QueryStatus(COMMAND_NAME, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref commandText);
			Assert.Equal(vsCommandStatus.vsCommandStatusEnabled | vsCommandStatus.vsCommandStatusSupported, status);
			// Reset first, so the next assertion shows that QueryStatus left status untouched for
			// an unknown name rather than carrying over the earlier value.
			status = vsCommandStatus.vsCommandStatusUnsupported;
			connect.QueryStatus("Other.Command", vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref commandText);
			Assert.Equal(vsCommandStatus.vsCommandStatusUnsupported, status);
		}

		[Fact]
		public void Exec_RewritesTheSelectedComment()
		{
			VisualStudioHost host = new VisualStudioHost(new string[] { "{", "\t// שלום world", "\t// עולם hello", "}" }, 2, 3);
			Assert.True(Exec(host));
			Assert.Equal(new string[] { "{", "// world שלום", "// hello עולם", "}" }, host.Lines);
		}

		[Fact]
		public void Exec_LeavesASelectionThatIsNotACommentAsItWas()
		{
			string[] arrLines = new string[] { "\tint intValue = 1; // שלום world" };
			VisualStudioHost host = new VisualStudioHost(arrLines, 1, 1);
			Assert.True(Exec(host));
			Assert.Equal(arrLines, host.Lines);
		}
	}
}

// Does Visual Studio's part: dotnet run --project example -- FILE FIRST LAST opens FILE in the stand-in,
// selects its lines FIRST to LAST, loads the add-in, asks the status of its command and runs it.
using System;
using System.IO;
using EnvDTE;
using Extensibility;
using Garbeno.RephraseRTLComment;
using VisualStudio;

VisualStudioHost host = new VisualStudioHost(File.ReadAllLines(args[0]), int.Parse(args[1]), int.Parse(args[2]));
Connect connect = new Connect();
Array custom = new object[0];
connect.OnConnection(host.DTE, ext_ConnectMode.ext_cm_UISetup, host.AddIn, ref custom);
string strCommandName = host.CommandNames[0];
vsCommandStatus status = vsCommandStatus.vsCommandStatusUnsupported;
object commandText = null;
connect.QueryStatus(strCommandName, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref commandText);
object varIn = null;
object varOut = null;
bool handled = false;
connect.Exec(strCommandName, vsCommandExecOption.vsCommandExecOptionDoDefault, ref varIn, ref varOut, ref handled);
Console.Error.WriteLine(strCommandName + ": status " + status + ", handled " + handled);
Console.WriteLine(string.Join(Environment.NewLine, host.Lines));

// A stand-in for Visual Studio, the host that loads the add-in: it holds one text document as a list
// of lines with a stream selection from line TopLine to line BottomLine (1-based). Only the members of
// DTE, Window, Document, TextSelection, Commands and AddIn that Connect calls are answered; any other
// member throws NotImplementedException naming it.
using System;
using System.Collections.Generic;
using System.Reflection;
using EnvDTE;

namespace VisualStudio
{
	public class VisualStudioHost
	{
		public const string ADDIN_PROG_ID = "Garbeno.RephraseRTLComment.Connect";
		public List<string> Lines;
		public int TopLine;
		public int BottomLine;
		public vsSelectionMode Mode = vsSelectionMode.vsSelectionModeStream;
		public List<string> CommandNames = new List<string>();
		public DTE DTE;
		public AddIn AddIn;

		public VisualStudioHost(IEnumerable<string> p_arrLines, int p_intTopLine, int p_intBottomLine)
		{
			Lines = new List<string>(p_arrLines);
			TopLine = p_intTopLine;
			BottomLine = p_intBottomLine;
			DTE = Create<DTE>();
			AddIn = Create<AddIn>();
		}

		public T Create<T>()
		{
			T obj = DispatchProxy.Create<T, Member>();
			((Member)(object)obj).m_host = this;
			return obj;
		}

		public class Member : DispatchProxy
		{
			internal VisualStudioHost m_host;

			protected override object Invoke(MethodInfo p_method, object[] p_arrArgs)
			{
				VisualStudioHost host = m_host;
				switch (p_method.DeclaringType.Name + "." + p_method.Name)
				{
					case "DTE.get_ActiveWindow": return host.Create<Window>();
					case "DTE.get_Commands": return host.Create<Commands>();
					case "Window.get_Document": return host.Create<Document>();
					case "Document.get_Selection": return host.Create<TextSelection>();
					case "AddIn.get_ProgID": return ADDIN_PROG_ID;
					case "Commands.AddNamedCommand":
						host.CommandNames.Add(((AddIn)p_arrArgs[0]).ProgID + "." + p_arrArgs[1]);
						return null;
					case "TextSelection.get_Text":
						return string.Join(Environment.NewLine, host.Lines.GetRange(host.TopLine - 1, host.BottomLine - host.TopLine + 1));
					case "TextSelection.set_Text":
						string[] arrNewLines = ((string)p_arrArgs[0]).Split(Environment.NewLine);
						host.Lines.RemoveRange(host.TopLine - 1, host.BottomLine - host.TopLine + 1);
						host.Lines.InsertRange(host.TopLine - 1, arrNewLines);
						host.BottomLine = host.TopLine + arrNewLines.Length - 1;
						return null;
					case "TextSelection.get_TopLine": return host.TopLine;
					case "TextSelection.get_BottomLine": return host.BottomLine;
					case "TextSelection.get_Mode": return host.Mode;
					// Formatting is Visual Studio's own work.
					case "TextSelection.SmartFormat":
					case "TextSelection.Tabify":
						return null;
				}
				throw new NotImplementedException(p_method.DeclaringType.Name + "." + p_method.Name);
			}
		}
	}
}

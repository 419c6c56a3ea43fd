/*
 * Reorders the words of a selected C# comment so that mixed right-to-left and Latin text reads in
 * the intended order, as a Visual Studio add-in command. Connect registers the Rephraser command
 * during UI setup and reports it as enabled. When the command runs, it passes the trimmed editor
 * selection to RephraserClass.RephraseComment and writes the result back into the selection.
 * RephraserClass picks the comment marker, splits the text into lines and words, and rebuilds each
 * line by reversing the order of runs of Latin-letter words and runs of other words, while each
 * run keeps its inner order. One-line documentation comments keep their opening and closing tags
 * around the reordered text.
 */
using System;
using Extensibility;
using EnvDTE;

namespace Garbeno.RephraseRTLComment
{
	/// <summary>The object for implementing an Add-in.</summary>
	/// <seealso class='IDTExtensibility2' />
	public class Connect : IDTExtensibility2, IDTCommandTarget
	{
		/// <summary>
		/// Set in OnConnection; Exec checks it for null before reading the active window.
		/// </summary>
		private DTE m_applicationObject;
		private AddIn m_addInInstance;
		
		public Connect() { }

		#region IDTCommandTarget Members

		public void OnConnection(object application, Extensibility.ext_ConnectMode connectMode, object addInInst, ref System.Array custom)
		{
			m_applicationObject = (DTE)application;
			m_addInInstance = (AddIn)addInInst;
			// Visual Studio connects with UI setup once, when the add-in is installed: the command is registered then.
			if (connectMode == Extensibility.ext_ConnectMode.ext_cm_UISetup)
			{
				object[] arrContextGUIDS = new object[] { };
				// QueryStatus and Exec match this command under the name
				// "Garbeno.RephraseRTLComment.Connect.Rephraser"; the context array is empty and
				// the status marks the command supported and enabled.
				m_applicationObject.Commands.AddNamedCommand(m_addInInstance, "Rephraser", "Rephraser", "Rephrases the selected RTL comment", true, 59, ref arrContextGUIDS, (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusEnabled);
			}
		}

		public void OnDisconnection(Extensibility.ext_DisconnectMode disconnectMode, ref System.Array custom) { }
		public void OnAddInsUpdate(ref System.Array custom) { }
		public void OnStartupComplete(ref System.Array custom) { }
		public void OnBeginShutdown(ref System.Array custom) { }

		/// <summary>
		/// Answers only when no text is requested, and only for the Rephraser command; for any
		/// other name the status is left as given.
		/// </summary>
		public void QueryStatus(string commandName, vsCommandStatusTextWanted neededText, ref vsCommandStatus status, ref object commandText)
		{
			if (neededText == vsCommandStatusTextWanted.vsCommandStatusTextWantedNone)
			{
				if (commandName == "Garbeno.RephraseRTLComment.Connect.Rephraser")
			    {
					status = vsCommandStatus.vsCommandStatusEnabled | vsCommandStatus.vsCommandStatusSupported;
				}
			}
		}

		/// <summary>
		/// handled becomes true whenever the Rephraser command runs with a document selection, even
		/// when the text is not a comment and nothing changes; other commands and options leave it
		/// false.
		/// </summary>
		public void Exec(string commandName, vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled)
		{
			handled = false;
			if (executeOption == vsCommandExecOption.vsCommandExecOptionDoDefault)
			{
				if (commandName == "Garbeno.RephraseRTLComment.Connect.Rephraser" && m_applicationObject != null && m_applicationObject.ActiveWindow != null && m_applicationObject.ActiveWindow.Document != null && m_applicationObject.ActiveWindow.Document.Selection != null)
				{
					TextSelection selection = (TextSelection)m_applicationObject.ActiveWindow.Document.Selection;
					string strText = selection.Text.Trim();
					// The check is made on the trimmed text, so leading indentation does not
					// matter; box selections and text not starting with "//" are left untouched.
					if (strText.Length > 0 && strText.StartsWith("//") && selection.Mode == vsSelectionMode.vsSelectionModeStream)
					{
						int intNumOfRows = selection.BottomLine - selection.TopLine;
						string strRephraseComment = RephraserClass.RephraseComment(strText);
						// The rephrased text carries no leading indentation, so SmartFormat and
						// Tabify are run afterwards to re-indent it.
						selection.Text = strRephraseComment;
						selection.SmartFormat();
						selection.Tabify();
					}
					handled = true;
					return;
				}
			}
		}

		#endregion
	}

	/// <summary>
	/// Stateless helpers: only RephraseComment is public, and every other method works on the
	/// strings and arrays it passes down.
	/// </summary>
	public static class RephraserClass
	{
		private const string COMMENT_NORMAL_MARKUP = "//";
		private const string COMMENT_XML_MARKUP = "///";
		private const string BREAK_ROW_START = "<para>";
		private const string BREAK_ROW_END = "</para>";
		public static string RephraseComment(string p_str, bool p_blnAddPara)
		{
			string strRephrasedComment = string.Empty;
			p_str = p_str.Trim();
			string strCommentType = string.Empty;
			// "///" is tested before "//" because every documentation comment also starts with
			// "//".
			if (p_str.StartsWith(COMMENT_XML_MARKUP))
			{
				strCommentType = COMMENT_XML_MARKUP;
			}
			else if (p_str.StartsWith(COMMENT_NORMAL_MARKUP))
			{
				strCommentType = COMMENT_NORMAL_MARKUP;
			}
			// Text ending in ">" is taken as a tagged documentation comment and handled in the
			// next branch; text with neither marker falls through and is returned trimmed.
			if ((strCommentType != string.Empty) && (!p_str.EndsWith(">")))
			{
				if (p_str.Contains(Environment.NewLine))
				{
					// The split is on each character of Environment.NewLine separately, so the
					// empty entries between "\r" and "\n" are dropped by RemoveEmptyEntries, and
					// blank lines of the comment disappear as well.
					string[] arrStr = p_str.Split((Environment.NewLine).ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
					for (int i = 0; i < arrStr.Length; i++)
					{
						// Only the first line is flagged, which decides in RephreaseOneLine
						// whether a "///" marker is written back.
						bool blnIsFirstLine = i == 0;
						arrStr[i] = RephreaseOneLine(arrStr[i].Trim(), p_blnAddPara, strCommentType, blnIsFirstLine);
						strRephrasedComment = strRephrasedComment + arrStr[i] + Environment.NewLine;
					}
					// Removes the newline appended after the last line.
					strRephrasedComment = strRephrasedComment.TrimEnd(Environment.NewLine.ToCharArray());
				}
				else
				{
					strRephrasedComment = RephreaseOneLine(p_str, p_blnAddPara, strCommentType, true);
				}
			}
			// Start Documentation comment
			else if ((strCommentType != string.Empty) && p_str.EndsWith(">"))
			{
				if (!p_str.Contains(Environment.NewLine))
				{
					string strTempString = p_str;
					//Remove the markings "///" and Left Trim
					strTempString = strTempString.TrimStart(strCommentType.ToCharArray()).Trim();
					//Set aside the end markings "</[summary/remarks/exc]>", put back after the text
					int index = strTempString.IndexOf("</");
					// A line ending in ">" with no closing tag, such as an opening tag alone, is
					// returned unchanged.
					if (index < 0)
					{
						return p_str;
					}
					// For "<summary>h1 e1</summary>" this keeps "</summary>" aside and leaves
					// "<summary>h1 e1".
					string strCloseMarking = strTempString.Substring(index, strTempString.Length - index);
					strTempString = strTempString.Substring(0, index);
					//Remove the starts markings "<[summary/remarks/exc] [...]>"
					int indexEndStart = strTempString.IndexOf(">");
					// If no ">" comes before the closing tag, indexEndStart is -1, the start
					// marking is empty and the whole text is reordered.
					string strStartMarking = strTempString.Substring(0, indexEndStart + 1);
					strTempString = strTempString.Substring(indexEndStart + 1);
					//Rephrase the remaining comment text
					string strTempRephrasedText = RephreaseOneLine(strTempString, p_blnAddPara, string.Empty, true);
					strTempRephrasedText = strTempRephrasedText.TrimStart(' ');
					//Mark the comment again togehter with the text
					strRephrasedComment = strCommentType + " " + strStartMarking + strTempRephrasedText + strCloseMarking;
				}
				else
				{
					// A documentation comment of several lines is returned as it was.
					strRephrasedComment = p_str;
				}
			}// END Documentation comment
			else
			{
				// Do nothing!!!
				strRephrasedComment = p_str;
			}
			return strRephrasedComment;
		}

		/// <summary>
		/// Scans the words from last to first, collecting each run of non-Latin words and flushing
		/// it into the next free slots of arrReOrdered in original order. Latin words are inserted
		/// so that each Latin run also keeps its order, which puts the runs themselves in reverse
		/// order. For h1 h2 e1 e2 h3, where e marks a word with a Latin letter, the result is h3 e1
		/// e2 h1 h2. The line then gets its marker and, if p_blnAddPara is set, para tags.
		/// </summary>
		private static string RephreaseOneLine(string p_str, bool p_blnAddPara, string p_strCommentType, bool p_blnIsFirstLine)
		{
			string strOneRephrasedLine = string.Empty;
			// TrimStart removes any number of leading "/" characters, not just the marker's
			// length; with an empty type it trims whitespace instead.
			string strComment = p_str.TrimStart(p_strCommentType.ToCharArray()).Trim();
			// Split the comment by the spaces and saparators, dropping the empty words that spaces in a
			// row leave, which would count as Hebrew words and as free slots
			string[] arrWords = strComment.Split(new char[] { ' ', '-' }, StringSplitOptions.RemoveEmptyEntries);
			string[] arrReOrdered = new string[arrWords.Length];
			// Index of the rightmost word of the pending non-Latin run, recorded when the backward
			// scan meets that run's first word.
			uint intHebWordLastPos = (uint)(arrWords.Length - 1);
			uint intHebWordCount = 0;
			// Count of Latin words already placed from the current Latin run; MoveEngWordToStart
			// inserts the next one ahead of them.
			uint intEngWordsCount = 0;
			// Move all the words hwers the first from eft-To-Right.
			for (int i = arrWords.Length - 1; i >= 0; i--)
			{
				if (CheckIfWordIsEnglish(arrWords[i]))
				{
					// A Latin word ends the pending non-Latin run, which is flushed first so that
					// it lands before this word.
					if (intHebWordCount != 0)
					{
						MoveHebWordsToStart(intHebWordLastPos, intHebWordCount, arrWords, ref arrReOrdered);
						intHebWordCount = 0;
					}
					MoveEngWordToStart(arrWords[i], ref arrReOrdered, intEngWordsCount);
					intEngWordsCount++;
				}
				else
				{
					// A non-Latin word ends the Latin run, so the next Latin word starts a new
					// group.
					intEngWordsCount = 0;
					if (intHebWordCount == 0)
					{
						intHebWordLastPos = (uint)i;
					}
					intHebWordCount++;
				}
			}
			// Flushes a non-Latin run that reaches the first word of the line.
			if (intHebWordCount != 0)
			{
				MoveHebWordsToStart(intHebWordLastPos, intHebWordCount, arrWords, ref arrReOrdered);
				intHebWordCount = 0;
			}
			// End Split and reassamble arrays

			//Add the comment type and spacs
			// Checkint for summary comment - ///
			if (!(p_strCommentType == COMMENT_XML_MARKUP && !p_blnIsFirstLine))
			{
				strOneRephrasedLine = p_strCommentType + " ";
			}
			//Construct the rephrased comment from the reordered comment
			string strTemp = string.Join(" ", arrReOrdered);
			// The tags are added only when requested and when the text holds neither "summary" nor
			// the tag already; the one-argument overload passes false.
			if (p_blnAddPara && !strTemp.Contains("summary") && !strTemp.Trim().Contains(BREAK_ROW_START))
			{
				strOneRephrasedLine += " " + BREAK_ROW_START;
			}
			strOneRephrasedLine += strTemp;
			if (p_blnAddPara && !strTemp.Contains("summary") && !strTemp.Trim().Contains(BREAK_ROW_END))
			{
				strOneRephrasedLine += BREAK_ROW_END;
			}
			return strOneRephrasedLine;
		}

		public static string RephraseComment(string p_str)
		{
			return RephraseComment(p_str, false);
		}

		/// <summary>
		/// Places a Latin word at the first empty slot e. When k earlier words of the same run are
		/// already placed, slots e-k to e-1 shift right by one and the word goes to e-k, ahead of
		/// them. Because the scan runs backwards, this restores the run's order: placing e2 and
		/// then e1 with k=1 gives e1 e2.
		/// </summary>
		private static void MoveEngWordToStart(string p_strEngWord, ref string[] p_arrReOrdered, uint p_intEngWordsByNow)
		{
			int intEmptyPosition = FindFirstEmptySlot(p_arrReOrdered);
			if (p_intEngWordsByNow != 0)
			{
				for (int j = intEmptyPosition - 1; j >= intEmptyPosition - p_intEngWordsByNow; j--)
				{
					p_arrReOrdered[j + 1] = p_arrReOrdered[j];
				}
				//Swap between the new English Word and the Hebrew word
				p_arrReOrdered[intEmptyPosition - p_intEngWordsByNow] = p_strEngWord;
			}
			else
			{
				p_arrReOrdered[intEmptyPosition] = p_strEngWord;
			}
		}

		/// <summary>
		/// Copies the run that ends at p_intHebWordLastPos and holds p_intHebWordCount words into
		/// the next empty slots, in original order; last position 1 and count 2 copy words 0 and 1.
		/// </summary>
		private static void MoveHebWordsToStart(uint p_intHebWordLastPos, uint p_intHebWordCount, string[] p_arrWords, ref string[] p_arrReOrdered)
		{
			int intFirstPosition = FindFirstEmptySlot(p_arrReOrdered);
			uint intFromPosition = p_intHebWordLastPos - p_intHebWordCount + 1;
			for (int j = intFirstPosition; j < intFirstPosition + p_intHebWordCount; j++)
			{
				p_arrReOrdered[j] = p_arrWords[intFromPosition];
				intFromPosition++;
			}
		}

		/// <summary>
		/// Returns the index of the first null or empty slot, or -1 when every slot is filled; an
		/// empty array gives 0.
		/// </summary>
		private static int FindFirstEmptySlot(string[] p_arrReOrdered)
		{
			int intEmptyPosition = 0;
			for (int j = 0; j < p_arrReOrdered.Length; j++)
			{
				if (string.IsNullOrEmpty(p_arrReOrdered[j]))
				{
					intEmptyPosition = j;
					break;
				}
				if (j == (p_arrReOrdered.Length - 1) && intEmptyPosition == 0)
				{
					intEmptyPosition = -1;
				}
			}

			return intEmptyPosition;
		}

		/// <summary>
		/// A word counts as English if it holds at least one ASCII letter A–Z or a–z, so "x1" is
		/// English while "123" or punctuation alone count as the other kind.
		/// </summary>
		private static bool CheckIfWordIsEnglish(string p_strOneWord)
		{
			bool blnResult = false;
			for (int j = 0; !blnResult && j < p_strOneWord.Length; j++)
			{
				if ((p_strOneWord[j] >= 'A' && p_strOneWord[j] <= 'Z') || (p_strOneWord[j] >= 'a' && p_strOneWord[j] <= 'z'))
				{
					blnResult = true;
					break;
				}
			}
			return blnResult;
		}
	}
}

/*
 * Checks RephraserClass.RephraseComment on single strings. The runs of a comment line should come
 * back in reverse order and blank lines should be dropped. Text the method does not rephrase
 * should be returned unchanged.
 */
using System;
using Xunit;

namespace Garbeno.RephraseRTLComment.Tests
{
	public class RephraserClassTests
	{
		[Fact]
		public void RephraseComment_PutsTheRunsInReverseOrder()
		{
			Assert.Equal("// עולם hello world שלום", RephraserClass.RephraseComment("// שלום hello world עולם"));
			// The double space after a does not produce an empty run in the output.
			Assert.Equal("// b c שלום a", RephraserClass.RephraseComment("// a  שלום b c"));
		}

		[Fact]
		public void RephraseComment_WithPara_WrapsTheLine()
		{
			// With the second argument true, the rephrased text is wrapped in para tags, and an
			// extra space is kept before the opening tag.
			Assert.Equal("//  <para>world שלום</para>", RephraserClass.RephraseComment("// שלום world", true));
		}

		[Fact]
		public void RephraseComment_SeveralLines_DropsBlankLinesAndKeepsOnlyTheFirstXmlMarker()
		{
			string strText = "/// שלום world" + Environment.NewLine + Environment.NewLine + "/// עולם hello";
			Assert.Equal("/// world שלום" + Environment.NewLine + "hello עולם", RephraserClass.RephraseComment(strText));
		}

		[Fact]
		public void RephraseComment_OneLineDocumentationComment_KeepsItsTags()
		{
			Assert.Equal("/// <summary>world שלום</summary>", RephraserClass.RephraseComment("/// <summary>שלום world</summary>"));
		}

		[Fact]
		public void RephraseComment_ReturnsWhatItDoesNotRephraseAsItWas()
		{
			string strDocumentation = "/// <summary>" + Environment.NewLine + "/// שלום world" + Environment.NewLine + "/// </summary>";
			foreach (string strText in new string[] { "שלום world", "/// שלום <see cref=\"X\"/>", strDocumentation })
			{
				Assert.Equal(strText, RephraserClass.RephraseComment(strText));
			}
		}
	}
}

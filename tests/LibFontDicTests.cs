using System.IO;
using System.Text;
using UnityEngine;
using UnityLib;
using Xunit;

public class LibFontDicTests
{
	private static LibFontDic Dic(string layout)
	{
		return LibFontDic.Load(new MemoryStream(Encoding.UTF8.GetBytes(layout)), new Texture2D(256, 64), 32, 32);
	}

	[Fact]
	public void CheckStringTurnsAsciiFullWidthAndFlagsMissingGlyphs()
	{
		LibFontDic dic = Dic("ＶｅｒＡ１．０２\nあい");
		bool bForbidden = false;
		Assert.Equal("Ｖｅｒ１．０２、ー", LibFontDic.CheckString("Ver1.02,-", ref bForbidden, dic));
		Assert.False(bForbidden);

		Assert.Equal("あ漢", LibFontDic.CheckString("あ漢", ref bForbidden, dic));
		Assert.True(bForbidden);
	}
}

/*
 * Builds numeric sprite fonts for seven styles and formats numbers as strings with optional
 * thousands commas and colored zero padding. SPRITE_NAME, NUM_COMMA, NUM_WIDTH, NUM_HEIGHT and the
 * category array in Create are parallel, indexed by style. Create loads each style's sprites and
 * registers them with LibFontDic. ConvString and ConvStringULong emit digits from the highest
 * power of ten down, using CountDigit to find where to start.
 */
using UnityEngine;
using UnityLib;

public sealed class Number
{
	//--------------------------------------------------
	// 定数取得系
	//--------------------------------------------------

	/// <summary>
	/// 数字 スプライト名
	/// </summary>
	private static readonly string[] SPRITE_NAME =
	{
		//====================
		// common
		//====================
		"tex_common_no_00_", // 装飾1		32*32
		"tex_common_no_01_", // 装飾2		32*32
		"tex_common_no_02_", // 装飾3小さい	24*24
		"tex_common_no_03_", // line5		24*24
		"tex_common_no_04_", // 装飾4		28*28
		"tex_common_no_05_", // 装飾5		32*32
		"tex_common_no_06_", // 装飾6		34*34
	};

	/// <summary>
	/// カンマが付く数字
	/// </summary>
	private static readonly bool[] NUM_COMMA =
	{
		//====================
		// common
		//====================
		false, // 装飾1		32*32
		false, // 装飾2		32*32
		true, // 装飾3小さい	24*24
		false, // line5		24*24
		true, // 装飾4		28*28
		true, // 装飾5		32*32
		false, // 装飾6		34*34
	};

	/// <summary>
	/// Cell width in pixels per style, passed with NUM_HEIGHT to LibFontDic.CalcNumber.
	/// </summary>
	private static readonly int[] NUM_WIDTH =
	{
		//====================
		// common
		//====================
		32, // 装飾1		32*32
		32, // 装飾2		32*32
		24, // 装飾3小さい	24*24
		24, // line5		24*24
		28, // 装飾4		28*28
		32, // 装飾5		32*32
		34, // 装飾6		34*34
	};

	private static readonly int[] NUM_HEIGHT =
	{
		//====================
		// common
		//====================
		32, // 装飾1		32*32
		32, // 装飾2		32*32
		24, // 装飾3小さい	24*24
		24, // line5		24*24
		28, // 装飾4		28*28
		32, // 装飾5		32*32
		34, // 装飾6		34*34
	};

	//==================================================
	// 生成系
	//==================================================

	/// <summary>
	/// 生成
	/// </summary>
	public static void Create()
	{
		// This order must match the static tables, since index i selects an entry from each of
		// them.
		LibFontDic.E_FONT_DIC_CTG[] allFontDicCtg =
		{
			//====================
			// common
			//====================
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_00,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_01,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_02,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_03,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_04,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_05,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_06,
		};

		int allNum = allFontDicCtg.Length;
		for( int i = 0; i < allNum; ++i )
		{
			int spriteNum;
			if( true == NUM_COMMA[i] )
			{
				// Styles flagged in NUM_COMMA load an eleventh sprite, suffix 10, matching the
				// eleventh charTable entry ',' used in ConvString.
				spriteNum = 11;
			}
			else
			{
				spriteNum = 10;
			}
			
			Sprite[] sprites = new Sprite[spriteNum];
			for( int j = 0; j < spriteNum; ++j )
			{
				// D2 gives a two-digit suffix: for style 2 and j 3, the name is
				// "tex_common_no_02_03".
				string spriteName = SPRITE_NAME[i] + string.Format( "{0:D2}", j );
				LibResource.I.SearchAsset< Sprite >( spriteName, out sprites[j] );
			}

			LibFontDic fontDic = LibFontDic.CalcNumber( sprites, NUM_WIDTH[i], NUM_HEIGHT[i] );
			LibFontDic.SetFontDic( allFontDicCtg[i], fontDic );
		}
	}

	/*------------------------------------------------------------------------------------------------------------------------*/
	//
	// システム系
	//
	/*------------------------------------------------------------------------------------------------------------------------*/

	/// <summary>
	/// 文字列に変換
	/// </summary>
	public static string ConvString( int number, bool bComma, int ketaMax, bool bZeroPadding, Color zeroCol )
	{
		// Example: 1234567 with commas gives figure 7, the digit loop starts at 1000000, and the
		// result is "1,234,567". Zero padding adds ketaMax minus figure zeros inside a color tag
		// after any '-' sign; for 42 with ketaMax 5, that is three zeros. Commas are never added
		// inside the padding.
		string str = string.Empty;

		if( 0 > number )
		{
			str = "-";
			number = -number;
		}

		int figure = CountDigit( number );

		int[] spaceTable = { 1000000000, 100000000, 10000000, 1000000, 100000, 10000, 1000, 100, 10, 1 };

		char[] charTable = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', ',' };

		// ゼロパディングするならパディングする数を計算する
		if( true == bZeroPadding
		 && ketaMax > figure )
		{
			// 最大桁数から計算する
			int paddingNum = ketaMax - figure;

			str += "<color(" + zeroCol.r + "," + zeroCol.g + "," + zeroCol.b + "," + zeroCol.a + ")>";
			for( int i = 0; i < paddingNum; ++i )
			{
				str += charTable[0];
			}
			str += "</color>";
		}

		for( int j = 0; j < figure; ++j )
		{
			// The index picks the highest power needed: figure 3 starts at 100, and figure 10
			// starts at 1000000000.
			int space = spaceTable[spaceTable.Length - figure + j];
			int num = number / space;
			number = number % space;

			str += charTable[num];
			if( true == bComma )
			{
				if( space == 1000
				 || space == 1000000
				 || space == 1000000000 )
				{
					str += charTable[charTable.Length - 1];
				}
			}
		}

		return str;
	}

	/// <summary>
	/// 文字列に変換(ulong)
	/// </summary>
	public static string ConvStringULong( ulong number, bool bComma, int ketaMax, bool bZeroPadding, Color zeroCol )
	{
		string str = string.Empty;

		int figure = CountDigitULong( number );

		// Twenty entries cover every ulong, whose maximum has 20 digits. Each quotient is below
		// 10, so the int cast always yields a single digit.
		ulong[] spaceTable = { 10000000000000000000, 1000000000000000000, 100000000000000000, 10000000000000000, 1000000000000000, 100000000000000, 10000000000000, 1000000000000, 100000000000, 10000000000, 1000000000, 100000000, 10000000, 1000000, 100000, 10000, 1000, 100, 10, 1 };

		char[] charTable = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', ',' };

		// ゼロパディングするならパディングする数を計算する
		if( true == bZeroPadding
		 && ketaMax > figure )
		{
			// 最大桁数から計算する
			int paddingNum = ketaMax - figure;

			str += "<color(" + zeroCol.r + "," + zeroCol.g + "," + zeroCol.b + "," + zeroCol.a + ")>";
			for( int i = 0; i < paddingNum; ++i )
			{
				str += charTable[0];
			}
			str += "</color>";
		}

		for( int j = 0; j < figure; ++j )
		{
			ulong space = spaceTable[spaceTable.Length - figure + j];
			int num = (int)( number / space );
			number = number % space;

			str += charTable[num];
			if( true == bComma )
			{
				if( space == 1000
				 || space == 1000000
				 || space == 1000000000
				 || space == 1000000000000
				 || space == 1000000000000000
				 || space == 1000000000000000000 )
				{
					str += charTable[charTable.Length - 1];
				}
			}
		}

		return str;
	}

	/// <summary>
	/// 桁数を数える
	/// </summary>
	public static int CountDigit( int number )
	{
		// Zero and negative input both return 1, so 0 prints as "0"; ConvString negates negative
		// numbers before calling this.
		int figure = 0;
		while( 0 < number )
		{
			number /= 10;
			++figure;
		}

		// 0だった場合の対応
		if( 0 == figure )
		{
			figure = 1;
		}

		return figure;
	}

	/// <summary>
	/// 桁数を数える(ulong)
	/// </summary>
	public static int CountDigitULong( ulong number )
	{
		int figure = 0;
		while( 0 < number )
		{
			number /= 10;
			++figure;
		}

		// 0だった場合の対応
		if( 0 == figure )
		{
			figure = 1;
		}

		return figure;
	}

}

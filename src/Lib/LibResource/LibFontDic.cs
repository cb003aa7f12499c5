/*
 * Builds lookup tables that map each character to a sprite cut from a font texture laid out as a
 * fixed grid, and keeps one table per category in a static slot array. Load reads a UTF-8 layout
 * text in which the line number is the grid row and the position in the line is the column, then
 * cuts one sprite per character. CalcNumber instead maps an existing sprite array onto the digits
 * and a comma. CheckString converts ASCII text to full-width forms and flags characters that have
 * no sprite in the given table.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace UnityLib
{
	/// <summary>
	/// フォント辞書
	/// </summary>
	public sealed class LibFontDic
	{

		/// <summary>
		/// フォントデータクラスのカテゴリタイプ列挙
		/// </summary>
		public enum E_FONT_DIC_CTG
		{
			/// <summary>
			/// The values index the static slot array and MAX is its length, so any new category
			/// must go before MAX.
			/// </summary>
			FONT_32_0 = 0,
			CMN_NO_00,
			CMN_NO_01,
			CMN_NO_02,
			CMN_NO_03,
			CMN_NO_04,
			CMN_NO_05,
			CMN_NO_06,
			MENU_00_NO_07,
			MAX
		}

		/// <summary>
		/// デフォのナンバーフォントのマージン情報
		/// </summary>
		public static readonly Vector2[] DEF_MERGIN = new Vector2[]
		{
			new Vector2(-5, 8),		//1
			new Vector2(-8, 0),		//2
			new Vector2(-3, 0),		//3
			new Vector2(-8, 0),		//4
			new Vector2(-11, 0),	//5
			new Vector2(-10, 0),	//6
			new Vector2(-12, 0),	//7
			new Vector2(-10, 0),	//8
			new Vector2(-11, 0)		//9
		};



		/// <summary>
		/// テクスチャの横幅
		/// </summary>
		public int m_TexWidth;

		/// <summary>
		/// テクスチャの縦幅
		/// </summary>
		public int m_TexHeight;

		/// <summary>
		/// フォント横幅
		/// </summary>
		public int m_FontWidth;

		/// <summary>
		/// フォント縦幅
		/// </summary>
		public int m_FontHeight;

		/// <summary>
		/// 1ラインあたりのフォント数
		/// </summary>
		public int m_FontNumPerLine;

		/// <summary>
		/// フォントラインの数
		/// </summary>
		public int m_FontLineNum;

		/// <summary>
		/// フォント辞書
		/// </summary>
		public Dictionary<char, Sprite>	m_FontDic;
		

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="texWidth">テクスチャの横幅</param>
		/// <param name="texHeight">テクスチャの縦幅</param>
		/// <param name="fontWidth">フォントの横幅</param>
		/// <param name="fontHeight">フォントの縦幅</param>
		private LibFontDic( int texWidth, int texHeight, int fontWidth, int fontHeight )
		{
			// Grid counts use integer division, so a partial cell at the right or bottom edge is
			// dropped; for example, a 512-wide texture with 24-pixel fonts gives 21 per line. A
			// zero font size throws DivideByZeroException.
			m_TexWidth = texWidth;
			m_TexHeight = texHeight;

			m_FontWidth = fontWidth;
			m_FontHeight = fontHeight;
			
			m_FontNumPerLine = m_TexWidth / fontWidth;
			m_FontLineNum = m_TexHeight / fontHeight;
			
			m_FontDic = new Dictionary<char, Sprite>();

		}

		/// <summary>
		/// Every size starts at zero; CalcNumber later sets only the font sizes, so tables built
		/// this way keep zero texture and grid values.
		/// </summary>
		private LibFontDic()
		{
			m_TexWidth = 0;
			m_TexHeight = 0;
			
			m_FontWidth = 0;
			m_FontHeight = 0;
			
			m_FontNumPerLine = 0;
			m_FontLineNum = 0;
			
			m_FontDic = new Dictionary<char, Sprite>();
		}



		/// <summary>
		/// フォント辞書データ
		/// </summary>
		private static LibFontDic[] s_FontDic = new LibFontDic[((int)E_FONT_DIC_CTG.MAX)];


		/// <summary>
		/// データセット
		/// </summary>
		/// <param name="ctg">タイプ</param>
		/// <param name="fontDic">データ</param>
		public static void SetFontDic( E_FONT_DIC_CTG ctg, LibFontDic fontDic )
		{
			// A cast can give the enum any int, so out-of-range values, MAX included, are ignored
			// silently here.
			int ctgInt = (int)ctg;

			if ((ctgInt < 0) || (ctgInt >= (int)E_FONT_DIC_CTG.MAX))
			{
				return;
			}

			s_FontDic[ ctgInt ] = fontDic;
		}

		/// <summary>
		/// データ取得
		/// </summary>
		/// <param name="ctg">ctg</param>
		public static LibFontDic GetFontDic( E_FONT_DIC_CTG ctg )
		{
			// Null comes back both for an out-of-range category and for a slot that was never set
			// or has been cleared.
			int ctgInt = (int)ctg;

			if ((ctgInt < 0) || (ctgInt >= (int)E_FONT_DIC_CTG.MAX))
			{
				return null;
			}

			return s_FontDic[ ctgInt ];
		}
		
		/// <summary>
		/// データ消去
		/// </summary>
		/// <param name="ctg">ctg</param>
		public static void ClrFontDic( E_FONT_DIC_CTG ctg )
		{
			int ctgInt = (int)ctg;

			if ((ctgInt < 0) || (ctgInt >= (int)E_FONT_DIC_CTG.MAX))
			{
				return;
			}

			// Only the slot reference is dropped; callers still holding the table can keep using
			// it.
			s_FontDic[ ctgInt ] = null;
		}

		/// <summary>
		/// フォント配置データを読み込む
		/// </summary>
		/// <param name="memStream">データ</param>
		public static LibFontDic Load(MemoryStream memStream, Texture2D fontTex, int fontWidth, int fontHeight )
		{
			int		i,j;
			LibFontDic fontDic = new LibFontDic( fontTex.width, fontTex.height, fontWidth, fontHeight );

			// streamReaderでファイルの読み込み開始
		
			StreamReader sr =new StreamReader(memStream, Encoding.UTF8 );
			// i is the row index counted from the top of the texture and advances once per line
			// read, so even an empty line uses up a row.
			i = 0;
			while( sr.Peek() >=0 )
			{
				string str=sr.ReadLine();

				j = 0;
				foreach( char c in str )
				{
					Vector2 screenPos = new Vector2(0,0);
					// The column gives x; the third character on a line (j=2) with 24-pixel fonts
					// starts at x=48.
					screenPos.x = (float)j * (float)(fontDic.m_FontWidth);
					// Texture rects start at the bottom-left but rows are counted from the top, so
					// row i starts at TexHeight-(i+1)*FontHeight; with a 256-high texture and
					// 32-pixel fonts, row 0 gives y=224 and row 1 gives y=192.
					screenPos.y = (float)fontDic.m_TexHeight - (((float)i * (float)fontDic.m_FontHeight)+(float)fontDic.m_FontHeight);
					Sprite fontSp = new Sprite();
					fontSp = Sprite.Create(fontTex, new Rect( screenPos.x, screenPos.y, fontWidth, fontHeight ), LibSprite.CENTER_PIVOT, GameManager.BASE_SPRITE_PIXEL_TO_UNITS);
					
					// Add throws if a character appears twice in the layout, so each character may
					// be listed only once.
					fontDic.m_FontDic.Add( c, fontSp );
					j++;
				}
				i++;
			}
			// Closing the reader also closes the memory stream that was passed in.
			sr.Close();
			
			return fontDic;
		}

		/// <summary>
		/// Spriteの配列から数値の辞書を作る
		/// </summary>
		/// <param name="array">スプライトの配列</param>
		public static LibFontDic CalcNumber(Sprite[] array, int fontWidth, int fontHeight)
		{
			LibFontDic fontDic = new LibFontDic();

			// Element k of the sprite array maps to chArr[k], so '0' to '9' come first and then
			// ','; at most 11 sprites fit, and any later characters stay unmapped when fewer are
			// given.
			char[] chArr = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', ',' };

			for(int i = 0; i < array.Length; i++) {
				fontDic.m_FontDic.Add(chArr[i], array[i]);
			}

			fontDic.m_FontWidth	= fontWidth;
			fontDic.m_FontHeight = fontHeight;

			return fontDic;
		}



		/// <summary>
		/// 文字列のチェックをして変換したものを返す
		/// </summary>
		/// <param name="str">テキスト</param>
		/// <param name="bForbidden">使用不可能な文字が使用されていたらTRUE</param>
		/// <returns>変換した文字列</returns>
		public static string CheckString( string str, ref bool bForbidden,LibFontDic fontDic )
		{
			// ret starts as null and grows by concatenation, so an empty input returns null rather
			// than an empty string.
			string ret = null;
			int strLength = str.Length;
			for( int i = 0; i < strLength; i++ )
			{
				char chTmp = str[ i ];
				switch( chTmp )
				{
				// Half-width ASCII letters, digits and listed symbols become full-width glyphs;
				// these converted characters are not checked against the table.
				case 'a': ret += 'ａ'; break;	case 'b': ret += 'ｂ'; break;	case 'c': ret += 'ｃ'; break;	case 'd': ret += 'ｄ'; break;	case 'e': ret += 'ｅ'; break;	case 'f': ret += 'ｆ'; break;	case 'g': ret += 'ｇ'; break;
				case 'h': ret += 'ｈ'; break;	case 'i': ret += 'ｉ'; break;	case 'j': ret += 'ｊ'; break;	case 'k': ret += 'ｋ'; break;	case 'l': ret += 'ｌ'; break;	case 'm': ret += 'ｍ'; break;	case 'n': ret += 'ｎ'; break;
				case 'o': ret += 'ｏ'; break;	case 'p': ret += 'ｐ'; break;	case 'q': ret += 'ｑ'; break;	case 'r': ret += 'ｒ'; break;	case 's': ret += 'ｓ'; break;	case 't': ret += 'ｔ'; break;	case 'u': ret += 'ｕ'; break;
				case 'v': ret += 'ｖ'; break;	case 'w': ret += 'ｗ'; break;	case 'x': ret += 'ｘ'; break;	case 'y': ret += 'ｙ'; break;	case 'z': ret += 'ｚ'; break;
				case 'A': ret += 'Ａ'; break;	case 'B': ret += 'Ｂ'; break;	case 'C': ret += 'Ｃ'; break;	case 'D': ret += 'Ｄ'; break;	case 'E': ret += 'Ｅ'; break;	case 'F': ret += 'Ｆ'; break;	case 'G': ret += 'Ｇ'; break;
				case 'H': ret += 'Ｈ'; break;	case 'I': ret += 'Ｉ'; break;	case 'J': ret += 'Ｊ'; break;	case 'K': ret += 'Ｋ'; break;	case 'L': ret += 'Ｌ'; break;	case 'M': ret += 'Ｍ'; break;	case 'N': ret += 'Ｎ'; break;
				case 'O': ret += 'Ｏ'; break;	case 'P': ret += 'Ｐ'; break;	case 'Q': ret += 'Ｑ'; break;	case 'R': ret += 'Ｒ'; break;	case 'S': ret += 'Ｓ'; break;	case 'T': ret += 'Ｔ'; break;	case 'U': ret += 'Ｕ'; break;
				case 'V': ret += 'Ｖ'; break;	case 'W': ret += 'Ｗ'; break;	case 'X': ret += 'Ｘ'; break;	case 'Y': ret += 'Ｙ'; break;	case 'Z': ret += 'Ｚ'; break;
				case '0': ret += '０'; break;	case '1': ret += '１'; break;	case '2': ret += '２'; break;	case '3': ret += '３'; break;	case '4': ret += '４'; break;	case '5': ret += '５'; break;	case '6': ret += '６'; break;
				case '7': ret += '７'; break;	case '8': ret += '８'; break;	case '9': ret += '９'; break;
				case ' ': ret += '　'; break;	case '!': ret += '！'; break;	case '\"':ret += '”'; break;	case '#': ret += '＃'; break;	case '$': ret += '＄'; break;	case '%': ret += '％'; break;	case '&': ret += '＆'; break;
				// A comma becomes an ideographic comma and a hyphen becomes the long vowel mark,
				// not a full-width hyphen.
				case '(': ret += '（'; break;	case ')': ret += '）'; break;	case '*': ret += '＊'; break;	case '+': ret += '＋'; break;	case ',': ret += '、'; break;	case '-': ret += 'ー'; break;	case '.': ret += '．'; break;
				case '<': ret += '＜'; break;	case '>': ret += '＞'; break;	case '=': ret += '＝'; break;	case '?': ret += '？'; break;	case '@': ret += '＠'; break;	case ':': ret += '：'; break;	case '¥': ret += '￥'; break;
				default:
					// Only characters outside the switch are looked up in fontDic. bForbidden is
					// only ever set to true, so the caller must start it at false.
					if( fontDic.IsExistSprite( chTmp ) == false )
					{	
						bForbidden = true;
					}
					// A character with no sprite is still kept in the output; the flag is the only
					// signal.
					ret += chTmp;
					break;
				}
			}
			return ret;

		}

        /// <summary>
        /// 文字に対応する画像を取得
        /// </summary>
        /// <param name="c">文字</param>
        public Sprite GetSprite( char c )
        {
            Sprite ret = null;
            // TryGetValue avoids an exception for a missing character and returns null instead.
            if( m_FontDic.TryGetValue( c, out ret )==false )
            {
                return null;
            }
            return ret;
        }

		/// <summary>
		/// This is the same lookup as GetSprite but reports only whether an entry exists;
		/// CheckString relies on it.
		/// </summary>
		public bool IsExistSprite( char c )
		{
			Sprite ret = null;
            if( m_FontDic.TryGetValue( c, out ret )==false )
			{
				return false;
			}
			return true;
		}

	}

}//UnityLib

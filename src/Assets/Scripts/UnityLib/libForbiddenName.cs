/// <summary>
/// 名前入力の禁止ワード判定
/// </summary>
public static class libForbiddenName
{
	// 大文字小文字・全角半角を揃えて比較する禁止ワード
	private static readonly string[] FORBIDDEN_WORD =
	{
		"ばか", "バカ", "あほ", "アホ", "しね", "死ね", "殺す", "ころす", "うんこ", "ちんこ", "まんこ", "セックス",
		"運営", "ｇｍ", "ａｄｍｉｎ", "ｆｕｃｋ", "ｓｈｉｔ",
	};

	/// <summary>禁止ワードを含んでいたらTRUE</summary>
	public static bool IsForbiddenWord( string text )
	{
		if( string.IsNullOrEmpty( text ) ) return false;
		string str = Normalize( text );
		foreach( string word in FORBIDDEN_WORD )
		{
			if( str.Contains( word ) ) return true;
		}
		return false;
	}

	// 半角英数を全角小文字に
	private static string Normalize( string text )
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		foreach( char c in text.ToLowerInvariant() )
		{
			// Letters are lowercased first, then ASCII '!' through '~' shift by one fixed offset
			// onto their fullwidth forms. So "GM" and "gm" both become "ｇｍ" and match the list;
			// spaces and kana stay as they are.
			sb.Append( ( c >= '!' && c <= '~' ) ? (char)( c - '!' + '！' ) : c );
		}
		return sb.ToString();
	}
}

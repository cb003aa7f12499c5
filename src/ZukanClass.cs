/// <summary>
/// 図鑑・リスト表示の１ユニット分の情報とソート
/// </summary>
public class ZukanClass
{
	public Param	unitParam;
	public int		skillLv;
	public int		getNo;		// 取得順番号 (GameData.m_UnitGetNumber)
	public bool		bNotHave;

	// 同値はID昇順
	private static int IdAsc( ZukanClass a, ZukanClass b )
	{
		return a.unitParam.Id.CompareTo( b.unitParam.Id );
	}

	/// <summary>
	/// Puts the larger value first with b.CompareTo(a) and breaks ties by ascending Id: Atk 80
	/// sorts before 50, and equal Atk puts Id 3 before Id 7, so the order does not depend on the
	/// sort's stability.
	/// </summary>
	private static int Desc( int a, int b, ZukanClass za, ZukanClass zb )
	{
		return ( a != b ) ? b.CompareTo( a ) : IdAsc( za, zb );
	}

	public static int Compare_ID_Asc( ZukanClass a, ZukanClass b )		{ return IdAsc( a, b ); }
	public static int Compare_ATK_Desc( ZukanClass a, ZukanClass b )	{ return Desc( a.unitParam.Atk, b.unitParam.Atk, a, b ); }
	public static int Compare_DEF_Desc( ZukanClass a, ZukanClass b )	{ return Desc( a.unitParam.Def, b.unitParam.Def, a, b ); }
	public static int Compare_LIFE_Desc( ZukanClass a, ZukanClass b )	{ return Desc( a.unitParam.MaxLife, b.unitParam.MaxLife, a, b ); }
	public static int Compare_RARE_Desc( ZukanClass a, ZukanClass b )	{ return Desc( a.unitParam.Rarity, b.unitParam.Rarity, a, b ); }
	public static int Compare_GetNo_Desc( ZukanClass a, ZukanClass b )	{ return Desc( a.getNo, b.getNo, a, b ); }

	public static int Compare_ATTR_Asc( ZukanClass a, ZukanClass b )
	{
		// Ascending by Attr's integer value, with the same Id tie-break.
		int ret = ( (int)a.unitParam.Attr ).CompareTo( (int)b.unitParam.Attr );
		return ( ret != 0 ) ? ret : IdAsc( a, b );
	}
}

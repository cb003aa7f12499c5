using UnityEngine;

namespace UnityLib
{
/////////////////////////////////////////////////////////////////////////////////////////
//
//	フラグ関連
//
public class libFlag
{
	//ビットの取得
	public static bool TstFlag( int flag, int bit ) {return((flag & bit) != 0);}

	//ビットのセット
	public static void OrFlag( ref int flag, int bit ) {flag |= bit;}

	//ビットの解除
	public static void ClrFlag( ref int flag, int bit ) {flag &= ~bit;}

};

}	// namespace

/// <summary>
/// ゲーム共通定義
/// </summary>
public static class GameDefine
{
	/// <summary>UI前面のソーティングレイヤー名</summary>
	public static readonly string UI_FORE = "UiFore";
}

using UnityEngine;

/// <summary>
/// ガチャ画面
/// </summary>
public class GacyaPlay
{
	public static readonly int NORMAL_1_GACYA_MONEY	= 100;
	public static readonly int NORMAL_2_GACYA_MONEY	= 300;
	public static readonly int RARE_GACYA_MONEY		= 1000;

	public bool IsEnd { get; private set; }

	public void InMenuTop(bool bIn) { IsEnd = true; }
	public void Update() { }
}

/*
 * Maps background-music and sound-effect IDs to resource file names. It does this by indexing two
 * static string tables with the ID's integer value. Any ID outside the checked range yields null
 * instead of an exception.
 */
using UnityEngine;

public class GameSound
{
	/// <summary>BGM素材ファイル名</summary>
	private static readonly string[]	BGM_FILE_NAME =
	{
		"bgm/menu",
		"bgm/normal_battle_Zenhan",
		"bgm/normal_battle_Zenhan_IntroOnly",
		"bgm/normal_battle_Kouhan",
		"bgm/normal_battle_Kouhan_IntroOnly",
		"bgm/matching_battle",
		"jingle_win",
		"jingle_Lose",
		"jingle_all_clear",

	};

	/// <summary>SEファイル名</summary>
	private static readonly string[]	SE_FILE_NAME =
	{
		"SE01_ok",
		"SE02_cancel",
		"SE03_walk",
		"SE04_Sowrd01",
		"SE05_Sowrd02",
		"SE06_critical",
		"SE07_damage",
		"SE08_arrow",
		"SE09_magic",
		"SE10_boost",
		"SE11_weak",
		"SE12_skill",
		"SE16_erorr",
		"SE17_death",
		"SE13_treasure_01",
		"SE13_treasure_02",
		"SE13_treasure_03",

	};

	/// <summary>
	/// 指定したIDのBGM素材ファイル名を取得
	/// </summary>
	/// <param name="id">取得したいBGMのID</param>
	/// <returns>素材ファイル名</returns>
	public static string GetBgmName(E_BGM_ID id)
	{
		// Both bounds checks keep the cast index inside the table. Null tells the caller there is
		// no file.
		if (id >= E_BGM_ID.MAX)
		{
			return null;
		}
		else if (id < E_BGM_ID.MENU)
		{
			return null;
		}

		// The index is the enum's integer value, so table order must follow enum order.
		return BGM_FILE_NAME[(int)id];
	}

	/// <summary>
	/// 指定したIDのSE素材ファイル名を取得
	/// </summary>
	/// <param name="id">取得したいSEのID</param>
	/// <returns>素材ファイル名</returns>
	public static string GetSeName(E_SE_ID id)
	{
		if (id >= E_SE_ID.MAX)
		{
			return null;
		}
		else if (id < E_SE_ID.OK)
		{
			return null;
		}

		// Only array position decides the match, not the number prefix in each name. For example,
		// the SE16 and SE17 entries sit before the three SE13 entries.
		return SE_FILE_NAME[(int)id];
	}

}

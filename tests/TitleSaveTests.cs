/*
 * Checks the boot from logo through title to menu, and the save round trip. One Harness writes
 * with GameManager.SaveGame, and a later Harness on the same SavePath boots from that file.
 * PatchSave edits the stored bytes between boots to show how the title and format version strings
 * decide whether a save is kept, flagged or replaced by a new game.
 */
using System.IO;
using System.Text;
using UnityEngine;
using UnityLib;
using Xunit;

public class TitleSaveTests
{
	[Fact]
	public void TitleFadesThroughLogoAndInfoThenTapStartsTheMenu()
	{
		using (Harness h = new Harness())
		{
			// Waits through the logo and info fades before the title image can be tapped.
			h.Run("wait 400");
			Assert.Contains("sprite tex_title_02_0", h.Screen());
			h.Run("tap tex_title_02_0", "wait 150");
			string title = h.Screen();
			Assert.Contains("sprite tex_title_bg", title);
			Assert.Contains("text \"Ｖｅｒ１．０２\" (5.31, -2.88)", title);
			Assert.Contains("sound menu", title);

			h.Run("tap tex_title_bg", "wait 120");
			Assert.Equal("menu", PlayerLoop.SceneName);
			Assert.NotNull(MenuBehaviour.I);
		}
	}

	/// <summary>
	/// The single save file inside the harness's own directory.
	/// </summary>
	private static string SaveFile(Harness h) { return Path.Combine(h.SavePath, "save", "gamedata"); }

	[Fact]
	public void SaveGameIsReadBackAtTheNextBoot()
	{
		string path;
		using (Harness h = new Harness())
		{
			path = h.SavePath;
			GameData.I.m_UserName = "テスト";
			GameData.I.AddMoney(12345, true);
			GameData.I.SetUnitOpenFlag(5, true);
			GameData.I.SetTutorialSelectParty(1);
			GameData.I.m_CurrentNormalBattleStage = 7;
			GameData.I.SetFlag(GameData.E_FLAG.SUSPEND_BATTLE, true);	// with no suspended battle info to write
			GameManager.I.SaveGame();
		}
		using (Harness h = new Harness(path))
		{
			Assert.Equal("テスト", GameData.I.m_UserName);
			Assert.Equal(12345UL, GameData.I.GetMoney());
			Assert.True(GameData.I.IsUnitOpenFlag(5));
			// The saved normal battle stage comes back as GameManager's m_StageNo.
			Assert.Equal(7, GameManager.I.m_StageNo);
			string party = MiniJSON.Json.Serialize(GameData.I.CreatePartyJsonData(0));
			// Party slot 0 has members after SetTutorialSelectParty(1).
			Assert.Contains("\"list\":[{\"id\"", party);
		}
	}

	// Replaces a string written by BinaryWriter (same length) in the saved bytes
	private static void PatchSave(Harness h, string from, string to)
	{
		byte[] data = ES2.LoadArray<byte>(SaveFile(h));
		// Latin1 maps every byte to one char and back, so swapping equal-length strings leaves all
		// other bytes and offsets intact.
		string s = Encoding.Latin1.GetString(data);
		ES2.Save(Encoding.Latin1.GetBytes(s.Replace(from, to)), SaveFile(h));
	}

	[Fact]
	public void SaveVersionGatesTheLoad()
	{
		string path;
		using (Harness h = new Harness())
		{
			path = h.SavePath;
			GameData.I.m_UserName = "テスト";
			GameData.I.SetFlag(GameData.E_FLAG.TUTORIAL, false);
			GameManager.I.SaveGame();
			// Only the title version changes, and the save format stays readable.
			PatchSave(h, "Ver1.02", "Ver0.99");
		}
		using (Harness h = new Harness(path))
		{
			// another title version: kept, and the new-version notices are raised
			Assert.Equal("テスト", GameData.I.m_UserName);
			Assert.True(GameData.I.IsFlag(GameData.E_FLAG.NEW_VERSION_INFO_MENU));
			Assert.True(GameData.I.IsFlag(GameData.E_FLAG.NEW_VERSION_INFO_GACYA));
			// Changing the format version makes the next boot discard the save.
			PatchSave(h, "1.09", "9.99");
		}
		using (Harness h = new Harness(path))
		{
			// an unknown save format: a new game
			Assert.Equal("ゲストユーザー", GameData.I.m_UserName);
			Assert.True(GameData.I.IsFlag(GameData.E_FLAG.TUTORIAL));
		}
	}
}

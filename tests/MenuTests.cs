/*
 * Drives the menu scene through a Harness by sending scripted tap, type and wait commands and
 * checking the screen dump, the GameData values or the harness output. Menu() edits GameData
 * before calling ToMenu, so the tutorial step and flags it sets decide where the scene opens: the
 * top menu, the name input or the starter party choice. Some tests also reopen the save from
 * SavePath in a second Harness to check what was written.
 */
using System;
using UnityEngine;
using Xunit;

// The menu scene's jobs through MenuBehaviour as the start builds it
public class MenuTests
{
	/// <summary>
	/// Dump prefix of the top menu's others button. Its presence means the top menu is showing, and
	/// some checks append the expected position and a value to match one exact entry.
	/// </summary>
	private const string TOP = "sprite tex_common_top_others_button";

	// Boots a fresh save; without a step the tutorial is taken as finished
	private static Harness Menu(int step = -1, bool newVersion = false)
	{
		Harness h = new Harness();
		// A negative step (the default) clears the tutorial flag and seeds a name and money. Any
		// other step leaves the fresh save's tutorial flag alone and starts the tutorial at that
		// step.
		if (step < 0)
		{
			GameData.I.SetFlag(GameData.E_FLAG.TUTORIAL, false);
			GameData.I.SetFlag(GameData.E_FLAG.MATCHING_PARTY_SEND, false);
			GameData.I.m_UserName = "Ｈａｎａ";
			// The purchase amount is counted inside the total. The top menu shows 1,234,567, and
			// the purchase history splits it into 1000 paid and 1233567 free.
			GameData.I.AddMoney(1234567, true);
			GameData.I.AddPurchaseMoney(1000, true);
		}
		else GameData.I.SetVal(GameData.E_VAL.TUTORIAL_STEP, step);
		// This is set on both paths, so each test chooses whether the notice dialog opens over the
		// menu.
		GameData.I.SetFlag(GameData.E_FLAG.NEW_VERSION_INFO_MENU, newVersion);
		// This must run after the GameData edits so the scene starts from them.
		h.ToMenu();
		return h;
	}

	[Fact]
	public void TopMenuShowsNameAndMoneyAndEachButtonOpensItsScreenAndReturns()
	{
		using (Harness h = Menu())
		{
			Assert.Contains("text \"Ｈａｎａ\" (2.20, 2.87)", h.Screen());
			Assert.Contains("text \"1,234,567\" (-0.77, 2.87)", h.Screen());
			// Each pair holds a top-menu button suffix and the title sprite suffix of the screen
			// it opens.
			foreach (string[] b in new[] { new[] { "others", "other" }, new[] { "card_list", "zukan" }, new[] { "battle", "battle" } })
			{
				h.Run("tap tex_common_top_" + b[0] + "_button", "wait 30");
				// The trailing space matches the whole sprite name rather than a longer name with
				// the same prefix.
				Assert.Contains("sprite tex_common_title_" + b[1] + " ", h.Screen());
				Assert.DoesNotContain(TOP, h.Screen());
				h.Run("tap tex_common_return_button", "wait 30");
				Assert.Contains(TOP + " (3.47, -1.68) a=1.00", h.Screen());
			}
			// With false the amount is removed, so 1,234,567 becomes 1,233,567. The label only
			// changes after MoneyDraw and one frame.
			GameData.I.AddMoney(1000, false);
			MenuBehaviour.I.MoneyDraw();
			h.Run("wait 1");
			Assert.Contains("text \"1,233,567\"", h.Screen());
		}
	}

	[Fact]
	public void NewVersionDialogShowsOnceAndClearsItsFlag()
	{
		using (Harness h = Menu(-1, true))
		{
			Assert.Contains("text \"お知らせ\"", h.Screen());
			h.Run("tap tex_dialog_button_00", "wait 20");
			Assert.False(GameData.I.IsFlag(GameData.E_FLAG.NEW_VERSION_INFO_MENU));
			// Re-entering the scene shows no notice, because the dialog button cleared the flag.
			GameManager.I.ChangeScene("menu");
			h.Run("wait 60");
			Assert.Contains(TOP, h.Screen());
			Assert.DoesNotContain("お知らせ", h.Screen());
		}
	}

	[Fact]
	public void NameInputRejectsEmptyTooLongForbiddenAndMissingGlyphAndTakesAGoodName()
	{
		using (Harness h = Menu(0))
		{
			// Each case holds the typed name and the start of the expected error text; null means
			// no error dialog. The cases are an empty name, eleven characters against the
			// ten-character limit, a forbidden word, and a glyph the font lacks.
			string[][] cases =
			{
				new[] { "", null },
				new[] { "abcdefghijk", "名前は１０文字以内で" },
				new[] { "ばかもの", "使用できない文字や" },
				new[] { "鬱", "使用できない文字や" },
			};
			foreach (string[] c in cases)
			{
				h.Run("tap tex_menu_00_name_input_field", "type " + c[0], "wait 20");
				if (c[1] == null) Assert.DoesNotContain("tex_dialog_window_00", h.Screen());
				else
				{
					Assert.Contains("text \"" + c[1], h.Screen());
					h.Run("tap tex_dialog_button_00", "wait 20");
				}
				Assert.Contains("text \"名前を入力\"", h.Screen());
				h.Run("tap tex_common_decision_button", "wait 20");
				// The rejected text was not kept, so deciding opens no confirm dialog.
				Assert.DoesNotContain("tex_dialog_window_00", h.Screen());
			}
			h.Run("tap tex_menu_00_name_input_field", "type Taro", "wait 2");
			// Typed half-width letters are stored and shown as full-width.
			Assert.Contains("text \"Ｔａｒｏ\" (0.00, -0.24)", h.Screen());
			h.Run("tap tex_common_decision_button", "wait 20");
			Assert.Contains("text \"「Ｔａｒｏ」\\nでよろしいですか？\"", h.Screen());
		}
	}

	[Fact]
	public void NameDecidedWithYesIsSavedWithStepOneAndPartySelectFollows()
	{
		string path;
		using (Harness h = Menu(0))
		{
			path = h.SavePath;
			// Answering the confirm dialog with the #2 button keeps step 0. Deciding again and
			// answering with #1 saves the name and moves on.
			h.Run("tap tex_menu_00_name_input_field", "type Taro", "tap tex_common_decision_button", "wait 20",
				"tap tex_dialog_button_00#2", "wait 20");
			Assert.Equal(0, GameData.I.GetVal(GameData.E_VAL.TUTORIAL_STEP));
			h.Run("tap tex_common_decision_button", "wait 20", "tap tex_dialog_button_00#1", "wait 60");
			Assert.Contains("text \"パーティ選択\"", h.Screen());
		}
		// A new Harness on the same path boots from disk, which proves the name and step were
		// written.
		using (Harness h = new Harness(path))
		{
			Assert.Equal("Ｔａｒｏ", GameData.I.m_UserName);
			Assert.Equal(1, GameData.I.GetVal(GameData.E_VAL.TUTORIAL_STEP));
		}
	}

	[Fact]
	public void StarterPartyIsChosenWithLRAndDecideThenFirstBattleDialogAndArrow()
	{
		using (Harness h = Menu(1))
		{
			h.Run("tap tex_dialog_button_00", "wait 20");
			Assert.Contains("text \"バランス部隊\"", h.Screen());
			// L, then R twice, lands on 攻撃部隊, which is stored below as party number 1.
			h.Run("tap tex_common_list_page_l", "wait 20", "tap tex_common_list_page_r", "wait 20", "tap tex_common_list_page_r", "wait 20");
			Assert.Contains("text \"攻撃部隊\"", h.Screen());
			h.Run("tap tex_common_decision_button", "wait 20", "tap tex_dialog_button_00#1", "wait 60");
			Assert.Equal(2, GameData.I.GetVal(GameData.E_VAL.TUTORIAL_STEP));
			Assert.Equal(1, GameData.I.GetVal(GameData.E_VAL.TUTORIAL_SELECT_PARTY_NO));
			Assert.Contains("text \"はじめてのバトル\"", h.Screen());
			h.Run("tap tex_dialog_button_00", "wait 20");
			Assert.Contains("sprite tex_menu_00_tutorial_arrow", h.Screen());
			// While the tutorial arrow is showing, this tap does not leave the top menu, unlike
			// the same tap after the tutorial.
			h.Run("tap tex_common_top_others_button", "wait 30");
			Assert.Contains(TOP, h.Screen());
		}
	}

	[Fact]
	public void OthersMenuPagesUrlsHelpCreditsPurchaseHistoryAndReturn()
	{
		using (Harness h = Menu())
		{
			// The first entry opens a URL, and the harness records it in Output instead of on
			// screen.
			h.Run("tap tex_common_top_others_button", "wait 30", "tap tex_common_select_button_base#1");
			Assert.Contains("OpenURL http://game-publisher.example/55wars/index.html", h.Output.ToString());
			// The first page has no left arrow, the third has no right one, and the help has seven
			// pages.
			Assert.DoesNotContain("tex_common_list_page_l", h.Screen());
			h.Run("tap tex_common_list_page_r", "wait 12", "tap tex_common_select_button_base#3", "wait 20");
			Assert.Contains("text \"有償分：１０００ゴールド\\n無償分：１２３３５６７ゴールド\"", h.Screen());
			h.Run("tap tex_dialog_button_00", "wait 20", "tap tex_common_list_page_r", "wait 12");
			Assert.Contains("text \"著作権表示\"", h.Screen());
			Assert.DoesNotContain("tex_common_list_page_r", h.Screen());
			h.Run("tap tex_common_select_button_base#1", "wait 40");
			Assert.Contains("sprite tex_credit_00", h.Screen());
			// A tap anywhere closes the credits.
			h.Run("tap 0 0", "wait 40");
			Assert.DoesNotContain("tex_credit_00", h.Screen());

			h.Run("tap tex_common_list_page_l", "wait 12", "tap tex_common_list_page_l", "wait 12", "tap tex_common_select_button_base#2", "wait 30");
			Assert.Contains("text \"バトルの基本\"", h.Screen());
			for (int i = 0; i < 6; i++) h.Run("tap tex_common_list_page_r", "wait 12");
			Assert.DoesNotContain("tex_common_list_page_r", h.Screen());
			h.Run("tap tex_common_select_button_base#3", "wait 20");
			Assert.Contains("text \"アプリを削除すると", h.Screen());
			h.Run("tap tex_dialog_button_00", "wait 20", "tap tex_common_return_button", "wait 30");
			// Returning from help lands on the others menu's first page.
			Assert.Contains("text \"新着情報\"", h.Screen());
			h.Run("tap tex_common_return_button", "wait 30");
			Assert.Contains(TOP, h.Screen());
		}
	}
}

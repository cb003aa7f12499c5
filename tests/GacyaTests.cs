/*
 * Tests the gacha screen and the static Gacya.GacyaPlay draw. Paid draws through the menu are
 * checked against money and skill levels, the tutorial's normal-then-rare draws against its step
 * counter, and GacyaPlay itself against bad arguments and its rare table switch. OwnedAndLevels
 * reduces the effect of a set of draws to one number. Draw seeds UnityEngine.Random, so calls with
 * the same seed under different game state can be compared entry by entry.
 */
using System.Linq;
using Xunit;

public class GacyaTests
{
	// Skill levels of the owned units: one more for each NEW (level 1) or Lv up card
	private static int OwnedAndLevels()
	{
		// A NEW unit is opened at level 1, so it adds 1 to this sum just as a level up does. For
		// example, units at levels 2 and 1 sum to 3, and one NEW card makes it 4.
		int n = 0;
		for (int id = 0; id < ParamManager.I.GetParamMax(); id++)
		{
			// Unowned units add nothing, whatever their stored level.
			if (GameData.I.IsUnitOpenFlag(id)) n += GameData.I.m_UnitSkillLv[id];
		}
		return n;
	}

	[Fact]
	public void TenNormalDrawsPayShowEachCardAndGrantItThenTooLittleMoneyOnlyReturns()
	{
		using (Harness h = new Harness())
		{
			GameData.I.SetFlag(GameData.E_FLAG.TUTORIAL, false);
			// Exactly enough for ten normal draws, plus 50 that must remain afterwards.
			GameData.I.AddMoney((ulong)(10 * GacyaPlay.NORMAL_1_GACYA_MONEY + 50), true);
			int before = OwnedAndLevels();
			h.ToMenu();
			h.Run("tap tex_common_top_gacya_button", "wait 40", "tap tex_common_select_button_base#1", "wait 30");
			Assert.Contains("text \"１０回引く\"", h.Screen());
			// The second dialog button is the ten-draw choice whose label the previous assert
			// checks.
			h.Run("tap tex_dialog_button_00#2", "wait 100");

			int marks = 0;
			// Each of the ten cards is shown in turn: a next button on the first nine and a close
			// button on the tenth. A card with neither a NEW nor a Lv up mark must show Lv max and
			// adds no level.
			for (int i = 0; i < 10; i++)
			{
				string card = h.Screen();
				Assert.Contains("sprite tex_card_unit_", card);
				Assert.Contains(i < 9 ? "sprite tex_common_next_button" : "sprite tex_common_close_button", card);
				if (card.Contains("sprite tex_menu_00_new ") || card.Contains("sprite tex_menu_00_lv_up ")) marks++;
				else Assert.Contains("sprite tex_menu_00_lv_max_0", card);
				h.Run(i < 9 ? "tap tex_common_next_button" : "tap tex_common_close_button", "wait 30");
			}
			Assert.Equal(50UL, GameData.I.GetMoney());
			Assert.Equal(before + marks, OwnedAndLevels());
			Assert.Contains("text \"50\" (-0.77, 2.87)", h.Screen());

			// 50 G: the dialog offers only もどる, which draws nothing
			h.Run("tap tex_common_select_button_base#1", "wait 30");
			string dialog = h.Screen();
			Assert.Contains("text \"もどる\"", dialog);
			Assert.DoesNotContain("回引く\"", dialog);
			h.Run("tap tex_dialog_button_00", "wait 30", "tap tex_common_return_button", "wait 30");
			Assert.Equal(50UL, GameData.I.GetMoney());
			Assert.Contains("sprite tex_common_top_gacya_button", h.Screen());
		}
	}

	[Fact]
	public void TutorialNormalDrawThenRareDrawAdvanceTheStepAndEndAtTheReturnButton()
	{
		using (Harness h = new Harness())
		{
			// a new game: name, starter party and the first battle, whose gold is all there is
			h.ToMenu();
			h.Run("tap tex_menu_00_name_input_field", "type Taro", "tap tex_common_decision_button", "wait 20", "tap tex_dialog_button_00#1", "wait 60",
			      "tap tex_dialog_button_00", "wait 20", "tap tex_common_decision_button", "wait 20", "tap tex_dialog_button_00#1", "wait 60",
			      "tap tex_dialog_button_00", "wait 30", "tap tex_common_top_battle_button", "wait 30", "tap tex_common_normal_battle_button", "wait 30",
			      "tap tex_menu_00_n_btl_area_1_icon", "wait 30", "tap tex_dialog_button_00", "wait 30", "tap tex_common_vs_button_00", "wait 100");
			for (int i = 0; i < 5; i++) h.Run("tap tex_dialog_button_00", "wait 30");
			// Waits in 30-frame steps, at most 300 times, until the battle shows its win sprite.
			for (int i = 0; i < 300 && !h.Screen().Contains("sprite tex_btl_win"); i++) h.Run("wait 30");
			h.Run("wait 60", "tap 0 0", "wait 30", "tap tex_dialog_button_00", "wait 30", "tap tex_dialog_button_00", "wait 30", "tap tex_common_close_button", "wait 120");
			for (int i = 0; i < 3; i++) h.Run("tap tex_dialog_button_00", "wait 30");
			h.Run("tap tex_common_return_button", "wait 40", "tap tex_common_return_button", "wait 40", "tap tex_dialog_button_00", "wait 30");
			Assert.Equal(4, GameData.I.GetVal(GameData.E_VAL.TUTORIAL_STEP));
			// The first battle's gold is all the player has going into the tutorial gacha.
			Assert.Equal(200UL, GameData.I.GetMoney());
			h.Run("tap tex_common_top_gacya_button", "wait 40");
			Assert.Matches(@"tutorial_arrow \(-3\.\d+, 1\.46\)", h.Screen());

			// only the normal gacha answers
			h.Run("tap tex_common_select_button_base#3", "wait 30");
			// Tapping the rare gacha button opens no dialog while the tutorial points at the
			// normal one.
			Assert.DoesNotContain("tex_dialog_window_00", h.Screen());
			h.Run("tap tex_common_select_button_base#1", "wait 30", "tap tex_dialog_button_00#1", "wait 100");
			Assert.Equal(5, GameData.I.GetVal(GameData.E_VAL.TUTORIAL_STEP));
			h.Run("tap tex_common_close_button", "wait 30");
			Assert.Contains("次はレアガチャを", h.Screen());

			h.Run("tap tex_dialog_button_00", "wait 30", "tap tex_common_select_button_base#3", "wait 30",
			      "tap tex_dialog_button_00", "wait 100", "tap tex_common_close_button", "wait 30");
			Assert.Equal(6, GameData.I.GetVal(GameData.E_VAL.TUTORIAL_STEP));
			Assert.True(GameData.I.IsUnitOpenFlag(GameData.I.GetVal(GameData.E_VAL.TUTORIAL_RARE_GACYA_UNIT_ID)));
			// Money drops from 200 to 100 across the two tutorial draws.
			Assert.Equal(100UL, GameData.I.GetMoney());

			h.Run("tap tex_common_return_button", "wait 60");
			Assert.Contains("手に入れたユニットを", h.Screen());
		}
	}

	private static int[] Draw(Gacya.E_GACYA_TYPE type, int num, int seed)
	{
		// Every entry starts at -1, so entries the draw leaves alone stay recognisable.
		int[] ids = Enumerable.Repeat(-1, Gacya.GACYA_MAX).ToArray();
		// A fixed seed makes the same draws repeat under different game state.
		UnityEngine.Random.seed = seed;
		Gacya.GacyaPlay(type, num, ref ids);
		return ids;
	}

	[Fact]
	public void GacyaPlayRefusesBadTypeOrCountAndFillsOnlyTheCountAsked()
	{
		using (Harness h = new Harness())
		{
			int[] none = Enumerable.Repeat(-1, Gacya.GACYA_MAX).ToArray();
			// A NONE type or a count of 0 leaves the whole array at -1.
			Assert.Equal(none, Draw(Gacya.E_GACYA_TYPE.NONE, 1, 1));
			Assert.Equal(none, Draw(Gacya.E_GACYA_TYPE.NORMAL_1, 0, 1));
			int[] small = { -1, -1 };
			// A count larger than the array leaves the array untouched.
			Gacya.GacyaPlay(Gacya.E_GACYA_TYPE.NORMAL_1, 3, ref small);
			Assert.Equal(new[] { -1, -1 }, small);

			// Only the first three entries are filled, each with a rarity from 3 to 5.
			int[] three = Draw(Gacya.E_GACYA_TYPE.NORMAL_2, 3, 1);
			Assert.All(three.Take(3), id => Assert.InRange(ParamManager.I.GetParam(id).Rarity, 3, 5));
			Assert.All(three.Skip(3), id => Assert.Equal(-1, id));
		}
	}

	[Fact]
	public void RareGacyaUsesTheSpTableUntilARarity6UnitIsOwnedOrDrawnOutsideTheTutorial()
	{
		using (Harness h = new Harness())
		{
			// The test starts with no rarity-6 unit owned.
			Assert.False(ParamManager.I.IsRarityUnitOpenFlag(6));
			int cutInside = 0;
			for (int seed = 0; seed < 40; seed++)
			{
				// tutorial: no upgrade, the same as when a rarity-6 unit is owned
				int[] tutorial = Draw(Gacya.E_GACYA_TYPE.RARE_NORMAL, 10, seed);
				GameData.I.SetFlag(GameData.E_FLAG.TUTORIAL, false);
				int[] upgraded = Draw(Gacya.E_GACYA_TYPE.RARE_NORMAL, 10, seed);
				int[] sp = Draw(Gacya.E_GACYA_TYPE.RARE_SP, 10, seed);
				// Unit 27 is opened so that a rarity-6 unit counts as owned for the plain draw.
				GameData.I.SetUnitOpenFlag(27, true);
				int[] plain = Draw(Gacya.E_GACYA_TYPE.RARE_NORMAL, 10, seed);
				GameData.I.SetUnitOpenFlag(27, false);
				GameData.I.SetFlag(GameData.E_FLAG.TUTORIAL, true);

				Assert.Equal(plain, tutorial);
				// SP draws up to and with the first rarity 6, plain RARE_NORMAL draws after it
				int first6 = System.Array.FindIndex(upgraded, id => ParamManager.I.GetParam(id).Rarity == 6);
				// The switch comes right after the first rarity-6 draw. If it is at index 3, cut
				// is 4: entries 0..3 must equal the SP draw and entries 4..9 the plain draw. With
				// no rarity 6 drawn, all ten come from SP.
				int cut = first6 < 0 ? 10 : first6 + 1;
				// Counts the seeds whose tail really differs between SP and plain, so the test
				// proves the switch happened at least once.
				if (cut < 10 && !plain.Skip(cut).SequenceEqual(sp.Skip(cut))) cutInside++;
				Assert.Equal(sp.Take(cut), upgraded.Take(cut));
				Assert.Equal(plain.Skip(cut), upgraded.Skip(cut));
			}
			Assert.True(cutInside > 0);
		}
	}
}

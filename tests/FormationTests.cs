/*
 * Drives the formation screen, the card list and unit info with Harness commands on a save that
 * Menu prepares. Each test then checks two things: the rendered listing, whose sprites and texts
 * carry screen coordinates, and the party data read back from GameData. Party reads a saved
 * party's unitId grid, and Count and Cards pull counts and card order out of Screen text. One test
 * boots twice on the same save path to check what survives leaving the screen and starting again.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// Formation (SetFormation), card list (VisualDictionary) and unit info (UnitInfo) as MenuBehaviour drives them
public class FormationTests
{
	private const string FORMATION = "tap tex_common_top_formation_button";

	// A save with units 0..25 owned and the tutorial over (step >= 0: the tutorial at that step), then the menu
	private static Harness Menu(int step = -1, string path = null)
	{
		// A null path deletes the save folder first, so the setup below runs on a fresh save. A
		// path handed back in keeps the folder, the setup is skipped, and the earlier save boots
		// unchanged.
		Harness h = new Harness(path);
		if (path == null)
		{
			// Units 0..25 are owned, 26 in all. Ids 26 and up stay unowned, which the card list
			// test counts on for its unknown entries.
			for (int i = 0; i < 26; i++) GameData.I.SetUnitOpenFlag(i, true);
			// A step of 0 or more keeps the tutorial running at that step; the default of -1 turns
			// the tutorial flag off instead.
			if (step >= 0) GameData.I.SetVal(GameData.E_VAL.TUTORIAL_STEP, step);
			else GameData.I.SetFlag(GameData.E_FLAG.TUTORIAL, false);
			// the party upload to the server is not this screen's job
			GameData.I.SetFlag(GameData.E_FLAG.MATCHING_PARTY_SEND, false);
			GameData.I.SetFlag(GameData.E_FLAG.COST_MATCHING_PARTY_SEND, false);
			// The settings are written to the save folder here, so a later Menu(-1, path) boots on
			// them.
			GameManager.I.SaveGame();
		}
		h.ToMenu();
		return h;
	}

	// unitId[row, form] of a saved party
	private static int[,] Party(int no)
	{
		// The array is filled through ref, and every entry is created before the call. Only the
		// requested party's grid is returned.
		GameData.SaveParty[] all = new GameData.SaveParty[GameData.PARTY_SAVE_MAX];
		for (int i = 0; i < all.Length; i++) all[i] = new GameData.SaveParty();
		// Receives the matching party number; these tests ignore it.
		int matching = 0;
		GameData.I.GetSaveParty(ref all, ref matching);
		// The grid is indexed [row, form] with -1 for an empty slot, so tests compare whole 5 by 2
		// grids.
		return all[no].unitId;
	}

	/// <summary>
	/// Regex.Escape makes the parentheses and dots in coordinates match literally instead of as
	/// pattern syntax.
	/// </summary>
	private static int Count(string screen, string line) { return Regex.Matches(screen, Regex.Escape(line)).Count; }

	// The numbers of the cards shown, in listing order
	private static string Cards(string screen)
	{
		// Only the digits right after tex_card_unit_ and before a space are kept, so "sprite
		// tex_card_unit_025 (..." gives "025" and the result reads like "001 004 007".
		return string.Join(" ", Regex.Matches(screen, @"sprite tex_card_unit_(\d+) ").Select(m => m.Groups[1].Value));
	}

	[Fact]
	public void FormationSwapsReplacesRemovesSwitchesAndSavesOnReturn()
	{
		string path;
		using (Harness h = Menu())
		{
			path = h.SavePath;
			// Paging right from the first party shows party no. 2, which Party(1) reads: the shown
			// number is the index plus one.
			h.Run(FORMATION, "wait 60", "tap tex_common_list_page_r", "wait 30");
			string s = h.Screen();
			Assert.Contains("text \"2\" (4.77, -1.83)", s);                 // party no. 2: 5,4 / 0 / 6,9
			Assert.Contains("text \"7\" (-2.49, 0.65)", s);                 // cost 7 of 20
			Assert.Contains("text \"5\" (-2.12, -0.45)", s);                // 5 units of 8
			// Party index 1 starts as {-1,-1},{5,4},{0,-1},{6,9},{-1,-1}. Swapping 6 and 5 gives
			// {6,4} and {5,9}, replacing 4 with 12 gives {6,12}, and dropping 9 on the bin gives
			// {5,-1}. The grid asserted below is the result. Paging right once more shows no. 3
			// before returning.
			h.Run("drag tex_card_unit_006 tex_card_unit_005", "wait 30",     // swap
				"tap tex_card_unit_004", "wait 60", "tap tex_card_unit_012", "wait 60",   // replace through the list
				"drag tex_card_unit_009 tex_formation_hazusu_icon", "wait 30",            // remove on the bin
				"tap tex_common_list_page_r", "wait 30", "tap tex_common_return_button", "wait 60");
			Assert.Equal(new int[,] { { -1, -1 }, { 6, 12 }, { 0, -1 }, { 5, -1 }, { -1, -1 } }, Party(1));
			// The party on screen when Return is tapped, no. 3 at index 2, becomes the current
			// party.
			Assert.Equal(2, GameData.I.m_CurrentPartyNo);
			Assert.Contains("sprite tex_common_top_formation_button", h.Screen());
		}
		using (Harness h = Menu(-1, path))
		{
			h.Run(FORMATION, "wait 60");
			// The reboot opens on no. 3, so the current party was saved as well.
			Assert.Contains("text \"3\" (4.77, -1.83)", h.Screen());
			h.Run("tap tex_common_list_page_l", "wait 30");
			string s = h.Screen();
			// Page left shows party no. 2 again, with 12 in the slot that held 4 and 5 in the slot
			// that held 6.
			Assert.Contains("sprite tex_card_unit_012 (0.68, 0.64)", s);
			Assert.Contains("sprite tex_card_unit_005 (-0.42, -1.56)", s);
			Assert.DoesNotContain("tex_card_unit_009", s);
		}
	}

	[Fact]
	public void CardListShowsEveryUnitByNumberTurnsPagesAndOpensUnitInfo()
	{
		using (Harness h = Menu())
		{
			h.Run("tap tex_common_top_card_list_button", "wait 60");
			string s = h.Screen();
			// A page holds 24 numbered entries, so the 30 entries need two pages.
			Assert.Equal(24, Count(s, "sprite tex_common_zukan_no "));
			Assert.Contains("text \"001\" (-3.19, 0.46)", s);
			Assert.Contains("text \"1\" (3.27, -2.30)", s);               // page 1 of 2
			// The category tabs belong to the picking list only, not to the card list.
			Assert.DoesNotContain("tex_list_ctg_tab", s);
			h.Run("tap tex_common_list_page_r", "wait 30");
			s = h.Screen();
			// Page 2 lists nos. 25..30: ids 24 and 25 are owned, and ids 26..29 show as unknown,
			// without a card sprite.
			Assert.Equal(4, Count(s, "sprite tex_common_zukan_unknown "));   // 27..30 are not owned
			Assert.Contains("text \"030\"", s);
			Assert.DoesNotContain("tex_card_unit_026", s);
			// A card's number is its id plus one, so card 24 opens the unit info of No. 25.
			h.Run("tap tex_card_unit_024", "wait 60");
			s = h.Screen();
			Assert.Contains("text \"剣聖\" (0.00, 2.66)", s);
			Assert.Contains("text \"25\" (-2.27, 2.89)", s);              // No.
			Assert.Contains("sprite tex_menu_00_unit_rare_05", s);
			Assert.DoesNotContain("tex_common_list_window", s);
			// Tapping anywhere closes the unit info, and page right from the last page goes back
			// to page 1.
			h.Run("tap 0 0", "wait 60", "tap tex_common_list_page_r", "wait 30");
			Assert.Contains("text \"001\" (-3.19, 0.46)", h.Screen());       // pages wrap
			h.Run("tap tex_common_return_button", "wait 30");
			Assert.Contains("sprite tex_common_top_card_list_button", h.Screen());
		}
	}

	[Fact]
	public void PickingListTabsSortAndLongPressUnitInfo()
	{
		using (Harness h = Menu())
		{
			// A 40-frame hold on a formation card opens that unit's info instead of the picking
			// list.
			h.Run(FORMATION, "wait 60", "hold tex_card_unit_003 40", "wait 30");
			Assert.Contains("text \"盾の番兵\"", h.Screen());
			// Tapping an empty slot opens the picking list.
			h.Run("tap 0 0", "wait 60", "tap tex_common_card_blank#1", "wait 60");
			string s = h.Screen();
			Assert.Contains("text \"26\" (4.56, 1.88)", s);               // every owned unit
			// One party mark is shown on each of the five cards already in the shown party.
			Assert.Equal(5, Count(s, "sprite tex_common_card_party_str "));
			// The left tab narrows the list to owned LONG units, ten here, still in id order.
			h.Run("tap tex_list_ctg_tab_l", "wait 30");
			s = h.Screen();
			Assert.Contains("text \"10\" (4.56, 1.88)", s);               // owned LONG units
			Assert.Contains("sprite tex_card_unit_001 (-3.07, 0.77)", s);
			Assert.Equal("001 004 007 009 011 014 015 020 022 025", Cards(s));
			// each tap the next sort (now, next): ATK, DEF, life, rarity high first, attribute 0 first, latest got first, id; equal keys by id
			string[,] sorts =
			{
				{ "atk", "def", "025 020 022 015 014 011 009 007 001 004" },     // ATK 197 first
				{ "def", "life", "025 022 020 014 015 007 009 011 001 004" },    // DEF 57: 7, 9; 48: 1, 4
				{ "life", "rare", "025 022 020 014 015 007 009 011 004 001" },
				{ "rare", "attr", "025 020 022 014 015 007 009 011 001 004" },
				{ "attr", "new", "004 009 001 014 022 025 007 011 015 020" },
				{ "new", "id", "025 022 020 015 014 007 011 004 009 001" },     // got 1, 9, 4, 11, 7 (a new save), then 14..25
				{ "id", "atk", "001 004 007 009 011 014 015 020 022 025" },
			};
			// Each pass taps the sort button once and checks the current and next sort labels and
			// the card order from the table row.
			for (int i = 0; i < sorts.GetLength(0); i++)
			{
				h.Run("tap tex_common_list_sort_button", "wait 30");
				s = h.Screen();
				Assert.Contains("sprite tex_list_sort_ctg_" + sorts[i, 0] + " (-3.01, -2.41)", s);
				Assert.Contains("sprite tex_list_sort_ctg_" + sorts[i, 1] + " (-1.80, -2.41)", s);
				Assert.Equal(sorts[i, 2], Cards(s));
				// The long-press check runs only on the first pass, under the ATK sort.
				if (i > 0) continue;
				h.Run("hold tex_card_unit_025 40", "wait 30");
				Assert.Contains("text \"大賢者\"", h.Screen());
				h.Run("tap 0 0", "wait 60");
				Assert.Equal(sorts[0, 2], Cards(h.Screen()));                 // still sorted after the unit info
			}
		}
	}

	[Fact]
	public void TutorialRunsFromStep6To11()
	{
		// The tutorial is set to start at step 6.
		using (Harness h = Menu(6))
		{
			h.Run("tap tex_dialog_button_00", "wait 60", FORMATION, "wait 60", "tap tex_dialog_button_00", "wait 60");
			Assert.Contains("矢印のユニットをタップして", h.Screen());
			h.Run("tap tex_dialog_button_00", "wait 60");
			Assert.Contains("sprite tex_menu_00_tutorial_arrow (-1.58, -1.40)", h.Screen());
			h.Run("tap tex_card_unit_003", "wait 60");                        // only card 3 answers
			Assert.DoesNotContain("tex_common_list_window", h.Screen());
			// The taps on cards 10 and 18 that follow card 3 move the tutorial from step 6 to step
			// 7.
			h.Run("tap tex_card_unit_010", "wait 60", "tap tex_card_unit_018", "wait 60");
			Assert.Equal(7, GameData.I.GetVal(GameData.E_VAL.TUTORIAL_STEP));
			// Dropping 18 on unit 0, which sits at row 1 form 0, puts 18 in that slot.
			h.Run("tap tex_dialog_button_00", "wait 60", "drag tex_card_unit_018 tex_card_unit_000", "wait 60");
			Assert.Equal(18, Party(0)[1, 0]);
			Assert.Contains("前列のユニットは", h.Screen());
			h.Run("tap tex_dialog_button_00", "wait 60", "tap tex_dialog_button_00", "wait 60", "tap tex_dialog_button_00", "wait 60",
				"tap tex_common_matching_save", "wait 60");
			Assert.Contains("sprite tex_matching_save_check", h.Screen());
			Assert.Equal(10, GameData.I.GetVal(GameData.E_VAL.TUTORIAL_STEP));
			// After the matching save sets step 10, the arrow moves to the return button.
			// Returning sets step 11 and raises the party-send flag that Menu had cleared.
			h.Run("tap tex_dialog_button_00", "wait 60");
			Assert.Contains("sprite tex_menu_00_tutorial_arrow (-3.66, -2.60)", h.Screen());
			h.Run("tap tex_common_return_button", "wait 60");
			Assert.Equal(11, GameData.I.GetVal(GameData.E_VAL.TUTORIAL_STEP));
			Assert.True(GameData.I.IsFlag(GameData.E_FLAG.MATCHING_PARTY_SEND));
		}
	}

	[Fact]
	public void ListRefusesUnitsInPartyOrOverCostAndFullPartiesTakeNoMore()
	{
		using (Harness h = Menu())
		{
			// the low-cost party (9): unit 0, max cost 7
			h.Run(FORMATION, "wait 60", "tap tex_common_to_low_cost_formation", "wait 40");
			string s = h.Screen();
			Assert.Contains("text \"7\" (-1.47, 0.65)", s);
			Assert.DoesNotContain("tex_common_matching_save", s);
			// Open the list, pick 24 on page 2, then open the list again on the next empty slot.
			h.Run("tap tex_common_card_blank#1", "wait 60", "tap tex_common_list_page_r", "wait 30",
				"tap tex_card_unit_024", "wait 60", "tap tex_common_card_blank#1", "wait 60");
			s = h.Screen();                                                    // page 2 again: 24 in the party, 25 (r5) over cost 1
			Assert.Equal(1, Count(s, "sprite tex_common_card_party_str "));
			Assert.Equal(1, Count(s, "sprite tex_common_card_cost_str "));
			// Card 25 is over the remaining cost and is refused. The list then pages back to ids
			// 0..23.
			h.Run("tap tex_card_unit_025", "wait 60", "tap tex_common_list_page_l", "wait 30");
			Assert.Equal(18, Count(h.Screen(), "sprite tex_common_card_cost_str "));   // 6..23 are r2 or more
			h.Run("tap tex_card_unit_000", "wait 60");
			Assert.Contains("tex_common_list_window", h.Screen());             // both refused, still the list
			// Slots fill in order: 24 went to [0,1] and 2 goes to [1,0].
			h.Run("tap tex_card_unit_002", "wait 60");
			Assert.Equal(new int[,] { { 0, 24 }, { 2, -1 }, { -1, -1 }, { -1, -1 }, { -1, -1 } }, Party(9));
			s = h.Screen();
			Assert.Equal(7, Count(s, "sprite tex_common_card_blank_2 "));     // no cost left
			// A slot marked as having no cost left opens no list when tapped.
			h.Run("tap tex_common_card_blank_2#1", "wait 60");
			Assert.DoesNotContain("tex_common_list_window", h.Screen());
			h.Run("tap tex_common_to_normal_cost_formation", "wait 40");
			Assert.Contains("text \"20\" (-1.47, 0.65)", h.Screen());

			// a party of PARTY_UNIT_MAX (8) units
			for (int i = 0; i < global::Party.PARTY_UNIT_MAX; i++) GameData.I.SetPartyUnitId(0, i, i);
			h.Run("tap tex_common_list_page_r", "wait 30", "tap tex_common_list_page_l", "wait 30");
			// Only the 2 slots left after 8 units show as blank_2, because the party is full.
			Assert.Equal(2, Count(h.Screen(), "sprite tex_common_card_blank_2 "));
		}
	}

	[Fact]
	public void DragMovesToEmptySlotsAndRemovingNeverTakesTheLastUnit()
	{
		using (Harness h = Menu())
		{
			h.Run(FORMATION, "wait 60",
				"drag tex_card_unit_003 tex_common_card_blank#1", "wait 30",      // move to slot 1 (row 0 back)
				"drag tex_card_unit_001 tex_common_party_num_base", "wait 30",    // dropped on nothing: back
				"tap tex_card_unit_002", "wait 60", "tap tex_common_list_hazusu_button", "wait 60");
			Assert.Equal(new int[,] { { -1, 3 }, { 0, -1 }, { -1, -1 }, { 10, 1 }, { -1, -1 } }, Party(0));

			// In the low-cost party, unit 0 is the only member, so its unit info offers no remove
			// button.
			h.Run("tap tex_common_to_low_cost_formation", "wait 40", "tap tex_card_unit_000", "wait 60");
			Assert.DoesNotContain("tex_common_list_hazusu_button", h.Screen());  // the only unit
			// Dragging the last unit onto the bin also leaves it in the party.
			h.Run("tap tex_common_return_button", "wait 60", "drag tex_card_unit_000 tex_formation_hazusu_icon", "wait 30");
			Assert.Equal(0, Party(9)[0, 0]);
		}
	}

	[Fact]
	public void MatchingMarkFollowsTheChosenParty()
	{
		using (Harness h = Menu())
		{
			// Party no. 1, index 0, starts as the matching party and carries the check mark.
			h.Run(FORMATION, "wait 60");
			Assert.Contains("sprite tex_matching_save_check", h.Screen());
			h.Run("tap tex_common_list_page_r", "wait 30");
			Assert.DoesNotContain("tex_matching_save_check", h.Screen());
			// Marking party no. 2 moves the check mark from no. 1 to no. 2.
			h.Run("tap tex_common_matching_save", "wait 10", "tap tex_common_list_page_l", "wait 30");
			Assert.DoesNotContain("tex_matching_save_check", h.Screen());
			h.Run("tap tex_common_list_page_r", "wait 30");
			Assert.Contains("sprite tex_matching_save_check", h.Screen());
			Assert.Equal(0, GameData.I.GetVal(GameData.E_VAL.MATCHING_USE_PARTY_NO));   // kept until return
		}
	}
}

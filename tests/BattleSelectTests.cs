using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class BattleSelectTests
{
	private static Harness Boot(Action<GameData> set = null, int open = 12) { return Harness.Boot(set, open); }

	// Normal battle all cleared (bonuses taken), technical floors 1..8 open
	private static void AllClear(GameData g)
	{
		g.SetFlag(GameData.E_FLAG.NORMAL_BATTLE_01_ALL_CLEAR, true);
		for (GameData.E_FLAG f = GameData.E_FLAG.NORMAL_BATTLE_01_AREA_1_CLEAR_BONUS; f <= GameData.E_FLAG.NORMAL_BATTLE_01_AREA_5_CLEAR_BONUS; f++) g.SetFlag(f, true);
		for (int i = 1; i <= 8; i++) g.SetStageOpenFlag(i, true, false);
		g.SetVal(GameData.E_VAL.CURRENT_TECHNICAL_BATTLE_FLOOR, 8);
	}

	private static string Msg(int id) { return Harness.Msg(id); }

	private static int Count(string screen, string prefix)
	{
		return Array.FindAll(screen.Split('\n'), l => l.StartsWith(prefix)).Length;
	}

	private static object Field(object obj, string name)
	{
		return obj.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(obj);
	}

	// unit id -> slot (row*2+form) of a saved party
	private static Dictionary<int, int> Slots(int partyNo)
	{
		Dictionary<int, int> slots = new Dictionary<int, int>();
		foreach (Dictionary<string, object> u in (List<object>)GameData.I.CreatePartyJsonData(partyNo)["list"])
		{
			slots[Convert.ToInt32(u["id"])] = Convert.ToInt32(u["row"]) * 2 + Convert.ToInt32(u["form"]);
		}
		return slots;
	}

	[Fact]
	public void TopListsTheBattlesFirstDialogsOnceAndReturnGoesBack()
	{
		using (Harness h = Boot())
		{
			h.Run("tap tex_common_top_battle_button", "wait 30");
			string top = h.Screen();
			Assert.Contains("sprite tex_common_normal_battle_button", top);
			Assert.Contains("sprite tex_common_matching_battle_button", top);
			Assert.Contains("sprite tex_common_ranking_button", top);
			Assert.DoesNotContain("tex_common_technical_battle_button", top);

			h.Run("tap tex_common_matching_battle_button", "wait 30");
			Assert.Contains(Msg(32), h.Screen());
			h.Run("tap tex_dialog_button_00", "wait 30", "tap tex_common_ranking_button", "wait 30");
			Assert.Contains(Msg(160), h.Screen());
			h.Run("tap tex_dialog_button_00", "wait 30");
			Assert.True(GameData.I.IsFlag(GameData.E_FLAG.FIRST_MATCHING_DIALOG));
			Assert.True(GameData.I.IsFlag(GameData.E_FLAG.FIRST_RANKING_DIALOG));

			h.Run("tap tex_common_return_button", "wait 30");
			Assert.Contains("sprite tex_common_top_battle_button", h.Screen());
		}
	}

	[Fact]
	public void NormalMapTurnsToTheSecondWorldAndStage11GoesThroughConfirmationToBattle()
	{
		using (Harness h = Boot())
		{
			h.Run("tap tex_common_top_battle_button", "wait 30", "tap tex_common_normal_battle_button", "wait 30",
				"tap tex_common_list_page_l", "wait 5");
			string world1 = h.Screen();
			Assert.Contains(Msg(24), world1);
			Assert.DoesNotContain("tex_common_list_page_l", world1);
			h.Run("tap tex_common_list_page_r", "wait 5");
			Assert.Contains(Msg(25), h.Screen());

			h.Run("tap tex_menu_00_n_btl_key_1_icon", "wait 30");	// stage 13 is locked
			Assert.Contains("sprite tex_menu_00_n_btl_window", h.Screen());

			h.Run("tap tex_menu_00_n_btl_area_2_icon", "wait 30");
			string conf = h.Screen();
			Assert.Equal(11, GameManager.I.m_StageNo);
			Assert.Contains("text \"森の見張り\" (-2.20, 2.87)", conf);
			Assert.Equal(5 + 3, Count(conf, "sprite tex_card_unit_"));
			Assert.Contains("sprite tex_common_vs_button_00", conf);
			Assert.DoesNotContain("tex_common_limited_button", conf);

			h.Run("tap tex_common_vs_button_00", "wait 40");
			Assert.Equal("battle", PlayerLoop.SceneName);
			Assert.Equal(GameManager.E_MENU_RETURN_POS.NORMAL_BATTLE, GameManager.I.m_MenuReturnPos);
			Assert.Equal(1, GameData.I.GetVal(GameData.E_VAL.NORMAL_BATTLE_01_COUNT));
		}
	}

	[Fact]
	public void MapIconsShowCurrentFallenBackLockedAndBossStages()
	{
		// Stages 1..7 open, fallen back to 5
		using (Harness h = Boot(g => g.m_CurrentNormalBattleStage = 5, 7))
		{
			h.Run("tap tex_common_top_battle_button", "wait 30", "tap tex_common_normal_battle_button", "wait 30");
			string s = h.Screen();
			Assert.Equal(7, Count(s, "sprite tex_menu_00_n_btl_area_1_icon"));	// 1..5 and 8, 9 under keys
			Assert.Equal(2, Count(s, "sprite tex_menu_00_n_btl_black_icon"));		// 6, 7
			Assert.Equal(2, Count(s, "sprite tex_menu_00_n_btl_key_1_icon"));
			Assert.Contains("sprite tex_menu_00_n_btl_boss_1_icon", s);
			Assert.Contains("sprite tex_menu_00_n_btl_key_2_icon", s);
			Assert.Contains("sprite tex_menu_00_n_btl_current_icon (3.31, 0.68)", s);	// stage 5

			h.Run("tap tex_menu_00_n_btl_black_icon", "wait 30");
			Assert.Contains("sprite tex_menu_00_n_btl_window", h.Screen());
			Assert.Equal(5, GameManager.I.m_StageNo);

			h.Run("tap tex_common_list_page_r", "wait 2", "tap tex_common_list_page_r", "wait 2",
				"tap tex_common_list_page_r", "wait 2", "tap tex_common_list_page_r", "wait 2");
			s = h.Screen();
			Assert.Contains(Msg(28), s);
			Assert.Contains("sprite tex_menu_00_n_btl_boss_2_icon", s);
			Assert.Equal(9, Count(s, "sprite tex_menu_00_n_btl_key_1_icon"));
			Assert.DoesNotContain("tex_common_list_page_r", s);
		}
	}

	[Fact]
	public void GoGacyaLeavesTheMapForTheGacha()
	{
		using (Harness h = Boot())
		{
			h.Run("tap tex_common_top_battle_button", "wait 30", "tap tex_common_normal_battle_button", "wait 30",
				"tap tex_common_go_gacya_button", "wait 30");
			string s = h.Screen();
			Assert.Contains("sprite tex_common_title_gacya", s);
			Assert.Contains("sprite tex_common_rare_gacya_button", s);
			Assert.DoesNotContain("tex_menu_00_n_btl_window", s);
		}
	}

	[Fact]
	public void ReturnFromBattleShowsTheFallBackThenPaysTheClearBonusOnce()
	{
		using (Harness h = Boot(g => g.SetFlag(GameData.E_FLAG.NOW_N_BTL_DOWN_INFO, true), 11))
		{
			int[] dialogs = { 30, 34, 0 };
			foreach (int info in dialogs)
			{
				GameManager.I.m_MenuReturnPos = GameManager.E_MENU_RETURN_POS.NORMAL_BATTLE;	// as the battle leaves
				GameManager.I.ChangeScene("menu");
				h.Run("wait 60");
				string s = h.Screen();
				Assert.Contains(Msg(25), s);
				if (info == 0)
				{
					Assert.DoesNotContain("tex_dialog_window_00", s);
					continue;
				}
				Assert.Contains(Msg(info), s);
				h.Run("tap tex_dialog_button_00", "wait 30");
			}
			Assert.False(GameData.I.IsFlag(GameData.E_FLAG.NOW_N_BTL_DOWN_INFO));
			Assert.True(GameData.I.IsFlag(GameData.E_FLAG.NORMAL_BATTLE_01_AREA_1_CLEAR_BONUS));
			Assert.Equal(30000UL, GameData.I.GetMoney());
			Assert.Contains("text \"30,000\"", h.Screen());
		}
	}

	[Fact]
	public void ConfirmationSwitchesPartiesAndDragsSwapMoveAndRemove()
	{
		using (Harness h = Boot())
		{
			h.Run("tap tex_common_top_battle_button", "wait 30", "tap tex_common_normal_battle_button", "wait 30",
				"tap tex_menu_00_n_btl_area_2_icon", "wait 30");
			Dictionary<int, int> before = Slots(0);
			int firstBlank = 0;
			while (before.ContainsValue(firstBlank)) firstBlank++;
			h.Run("drag tex_card_unit_003 tex_card_unit_000", "wait 10");		// swap
			h.Run("drag tex_card_unit_010 tex_common_card_blank", "wait 10");	// move to the first empty slot
			h.Run("drag tex_card_unit_001 tex_formation_hazusu_icon", "wait 10");	// remove
			Dictionary<int, int> after = Slots(0);
			Assert.Equal(before[3], after[0]);
			Assert.Equal(before[0], after[3]);
			Assert.Equal(firstBlank, after[10]);
			Assert.False(after.ContainsKey(1));
			Assert.Equal(4 + 3, Count(h.Screen(), "sprite tex_card_unit_"));

			h.Run("tap tex_common_list_page_r", "wait 30");
			Assert.Equal(1, MenuBehaviour.I.m_NowPartyNo);
			Assert.Contains("sprite tex_card_unit_006", h.Screen());
			h.Run("tap tex_common_list_page_l", "wait 30", "tap tex_common_return_button", "wait 30");
			Assert.Contains("sprite tex_menu_00_n_btl_window", h.Screen());
			Assert.Equal(after, Slots(0));
		}
	}

	[Fact]
	public void ConfirmationPicksThroughTheCardListAndShowsUnitInfoOnLongPress()
	{
		using (Harness h = Boot())
		{
			h.Run("tap tex_common_top_battle_button", "wait 30", "tap tex_common_normal_battle_button", "wait 30",
				"tap tex_menu_00_n_btl_area_2_icon", "wait 30", "tap tex_card_unit_003", "wait 30");
			Assert.Contains("sprite tex_common_list_window", h.Screen());
			int slot = Slots(0)[3];
			h.Run("tap tex_card_unit_006", "wait 30");
			Assert.Equal(slot, Slots(0)[6]);

			h.Run("hold tex_card_unit_006 35", "wait 30");
			Assert.Contains("text \"双剣の傭兵\"", h.Screen());
			h.Run("tap tex_menu_00_close_button", "wait 30");
			Assert.Contains("sprite tex_common_vs_button_00", h.Screen());
		}
	}

	[Fact]
	public void TechnicalFloorGreysVsUntilThePartyMeetsItsRule()
	{
		using (Harness h = Boot(AllClear))
		{
			h.Run("tap tex_common_top_battle_button", "wait 30", "tap tex_common_technical_battle_button", "wait 30");
			string map = h.Screen();
			Assert.Contains(Msg(165), map);
			Assert.Equal(9, Count(map, "sprite tex_menu_00_t_btl_area_icon_01"));
			Assert.Contains("sprite tex_menu_00_n_btl_boss_2_icon", map);
			h.Run("tap tex_menu_00_go_normal_battle_button", "wait 30");
			Assert.Contains(Msg(25), h.Screen());
			h.Run("tap tex_menu_00_go_tec_battle_button", "wait 30");
			Assert.Contains(Msg(165), h.Screen());

			h.Run("tap tex_menu_00_t_btl_area_icon_01#3", "wait 30");	// floor 3: 4 units at most
			Assert.Contains("text \"試練の塔３Ｆ\"", h.Screen());
			Assert.DoesNotContain("sprite tex_common_vs_button_01", h.Screen());	// greyed: the VS button does not blink
			h.Run("tap tex_common_vs_button_00", "wait 40");
			Assert.Equal("menu", PlayerLoop.SceneName);

			h.Run("tap tex_common_limited_button", "wait 30");
			Assert.Contains(Msg(303), h.Screen());
			h.Run("tap tex_dialog_button_00", "wait 30", "drag tex_card_unit_010 tex_formation_hazusu_icon", "wait 10");
			Assert.Contains("sprite tex_common_vs_button_01", h.Screen());

			h.Run("tap tex_common_vs_button_00", "wait 40");
			Assert.Equal("battle", PlayerLoop.SceneName);
			Assert.Equal(3, GameManager.I.m_TechnicalStageNo);
			Assert.Equal(GameManager.E_MENU_RETURN_POS.TECHNICAL_BATTLE, GameManager.I.m_MenuReturnPos);
			Assert.Equal(1, GameData.I.GetVal(GameData.E_VAL.TECHNICAL_BATTLE_COUNT));
			Assert.Equal(-1, GameManager.I.m_BattleTurnLimited);
		}
	}

	[Fact]
	public void TurnLimitedFloorAsksBeforeTheBattle()
	{
		using (Harness h = Boot(AllClear))
		{
			h.Run("tap tex_common_top_battle_button", "wait 30", "tap tex_common_technical_battle_button", "wait 30",
				"tap tex_menu_00_t_btl_area_icon_01#8", "wait 30", "tap tex_common_vs_button_00", "wait 30");
			string s = h.Screen();
			Assert.Contains(Msg(334), s);
			Assert.Contains(Msg(193), s);
			h.Run("tap tex_dialog_button_00#2", "wait 30");		// やめる
			Assert.DoesNotContain("tex_dialog_window_00", h.Screen());
			h.Run("tap tex_common_vs_button_00", "wait 30", "tap tex_dialog_button_00", "wait 40");	// 挑戦する
			Assert.Equal("battle", PlayerLoop.SceneName);
			Assert.Equal(20, GameManager.I.m_BattleTurnLimited);
		}
	}

	[Fact]
	public void TutorialStep2LeadsOnlyToFloor1AndVsWithoutSaving()
	{
		using (Harness h = Boot(g =>
		{
			g.SetFlag(GameData.E_FLAG.TUTORIAL, true);
			g.SetVal(GameData.E_VAL.TUTORIAL_STEP, 2);
			g.m_CurrentNormalBattleStage = 1;
		}, 1))
		{
			h.Run("tap tex_dialog_button_00", "wait 30", "tap tex_common_top_battle_button", "wait 30",
				"tap tex_common_matching_battle_button", "wait 30");
			Assert.DoesNotContain("tex_dialog_window_00", h.Screen());
			h.Run("tap tex_common_normal_battle_button", "wait 30", "tap tex_menu_00_n_btl_key_1_icon", "wait 30");
			Assert.Contains("sprite tex_menu_00_tutorial_arrow", h.Screen());
			h.Run("tap tex_menu_00_n_btl_area_1_icon", "wait 30");
			Assert.Contains(Msg(66), h.Screen());
			h.Run("tap tex_dialog_button_00", "wait 30", "tap tex_card_unit_000", "wait 30");
			Assert.DoesNotContain("tex_common_list_window", h.Screen());

			byte[] save = File.ReadAllBytes(Path.Combine(h.SavePath, "save", "gamedata"));
			h.Run("tap tex_common_vs_button_00", "wait 40");
			Assert.Equal("battle", PlayerLoop.SceneName);
			Assert.Equal(save, File.ReadAllBytes(Path.Combine(h.SavePath, "save", "gamedata")));
		}
	}

	[Fact]
	public void TutorialStep3ExplainsTheNextFloorAndReturnEndsIt()
	{
		using (Harness h = Boot(g =>
		{
			g.SetFlag(GameData.E_FLAG.TUTORIAL, true);
			g.SetVal(GameData.E_VAL.TUTORIAL_STEP, 3);
		}, 2))
		{
			Assert.Contains(Msg(77), h.Screen());
			h.Run("tap tex_dialog_button_00", "wait 30", "tap tex_dialog_button_00", "wait 30", "tap tex_dialog_button_00", "wait 30",
				"tap tex_menu_00_n_btl_area_1_icon", "wait 30");
			Assert.Contains("sprite tex_menu_00_n_btl_window", h.Screen());
			h.Run("tap tex_common_return_button", "wait 30", "tap tex_common_normal_battle_button", "wait 30");
			Assert.Contains("sprite tex_common_normal_battle_button", h.Screen());
			h.Run("tap tex_common_return_button", "wait 30");
			Assert.Equal(4, GameData.I.GetVal(GameData.E_VAL.TUTORIAL_STEP));
			using (Harness again = new Harness(h.SavePath))
			{
				Assert.Equal(4, GameData.I.GetVal(GameData.E_VAL.TUTORIAL_STEP));
			}
		}
	}

	[Fact]
	public void LimitedRulesCheckCountAttributeRarityCostTypeAndForm()
	{
		// rule, "id@slot ..." (slot = row*2+form), meets the rule
		string[,] cases =
		{
			{ "\"PartyNum\":4", "0@0 1@1 2@2 3@3", "True" },
			{ "\"PartyNum\":4", "0@0 1@1 2@2 3@3 5@4", "False" },
			{ "\"Attr\":\"RED_GREEN\"", "0@0 1@1", "True" },
			{ "\"Attr\":\"RED_GREEN\"", "0@0 1@1 2@2", "False" },
			{ "\"Attr\":\"ALL\"", "0@0 1@1 2@2", "True" },
			{ "\"Attr\":\"ALL\"", "0@0 1@1", "False" },
			{ "\"Rare\":3,\"RareSign\":\"UP\"", "12@0 18@2", "True" },
			{ "\"Rare\":3,\"RareSign\":\"UP\"", "12@0 0@2", "False" },
			{ "\"Rare\":2,\"RareSign\":\"DOWN\"", "0@0 6@2", "True" },
			{ "\"Rare\":2,\"RareSign\":\"DOWN\"", "0@0 12@2", "False" },
			{ "\"Rare\":2,\"RareSign\":\"EQUAL\"", "0@0", "False" },
			{ "\"Cost\":8,\"CostSign\":\"DOWN\"", "12@0 18@2", "True" },
			{ "\"Cost\":8,\"CostSign\":\"DOWN\"", "12@0 18@2 6@4", "False" },
			{ "\"Type\":\"SHORT_LONG\"", "0@0 1@1", "True" },
			{ "\"Type\":\"SHORT_LONG\"", "0@0 2@1", "False" },
			{ "\"Type\":\"ALL\"", "0@0 1@1 2@3", "True" },
			{ "\"Type\":\"ALL\"", "0@0 1@1", "False" },
			{ "\"Form\":\"FRONT\"", "0@0 3@2", "True" },
			{ "\"Form\":\"FRONT\"", "0@0 1@1", "False" },
			{ "\"Form\":\"BACK\"", "1@1 4@9", "True" },
			{ "\"Form\":\"BACK\"", "1@1 0@2", "False" },
		};
		using (Harness h = Boot())
		{
			object conf = Field(MenuBehaviour.I, "m_Confirmation");
			Type t = conf.GetType();
			BindingFlags priv = BindingFlags.Instance | BindingFlags.NonPublic;
			for (int i = 0; i < cases.GetLength(0); i++)
			{
				List<int> ids = ((List<int>[])Field(conf, "m_UnitList"))[0];
				List<int> slots = (List<int>)Field(conf, "m_PlayerFormationExistList");
				ids.Clear();
				slots.Clear();
				foreach (string unit in cases[i, 1].Split(' '))
				{
					ids.Add(int.Parse(unit.Split('@')[0]));
					slots.Add(int.Parse(unit.Split('@')[1]));
				}
				t.GetMethod("SetLimitedBattleParam", priv).Invoke(conf, new object[] { MiniJSON.Json.Deserialize("{" + cases[i, 0] + "}") });
				t.GetMethod("LimitedBattleParamCheck", priv).Invoke(conf, null);
				Assert.True(cases[i, 2] == Field(conf, "m_bLimitedOk").ToString(), cases[i, 0] + " " + cases[i, 1]);
			}
		}
	}

	[Fact]
	public void IllegalPartiesAndUnitsOfANewerVersionAreRejected()
	{
		using (Harness h = new Harness())
		{
			GameManager gm = GameManager.I;
			string ok = "{\"list\":[{\"id\":0,\"row\":0,\"form\":0,\"skillLv\":1},{\"id\":12,\"row\":4,\"form\":1,\"skillLv\":1}],\"UserName\":\"a\"}";
			Assert.False(gm.IsIllegalityJson(ok, GameData.COST_MATCH_PARTY_COST_MAX));
			Assert.True(gm.IsIllegalityJson(ok.Replace("\"id\":0", "\"id\":29"), GameData.COST_MATCH_PARTY_COST_MAX));	// rarity 6 + 3 > 7
			Assert.True(gm.IsIllegalityJson(ok.Replace("\"row\":4", "\"row\":5"), GameData.PARTY_COST_MAX));
			Assert.True(gm.IsIllegalityJson("not json", GameData.PARTY_COST_MAX));
			string nine = "{\"list\":[" + string.Join(",", Array.ConvertAll(new int[9], i => "{\"id\":0,\"row\":0,\"form\":0,\"skillLv\":1}")) + "]}";
			Assert.True(gm.IsIllegalityJson(nine, GameData.PARTY_COST_MAX));

			Assert.False(gm.IsPartyInnerAfterVerUnit(ok));
			Assert.True(gm.IsPartyInnerAfterVerUnit(ok.Replace("\"id\":12", "\"id\":30")));
		}
	}
}

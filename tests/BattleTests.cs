/*
 * Drives the game through a Harness that loads a save, plays scripted input such as "tap", "wait",
 * "pause" and "quit", and renders the screen as text, then checks the GameData, BattleBehaviour
 * and BattlePartyMng singletons. The first tests play whole battles through the menus: pay, stage
 * progress, tutorial messages, and a quit whose resume reopens the same save path. The rule tests
 * call the damage and status code directly, reseeding UnityEngine.Random so Expect can recompute
 * each figure. The last tests start a matching battle at once through Battle, then change party
 * state by hand to check targeting, rebirth, protection, heals and the end check.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class BattleTests
{
	/// <summary>
	/// Passes an optional callback that edits GameData before the start, and the open value, which
	/// is 1 unless given, on to Harness.Boot.
	/// </summary>
	private static Harness Boot(Action<GameData> set = null, int open = 1) { return Harness.Boot(set, open); }

	/// <summary>
	/// Reads the private m_State field of the running battle by reflection and returns it as text,
	/// so callers name states as strings such as "WIN_PLAYER"; if the field is renamed, GetField
	/// returns null and every state wait throws.
	/// </summary>
	private static string State() { return BattleBehaviour.I.GetType().GetField("m_State", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(BattleBehaviour.I).ToString(); }

	// Runs frames until the battle is in that state (at most 20000 frames)
	private static void RunTo(Harness h, string state)
	{
		// 2000 rounds of "wait 10" cap the wait at 20000 frames; the assert then shows which state
		// was reached if the cap ran out.
		for (int i = 0; i < 2000 && State() != state; i++) h.Run("wait 10");
		Assert.Equal(state, State());
	}

	private static string Msg(int id) { return Harness.Msg(id); }

	private static string Lives()
	{
		// Lists every unit's NowLife party by party, each followed by a space, so two snapshots
		// can be compared as one string.
		string s = "";
		foreach (Party p in BattlePartyMng.I.m_Party) foreach (Param prm in p.m_Param) s += prm.NowLife + " ";
		return s;
	}

	/// <summary>
	/// Reaches the normal battle map from the top menu, with a 30-frame wait after each tap.
	/// </summary>
	private static readonly string[] TO_NORMAL = { "tap tex_common_top_battle_button", "wait 30", "tap tex_common_normal_battle_button", "wait 30" };

	[Fact]
	public void Stage1WinPaysTheCoinsOpensStage2AndGoesBackToTheMap()
	{
		using (Harness h = Boot())
		{
			h.Run(TO_NORMAL);
			// The 40-frame wait after the VS button lets the battle scene load before the scene
			// name is checked.
			h.Run("tap tex_menu_00_n_btl_area_1_icon", "wait 30", "tap tex_common_vs_button_00", "wait 40");
			Assert.Equal("battle", PlayerLoop.SceneName);
			RunTo(h, "WIN_PLAYER");
			Assert.Contains("sprite tex_btl_win", h.Screen());
			// Two enemies paying 100 each give 200, and the save starts with no money.
			Assert.Equal(200UL, GameData.I.GetMoney());		// two rarity-1 enemies
			Assert.Equal(2, GameData.I.m_CurrentNormalBattleStage);
			Assert.True(GameData.I.IsStageOpenFlag(2, true));

			// A tap anywhere moves from the win banner to the result window.
			h.Run("tap 0 0", "wait 20");
			string result = h.Screen();
			Assert.Contains("sprite tex_btl_result_window", result);
			// Text checks include screen positions, so a layout change breaks them even when the
			// value is right.
			Assert.Contains("text \"200\" (1.64, -0.65)", result);
			h.Run("tap tex_common_close_button", "wait 120");
			string map = h.Screen();
			Assert.Equal("menu", PlayerLoop.SceneName);
			Assert.Contains("text \"200\" (-0.77, 2.87)", map);
			Assert.Contains("sprite tex_menu_00_n_btl_current_icon (-0.89, 0.68)", map);	// stage 2
		}
	}

	[Fact]
	public void Stage50LossFallsBackToTheAreaStartAndSaysSoOnTheMap()
	{
		// With open at 50, the boss of stage 50 is expected to beat the starting party with no
		// help.
		using (Harness h = Boot(null, 50))
		{
			h.Run(TO_NORMAL);
			h.Run("tap tex_menu_00_n_btl_boss_2_icon", "wait 30", "tap tex_common_vs_button_00", "wait 40");
			RunTo(h, "WIN_ENEMY");
			Assert.Contains("sprite tex_btl_lose", h.Screen());
			Assert.Equal(0UL, GameData.I.GetMoney());
			// A loss at stage 50 sets the current stage back to 41, the start of that area.
			Assert.Equal(41, GameData.I.m_CurrentNormalBattleStage);
			// The flag set here is what makes the map show message 30 after the return.
			Assert.True(GameData.I.IsFlag(GameData.E_FLAG.NOW_N_BTL_DOWN_INFO));

			h.Run("tap 0 0", "wait 120");
			Assert.Equal("menu", PlayerLoop.SceneName);
			Assert.Contains(Msg(30), h.Screen());
		}
	}

	[Fact]
	public void TurnLimitedFloorIsLostAtTheLimit()
	{
		// The callback marks the normal battles cleared and opens the first eight technical
		// floors, with floor 8 current.
		using (Harness h = Boot(g =>
		{
			g.SetFlag(GameData.E_FLAG.NORMAL_BATTLE_01_ALL_CLEAR, true);
			// The loop steps the enum from the area 1 bonus flag to the area 5 one, so it depends
			// on those flags having consecutive values.
			for (GameData.E_FLAG f = GameData.E_FLAG.NORMAL_BATTLE_01_AREA_1_CLEAR_BONUS; f <= GameData.E_FLAG.NORMAL_BATTLE_01_AREA_5_CLEAR_BONUS; f++) g.SetFlag(f, true);
			for (int i = 1; i <= 8; i++) g.SetStageOpenFlag(i, true, false);
			g.SetVal(GameData.E_VAL.CURRENT_TECHNICAL_BATTLE_FLOOR, 8);
		}))
		{
			h.Run("tap tex_common_top_battle_button", "wait 30", "tap tex_common_technical_battle_button", "wait 30",
				"tap tex_menu_00_t_btl_area_icon_01#8", "wait 30", "tap tex_common_vs_button_00", "wait 30", "tap tex_dialog_button_00", "wait 40");
			foreach (Party p in BattlePartyMng.I.m_Party)
			{
				// A life buff of 999999 with turn -1, applied through SetMaxLifeBuffDebuff, keeps
				// every player unit standing, so the floor can only end at its turn limit of 20.
				foreach (BattleSpStatus sp in p.m_SpStatus) sp.AddBuffDebuff(true, BattleSpStatus.E_PARTS.LIFE, false, 999999, -1, SkillParam.E_VAL.NONE);
				p.SetMaxLifeBuffDebuff();	// nobody falls
			}
			RunTo(h, "WIN_ENEMY");
			Assert.Equal(20, BattleBehaviour.I.TURN);
			// A floor lost at the limit leaves the current floor at 8.
			Assert.Equal(8, GameData.I.GetVal(GameData.E_VAL.CURRENT_TECHNICAL_BATTLE_FLOOR));
		}
	}

	[Fact]
	public void FirstBattleExplainsItselfAndTheResultThenEndsStep2()
	{
		using (Harness h = Boot(g =>
		{
			// Tutorial mode at step 2 makes the first normal battle show its explanations.
			g.SetFlag(GameData.E_FLAG.TUTORIAL, true);
			g.SetVal(GameData.E_VAL.TUTORIAL_STEP, 2);
		}))
		{
			// The first tap closes the dialog shown at start, before the menus can be used.
			h.Run("tap tex_dialog_button_00", "wait 30");
			h.Run(TO_NORMAL);
			h.Run("tap tex_menu_00_n_btl_area_1_icon", "wait 30", "tap tex_dialog_button_00", "wait 30", "tap tex_common_vs_button_00", "wait 100");
			// The explanations must appear in this order; each is checked, then closed with the
			// dialog button, which shows the next.
			foreach (int info in new[] { 68, 70, 162, 164, 72 })
			{
				Assert.Contains(Msg(info), h.Screen());
				h.Run("tap tex_dialog_button_00", "wait 30");
			}
			RunTo(h, "WIN_PLAYER");
			h.Run("tap 0 0", "wait 30");
			foreach (int info in new[] { 74, 75 })
			{
				Assert.Contains(Msg(info), h.Screen());
				h.Run("tap tex_dialog_button_00", "wait 30");
			}
			h.Run("tap tex_common_close_button", "wait 60");
			// Closing the tutorial result moves the step from 2 to 3.
			Assert.Equal(3, GameData.I.GetVal(GameData.E_VAL.TUTORIAL_STEP));
			Assert.Equal("menu", PlayerLoop.SceneName);
		}
	}

	[Fact]
	public void QuitDuringAReplayedStageResumesItAtThatTurnOnTheNextStart()
	{
		// These values outlive the first harness, so the second run can compare against them.
		string path, lives;
		int turn;
		using (Harness h = Boot(null, 2))
		{
			path = h.SavePath;
			h.Run(TO_NORMAL);
			// With open at 2 the current stage is 2, and this battle replays stage 1.
			h.Run("tap tex_menu_00_n_btl_area_1_icon#1", "wait 30", "tap tex_common_vs_button_00", "wait 40");
			while (BattleBehaviour.I.TURN < 4) h.Run("wait 10");
			h.Run("pause");		// to the background and back: saved, and the battle goes on
			// A pause and return saves but does not set SUSPEND_BATTLE, since the battle goes on.
			Assert.False(GameData.I.IsFlag(GameData.E_FLAG.SUSPEND_BATTLE));
			// Waiting for ACTION_ATTACK makes the quit land in the middle of an attack.
			RunTo(h, "ACTION_ATTACK");
			turn = BattleBehaviour.I.TURN;
			lives = Lives();
			h.Run("quit");
		}
		// A new Harness on the saved path starts from the title, as a fresh launch would.
		using (Harness h = new Harness(path))
		{
			// Quitting mid-battle left SUSPEND_BATTLE set in the save.
			Assert.True(GameData.I.IsFlag(GameData.E_FLAG.SUSPEND_BATTLE));
			h.Run("wait 400", "tap tex_title_02_0", "wait 150", "tap tex_title_bg");
			// After the title taps, at most 100 single frames are allowed for the battle scene to
			// return.
			for (int i = 0; i < 100 && PlayerLoop.SceneName != "battle"; i++) h.Run("wait 1");
			Assert.Equal(turn, BattleBehaviour.I.TURN);
			Assert.Equal(lives, Lives());
			// The flag is cleared once the battle has resumed, so a further restart would not
			// resume it again.
			Assert.False(GameData.I.IsFlag(GameData.E_FLAG.SUSPEND_BATTLE));
			Assert.Contains("text \"01\" (-1.65, 2.88)", h.Screen());	// stage 1, not the current stage
			RunTo(h, "WIN_PLAYER");
			h.Run("tap 0 0", "wait 20", "tap tex_common_close_button", "wait 120");
			// Winning a replayed stage leaves the current stage at 2 and does not open stage 3.
			Assert.Equal(2, GameData.I.m_CurrentNormalBattleStage);
			Assert.False(GameData.I.IsStageOpenFlag(3, true));
			Assert.Contains("sprite tex_menu_00_n_btl_current_icon (-0.89, 0.68)", h.Screen());	// back on the map
		}
	}

	//==================================================
	// Rules
	//==================================================
	private static Dictionary<string, object> Unit(int attr, int atk, int def, int critical)
	{
		// Builds a unit with 1000 life and rarity 1 from JSON; a critical of -100 is used for
		// units that never crit, and 100 for the unit that always crits.
		return (Dictionary<string, object>)MiniJSON.Json.Deserialize("{\"id\":0,\"file_name\":\"\",\"name\":\"\",\"rarity\":1,\"life\":1000,\"atk\":" + atk +
			",\"def\":" + def + ",\"critical\":" + critical + ",\"ctg\":0,\"target\":0,\"skill_id\":-1,\"attr\":" + attr + ",\"long_atk\":-1}");
	}

	// BattleCalc.DamageCalc with the draws it makes from this seed: (2atk-def) x critical x attribute x (100+Range(0,11))/100 x condition
	private static int Damage(int seed, Param act, Param trg, BattleSpStatus actSp, BattleSpStatus trgSp)
	{
		// Setting the seed just before the call fixes the random draws DamageCalc makes.
		UnityEngine.Random.seed = seed;
		return BattleCalc.DamageCalc(ref act, ref trg, 1f, ref actSp, ref trgSp);
	}

	private static int Expect(int seed, float sa, float critical, float attr, float cond)
	{
		UnityEngine.Random.seed = seed;
		// Range(0, 11) on ints returns 0 to 10, so the spread factor runs from 1.00 to 1.10.
		float random = (UnityEngine.Random.Range(0, 11) + 100f) / 100f;
		// Adding 0.5 before the cast rounds to nearest; for example sa 150, weak 1.2 and a draw of
		// 5 give 150 x 1.2 x 1.05 = 189.0, and 189.5 truncates to 189.
		return (int)(sa * critical * attr * random * cond * 1f * 1f * 1f + 0.5f);
	}

	[Fact]
	public void DamageCalcAppliesAttributeCriticalConditionReductionAndClamps()
	{
		using (Harness h = new Harness())
		{
			// Attributes 0, 1 and 2 on the same stats; with atk 100 and def 50 the base is 2 x 100
			// - 50 = 150.
			Param red = new Param(Unit(0, 100, 50, -100)), green = new Param(Unit(1, 100, 50, -100)), blue = new Param(Unit(2, 100, 50, -100));
			Assert.Equal(Expect(3, 150f, 1f, 1f, 1f), Damage(3, red, red, new BattleSpStatus(), new BattleSpStatus()));
			// The Now flags are static and describe only the most recent DamageCalc call.
			Assert.False(BattleCalc.NowWeak || BattleCalc.NowResist || BattleCalc.NowCritical);
			Assert.Equal(Expect(3, 150f, 1f, 1.2f, 1f), Damage(3, red, green, new BattleSpStatus(), new BattleSpStatus()));
			Assert.True(BattleCalc.NowWeak);
			Assert.Equal(Expect(3, 150f, 1f, 0.8f, 1f), Damage(3, red, blue, new BattleSpStatus(), new BattleSpStatus()));
			Assert.True(BattleCalc.NowResist);

			// always critical: x1.25, the attacker's condition up and, when weak, the target's down; a critical damage buff replaces 1.25
			Param sure = new Param(Unit(0, 100, 50, 100));
			BattleSpStatus actSp = new BattleSpStatus(), trgSp = new BattleSpStatus();
			// An always-critical attacker against a weak target gets 1.25 x 1.2, and the hit also
			// changes both sides' condition.
			Assert.Equal(Expect(4, 150f, 1.25f, 1.2f, 1f), Damage(4, sure, green, actSp, trgSp));
			Assert.True(BattleCalc.NowCritical);
			Assert.Equal(BattleSpStatus.E_CONDITION.FINE, actSp.NowCondition());
			Assert.Equal(BattleSpStatus.E_CONDITION.BAD, trgSp.NowCondition());
			actSp = new BattleSpStatus();
			// A +50 critical damage rate buff makes the critical factor 1.5 in place of 1.25;
			// against red there is no attribute factor.
			actSp.AddBuffDebuff(true, BattleSpStatus.E_PARTS.CRITICAL_DAMAGE, true, 50, -1, SkillParam.E_VAL.NONE);
			Assert.Equal(Expect(4, 150f, 1.5f, 1f, 1f), Damage(4, sure, red, actSp, new BattleSpStatus()));

			// condition: PERFECT x1.1, MORE_BAD x0.9, and it drifts one step back to NORMAL
			actSp = new BattleSpStatus();
			actSp.AddCondition(true, 5);
			Assert.Equal(Expect(5, 150f, 1f, 1f, 1.1f), Damage(5, red, red, actSp, new BattleSpStatus()));
			// After one attack at PERFECT, the condition has stepped back to FINE.
			Assert.Equal(BattleSpStatus.E_CONDITION.FINE, actSp.NowCondition());
			actSp.SetConditionFix(BattleSpStatus.E_CONDITION.MORE_BAD);
			Assert.Equal(Expect(5, 150f, 1f, 1f, 0.9f), Damage(5, red, red, actSp, new BattleSpStatus()));

			// reduction: the largest that applies, none above its threshold; 100% gives 0, and no critical with it
			trgSp = new BattleSpStatus();
			trgSp.AddDamageReduction(BattleSpStatus.E_REDUCTION_CTG.NUM_TURN, 30, false, 2, SkillParam.E_VAL.NONE, 0);
			// With a 30 reduction and a 90 one carrying the last argument 10 both present, only
			// the 30 is applied, as the expected value shows.
			trgSp.AddDamageReduction(BattleSpStatus.E_REDUCTION_CTG.NUM_TURN, 90, false, 2, SkillParam.E_VAL.NONE, 10);
			int d = Expect(6, 150f, 1f, 1f, 1f);
			// The cut is truncated; for example d = 155 gives 155 - (int)46.5 = 109.
			Assert.Equal(d - (int)(d * 0.3f), Damage(6, red, red, new BattleSpStatus(), trgSp));
			Assert.True(BattleCalc.NowDamageReduction);
			trgSp.AddDamageReduction(BattleSpStatus.E_REDUCTION_CTG.EVER, 100, false, -1, SkillParam.E_VAL.NONE, 0);
			Assert.Equal(0, Damage(6, sure, red, new BattleSpStatus(), trgSp));
			Assert.False(BattleCalc.NowCritical);

			// clamps: at least 1; instant death is 9999 and critical
			Assert.Equal(1, Damage(7, new Param(Unit(0, 1, 500, -100)), red, new BattleSpStatus(), new BattleSpStatus()));
			actSp = new BattleSpStatus();
			// This death entry turns the hit into DAMAGE_MAX and marks it critical.
			actSp.AddDeath(SkillParam.E_VAL.TRUE_DAMAGE_CRITICAL, SkillParam.E_VAL.NONE, SkillParam.E_VAL.NONE, 0, 1);
			Assert.Equal(BattleCalc.DAMAGE_MAX, Damage(8, sure, red, actSp, new BattleSpStatus()));
			Assert.True(BattleCalc.NowCritical);
		}
	}

	[Fact]
	public void BuffsStackAsBuffsLessDebuffsAndBuffsAndReductionsExpireByTheirTurns()
	{
		// The ATK entries are +30 for two turns, -10 forever, +5 until the unit leaves the front,
		// +100 only toward a near unit for one turn, and a delayed +20 rate for one turn; the DEF
		// entry is a turn buff.
		BattleSpStatus sp = new BattleSpStatus();
		sp.AddBuffDebuff(true, BattleSpStatus.E_PARTS.ATK, false, 30, 2, SkillParam.E_VAL.NONE);
		sp.AddBuffDebuff(false, BattleSpStatus.E_PARTS.ATK, false, 10, BattleSpStatus.EVER_TURN, SkillParam.E_VAL.NONE);
		sp.AddBuffDebuff(true, BattleSpStatus.E_PARTS.ATK, false, 5, BattleSpStatus.FORE_FRONT_TURN, SkillParam.E_VAL.NONE);
		sp.AddBuffDebuff(true, BattleSpStatus.E_PARTS.ATK, false, 100, 1, SkillParam.E_VAL.NEAR_UNIT);
		sp.AddDelayBuffDebuff(true, BattleSpStatus.E_PARTS.ATK, true, 20, 1, SkillParam.E_VAL.NONE);
		sp.AddTurnBuff(BattleSpStatus.E_PARTS.DEF, true, 5, 5, 12);
		Func<int> atk = () => sp.GetTotalBuffDebuff(BattleSpStatus.E_PARTS.ATK, false, SkillParam.E_VAL.NONE, SkillParam.E_VAL.NONE, SkillParam.E_VAL.NONE);
		Func<int> atkRate = () => sp.GetTotalBuffDebuff(BattleSpStatus.E_PARTS.ATK, true, SkillParam.E_VAL.NONE, SkillParam.E_VAL.NONE, SkillParam.E_VAL.NONE);
		Func<int> def = () => sp.GetTotalTurnBuff(BattleSpStatus.E_PARTS.DEF, true);

		// 30 - 10 + 5 = 25; the near-unit +100 is left out unless that condition is asked for,
		// which gives 125.
		Assert.Equal(25, atk());
		Assert.Equal(125, sp.GetTotalBuffDebuff(BattleSpStatus.E_PARTS.ATK, false, SkillParam.E_VAL.NEAR_UNIT, SkillParam.E_VAL.NONE, SkillParam.E_VAL.NONE));
		Assert.Equal(0, atkRate());
		sp.Update(false);
		// After one Update the delayed +20 rate starts, and the DEF turn buff grows from 5 to 10.
		Assert.Equal(new[] { 25, 20, 10 }, new[] { atk(), atkRate(), def() });
		sp.Update(false);
		// The two-turn +30 is gone, giving -10 + 5 = -5, and DEF stops at its cap of 12.
		Assert.Equal(new[] { -5, 20, 12 }, new[] { atk(), atkRate(), def() });
		sp.Update(true);
		// Update(true) drops the front-only +5, leaving the lasting -10.
		Assert.Equal(new[] { -10, 20, 12 }, new[] { atk(), atkRate(), def() });

		// a life-condition buff counts at or below (DOWN) or at or above (UP) its life percent
		sp.AddLifeCondiBuffDebuff(true, BattleSpStatus.E_PARTS.CRITICAL_RATE, true, 7, SkillParam.E_VAL.SELF_LIFE_DOWN, 50, 1);
		sp.AddLifeCondiBuffDebuff(true, BattleSpStatus.E_PARTS.CRITICAL_RATE, true, 30, SkillParam.E_VAL.SELF_LIFE_UP, 80, 1);
		Func<int, int> critical = life => sp.GetTotalLifeConditionBuffDebuff(BattleSpStatus.E_PARTS.CRITICAL_RATE, true, life);
		// The DOWN 7 counts at 30 and 50, the UP 30 counts at 80 and 100, and at 60 neither
		// applies.
		Assert.Equal(new[] { 7, 7, 0, 30, 30 }, new[] { critical(30), critical(50), critical(60), critical(80), critical(100) });

		// a one-time reduction goes after the hit, a turn one at its turn end
		Func<int> cut = () => sp.GetDamageReduction(global::Unit.E_UNIT_CTG.SHORT, 100, SkillParam.E_VAL.NONE);
		sp.AddDamageReduction(BattleSpStatus.E_REDUCTION_CTG.TURN_INSTANT, 50, true, 0, SkillParam.E_VAL.NONE, 0);
		sp.AddDamageReduction(BattleSpStatus.E_REDUCTION_CTG.NUM_TURN, 20, false, 1, SkillParam.E_VAL.NONE, 0);
		// With both reductions present the larger, 50, is used.
		Assert.Equal(50, cut());
		// ClrDamageReduction(true) removes the one-time reduction, leaving the one-turn 20 until
		// the next Update.
		sp.ClrDamageReduction(true);
		Assert.Equal(20, cut());
		sp.Update(false);
		Assert.Equal(0, cut());
	}

	private static AudioSource BgmChannel(int ch)
	{
		// Reads the player's private m_Audios array by reflection and returns the AudioSource of
		// one channel.
		return ((UnityLib.LibAudioPlay[])typeof(UnityLib.LibBgmPlayer).GetField("m_Audios", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(UnityLib.LibBgmPlayer.I))[ch].PlaySource;
	}

	[Fact]
	public void JinglePausedResumesSePausedThenStoppedFreesItsChannelIntroAfterACrossfadeKeepsItsVolume()
	{
		using (Harness h = new Harness())
		{
			h.Run("wait 1");
			UnityLib.LibBgmPlayer.Play(GameSound.GetBgmName(E_BGM_ID.WIN_JINGLE), 1f, false);
			h.Run("wait 10");
			UnityLib.LibBgmPlayer.Pause();
			h.Run("wait 10");
			// A jingle paused and then resumed is expected to be playing again one frame later.
			UnityLib.LibBgmPlayer.I.UnPauseCore();
			h.Run("wait 1");
			Assert.Contains("sound jingle_win", h.Screen());

			int ch = UnityLib.libSEPlayer.Play(GameSound.GetSeName(E_SE_ID.OK));
			UnityLib.libSEPlayer.Pause(ch);
			UnityLib.libSEPlayer.Stop(ch);
			// A paused SE that is then stopped frees its channel, so the next play gets the same
			// channel number.
			Assert.Equal(ch, UnityLib.libSEPlayer.Play(GameSound.GetSeName(E_SE_ID.OK)));

			// channel 1 fades out from the second crossfade when the intro reserves the loop on it
			UnityLib.LibBgmPlayer.Play(GameSound.GetBgmName(E_BGM_ID.MENU), 1f, true);
			// Two crossfades of 30 frames each, then an intro that queues its loop, all in the
			// same frame.
			UnityLib.LibBgmPlayer.Play(GameSound.GetBgmName(E_BGM_ID.MATTING_BATTLE), 1f, true, 30);
			UnityLib.LibBgmPlayer.Play(GameSound.GetBgmName(E_BGM_ID.MENU), 1f, true, 30);
			UnityLib.LibBgmPlayer.I.PlayIntroCore(GameSound.GetBgmName(E_BGM_ID.NORMAL_BATTLE_ZENHAN_INTRO_ONLY), GameSound.GetBgmName(E_BGM_ID.NORMAL_BATTLE_ZENHAN), 1f, true);
			h.Run("wait 60");
			Assert.Contains("sound normal_battle_Zenhan", h.Screen());
			// The loop channel must end at full volume rather than at a level left over from the
			// fades.
			Assert.Equal(1f, BgmChannel(1).volume);
		}
	}

	// A battle started at once between two given parties (the matching party slot and the matching opponent)
	private static Harness Battle(string player, string enemy)
	{
		// A plain Harness with no Boot; the matching party and opponent JSON then go straight into
		// GameData before the battle scene starts, and the caller disposes the harness.
		Harness h = new Harness();
		GameData.I.SetParty(0, (Dictionary<string, object>)MiniJSON.Json.Deserialize(player), true);
		GameData.I.SetVal(GameData.E_VAL.MATCHING_USE_PARTY_NO, 0);
		GameData.I.SetFlag(GameData.E_FLAG.MATCHING_BATTLE, true);
		GameData.I.m_MatchingJson = enemy;
		PlayerLoop.Start("battle");
		return h;
	}

	// player (saved parties list by row): 0 SHORT row 0 front, 1 MIDDLE row 1 back, 2 LONG (front target) row 2 back, 3 LONG (back target) row 3 back
	// enemy:  0 row 0 front, 1 row 0 back, 2 row 2 front
	private const string PLAYER = "{\"list\":[{\"id\":0,\"row\":0,\"form\":0},{\"id\":2,\"row\":1,\"form\":1},{\"id\":1,\"row\":2,\"form\":1},{\"id\":4,\"row\":3,\"form\":1}]}";
	/// <summary>
	/// All three enemies use skill level 1.
	/// </summary>
	private const string ENEMY = "{\"list\":[{\"id\":3,\"row\":0,\"form\":0,\"skillLv\":1},{\"id\":5,\"row\":0,\"form\":1,\"skillLv\":1},{\"id\":10,\"row\":2,\"form\":0,\"skillLv\":1}]}";

	// Which enemy units lost life from one SendDamage
	private static string Hit(int no)
	{
		Party enemy = BattlePartyMng.I.m_Party[1];
		// Lives are copied before the attack, since SendDamage changes them in place.
		int[] before = Array.ConvertAll(enemy.m_Param, p => p.NowLife);
		BattlePartyMng.I.SendDamage(E_UNIT_SIDE.PLAYER, no);
		string hit = "";
		// Indices whose life fell are joined in order, so "01" means units 0 and 1 were hit and ""
		// means a miss; healing or unchanged life does not count.
		for (int i = 0; i < before.Length; i++) if (enemy.m_Param[i].NowLife < before[i]) hit += i;
		return hit;
	}

	[Fact]
	public void SendDamageTargetsByRowProvokeRangeAndPiercing()
	{
		using (Harness h = Battle(PLAYER, ENEMY))
		{
			Party player = BattlePartyMng.I.m_Party[0], enemy = BattlePartyMng.I.m_Party[1];
			Assert.Equal("0", Hit(0));		// short: the front unit of its own row
			Assert.Equal("2", Hit(2));		// long with a front target: the front unit of its own row
			Assert.Equal("1", Hit(3));		// long with a back target: the back row
			// Provoke is set by hand and cleared right after, so the later checks are not
			// affected.
			enemy.m_SpStatus[2].Provoke = true;
			Assert.Equal("2", Hit(0));		// a provoking front unit draws the attack
			enemy.m_SpStatus[2].Provoke = false;

			player.m_SpStatus[0].SetPiercingFlag(true);
			// Piercing is checked from the front column 0, since from column 1 the same attack
			// hits only one unit.
			player.m_Unit[0].m_Column = 0;
			int life = enemy.m_Param[1].NowLife;
			Assert.Equal("01", Hit(0));	// pierces to the back unit of that row
			// the distance damage to the pierced unit counts its own column: 0 + 2, x(1 + 1600% x 2/8)
			int pierced = life - enemy.m_Param[1].NowLife;
			// With a rate of 1600 and the pierced unit at column 2, the factor is 1 + 16 x 2/8 =
			// 5; the unit left with three times the plain pierce damage must fall.
			player.m_SpStatus[0].SetDistanceSendDamageRate(1600);
			enemy.m_Unit[0].m_Column = 0;
			enemy.m_Unit[1].m_Column = 2;
			enemy.m_Param[1].NowLife = pierced * 3;
			Hit(0);
			Assert.Equal(0, enemy.m_Param[1].NowLife);
			player.m_SpStatus[0].SetDistanceSendDamageRate(100);
			// The rate goes back to 100 and unit 1's life is restored before the next check.
			enemy.m_Param[1].NowLife = life;
			player.m_Unit[0].m_Column = 1;
			Assert.Equal("0", Hit(0));		// not from behind the front column

			// With both front units dead, the short attacker has nothing to hit, while middle and
			// long find unit 1.
			enemy.m_Param[0].NowLife = enemy.m_Param[2].NowLife = 0;
			Assert.Equal("", Hit(0));		// short: no front unit, a miss
			Assert.Equal("1", Hit(1));		// middle: the back row when no front is left
			Assert.Equal("1", Hit(2));		// long: the other row
		}
	}

	// Runs frame by frame until the condition holds (at most 20000 frames)
	private static void Until(Harness h, Func<bool> done)
	{
		// Single-frame steps let a check stop in the same frame a change first shows.
		for (int i = 0; i < 20000 && !done(); i++) h.Run("wait 1");
		Assert.True(done());
	}

	[Fact]
	public void AFallenUnitWithRebirthStandsAgainWithItsRebirthLifeOnce()
	{
		// enemy 騎兵 at its top level: on reaching the front column it always takes 不屈の突撃 (once, 30+3x8% life, ATK +20%)
		using (Harness h = Battle("{\"list\":[{\"id\":0,\"row\":0,\"form\":0}]}", "{\"list\":[{\"id\":8,\"row\":0,\"form\":0,\"skillLv\":9}]}"))
		{
			Party enemy = BattlePartyMng.I.m_Party[1];
			// Waits until the unit has taken its rebirth skill; the dropped life then lets the
			// next hit knock it down.
			Until(h, () => enemy.m_SpStatus[0].GetRebirthValue() > 0);
			enemy.m_Param[0].NowLife = 1;
			Until(h, () => enemy.m_Param[0].NowLife != 1);
			// 30 + 3 x 8 = 54% of max life, rounded; for example a max life of 1000 comes back as
			// 540.
			Assert.Equal((int)(enemy.m_Param[0].MaxLife * 54 / 100f + 0.5f), enemy.m_Param[0].NowLife);
			// The rebirth value is used up, so the second fall ends the battle.
			Assert.Equal(0, enemy.m_SpStatus[0].GetRebirthValue());
			Assert.Equal(20, enemy.m_SpStatus[0].GetTotalBuffDebuff(BattleSpStatus.E_PARTS.ATK, true, SkillParam.E_VAL.NONE, SkillParam.E_VAL.NONE, SkillParam.E_VAL.NONE));
			h.Run("wait 60");
			Assert.Contains("sprite tex_unit_unit_008", h.Screen());

			enemy.m_Param[0].NowLife = 1;
			RunTo(h, "WIN_PLAYER");		// the second fall is for good
		}
	}

	[Fact]
	public void AProtectedUnitsAttackerHitsItsLivingProtectorInstead()
	{
		// enemy 蒼き覇王 (row 1) at its top level always covers itself and the rows beside it for three turns
		using (Harness h = Battle(PLAYER, "{\"list\":[{\"id\":27,\"row\":1,\"form\":0,\"skillLv\":5},{\"id\":3,\"row\":0,\"form\":0,\"skillLv\":1},{\"id\":10,\"row\":3,\"form\":0,\"skillLv\":1}]}"))
		{
			Party enemy = BattlePartyMng.I.m_Party[1];
			// Unit 0 protects unit 1, which is in row 0.
			Until(h, () => enemy.m_SpStatus[1].GetProtectChaNo() == 0);
			// Player unit 0 aims at row 0, which is unit 1, but its protector, unit 0, takes the
			// hit.
			Assert.Equal("0", Hit(0));		// meant for row 0
			Assert.Equal("2", Hit(3));		// row 3 is not beside it
			enemy.m_Param[0].NowLife = 0;
			// With the protector dead, the hit reaches unit 1 itself.
			Assert.Equal("1", Hit(0));
		}
	}

	[Fact]
	public void HealsAddTheHealSupport()
	{
		using (Harness h = Battle(PLAYER, ENEMY))
		{
			Party player = BattlePartyMng.I.m_Party[0];
			player.m_Param[0].NowLife = 100;
			player.m_SpStatus[0].AddHeal(50, 2);
			player.m_SpStatus[0].SetHealSupport(30, 2);
			player.HealCalc();
			// 100 + 50 heal + 30 support = 180.
			Assert.Equal(180, player.m_Param[0].NowLife);
		}
	}

	[Fact]
	public void AForbiddenAttackHoldsUntilThePartyIsDownToItsCount()
	{
		using (Harness h = Battle(PLAYER, ENEMY))
		{
			Party enemy = BattlePartyMng.I.m_Party[1];
			bool bShort = false;
			// Column 0 puts the unit at the front, so it can attack before the forbid is added.
			enemy.m_Unit[0].m_Column = 0;
			Assert.True(enemy.IsAttackPossible(ref bShort, false));
			// Attacks are held while more than two units of the party still stand.
			enemy.m_SpStatus[0].AddForbiddenAttack(2, BattleSpStatus.EVER_TURN);
			Assert.False(enemy.IsAttackPossible(ref bShort, false));
			enemy.TurnEndUpdate();
			Assert.False(enemy.IsAttackPossible(ref bShort, false));	// three left
			// Killing unit 2 leaves two, so the next turn end frees the attack.
			enemy.m_Param[2].NowLife = 0;
			enemy.TurnEndUpdate();
			Assert.True(enemy.IsAttackPossible(ref bShort, false));
		}
	}

	[Fact]
	public void TheShieldThatCostsDefenceCutsDamageForItsTurnsThenTheDelayedDebuffStarts()
	{
		// enemy 聖騎士 at its top level always takes 捨て身の盾 at the battle start: 40+3x6% less damage for 3 turns, then DEF -20%
		using (Harness h = Battle(PLAYER, "{\"list\":[{\"id\":18,\"row\":0,\"form\":0,\"skillLv\":7}]}"))
		{
			Party enemy = BattlePartyMng.I.m_Party[1];
			BattleSpStatus sp = enemy.m_SpStatus[0];
			Func<int> cut = () => sp.GetDamageReduction(global::Unit.E_UNIT_CTG.SHORT, 100, SkillParam.E_VAL.NONE);
			Func<int> def = () => sp.GetTotalBuffDebuff(BattleSpStatus.E_PARTS.DEF, true, SkillParam.E_VAL.NONE, SkillParam.E_VAL.NONE, SkillParam.E_VAL.NONE);
			// Until stops as soon as the shield shows, in the same turn it was taken.
			Until(h, () => cut() > 0);
			Assert.Equal(new[] { 58, 0 }, new[] { cut(), def() });
			enemy.TurnEndUpdate();
			enemy.TurnEndUpdate();
			// 40 + 3 x 6 = 58 holds through two more turn ends.
			Assert.Equal(new[] { 58, 0 }, new[] { cut(), def() });
			enemy.TurnEndUpdate();
			// At the third turn end the shield ends and the delayed DEF -20% starts.
			Assert.Equal(new[] { 0, -20 }, new[] { cut(), def() });
		}
	}

	[Fact]
	public void BothSidesAttacksOfATurnLandEvenFromAUnitThatFalls()
	{
		using (Harness h = Battle(PLAYER, ENEMY))
		{
			Party player = BattlePartyMng.I.m_Party[0], enemy = BattlePartyMng.I.m_Party[1];
			player.m_Unit[0].m_Column = enemy.m_Unit[0].m_Column = 0;
			enemy.m_Param[0].NowLife = 1;
			int life = player.m_Param[0].NowLife;
			player.Attack();
			enemy.Attack();
			// Both attacks are queued before any damage is resolved, so the enemy's attack lands
			// even though its unit falls first.
			player.DamageCalc();	// party 0 first: the enemy front unit falls
			enemy.DamageCalc();
			Assert.False(enemy.IsExistCha(0));
			Assert.True(player.m_Param[0].NowLife < life);
		}
	}

	[Fact]
	public void IsBattleEndLosesOnADoubleWipe()
	{
		using (Harness h = Battle(PLAYER, ENEMY))
		{
			Party[] party = BattlePartyMng.I.m_Party;
			// MAX starts the side as unset, and IsBattleEnd fills it in.
			E_UNIT_SIDE side = E_UNIT_SIDE.MAX;
			Assert.False(BattlePartyMng.I.IsBattleEnd(ref side));
			foreach (Param p in party[1].m_Param) p.NowLife = 0;
			Assert.True(BattlePartyMng.I.IsBattleEnd(ref side));
			Assert.Equal(E_UNIT_SIDE.PLAYER, side);
			foreach (Param p in party[0].m_Param) p.NowLife = 0;
			// Once both parties are wiped, the winner is ENEMY, so a double wipe is a loss.
			Assert.True(BattlePartyMng.I.IsBattleEnd(ref side));
			Assert.Equal(E_UNIT_SIDE.ENEMY, side);
		}
	}
}

/*
 * Plays matching battles and the ranking against a local GameServer process. Each test starts that
 * process itself, and the game reaches it through the http_proxy variable. Server reads the
 * listening address from the process's first output line and gathers later lines, one per request,
 * for Logged to wait on. Player boots a fresh player under a DEVICE_ID just past the tutorial,
 * with optional GameData changes such as OneUnit's party. Get and Register fill the server
 * directly, and tests save one player's formation before booting the next, so the server holds
 * both. The last test points the proxy at a listener that never answers and at one that only
 * replies 520.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

// The matching battle and the ranking through the server stand-in (stubs/GameServer), started as a program on a free
// loopback port; the game reaches it through http_proxy as it would reach server-a / server-b
public class MatchingTests
{
	/// <summary>
	/// The tests look for this sprite right after a request starts, and for its absence once the
	/// request is answered.
	/// </summary>
	private const string CONNECTING = "sprite tex_loading_connecting";
	private static readonly string[] TO_MATCHING = { "tap tex_common_top_battle_button", "wait 60", "tap tex_common_matching_battle_button", "wait 60" };
	/// <summary>
	/// The select dialog's first button is normal matching and its second is low-cost matching.
	/// </summary>
	private const string NORMAL = "tap tex_common_select_button_base#1", LOW_COST = "tap tex_common_select_button_base#2", OK = "tap tex_dialog_button_00";

	private sealed class Server : IDisposable
	{
		private readonly Process m_Process;
		private readonly List<string> m_Log = new List<string>();

		public Server()
		{
			// stubs/GameServer/bin/<Debug>/net10.0/GameServer.dll of this checkout (tests/Tests.csproj builds it)
			string dir = AppContext.BaseDirectory.TrimEnd('/');
			// The last two parts of the test output folder, for example Debug/net10.0, give the
			// matching GameServer build folder.
			string tail = Path.Combine(Path.GetFileName(Path.GetDirectoryName(dir)), Path.GetFileName(dir));
			string dll = null;
			// Walks up from the output folder, one parent at a time, until an ancestor holds
			// stubs/GameServer/bin/<tail>/GameServer.dll.
			for (DirectoryInfo d = new DirectoryInfo(dir); dll == null || !File.Exists(dll); d = d.Parent)
			{
				dll = Path.Combine(d.FullName, "stubs", "GameServer", "bin", tail, "GameServer.dll");
			}
			m_Process = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" 0") { RedirectStandardOutput = true });
			string first = m_Process.StandardOutput.ReadLine();	// "GameServer stand-in listening on http://127.0.0.1:PORT/"
			Environment.SetEnvironmentVariable("http_proxy", first.Substring(first.IndexOf("http://")));
			// A background thread keeps reading output lines into m_Log, under the same lock that
			// All takes.
			new Thread(() => { string line; while ((line = m_Process.StandardOutput.ReadLine()) != null) lock (m_Log) m_Log.Add(line); }) { IsBackground = true }.Start();
		}

		// The server prints a line per request, e.g. "GET server-a.example /users/registration 200 userId=A rate 1500"
		public string Logged(string line)
		{
			// Polls for up to 50 rounds of 20 ms, then asserts. The whole log is returned so
			// callers can check the order of requests.
			for (int i = 0; i < 50 && !All().Contains(line); i++) Thread.Sleep(20);
			Assert.Contains(line, All());
			return All();
		}

		private string All() { lock (m_Log) return string.Join("\n", m_Log); }

		public void Dispose()
		{
			// Kills the process only while it is still running, then waits for it to exit.
			if (!m_Process.HasExited) m_Process.Kill();
			m_Process.WaitForExit();
		}
	}

	// A new player (DEVICE_ID id) just past the tutorial, with the starter party in every slot, at the top menu.
	// As for every new player, both matching parties are still to be uploaded.
	private static Harness Player(string id, string name, Action<GameData> set = null)
	{
		// The device id is the userId the server logs, A or B in these tests.
		Environment.SetEnvironmentVariable("DEVICE_ID", id);
		Harness h = new Harness();
		GameData.I.m_UserName = name;
		// Starter party 0 with the tutorial over at step 11. Both matching-send flags are left as
		// a new save has them.
		GameData.I.SetTutorialSelectParty(0);
		GameData.I.SetFlag(GameData.E_FLAG.TUTORIAL, false);
		GameData.I.SetVal(GameData.E_VAL.TUTORIAL_STEP, 11);
		if (set != null) set(GameData.I);
		h.ToMenu();
		return h;
	}

	// A request to the server stand-in as GameHttp sends it (party JSON in base64, escaped for the query)
	private static void Get(string url)
	{
		// Goes through the same proxy as the game, so the server.example host names reach the
		// local server.
		using (HttpClient c = new HttpClient(new HttpClientHandler { Proxy = new WebProxy(Environment.GetEnvironmentVariable("http_proxy")) }))
		{
			c.GetAsync("http://server-a.example/" + url).Result.EnsureSuccessStatusCode();
		}
	}

	private static void Register(string id, string name)
	{
		// One unit at skill level 1. The base64 can contain '+', '/' or '=', so it is escaped for
		// the query.
		string json = "{\"list\":[{\"id\":0,\"row\":0,\"form\":0,\"skillLv\":1}],\"UserName\":\"" + name + "\",\"PartyName\":\"\"}";
		Get("users/registration?userId=" + id + "&json=" + Uri.EscapeDataString(Convert.ToBase64String(Encoding.UTF8.GetBytes(json))));
	}

	// A matching party of one unit
	private static Action<GameData> OneUnit(int partyNo, int id)
	{
		// Builds a one-unit party at row 0, form 0 from JSON and sets it into the given party
		// number.
		return g => g.SetParty(partyNo, (Dictionary<string, object>)MiniJSON.Json.Deserialize("{\"list\":[{\"id\":" + id + ",\"row\":0,\"form\":0}]}"), true);
	}

	// Formation, then Return: the changed matching parties are uploaded
	private static void SaveFormation(Harness h)
	{
		h.Run("tap tex_common_top_formation_button", "wait 60", "tap tex_common_return_button", "wait 60");
	}

	[Fact]
	public void FormationSaveUploadsTheMatchingParties()
	{
		using (Server s = new Server())
		using (Harness h = Player("A", "アリス"))
		{
			// No wait after Return, so the connecting sprite of the upload is still on screen.
			h.Run("tap tex_common_top_formation_button", "wait 60", "tap tex_common_return_button");
			Assert.Contains(CONNECTING, h.Screen());
			h.Run("wait 60");
			Assert.DoesNotContain(CONNECTING, h.Screen());
			Assert.Contains("sprite tex_common_top_formation_button", h.Screen());
			// The upload clears both send flags, and the registration is logged once on each
			// server.
			Assert.False(GameData.I.IsFlag(GameData.E_FLAG.MATCHING_PARTY_SEND));
			Assert.False(GameData.I.IsFlag(GameData.E_FLAG.COST_MATCHING_PARTY_SEND));
			s.Logged("GET server-a.example /users/registration 200 userId=A");
			s.Logged("GET server-b.example /users/registration 200 userId=A");
		}
	}

	[Fact]
	public void MatchingEntryUploadsThePartyAndFindsAnOpponentToConfirm()
	{
		using (Server s = new Server())
		{
			// B saves first, so the server holds B with unit 9 before A searches.
			using (Harness b = Player("B", "ボブ", OneUnit(0, 9))) SaveFormation(b);
			using (Harness h = Player("A", "アリス"))
			{
				h.Run(TO_MATCHING);
				Assert.Contains("text \"マッチングバトル\"", h.Screen());
				// The first visit shows the matching explanation; after OK the button has to be
				// tapped again.
				h.Run(OK, "wait 30", "tap tex_common_matching_battle_button", "wait 1");
				Assert.Contains(CONNECTING, h.Screen());
				h.Run("wait 60");
				Assert.Contains("text \"通常マッチング\"", h.Screen());
				s.Logged("GET server-a.example /users/registration 200 userId=A");

				h.Run(NORMAL, "wait 60");
				string cf = h.Screen();
				Assert.Contains("text \"ボブ\"", cf);
				// The opponent's card sits at a negative x, on the left side.
				Assert.Contains("sprite tex_card_unit_009 (-", cf);
				Assert.Contains("sprite tex_common_vs_button_00", cf);
				s.Logged("GET server-a.example /user_battles/matching 200 userId=A -> B");
				// Confirming the opponent reserves one loss report before the battle.
				Assert.Equal(1, GameData.I.GetVal(GameData.E_VAL.MATCHING_LOSE_SEND_RSV_COUNT));
			}
		}
	}

	[Fact]
	public void CostMatchFindsAnOpponentOnServerBWithPartyTen()
	{
		using (Server s = new Server())
		{
			// Both players save a one-unit low-cost party, B with unit 5 and A with unit 4, so the
			// cost match goes to server-b.
			using (Harness b = Player("B", "ボブ", OneUnit(GameData.COST_MATCHING_PARTY_NO, 5))) SaveFormation(b);
			using (Harness h = Player("A", "アリス", OneUnit(GameData.COST_MATCHING_PARTY_NO, 4)))
			{
				SaveFormation(h);
				h.Run(TO_MATCHING);
				h.Run(OK, "wait 30", "tap tex_common_matching_battle_button", "wait 60", LOW_COST, "wait 30");
				Assert.Contains("text \"コスト７以内の\\nパーティで対戦する\\nマッチングです。\"", h.Screen());
				h.Run(OK, "wait 30", OK, "wait 30", OK, "wait 30", LOW_COST, "wait 60");
				string cf = h.Screen();
				Assert.Contains("text \"ボブ\"", cf);
				Assert.Contains("sprite tex_card_unit_005 (-", cf);
				// A's own card sits at a positive x, on the right side.
				Assert.Contains("sprite tex_card_unit_004 (1", cf);
				s.Logged("GET server-b.example /user_battles/matching 200 userId=A -> B");
				Assert.Equal(1, GameData.I.GetVal(GameData.E_VAL.COST_MATCHING_LOSE_SEND_RSV_COUNT));

				h.Run("tap tex_common_vs_button_00", "wait 120");
				for (int i = 0; i < 60 && !h.Screen().Contains("sprite tex_btl_win"); i++) h.Run("wait 100");
				h.Run("tap tex_btl_win", "wait 30", "tap tex_common_close_button", "wait 120");
				Assert.Equal("menu", PlayerLoop.SceneName);
				s.Logged("GET server-b.example /user_battles/win 200 userId=A");
				// The reserved loss is cleared once the win is reported.
				Assert.Equal(0, GameData.I.GetVal(GameData.E_VAL.COST_MATCHING_LOSE_SEND_RSV_COUNT));
			}
		}
	}

	[Fact]
	public void RankingShowsMyRankAndTheTopListInPages()
	{
		using (Server s = new Server())
		{
			// Eleven players at 1500. P2's single win puts it at 1510 and first, and A, the
			// twelfth registered, ranks 12.
			for (int i = 1; i <= 11; i++) Register("P" + i, "Ｐ" + i);
			Get("user_battles/win?userId=P2&0");
			using (Harness h = Player("A", "ゾーイ"))	// the base64 of this name's party holds a '+'
			{
				h.Run("tap tex_common_top_battle_button", "wait 60", "tap tex_common_ranking_button", "wait 30");
				Assert.Contains("text \"ランキング\"", h.Screen());
				h.Run(OK, "wait 30", "tap tex_common_ranking_button", "wait 60", NORMAL, "wait 60");
				string my = h.Screen();
				Assert.Contains("sprite tex_common_title_ranking", my);
				Assert.Contains("text \"12\" (-2.74, 1.16)", my);
				Assert.Contains("text \"ゾーイ\" (-1.40, 1.17)", my);
				Assert.Contains("text \"1500\" (4.35, 1.16)", my);

				h.Run("tap tex_ranking_tab_button#2", "wait 30");
				string top = h.Screen();
				Assert.Contains("text \"Ｐ2\" (-1.40, 1.17)", top);
				Assert.Contains("text \"1510\" (4.35, 1.16)", top);
				// Ten rows to a page: rows step down 0.42 from y 1.17, and the tenth row is at
				// -2.61. P10 fills that row.
				Assert.Contains("text \"Ｐ10\" (-1.40, -2.61)", top);
				Assert.Contains("text \"2\" (4.15, 1.99)", top);
				Assert.Contains("text \"1\" (3.76, 1.99)", top);

				h.Run("tap tex_common_list_page_r", "wait 30");
				string page2 = h.Screen();
				// Page 2 shows P11 in the first row and A in the second, at 0.75.
				Assert.Contains("text \"ゾーイ\" (-1.40, 0.75)", page2);
				Assert.Contains("text \"2\" (3.76, 1.99)", page2);
				Assert.DoesNotContain("Ｐ2\"", page2);
				s.Logged("GET server-a.example /users/myranking 200 userId=A no 12");

				// a second visit draws its rows again
				h.Run("tap tex_common_return_button", "wait 60", NORMAL, "wait 60");
				Assert.Contains("text \"ゾーイ\" (-1.40, 1.17)", h.Screen());
			}
		}
	}

	[Fact]
	public void ResultsNotYetSentAreSentBeforeTheMatchingMenu()
	{
		using (Server s = new Server())
		{
			using (Harness b = Player("B", "ボブ")) SaveFormation(b);
			string path;
			// The flag marks the first matching explanation as seen, so the matching button goes
			// straight on.
			using (Harness h = Player("A", "アリス", g => g.SetFlag(GameData.E_FLAG.FIRST_MATCHING_DIALOG, true)))
			{
				path = h.SavePath;
				SaveFormation(h);
				h.Run(TO_MATCHING);
				h.Run(NORMAL, "wait 60");	// the confirmation reserves a loss and saves; the player leaves
			}
			using (Harness h = new Harness(path))
			{
				// A low-cost win that could not be sent is left pending for the next visit.
				GameData.I.SetVal(GameData.E_VAL.COST_MATCHING_WIN_SEND_RSV_COUNT, 1);	// a report that failed
				h.ToMenu();
				h.Run("tap tex_common_top_battle_button", "wait 60", "tap tex_common_matching_battle_button", "wait 1");
				Assert.Contains(CONNECTING, h.Screen());
				h.Run("wait 60");
				Assert.Contains("text \"通常マッチング\"", h.Screen());
				Assert.Equal(0, GameData.I.GetVal(GameData.E_VAL.MATCHING_LOSE_SEND_RSV_COUNT));
				Assert.Equal(0, GameData.I.GetVal(GameData.E_VAL.COST_MATCHING_WIN_SEND_RSV_COUNT));
				string log = s.Logged("GET server-b.example /user_battles/win 200 userId=A");
				// The pending loss on server-a must be logged before the pending win on server-b.
				int lose = log.IndexOf("GET server-a.example /user_battles/lose 200 userId=A");
				int win = log.IndexOf("GET server-b.example /user_battles/win 200 userId=A");
				Assert.True(lose > 0 && win > lose, log);
			}
		}
	}

	[Fact]
	public void ServerRefusalDownAndTimeoutShowTheErrorDialog()
	{
		// refused: the only registered player finds nobody; the server's 520 reason is shown, then the matching menu
		using (Server s = new Server())
		using (Harness h = Player("A", "アリス", g => g.SetFlag(GameData.E_FLAG.FIRST_MATCHING_DIALOG, true)))
		{
			h.Run(TO_MATCHING);
			h.Run(NORMAL, "wait 30");
			// The server's 520 reason text appears in the error dialog.
			Assert.Contains("text \"通信に失敗しました。\\n５２０：対戦相手が見つかりません\"", h.Screen());
			h.Run(OK, "wait 30");
			Assert.Contains("text \"通常マッチング\"", h.Screen());
			Assert.False(GameData.I.IsFlag(GameData.E_FLAG.MATCHING_BATTLE));
		}
		// down (the stopped server's port): the matching button's upload fails, then the battle select
		using (Harness h = Player("A", "アリス", g => g.SetFlag(GameData.E_FLAG.FIRST_MATCHING_DIALOG, true)))
		{
			h.Run(TO_MATCHING);
			Assert.Contains("text \"通信に失敗しました。\\n原因不明のエラーです。\"", h.Screen());
			h.Run(OK, "wait 30");
			Assert.Contains("sprite tex_common_ranking_button", h.Screen());
			Assert.True(GameData.I.IsFlag(GameData.E_FLAG.MATCHING_PARTY_SEND));
		}
		// no answer within 10 s of game time
		TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
		silent.Start();
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port);
		using (Harness h = Player("A", "アリス", g => g.SetFlag(GameData.E_FLAG.FIRST_MATCHING_DIALOG, true)))
		{
			// Still connecting after 590 frames; 20 frames later the timeout dialog shows.
			h.Run("tap tex_common_top_battle_button", "wait 60", "tap tex_common_matching_battle_button", "wait 590");
			Assert.Contains(CONNECTING, h.Screen());
			h.Run("wait 20");
			Assert.Contains("text \"通信がタイムアウトしました。\\n電波の良い場所で\\nもう一度お試しください。\"", h.Screen());
		}
		silent.Stop();
		// a 520 without its reason: the plain error, and the next request goes out
		TcpListener bare = new TcpListener(IPAddress.Loopback, 0);
		bare.Start();
		int served = 0;
		new Thread(() =>
		{
			// Sends a 520 with a STATUS header and no body to each connection, and counts the
			// replies.
			byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 520 Unknown Error\r\nSTATUS: 520\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
			try
			{
				while (true) using (TcpClient c = bare.AcceptTcpClient()) { c.GetStream().Read(new byte[4096], 0, 4096); c.GetStream().Write(reply, 0, reply.Length); Interlocked.Increment(ref served); }
			}
			catch (Exception) { }	// stopped
		}) { IsBackground = true }.Start();
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ((IPEndPoint)bare.LocalEndpoint).Port);
		using (Harness h = Player("A", "アリス", g => g.SetFlag(GameData.E_FLAG.FIRST_MATCHING_DIALOG, true)))
		{
			h.Run(TO_MATCHING);
			Assert.Contains("text \"通信に失敗しました。\\n原因不明のエラーです。\"", h.Screen());
			h.Run(OK, "wait 30", "tap tex_common_matching_battle_button", "wait 60");
			// Two requests were answered: the first visit's and the retry's.
			Assert.Equal(2, served);
		}
		bare.Stop();
	}

	// A and B save a party; A finds B, fights and wins; the win goes to server-a and the battle select shows
	[Fact]
	public void ABattleWonAgainstAnotherPlayerIsReported()
	{
		using (Server s = new Server())
		{
			using (Harness b = Player("B", "ボブ", OneUnit(0, 4))) SaveFormation(b);
			using (Harness h = Player("A", "アリス", g => g.SetFlag(GameData.E_FLAG.FIRST_MATCHING_DIALOG, true)))
			{
				SaveFormation(h);
				h.Run(TO_MATCHING);
				h.Run(NORMAL, "wait 60", "tap tex_common_vs_button_00", "wait 120");
				Assert.Equal("battle", PlayerLoop.SceneName);
				for (int i = 0; i < 60 && !h.Screen().Contains("sprite tex_btl_win"); i++) h.Run("wait 100");
				// The win takes back the loss reserved at confirmation and reserves a win in its
				// place.
				Assert.Equal(0, GameData.I.GetVal(GameData.E_VAL.MATCHING_LOSE_SEND_RSV_COUNT));	// the reserved loss taken back
				Assert.Equal(1, GameData.I.GetVal(GameData.E_VAL.MATCHING_WIN_SEND_RSV_COUNT));
				h.Run("tap tex_btl_win", "wait 30", "tap tex_common_close_button", "wait 1");
				Assert.Contains(CONNECTING, h.Screen());
				h.Run("wait 120");
				Assert.Equal("menu", PlayerLoop.SceneName);
				Assert.Equal(0, GameData.I.GetVal(GameData.E_VAL.MATCHING_WIN_SEND_RSV_COUNT));
				s.Logged("GET server-a.example /user_battles/win 200 userId=A");
				Assert.Contains("sprite tex_common_ranking_button", h.Screen());	// back on the battle select, faded in
				// No fade dot remains over the battle select.
				Assert.DoesNotContain("sprite tex_dot", h.Screen());
			}
		}
	}
}

// Stand-in for the game's matching/ranking server (server-a / server-b): registration, matching, win, lose, ranking
// and myranking as GameHttp.cs calls them, kept in memory while it runs (one store per host), on 127.0.0.1 only.
// The game reaches it as its HTTP proxy (http_proxy=http://127.0.0.1:PORT), so requests arrive with absolute URIs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace GameServer
{
	// 登録ユーザー
	public sealed class User
	{
		public string m_Id;
		public string m_Json;		// base64のパーティJSON(受け取ったまま)
		public int m_Rate;
	}

	// ホスト1つ分のデータ (server-a = 通常マッチング, server-b = コストマッチ)
	public sealed class Store
	{
		public readonly Dictionary<string, User> m_Users = new Dictionary<string, User>();
		public readonly List<User> m_Order = new List<User>();	// 登録順

		// レートの高い順、同じレートは登録順
		public List<User> Sorted()
		{
			return m_Order.OrderByDescending( u => u.m_Rate ).ToList();	// 安定ソート
		}
	}

	public sealed class Reply
	{
		public int m_Code;
		public string m_Body;
		public string m_Type = "text/plain; charset=utf-8";
		public string m_Subject;	// 520のときの理由(SUBJECTヘッダにbase64で付ける)
		public string m_Note;		// ログ用
	}

	public static class Program
	{
		public const int DEFAULT_PORT = 8080;
		public const int START_RATE = 1500;
		public const int RATE_MOVE = 10;		// 勝ち +10 / 負け -10

		private static readonly Dictionary<string, Store> s_Stores = new Dictionary<string, Store>{
			{ "server-a.example", new Store() },
			{ "server-b.example", new Store() },
		};
		private static readonly object s_Lock = new object();

		//=======================================================
		public static int Main( string[] args )
		{
			// ポート: 第1引数、なければ 8080 (0 なら空いているポート)
			int port = args.Length > 0 ? int.Parse( args[0] ) : DEFAULT_PORT;

			TcpListener listener = new TcpListener( IPAddress.Loopback, port );
			listener.Start();
			Console.WriteLine( "GameServer stand-in listening on http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/" );
			while( true ) {
				TcpClient client = listener.AcceptTcpClient();
				Task.Run( () => Serve( client ) );
			}
		}

		//=======================================================
		// 1接続 = 1リクエスト (Connection: close)
		private static void Serve( TcpClient client )
		{
			using( client ) {
				try {
					NetworkStream stream = client.GetStream();
					string head = ReadHead( stream );
					if( head == null ) {
						return;
					}
					string[] lines = head.Split( "\r\n" );
					string[] first = lines[0].Split( ' ' );
					string method = first[0];
					string target = first[1];
					string host = null;
					for( int i = 1; i < lines.Length; i++ ) {
						int colon = lines[i].IndexOf( ':' );
						if( colon > 0 && lines[i].Substring( 0, colon ).Trim().Equals( "Host", StringComparison.OrdinalIgnoreCase ) ) {
							host = lines[i].Substring( colon + 1 ).Trim();
						}
					}
					// プロキシ形式 "GET http://server-a.example/path?query HTTP/1.1"
					if( target.StartsWith( "http://", StringComparison.OrdinalIgnoreCase ) ) {
						string rest = target.Substring( 7 );
						int end = rest.IndexOfAny( new char[]{ '/', '?' } );
						host = end < 0 ? rest : rest.Substring( 0, end );
						target = end < 0 ? "/" : rest.Substring( end );
						if( !target.StartsWith( "/" ) ) {
							target = "/" + target;
						}
					}
					if( host != null ) {
						int colon = host.IndexOf( ':' );
						host = ( colon < 0 ? host : host.Substring( 0, colon ) ).ToLowerInvariant();
					}
					int q = target.IndexOf( '?' );
					string path = q < 0 ? target : target.Substring( 0, q );
					string query = q < 0 ? "" : target.Substring( q + 1 );

					string userId;
					Reply reply = Handle( method, host, path, query, out userId );
					Send( stream, reply );
					Console.WriteLine( method + " " + ( host ?? "-" ) + " " + path + " " + reply.m_Code
						+ ( userId != null ? " userId=" + userId : "" ) + ( reply.m_Note != null ? " " + reply.m_Note : "" ) );
				} catch( Exception e ) {
					Console.WriteLine( "connection error: " + e.Message );
				}
			}
		}

		//=======================================================
		private static Reply Handle( string method, string host, string path, string query, out string userId )
		{
			userId = null;
			Store store = s_Stores[host];

			// クエリはふつうのWebサーバーと同じく読む: '+' は空白、%XX はその文字
			Dictionary<string, string> param = new Dictionary<string, string>();
			foreach( string part in query.Split( '&' ) ) {
				int eq = part.IndexOf( '=' );
				if( eq > 0 ) {
					param[part.Substring( 0, eq )] = Uri.UnescapeDataString( part.Substring( eq + 1 ).Replace( '+', ' ' ) );
				}
				// "=" のない部分 (GameHttpのリクエストカウンタ) は読まない
			}
			param.TryGetValue( "userId", out userId );

			lock( s_Lock ) {
				User user;
				store.m_Users.TryGetValue( userId, out user );

				if( path == "/users/registration" ) {
					if( user == null ) {
						user = new User{ m_Id = userId, m_Rate = START_RATE };
						store.m_Users.Add( userId, user );
						store.m_Order.Add( user );
					}
					user.m_Json = param["json"];
					return Text( 200, "", "rate " + user.m_Rate );
				}

				if( user == null ) {
					return Error( "ユーザー登録がされていません" );
				}

				switch( path ) {
				case "/user_battles/matching":
				{
					// レートが一番近い他のユーザー (同じ差なら先に登録した方)
					User opponent = null;
					foreach( User other in store.m_Order ) {
						if( other != user && ( opponent == null
							|| Math.Abs( other.m_Rate - user.m_Rate ) < Math.Abs( opponent.m_Rate - user.m_Rate ) ) ) {
							opponent = other;
						}
					}
					if( opponent == null ) {
						return Error( "対戦相手が見つかりません" );
					}
					return Text( 200, opponent.m_Json, "-> " + opponent.m_Id );
				}
				case "/user_battles/win":
				case "/user_battles/lose":
				{
					bool win = path == "/user_battles/win";
					user.m_Rate += win ? RATE_MOVE : -RATE_MOVE;
					return Text( 200, "", "rate " + user.m_Rate );
				}
				case "/users/ranking":
				{
					// page 1 = 上位 num 人
					int page = int.Parse( param["page"] );
					int num = int.Parse( param["num"] );
					List<User> sorted = store.Sorted();
					StringBuilder sb = new StringBuilder( "{\"ranking\":[" );
					long start = (long)( page - 1 ) * num;
					for( long i = start; i < sorted.Count && i < start + num; i++ ) {
						if( i > start ) {
							sb.Append( ',' );
						}
						AppendRow( sb, (int)i + 1, sorted[(int)i] );
					}
					sb.Append( "]}" );
					return Json( sb.ToString(), "page " + page + " num " + num );
				}
				default:	// "/users/myranking"
				{
					int no = store.Sorted().IndexOf( user ) + 1;
					StringBuilder sb = new StringBuilder( "[" );
					AppendRow( sb, no, user );
					sb.Append( "]" );
					return Json( sb.ToString(), "no " + no + " rate " + user.m_Rate );
				}
				}
			}
		}

		// {"no":1,"rate":1500,"json":"<base64>"}  (base64 の文字はJSON文字列でエスケープ不要)
		private static void AppendRow( StringBuilder sb, int no, User user )
		{
			sb.Append( "{\"no\":" ).Append( no ).Append( ",\"rate\":" ).Append( user.m_Rate )
				.Append( ",\"json\":\"" ).Append( user.m_Json ).Append( "\"}" );
		}

		//=======================================================
		private static Reply Text( int code, string body, string note = null )
		{
			return new Reply{ m_Code = code, m_Body = body, m_Note = note };
		}

		private static Reply Json( string body, string note )
		{
			return new Reply{ m_Code = 200, m_Body = body, m_Type = "application/json; charset=utf-8", m_Note = note };
		}

		// WWWWrapper は responseHeaders["STATUS"] == "520" のとき SUBJECT を base64 から戻して表示する
		private static Reply Error( string subject )
		{
			return new Reply{ m_Code = 520, m_Body = subject, m_Subject = subject, m_Note = subject };
		}

		private static string ReadHead( NetworkStream stream )
		{
			MemoryStream head = new MemoryStream();
			byte[] buf = new byte[4096];
			while( true ) {
				int n = stream.Read( buf, 0, buf.Length );
				if( n <= 0 ) {
					return null;
				}
				head.Write( buf, 0, n );
				string text = Encoding.UTF8.GetString( head.GetBuffer(), 0, (int)head.Length );
				int end = text.IndexOf( "\r\n\r\n", StringComparison.Ordinal );
				if( end >= 0 ) {
					return text.Substring( 0, end );	// GETなので本文は読まない
				}
			}
		}

		private static void Send( NetworkStream stream, Reply reply )
		{
			byte[] body = Encoding.UTF8.GetBytes( reply.m_Body ?? "" );
			string reason = reply.m_Code == 200 ? "OK" : "Unknown Error";
			StringBuilder sb = new StringBuilder();
			sb.Append( "HTTP/1.1 " ).Append( reply.m_Code ).Append( ' ' ).Append( reason ).Append( "\r\n" );
			sb.Append( "Content-Type: " ).Append( reply.m_Type ).Append( "\r\n" );
			sb.Append( "Content-Length: " ).Append( body.Length ).Append( "\r\n" );
			sb.Append( "Connection: close\r\n" );
			if( reply.m_Subject != null ) {
				sb.Append( "STATUS: " ).Append( reply.m_Code ).Append( "\r\n" );
				sb.Append( "SUBJECT: " ).Append( Convert.ToBase64String( Encoding.UTF8.GetBytes( reply.m_Subject ) ) ).Append( "\r\n" );
			}
			sb.Append( "\r\n" );
			byte[] headBytes = Encoding.ASCII.GetBytes( sb.ToString() );
			stream.Write( headBytes, 0, headBytes.Length );
			stream.Write( body, 0, body.Length );
			stream.Flush();
		}
	}
}

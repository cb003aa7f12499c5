/*
 * Builds request URLs for twelve server endpoints and sends them as GET requests through one
 * persistent WWWWrapper component. WWWWrapper runs one request at a time: a coroutine sets a
 * success, error or timeout flag when the request ends. GameHttp.Create must run before GameHttp.I
 * is used, and a WWWWrapper must have run Awake before HttpAPI is called. Callers poll
 * IsConnecting and the result flags, then read GetWWWText or GetWWWErrorText.
 */
using UnityEngine;
using System;

public sealed class GameHttp
{
	public enum E_HTTP_API
	{
		DATA_SETUP = 0,
		MATCHING,
		WIN,
		LOSE,
		RANKING,
		MY_RANKING,
		COST_MATCH_DATA_SETUP,
		COST_MATCH_MATCHING,
		COST_MATCH_WIN,
		COST_MATCH_LOSE,
		COST_MATCH_RANKING,
		COST_MATCH_MY_RANKING,
	};

	public static readonly string INIT_SCHEMA = "http://";
	/// <summary>
	/// Indexed by the E_HTTP_API value, so this order must match the enum exactly. Each entry ends
	/// with a userId query key, which HttpAPI fills with the device identifier.
	/// </summary>
	private static readonly string[] API_URL = new string[]{
		"server-a.example/users/registration?userId=",
		"server-a.example/user_battles/matching?userId=",
		"server-a.example/user_battles/win?userId=",
		"server-a.example/user_battles/lose?userId=",
		"server-a.example/users/ranking?userId=",
		"server-a.example/users/myranking?userId=",
		"server-b.example/users/registration?userId=",
		"server-b.example/user_battles/matching?userId=",
		"server-b.example/user_battles/win?userId=",
		"server-b.example/user_battles/lose?userId=",
		"server-b.example/users/ranking?userId=",
		"server-b.example/users/myranking?userId=",
	};

	private static GameHttp s_instance = null;
	public static GameHttp I{get{return s_instance;}}

	/// <summary>
	/// Appended to most URLs and incremented after every HttpAPI call, so consecutive requests to
	/// the same endpoint produce different URLs.
	/// </summary>
	private uint m_HttpCnt = 0;

	//=======================================================
	public static bool Create()
	{
		s_instance = new GameHttp();
		return s_instance != null;
	}

	/// <summary>
	/// val1 and val2 are read only by the ranking endpoints, as the page and num query values. The
	/// device's unique identifier is the userId for every endpoint.
	/// </summary>
	public void HttpAPI(E_HTTP_API api, string postData, int val1 = 0, int val2 = 0)
	{
		string unique = SystemInfo.deviceUniqueIdentifier;
		string url = INIT_SCHEMA + API_URL[(int)api] + unique;

		switch( api )
		{
		case E_HTTP_API.DATA_SETUP:
		case E_HTTP_API.COST_MATCH_DATA_SETUP:
		{
			// JSONのデータをBase64に変換してからGETパラメータで設定する
			byte[] aBytes = System.Text.Encoding.UTF8.GetBytes( postData );
			// Base64 output can contain '+', '/' and '=', so it is escaped. For example the JSON
			// {} becomes e30= and then e30%3D in the query.
			string base64Str = Convert.ToBase64String( aBytes );
			url += "&json=" + Uri.EscapeDataString( base64Str );
			LibDebugLog.Log( "URL : " + url );
			WWWWrapper.I.GET( url );
		}
			break;
		case E_HTTP_API.MATCHING:
		case E_HTTP_API.WIN:
		case E_HTTP_API.LOSE:
		case E_HTTP_API.MY_RANKING:
		case E_HTTP_API.COST_MATCH_MATCHING:
		case E_HTTP_API.COST_MATCH_WIN:
		case E_HTTP_API.COST_MATCH_LOSE:
		case E_HTTP_API.COST_MATCH_MY_RANKING:
			url += "&" + m_HttpCnt;
			LibDebugLog.Log( "URL : " + url );
			WWWWrapper.I.GET( url );
			break;
		case E_HTTP_API.RANKING:
		case E_HTTP_API.COST_MATCH_RANKING:
			{
				// Paging is added only when both values are positive. For example val1=2, val2=20
				// and counter 5 give &page=2&num=20&5; otherwise only &5 is appended.
				if ( val1 > 0 && val2 > 0 )
				{
					url += "&page=" + val1 + "&num=" + val2 + "&" + m_HttpCnt;
				}
				else
				{
					url += "&" + m_HttpCnt;
				}
				LibDebugLog.Log( "URL : " + url );
				WWWWrapper.I.GET( url );
			}
			break;
		}
		// Advances even when WWWWrapper.GET declined the request because another one was still
		// running.
		++m_HttpCnt;
	}
}

public class WWWWrapper : MonoBehaviour
{
	/// <summary>
	/// Seconds of Time.time that WaitForRequest waits before setting the timeout flag.
	/// </summary>
	private static readonly float WWW_TIME_OUT = 10f;
	private static WWWWrapper s_instance = null;
	private WWW m_WWW;
	private System.Collections.Generic.Dictionary<string, string> m_Headers;
	/// <summary>
	/// True from StartWWW until WaitForRequest finishes. GET and POST refuse new requests and
	/// return false while it is set.
	/// </summary>
	private bool m_bNowConnecting;
	private bool m_bWWWSuccess;
	private bool m_bWWWError;
	private bool m_bWWWTimeout;
	public string m_ErrorText;
	private string m_ErrorCode;

	//=======================================================
	public static WWWWrapper I{get{return s_instance;}}
	public bool IsConnecting{get{return m_bNowConnecting;}}
	public bool IsWWWSuccess{get{return m_bWWWSuccess;}}
	public bool IsWWWError{get{return m_bWWWError;}}
	public bool IsWWWTimeout{get{return m_bWWWTimeout;}}

	/// <summary>
	/// Registers this component as the shared instance that GameHttp calls, and keeps it alive
	/// across scene loads.
	/// </summary>
	private void Awake()
	{
		s_instance = this;
		m_WWW = null;
		m_bNowConnecting = false;
		m_bWWWSuccess = m_bWWWError = m_bWWWTimeout = false;

		m_Headers = new System.Collections.Generic.Dictionary<string, string>();
		m_Headers.Add( "Content-Type", "application/json; charset=utf-8" );

		DontDestroyOnLoad( this );
	}

	private void Update()
	{
	}

	public bool GET( string url )
	{
		if ( m_bNowConnecting )
		{
			LibDebugLog.Log( "already WWW Connected" );
			return false;
		}

		// Disposes the previous request first, so its response text is gone once a new request
		// starts.
		ClearWWW();
		m_WWW = new WWW( url );
		StartWWW();

		return true;
	}

	public bool POST( string url, string jsonData )
	{
		if ( m_bNowConnecting )
		{
			LibDebugLog.Log( "already WWW Connected" );
			return false;
		}

		ClearWWW();
		if ( jsonData == null )
		{
			// With null data the request gets the JSON content-type headers and no body.
			m_WWW = new WWW( url, null, m_Headers );
		}
		else
		{
			byte[] postData = System.Text.Encoding.UTF8.GetBytes( jsonData );
			m_WWW = new WWW( url, postData, m_Headers );
		}
		StartWWW();

		return true;
	}

	/// <summary>
	/// Polls once per frame until the request finishes or WWW_TIME_OUT seconds pass. It then sets
	/// exactly one of the success, error or timeout flags. The connecting flag is cleared last, so
	/// a caller waiting on IsConnecting finds the result flags already set.
	/// </summary>
	private System.Collections.IEnumerator WaitForRequest()
	{
		float requestTime = Time.time;

		while ( !m_WWW.isDone )
		{
			if ( Time.time - requestTime < WWW_TIME_OUT )
			{
				yield return null;
			}
			else
			{
				m_bWWWTimeout = true;
				LibDebugLog.Log( "WWW Timeout" );
				break;
			}
		}

		if ( m_bWWWTimeout )
		{
			ClearWWW();
		}
		else if ( m_WWW.error == null )
		{
			m_bWWWSuccess = true;
			LibDebugLog.Log( "WWW Success" );
			if ( m_WWW.text != null && m_WWW.text.Length > 0 )
			{
				LibDebugLog.Log( m_WWW.text );
			}
		}
		else
		{
			m_bWWWError = true;
			m_ErrorCode = null;
			// Error text is built only when the STATUS header equals 520 and a SUBJECT header is
			// present. SUBJECT holds Base64 UTF-8 text, so the result reads "520:" followed by the
			// decoded message. In every other error case m_ErrorText stays null.
			if ( m_WWW.responseHeaders.ContainsKey( "STATUS" ) )
			{
				m_ErrorCode = m_WWW.responseHeaders["STATUS"];
			}

			if ( m_ErrorCode != null && m_ErrorCode.Equals( "520" ) && m_WWW.responseHeaders.ContainsKey( "SUBJECT" ) )
			{
				//エラー文をデコード
				var decodedBytes = Convert.FromBase64String( m_WWW.responseHeaders["SUBJECT"] );
				var decodedText = System.Text.Encoding.UTF8.GetString( decodedBytes );
				m_ErrorText = m_ErrorCode + ":" + decodedText;
			}
			else
			{
				m_ErrorText = null;
			}

			ClearWWW();
			LibDebugLog.Log( "WWW ErrorCode : " + m_ErrorCode );
		}

		m_bNowConnecting = false;
	}

	public void ClearWWW()
	{
		if ( m_WWW != null )
		{
			m_WWW.Dispose();
			m_WWW = null;
		}
	}

	private void StartWWW()
	{
		// Flags are reset before StartCoroutine because Unity runs the coroutine up to its first
		// yield inside that call, and the coroutine reads m_WWW at once.
		m_bNowConnecting = true;
		m_bWWWSuccess = m_bWWWError = m_bWWWTimeout = false;
		m_ErrorText = null;
		m_ErrorCode = null;
		StartCoroutine( WaitForRequest() );
	}

	public string GetWWWText()
	{
		// Returns null while a request runs, after a timeout or error (both dispose m_WWW), and
		// before any request has been made.
		if ( m_bNowConnecting || m_WWW == null || m_bWWWTimeout || m_WWW.error != null )
			return null;

		return m_WWW.text;
	}

	public string GetWWWErrorText()
	{
		return m_ErrorText;
	}
}

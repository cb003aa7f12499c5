using UnityEngine;
using System;
using System.Diagnostics;

/// <summary>
/// デバック用：デバック情報出力しないようにする場合は Debug.*　から　LibDebugLog.*　に書き直す。条件ビルドの設定をしているのでビルド時は出力されない。
/// </summary>
public static class LibDebugLog
{
	/// <summary>
	/// デバッグブレーク
	/// </summary>
	[Conditional("DEBUG_LOG_ENABLED")]
	public static void Break()
	{
    }
	
	/// <summary>
	/// デバックログ
	/// </summary>
	/// <param name="message">メッセージ</param>
	[Conditional("DEBUG_LOG_ENABLED")]
	public static void Log(object message)
	{
    }
	
	/// <summary>
	/// デバックログ
	/// </summary>
	/// <param name="message">メッセージ</param>
	/// <param name="context">対象のオブジェクト</param>
	[Conditional("DEBUG_LOG_ENABLED")]
	public static void Log(object message, UnityEngine.Object context)
	{
    }

    /// <summary>
    /// デバックログが出るビルドかどうかの取得
    /// 実機、Editor共通で取得できる
    /// </summary>
    public static bool IsEnable()
	{
		// This reads Unity's development-build flag, not the DEBUG_LOG_ENABLED symbol the methods
		// above are conditional on. In the Editor it is always true.
		return UnityEngine.Debug.isDebugBuild;
	}
	
}

/*
 * Interpolates from st toward gl over integer steps for Vector3, float and Color, using three
 * curves: linear, accelerating and decelerating, plus a generic clamp. Every function is
 * stateless, so callers pass the current step and the total step count on each call.
 */
using UnityEngine;


namespace UnityLib
{

/////////////////////////////////////////////////////////////////////////////////////////
//
//	libMath
//

public class libMath
{
	//
	// 正規化
	//
	public static T Clamp<T>(T val, T min, T max) where T : System.IComparable<T> {
		// min is tested before max, so if min exceeds max, a value below min returns min.
		if (val.CompareTo(min) < 0) return min;
		if (val.CompareTo(max) > 0) return max;
		return val;
	}

	// 初速10m/secで開始し、残り時間3secのときは
	// 20m/secに到達しているようにしたい場合の計算の指針となる関数。
	// time		= 現在時刻
	// maxtime	= 最終時刻
	// gl		= 最終値
	public static Vector3	VelocityVector3(Vector3 st,Vector3 gl,int time,int maxtime)
			{
				// Linear share time/maxtime: time 0 yields st and time maxtime yields gl.
				return( st + ( gl - st ) * time/maxtime );
			}

	public static Vector3	AccelVector3(Vector3 st,Vector3 gl,int time,int maxtime)
			{
				// The weight is the triangular number of time over that of maxtime, so step
				// increments grow; for maxtime 3, times 1, 2 and 3 give 1/6, 3/6 and 6/6.
				return( st + ( gl - st ) * (( time + 1 ) * time / 2.0f ) / (( maxtime + 1 ) * maxtime / 2.0f ) );
			}

	// 初速10m/secで開始し、残り時間3secのとき、
	// 1sec間の移動量が7mになるように速度を下げていく計算指針となる関数。
	// time		= 現在時刻
	// maxtime	= 最終時刻
	public static Vector3	SlowdownVector3(Vector3 st,Vector3 gl,int time,int maxtime)
			{
				// The weight adds steps counting down from maxtime; for maxtime 3, times 1, 2 and
				// 3 give 3/6, 5/6 and 6/6, so increments shrink 3, 2, 1.
				return( st + ( gl - st ) * (( maxtime * 2 - time + 1 ) * time / 2.0f ) / (( maxtime + 1 ) * maxtime / 2.0f ) );
			}


	//
	// float
	public static float VelocityFloat(float st,float gl,int time,int maxtime)
			{
				// These use the same three curves as the Vector3 versions, applied to a float.
				return( st + ( gl - st ) * time/maxtime );
			}

	public static float AccelFloat(float st,float gl,int time,int maxtime)
			{
				return( st + ( gl - st ) * (( time + 1 ) * time / 2.0f ) / (( maxtime + 1 ) * maxtime / 2.0f ) );
			}

	public static float SlowdownFloat(float st,float gl,int time,int maxtime)
			{
				return( st + ( gl - st ) * (( maxtime * 2 - time + 1 ) * time / 2.0f ) / (( maxtime + 1 ) * maxtime / 2.0f ) );
			}

	//
	// Color
	public static Color VelocityColor(Color st,Color gl,int time,int maxtime)
			{
				// These use the same curves, applied to every Color channel at once.
				return( st + ( gl - st ) * time/maxtime );
			}

	public static Color AccelColor(Color st,Color gl,int time,int maxtime)
			{
				return( st + ( gl - st ) * (( time + 1 ) * time / 2.0f ) / (( maxtime + 1 ) * maxtime / 2.0f ) );
			}

	public static Color Slowdown(Color st,Color gl,int time,int maxtime)
			{
				return( st + ( gl - st ) * (( maxtime * 2 - time + 1 ) * time / 2.0f ) / (( maxtime + 1 ) * maxtime / 2.0f ) );
			}


};

}	// namespace

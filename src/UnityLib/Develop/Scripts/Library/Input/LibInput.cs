/*
 * Tracks one touch through the mouse's primary button, in screen pixels. The properties report
 * press, hold and release for the current frame, Update records where the latest press began, and
 * CalcTouchStartMoveLengthCore measures how far the pointer has moved since then.
 */
using UnityEngine;

namespace UnityLib
{
    /// <summary>
    /// タッチ入力（１本指）。画面座標で扱う
    /// </summary>
    public class LibInput : MonoBehaviour
    {
        private static LibInput s_instance = null;
        public static LibInput I { get { return s_instance; } }

        /// <summary>タッチ開始位置</summary>
        private Vector3 m_TouchStartPos;

        void Awake()
        {
            // The last instance to wake becomes I.
            s_instance = this;
        }

        void Update()
        {
            if (IsTouchStart)
            {
                // Recorded only on the press frame, so the start position stays fixed while the
                // touch is held.
                m_TouchStartPos = Input.mousePosition;
            }
        }

        /// <summary>このフレームで押した</summary>
        public bool IsTouchStart { get { return Input.GetMouseButtonDown(0); } }

        /// <summary>押している</summary>
        public bool IsTouch { get { return Input.GetMouseButton(0); } }

        /// <summary>このフレームで離した</summary>
        public bool IstouchEnd { get { return Input.GetMouseButtonUp(0); } }

        /// <summary>タッチ開始位置からの移動距離（ピクセル）</summary>
        public float CalcTouchStartMoveLengthCore()
        {
            // Only x and y count; a move of (3, 4) gives 5.
            Vector3 pos = Input.mousePosition - m_TouchStartPos;
            return (float)System.Math.Sqrt(pos.x * pos.x + pos.y * pos.y);
        }

        /// <summary>今のタッチ位置（画面座標）</summary>
        public static void GetTouchMovePoint(ref float x, ref float y)
        {
            x = Input.mousePosition.x;
            y = Input.mousePosition.y;
        }
    }
}

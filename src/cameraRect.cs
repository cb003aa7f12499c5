/*
 * Fits the attached camera's viewport to the base display aspect ratio, then removes this
 * component. It also creates one persistent black camera behind everything, so the bars around
 * that viewport are cleared to black.
 */
using UnityEngine;
using UnityLib;
using MagicTower;

public class cameraRect : MonoBehaviour {
	private static GameObject s_CopyCam = null;	// 背景カメラは一つだけ（シーンを読み直しても作り足さない）
	void Awake () 
	{
			var _cam = gameObject.GetComponent<Camera>();
			_cam.clearFlags = CameraClearFlags.Depth;
			
			float _baseRate = GameManager.PORTRAIT?
			(GameManager.BASE_DISPLAT_SIZE.x/GameManager.BASE_DISPLAT_SIZE.y):
			(GameManager.BASE_DISPLAT_SIZE.y/GameManager.BASE_DISPLAT_SIZE.x);
			float _screenRate = (float)Screen.height/(float)Screen.width;
			// With _baseRate 1.5 and _screenRate 1.25, _ofs is 0.833, giving a viewport 0.833 wide
			// starting at x 0.083, centred between side bars.
			if(_baseRate > _screenRate)
			{
				var _ofs = _screenRate/_baseRate;
				_cam.rect = new Rect((1.0f-_ofs)*0.5f,0.0f,_ofs,1.0f);
			}else{
				var _ofs = _baseRate/_screenRate;
				_cam.rect = new Rect(0.0f,(1.0f-_ofs)*0.5f,1.0f,_ofs);
			}
			Destroy(this);
			// Destroy(this) does not stop this method, but the static check means only one
			// background camera is ever created.
			if(s_CopyCam != null) return;
	  GameObject _copyCam = new GameObject("addCamObj");
	  _copyCam.transform.localPosition = new Vector3(0,0,-10);
	  _copyCam.AddComponent<Camera>();
	  Camera _addcam = _copyCam.camera;
	  _addcam.depth = -10;
	  _addcam.orthographic = true;
		_addcam.cullingMask = 0;
		_addcam.backgroundColor = Color.black;
		_addcam.clearFlags = CameraClearFlags.SolidColor;
	  DontDestroyOnLoad(_copyCam);
	  s_CopyCam = _copyCam;
	}
}

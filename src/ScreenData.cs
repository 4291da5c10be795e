/*
 * Lazily computes and caches the screen dpi, using 160 when the platform reports none, and a
 * density scale; after the first access both stay fixed.
 */
using UnityEngine;

public class ScreenData : MonoBehaviour {

    private const float DEFAULT_DPI     = 160f;
    private const float DEFAULT_HEIGHT = 320f;
    private const float MIN_DENSITY_SCALE = 0.75f;
    private const float MAX_DENSITY_SCALE = 1.0f;
    private const float DENSITY_SCALE_FACTOR = 1.5f;
	
    private static float _dpi        = -1f;
	
    private static float _densityScale = -1f;
	
    public static float dpi {
        get {
            if(_dpi <= 0) {
                _dpi = (Screen.dpi <= 0) ? DEFAULT_DPI : Screen.dpi;
            }
            return _dpi;
        }

    }
    

    public static float densityScale {
        get {
            if (_densityScale <= 0) {
                // At 320 dpi and 1280 pixels high: (320 / 160) × (320 / 1280) = 0.5, which is then
                // clamped up to 0.75.
                _densityScale = (dpi / DEFAULT_DPI) * (DEFAULT_HEIGHT / Screen.height);
                _densityScale = Mathf.Clamp(_densityScale, MIN_DENSITY_SCALE, MAX_DENSITY_SCALE);
            }
            return _densityScale;
        }
    }	

}

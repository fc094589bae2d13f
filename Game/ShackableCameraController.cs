/*
 * Static entry point for camera shakes that forwards every call to whichever
 * IShackableCameraController was assigned to Driver. With no driver, each call logs a warning and
 * does nothing, and the looping variants return null, so callers must handle a null shake.
 */
using UnityEngine;

public class ShackableCameraController {

	private static IShackableCameraController _driver;

	public static IShackableCameraController Driver {
		// Reading is private, so outside code can only assign the driver; each read with no driver
		// logs, which means one warning per forwarded call.
		private get {
			if (_driver == null) {
				ValbezoDebug.LogWarning("[ShackableCameraController] Driver is null!");
			}
			return _driver;
		}
		set {
			_driver = value;
		}
	}

	public static void AddAmortizedRandomShake( float scale, float frequency, float duration, float amortizement, float startDuration) {
		if (Driver != null) {
			Driver.AddAmortizedRandomShake(scale, frequency, duration, amortizement, startDuration);
		}
	}

	public static void AddAmortizedRandomShake( float scale, float frequency, float duration, float amortizement, float startDuration, float cameraDistanceAmortizement, Transform t) {
		if (Driver != null) {
			Driver.AddAmortizedRandomShake(scale, frequency, duration, amortizement, startDuration, cameraDistanceAmortizement, t);
		}
	}

	public static AmortizedRandomShake AddLoopingRandomShake( float scale, float frequency, float duration, float amortizement, float startDuration) {
		if (Driver != null) {
			return Driver.AddLoopingRandomShake(scale, frequency, duration, amortizement, startDuration);
		}
		return null;
	}
	
	public static AmortizedRandomShake AddLoopingRandomShake( float scale, float frequency, float duration, float amortizement, float startDuration, float cameraDistanceAmortizement, Transform t) {
		if (Driver != null) {
			return Driver.AddLoopingRandomShake(scale, frequency, duration, amortizement, startDuration, cameraDistanceAmortizement, t);
		}
		return null;
	}
}

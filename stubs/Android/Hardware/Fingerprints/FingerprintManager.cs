// Stand-in for Android.Hardware.Fingerprints.FingerprintManager and its types (Mono.Android): a device without a fingerprint sensor.
using System;
using Android.OS;
using Android.Runtime;

namespace Android.Hardware.Fingerprints
{
	public sealed class FingerprintManager : Java.Lang.Object
	{
		internal FingerprintManager()
		{
		}

		public bool IsHardwareDetected
		{
			get { return false; }
		}

		public bool HasEnrolledFingerprints
		{
			get { return false; }
		}

		/// <summary>No sensor: the callback gets HwUnavailable on its handler's thread (the UI thread).</summary>
		public void Authenticate(CryptoObject crypto, CancellationSignal cancel, [GeneratedEnum] FingerprintAuthenticationFlags flags, AuthenticationCallback callback, Handler handler)
		{
			(handler ?? new Handler(Looper.MainLooper)).Post(() =>
			{
				// A null callback is not rejected up front, as Android rejects it with
				// IllegalArgumentException. It fails only when the posted action runs.
				if (cancel == null || !cancel.IsCanceled)
					callback.OnAuthenticationError(FingerprintState.ErrorHwUnavailable, new Java.Lang.String("Fingerprint hardware not available."));
			});
		}

		public sealed class CryptoObject : Java.Lang.Object
		{
		}

		public sealed class AuthenticationResult : Java.Lang.Object
		{
		}

		public abstract class AuthenticationCallback : Java.Lang.Object
		{
			protected AuthenticationCallback()
			{
			}

			public virtual void OnAuthenticationError([GeneratedEnum] FingerprintState errorCode, Java.Lang.ICharSequence errString)
			{
			}

			public virtual void OnAuthenticationHelp([GeneratedEnum] FingerprintState helpCode, Java.Lang.ICharSequence helpString)
			{
			}

			public virtual void OnAuthenticationFailed()
			{
			}

			public virtual void OnAuthenticationSucceeded(AuthenticationResult result)
			{
			}
		}
	}

	public enum FingerprintState
	{
		ErrorHwUnavailable = 1,
		ErrorUnableToProcess = 2,
		ErrorTimeout = 3,
		ErrorNoSpace = 4,
		ErrorCanceled = 5,
		ErrorLockout = 7,
	}

	[Flags]
	public enum FingerprintAuthenticationFlags
	{
		None = 0,
	}
}

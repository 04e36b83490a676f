// Stand-in for Android.Hardware.Biometrics.BiometricPrompt and its types (Mono.Android): a device without biometric hardware.
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Hardware.Biometrics
{
	public sealed class BiometricPrompt : Java.Lang.Object
	{
		BiometricPrompt()
		{
		}

		/// <summary>No biometric hardware: the callback gets HwNotPresent through the executor.</summary>
		public void Authenticate(CancellationSignal cancel, Java.Util.Concurrent.IExecutor executor, AuthenticationCallback callback)
		{
			// A null cancel is allowed here, and nothing is checked before posting. Android
			// rejects a null cancel, executor or callback with IllegalArgumentException.
			executor.Execute(new Java.Lang.Runnable(() =>
			{
				if (cancel == null || !cancel.IsCanceled)
					callback.OnAuthenticationError(BiometricErrorCode.HwNotPresent, new Java.Lang.String("No biometric hardware."));
			}));
		}

		public sealed class AuthenticationResult : Java.Lang.Object
		{
		}

		public abstract class AuthenticationCallback : Java.Lang.Object
		{
			protected AuthenticationCallback()
			{
			}

			public virtual void OnAuthenticationError([GeneratedEnum] BiometricErrorCode errorCode, Java.Lang.ICharSequence errString)
			{
			}

			public virtual void OnAuthenticationHelp([GeneratedEnum] BiometricAcquiredStatus helpCode, Java.Lang.ICharSequence helpString)
			{
			}

			public virtual void OnAuthenticationFailed()
			{
			}

			public virtual void OnAuthenticationSucceeded(AuthenticationResult result)
			{
			}
		}

		public sealed class Builder : Java.Lang.Object
		{
			public Builder(Context context)
			{
			}

			public Builder SetTitle(string title)
			{
				return this;
			}

			public Builder SetNegativeButton(string text, Java.Util.Concurrent.IExecutor executor, IDialogInterfaceOnClickListener listener)
			{
				return this;
			}

			public BiometricPrompt Build()
			{
				// The title and negative button are ignored here. Android's Build throws when
				// either is missing or empty.
				return new BiometricPrompt();
			}
		}
	}

	public enum BiometricErrorCode
	{
		HwUnavailable = 1,
		Canceled = 5,
		HwNotPresent = 12,
	}

	public enum BiometricAcquiredStatus
	{
		Good = 0,
		Partial = 1,
		Insufficient = 2,
	}
}

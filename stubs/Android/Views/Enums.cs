// Stand-in for the enumerations of Android.Views (Mono.Android): view states, gravity, soft input modes, keys and motion actions, window flags.
using System;

namespace Android.Views
{
	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8,
	}

	public enum MeasureSpecMode
	{
		Unspecified = 0,
		Exactly = 1073741824,
		AtMost = -2147483648,
	}

	[Flags]
	public enum GravityFlags
	{
		NoGravity = 0,
		Top = 48,
		Bottom = 80,
		Left = 3,
		Right = 5,
		CenterVertical = 16,
		FillVertical = 112,
		CenterHorizontal = 1,
		FillHorizontal = 7,
		Center = 17,
		Fill = 119,
		Start = 8388611,
		End = 8388613,
	}

	[Flags]
	public enum SoftInput
	{
		StateAlwaysVisible = 5,
		AdjustResize = 16,
		AdjustPan = 32,
		AdjustNothing = 48,
	}

	public enum Keycode
	{
		Back = 4,
		Num0 = 7,
		Num9 = 16,
		Comma = 55,
		Period = 56,
		Space = 62,
		Enter = 66,
		Del = 67,
		Minus = 69,
		Menu = 82,
	}

	public enum KeyEventActions
	{
		Down = 0,
	}

	[Flags]
	public enum MotionEventActions
	{
		Down = 0,
		Up = 1,
		Move = 2,
		Cancel = 3,
		PointerUp = 6,
		Mask = 255,
		Pointer2Up = 262,
		Pointer3Up = 518,
	}

	[Flags]
	public enum SystemUiFlags
	{
		LightStatusBar = 8192,
	}

	/// <summary>
	/// This stub names no values, unlike Mono.Android, which names Visible (0) and Hidden (1).
	/// </summary>
	[Flags]
	public enum StatusBarVisibility
	{
	}

	public enum WindowFeatures
	{
		NoTitle = 1,
	}

	[Flags]
	public enum WindowManagerFlags
	{
		LayoutNoLimits = 512,
	}

	public enum FocusSearchDirection
	{
		Down = 130,
	}

	[Flags]
	public enum ShowAsAction
	{
		Never = 0,
		IfRoom = 1,
		Always = 2,
		WithText = 4,
		CollapseActionView = 8,
	}

	[Flags]
	public enum MenuPerformFlags
	{
	}
}

// Stand-in for Android.Content.Res.ColorStateList (Mono.Android): colours chosen by view state.
using System;
using System.Collections.Generic;
using Android.Graphics;

namespace Android.Content.Res
{
	public class ColorStateList : Java.Lang.Object
	{
		readonly int[][] states;
		readonly int[] colors;

		public ColorStateList(int[][] states, int[] colors)
		{
			this.states = states ?? new int[0][];
			this.colors = colors ?? new int[0];
		}

		public static ColorStateList ValueOf(Color color)
		{
			return new ColorStateList(new[] { new int[0] }, new[] { color.ToArgb() });
		}

		/// <summary>The colour used when no state matches: that of the last entry without states (or the first colour).</summary>
		public int DefaultColor
		{
			get
			{
				for (int i = 0; i < states.Length && i < colors.Length; i++)
				{
					if (states[i] == null || states[i].Length == 0 || (states[i].Length == 1 && states[i][0] == 0))
						return colors[i];
				}
				return colors.Length > 0 ? colors[0] : 0;
			}
		}

		public bool IsStateful
		{
			get
			{
				foreach (var s in states)
				{
					if (s != null && s.Length > 0 && !(s.Length == 1 && s[0] == 0))
						return true;
				}
				return false;
			}
		}

		/// <summary>The colour of the first entry whose states all hold in stateSet (a negative id means "not that state").</summary>
		public int GetColorForState(int[] stateSet, Color defaultColor)
		{
			var set = new HashSet<int>(stateSet ?? new int[0]);
			for (int i = 0; i < states.Length && i < colors.Length; i++)
			{
				bool match = true;
				foreach (var state in states[i] ?? new int[0])
				{
					if (state == 0)
						continue;
					if (state > 0 ? !set.Contains(state) : set.Contains(-state))
					{
						match = false;
						break;
					}
				}
				if (match)
					return colors[i];
			}
			return defaultColor.ToArgb();
		}

		public ColorStateList WithAlpha(int alpha)
		{
			var copy = new int[colors.Length];
			for (int i = 0; i < colors.Length; i++)
				copy[i] = (colors[i] & 0x00ffffff) | (alpha << 24);
			return new ColorStateList(states, copy);
		}
	}
}

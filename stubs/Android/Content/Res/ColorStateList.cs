// Stand-in for Android.Content.Res.ColorStateList (Mono.Android): colours chosen by view state.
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
	}
}

namespace main
{
	using Graph = kairo.unity.graph.Graph;
	using Graphics = kairo.unity.ui.Graphics;
	using Matrix = kairo.unity.ui.Matrix;
	using Seb = kairo.unity.ui.Seb;
	using JInteger = java.lang.JInteger;
	using Vector = java.util.Vector;

	/// <summary>
	/// Static helpers: table column parsing, random numbers, small array work and drawing aids.
	/// </summary>
	public static class Util
	{

		// ---- table columns ----
		// Column text: "1,2,3" is an int[], rows of it joined by "/" an int[][], groups of those
		// joined by ":" an int[][][]; an empty column gives an empty array, and "-1" is a value.

		public static int[] GetIntArray(string src)
		{
			if (src == null || src.Trim().Length == 0)
			{
				return new int[0];
			}
			string[] parts = src.Split(',');
			int[] result = new int[parts.Length];
			for (int i = 0; i < parts.Length; i++)
			{
				result[i] = int.Parse(parts[i].Trim(), System.Globalization.CultureInfo.InvariantCulture);
			}
			return result;
		}

		public static int[][] GetInt2Array(string src)
		{
			if (src == null || src.Trim().Length == 0)
			{
				return new int[0][];
			}
			string[] rows = src.Split('/');
			int[][] result = new int[rows.Length][];
			for (int i = 0; i < rows.Length; i++)
			{
				result[i] = GetIntArray(rows[i]);
			}
			return result;
		}

		public static int[][][] GetInt3Array(string src)
		{
			if (src == null || src.Trim().Length == 0)
			{
				return new int[0][][];
			}
			string[] groups = src.Split(':');
			int[][][] result = new int[groups.Length][][];
			for (int i = 0; i < groups.Length; i++)
			{
				result[i] = GetInt2Array(groups[i]);
			}
			return result;
		}

		// ---- random numbers ----
		// One shared generator; Randomize reseeds it so a seed replays the same sequence.

		private static readonly object randomLock_ = new object();

		private static System.Random random_ = new System.Random();

		public static void Randomize(long seed)
		{
			lock (randomLock_)
			{
				random_ = new System.Random((int)(seed ^ (seed >> 32)));
			}
		}

		/// <summary>
		/// 0 to n-1; 0 when n is 0 or less.
		/// </summary>
		public static int Random(int n)
		{
			if (n <= 0)
			{
				return 0;
			}
			lock (randomLock_)
			{
				return random_.Next(n);
			}
		}

		/// <summary>
		/// Picks an index with chance in proportion to its weight; weights of 0 or less are never
		/// picked, and -1 comes back when no weight is above 0.
		/// </summary>
		public static int RandomChoice(int[] weights)
		{
			if (weights == null)
			{
				return -1;
			}
			int total = 0;
			for (int i = 0; i < weights.Length; i++)
			{
				if (weights[i] > 0)
				{
					total += weights[i];
				}
			}
			if (total <= 0)
			{
				return -1;
			}
			int r = Random(total);
			for (int i = 0; i < weights.Length; i++)
			{
				if (weights[i] <= 0)
				{
					continue;
				}
				r -= weights[i];
				if (r < 0)
				{
					return i;
				}
			}
			return -1;
		}

		// ---- arrays ----

		public static void ArrayInit(int[] ary, int value)
		{
			for (int i = 0; i < ary.Length; i++)
			{
				ary[i] = value;
			}
		}

		public static void ArrayInit(int[][] ary, int value)
		{
			for (int i = 0; i < ary.Length; i++)
			{
				ArrayInit(ary[i], value);
			}
		}

		public static void ArrayInit(long[][] ary, long value)
		{
			for (int i = 0; i < ary.Length; i++)
			{
				for (int j = 0; j < ary[i].Length; j++)
				{
					ary[i][j] = value;
				}
			}
		}

		public static void ArrayInit(byte[] ary, byte value)
		{
			for (int i = 0; i < ary.Length; i++)
			{
				ary[i] = value;
			}
		}

		public static void ArrayInit(bool[] ary, bool value)
		{
			for (int i = 0; i < ary.Length; i++)
			{
				ary[i] = value;
			}
		}

		public static void ArrayInit(bool[][] ary, bool value)
		{
			for (int i = 0; i < ary.Length; i++)
			{
				ArrayInit(ary[i], value);
			}
		}

		public static int[] ArrayCopy(int[] ary)
		{
			if (ary == null)
			{
				return null;
			}
			return (int[])ary.Clone();
		}

		/// <summary>
		/// Deep copy: every row is copied too.
		/// </summary>
		public static int[][] ArrayCopy(int[][] ary)
		{
			if (ary == null)
			{
				return null;
			}
			int[][] result = new int[ary.Length][];
			for (int i = 0; i < ary.Length; i++)
			{
				result[i] = ArrayCopy(ary[i]);
			}
			return result;
		}

		/// <summary>
		/// A new array of the given length holding ary's values; added slots are 0.
		/// </summary>
		public static int[] ArrayExpand(int[] ary, int length)
		{
			return ArrayExpand(ary, length, 0);
		}

		/// <summary>
		/// A new array of the given length holding ary's values; added slots take fill.
		/// </summary>
		public static int[] ArrayExpand(int[] ary, int length, int fill)
		{
			int[] result = new int[length];
			int n = (ary == null) ? 0 : System.Math.Min(ary.Length, length);
			for (int i = 0; i < length; i++)
			{
				result[i] = (i < n) ? ary[i] : fill;
			}
			return result;
		}

		/// <summary>
		/// A new array without the element at index.
		/// </summary>
		public static int[] ArrayRemove(int[] ary, int index)
		{
			int[] result = new int[ary.Length - 1];
			System.Array.Copy(ary, 0, result, 0, index);
			System.Array.Copy(ary, index + 1, result, index, ary.Length - index - 1);
			return result;
		}

		// Swaps the elements at a and b.

		public static void ArrayChange(int[] ary, int a, int b)
		{
			int t = ary[a];
			ary[a] = ary[b];
			ary[b] = t;
		}

		public static void ArrayChange(int[][] ary, int a, int b)
		{
			int[] t = ary[a];
			ary[a] = ary[b];
			ary[b] = t;
		}

		public static void ArrayChange(Vector ary, int a, int b)
		{
			object t = ary.ElementAt(a);
			ary.SetElementAt(ary.ElementAt(b), a);
			ary.SetElementAt(t, b);
		}

		/// <summary>
		/// Index of the first value in ary[begin..end), or -1; an end below 0 means the array's end.
		/// </summary>
		public static int Search(int[] ary, int value, int begin, int end)
		{
			if (ary == null)
			{
				return -1;
			}
			if (end < 0 || end > ary.Length)
			{
				end = ary.Length;
			}
			for (int i = System.Math.Max(begin, 0); i < end; i++)
			{
				if (ary[i] == value)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// A Vector of JInteger as an int[].
		/// </summary>
		public static int[] IntegerVectorToIntAry(Vector vector)
		{
			int[] result = new int[vector.Size()];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = ((JInteger)vector.ElementAt(i)).IntValue();
			}
			return result;
		}

		// ---- numbers ----

		/// <summary>
		/// Decimal digits of the value without its sign; 0 has one digit.
		/// </summary>
		public static int GetNumFigures(long value)
		{
			int n = 1;
			while (value >= 10 || value <= -10)
			{
				value /= 10;
				n++;
			}
			return n;
		}

		/// <summary>
		/// The angle brought into 0 to under 360 degrees.
		/// </summary>
		public static float AdjustAngle(float angle)
		{
			angle %= 360f;
			if (angle < 0)
			{
				angle += 360f;
			}
			return angle;
		}

		/// <summary>
		/// The shortest signed step from "from" to "to" on a circle of the given period, in
		/// -period/2 to under period/2. Example: 350 to 10 on 360 gives 20.
		/// </summary>
		public static float GetCircularDifference(float from, float to, float period)
		{
			float d = (to - from) % period;
			if (d < -period / 2)
			{
				d += period;
			}
			else if (d >= period / 2)
			{
				d -= period;
			}
			return d;
		}

		// ---- easing ----
		// Easing2 goes out and back: from start to end over the first half of length, then the
		// mirror of it back to start; frames at or outside 0 and length give start.

		public static int Easing2(int start, int end, int length, int frame)
		{
			return Easing2(start, end, length, frame, 0);
		}

		public static int Easing2(int start, int end, int length, int frame, int type)
		{
			return start + (int)Easing2(0f, end - start, length, frame, type);
		}

		public static float Easing2(float start, float end, float length, float frame, float type)
		{
			if (length <= 0 || frame <= 0 || frame >= length)
			{
				return start;
			}
			float half = length / 2f;
			float f = (frame <= half) ? frame : length - frame;
			return Graph.Easing(start, end, half, f, type);
		}

		// ---- drawing ----

		/// <summary>
		/// The frame's bounding rectangle {x, y, w, h} as ints.
		/// </summary>
		public static int[] GetBoundingRect(Seb seb, int frame)
		{
			short[] r = seb.GetBoundingRect(frame);
			return new int[] { r[0], r[1], r[2], r[3] };
		}

		/// <summary>
		/// Draws a frame of the seb filled with one color, keeping its shape.
		/// </summary>
		public static void DrawSilhouette(Graphics g, int x, int y, Seb seb, int frame, int color)
		{
			g.PushBlendMode(1, color);
			try
			{
				seb.DrawFrame(g, x, y, seb.GetManager().img, frame);
			}
			finally
			{
				g.PopBlendMode();
			}
		}

		/// <summary>
		/// The inverse of the matrix, as a new matrix.
		/// </summary>
		public static Matrix GetInvertMatrix(Matrix matrix)
		{
			return matrix.Invert();
		}

		/// <summary>
		/// Width in half-width units: 1 for ASCII and half-width kana, 2 for every other character.
		/// </summary>
		public static int GetStringLength(string str)
		{
			int length = 0;
			for (int i = 0; i < str.Length; i++)
			{
				char c = str[i];
				length += (c < 0x80 || (0xff61 <= c && c <= 0xff9f)) ? 1 : 2;
			}
			return length;
		}

		// ---- system ----

		/// <summary>
		/// Runs the garbage collector, between scenes when their images are let go.
		/// </summary>
		public static void Gc()
		{
			System.GC.Collect();
		}

		/// <summary>
		/// The path with the extension of its file name cut off; the folder part is kept.
		/// </summary>
		public static string GetFileNameWithoutExtension(string path)
		{
			int dot = path.LastIndexOf('.');
			int slash = System.Math.Max(path.LastIndexOf('/'), path.LastIndexOf('\\'));
			if (dot <= slash)
			{
				return path;
			}
			return path.Substring(0, dot);
		}
	}

}

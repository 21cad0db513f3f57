namespace main.zext
{

	/// <summary>
	/// One floor outline sorted by ZExtension: its lines, the sort state of the current Execute
	/// and the domains used to place standing objects behind it.
	/// </summary>
	public class ZObjectExt
	{

		// Layout of one domain in domains_: the apex, then a point on its left edge and a point
		// on its right edge. The domain is the wedge between the two edges, opening backwards.
		public const int DOMAIN_X = 0;

		public const int DOMAIN_Y = 1;

		public const int DOMAIN_LEFT_X = 2;

		public const int DOMAIN_LEFT_Y = 3;

		public const int DOMAIN_RIGHT_X = 4;

		public const int DOMAIN_RIGHT_Y = 5;

		public const int DOMAIN_STRIDE = 6;

		// 4 ints a line: x1, y1, x2, y2 in map space (the Add offset applied).
		public int[] lines_ = new int[0];

		public int lineNum_;

		public int objectId_;

		// Sort state: depthMin_..depthMax_ is the range of the count of objects behind this one.
		public int depthMin_;

		public int depthMax_;

		public float depth_;

		public bool depthFix_;

		// Related objects (indices into the list) and, for each, 0 if it is behind, 1 otherwise.
		public int[] refers_ = new int[5];

		public int[] referRelation_ = new int[5];

		public int referNum_;

		public int referDecides_;

		public int referValue_;

		// Screen bounds of the lines as Setup found them.
		private int boundL_;

		private int boundR_;

		public int boundB_;

		// One domain a line, DOMAIN_STRIDE ints each.
		public int[] domains_ = new int[0];

		public int domainNum_;

		// True when every domain edge runs along the 2:1 isometric axes, so the domain is
		// x + y * 2 <= tvDomainsPoint_[k * 2] and y - x / 2 <= tvDomainsPoint_[k * 2 + 1].
		public bool tvFit_;

		public int[] tvDomainsPoint_ = new int[0];


		/// <summary>
		/// Copies the lines (the caller's array may be a shared scratch buffer) moved by (x, y);
		/// count ints are read, 4 a line.
		/// </summary>
		public void  Init(int x, int y, int[] lines, int count, int objectId)
		{
			lineNum_ = count / 4;
			if (lines_.Length < lineNum_ * 4)
			{
				lines_ = new int[lineNum_ * 4];
			}
			for (int i = 0; i < lineNum_ * 4; i += 2)
			{
				lines_[i] = x + lines[i];
				lines_[i + 1] = y + lines[i + 1];
			}
			objectId_ = objectId;
		}


		/// <summary>
		/// Called once the lines' y are in depth scale: resets the sort state and builds the bounds
		/// and domains.
		/// </summary>
		public void  Setup()
		{
			depthMin_ = 0;
			depthMax_ = 0;
			depth_ = 0;
			depthFix_ = false;
			referNum_ = 0;
			referDecides_ = 0;
			referValue_ = 0;

			// With no lines the bounds stay at sentinels that no point passes.
			boundL_ = int.MaxValue;
			boundR_ = int.MinValue;
			boundB_ = int.MinValue;

			if (domains_.Length < lineNum_ * DOMAIN_STRIDE)
			{
				domains_ = new int[lineNum_ * DOMAIN_STRIDE];
				tvDomainsPoint_ = new int[lineNum_ * 2];
			}
			domainNum_ = lineNum_;
			tvFit_ = true;

			for (int j = 0; j < lineNum_; j++)
			{
				int x1 = lines_[j * 4];
				int y1 = lines_[j * 4 + 1];
				int x2 = lines_[j * 4 + 2];
				int y2 = lines_[j * 4 + 3];

				boundL_ = System.Math.Min(boundL_, System.Math.Min(x1, x2));
				boundR_ = System.Math.Max(boundR_, System.Math.Max(x1, x2));
				boundB_ = System.Math.Max(boundB_, System.Math.Max(y1, y2));

				// Apex is the front end (larger y; on a tie the right one), k the back end.
				int fx = x1;
				int fy = y1;
				int kx = x2;
				int ky = y2;
				if (y2 > y1 || (y2 == y1 && x2 > x1))
				{
					fx = x2;
					fy = y2;
					kx = x1;
					ky = y1;
				}

				// One edge runs along the line to its back end, the other along the isometric
				// axis on the other side (up-left is (-2, -1), up-right is (2, -1)).
				int lx = fx - 2;
				int ly = fy - 1;
				int rx = fx + 2;
				int ry = fy - 1;
				if (kx < fx)
				{
					lx = kx;
					ly = ky;
				}
				else if (kx > fx)
				{
					rx = kx;
					ry = ky;
				}

				int ii = DOMAIN_STRIDE * j;
				domains_[ii + DOMAIN_X] = fx;
				domains_[ii + DOMAIN_Y] = fy;
				domains_[ii + DOMAIN_LEFT_X] = lx;
				domains_[ii + DOMAIN_LEFT_Y] = ly;
				domains_[ii + DOMAIN_RIGHT_X] = rx;
				domains_[ii + DOMAIN_RIGHT_Y] = ry;

				if (ly >= fy || lx - fx != 2 * (ly - fy) || ry >= fy || rx - fx != -2 * (ry - fy))
				{
					tvFit_ = false;
				}
				tvDomainsPoint_[j * 2] = fx + fy * 2;
				tvDomainsPoint_[j * 2 + 1] = fy - fx / 2;
			}
		}


		// Decides by screen columns: for every pair of non-vertical lines of a and b whose x
		// ranges overlap, the line lower on screen (larger y) at both ends of the overlap is in
		// front. Returns 1 if a is in front, 2 if b is, -1 if no columns overlap (the objects
		// cannot hide each other), 0 if undecided (lines cross, the pairs disagree, or they
		// only run along each other).
		public static int GetFrontObject(ZObjectExt a, ZObjectExt b)
		{
			if (a.boundR_ <= b.boundL_ || b.boundR_ <= a.boundL_)
			{
				return -1;
			}

			bool related = false;
			bool aFront = false;
			bool bFront = false;
			for (int i = 0; i < a.lineNum_; i++)
			{
				// Ends ordered so that ax1 < ax2.
				long ax1 = a.lines_[i * 4];
				long ay1 = a.lines_[i * 4 + 1];
				long ax2 = a.lines_[i * 4 + 2];
				long ay2 = a.lines_[i * 4 + 3];
				if (ax1 == ax2)
				{
					continue;
				}
				if (ax1 > ax2)
				{
					long t = ax1;
					ax1 = ax2;
					ax2 = t;
					t = ay1;
					ay1 = ay2;
					ay2 = t;
				}
				for (int j = 0; j < b.lineNum_; j++)
				{
					long bx1 = b.lines_[j * 4];
					long by1 = b.lines_[j * 4 + 1];
					long bx2 = b.lines_[j * 4 + 2];
					long by2 = b.lines_[j * 4 + 3];
					if (bx1 == bx2)
					{
						continue;
					}
					if (bx1 > bx2)
					{
						long t = bx1;
						bx1 = bx2;
						bx2 = t;
						t = by1;
						by1 = by2;
						by2 = t;
					}
					long lo = System.Math.Max(ax1, bx1);
					long hi = System.Math.Min(ax2, bx2);
					if (lo >= hi)
					{
						continue;
					}
					related = true;

					// Sign of ya - yb at x, kept exact with
					// y(x) = (y1 * (x2 - x1) + (y2 - y1) * (x - x1)) / (x2 - x1).
					long da = ax2 - ax1;
					long db = bx2 - bx1;
					long dLo = (ay1 * da + (ay2 - ay1) * (lo - ax1)) * db - (by1 * db + (by2 - by1) * (lo - bx1)) * da;
					long dHi = (ay1 * da + (ay2 - ay1) * (hi - ax1)) * db - (by1 * db + (by2 - by1) * (hi - bx1)) * da;
					if (dLo >= 0 && dHi >= 0)
					{
						if (dLo > 0 || dHi > 0)
						{
							aFront = true;
						}
					}
					else if (dLo <= 0 && dHi <= 0)
					{
						bFront = true;
					}
					else
					{
						// The lines cross.
						aFront = true;
						bFront = true;
					}
				}
			}

			if (!related)
			{
				return -1;
			}
			if (aFront && !bFront)
			{
				return 1;
			}
			if (bFront && !aFront)
			{
				return 2;
			}
			return 0;
		}

	}

}

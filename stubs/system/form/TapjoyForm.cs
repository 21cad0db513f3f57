// Stand-in for the ad offer wall (Tapjoy): there are no ads. The offer wall does not open and
// no balance is ever collected. Nothing pushes it as a form, so it is not one.
namespace system.form
{
	public class TapjoyForm
	{
		// Whether a balance earned on the offer wall is being collected (the caller then ends its
		// frame): never.
		public static bool AcquireBalance()
		{
			return false;
		}

		public static void ShowOfferwall()
		{
		}
	}
}

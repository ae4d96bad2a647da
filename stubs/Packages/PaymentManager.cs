// Stand-in for the iOS store package's payment manager: this device may make purchases (it owns nothing;
// ownership is the store billing stand-in's business).
namespace SA.IOSNative.StoreKit
{
	public class PaymentManager
	{
		public static readonly PaymentManager Instance = new PaymentManager();

		public bool IsInAppPurchasesEnabled { get { return true; } }
	}
}

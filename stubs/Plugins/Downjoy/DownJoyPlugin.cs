/*
 * Stand-in for the Downjoy Android sign-in and billing plug-in (DownJoyPlugin, DlBillingAndroid),
 * written from the game's callers.
 * - Sign-in: onLogin is raised only when the host asks, through DownJoyPlugin.RaiseLogin(memberId, token)
 *   (on a device the SDK's login screen does this).
 * - Billing: Pay(money, productInfo, cpInfo) has the shape of PaymentController.onPay, which the plug-in
 *   hooks itself to on first use (on a device its Android glue does). It always answers unpaid: onPayResult(false, ...).
 *   Only a test may set answerPaid, and then it answers onPayResult(true, orderNo) with a new order number.
 * - DlBillingAndroid.Instance.enterMemberCenter only records the call (memberCenterCalls and the two
 *   callback names) and does nothing else.
 */
public static class DownJoyPlugin
{
	public delegate void LoginHandler(string memberId, string token);
	public delegate void PayResultHandler(bool isSuccess, string msg);

	public static event LoginHandler onLogin;
	public static event PayResultHandler onPayResult;

	// Set by tests only: billing answers paid.
	public static bool answerPaid;

	private static int orderCount;

	static DownJoyPlugin()
	{
		PaymentController.onPay += Pay;
	}

	public static void RaiseLogin(string memberId, string token)
	{
		if (onLogin != null)
			onLogin(memberId, token);
	}

	public static void Pay(float money, string productInfo, string cpInfo)
	{
		if (onPayResult == null)
			return;
		if (answerPaid)
			onPayResult(true, "order" + (++orderCount) + "_" + cpInfo);
		else
			onPayResult(false, "unpaid");
	}
}

public class DlBillingAndroid
{
	private static DlBillingAndroid instance;

	public static DlBillingAndroid Instance
	{
		get
		{
			if (instance == null)
				instance = new DlBillingAndroid();
			return instance;
		}
	}

	public int memberCenterCalls;
	public string memberCenterSuccess;
	public string memberCenterFail;

	public void enterMemberCenter(string successCallback, string failCallback)
	{
		memberCenterCalls++;
		memberCenterSuccess = successCallback;
		memberCenterFail = failCallback;
	}
}

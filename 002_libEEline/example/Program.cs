// An example caller of libEEline: it takes the tracker, initialises it, reports a CPI/CPA action and a daily active
// user, then goes to the background and back (a resume reports the DAU again). Each call goes to the device's Java
// library, which the device stand-in prints: "[android] com.veltalor.libs.lib_EEline.<method>(<arguments>)".
using UnityStub;

static class Program
{
	static void Main()
	{
		script_EEline tracker = script_EEline.GetInstance();
		tracker.Initialize();
		tracker.CPIA("spring-campaign", "user-1024", "480");
		tracker.DAU();
		Engine.Pause(true);		// the app goes to the background
		Engine.Pause(false);	// and comes back
	}
}

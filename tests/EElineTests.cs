using UnityStub;
using Xunit;

// Job 46: libEEline's calls reach the device with its class, method and the caller's values; a resume reports a DAU.
public class EElineTests : GameFixture
{
	[Fact]
	public void TrackerReportsToTheDevice()
	{
		// Calls bound for the native side are written to Log instead, in the form compared below.
		Engine.Log = Log.Add;
		script_EEline tracker = script_EEline.GetInstance();
		tracker.Initialize();
		tracker.CPIA("spring-campaign", "user-1024", "480");
		// Only the resume reports a DAU; the pause writes nothing.
		Engine.Pause(true);
		Engine.Pause(false);

		// CPIA passes two empty values between the CSID and the caller's three.
		string library = "[android] com.veltalor.libs.lib_EEline.";
		Assert.Equal(new[] {
			library + "Initialize()",
			library + "CPIA(\"" + script_EEline.ANDROID_CSID + "\", \"\", \"\", \"spring-campaign\", \"user-1024\", \"480\")",
			library + "DAU(\"" + script_EEline.ANDROID_CSID + "\")" }, Log);
	}
}

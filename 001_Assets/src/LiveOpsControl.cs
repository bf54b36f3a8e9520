// IGAWorks LiveOps (원격 푸시) 를 기기 쪽에서 켜고 끈다
public static class LiveOpsControl
{
    public static void LiveOpsStartUp()
    {
        script_bridge_Util.CallActivity("LiveOpsStartUp");
    }

    public static void SetLiveOpsPushEnable(bool enable)
    {
        script_bridge_Util.CallActivity("SetLiveOpsPushEnable", enable);
    }

    public static void OnApplicationPause(bool pause)
    {
        script_bridge_Util.CallActivity("LiveOpsOnApplicationPause", pause);
    }
}

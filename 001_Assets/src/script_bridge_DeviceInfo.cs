/*
 * Collects the platform name, the Android device model and the Android release string once through
 * the Java bridge, and hands out that one shared record. GetDeviceInfo returns null until
 * Initialize has run.
 */
using UnityEngine;

// 기기 정보 (문의 URL 의 device_ver)
public static class script_bridge_DeviceInfo
{
    public class DeviceInfo
    {
        public string m_OS;
        public string m_Model;
        public string m_Version;
    }

    static DeviceInfo m_DeviceInfo;

    public static void Initialize()
    {
        m_DeviceInfo = new DeviceInfo();
        m_DeviceInfo.m_OS = Application.platform.ToString();
        m_DeviceInfo.m_Model = new AndroidJavaClass("android.os.Build").GetStatic<string>("MODEL");
        m_DeviceInfo.m_Version = new AndroidJavaClass("android.os.Build$VERSION").GetStatic<string>("RELEASE");
    }

    // Initialize 전에는 null
    public static DeviceInfo GetDeviceInfo()
    {
        return m_DeviceInfo;
    }
}

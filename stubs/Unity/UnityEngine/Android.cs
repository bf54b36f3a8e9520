// Stand-in for the Android bridge (AndroidJavaObject, AndroidJavaClass, AndroidJNI): no device here, so each call is
// logged through Engine.Log ("[android] class.method(args)") and answers a default: a stand-in object for a Java object,
// "" for a string, 0/false otherwise (IsAppInstalled answers whether the host's device has that app: Engine.InstalledApps).
// A purchase or any other native action is therefore never completed.
using System;
using UnityStub;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		internal readonly string m_name;

		public AndroidJavaObject(string className, params object[] args)
		{
			m_name = className;
			Engine.Bridge("android", className, "<new>", args);
		}
		internal AndroidJavaObject(string name, bool quiet) { m_name = name; }

		public void Call(string methodName, params object[] args) { Engine.Bridge("android", m_name, methodName, args); }
		public T Call<T>(string methodName, params object[] args)
		{
			Call(methodName, args);
			if (methodName == "IsAppInstalled" && typeof(T) == typeof(bool)) return (T)(object)Engine.InstalledApps.Contains(args[0] as string);
			return Answer<T>(m_name + "." + methodName + "()");
		}
		public void CallStatic(string methodName, params object[] args) { Engine.Bridge("android", m_name, methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { CallStatic(methodName, args); return Answer<T>(m_name + "." + methodName + "()"); }
		public T GetStatic<T>(string fieldName)
		{
			Engine.Bridge("android", m_name, "GetStatic", new object[] { fieldName });
			return Answer<T>(m_name + "." + fieldName);
		}
		public void Dispose() { }

		static T Answer<T>(string name)
		{
			if (typeof(T) == typeof(string)) return (T)(object)"";
			if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T))) return (T)(object)new AndroidJavaObject(name, true);
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, true) { }
	}

	public static class AndroidJNI
	{
		public static int AttachCurrentThread() { Engine.Bridge("android", "AndroidJNI", "AttachCurrentThread", null); return 0; }
	}
}

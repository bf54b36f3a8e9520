using System;
using Veltalor;

// 서버 시각에 맞춘 시계. 처음 쓸 때 ajax_GetServerTime 으로 맞춘다 (실패하면 다음 GetInstance 에서 다시).
public class ServerClock {
	static ServerClock instance;
	TimeSpan offset;

	public bool IsSynced { get; private set; }

	public DateTime Now {
		// Until Synced runs, offset is zero and this is plain local time; check IsSynced.
		get { return DateTime.Now + offset; }
	}

	public static ServerClock GetInstance(){
		if( instance == null ){
			instance = new ServerClock();
			NetworksUtility.QueryToServer<GetServerTimeResult>("ajax_GetServerTime.aspx", instance.Synced, instance.Failed);
		}
		return instance;
	}

	void Synced(GetServerTimeResult result){
		// Request latency is not subtracted.
		offset		= result.server_datetime - DateTime.Now;
		IsSynced	= true;
	}

	void Failed(int result, string message){
		instance = null;
	}
}

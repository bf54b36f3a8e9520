using UnityEngine;

// 소리 채널 (clip, loop, volume). 채널 번호는 1 부터, 0 = 없음.
public class SoundManager {
	class Channel {
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
	}

	const int CHANNEL_COUNT = 16;

	static SoundManager singleton;

	Channel[] channels = new Channel[CHANNEL_COUNT + 1];
	int last_channel;

	SoundManager() {
		for(int i = 0; i < channels.Length; i++) {
			channels[i] = new Channel();
		}
	}

	public static SoundManager GetSingleton() {
		if(singleton == null) {
			singleton = new SoundManager();
		}
		return singleton;
	}

	public int PlayClip(AudioClip clip) {
		return PlayClip(clip, false, 0);
	}

	// channel 0: 빈 채널을, 없으면 반복 아닌 채널을 차례로 쓴다
	public int PlayClip(AudioClip clip, bool loop, int channel) {
		if(channel == 0) {
			channel = FreeChannel();
		}
		channels[channel].clip = clip;
		channels[channel].loop = loop;
		return channel;
	}

	public void SetVolume(int channel, float volume) {
		channels[channel].volume = volume;
	}

	public void StopChannel(int channel) {
		channels[channel].clip = null;
	}

	public void StopOthers() {
		foreach(Channel channel in channels) {
			channel.clip = null;
		}
	}

	int FreeChannel() {
		for(int i = 1; i <= CHANNEL_COUNT; i++) {
			if(channels[i].clip == null) {
				return i;
			}
		}
		do {
			last_channel = last_channel % CHANNEL_COUNT + 1;
		} while(channels[last_channel].loop);
		return last_channel;
	}
}

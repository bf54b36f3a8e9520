/*
 * Plays clips on a fixed set of AudioSources on one object that survives scene changes. Callers
 * hold on to the channel numbers that PlayClip returns.
 */
using UnityEngine;

// 소리 채널: 채널마다 AudioSource 하나 (clip, loop, volume). 채널 번호는 1 부터, 0 = 없음.
public class SoundManager {
	const int CHANNEL_COUNT = 16;

	static SoundManager singleton;

	GameObject holder;
	/// <summary>
	/// One extra slot lets channels 1 to 16 index the array directly. Slot 0 stays empty, which is
	/// why SetVolume and StopChannel skip channel 0.
	/// </summary>
	AudioSource[] channels = new AudioSource[CHANNEL_COUNT + 1];
	int last_channel;

	SoundManager() {
		holder = new GameObject("SoundManager");
		Object.DontDestroyOnLoad(holder);
		for(int i = 1; i < channels.Length; i++) {
			channels[i] = holder.AddComponent<AudioSource>();
		}
	}

	public static SoundManager GetSingleton() {
		// The holder check catches a destroyed GameObject and builds a new set of channels.
		if(singleton == null || singleton.holder == null) {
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
		channels[channel].Play();
		return channel;
	}

	public void SetVolume(int channel, float volume) {
		if(channel > 0) {
			channels[channel].volume = volume;
		}
	}

	public void StopChannel(int channel) {
		if(channel > 0) {
			channels[channel].Stop();
		}
	}

	public void StopOthers() {
		for(int i = 1; i < channels.Length; i++) {
			channels[i].Stop();
		}
	}

	int FreeChannel() {
		for(int i = 1; i <= CHANNEL_COUNT; i++) {
			if(!channels[i].isPlaying) {
				return i;
			}
		}
		// The cursor wraps around. Example: last_channel 16 gives 16 % 16 + 1 = 1. Looping
		// channels are passed over so that background music keeps playing.
		do {
			last_channel = last_channel % CHANNEL_COUNT + 1;
		} while(channels[last_channel].loop);
		return last_channel;
	}
}

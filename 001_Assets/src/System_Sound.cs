using UnityEngine;
using System.Collections.Generic;

// 시스템 효과음 번호 (PlaySE_ID)
public enum SE_SYSTEM_NUMBER {
	warning				= 0,
	windowClose			= 1,
	normal				= 2,
	buy					= 5,
	garden_sprinkler	= 6,
	windowOpen			= 9,
}

// "soundControl": 효과음, 보이스, BGM 을 SoundManager 채널로 튼다 (볼륨은 Memory 의 설정)
public class System_Sound : MonoBehaviour {
	// 0 경고, 1 닫기, 2 버튼, 3 저장, 4 코인, 5 구입, 6 물주기, 7 확인, 8 수확, 9 창 열기, 11 발견, 12 점프, 16~18 정원 벌레
	public AudioClip[] SE = new AudioClip[19];
	// 0 정원 낮, 3 스토리, 4 탐험 결과, 5 정원 밤
	public AudioClip[] BGM = new AudioClip[6];

	int bgm_chanel;		// PlayBGM_ID 로 메인 BGM 대신 트는 곡
	int talk_chanel;	// 스토리, 튜토리얼 보이스

	public void PlaySE_ID(int id) {
		Play(SE[id], false, 0, Memory.Instance.VolumeSE);
	}

	public void PlaySE_ID(SE_SYSTEM_NUMBER id) {
		PlaySE_ID((int)id);
	}

	public void PlaySE_Mandrake(string voice) {
		PlayVoice(Memory.Instance.VoiceHarvest, voice);
	}

	public void PlaySE_VoiceDot(string voice) {
		PlayVoice(Memory.Instance.VoiceDot, voice);
	}

	public void PlaySE_Talk(string voice) {
		PlaySE_TalkStop();
		talk_chanel = PlayVoice(Memory.Instance.VoiceStory, voice);
	}

	public void PlaySE_Tutorial(string voice) {
		PlaySE_TalkStop();
		talk_chanel = PlayVoice(Memory.Instance.VoiceTutorial, voice);
	}

	public void PlaySE_TalkStop() {
		SoundManager.GetSingleton().StopChannel(talk_chanel);
	}

	public void PlayBGM_Main(int id) {
		Memory.Instance.MainBGM_Prev = id;
		Memory.Instance.MainBGM_Chanel = Play(BGM[id], true, Memory.Instance.MainBGM_Chanel, Memory.Instance.VolumeBGM);
	}

	// 메인 BGM 은 부르는 쪽이 줄여 둔다
	public void PlayBGM_ID(int id) {
		bgm_chanel = Play(BGM[id], true, bgm_chanel, Memory.Instance.VolumeBGM);
	}

	public void PlayBGM_Stop() {
		SoundManager.GetSingleton().StopChannel(bgm_chanel);
	}

	public void PlayBGM_ResumeMain() {
		PlayBGM_Stop();
		SetVolume(Memory.Instance.MainBGM_Chanel, Memory.Instance.VolumeBGM);
	}

	// fade: 부르는 쪽은 모두 0 (바로 바꾼다)
	public void SetVolume(int chanel, float volume, float fade = 0f) {
		SoundManager.GetSingleton().SetVolume(chanel, volume);
	}

	int Play(AudioClip clip, bool loop, int chanel, float volume) {
		chanel = SoundManager.GetSingleton().PlayClip(clip, loop, chanel);
		SoundManager.GetSingleton().SetVolume(chanel, volume);
		return chanel;
	}

	// 받아 둔 보이스만 (없으면 0)
	int PlayVoice(Dictionary<string, AudioClip> voices, string voice) {
		AudioClip clip;
		if(voices == null || !voices.TryGetValue(voice, out clip)) {
			return 0;
		}
		return Play(clip, false, 0, Memory.Instance.VolumeVOICE);
	}
}

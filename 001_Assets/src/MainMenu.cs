public static class MainMenu {
	// 계정 종류 (AccountInfo_v2.accountType, Memory.Account): 0 없음(게스트), 1 Facebook, 2 ID
	public enum Login { NONE = 0, FACEBOOK = 1, UUID = 2 }
}

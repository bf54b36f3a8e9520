// 가격 종류 = msystem.LoadUserData() 의 재화 번호
public enum Key
{
	/// <summary>
	/// Values are GlobalConsts item numbers, so a Key casts straight to an item number.
	/// </summary>
	KEY_CATEGORY_MONEY = (int)GlobalConsts.ItemType_1_ItemNumber.Money,
	KEY_CATEGORY_STAR = (int)GlobalConsts.ItemType_1_ItemNumber.Star,
}

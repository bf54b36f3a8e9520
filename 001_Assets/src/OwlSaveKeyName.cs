// msystem.LoadUserData() 의 재화 번호
public enum OwlSaveKeyName
{
    /// <summary>
    /// Cast from GlobalConsts, so each value equals the index Menu_Top reads.
    /// </summary>
    Money = (int)GlobalConsts.ItemType_1_ItemNumber.Money,
    Star = (int)GlobalConsts.ItemType_1_ItemNumber.Star,
    Heart = (int)GlobalConsts.ItemType_1_ItemNumber.Heart,
}

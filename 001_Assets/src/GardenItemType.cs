// 정원 아이템의 쿨타임 슬롯
public enum GardenItemType
{
    /// <summary>
    /// Uses the cooldown slot's Sprinkler value, so casts between both enums agree.
    /// </summary>
    Sprinkler = (int)GlobalConsts.CoolDownType.Sprinkler,
}

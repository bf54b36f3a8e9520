/// <summary>
/// Ids for msystem.TextLoad; common_retry and waring_4 share id 38.
/// </summary>
public enum Txt
{
    common_ok = 3,
    common_retry = 38,
    common_update = 105,
    waring_4 = 38,
    garden_name_36 = 519,
    common_desert_lock_text = 520,
    garden_name_3 = 547,
    garden_name_26 = 548,
    garden_name_37 = 549,
    garden_name_39 = 550
}

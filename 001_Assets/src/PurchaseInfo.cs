/// <summary>
/// ItemType codes are sparse rather than consecutive; PurchaseInfo pairs a payment with
/// merchandise, each having a type, amount and name, plus a result and product id.
/// </summary>
public enum ItemType
{
    CASH = 0,
    COIN = 1,
    STAR = 2,
    HEART = 8,
    WATERINGCAN = 140,
}

public struct PurchaseInfo
{
    public int m_Result;
    public ItemType m_PaymentType;
    public int m_PaymentAmount;
    public ItemType m_MerchandiseType;
    public int m_MerchandiseAmount;
    public string m_PaymentTypeName;
    public string m_MerchandiseTypeName;
    public string m_str_Product_ID;
}

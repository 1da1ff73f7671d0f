/// <summary>
/// A bank product as the server sends it.
/// </summary>
[System.Serializable]
public class BankModel
{
    public string productId;
    public int value;
    public int valueAdditional;
    public double timeOffer;
    public bool bestPrice;
    public bool bestValue;
    public bool sale;
    public bool limitedTimeOffer;
}

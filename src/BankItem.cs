/// <summary>
/// A shop offer as stored in GameDB.
/// </summary>
[System.Serializable]
public class BankItem
{
    public BankItemEnum itemType;
    public string ProductId;
    public int HintCount;
    public int HintOldCount;
    public string CurrentPrice;
    public int HintCoast;
    public int HintOldCoast;
    public double TimeLimit;
}

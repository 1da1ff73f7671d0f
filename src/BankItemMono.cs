using UnityEngine;

/// <summary>
/// The offer card's data, copied from a BankItem.
/// </summary>
public class BankItemMono : MonoBehaviour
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

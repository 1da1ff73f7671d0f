/// <summary>
/// Root of the server's bank product list.
/// </summary>
[System.Serializable]
public class BankProductsProxy
{
    public BankModel[] BankProducts;
}

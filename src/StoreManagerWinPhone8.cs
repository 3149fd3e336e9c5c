/// <summary>
/// Store manager with no overrides, so it inherits StoreManagerBase's refresh, lookup and purchase
/// behaviour.
/// </summary>
public class StoreManagerWinPhone8 : StoreManagerBase
{
    public StoreManagerWinPhone8()
        : base()
    {
    }
}

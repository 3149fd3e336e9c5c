/*
 * Store manager with no overrides, so it runs StoreManagerBase's local refresh and purchase flow.
 */
using UnityEngine;

public class StoreManagerWin8 : StoreManagerBase
{
    public StoreManagerWin8()
        : base()
    {
    }
}

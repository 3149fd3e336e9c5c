/*
 * Store manager with no overrides, so it uses StoreManagerBase's armory-built products and instant
 * purchase rewards.
 */
using UnityEngine;

public class StoreManagerIOS : StoreManagerBase
{
    public StoreManagerIOS()
        : base()
    {
    }
}

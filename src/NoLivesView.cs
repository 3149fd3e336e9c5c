/*
 * Finds the no-lives panel's timer label, the purchase price and currency labels, and the crystal
 * sprite under a parent transform, and holds them in public fields.
 */
using UnityEngine;

public class NoLivesView
{
    public Transform m_parent;
    public UILabel m_clock;
    public UILabel m_price;
    public UILabel m_currency;
    public UISprite m_crystal;

    /// <summary>
    /// Each child is searched for by exact name under the given parent, and the needed component is
    /// read from it.
    /// </summary>
    public NoLivesView(Transform parent)
    {
        m_parent = parent;
        m_clock = m_parent.FindChild("NoLivesTimer", true).GetComponent<UILabel>();
        m_price = m_parent.FindChild("PurchaseLivesPrice", true).GetComponent<UILabel>();
        m_currency = m_parent.FindChild("PurchaseLivesCurrency", true).GetComponent<UILabel>();
        m_crystal = m_parent.FindChild("PurchaseLivesCrystalSprite", true).GetComponent<UISprite>();
    }
}

using UnityEngine;
/// <summary>
/// Attach this script to category gameObject and set it up in inspector as needed
/// </summary>
public class ShopCategoryExtension : MonoBehaviour
{
    /// <summary>
    /// Category this tab stands for; treasures (the gold packs) unless set in the inspector.
    /// </summary>
    public ShopPopup.EShopCategory shopCategory = ShopPopup.EShopCategory.SHOP_TREASURES;

}

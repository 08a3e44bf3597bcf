/*
 * Asset holding the price table that shop items look up by category and subcategory.
 */
using UnityEngine;

public class PriceList : ScriptableObject
{
    #region Structs
    [System.Serializable]
    public struct PriceData
    {
        public Category Category;
        public string SubCategory;
        public int Price;
    }
    #endregion

    #region Inspector Values
    [SerializeField]
    private PriceData[] m_priceData;
    #endregion

    #region Public methods
    public int GetPrice(ObjectInfo info)
    {
        // Entries are matched against the subcategory after Utils.UpperCaseFirst, so stored
        // subcategories must be written in that form.
        string subCategory = Utils.UpperCaseFirst(info.SubCategory);

        // The first entry that matches wins when there are duplicates.
        foreach (PriceData priceData in m_priceData)
        {
            if (priceData.Category == info.Category && priceData.SubCategory == subCategory)
                return priceData.Price;
        }

        Debug.Log("Could not find a price for the item: " + subCategory);
        // Returns −1 when no entry matches.
        return -1;
    }
    #endregion
}

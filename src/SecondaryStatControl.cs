/*
 * Shows one statistic as two text labels, a category name and a value, which SetSecondaryStat sets
 * together.
 */
using UnityEngine;

public class SecondaryStatControl : BaseControlContainer 
{

    #region variables
    public GameObject StatCategoryText;
    public GameObject StatValueText;

    #endregion

    #region interface
    public void SetSecondaryStat( string categoryName, string value)
    {
        StatCategoryText.GetComponent<TextFieldExtension>().SetTextOnLabel(categoryName, false);
        StatValueText.GetComponent<TextFieldExtension>().SetTextOnLabel(value, false);
    }
    #endregion
}

/*
 * Toggles a hint option's price display: OpenHint hides the price text and coin image, CloseHint
 * shows them again, and MoneyText reads or writes the Text on moneyText.
 */
using UnityEngine;
using UnityEngine.UI;

public class HintOptionButton : MonoBehaviour
{
    public GameObject moneyText;
    public GameObject coinImage;

    public string MoneyText
    {
        get { return moneyText.GetComponent<Text>().text; }
        set { moneyText.GetComponent<Text>().text = value; }
    }

    public void OpenHint()
    {
        moneyText.SetActive(false);
        coinImage.SetActive(false);
    }

    public void CloseHint()
    {
        moneyText.SetActive(true);
        coinImage.SetActive(true);
    }
}

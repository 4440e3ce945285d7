/*
 * One coin pack entry in the shop: Initilize stores its id and price, writes the amount and price
 * labels, and makes the commit button report the id to onCommit.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PurchaseItem : MonoBehaviour
{
    public int OffSellPrice;
    public string precent;

    public string ItemId { get; private set; }
    public int Price { get; private set; }
    [SerializeField]
    private Button commit;
    [SerializeField]
    private Text amountText;
    [SerializeField]
    private Text costText;

    /// <summary>
    /// World position of the price label, which PurchaseManager uses to place a discount badge over
    /// it.
    /// </summary>
    public Vector3 Position
    {
        get
        {
            return costText.transform.position;
        }
    }

    public void Initilize(string itemId, string amount, int cost, UnityAction<string> onCommit)
    {
        ItemId = itemId;
        amountText.text = amount;
        Price = cost;
        amountText.transform.GetChild(0).GetComponent<Text>().text = Fa.faConvert("سکه");
        // The format places the converted currency label before the number, so a cost of 5000
        // shows as the label, a space, then 5000.
        costText.text = string.Format("{1} {0}", cost , Fa.faConvert("تومان"));

        commit.onClick.AddListener(() =>
        {
            onCommit(ItemId);
        });
    }

}

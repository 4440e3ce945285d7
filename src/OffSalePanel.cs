/*
 * Drives one discount badge: write-only properties set its percent text, price text, world
 * position and visibility. Initilize must run before Position is set, because it caches the
 * transform that Position writes to.
 */
using UnityEngine;
using UnityEngine.UI;
public class OffSalePanel : MonoBehaviour
{
    [SerializeField]
    private Text precentText;
    [SerializeField]
    private Text priceText;

    public bool Activation
    {
        set
        {
            gameObject.SetActive(value);
        }
    }
    public string SetPrecentText
    {
        set
        {
            precentText.text = value;
        }
    }
    public string SetPriceText
    {
        set
        {
            priceText.text = value;
        }
    }
    private Transform transformRef;
    public Vector3 Position
    {
        set
        {
            transformRef.position = value;
        }
    }
    public void Initilize()
    {
        transformRef = transform;
        Activation = false;
    }
}

/*
 * Holds the header's coin and star labels and two buttons that both call OnBuyCoinClick.
 * BoldCoinRecived pulses the coin label's scale once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class HeaderManager : MonoBehaviour
{
    public Text coinText;
    public Text starText;

    public Button addCoin;
    public Button purchaseAssistor;

    public void Initilize()
    {
        addCoin.onClick.AddListener(OnBuyCoinClick);
        purchaseAssistor.onClick.AddListener(OnBuyCoinClick);
    }

    public string SetCoinText
    {
        set
        {
            coinText.text = value;
        }
    }

    public string SetStarText
    {
        set
        {
            starText.text = value;
        }
    }

    /// <summary>
    /// The Pressed trigger fires on addCoin's animator only when ShowPurchaseMenu returns true,
    /// even if purchaseAssistor was the button clicked.
    /// </summary>
    public void OnBuyCoinClick()
    {
        if (GameManager.Ins.ShowPurchaseMenu())
            addCoin.animator.SetTrigger("Pressed");
    }

    public void BoldCoinRecived()
    {
        StartCoroutine(CoinTextAnimation(coinText.transform, 3));
    }

    /// <summary>
    /// time advances by deltaTime*speed until it reaches 2. PingPong(time, 1) rises from 0 to 1 and
    /// falls back, so the label grows to double size and returns. With speed 3 this takes about
    /// 0.67 s, and the scale is then snapped to one.
    /// </summary>
    IEnumerator CoinTextAnimation(Transform textTransform,float speed)
    {
        float time = 0;
        while(time<2)
        {
            yield return null;
            time += Time.deltaTime * speed;
            float scale = Mathf.PingPong(time, 1);
            textTransform.localScale = new Vector3(1 + scale, 1 + scale, 1);
        }
        textTransform.localScale = Vector3.one;
    }

}

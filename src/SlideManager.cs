using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Shows the three tutorials through the slide menu: the first as pages with next and back, the
/// second one way, the third as a single slide. onDone runs when the player finishes one, before
/// the slide menu hides.
/// </summary>
public class SlideManager : MonoBehaviour
{
    [SerializeField]
    private SlideMenu slideMenu;
    [SerializeField]
    private Sprite[] firstToturial;
    [SerializeField]
    private Sprite[] secondToturial;
    [SerializeField]
    private Sprite thirdToturial;

    /// <summary>
    /// True while a tutorial is showing.
    /// </summary>
    public bool Activation
    {
        get
        {
            return slideMenu.Activation;
        }
    }

    public void Initialize()
    {
        slideMenu.Activation = false;
    }

    public void ShowToturial1(UnityAction onDone)
    {
        slideMenu.SetMultiSlider(firstToturial, onDone);
    }

    public void ShowToturial2(UnityAction onDone)
    {
        slideMenu.SetOnWaySlider(secondToturial, onDone);
    }

    public void ShowToturial3(UnityAction onDone)
    {
        slideMenu.SetSingleSlider(thirdToturial, onDone);
    }
}

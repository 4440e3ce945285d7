/*
 * Wraps one dropdown entry: a button, a label and a rotating state image. The GridLayoutGroup on
 * the same object has its bottom padding animated by DropControl to expand the entry. Initilize
 * caches that grid and must run before Activation, GetGrid or ResetData is used.
 */
using UnityEngine;
using UnityEngine.UI;

public class DropButton : MonoBehaviour
{
    [SerializeField]
    private Button button;
    [SerializeField]
    private Text context;
    [SerializeField]
    private Transform stateImage;

    private GridLayoutGroup grid;

    public string SetText
    {
        set
        {
            context.text = value;
        }
    }

    /// <summary>
    /// The grid sits on this entry's own object, so this shows or hides the whole entry.
    /// </summary>
    public bool Activation
    {
        get
        {
            return grid.gameObject.activeSelf;
        }
        set
        {
            grid.gameObject.SetActive(value);
        }
    }

    public Button GetButton
    {
        get
        {
            return button;
        }
    }

    public Transform GetImageTransform
    {
        get
        {
            return stateImage;
        }
    }

    public GridLayoutGroup GetGrid
    {
        get
        {
            return grid;
        }
    }

    public void Initilize()
    {
        grid = GetComponent<GridLayoutGroup>();
    }

    /// <summary>
    /// Returns the entry to its collapsed look, with no rotation and zero padding, and sets
    /// visibility from state.
    /// </summary>
    public void ResetData(string newText,bool state)
    {
        stateImage.rotation = Quaternion.identity;
        grid.padding = new RectOffset();
        SetText = newText;
        Activation = state;
    }


}

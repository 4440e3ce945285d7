using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The user name field of the account panel.
/// </summary>
public class InputPersionField : MonoBehaviour
{
    [SerializeField]
    private InputField input;

    /// <summary>
    /// onEndEdit receives the typed name each time editing ends.
    /// </summary>
    public void Initilize(UnityAction<string> onEndEdit)
    {
        input.onEndEdit.AddListener(onEndEdit);
    }

    public void Reset()
    {
        input.text = string.Empty;
    }
}

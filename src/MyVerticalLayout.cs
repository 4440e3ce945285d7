using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lives on the scroll content of the news board and stacks the filled news panels from the top.
/// </summary>
public class MyVerticalLayout : MonoBehaviour
{
    [SerializeField]
    private ScrollRect scroll;
    [SerializeField]
    private float spacing;

    /// <summary>
    /// Places the first count panels one under another, spacing apart, and makes the content as
    /// tall as the stack. Panels are expected to be anchored to the top of the content.
    /// </summary>
    public void StartSortGroup(NewPanel[] panels, int count)
    {
        float top = 0;
        for (int i = 0; i < count; i++)
        {
            float height = panels[i].GetHeight;
            // The anchored position is the pivot's, so it is moved down by the part of the panel
            // above its pivot.
            float pivotOffset = height * (1 - panels[i].NewRectTransform.pivot.y);
            panels[i].Position = new Vector2(panels[i].Position.x, -(top + pivotOffset));
            top += height;
            if (i < count - 1)
            {
                top += spacing;
            }
        }

        RectTransform content = GetComponent<RectTransform>();
        content.sizeDelta = new Vector2(content.sizeDelta.x, top);
    }

    public void ResetScrollVertical()
    {
        scroll.verticalNormalizedPosition = 1;
    }
}

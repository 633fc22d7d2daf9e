/*
 * Rescales the child uniformly to 0.66 times the parent rect's height, recomputed only on frames
 * where the parent's width or height has changed.
 */
using UnityEngine;

public class CardSizer : MonoBehaviour
{
    public RectTransform parent;
    public Transform child;

    private float lastHeight;
    private float lastWidth;
    private void Update()
    {
        if(lastHeight != parent.rect.height || lastWidth != parent.rect.width)
        {
            lastHeight = parent.rect.height;
            lastWidth = parent.rect.width;

            child.localScale = new Vector2(1, 1) * lastHeight * 0.66f;
        }
    }
}

/*
 * Scrolls a vertical ScrollRect so a given child of its content is in view. SnapTo refreshes the
 * canvas layout, then centres the child in the viewport as far as the content allows; content that
 * already fits in the viewport is left at the top.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Galnefen
{
    public class ScrollToSelected : MonoBehaviour
    {
        public ScrollRect scrollRect;

        /// <summary>
        /// target must be a direct child of scrollRect.content, in a top-anchored vertical list.
        /// </summary>
        public void SnapTo(RectTransform target)
        {
            // Freshly spawned children have no layout position until the canvases update.
            Canvas.ForceUpdateCanvases();

            float viewportHeight = scrollRect.viewport.rect.height;
            float scrollRange = scrollRect.content.rect.height - viewportHeight;

            if (scrollRange <= 0f)
            {
                scrollRect.verticalNormalizedPosition = 1f;
                return;
            }

            // anchoredPosition.y runs negative downward from the content's top. Scrolling by
            // offset puts the target there at the viewport's centre; 1 is the top, 0 the bottom.
            float offset = -target.anchoredPosition.y - viewportHeight * 0.5f;
            scrollRect.verticalNormalizedPosition = Mathf.Clamp01(1f - offset / scrollRange);
        }
    }
}

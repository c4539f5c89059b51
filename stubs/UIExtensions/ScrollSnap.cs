// Stand-in for Unity UI Extensions' ScrollSnap (UnityEngine.UI.Extensions.ScrollSnap): pages are the children of
// the content of the ScrollRect beside it, laid out horizontally; the current page is the one nearest to the
// scroll position, and changing page scrolls there at once.
namespace UnityEngine.UI.Extensions
{
    [RequireComponent(typeof(ScrollRect))]
    public class ScrollSnap : MonoBehaviour
    {
        private int m_Page;

        private ScrollRect Scroll
        {
            get { return GetComponent<ScrollRect>(); }
        }

        private int PageCount
        {
            get
            {
                var scroll = Scroll;
                return scroll != null && scroll.content != null ? scroll.content.childCount : 0;
            }
        }

        public int CurrentPage()
        {
            var scroll = Scroll;
            int pages = PageCount;
            if (pages > 1)
                m_Page = Mathf.Clamp(Mathf.RoundToInt(scroll.horizontalNormalizedPosition * (pages - 1)), 0, pages - 1);
            return m_Page;
        }

        public void ChangePage(int page)
        {
            int pages = PageCount;
            m_Page = pages > 0 ? Mathf.Clamp(page, 0, pages - 1) : page;
            ResetPage();
        }

        // puts the scroll exactly on the current page
        public void ResetPage()
        {
            int pages = PageCount;
            if (pages > 1)
                Scroll.horizontalNormalizedPosition = (float)m_Page / (pages - 1);
        }
    }
}

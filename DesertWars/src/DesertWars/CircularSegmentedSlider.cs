/*
 * Builds a ring of segment images inside a container and lights some of them according to a
 * progress value. CreateSlider first destroys every child of the container. It then clones the
 * template image once per segment, rotating each clone one step further around the ring, and greys
 * them all. Finally it whites the first segments, up to the rounded-up share of the progress
 * value. The template is shown while it is cloned, so the clones start active, and it is hidden
 * again afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DesertWars
{
    public class CircularSegmentedSlider : MonoBehaviour
    {
        [SerializeField]
        private Image _segmentImage;
        [SerializeField]
        private int _totalSegments;
        [SerializeField]
        private Transform _segmentsContainer;

        private Image[] _segments;

        public void CreateSlider(float progress)
        {
            for (int i = _segmentsContainer.childCount - 1; i >= 0; --i)
            {
                if (_segmentsContainer.GetChild(i) != null)
                {
                    // DestroyImmediate removes the old segments at once rather than at the end of
                    // the frame, so they are gone before the new clones are added to the same
                    // container.
                    DestroyImmediate(_segmentsContainer.GetChild(i).gameObject);
                }
            }
            _segments = new Image[_totalSegments];
            // Integer division: 12 segments give 30-degree steps, while 7 give 51 and leave 3
            // degrees of the ring uncovered. A count of zero throws here.
            int degreesByPart = 360 / _totalSegments;

            int degree = 0;
            // Example with 12 segments: progress 0.5 gives 180 / 30 = 6 lit segments. Because of
            // the ceiling, any progress above zero lights at least one segment. Values above 1 are
            // capped by the loop bound below.
            int litSegments = Mathf.CeilToInt((360 * progress)/degreesByPart);
            _segmentImage.gameObject.SetActive(true);
            for (int i = 0; i < _segments.Length; i++)
            {
                _segments[i] = Instantiate(_segmentImage, _segmentsContainer, false);
                _segments[i].name = "segment " + i;
                // A pivot of x = -0.5 puts the rotation centre half a width beyond the image's
                // left edge, so every rotated clone swings around the same point.
                _segments[i].rectTransform.pivot = new Vector2(-0.5f, 0.5f);
                _segments[i].rectTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, degree));
                _segments[i].color = Color.gray;
                degree += degreesByPart;
            }

            for(int i = 0; i < _segments.Length&& i < litSegments; i++)
            {
                _segments[i].color = Color.white;
            }
            _segmentImage.gameObject.SetActive(false);
        }
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws a trail of small bubbles between consecutive selected bubbles.
/// </summary>
public class BubbleDrawController : MonoBehaviour
{
    public GameObject BubblePrefab;
    public float CountBubblesPerOnePath = 10f;

    List<GameObject> _selectedBubles = new List<GameObject>();
    List<BubbleDrawModel> _bubblePath = new List<BubbleDrawModel>();

    public static BubbleDrawController I { get; set; }

    void Awake()
    {
        I = this;
    }

    /// <summary>
    /// Appending draws a segment from the previous bubble; the first bubble has none to draw.
    /// </summary>
    public void AddBubble(GameObject bubble)
    {
        _bubblePath.Add(new BubbleDrawModel(bubble));

        if (_bubblePath.Count > 1)
            DrawBubbles();
    }

    /// <summary>
    /// Draws from the previous entry to the last one.
    /// </summary>
    void DrawBubbles()
    {
        var currentBubbleInt = _bubblePath.Count - 1;
        var prevBubbleInt = _bubblePath.Count - 2;

        var currentBubble = _bubblePath[currentBubbleInt].Bubble;
        var prevBubble = _bubblePath[prevBubbleInt].Bubble;

        //detect coordinates
        var firstPos = DetectCenterCoordinate(currentBubble);
        var secondPos = DetectCenterCoordinate(prevBubble);

        var model = _bubblePath[_bubblePath.Count - 1];

        // With 10 per path, t runs 0, 0.1 … 0.9, so the trail starts at the previous bubble and
        // stops short of the current one.
        var part = 1 / CountBubblesPerOnePath;
        var t = 0f;

        for(int i = 0; i < CountBubblesPerOnePath; i++)
        {
            var newPosition = Vector3.Lerp(secondPos, firstPos, t);

            var bubble = Instantiate(BubblePrefab, Vector2.zero, Quaternion.identity, gameObject.transform);
            bubble.transform.position = newPosition;
            t = t + part;

            model.BubblesPath.Add(bubble);
        }
    } 


    /// <summary>
    /// With a single entry only its trail is cleared and the entry stays; an empty path is left as
    /// it is; otherwise the last entry is cleared and removed.
    /// </summary>
    public void DeleteLastPathEffect()
    {
        if(_bubblePath.Count < 2)
        {
            if (_bubblePath.Count == 1)
                _bubblePath[0].ClearPathBubble();
            return;
        }

        int lastBubbleModel = _bubblePath.Count - 1;
        _bubblePath[lastBubbleModel].ClearBubble();
        _bubblePath.RemoveAt(lastBubbleModel);
    }

    public void DestroyBubles()
    {
        foreach(var model in _bubblePath)
        {
            model.ClearBubble();
        }

        _bubblePath.Clear();
    }

    private void DestroyBubblesObjects()
    {
    }

    /// <summary>
    /// One selected bubble plus the trail objects leading to it.
    /// </summary>
    public class BubbleDrawModel
    {
        public GameObject Bubble;
        public List<GameObject> BubblesPath = new List<GameObject>();
        public BubbleDrawModel(GameObject Bubble)
        {
            this.Bubble = Bubble;
        }

        public void ClearBubble()
        {
            ClearPathBubble();
            Bubble = null;
        }

        /// <summary>
        /// Destroys the trail objects and empties the list, so the model can be cleared again.
        /// </summary>
        public void ClearPathBubble()
        {
            foreach(var effect in BubblesPath)
            {
                Destroy(effect);
            }
            BubblesPath.Clear();
        }
    }

    /// <summary>
    /// Returns the rect centre in world space, matching transform.position used for the trail.
    /// </summary>
    private Vector3 DetectCenterCoordinate(GameObject target)
    {
        var targetRectTransform = target.GetComponent<RectTransform>();

        Vector3 centerCoord = targetRectTransform.rect.center;
        return targetRectTransform.TransformPoint(centerCoord);
    }
}

/*
 * Spawns a particle effect where a single tracked finger touches inside this object's rectangle.
 * Update follows one finger id through its touch phases and ignores others. DrawEffect throttles
 * spawning to every fifth call and places each effect in the parent's local space. The tracked id
 * is static, so every instance shares it.
 */
using UnityEngine;
using UnityEngine.UI;

public class TouchListener : MonoBehaviour
{

    public GameObject EffectGO;
    [HideInInspector]
    public static int _curFingerId;
    private int _count;
    private int LimitToBuildParticle = 5;
    // Use this for initialization
    void Start()
    {
        _curFingerId = -1;
    }

    // Update is called once per frame
    private void Update()
    {
        
        if (Input.touchCount > 0)
        {
            foreach (var t in Input.touches)
            {
                switch (t.phase)
                {
                    case TouchPhase.Began:
                        // Only the first finger to touch is claimed; later fingers are ignored
                        // until it lifts.
                        if (_curFingerId == -1)
                        {
                            _curFingerId = t.fingerId;
                            DrawEffect(t);
                        }
                        break;
                    case TouchPhase.Moved:
                        if (_curFingerId == t.fingerId)
                            DrawEffect(t);
                        else if (_curFingerId == -1)
                        {
                            _curFingerId = t.fingerId;
                            DrawEffect(t);
                        }
                        break;
                    case TouchPhase.Canceled:
                    case TouchPhase.Ended:
                        // Only the tracked finger releases the claim.
                        if (_curFingerId == t.fingerId)
                            _curFingerId = -1;
                        break;
                }
            }
        }
    }

    private void DrawEffect(Touch touch)
    {
        // During a tutorial the counter does not advance either.
        if (TutorialManager.I.IsTutorialActive)
            return;
        _count++;
        // Calls 1 to 4 return early. The fifth call passes and resets the counter, so an effect
        // appears once per five calls.
        if(_count != LimitToBuildParticle)
            return;
        _count = 0;

        Vector2 localPos;

        var x = touch.position.x;
        var y = touch.position.y;
        // Effects appear only for points inside this object's rectangle as seen by the main
        // camera.
        if (RectTransformUtility.RectangleContainsScreenPoint(gameObject.GetComponent<RectTransform>(), new Vector2(x, y), Camera.main))
        {
            // The point is converted into the parent's space because the effect is parented there.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(gameObject.transform.parent.GetComponent<RectTransform>(), new Vector2(x, y), Camera.main, out localPos);
            var e = Instantiate(EffectGO, Vector2.zero, Quaternion.identity, gameObject.transform.parent.transform);
            // The effect is destroyed two seconds after its particle duration, so that it can fade
            // out.
            Destroy(e, e.GetComponent<ParticleSystem>().main.duration + 2f);
            e.transform.localPosition = localPos;
        }
    }
}

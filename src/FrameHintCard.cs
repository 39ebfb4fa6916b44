using UnityEngine;
using System.Collections.Generic;
using My2DTools;

/// <summary>
/// The frame that marks the cards of a hint (or the empty stock base when the hint is to
/// recycle). It is laid over the middle of the marked objects, just in front of the nearest one.
/// </summary>
public class FrameHintCard : MonoBehaviour
{
    private const string FRAME_SPRITE_PATH = "Sprites/frame_hint_card";

    /// <summary>
    /// How far in front of the nearest marked object the frame sits.
    /// </summary>
    private const float kFrameDepth = 0.01f;

    private SpriteRenderer mSpriteRenderer;

    /// <summary>
    /// Creates the frame over the given objects: x and y halfway between the first and the last
    /// one, z in front of all of them. The returned object carries this component.
    /// </summary>
    public static GameObject CreateGameObject(List<GameObject> objects)
    {
        Vector3 first = objects[0].transform.position;
        Vector3 last = objects[objects.Count - 1].transform.position;
        float nearestZ = first.z;
        for (int i = 1; i < objects.Count; i++)
        {
            nearestZ = Mathf.Min(nearestZ, objects[i].transform.position.z);
        }

        GameObject frameObj = new GameObject("FrameHintCard");
        frameObj.transform.position = new Vector3((first.x + last.x) * 0.5f, (first.y + last.y) * 0.5f, nearestZ - kFrameDepth);
        SpriteRenderer spriteRenderer = frameObj.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = Resources.Load<Sprite>(FRAME_SPRITE_PATH);
        spriteRenderer.sortingLayerName = "PokerCards";

        FrameHintCard frame = frameObj.AddComponent<FrameHintCard>();
        frame.mSpriteRenderer = spriteRenderer;
        return frameObj;
    }

    /// <summary>
    /// Hides the frame, then fades it in and out again the given number of times, each in-and-out
    /// taking duration seconds; the frame ends hidden.
    /// </summary>
    public ActionRun CreateFadeInOutAction(int times, float duration)
    {
        SpriteRendererAlphaAccessor accessor = new SpriteRendererAlphaAccessor(mSpriteRenderer);
        ActionRunCallFunc hide = new ActionRunCallFunc(this, delegate
        {
            accessor.alpha = 0;
        });
        ActionRunSequence fadeInOut = new ActionRunSequence(this,
                                                            new ActionRunAlphaChangeTo(this, accessor, 1, duration * 0.5f),
                                                            new ActionRunAlphaChangeTo(this, accessor, 0, duration * 0.5f));
        return new ActionRunSequence(this, hide, new ActionRunRepeat(this, fadeInOut, times));
    }
}

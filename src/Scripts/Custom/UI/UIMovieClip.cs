/*
 * Animates an NGUI sprite by tweening between keyframes kept in parallel lists indexed by frame
 * number. keyframes marks which frames are keys, and the other lists hold each frame's sprite
 * name, position, rotation, size, colour and curve type, padded together to one length. Update
 * steps one frame per 1/fps seconds. At each key, Play starts tweens toward the next key's values,
 * so frames between keys let those tweens keep running. At the end the clip restarts from frame 0
 * if repeat is set; otherwise it stops starting tweens.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UISprite))]
public class UIMovieClip : MonoBehaviour
{

    public float fps = 1f;
    public bool repeat = false;
    public int currentFrame = 0;
    /// <summary>
    /// Fraction of a frame accumulated since the last frame step.
    /// </summary>
    public float updateTime = 0;
    public int playCount = 0;
    public List<bool> keyframes = new List<bool>();
    public List<string> sprites = new List<string>();
    public List<Vector3> positions = new List<Vector3>();
    public List<Vector3> rotations = new List<Vector3>();
    /// <summary>
    /// Width and height of the sprite in x and y.
    /// </summary>
    public List<Vector3> scales = new List<Vector3>();
    public List<Color> colors = new List<Color>();
    public List<AnimationCurveType> curves = new List<AnimationCurveType>();


    [ContextMenu("Reset KeyFrames")]
    public void Reset()
    {
        keyframes.Clear();
        sprites.Clear();
        positions.Clear();
        rotations.Clear();
        scales.Clear();
        colors.Clear();
        curves.Clear();
    }

    private TweenPosition tPosition;
    private TweenRotation tRotation;
    private TweenWidth tWidth;
    private TweenHeight tHeight;
    private TweenColor tColor;
    // this is the animation curve we use to simulate linear motion between two tweens
    public static AnimationCurve LinearCurve = new AnimationCurve(new Keyframe(0.0f, 0.0f, 0.0f, 1.0f), new Keyframe(1.0f, 1.0f, 1.0f, 0.0f));
    /// <summary>
    /// Flat start and slope 1.5 at the end, so motion starts slowly; EaseOutCurve mirrors it, and
    /// curves picks one per frame.
    /// </summary>
    public static AnimationCurve EaseInCurve = new AnimationCurve(new Keyframe(0.0f, 0.0f, 0.0f, 0.0f), new Keyframe(1.0f, 1.0f, 1.5f, 1.5f));
    public static AnimationCurve EaseOutCurve = new AnimationCurve(new Keyframe(0.0f, 0.0f, 1.5f, 1.5f), new Keyframe(1.0f, 1.0f, 0.0f, 0.0f));

    public bool HasKeyFrame(int frame)
    {
        if (keyframes.Count <= frame)
            return false;
        return keyframes[frame];
    }

    public void AddKeyFrame(int frame)
    {
        if (HasKeyFrame(frame))
            return;

        UISprite sprite = GetComponent<UISprite>();

        // Pads every list up to frame with the sprite's current state, leaving existing entries
        // alone; with four entries, adding frame 6 appends copies at 4, 5 and 6 and marks only 6
        // as a key.
        while (keyframes.Count < frame + 1)
            keyframes.Add(false);

        while (sprites.Count < frame + 1)
            sprites.Add(sprite.spriteName);

        while (positions.Count < frame + 1)
            positions.Add(this.transform.localPosition);

        while (rotations.Count < frame + 1)
            rotations.Add(this.transform.eulerAngles);

        while (scales.Count < frame + 1)
            scales.Add(new Vector3(sprite.width, sprite.height));

        while (colors.Count < frame + 1)
            colors.Add(sprite.color);

        while (curves.Count < frame + 1)
            curves.Add(AnimationCurveType.Linear);

        keyframes[frame] = true;
    }

    public void RemoveKeyFrame(int frame)
    {
        if (!HasKeyFrame(frame))
            return;

        if ((keyframes.Count == frame - 1) && (frame > 0))
            keyframes.RemoveAt(frame - 1);        // delete previous dummy if any - we're rearranging frames anyway.

        keyframes[frame] = false;

        // Removing the last key trims trailing non-key entries from every list: [T, F, T] minus
        // frame 2 gives lastTrue 1 and length 2, leaving one entry; with no keys left, lastTrue is
        // 0 and all are cleared.
        if (frame + 1 == keyframes.Count)
        {
            int lastTrue = keyframes.LastIndexOf(true) + 1;
            int length = keyframes.Count - keyframes.LastIndexOf(true) - 1;
            keyframes.RemoveRange(lastTrue, length);
            sprites.RemoveRange(lastTrue, length);
            positions.RemoveRange(lastTrue, length);
            rotations.RemoveRange(lastTrue, length);
            scales.RemoveRange(lastTrue, length);
            colors.RemoveRange(lastTrue, length);
            curves.RemoveRange(lastTrue, length);
        }
    }

    public void LoadValues(int frame)
    {
        // Non-key frames hold only filler values, so nothing is applied.
        if (!HasKeyFrame(frame))
            return;

        UISprite sprite = GetComponent<UISprite>();
        sprite.spriteName = sprites[frame];
        this.transform.localPosition = positions[frame];
        this.transform.eulerAngles = rotations[frame];
        sprite.width = (int)scales[frame].x;
        sprite.height = (int)scales[frame].y;
        sprite.color = colors[frame];
    }

    public void SaveValues(int frame)
    {
        // Captures the sprite's current state into an existing key; it never creates one.
        if (!HasKeyFrame(frame))
            return;

        UISprite sprite = GetComponent<UISprite>();
        sprites[frame] = sprite.spriteName;
        positions[frame] = this.transform.localPosition;
        rotations[frame] = this.transform.eulerAngles;
        scales[frame] = new Vector3(sprite.width, sprite.height, 1);
        colors[frame] = GetComponent<UISprite>().color;
    }

    void Awake()
    {
        // Ensures one of each tween on the object; Play reconfigures them for every key.
        tPosition = NGUITools.AddMissingComponent<TweenPosition>(this.gameObject);
        tRotation = NGUITools.AddMissingComponent<TweenRotation>(this.gameObject);
        tWidth = NGUITools.AddMissingComponent<TweenWidth>(this.gameObject);
        tHeight = NGUITools.AddMissingComponent<TweenHeight>(this.gameObject);
        tColor = NGUITools.AddMissingComponent<TweenColor>(this.gameObject);
        playCount = 0;
        currentFrame = 0;
        updateTime = 0f;
    }

    void Start()
    {
        Play(0);
    }

    void Update()
    {
        // Fewer than two frames leave nothing to step through.
        if (keyframes.Count <= 1)
            return;              // don't bother if we don't have enough settings

        updateTime += Time.deltaTime * this.fps;

        // Subtracting one keeps the remainder, but only one frame is advanced per Update.
        if (updateTime > 1f)
        {
            updateTime--;
            currentFrame++;

            if (currentFrame >= keyframes.Count)
            {
                if (repeat)
                {
                    currentFrame = 0;
                    playCount++;
                    // Applies frame 0's values directly before its tweens restart from them.
                    LoadValues(0);
                    Play(0);
                }
                else
                {
                    // Without repeat the clip no longer calls Play; currentFrame keeps counting
                    // past the end.
                    playCount = 1;
                }
            }
            else
            {
                // Non-key frames make Play return at once, so the tweens started at the previous
                // key keep running.
                Play(currentFrame);
            }

        }
    }

    private void Play(int frame)
    {
        if (!HasKeyFrame(frame))
            return;

        // Tweens last until the next key: keys at 0 and 3 with fps 2 give 1.5 seconds; with no
        // later key, next equals frame and the duration is 0.
        int next = keyframes.IndexOf(true, frame + 1);
        if (next < 0)
            next = frame;
        float duration = (next - frame) / this.fps;
        UISprite sprite = GetComponent<UISprite>();
        bool ignoreTimeScale = false;

        // Any curve type other than EaseIn or EaseOut plays linearly.
        AnimationCurve c = LinearCurve;
        if (curves[frame] == AnimationCurveType.EaseIn)
            c = EaseInCurve;
        else if (curves[frame] == AnimationCurveType.EaseOut)
            c = EaseOutCurve;

        sprite.spriteName = sprites[frame];

        tPosition.from = positions[frame];
        tPosition.to = positions[next];
        tPosition.duration = duration;
        tPosition.ignoreTimeScale = ignoreTimeScale;
        tPosition.animationCurve = c;
        // Each tween is rewound before playing forward, so it restarts even if the previous one is
        // still running.
        tPosition.ResetToBeginning();
        tPosition.PlayForward();

        tRotation.from = rotations[frame];
        tRotation.to = rotations[next];
        tRotation.duration = duration;
        tRotation.ignoreTimeScale = ignoreTimeScale;
        tRotation.animationCurve = c;
        tRotation.ResetToBeginning();
        tRotation.PlayForward();

        tWidth.from = (int)scales[frame].x;
        tWidth.to = (int)scales[next].x;
        tWidth.duration = duration;
        tWidth.ignoreTimeScale = ignoreTimeScale;
        tWidth.animationCurve = c;
        tWidth.ResetToBeginning();
        tWidth.PlayForward();

        tHeight.from = (int)scales[frame].y;
        tHeight.to = (int)scales[next].y;
        tHeight.duration = duration;
        tHeight.ignoreTimeScale = ignoreTimeScale;
        tHeight.animationCurve = c;
        tHeight.ResetToBeginning();
        tHeight.PlayForward();

        tColor.from = colors[frame];
        tColor.to = colors[next];
        tColor.duration = duration;
        tColor.ignoreTimeScale = ignoreTimeScale;
        tColor.animationCurve = c;
        tColor.ResetToBeginning();
        tColor.PlayForward();
    }
}

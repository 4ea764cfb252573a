using UnityEngine;

public class TouchGesture : MonoBehaviour
{
    const float swipe_min_distance = 100.0f; // screen pixels
    const float long_tap_s = 0.5f; // same as LPlayer's long spacebar press

    // last touch, in screen pixels
    public Vector2 start_position;
    public Vector2 end_position;
    public float end_time;
    float start_time;

    bool touching;
    bool ended; // the last touch is finished
    bool consumed; // its swipe was already reported to a consuming reader
    int tap_frame = -1;
    int read_frame = -1;

    void Update()
    {
        ReadTouches();
    }

    // reads the first touch once a frame, whoever asks first, so that every reader in a frame gets the same answer
    void ReadTouches()
    {
        if (read_frame == Time.frameCount)
            return;
        read_frame = Time.frameCount;

        if (Input.touchCount == 0)
            return;

        Touch touch = Input.GetTouch(0);
        if (touch.phase == TouchPhase.Began)
        {
            start_position = end_position = touch.position;
            start_time = Time.time;
            touching = true;
            ended = false;
            consumed = false;
        }
        else if (touching)
        {
            end_position = touch.position;
            if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
            {
                end_time = Time.time;
                touching = false;
                ended = true;
                if (!IsMoved() && end_time - start_time < long_tap_s)
                    tap_frame = Time.frameCount;
            }
        }
    }

    bool IsMoved()
    {
        return (end_position - start_position).magnitude >= swipe_min_distance;
    }

    // true when the last finished touch moved far enough, within 45 degrees of (dir_x, dir_y)
    bool Swipe(float dir_x, float dir_y, bool consume)
    {
        ReadTouches();

        Vector2 d = end_position - start_position;
        bool swiped = ended && !consumed && IsMoved() && d.x * dir_x + d.y * dir_y >= Mathf.Abs(d.x * dir_y - d.y * dir_x);
        if (swiped && consume)
            consumed = true;
        return swiped;
    }

    public bool SwipeLeft(bool consume = false)
    {
        return Swipe(-1, 0, consume);
    }

    public bool SwipeRight(bool consume = false)
    {
        return Swipe(1, 0, consume);
    }

    public bool SwipeUp(bool consume = false)
    {
        return Swipe(0, 1, consume);
    }

    public bool SwipeDown(bool consume = false)
    {
        return Swipe(0, -1, consume);
    }

    // a touch lifted within long_tap_s without moving far, true during the frame it is lifted
    public bool Tap()
    {
        ReadTouches();
        return tap_frame == Time.frameCount;
    }

    // a touch held still for long_tap_s or more, true while it is held
    public bool LongTap()
    {
        ReadTouches();
        return touching && !IsMoved() && Time.time - start_time >= long_tap_s;
    }
}

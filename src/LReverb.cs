using UnityEngine;

public class LReverb : MonoBehaviour
{
    public int update_id;
    public float level0; // level0, level1 refer to transition values -- not necessarily currently playing level
    public float level1;

    public void Initialize()
    {
        transform.position = new Vector3(); // set height of zone to 0 now, so that the audio zone is transparent when added to mixer
        var zone = GetComponent<AudioReverbZone>();
        zone.minDistance = 0;
        zone.maxDistance = 1;
        SetLevel(level0);
    }

    public void StartTransition(int latest_update_id)
    {
        level0 = GetLevel();
        if (latest_update_id > update_id)
        {
            level1 = 0;
        }
        UpdateTransition(0);
    }

    public void UpdateTransition(float t)
    {
        SetLevel(Mathf.Lerp(level0, level1, t));
    }

    public void EndTransition()
    {
        if (level1 <= 0)
        {
            Destroy(gameObject);
        }
        else
        {
            UpdateTransition(1);
        }
    }

    public void SetLevel(float level)
    {
        Vector3 pos = transform.position;
        pos.y = 1 - level; // lower # is higher intensity!
        transform.position = pos;
    }

    public float GetLevel()
    {
        return 1 - transform.position.y;
    }
}

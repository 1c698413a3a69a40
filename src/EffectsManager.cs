using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the visual effects. Each effect named in the level object data ("VFX": a list of
/// {"id": prefab name under the root, "amount": copies}) is made that many times at load and kept
/// hidden under this object; playing one shows its next copy. Effects started with PlayEffect last
/// until stopped; collect, tutorial and score effects hide themselves after ONE_SHOT_TIME.
/// </summary>
public class EffectsManager : MonoBehaviour
{
    private const float ONE_SHOT_TIME = 1.0f;

    private static EffectsManager _instance = null;
    private Dictionary<string, List<GameObject>> _effects = new Dictionary<string, List<GameObject>>();
    private Dictionary<string, int> _nextCopy = new Dictionary<string, int>();
    // Shown effects that hide at a set time
    private Dictionary<GameObject, float> _hideTimes = new Dictionary<GameObject, float>();

    public static EffectsManager Instance
    {
        get { return _instance; }
    }

    void Awake()
    {
        _instance = this;
    }

    void Update()
    {
        List<GameObject> expired = new List<GameObject>();
        foreach (KeyValuePair<GameObject, float> entry in _hideTimes)
        {
            if (Time.time >= entry.Value)
            {
                expired.Add(entry.Key);
            }
        }
        foreach (GameObject effect in expired)
        {
            Hide(effect);
        }
    }

    public void InitializeEffects(List<object> vfx, string root)
    {
        if (vfx == null)
        {
            Debug.LogError("Effect data at " + root + " not found!");
            return;
        }

        for (int i = 0; i < vfx.Count; i++)
        {
            Dictionary<string, object> data = vfx[i] as Dictionary<string, object>;
            string id = data["id"].ToString();
            int amount = (int)((long)data["amount"]);

            GameObject prefab = (GameObject)Resources.Load(root + id, typeof(GameObject));
            List<GameObject> copies = new List<GameObject>();
            for (int j = 0; j < amount; j++)
            {
                GameObject effect = (GameObject)GameObject.Instantiate(prefab, transform.position, Quaternion.identity);
                effect.name = id;
                effect.transform.parent = transform;
                effect.SetActive(false);
                copies.Add(effect);
            }
            _effects[id] = copies;
            _nextCopy[id] = 0;
        }
    }

    // Shows the effect attached to parent at a local offset, until it is stopped
    public void PlayEffect(string name, Transform parent, Vector3 offset)
    {
        GameObject effect = Show(name, parent, offset);
        if (effect != null)
        {
            _hideTimes.Remove(effect);
        }
    }

    // Stops every shown copy of the effect: at once, or after ONE_SHOT_TIME to let it fade
    public void StopEffect(string name, bool immediate)
    {
        if (!_effects.ContainsKey(name))
        {
            return;
        }
        foreach (GameObject effect in _effects[name])
        {
            if (effect.activeSelf)
            {
                if (immediate)
                {
                    Hide(effect);
                }
                else
                {
                    _hideTimes[effect] = Time.time + ONE_SHOT_TIME;
                }
            }
        }
    }

    public void PlayCollectEffect(Collectible.CollectibleType type, Vector3 pos)
    {
        string name;
        switch (type)
        {
            case Collectible.CollectibleType.SPARK_BRONZE:
                name = "VFX_CollectSparkBronze";
                break;
            case Collectible.CollectibleType.SPARK_SILVER:
                name = "VFX_CollectSparkSilver";
                break;
            case Collectible.CollectibleType.SPARK_GOLD:
                name = "VFX_CollectSparkGold";
                break;
            default:
                name = "VFX_CollectMaterial";
                break;
        }
        GameObject effect = PlayOneShot(name, transform, Vector3.zero);
        if (effect != null)
        {
            effect.transform.position = pos;
        }
    }

    // Swipe hints show in front of the camera
    public void PlayTutorialEffect(string name, Vector3 offset)
    {
        PlayOneShot(name, Camera.mainCamera.transform, offset);
    }

    // Shows the points won over parent, in the bonus style when bonus is set
    public void PlayScoreEffect(int points, Transform parent, Vector3 offset, bool bonus)
    {
        GameObject effect = PlayOneShot(bonus ? "VFX_ScoreBonus" : "VFX_Score", parent, offset);
        if (effect != null)
        {
            TextMesh text = effect.GetComponent<TextMesh>();
            if (text != null)
            {
                text.text = "+" + points;
            }
        }
    }

    private GameObject PlayOneShot(string name, Transform parent, Vector3 offset)
    {
        GameObject effect = Show(name, parent, offset);
        if (effect != null)
        {
            _hideTimes[effect] = Time.time + ONE_SHOT_TIME;
        }
        return effect;
    }

    // Shows the next copy of an effect (the oldest one when all are shown); none if it was not loaded
    private GameObject Show(string name, Transform parent, Vector3 offset)
    {
        if (!_effects.ContainsKey(name) || _effects[name].Count == 0)
        {
            return null;
        }

        List<GameObject> copies = _effects[name];
        GameObject effect = copies[_nextCopy[name]];
        _nextCopy[name] = (_nextCopy[name] + 1) % copies.Count;

        effect.transform.parent = parent;
        effect.transform.localPosition = offset;
        effect.transform.localRotation = Quaternion.identity;
        // Shown again from the start
        effect.SetActive(false);
        effect.SetActive(true);
        return effect;
    }

    private void Hide(GameObject effect)
    {
        _hideTimes.Remove(effect);
        effect.SetActive(false);
        effect.transform.parent = transform;
    }
}

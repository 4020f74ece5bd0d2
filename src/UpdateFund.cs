using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts the currency labels of a screen up or down to their new values. Each field has one
/// label; a new count on a field starts from what its label shows and replaces the running one.
/// Counting runs on real time, so it also runs while the game is paused.
/// </summary>
public class UpdateFund : MonoBehaviour
{
    public enum Field
    {
        Energy,
        Gem,
        Gold,
        Bonus,
    }

    class Label
    {
        public Func<string> get;
        public Action<string> set;
        public Coroutine counting;
    }

    Dictionary<Field, Label> labels = new Dictionary<Field, Label>();

    public void Init(Field field, Text text)
    {
        labels[field] = new Label { get = () => text.text, set = s => text.text = s };
    }

    public void Init(Field field, TMP_Text text)
    {
        labels[field] = new Label { get = () => text.text, set = s => text.text = s };
    }

    public void Init(Text gem, Text gold)
    {
        Init(Field.Gem, gem);
        Init(Field.Gold, gold);
    }

    /// <summary>
    /// Counts over the given seconds in about 30 steps a second. fractile shows thousands
    /// separators (1,234,567), as the labels are written elsewhere.
    /// </summary>
    public void CountToValue(Field field, long target, float seconds, bool fractile = true)
    {
        CountToValue(field, target, seconds, Mathf.Max(1f, seconds * 30f), fractile);
    }

    /// <summary>
    /// Counts in the given number of steps spread over the seconds; the last step shows target.
    /// </summary>
    public void CountToValue(Field field, long target, float seconds, float steps, bool fractile)
    {
        Label label;
        if (!labels.TryGetValue(field, out label))
        {
            Debug.LogWarning("UpdateFund: no label for " + field);
            return;
        }
        if (label.counting != null)
        {
            StopCoroutine(label.counting);
            label.counting = null;
        }
        long start;
        if (!long.TryParse(label.get().Replace(",", string.Empty), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out start))
        {
            start = target;
        }
        if (!gameObject.activeInHierarchy || seconds <= 0 || start == target)
        {
            label.set(Show(target, fractile));
            return;
        }
        label.counting = StartCoroutine(Count(label, start, target, seconds, Mathf.Max(1, (int)steps), fractile));
    }

    IEnumerator Count(Label label, long start, long target, float seconds, int steps, bool fractile)
    {
        float begin = Time.realtimeSinceStartup;
        int shown = 0;
        while (shown < steps)
        {
            yield return null;
            int step = Mathf.Min(steps, (int)((Time.realtimeSinceStartup - begin) / seconds * steps));
            if (step != shown)
            {
                shown = step;
                label.set(Show(shown == steps ? target : start + (long)((target - start) * ((double)shown / steps)), fractile));
            }
        }
        label.counting = null;
    }

    static string Show(long value, bool fractile)
    {
        return fractile ? Util.NumberFractile(value) : value.ToString(CultureInfo.InvariantCulture);
    }
}

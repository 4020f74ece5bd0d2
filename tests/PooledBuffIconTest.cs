/*
 * Builds the two named SpawnPools, an inactive icon prefab and a PopUpBuffUI by hand, then checks
 * the whole icon cycle. A buff is added and its icon is spawned under the widget with the given
 * sprite. After its one-second time, the icon is despawned back into the LocalBuffUI pool, and the
 * next AddBuff reuses that same transform.
 */
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PooledBuffIconTest
{
    [Fact]
    public void BuffIconSpawnedByTheWidgetGoesBackToItsPoolWhenItsTimeIsUp()
    {
        EngineLoop.Reset();
        new GameObject("LocalBuffUI", typeof(SpawnPool));
        new GameObject("TargetBuffUI", typeof(SpawnPool));
        var icon = new GameObject("img_Buff", typeof(Image), typeof(BuffUI));
        icon.GetComponent<BuffUI>().img_Buff = icon.GetComponent<Image>();
        icon.SetActive(false);
        var widget = new GameObject("PopUpBuff").AddComponent<PopUpBuffUI>();
        widget.img_BuffPrefab = icon;
        var sprite = new Sprite { name = "buff_icon_3" };

        widget.AddBuff(3, sprite, 1f, true);
        Transform shown = widget.transform.GetChild(0);
        Assert.True(shown.gameObject.activeInHierarchy);
        Assert.Same(sprite, shown.GetComponent<Image>().sprite);
        Assert.Equal(1, widget.CheckBuffs(true));
        Assert.Equal(0, widget.CheckBuffs(false));

        EngineLoop.Run(0.9f);
        Assert.Equal(1, widget.CheckBuffs(true));
        // The 0.9 and 0.2 second runs add up to 1.1 seconds, just past the 1-second duration, so
        // the icon is counted before the second run and is gone after it.
        EngineLoop.Run(0.2f);
        Assert.Equal(0, widget.CheckBuffs(true));
        Assert.False(shown.gameObject.activeSelf);
        Assert.Same(PoolManager.Pools["LocalBuffUI"].group, shown.parent);

        widget.AddBuff(4, sprite, 5f, true);
        Assert.Same(shown, widget.transform.GetChild(0));
        Assert.Empty(EngineLoop.Exceptions);
    }
}

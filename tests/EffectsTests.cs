/*
 * Tests what generating a node does to the game: items and their notifications, affection and
 * variable updates, CG unlocks, delayed custom functions, spawned objects, character slots, sprite
 * animation, backgrounds, video and audio. Each test starts a new game and uses Jump to generate
 * story nodes directly. It then lets time pass with Do("wait …") and reads the database, the core
 * object or the rendered screen. The waits are needed because much of this takes effect a frame
 * later or over time.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

// J5: what a node does when it is generated.
public class EffectsTests : Play
{
    public EffectsTests() { NewGame(); }

    /// <summary>
    /// The Image on the i-th character spawn point, where that character's sprite and size show.
    /// </summary>
    static Image Slot(int i) { return Core.char_spawn_points[i].GetComponent<Image>(); }

    [Fact]
    public void ItemsAreObtainedAndEachNotificationIsShownInTurn()
    {
        Jump(2);
        Assert.True(Db.items_list[0].obtained && Db.items_list[1].obtained);
        // The notifications queue up. The first shows after a frame, each OK brings up the next,
        // and after the last OK the notification object is hidden.
        Assert.Contains("You have received: <b>Map</b> !", Do("wait 0.1"));
        Assert.Contains("You have received: <b>Key</b> !", Do("press OK"));
        Do("press OK");
        Assert.False(Core.notification_Object.activeSelf);
    }

    [Fact]
    public void AffectionIncreaseClampsAtTheMaximumAndStatusesFollow()
    {
        // 95 plus node 4's raise would pass 100, so this checks the clamp, and the status follows
        // the clamped value.
        Db.characters[Story.Alice].current_affection = 95;
        Jump(4);
        Assert.Equal(100, Db.characters[Story.Alice].current_affection);
        Assert.Equal("Close friend", Db.characters[Story.Alice].status);
    }

    [Fact]
    public void AffectionDecreaseStopsAtZeroAndSetClampsToTheRange()
    {
        // 3 minus node 5's drop would go below zero, so it stops at 0. Node 6 then sets Bob to 50,
        // whatever the value was before.
        Db.characters[Story.Bob].current_affection = 3;
        Jump(5);
        Assert.Equal(0, Db.characters[Story.Bob].current_affection);
        Jump(6);
        Assert.Equal(50, Db.characters[Story.Bob].current_affection);
        Assert.Equal("Friend", Db.characters[Story.Bob].status);
        // Values set outside 0 to 100 are clamped too: 150 gives 100 and -4 gives 0.
        Dialogue(6).affectionsToUpdate[0].affection = 150;
        Jump(6);
        Assert.Equal(100, Db.characters[Story.Bob].current_affection);
        Dialogue(6).affectionsToUpdate[0].affection = -4;
        Jump(6);
        Assert.Equal(0, Db.characters[Story.Bob].current_affection);
    }

    [Fact]
    public void VariablesAreAddedSubtractedAndSet()
    {
        // From node 0, Courage goes to 3 at node 4, down by 1 to 2 at node 5, and to 5 at node 6,
        // which sets the value rather than adding to it.
        Jump(4);
        Assert.Equal(3, Db.custom_variables[Story.Courage].value);
        Jump(5);
        Assert.Equal(2, Db.custom_variables[Story.Courage].value);
        Jump(6);
        Assert.Equal(5, Db.custom_variables[Story.Courage].value);
    }

    [Fact]
    public void ACgIsUnlockedAndTheCustomFunctionRunsAfterItsDelay()
    {
        // The CG unlock is immediate, but the custom function fires between 0.4 and 0.6 seconds
        // after node 5 is generated.
        string early = Output(() => { Jump(5); Do("wait 0.4"); });
        Assert.True(Db.cg_list[0].unlocked);
        Assert.False(Db.cg_list[1].unlocked);
        Assert.DoesNotContain("I got invoked!", early);
        Assert.Contains("I got invoked!", Output(() => Do("wait 0.2")));
    }

    [Fact]
    public void ObjectsSpawnUnderTheObjectHolderUntilTheNextNode()
    {
        // The spawned prefab is parented to the object tagged ObjectHolder and takes the node's
        // position and scale.
        Jump(4);
        Transform holder = GameObject.FindWithTag("ObjectHolder").transform;
        Transform balloon = holder.GetChild(0);
        Assert.Equal("Balloon(Clone)", balloon.name);
        Assert.Equal(200, balloon.localPosition.x);
        Assert.Equal(2, balloon.localScale.x);
        // The screen shows the spawned object only after one frame.
        Assert.Contains("[balloon]", Do("wait 0.1"));
        // Moving on to node 7 clears the holder within a frame.
        Jump(7);
        Do("wait 0.1");
        Assert.Empty(holder);
    }

    [Fact]
    public void CharacterSlotsShowSpritesPrefabsScaledAndEmptySlots()
    {
        // At node 0, slot 0 shows Alice's sprite at width 450 and slot 1 is empty and hidden. Slot
        // 2 holds a Cat prefab, so its own image is disabled while the slot stays active.
        Assert.Equal("alice", Slot(0).sprite.name);
        Assert.Equal(450, ((RectTransform)Slot(0).transform).sizeDelta.x);
        Assert.False(Slot(1).gameObject.activeSelf);
        Assert.True(Slot(2).gameObject.activeSelf);
        Assert.False(Slot(2).enabled);
        Assert.Equal("Cat(Clone)", Slot(2).transform.GetChild(0).name);
        // Node 1 resizes Alice to width 300 and removes the prefab, which hides slot 2.
        Jump(1);
        Do("wait 0.1");
        Assert.Equal(300, ((RectTransform)Slot(0).transform).sizeDelta.x);
        Assert.Empty(Slot(2).transform);
        Assert.False(Slot(2).gameObject.activeSelf);
    }

    [Fact]
    public void AnimatedSpritesLoopOrPlayOnce()
    {
        // Node 4 loops Alice's wave frames every 0.5 s: frame 1, then 2, then back to 1.
        Jump(4);
        Assert.Equal("alice_wave_1", Slot(0).sprite.name);
        Do("wait 0.5");
        Assert.Equal("alice_wave_2", Slot(0).sprite.name);
        Do("wait 0.5");
        Assert.Equal("alice_wave_1", Slot(0).sprite.name);
        // Node 5's animation plays once: after 1.5 s it rests on its second frame instead of
        // wrapping around.
        Jump(5);
        Do("wait 1.5");
        Assert.Equal("alice_surprised_2", Slot(0).sprite.name);
    }

    [Fact]
    public void BackgroundsChangeHideAndPlayVideo()
    {
        // Node 4 swaps the background sprite and node 6 starts a looping video. Node 7 hides the
        // background, and node 8 shows it again and stops the video.
        Jump(4);
        Assert.Equal("bg_park", Core.background_object.GetComponent<Image>().sprite.name);
        Jump(6);
        VideoPlayer video = Core.videoPlayerObject.GetComponent<VideoPlayer>();
        Assert.True(video.isPlaying && video.isLooping);
        Assert.Contains("video: rain (loop)", Do("wait 0.1"));
        Jump(7);
        Assert.False(Core.background_object.activeSelf);
        Jump(8);
        Assert.True(Core.background_object.activeSelf);
        Assert.False(video.isPlaying || Core.videoPlayerObject.activeSelf);
    }

    [Fact]
    public void MusicChangesWithAFadeAndOneShotSoundsPlayAndStop()
    {
        // Source 0 carries the music and source 1 the one-shot sounds. The first wait lets the
        // starting fade-in finish.
        AudioSource[] sources = Core.GetComponents<AudioSource>();
        Do("wait 2");
        Jump(4);
        Assert.Equal("birds", sources[1].clip.name);
        Assert.True(sources[1].isPlaying);
        // One second into the change, the old theme is still playing at a lowered volume; four
        // seconds later the new one plays at full volume.
        Do("wait 1");
        Assert.Equal("theme", sources[0].clip.name);
        Assert.True(sources[0].volume < 1);
        Do("wait 4");
        Assert.Equal("park_theme", sources[0].clip.name);
        Assert.Equal(1f, sources[0].volume);
        // Node 5 stops the sound that node 4 started.
        Jump(5);
        Assert.False(sources[1].isPlaying);
        Jump(20);
        Assert.Equal("morning_theme", sources[0].clip.name);
        Assert.True(sources[0].isPlaying);
        // A music change requested in the middle of another fade still ends on the later track at
        // full volume.
        Jump(4);
        Do("wait 1");
        Jump(20);
        Do("wait 5");
        Assert.Equal("morning_theme", sources[0].clip.name);
        Assert.Equal(1f, sources[0].volume);
    }
}

/*
 * Steps the engine host at 0.05 s per frame to play the missing_asset sprite's animation once and
 * then looping. It also checks pausing, freeing and the fallback for an unknown name. The finally
 * block restores the default frame time and resets the host.
 */
using UnityEngine;
using Xunit;

// A sprite from a sheet of Resources (missing_asset: one frame shown 1/15 s), animated by its sprite manager.
public class SpriteTests
{
    [Fact]
    public void AnimationPlaysToItsEndThenLoopsCallingBackEachTime()
    {
        EngineHost.Reset();
        EngineHost.FrameTime = 0.05f;
        try
        {
            SpriteSet.ResetSpriteSet();
            Sprite sprite = SpriteSet.InstanciateAnimatedSprite("missing_asset");
            Assert.Equal(64f, sprite.width);
            int calls = 0;
            sprite.PlayAnim("_default", false);
            sprite.SetAnimCompleteDelegate(() => calls++);
            EngineHost.Step();
            Assert.True(sprite.IsAnimPlaying("_default"));
            // A frame lasts 1/15 s, about 0.067 s. The first step (0.05 s) stays inside it and the
            // second (0.10 s) passes its end.
            EngineHost.Step();
            Assert.Equal(1, calls);
            Assert.False(sprite.IsAnimPlaying("_default"));
            Assert.Equal(1f, sprite.GetAnimRatio());

            sprite.PlayAnim("_default", true);
            // Seven steps make 0.35 s, which is 5.25 frame lengths. That gives 5 loops and 5 more
            // callbacks after the first, 6 in all.
            for (int i = 0; i < 7; i++) EngineHost.Step();
            Assert.Equal(5, sprite.GetLoopCount());
            Assert.Equal(6, calls);

            Time.timeScale = 0f;
            EngineHost.Step();
            Assert.Equal(5, sprite.GetLoopCount());

            sprite.FreeSprite();
            EngineHost.Step();
            Assert.True(sprite.GetGameObject() == null);
            Assert.Equal("missing_asset", SpriteSet.InstanciateSprite("no_such_sprite").Name);
        }
        finally
        {
            EngineHost.FrameTime = 1f / 30f;
            EngineHost.Reset();
        }
    }
}
